/*
 * A class, so P/Invoke passes it by reference and the API's writes come back; cbSize must be set
 * first.
 */
using System;
using System.Runtime.InteropServices;

namespace CyveNex
{
    /// <summary>
    /// SP_DEVINFO_DATA (class：以參考傳入 setupapi)
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class SP_DEVINFO_DATA_2
    {
        public int cbSize;
        public Guid ClassGuid;
        public int DevInst;
        public ulong Reserved;
    }
}
