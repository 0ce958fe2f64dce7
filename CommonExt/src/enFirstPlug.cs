namespace CommonExt
{
    /// <summary>
    /// 裝置是否第一次插入
    /// </summary>
    public enum enFirstPlug
    {
        FirstPlug = 0,
        Already_Plug,
    }
}
