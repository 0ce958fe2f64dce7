/*
 * Sequential mirror of the Win32 OVERLAPPED; Offset and OffsetHigh give the file position, and
 * hEvent is signalled on completion.
 */
using System;
using System.Runtime.InteropServices;

namespace CyveNex
{
    /// <summary>
    /// 非同步 I/O 的資訊
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct OVERLAPPED
    {
        public IntPtr Internal;
        public IntPtr InternalHigh;
        public int Offset;
        public int OffsetHigh;
        public IntPtr hEvent;
    }
}
