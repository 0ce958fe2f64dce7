namespace CommonExt
{
    /// <summary>
    /// 正在執行的工具
    /// </summary>
    public enum enToolName
    {
        ITS_Console = 0,
        Scan_I2C_HID_BL,
    }
}
