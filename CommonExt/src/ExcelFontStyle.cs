namespace CommonExt
{
    /// <summary>
    /// 報表字型
    /// </summary>
    public enum ExcelFontStyle
    {
        Arial = 0,
    }
}
