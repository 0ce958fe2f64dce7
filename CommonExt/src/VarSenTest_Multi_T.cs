/*
 * Per-device sensor-test state with no logic of its own. Strings and the warning list start empty,
 * handle starts at IntPtr.Zero, and the mode and station default to Normal and Module.
 */
using System;
using System.Collections.Generic;

namespace CommonExt
{
    /// <summary>
    /// 感測測試每個裝置的變數
    /// </summary>
    public class VarSenTest_Multi_T
    {
        /// <summary>
        /// 短路測試的資料
        /// </summary>
        public struct Short_T
        {
            /// <summary>
            /// Short_T's arrays stay null until filled; they pair SLK, LK and difference readings
            /// with per-channel failure flags for X and Y.
            /// </summary>
            public int[] x_raw_slk;
            public int[] y_raw_slk;
            public int[] x_raw_lk;
            public int[] y_raw_lk;
            public int[] x_diff;
            public int[] y_diff;
            public bool[] x_node_failed;
            public bool[] y_node_failed;
        }

        public IntPtr handle = IntPtr.Zero;
        public bool m_TimerStart;
        public bool m_OnRepaintEvent;
        public bool bIsPatternEnable;
        public string strProfileAbsolutePath = "";
        /// <summary>
        /// 顯示器 EDID 的廠商與產品碼
        /// </summary>
        public string sManufactureCode = "";
        public string sProductCode = "";
        public Short_T Short;
        public enPatternType shortPatternType;
        public enSensorTest SensorTestMode = enSensorTest.Normal;
        public SensorTestStation NowStation = SensorTestStation.Module;
        public List<string> lsFPC_Warning = new List<string>();
    }
}
