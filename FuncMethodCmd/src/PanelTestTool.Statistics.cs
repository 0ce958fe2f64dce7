/*
 * Summarizes the test log gathered for one pattern into a statistics record and a list of report
 * rows. The method splits the shared TotalLog into border and non-border entries and drops those
 * whose LSM is -999.0. It then takes the max, average and minimum of either Tolerance or LSM,
 * depending on the judgement criterion. Pass rates are counted either per log, with an optional
 * limit sweep written into the note, or per panel number, as _isPassRateJudgeByTotalReport
 * selects. The record is appended to ListStatisticData, and the returned rows repeat its values
 * plus extra rows chosen by criterion, pattern style, the scale setting and the Briveria flag, so
 * TotalLog and the Briveria counters must be filled before the call.
 */
using CommonExt;
using CommonExt.MultiPanelTest_VAR;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FuncMethodCmd
{
    public partial class PanelTestTool
    {
        /// <summary>
        /// Reads the pattern argument, the shared TotalLog, the PanelTestTool_Var settings and the
        /// class flags. Its one side effect is appending a single StatisticsData entry to
        /// ListStatisticData. The returned rows fill only item name, value, unit and note; sResult,
        /// sSubItemName and sSubValue stay empty, so no row is judged in this method.
        /// </summary>
        private List<CheckList_Format> AddStatisticsData(Pattern_Style patternStyle)
        {
            // Filled in insertion order by the branches below; with no optional condition met it
            // still ends with eight rows, six deviation rows and two StdDev rows.
            List<CheckList_Format> checkList = new List<CheckList_Format>();
            // Holds the formatted text for one pattern; it is filled first and stored before the
            // rows are built, so the stored record and the rows show identical strings.
            StatisticsData item = new StatisticsData();
            // Both groups are split from the same TotalLog by isBorder, so every log falls into
            // exactly one of them.
            List<LogFormate> nonBorderLogs = m_Panel_LocalVar.VarPanelTest_Multi.TotalLog.Where(x => !x.isBorder).ToList();
            List<LogFormate> borderLogs = m_Panel_LocalVar.VarPanelTest_Multi.TotalLog.Where(x => x.isBorder).ToList();
            // Logs whose LSM equals -999.0 are removed from both groups before any statistic, pass
            // count or sweep. The per-panel branch further down reads TotalLog directly, so those
            // logs still count there.
            nonBorderLogs = nonBorderLogs.Where(x => x.LSM != -999.0).ToList();
            borderLogs = borderLogs.Where(x => x.LSM != -999.0).ToList();
            // The counts are held as double so the per-log pass rate divides in floating point;
            // for example 47 passing of 50 border logs gives 47.0 / 50 * 100 = 94.000.
            double borderPassCount = borderLogs.Where(x => x.isPass).ToList().Count;
            double nonBorderPassCount = nonBorderLogs.Where(x => x.isPass).ToList().Count;
            // Overall PASS needs every remaining log in both groups to pass. With both groups
            // empty the comparisons are 0 == 0, so the result is PASS.
            bool isAllPass = borderPassCount == borderLogs.Count && nonBorderPassCount == nonBorderLogs.Count;
            item.sPatternName = patternStyle.ToString();
            // The pattern name is the enum member's text, so renaming a Pattern_Style member
            // changes what the report shows.
            item.sTotalResult = ((!isAllPass) ? "FAIL" : "PASS");
            // The six blocks that follow share one rule: under GoldenSample they read Tolerance,
            // and under any other criterion they read LSM. Max, Average and Min throw on an empty
            // sequence, so an empty group yields N/A instead. Values use the #0.000 format, so
            // 0.12345 shows as 0.123 and -0.5 as -0.500.
            if (m_Panel_LocalVar.PanelTestTool_Var.judgementCriteria == Judgemant_Criteria.GoldenSample)
            {
                item.sBorderMax = ((borderLogs.Count > 0) ? borderLogs.Max(x => x.Tolerance).ToString("#0.000") : "N/A");
            }
            else
            {
                item.sBorderMax = ((borderLogs.Count > 0) ? borderLogs.Max(x => x.LSM).ToString("#0.000") : "N/A");
            }
            if (m_Panel_LocalVar.PanelTestTool_Var.judgementCriteria == Judgemant_Criteria.GoldenSample)
            {
                item.sBorderAverage = ((borderLogs.Count > 0) ? borderLogs.Average(x => x.Tolerance).ToString("#0.000") : "N/A");
            }
            else
            {
                item.sBorderAverage = ((borderLogs.Count > 0) ? borderLogs.Average(x => x.LSM).ToString("#0.000") : "N/A");
            }
            if (m_Panel_LocalVar.PanelTestTool_Var.judgementCriteria == Judgemant_Criteria.GoldenSample)
            {
                item.sBorderMin = ((borderLogs.Count > 0) ? borderLogs.Min(x => x.Tolerance).ToString("#0.000") : "N/A");
            }
            else
            {
                item.sBorderMin = ((borderLogs.Count > 0) ? borderLogs.Min(x => x.LSM).ToString("#0.000") : "N/A");
            }
            // The non-border group follows the same field choice, and when it is empty all three
            // of its values read N/A independently of the border group.
            if (m_Panel_LocalVar.PanelTestTool_Var.judgementCriteria == Judgemant_Criteria.GoldenSample)
            {
                item.sNonBorderMax = ((nonBorderLogs.Count > 0) ? nonBorderLogs.Max(x => x.Tolerance).ToString("#0.000") : "N/A");
            }
            else
            {
                item.sNonBorderMax = ((nonBorderLogs.Count > 0) ? nonBorderLogs.Max(x => x.LSM).ToString("#0.000") : "N/A");
            }
            if (m_Panel_LocalVar.PanelTestTool_Var.judgementCriteria == Judgemant_Criteria.GoldenSample)
            {
                item.sNonBorderAverage = ((nonBorderLogs.Count > 0) ? nonBorderLogs.Average(x => x.Tolerance).ToString("#0.000") : "N/A");
            }
            else
            {
                item.sNonBorderAverage = ((nonBorderLogs.Count > 0) ? nonBorderLogs.Average(x => x.LSM).ToString("#0.000") : "N/A");
            }
            if (m_Panel_LocalVar.PanelTestTool_Var.judgementCriteria == Judgemant_Criteria.GoldenSample)
            {
                item.sNonBorderMin = ((nonBorderLogs.Count > 0) ? nonBorderLogs.Min(x => x.Tolerance).ToString("#0.000") : "N/A");
            }
            else
            {
                item.sNonBorderMin = ((nonBorderLogs.Count > 0) ? nonBorderLogs.Min(x => x.LSM).ToString("#0.000") : "N/A");
            }
            // Chooses how pass rates are counted. This branch counts individual logs from the
            // filtered groups, and the else branch counts whole panels grouped by iNumber from the
            // unfiltered TotalLog.
            if (_isPassRateJudgeByTotalReport)
            {
                // These are local copies of the configured limits. The sweep below raises only
                // these locals, so the settings keep their values for later calls.
                double dEdgeLimie = m_Panel_LocalVar.PanelTestTool_Var.SettingVar.dEdgeLimit;
                double dCenterLimie = m_Panel_LocalVar.PanelTestTool_Var.SettingVar.dCenterLimit;
                string sNote = string.Empty;
                // Rates are rounded to three decimals with MidpointRounding.ToEven. An empty group
                // shows N/A rather than dividing by zero.
                item.sBorderPassRate = ((borderLogs.Count > 0) ? Math.Round(borderPassCount / borderLogs.Count * 100.0, 3, MidpointRounding.ToEven).ToString("#0.000") : "N/A");
                item.sNonBorderPassRate = ((nonBorderLogs.Count > 0) ? Math.Round(nonBorderPassCount / nonBorderLogs.Count * 100.0, 3, MidpointRounding.ToEven).ToString("#0.000") : "N/A");
                // The note starts empty and is replaced only when the per-golden-value sweep runs,
                // so without that flag sNote stays an empty string.
                item.sNote = "";
                // When set, the note receives a table of limit and fail-rate lines, first for the
                // border group and then for the non-border group under the heading AA. A group
                // with no logs adds neither heading nor lines.
                if (_isCalculatePassRateByEachGoldenValue)
                {
                    if (borderLogs.Count > 0)
                    {
                        sNote += "Border : \r\n";
                        // The sweep starts at the configured edge limit and raises it by 0.1 on
                        // each pass. Each pass counts failing border logs whose absolute value is
                        // at or above the current limit and appends one line to the note. The loop
                        // ends once that share falls to 10 percent, so 90 percent pass.
                        while (true)
                        {
                            // Only logs already marked as failing are counted, so a passing log
                            // never raises the fail rate whatever its value is.
                            int borderFailCount;
                            if (m_Panel_LocalVar.PanelTestTool_Var.judgementCriteria == Judgemant_Criteria.GoldenSample)
                            {
                                // Under GoldenSample the limit is compared with the absolute
                                // Tolerance, and otherwise with the absolute LSM, matching the
                                // field used for the statistics above.
                                borderFailCount = borderLogs.Where(y => !y.isPass && Math.Abs(y.Tolerance) >= dEdgeLimie).ToList().Count;
                            }
                            else
                            {
                                borderFailCount = borderLogs.Where(y => !y.isPass && Math.Abs(y.LSM) >= dEdgeLimie).ToList().Count;
                            }
                            // Example: 5 of 50 border logs failing at the current limit gives
                            // 10.000, which ends the sweep.
                            double borderFailRate = Math.Round((double)borderFailCount / borderLogs.Count * 100.0, 3, MidpointRounding.ToEven);
                            // Each line has the form <limit,rate% followed by a line break, e.g.
                            // <0.500,12.000%. The line is written before the exit test, so the
                            // last line of a section is always the one at or below 10 percent.
                            sNote += $"<{dEdgeLimie.ToString("#0.000")},{borderFailRate.ToString("#0.000")}%\r\n";
                            // The exit test uses the rounded rate, so a rate that rounds to 10.000
                            // already ends the sweep.
                            if (borderFailRate <= 10.0)
                            {
                                break;
                            }
                            // Because the limit only grows, the number of failing logs at or above
                            // it can only fall or stay the same. Repeated addition of 0.1 is
                            // inexact in binary floating point, but the #0.000 format in the note
                            // hides that drift, e.g. 0.5 plus three steps prints as 0.800.
                            dEdgeLimie += 0.1;
                        }
                    }
                    if (nonBorderLogs.Count > 0)
                    {
                        // Runs the same sweep for the non-border group, starting from the center
                        // limit with the same 0.1 step and 10 percent exit. Example: 20 failing of
                        // 100 at 0.300 logs 20.000 percent; if 8 remain at or above 0.400, the
                        // next line shows 8.000 and the loop ends.
                        sNote += "AA : \r\n";
                        while (true)
                        {
                            int centerFailCount;
                            if (m_Panel_LocalVar.PanelTestTool_Var.judgementCriteria == Judgemant_Criteria.GoldenSample)
                            {
                                // Same field choice as the border sweep: absolute Tolerance under
                                // GoldenSample, absolute LSM otherwise.
                                centerFailCount = nonBorderLogs.Where(y => !y.isPass && Math.Abs(y.Tolerance) >= dCenterLimie).ToList().Count;
                            }
                            else
                            {
                                centerFailCount = nonBorderLogs.Where(y => !y.isPass && Math.Abs(y.LSM) >= dCenterLimie).ToList().Count;
                            }
                            double centerFailRate = Math.Round((double)centerFailCount / nonBorderLogs.Count * 100.0, 3, MidpointRounding.ToEven);
                            sNote += $"<{dCenterLimie.ToString("#0.000")},{centerFailRate.ToString("#0.000")}%\r\n";
                            if (centerFailRate <= 10.0)
                            {
                                break;
                            }
                            dCenterLimie += 0.1;
                        }
                    }
                    // Assigned once after both sweeps, so the note holds the border section first
                    // and the AA section second.
                    item.sNote = sNote;
                }
            }
            else
            {
                // These are per-panel counters, where a panel means one distinct iNumber value
                // found in TotalLog.
                int borderPassPanelCount = 0;
                int nonBorderPassPanelCount = 0;
                int borderPanelCount = 0;
                int nonBorderPanelCount = 0;
                // Panel numbers run from 0 up to the iNumber of the last entry in TotalLog, so
                // that entry is read by index and TotalLog must hold at least one log here. Panel
                // numbers above that last value are not visited.
                for (int i = 0; i <= m_Panel_LocalVar.VarPanelTest_Multi.TotalLog[m_Panel_LocalVar.VarPanelTest_Multi.TotalLog.Count - 1].iNumber; i++)
                {
                    bool hasFail = false;
                    // This reads the whole TotalLog, including logs with LSM -999.0 that the
                    // per-log groups drop.
                    List<LogFormate> panelLogs = m_Panel_LocalVar.VarPanelTest_Multi.TotalLog.Where(x => x.iNumber == i).ToList();
                    // Gaps in the numbering are skipped, so a missing panel number counts neither
                    // as a panel nor as a pass.
                    if (panelLogs.Count == 0)
                    {
                        continue;
                    }
                    // A panel counts as non-border if any of its logs is non-border, and as border
                    // otherwise, so each panel is counted once. Example: a panel with three border
                    // logs and one non-border log counts only toward the non-border totals.
                    bool hasNonBorder = panelLogs.Where(x => !x.isBorder).ToList().Count > 0;
                    if (hasNonBorder)
                    {
                        nonBorderPanelCount++;
                    }
                    else
                    {
                        borderPanelCount++;
                    }
                    // Stops at the first failing log, so a panel passes only when all of its logs
                    // pass, border and non-border alike.
                    foreach (LogFormate log in panelLogs)
                    {
                        if (!log.isPass)
                        {
                            hasFail = true;
                            break;
                        }
                    }
                    if (!hasFail)
                    {
                        if (hasNonBorder)
                        {
                            nonBorderPassPanelCount++;
                        }
                        else
                        {
                            borderPassPanelCount++;
                        }
                    }
                }
                // This is a pass rate per panel, not per point. Example: 3 of 4 border panels
                // passing gives 75.000, and no border panel gives N/A.
                item.sBorderPassRate = ((borderPanelCount > 0) ? Math.Round((double)borderPassPanelCount / borderPanelCount * 100.0, 3, MidpointRounding.ToEven).ToString("#0.000") : "N/A");
                // The same per-panel rule applies to non-border panels; for example 9 passing of
                // 10 gives 90.000.
                item.sNonBorderPassRate = ((nonBorderPanelCount > 0) ? Math.Round((double)nonBorderPassPanelCount / nonBorderPanelCount * 100.0, 3, MidpointRounding.ToEven).ToString("#0.000") : "N/A");
            }
            // Each call appends another entry and nothing here removes earlier ones, so calling
            // twice for one pattern stores two records.
            m_Panel_LocalVar.VarPanelTest_Multi.ListStatisticData.Add(item);
            // SpecValue and GoldenSampleAVG produce rows labelled Regressive Deviation. Every
            // other criterion, GoldenSample included, falls to the else branch, which uses
            // Deviation labels and can add the jitter, precision and Briveria rows.
            if (m_Panel_LocalVar.PanelTestTool_Var.judgementCriteria == Judgemant_Criteria.SpecValue || m_Panel_LocalVar.PanelTestTool_Var.judgementCriteria == Judgemant_Criteria.GoldenSampleAVG)
            {
                // The six deviation rows copy the already formatted strings from item, so they
                // show the same three-decimal text or N/A as the stored record, with unit mm.
                checkList.Add(new CommonExt.CheckList_Format
                {
                    sItemName = "Non_Border_Regressive Deviation(Max)",
                    sSubItemName = string.Empty,
                    sValue = item.sNonBorderMax,
                    sSubValue = string.Empty,
                    sUnit = "mm",
                    sNote = string.Empty,
                    sResult = string.Empty
                });
                checkList.Add(new CommonExt.CheckList_Format
                {
                    sItemName = "Non_Border_Regressive Deviation(Average)",
                    sSubItemName = string.Empty,
                    sValue = item.sNonBorderAverage,
                    sSubValue = string.Empty,
                    sUnit = "mm",
                    sNote = string.Empty,
                    sResult = string.Empty
                });
                checkList.Add(new CommonExt.CheckList_Format
                {
                    sItemName = "Non_Border_Regressive Deviation(Min)",
                    sSubItemName = string.Empty,
                    sValue = item.sNonBorderMin,
                    sSubValue = string.Empty,
                    sUnit = "mm",
                    sNote = string.Empty,
                    sResult = string.Empty
                });
                checkList.Add(new CommonExt.CheckList_Format
                {
                    sItemName = "Border_Regressive Deviation(Max)",
                    sSubItemName = string.Empty,
                    sValue = item.sBorderMax,
                    sSubValue = string.Empty,
                    sUnit = "mm",
                    sNote = string.Empty,
                    sResult = string.Empty
                });
                checkList.Add(new CommonExt.CheckList_Format
                {
                    sItemName = "Border_Regressive Deviation(Average)",
                    sSubItemName = string.Empty,
                    sValue = item.sBorderAverage,
                    sSubValue = string.Empty,
                    sUnit = "mm",
                    sNote = string.Empty,
                    sResult = string.Empty
                });
                checkList.Add(new CommonExt.CheckList_Format
                {
                    sItemName = "Border_Regressive Deviation(Min)",
                    sSubItemName = string.Empty,
                    sValue = item.sBorderMin,
                    sSubValue = string.Empty,
                    sUnit = "mm",
                    sNote = string.Empty,
                    sResult = string.Empty
                });
                // The StdDev rows take the largest stdDevP in each group and print it with the
                // default ToString, not with the #0.000 format used by the deviation rows. An
                // empty group gives N/A.
                checkList.Add(new CommonExt.CheckList_Format
                {
                    sItemName = "Non Border StdDev(Max)",
                    sSubItemName = string.Empty,
                    sValue = ((nonBorderLogs.Count > 0) ? nonBorderLogs.Max(x => x.stdDevP).ToString() : "N/A"),
                    sSubValue = string.Empty,
                    sUnit = "mm",
                    sNote = string.Empty,
                    sResult = string.Empty
                });
                checkList.Add(new CommonExt.CheckList_Format
                {
                    sItemName = "Border StdDev(Max)",
                    sSubItemName = string.Empty,
                    sValue = ((borderLogs.Count > 0) ? borderLogs.Max(x => x.stdDevP).ToString() : "N/A"),
                    sSubValue = string.Empty,
                    sUnit = "mm",
                    sNote = string.Empty,
                    sResult = string.Empty
                });
                // The with-ABS rows appear only for the CROSS and C2CD patterns and report the
                // largest stdDevPWithAbs per group. Their note text differs from the matching rows
                // in the else branch.
                if (patternStyle == Pattern_Style.CROSS || patternStyle == Pattern_Style.C2CD)
                {
                    checkList.Add(new CommonExt.CheckList_Format
                    {
                        sItemName = "Non Border StdDev With ABS(Max)",
                        sSubItemName = string.Empty,
                        sValue = ((nonBorderLogs.Count > 0) ? nonBorderLogs.Max(x => x.stdDevPWithAbs).ToString() : "N/A"),
                        sSubValue = string.Empty,
                        sUnit = "mm",
                        sNote = "LSM取絕對值",
                        sResult = string.Empty
                    });
                    checkList.Add(new CommonExt.CheckList_Format
                    {
                        sItemName = "Border StdDev With ABS(Max)",
                        sSubItemName = string.Empty,
                        sValue = ((borderLogs.Count > 0) ? borderLogs.Max(x => x.stdDevPWithAbs).ToString() : "N/A"),
                        sSubValue = string.Empty,
                        sUnit = "mm",
                        sNote = "LSM取絕對值",
                        sResult = string.Empty
                    });
                }
                // Scale rows are added only when isCalculateScale is set. A value equal to 65535
                // is shown as a fixed message string in place of the number, and any other value
                // is printed as is.
                if (m_Panel_LocalVar.PanelTestTool_Var.SettingVar.isCalculateScale)
                {
                    checkList.Add(new CommonExt.CheckList_Format
                    {
                        sItemName = "LCM_VA_X",
                        sSubItemName = string.Empty,
                        sValue = ((m_Panel_LocalVar.PanelTestTool_Var.iLCM_VA_X != 65535) ? m_Panel_LocalVar.PanelTestTool_Var.iLCM_VA_X.ToString() : "必須勾選所有ID才能計算"),
                        sSubValue = string.Empty,
                        sUnit = string.Empty,
                        sNote = string.Empty,
                        sResult = string.Empty
                    });
                    checkList.Add(new CommonExt.CheckList_Format
                    {
                        sItemName = "LCM_VA_Y",
                        sSubItemName = string.Empty,
                        sValue = ((m_Panel_LocalVar.PanelTestTool_Var.iLCM_VA_Y != 65535) ? m_Panel_LocalVar.PanelTestTool_Var.iLCM_VA_Y.ToString() : "必須勾選所有ID才能計算"),
                        sSubValue = string.Empty,
                        sUnit = string.Empty,
                        sNote = string.Empty,
                        sResult = string.Empty
                    });
                    // The note appends the configured default X scale to a fixed label, so the
                    // measured and default values appear on the same row.
                    checkList.Add(new CommonExt.CheckList_Format
                    {
                        sItemName = "LCM_SCALE_X",
                        sSubItemName = string.Empty,
                        sValue = ((m_Panel_LocalVar.PanelTestTool_Var.iLCM_SCALE_X != 65535) ? m_Panel_LocalVar.PanelTestTool_Var.iLCM_SCALE_X.ToString() : "必須勾選所有ID才能計算"),
                        sSubValue = string.Empty,
                        sUnit = string.Empty,
                        sNote = "LCM_SCALE_Default = " + m_Panel_LocalVar.PanelTestTool_Var.SettingVar.iLCM_SCALE_X_Default,
                        sResult = string.Empty
                    });
                    checkList.Add(new CommonExt.CheckList_Format
                    {
                        sItemName = "LCM_SCALE_Y",
                        sSubItemName = string.Empty,
                        sValue = ((m_Panel_LocalVar.PanelTestTool_Var.iLCM_SCALE_Y != 65535) ? m_Panel_LocalVar.PanelTestTool_Var.iLCM_SCALE_Y.ToString() : "必須勾選所有ID才能計算"),
                        sSubValue = string.Empty,
                        sUnit = string.Empty,
                        sNote = "LCM_SCALE_Default = " + m_Panel_LocalVar.PanelTestTool_Var.SettingVar.iLCM_SCALE_Y_Default,
                        sResult = string.Empty
                    });
                    // The offsets follow the same 65535 rule but carry no note.
                    checkList.Add(new CommonExt.CheckList_Format
                    {
                        sItemName = "Offset_X",
                        sSubItemName = string.Empty,
                        sValue = ((m_Panel_LocalVar.PanelTestTool_Var.iOffset_X != 65535) ? m_Panel_LocalVar.PanelTestTool_Var.iOffset_X.ToString() : "必須勾選所有ID才能計算"),
                        sSubValue = string.Empty,
                        sUnit = string.Empty,
                        sNote = string.Empty,
                        sResult = string.Empty
                    });
                    checkList.Add(new CommonExt.CheckList_Format
                    {
                        sItemName = "Offset_Y",
                        sSubItemName = string.Empty,
                        sValue = ((m_Panel_LocalVar.PanelTestTool_Var.iOffset_Y != 65535) ? m_Panel_LocalVar.PanelTestTool_Var.iOffset_Y.ToString() : "必須勾選所有ID才能計算"),
                        sSubValue = string.Empty,
                        sUnit = string.Empty,
                        sNote = string.Empty,
                        sResult = string.Empty
                    });
                }
                // This test reads the patternStyle argument. The StDevPValue row is printed with
                // the default ToString and no rounding.
                if (patternStyle == Pattern_Style.C2CD_ROW)
                {
                    checkList.Add(new CommonExt.CheckList_Format
                    {
                        sItemName = "StdDev(標準差)",
                        sSubItemName = string.Empty,
                        sValue = m_Panel_LocalVar.PanelTestTool_Var.StDevPValue.ToString(),
                        sSubValue = string.Empty,
                        sUnit = string.Empty,
                        sNote = "將Deviation計算標準差  ",
                        sResult = string.Empty
                    });
                }
            }
            else
            {
                // These rows use the same item strings as the other branch, but the labels say
                // Deviation instead of Regressive Deviation.
                checkList.Add(new CommonExt.CheckList_Format
                {
                    sItemName = "Non_Border_Deviation(Max)",
                    sSubItemName = string.Empty,
                    sValue = item.sNonBorderMax,
                    sSubValue = string.Empty,
                    sUnit = "mm",
                    sNote = string.Empty,
                    sResult = string.Empty
                });
                checkList.Add(new CommonExt.CheckList_Format
                {
                    sItemName = "Non_Border_Deviation(Average)",
                    sSubItemName = string.Empty,
                    sValue = item.sNonBorderAverage,
                    sSubValue = string.Empty,
                    sUnit = "mm",
                    sNote = string.Empty,
                    sResult = string.Empty
                });
                checkList.Add(new CommonExt.CheckList_Format
                {
                    sItemName = "Non_Border_Deviation(Min)",
                    sSubItemName = string.Empty,
                    sValue = item.sNonBorderMin,
                    sSubValue = string.Empty,
                    sUnit = "mm",
                    sNote = string.Empty,
                    sResult = string.Empty
                });
                checkList.Add(new CommonExt.CheckList_Format
                {
                    sItemName = "Border_Deviation(Max)",
                    sSubItemName = string.Empty,
                    sValue = item.sBorderMax,
                    sSubValue = string.Empty,
                    sUnit = "mm",
                    sNote = string.Empty,
                    sResult = string.Empty
                });
                checkList.Add(new CommonExt.CheckList_Format
                {
                    sItemName = "Border_Deviation(Average)",
                    sSubItemName = string.Empty,
                    sValue = item.sBorderAverage,
                    sSubValue = string.Empty,
                    sUnit = "mm",
                    sNote = string.Empty,
                    sResult = string.Empty
                });
                checkList.Add(new CommonExt.CheckList_Format
                {
                    sItemName = "Border_Deviation(Min)",
                    sSubItemName = string.Empty,
                    sValue = item.sBorderMin,
                    sSubValue = string.Empty,
                    sUnit = "mm",
                    sNote = string.Empty,
                    sResult = string.Empty
                });
                // The jitter and precision rows exist only for SINGLEPOINT. They report the
                // per-group maximum of JitterMax_mm and PrecisionMax_mm, or N/A for an empty
                // group.
                if (patternStyle == Pattern_Style.SINGLEPOINT)
                {
                    checkList.Add(new CommonExt.CheckList_Format
                    {
                        sItemName = "Non Border Jitter(Max)",
                        sSubItemName = string.Empty,
                        sValue = ((nonBorderLogs.Count > 0) ? nonBorderLogs.Max(x => x.JitterMax_mm).ToString() : "N/A"),
                        sSubValue = string.Empty,
                        sUnit = "mm",
                        sNote = string.Empty,
                        sResult = string.Empty
                    });
                    checkList.Add(new CommonExt.CheckList_Format
                    {
                        sItemName = "Border Jitter(Max)",
                        sSubItemName = string.Empty,
                        sValue = ((borderLogs.Count > 0) ? borderLogs.Max(x => x.JitterMax_mm).ToString() : "N/A"),
                        sSubValue = string.Empty,
                        sUnit = "mm",
                        sNote = string.Empty,
                        sResult = string.Empty
                    });
                    checkList.Add(new CommonExt.CheckList_Format
                    {
                        sItemName = "Non Border Precision(Max)",
                        sSubItemName = string.Empty,
                        sValue = ((nonBorderLogs.Count > 0) ? nonBorderLogs.Max(x => x.PrecisionMax_mm).ToString() : "N/A"),
                        sSubValue = string.Empty,
                        sUnit = "mm",
                        sNote = string.Empty,
                        sResult = string.Empty
                    });
                    checkList.Add(new CommonExt.CheckList_Format
                    {
                        sItemName = "Border Precision(Max)",
                        sSubItemName = string.Empty,
                        sValue = ((borderLogs.Count > 0) ? borderLogs.Max(x => x.PrecisionMax_mm).ToString() : "N/A"),
                        sSubValue = string.Empty,
                        sUnit = "mm",
                        sNote = string.Empty,
                        sResult = string.Empty
                    });
                }
                // These two StdDev rows match the ones in the other branch and are added for every
                // pattern.
                checkList.Add(new CommonExt.CheckList_Format
                {
                    sItemName = "Non Border StdDev(Max)",
                    sSubItemName = string.Empty,
                    sValue = ((nonBorderLogs.Count > 0) ? nonBorderLogs.Max(x => x.stdDevP).ToString() : "N/A"),
                    sSubValue = string.Empty,
                    sUnit = "mm",
                    sNote = string.Empty,
                    sResult = string.Empty
                });
                checkList.Add(new CommonExt.CheckList_Format
                {
                    sItemName = "Border StdDev(Max)",
                    sSubItemName = string.Empty,
                    sValue = ((borderLogs.Count > 0) ? borderLogs.Max(x => x.stdDevP).ToString() : "N/A"),
                    sSubValue = string.Empty,
                    sUnit = "mm",
                    sNote = string.Empty,
                    sResult = string.Empty
                });
                // The CROSS and C2CD rows mirror the other branch; only the note text on each row
                // differs.
                if (patternStyle == Pattern_Style.CROSS || patternStyle == Pattern_Style.C2CD)
                {
                    checkList.Add(new CommonExt.CheckList_Format
                    {
                        sItemName = "Non Border StdDev With ABS(Max)",
                        sSubItemName = string.Empty,
                        sValue = ((nonBorderLogs.Count > 0) ? nonBorderLogs.Max(x => x.stdDevPWithAbs).ToString() : "N/A"),
                        sSubValue = string.Empty,
                        sUnit = "mm",
                        sNote = "Tolerance取絕對值",
                        sResult = string.Empty
                    });
                    checkList.Add(new CommonExt.CheckList_Format
                    {
                        sItemName = "Border StdDev With ABS(Max)",
                        sSubItemName = string.Empty,
                        sValue = ((borderLogs.Count > 0) ? borderLogs.Max(x => x.stdDevPWithAbs).ToString() : "N/A"),
                        sSubValue = string.Empty,
                        sUnit = "mm",
                        sNote = "Tolerance取絕對值",
                        sResult = string.Empty
                    });
                }
                // These rows come from the Briveria_* counters and appear only when
                // _isBriveria5mmReport is set. They are not produced on the SpecValue or
                // GoldenSampleAVG branch.
                if (_isBriveria5mmReport)
                {
                    // The Briveria counters are read as they stand at call time, so they must
                    // already hold the values for this log when the method runs.
                    checkList.Add(new CommonExt.CheckList_Format
                    {
                        sItemName = "Dx Fail Counts",
                        sSubItemName = string.Empty,
                        sValue = Briveria_Dx_Fail_Count.ToString(),
                        sSubValue = string.Empty,
                        sUnit = "",
                        sNote = string.Empty,
                        sResult = string.Empty
                    });
                    checkList.Add(new CommonExt.CheckList_Format
                    {
                        sItemName = "Dy Fail Counts",
                        sSubItemName = string.Empty,
                        sValue = Briveria_Dy_Fail_Count.ToString(),
                        sSubValue = string.Empty,
                        sUnit = "",
                        sNote = string.Empty,
                        sResult = string.Empty
                    });
                    checkList.Add(new CommonExt.CheckList_Format
                    {
                        sItemName = "Dt Fail Counts",
                        sSubItemName = string.Empty,
                        sValue = Briveria_Dt_Fail_Count.ToString(),
                        sSubValue = string.Empty,
                        sUnit = "",
                        sNote = string.Empty,
                        sResult = string.Empty
                    });
                    checkList.Add(new CommonExt.CheckList_Format
                    {
                        sItemName = "Complete trace Counts",
                        sSubItemName = string.Empty,
                        sValue = Briveria_Complete_Trace_Count.ToString(),
                        sSubValue = string.Empty,
                        sUnit = "",
                        sNote = string.Empty,
                        sResult = string.Empty
                    });
                    checkList.Add(new CommonExt.CheckList_Format
                    {
                        sItemName = "InComplete trace Counts",
                        sSubItemName = string.Empty,
                        sValue = Briveria_Incomplete_Trace_Count.ToString(),
                        sSubValue = string.Empty,
                        sUnit = "",
                        sNote = string.Empty,
                        sResult = string.Empty
                    });
                    checkList.Add(new CommonExt.CheckList_Format
                    {
                        sItemName = "InComplete / total",
                        sSubItemName = string.Empty,
                        sValue = Math.Round(Briveria_Incomplete_Trace_Count / (Briveria_Complete_Trace_Count + Briveria_Incomplete_Trace_Count), 3, MidpointRounding.ToEven).ToString(),
                        sSubValue = string.Empty,
                        sUnit = "",
                        sNote = string.Empty,
                        sResult = string.Empty
                    });
                    // Briveria_Report_Rate is read as it stands and only rounded here, to three
                    // decimals with ToEven.
                    checkList.Add(new CommonExt.CheckList_Format
                    {
                        sItemName = "Report Rate",
                        sSubItemName = string.Empty,
                        sValue = Math.Round(Briveria_Report_Rate, 3, MidpointRounding.ToEven).ToString(),
                        sSubValue = string.Empty,
                        sUnit = "",
                        sNote = string.Empty,
                        sResult = string.Empty
                    });
                    checkList.Add(new CommonExt.CheckList_Format
                    {
                        sItemName = "Only One Finger",
                        sSubItemName = string.Empty,
                        sValue = Briveria_Is_Only_One_Finger.ToString(),
                        sSubValue = string.Empty,
                        sUnit = "",
                        sNote = string.Empty,
                        sResult = string.Empty
                    });
                }
                // Adds the same six scale and offset rows as the Regressive branch, under the same
                // isCalculateScale setting and the same 65535 rule.
                if (m_Panel_LocalVar.PanelTestTool_Var.SettingVar.isCalculateScale)
                {
                    checkList.Add(new CommonExt.CheckList_Format
                    {
                        sItemName = "LCM_VA_X",
                        sSubItemName = string.Empty,
                        sValue = ((m_Panel_LocalVar.PanelTestTool_Var.iLCM_VA_X != 65535) ? m_Panel_LocalVar.PanelTestTool_Var.iLCM_VA_X.ToString() : "必須勾選所有ID才能計算"),
                        sSubValue = string.Empty,
                        sUnit = string.Empty,
                        sNote = string.Empty,
                        sResult = string.Empty
                    });
                    checkList.Add(new CommonExt.CheckList_Format
                    {
                        sItemName = "LCM_VA_Y",
                        sSubItemName = string.Empty,
                        sValue = ((m_Panel_LocalVar.PanelTestTool_Var.iLCM_VA_Y != 65535) ? m_Panel_LocalVar.PanelTestTool_Var.iLCM_VA_Y.ToString() : "必須勾選所有ID才能計算"),
                        sSubValue = string.Empty,
                        sUnit = string.Empty,
                        sNote = string.Empty,
                        sResult = string.Empty
                    });
                    checkList.Add(new CommonExt.CheckList_Format
                    {
                        sItemName = "LCM_SCALE_X",
                        sSubItemName = string.Empty,
                        sValue = ((m_Panel_LocalVar.PanelTestTool_Var.iLCM_SCALE_X != 65535) ? m_Panel_LocalVar.PanelTestTool_Var.iLCM_SCALE_X.ToString() : "必須勾選所有ID才能計算"),
                        sSubValue = string.Empty,
                        sUnit = string.Empty,
                        sNote = "LCM_SCALE_Default = " + m_Panel_LocalVar.PanelTestTool_Var.SettingVar.iLCM_SCALE_X_Default,
                        sResult = string.Empty
                    });
                    checkList.Add(new CommonExt.CheckList_Format
                    {
                        sItemName = "LCM_SCALE_Y",
                        sSubItemName = string.Empty,
                        sValue = ((m_Panel_LocalVar.PanelTestTool_Var.iLCM_SCALE_Y != 65535) ? m_Panel_LocalVar.PanelTestTool_Var.iLCM_SCALE_Y.ToString() : "必須勾選所有ID才能計算"),
                        sSubValue = string.Empty,
                        sUnit = string.Empty,
                        sNote = "LCM_SCALE_Default = " + m_Panel_LocalVar.PanelTestTool_Var.SettingVar.iLCM_SCALE_Y_Default,
                        sResult = string.Empty
                    });
                    checkList.Add(new CommonExt.CheckList_Format
                    {
                        sItemName = "Offset_X",
                        sSubItemName = string.Empty,
                        sValue = ((m_Panel_LocalVar.PanelTestTool_Var.iOffset_X != 65535) ? m_Panel_LocalVar.PanelTestTool_Var.iOffset_X.ToString() : "必須勾選所有ID才能計算"),
                        sSubValue = string.Empty,
                        sUnit = string.Empty,
                        sNote = string.Empty,
                        sResult = string.Empty
                    });
                    checkList.Add(new CommonExt.CheckList_Format
                    {
                        sItemName = "Offset_Y",
                        sSubItemName = string.Empty,
                        sValue = ((m_Panel_LocalVar.PanelTestTool_Var.iOffset_Y != 65535) ? m_Panel_LocalVar.PanelTestTool_Var.iOffset_Y.ToString() : "必須勾選所有ID才能計算"),
                        sSubValue = string.Empty,
                        sUnit = string.Empty,
                        sNote = string.Empty,
                        sResult = string.Empty
                    });
                }
                // This test reads PatternStyle from the first TotalLog entry instead of the
                // patternStyle argument. It therefore needs at least one log and follows the
                // pattern stored in that log.
                if (m_Panel_LocalVar.VarPanelTest_Multi.TotalLog[0].PatternStyle == Pattern_Style.C2CD_ROW)
                {
                    checkList.Add(new CommonExt.CheckList_Format
                    {
                        sItemName = "StdDev(標準差)",
                        sSubItemName = string.Empty,
                        sValue = m_Panel_LocalVar.PanelTestTool_Var.StDevPValue.ToString(),
                        sSubValue = string.Empty,
                        sUnit = string.Empty,
                        sNote = "將Deviation計算標準差  ",
                        sResult = string.Empty
                    });
                }
            }
            // Rows come back in the order they were added. The deviation rows always come first,
            // so any consumer that reads by position depends on the branch order above.
            return checkList;
        }
    }
}
