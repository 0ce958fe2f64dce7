namespace CommonExt
{
    /// <summary>
    /// 參數的顯示方式
    /// </summary>
    public enum ShowType
    {
        EditBox = 0,
        ComboBox,
    }
}
