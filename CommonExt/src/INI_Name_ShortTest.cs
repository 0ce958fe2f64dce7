namespace CommonExt
{
    /// <summary>
    /// [Short_Test] 的畫面參數
    /// </summary>
    public enum INI_Name_ShortTest
    {
        bIsPatternEnable,
        display_period,
        Pattern_Type,
    }
}
