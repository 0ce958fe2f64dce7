/*
 * Holds one report row as public strings: item and sub-item names, value, unit, note and result,
 * plus maximum, average, minimum and pass-rate columns kept apart for border and non-border areas.
 */
namespace CommonExt
{
    /// <summary>
    /// 報表的一列
    /// </summary>
    public class CheckList_Format
    {
        public string sItemName;
        public string sSubItemName;
        public string sSubItemName_2;
        public string sValue;
        public string sSubValue;
        public string sUnit;
        public string sNote;
        public string sResult;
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
