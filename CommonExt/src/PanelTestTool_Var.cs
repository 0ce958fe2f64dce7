/*
 * Holds panel-test state for one run: the settings and current pattern, the judgement method,
 * testing flags, border and active-area geometry, LCM values that start at 65535, a path-name
 * suffix and the condition strings written into the report. StartTime is set to DateTime.Now when
 * the object is constructed.
 */
using System;

namespace CommonExt
{
    /// <summary>
    /// Panel test 的變數
    /// </summary>
    public class PanelTestTool_Var
    {
        /// <summary>
        /// Each instance builds its own Setting_Format and PatternSetting, so two instances do not
        /// share settings objects.
        /// </summary>
        public Setting_Format SettingVar = new Setting_Format();
        /// <summary>
        /// 目前的 pattern 與其控制器座標
        /// </summary>
        public PatternSetting PatternSettingVar = new PatternSetting();
        /// <summary>
        /// Defaults to GoldenSample, the zero member, until assigned.
        /// </summary>
        public Judgemant_Criteria judgementCriteria;
        /// <summary>
        /// 測試開始的時間 (Log 檔名)
        /// </summary>
        public DateTime StartTime = DateTime.Now;
        public bool bIsTesting;
        public bool bPenTestLoad;
        /// <summary>
        /// 邊界與 active area 的大小、格點間距 (最後一次計算的單位：圖素或控制器座標)
        /// </summary>
        public double dBorderX;
        public double dBorderY;
        public double dAA_Width;
        public double dAA_Height;
        public double dAA_X;
        public double dAA_Y;
        public double StDevPValue;
        /// <summary>
        /// LCM 的 VA、scale 與 offset，65535 為沒有計算
        /// </summary>
        public int iLCM_VA_X = 65535;
        /// <summary>
        /// The Y, scale and offset fields use the same 65535 marker as iLCM_VA_X.
        /// </summary>
        public int iLCM_VA_Y = 65535;
        public int iLCM_SCALE_X = 65535;
        public int iLCM_SCALE_Y = 65535;
        public int iOffset_X = 65535;
        public int iOffset_Y = 65535;
        /// <summary>
        /// 自動測試的路徑名稱，報表檔名的後綴 (空字串為沒有)
        /// </summary>
        public string AutoPanelTestPathName = string.Empty;
        #region 報表的測試條件
        /// <summary>
        /// Every condition string starts as "" rather than null.
        /// </summary>
        public string sTouchSensorStructure = "";
        public string sCoverLensMaterial = "";
        public string sModuleManufacture = "";
        public string sSensorLineX = "";
        public string sSensorLineY = "";
        public string sPenLoad = "";
        public string sInterface = "";
        public string sI2CAddress = "";
        public string sActiveModeReportRate = "";
        public string sPowerTime = "";
        public string sActiveModeCurrent = "";
        public string sIdleModeCurrent = "";
        public string sSleepModeCurrent = "";
        public string sNumberOfTouchButton = "";
        public string sFirmwareVersion = "";
        public string sMachineSpeed_Linearity = "";
        public string sMachineSpeed_Dots = "";
        public string sHoldingTime = "";
        public string sTestCount = "";
        public string sCopperSize = "";
        #endregion
    }
}
