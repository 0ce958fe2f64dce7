/*
 * Converts sensor test results handed over by native code into grid report pages, and drives the
 * UI messages shown while those tests run. Each show_*_result handler takes its item's TestStatus
 * entry from ArrTestResult, rebuilds the page names, row headers and DataTables, and copies the
 * result's unmanaged buffers into managed arrays with Marshal.Copy. It writes each node value as
 * text, with a leading "*" when the node's failure flag is set, then reports a fail count of 0 or
 * 1 from is_pass through vfTestDataGridShowResult and stores the entry back. test_progress calls
 * the short and eye pattern hooks, maps report item indexes to test items, and posts status and
 * progress-bar messages through MultiDev_SendMSG. get_edid reads the first monitor's EDID and
 * packs its manufacturer and product codes into one number; shared state lives in ArrTestResult
 * and LocalVariable.VarSenTest_Multi, including the pattern flag that both pattern hooks overwrite
 * from the spec.
 */
using System;
using System.Collections.Generic;
using System.Management;                               //WMI
using System.Windows.Forms;
using System.Data;
using System.Runtime.InteropServices;
using Microsoft.Win32;

using CommonExt;
using ThirdPartyTools;

using System.Drawing;
using System.Text.RegularExpressions;
using System.Linq;
using System.Xml.Linq;

using NPOI.OOXML;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using System.Threading.Tasks;

namespace FuncMethodCmd
{
    /// <summary>
    /// 触摸屏测试工具
    /// </summary>
    public partial class SensorTestTool
    {
        #region Open Test

        /// <summary>
        /// Builds one "Normal" page of X columns by Y rows, plus an extra "Key_1" row when key is
        /// positive, then fills it from the node buffers. Example: X=3, Y=2, key=1 gives columns
        /// X_1..X_3 and rows Y_1, Y_2, Key_1; node (x=2, y=1) reads index 2+1*3=5 and the single
        /// key reads index 6.
        /// </summary>
        private void show_open_test_result(ref CommonFlow.SensorTest.open_test_result result, IntPtr data)
        {
            int X = result.X;
            int Y = result.Y;
            int key = result.key;

            // Only the report fields are replaced below; fields not touched here, such as SPEC,
            // keep what the entry already held until it is assigned back at the end.
            MultiSenTest_VAR.TestStatus testResult = ArrTestResult[TestItemNameDefine.IC_Open];
            testResult.IsReportNull = Enumerable.Repeat(true, 1).ToList();
            testResult.ReportPageName = new List<string> { "Normal" }.ToArray();

            testResult.IsReportNull[0] = false;
            testResult.RowHeaderName = new string[1][];
            // The header array gets one slot more than Y when keys exist, so the Key_1 row has a
            // name; its length must match the row count built in the loop below.
            testResult.RowHeaderName[0] = new string[(key > 0) ? (Y + 1) : Y];
            testResult.DT_ReportArr = new DataTable[1];
            testResult.DT_ReportArr[0] = new DataTable();

            for (int x = 0; x < X; x++)
            {
                testResult.DT_ReportArr[0].Columns.Add(String.Format("X_{0}", x + 1), typeof(string));
            }

            for (int y = 0; y < ((key > 0) ? (Y + 1) : Y); y++)
            {
                DataRow ROW_INI = testResult.DT_ReportArr[0].NewRow();
                // Blank strings replace the DBNull defaults, so cells that are never filled, such
                // as key-row columns past the key count, show empty.
                for (int e = 0; e < ROW_INI.ItemArray.Length; e++)
                    ROW_INI[e] = "";

                testResult.DT_ReportArr[0].Rows.Add(ROW_INI);
                if (y < Y)
                    testResult.RowHeaderName[0][y] = String.Format("Y_{0}", y + 1);
                else
                    testResult.RowHeaderName[0][y] = String.Format("Key_1");
            }


            // Both buffers are copied at full BUFFER_LEN, so the native pointers must cover that
            // many elements; only the first X*Y+key entries are read.
            Int32[] frame_raw = new Int32[CommonFlow.SensorTest.BUFFER_LEN];
            byte[] node_failed = new byte[CommonFlow.SensorTest.BUFFER_LEN];

            Marshal.Copy(result.frame_raw, frame_raw, 0, frame_raw.Length);
            Marshal.Copy(result.node_failed, node_failed, 0, node_failed.Length);

            for (int y = 0; y < Y; y++)
            {
                for (int x = 0; x < X; x++)
                {
                    // Nodes are stored row-major, each row of X values following the previous one.
                    int addr = x + (y * X);

                    // Any non-zero flag marks a failure here, while the P2P and uniformity
                    // handlers star a cell only when the flag equals exactly 1.
                    bool isFail = (node_failed[addr] == 0) ? false : true;
                    int value = frame_raw[addr];

                    if (isFail)
                    {
                        testResult.DT_ReportArr[0].Rows[y][x] = String.Format("*{0}", value);
                        testResult.iFailCnts += 1;
                    }
                    else
                        testResult.DT_ReportArr[0].Rows[y][x] = String.Format("{0}", value);
                }
            }

            for (int key_i = 0; key_i < key; key_i++)
            {
                // Key values follow the X*Y grid nodes in the same buffers and go into row Y, one
                // column per key, starting at X_1.
                int addr = key_i + (X * Y);
                bool isFail = (node_failed[addr] == 0) ? false : true;
                int value = frame_raw[addr];

                if (isFail)
                {
                    testResult.DT_ReportArr[0].Rows[Y][key_i] = String.Format("*{0}", value);
                    testResult.iFailCnts += 1;
                }
                else
                    testResult.DT_ReportArr[0].Rows[Y][key_i] = String.Format("{0}", value);
            }

            // The count passed to the grid and stored on the entry is set from is_pass alone: 0
            // when passed, 1 otherwise.
            testResult.iFailCnts = (result.is_pass) ? 0 : 1;
            vfTestDataGridShowResult(FunType.MultiTest, TestItemNameDefine.IC_Open, testResult.iFailCnts, true, "");
            ArrTestResult[TestItemNameDefine.IC_Open] = testResult;
        }

        #endregion

        /// <summary>
        /// 微开路显示结果
        /// </summary>
        /// <param name="result"></param>
        private void show_mopen_test_result(ref CommonFlow.SensorTest.mopen_test_result result, IntPtr data)
        {
            int X = result.X;
            int Y = result.Y;

            MultiSenTest_VAR.TestStatus testResult = ArrTestResult[TestItemNameDefine.MicroOpen];
            // One page per MicroOpen_TestItems value; only pages 0 and 1 are filled below, and any
            // further pages stay as empty tables.
            var list = EnumTool.EnumToList<MicroOpen_TestItems>();

            testResult.ReportPageName = list.Select(x => x.ToString()).ToArray();

            testResult.iResultCnts = testResult.ReportPageName.Length;
            testResult.RowHeaderName = new string[testResult.iResultCnts][];
            testResult.DT_ReportArr = new DataTable[testResult.iResultCnts];

            for (int idx = 0; idx < testResult.iResultCnts; idx++)
            {
                testResult.DT_ReportArr[idx] = new DataTable();
            }

            testResult.IsReportNull = Enumerable.Repeat(false, testResult.iResultCnts).ToList();


            //Rx
            //参数存在才显示该页，否则不显示
            bool bExist_para;
            // The bExist_para value from GetSpecData for "Rx_En" decides page 0's visibility;
            // false sets IsReportNull so the page is hidden.
            string hostkey = String.Format("{0}_En", MicroOpen_TestItems.Rx.ToString());
            GetSpecData(testResult.SPEC, hostkey, out bExist_para);
            testResult.IsReportNull[0] = bExist_para ? false : true;

            // The Rx page has X-1 columns and Y rows; with X=5 the columns are D_1..D_4.
            for (int x = 0; x < X - 1; x++)
            {
                testResult.DT_ReportArr[0].Columns.Add(String.Format("D_{0}", x + 1), typeof(string));
            }

            testResult.RowHeaderName[0] = new string[Y];
            for (int y = 0; y < Y; y++)
            {
                DataRow ROW_INI = testResult.DT_ReportArr[0].NewRow();
                for (int e = 0; e < ROW_INI.ItemArray.Length; e++)
                    ROW_INI[e] = "";

                testResult.DT_ReportArr[0].Rows.Add(ROW_INI);
                testResult.RowHeaderName[0][y] = String.Format("Y_{0}", y + 1);
            }

            //Avg
            //参数存在才显示该页，否则不显示
            hostkey = String.Format("{0}_En", MicroOpen_TestItems.DeltaY.ToString());
            // Page 1's visibility is keyed by "DeltaY_En"; the page holds a single Avg_D column
            // with Y-1 rows labelled D_1 to D_(Y-1).
            GetSpecData(testResult.SPEC, hostkey, out bExist_para);
            testResult.IsReportNull[1] = bExist_para ? false : true;

            testResult.DT_ReportArr[1].Columns.Add("Avg_D", typeof(string));
            testResult.RowHeaderName[1] = new string[Y - 1];
            for (int y = 0; y < Y - 1; y++)
            {
                DataRow ROW_INI = testResult.DT_ReportArr[1].NewRow();
                for (int e = 0; e < ROW_INI.ItemArray.Length; e++)
                    ROW_INI[e] = "";

                testResult.DT_ReportArr[1].Rows.Add(ROW_INI);
                testResult.RowHeaderName[1][y] = String.Format("D_{0}", y + 1);
            }

            //显示结果
            Int32[] rx_delta = new Int32[CommonFlow.SensorTest.BUFFER_LEN];
            byte[] rx_delta_node_failed = new byte[CommonFlow.SensorTest.BUFFER_LEN];

            // The averaged buffers are sized KEY_LEN, not BUFFER_LEN, so Y-1 must stay within
            // KEY_LEN when they are read below.
            Int32[] tx_avg_delta = new Int32[CommonFlow.SensorTest.KEY_LEN];
            byte[] tx_avg_delta_node_failed = new byte[CommonFlow.SensorTest.KEY_LEN];

            Marshal.Copy(result.rx_delta, rx_delta, 0, rx_delta.Length);
            Marshal.Copy(result.rx_delta_node_failed, rx_delta_node_failed, 0, rx_delta_node_failed.Length);

            Marshal.Copy(result.tx_avg_delta, tx_avg_delta, 0, tx_avg_delta.Length);
            Marshal.Copy(result.tx_avg_delta_node_failed, tx_avg_delta_node_failed, 0, tx_avg_delta_node_failed.Length);

            for (int y = 0; y < Y; y++)
            {
                for (int x = 0; x < X - 1; x++)
                {
                    // Rx values are packed row-major with a stride of X-1; with X=5, cell (x=1,
                    // y=2) reads index 1+2*4=9.
                    int addr = x + (y * (X - 1));

                    bool isFail = (rx_delta_node_failed[addr] == 0) ? false : true;
                    int value = rx_delta[addr];

                    if (isFail)
                        testResult.DT_ReportArr[0].Rows[y][x] = String.Format("*{0}", value);
                    else
                        testResult.DT_ReportArr[0].Rows[y][x] = String.Format("{0}", value);
                }
            }


            // One averaged value per row, indexed directly by y, fills column 0 of page 1.
            for (int y = 0; y < Y - 1; y++)
            {
                bool isFail = (tx_avg_delta_node_failed[y] == 0) ? false : true;
                int value = tx_avg_delta[y];

                if (isFail)
                    testResult.DT_ReportArr[1].Rows[y][0] = String.Format("*{0}", value);
                else
                    testResult.DT_ReportArr[1].Rows[y][0] = String.Format("{0}", value);
            }

            // Starred cells only affect what is displayed; the fail count comes from is_pass.
            testResult.iFailCnts = (result.is_pass) ? 0 : 1;
            vfTestDataGridShowResult(FunType.MultiTest, TestItemNameDefine.MicroOpen, testResult.iFailCnts, true, "");
            ArrTestResult[TestItemNameDefine.MicroOpen] = testResult;
        }

        /// <summary>
        /// 显示均匀性测试结果
        /// </summary>
        /// <param name="result"></param>
        private void show_uniformity_test_result(ref CommonFlow.SensorTest.uniformity_test_result result, IntPtr data)
        {
            int X = result.X;
            int Y = result.Y;
            int key = result.key;

            // iTempX and iTempY hold the grid size chosen for the current page and are reused by
            // both passes below.
            int iTempX = 0, iTempY = 0;

            // Pages are built in two passes: the first sizes a table for every
            // Uniformity_TestItems value, the second fills only the pages whose spec key exists.
            MultiSenTest_VAR.TestStatus testResult = ArrTestResult[TestItemNameDefine.Uniformity];
            var list = EnumTool.EnumToList<Uniformity_TestItems>().ToList();

            // Page names drop any "Uniformity_" prefix and are parsed back into the enum below, so
            // each stripped name must still be an enum member or Enum.Parse throws.
            testResult.ReportPageName = list.Select(x => x.ToString().Replace("Uniformity_","")).ToArray();

            testResult.iResultCnts = testResult.ReportPageName.Length;
            testResult.RowHeaderName = new string[testResult.iResultCnts][];
            testResult.DT_ReportArr = new DataTable[testResult.iResultCnts];

            for (int idx = 0; idx < testResult.iResultCnts; idx++)
            {
                testResult.DT_ReportArr[idx] = new DataTable();
            }

            testResult.IsReportNull = Enumerable.Repeat(false, testResult.iResultCnts).ToList();
            for (int idx = 0; idx < testResult.iResultCnts; idx++)
            {
                testResult.DT_ReportArr[idx] = new DataTable();
                // The page name is the enum value's name.
                Uniformity_TestItems item = (Uniformity_TestItems)Enum.Parse(typeof(Uniformity_TestItems), testResult.ReportPageName[idx]);
                // Per-page grid sizes: MAX/MIN index pages are X by Y; the key pages are one row
                // of key columns; RX_Diff is X-1 by Y; Win1 and TX_Diff are X by Y-1; Win2 is X-1
                // by Y-1. Example: X=10, Y=6 gives Win2 a 9 by 5 grid.
                switch (item)
                {
                    case Uniformity_TestItems.MAX_Index:
                    case Uniformity_TestItems.MIN_Index:
                        iTempX = X;
                        iTempY = Y;
                        break;
                    case Uniformity_TestItems.MAX_Index_without_Key:
                    case Uniformity_TestItems.MIN_Index_without_Key:
                        iTempX = key;
                        iTempY = 1;
                        break;
                    case Uniformity_TestItems.RX_Diff:
                        iTempX = X - 1;
                        iTempY = Y;
                        break;
                    case Uniformity_TestItems.Win1:
                    case Uniformity_TestItems.TX_Diff:
                        iTempX = X;
                        iTempY = Y - 1;
                        break;
                    case Uniformity_TestItems.Win2:
                        iTempX = X - 1;
                        iTempY = Y - 1;
                        break;
                    default:
                        // Any other item, Max_Min_Pass included, gets an X by Y grid here;
                        // Max_Min_Pass is rebuilt as a single cell in the second pass.
                        iTempX = X;
                        iTempY = Y;
                        break;
                }

                for (int x = 0; x < iTempX; x++)
                {
                    testResult.DT_ReportArr[idx].Columns.Add(String.Format("X_{0:0}", x + 1), typeof(string));
                }

                testResult.RowHeaderName[idx] = new string[iTempY];
                for (int y = 0; y < iTempY; y++)
                {
                    DataRow ROW_INI = testResult.DT_ReportArr[idx].NewRow();
                    for (int e = 0; e < ROW_INI.ItemArray.Length; e++)
                        ROW_INI[e] = "";

                    testResult.DT_ReportArr[idx].Rows.Add(ROW_INI);
                    testResult.RowHeaderName[idx][y] = String.Format("Y_{0:0}", y + 1);
                }
            }

            #region 显示结果

            // Each value and flag buffer is copied at its full declared length, so every native
            // pointer must cover BUFFER_LEN or KEY_LEN elements. The diff buffers are doubles and
            // print with default double formatting.
            Int32[] frame_raw = new Int32[CommonFlow.SensorTest.BUFFER_LEN];
            Int32[] win1 = new Int32[CommonFlow.SensorTest.BUFFER_LEN];
            Int32[] win2 = new Int32[CommonFlow.SensorTest.BUFFER_LEN];
            double[] tx_diff = new double[CommonFlow.SensorTest.BUFFER_LEN];
            double[] rx_diff = new double[CommonFlow.SensorTest.BUFFER_LEN];

            byte[] max_node_failed = new byte[CommonFlow.SensorTest.BUFFER_LEN];
            byte[] min_node_failed = new byte[CommonFlow.SensorTest.BUFFER_LEN];

            byte[] key_max_node_failed = new byte[CommonFlow.SensorTest.KEY_LEN];
            byte[] key_min_node_failed = new byte[CommonFlow.SensorTest.KEY_LEN];

            byte[] win1_node_failed = new byte[CommonFlow.SensorTest.BUFFER_LEN];
            byte[] win2_node_failed = new byte[CommonFlow.SensorTest.BUFFER_LEN];
            byte[] tx_diff_node_failed = new byte[CommonFlow.SensorTest.BUFFER_LEN];
            byte[] rx_diff_node_failed = new byte[CommonFlow.SensorTest.BUFFER_LEN];

            Marshal.Copy(result.frame_raw, frame_raw, 0, frame_raw.Length);
            Marshal.Copy(result.win1, win1, 0, win1.Length);
            Marshal.Copy(result.win2, win2, 0, win2.Length);
            Marshal.Copy(result.tx_diff, tx_diff, 0, tx_diff.Length);
            Marshal.Copy(result.rx_diff, rx_diff, 0, rx_diff.Length);
            Marshal.Copy(result.max_node_failed, max_node_failed, 0, max_node_failed.Length);
            Marshal.Copy(result.min_node_failed, min_node_failed, 0, min_node_failed.Length);
            Marshal.Copy(result.key_max_node_failed, key_max_node_failed, 0, key_max_node_failed.Length);
            Marshal.Copy(result.key_min_node_failed, key_min_node_failed, 0, key_min_node_failed.Length);

            Marshal.Copy(result.win1_node_failed, win1_node_failed, 0, win1_node_failed.Length);
            Marshal.Copy(result.win2_node_failed, win2_node_failed, 0, win2_node_failed.Length);
            Marshal.Copy(result.tx_diff_node_failed, tx_diff_node_failed, 0, tx_diff_node_failed.Length);
            Marshal.Copy(result.rx_diff_node_failed, rx_diff_node_failed, 0, rx_diff_node_failed.Length);

            for (int idx = 0; idx < testResult.iResultCnts; idx++)
            {
                Uniformity_TestItems _item = (Uniformity_TestItems)Enum.Parse(typeof(Uniformity_TestItems), testResult.ReportPageName[idx]);

                // The spec key is the enum name minus its last four characters, followed by "_En";
                // for MIN_Index_without_Key that gives "MIN_Index_without_En".
                string host_Key = String.Format("{0}_En", _item.ToString().Remove(_item.ToString().Length - 4));
                bool bExist_para;
                GetSpecData(testResult.SPEC, host_Key, out bExist_para);
                // Visibility is stored at the item's numeric enum value, while the tables are
                // addressed by the page position idx.
                testResult.IsReportNull[(int)_item] = bExist_para ? false : true;
                if (bExist_para)
                {
                    switch (_item)
                    {
                        case Uniformity_TestItems.Max_Min_Pass:
                            // Max_Min_Pass replaces the grid with one "Test Result" column holding
                            // max_over_min, starred when max_over_min_pass is false. The continue
                            // then skips the cell loop for this page.
                            testResult.DT_ReportArr[idx].Clear();
                            testResult.DT_ReportArr[idx].Columns.Clear();
                            testResult.DT_ReportArr[idx].Columns.Add("Test Result", System.Type.GetType("System.String"));
                            string value = String.Format(result.max_over_min_pass ? "{0}" : "*{0}", result.max_over_min);
                            testResult.DT_ReportArr[idx].Rows.Add(new object[] { value });
                            continue;

                        case Uniformity_TestItems.MAX_Index:
                        case Uniformity_TestItems.MIN_Index:
                            iTempX = X;
                            iTempY = Y;
                            break;
                        case Uniformity_TestItems.MAX_Index_without_Key:
                        case Uniformity_TestItems.MIN_Index_without_Key:
                            iTempX = key;
                            iTempY = 1;
                            break;
                        case Uniformity_TestItems.RX_Diff:
                            iTempX = X - 1;
                            iTempY = Y;
                            break;
                        case Uniformity_TestItems.Win1:
                        case Uniformity_TestItems.TX_Diff:
                            iTempX = X;
                            iTempY = Y - 1;
                            break;
                        case Uniformity_TestItems.Win2:
                            iTempX = X - 1;
                            iTempY = Y - 1;
                            break;
                    }

                    // Cells are read row-major with stride iTempX, so each buffer must be packed
                    // at the page's own width; for example, RX_Diff with X=10 reads cell (x=2,
                    // y=3) from index 2+3*9=29.
                    for (int y = 0; y < iTempY; y++)
                    {
                        for (int x = 0; x < iTempX; x++)
                        {
                            int addr = x + (y * iTempX);

                            string tempStr = null;
                            switch (_item)
                            {
                                case Uniformity_TestItems.MAX_Index:
                                    tempStr = String.Format(max_node_failed[addr] == 1 ? "*{0}" : "{0}", frame_raw[addr]);
                                    break;

                                case Uniformity_TestItems.MIN_Index:
                                    tempStr = String.Format(min_node_failed[addr] == 1 ? "*{0}" : "{0}", frame_raw[addr]);
                                    break;
                                case Uniformity_TestItems.MAX_Index_without_Key:
                                    // Key values sit after the X*Y grid nodes in frame_raw, while
                                    // the key flag arrays start at 0; with X=4 and Y=3, the second
                                    // key (addr 1) reads frame_raw[13] and key_max_node_failed[1].
                                    tempStr = String.Format(key_max_node_failed[addr] == 1 ? "*{0}" : "{0}", frame_raw[addr + (X * Y)]);
                                    break;
                                case Uniformity_TestItems.MIN_Index_without_Key:
                                    tempStr = String.Format(key_min_node_failed[addr] == 1 ? "*{0}" : "{0}", frame_raw[addr + (X * Y)]);
                                    break;
                                case Uniformity_TestItems.Win1:
                                    tempStr = String.Format(win1_node_failed[addr] == 1 ? "*{0}" : "{0}", win1[addr]);
                                    break;
                                case Uniformity_TestItems.Win2:
                                    tempStr = String.Format(win2_node_failed[addr] == 1 ? "*{0}" : "{0}", win2[addr]);
                                    break;
                                case Uniformity_TestItems.TX_Diff:
                                    tempStr = String.Format(tx_diff_node_failed[addr] == 1 ? "*{0}" : "{0}", tx_diff[addr]);
                                    break;
                                case Uniformity_TestItems.RX_Diff:
                                    tempStr = String.Format(rx_diff_node_failed[addr] == 1 ? "*{0}" : "{0}", rx_diff[addr]);
                                    break;
                            }
                            testResult.DT_ReportArr[idx].Rows[y][x] = tempStr;
                        }
                    }
                }
            }

            #endregion

            testResult.iFailCnts = (result.is_pass) ? 0 : 1;
            vfTestDataGridShowResult(FunType.MultiTest, TestItemNameDefine.Uniformity, testResult.iFailCnts, true, "");
            ArrTestResult[TestItemNameDefine.Uniformity] = testResult;
        }

        /// <summary>
        /// 显示P2P差异结果
        /// </summary>
        /// <param name="result"></param>
        private void show_p2p_test_result(ref CommonFlow.SensorTest.p2p_test_result result, IntPtr data)
        {
            int X = result.X;
            int Y = result.Y;

            MultiSenTest_VAR.TestStatus testResult = ArrTestResult[TestItemNameDefine.P2PDelta];

            // A single fixed page named P2P_Delta, X columns by Y rows, with no key row.
            testResult.ReportPageName = new string[1];
            testResult.ReportPageName[0] = "P2P_Delta";

            testResult.RowHeaderName = new string[1][];
            testResult.DT_ReportArr = new DataTable[1];
            testResult.IsReportNull = Enumerable.Repeat(false, 1).ToList();
            testResult.DT_ReportArr[0] = new DataTable();

            for (int x = 0; x < X; x++)
            {
                testResult.DT_ReportArr[0].Columns.Add(String.Format("X_{0}", x + 1), typeof(string));
            }

            testResult.RowHeaderName[0] = new string[Y];
            for (int y = 0; y < Y; y++)
            {
                DataRow ROW_INI = testResult.DT_ReportArr[0].NewRow();
                for (int e = 0; e < ROW_INI.ItemArray.Length; e++)
                    ROW_INI[e] = "";

                testResult.DT_ReportArr[0].Rows.Add(ROW_INI);
                testResult.RowHeaderName[0][y] = String.Format("Y_{0}", y + 1);
            }

            #region 显示结果

            Int32[] frame_raw = new Int32[CommonFlow.SensorTest.BUFFER_LEN];
            byte[] node_failed = new byte[CommonFlow.SensorTest.BUFFER_LEN];

            Marshal.Copy(result.frame_raw, frame_raw, 0, frame_raw.Length);
            Marshal.Copy(result.node_failed, node_failed, 0, node_failed.Length);

            for (int y = 0; y < Y; y++)
            {
                for (int x = 0; x < X; x++)
                {
                    int addr = x + (y * X);
                    // A cell is starred only when its flag equals 1; node (x, y) reads index
                    // x+y*X.
                    testResult.DT_ReportArr[0].Rows[y][x] = String.Format((node_failed[addr] == 1) ? "*{0}" : "{0}", frame_raw[addr]);
                }
            }

            #endregion

            testResult.iFailCnts = (result.is_pass) ? 0 : 1;
            vfTestDataGridShowResult(FunType.MultiTest, TestItemNameDefine.P2PDelta, testResult.iFailCnts, true);
            ArrTestResult[TestItemNameDefine.P2PDelta] = testResult;
        }

        /// <summary>
        /// 显示电源轨结果
        /// </summary>
        /// <param name="result"></param>
        private void show_power_test_result(ref CommonFlow.SensorTest.power_test_result result, IntPtr data)
        {
            // This handler reuses the entry's existing RowHeaderName and IsReportNull instead of
            // allocating them, so RowHeaderName must already have slot 0 and IsReportNull at least
            // one element; ReportPageName is left unchanged.
            MultiSenTest_VAR.TestStatus testResult = ArrTestResult[TestItemNameDefine.PwrTrackResult];

            var item = EnumTool.EnumToList<MPResult_PowerTest>();
            // One row per MPResult_PowerTest value, each named after that value.
            testResult.RowHeaderName[0] = new string[item.Count()];


            testResult.DT_ReportArr = new DataTable[1];
            testResult.DT_ReportArr[0] = new DataTable();

            String ColumnName = "Test Result";
            testResult.DT_ReportArr[0].Columns.Add(ColumnName, typeof(string));

            for (int i = 0; i < item.Count(); i++)
            {
                MPResult_PowerTest mp_item = item.ToArray()[i];
                DataRow ROW_INI = testResult.DT_ReportArr[0].NewRow();

                // Each row starts as "0" and is overwritten below; values with no case in the
                // switch end up null.
                ROW_INI[ColumnName] = "0";
                testResult.DT_ReportArr[0].Rows.Add(ROW_INI);

                testResult.RowHeaderName[0][i] = mp_item.ToString();

                string strResult = null;
                switch (mp_item)
                {
                    // The flag row shows the LVD flag as two hex digits: a flag of 5 gives
                    // "OK(0x05)" when flag_matched is true and "*NG(0x05)" otherwise. Without a
                    // matched header, both rows read "*Not Support".
                    case MPResult_PowerTest.VccLVD_Flag:
                        if (!result.header_matched)
                            strResult = "*Not Support";
                        else
                            strResult = (result.flag_matched) ? String.Format("OK({0})", "0x" + result.vdd33_lvd_flag.ToString("X2")) : String.Format("*NG({0})", "0x" + result.vdd33_lvd_flag.ToString("X2"));
                        break;

                    // The level row shows the selected level in hex, with no OK/NG wrapper.
                    case MPResult_PowerTest.VccLVD_LEVEL:
                        if (!result.header_matched)
                            strResult = "*Not Support";
                        else
                            strResult = "0x" + result.vdd33_lvd_level_sel.ToString("X2");
                        break;
                }


                testResult.DT_ReportArr[0].Rows[i][0] = strResult;
                testResult.IsReportNull[0] = false;
            }

            testResult.iFailCnts = (result.is_pass) ? 0 : 1;
            vfTestDataGridShowResult(FunType.MultiTest, TestItemNameDefine.PwrTrackResult, testResult.iFailCnts, true, "");

            ArrTestResult[TestItemNameDefine.PwrTrackResult] = testResult;
        }

        /// <summary>
        /// 显示固件含为结果
        /// </summary>
        /// <param name="result"></param>
        private void show_fw_fixed_result(ref CommonFlow.SensorTest.fw_fixed_result result, IntPtr data)
        {
            // Only one empty page is allocated; the firmware details go to device info slot 1
            // rather than into the table.
            MultiSenTest_VAR.TestStatus testResult = ArrTestResult[TestItemNameDefine.FWFixed];

            testResult.ReportPageName = new string[1];
            testResult.RowHeaderName = new string[1][];
            testResult.DT_ReportArr = new DataTable[1];
            testResult.DT_ReportArr[0] = new DataTable();
            testResult.IsReportNull = Enumerable.Repeat(false, 1).ToList();

            LocalVariable.VarUpgrade_Multi.DevInfo[1].FW_Ver = result.fw_ver.ToArray();

            // Only the first block_num CRC values are kept; with block_num 3 the list holds crc[0]
            // to crc[2].
            LocalVariable.VarUpgrade_Multi.DevInfo[1].M_VerifyCodes = result.crc.Take((int)result.block_num).ToList();

            testResult.iFailCnts = (result.is_pass) ? 0 : 1;
            vfTestDataGridShowResult(FunType.MultiTest, TestItemNameDefine.FWFixed, testResult.iFailCnts, false, "");
            ArrTestResult[TestItemNameDefine.FWFixed] = testResult;
        }

        /// <summary>
        /// Short测试画面显示
        /// </summary>
        /// <param name="item"></param>
        /// <param name="progress"></param>
        private void short_test_ui_pattern(Int32 item, byte progress)
        {
            //Color For Short测试显示PASS画面开关
            if (((item == (Int32)ParsingReportSpecItemIndex.ShortTest) && (progress == 0)) ||           //Short测试开始时
                ((item == (Int32)ParsingReportSpecItemIndex.VWMApa) && (progress == 100)))             //微观液增测试结束时
            {
                //Color For Short测试显示PASS画面开关
                GetSpecData(ArrTestResult[TestItemNameDefine.SenShortTest].SPEC, INI_Name_ShortTest.bIsPatternEnable.ToString(), out LocalVariable.VarSenTest_Multi.bIsPatternEnable);
                // The spec value is written straight into the shared bIsPatternEnable flag, which
                // wait_test_ui_pattern also overwrites. When it is false, no short-test pattern is
                // shown for either trigger.
                if (!LocalVariable.VarSenTest_Multi.bIsPatternEnable)
                    return;

                //Short测试显示纯色时间
                Int32 period;
                // display_period is the delay handed to MyTool.Delay_ms after the start pattern is
                // sent.
                GetSpecData(ArrTestResult[TestItemNameDefine.SenShortTest].SPEC, INI_Name_ShortTest.display_period.ToString(), out period);

                //画面类型
                string shape_name;
                GetSpecData(ArrTestResult[TestItemNameDefine.SenShortTest].SPEC, INI_Name_ShortTest.Pattern_Type.ToString(), out shape_name);

                // Pattern_Type must exactly name an enPatternType member; Enum.Parse throws for
                // any other text.
                LocalVariable.VarSenTest_Multi.shortPatternType = (enPatternType)Enum.Parse(typeof(enPatternType), shape_name);

                // Progress 0 comes from the short test starting, so the start pattern is sent and
                // this thread blocks for the period. The other trigger, VWMApa at 100, sends the
                // end pattern without waiting.
                if (progress == 0)
                {
                    //播放[Group:0]
                    LocalVariable.Var_Multi.MultiDev_SendMSG(StaticVar.MainFormHandle, enWM_MSG.MSG_Pattern, (IntPtr)7, (IntPtr)(int)LocalVariable.VarSenTest_Multi.shortPatternType);

                    //延时
                    MyTool.Delay_ms(period);
                }
                else
                {
                    //播放[Group:1]
                    LocalVariable.Var_Multi.MultiDev_SendMSG(StaticVar.MainFormHandle, enWM_MSG.MSG_Pattern, (IntPtr)8, (IntPtr)(int)LocalVariable.VarSenTest_Multi.shortPatternType);
                }
            }
        }

        /// <summary>
        /// 输出eye测试显示画面
        /// </summary>
        /// <param name="item"></param>
        /// <param name="progress"></param>
        private void wait_test_ui_pattern(Int32 item, byte progress)
        {
            //自动化/核对时
            if ((LocalVariable.VarSenTest_Multi.SensorTestMode != enSensorTest.Manual) && (LocalVariable.VarSenTest_Multi.SensorTestMode != enSensorTest.Normal))
                return;

            //Color For Short测试显示PASS画面开关 && 眼图开启测试时
            //眼图[ReportIndex == (Int32)ParsingReportSpecItemIndex.EyeTest]
            //微观短路[ReportIndex == (Int32)ParsingReportSpecItemIndex.MicroShort]
            if ((item != (Int32)ParsingReportSpecItemIndex.MicroShort) && (item != (Int32)ParsingReportSpecItemIndex.EyeTest))
                return;

            // This reads the same spec flag as the short pattern hook, but an enabled flag returns
            // early here, so eye messages go out only when the short pattern is off.
            GetSpecData(ArrTestResult[TestItemNameDefine.SenShortTest].SPEC, INI_Name_ShortTest.bIsPatternEnable.ToString(), out LocalVariable.VarSenTest_Multi.bIsPatternEnable);
            if (LocalVariable.VarSenTest_Multi.bIsPatternEnable)
                return;

            // Progress 0 sends the start message; every other progress value for these two items
            // sends the end message, so each later call repeats it.
            if (progress == 0)
                //播放[Group:0]
                LocalVariable.Var_Multi.MultiDev_SendMSG(StaticVar.MainFormHandle, enWM_MSG.MSG_Eye, (IntPtr)7, IntPtr.Zero);
            else
                //播放[Group:1]
                LocalVariable.Var_Multi.MultiDev_SendMSG(StaticVar.MainFormHandle, enWM_MSG.MSG_Eye, (IntPtr)8, IntPtr.Zero);
        }

        /// <summary>
        /// 进度条显示相关处理
        /// </summary>
        /// <param name="_item"></param>
        /// <param name="progress"></param>
        /// <param name="data"></param>
        private void test_progress(Int32 _item, byte progress, IntPtr data)
        {
            //Color For Short测试显示PASS画面开关
            short_test_ui_pattern(_item, progress);

            //输出eye测试显示画面
            wait_test_ui_pattern(_item, progress);

            // Unmapped report indexes return in the default branch, so Test_Item always holds a
            // mapped item after the switch. The two pattern hooks above have already run even for
            // unmapped items.
            Int32 Test_Item = Int32.MaxValue;
            //item 0-15
            switch (_item)
            {
                case (Int32)ParsingReportSpecItemIndex.OpenTest:
                    Test_Item = (Int32)TestItemNameDefine.IC_Open;
                    break;
                case (Int32)ParsingReportSpecItemIndex.RawDataTest:
                    Test_Item = (Int32)TestItemNameDefine.RawDataTEST;
                    break;
                case (Int32)ParsingReportSpecItemIndex.SpecACTest:
                    Test_Item = (Int32)TestItemNameDefine.SPEC;
                    break;
                case (Int32)ParsingReportSpecItemIndex.SpecRcTest:
                    Test_Item = (Int32)TestItemNameDefine.SPECRC;
                    break;
                case (Int32)ParsingReportSpecItemIndex.FWFixedTest:
                    Test_Item = (Int32)TestItemNameDefine.FWFixed;
                    break;
                case (Int32)ParsingReportSpecItemIndex.UniformityTest:
                    Test_Item = (Int32)TestItemNameDefine.Uniformity;
                    break;
                case (Int32)ParsingReportSpecItemIndex.MicroOpenTest:
                    Test_Item = (Int32)TestItemNameDefine.MicroOpen;
                    break;
                case (Int32)ParsingReportSpecItemIndex.P2pTest:
                    Test_Item = (Int32)TestItemNameDefine.P2PDelta;
                    break;
                case (Int32)ParsingReportSpecItemIndex.WVMTest:
                    Test_Item = (Int32)TestItemNameDefine.WVM;
                    break;
                case (Int32)ParsingReportSpecItemIndex.MpPowerResult:
                    Test_Item = (Int32)TestItemNameDefine.PwrTrackResult;
                    break;
                case (Int32)ParsingReportSpecItemIndex.SelfShortTest:
                    Test_Item = (Int32)TestItemNameDefine.SenShortTest;
                    break;
                default:
                    return;
            }

            //不跑微观液增测试
            if ((LocalVariable.VarSenTest_Multi.SensorTestMode == enSensorTest.HandShakeOnly) && (Test_Item == (Int32)TestItemNameDefine.WVM))
                return;

            //测试开始时
            if (progress == 0)
            {
                //List Data/Add New Data/结果初始化
                LocalVariable.Var_Multi.MultiDev_SendMSG(StaticVar.MainFormHandle, enWM_MSG.MSG_WELVINO_CheckResultInit, (IntPtr)this.m_iSelectedDev, string.Format("{0},{1}", ArrTestResult[(TestItemNameDefine)Test_Item].iTestSequence, MultiSenTest_VAR.TestResult.LOG_DoingTest));

                //TP小板显示警告信息
                //分析FPC上报值
                if ((Test_Item == (Int32)TestItemNameDefine.SenShortTest) && (LocalVariable.VarSenTest_Multi.NowStation == SensorTestStation.FPC))
                {
                    // Only the first FPC warning is shown, so lsFPC_Warning must hold at least one
                    // entry at the FPC station, or the indexer throws.
                    string TempStr = LocalVariable.VarSenTest_Multi.lsFPC_Warning[0];
                    LocalVariable.Var_Multi.MultiDev_SendMSG(StaticVar.MainFormHandle, enWM_MSG.MSG_General, "Tip", TempStr);
                }
            }

            //进度条控制
            string temp_case = string.Format("{0}:{1}", (TestItemNameDefine)Test_Item, this.m_iSelectedDev);     //格式:[测试项目:小机编号]
            // The status and progress-bar messages go out on every mapped call, carrying the raw
            // progress value and an "item:device" tag, such as "IC_Open:2" for device 2.
            LocalVariable.Var_Multi.MultiDev_SendMSG(StaticVar.MainFormHandle, enWM_MSG.MSG_UpdateSta, (IntPtr)100, (IntPtr)this.m_iSelectedDev);   //恢复[闪绿色]
            LocalVariable.Var_Multi.MultiDev_SendMSG(StaticVar.MainFormHandle, enWM_MSG.MSG_Update_ProgressBarStep, (IntPtr)(Int32)progress, temp_case);    //控制进度条计数方式
        }

        /// <summary>
        /// 从显示器获取EDID值
        /// </summary>
        /// <param name="edid"></param>
        /// <param name="data"></param>
        private int get_edid(ref uint edid, IntPtr data)
        {
            // edid is cleared first, so a failed read leaves 0 alongside the -61 return.
            edid = 0;

            List<byte[]> lsUsingMonitorEDID = new List<byte[]>();

            // The read runs on its own Task, but Wait blocks this thread until it finishes, so the
            // call is effectively synchronous; an exception thrown inside surfaces from Wait as an
            // AggregateException.
            Task _task = new Task(() =>
            {
                m_GBV_globe.m_Method_CMD.Get_UsingMonitorEDID(ref lsUsingMonitorEDID);
                return;
            });
            _task.Start();
            _task.Wait();

            // Only the first monitor in the list is used, and its EDID must be longer than 60
            // bytes, which covers indexes 8 to 11 read below.
            if (lsUsingMonitorEDID.Count == 0 || lsUsingMonitorEDID[0].Length <= 60)
                return -61;

            // Each code is printed high byte first: EDID bytes 9 then 8 form the manufacturer
            // text, and bytes 11 then 10 form the product text.
            LocalVariable.VarSenTest_Multi.sManufactureCode = lsUsingMonitorEDID[0][9].ToString("X2") + lsUsingMonitorEDID[0][8].ToString("X2");    //Manufacture code
            LocalVariable.VarSenTest_Multi.sProductCode = lsUsingMonitorEDID[0][11].ToString("X2") + lsUsingMonitorEDID[0][10].ToString("X2");      //Product code

            //厂商(高[byte B])			        PID(低[byte A])
            edid = ((UInt32)lsUsingMonitorEDID[0][9] << 24) + ((UInt32)lsUsingMonitorEDID[0][8] << 16) + ((UInt32)lsUsingMonitorEDID[0][11] << 8) + ((UInt32)lsUsingMonitorEDID[0][10] << 0);
            // Packing example: bytes 8 to 11 = 0x12, 0x34, 0x56, 0x78 give sManufactureCode
            // "3412", sProductCode "7856" and edid 0x34127856, with a return value of 0.
            return 0;
        }
    }
}
