/*
 * Groups the sensor-test types: TestResult gives the log status values, _SPEC_ describes one
 * profile parameter with its value held in a DataTable and nested drawing specs, and TestStatus
 * gathers an item's spec list, error code, counts and report page arrays.
 */
using System.Collections.Generic;
using System.Data;

namespace CommonExt
{
    /// <summary>
    /// 感測測試的變數
    /// </summary>
    public class MultiSenTest_VAR
    {
        /// <summary>
        /// 測試結果的文字
        /// </summary>
        public enum TestResult
        {
            /// <summary>
            /// LOG_DoingTest is 0, the default for a new TestResult.
            /// </summary>
            LOG_DoingTest = 0,
            LOG_Pass,
            LOG_Fail,
        }

        /// <summary>
        /// 一個規格 (profile 的一個參數)
        /// </summary>
        public struct _SPEC_
        {
            public string Name;
            /// <summary>
            /// 顯示格式，或 ";" 分隔的選項 (此時值為選項的索引)
            /// </summary>
            public string strDataFormat;
            public string strDefaultValue;
            public bool bTestEn;
            public enSPECShowType ShowType;
            public enSPECFormat Format;
            public enSPECVisible Visible;
            public int Max;
            public int Min;
            /// <summary>
            /// 目前的值 (Rows[0][0])
            /// </summary>
            public DataTable dtValue;
            /// <summary>
            /// 畫線測試 pattern 的參數
            /// </summary>
            public List<_SPEC_> lsDrawingSpec;
        }

        /// <summary>
        /// 一個測試項目的規格與結果 (報表頁面)
        /// </summary>
        public struct TestStatus
        {
            /// <summary>
            /// TestStatus and _SPEC_ are structs that hold List, array and DataTable references, so
            /// a copy shares those objects with the original, while counts such as iFailCnts are
            /// copied by value.
            /// </summary>
            public List<_SPEC_> SPEC;
            public string Spec_UI_PageName;
            public string strErrCode;
            public int iResultCnts;
            public int iFailCnts;
            public int iTestSequence;
            public string[] ReportPageName;
            public string[][] RowHeaderName;
            public DataTable[] DT_ReportArr;
            public List<bool> IsReportNull;
        }
    }
}
