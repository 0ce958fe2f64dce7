/*
 * Writes the multi-test log to CSV files and builds the row lists for a report covering the panel,
 * its verification results and its test conditions. The two CSV writers name their files the same
 * way: project name, a tag, an optional key, then the start time. Both append to a file under
 * sPath + sFolderName. WriteRawData_Csv turns fixed byte ranges of each log entry into 16-bit
 * numbers, while WriteOriginalRawData_Csv writes every byte as hex. The three list builders read
 * the same shared state (m_Panel_LocalVar, panel size, resolution and limits) and each returns a
 * new list. AddTestConditionItem needs TotalLog to hold at least one entry.
 */
using System.IO;
using System.Text;
using System.Reflection;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Drawing;
using Microsoft.Win32;
using System.Windows.Forms;

using CommonExt;


namespace FuncMethodCmd
{
    public partial class PanelTestTool
    {
        /// <summary>
        /// Write raw data using csv. 
        /// </summary>
        /// <param name="sKey"></param>
        private void WriteRawData_Csv(string sKey = "")
        {
            // All rows are built in memory first and then written in one pass, so nothing reaches
            // the file until every log entry has been formatted.
            List<string> RawData = new List<string>();
            string tmp = string.Empty;
            string sPanelData = string.Empty;

            // An empty key leaves out the key segment. For project "P" and key "K" the name is
            // "P_RawData_K_" plus the start time as yyyy_MM_dd_HH_mm_ss plus "_Log.csv". Without a
            // key it is "P_RawData_" plus the time plus "_Log.csv".
            if (sKey == "")
            {
                sPanelData = sProjectName + "_RawData_" + m_Panel_LocalVar.PanelTestTool_Var.StartTime.ToString("yyyy_MM_dd_HH_mm_ss") + "_Log.csv";
            }
            else
            {
                sPanelData = sProjectName + "_RawData_" + sKey + "_" + m_Panel_LocalVar.PanelTestTool_Var.StartTime.ToString("yyyy_MM_dd_HH_mm_ss") + "_Log.csv";
            }

            // Each TotalLog entry becomes one CSV line, and the first column is its 1-based
            // position in the list.
            for (int i = 0; i < m_Panel_LocalVar.VarPanelTest_Multi.TotalLog.Count; i++)
            {
                tmp = string.Empty;

                tmp += (i + 1).ToString();

                // Each row is split into four blocks: a single byte at 6, 17, 28 and 39, each
                // followed by ten bytes read as five 16-bit words (7–16, 18–27, 29–38, 40–49).
                // Bytes 0–5 and 50 onward fall through to the hex case at the end.
                for (int j = 0; j < m_Panel_LocalVar.VarPanelTest_Multi.TotalLog[i].RawData.Length; j++)
                {
                    //Header
                    if (j == 6 || j == 17 || j == 28 || j == 39)
                    {
                        // These four single bytes are written in decimal rather than hex and are
                        // never paired with a neighbour.
                        tmp = tmp + "," + m_Panel_LocalVar.VarPanelTest_Multi.TotalLog[i].RawData[j].ToString();
                        continue;
                    }

                    //word value.
                    if (j >= 7 && j <= 15)
                    {
                        // The word is little-endian: the byte at j is the low half and the byte at
                        // j + 1 is the high half. For example, RawData[7] = 0x34 and RawData[8] =
                        // 0x12 give 0x1234, which is written as 4660.
                        int value = (m_Panel_LocalVar.VarPanelTest_Multi.TotalLog[i].RawData[j + 1] << 8) | m_Panel_LocalVar.VarPanelTest_Multi.TotalLog[i].RawData[j];
                        tmp = tmp + "," + value.ToString();
                        // Skipping the high byte here, plus the loop's own increment, means each
                        // word starts at an odd index in this block (7, 9, 11, 13, 15). The start
                        // at 15 uses up byte 16, so the next pass lands on the single byte at 17.
                        j++;
                        continue;
                    }

                    // The second block works the same way: words start at 18, 20, 22, 24 and 26,
                    // and the last one uses up byte 27 before the single byte at 28.
                    if (j >= 18 && j <= 26)
                    {
                        int value = (m_Panel_LocalVar.VarPanelTest_Multi.TotalLog[i].RawData[j + 1] << 8) | m_Panel_LocalVar.VarPanelTest_Multi.TotalLog[i].RawData[j];
                        tmp = tmp + "," + value.ToString();
                        j++;
                        continue;
                    }

                    // The third block has words starting at 29 through 37, and the last one uses
                    // up byte 38 before the single byte at 39.
                    if (j >= 29 && j <= 37)
                    {
                        int value = (m_Panel_LocalVar.VarPanelTest_Multi.TotalLog[i].RawData[j + 1] << 8) | m_Panel_LocalVar.VarPanelTest_Multi.TotalLog[i].RawData[j];
                        tmp = tmp + "," + value.ToString();
                        j++;
                        continue;
                    }

                    // The fourth block has words starting at 40 through 48, and the last one uses
                    // up byte 49. Every index after that is written as hex.
                    if (j >= 40 && j <= 48)
                    {
                        int value = (m_Panel_LocalVar.VarPanelTest_Multi.TotalLog[i].RawData[j + 1] << 8) | m_Panel_LocalVar.VarPanelTest_Multi.TotalLog[i].RawData[j];
                        tmp = tmp + "," + value.ToString();
                        j++;
                        continue;
                    }

                    // Any byte outside the single-byte and word positions is written as uppercase
                    // hex padded to at least two digits, so 10 becomes "0A" and 255 becomes "FF".
                    tmp = tmp + "," + m_Panel_LocalVar.VarPanelTest_Multi.TotalLog[i].RawData[j].ToString("X").PadLeft(2, '0');
                }

                RawData.Add(tmp);
            }

            // The second constructor argument opens the file in append mode. Calling this again
            // with the same key and the same StartTime adds rows to the existing file instead of
            // replacing it. The path is plain string concatenation, so sPath must already end with
            // a separator for sFolderName to become a subfolder.
            StreamWriter sw = new StreamWriter(sPath + sFolderName + "\\" + sPanelData, true, Encoding.Default);

            foreach (var vData in RawData)
            {
                sw.WriteLine(vData);
            }

            // Closing the writer flushes its buffered lines to disk. Lines written before an
            // exception would stay only in the buffer until then.
            sw.Close();

            RawData.Clear();
        }

        /// <summary>
        /// Write original raw data using csv.
        /// </summary>
        /// <param name="sKey"></param>
        private void WriteOriginalRawData_Csv(string sKey)
        {
            // Uses the same naming as WriteRawData_Csv but with the "_Original_RawData_" tag, so
            // the two files never share a name. sKey has no default value here, so a caller must
            // pass "" to get a name without a key.
            List<string> RawData = new List<string>();
            string tmp = string.Empty;
            string sPanelData = string.Empty;

            if (sKey == "")
            {
                sPanelData = sProjectName + "_Original_RawData_" + m_Panel_LocalVar.PanelTestTool_Var.StartTime.ToString("yyyy_MM_dd_HH_mm_ss") + "_Log.csv";
            }
            else
            {
                sPanelData = sProjectName + "_Original_RawData_" + sKey + "_" + m_Panel_LocalVar.PanelTestTool_Var.StartTime.ToString("yyyy_MM_dd_HH_mm_ss") + "_Log.csv";
            }

            //log內部資料
            for (int i = 0; i < m_Panel_LocalVar.VarPanelTest_Multi.TotalLog.Count; i++)
            {
                tmp = string.Empty;

                tmp += (i + 1).ToString();

                // No bytes are decoded or paired here. Every byte becomes one hex column, so a row
                // in this file has one data column per byte, while the decoded file has one column
                // per word in the word ranges.
                for (int j = 0; j < m_Panel_LocalVar.VarPanelTest_Multi.TotalLog[i].RawData.Length; j++)
                {
                    tmp = tmp + "," + m_Panel_LocalVar.VarPanelTest_Multi.TotalLog[i].RawData[j].ToString("X").PadLeft(2, '0');
                }

                RawData.Add(tmp);
            }

            StreamWriter sw = new StreamWriter(sPath + sFolderName + "\\" + sPanelData, true, Encoding.Default);

            foreach (var vData in RawData)
            {
                sw.WriteLine(vData);
            }

            // Flush is called before Close, and Close would also flush. Either way, every queued
            // line is written before the file is released.
            sw.Flush();
            sw.Close();

            RawData.Clear();
        }

        /// <summary>
        /// Add data into CheckList_Format.
        /// </summary>
        /// <returns></returns>
        private List<CheckList_Format> AddCheckListData()
        {
            // The report rows come out in exactly the order of the Add calls below. Each call to
            // this method builds a new list, so callers can change the result without affecting
            // later calls.
            List<CheckList_Format> ListCheckList = new List<CheckList_Format>();

            ListCheckList.Add(
                new CheckList_Format()
                {
                    sItemName = "Report Date",
                    sValue = m_Panel_LocalVar.PanelTestTool_Var.StartTime.ToString("yyyy_MM_dd_HH_mm_ss"),
                    sUnit = string.Empty,
                    sNote = string.Empty
                }
                );

            // This row has a name but no value, unit or note. Rows like it ("General",
            // "Dimensions", "Electrical", "Power consumption") only label the rows that follow
            // them.
            ListCheckList.Add(
                new CheckList_Format()
                {
                    sItemName = "General",
                    sValue = string.Empty,
                    sUnit = string.Empty,
                    sNote = string.Empty
                }
                );

            ListCheckList.Add(
                new CheckList_Format()
                {
                    sItemName = "Project Name",
                    sValue = sProjectName,
                    sUnit = string.Empty,
                    sNote = string.Empty
                }
                );

            ListCheckList.Add(
                new CheckList_Format()
                {
                    sItemName = "Touch sensor structure",
                    sValue = m_Panel_LocalVar.PanelTestTool_Var.sTouchSensorStructure,
                    sUnit = string.Empty,
                    sNote = string.Empty
                }
                );

            ListCheckList.Add(
                new CheckList_Format()
                {
                    sItemName = "Cover lens material",
                    sValue = m_Panel_LocalVar.PanelTestTool_Var.sCoverLensMaterial,
                    sUnit = string.Empty,
                    sNote = string.Empty
                }
                );

            ListCheckList.Add(
                new CheckList_Format()
                {
                    sItemName = "Module manufacturer",
                    sValue = m_Panel_LocalVar.PanelTestTool_Var.sModuleManufacture,
                    sUnit = string.Empty,
                    sNote = string.Empty
                }
                );

            ListCheckList.Add(
                new CheckList_Format()
                {
                    sItemName = "Dimensions",
                    sValue = string.Empty,
                    sUnit = string.Empty,
                    sNote = string.Empty
                }
                );

            // Rows with two values put the first in sValue and the second in sSubValue, and
            // sSubItemName says which is which. Here width goes in sValue and height in sSubValue,
            // both in millimetres.
            ListCheckList.Add(
                new CheckList_Format()
                {
                    sItemName = "TP active area size",
                    sSubItemName = "width x height",
                    sValue = dPanelWidth.ToString(),
                    sSubValue = dPanelHeight.ToString(),
                    sUnit = "mm",
                    sNote = string.Empty
                }
                );

            // The sensor line counts are copied as stored strings, X into sValue and Y into
            // sSubValue, with no parsing or checking.
            ListCheckList.Add(
                new CheckList_Format()
                {
                    sItemName = "Number of sensor lines",
                    sSubItemName = "X & Y",
                    sValue = m_Panel_LocalVar.PanelTestTool_Var.sSensorLineX,
                    sSubValue = m_Panel_LocalVar.PanelTestTool_Var.sSensorLineY,
                    sUnit = string.Empty,
                    sNote = string.Empty
                }
                );

            // The Pen Load row is added only when the pen-load option is set and the machine is
            // AutoLinearitymechine. On any other machine the row is left out and every later row
            // moves up one place.
            if (m_Panel_LocalVar.PanelTestTool_Var.bPenTestLoad && MachineName == CommonExt.Machine.AutoLinearitymechine)
            {
                ListCheckList.Add(
                    new CheckList_Format()
                    {
                        sItemName = "Pen Load",
                        sValue = m_Panel_LocalVar.PanelTestTool_Var.sPenLoad,
                        sUnit = "g",
                        sNote = string.Empty
                    }
                    );
            }

            ListCheckList.Add(
                new CheckList_Format()
                {
                    sItemName = "Electrical",
                    sValue = string.Empty,
                    sUnit = string.Empty,
                    sNote = string.Empty
                }
                );

            ListCheckList.Add(
                new CheckList_Format()
                {
                    sItemName = "Interface",
                    sValue = m_Panel_LocalVar.PanelTestTool_Var.sInterface,
                    sUnit = string.Empty,
                    sNote = string.Empty
                }
                );

            ListCheckList.Add(
                new CheckList_Format()
                {
                    sItemName = "I2C Address (8 - bit)",
                    sValue = m_Panel_LocalVar.PanelTestTool_Var.sI2CAddress,
                    sUnit = string.Empty,
                    sNote = string.Empty
                }
                );

            // Report rate, power-up time and the values that follow are copied straight from the
            // shared strings. Only the unit column is fixed here.
            ListCheckList.Add(
                new CheckList_Format()
                {
                    sItemName = "Active mode report rate",
                    sValue = m_Panel_LocalVar.PanelTestTool_Var.sActiveModeReportRate,
                    sUnit = "Hz",
                    sNote = string.Empty
                }
                );
            ListCheckList.Add(
                new CheckList_Format()
                {
                    sItemName = "Powerup Time",
                    sValue = m_Panel_LocalVar.PanelTestTool_Var.sPowerTime,
                    sUnit = string.Empty,
                    sNote = string.Empty
                }
                );

            ListCheckList.Add(
                new CheckList_Format()
                {
                    sItemName = "Power consumption",
                    sValue = string.Empty,
                    sUnit = string.Empty,
                    sNote = string.Empty
                }
                );

            // The three current rows (active, idle and sleep) share the "mA" unit. Each reads its
            // own field from PanelTestTool_Var.
            ListCheckList.Add(
                new CheckList_Format()
                {
                    sItemName = "Actived mode",
                    sValue = m_Panel_LocalVar.PanelTestTool_Var.sActiveModeCurrent,
                    sUnit = "mA",
                    sNote = string.Empty
                }
                );

            ListCheckList.Add(
                new CheckList_Format()
                {
                    sItemName = "Idle mode",
                    sValue = m_Panel_LocalVar.PanelTestTool_Var.sIdleModeCurrent,
                    sUnit = "mA",
                    sNote = string.Empty
                }
                );

            ListCheckList.Add(
                new CheckList_Format()
                {
                    sItemName = "Sleep mode",
                    sValue = m_Panel_LocalVar.PanelTestTool_Var.sSleepModeCurrent,
                    sUnit = "mA",
                    sNote = string.Empty
                }
                );

            // The unit depends on the machine: "pixel" for AutoLinearitymechine and "dots" for
            // anything else. The resolution numbers are the same in both cases.
            ListCheckList.Add(
                new CheckList_Format()
                {
                    sItemName = "Resolution",
                    sSubItemName = "X & Y",
                    sValue = dICResX.ToString(),
                    sSubValue = dICResY.ToString(),
                    sUnit = MachineName == CommonExt.Machine.AutoLinearitymechine ? "pixel" : "dots",
                    sNote = string.Empty
                }
                );

            ListCheckList.Add(
                new CheckList_Format()
                {
                    sItemName = "Number of touch button",
                    sValue = m_Panel_LocalVar.PanelTestTool_Var.sNumberOfTouchButton,
                    sUnit = string.Empty,
                    sNote = string.Empty
                }
                );

            ListCheckList.Add(
               new CheckList_Format()
               {
                   sItemName = "Firmware version",
                   sValue = m_Panel_LocalVar.PanelTestTool_Var.sFirmwareVersion,
                   sUnit = string.Empty,
                   sNote = string.Empty
               }
               );


            // The list always ends with the firmware version row, whether or not Pen Load was
            // added.
            return ListCheckList;
        }

        /// <summary>
        /// Add "Verification Items" data. 
        /// </summary>
        /// <returns></returns>
        private List<CheckList_Format> AddVerificationItem()
        {
            // Builds a title row, a column-header row, then one row per statistics entry. The
            // header row puts its labels in the same properties the data rows use for their
            // values, so the labels line up with the columns.
            List<CheckList_Format> ListCheckList = new List<CheckList_Format>();

            ListCheckList.Add(
                new CheckList_Format()
                {
                    sItemName = "Verification Items List",
                    sValue = string.Empty,
                    sUnit = string.Empty,
                    sNote = string.Empty,
                    sResult = string.Empty
                }
                );

            // sValue and sUnit hold the strings "Spec." and "Unit" here rather than real values,
            // because this row is the header for the rows below.
            ListCheckList.Add(
                new CheckList_Format()
                {
                    sItemName = "Item",
                    sValue = "Spec.",
                    sUnit = "Unit",

                    sBorderMax = "Border Max",
                    sBorderAverage = "Border Average",
                    sBorderMin = "Border Min",
                    sBorderPassRate = "Border Pass Rate(%)",
                    sNonBorderMax = "Non Border Max",
                    sNonBorderAverage = "Non Border Average",
                    sNonBorderMin = "Non Border Min",
                    sNonBorderPassRate = "Non Border Pass Rate(%)",

                    sResult = "Pass / NG",
                    sNote = "Note"
                }
                );

            // Each entry in ListStatisticData becomes one row with its pattern name and its border
            // and non-border statistics. The border limit (dEdgeLimit) goes in sValue and the
            // non-border limit (dCenterLimit) in sSubValue, and both are the same on every row.
            foreach (var vData in m_Panel_LocalVar.VarPanelTest_Multi.ListStatisticData)
            {
                ListCheckList.Add(
                    new CheckList_Format()
                    {
                        sItemName = vData.sPatternName,
                        sSubItemName = "Border",
                        sSubItemName_2 = "Non Border",
                        sValue = dEdgeLimit.ToString(),
                        sSubValue = dCenterLimit.ToString(),
                        sUnit = "mm",

                        sBorderMax = vData.sBorderMax,
                        sBorderAverage = vData.sBorderAverage,
                        sBorderMin = vData.sBorderMin,
                        sBorderPassRate = vData.sBorderPassRate,
                        sNonBorderMax = vData.sNonBorderMax,
                        sNonBorderAverage = vData.sNonBorderAverage,
                        sNonBorderMin = vData.sNonBorderMin,
                        sNonBorderPassRate = vData.sNonBorderPassRate,

                        sResult = vData.sTotalResult,
                        sNote = vData.sNote
                    }
                    );
            }

            // With an empty ListStatisticData, the result holds only the title and header rows.
            return ListCheckList;
        }

        /// <summary>
        /// Add test condition. 
        /// </summary>
        /// <returns></returns>
        private List<CheckList_Format> AddTestConditionItem()
        {
            // The first TotalLog entry names the pattern, so TotalLog must hold at least one
            // entry. An empty list makes the index at [0] throw ArgumentOutOfRangeException before
            // any row is returned.
            List<CheckList_Format> ListCheckList = new List<CheckList_Format>();

            ListCheckList.Add(
                new CheckList_Format()
                {
                    sItemName = "Item",
                    sSubItemName = string.Empty,
                    sValue = m_Panel_LocalVar.VarPanelTest_Multi.TotalLog[0].PatternStyle.ToString(),
                    sSubValue = string.Empty,
                    sUnit = string.Empty,
                    sNote = string.Empty,
                    sResult = string.Empty,
                }
            );

            // The Serial Number row always has an empty value. It only labels a place in the
            // report.
            ListCheckList.Add(
               new CheckList_Format()
               {
                   sItemName = "Serial Number",
                   sSubItemName = string.Empty,
                   sValue = string.Empty,
                   sSubValue = string.Empty,
                   sUnit = string.Empty,
                   sNote = string.Empty,
                   sResult = string.Empty,
               }
            );

            // The date uses the same yyyy_MM_dd_HH_mm_ss format as the CSV file names, so the
            // report's date matches the file name written for the same run.
            ListCheckList.Add(
               new CheckList_Format()
               {
                   sItemName = "Test Date",
                   sSubItemName = string.Empty,
                   sValue = m_Panel_LocalVar.PanelTestTool_Var.StartTime.ToString("yyyy_MM_dd_HH_mm_ss"),
                   sSubValue = string.Empty,
                   sUnit = string.Empty,
                   sNote = string.Empty,
                   sResult = string.Empty,
               }
            );

            ListCheckList.Add(
                new CheckList_Format()
                {
                    sItemName = "TP active area size",
                    sSubItemName = "Width x Height",
                    sValue = dPanelWidth.ToString(),
                    sSubValue = dPanelHeight.ToString(),
                    sUnit = "mm",
                    sNote = string.Empty,
                    sResult = string.Empty,
                }
                );

            // Border width goes in sValue and border height in sSubValue, matching the layout of
            // the active-area row just above.
            ListCheckList.Add(
                new CheckList_Format()
                {
                    sItemName = "Border Width",
                    sSubItemName = "Width x Height",
                    sValue = deBorderWidth.ToString(),
                    sSubValue = deBorderHeight.ToString(),
                    sUnit = "mm",
                    sNote = string.Empty,
                    sResult = string.Empty,
                }
                );

            // Both machine speeds and the holding time are copied as stored strings. Only the
            // units "mm/s" and "ms" are fixed here.
            ListCheckList.Add(
              new CheckList_Format()
              {
                  sItemName = "Machine Speed(Linearity)",
                  sSubItemName = string.Empty,
                  sValue = m_Panel_LocalVar.PanelTestTool_Var.sMachineSpeed_Linearity,
                  sSubValue = string.Empty,
                  sUnit = "mm/s",
                  sNote = string.Empty,
                  sResult = string.Empty,
              }
            );

            ListCheckList.Add(
              new CheckList_Format()
              {
                  sItemName = "Machine Speed(Dots)",
                  sSubItemName = string.Empty,
                  sValue = m_Panel_LocalVar.PanelTestTool_Var.sMachineSpeed_Dots,
                  sSubValue = string.Empty,
                  sUnit = "mm/s",
                  sNote = string.Empty,
                  sResult = string.Empty,
              }
            );

            ListCheckList.Add(
              new CheckList_Format()
              {
                  sItemName = "Holding Time",
                  sSubItemName = string.Empty,
                  sValue = m_Panel_LocalVar.PanelTestTool_Var.sHoldingTime,
                  sSubValue = string.Empty,
                  sUnit = "ms",
                  sNote = string.Empty,
                  sResult = string.Empty,
              }
            );


            // Border and non-border limits each get their own row here, but they are the same
            // dEdgeLimit and dCenterLimit values shown next to every pattern in
            // AddVerificationItem.
            ListCheckList.Add(
                new CheckList_Format()
                {
                    sItemName = "Border Spec.",
                    sSubItemName = string.Empty,
                    sValue = dEdgeLimit.ToString(),
                    sSubValue = string.Empty,
                    sUnit = "mm",
                    sNote = string.Empty,
                    sResult = string.Empty,
                }
                );

            // The note says that any area inside the border width and height is counted as Border.
            ListCheckList.Add(
                new CheckList_Format()
                {
                    sItemName = "Non Border Spec.",
                    sSubItemName = string.Empty,
                    sValue = dCenterLimit.ToString(),
                    sSubValue = string.Empty,
                    sUnit = "mm",
                    sNote = "小於Border長寬的範圍被歸類為Border",
                    sResult = string.Empty,
                }
                );

            ListCheckList.Add(
                new CheckList_Format()
                {
                    sItemName = "Test Count.",
                    sSubItemName = string.Empty,
                    sValue = m_Panel_LocalVar.PanelTestTool_Var.sTestCount,
                    sSubValue = string.Empty,
                    sUnit = string.Empty,
                    sNote = string.Empty,
                    sResult = string.Empty,
                }
                );

            // judgementCriteria is written with ToString, so the report shows whatever text that
            // value's type produces.
            ListCheckList.Add(
                new CheckList_Format()
                {
                    sItemName = "Judgment Criteria",
                    sSubItemName = string.Empty,
                    sValue = m_Panel_LocalVar.PanelTestTool_Var.judgementCriteria.ToString(),
                    sSubValue = string.Empty,
                    sUnit = string.Empty,
                    sNote = string.Empty,
                    sResult = string.Empty,
                }
                );

            ListCheckList.Add(
                new CheckList_Format()
                {
                    sItemName = "Copper Size",
                    sSubItemName = string.Empty,
                    sValue = m_Panel_LocalVar.PanelTestTool_Var.sCopperSize,
                    sSubValue = string.Empty,
                    sUnit = "mm",
                    sNote = string.Empty,
                    sResult = string.Empty,
                }
                );

            ListCheckList.Add(
                new CheckList_Format()
                {
                    sItemName = "Resolution",
                    sSubItemName = "X & Y",
                    sValue = dICResX.ToString(),
                    sSubValue = dICResY.ToString(),
                    sUnit = "dots",
                    sNote = string.Empty,
                    sResult = string.Empty,
                }
                );

            // Dots per millimetre is resolution divided by panel size on each axis. For example,
            // dICResX 4096 over dPanelWidth 256 gives 16 in sValue, and the Y ratio goes in
            // sSubValue.
            ListCheckList.Add(
                new CheckList_Format()
                {
                    sItemName = "Dots/mm",
                    sSubItemName = "Width x Height",
                    sValue = (dICResX / dPanelWidth).ToString(),
                    sSubValue = (dICResY / dPanelHeight).ToString(),
                    sUnit = "dots/mm",
                    sNote = string.Empty,
                    sResult = string.Empty,
                }
                );

            // The flag is written as "TRUE" or "FALSE" explicitly, matching Indentation_En below,
            // rather than the "True" or "False" that bool.ToString would give.
            ListCheckList.Add(
              new CheckList_Format()
              {
                  sItemName = "IDEAL_MAPPING",
                  sSubItemName = string.Empty,
                  sValue = (m_Panel_LocalVar.PanelTestTool_Var.SettingVar.isIDEALMAPPING) ? "TRUE" : "FALSE",
                  sSubValue = string.Empty,
                  sUnit = string.Empty,
                  sNote = string.Empty,
                  sResult = string.Empty,
              }
            );

            // The scale and offset rows copy the integer settings as they are, one row each, X
            // before Y.
            ListCheckList.Add(
              new CheckList_Format()
              {
                  sItemName = "Original_Scale_X",
                  sSubItemName = string.Empty,
                  sValue = m_Panel_LocalVar.PanelTestTool_Var.SettingVar.iLCM_SCALE_X.ToString(),
                  sSubValue = string.Empty,
                  sUnit = string.Empty,
                  sNote = string.Empty,
                  sResult = string.Empty,
              }
            );

            ListCheckList.Add(
              new CheckList_Format()
              {
                  sItemName = "Original_Scale_Y",
                  sSubItemName = string.Empty,
                  sValue = m_Panel_LocalVar.PanelTestTool_Var.SettingVar.iLCM_SCALE_Y.ToString(),
                  sSubValue = string.Empty,
                  sUnit = string.Empty,
                  sNote = string.Empty,
                  sResult = string.Empty,
              }
            );

            ListCheckList.Add(
              new CheckList_Format()
              {
                  sItemName = "Original_Offset_X",
                  sSubItemName = string.Empty,
                  sValue = m_Panel_LocalVar.PanelTestTool_Var.SettingVar.iOFFSET_X.ToString(),
                  sSubValue = string.Empty,
                  sUnit = string.Empty,
                  sNote = string.Empty,
                  sResult = string.Empty,
              }
            );

            ListCheckList.Add(
              new CheckList_Format()
              {
                  sItemName = "Original_Offset_Y",
                  sSubItemName = string.Empty,
                  sValue = m_Panel_LocalVar.PanelTestTool_Var.SettingVar.iOFFSET_Y.ToString(),
                  sSubValue = string.Empty,
                  sUnit = string.Empty,
                  sNote = string.Empty,
                  sResult = string.Empty,
              }
            );

            // Indentation_En starts as "FALSE" and becomes "TRUE" when the machine is
            // AutoMachineV2Linearity or bIsNewSunUpIndentation is set. Either condition on its own
            // is enough.
            string sDataE = "FALSE";
            if (MachineName == CommonExt.Machine.AutoMachineV2Linearity)
            {
                sDataE = "TRUE";
            }
            else if (bIsNewSunUpIndentation)
            {
                sDataE = "TRUE";
            }

            ListCheckList.Add(
              new CheckList_Format()
              {
                  sItemName = "Indentation_En",
                  sSubItemName = string.Empty,
                  sValue = sDataE,
                  sSubValue = string.Empty,
                  sUnit = string.Empty,
                  sNote = string.Empty,
                  sResult = string.Empty,
              }
            );


            // The result always has the same number of rows; only the values change with the
            // settings.
            return ListCheckList;
        }
	}
}
