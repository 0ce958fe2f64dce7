/*
 * Holds the panel-test settings: grid size, IC resolution, LCM scale, area and offset integers,
 * panel and border size and limits in millimeters, the four golden corners, file paths and Boolean
 * options. No field has an initializer, so a new instance holds zeros, false and null strings.
 */
namespace CommonExt
{
    /// <summary>
    /// Panel test 的設定 (Setting.xml)
    /// </summary>
    public class Setting_Format
    {
        /// <summary>
        /// iMachineSelectedIndex selects a Machine member and iJudgementSelectedIndex a
        /// Judgemant_Criteria member, as those enums' comments say.
        /// </summary>
        public int iMachineSelectedIndex;
        public int iColumns;
        public int iRows;
        /// <summary>
        /// IC 的解析度
        /// </summary>
        public int iXRes;
        public int iYRes;
        public int iJudgementSelectedIndex;
        /// <summary>
        /// The _Default scale fields are kept apart from iLCM_SCALE_X and iLCM_SCALE_Y, matching
        /// the separate XML elements for each.
        /// </summary>
        public int iLCM_SCALE_X_Default;
        public int iLCM_SCALE_Y_Default;
        public int iLCM_SCALE_X;
        public int iLCM_SCALE_Y;
        public int iLCM_LCD_AA_X;
        public int iLCM_LCD_AA_Y;
        public int iLCM_TP_AA_X;
        public int iLCM_TP_AA_Y;
        public int iOFFSET_X;
        public int iOFFSET_Y;
        /// <summary>
        /// panel 尺寸與邊界寬度 (mm)
        /// </summary>
        public double dWidth;
        public double dHeight;
        public double dBorderWidth;
        public double dBorderHeight;
        /// <summary>
        /// 邊界與中心的偏移規格 (mm)
        /// </summary>
        public double dEdgeLimit;
        public double dCenterLimit;
        public double dHoldingTime;
        /// <summary>
        /// 計算標準差時頭尾各略過的點數
        /// </summary>
        public double dStDevP_StartIndex;
        /// <summary>
        /// DPS golden 檔的四個角 (panel 位置)
        /// </summary>
        public double dLeftTopX;
        public double dLeftTopY;
        public double dLeftDownX;
        public double dLeftDownY;
        public double dRightTopX;
        public double dRightTopY;
        public double dRightDownX;
        public double dRightDownY;
        public string sPattern_URL;
        public string sSetting_URL;
        public bool isIDEALMAPPING;
        public bool isSaveRawData;
        public bool isCalculateScale;
        public bool NewSunUp_Indentation;
        public bool GenBriveriaReport;
        public bool PassRateByID;
    }
}
