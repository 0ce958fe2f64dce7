namespace CommonExt
{
    /// <summary>
    /// 工具執行模式
    /// </summary>
    public enum enMode
    {
        Normal = 0,
        BL_V2_0,
    }
}
