/*
 * Runs a sensor test on one opened device from an INI profile and writes the results as a text
 * report, or reads such a report back. The constructor gives every test item an empty status in
 * ArrTestResult, registers the item APIs and hooks the engine's result callbacks to this instance.
 * SensorTest runs each API's Init, builds the line-test specs, loads profile values into the specs
 * and runs the engine. It then splits the engine's output into per-item sections in _Report and
 * lets the APIs build pages from them. Items record pass or fail in m_ItemPass, and only those
 * items reach the report file.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using CommonExt;
using ThirdPartyTools;

namespace FuncMethodCmd
{
    /// <summary>
    /// 感測測試：依 profile 對一個裝置執行各測試項目，結果成為報表頁面並寫入報表檔
    /// </summary>
    public partial class SensorTestTool
    {
        #region Variable Define
        /// <summary>
        /// 測試項目的名稱
        /// </summary>
        public class Judgement_T
        {
            /// <summary>
            /// 報表上的名稱 (TestItemNameDefine 的 Description "代號:名稱")
            /// </summary>
            public string ReturnTestName(TestItemNameDefine item)
            {
                // Takes element 1 of DescArr(':'), the name part of a 'code:name' description.
                // ReportLines writes '[name],' headers with it and ReportSections matches them
                // with it, so changing it changes the report format both ways.
                return item.DescArr(':')[1];
            }
        }

        /// <summary>
        /// 自動產生報表的設定；啟用時不執行電源與韌體固定測試
        /// </summary>
        public class AutoGen_T
        {
            public struct Setting_T
            {
                public bool enable;
            }

            public Setting_T m_setting;
        }

        /// <summary>
        /// Taken from the global flow in the constructor. The paint tool arrays used by the line
        /// test live here.
        /// </summary>
        NotStaticVar LocalVariable;
        GBV.Globe_T m_GBV_globe;
        /// <summary>
        /// Index into StaticVar.lsMain_USBDevInfo, used when SensorTest picks the device record to
        /// test.
        /// </summary>
        int m_iSelectedDev;
        Judgement_T Judgement = new Judgement_T();
        DynamicTool MyTool = new DynamicTool();
        AutoGen_T m_AutoGen = new AutoGen_T();

        /// <summary>
        /// 每個測試項目的規格與報表頁面
        /// </summary>
        public Dictionary<TestItemNameDefine, MultiSenTest_VAR.TestStatus> ArrTestResult = new Dictionary<TestItemNameDefine, MultiSenTest_VAR.TestStatus>();

        /// <summary>
        /// 報表檔中每個測試項目的各行
        /// </summary>
        Dictionary<TestItemNameDefine, List<string>> _Report = new Dictionary<TestItemNameDefine, List<string>>();

        /// <summary>
        /// 每個測試項目的結果 (vfTestDataGridShowResult)
        /// </summary>
        public Dictionary<TestItemNameDefine, bool> m_ItemPass = new Dictionary<TestItemNameDefine, bool>();

        /// <summary>
        /// 由報表讀回的測試項目與其 API
        /// </summary>
        Dictionary<TestItemNameDefine, Func<object[], bool>> m_TestAPI;

        /// <summary>
        /// profile 的區段與其測試項目
        /// </summary>
        static readonly Dictionary<string, TestItemNameDefine> m_Sections = new Dictionary<string, TestItemNameDefine>
        {
            { "IC_Verify", TestItemNameDefine.CID_PID_Verify }, { "FW_Verify", TestItemNameDefine.FW_ICVerify }, { "FW_Fixed", TestItemNameDefine.FWFixed },
            { "Power_Test", TestItemNameDefine.PowerTest }, { "PwrTrack_Test", TestItemNameDefine.PwrTrackResult }, { "Open_Test", TestItemNameDefine.IC_Open },
            { "Short_Test", TestItemNameDefine.ShortTest }, { "MicroOpen_Test", TestItemNameDefine.MicroOpen }, { "Uniformity_Test", TestItemNameDefine.Uniformity },
            { "P2P_Test", TestItemNameDefine.P2PDelta }, { "Line_Test", TestItemNameDefine.LineTest },
        };
        #endregion

        /// <summary>
        /// gbv 的 _DeviceMain 為已開啟的裝置，iSelectedDev 為它在 StaticVar.lsMain_USBDevInfo 的位置
        /// </summary>
        public SensorTestTool(GBV gbv, int iSelectedDev)
        {
            m_GBV_globe = gbv.Globe_Multi;
            LocalVariable = m_GBV_globe.m_Flow.LocalVariable;
            m_iSelectedDev = iSelectedDev;
            // Every enum value gets a status with one page named after the item, an empty table
            // flagged null and an empty SPEC. Indexing ArrTestResult therefore never misses, and
            // ReportSections can match any item's header.
            foreach (TestItemNameDefine item in Enum.GetValues(typeof(TestItemNameDefine)))
            {
                ArrTestResult[item] = new MultiSenTest_VAR.TestStatus
                {
                    SPEC = new List<MultiSenTest_VAR._SPEC_>(), Spec_UI_PageName = Judgement.ReturnTestName(item), strErrCode = "", iResultCnts = 1, iTestSequence = (int)item,
                    ReportPageName = new[] { Judgement.ReturnTestName(item) }, RowHeaderName = new string[1][], DT_ReportArr = new[] { new DataTable() }, IsReportNull = new List<bool> { true }
                };
            }

            // Only PowerTest and FWFixed have APIs. SensorTest calls these for Init and Execute,
            // and ReadReport calls them for Excel, each time with a one-element array holding the
            // FunType.
            m_TestAPI = new Dictionary<TestItemNameDefine, Func<object[], bool>> { { TestItemNameDefine.PowerTest, PowerTest_API }, { TestItemNameDefine.FWFixed, FWFixed_API } };
            // Each callback is assigned, not added, so the most recently constructed
            // SensorTestTool replaces any handlers set before it.
            CommonFlow.SensorTest.on_fw_verify = show_fw_verify_result;
            CommonFlow.SensorTest.on_fw_fixed = show_fw_fixed_result;
            CommonFlow.SensorTest.on_ic_verify = show_ic_verify_result;
            CommonFlow.SensorTest.on_short_test = show_short_test_result;
            CommonFlow.SensorTest.on_open_test = show_open_test_result;
            CommonFlow.SensorTest.on_mopen_test = show_mopen_test_result;
            CommonFlow.SensorTest.on_uniformity_test = show_uniformity_test_result;
            CommonFlow.SensorTest.on_p2p_test = show_p2p_test_result;
            CommonFlow.SensorTest.on_power_test = show_power_test_result;
            CommonFlow.SensorTest.on_progress = test_progress;
            CommonFlow.SensorTest.on_get_edid = get_edid;
        }

        #region Sensor test
        /// <summary>
        /// 依 profile 執行感測測試並寫入報表檔，每個項目都通過回傳 true
        /// </summary>
        /// <param name="strProfile"></param>
        /// <param name="strReport"></param>
        /// <returns></returns>
        public bool SensorTest(string strProfile, string strReport)
        {
            // The absolute path goes into the shared variables, while INI_Tool below still
            // receives the path as given.
            LocalVariable.VarSenTest_Multi.strProfileAbsolutePath = Path.GetFullPath(strProfile);
            INI_Tool profile = new INI_Tool(strProfile);
            // Cleared first, because the return value and the report file are built only from
            // results recorded during this run.
            m_ItemPass.Clear();

            // Init: each item's own setup, then the profile's values into its spec.
            foreach (var item in m_TestAPI)
                item.Value(new object[] { FunType.Init });
            // 'Patterns' is a comma list: 'RectanglePhysical, XcrossPhysical' gives two patterns.
            // Empty entries are dropped, and an empty value gives an empty list, for which
            // vbLineTest_Init adds no pattern specs.
            List<enPaintTestPattern> lsPattern = profile.IniReadValue("Line_Test", "Patterns", "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(x => EnumTool.ParseEnum<enPaintTestPattern>(x.Trim())).ToList();
            vbLineTest_Init(lsPattern);
            foreach (var section in m_Sections)
                LoadProfileSpec(profile, section.Key, section.Value);
            // Short_Test is loaded twice: once into ShortTest through the table above, and again
            // here into SenShortTest.
            LoadProfileSpec(profile, "Short_Test", TestItemNameDefine.SenShortTest);

            USBHID_DATA dev = StaticVar.lsMain_USBDevInfo[m_iSelectedDev];
            // The engine returns the report lines, or null when the panel could not be read. On
            // null no report file is written and the result is false.
            List<string> report = CommonFlow.SensorTest.run(m_GBV_globe._DeviceMain, dev, profile);
            if (report == null)
            {
                StaticVar.LogWrite("Sensor test: the panel could not be read\r\n");
                return false;
            }
            // Replaces the sections kept from any earlier run or read.
            _Report = ReportSections(report);

            // The items that give their pages from the report lines; the engine's verdict stands.
            foreach (var item in m_TestAPI.Where(x => _Report.ContainsKey(x.Key)))
            {
                MultiSenTest_VAR.TestStatus status = ArrTestResult[item.Key];
                // A section's first line is always its header. '[Name],OK' gives 0 failures, while
                // '[Name],NG' or any other ending gives 1.
                status.iFailCnts = _Report[item.Key][0].EndsWith(",OK") ? 0 : 1;
                // Written back before Execute so the API reads the updated fail count from
                // ArrTestResult.
                ArrTestResult[item.Key] = status;
                item.Value(new object[] { FunType.Execute });
            }
            // The line test runs only when [TestItem] Line_Test is true, and it gets the same
            // pattern list used for Init.
            if (profile.IniReadBool("TestItem", "Line_Test", false))
                vbLineTest_Test(FunType.Execute, lsPattern);

            // Only items that recorded a result are written, each as its header line followed by
            // its pages, in m_ItemPass's key order.
            File.WriteAllLines(strReport, m_ItemPass.Keys.SelectMany(ReportLines));
            StaticVar.LogWrite("Sensor test report: {0}\r\n", strReport);
            // An empty m_ItemPass means nothing reported a result, and that counts as failure
            // rather than as all passed.
            return m_ItemPass.Count > 0 && m_ItemPass.Values.All(x => x);
        }

        /// <summary>
        /// 讀回報表檔 (FunType.Excel)：電源、韌體固定與畫線測試的結果，每個項目都通過回傳 true
        /// </summary>
        /// <param name="strReport"></param>
        /// <returns></returns>
        public bool ReadReport(string strReport)
        {
            m_ItemPass.Clear();
            // Reading back touches neither the device nor a profile; the sections come straight
            // from the file's lines.
            _Report = ReportSections(new Tools.ProcessorTools.Report_Processor(strReport).lsReport);
            // Excel mode runs only for API items present in the file. The line test runs only when
            // a LineTest section exists, and then with an empty pattern list.
            foreach (var item in m_TestAPI.Where(x => _Report.ContainsKey(x.Key)))
                item.Value(new object[] { FunType.Excel });
            if (_Report.ContainsKey(TestItemNameDefine.LineTest))
                vbLineTest_Test(FunType.Excel, new List<enPaintTestPattern>());
            return m_ItemPass.Count > 0 && m_ItemPass.Values.All(x => x);
        }

        /// <summary>
        /// 報表的各行依 "[名稱],OK|NG" 分成每個測試項目的區段
        /// </summary>
        Dictionary<TestItemNameDefine, List<string>> ReportSections(List<string> lines)
        {
            Dictionary<TestItemNameDefine, List<string>> sections = new Dictionary<TestItemNameDefine, List<string>>();
            List<string> section = null;
            foreach (string line in lines)
            {
                // A line starts a section when it begins with '[name],' for any item; if two items
                // share a name, the first key found wins. Example: '[A],OK', '(X)', ',1', '[B],NG'
                // gives A three lines and B one. Lines before the first header are dropped.
                TestItemNameDefine[] item = ArrTestResult.Keys.Where(x => line.StartsWith(string.Format("[{0}],", Judgement.ReturnTestName(x)))).ToArray();
                if (item.Length > 0)
                    sections[item[0]] = section = new List<string>();
                if (section != null)
                    section.Add(line);
            }
            return sections;
        }

        /// <summary>
        /// 一個測試項目在報表中的各行："[名稱],OK|NG"，再每頁的 "(欄位)" 與各列
        /// </summary>
        List<string> ReportLines(TestItemNameDefine item)
        {
            MultiSenTest_VAR.TestStatus status = ArrTestResult[item];
            // m_ItemPass must hold the item, or the lookup throws. SensorTest calls this only for
            // m_ItemPass's own keys.
            List<string> lines = new List<string> { string.Format("[{0}],{1}", Judgement.ReturnTestName(item), m_ItemPass[item] ? "OK" : "NG") };
            for (int page = 0; status.DT_ReportArr != null && page < status.DT_ReportArr.Length; page++)
            {
                DataTable dt = status.DT_ReportArr[page];
                // Pages with no table, no columns or a true IsReportNull flag are left out
                // entirely, name line included.
                if (dt == null || dt.Columns.Count == 0 || (status.IsReportNull != null && page < status.IsReportNull.Count && status.IsReportNull[page]))
                    continue;
                // The '<name>' line is written only when the page has a name.
                if (status.ReportPageName != null && page < status.ReportPageName.Length && status.ReportPageName[page] != null)
                    lines.Add(string.Format("<{0}>", status.ReportPageName[page]));
                // Example: a page 'P' with columns X and Y and one row 1,2 with no row header
                // gives '<P>', '(X,Y)' and ',1,2'.
                lines.Add(string.Format("({0})", string.Join(",", dt.Columns.Cast<DataColumn>().Select(x => x.ColumnName))));
                for (int row = 0; row < dt.Rows.Count; row++)
                {
                    string[] header = (status.RowHeaderName != null && page < status.RowHeaderName.Length) ? status.RowHeaderName[page] : null;
                    // A missing row header becomes an empty string, so every row line still starts
                    // with a comma.
                    string strHeader = (header != null && row < header.Length) ? header[row] : "";
                    lines.Add(strHeader + "," + string.Join(",", dt.Rows[row].ItemArray));
                }
            }
            return lines;
        }

        /// <summary>
        /// profile 區段的每個值寫入測試項目的規格
        /// </summary>
        void LoadProfileSpec(INI_Tool profile, string section, TestItemNameDefine item)
        {
            MultiSenTest_VAR.TestStatus status = ArrTestResult[item];
            // A null key list from the profile is treated as empty and leaves the spec unchanged.
            foreach (var value in profile.IniReadAllKeysandValuesByString(section) ?? new Dictionary<string, string>())
            {
                // Matching is by exact name, and the first spec with that name is the one updated.
                int idx = status.SPEC.FindIndex(x => x.Name == value.Key);
                if (idx < 0)
                    AddTestItemAttributes(ref status.SPEC, value.Key, value.Value, "", enSPECShowType.OnlyInfo, enSPECFormat.Str, enSPECVisible.Show);
                else
                    status.SPEC[idx].dtValue.Rows[0][0] = value.Value;
            }
            ArrTestResult[item] = status;
        }
        #endregion

        #region Spec
        /// <summary>
        /// 加入一個規格，值放在 dtValue
        /// </summary>
        void AddTestItemAttributes(ref List<MultiSenTest_VAR._SPEC_> spec, object name, object value, string format, enSPECShowType showType, enSPECFormat specFormat, enSPECVisible visible, int max = 0, int min = 0)
        {
            // The name may be any object and its ToString gives the spec name, so an enum value
            // gives its member name.
            spec.Add(NewSpec(name.ToString(), value, format, showType, specFormat, visible, max, min));
        }

        /// <summary>
        /// 畫線測試 pattern (testItem) 的參數
        /// </summary>
        void AddLineTestItemAttributes(ref List<MultiSenTest_VAR._SPEC_> spec, string testItem, string name, string value)
        {
            // Shown as visible plain text with no options and zero limits.
            AddLineTestItemAttributes(ref spec, testItem, name, value, "", enSPECShowType.Text, enSPECFormat.String, enSPECVisible.Visible);
        }

        void AddLineTestItemAttributes(ref List<MultiSenTest_VAR._SPEC_> spec, string testItem, string name, object value, enSPECShowType showType, enSPECFormat format, enSPECVisible visible, int max = 0, int min = 0)
        {
            // The parent is found by Name == testItem among the top-level specs, so it must be
            // added first. With several matches, the first one receives the parameter.
            spec.Find(x => x.Name == testItem).lsDrawingSpec.Add(NewSpec(name, value, "", showType, format, visible, max, min));
        }

        void AddLineTestItemAttributes(ref List<MultiSenTest_VAR._SPEC_> spec, string testItem, string name, object value, string options, enSPECShowType showType, enSPECFormat format, enSPECVisible visible)
        {
            // Like the overload above, but it takes an options string for combo boxes and sets no
            // limits.
            spec.Find(x => x.Name == testItem).lsDrawingSpec.Add(NewSpec(name, value, options, showType, format, visible, 0, 0));
        }

        static MultiSenTest_VAR._SPEC_ NewSpec(string name, object value, string format, enSPECShowType showType, enSPECFormat specFormat, enSPECVisible visible, int max, int min)
        {
            // The value is kept twice as the same invariant-culture string: in a one-cell table,
            // which LoadProfileSpec overwrites and GetSpecData reads, and in strDefaultValue. For
            // example, true becomes 'True' and 5 becomes '5'.
            DataTable dtValue = new DataTable();
            dtValue.Columns.Add("Value", typeof(string));
            dtValue.Rows.Add(Convert.ToString(value, CultureInfo.InvariantCulture));
            return new MultiSenTest_VAR._SPEC_
            {
                Name = name, strDataFormat = format, strDefaultValue = Convert.ToString(value, CultureInfo.InvariantCulture), bTestEn = true, ShowType = showType,
                Format = specFormat, Visible = visible, Max = max, Min = min, dtValue = dtValue, lsDrawingSpec = new List<MultiSenTest_VAR._SPEC_>()
            };
        }

        /// <summary>
        /// 規格 key 的值，沒有此規格時為 default
        /// </summary>
        void GetSpecData<T>(List<MultiSenTest_VAR._SPEC_> spec, string key, out T value)
        {
            // A null list or missing key gives default(T), such as 0 for int. Otherwise the cell
            // is converted with the invariant culture, so '12' read as int gives 12; text that
            // does not convert makes Convert.ChangeType throw.
            int idx = (spec == null) ? -1 : spec.FindIndex(x => x.Name == key);
            value = (idx < 0) ? default(T) : (T)Convert.ChangeType(spec[idx].dtValue.Rows[0][0], typeof(T), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 顯示一個測試項目的結果 (寫入 Log；頁面在項目存回 ArrTestResult 後寫入報表檔)
        /// </summary>
        void vfTestDataGridShowResult(FunType act, TestItemNameDefine item, int failCnts, bool flag, string stage = "")
        {
            // A later call for the same item overwrites its verdict, and zero failures means pass.
            // The log reads like 'Name (stage): PASS', with the parentheses left out when stage is
            // empty.
            m_ItemPass[item] = failCnts == 0;
            StaticVar.LogWrite("{0}{1}: {2}\r\n", Judgement.ReturnTestName(item), (stage == "") ? "" : " (" + stage + ")", (failCnts == 0) ? "PASS" : "FAIL");
        }
        #endregion

        #region Line test patterns
        // The patterns below are drawn by a finger or pen on the paint tool's window, which this
        // program does not have; vbLineTest_Test calls them only for a spec named both "Paint_..."
        // and a pattern's name, which none is.
        void UpdatePatternColor(MultiSenTest_VAR._SPEC_ spec)
        {
            MultiSenTest_VAR._SPEC_ pen = spec.lsDrawingSpec.Find(x => x.Name == "PenColor");
            // When the found entry has a name, slot 0 of _BasicColor_ takes the colour named by
            // strDefaultValue. It does not read the dtValue cell that profile loading overwrites.
            if (pen.Name != null)
                LocalVariable.PaintTool_Var._BasicColor_[0] = Color.FromName(pen.strDefaultValue);
        }

        bool RectangleLineTest(MultiSenTest_VAR._SPEC_ spec, ref MultiSenTest_VAR.TestStatus status, IntPtr handle)
        {
            // Each pattern test ignores its handle and ends in PatternNotDrawn, so it returns
            // false.
            return PatternNotDrawn(spec, ref status);
        }

        bool RectangleLineTest3(MultiSenTest_VAR._SPEC_ spec, ref MultiSenTest_VAR.TestStatus status, IntPtr handle)
        {
            return PatternNotDrawn(spec, ref status);
        }

        bool CrossLineTest(MultiSenTest_VAR._SPEC_ spec, ref MultiSenTest_VAR.TestStatus status, IntPtr handle)
        {
            return PatternNotDrawn(spec, ref status);
        }

        bool CrossLineTest3(MultiSenTest_VAR._SPEC_ spec, ref MultiSenTest_VAR.TestStatus status, IntPtr handle)
        {
            return PatternNotDrawn(spec, ref status);
        }

        bool TrajectoryTest(MultiSenTest_VAR._SPEC_ spec, ref MultiSenTest_VAR.TestStatus status, IntPtr handle)
        {
            return PatternNotDrawn(spec, ref status);
        }

        bool DetectFingersTest(ref MultiSenTest_VAR.TestStatus status, IntPtr handle)
        {
            // No spec is passed in, so one named after the current pattern is built just for the
            // error text.
            return PatternNotDrawn(new MultiSenTest_VAR._SPEC_ { Name = LocalVariable.PaintTool_Var.g_NowTestPattern.ToString() }, ref status);
        }

        bool PatternNotDrawn(MultiSenTest_VAR._SPEC_ spec, ref MultiSenTest_VAR.TestStatus status)
        {
            // Sets the item's error text, such as 'XcrossPhysical: no paint tool window to draw
            // on', logs it and returns false. The caller sees the text through the ref status.
            status.strErrCode = string.Format("{0}: no paint tool window to draw on", spec.Name);
            StaticVar.LogWrite(status.strErrCode + "\r\n");
            return false;
        }
        #endregion
    }
}
