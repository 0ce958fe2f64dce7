using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using CommonExt;
using CommonExt.MultiPanelTest_VAR;

namespace FuncMethodCmd
{
    /// <summary>
    /// Panel test：機台在面板上畫 pattern，依記錄的報點計算線性度並產生 Log 與報表
    /// </summary>
    public partial class PanelTestTool
    {
        #region Variable Define
        NotStaticVar m_Panel_LocalVar = new NotStaticVar();

        /// <summary>
        /// 預覽圖的大小 (圖素)
        /// </summary>
        public Size szDrawPanelSize = new Size(801, 601);

        // From the setting: the panel and its border (mm), the limits (mm), the IC resolution.
        double dPanelWidth, dPanelHeight, deBorderWidth, deBorderHeight, dEdgeLimit, dCenterLimit, dICResX, dICResY;
        // From the setting too: the DPS golden corners, the panel positions of the IC's first and last points.
        double dLeftTopX, dLeftTopY;
        double _dPanelWidth, _dPanelHeight, _dICResX, _dICResY, _dLeftTopX, _dLeftTopY, _dRightTopX, _dRightTopY, _dRightDownY;
        Machine MachineName;

        /// <summary>
        /// 點的 jitter 只比較壓力差在此值以內的兩點
        /// </summary>
        public int _iJitterPressure = 0;
        /// <summary>
        /// 產生 5mm 報點報告 (設定 GenBriveriaReport)
        /// </summary>
        public bool _isBriveria5mmReport = false;
        /// <summary>
        /// 通過率以每個點計算 (設定 PassRateByID 為 false)，否則以每個 pattern 項目計算
        /// </summary>
        public bool _isPassRateJudgeByTotalReport = true;
        /// <summary>
        /// 逐步放寬規格計算失敗率，寫入統計的備註
        /// </summary>
        public bool _isCalculatePassRateByEachGoldenValue = false;
        /// <summary>
        /// 擬合線時略過邊界點 (標為 -999)
        /// </summary>
        public bool _isFilterBorderData = false;
        /// <summary>
        /// pattern 的座標是 DPS golden 檔的 panel 位置，而非格點編號
        /// </summary>
        public bool _isLoadDPSGolden = false;
        /// <summary>
        /// 新式薄膜面內預壓 (設定 CappedPoint)
        /// </summary>
        public bool bIsNewSunUpIndentation = false;
        public bool bIsNewLanvoRiaIndentation = false;
        /// <summary>
        /// 所有 pattern 都通過 (WriteLog_Xls 只會清為 false)
        /// </summary>
        public bool isAllItemPass = true;

        int Briveria_Dt_Fail_Count = 0, Briveria_Dx_Fail_Count = 0, Briveria_Dy_Fail_Count = 0;
        double Briveria_Complete_Trace_Count = 0, Briveria_Incomplete_Trace_Count = 0, Briveria_Report_Rate = 0;
        bool Briveria_Is_Only_One_Finger = false;

        // The logs go to sPath + sFolderName, named after the project.
        string sPath, sFolderName, sProjectName;
        #endregion

        /// <summary>
        /// Log 與報表寫入 strPath 下以專案名稱命名的資料夾
        /// </summary>
        /// <param name="strPath">輸出的資料夾</param>
        /// <param name="strProjectName">專案名稱</param>
        public PanelTestTool(string strPath, string strProjectName)
        {
            sPath = strPath.TrimEnd('\\', '/') + "\\";
            sProjectName = strProjectName;
            sFolderName = strProjectName;
        }

        /// <summary>
        /// 套用載入的設定
        /// </summary>
        /// <param name="setting"></param>
        public void SetTestSetting(Setting_Format setting)
        {
            m_Panel_LocalVar.PanelTestTool_Var.SettingVar = setting;
            m_Panel_LocalVar.PanelTestTool_Var.judgementCriteria = (Judgemant_Criteria)setting.iJudgementSelectedIndex;
            MachineName = (Machine)setting.iMachineSelectedIndex;
            dPanelWidth = _dPanelWidth = setting.dWidth;
            dPanelHeight = _dPanelHeight = setting.dHeight;
            deBorderWidth = setting.dBorderWidth;
            deBorderHeight = setting.dBorderHeight;
            dEdgeLimit = setting.dEdgeLimit;
            dCenterLimit = setting.dCenterLimit;
            dICResX = _dICResX = setting.iXRes;
            dICResY = _dICResY = setting.iYRes;
            dLeftTopX = _dLeftTopX = setting.dLeftTopX;
            dLeftTopY = _dLeftTopY = setting.dLeftTopY;
            _dRightTopX = setting.dRightTopX;
            _dRightTopY = setting.dRightTopY;
            _dRightDownY = setting.dRightDownY;
            bIsNewSunUpIndentation = setting.NewSunUp_Indentation;
            _isBriveria5mmReport = setting.GenBriveriaReport;
            _isPassRateJudgeByTotalReport = !setting.PassRateByID;
        }

        /// <summary>
        /// 一個 pattern 畫完、報點記錄後 (PointLog 依時間排列，number 為所屬的 pattern 項目，從 1 開始)：
        /// 依樣式計算結果並判定、寫 raw CSV、存 _Bitmap.png 與 _OriginalBitmap.png，並保留 Log 給 GenAllLog。
        /// InitialTestCondition (或 InitialTestConditionFromDPSFile) 要先算好這個 pattern 的座標。
        /// </summary>
        /// <param name="patternData"></param>
        /// <param name="PointLog"></param>
        /// <returns>這個 pattern 的 Log</returns>
        public List<LogFormate> CalculatePatternResult(Pattern_Format patternData, List<PointData> PointLog)
        {
            PanelTestTool_Var TestVar = m_Panel_LocalVar.PanelTestTool_Var;
            TestVar.PatternSettingVar.PatternFormat = patternData;
            PatternSetting PatternData = new PatternSetting
            {
                PatternFormat = patternData,
                PattenCoordinates_Start = TestVar.PatternSettingVar.PattenCoordinates_Start.ToList(),
                PattenCoordinates_End = TestVar.PatternSettingVar.PattenCoordinates_End.ToList()
            };

            m_Panel_LocalVar.VarPanelTest_Multi.TotalLog = new List<LogFormate>();
            if (patternData.isContinuouslyDrawing)
                SortForContinuoulsyDrawing(PatternData, ref PointLog);
            if (patternData.isDrawingCircle)
                CalculateCircle(PatternData, PointLog);
            else
                CalculateLineAndDot(PatternData, PointLog);

            // A row passes when its deviation is within the edge limit (border rows) or the centre
            // limit. Lines judged by LSM or TLS use the distance to the fitted line; circles, dots
            // and the other criteria use the deviation from the target. -999 marks a row that is
            // not judged. The reports read LSM as the row's deviation, so LSM is left holding the
            // deviation that the row is judged by.
            bool bByFit = (TestVar.judgementCriteria == Judgemant_Criteria.LSM || TestVar.judgementCriteria == Judgemant_Criteria.TLS)
                && !patternData.isDrawingCircle && patternData.PatternStyle != Pattern_Style.SMC_10W;
            foreach (LogFormate Log in m_Panel_LocalVar.VarPanelTest_Multi.TotalLog)
            {
                if (!bByFit)
                    Log.LSM = Log.Tolerance;
                Log.isPass = Log.LSM == -999 || Math.Abs(Log.LSM) <= (Log.isBorder ? dEdgeLimit : dCenterLimit);
            }

            Directory.CreateDirectory(sPath + sFolderName);
            WriteRawData_Csv(patternData.PatternStyle.ToString());

            string sBitmap = sPath + sFolderName + "\\" + sProjectName + "_" + patternData.PatternStyle.ToString() + "_" + TestVar.StartTime.ToString("yyyy_MM_dd_HH_mm_ss");
            using (Bitmap bmp = GetPanelBitmap(patternData))
            {
                // The reported points over the test path: green within the limit, red outside it.
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    foreach (LogFormate Log in m_Panel_LocalVar.VarPanelTest_Multi.TotalLog)
                    {
                        float x = (float)(Log.X_mm / dPanelWidth * (szDrawPanelSize.Width - 1));
                        float y = (float)(Log.Y_mm / dPanelHeight * (szDrawPanelSize.Height - 1));
                        g.FillEllipse(Log.isPass ? Brushes.Green : Brushes.Red, x - 2, y - 2, 4, 4);
                    }
                }
                SavePng(bmp, sBitmap + "_Bitmap.png");
            }
            using (Bitmap bmp = GetBackGroundImage(patternData))
            {
                SavePng(bmp, sBitmap + "_OriginalBitmap.png");
            }

            m_Panel_LocalVar.VarPanelTest_Multi.AllPatternTestResultData[PatternData] = m_Panel_LocalVar.VarPanelTest_Multi.TotalLog;
            return m_Panel_LocalVar.VarPanelTest_Multi.TotalLog;
        }

        /// <summary>
        /// 存成 PNG (經由 FileStream，路徑與其他 Log 檔相同)
        /// </summary>
        static void SavePng(Bitmap bmp, string sFile)
        {
            using (FileStream fs = File.Create(sFile))
            {
                bmp.Save(fs, ImageFormat.Png);
            }
        }
    }
}
