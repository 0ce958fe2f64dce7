/*
 * Per-device panel-test results with no logic of its own: the current pattern's log, per-pattern
 * statistics, each tested pattern keyed to its log, and scale and offset records split by axis.
 * Every collection starts empty.
 */
using System.Collections.Generic;
using CommonExt.MultiPanelTest_VAR;

namespace CommonExt
{
    /// <summary>
    /// Panel test 的結果
    /// </summary>
    public class VarPanelTest_Multi_T
    {
        /// <summary>
        /// 目前 pattern 的 Log
        /// </summary>
        public List<LogFormate> TotalLog = new List<LogFormate>();
        public List<StatisticsData> ListStatisticData = new List<StatisticsData>();
        /// <summary>
        /// 每個測過的 pattern 與其 Log
        /// </summary>
        public Dictionary<PatternSetting, List<LogFormate>> AllPatternTestResultData = new Dictionary<PatternSetting, List<LogFormate>>();
        /// <summary>
        /// X and Y records are kept in separate lists.
        /// </summary>
        public List<ScaleElement> ListAllScaleRecordX = new List<ScaleElement>();
        public List<ScaleElement> ListAllScaleRecordY = new List<ScaleElement>();
        public List<OffsetElement> ListAllOffsetRecordX = new List<OffsetElement>();
        public List<OffsetElement> ListAllOffsetRecordY = new List<OffsetElement>();
    }
}
