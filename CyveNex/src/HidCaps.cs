using System.Runtime.InteropServices;

namespace CyveNex
{
    /// <summary>
    /// HidP_GetCaps 的結果 (HIDP_CAPS，64 bytes)
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct HidCaps
    {
        public ushort Usage;
        public ushort UsagePage;
        public short InputReportByteLength;
        public short OutputReportByteLength;
        public short FeatureReportByteLength;
        /// <summary>
        /// Reserved[17] 與其後的 capability 數量，不使用
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 27)]
        public ushort[] Reserved;
    }
}
