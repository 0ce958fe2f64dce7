namespace CommonExt.MultiPanelTest_VAR
{
    /// <summary>
    /// LCM scale 的紀錄
    /// </summary>
    public class ScaleElement
    {
        public int iScaleValue;
        public double dOffsetMaxMinusMin;
    }
}
