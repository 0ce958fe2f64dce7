namespace CommonExt
{
    /// <summary>
    /// 微開路測試的頁面 (數值即頁面順序)
    /// </summary>
    public enum MicroOpen_TestItems
    {
        Rx,
        DeltaY,
    }
}
