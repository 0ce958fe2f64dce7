namespace CommonExt
{
    /// <summary>
    /// 軌跡測試的可靠度
    /// </summary>
    public enum TestReliability
    {
        Low,
        Normal,
        High,
    }
}
