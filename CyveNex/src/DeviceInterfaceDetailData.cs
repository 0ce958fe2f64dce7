/*
 * Mirror of SP_DEVICE_INTERFACE_DETAIL_DATA: Size, then an inline path of at most 256 characters.
 */
using System.Runtime.InteropServices;

namespace CyveNex
{
    /// <summary>
    /// SP_DEVICE_INTERFACE_DETAIL_DATA
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public struct DeviceInterfaceDetailData
    {
        public int Size;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string DevicePath;
    }
}
