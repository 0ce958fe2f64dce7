/*
 * Turns recorded pen points into log rows in millimetres and scores each trace against its target
 * pattern, writing the results into the shared TotalLog. Points are grouped by pattern number, and
 * each point becomes a row with status and border flags. Line patterns then get their offset from
 * the target line, their distance from a fitted LSM or TLS line and trimmed population standard
 * deviations. SMC_10W dot groups are matched to the nearest target point and get jitter, precision
 * and distance values. Both scoring branches update rows through index_Total, a running offset
 * into TotalLog, so rows must be scored in the order they were added. A final pass computes one
 * deviation across all SMC_10W groups or, when _isBriveria5mmReport is set, checks line rows
 * against step and timing limits.
 */
using CommonExt;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Data;
using System.Linq;
using System.Timers;
using System.Windows.Forms;
using CyveNex;
using ThirdPartyTools;
using NPOI.HSSF.UserModel;
using NPOI.XSSF.UserModel;
using NPOI.SS.UserModel;
using System.Management;

namespace FuncMethodCmd
{
    public partial class PanelTestTool
    {
        /// <summary>
        /// Expects a non-empty PointLog and coordinate lists with an entry for every pattern number
        /// up to the last point's number. The scoring steps index TotalLog from zero through
        /// index_Total, so they line up with the rows added here only when TotalLog holds no rows
        /// on entry. Results also go to PanelTestTool_Var.StDevPValue and, in the report pass, to
        /// the Briveria counters.
        /// </summary>
        private void CalculateLineAndDot(CommonExt.PatternSetting PatternData, List<MultiPanelTest_VAR.PointData> PointLog)
        {
            // Line holds the current pattern's points in millimetres. Distance collects
            // center-of-mass distances for SMC_10W and is never cleared, so the final deviation
            // spans every group. The other lists are reset for each pattern.
            List<PointD> Line = new List<PointD>();
            List<double> Distance = new List<double>();
            List<double> Distance_line = new List<double>();
            List<double> Distance_Dot = new List<double>();

            // The pattern count is the number on the last logged point, with 0 read as 1. Points
            // numbered 1, 1, 2, 3 give three passes. A log whose points all carry 0 gives one pass
            // whose filter below matches nothing, so no rows are added.
            int PatternNumber = PointLog[PointLog.Count - 1].number == 0 ? 1 : PointLog[PointLog.Count - 1].number;
            MultiPanelTest_VAR.LogFormate LogItem = new MultiPanelTest_VAR.LogFormate();
            // Counts the TotalLog rows already scored, so each pattern's rows start at this
            // offset.
            int index_Total = 0;

            // These report step limits are 5% of panel width and 2% of panel height, rounded to 3
            // decimals. A 300 by 200 panel gives 15.0 and 4.0.
            double BriveriaDx = Math.Round(m_Panel_LocalVar.PanelTestTool_Var.SettingVar.dWidth * 0.05, 3, MidpointRounding.ToEven);
            double BriveriaDy = Math.Round(m_Panel_LocalVar.PanelTestTool_Var.SettingVar.dHeight * 0.02, 3, MidpointRounding.ToEven);

            for (int i = 1; i <= PatternNumber; i++)
            {
                PointD StartCoordinate = PatternData.PattenCoordinates_Start[i - 1];
                PointD EndCoordinate = PatternData.PattenCoordinates_End[i - 1];

                Line.Clear();
                Distance_line.Clear();
                Distance_Dot.Clear();
                // Points with Status -1 are kept out of the log and the scoring. A pattern left
                // with no points adds no rows and leaves index_Total unchanged.
                var Dot = PointLog.Where(j => j.number == i && j.Status != -1).ToArray();
                if (Dot.Length > 0)
                {
                    PointD PhysicaStartCoordinate = PixeltoMillimeter(StartCoordinate);
                    PointD PhysicaEndCoordinate = PixeltoMillimeter(EndCoordinate);

                    // isUp carries from one point to the next within the pattern, so the point
                    // right after a lifted one is logged with Status 1.
                    bool isUp = false;
                    for (int j = 0; j < Dot.Length; j++)
                    {
                        PointD PixelPoint = new PointD(Dot[j].pointX, Dot[j].pointY);
                        PointD PhysicaPoint = PixeltoMillimeter(PixelPoint);
                        Line.Add(PhysicaPoint);

                        // Each point needs its own instance because rows are later changed through
                        // TotalLog by reference. A shared instance would make every row hold the
                        // same values.
                        LogItem = new MultiPanelTest_VAR.LogFormate();
                        LogItem.X_Raw = Dot[j].pointX_Raw;
                        LogItem.Y_Raw = Dot[j].pointY_Raw;
                        LogItem.X = Dot[j].pointX;
                        LogItem.Y = Dot[j].pointY;
                        LogItem.X_mm = PhysicaPoint.X;
                        LogItem.Y_mm = PhysicaPoint.Y;
                        // Tilt and Azimuth values of 255 and a Pressure of -1 are logged as 0.
                        LogItem.Tilt = Dot[j].Tilt == 255 ? 0 : Dot[j].Tilt;
                        LogItem.Azimuth = Dot[j].Azimuth == 255 ? 0 : Dot[j].Azimuth;
                        LogItem.Pressure = Dot[j].Pressure == -1 ? 0 : Dot[j].Pressure;
                        LogItem.iNumber = i;
                        LogItem.PatternStyle = PatternData.PatternFormat.PatternStyle;
                        LogItem.StartX = StartCoordinate.X;
                        LogItem.StartY = StartCoordinate.Y;
                        LogItem.EndX = EndCoordinate.X;
                        LogItem.EndY = EndCoordinate.Y;
                        LogItem.StartX_mm = PhysicaStartCoordinate.X;
                        LogItem.StartY_mm = PhysicaStartCoordinate.Y;
                        LogItem.EndX_mm = PhysicaEndCoordinate.X;
                        LogItem.EndY_mm = PhysicaEndCoordinate.Y;
                        LogItem.isRelease = Dot[j].isRelease;
                        LogItem.RawData = Dot[j].penRawData;
                        LogItem.FrequencyRecord = Dot[j].FrequencyRecord;
                        LogItem.Time = Dot[j].time.ToString();
                        LogItem.isCheckSumError = Dot[j].isCheckSumError;
                        LogItem.checkSum = Dot[j].checkSum;

                        // Delta_T is the gap to the next point, not to the previous one, so
                        // the last point of a pattern gets 0. Example: times 10.0, 18.5 and
                        // 27.0 give Delta_T values of 8.5, 8.5 and 0.
                        LogItem.Delta_T = j == Dot.Length - 1 ? 0 : Math.Abs(Math.Round(Dot[j + 1].time - Dot[j].time, 3, MidpointRounding.ToEven));

                        // The first point of a pattern is always logged as a touch-down (Status 1).
                        if (j == 0)
                        {

                            LogItem.Status = 1;
                        }
                        else
                        {
                            // From the second point on, the status comes from raw byte 1: 0x00 or
                            // 0x10 gives Status 0 and marks the pen up, the next point gives
                            // Status 1, and the rest give Status 2. Bytes 0x20, 0x00, 0x20, 0x20
                            // give Status 1, 0, 1, 2.
                            if (Dot[j].penRawData[1] == 0x00 || Dot[j].penRawData[1] == 0x10)
                            {
                                isUp = true;
                                LogItem.Status = 0;
                            }
                            else if (isUp)
                            {
                                LogItem.Status = 1;
                                isUp = false;
                            }
                            else
                            {
                                LogItem.Status = 2;
                            }
                        }

                        // A point counts as border when either coordinate lies in the border band
                        // at its edge. With dWidth 300 and dBorderWidth 5, an X_mm below 5 or
                        // above 295 qualifies. The flag is only ever set here.
                        if (LogItem.X_mm < m_Panel_LocalVar.PanelTestTool_Var.SettingVar.dBorderWidth || LogItem.X_mm > m_Panel_LocalVar.PanelTestTool_Var.SettingVar.dWidth - m_Panel_LocalVar.PanelTestTool_Var.SettingVar.dBorderWidth)
                        {
                            LogItem.isBorder = true;
                        }

                        if (LogItem.Y_mm < m_Panel_LocalVar.PanelTestTool_Var.SettingVar.dBorderHeight || LogItem.Y_mm > m_Panel_LocalVar.PanelTestTool_Var.SettingVar.dHeight - m_Panel_LocalVar.PanelTestTool_Var.SettingVar.dBorderHeight)
                        {
                            LogItem.isBorder = true;
                        }



                        m_Panel_LocalVar.VarPanelTest_Multi.TotalLog.Add(LogItem);
                    }

                    // Line patterns are scored against their target segment, while SMC_10W groups
                    // go to the dot branch below.
                    if (PatternData.PatternFormat.PatternStyle != CommonExt.Pattern_Style.SMC_10W)
                    {
                        // For a vertical or horizontal target, the offset is the signed X or Y
                        // difference from the start point. Other targets use DotToLineDistance on
                        // the line through both ends. All offsets are made absolute further down
                        // before being stored as Tolerance.
                        if (PhysicaStartCoordinate.X == PhysicaEndCoordinate.X)
                        {
                            foreach (var T in Line)
                            {
                                Distance_line.Add(T.X - PhysicaStartCoordinate.X);
                            }
                        }
                        else if (PhysicaStartCoordinate.Y == PhysicaEndCoordinate.Y)
                        {
                            foreach (var T in Line)
                            {
                                Distance_line.Add(T.Y - PhysicaStartCoordinate.Y);
                            }
                        }
                        else
                        {
                            LineEquation line = GetLineEquation(PhysicaStartCoordinate, PhysicaEndCoordinate);

                            foreach (var T in Line)
                            {
                                Distance_line.Add(DotToLineDistance(T, line));
                            }
                        }





                        // These fit inputs start with one slot per point and are replaced by
                        // shorter arrays when border points are filtered out.
                        double[] ArrayX = new double[Line.Count];
                        double[] ArrayY = new double[Line.Count];

                        // This is true when every row of this pattern is a border point. Filtering
                        // is then skipped, so the fit still has data.
                        bool isAllInvalid = m_Panel_LocalVar.VarPanelTest_Multi.TotalLog.Where(x => x.iNumber == i).ToList().Where(x => !x.isBorder).ToList().Count == 0;

                        // When border filtering applies, only the points off the border are fitted
                        // (ArrayX/ArrayY), and border points stay in Line as (-999, -999) markers.
                        // This keeps Line's indices matched to the log rows, and the markers are
                        // skipped in the fitted-line distances below.
                        if (isAllInvalid == false && m_Panel_LocalVar.PanelTestTool_Var.judgementCriteria != CommonExt.Judgemant_Criteria.Array && _isFilterBorderData)
                        {

                            List<CommonExt.MultiPanelTest_VAR.LogFormate> ValidCoordinate = new List<CommonExt.MultiPanelTest_VAR.LogFormate>();
                            ValidCoordinate = m_Panel_LocalVar.VarPanelTest_Multi.TotalLog.Where(x => x.iNumber == i).ToList();



                            // Only off-border rows go into the fit arrays, so these can be shorter
                            // than Line.
                            ArrayX = ValidCoordinate.Where(x => !x.isBorder).Select(x => x.X_mm).ToArray();
                            ArrayY = ValidCoordinate.Where(x => !x.isBorder).Select(x => x.Y_mm).ToArray();

                            Line.Clear();
                            for (int j = 0; j < ValidCoordinate.Count; j++)
                            {
                                if (ValidCoordinate[j].isBorder == false)
                                {
                                    Line.Add(new PointD(ValidCoordinate[j].X_mm, ValidCoordinate[j].Y_mm));
                                }
                                else
                                {
                                    Line.Add(new PointD(-999, -999));
                                }
                            }

                        }
                        else
                        {
                            // Without filtering, the arrays copy Line point for point, border
                            // points included.
                            for (int j = 0; j < Line.Count; j++)
                            {
                                ArrayX[j] = Line[j].X;
                                ArrayY[j] = Line[j].Y;
                            }
                        }



                        // Each flag ends true only if every value equals the first, and on an
                        // empty array both stay false. A set of points sharing one X cannot be
                        // described by a slope and intercept.
                        bool isAllXIdentical = false;
                        bool isAllYIdentical = false;
                        for (int j = 0; j < ArrayX.Length; j++)
                        {
                            isAllXIdentical = (ArrayX[0] == ArrayX[j]);
                            if (!isAllXIdentical) break;
                        }
                        for (int j = 0; j < ArrayY.Length; j++)
                        {
                            isAllYIdentical = (ArrayY[0] == ArrayY[j]);
                            if (!isAllYIdentical) break;
                        }

                        LSM lsmLine = new LSM(ArrayX, ArrayY);
                        TLS tls = new TLS(ArrayX, ArrayY);

                        // In these cases every fitted-line distance is 0, one per Line entry,
                        // including the positions of any -999 markers.
                        if (isAllXIdentical || isAllYIdentical || m_Panel_LocalVar.PanelTestTool_Var.judgementCriteria == Judgemant_Criteria.Array)
                        {
                            foreach (var T in Line)
                            {
                                Distance_Dot.Add(0.0);
                            }
                        }
                        else
                        {
                            // This starts at k = 0 and b = 0 and stays so for any criterion other
                            // than LSM or TLS.
                            LineEquation LSM_TLS = new LineEquation { k = 0, b = 0 };

                            if (m_Panel_LocalVar.PanelTestTool_Var.judgementCriteria == Judgemant_Criteria.LSM)
                            {
                                LSM_TLS.k = lsmLine.Slope;
                                LSM_TLS.b = lsmLine.YIntercept;
                            }
                            else if (m_Panel_LocalVar.PanelTestTool_Var.judgementCriteria == Judgemant_Criteria.TLS)
                            {
                                LSM_TLS.k = tls.Slope;
                                LSM_TLS.b = tls.YIntercept;
                            }


                            // Markers pass through as -999, so Distance_Dot stays aligned with the
                            // log rows, while real distances are made absolute.
                            foreach (var T in Line)
                            {
                                if (T.X == -999 && T.Y == -999)
                                {
                                    Distance_Dot.Add(-999);
                                }
                                else
                                {
                                    Distance_Dot.Add(Math.Abs(DotToLineDistance(T, LSM_TLS)));
                                }
                            }
                        }
                        // The deviation drops dStDevP_StartIndex values from each end. Array
                        // criteria use the signed target-line offsets, and the others use the
                        // fitted-line distances with markers removed. With 20 values and a start
                        // index of 3, GetRange(3, 14) keeps indices 3 to 16. Fewer than twice the
                        // start index values makes GetRange throw.
                        List<double> StDevPData = new List<double>();
                        if (m_Panel_LocalVar.PanelTestTool_Var.judgementCriteria == CommonExt.Judgemant_Criteria.Array)
                        {
                            StDevPData = Distance_line.GetRange((int)m_Panel_LocalVar.PanelTestTool_Var.SettingVar.dStDevP_StartIndex, Distance_line.Count - (2 * (int)m_Panel_LocalVar.PanelTestTool_Var.SettingVar.dStDevP_StartIndex));
                        }
                        else
                        {
                            List<double> StDevp_Temp = Distance_Dot.Where(x => x != -999).ToList();

                            StDevPData = StDevp_Temp.GetRange((int)m_Panel_LocalVar.PanelTestTool_Var.SettingVar.dStDevP_StartIndex, StDevp_Temp.Count - (2 * (int)m_Panel_LocalVar.PanelTestTool_Var.SettingVar.dStDevP_StartIndex));
                        }


                        double StDevPValue = CalculateStdDevP(StDevPData);
                        // The field is shared, so each pattern's rows below read their own
                        // pattern's value. After the loop it holds the last pattern's value.
                        m_Panel_LocalVar.PanelTestTool_Var.StDevPValue = StDevPValue;


                        // From here on the offsets are unsigned, and these are the values stored
                        // as Tolerance.
                        for (int j = 0; j < Distance_line.Count; j++)
                        {
                            Distance_line[j] = Math.Abs(Distance_line[j]);
                        }

                        // The same end trimming applies to the absolute offsets. It runs for every
                        // criterion, so the length rule holds even when only Array criteria use
                        // the result.
                        List<double> StDevpAbs_Temp = Distance_line.GetRange((int)m_Panel_LocalVar.PanelTestTool_Var.SettingVar.dStDevP_StartIndex, (Distance_line.Count - (2 * (int)m_Panel_LocalVar.PanelTestTool_Var.SettingVar.dStDevP_StartIndex)));


                        double StDevpWithAbs = 0;

                        // For Array criteria this differs from stdDevP only by the dropped signs.
                        // For the others, StDevPData already holds absolute distances, so both
                        // values are equal.
                        if (m_Panel_LocalVar.PanelTestTool_Var.judgementCriteria == Judgemant_Criteria.Array)
                        {
                            StDevpWithAbs = CalculateStdDevP(StDevpAbs_Temp);
                        }
                        else
                        {
                            StDevpWithAbs = CalculateStdDevP(StDevPData);
                        }



                        // Rows of pattern i sit from index_Total onward in the order they were
                        // added. Each gets its target-line offset, its fitted-line distance (or
                        // -999 for a filtered border point) and both pattern deviations.
                        for (int j = 0; j < Distance_line.Count; j++)
                        {
                            m_Panel_LocalVar.VarPanelTest_Multi.TotalLog[j + index_Total].Tolerance = Distance_line[j];
                            m_Panel_LocalVar.VarPanelTest_Multi.TotalLog[j + index_Total].LSM = Distance_Dot[j];
                            m_Panel_LocalVar.VarPanelTest_Multi.TotalLog[j + index_Total].stdDevP = m_Panel_LocalVar.PanelTestTool_Var.StDevPValue;
                            m_Panel_LocalVar.VarPanelTest_Multi.TotalLog[j + index_Total].stdDevPWithAbs = StDevpWithAbs;
                        }

                        // Distance_line has one entry per point, so this moves past exactly the
                        // rows this pattern added.
                        index_Total += Distance_line.Count;
                    }
                    else
                    {
                        // Each dot group is assigned to the target whose farthest dot is nearest,
                        // which can differ from the number the points were logged under.
                        bool isNotBeloning = false;

                        double[] Distance_Max = new double[PatternData.PattenCoordinates_Start.Count];

                        double MaxJitter = 0;
                        // For each target start point, the largest distance to any dot of the
                        // group is kept, and Distance_line serves only as scratch space here.
                        // Maxima of 1.2 and 8.4 mm pick target 1. On a tie, Array.IndexOf returns
                        // the first match, so the lower number wins.
                        for (int j = 0; j < PatternData.PattenCoordinates_Start.Count; j++)
                        {
                            PointD Point = PixeltoMillimeter(PatternData.PattenCoordinates_Start[j]);
                            foreach (var T in Line)
                            {
                                Distance_line.Add(Math.Abs(DotToDotDistance(Point, T)));
                            }

                            Distance_Max[j] = Distance_line.Max();
                            Distance_line.Clear();
                        }
                        int Number_Compare = Array.IndexOf(Distance_Max, Distance_Max.Min()) + 1;
                        // A mismatch is recorded on every row of the group through
                        // isNotInPosition.
                        if (i != Number_Compare)
                        {
                            isNotBeloning = true;
                        }

                        PhysicaStartCoordinate = PixeltoMillimeter(PatternData.PattenCoordinates_Start[Number_Compare - 1]);
                        PhysicaEndCoordinate = PixeltoMillimeter(PatternData.PattenCoordinates_End[Number_Compare - 1]);

                        // The center of mass is the mean of the group's points, and PrecisionMax
                        // is the largest distance of any point from it.
                        double Coorindate_Sum_X = Line.Average(x => x.X);
                        double Coorindate_Sum_Y = Line.Average(x => x.Y);
                        PointD CenterOfMass = new PointD(Coorindate_Sum_X, Coorindate_Sum_Y);
                        double PrecisionMax = 0;
                        // Each point is compared with every earlier one. A pair counts when the
                        // later pressure minus the earlier pressure is at most _iJitterPressure
                        // and the later row's Status is not 0. The difference is signed, so a
                        // later point with lower pressure always passes the pressure test.
                        // MaxJitter keeps the largest counted pair distance.
                        for (int j = 1; j < Line.Count; j++)
                        {
                            for (int Index = 0; Index < j; Index++)
                            {
                                if ((m_Panel_LocalVar.VarPanelTest_Multi.TotalLog[j + index_Total].Pressure - m_Panel_LocalVar.VarPanelTest_Multi.TotalLog[Index + index_Total].Pressure) <= _iJitterPressure
                                   && m_Panel_LocalVar.VarPanelTest_Multi.TotalLog[j + index_Total].Status != 0)
                                {
                                    PointD Dot1 = Line[j];
                                    PointD Dot2 = Line[Index];
                                    MaxJitter = Math.Max(MaxJitter, Math.Abs(DotToDotDistance(Dot1, Dot2)));
                                }
                            }

                            // The first pass also handles point 0, so Distance and Distance_line
                            // get one entry per point. A group of one point never enters this loop
                            // and gets no entries.
                            if (j == 1)
                            {
                                PointD Dot1 = Line[j - 1];
                                double Distance_0_1 = Math.Abs(DotToDotDistance(Dot1, CenterOfMass));
                                PrecisionMax = Math.Max(PrecisionMax, Distance_0_1);
                                Distance.Add(Distance_0_1);
                                // A dot's Tolerance is its distance from the matched target's
                                // start point.
                                Distance_line.Add(Math.Abs(DotToDotDistance(PhysicaStartCoordinate, Dot1)));
                                PointD Dot2 = Line[j];
                                double Distance_1 = Math.Abs(DotToDotDistance(Dot2, CenterOfMass));
                                Distance.Add(Distance_1);
                                PrecisionMax = Math.Max(PrecisionMax, Distance_1);
                                Distance_line.Add(Math.Abs(DotToDotDistance(PhysicaStartCoordinate, Dot2)));
                            }
                            else
                            {
                                PointD Dot3 = Line[j];
                                double Distance_2 = Math.Abs(DotToDotDistance(Dot3, CenterOfMass));
                                PrecisionMax = Math.Max(PrecisionMax, Distance_2);
                                Distance.Add(Distance_2);
                                Distance_line.Add(Math.Abs(DotToDotDistance(PhysicaStartCoordinate, Dot3)));
                            }
                        }


                        // Each row is moved to the matched target, including iNumber and its pixel
                        // and millimetre coordinates. The stdDevP set here is replaced for every
                        // row after the loop.
                        for (int j = 0; j < Distance_line.Count; j++)
                        {
                            m_Panel_LocalVar.VarPanelTest_Multi.TotalLog[j + index_Total].iNumber = Number_Compare;
                            m_Panel_LocalVar.VarPanelTest_Multi.TotalLog[j + index_Total].StartX = PatternData.PattenCoordinates_Start[Number_Compare - 1].X;
                            m_Panel_LocalVar.VarPanelTest_Multi.TotalLog[j + index_Total].StartY = PatternData.PattenCoordinates_Start[Number_Compare - 1].Y;
                            m_Panel_LocalVar.VarPanelTest_Multi.TotalLog[j + index_Total].EndX = PatternData.PattenCoordinates_End[Number_Compare - 1].X;
                            m_Panel_LocalVar.VarPanelTest_Multi.TotalLog[j + index_Total].EndY = PatternData.PattenCoordinates_End[Number_Compare - 1].Y;
                            m_Panel_LocalVar.VarPanelTest_Multi.TotalLog[j + index_Total].StartX_mm = PhysicaStartCoordinate.X;
                            m_Panel_LocalVar.VarPanelTest_Multi.TotalLog[j + index_Total].StartY_mm = PhysicaStartCoordinate.Y;
                            m_Panel_LocalVar.VarPanelTest_Multi.TotalLog[j + index_Total].EndX_mm = PhysicaEndCoordinate.X;
                            m_Panel_LocalVar.VarPanelTest_Multi.TotalLog[j + index_Total].EndY_mm = PhysicaEndCoordinate.Y;
                            m_Panel_LocalVar.VarPanelTest_Multi.TotalLog[j + index_Total].JitterMax_mm = MaxJitter;
                            m_Panel_LocalVar.VarPanelTest_Multi.TotalLog[j + index_Total].Tolerance = Distance_line[j];
                            m_Panel_LocalVar.VarPanelTest_Multi.TotalLog[j + index_Total].isNotInPosition = isNotBeloning;
                            m_Panel_LocalVar.VarPanelTest_Multi.TotalLog[j + index_Total].stdDevP = m_Panel_LocalVar.PanelTestTool_Var.StDevPValue;
                            m_Panel_LocalVar.VarPanelTest_Multi.TotalLog[j + index_Total].JitterMax_mm = MaxJitter;
                            m_Panel_LocalVar.VarPanelTest_Multi.TotalLog[j + index_Total].PrecisionMax_mm = PrecisionMax;
                        }

                        index_Total += Distance_line.Count;
                    }
                }
            }

            // For SMC_10W, one deviation is taken over the center-of-mass distances of all groups,
            // trimmed at both ends as above, and copied to every row in TotalLog.
            if (PatternData.PatternFormat.PatternStyle == CommonExt.Pattern_Style.SMC_10W)
            {
                List<double> StDev = Distance.GetRange((int)m_Panel_LocalVar.PanelTestTool_Var.SettingVar.dStDevP_StartIndex, Distance.Count - (2 * (int)m_Panel_LocalVar.PanelTestTool_Var.SettingVar.dStDevP_StartIndex));
                double StDevPValue = CalculateStdDevP(StDev);
                m_Panel_LocalVar.PanelTestTool_Var.StDevPValue = StDevPValue;
                foreach (var VARLog in m_Panel_LocalVar.VarPanelTest_Multi.TotalLog)
                {
                    VARLog.stdDevP = m_Panel_LocalVar.PanelTestTool_Var.StDevPValue;
                }
            }
            else if (_isBriveria5mmReport)
            {
                int countIndex = 0;
                // The bound is the pattern number on the last row. countIndex counts every number
                // up to it, including numbers with no rows, and becomes the divisor for the rate.
                for (int i = 1; i <= m_Panel_LocalVar.VarPanelTest_Multi.TotalLog[m_Panel_LocalVar.VarPanelTest_Multi.TotalLog.Count - 1].iNumber; i++)
                {
                    countIndex++;
                    // temp holds the same row objects as TotalLog, so text appended below lands in
                    // the log itself.
                    var temp = m_Panel_LocalVar.VarPanelTest_Multi.TotalLog.Where(x => x.iNumber == i).ToList();
                    if (!(temp.Count == 0))
                    {

                        // Each point is compared with the next one, so the last point of a pattern
                        // is never checked, and failures are noted on the earlier point. With
                        // BriveriaDx at 15.0, a step from X_mm 100.0 to 116.2 appends "Dx Fail! "
                        // and increments Briveria_Dx_Fail_Count.
                        for (int j = 0; j < temp.Count; j++)
                        {
                            if (j != temp.Count - 1)
                            {
                                if (Math.Abs(temp[j + 1].X_mm - temp[j].X_mm) > BriveriaDx)
                                {
                                    temp[j].FrequencyRecord += "Dx Fail! ";
                                    Briveria_Dx_Fail_Count += 1;
                                }
                                if (Math.Abs(temp[j + 1].Y_mm - temp[j].Y_mm) > BriveriaDy)
                                {
                                    temp[j].FrequencyRecord += "Dy Fail! ";
                                    Briveria_Dy_Fail_Count += 1;
                                }
                                // The limit of 35 is in the same units as the logged time values.
                                if (Math.Abs(temp[j].Delta_T) > 35)
                                {
                                    temp[j].FrequencyRecord += "Dt Fail! ";
                                    Briveria_Dt_Fail_Count += 1;
                                }
                            }
                        }

                        // A pattern counts as incomplete when any of its rows has isRelease set,
                        // and as complete otherwise.
                        if (temp.Where(x => x.isRelease == true).ToList().Count > 0)
                        {
                            Briveria_Incomplete_Trace_Count += 1;
                        }
                        else
                        {
                            Briveria_Complete_Trace_Count += 1;
                        }

                        // The pattern average includes the last point's Delta_T of 0, so times
                        // 10.0, 18.5 and 27.0 average to about 5.667.
                        Briveria_Report_Rate += temp.Average(x => x.Delta_T);
                    }
                }
                // Averages of 8.0 and 10.0, plus a third number with no rows, give (8.0 + 10.0) /
                // 3 = 6.0 when the rate started at 0.
                Briveria_Report_Rate = Briveria_Report_Rate / countIndex;
            }
        }
    }
}
