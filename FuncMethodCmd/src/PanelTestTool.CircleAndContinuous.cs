/*
 * Sorts logged pen points into the figures of a multi-figure test pattern and measures how round
 * each figure's points are. SortForContinuoulsyDrawing sets each point's number, first to the
 * nearest pattern segment and then by time ranges split where the numbering steps up.
 * CalculateCircle groups points by that number, appends one log entry per point to the shared
 * TotalLog, and takes each figure's center from the bounding box in millimetres. It then writes
 * back each point's deviation from the mean radius and the population standard deviation.
 * Write-back indexes TotalLog from zero plus the entries added so far, so it relies on TotalLog
 * starting empty.
 */
using System;
using System.Windows.Forms;
using CyveNex;
using ThirdPartyTools;
using System.Drawing.Imaging;
using System.Collections.Generic;
using System.Linq;
using CommonExt;
using CommonExt.MultiPanelTest_VAR;
using FuncMethodCmd;

namespace FuncMethodCmd
{
    public partial class PanelTestTool
    {
        #region ****MultiPanel_Test Function
        private void CalculateCircle(PatternSetting PatternData, List<PointData> PointLog)
        {
            List<PointD> startMulti = new List<PointD>();
            List<PointD> endMulti = new List<PointD>();
            List<double> ToleranceLog = new List<double>();
            // The figure count is the last point's number, so PointLog must be non-empty and its
            // last point must hold the highest number. A count of 0 is treated as one figure, and
            // both pattern coordinate lists need at least that many entries.
            var figureNumber = PointLog[PointLog.Count - 1].number;
            if (figureNumber == 0)
                figureNumber = 1;
            LogFormate LogItem = new LogFormate();
            int TotalLogCount = 0;
            for (int i = 1; i <= figureNumber; i++)
            {
                PointD StartPattern, EndPattern;

                StartPattern = PatternData.PattenCoordinates_Start[i - 1];
                EndPattern = PatternData.PattenCoordinates_End[i - 1];
                startMulti.Clear();
                endMulti.Clear();
                ToleranceLog.Clear();
                // A figure with no points is skipped and adds nothing to TotalLogCount, so the
                // write-back offsets stay aligned with the entries that were actually added.
                PointData[] s = PointLog.Where(w => w.number == i).ToArray();
                if (s.Length != 0)
                {
                    foreach (PointData n in s)
                    {
                        startMulti.Add(new PointD(n.pointX, n.pointY));
                        var sp = PixeltoMillimeter(StartPattern);
                        var ep = PixeltoMillimeter(EndPattern);
                        PointD point = PixeltoMillimeter(new PointD(n.pointX, n.pointY));
                        LogItem = new LogFormate();
                        LogItem.X_Raw = n.pointX_Raw;
                        LogItem.Y_Raw = n.pointY_Raw;
                        LogItem.X = n.pointX;
                        LogItem.Y = n.pointY;
                        LogItem.X_mm = point.X;
                        LogItem.Y_mm = point.Y;
                        LogItem.iNumber = i;
                        LogItem.PatternStyle = PatternData.PatternFormat.PatternStyle;
                        LogItem.StartX = StartPattern.X;
                        LogItem.StartY = StartPattern.Y;
                        LogItem.EndX = EndPattern.X;
                        LogItem.EndY = EndPattern.Y;
                        LogItem.StartX_mm = sp.X;
                        LogItem.StartY_mm = sp.Y;
                        LogItem.EndX_mm = ep.X;
                        LogItem.EndY_mm = ep.Y;
                        LogItem.isRelease = n.isRelease;
                        LogItem.RawData = n.penRawData;
                        LogItem.isCheckSumError = n.isCheckSumError;
                        LogItem.checkSum = n.checkSum;
                        // A point is flagged as border when it lies within the border band of
                        // either edge in millimetres. For example, with dWidth 100 and
                        // dBorderWidth 5, X_mm values of 3 or 97 are flagged. The Y test below
                        // does the same with the height settings.
                        if ((LogItem.X_mm < m_Panel_LocalVar.PanelTestTool_Var.SettingVar.dBorderWidth) || (LogItem.X_mm > (m_Panel_LocalVar.PanelTestTool_Var.SettingVar.dWidth - m_Panel_LocalVar.PanelTestTool_Var.SettingVar.dBorderWidth)))
                        {
                            LogItem.isBorder = true;
                        }

                        if ((LogItem.Y_mm < m_Panel_LocalVar.PanelTestTool_Var.SettingVar.dBorderHeight) || (LogItem.Y_mm > (m_Panel_LocalVar.PanelTestTool_Var.SettingVar.dHeight - m_Panel_LocalVar.PanelTestTool_Var.SettingVar.dBorderHeight)))
                        {
                            LogItem.isBorder = true;
                        }
                        m_Panel_LocalVar.VarPanelTest_Multi.TotalLog.Add(LogItem);
                    }
                    StartPattern = PixeltoMillimeter(StartPattern);
                    EndPattern = PixeltoMillimeter(EndPattern);

                    // endMulti holds the millimetre copies of startMulti. The Start bounds are
                    // therefore in point units and the End bounds in millimetres.
                    foreach (PointD e in startMulti) { endMulti.Add(PixeltoMillimeter(e)); }
                    double StartMaxX, StartMinX, StartMaxY, StartMinY, EndMaxX, EndMinX, EndMaxY, EndMinY;
                    double SmoothCirclePointX = 0, SmoothCirclePointY = 0, CircleCenterX = 0, CircleCenterY = 0;

                    StartMaxX = startMulti.Max(x => x.X); StartMinX = startMulti.Min(x => x.X);
                    StartMaxY = startMulti.Max(x => x.Y); StartMinY = startMulti.Min(x => x.Y);

                    // The bounding-box midpoint in point units. For example, X values ranging from
                    // 10 to 30 give 20.
                    SmoothCirclePointX = (StartMaxX + StartMinX) / 2; SmoothCirclePointY = (StartMaxY + StartMinY) / 2;

                    EndMaxX = endMulti.Max(x => x.X); EndMinX = endMulti.Min(x => x.X);
                    EndMaxY = endMulti.Max(x => x.Y); EndMinY = endMulti.Min(x => x.Y);


                    CircleCenterX = (EndMaxX + EndMinX) / 2; CircleCenterY = (EndMaxY + EndMinY) / 2;
                    PointD CenterPoint = new PointD(CircleCenterX, CircleCenterY);

                    List<double> Dists = new List<double>();
                    // Each tolerance is the point's distance from the center minus the mean
                    // distance, so the tolerances sum to about zero. For example, distances 9, 10
                    // and 11 give an average of 10 and tolerances of -1, 0 and 1.
                    foreach (PointD e in endMulti) { Dists.Add(Math.Abs(DotToDotDistance(CenterPoint, e))); }
                    double DistAvg = Dists.Average();
                    foreach (double r in Dists)
                    {
                        ToleranceLog.Add(r - DistAvg);
                    }
                    // Overwritten for every figure, so after the loop it holds the last figure's
                    // value. Each entry also keeps its own copy in stdDevP.
                    m_Panel_LocalVar.PanelTestTool_Var.StDevPValue = CalculateStdDevP(ToleranceLog);

                    // ToleranceLog has one value per point of this figure, in the order they were
                    // appended. Entry b + TotalLogCount is therefore that point's log item. Its
                    // start and end fields are replaced with the fitted center, in point units and
                    // in millimetres.
                    for (int b = 0; b < ToleranceLog.Count; b++)
                    {
                        m_Panel_LocalVar.VarPanelTest_Multi.TotalLog[b + TotalLogCount].Tolerance = ToleranceLog[b];
                        m_Panel_LocalVar.VarPanelTest_Multi.TotalLog[b + TotalLogCount].StartX = SmoothCirclePointX;
                        m_Panel_LocalVar.VarPanelTest_Multi.TotalLog[b + TotalLogCount].StartY = SmoothCirclePointY;
                        m_Panel_LocalVar.VarPanelTest_Multi.TotalLog[b + TotalLogCount].EndX = SmoothCirclePointX;
                        m_Panel_LocalVar.VarPanelTest_Multi.TotalLog[b + TotalLogCount].EndY = SmoothCirclePointY;
                        m_Panel_LocalVar.VarPanelTest_Multi.TotalLog[b + TotalLogCount].StartX_mm = CircleCenterX;
                        m_Panel_LocalVar.VarPanelTest_Multi.TotalLog[b + TotalLogCount].StartY_mm = CircleCenterY;
                        m_Panel_LocalVar.VarPanelTest_Multi.TotalLog[b + TotalLogCount].EndX_mm = CircleCenterX;
                        m_Panel_LocalVar.VarPanelTest_Multi.TotalLog[b + TotalLogCount].EndY_mm = CircleCenterY;
                        m_Panel_LocalVar.VarPanelTest_Multi.TotalLog[b + TotalLogCount].stdDevP = m_Panel_LocalVar.PanelTestTool_Var.StDevPValue;
                    }
                    TotalLogCount = TotalLogCount + ToleranceLog.Count;

                }
            }

        }
        private void SortForContinuoulsyDrawing(PatternSetting PatternData, ref List<PointData> PointLog)
        {
            // distArray holds, for the current point, one distance per pattern segment. It is
            // reallocated after each point.
            double[] distArray = new double[PatternData.PattenCoordinates_Start.Count];
            List<double> patternDist = new List<double>();
            // Only start coordinates whose X and Y both differ from 65535 count toward the number
            // of figures. This count sets how many time breaks are searched, with a minimum of one
            // figure.
            int number = PatternData.PattenCoordinates_Start.Where(x => x.X != 65535 && x.Y != 65535).ToArray().Length;
            if (number == 0) { number = 1; }
            foreach (var point in PointLog)
            {
                PointD rpoint = new PointD(point.pointX, point.pointY);
                for (int i = 0; i < PatternData.PattenCoordinates_Start.Count; i++)
                {
                    PointD spoint = PatternData.PattenCoordinates_Start[i];
                    PointD epoint = PatternData.PattenCoordinates_End[i];
                    // A vertical segment uses the horizontal gap. A horizontal segment uses the
                    // vertical gap, but only when the point's X lies strictly between start X and
                    // end X, which needs start X to be less than end X. Every other case uses the
                    // perpendicular distance to the segment's line.
                    if ((spoint.X == epoint.X))
                    {
                        patternDist.Add(Math.Abs(rpoint.X - spoint.X));
                    }
                    else if ((spoint.Y == epoint.Y) && ((rpoint.X > spoint.X) && (rpoint.X < epoint.X)))
                    {
                        patternDist.Add(Math.Abs(rpoint.Y - spoint.Y));
                    }
                    else
                    {
                        LineEquation lineEquation = GetLineEquation(spoint, epoint);
                        patternDist.Add(Math.Abs(DotToLineDistance(rpoint, lineEquation)));
                    }
                    // patternDist holds exactly one value here, so Max just takes it.
                    distArray[i] = patternDist.Max();
                    patternDist.Clear();
                }
                // IndexOf returns the first minimum, so ties go to the lower-numbered segment.
                int index = Array.IndexOf(distArray, distArray.Min());
                distArray = new double[PatternData.PattenCoordinates_Start.Count];
                point.number = index + 1;
            }
            // recheck after 

            List<long> TimeBreak = new List<long>();
            TimeBreak.Clear();
            long time = 0;
            // For each pair of consecutive numbers (i-1, i), the break is the time of a point
            // numbered i that directly follows one numbered i-1. The inner loop keeps overwriting,
            // so the latest such transition wins. If there is none, 0 is stored, and no point is
            // renumbered after that break.
            for (int i = 2; i <= number; i++)
            {
                for (int j = 1; j < PointLog.Count; j++)
                {
                    if (PointLog[j - 1].number == (i - 1))
                    {
                        if (PointLog[j].number == i)
                        {
                            time = (long)PointLog[j].time;
                        }
                    }
                }
                TimeBreak.Add(time);
                time = 0;
            }
            // Points before the first break become 1, points between consecutive breaks get the
            // next number, and points after the last break get TimeBreak.Count + 1. With no
            // breaks, every point becomes 1. For example, breaks [100, 250] turn times 50, 150 and
            // 300 into 1, 2 and 3. A point whose time equals a break exactly keeps its
            // nearest-segment number.
            for (int i = 0; i < TimeBreak.Count + 1; i++)
            {
                if (i == 0)
                {
                    foreach (var point in PointLog)
                    {
                        if (TimeBreak.Count == 0 || point.time < TimeBreak[i])
                        {
                            point.number = i + 1;
                        }
                    }
                }
                else if (i == (TimeBreak.Count))
                {
                    foreach (var point in PointLog)
                    {
                        // A zero break means no transition was found, so points after it are left
                        // unchanged.
                        if (TimeBreak[i - 1] != 0 && point.time > TimeBreak[i - 1])
                        {
                            point.number = i + 1;
                        }
                    }
                }
                else
                {
                    foreach (var point in PointLog)
                    {
                        if ((TimeBreak[i - 1] != 0) && (point.time > TimeBreak[i - 1]) && (point.time < TimeBreak[i]))
                        {
                            point.number = i + 1;
                        }
                    }
                }
            }


        }
        #endregion
    }
}
