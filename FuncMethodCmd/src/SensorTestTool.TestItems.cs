/*
 * Runs and reports several sensor test items: a paint-tool line test, a power test and a
 * firmware-fixed test that take their verdicts from report text, and three result callbacks that
 * turn firmware, IC and short test results into report tables. Each method reads its item's
 * TestStatus from ArrTestResult, fills fail counts, row headers and DataTables, shows the result
 * through vfTestDataGridShowResult and stores the status back. The _API dispatchers send Init to
 * the *_Init methods, which size the report arrays. They send Execute and Excel to the *_Test
 * methods, which fill those arrays, so Init must run first. Progress and status go to the main
 * form as messages through MultiDev_SendMSG.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.Linq;
using System.Text.RegularExpressions;

using ThirdPartyTools;
using CommonExt;
using System.IO;
using GenLog;
using System.Drawing.Printing;

namespace FuncMethodCmd
{
    public partial class SensorTestTool
    {
        /// <summary>
        /// Runs one paint session per requested pattern on Execute, or on any other action reads
        /// the line test verdict from the report text. Pattern results are combined with &amp;=, so
        /// any failing pattern makes the return false. The fail count ends as 0 or 1.
        /// </summary>
        public bool vbLineTest_Test(FunType Act, List<enPaintTestPattern> lsPattern)
        {
            LocalVariable.Var_Multi.MultiDev_SendMSG(GBV.MainFormHandle, enWM_MSG.LineTest, 100, m_iSelectedDev);
            TestStatus VarTestStatus = ArrTestResult[TestItemNameDefine.LineTest];
            // The count is reset so it reflects only this run; each branch below adds at most one
            // failure.
            VarTestStatus.iFailCnts = 0;

            // Starts true because every pattern result is ANDed into it; if no pattern runs, or in
            // the report branch, the result stays true.
            bool bResult;

            bResult = true;

            if (Act == FunType.Execute)
            {
                // The device is put into Debug touch mode with the Dis switch before the IC query
                // and painting.
                m_GBV_globe._DeviceMain.SetTouchMode_API(TouchMode.Debug, Command._SWITCH.Dis);

                string IC_Name = "";
                // Any error code from the IC query is written into VarTestStatus.strErrCode.
                m_GBV_globe._DeviceMain.Get_IC_Information(LocalVariable.FW_Upgrade_DevStatus.Master_Mode, false, ref IC_Name, ref VarTestStatus.strErrCode);

                // The paint tool is initialised with the panel size once, before any pattern
                // starts painting.
                m_GBV_globe._PaintTool.Interface_Init_API();
                m_GBV_globe._PaintTool.Parameter_Init_API(LocalVariable.PaintTool_Var.PanelSize);

                // Only spec entries whose names contain "Paint_" are searched; each pattern is
                // then matched by exact name.
                List<_SPEC_> varPaintTool_Setting = VarTestStatus.SPEC.FindAll(x => x.Name.Contains("Paint_")).ToList();

                // Both flags are cleared for the run; m_OnRepaintEvent is set back to true once
                // Execute finishes.
                LocalVariable.VarSenTest_Multi.m_TimerStart = false;
                LocalVariable.VarSenTest_Multi.m_OnRepaintEvent = false;

                foreach (var Pattern in lsPattern)
                {
                    // Any pattern whose description contains "Pen" is tested as a pen; all others
                    // are tested as a finger.
                    if (Pattern.Desc().Contains("Pen"))
                        LocalVariable.VarPaint_Multi.NowPaintTestObj = enPaintTestObj.Pen;
                    else
                        LocalVariable.VarPaint_Multi.NowPaintTestObj = enPaintTestObj.Finger;

                    LocalVariable.PaintTool_Var.g_NowTestPattern = Pattern;

                    // The spec entry whose Name equals the pattern's enum name supplies that
                    // pattern's settings.
                    _SPEC_ SPEC_Pattern = varPaintTool_Setting.Find(x => string.Equals(x.Name, Pattern.ToString()));

                    // A pattern goes on to the format check unless its spec is a checkbox that is
                    // switched off; non-checkbox specs always go on.
                    if (SPEC_Pattern.ShowType != enSPECShowType.CheckBox || SPEC_Pattern.bTestEn)
                    {
                        // strDataFormat is a semicolon-separated list, and the value in cell
                        // [0][0] of dtValue is an index into it. The pattern runs unless the
                        // chosen option reads "False", ignoring case. For example, with
                        // "False;True" a value of 1 selects "True" and runs the pattern, while 0
                        // skips it.
                        if (!string.IsNullOrEmpty(SPEC_Pattern.strDataFormat))
                        {
                            string[] DataFormat = SPEC_Pattern.strDataFormat.Split(';').ToArray();
                            int curValue = int.Parse(SPEC_Pattern.dtValue.Rows[0][0].ToString());

                            if (DataFormat[curValue].ToUpper() != Boolean.FalseString.ToUpper())
                            {
                                // The "TimeOut(s)" drawing spec sets the paint timeout; if its
                                // text does not parse, TryParse leaves inTimeOut at 0.
                                int.TryParse(SPEC_Pattern.lsDrawingSpec.Find(x => x.Name.Contains("TimeOut(s)")).strDefaultValue, out LocalVariable.PaintTool_Var.inTimeOut);

                                // Only the two detect patterns read the ClickResultButton flag;
                                // unparsable text sets it to false.
                                if (Pattern == enPaintTestPattern.DetectFingers_1R_2R || Pattern == enPaintTestPattern.DetectPens_1R_2R)
                                {
                                    bool.TryParse(SPEC_Pattern.lsDrawingSpec.Find(x => x.Name.Contains("ClickResultButton")).strDefaultValue, out LocalVariable.PaintTool_Var.bClickResultButton);
                                }

                                UpdatePatternColor(SPEC_Pattern);

                                // The read monitor is opened and painting started before the
                                // pattern's test, and both are stopped right after it, so each
                                // pattern gets its own session.
                                m_GBV_globe.m_Flow.g_OpenReadMonitor();
                                m_GBV_globe.m_Flow.PaintTool_StartPainting(enInt_InDataType.LineTest);

                                // Patterns are grouped in pairs or sets that share one test
                                // routine. A pattern not listed here still starts and stops
                                // painting but leaves bResult unchanged.
                                switch (Pattern)
                                {
                                    case enPaintTestPattern.Rectangle_4R_4R:
                                    case enPaintTestPattern.Rectangle_1R_None:
                                        bResult &= RectangleLineTest(SPEC_Pattern, ref VarTestStatus, LocalVariable.VarSenTest_Multi.handle);
                                        break;
                                    case enPaintTestPattern.CrossLine_4R_4R:
                                    case enPaintTestPattern.CrossLine_1R_None:
                                        bResult &= CrossLineTest(SPEC_Pattern, ref VarTestStatus, LocalVariable.VarSenTest_Multi.handle);
                                        break;
                                    case enPaintTestPattern.NoDetectObjOnPanel:
                                    case enPaintTestPattern.DetectFingers_1R_2R:
                                    case enPaintTestPattern.DetectPens_1R_2R:
                                        // The no-object, finger and pen detect patterns share one
                                        // routine, which takes no spec entry.
                                        bResult &= DetectFingersTest(ref VarTestStatus, LocalVariable.VarSenTest_Multi.handle);
                                        break;
                                    case enPaintTestPattern.Trajectory1R_1R:
                                    case enPaintTestPattern.Trajectory2R_2R:
                                    case enPaintTestPattern.Trajectory4R_4R:
                                    case enPaintTestPattern.TrajectoryAndTilt2R_2R:
                                        bResult &= TrajectoryTest(SPEC_Pattern, ref VarTestStatus, LocalVariable.VarSenTest_Multi.handle);
                                        break;
                                    case enPaintTestPattern.Rectangle3R_3R:
                                    case enPaintTestPattern.Rectangle1R_None_3R:
                                        bResult &= RectangleLineTest3(SPEC_Pattern, ref VarTestStatus, LocalVariable.VarSenTest_Multi.handle);
                                        break;
                                    case enPaintTestPattern.CrossLine3R_3R:
                                    case enPaintTestPattern.CrossLine_1R_None_3R:
                                        bResult &= CrossLineTest3(SPEC_Pattern, ref VarTestStatus, LocalVariable.VarSenTest_Multi.handle);
                                        break;
                                }

                                m_GBV_globe.m_Flow.PaintTool_StopPainting(enInt_InDataType.LineTest);
                                m_GBV_globe.m_Flow.g_StopReadMonitor(100);
                            }
                        }
                    }
                }

                // On SPI devices the bridge INT pin is set back to DEFAULT after all patterns have
                // run.
                if(GBV.lsMain_USBDevInfo[m_iSelectedDev].stuDeviceType == DEV_INTERFACE_TYPE.SPI)
                    m_GBV_globe.m_Flow.SetBridge_INT_Status_API(GPIO_PIN_TYPE.DEFAULT);
            }
            else
            {
                // Report branch: the first report line containing "[test name]" is split on
                // commas, and its second field, trimmed, decides the verdict. For example,
                // "[Name], NG" gives "NG" and one failure. Any other value leaves the count at 0.
                var Testname = string.Format("[{0}]", Judgement.ReturnTestName(TestItemNameDefine.LineTest));
                var Result = _Report[TestItemNameDefine.LineTest].Find(x => x.Contains(Testname));
                var ReportResult = Result.Split(',')[1];
                if (ReportResult.Trim() == "NG")
                {
                    VarTestStatus.iFailCnts += 1;
                }
            }

            if (Act == FunType.Execute)
            {
                if (!bResult)
                {
                    VarTestStatus.iFailCnts += 1;
                }

                // The finished message goes out first; then the grid shows the count and the
                // status is stored.
                LocalVariable.Var_Multi.MultiDev_SendMSG(GBV.MainFormHandle, enWM_MSG.LineTestFinished, 0, m_iSelectedDev);
                vfTestDataGridShowResult(FunType.Execute, TestItemNameDefine.LineTest, VarTestStatus.iFailCnts, false);
                ArrTestResult[TestItemNameDefine.LineTest] = VarTestStatus;

                var GetStatus = string.Format("{0}:{1}", TestItemNameDefine.LineTest, m_iSelectedDev);
                LocalVariable.Var_Multi.MultiDev_SendMSG(GBV.MainFormHandle, enWM_MSG.LogWrite_SensorTest_Status, 100, GetStatus);
                // The repaint flag is turned back on and the read monitor reopened, since each
                // pattern closed the monitor when it ended.
                LocalVariable.VarSenTest_Multi.m_OnRepaintEvent = true;
                m_GBV_globe.m_Flow.g_OpenReadMonitor();
            }
            else
            {
                vfTestDataGridShowResult(FunType.Execute, TestItemNameDefine.LineTest, VarTestStatus.iFailCnts, false);
                ArrTestResult[TestItemNameDefine.LineTest] = VarTestStatus;

                var GetStatus = string.Format("{0}:{1}", TestItemNameDefine.LineTest, m_iSelectedDev);
                LocalVariable.Var_Multi.MultiDev_SendMSG(GBV.MainFormHandle, enWM_MSG.LogWrite_SensorTest_Status, 100, GetStatus);
            }

            // The DrawTest log gets the combined result for every action except Excel.
            if(Act != FunType.Excel)
                GenLog.SensorTest.DrawTest(LocalVariable.VarSenTest_Multi.handle, bResult, true);

            return bResult;
        }

        /// <summary>
        /// Dispatches on the FunType in Parameters[0]. Init builds the report layout. Execute and
        /// Excel run PowerTest_Test with the full parameter array. Save_Report and any other action
        /// return false.
        /// </summary>
        bool PowerTest_API(params object[] Parameters)
        {
            FunType Fun_Act = (FunType)Parameters[0];

            switch (Fun_Act)
            {
                case FunType.Init:
                    return PowerTest_Init();
                case FunType.Execute:
                case FunType.Excel:
                    {
						if (Fun_Act == FunType.Execute)
                        {
                            // With AutoGen enabled, Execute returns false without testing or
                            // logging.
                            if (m_AutoGen.m_setting.enable)
                            {
                                return false;
                            }

                            // The banner is written only for Execute, not for Excel.
                            GBV.LogWrite("\r\n************Sensor Test - Power_Test************\r\n");
                        }

                        return PowerTest_Test(Parameters);
                    }
                case FunType.Save_Report:
                    return false;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Sets up one report page named after the test, with one empty table, and marks that page
        /// as having no data yet. It registers two spec attributes: TargetVol, hidden in decimal
        /// with default 255, and Retry, shown in hex with default 2. PowerTest_Test writes into
        /// RowHeaderName[0] and IsReportNull[0], which are allocated here.
        /// </summary>
        internal bool PowerTest_Init()
        {
            TestStatus VarTestStatus = ArrTestResult[TestItemNameDefine.PowerTest];

            VarTestStatus.Spec_UI_PageName = Judgement.ReturnTestName(TestItemNameDefine.PowerTest);

            VarTestStatus.iResultCnts = 1;
            VarTestStatus.ReportPageName = new string[VarTestStatus.iResultCnts];
            VarTestStatus.ReportPageName[0] = VarTestStatus.Spec_UI_PageName;

            VarTestStatus.RowHeaderName = new string[VarTestStatus.iResultCnts][];
            VarTestStatus.DT_ReportArr = new DataTable[VarTestStatus.iResultCnts];
            for (int i = 0; i < VarTestStatus.iResultCnts; i++)
            {
                VarTestStatus.DT_ReportArr[i] = new DataTable();
            }
            VarTestStatus.IsReportNull = Enumerable.Repeat(true, VarTestStatus.iResultCnts).ToList();

            AddTestItemAttributes(ref VarTestStatus.SPEC, INI_Name_PowerTest.TargetVol, 255, "",
                        enSPECShowType.OnlyInfo, enSPECFormat.Dec, enSPECVisible.Hide, 255, 0);

            AddTestItemAttributes(ref VarTestStatus.SPEC, INI_Name_PowerTest.Retry, 2, "{0:X}",
                        enSPECShowType.OnlyInfo, enSPECFormat.Hex, enSPECVisible.Show, 0, 0);

            ArrTestResult[TestItemNameDefine.PowerTest] = VarTestStatus;
            return true;

        }

        /// <summary>
        /// Builds the power test report from the text lines stored in _Report under this item, one
        /// row per MPResult_PowerTest value in enum order. An optional fourth parameter is a stage
        /// string passed on to the grid.
        /// </summary>
        internal virtual bool PowerTest_Test(params object[] Parameters)
        {
            FunType Fun_Act = (FunType)Parameters[0];
            var Stage = Parameters.Length > 3 ? (string)Parameters[3] : "";

            LocalVariable.Var_Multi.MultiDev_SendMSG(GBV.MainFormHandle, enWM_MSG.LineTest, 1,m_iSelectedDev);
            var GetStatus = string.Format("{0}:{1}", TestItemNameDefine.PowerTest, m_iSelectedDev);
            // The status message is sent with 0 here and with 1 at the end, bracketing the report
            // work.
            LocalVariable.Var_Multi.MultiDev_SendMSG(GBV.MainFormHandle, enWM_MSG.LogWrite_SensorTest_Status, 0, GetStatus);

            // With no report lines for this item the method returns false before touching
            // ArrTestResult.
            if (!_Report.ContainsKey(TestItemNameDefine.PowerTest))
                return false;

            List<string> Data = _Report[TestItemNameDefine.PowerTest];

            TestStatus VarTestStatus = ArrTestResult[TestItemNameDefine.PowerTest];
            var Header = EnumTool.EnumToList<MPResult_PowerTest>();

            VarTestStatus.RowHeaderName[0] = new string[Header.Count()];

            // The table is rebuilt on each call, so repeated runs do not pile up columns or rows.
            VarTestStatus.DT_ReportArr = new DataTable[1];
            VarTestStatus.DT_ReportArr[0] = new DataTable();

            var FieldValue = @"Test Result";
            VarTestStatus.DT_ReportArr[0].Columns.Add(FieldValue, typeof(string));
            string Keyword = string.Format("[{0}]", Judgement.ReturnTestName(TestItemNameDefine.PowerTest));
            // Lookups for each item start at the first line containing "(Test Result)". If no line
            // matches, FindIndex returns -1 and Skip(-1) skips nothing, so the whole list is
            // searched.
            var SearchIndex = Data.FindIndex(x => x.Contains(@"(Test Result)"));
            for (int i = 0; i < Header.Count(); i++)
            {
                var ResultItem = Header.ToArray()[i];
                DataRow NewRow = VarTestStatus.DT_ReportArr[0].NewRow();
                // Each row is added with a "0" placeholder, which is overwritten with the parsed
                // value below.
                NewRow[FieldValue] = "0";
                VarTestStatus.DT_ReportArr[0].Rows.Add(NewRow);

                VarTestStatus.RowHeaderName[0][i] = ResultItem.ToString();

                // The value is the second comma field of the first line, from SearchIndex on, that
                // contains the item's enum description. For example, "Desc,3" gives "3". First
                // throws if no line contains it.
                var Item = Data.Skip(SearchIndex).First(x => x.Contains(ResultItem.GetEnumDescription()));
                Item = Item.Split(',')[1];

                // For Excel, a keyword line containing "OK" means no failure. Otherwise the count
                // is 1 and each value gets a leading "*" unless it already has one: "3.3" becomes
                // "*3.3".
                if (Fun_Act == FunType.Excel)
                {
                    if (Data.First(x => x.Contains(Keyword)).Contains("OK"))
                    {
                        VarTestStatus.iFailCnts = 0;
                    }
                    else
                    {
                        VarTestStatus.iFailCnts = 1;

                        if (!Regex.IsMatch(Item, "^\\*"))
                            Item = Item.Insert(0, @"*");
                    }
                }
                else
                {
                    // Outside Excel, the fail count is not changed here, so the grid shows the
                    // count already stored for this item. The TargetV and Retry values are passed
                    // through StringToByte, and the cell still gets the original text.
                    if (ResultItem == MPResult_PowerTest.TargetV_Dec)
                    {
                        var byResult = Item.StringToByte().Value;
                    }
                    else if (ResultItem == MPResult_PowerTest.Retry_Dec)
                    {
                        var byResult = Item.StringToByte().Value;
                    }
                }
                VarTestStatus.DT_ReportArr[0].Rows[i][0] = Item;

                VarTestStatus.IsReportNull[0] = false;
            }

            if (Fun_Act != FunType.Excel)
            {
                // The power test log call runs for every action except Excel.
                GenLog.SensorTest.PowerTest(LocalVariable.VarSenTest_Multi.handle, 0, 0, 0, false);
            }

            vfTestDataGridShowResult(Fun_Act, TestItemNameDefine.PowerTest, VarTestStatus.iFailCnts, true, Stage);
            LocalVariable.Var_Multi.MultiDev_SendMSG(GBV.MainFormHandle, enWM_MSG.LogWrite_SensorTest_Status, 1, GetStatus);

            ArrTestResult[TestItemNameDefine.PowerTest] = VarTestStatus;
            return true;
        }

        /// <summary>
        /// Follows the same dispatch as PowerTest_API: Init builds the layout, Execute and Excel
        /// run FWFixed_Test, and Execute returns false while AutoGen is enabled.
        /// </summary>
        bool FWFixed_API(params object[] Parameters)
        {
            FunType Fun_Act = (FunType)Parameters[0];

            switch (Fun_Act)
            {
                case FunType.Init:
                    return FWFixed_Init();
                case FunType.Execute:
                case FunType.Excel:
                    {
						if (Fun_Act == FunType.Execute)
                        {
                            if (m_AutoGen.m_setting.enable)
                            {
                                return false;
                            }

                            GBV.LogWrite("\r\n************Sensor Test - FW_Fixed************\r\n");
                        }

                        return FWFixed_Test(Parameters);
                    }
                case FunType.Save_Report:
                    return false;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Sizes one report page with one empty table and registers a hidden "Path" string spec
        /// with an empty default.
        /// </summary>
        public virtual bool FWFixed_Init()
        {
            var VarTestStatus = ArrTestResult[TestItemNameDefine.FWFixed];

            VarTestStatus.Spec_UI_PageName = Judgement.ReturnTestName(TestItemNameDefine.FWFixed);

            VarTestStatus.iResultCnts = 1;
            VarTestStatus.ReportPageName = new string[VarTestStatus.iResultCnts];
            VarTestStatus.RowHeaderName = new string[VarTestStatus.iResultCnts][];
            VarTestStatus.DT_ReportArr = new DataTable[VarTestStatus.iResultCnts];
            for (int i = 0; i < VarTestStatus.iResultCnts; i++)
            {
                VarTestStatus.DT_ReportArr[i] = new DataTable();
            }

            AddTestItemAttributes(ref VarTestStatus.SPEC, "Path", "", "{0:S}", enSPECShowType.OnlyInfo, enSPECFormat.Str, enSPECVisible.Hide);
            ArrTestResult[TestItemNameDefine.FWFixed] = VarTestStatus;
            return true;
        }

        /// <summary>
        /// Sets the firmware-fixed verdict from the first report line containing the second element
        /// of the item's DescArr(':'). The count is 1 if "NG" appears anywhere in that line,
        /// otherwise 0. The grid is updated, the status stored, and false returned.
        /// </summary>
        internal virtual bool FWFixed_Test(params object[] Parameters)
        {
            FunType Fun_Act = (FunType)Parameters[0];
            var RealPath = Parameters.Length > 3 ? (string)Parameters[3] : "";

            TestStatus VarTestStatus = ArrTestResult[TestItemNameDefine.FWFixed];

            var GetStatus = string.Format("{0}:{1}", TestItemNameDefine.FWFixed, m_iSelectedDev);
            LocalVariable.Var_Multi.MultiDev_SendMSG(GBV.MainFormHandle, enWM_MSG.LogWrite_SensorTest_Status, 0, GetStatus);

            var Data = _Report[TestItemNameDefine.FWFixed].Find(x => x.Contains(TestItemNameDefine.FWFixed.DescArr(':')[1]));

            if (!Data.Contains("NG"))
            {
                VarTestStatus.iFailCnts = 0;
            }
            else
            {
                VarTestStatus.iFailCnts = 1;
            }

            if (Fun_Act != FunType.Excel)
            {
                // The FwFixed log call is skipped for Excel.
                GenLog.SensorTest.FwFixed(LocalVariable.VarSenTest_Multi.handle, false, false);
            }

            vfTestDataGridShowResult(Fun_Act, TestItemNameDefine.FWFixed, VarTestStatus.iFailCnts, false, "");
            ArrTestResult[TestItemNameDefine.FWFixed] = VarTestStatus;
            return false;
        }

        /// <summary>
        /// Callback for a firmware verify result. It resets the report to one empty page that
        /// counts as filled, copies the firmware version into DevInfo[1], and sets the fail count
        /// from is_pass.
        /// </summary>
        void show_fw_verify_result(ref CommonFlow.SensorTest.fw_verify_result result, IntPtr data)
        {
            TestStatus VarTestStatus = ArrTestResult[TestItemNameDefine.FW_ICVerify];

            VarTestStatus.ReportPageName = new string[1];
            VarTestStatus.RowHeaderName = new string[1][];
            VarTestStatus.DT_ReportArr = new DataTable[1];
            VarTestStatus.DT_ReportArr[0] = new DataTable();

            VarTestStatus.IsReportNull = Enumerable.Repeat(false, 1).ToList();

            LocalVariable.VarUpgrade_Multi.DevInfo[1].FW_Ver = result.fw_ver.ToArray();
            // Only the first block_num CRC values are kept; for example, a block_num of 3 keeps
            // crc[0] to crc[2].
            LocalVariable.VarUpgrade_Multi.DevInfo[1].M_VerifyCodes = result.crc.Take((int)result.block_num).ToList();

            VarTestStatus.iFailCnts = result.is_pass ? 0 : 1;

            vfTestDataGridShowResult(FunType.Execute, TestItemNameDefine.FW_ICVerify, VarTestStatus.iFailCnts, false, "");
            ArrTestResult[TestItemNameDefine.FW_ICVerify] = VarTestStatus;
        }

        /// <summary>
        /// Callback for an IC verify result that builds one row per Testitem_IC_Verify value,
        /// showing the IC's reported value. The RowHeaderName and IsReportNull arrays for this item
        /// must already be allocated, since only their first entries are written.
        /// </summary>
        void show_ic_verify_result(ref CommonFlow.SensorTest.ic_verify_result result, IntPtr data)
        {
            TestStatus VarTestStatus = ArrTestResult[TestItemNameDefine.CID_PID_Verify];

            var Header = EnumTool.EnumToList<Testitem_IC_Verify>();

            VarTestStatus.DT_ReportArr[0] = new DataTable();

            var FieldValue = @"Test Result";
            VarTestStatus.DT_ReportArr[0].Columns.Add(FieldValue, typeof(string));

            VarTestStatus.RowHeaderName[0] = new string[Header.Count()];

            for (int i = 0; i < Header.Count(); i++)
            {
                var VerifyItem = Header.ToArray()[i];
                DataRow NewRow = VarTestStatus.DT_ReportArr[0].NewRow();
                NewRow[FieldValue] = "0";
                VarTestStatus.DT_ReportArr[0].Rows.Add(NewRow);

                VarTestStatus.RowHeaderName[0][i] = VerifyItem.ToString();

                bool bResult = false;
                string strReport = null;

                // Each row takes its own matched flag and the matching text. The channel row is
                // formatted as "X: n, Y: m".
                switch (VerifyItem)
                {
                    case Testitem_IC_Verify.Customer:
                        bResult = result.ic_type_matched;
                        strReport = new string(result.ic_name);
                        break;
                    case Testitem_IC_Verify.Interface:
                        bResult = result.interface_matched;
                        strReport = new string(result.ic_interface);
                        break;
                    case Testitem_IC_Verify.PID:
                        bResult = result.pid_matched;
                        strReport = new string(result.ic_pid);
                        break;
                    case Testitem_IC_Verify.Channel:
                        bResult = result.channel_matched;
                        strReport = string.Format("X: {0}, Y: {1}", result.ic_x_ch, result.ic_y_ch);
                        break;
                }

                // A failed item adds to the count, and its cell gets a leading "*" so the report
                // marks it.
                if (!bResult)
                {
                    VarTestStatus.iFailCnts += 1;
                    VarTestStatus.DT_ReportArr[0].Rows[i][0] = string.Format("*{0}", strReport);
                }
                else
                {
                    VarTestStatus.DT_ReportArr[0].Rows[i][0] = strReport;
                }

                VarTestStatus.IsReportNull[0] = false;
            }

            // The overall is_pass replaces the per-item count, so the grid gets 0 or 1. The "*"
            // marks still show which items failed.
            VarTestStatus.iFailCnts = result.is_pass ? 0 : 1;

            vfTestDataGridShowResult(FunType.Execute, TestItemNameDefine.CID_PID_Verify, VarTestStatus.iFailCnts, true, "");
            ArrTestResult[TestItemNameDefine.CID_PID_Verify] = VarTestStatus;
        }

        /// <summary>
        /// Callback for a short test result. It copies the raw arrays into the shared Short state
        /// and lays them out as a table, with X channels in the upper rows and Y channels in the
        /// lower rows. V3 results add leakage and difference rows. V6 results can add a converted
        /// resistance row.
        /// </summary>
        void show_short_test_result(ref CommonFlow.SensorTest.short_test_result result, IntPtr data)
        {
            TestStatus VarTestStatus = ArrTestResult[TestItemNameDefine.ShortTest];

            LocalVariable.VarSenTest_Multi.Short.x_raw_slk = result.x_slk.ToArray();
            LocalVariable.VarSenTest_Multi.Short.y_raw_slk = result.y_slk.ToArray();
            LocalVariable.VarSenTest_Multi.Short.x_node_failed = result.x_node_failed.ToArray();
            LocalVariable.VarSenTest_Multi.Short.y_node_failed = result.y_node_failed.ToArray();

            bool is_V3 = result.is_v3;
            if (is_V3)
            {
                // Leakage and difference arrays are copied only for V3 results, and only V3 reads
                // them.
                LocalVariable.VarSenTest_Multi.Short.x_raw_lk = result.x_lk.ToArray();
                LocalVariable.VarSenTest_Multi.Short.y_raw_lk = result.y_lk.ToArray();
                LocalVariable.VarSenTest_Multi.Short.x_diff = result.x_diff.ToArray();
                LocalVariable.VarSenTest_Multi.Short.y_diff = result.y_diff.ToArray();
            }

            // The profile INI is opened only so ConvertRes can read the "Short_Test" section.
            INI_Tool INI = new INI_Tool(LocalVariable.VarSenTest_Multi.strProfileAbsolutePath);

            VarTestStatus.RowHeaderName = new string[1][];
            if (is_V3)
            {
                VarTestStatus.RowHeaderName[0] = EnumTool.EnumToList<V3_ShortTestRowHeader>().Select(x => x.ToString()).ToArray();
            }
            else
            {
                // Header names containing "NULL" are shown blank, keeping spacer rows in the
                // layout without a label.
                if (GBV.bReportShowResistance)
                    VarTestStatus.RowHeaderName[0] = EnumTool.EnumToList<V6_ShortTestRowHeader_Res>().Select(x => x.ToString().Contains("NULL") ? "" : x.ToString()).ToArray();
                else
                    VarTestStatus.RowHeaderName[0] = EnumTool.EnumToList<V6_ShortTestRowHeader>().Select(x => x.ToString().Contains("NULL") ? "" : x.ToString()).ToArray();
            }

            VarTestStatus.DT_ReportArr = new DataTable[1];
            VarTestStatus.DT_ReportArr[0] = new DataTable();
            // The column count fits the longer axis plus the keys. For example, X=10, Y=6 and
            // key=2 give 12 columns.
            for (int i = 0; i < Math.Max(result.X, result.Y) + result.key; i++)
            {
                VarTestStatus.DT_ReportArr[0].Columns.Add(string.Format("{0}", i + 1), typeof(string));
            }

            // One empty row is added per header name, so the row count follows the chosen header
            // enum.
            for (int i = 0; i < VarTestStatus.RowHeaderName[0].Length; i++)
            {
                DataRow NewRow = VarTestStatus.DT_ReportArr[0].NewRow();
                VarTestStatus.DT_ReportArr[0].Rows.Add(NewRow);
            }

            //X
            for (int i = 0; i < result.X + (result.key > 0 ? result.key : 0); i++)
            {
                int Offset = is_V3 ? (0) : (0);
                VarTestStatus.DT_ReportArr[0].Rows[Offset + 0][i] = string.Format(i < result.X ? "X_{0:d}" : "KeyX_{0:d}", i < result.X ? i + 1 : i + 1 - result.X);

                // A failed node gets a "*" on its raw values; the difference row carries no mark.
                bool bResult = LocalVariable.VarSenTest_Multi.Short.x_node_failed[i];

                if (is_V3)
                {
                    VarTestStatus.DT_ReportArr[0].Rows[1][i] = string.Format(bResult ? "*{0}" : "{0}", LocalVariable.VarSenTest_Multi.Short.x_raw_slk[i]);
                    VarTestStatus.DT_ReportArr[0].Rows[2][i] = string.Format(bResult ? "*{0}" : "{0}", LocalVariable.VarSenTest_Multi.Short.x_raw_lk[i]);
                    VarTestStatus.DT_ReportArr[0].Rows[3][i] = string.Format("{0}", LocalVariable.VarSenTest_Multi.Short.x_diff[i]);
                }
                else
                {
                    VarTestStatus.DT_ReportArr[0].Rows[1][i] = string.Format(bResult ? "*{0}" : "{0}", LocalVariable.VarSenTest_Multi.Short.x_raw_slk[i]);
                    // The resistance row is filled only when resistance display is on, converting
                    // the same raw value through ConvertRes.
                    if (GBV.bReportShowResistance)
                        VarTestStatus.DT_ReportArr[0].Rows[2][i] = string.Format(bResult ? "*{0}" : "{0}", m_GBV_globe._CDCTool_.ConvertRes(INI, "Short_Test", LocalVariable.VarSenTest_Multi.Short.x_raw_slk[i]));
                }
            }

            //Y
            for (int i = 0; i < result.Y + (result.key > 0 ? 1 : 0); i++)
            {
                // The Y rows start at 4 for V3, after four X rows, and at 3 for V6, after three X
                // rows.
                int Offset = is_V3 ? (4) : (3);

                VarTestStatus.DT_ReportArr[0].Rows[Offset + 0][i] = string.Format(i < result.Y ? "Y_{0:d}" : "KeyY_{0:d}", i < result.Y ? i + 1 : 1);

                bool bResult = LocalVariable.VarSenTest_Multi.Short.y_node_failed[i];

                if (is_V3)
                {
                    VarTestStatus.DT_ReportArr[0].Rows[Offset + 1][i] = string.Format(bResult ? "*{0}" : "{0}", LocalVariable.VarSenTest_Multi.Short.y_raw_slk[i]);
                    VarTestStatus.DT_ReportArr[0].Rows[Offset + 2][i] = string.Format(bResult ? "*{0}" : "{0}", LocalVariable.VarSenTest_Multi.Short.y_raw_lk[i]);
                    VarTestStatus.DT_ReportArr[0].Rows[Offset + 3][i] = string.Format("{0}", LocalVariable.VarSenTest_Multi.Short.y_diff[i]);
                }
                else
                {
                    VarTestStatus.DT_ReportArr[0].Rows[Offset + 1][i] = string.Format(bResult ? "*{0}" : "{0}", LocalVariable.VarSenTest_Multi.Short.y_raw_slk[i]);
                    if (GBV.bReportShowResistance)
                        VarTestStatus.DT_ReportArr[0].Rows[Offset + 2][i] = string.Format(bResult ? "*{0}" : "{0}", m_GBV_globe._CDCTool_.ConvertRes(INI, "Short_Test", LocalVariable.VarSenTest_Multi.Short.y_raw_slk[i]));
                }
            }

            VarTestStatus.IsReportNull[0] = false;
            // The fail count comes only from is_pass, whatever the per-node marks show.
            VarTestStatus.iFailCnts = result.is_pass ? 0 : 1;

            vfTestDataGridShowResult(FunType.Execute, TestItemNameDefine.ShortTest, VarTestStatus.iFailCnts, true, "");

            ArrTestResult[TestItemNameDefine.ShortTest] = VarTestStatus;
        }
    }
}
