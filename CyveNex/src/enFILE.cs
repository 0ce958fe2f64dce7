/*
 * CreateFile access, creation and attribute values; [Flags] lets attribute and flag values be
 * ORed.
 */
using System;

namespace CyveNex
{
    /// <summary>
    /// CreateFile 的參數
    /// </summary>
    [Flags]
    public enum enFILE : uint
    {
        GENERIC_READ = 0x80000000,
        OPEN_EXISTING = 3,
        FILE_ATTRIBUTE_NORMAL = 0x80,
        FILE_FLAG_OVERLAPPED = 0x40000000,
    }
}
