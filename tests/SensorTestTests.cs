/*
 * Runs the console program's sensor test against emulated touch controllers and checks the CSV
 * report it writes. Each process test adds a controller, sometimes with fault or key settings, and
 * calls RunSensorTest, which copies the shipped profile with text swaps, runs the program, checks
 * its exit code and returns the single report. Failed pulls the names of the NG items out of that
 * report. The last two tests build a SensorTestTool in-process: one reads a saved report back and
 * one builds the line-test specs.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CommonExt;
using FuncMethodCmd;
using ITS_Console;
using Xunit;

namespace ITS.Tests
{
    /// <summary>
    /// /SensorTest: with the shipped profile on emulated panels, run as a process, and the report read back.
    /// </summary>
    public class SensorTestTests
    {
        /// <summary>
        /// Every item the shipped profile runs, in report order. FW Verify is not here because the
        /// firmware-verify test turns it on by swapping FW_Verify=False for True.
        /// </summary>
        static readonly string[] AllItems = { "IC Verify", "FW Fixed", "Power Track", "Open Test", "Short Test", "Micro Open Test", "Uniformity Test", "P2P Test", "Power Test", "Line Test" };

        /// <summary>Runs the shipped profile, changed by the replacements, and returns the report's lines.</summary>
        static string[] RunSensorTest(ConsoleRun run, int expectedCode, params string[] replacements)
        {
            string profile = File.ReadAllText(Path.Combine(ConsoleRun.ProgramFolder, "SensorTest.ini"));
            for (int i = 0; i < replacements.Length; i += 2)
                profile = profile.Replace(replacements[i], replacements[i + 1]);
            File.WriteAllText(Path.Combine(run.Folder, "profile.ini"), profile);
            Assert.Equal(expectedCode, run.Run("/SensorTest:profile.ini"));
            // Single throws unless exactly one report matches, so a test that runs twice in one
            // folder must delete the first report in between.
            return File.ReadAllLines(Directory.GetFiles(run.Folder, "SensorTest_*.csv").Single());
        }

        /// <summary>
        /// For "[Short Test],NG", which is 15 characters long, Substring(1, 15 - 5) drops the
        /// leading '[' and the trailing "],NG" and keeps "Short Test". The names keep their report
        /// order.
        /// </summary>
        static string[] Failed(string[] report)
        {
            return report.Where(x => x.StartsWith("[") && x.EndsWith("],NG")).Select(x => x.Substring(1, x.Length - 5)).ToArray();
        }

        [Fact]
        public void GoodPanel_PassesEveryEnabledItemWithTheDevicesValues()
        {
            using (EmulatedDevices devices = new EmulatedDevices())
            using (ConsoleRun run = new ConsoleRun())
            {
                devices.AddController();
                string[] report = RunSensorTest(run, 0);
                Assert.Contains("Sensor test: PASS", run.Output);
                // The comparison is by sequence, so it checks the order of the items as well as
                // their OK verdicts.
                Assert.Equal(AllItems.Select(x => "[" + x + "],OK"), report.Where(x => x.StartsWith("[")));
                // The open test's first row: the emulated panel's 3000 + (7x + 13y) % 41 - 20.
                Assert.Contains(report, x => x.StartsWith("Y_1,2980,2987,2994,3001,3008,3015,2981,"));
                Assert.Contains("TargetV_Dec,33", report);
                Assert.Contains("Customer,TC2510", report);
                // A '*' marks a value outside its spec, so a good panel's report has none.
                Assert.DoesNotContain(report, x => x.Contains("*"));
            }
        }

        /// <summary>
        /// Each case is one fault setting for the emulated panel, the items expected to fail in
        /// report order, and one starred value that must show up in the report.
        /// </summary>
        [Theory]
        [InlineData("OpenNodes=3,4", "Open Test,Micro Open Test,Uniformity Test", ",*150,")]
        [InlineData("ShortLines=X5", "Short Test", ",*800,")]
        [InlineData("WeakArea=0,0,19,11", "Uniformity Test", ",*2380,")]
        [InlineData("NoisyNodes=2,2", "P2P Test", ",*180,")]
        [InlineData("LVDFlag=1", "Power Track", ",*NG(0x01)")]
        public void PanelFault_FailsItsItemsAndMarksTheValues(string fault, string items, string marked)
        {
            using (EmulatedDevices devices = new EmulatedDevices())
            using (ConsoleRun run = new ConsoleRun())
            {
                // The trailing CRLF ends the fault's setting line in the controller's extra text.
                devices.AddController(extra: fault + "\r\n");
                string[] report = RunSensorTest(run, ConsoleRun.Code(ErrorCodes.ITS_ERR_OTHERS_NG));
                // Split turns the comma list into the expected names, which are compared in report
                // order.
                Assert.Equal(items.Split(','), Failed(report));
                Assert.Contains(report, x => x.Contains(marked));
                Assert.Contains("Sensor test: FAIL", run.Output);
            }
        }

        [Fact]
        public void ShortTest_OfAV3Ic_ReportsLeakageAndItsDifference()
        {
            using (EmulatedDevices devices = new EmulatedDevices())
            using (ConsoleRun run = new ConsoleRun())
            {
                // Two shorted lines, Y2 and X0, separated by ';', on a controller using protocol
                // 3.
                devices.AddController(extra: "ShortLines=Y2;X0\r\n", protocol: 3);
                string[] report = RunSensorTest(run, ConsoleRun.Code(ErrorCodes.ITS_ERR_OTHERS_NG));
                Assert.Equal(new[] { "Short Test" }, Failed(report));
                // X0 is the first value in the row and is starred.
                Assert.Contains(report, x => x.StartsWith("X_SLK,*800,23,26,"));
                Assert.Contains(report, x => x.StartsWith("X_LK,*805,28,31,"));
                // X_Diff is LK minus SLK: 805 - 800, 28 - 23 and 31 - 26 all give 5.
                Assert.Contains(report, x => x.StartsWith("X_Diff,5,5,5,"));
                // Y2 is the third value in the row and is starred.
                Assert.Contains(report, x => x.StartsWith("Y_SLK,22,25,*800,"));
            }
        }

        [Fact]
        public void V3IcWithKeys_PassesWithItsKeyChannelsAndKeyPages()
        {
            using (EmulatedDevices devices = new EmulatedDevices())
            using (ConsoleRun run = new ConsoleRun())
            {
                devices.AddController(extra: "Keys=3\r\n", protocol: 3);
                string[] report = RunSensorTest(run, 0);
                Assert.Equal(AllItems.Select(x => "[" + x + "],OK"), report.Where(x => x.StartsWith("[")));
                // The last three X_Diff values are 0.
                Assert.Contains(report, x => x.StartsWith("X_Diff,") && x.EndsWith(",0,0,0"));
                // The key channels come right after the last Y channel, Y_12.
                Assert.Contains(report, x => x.StartsWith("Y_Channel,") && x.Contains(",Y_12,KeyY_1,"));
                // The shipped profile turns on the uniformity test's key pages.
                Assert.Contains("<MAX_Index_without_Key>", report);
                Assert.Contains("<MIN_Index_without_Key>", report);
            }
        }

        [Fact]
        public void WrongIcOrFirmware_FailsTheVerifyItems()
        {
            using (EmulatedDevices devices = new EmulatedDevices())
            using (ConsoleRun run = new ConsoleRun())
            {
                // The controller reports a different IC from the TC2510 that the good-panel report
                // shows, and the profile's firmware version is swapped so it no longer matches
                // either. Both verify items fail and the Customer value is starred.
                devices.AddController(ic: "TC2620");
                string[] report = RunSensorTest(run, ConsoleRun.Code(ErrorCodes.ITS_ERR_OTHERS_NG), "Version=06.00.01.00", "Version=06.00.02.00");
                Assert.Equal(new[] { "IC Verify", "FW Fixed" }, Failed(report));
                Assert.Contains("Customer,*TC2620", report);
            }
        }

        [Fact]
        public void FirmwareVerify_ComparesTheIcsBlocksWithTheHexFile()
        {
            using (EmulatedDevices devices = new EmulatedDevices())
            using (ConsoleRun run = new ConsoleRun())
            {
                devices.AddController();
                // same.hex adds no blocks and other.hex sets one byte at 0x4000, so only the
                // second should differ from the IC's blocks.
                FirmwareUpgradeTests.WriteHex(Path.Combine(run.Folder, "same.hex"), "TC2510", 1, new Dictionary<int, byte[]>());
                FirmwareUpgradeTests.WriteHex(Path.Combine(run.Folder, "other.hex"), "TC2510", 1, new Dictionary<int, byte[]> { { 0x4000, new byte[] { 1 } } });
                // The swaps turn verify on and point the empty Hex= key at the file. The first run
                // must pass with exit code 0.
                RunSensorTest(run, 0, "FW_Verify=False", "FW_Verify=True", "Hex=", "Hex=" + Path.Combine(run.Folder, "same.hex"));
                // This removes the first report so that RunSensorTest's Single finds only the
                // second one.
                File.Delete(Directory.GetFiles(run.Folder, "SensorTest_*.csv").Single());
                string[] report = RunSensorTest(run, ConsoleRun.Code(ErrorCodes.ITS_ERR_OTHERS_NG), "FW_Verify=False", "FW_Verify=True", "Hex=", "Hex=" + Path.Combine(run.Folder, "other.hex"));
                Assert.Equal(new[] { "FW Verify" }, Failed(report));
            }
        }

        [Fact]
        public void SavedReport_IsReadBackWithTheSameVerdicts()
        {
            using (EmulatedDevices devices = new EmulatedDevices())
            using (ConsoleRun run = new ConsoleRun())
            {
                // Retry=5 makes the Power Test fail, and the version swap fails FW Fixed.
                devices.AddController(extra: "Retry=5\r\n");
                string[] report = RunSensorTest(run, ConsoleRun.Code(ErrorCodes.ITS_ERR_OTHERS_NG), "Version=06.00.01.00", "Version=06.00.09.00");
                Assert.Equal(new[] { "FW Fixed", "Power Test" }, Failed(report));

                SensorTestTool tool = new SensorTestTool(new GBV(), 0);
                // ReadReport returns false for a report that holds failed items.
                Assert.False(tool.ReadReport(Directory.GetFiles(run.Folder, "SensorTest_*.csv").Single()));
                // Only these three items are read back into m_ItemPass, in this order, and the
                // Line Test passes.
                Assert.Equal(new[] { TestItemNameDefine.PowerTest, TestItemNameDefine.FWFixed, TestItemNameDefine.LineTest }, tool.m_ItemPass.Keys.ToArray());
                Assert.Equal(new[] { false, false, true }, tool.m_ItemPass.Values);
                // Read back, a failed power test marks every value.
                Assert.Equal("*5", tool.ArrTestResult[TestItemNameDefine.PowerTest].DT_ReportArr[0].Rows[1][0]);
            }
        }

        [Fact]
        public void LineTestInit_BuildsEachPatternsSpecFromTheDefaults()
        {
            SensorTestTool tool = new SensorTestTool(new GBV(), 0);
            // Three patterns are passed in, but LinearityTest adds no spec entry, so the spec
            // holds only the other two.
            Assert.True(tool.vbLineTest_Init(new List<enPaintTestPattern> { enPaintTestPattern.LinearityTest, enPaintTestPattern.RectangleReportRatio, enPaintTestPattern.TrajectoryPhysical }));
            List<MultiSenTest_VAR._SPEC_> spec = tool.ArrTestResult[TestItemNameDefine.LineConditionTest].SPEC;
            Assert.Equal(new[] { "RectangleReportRatio", "TrajectoryPhysical" }, spec.Select(x => x.Name));
            Assert.Equal("True;False", spec[0].strDataFormat);
            // The first cell of RectangleReportRatio's value table is "1".
            Assert.Equal("1", spec[0].dtValue.Rows[0][0]);
            Assert.Equal(new[] { "ClickCount", "RectWidth", "FingerNumber", "RectTolerance", "ShowGrid", "BackColor", "LineColor", "PassColor", "FailColor", "PenColor", "ISPGroup", "ColumnRawSelectKey" }, spec[0].lsDrawingSpec.Select(x => x.Name));
            // Index 1 is RectWidth, which defaults to "30".
            Assert.Equal("30", spec[0].lsDrawingSpec[1].strDefaultValue);
            // TrajectoryPhysical's last drawing entry defaults to Normal, chosen from Low, Normal
            // and High.
            Assert.Equal("Normal", spec[1].lsDrawingSpec.Last().strDefaultValue);
            Assert.Equal("Low;Normal;High", spec[1].lsDrawingSpec.Last().strDataFormat);
            Assert.Equal("Line Condition", tool.ArrTestResult[TestItemNameDefine.LineConditionTest].Spec_UI_PageName);
        }
    }
}
