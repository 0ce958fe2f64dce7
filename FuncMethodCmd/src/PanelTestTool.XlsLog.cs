/*
 * Turns the panel test results kept in m_Panel_LocalVar into Excel workbooks using NPOI, writing
 * one .xlsx file per entry of a two-entry log-style map: a full log and a simple log. For each
 * file it builds a new workbook with its own fonts and cell styles. For each pattern result it
 * judges pass/fail, writes one or more Test_Data sheets with the method description, conditions,
 * statistics and, for the full log only, one row per logged point, and then embeds two bitmap PNGs
 * read from disk. After all patterns it fills the CheckList summary sheet, optionally adds a
 * scale/offset sheet, and writes the workbook to the file.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using CommonExt;
using System.Runtime.InteropServices;
using System.IO.Ports;
using NPOI.XSSF.UserModel;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using Microsoft.Win32;
using System.Runtime.CompilerServices;
using System.Media;
using System.Management;

namespace FuncMethodCmd
{
    public partial class PanelTestTool
    {
        #region //Write Log
        #region //=== Write Log Use Xls ===
        /// <summary>
        /// Needs sPath, sFolderName, sProjectName and StartTime to be set, and the per-pattern
        /// _Bitmap.png and _OriginalBitmap.png files to already exist in the output folder, because
        /// they are read while each workbook is built. Exceptions are not caught here. They pass to
        /// the caller after the finally block closes the stream, so the .xlsx created for that log
        /// type is left on disk, empty or partly written. Besides writing files, the method changes
        /// the shared TotalLog, ListStatisticData and this.isAllItemPass fields.
        /// </summary>
        private void WriteLog_Xls()
        {
            // Banner text for the CheckList sheet. It is rebuilt for each workbook and copied to
            // rows 1 to 6, one line per row.
            List<string> TestCheckList = new List<string>();
            // Holds the items of one section at a time. It is reassigned in turn from
            // AddTestConditionItem, AddStatisticsData, AddCheckListData and AddVerificationItem,
            // and each result is written out before the next call replaces it.
            List<CheckList_Format> CheckList = new List<CheckList_Format>();
            // Per-workbook pass flag. It is reset only once per log type, not once per pattern, so
            // after one pattern fails it stays false for every later pattern in the same workbook.
            bool isAllItemPass = true;

            // The names begin with a backslash because they are appended directly to sPath +
            // sFolderName when the file is created. The shared StartTime stamp, formatted
            // year_month_day_hour_minute_second, ties the two files of a run to the same names
            // that the bitmap PNGs use below.
            string sxls_Full = string.Format(@"\{0}_{1}_Log.xlsx", sProjectName, m_Panel_LocalVar.PanelTestTool_Var.StartTime.ToString("yyyy_MM_dd_HH_mm_ss"));
            string sxls_Simple = string.Format(@"\{0}_{1}_Simple_Log.xlsx", sProjectName, m_Panel_LocalVar.PanelTestTool_Var.StartTime.ToString("yyyy_MM_dd_HH_mm_ss"));

            // When an automatic-test path name is set, it goes between the timestamp and the
            // suffix, giving names such as <project>_<timestamp>_<pathname>_Log.xlsx and the
            // matching _Simple_Log.xlsx.
            if (m_Panel_LocalVar.PanelTestTool_Var.AutoPanelTestPathName != string.Empty)
            {
                sxls_Full = string.Format(@"\{0}_{1}_{2}_Log.xlsx", sProjectName, m_Panel_LocalVar.PanelTestTool_Var.StartTime.ToString("yyyy_MM_dd_HH_mm_ss"), m_Panel_LocalVar.PanelTestTool_Var.AutoPanelTestPathName);
                sxls_Simple = string.Format(@"\{0}_{1}_{2}_Simple_Log.xlsx", sProjectName, m_Panel_LocalVar.PanelTestTool_Var.StartTime.ToString("yyyy_MM_dd_HH_mm_ss"), m_Panel_LocalVar.PanelTestTool_Var.AutoPanelTestPathName);
            }

            //============================================================================================
            Dictionary<emLogType, string> LogStyle = new Dictionary<emLogType, string>();

            // Each key selects how much is written, and each value is the file name. The loop
            // below builds and saves one complete workbook per entry. The two differ only in how
            // many Test_Data sheets they get and whether the per-point Report Data table is
            // written.
            LogStyle.Add(emLogType.FullData, sxls_Full);
            LogStyle.Add(emLogType.Simple, sxls_Simple);
            //============================================================================================
            
            NPOI.SS.UserModel.IWorkbook workbook;
            // Fonts and styles are declared here but created inside the loop, because NPOI fonts
            // and cell styles belong to the workbook that created them and cannot be applied to
            // cells of another workbook.
            NPOI.XSSF.UserModel.XSSFFont font;
            NPOI.XSSF.UserModel.XSSFCellStyle cellStyle_2_1, cellStyle_2_2, cellStyle_2_3, cellStyle_2_4, cellStyle_2_5, cellStyle_2_6, cellStyle_2_7, cellStyle_2_8;
            NPOI.XSSF.UserModel.XSSFFont Style3_1, Style3_2;
            NPOI.XSSF.UserModel.XSSFCellStyle Style3_BadColor, Style3_GoodColor;
            FileStream file;

            foreach(var LogType in LogStyle)
            {
                // The shared statistics list is emptied at the start of each workbook so that
                // nothing gathered for the previous log type is carried into this one.
                m_Panel_LocalVar.VarPanelTest_Multi.ListStatisticData.Clear();

                // XSSF produces the .xlsx format that the file names promise. Its sheet limit of
                // 1,048,576 rows is what the 900,000-entry chunking further down keeps each data
                // sheet under.
                workbook = new NPOI.XSSF.UserModel.XSSFWorkbook();

                // The 10-point black Arial base font is shared by every cellStyle_2_x style, so
                // changing it changes the look of all header, condition, statistic and checklist
                // cells at once.
                font = (NPOI.XSSF.UserModel.XSSFFont)workbook.CreateFont();//font
                font.FontName = ExcelFontStyle.Arial.ToString();
                font.FontHeightInPoints = 10;
                font.Color = new HSSFColor.Black().Indexed;

                // Centered grey header style with thin borders. It is used for every column
                // heading row: the condition, statistics, report data, checklist and verification
                // headers.
                cellStyle_2_1 = (NPOI.XSSF.UserModel.XSSFCellStyle)workbook.CreateCellStyle();//cellStyle
                cellStyle_2_1.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;
                cellStyle_2_1.VerticalAlignment = NPOI.SS.UserModel.VerticalAlignment.Center;
                cellStyle_2_1.FillForegroundColor = new HSSFColor.Grey25Percent().Indexed;
                cellStyle_2_1.FillPattern = NPOI.SS.UserModel.FillPattern.SolidForeground;
                cellStyle_2_1.BorderTop = NPOI.SS.UserModel.BorderStyle.Thin;
                cellStyle_2_1.BorderLeft = NPOI.SS.UserModel.BorderStyle.Thin;
                cellStyle_2_1.BorderRight = NPOI.SS.UserModel.BorderStyle.Thin;
                cellStyle_2_1.BorderBottom = NPOI.SS.UserModel.BorderStyle.Thin;
                cellStyle_2_1.SetFont(font);

                // Turquoise, top-aligned body style used for item names and for the merged
                // description block. Its WrapText flag is switched on later inside the pattern
                // loop.
                cellStyle_2_2 = (NPOI.XSSF.UserModel.XSSFCellStyle)workbook.CreateCellStyle();
                cellStyle_2_2.Alignment = NPOI.SS.UserModel.HorizontalAlignment.General;
                cellStyle_2_2.VerticalAlignment = NPOI.SS.UserModel.VerticalAlignment.Top;
                cellStyle_2_2.FillForegroundColor = new HSSFColor.Turquoise().Indexed;
                cellStyle_2_2.FillPattern = NPOI.SS.UserModel.FillPattern.SolidForeground;
                cellStyle_2_2.BorderTop = NPOI.SS.UserModel.BorderStyle.Thin;
                cellStyle_2_2.BorderLeft = NPOI.SS.UserModel.BorderStyle.Thin;
                cellStyle_2_2.BorderRight = NPOI.SS.UserModel.BorderStyle.Thin;
                cellStyle_2_2.BorderBottom = NPOI.SS.UserModel.BorderStyle.Thin;
                cellStyle_2_2.SetFont(font);

                // Turquoise style with justified text, vertically centered. It is used only for
                // the item-name cell that spans two rows in each verification entry.
                cellStyle_2_3 = (NPOI.XSSF.UserModel.XSSFCellStyle)workbook.CreateCellStyle();
                cellStyle_2_3.VerticalAlignment = NPOI.SS.UserModel.VerticalAlignment.Center;
                cellStyle_2_3.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Justify;
                cellStyle_2_3.FillForegroundColor = new HSSFColor.Turquoise().Indexed;
                cellStyle_2_3.FillPattern = NPOI.SS.UserModel.FillPattern.SolidForeground;
                cellStyle_2_3.BorderTop = NPOI.SS.UserModel.BorderStyle.Thin;
                cellStyle_2_3.BorderLeft = NPOI.SS.UserModel.BorderStyle.Thin;
                cellStyle_2_3.BorderRight = NPOI.SS.UserModel.BorderStyle.Thin;
                cellStyle_2_3.BorderBottom = NPOI.SS.UserModel.BorderStyle.Thin;
                cellStyle_2_3.SetFont(font);

                // Yellow fill marks value cells in the condition, statistics and checklist tables.
                cellStyle_2_4 = (NPOI.XSSF.UserModel.XSSFCellStyle)workbook.CreateCellStyle();
                cellStyle_2_4.Alignment = NPOI.SS.UserModel.HorizontalAlignment.General;
                cellStyle_2_4.FillForegroundColor = new HSSFColor.Yellow().Indexed;
                cellStyle_2_4.FillPattern = NPOI.SS.UserModel.FillPattern.SolidForeground;
                cellStyle_2_4.BorderTop = NPOI.SS.UserModel.BorderStyle.Thin;
                cellStyle_2_4.BorderLeft = NPOI.SS.UserModel.BorderStyle.Thin;
                cellStyle_2_4.BorderRight = NPOI.SS.UserModel.BorderStyle.Thin;
                cellStyle_2_4.BorderBottom = NPOI.SS.UserModel.BorderStyle.Thin;
                cellStyle_2_4.SetFont(font);

                // This style and cellStyle_2_7 have identical settings: thin borders, general
                // alignment, no fill. The code uses this one for unit and blank columns and
                // cellStyle_2_7 for note columns.
                cellStyle_2_5 = (NPOI.XSSF.UserModel.XSSFCellStyle)workbook.CreateCellStyle();
                cellStyle_2_5.Alignment = NPOI.SS.UserModel.HorizontalAlignment.General;
                cellStyle_2_5.BorderTop = NPOI.SS.UserModel.BorderStyle.Thin;
                cellStyle_2_5.BorderLeft = NPOI.SS.UserModel.BorderStyle.Thin;
                cellStyle_2_5.BorderRight = NPOI.SS.UserModel.BorderStyle.Thin;
                cellStyle_2_5.BorderBottom = NPOI.SS.UserModel.BorderStyle.Thin;
                cellStyle_2_5.SetFont(font);

                // Unfilled, justified and vertically centered. It is used for the value cells that
                // span two rows in each verification entry, so the text sits in the middle of the
                // merged block.
                cellStyle_2_6 = (NPOI.XSSF.UserModel.XSSFCellStyle)workbook.CreateCellStyle();
                cellStyle_2_6.VerticalAlignment = NPOI.SS.UserModel.VerticalAlignment.Center;
                cellStyle_2_6.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Justify;
                cellStyle_2_6.BorderTop = NPOI.SS.UserModel.BorderStyle.Thin;
                cellStyle_2_6.BorderLeft = NPOI.SS.UserModel.BorderStyle.Thin;
                cellStyle_2_6.BorderRight = NPOI.SS.UserModel.BorderStyle.Thin;
                cellStyle_2_6.BorderBottom = NPOI.SS.UserModel.BorderStyle.Thin;
                cellStyle_2_6.SetFont(font);

                cellStyle_2_7 = (NPOI.XSSF.UserModel.XSSFCellStyle)workbook.CreateCellStyle();
                cellStyle_2_7.Alignment = NPOI.SS.UserModel.HorizontalAlignment.General;
                cellStyle_2_7.BorderTop = NPOI.SS.UserModel.BorderStyle.Thin;
                cellStyle_2_7.BorderLeft = NPOI.SS.UserModel.BorderStyle.Thin;
                cellStyle_2_7.BorderRight = NPOI.SS.UserModel.BorderStyle.Thin;
                cellStyle_2_7.BorderBottom = NPOI.SS.UserModel.BorderStyle.Thin;
                cellStyle_2_7.SetFont(font);

                // Rose-filled, centered style for the section title bars: Test Method, Test
                // Condition, Statistics, Report Data, and the checklist and verification group
                // titles.
                cellStyle_2_8 = (NPOI.XSSF.UserModel.XSSFCellStyle)workbook.CreateCellStyle();
                cellStyle_2_8.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;
                cellStyle_2_8.FillForegroundColor = new HSSFColor.Rose().Indexed;
                cellStyle_2_8.FillPattern = NPOI.SS.UserModel.FillPattern.SolidForeground;
                cellStyle_2_8.BorderTop = NPOI.SS.UserModel.BorderStyle.Thin;
                cellStyle_2_8.BorderLeft = NPOI.SS.UserModel.BorderStyle.Thin;
                cellStyle_2_8.BorderRight = NPOI.SS.UserModel.BorderStyle.Thin;
                cellStyle_2_8.BorderBottom = NPOI.SS.UserModel.BorderStyle.Thin;
                cellStyle_2_8.SetFont(font);

                // The red 12-point font used for failing rows of the report data. Style3_2 below
                // is its black counterpart for passing rows.
                Style3_1 = (NPOI.XSSF.UserModel.XSSFFont)workbook.CreateFont();  // fontStyle 3_1
                Style3_1.FontName = ExcelFontStyle.Arial.ToString();
                Style3_1.FontHeightInPoints = 12;
                Style3_1.Color = new HSSFColor.Red().Indexed;

                Style3_2 = (NPOI.XSSF.UserModel.XSSFFont)workbook.CreateFont();  // fontStyle 3_2
                Style3_2.FontName = ExcelFontStyle.Arial.ToString();
                Style3_2.FontHeightInPoints = 12;
                Style3_2.Color = new HSSFColor.Black().Indexed;

                // The two row styles differ only in font: red through Style3_1 for failing entries
                // and black through Style3_2 for passing ones. Both have thin borders on all sides
                // and no fill.
                Style3_BadColor = (NPOI.XSSF.UserModel.XSSFCellStyle)workbook.CreateCellStyle();
                Style3_BadColor.BorderTop = NPOI.SS.UserModel.BorderStyle.Thin;
                Style3_BadColor.BorderLeft = NPOI.SS.UserModel.BorderStyle.Thin;
                Style3_BadColor.BorderRight = NPOI.SS.UserModel.BorderStyle.Thin;
                Style3_BadColor.BorderBottom = NPOI.SS.UserModel.BorderStyle.Thin;
                Style3_BadColor.SetFont(Style3_1);

                Style3_GoodColor = (NPOI.XSSF.UserModel.XSSFCellStyle)workbook.CreateCellStyle();
                Style3_GoodColor.BorderTop = NPOI.SS.UserModel.BorderStyle.Thin;
                Style3_GoodColor.BorderLeft = NPOI.SS.UserModel.BorderStyle.Thin;
                Style3_GoodColor.BorderRight = NPOI.SS.UserModel.BorderStyle.Thin;
                Style3_GoodColor.BorderBottom = NPOI.SS.UserModel.BorderStyle.Thin;
                Style3_GoodColor.SetFont(Style3_2);

                // Starts each workbook's verdict as a pass. Only the pattern checks below can turn
                // it false.
                isAllItemPass = true;

                // File.Create replaces any existing file of the same name. It is called outside
                // the try block, so if creating the file fails there is no stream to dispose. Once
                // it succeeds, the finally block releases the stream whether or not the workbook
                // is written.
                file = File.Create(sPath + sFolderName + LogType.Value);

                try
                {
                    // The header lines are written anew for each workbook.
                    TestCheckList.Clear();
                    // Six banner lines. Rows 1 to 6 take them, and row 7 is recreated below as the
                    // checklist header, so a seventh line would be overwritten.
                    TestCheckList.Add("==============================================================================");
                    TestCheckList.Add("WelroVik C-TP Utility : Panel Test");
                    TestCheckList.Add("Confidentiality Notice:");
                    TestCheckList.Add("Any information of this tool is confidential and privileged.");
                    TestCheckList.Add("@2023 NORTHWIND DEVICES INC. All Rights Reserved.");
                    TestCheckList.Add("==============================================================================");

                    // The CheckList sheet is created before any pattern sheet so that it is the
                    // first tab, but its cells are filled only after the pattern loop has
                    // finished.
                    ISheet Report_sheet = workbook.CreateSheet("CheckList");

                    // Each entry pairs a pattern key, whose PatternFormat.PatternStyle names the
                    // sheets and picks the picture, with the list of logged points for that
                    // pattern.
                    foreach (var PatternInfo in m_Panel_LocalVar.VarPanelTest_Multi.AllPatternTestResultData)
                    {
                        // TotalLog is a shared field, and here it is pointed at this pattern's
                        // list. When the method ends it still refers to the last pattern's
                        // entries.
                        m_Panel_LocalVar.VarPanelTest_Multi.TotalLog = new List<MultiPanelTest_VAR.LogFormate>();
                        m_Panel_LocalVar.VarPanelTest_Multi.TotalLog.Clear();

                        m_Panel_LocalVar.VarPanelTest_Multi.TotalLog = PatternInfo.Value;

                        //each Items Check
                        foreach (MultiPanelTest_VAR.LogFormate T in m_Panel_LocalVar.VarPanelTest_Multi.TotalLog)
                        {
                            // Stops at the first failing entry. An empty list fails nothing here.
                            if (T.isPass == false)
                            {
                                isAllItemPass = false;
                                break;
                            }
                        }
                        //Check the sequence
                        if (isAllItemPass == true)
                        {
                            // Requires iNumber to never decrease across the list: [1, 2, 2, 3]
                            // passes, while [1, 3, 2] fails because 3 > 2. This check is skipped
                            // once any pattern has already failed.
                            for (int i = 0; i < m_Panel_LocalVar.VarPanelTest_Multi.TotalLog.Count - 1; i++)
                            {
                                if (m_Panel_LocalVar.VarPanelTest_Multi.TotalLog[i].iNumber > m_Panel_LocalVar.VarPanelTest_Multi.TotalLog[i + 1].iNumber)
                                {
                                    isAllItemPass = false;
                                    break;
                                }
                            }
                        }
                        // The class-level flag is AND-ed with this workbook's flag after each
                        // pattern and is never reset in this method, so a failure seen while
                        // writing either log keeps it false.
                        this.isAllItemPass &= isAllItemPass;

                        // Number of data sheets is the entry count divided by 900,000, rounded up.
                        // For example, 1,900,001 entries give 2 with a remainder of 100,001, so 3
                        // sheets. Zero entries give zero sheets in the full log.
                        int Sheet_Max_AddData = 900000;
                        int Execute_Times = m_Panel_LocalVar.VarPanelTest_Multi.TotalLog.Count / Sheet_Max_AddData;
                        if (m_Panel_LocalVar.VarPanelTest_Multi.TotalLog.Count % Sheet_Max_AddData != 0)
                        {
                            Execute_Times++;
                        }

                        // The simple log always gets exactly one Test_Data sheet, even for an
                        // empty list, because it carries only the description, conditions and
                        // statistics and never the per-point rows.
                        if (LogType.Key == emLogType.Simple)
                        {
                            Execute_Times = 1;
                        }

                        // Despite their names these are indices into TotalLog. Chunk n covers
                        // entries from n × 900,000 up to but not including (n + 1) × 900,000.
                        int starttime = 0;
                        int endtime = 0;
                        ISheet sheet;

                        for (int times = 0; times < Execute_Times; times++)
                        {
                            starttime = times * Sheet_Max_AddData;
                            endtime = (times + 1) * Sheet_Max_AddData;

                            // Sheet names combine the pattern style and the chunk number, for
                            // example Test_Data_<style>_1. Two keys with the same PatternStyle
                            // would produce the same name, and sheet names must be unique within a
                            // workbook.
                            sheet = workbook.CreateSheet("Test_Data_" + PatternInfo.Key.PatternFormat.PatternStyle.ToString() + "_" + (times + 1).ToString());

                            // Row 0 holds the Test Method title bar, merged across columns A to H.
                            sheet.CreateRow(0);
                            CellRangeAddress regionTest = new CellRangeAddress(0, 0, 0, 7);
                            sheet.AddMergedRegion(regionTest);

                            sheet.GetRow(0).CreateCell(0).SetCellValue("Test Method");
                            sheet.GetRow(0).GetCell(0).CellStyle = cellStyle_2_8;

                            // Rows 1 to 23 are created up front because the merged
                            // description-and-picture block below needs existing rows to style and
                            // to take the text.
                            for (int i = 1; i < 24; i++)
                            {
                                sheet.CreateRow(i);
                            }

                            // The description text and the picture share this block of rows 1 to
                            // 23 and columns 0 to 7, so the picture overlays the same area the
                            // text occupies.
                            CellRangeAddress regionPicture = new CellRangeAddress(1, 23, 0, 7);
                            sheet.AddMergedRegion(regionPicture);

                            // WrapText is set on the shared style, so it applies to every cell in
                            // this workbook that uses cellStyle_2_2, including condition,
                            // statistic and checklist cells. It is what makes the "\n" breaks in
                            // the description show as separate lines.
                            cellStyle_2_2.WrapText = true;

                            // Every cell inside the merged area gets the style, not only the first
                            // cell, so that the fill and borders show across the whole block.
                            sheet.GetRow(1).CreateCell(0).CellStyle = cellStyle_2_2;
                            for (int i = 1; i <= 23; i++)
                            {
                                for (int y = 1; y <= 7; y++)
                                {
                                    sheet.GetRow(i).CreateCell(y).CellStyle = cellStyle_2_2;
                                }
                            }

                            StringBuilder TestMethod_Description = new StringBuilder();
                            // The XSSFClientAnchor arguments are dx1, dy1, dx2, dy2, col1, row1,
                            // col2, row2. This default places the picture from column 0, row 5 to
                            // column 7, row 22.
                            XSSFClientAnchor anchor = new XSSFClientAnchor(0, 0, 0, 0, 0, 5, 7, 22);

                            IDrawing idrawing1 = sheet.CreateDrawingPatriarch();
                            var TestPattern = PatternInfo.Key.PatternFormat.PatternStyle;
                            int P_Srting_index1 = 0;
                            // Each known pattern style picks its own resource image, its first
                            // description step and its anchor. Patterns 2 to 4 use a narrower
                            // anchor that ends at column 2. For any other style none of these
                            // branches run, and the description holds only the shared steps below.
                            if (TestPattern == Pattern_Style.Pattern_1)
                            {
                                byte[] pictureData1 = ImageToByte(FuncMethodCmd.Properties.Resources.Line);
                                P_Srting_index1 = workbook.AddPicture(pictureData1, PictureType.PNG);  // 圖片名稱     
                                idrawing1 = sheet.CreateDrawingPatriarch();
                                TestMethod_Description.Append("Step 1: Using MF to draw multiple straight lines on X direction Y direction and diagonal direction (corner to corner)  with defined machine speed. \n");
                                anchor = new XSSFClientAnchor(0, 0, 0, 0, 0, 5, 7, 22); // 設定圖片要放的位置 header~header放大倍數     
                            }
                            else if (TestPattern == Pattern_Style.Pattern_2)
                            {
                                byte[] pictureData2 = ImageToByte(FuncMethodCmd.Properties.Resources.Dot);
                                P_Srting_index1 = workbook.AddPicture(pictureData2, PictureType.PNG);  // 圖片名稱     
                                idrawing1 = sheet.CreateDrawingPatriarch();
                                TestMethod_Description.Append("Step 1: Use MF to tap each point over 'Tapping Counts' times \n");
                                anchor = new XSSFClientAnchor(0, 0, 0, 0, 0, 4, 2, 22); // 設定圖片要放的位置 header~header放大倍數     
                            }
                            else if (TestPattern == Pattern_Style.Pattern_3)
                            {
                                byte[] pictureData3 = ImageToByte(FuncMethodCmd.Properties.Resources.ContinuouslyDrawing);
                                P_Srting_index1 = workbook.AddPicture(pictureData3, PictureType.PNG);  // 圖片名稱     
                                idrawing1 = sheet.CreateDrawingPatriarch();
                                TestMethod_Description.Append("Step 1: Use MF to draw continuously on the TP surface. \n");
                                anchor = new XSSFClientAnchor(0, 0, 0, 0, 0, 4, 2, 24); // 設定圖片要放的位置 header~header放大倍數     
                            }
                            else if (TestPattern == Pattern_Style.Pattern_4)
                            {
                                byte[] pictureData4 = ImageToByte(FuncMethodCmd.Properties.Resources.Circle);
                                P_Srting_index1 = workbook.AddPicture(pictureData4, PictureType.PNG);  // 圖片名稱     
                                idrawing1 = sheet.CreateDrawingPatriarch();
                                TestMethod_Description.Append("Step 1: Use MF to draw Circle on the TP surface. \n");
                                anchor = new XSSFClientAnchor(0, 0, 0, 0, 0, 4, 2, 24); // 設定圖片要放的位置 header~header放大倍數     
                            }

                            // Steps 2 and 3 are appended for every pattern, after the
                            // pattern-specific step 1.
                            TestMethod_Description.Append("Step 2: Recode the reported data. \n" +
                                "Step 3: Calculate the deviation between the reported data and idea position. \n");

                            // The picture index returned by AddPicture above ties the embedded PNG
                            // to this drawing at the chosen anchor.
                            XSSFPicture pict1 = (XSSFPicture)idrawing1.CreatePicture(anchor, P_Srting_index1);

                            // The text goes into the top-left cell of the merged block, because a
                            // merged region shows only that cell's value.
                            sheet.GetRow(1).GetCell(0).SetCellValue(TestMethod_Description.ToString());

                            // Row 24 holds the Test Condition title bar, placed directly below the
                            // 23-row description block.
                            sheet.CreateRow(24);
                            CellRangeAddress region1 = new CellRangeAddress(24, 24, 0, 7);
                            sheet.AddMergedRegion(region1);
                            sheet.GetRow(24).CreateCell(0).SetCellValue("Test Condition");
                            sheet.GetRow(24).GetCell(0).CellStyle = cellStyle_2_8;

                            //Round 1,2
                            sheet.CreateRow(25);

                            //Round 3.1
                            sheet.GetRow(25).CreateCell(0).SetCellValue("Item");
                            // Row 25 is the condition table header: Item, Condition/Spec., Value
                            // (merged over columns 2 and 3), Unit, a blank column, and Note
                            // (merged over columns 6 and 7).
                            sheet.GetRow(25).GetCell(0).CellStyle = cellStyle_2_1;
                            // Column widths are in 1/256ths of a character, so 256 × 22 makes
                            // column A about 22 characters wide.
                            sheet.SetColumnWidth(0, 256 * 22);

                            //Round 3.4
                            sheet.GetRow(25).CreateCell(1).SetCellValue("Condition / Spec.");
                            sheet.GetRow(25).GetCell(1).CellStyle = cellStyle_2_1;
                            sheet.SetColumnWidth(1, 256 * 18);

                            // The header's Value cell spans two columns, while each body row below
                            // puts sValue in column 2 and sSubValue in column 3 as separate cells.
                            CellRangeAddress region1_3 = new CellRangeAddress(25, 25, 2, 3);
                            sheet.AddMergedRegion(region1_3);
                            sheet.GetRow(25).CreateCell(2).SetCellValue("Value");
                            sheet.GetRow(25).GetCell(2).CellStyle = cellStyle_2_1;
                            sheet.GetRow(25).CreateCell(3).CellStyle = cellStyle_2_1;

                            //Round 3.6
                            sheet.GetRow(25).CreateCell(4).SetCellValue("Unit");
                            sheet.GetRow(25).GetCell(4).CellStyle = cellStyle_2_1;

                            // The unlabeled column 5 still gets a header style so that the border
                            // and fill run unbroken across the row.
                            sheet.GetRow(25).CreateCell(5).SetCellValue("");
                            sheet.GetRow(25).GetCell(5).CellStyle = cellStyle_2_1;

                            CellRangeAddress region1_7 = new CellRangeAddress(25, 25, 6, 7);
                            sheet.AddMergedRegion(region1_7);
                            sheet.GetRow(25).CreateCell(6).SetCellValue("Note");
                            sheet.GetRow(25).GetCell(6).CellStyle = cellStyle_2_1;
                            sheet.GetRow(25).CreateCell(7).CellStyle = cellStyle_2_1;

                            CheckList = new List<CheckList_Format>();
                            // Condition rows start at row 26, right under the header, with one row
                            // per item returned.
                            CheckList = AddTestConditionItem();

                            for (int i = 0; i < CheckList.Count; i++)
                            {
                                sheet.CreateRow(i + 26);

                                sheet.GetRow(i + 26).CreateCell(0).SetCellValue(CheckList[i].sItemName);
                                sheet.GetRow(i + 26).GetCell(0).CellStyle = cellStyle_2_2;

                                sheet.GetRow(i + 26).CreateCell(1).SetCellValue(CheckList[i].sSubItemName);
                                sheet.GetRow(i + 26).GetCell(1).CellStyle = cellStyle_2_2;

                                sheet.GetRow(i + 26).CreateCell(2).SetCellValue(CheckList[i].sValue);
                                sheet.GetRow(i + 26).GetCell(2).CellStyle = cellStyle_2_4;
                                sheet.SetColumnWidth(2, 256 * 11);

                                sheet.GetRow(i + 26).CreateCell(3).SetCellValue(CheckList[i].sSubValue);
                                sheet.GetRow(i + 26).GetCell(3).CellStyle = cellStyle_2_4;
                                sheet.SetColumnWidth(3, 256 * 11);

                                sheet.GetRow(i + 26).CreateCell(4).SetCellValue(CheckList[i].sUnit);
                                sheet.GetRow(i + 26).GetCell(4).CellStyle = cellStyle_2_5;

                                sheet.GetRow(i + 26).CreateCell(5).SetCellValue("");
                                sheet.GetRow(i + 26).GetCell(5).CellStyle = cellStyle_2_5;

                                // Each row's note is merged over columns 6 and 7 to match the Note
                                // header above it.
                                CellRangeAddress region1_8 = new CellRangeAddress(i + 26, i + 26, 6, 7);
                                sheet.AddMergedRegion(region1_8);
                                sheet.GetRow(i + 26).CreateCell(6).SetCellValue(CheckList[i].sNote);
                                sheet.GetRow(i + 26).GetCell(6).CellStyle = cellStyle_2_7;
                                sheet.GetRow(i + 26).CreateCell(7).CellStyle = cellStyle_2_7;
                            }

                            // First free row after the condition rows. With 5 condition items,
                            // rows 26 to 30 are used and the Statistics title goes in row 31.
                            int count = CheckList.Count + 26;
                            //==========================================================================
                            sheet.CreateRow(count);
                            CellRangeAddress regionStatistics = new CellRangeAddress(count, count, 0, 7);
                            sheet.AddMergedRegion(regionStatistics);

                            sheet.GetRow(count).CreateCell(0).SetCellValue("Statistics");
                            sheet.GetRow(count).GetCell(0).CellStyle = cellStyle_2_8;
                            // Each section title or header row is written at count, and count then
                            // moves to the next free row.
                            count++;

                            sheet.CreateRow(count);

                            // The statistics header merges Item over columns 0–1 and Value over
                            // columns 2–3, unlike the condition header, because statistic rows
                            // have no sub-item or sub-value.
                            CellRangeAddress region2 = new CellRangeAddress(count, count, 0, 1);
                            sheet.AddMergedRegion(region2);
                            sheet.GetRow(count).CreateCell(0).SetCellValue("Item");
                            sheet.GetRow(count).GetCell(0).CellStyle = cellStyle_2_1;
                            sheet.GetRow(count).CreateCell(1).CellStyle = cellStyle_2_1;

                            CellRangeAddress region2_3 = new CellRangeAddress(count, count, 2, 3);
                            sheet.AddMergedRegion(region2_3);
                            sheet.GetRow(count).CreateCell(2).SetCellValue("Value");
                            sheet.GetRow(count).GetCell(2).CellStyle = cellStyle_2_1;
                            sheet.GetRow(count).CreateCell(3).CellStyle = cellStyle_2_1;

                            sheet.GetRow(count).CreateCell(4).SetCellValue("Unit");
                            sheet.GetRow(count).GetCell(4).CellStyle = cellStyle_2_1;

                            sheet.GetRow(count).CreateCell(5).SetCellValue("");
                            sheet.GetRow(count).GetCell(5).CellStyle = cellStyle_2_1;

                            CellRangeAddress region2_6 = new CellRangeAddress(count, count, 6, 7);
                            sheet.AddMergedRegion(region2_6);
                            sheet.GetRow(count).CreateCell(6).SetCellValue("Note");
                            sheet.GetRow(count).GetCell(6).CellStyle = cellStyle_2_1;
                            sheet.GetRow(count).CreateCell(7).CellStyle = cellStyle_2_1;
                            count++;

                            CheckList.Clear();
                            CheckList = new List<CheckList_Format>();
                            // The statistic items depend on the pattern style of the current
                            // result.
                            CheckList = AddStatisticsData(TestPattern);

                            for (int i = 0; i < CheckList.Count; i++)
                            {
                                // Each statistic row repeats the header's layout: the name merged
                                // over 0–1, the value over 2–3, the unit in 4, a blank cell in 5,
                                // and the note over 6–7.
                                sheet.CreateRow(i + count);

                                CellRangeAddress region3_1 = new CellRangeAddress(i + count, i + count, 0, 1);
                                sheet.AddMergedRegion(region3_1);
                                sheet.GetRow(i + count).CreateCell(0).SetCellValue(CheckList[i].sItemName);
                                sheet.GetRow(i + count).GetCell(0).CellStyle = cellStyle_2_2;
                                sheet.GetRow(i + count).CreateCell(1).CellStyle = cellStyle_2_2;

                                CellRangeAddress region3_3_Value = new CellRangeAddress(i + count, i + count, 2, 3);
                                sheet.AddMergedRegion(region3_3_Value);
                                sheet.GetRow(i + count).CreateCell(2).SetCellValue(CheckList[i].sValue);
                                sheet.GetRow(i + count).GetCell(2).CellStyle = cellStyle_2_4;
                                sheet.GetRow(i + count).CreateCell(3).CellStyle = cellStyle_2_4;

                                sheet.GetRow(i + count).CreateCell(4).SetCellValue(CheckList[i].sUnit);
                                sheet.GetRow(i + count).GetCell(4).CellStyle = cellStyle_2_5;

                                sheet.GetRow(i + count).CreateCell(5).SetCellValue("");
                                sheet.GetRow(i + count).GetCell(5).CellStyle = cellStyle_2_5;

                                CellRangeAddress regionCondtion = new CellRangeAddress(i + count, i + count, 6, 7);
                                sheet.AddMergedRegion(regionCondtion);
                                sheet.GetRow(i + count).CreateCell(6).SetCellValue(CheckList[i].sNote);
                                sheet.GetRow(i + count).GetCell(6).CellStyle = cellStyle_2_7;
                                sheet.GetRow(i + count).CreateCell(7).CellStyle = cellStyle_2_7;
                            }
                            // Moves past the statistic rows and then skips one more row, leaving a
                            // blank row. For example, with count at 33 and 4 items, rows 33 to 36
                            // are filled, count becomes 37 and then 38, so row 37 stays empty
                            // before Report Data.
                            count += CheckList.Count;
                            count++;
                            //==========================================================================

                            if (LogType.Key == emLogType.FullData)
                            {
                                sheet.CreateRow(count);

                                CellRangeAddress region4_0;
                                // The Report Data title is merged over columns 0 to 20 when a pen
                                // test load is set, and over columns 0 to 17 otherwise.
                                if ((m_Panel_LocalVar.PanelTestTool_Var.bPenTestLoad == true))
                                {
                                    region4_0 = new CellRangeAddress(count, count, 0, 20);
                                }
                                else
                                {
                                    region4_0 = new CellRangeAddress(count, count, 0, 17);
                                }

                                sheet.AddMergedRegion(region4_0);
                                sheet.GetRow(count).CreateCell(0).SetCellValue("Report Data");
                                sheet.GetRow(count).GetCell(0).CellStyle = cellStyle_2_8;

                                //==========================================================================
                                if ((m_Panel_LocalVar.PanelTestTool_Var.bPenTestLoad == true) && (MachineName == Machine.Charlotte))
                                {
                                    for (int i = 1; i <= 22; i++)
                                    {
                                        sheet.GetRow(count).CreateCell(i).CellStyle = cellStyle_2_8;
                                    }
                                }
                                else
                                {
                                    for (int i = 1; i <= 20; i++)
                                    {
                                        sheet.GetRow(count).CreateCell(i).CellStyle = cellStyle_2_8;
                                    }
                                }
                                //==========================================================================
                                count++;

                                sheet.CreateRow(count);
                                // The column header spans two rows. Single-field columns merge the
                                // two rows vertically. Grouped columns merge horizontally on the
                                // first row and put their sub-labels on the second row.
                                CellRangeAddress region4_0_1 = new CellRangeAddress(count, count + 1, 0, 0);
                                sheet.AddMergedRegion(region4_0_1);
                                sheet.GetRow(count).CreateCell(0).SetCellValue("ID");
                                sheet.GetRow(count).GetCell(0).CellStyle = cellStyle_2_1;
                                // This is where the second header row is created. The later cells
                                // for that row use GetRow(count + 1) and depend on it already
                                // existing.
                                sheet.CreateRow(count + 1).CreateCell(0).CellStyle = cellStyle_2_1;

                                CellRangeAddress region4_1 = new CellRangeAddress(count, count + 1, 1, 1);
                                sheet.AddMergedRegion(region4_1);
                                sheet.GetRow(count).CreateCell(1).SetCellValue("PASS/NG");
                                sheet.GetRow(count).GetCell(1).CellStyle = cellStyle_2_1;
                                sheet.GetRow(count + 1).CreateCell(1).CellStyle = cellStyle_2_1;

                                CellRangeAddress region4_2 = new CellRangeAddress(count, count + 1, 2, 2);
                                sheet.AddMergedRegion(region4_2);
                                sheet.GetRow(count).CreateCell(2).SetCellValue("Deviation");
                                sheet.GetRow(count).GetCell(2).CellStyle = cellStyle_2_1;
                                sheet.GetRow(count + 1).CreateCell(2).CellStyle = cellStyle_2_1;

                                // Golden Report covers columns 3 to 6, which hold the start and
                                // end points in millimetres.
                                CellRangeAddress region4_3_6 = new CellRangeAddress(count, count, 3, 6);
                                sheet.AddMergedRegion(region4_3_6);
                                sheet.GetRow(count).CreateCell(3).SetCellValue("Golden Report (mm)");
                                sheet.GetRow(count).GetCell(3).CellStyle = cellStyle_2_1;
                                sheet.GetRow(count).CreateCell(4).CellStyle = cellStyle_2_1;
                                sheet.GetRow(count).CreateCell(5).CellStyle = cellStyle_2_1;
                                sheet.GetRow(count).CreateCell(6).CellStyle = cellStyle_2_1;

                                sheet.GetRow(count + 1).CreateCell(3).SetCellValue("Start Point X");
                                sheet.GetRow(count + 1).GetCell(3).CellStyle = cellStyle_2_1;
                                sheet.SetColumnWidth(3, 256 * 13);

                                sheet.GetRow(count + 1).CreateCell(4).SetCellValue("Start Point Y");
                                sheet.GetRow(count + 1).GetCell(4).CellStyle = cellStyle_2_1;
                                sheet.SetColumnWidth(4, 256 * 13);

                                sheet.GetRow(count + 1).CreateCell(5).SetCellValue("End Point X");
                                sheet.GetRow(count + 1).GetCell(5).CellStyle = cellStyle_2_1;
                                sheet.SetColumnWidth(5, 256 * 13);

                                sheet.GetRow(count + 1).CreateCell(6).SetCellValue("End Point Y");
                                sheet.GetRow(count + 1).GetCell(6).CellStyle = cellStyle_2_1;
                                sheet.SetColumnWidth(6, 256 * 13);

                                // Touch Report (dot) holds the raw reported coordinates in columns
                                // 7–8. The millimetre-converted values follow in columns 9–10.
                                CellRangeAddress region4_7_8 = new CellRangeAddress(count, count, 7, 8);
                                sheet.AddMergedRegion(region4_7_8);
                                sheet.GetRow(count).CreateCell(7).SetCellValue("Touch Report (dot)");
                                sheet.GetRow(count).GetCell(7).CellStyle = cellStyle_2_1;
                                sheet.GetRow(count).CreateCell(8).CellStyle = cellStyle_2_1;

                                sheet.GetRow(count + 1).CreateCell(7).SetCellValue("Point X");
                                sheet.GetRow(count + 1).GetCell(7).CellStyle = cellStyle_2_1;
                                sheet.GetRow(count + 1).CreateCell(8).SetCellValue("Point Y");
                                sheet.GetRow(count + 1).GetCell(8).CellStyle = cellStyle_2_1;

                                CellRangeAddress region4_9_10 = new CellRangeAddress(count, count, 9, 10);
                                sheet.AddMergedRegion(region4_9_10);
                                sheet.GetRow(count).CreateCell(9).SetCellValue("Touch Report (dot --> mm)");
                                sheet.GetRow(count).GetCell(9).CellStyle = cellStyle_2_1;
                                sheet.GetRow(count).CreateCell(10).CellStyle = cellStyle_2_1;

                                sheet.GetRow(count + 1).CreateCell(9).SetCellValue("Point X");
                                sheet.GetRow(count + 1).GetCell(9).CellStyle = cellStyle_2_1;
                                sheet.SetColumnWidth(9, 256 * 15);

                                sheet.GetRow(count + 1).CreateCell(10).SetCellValue("Point Y");
                                sheet.GetRow(count + 1).GetCell(10).CellStyle = cellStyle_2_1;
                                sheet.SetColumnWidth(10, 256 * 15);

                                // Columns 11 to 20 are single fields, so each is merged vertically
                                // over both header rows.
                                CellRangeAddress region4_11 = new CellRangeAddress(count, count + 1, 11, 11);
                                sheet.AddMergedRegion(region4_11);
                                sheet.GetRow(count).CreateCell(11).SetCellValue("Max Jitter(mm)");
                                sheet.GetRow(count).GetCell(11).CellStyle = cellStyle_2_1;
                                sheet.GetRow(count + 1).CreateCell(11).CellStyle = cellStyle_2_1;
                                sheet.SetColumnWidth(11, 256 * 13);

                                CellRangeAddress region4_12 = new CellRangeAddress(count, count + 1, 12, 12);
                                sheet.AddMergedRegion(region4_12);
                                sheet.GetRow(count).CreateCell(12).SetCellValue("Max Precision(mm)");
                                sheet.GetRow(count).GetCell(12).CellStyle = cellStyle_2_1;
                                sheet.GetRow(count + 1).CreateCell(12).CellStyle = cellStyle_2_1;
                                sheet.SetColumnWidth(12, 256 * 13);

                                CellRangeAddress region4_13 = new CellRangeAddress(count, count + 1, 13, 13);
                                sheet.AddMergedRegion(region4_13);
                                sheet.GetRow(count).CreateCell(13).SetCellValue("IS Border");
                                sheet.GetRow(count).GetCell(13).CellStyle = cellStyle_2_1;
                                sheet.GetRow(count + 1).CreateCell(13).CellStyle = cellStyle_2_1;

                                CellRangeAddress region4_14 = new CellRangeAddress(count, count + 1, 14, 14);
                                sheet.AddMergedRegion(region4_14);
                                sheet.GetRow(count).CreateCell(14).SetCellValue("Status");
                                sheet.GetRow(count).GetCell(14).CellStyle = cellStyle_2_1;
                                sheet.GetRow(count + 1).CreateCell(14).CellStyle = cellStyle_2_1;

                                CellRangeAddress region4_15 = new CellRangeAddress(count, count + 1, 15, 15);
                                sheet.AddMergedRegion(region4_15);
                                sheet.GetRow(count).CreateCell(15).SetCellValue("StDevP");
                                sheet.GetRow(count).GetCell(15).CellStyle = cellStyle_2_1;
                                sheet.GetRow(count + 1).CreateCell(15).CellStyle = cellStyle_2_1;

                                CellRangeAddress region4_16 = new CellRangeAddress(count, count + 1, 16, 16);
                                sheet.AddMergedRegion(region4_16);
                                sheet.GetRow(count).CreateCell(16).SetCellValue("Pressure");
                                sheet.GetRow(count).GetCell(16).CellStyle = cellStyle_2_1;
                                sheet.GetRow(count + 1).CreateCell(16).CellStyle = cellStyle_2_1;

                                CellRangeAddress region4_17 = new CellRangeAddress(count, count + 1, 17, 17);
                                sheet.AddMergedRegion(region4_17);
                                sheet.GetRow(count).CreateCell(17).SetCellValue("Tilt");
                                sheet.GetRow(count).GetCell(17).CellStyle = cellStyle_2_1;
                                sheet.GetRow(count + 1).CreateCell(17).CellStyle = cellStyle_2_1;

                                CellRangeAddress region4_18 = new CellRangeAddress(count, count + 1, 18, 18);
                                sheet.AddMergedRegion(region4_18);
                                sheet.GetRow(count).CreateCell(18).SetCellValue("Azimuth");
                                sheet.GetRow(count).GetCell(18).CellStyle = cellStyle_2_1;
                                sheet.GetRow(count + 1).CreateCell(18).CellStyle = cellStyle_2_1;

                                CellRangeAddress region4_19 = new CellRangeAddress(count, count + 1, 19, 19);
                                sheet.AddMergedRegion(region4_19);
                                sheet.GetRow(count).CreateCell(19).SetCellValue("Delta_T(ms)");
                                sheet.GetRow(count).GetCell(19).CellStyle = cellStyle_2_1;
                                sheet.GetRow(count + 1).CreateCell(19).CellStyle = cellStyle_2_1;

                                CellRangeAddress region4_20 = new CellRangeAddress(count, count + 1, 20, 20);
                                sheet.AddMergedRegion(region4_20);
                                sheet.GetRow(count).CreateCell(20).SetCellValue("FuncGen_Freq");
                                sheet.GetRow(count).GetCell(20).CellStyle = cellStyle_2_1;
                                sheet.GetRow(count + 1).CreateCell(20).CellStyle = cellStyle_2_1;

                                
                                // Skips both header rows, so the first data row sits directly
                                // under them.
                                count += 2;
                                // In the last chunk, endtime can run past the end of the list. The
                                // check below stops the loop at the real count, so the final sheet
                                // holds only the remaining entries.
                                for (int i = starttime; i < endtime; i++)
                                {
                                    if (i >= m_Panel_LocalVar.VarPanelTest_Multi.TotalLog.Count)
                                    {
                                        break;
                                    }

                                    MultiPanelTest_VAR.LogFormate LogItem = m_Panel_LocalVar.VarPanelTest_Multi.TotalLog[i];

                                    sheet.CreateRow(count);
                                    // The ID is written as text rather than as a number.
                                    sheet.GetRow(count).CreateCell(0).SetCellValue(LogItem.iNumber.ToString());
                                    sheet.GetRow(count).CreateCell(1).SetCellValue(LogItem.isPass ? "PASS" : "FAIL");
                                    // The Deviation column shows LSM under every criterion except
                                    // MF_Report_Points, which shows Tolerance instead.
                                    if (m_Panel_LocalVar.PanelTestTool_Var.judgementCriteria != Judgemant_Criteria.MF_Report_Points)
                                    {
                                        // An LSM of -999 is written as the text No_Judge instead
                                        // of a number.
                                        if(LogItem.LSM != -999)
                                        {
                                            // Values are rounded to three decimals with banker's
                                            // rounding: 0.0625 becomes 0.062 because 2 is even,
                                            // and 0.1875 becomes 0.188 because 7 is odd.
                                            sheet.GetRow(count).CreateCell(2).SetCellValue(Math.Round(LogItem.LSM, 3, MidpointRounding.ToEven));
                                        }
                                        else
                                        {
                                            sheet.GetRow(count).CreateCell(2).SetCellValue("No_Judge");
                                        }
                                    }
                                    else
                                    {
                                        sheet.GetRow(count).CreateCell(2).SetCellValue(Math.Round(LogItem.Tolerance, 3, MidpointRounding.ToEven));
                                    }
                                    //Start Point 
                                    sheet.GetRow(count).CreateCell(3).SetCellValue(Math.Round(LogItem.StartX_mm, 3, MidpointRounding.ToEven));
                                    sheet.GetRow(count).CreateCell(4).SetCellValue(Math.Round(LogItem.StartY_mm, 3, MidpointRounding.ToEven));
                                    //End Point 
                                    sheet.GetRow(count).CreateCell(5).SetCellValue(Math.Round(LogItem.EndX_mm, 3, MidpointRounding.ToEven));
                                    sheet.GetRow(count).CreateCell(6).SetCellValue(Math.Round(LogItem.EndY_mm, 3, MidpointRounding.ToEven));
                                    //Touch report
                                    sheet.GetRow(count).CreateCell(7).SetCellValue(LogItem.X_Raw);
                                    sheet.GetRow(count).CreateCell(8).SetCellValue(LogItem.Y_Raw);
                                    sheet.GetRow(count).CreateCell(9).SetCellValue(Math.Round(LogItem.X_mm, 3, MidpointRounding.ToEven));
                                    sheet.GetRow(count).CreateCell(10).SetCellValue(Math.Round(LogItem.Y_mm, 3, MidpointRounding.ToEven));

                                    //Max Jitter / Precision / IS Border
                                    sheet.GetRow(count).CreateCell(11).SetCellValue(Math.Round(LogItem.JitterMax_mm, 3, MidpointRounding.ToEven));
                                    sheet.GetRow(count).CreateCell(12).SetCellValue(Math.Round(LogItem.PrecisionMax_mm, 3, MidpointRounding.ToEven));
                                    // A check mark flags entries marked as border points.
                                    // Non-border entries get an empty string.
                                    sheet.GetRow(count).CreateCell(13).SetCellValue(LogItem.isBorder ? "✓" : "");

                                    // Status is written as given, and the population standard
                                    // deviation is rounded to three decimals.
                                    sheet.GetRow(count).CreateCell(14).SetCellValue(LogItem.Status);
                                    sheet.GetRow(count).CreateCell(15).SetCellValue(Math.Round(LogItem.stdDevP, 3, MidpointRounding.ToEven));
                                    //Pen Value
                                    sheet.GetRow(count).CreateCell(16).SetCellValue(LogItem.Pressure);
                                    sheet.GetRow(count).CreateCell(17).SetCellValue(Math.Round(LogItem.Tilt, 3, MidpointRounding.ToEven));
                                    sheet.GetRow(count).CreateCell(18).SetCellValue(Math.Round(LogItem.Azimuth, 3, MidpointRounding.ToEven));
                                    sheet.GetRow(count).CreateCell(19).SetCellValue(LogItem.Delta_T);

                                    sheet.GetRow(count).CreateCell(20).SetCellValue(LogItem.FrequencyRecord);

                                    //==========================================================================

                                    if (LogItem.isPass == true)
                                    {
                                        for (int j = 0; j < 21; j++)
                                        {
                                            sheet.GetRow(count).GetCell(j).CellStyle = Style3_GoodColor;
                                        }
                                    }
                                    else
                                    {
                                        for (int j = 0; j < 21; j++)
                                        {
                                            sheet.GetRow(count).GetCell(j).CellStyle = Style3_BadColor;
                                        }
                                    }
                                    //==========================================================================
                                    count++;
                                }
                                //==========================================================================
                            }

                        }

                        ////==========================================================================
                        byte[] byteArrayIn = File.ReadAllBytes(sPath + sFolderName + "\\" + sProjectName + "_" + PatternInfo.Key.PatternFormat.PatternStyle.ToString() + "_" + m_Panel_LocalVar.PanelTestTool_Var.StartTime.ToString("yyyy_MM_dd_HH_mm_ss") + "_Bitmap.png");
                        
                        //暫存圖片編號
                        int P_Srting_index = 0;

                        //將圖片寫入Excel
                        P_Srting_index = workbook.AddPicture(byteArrayIn, PictureType.PNG);  // 圖片名稱     
                        
                        // Each pattern gets its own Bitmap_<style> sheet. The anchor's top-left is
                        // column 2, row 2, and Resize then sizes the picture to the image's own
                        // dimensions, which is why the end cell is given as 0, 0.
                        ISheet pictureSheet = workbook.CreateSheet("Bitmap_" + (PatternInfo.Key.PatternFormat.PatternStyle).ToString());
                        IDrawing idrawingPic = pictureSheet.CreateDrawingPatriarch();
                        XSSFClientAnchor Pic_a = new XSSFClientAnchor(0, 0, 0, 0, 2, 2, 0, 0);
                        XSSFPicture pict = (XSSFPicture)idrawingPic.CreatePicture(Pic_a, P_Srting_index);
                        pict.Resize();

                        // The original bitmap is handled the same way and placed on its own
                        // Bitmap_<style>_Original sheet.
                        byte[] byteArrayIn_Original = File.ReadAllBytes(sPath + sFolderName + "\\" + sProjectName + "_" + PatternInfo.Key.PatternFormat.PatternStyle.ToString() + "_" + m_Panel_LocalVar.PanelTestTool_Var.StartTime.ToString("yyyy_MM_dd_HH_mm_ss") + "_OriginalBitmap.png");

                        //暫存圖片編號
                        int P_Srting_index_Original = 0;

                        //將圖片寫入Excel
                        P_Srting_index_Original = workbook.AddPicture(byteArrayIn_Original, PictureType.PNG);  // 圖片名稱     

                        ISheet pictureSheet_Original = workbook.CreateSheet("Bitmap_" + (PatternInfo.Key.PatternFormat.PatternStyle).ToString() + "_Original");
                        IDrawing idrawingPic_Original = pictureSheet_Original.CreateDrawingPatriarch();
                        XSSFClientAnchor Pic_a_Original = new XSSFClientAnchor(0, 0, 0, 0, 2, 2, 0, 0);
                        XSSFPicture pict_Original = (XSSFPicture)idrawingPic_Original.CreatePicture(Pic_a_Original, P_Srting_index_Original);
                        pict_Original.Resize();
                        ////==========================================================================
                    }

                    // Copies the banner into rows 1 to 6 of the CheckList sheet. Row 0 is left
                    // empty.
                    for (int i = 0; i < TestCheckList.Count; i++)
                    {
                        Report_sheet.CreateRow(i + 1);
                        Report_sheet.GetRow(i + 1).CreateCell(0).SetCellValue(TestCheckList[i]);

                    }

                    // Row 7 is the checklist header: Item merged over 0–1, Value merged over 2–4,
                    // then Unit and Note.
                    Report_sheet.CreateRow(7);
                    CellRangeAddress region3 = new CellRangeAddress(7, 7, 0, 1);
                    Report_sheet.AddMergedRegion(region3);
                    Report_sheet.GetRow(7).CreateCell(0).SetCellValue("Item");
                    Report_sheet.GetRow(7).GetCell(0).CellStyle = cellStyle_2_1;
                    Report_sheet.SetColumnWidth(0, 256 * 18);

                    Report_sheet.GetRow(7).CreateCell(1).CellStyle = cellStyle_2_1;

                    CellRangeAddress region3_3 = new CellRangeAddress(7, 7, 2, 4);
                    Report_sheet.AddMergedRegion(region3_3);
                    Report_sheet.GetRow(7).CreateCell(2).SetCellValue("Value");
                    Report_sheet.GetRow(7).GetCell(2).CellStyle = cellStyle_2_1;
                    Report_sheet.GetRow(7).CreateCell(3).CellStyle = cellStyle_2_1;
                    Report_sheet.GetRow(7).CreateCell(4).CellStyle = cellStyle_2_1;

                    Report_sheet.GetRow(7).CreateCell(5).SetCellValue("Unit");
                    Report_sheet.GetRow(7).GetCell(5).CellStyle = cellStyle_2_1;

                    Report_sheet.GetRow(7).CreateCell(6).SetCellValue("Note");
                    Report_sheet.GetRow(7).GetCell(6).CellStyle = cellStyle_2_1;
                    CheckList = new List<CheckList_Format>();
                    // The checklist is fetched after all pattern sheets are written, once per
                    // workbook.
                    CheckList = AddCheckListData();

                    for (int i = 0; i < CheckList.Count; i++)
                    {
                        // Checklist rows start at row 8, directly below the header.
                        Report_sheet.CreateRow(i + 8);

                        // The group names General, Dimensions and Electrical become rose title
                        // bars across columns 0 to 6, and the rest of the item is not written.
                        if (CheckList[i].sItemName == "General" || CheckList[i].sItemName == "Dimensions" || CheckList[i].sItemName == "Electrical")
                        {
                            CellRangeAddress region4 = new CellRangeAddress(i + 8, i + 8, 0, 6);
                            Report_sheet.AddMergedRegion(region4);
                            Report_sheet.GetRow(i + 8).CreateCell(0).SetCellValue(CheckList[i].sItemName);
                            Report_sheet.GetRow(i + 8).GetCell(0).CellStyle = cellStyle_2_8;
                            Report_sheet.GetRow(i + 8).CreateCell(1).CellStyle = cellStyle_2_8;
                            Report_sheet.GetRow(i + 8).CreateCell(2).CellStyle = cellStyle_2_8;
                            Report_sheet.GetRow(i + 8).CreateCell(3).CellStyle = cellStyle_2_8;
                            Report_sheet.GetRow(i + 8).CreateCell(4).CellStyle = cellStyle_2_8;
                            Report_sheet.GetRow(i + 8).CreateCell(5).CellStyle = cellStyle_2_8;
                            Report_sheet.GetRow(i + 8).CreateCell(6).CellStyle = cellStyle_2_8;
                        }
                        else if (CheckList[i].sSubItemName != null && CheckList[i].sSubValue != null)
                        {
                            Report_sheet.GetRow(i + 8).CreateCell(0).SetCellValue(CheckList[i].sItemName);
                            Report_sheet.GetRow(i + 8).CreateCell(1).SetCellValue(CheckList[i].sSubItemName);
                            Report_sheet.GetRow(i + 8).GetCell(0).CellStyle = cellStyle_2_2;
                            Report_sheet.GetRow(i + 8).GetCell(1).CellStyle = cellStyle_2_2;
                            Report_sheet.SetColumnWidth(1, 256 * 15);

                            Report_sheet.GetRow(i + 8).CreateCell(2).SetCellValue(CheckList[i].sValue);
                            Report_sheet.GetRow(i + 8).GetCell(2).CellStyle = cellStyle_2_4;

                            CellRangeAddress regionCheckList = new CellRangeAddress(i + 8, i + 8, 3, 4);
                            Report_sheet.AddMergedRegion(regionCheckList);
                            Report_sheet.GetRow(i + 8).CreateCell(3).SetCellValue(CheckList[i].sSubValue);
                            Report_sheet.GetRow(i + 8).GetCell(3).CellStyle = cellStyle_2_4;
                            Report_sheet.GetRow(i + 8).CreateCell(4).CellStyle = cellStyle_2_4;

                            Report_sheet.GetRow(i + 8).CreateCell(5).SetCellValue(CheckList[i].sUnit);
                            Report_sheet.GetRow(i + 8).GetCell(5).CellStyle = cellStyle_2_5;

                            Report_sheet.GetRow(i + 8).CreateCell(6).SetCellValue(CheckList[i].sNote);
                            Report_sheet.GetRow(i + 8).GetCell(6).CellStyle = cellStyle_2_7;
                        }
                        else
                        {
                            // All other items merge the name over 0–1 and the value over 2–4, with
                            // the unit and note in columns 5 and 6.
                            CellRangeAddress region5 = new CellRangeAddress(i + 8, i + 8, 0, 1);
                            Report_sheet.AddMergedRegion(region5);
                            Report_sheet.GetRow(i + 8).CreateCell(0).SetCellValue(CheckList[i].sItemName);
                            Report_sheet.GetRow(i + 8).GetCell(0).CellStyle = cellStyle_2_2;
                            Report_sheet.GetRow(i + 8).CreateCell(1).CellStyle = cellStyle_2_2;

                            CellRangeAddress regionCheckList = new CellRangeAddress(i + 8, i + 8, 2, 4);
                            Report_sheet.AddMergedRegion(regionCheckList);
                            Report_sheet.GetRow(i + 8).CreateCell(2).SetCellValue(CheckList[i].sValue);
                            Report_sheet.GetRow(i + 8).GetCell(2).CellStyle = cellStyle_2_4;
                            Report_sheet.GetRow(i + 8).CreateCell(3).CellStyle = cellStyle_2_4;
                            Report_sheet.GetRow(i + 8).CreateCell(4).CellStyle = cellStyle_2_4;

                            Report_sheet.GetRow(i + 8).CreateCell(5).SetCellValue(CheckList[i].sUnit);
                            Report_sheet.GetRow(i + 8).GetCell(5).CellStyle = cellStyle_2_5;

                            Report_sheet.GetRow(i + 8).CreateCell(6).SetCellValue(CheckList[i].sNote);
                            Report_sheet.GetRow(i + 8).GetCell(6).CellStyle = cellStyle_2_7;
                        }
                        Report_sheet.AutoSizeColumn(i + 8);
                    }


                    //==========================================================
                    int checklist_number = 8 + CheckList.Count;

                    // Verification rows start at the first row after the checklist, 8 + the
                    // checklist count. With 10 checklist items they begin at row 18.
                    CheckList = new List<CheckList_Format>();
                    CheckList = AddVerificationItem();

                    for (int i = 0; i < CheckList.Count; i++)
                    {
                        // The row index is i + checklist_number, and checklist_number grows by one
                        // after each two-row entry so that later entries move down.
                        Report_sheet.CreateRow(i + checklist_number);

                        // The list title becomes a rose bar across columns 0 to 13.
                        if (CheckList[i].sItemName == "Verification Items List")
                        {
                            CellRangeAddress region9 = new CellRangeAddress(i + checklist_number, i + checklist_number, 0, 13);
                            Report_sheet.AddMergedRegion(region9);
                            Report_sheet.GetRow(i + checklist_number).CreateCell(0).SetCellValue(CheckList[i].sItemName);
                            Report_sheet.GetRow(i + checklist_number).GetCell(0).CellStyle = cellStyle_2_8;
                            Report_sheet.GetRow(i + checklist_number).CreateCell(1).CellStyle = cellStyle_2_8;
                            Report_sheet.GetRow(i + checklist_number).CreateCell(2).CellStyle = cellStyle_2_8;
                            Report_sheet.GetRow(i + checklist_number).CreateCell(3).CellStyle = cellStyle_2_8;
                            Report_sheet.GetRow(i + checklist_number).CreateCell(4).CellStyle = cellStyle_2_8;
                            Report_sheet.GetRow(i + checklist_number).CreateCell(5).CellStyle = cellStyle_2_8;
                            Report_sheet.GetRow(i + checklist_number).CreateCell(6).CellStyle = cellStyle_2_8;
                            Report_sheet.GetRow(i + checklist_number).CreateCell(7).CellStyle = cellStyle_2_8;
                            Report_sheet.GetRow(i + checklist_number).CreateCell(8).CellStyle = cellStyle_2_8;
                            Report_sheet.GetRow(i + checklist_number).CreateCell(9).CellStyle = cellStyle_2_8;
                            Report_sheet.GetRow(i + checklist_number).CreateCell(10).CellStyle = cellStyle_2_8;
                            Report_sheet.GetRow(i + checklist_number).CreateCell(11).CellStyle = cellStyle_2_8;
                            Report_sheet.GetRow(i + checklist_number).CreateCell(12).CellStyle = cellStyle_2_8;
                            Report_sheet.GetRow(i + checklist_number).CreateCell(13).CellStyle = cellStyle_2_8;
                        }
                        else if (CheckList[i].sItemName == "Item")
                        {
                            // The row whose name is Item acts as the column header for the
                            // verification table: the value, unit, then border
                            // max/average/min/pass rate, non-border max/average/min/pass rate,
                            // result and note.
                            CellRangeAddress region14 = new CellRangeAddress(i + checklist_number, i + checklist_number, 0, 1);
                            Report_sheet.AddMergedRegion(region14);
                            Report_sheet.GetRow(i + checklist_number).CreateCell(0).SetCellValue(CheckList[i].sItemName);
                            Report_sheet.GetRow(i + checklist_number).GetCell(0).CellStyle = cellStyle_2_1;
                            Report_sheet.GetRow(i + checklist_number).CreateCell(1).CellStyle = cellStyle_2_1;

                            Report_sheet.GetRow(i + checklist_number).CreateCell(2).SetCellValue(CheckList[i].sValue);
                            Report_sheet.GetRow(i + checklist_number).GetCell(2).CellStyle = cellStyle_2_1;

                            Report_sheet.GetRow(i + checklist_number).CreateCell(3).SetCellValue(CheckList[i].sUnit);
                            Report_sheet.GetRow(i + checklist_number).GetCell(3).CellStyle = cellStyle_2_1;

                            Report_sheet.GetRow(i + checklist_number).CreateCell(4).SetCellValue(CheckList[i].sBorderMax);
                            Report_sheet.GetRow(i + checklist_number).GetCell(4).CellStyle = cellStyle_2_1;
                            Report_sheet.SetColumnWidth(4, 256 * 10);

                            Report_sheet.GetRow(i + checklist_number).CreateCell(5).SetCellValue(CheckList[i].sBorderAverage);
                            Report_sheet.GetRow(i + checklist_number).GetCell(5).CellStyle = cellStyle_2_1;
                            Report_sheet.SetColumnWidth(5, 256 * 15);

                            Report_sheet.GetRow(i + checklist_number).CreateCell(6).SetCellValue(CheckList[i].sBorderMin);
                            Report_sheet.GetRow(i + checklist_number).GetCell(6).CellStyle = cellStyle_2_1;
                            Report_sheet.SetColumnWidth(6, 256 * 10);

                            Report_sheet.GetRow(i + checklist_number).CreateCell(7).SetCellValue(CheckList[i].sBorderPassRate);
                            Report_sheet.GetRow(i + checklist_number).GetCell(7).CellStyle = cellStyle_2_1;
                            Report_sheet.SetColumnWidth(7, 256 * 20);

                            Report_sheet.GetRow(i + checklist_number).CreateCell(8).SetCellValue(CheckList[i].sNonBorderMax);
                            Report_sheet.GetRow(i + checklist_number).GetCell(8).CellStyle = cellStyle_2_1;
                            Report_sheet.SetColumnWidth(8, 256 * 15);

                            Report_sheet.GetRow(i + checklist_number).CreateCell(9).SetCellValue(CheckList[i].sNonBorderAverage);
                            Report_sheet.GetRow(i + checklist_number).GetCell(9).CellStyle = cellStyle_2_1;
                            Report_sheet.SetColumnWidth(9, 256 * 20);

                            Report_sheet.GetRow(i + checklist_number).CreateCell(10).SetCellValue(CheckList[i].sNonBorderMin);
                            Report_sheet.GetRow(i + checklist_number).GetCell(10).CellStyle = cellStyle_2_1;
                            Report_sheet.SetColumnWidth(10, 256 * 15);

                            Report_sheet.GetRow(i + checklist_number).CreateCell(11).SetCellValue(CheckList[i].sNonBorderPassRate);
                            Report_sheet.GetRow(i + checklist_number).GetCell(11).CellStyle = cellStyle_2_1;
                            Report_sheet.SetColumnWidth(11, 256 * 20);

                            Report_sheet.GetRow(i + checklist_number).CreateCell(12).SetCellValue(CheckList[i].sResult);
                            Report_sheet.GetRow(i + checklist_number).GetCell(12).CellStyle = cellStyle_2_1;

                            Report_sheet.GetRow(i + checklist_number).CreateCell(13).SetCellValue(CheckList[i].sNote);
                            Report_sheet.GetRow(i + checklist_number).GetCell(13).CellStyle = cellStyle_2_1;
                            Report_sheet.SetColumnWidth(11, 256 * 25);
                        }
                        else
                        {
                            // Every other verification entry takes two rows. The first row holds
                            // sValue and the second holds sSubValue. Columns 0 and 4 to 13 are
                            // merged over both rows, while columns 1 to 3 hold separate values on
                            // each row.
                            CellRangeAddress region15 = new CellRangeAddress(i + checklist_number, i + checklist_number + 1, 0, 0);
                            Report_sheet.AddMergedRegion(region15);
                            Report_sheet.GetRow(i + checklist_number).CreateCell(0).SetCellValue(CheckList[i].sItemName);
                            Report_sheet.GetRow(i + checklist_number).GetCell(0).CellStyle = cellStyle_2_3;
                            // The second row is created here, before its cells are set through
                            // GetRow below.
                            Report_sheet.CreateRow(i + checklist_number + 1).CreateCell(0).CellStyle = cellStyle_2_3;

                            Report_sheet.GetRow(i + checklist_number).CreateCell(1).SetCellValue(CheckList[i].sSubItemName);
                            Report_sheet.GetRow(i + checklist_number).GetCell(1).CellStyle = cellStyle_2_2;
                            Report_sheet.GetRow(i + checklist_number + 1).CreateCell(1).SetCellValue(CheckList[i].sSubItemName_2);
                            Report_sheet.GetRow(i + checklist_number + 1).GetCell(1).CellStyle = cellStyle_2_2;

                            Report_sheet.GetRow(i + checklist_number).CreateCell(2).SetCellValue(CheckList[i].sValue);
                            Report_sheet.GetRow(i + checklist_number).GetCell(2).CellStyle = cellStyle_2_4;

                            Report_sheet.GetRow(i + checklist_number + 1).CreateCell(2).SetCellValue(CheckList[i].sSubValue);
                            Report_sheet.GetRow(i + checklist_number + 1).GetCell(2).CellStyle = cellStyle_2_4;

                            Report_sheet.GetRow(i + checklist_number).CreateCell(3).SetCellValue(CheckList[i].sUnit);
                            Report_sheet.GetRow(i + checklist_number).GetCell(3).CellStyle = cellStyle_2_4;

                            // The unit is written on both rows because column 3 is not merged.
                            Report_sheet.GetRow(i + checklist_number + 1).CreateCell(3).SetCellValue(CheckList[i].sUnit);
                            Report_sheet.GetRow(i + checklist_number + 1).GetCell(3).CellStyle = cellStyle_2_4;

                            CellRangeAddress region15_3 = new CellRangeAddress(i + checklist_number, i + checklist_number + 1, 4, 4);
                            Report_sheet.AddMergedRegion(region15_3);
                            Report_sheet.GetRow(i + checklist_number).CreateCell(4).SetCellValue(CheckList[i].sBorderMax);
                            Report_sheet.GetRow(i + checklist_number).GetCell(4).CellStyle = cellStyle_2_6;
                            Report_sheet.GetRow(i + checklist_number + 1).CreateCell(4).CellStyle = cellStyle_2_6;

                            CellRangeAddress region15_4 = new CellRangeAddress(i + checklist_number, i + checklist_number + 1, 5, 5);
                            Report_sheet.AddMergedRegion(region15_4);
                            Report_sheet.GetRow(i + checklist_number).CreateCell(5).SetCellValue(CheckList[i].sBorderAverage);
                            Report_sheet.GetRow(i + checklist_number).GetCell(5).CellStyle = cellStyle_2_6;
                            Report_sheet.GetRow(i + checklist_number + 1).CreateCell(5).CellStyle = cellStyle_2_6;

                            CellRangeAddress region15_5 = new CellRangeAddress(i + checklist_number, i + checklist_number + 1, 6, 6);
                            Report_sheet.AddMergedRegion(region15_5);
                            Report_sheet.GetRow(i + checklist_number).CreateCell(6).SetCellValue(CheckList[i].sBorderMin);
                            Report_sheet.GetRow(i + checklist_number).GetCell(6).CellStyle = cellStyle_2_6;
                            Report_sheet.GetRow(i + checklist_number + 1).CreateCell(6).CellStyle = cellStyle_2_6;

                            CellRangeAddress region15_6 = new CellRangeAddress(i + checklist_number, i + checklist_number + 1, 7, 7);
                            Report_sheet.AddMergedRegion(region15_6);
                            Report_sheet.GetRow(i + checklist_number).CreateCell(7).SetCellValue(CheckList[i].sBorderPassRate);
                            Report_sheet.GetRow(i + checklist_number).GetCell(7).CellStyle = cellStyle_2_6;
                            Report_sheet.GetRow(i + checklist_number + 1).CreateCell(7).CellStyle = cellStyle_2_6;

                            CellRangeAddress region15_7 = new CellRangeAddress(i + checklist_number, i + checklist_number + 1, 8, 8);
                            Report_sheet.AddMergedRegion(region15_7);
                            Report_sheet.GetRow(i + checklist_number).CreateCell(8).SetCellValue(CheckList[i].sNonBorderMax);
                            Report_sheet.GetRow(i + checklist_number).GetCell(8).CellStyle = cellStyle_2_6;
                            Report_sheet.GetRow(i + checklist_number + 1).CreateCell(8).CellStyle = cellStyle_2_6;

                            CellRangeAddress region15_8 = new CellRangeAddress(i + checklist_number, i + checklist_number + 1, 9, 9);
                            Report_sheet.AddMergedRegion(region15_8);
                            Report_sheet.GetRow(i + checklist_number).CreateCell(9).SetCellValue(CheckList[i].sNonBorderAverage);
                            Report_sheet.GetRow(i + checklist_number).GetCell(9).CellStyle = cellStyle_2_6;
                            Report_sheet.GetRow(i + checklist_number + 1).CreateCell(9).CellStyle = cellStyle_2_6;

                            CellRangeAddress region15_9 = new CellRangeAddress(i + checklist_number, i + checklist_number + 1, 10, 10);
                            Report_sheet.AddMergedRegion(region15_9);
                            Report_sheet.GetRow(i + checklist_number).CreateCell(10).SetCellValue(CheckList[i].sNonBorderMin);
                            Report_sheet.GetRow(i + checklist_number).GetCell(10).CellStyle = cellStyle_2_6;
                            Report_sheet.GetRow(i + checklist_number + 1).CreateCell(10).CellStyle = cellStyle_2_6;

                            CellRangeAddress region15_10 = new CellRangeAddress(i + checklist_number, i + checklist_number + 1, 11, 11);
                            Report_sheet.AddMergedRegion(region15_10);
                            Report_sheet.GetRow(i + checklist_number).CreateCell(11).SetCellValue(CheckList[i].sNonBorderPassRate);
                            Report_sheet.GetRow(i + checklist_number).GetCell(11).CellStyle = cellStyle_2_6;
                            Report_sheet.GetRow(i + checklist_number + 1).CreateCell(11).CellStyle = cellStyle_2_6;

                            CellRangeAddress region15_11 = new CellRangeAddress(i + checklist_number, i + checklist_number + 1, 12, 12);
                            Report_sheet.AddMergedRegion(region15_11);
                            Report_sheet.GetRow(i + checklist_number).CreateCell(12).SetCellValue(CheckList[i].sResult);
                            Report_sheet.GetRow(i + checklist_number).GetCell(12).CellStyle = cellStyle_2_6;
                            Report_sheet.GetRow(i + checklist_number + 1).CreateCell(12).CellStyle = cellStyle_2_6;

                            CellRangeAddress region15_12 = new CellRangeAddress(i + checklist_number, i + checklist_number + 1, 13, 13);
                            Report_sheet.AddMergedRegion(region15_12);

                            // Excel caps a cell at 32,767 characters. Notes longer than 30,000 are
                            // replaced by the text Out Of Range.
                            if (CheckList[i].sNote.Length <= 30000)
                            {
                                Report_sheet.GetRow(i + checklist_number).CreateCell(13).SetCellValue(CheckList[i].sNote);
                            }
                            else
                            {
                                Report_sheet.GetRow(i + checklist_number).CreateCell(13).SetCellValue("Out Of Range");
                            }

                            Report_sheet.GetRow(i + checklist_number).GetCell(13).CellStyle = cellStyle_2_6;
                            Report_sheet.GetRow(i + checklist_number + 1).CreateCell(13).CellStyle = cellStyle_2_6;
                            // Makes room for the extra row. For example, with checklist_number at
                            // 18: i = 0 (title) uses row 18, i = 1 (header) uses row 19, i = 2
                            // uses rows 20–21 and moves checklist_number to 19, so i = 3 starts at
                            // row 22.
                            checklist_number++;
                        }
                        Report_sheet.AutoSizeColumn(i + checklist_number);
                    }

                    // The scale and offset sheet is added only when scale calculation is turned on
                    // in the settings.
                    if (m_Panel_LocalVar.PanelTestTool_Var.SettingVar.isCalculateScale == true)
                    {
                        ISheet sheet1 = workbook.CreateSheet("Record Scale & Offset");
                        // Row 0 is the header of the X scale table. Each scale record then fills
                        // one row with its axis, scale value and max-minus-min offset, written as
                        // strings.
                        var Line = sheet1.CreateRow(0);
                        Line.CreateCell(0).SetCellValue("X");
                        Line.GetCell(0).CellStyle = cellStyle_2_2;
                        Line.CreateCell(1).SetCellValue("NEW_LCM_MIDDLE_SCALE");
                        Line.GetCell(1).CellStyle = cellStyle_2_2;
                        Line.CreateCell(2).SetCellValue("Max - Min");
                        Line.GetCell(2).CellStyle = cellStyle_2_2;

                        int k = 1;

                        // X scale records fill rows 1 onward. k ends at the first free row after
                        // them.
                        foreach (MultiPanelTest_VAR.ScaleElement d in m_Panel_LocalVar.VarPanelTest_Multi.ListAllScaleRecordX)
                        {
                            Line = sheet1.CreateRow(k);
                            Line.CreateCell(0).SetCellValue("X");
                            Line.CreateCell(1).SetCellValue(d.iScaleValue.ToString());
                            Line.CreateCell(2).SetCellValue(d.dOffsetMaxMinusMin.ToString());
                            k++;
                        }

                        // The Y scale header follows the X rows directly, with no blank row
                        // between them.
                        Line = sheet1.CreateRow(k);
                        Line.CreateCell(0).SetCellValue("Y");
                        Line.GetCell(0).CellStyle = cellStyle_2_2;
                        Line.CreateCell(1).SetCellValue("NEW_LCM_MIDDLE_SCALE");
                        Line.GetCell(1).CellStyle = cellStyle_2_2;
                        Line.CreateCell(2).SetCellValue("Max - Min");
                        Line.GetCell(2).CellStyle = cellStyle_2_2;
                        k++;

                        foreach (MultiPanelTest_VAR.ScaleElement d in m_Panel_LocalVar.VarPanelTest_Multi.ListAllScaleRecordY)
                        {
                            Line = sheet1.CreateRow(k);
                            Line.CreateCell(0).SetCellValue("Y");
                            Line.CreateCell(1).SetCellValue(d.iScaleValue.ToString());
                            Line.CreateCell(2).SetCellValue(d.dOffsetMaxMinusMin.ToString());
                            k++;
                        }

                        // RowNo = k + 1 leaves one blank row before the offset tables. For
                        // example, 2 X and 3 Y scale records fill rows 0 to 6, k is 7, and the X
                        // offset header goes in row 8.
                        var RowNo = k + 1;
                        Line = sheet1.CreateRow(RowNo);
                        Line.CreateCell(0).SetCellValue("X");
                        Line.GetCell(0).CellStyle = cellStyle_2_2;
                        Line.CreateCell(1).SetCellValue("NEW_OFFSET");
                        Line.GetCell(1).CellStyle = cellStyle_2_2;
                        Line.CreateCell(2).SetCellValue("AVERAGE");
                        Line.GetCell(2).CellStyle = cellStyle_2_2;
                        foreach (MultiPanelTest_VAR.OffsetElement d in m_Panel_LocalVar.VarPanelTest_Multi.ListAllOffsetRecordX)
                        {
                            RowNo++;
                            Line = sheet1.CreateRow(RowNo);
                            Line.CreateCell(0).SetCellValue("X");
                            Line.CreateCell(1).SetCellValue(d.iOffset.ToString());
                            Line.CreateCell(2).SetCellValue(d.dOffsetAverage.ToString());
                        }

                        // The Y offset header comes directly after the last X offset row, again
                        // with no gap.
                        RowNo++;
                        Line = sheet1.CreateRow(RowNo);
                        Line.CreateCell(0).SetCellValue("Y");
                        Line.GetCell(0).CellStyle = cellStyle_2_2;
                        Line.CreateCell(1).SetCellValue("NEW_OFFSET");
                        Line.GetCell(1).CellStyle = cellStyle_2_2;
                        Line.CreateCell(2).SetCellValue("AVERAGE");
                        Line.GetCell(2).CellStyle = cellStyle_2_2;
                        foreach (MultiPanelTest_VAR.OffsetElement d in m_Panel_LocalVar.VarPanelTest_Multi.ListAllOffsetRecordY)
                        {
                            RowNo++;
                            Line = sheet1.CreateRow(RowNo);
                            Line.CreateCell(0).SetCellValue("Y");
                            Line.CreateCell(1).SetCellValue(d.iOffset.ToString());
                            Line.CreateCell(2).SetCellValue(d.dOffsetAverage.ToString());
                        }
                    }

                    // Nothing but the empty file exists on disk until Write runs. Everything above
                    // is built in memory and saved here in a single step.
                    workbook.Write(file);
                    workbook.Close();

                    // Drops the references once the workbook is saved. CheckList at this point
                    // holds the verification items.
                    workbook = null;
                    Report_sheet = null;
                    CheckList.Clear();
                    CheckList = null;
                }

                finally
                {
                    // file is always assigned before the try block is entered, so this check
                    // always finds it set and disposes the stream on both success and failure.
                    if (file != null)
                    {
                        file.Dispose();
                    }
                }
            }
        }
        #endregion
        #endregion
    }
}
