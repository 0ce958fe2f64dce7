namespace CommonExt
{
    /// <summary>
    /// 裝置的 report ID
    /// </summary>
    public enum REPORT_ID : byte
    {
        /// <summary>
        /// 命令與韌體資料的 report (64 bytes 介面)
        /// </summary>
        FW_CMD = 0x03,
    }
}
