namespace CommonExt
{
    /// <summary>
    /// 電源測試的結果列 (報表以名稱為列首)
    /// </summary>
    public enum MPResult_PowerTest
    {
        TargetV_Dec,
        Retry_Dec,
        VccLVD_Flag,
        VccLVD_LEVEL,
    }
}
