/*
 * Drives PanelTestTool through its whole flow on a fixed 100 x 60 mm panel. It covers settings and
 * pattern XML round trips, bitmaps, and the mapping of grid patterns to controller coordinates. It
 * also covers DPS export, scoring of lines, dots, circles and continuous drawing, and the Excel
 * reports, read back with NPOI. Each test instance makes its own temp folder and deletes it in
 * Dispose, and the tool writes its reports to a Demo folder inside it. The tests call
 * SetTestSetting, then InitialTestCondition for a pattern, then CalculatePatternResult with its
 * points, and GenAllLog last.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using CommonExt;
using CommonExt.MultiPanelTest_VAR;
using FuncMethodCmd;
using NPOI.XSSF.UserModel;
using ThirdPartyTools;
using Xunit;

namespace ITS.Tests
{
    public class PanelTestToolTests : IDisposable
    {
        /// <summary>
        /// A new GUID per instance; xUnit builds a new instance for each test, so tests do not
        /// share files.
        /// </summary>
        readonly string m_Folder = Path.Combine(Path.GetTempPath(), "panel_" + Guid.NewGuid().ToString("N"));

        public PanelTestToolTests()
        {
            Directory.CreateDirectory(m_Folder);
        }

        public void Dispose()
        {
            Directory.Delete(m_Folder, true);
        }

        /// <summary>A 100 x 60 mm panel with a 5 mm border, limits 1.0 (edge) and 0.5 (centre), 1001 x 601 dots: 0.1 mm a dot.</summary>
        static Setting_Format Setting(Judgemant_Criteria criteria = Judgemant_Criteria.Array, Machine machine = Machine.Y1963)
        {
            // Y1963 and Array are the defaults; tests change single members of the returned object
            // before passing it to Tool.
            return new Setting_Format
            {
                iMachineSelectedIndex = (int)machine, iJudgementSelectedIndex = (int)criteria, iXRes = 1001, iYRes = 601,
                dWidth = 100, dHeight = 60, dBorderWidth = 5, dBorderHeight = 5, dEdgeLimit = 1.0, dCenterLimit = 0.5,
                sPattern_URL = "", sSetting_URL = "", isSaveRawData = true
            };
        }

        PanelTestTool Tool(Setting_Format setting)
        {
            // Reports go under m_Folder in a subfolder named by the second argument, the Demo
            // folder the report tests read.
            PanelTestTool tool = new PanelTestTool(m_Folder, "Demo");
            tool.SetTestSetting(setting);
            return tool;
        }

        /// <summary>A pattern on an 11 x 7 grid; each item is (startX, startY, endX, endY) in grid indices.</summary>
        static Pattern_Format Pattern(Pattern_Style style, params int[][] items)
        {
            // iMax_X 10 and iMax_Y 6 split the 100 x 60 mm panel into 10 mm steps, so item (1, 3,
            // 9, 3) runs from (10, 30) to (90, 30) mm, the values the line test reads back as
            // StartX_mm to EndY_mm.
            Pattern_Format pattern = new Pattern_Format { PatternStyle = style };
            for (int i = 0; i < items.Length; i++)
            {
                pattern.iNumber.Add(i + 1);
                pattern.iMax_X.Add(10);
                pattern.iMax_Y.Add(6);
                pattern.StartX.Add(items[i][0]);
                pattern.StartY.Add(items[i][1]);
                pattern.EndX.Add(items[i][2]);
                pattern.EndY.Add(items[i][3]);
            }
            return pattern;
        }

        /// <summary>Recorded points in mm (x, y), 10 ms apart, for pattern item number.</summary>
        static List<PointData> Points(int number, params double[][] mm)
        {
            // Positions are multiplied by 10 to give dots. Each point gets its own pen byte array,
            // so a test may change one point's bytes alone. Times run 0, 10, 20 ms, which gives
            // Delta_T 10 for every row but the last.
            return mm.Select((p, i) => new PointData { number = number, pointX = p[0] * 10, pointY = p[1] * 10, time = 10 * i, penRawData = new byte[] { 2, 1, 0, 0, 0, 0 } }).ToList();
        }

        static double StdDevP(IEnumerable<double> values)
        {
            double avg = values.Average();
            // Population form: the sum of squares is divided by the count, not the count less one.
            return Math.Sqrt(values.Sum(x => (x - avg) * (x - avg)) / values.Count());
        }

        static PatternSetting Coordinates(PanelTestTool tool)
        {
            // Reads the private m_Panel_LocalVar by reflection, so renaming or retyping that field
            // makes these tests throw here.
            NotStaticVar var = (NotStaticVar)typeof(PanelTestTool).GetField("m_Panel_LocalVar", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(tool);
            return var.PanelTestTool_Var.PatternSettingVar;
        }

        [Fact]
        public void SettingAndPattern_RoundTripThroughXml()
        {
            PanelTestTool tool = Tool(Setting());
            Setting_Format setting = Setting(Judgemant_Criteria.TLS);
            setting.sSetting_URL = Path.Combine(m_Folder, "Setting.xml");
            setting.sPattern_URL = "pattern.xml";
            setting.dStDevP_StartIndex = 2;
            setting.NewSunUp_Indentation = true;
            setting.dRightDownY = 80.5;
            Assert.True(tool.SaveSetting(setting));
            Setting_Format read = tool.LoadSetting(setting.sSetting_URL);
            Assert.Equal(new object[] { 5, 1001, 601, 100.0, 5.0, 1.0, 0.5, "pattern.xml", 2.0, true, 80.5, true },
                new object[] { read.iJudgementSelectedIndex, read.iXRes, read.iYRes, read.dWidth, read.dBorderHeight, read.dEdgeLimit, read.dCenterLimit, read.sPattern_URL, read.dStDevP_StartIndex, read.NewSunUp_Indentation, read.dRightDownY, read.isSaveRawData });
            // A file saved without an element keeps that member's default.
            File.WriteAllText(setting.sSetting_URL, File.ReadAllText(setting.sSetting_URL).Replace("<EdgeLimit>1</EdgeLimit>", ""));
            read = tool.LoadSetting(setting.sSetting_URL);
            // Only EdgeLimit is gone, so it falls to 0 while CenterLimit keeps 0.5.
            Assert.Equal(new[] { 0, 0.5 }, new[] { read.dEdgeLimit, read.dCenterLimit });

            Pattern_Format pattern = Pattern(Pattern_Style.Pattern_1, new[] { 1, 3, 9, 3 }, new[] { 5, 0, 5, 6 });
            pattern.sURL = Path.Combine(m_Folder, "pattern.xml");
            pattern.isContinuouslyDrawing = true;
            Assert.True(tool.SaveXmlForPattern(pattern));
            Pattern_Format back = tool.ReadAllPatternXMLData(pattern.sURL);
            Assert.Equal(Pattern_Style.Pattern_1, back.PatternStyle);
            Assert.True(back.isContinuouslyDrawing);
            Assert.Equal(new[] { 1, 2 }, back.iNumber);
            Assert.Equal(new double[] { 1, 5 }, back.StartX);
            Assert.Equal(new double[] { 3, 6 }, back.EndY);
            Assert.Equal(new[] { 6, 6 }, back.iMax_Y);

            // A file saved without DrawCircle reads it as false.
            File.WriteAllText(pattern.sURL, File.ReadAllText(pattern.sURL).Replace("<DrawCircle>False</DrawCircle>", ""));
            Assert.Equal(new[] { 1, 2 }, tool.ReadAllPatternXMLData(pattern.sURL).iNumber);

            // A DrawCount that disagrees with the items reads back as an empty pattern.
            File.WriteAllText(pattern.sURL, File.ReadAllText(pattern.sURL).Replace("<DrawCount>2</DrawCount>", "<DrawCount>3</DrawCount>"));
            back = tool.ReadAllPatternXMLData(pattern.sURL);
            // A mismatch gives a new, empty pattern: no URL and no items rather than a partial
            // read.
            Assert.Null(back.sURL);
            Assert.Empty(back.iNumber);
        }

        [Fact]
        public void Bitmaps_DrawTheGridAndThePatternOfEachStyle()
        {
            PanelTestTool tool = Tool(Setting());
            Pattern_Format line = Pattern(Pattern_Style.Pattern_1, new[] { 1, 3, 9, 3 });
            using (Bitmap bmp = tool.GetBackGroundImage(line))
            {
                // The bitmap is 801 x 601 px: 8 px per mm across and 10 px per mm down, so (x, y)
                // mm lands at (8x, 10y). The line at 30 mm sits on row 300, and the dot at (20,
                // 20) mm sits at (160, 200).
                Assert.Equal(new Size(801, 601), bmp.Size);
                Assert.Equal(Color.Blue.ToArgb(), bmp.GetPixel(80, 101).ToArgb());
                Assert.Equal(Color.Red.ToArgb(), bmp.GetPixel(400, 300).ToArgb());
                Assert.Equal(Color.White.ToArgb(), bmp.GetPixel(400, 250).ToArgb());
                // The first four bytes of the PNG signature show that ImageToByte encodes as PNG.
                byte[] png = PanelTestTool.ImageToByte(bmp);
                Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, png.Take(4));
            }
            using (Bitmap bmp = tool.GetBackGroundImage(Pattern(Pattern_Style.SinglePoint, new[] { 2, 2, 2, 2 })))
            {
                Assert.Equal(Color.Red.ToArgb(), bmp.GetPixel(160, 200).ToArgb());
                Assert.Equal(Color.White.ToArgb(), bmp.GetPixel(200, 250).ToArgb());
            }
            Pattern_Format circle = Pattern(Pattern_Style.Pattern_4, new[] { 3, 1, 7, 5 });
            circle.isDrawingCircle = true;
            using (Bitmap bmp = tool.GetBackGroundImage(circle))
            {
                // A circle of diameter 320 px about (400, 300): red at its left and right ends, white inside.
                Assert.Contains(Enumerable.Range(236, 8), x => bmp.GetPixel(x, 300).ToArgb() == Color.Red.ToArgb());
                // The circle spans 40 mm at 8 px per mm, so its ends are near columns 240 and 560;
                // the test searches eight columns at each end rather than one pixel.
                Assert.Contains(Enumerable.Range(556, 8), x => bmp.GetPixel(x, 300).ToArgb() == Color.Red.ToArgb());
                Assert.Equal(Color.White.ToArgb(), bmp.GetPixel(420, 320).ToArgb());
            }
            using (Bitmap bmp = tool.GetPanelBitmap(line))
            {
                // The test path is a band as wide as twice the centre limit: 600 / 60 * 0.5 * 2 = 10 px.
                Assert.Equal(Color.LightBlue.ToArgb(), bmp.GetPixel(400, 304).ToArgb());
                Assert.NotEqual(Color.LightBlue.ToArgb(), bmp.GetPixel(400, 310).ToArgb());
            }
        }

        [Fact]
        public void InitialTestCondition_GivesTheControllerCoordinatesOfTheComments()
        {
            // Balance: 4096 dots over 100 mm with a 5 mm border give 40.95 x 5 = 204.75 dots of border.
            Setting_Format setting = Setting(Judgemant_Criteria.Array, Machine.Balance);
            setting.iXRes = setting.iYRes = 4096;
            setting.dHeight = 100;
            PanelTestTool tool = Tool(setting);
            Pattern_Format pattern = Pattern(Pattern_Style.Pattern_1, new[] { 0, 0, 10, 10 }, new[] { 0, 0, 10, 0 }, new[] { 5, 0, 5, 10 });
            pattern.iMax_Y = new List<int> { 10, 10, 10 };
            tool.InitialTestCondition(pattern);
            PatternSetting coordinates = Coordinates(tool);
            // The first item runs corner to corner and is pulled in by the border on both axes:
            // 204.75 to 4095 - 204.75 = 3890.25.
            Assert.Equal(new[] { 204.75, 204.75, 3890.25, 3890.25 }, new[] { coordinates.PattenCoordinates_Start[0].X, coordinates.PattenCoordinates_Start[0].Y, coordinates.PattenCoordinates_End[0].X, coordinates.PattenCoordinates_End[0].Y });
            // A line along the top edge keeps its full length, 0 to 4095, and sits at half the
            // border, 102.375.
            Assert.Equal(new[] { 0, 102.375, 4095, 102.375 }, new[] { coordinates.PattenCoordinates_Start[1].X, coordinates.PattenCoordinates_Start[1].Y, coordinates.PattenCoordinates_End[1].X, coordinates.PattenCoordinates_End[1].Y });
            // The vertical middle line is at 4095 / 2 = 2047.5 and runs between the borders; the
            // rounding absorbs floating-point error.
            Assert.Equal(new[] { 2047.5, 204.75, 2047.5, 3890.25 }, new[] { coordinates.PattenCoordinates_Start[2].X, coordinates.PattenCoordinates_Start[2].Y, coordinates.PattenCoordinates_End[2].X, coordinates.PattenCoordinates_End[2].Y }.Select(x => Math.Round(x, 6)));
            // InitialTestCondition sets isBorder on the pattern it is given.
            Assert.True(pattern.isBorder);
            // Each list is padded with 50 entries of 65535 per item.
            Assert.Equal(3 + 150, coordinates.PattenCoordinates_Start.Count);
            Assert.True(coordinates.PattenCoordinates_End.Skip(3).All(p => p.X == 65535 && p.Y == 65535));

            // Other machines map the grid linearly: index i of 10 is i / 10 of the last dot.
            tool = Tool(Setting());
            tool.InitialTestCondition(Pattern(Pattern_Style.Pattern_1, new[] { 1, 3, 9, 3 }));
            // Index 1 of 10 gives 1000 / 10 = 100 dots, and index 3 of 6 gives 600 * 3 / 6 = 300.
            Assert.Equal(new PointD(100, 300), Coordinates(tool).PattenCoordinates_Start[0]);

            // From a DPS golden file: panel positions less the left-top corner, scaled by the dots between the corners.
            setting = Setting();
            setting.dLeftTopX = 10;
            setting.dLeftTopY = 20;
            setting.dRightTopX = 110;
            setting.dRightTopY = 20;
            setting.dRightDownY = 80;
            tool = Tool(setting);
            Pattern_Format dps = Pattern(Pattern_Style.Pattern_1, new[] { 60, 50, 110, 50 });
            tool.InitialTestConditionFromDPSFile(dps);
            // The corners give 1000 dots over 100 mm and 600 over 60 mm, 10 per mm. (60, 50) less
            // (10, 20) is (50, 30) mm, or (500, 300) dots. 110 less 10 gives 1000.
            Assert.Equal(new PointD(500, 300), Coordinates(tool).PattenCoordinates_Start[0]);
            Assert.Equal(new PointD(1000, 300), Coordinates(tool).PattenCoordinates_End[0]);
            // One item plus 50 padding entries.
            Assert.Equal(51, Coordinates(tool).PattenCoordinates_Start.Count);
        }

        [Fact]
        public void GenDpsFile_WritesEachPointIntoTheCurrentFolder()
        {
            string old = Directory.GetCurrentDirectory();
            // GenDPSFIle writes into the current folder, so the test moves there and restores the
            // old folder in finally, even when an assert fails.
            Directory.SetCurrentDirectory(m_Folder);
            try
            {
                List<DataFormat> points = new List<DataFormat>
                {
                    new DataFormat { location = new PointD(12.3456, 7), Machinelocation = new Point(1, 2), pointType = 3, iMaxX = 10, iMaxY = 6 },
                    new DataFormat { location = new PointD(0, 0.5) },
                };
                Assert.True(Tool(Setting()).GenDPSFIle(points, "golden"));
                string text = File.ReadAllText(Path.Combine(m_Folder, "golden.dps"));
                // Coordinates are written with three decimals, 12.3456 rounding to 12.346, and
                // ListCount gives the number of entries.
                Assert.StartsWith("[ListCountSec]\r\nListCount=2\r\n[ActivePenPara1]\r\nX=12.346\r\nY=7.000\r\n", text);
                // RobotCol and RobotRow come from Machinelocation; the counts are iMaxX + 1 = 11
                // and iMaxY + 1 = 7.
                Assert.Contains("PointType=3\r\nRobotCol=1\r\nRobotRow=2\r\nRobotColCount=11\r\nRobotRowCount=7\r\n", text);
                // The second entry, with only location set, still gets its own numbered section.
                Assert.Contains("[ActivePenPara2]\r\nX=0.000\r\nY=0.500\r\n", text);
            }
            finally
            {
                Directory.SetCurrentDirectory(old);
            }
        }

        [Fact]
        public void Line_DeviationsFromTheTarget_AreJudgedByTheBorderAndCentreLimits()
        {
            PanelTestTool tool = Tool(Setting());
            Pattern_Format line = Pattern(Pattern_Style.Pattern_1, new[] { 1, 3, 9, 3 });
            tool.InitialTestCondition(line);
            // The target is y = 30 mm; the fourth point, at x = 3 mm, lies inside the 5 mm border
            // and before the line's start at 10 mm.
            List<PointData> points = Points(1, new[] { 20, 30.2 }, new[] { 50, 29.7 }, new[] { 80, 31.0 }, new[] { 3, 30.8 }, new[] { 60, 30.1 });
            points[3].penRawData[1] = 0x10;
            List<LogFormate> log = tool.CalculatePatternResult(line, points);

            // Tolerance is the absolute distance from the target line: 29.7 gives 0.3.
            Assert.Equal(new[] { 0.2, 0.3, 1.0, 0.8, 0.1 }, log.Select(x => Math.Round(x.Tolerance, 6)));
            Assert.Equal(new[] { false, false, false, true, false }, log.Select(x => x.isBorder));
            // 0.8 passes at the border (1.0) where 1.0 fails in the centre (0.5).
            Assert.Equal(new[] { true, true, false, true, true }, log.Select(x => x.isPass));
            Assert.Equal(new[] { 1, 2, 2, 0, 1 }, log.Select(x => x.Status));
            Assert.Equal(new[] { 10.0, 10.0, 10.0, 10.0, 0 }, log.Select(x => x.Delta_T));
            // stdDevP uses the signed deviations, -0.3 for the point below the line, while
            // stdDevPWithAbs uses their absolute values.
            Assert.Equal(StdDevP(new[] { 0.2, -0.3, 1.0, 0.8, 0.1 }), log[0].stdDevP, 6);
            Assert.Equal(StdDevP(new[] { 0.2, 0.3, 1.0, 0.8, 0.1 }), log[0].stdDevPWithAbs, 6);
            Assert.Equal(new[] { 10.0, 30, 90, 30 }, new[] { log[0].StartX_mm, log[0].StartY_mm, log[0].EndX_mm, log[0].EndY_mm });
        }

        [Fact]
        public void Line_JudgedByTheFittedLine_UsesLsmOrTlsAndSkipsFilteredBorderPoints()
        {
            // Four points up to 0.5 mm off y = 30 but close to a straight line; LSM and TLS fit
            // them here to give the expected distances.
            double[][] mm = { new[] { 20, 30.0 }, new[] { 40, 30.4 }, new[] { 60, 30.1 }, new[] { 80, 30.5 } };
            double[] xs = mm.Select(p => p[0]).ToArray(), ys = mm.Select(p => p[1]).ToArray();
            LSM lsm = new LSM(xs, ys);
            TLS tls = new TLS(xs, ys);
            foreach (var criteria in new[] { Judgemant_Criteria.LSM, Judgemant_Criteria.TLS })
            {
                PanelTestTool tool = Tool(Setting(criteria));
                Pattern_Format line = Pattern(Pattern_Style.Pattern_1, new[] { 1, 3, 9, 3 });
                tool.InitialTestCondition(line);
                List<LogFormate> log = tool.CalculatePatternResult(line, Points(1, mm));
                double k = criteria == Judgemant_Criteria.LSM ? lsm.Slope : tls.Slope, b = criteria == Judgemant_Criteria.LSM ? lsm.YIntercept : tls.YIntercept;
                // Perpendicular distance from each point to the fitted line y = kx + b: |kx - y +
                // b| / sqrt(k^2 + 1).
                double[] expected = mm.Select(p => Math.Abs(k * p[0] - p[1] + b) / Math.Sqrt(k * k + 1)).ToArray();
                Assert.Equal(expected.Select(x => Math.Round(x, 9)), log.Select(x => Math.Round(x.LSM, 9)));
                Assert.Equal(StdDevP(expected), log[0].stdDevP, 9);
                // Judged by the fit, the 0.5 mm off the target passes.
                Assert.True(log.All(x => x.isPass));
            }

            // Border points are left out of the fit as -999, not judged; the standard deviation
            // drops StDevP_StartIndex values at each end.
            Setting_Format setting = Setting(Judgemant_Criteria.LSM);
            setting.dStDevP_StartIndex = 1;
            PanelTestTool filtered = Tool(setting);
            // With border filtering on and the target starting at x = 0, the first point, at 2 mm,
            // lies in the border.
            filtered._isFilterBorderData = true;
            Pattern_Format target = Pattern(Pattern_Style.Pattern_1, new[] { 0, 3, 9, 3 });
            filtered.InitialTestCondition(target);
            List<LogFormate> rows = filtered.CalculatePatternResult(target, Points(1, new[] { 2, 35.0 }, new[] { 20, 30.0 }, new[] { 40, 30.4 }, new[] { 60, 30.1 }, new[] { 80, 30.5 }));
            // -999 marks the row left out of the fit, and that row counts as a pass.
            Assert.Equal(-999, rows[0].LSM);
            Assert.True(rows[0].isPass);
            double[] inner = rows.Skip(1).Select(x => x.LSM).ToArray();
            // The fit is of the four points off the border alone.
            Assert.Equal(mm.Select(p => Math.Round(Math.Abs(lsm.Slope * p[0] - p[1] + lsm.YIntercept) / Math.Sqrt(lsm.Slope * lsm.Slope + 1), 9)), inner.Select(x => Math.Round(x, 9)));
            // StDevP_StartIndex 1 drops one value at each end of the four inner distances, leaving
            // the middle two.
            Assert.Equal(StdDevP(inner.Skip(1).Take(2)), rows[0].stdDevP, 9);
        }

        [Fact]
        public void Dot_IsScoredAgainstTheNearestTargetWithJitterAndPrecision()
        {
            PanelTestTool tool = Tool(Setting());
            // Two dot targets, at (20, 20) and (80, 40) mm.
            Pattern_Format dots = Pattern(Pattern_Style.SMC_10W, new[] { 2, 2, 2, 2 }, new[] { 8, 4, 8, 4 });
            tool.InitialTestCondition(dots);
            List<PointData> points = Points(1, new[] { 20, 20.3 }, new[] { 20.2, 20 }, new[] { 20.0, 20 });
            points.AddRange(Points(2, new[] { 80, 40.2 }, new[] { 80, 41.0 }));
            List<LogFormate> log = tool.CalculatePatternResult(dots, points);

            // Each tolerance is the distance to the item's target: 20.3 gives 0.3, and (80, 41)
            // gives 1.0, which fails the 0.5 centre limit.
            Assert.Equal(new[] { 0.3, 0.2, 0, 0.2, 1.0 }, log.Select(x => Math.Round(x.Tolerance, 6)));
            Assert.Equal(new[] { true, true, true, true, false }, log.Select(x => x.isPass));
            // JitterMax is the widest gap between two points of one item: (20, 20.3) to (20.2,
            // 20), sqrt(0.04 + 0.09).
            Assert.Equal(Math.Sqrt(0.2 * 0.2 + 0.3 * 0.3), log[0].JitterMax_mm, 6);
            // PrecisionMax is measured from the mean of the three points, (60.2 / 3, 60.3 / 3),
            // and the farthest point is (20, 20.3).
            PointD centre = new PointD(60.2 / 3, 60.3 / 3);
            Assert.Equal(Math.Sqrt(Math.Pow(20 - centre.X, 2) + Math.Pow(20.3 - centre.Y, 2)), log[0].PrecisionMax_mm, 6);
            // Item 2's two points lie 0.8 mm apart in y.
            Assert.Equal(0.8, log[3].JitterMax_mm, 6);
            Assert.False(log[3].isNotInPosition);

            // Points handed in as the second dot but tapped on the first are moved to it.
            tool = Tool(Setting());
            tool.InitialTestCondition(dots);
            // Both points are labelled 2 but lie within 0.1 mm of the first target, so the rows
            // are renumbered 1 and flagged isNotInPosition.
            log = tool.CalculatePatternResult(dots, Points(2, new[] { 20, 20.1 }, new[] { 20.0, 20 }));
            Assert.True(log.All(x => x.isNotInPosition && x.iNumber == 1));
        }

        [Fact]
        public void Circle_ToleranceIsTheRadiusLessTheMeanRadius()
        {
            double[][] mm = { new[] { 60, 30.0 }, new[] { 50, 41.0 }, new[] { 40, 30.0 }, new[] { 50, 19.0 } };
            foreach (double limit in new[] { 0.5, 0.4 })
            {
                Setting_Format setting = Setting();
                setting.dCenterLimit = limit;
                PanelTestTool tool = Tool(setting);
                Pattern_Format circle = Pattern(Pattern_Style.Pattern_4, new[] { 4, 2, 6, 4 });
                circle.isDrawingCircle = true;
                tool.InitialTestCondition(circle);
                List<LogFormate> log = tool.CalculatePatternResult(circle, Points(1, mm));
                // Centre (50, 30) of the bounding box; radii 10, 11, 10, 11 against a mean of 10.5.
                Assert.Equal(new[] { -0.5, 0.5, -0.5, 0.5 }, log.Select(x => Math.Round(x.Tolerance, 6)));
                Assert.Equal(new[] { 50.0, 30.0 }, new[] { log[0].StartX_mm, log[0].StartY_mm });
                Assert.Equal(0.5, log[0].stdDevP, 6);
                // The deviations are 0.5 either way, so a limit of 0.5 passes every point and 0.4
                // fails every point.
                Assert.True(log.All(x => x.isPass == (limit == 0.5)));
            }
        }

        [Fact]
        public void Circle_ReportsTheDeviationThatFailsTheRow()
        {
            PanelTestTool tool = Tool(Setting());
            Pattern_Format circle = Pattern(Pattern_Style.Pattern_4, new[] { 4, 2, 6, 4 });
            circle.isDrawingCircle = true;
            tool.InitialTestCondition(circle);
            // Radii 10, 10, 10, 10 and 11.314 against a mean of 10.263: the last point is 1.051 mm out.
            List<LogFormate> log = tool.CalculatePatternResult(circle, Points(1, new[] { 60, 30.0 }, new[] { 50, 40.0 }, new[] { 40, 30.0 }, new[] { 50, 20.0 }, new[] { 58, 22.0 }));
            // Only the fifth point fails.
            Assert.Equal(new[] { true, true, true, true, false }, log.Select(x => x.isPass));
            // GenAllLog writes a full workbook and a Simple one as .xlsx files under Demo.
            tool.GenAllLog();

            string[] reports = Directory.GetFiles(Path.Combine(m_Folder, "Demo"), "*.xlsx");
            XSSFWorkbook full = new XSSFWorkbook(reports.Single(x => !x.Contains("Simple")));
            var data = full.GetSheet("Test_Data_Pattern_4_1");
            // On the item's data sheet, the last row holds the verdict in cell 1 and the
            // deviation, 1.051, in cell 2.
            Assert.Equal(new object[] { "FAIL", 1.051 }, new object[] { data.GetRow(data.LastRowNum).GetCell(1).ToString(), data.GetRow(data.LastRowNum).GetCell(2).NumericCellValue });
            full.Close();
            XSSFWorkbook simple = new XSSFWorkbook(reports.Single(x => x.Contains("Simple")));
            var checkList = simple.GetSheet("CheckList");
            // The CheckList row whose first cell names the style holds the deviation in cell 8 and
            // the verdict in cell 12.
            var row = Enumerable.Range(0, checkList.LastRowNum + 1).Select(checkList.GetRow).First(r => r != null && r.GetCell(0) != null && r.GetCell(0).ToString() == "Pattern_4");
            Assert.Equal("1.051 FAIL", row.GetCell(8).ToString() + " " + row.GetCell(12).ToString());
            simple.Close();
        }

        [Fact]
        public void ContinuousDrawing_NumbersThePointsByTheirNearestLineInTimeOrder()
        {
            PanelTestTool tool = Tool(Setting());
            Pattern_Format pattern = Pattern(Pattern_Style.Pattern_3, new[] { 1, 3, 9, 3 }, new[] { 5, 1, 5, 5 });
            pattern.isContinuouslyDrawing = true;
            tool.InitialTestCondition(pattern);
            // The points carry number 0, and the tool assigns each to its nearest line: y = 30
            // from 10 to 90 mm, or x = 50 from 10 to 50 mm.
            List<PointData> points = Points(0, new[] { 20, 30.2 }, new[] { 40, 30.1 }, new[] { 50.3, 15 }, new[] { 49.9, 45 });
            List<LogFormate> log = tool.CalculatePatternResult(pattern, points);
            Assert.Equal(new[] { 1, 1, 2, 2 }, log.Select(x => x.iNumber));
            // Tolerances are distances to the assigned line: 50.3 lies 0.3 from x = 50.
            Assert.Equal(new[] { 0.2, 0.1, 0.3, 0.1 }, log.Select(x => Math.Round(x.Tolerance, 6)));

            // A line left out keeps the other lines' points where their distance put them.
            pattern = Pattern(Pattern_Style.Pattern_3, new[] { 1, 3, 9, 3 }, new[] { 5, 1, 5, 5 }, new[] { 1, 5, 9, 5 });
            pattern.isContinuouslyDrawing = true;
            tool = Tool(Setting());
            tool.InitialTestCondition(pattern);
            log = tool.CalculatePatternResult(pattern, Points(0, new[] { 20, 30.2 }, new[] { 40, 30.1 }, new[] { 20, 50.1 }, new[] { 30, 49.9 }));
            Assert.Equal(new[] { 1, 1, 3, 3 }, log.Select(x => x.iNumber));
        }

        [Fact]
        public void GenAllLog_WritesTheRawDataAndBothReportsWithTheirPictures()
        {
            Setting_Format setting = Setting();
            setting.isCalculateScale = true;
            PanelTestTool tool = Tool(setting);
            Pattern_Format line = Pattern(Pattern_Style.Pattern_1, new[] { 1, 3, 9, 3 });
            tool.InitialTestCondition(line);
            // One point 0.2 mm and one 1.0 mm off the line, so half of Pattern_1's points pass.
            tool.CalculatePatternResult(line, Points(1, new[] { 20, 30.2 }, new[] { 80, 31.0 }));
            Pattern_Format circle = Pattern(Pattern_Style.Pattern_4, new[] { 4, 2, 6, 4 });
            circle.isDrawingCircle = true;
            tool.InitialTestCondition(circle);
            // The same circle points as in Circle_ToleranceIsTheRadiusLessTheMeanRadius, all
            // within 0.5.
            tool.CalculatePatternResult(circle, Points(1, new[] { 60, 30.0 }, new[] { 50, 41.0 }, new[] { 40, 30.0 }, new[] { 50, 19.0 }));
            // With the sweep the limit rises by 0.1 until at most 10 percent fail beyond it.
            tool._isCalculatePassRateByEachGoldenValue = true;
            // GenAllLog runs on a task with a 60 s wait, so the test ends with a message instead
            // of blocking if the call does not return.
            Assert.True(Task.Run(() => tool.GenAllLog()).Wait(60000), "GenAllLog did not end");
            // False because a Pattern_1 point fails.
            Assert.False(tool.isAllItemPass);

            string folder = Path.Combine(m_Folder, "Demo");
            string[] files = Directory.GetFiles(folder).Select(Path.GetFileName).ToArray();
            // One raw data file and one original raw data file per pattern.
            Assert.Equal(2, files.Count(x => x.StartsWith("Demo_RawData_Pattern_")));
            Assert.Equal(2, files.Count(x => x.StartsWith("Demo_Original_RawData_Pattern_")));
            // The first raw line holds the item number and then the six pen bytes from Points,
            // each as two hex digits.
            Assert.Equal("1,02,01,00,00,00,00", File.ReadLines(Directory.GetFiles(folder, "Demo_RawData_Pattern_1_*").Single()).First());
            foreach (string report in new[] { "_Log.xlsx", "_Simple_Log.xlsx" })
            {
                // *_Log.xlsx also matches the Simple report, so when looking for the full log the
                // filter drops names containing Simple.
                XSSFWorkbook book = new XSSFWorkbook(Directory.GetFiles(folder, "*" + report).Single(x => report.Contains("Simple") || !x.Contains("Simple")));
                string[] sheets = Enumerable.Range(0, book.NumberOfSheets).Select(book.GetSheetName).ToArray();
                Assert.Equal(new[] { "CheckList", "Test_Data_Pattern_1_1", "Bitmap_Pattern_1", "Bitmap_Pattern_1_Original", "Test_Data_Pattern_4_1", "Bitmap_Pattern_4", "Bitmap_Pattern_4_Original", "Record Scale & Offset" }, sheets);
                Assert.Equal(6, book.GetAllPictures().Count);
                // The verification rows: item, border limit, ..., border and centre pass rates, verdict.
                var sheet = book.GetSheet("CheckList");
                var rows = Enumerable.Range(0, sheet.LastRowNum + 1).Select(sheet.GetRow).Where(r => r != null && r.GetCell(0) != null).ToList();
                // Keyed by item name, each entry holds the verdict from cell 12 and the pass rate
                // from cell 11.
                var verdicts = rows.Where(r => r.GetCell(0).ToString().StartsWith("Pattern_")).ToDictionary(r => r.GetCell(0).ToString(), r => r.GetCell(12).ToString() + " " + r.GetCell(11).ToString());
                Assert.Equal("FAIL 50.000", verdicts["Pattern_1"]);
                Assert.Equal("PASS 100.000", verdicts["Pattern_4"]);
                // Cell 13 holds the sweep note: one line per limit, from 0.500 up in steps of
                // 0.100, each with its percentage, ending at 0.000%.
                string note = rows.Single(r => r.GetCell(0).ToString() == "Pattern_1").GetCell(13).ToString();
                Assert.StartsWith("AA : \n<0.500,50.000%\n<0.600,50.000%\n", note);
                Assert.EndsWith(",0.000%\n", note);
                book.Close();
            }
        }
    }
}
