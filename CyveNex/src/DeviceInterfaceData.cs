/*
 * Sequential mirror of SP_DEVICE_INTERFACE_DATA; Size must be set before the enumeration call
 * fills it.
 */
using System;
using System.Runtime.InteropServices;

namespace CyveNex
{
    /// <summary>
    /// SP_DEVICE_INTERFACE_DATA
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct DeviceInterfaceData
    {
        public int Size;
        public Guid InterfaceClassGuid;
        public int Flags;
        public IntPtr Reserved;
    }
}
