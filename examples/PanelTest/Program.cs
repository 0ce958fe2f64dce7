using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CommonExt;
using CommonExt.MultiPanelTest_VAR;
using FuncMethodCmd;

namespace PanelTestExample
{
    /// <summary>
    /// The panel test as a caller runs it: load the setting and its pattern, work out the test
    /// condition, hand in the points recorded while the pattern was drawn, compute and report.
    /// Usage: PanelTestExample.exe [output folder]
    /// </summary>
    static class Program
    {
        static void Main(string[] args)
        {
            string strFolder = AppDomain.CurrentDomain.BaseDirectory;
            PanelTestTool tool = new PanelTestTool(args.Length > 0 ? args[0] : Path.Combine(strFolder, "Output"), "Example");

            Setting_Format setting = tool.LoadSetting(Path.Combine(strFolder, "Setting.xml"));
            tool.SetTestSetting(setting);
            Pattern_Format pattern = tool.ReadAllPatternXMLData(Path.Combine(strFolder, setting.sPattern_URL));
            tool.InitialTestCondition(pattern);

            // number,x,y,time: the pattern item, the controller's coordinates and the time in ms.
            // The pen report here is [report ID, 0x01 = touching].
            List<PointData> points = File.ReadLines(Path.Combine(strFolder, "Points.csv")).Skip(1).Select(line => line.Split(','))
                .Select(cells => new PointData { number = int.Parse(cells[0]), pointX = int.Parse(cells[1]), pointY = int.Parse(cells[2]), time = int.Parse(cells[3]), penRawData = new byte[] { 0x02, 0x01 } })
                .ToList();

            List<LogFormate> log = tool.CalculatePatternResult(pattern, points);
            foreach (LogFormate row in log)
                Console.WriteLine("Line {0}: ({1:0.00}, {2:0.00}) mm, {3:0.000} mm from the fitted line, {4}", row.iNumber, row.X_mm, row.Y_mm, row.LSM, row.isPass ? "PASS" : "FAIL");

            tool.GenAllLog();
            Console.WriteLine("Reports: {0}", tool.isAllItemPass ? "PASS" : "FAIL");
        }
    }
}
