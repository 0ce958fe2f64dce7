/*
 * Plain holder of string figures for one pattern, one set for border and one for non-border
 * values; VarPanelTest_Multi_T keeps a list of these.
 */
namespace CommonExt
{
    /// <summary>
    /// 一個 pattern 的統計
    /// </summary>
    public class StatisticsData
    {
        public string sPatternName;
        public string sTotalResult;
        public string sNote;
        public string sBorderMax;
        public string sBorderAverage;
        public string sBorderMin;
        public string sBorderPassRate;
        public string sNonBorderMax;
        public string sNonBorderAverage;
        public string sNonBorderMin;
        public string sNonBorderPassRate;
    }
}
