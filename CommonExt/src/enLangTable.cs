namespace CommonExt
{
    /// <summary>
    /// 介面語言
    /// </summary>
    public enum enLangTable
    {
        LangEng = 0,
        LangCht,
    }
}
