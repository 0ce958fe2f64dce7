namespace CommonExt
{
    /// <summary>
    /// [Power_Test] 的參數
    /// </summary>
    public enum INI_Name_PowerTest
    {
        TargetVol,
        Retry,
    }
}
