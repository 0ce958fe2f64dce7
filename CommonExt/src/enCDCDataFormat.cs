namespace CommonExt
{
    /// <summary>
    /// CDC 資料格式 (CdcTestSettings.format)
    /// </summary>
    public enum enCDCDataFormat
    {
    }
}
