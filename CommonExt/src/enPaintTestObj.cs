namespace CommonExt
{
    /// <summary>
    /// 畫線測試的物件
    /// </summary>
    public enum enPaintTestObj
    {
        Finger,
        Pen,
    }
}
