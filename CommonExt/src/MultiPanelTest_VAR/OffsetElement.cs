namespace CommonExt.MultiPanelTest_VAR
{
    /// <summary>
    /// LCM offset 的紀錄
    /// </summary>
    public class OffsetElement
    {
        public int iOffset;
        public double dOffsetAverage;
    }
}
