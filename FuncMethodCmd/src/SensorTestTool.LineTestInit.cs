/*
 * Builds the spec and report layout for the line-condition item before any drawing pattern runs.
 * vbLineTest_Init takes that item's status from ArrTestResult and gives it one empty report page.
 * For each requested pattern it adds a boolean top-level spec, then puts the pattern's parameters
 * under it in lsDrawingSpec, each named and defaulted from an enum description split at '='. It
 * then makes sure the paint tool's colour and pen arrays exist and stores the status back.
 * SensorTest calls it once per run with the patterns listed in the profile's Line_Test section.
 */
using CommonExt;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ThirdPartyTools;

namespace FuncMethodCmd
{
    public partial class SensorTestTool
    {
        /// <summary>
        /// vbLineTest_Init
        /// </summary>
        /// <param name="lsPattern"></param>
        public bool vbLineTest_Init(List<enPaintTestPattern> lsPattern)
        {
            // Works on the status of LineConditionTest, which the constructor seeded with an empty
            // SPEC. SPEC is not cleared here, so each call appends to what earlier calls added.
            // The only return is true, so a failure shows up as a thrown parse or lookup
            // exception, not as false.
            MultiSenTest_VAR.TestStatus ts = ArrTestResult[TestItemNameDefine.LineConditionTest];

            //✅【UI IVData】Set UI data in Initial part (Please set correct UI_ChartName in this function)
            ts.Spec_UI_PageName = Judgement.ReturnTestName(TestItemNameDefine.LineConditionTest);

            #region "Set Report DataTable Schema"

            // There is one result page. Every array below is sized from iResultCnts, so a
            // different count changes the page count without other edits here.
            ts.iResultCnts = 1; // Result Count define.
            ts.ReportPageName = new string[ts.iResultCnts];
            // Only the outer array is created and each page's row-header array stays null.
            // ReportLines then writes an empty header in front of every row.
            ts.RowHeaderName = new string[ts.iResultCnts][];
            ts.DT_ReportArr = new DataTable[ts.iResultCnts];
            for (int i = 0; i < ts.iResultCnts; i++)
            {
                // Each page starts with no columns. ReportLines skips a page with zero columns, so
                // nothing is written for it until columns are added.
                ts.DT_ReportArr[i] = new DataTable();
            }

            // Every page starts flagged as null, and ReportLines also skips flagged pages. A page
            // must be unflagged as well as filled before it appears in the report file.
            ts.IsReportNull = Enumerable.Repeat(true, ts.iResultCnts).ToList();
            #endregion

            #region "Init Global SPEC (You don't need to change it)."
            // Holds the current parameter split as [name, default text]. It is reused by every
            // parameter below, so each assignment replaces the previous split.
            string[] sArrINI;

            // Patterns are handled in the order given. A pattern listed twice gets two top-level
            // specs, but all its parameters go to the first one, because AddLineTestItemAttributes
            // finds the parent by name with Find.
            foreach (var item in lsPattern)
            {
                // LinearityTest gets no spec at all, not even the top-level switch added below.
                if (item == enPaintTestPattern.LinearityTest)
                    continue;

                string itemName = item.ToString();
                // The top-level spec must come first, because every AddLineTestItemAttributes call
                // for this pattern finds its parent by this name. Value 1 with a 'True;False'
                // combo box makes it a boolean switch, shown only in the report and limited to
                // 0..1.
                AddTestItemAttributes(ref ts.SPEC, itemName, 1, "True;False", enSPECShowType.Combox, enSPECFormat.Boolean, enSPECVisible.ReportOnly, 1, 0);
                // Each case adds its parameters and ends in continue, which leaves the switch and
                // moves to the next pattern. A pattern with no case here keeps only its top-level
                // spec.
                switch (item)
                {
                    // All four rectangle variants share the [PaintRectangle] parameters. Only the
                    // two report-ratio variants get one extra key at the end.
                    case enPaintTestPattern.RectanglePhysical:
                    case enPaintTestPattern.RectangleReportRatio:
                    case enPaintTestPattern.RectangleGapPhysical:
                    case enPaintTestPattern.RectangleGapReportRatio:

                        //[PaintRectangle]
                        sArrINI = INI_Name_PaintRectangle.ClickCount.DescArr('=').Select(x => x.Trim()).ToArray();
                        // The description splits at '=' into name and default, so 'Name = 5'
                        // becomes ['Name', '5'] after trimming. The default must be an integer or
                        // int.Parse throws. Click count is limited to 1..9999.
                        AddLineTestItemAttributes(ref ts.SPEC, itemName, sArrINI[0], int.Parse(sArrINI[1]), enSPECShowType.Text, enSPECFormat.Decima_0_Val, enSPECVisible.Necessary, 9999, 1);

                        //[PaintRectangle]
                        sArrINI = INI_Name_PaintRectangle.RectWidth.DescArr('=').Select(x => x.Trim()).ToArray();
                        // Width is limited to 999, with min left at its default of 0.
                        AddLineTestItemAttributes(ref ts.SPEC, itemName, sArrINI[0], int.Parse(sArrINI[1]), enSPECShowType.Text, enSPECFormat.Decima_0_Val, enSPECVisible.Necessary, 999);

                        //[PaintRectangle]
                        sArrINI = INI_Name_PaintRectangle.FingerNumber.DescArr('=').Select(x => x.Trim()).ToArray();
                        // Finger number is chosen from a two-entry combo box. Its default still
                        // goes through int.Parse and is stored as its string form.
                        AddLineTestItemAttributes(ref ts.SPEC, itemName, sArrINI[0], int.Parse(sArrINI[1]), "1;2", enSPECShowType.Combox, enSPECFormat.String, enSPECVisible.Necessary);

                        //[PaintRectangle]
                        sArrINI = INI_Name_PaintRectangle.RectTolerance.DescArr('=').Select(x => x.Trim()).ToArray();
                        // Tolerance must parse as an integer but is kept with String format,
                        // limited to 999.
                        AddLineTestItemAttributes(ref ts.SPEC, itemName, sArrINI[0], int.Parse(sArrINI[1]), enSPECShowType.Text, enSPECFormat.String, enSPECVisible.Necessary, 999);

                        //[PaintRectangle]
                        sArrINI = INI_Name_PaintRectangle.ShowGrid.DescArr('=').Select(x => x.Trim()).ToArray();
                        // Grid and colour parameters use the four-argument overload. The default
                        // text is stored as given and shown as visible text, with no options and
                        // zero limits.
                        AddLineTestItemAttributes(ref ts.SPEC, itemName, sArrINI[0], sArrINI[1]);
                        sArrINI = INI_Name_PaintRectangle.BackColor.DescArr('=').Select(x => x.Trim()).ToArray();
                        AddLineTestItemAttributes(ref ts.SPEC, itemName, sArrINI[0], sArrINI[1]);
                        sArrINI = INI_Name_PaintRectangle.LineColor.DescArr('=').Select(x => x.Trim()).ToArray();
                        AddLineTestItemAttributes(ref ts.SPEC, itemName, sArrINI[0], sArrINI[1]);
                        sArrINI = INI_Name_PaintRectangle.PassColor.DescArr('=').Select(x => x.Trim()).ToArray();
                        AddLineTestItemAttributes(ref ts.SPEC, itemName, sArrINI[0], sArrINI[1]);
                        sArrINI = INI_Name_PaintRectangle.FailColor.DescArr('=').Select(x => x.Trim()).ToArray();
                        AddLineTestItemAttributes(ref ts.SPEC, itemName, sArrINI[0], sArrINI[1]);
                        sArrINI = INI_Name_PaintRectangle.PenColor.DescArr('=').Select(x => x.Trim()).ToArray();
                        AddLineTestItemAttributes(ref ts.SPEC, itemName, sArrINI[0], sArrINI[1]);
                        sArrINI = INI_Name_PaintRectangle.ISPGroup.DescArr('=').Select(x => x.Trim()).ToArray();
                        // ISPGroup keeps its default as raw text, is marked Visible rather than
                        // Necessary, and has explicit zero limits.
                        AddLineTestItemAttributes(ref ts.SPEC, itemName, sArrINI[0], sArrINI[1], enSPECShowType.Text, enSPECFormat.String, enSPECVisible.Visible, 0, 0);

                        // Physical and gap-physical rectangles stop here. Only
                        // RectangleReportRatio and RectangleGapReportRatio go on to
                        // ColumnRawSelectKey.
                        if (item != enPaintTestPattern.RectangleReportRatio
                            && item != enPaintTestPattern.RectangleGapReportRatio)
                            continue;
                        
                        //PaintRectangle ColumnRawSelectKey
                        sArrINI = INI_Name_PaintRectangle.ColumnRawSelectKey.DescArr('=').Select(x => x.Trim()).ToArray();
                        // The column/raw key is an integer limited to 0..100.
                        AddLineTestItemAttributes(ref ts.SPEC, itemName, sArrINI[0], int.Parse(sArrINI[1]), enSPECShowType.Text, enSPECFormat.Decima_0_Val, enSPECVisible.Necessary, 100);
                        continue;

                    // Both free-drawing variants take the same [FreeDrawing] parameter set.
                    case enPaintTestPattern.FreeDrawingPoint:
                    case enPaintTestPattern.FreeDrawingTrajectory:

                        //[FreeDrawing]
                        sArrINI = INI_Name_FreeDrawing.ClickCount.DescArr('=').Select(x => x.Trim()).ToArray();
                        // Click count is limited to 1..9999, as in every other pattern group.
                        AddLineTestItemAttributes(ref ts.SPEC, itemName, sArrINI[0], int.Parse(sArrINI[1]), enSPECShowType.Text, enSPECFormat.Decima_0_Val, enSPECVisible.Necessary, 9999, 1);

                        //[FreeDrawing]
                        sArrINI = INI_Name_FreeDrawing.PenColor.DescArr('=').Select(x => x.Trim()).ToArray();
                        AddLineTestItemAttributes(ref ts.SPEC, itemName, sArrINI[0], sArrINI[1]);

                        //[FreeDrawing]
                        sArrINI = INI_Name_FreeDrawing.BackColor.DescArr('=').Select(x => x.Trim()).ToArray();
                        AddLineTestItemAttributes(ref ts.SPEC, itemName, sArrINI[0], sArrINI[1]);

                        // FreeDraw IsOnlyDetectISPGroup
                        sArrINI = INI_Name_FreeDrawing.IsOnlyDetectISPGroup.DescArr('=').Select(x => x.Trim()).ToArray();
                        // bool.Parse accepts only 'True' or 'False', ignoring case and surrounding
                        // spaces; anything else throws. The description default must therefore be
                        // one of those two words.
                        AddLineTestItemAttributes(ref ts.SPEC, itemName, sArrINI[0], bool.Parse(sArrINI[1]), "True;False", enSPECShowType.Combox, enSPECFormat.Boolean, enSPECVisible.Necessary);
                        continue;

                    // CenterOfGravity takes the [FingerDetection] parameters.
                    case enPaintTestPattern.CenterOfGravity:
                        //[FingerDetection]
                        sArrINI = INI_Name_FingerDetection.ClickCount.DescArr('=').Select(x => x.Trim()).ToArray();
                        AddLineTestItemAttributes(ref ts.SPEC, itemName, sArrINI[0], int.Parse(sArrINI[1]), enSPECShowType.Text, enSPECFormat.Decima_0_Val, enSPECVisible.Necessary, 9999, 1);

                        sArrINI = INI_Name_FingerDetection.FingerSize.DescArr('=').Select(x => x.Trim()).ToArray();
                        // Finger size is an integer limited to 10.
                        AddLineTestItemAttributes(ref ts.SPEC, itemName, sArrINI[0], int.Parse(sArrINI[1]), enSPECShowType.Text, enSPECFormat.Decima_0_Val, enSPECVisible.Necessary, 10);

                        //[FingerDetection]
                        sArrINI = INI_Name_FingerDetection.PenColor.DescArr('=').Select(x => x.Trim()).ToArray();
                        AddLineTestItemAttributes(ref ts.SPEC, itemName, sArrINI[0], sArrINI[1]);

                        //[FingerDetection]
                        sArrINI = INI_Name_FingerDetection.BackColor.DescArr('=').Select(x => x.Trim()).ToArray();
                        AddLineTestItemAttributes(ref ts.SPEC, itemName, sArrINI[0], sArrINI[1]);

                        //[FingerDetection]
                        sArrINI = EnumTool.GetEnumDescription(INI_Name_FingerDetection.DetectRange).Split('=');
                        sArrINI = sArrINI.Select(x => x.Trim()).ToArray();
                        // Detect range is an integer limited to 999.
                        AddLineTestItemAttributes(ref ts.SPEC, itemName, sArrINI[0], int.Parse(sArrINI[1]), enSPECShowType.Text, enSPECFormat.Decima_0_Val, enSPECVisible.Necessary, 999);
                        continue;

                    // The four cross variants share [PaintCross]. As with rectangles, only the
                    // report-ratio variants add ColumnRawSelectKey.
                    case enPaintTestPattern.XcrossPhysical:
                    case enPaintTestPattern.XcrossReportRatio:
                    case enPaintTestPattern.XcrossGapPhysical:
                    case enPaintTestPattern.XcrossGapReportRatio:

                        //[PaintCross]
                        sArrINI = INI_Name_PaintCross.ClickCount.DescArr('=').Select(x => x.Trim()).ToArray();
                        AddLineTestItemAttributes(ref ts.SPEC, itemName, sArrINI[0], int.Parse(sArrINI[1]), enSPECShowType.Text, enSPECFormat.Decima_0_Val, enSPECVisible.Necessary, 9999, 1);

                        //[PaintCross]
                        sArrINI = INI_Name_PaintCross.ISPGroup.DescArr('=').Select(x => x.Trim()).ToArray();
                        // ISPGroup is stored the same way as the rectangle one: raw text, Visible,
                        // zero limits.
                        AddLineTestItemAttributes(ref ts.SPEC, itemName, sArrINI[0], sArrINI[1], enSPECShowType.Text, enSPECFormat.String, enSPECVisible.Visible, 0, 0);

                        //[PaintCross]
                        sArrINI = INI_Name_PaintCross.LineWidth.DescArr('=').Select(x => x.Trim()).ToArray();
                        // Line width must parse as an integer but gets no limits, so max and min
                        // both stay 0.
                        AddLineTestItemAttributes(ref ts.SPEC, itemName, sArrINI[0], int.Parse(sArrINI[1]), enSPECShowType.Text, enSPECFormat.String, enSPECVisible.Necessary);

                        //[PaintCross]
                        sArrINI = INI_Name_PaintCross.FailColor.DescArr('=').Select(x => x.Trim()).ToArray();
                        AddLineTestItemAttributes(ref ts.SPEC, itemName, sArrINI[0], sArrINI[1]);

                        //[PaintCross]
                        sArrINI = INI_Name_PaintCross.BackColor.DescArr('=').Select(x => x.Trim()).ToArray();
                        AddLineTestItemAttributes(ref ts.SPEC, itemName, sArrINI[0], sArrINI[1]);

                        //[PaintCross]
                        sArrINI = INI_Name_PaintCross.LineColor.DescArr('=').Select(x => x.Trim()).ToArray();
                        AddLineTestItemAttributes(ref ts.SPEC, itemName, sArrINI[0], sArrINI[1]);

                        //[PaintCross]
                        sArrINI = INI_Name_PaintCross.PassColor.DescArr('=').Select(x => x.Trim()).ToArray();
                        AddLineTestItemAttributes(ref ts.SPEC, itemName, sArrINI[0], sArrINI[1]);

                        //[PaintCross]
                        sArrINI = INI_Name_PaintCross.PenColor.DescArr('=').Select(x => x.Trim()).ToArray();
                        AddLineTestItemAttributes(ref ts.SPEC, itemName, sArrINI[0], sArrINI[1]);

                        // XcrossPhysical and XcrossGapPhysical stop here. Only the two
                        // report-ratio cross variants fall through.
                        if (item != enPaintTestPattern.XcrossReportRatio
                            && item != enPaintTestPattern.XcrossGapReportRatio)
                            continue;

                        //[PaintCross] ColumnRawSelectKey
                        sArrINI = INI_Name_PaintCross.ColumnRawSelectKey.DescArr('=').Select(x => x.Trim()).ToArray();
                        AddLineTestItemAttributes(ref ts.SPEC, itemName, sArrINI[0], int.Parse(sArrINI[1]), enSPECShowType.Text, enSPECFormat.Decima_0_Val, enSPECVisible.Necessary, 100);
                        continue;

                    // Trajectory
                    case enPaintTestPattern.TrajectoryPhysical:
                    // Physical and report-ratio trajectories take identical [TrajectoryRectangle]
                    // parameters. Unlike rectangles and crosses, the ratio variant adds no extra
                    // key.
                    case enPaintTestPattern.TrajectoryReportRatio:
                        // TrajectoryRectangle ClickCount
                        sArrINI = INI_Name_TrajectoryRectangle.ClickCount.DescArr('=').Select(x => x.Trim()).ToArray();
                        AddLineTestItemAttributes(ref ts.SPEC, itemName, sArrINI[0], int.Parse(sArrINI[1]), enSPECShowType.Text, enSPECFormat.Decima_0_Val, enSPECVisible.Necessary, 9999, 1);

                        // TrajectoryRectangle IsOnlyDetectISPGroup
                        sArrINI = INI_Name_TrajectoryRectangle.IsOnlyDetectISPGroup.DescArr('=').Select(x => x.Trim()).ToArray();
                        // IsOnlyDetectISPGroup and IsCheckSequence are boolean combo boxes, so
                        // their defaults must parse as booleans.
                        AddLineTestItemAttributes(ref ts.SPEC, itemName, sArrINI[0], bool.Parse(sArrINI[1]), "True;False", enSPECShowType.Combox, enSPECFormat.Boolean, enSPECVisible.Necessary);

                        //[TrajectoryRectangle]
                        sArrINI = INI_Name_TrajectoryRectangle.IsCheckSequence.DescArr('=').Select(x => x.Trim()).ToArray();
                        AddLineTestItemAttributes(ref ts.SPEC, itemName, sArrINI[0], bool.Parse(sArrINI[1]), "True;False", enSPECShowType.Combox, enSPECFormat.Boolean, enSPECVisible.Necessary);

                        //[TrajectoryRectangle]
                        sArrINI = INI_Name_TrajectoryRectangle.LineWidth.DescArr('=').Select(x => x.Trim()).ToArray();
                        // Trajectory line width is limited to 1..999.
                        AddLineTestItemAttributes(ref ts.SPEC, itemName, sArrINI[0], int.Parse(sArrINI[1]), enSPECShowType.Text, enSPECFormat.Decima_0_Val, enSPECVisible.Necessary, 999, 1);

                        //[TrajectoryRectangle]
                        sArrINI = INI_Name_TrajectoryRectangle.Tolerance.DescArr('=').Select(x => x.Trim()).ToArray();
                        // Tolerance keeps its default as unparsed text, even though its format is
                        // Decima_0_Val.
                        AddLineTestItemAttributes(ref ts.SPEC, itemName, sArrINI[0], sArrINI[1], enSPECShowType.Text, enSPECFormat.Decima_0_Val, enSPECVisible.Necessary);

                        //[TrajectoryRectangle]
                        sArrINI = INI_Name_TrajectoryRectangle.BackColor.DescArr('=').Select(x => x.Trim()).ToArray();
                        AddLineTestItemAttributes(ref ts.SPEC, itemName, sArrINI[0], sArrINI[1]);

                        //[TrajectoryRectangle]
                        sArrINI = INI_Name_TrajectoryRectangle.LineColor.DescArr('=').Select(x => x.Trim()).ToArray();
                        AddLineTestItemAttributes(ref ts.SPEC, itemName, sArrINI[0], sArrINI[1]);

                        //[TrajectoryRectangle]
                        sArrINI = INI_Name_TrajectoryRectangle.PassColor.DescArr('=').Select(x => x.Trim()).ToArray();
                        AddLineTestItemAttributes(ref ts.SPEC, itemName, sArrINI[0], sArrINI[1]);

                        //[TrajectoryRectangle]
                        sArrINI = INI_Name_TrajectoryRectangle.FailColor.DescArr('=').Select(x => x.Trim()).ToArray();
                        AddLineTestItemAttributes(ref ts.SPEC, itemName, sArrINI[0], sArrINI[1]);

                        sArrINI = INI_Name_TrajectoryRectangle.Reliability.DescArr('=').Select(x => x.Trim()).ToArray();
                        // Reliability's default must name a TestReliability member. The combo box
                        // offers every member, joined with ';'.
                        AddLineTestItemAttributes(ref ts.SPEC, itemName, sArrINI[0], EnumTool.ParseEnum<TestReliability>(sArrINI[1]), string.Join(";", EnumTool.EnumToList<TestReliability>()), enSPECShowType.Combox, enSPECFormat.String, enSPECVisible.Necessary);
                        continue;

                    // Trajectory Cross
                    case enPaintTestPattern.XTrajectoryPhysical:
                    // The cross trajectory takes the same parameters as the rectangle trajectory,
                    // except Reliability.
                    case enPaintTestPattern.XTrajectoryReportRatio:
                        //[TrajectoryCross]
                        sArrINI = INI_Name_TrajectoryCross.ClickCount.DescArr('=').Select(x => x.Trim()).ToArray();
                        // Cross-trajectory click count is also limited to 1..9999.
                        AddLineTestItemAttributes(ref ts.SPEC, itemName, sArrINI[0], int.Parse(sArrINI[1]), enSPECShowType.Text, enSPECFormat.Decima_0_Val, enSPECVisible.Necessary, 9999, 1);

                        //[TrajectoryCross]
                        sArrINI = INI_Name_TrajectoryCross.IsOnlyDetectISPGroup.DescArr('=').Select(x => x.Trim()).ToArray();
                        AddLineTestItemAttributes(ref ts.SPEC, itemName, sArrINI[0], bool.Parse(sArrINI[1]), "True;False", enSPECShowType.Combox, enSPECFormat.Boolean, enSPECVisible.Necessary);

                        //[TrajectoryCross]
                        sArrINI = INI_Name_TrajectoryCross.IsCheckSequence.DescArr('=').Select(x => x.Trim()).ToArray();
                        AddLineTestItemAttributes(ref ts.SPEC, itemName, sArrINI[0], bool.Parse(sArrINI[1]), "True;False", enSPECShowType.Combox, enSPECFormat.Boolean, enSPECVisible.Necessary);

                        //[TrajectoryCross]
                        sArrINI = INI_Name_TrajectoryCross.LineWidth.DescArr('=').Select(x => x.Trim()).ToArray();
                        AddLineTestItemAttributes(ref ts.SPEC, itemName, sArrINI[0], int.Parse(sArrINI[1]), enSPECShowType.Text, enSPECFormat.Decima_0_Val, enSPECVisible.Necessary, 999, 1);

                        //[TrajectoryCross]
                        sArrINI = INI_Name_TrajectoryCross.Tolerance.DescArr('=').Select(x => x.Trim()).ToArray();
                        AddLineTestItemAttributes(ref ts.SPEC, itemName, sArrINI[0], sArrINI[1], enSPECShowType.Text, enSPECFormat.Decima_0_Val, enSPECVisible.Necessary);

                        //[TrajectoryCross]
                        sArrINI = INI_Name_TrajectoryCross.BackColor.DescArr('=').Select(x => x.Trim()).ToArray();
                        AddLineTestItemAttributes(ref ts.SPEC, itemName, sArrINI[0], sArrINI[1]);

                        //[TrajectoryCross]
                        sArrINI = INI_Name_TrajectoryCross.LineColor.DescArr('=').Select(x => x.Trim()).ToArray();
                        AddLineTestItemAttributes(ref ts.SPEC, itemName, sArrINI[0], sArrINI[1]);

                        //[TrajectoryCross]
                        sArrINI = INI_Name_TrajectoryCross.PassColor.DescArr('=').Select(x => x.Trim()).ToArray();
                        AddLineTestItemAttributes(ref ts.SPEC, itemName, sArrINI[0], sArrINI[1]);

                        //[TrajectoryCross]
                        sArrINI = INI_Name_TrajectoryCross.FailColor.DescArr('=').Select(x => x.Trim()).ToArray();
                        AddLineTestItemAttributes(ref ts.SPEC, itemName, sArrINI[0], sArrINI[1]);
                        continue;
                }
            }

            #endregion

            #region "CreatReportDataTableColumn &  Valid report data"

            // The three paint tool arrays are created only when the pen array or the finger colour
            // array is missing. If both already exist, a second Init keeps them. When they are
            // created, each gets one slot per entry of _BasicColor_; five basic colours would give
            // three five-element arrays.
            if (LocalVariable.PaintTool_Var._ColorPen == null || LocalVariable.PaintTool_Var.inFingerColorRBG == null)
            {
                var reportDatas = LocalVariable.PaintTool_Var._BasicColor_.Count();

                LocalVariable.PaintTool_Var.coFingerColor = new System.Drawing.Color[reportDatas];
                LocalVariable.PaintTool_Var.inFingerColorRBG = new System.Drawing.Color[reportDatas];
                LocalVariable.PaintTool_Var._ColorPen = new IntPtr[reportDatas];
            }

            // 4.Feedback
            this.ArrTestResult[TestItemNameDefine.LineConditionTest] = ts;
            // The status is written back under LineConditionTest, so later lookups through
            // ArrTestResult see the new pages and specs.
            return true;
            #endregion
        }
    }
}
