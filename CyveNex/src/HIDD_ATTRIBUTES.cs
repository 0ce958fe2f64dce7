/*
 * Sequential mirror of HidD_GetAttributes' output; Size must hold the struct's byte size before
 * the call.
 */
using System.Runtime.InteropServices;

namespace CyveNex
{
    /// <summary>
    /// HidD_GetAttributes 的結果
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct HIDD_ATTRIBUTES
    {
        public int Size;
        public ushort VendorID;
        public ushort ProductID;
        public ushort VersionNumber;
    }
}
