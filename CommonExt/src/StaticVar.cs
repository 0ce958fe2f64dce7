using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace CommonExt
{
    /// <summary>
    /// 全域變數
    /// </summary>
    public class StaticVar
    {
        #region Variable Define
        /// <summary>
        /// 工具執行模式
        /// </summary>
        public static enMode _ITSTool_Var = enMode.Normal;

        /// <summary>
        /// 工具版本
        /// </summary>
        public static string ITS_ToolVer = "";

        /// <summary>
        /// 裝置表：每一格一個裝置，UI_Idx -1 為空的欄位 (Port_Chain 為空字串，不會與沒有 port 的 HID over I2C 裝置相符)
        /// </summary>
        public static USBHID_DATA[] lsMain_USBDevInfo = Enumerable.Repeat(new USBHID_DATA { UI_Idx = -1, NowDevStatus = DevStatus.Unknown, Port_Info = { Port_Chain = string.Empty } }, 8).ToArray();

        /// <summary>
        /// 要列舉的裝置 VID
        /// </summary>
        public static List<ushort> m_VID_Filter = new List<ushort> { 0x1B2A };

        /// <summary>
        /// 指定的 USB port (沒有指定為 null)
        /// </summary>
        public static object AssignedPortInfo = null;

        /// <summary>
        /// 設定檔 [HID_OVER_I2C] Manual_Assignment
        /// </summary>
        public static string Manual_Assignment_HidOverI2c = "False";

        /// <summary>
        /// 正在執行的工具
        /// </summary>
        public static enToolName NowExecuteTool = enToolName.ITS_Console;

        /// <summary>
        /// 介面語言
        /// </summary>
        public static enLangTable g_Lang = enLangTable.LangEng;

        /// <summary>
        /// 主視窗 (這個程式沒有主視窗)
        /// </summary>
        public static IntPtr MainFormHandle = IntPtr.Zero;

        /// <summary>
        /// 短路測試報表顯示電阻值
        /// </summary>
        public static bool bReportShowResistance = false;

        private static object m_LogLock = new object();
        private static StreamWriter m_LogWriter = null;
        private static bool m_bShow = false;
        #endregion

        #region Log
        /// <summary>
        /// 設定Log：bLog 寫入 strPath 資料夾(空白為目前路徑)內的檔案，bShow 顯示在Console
        /// </summary>
        /// <param name="bLog"></param>
        /// <param name="strPath"></param>
        /// <param name="bShow"></param>
        public static void SetLogCtrl(bool bLog, string strPath, bool bShow)
        {
            lock (m_LogLock)
            {
                m_bShow = bShow;
                if (!bLog)
                    return;

                string strFolder = string.IsNullOrEmpty(strPath) ? Directory.GetCurrentDirectory() : strPath;
                string strFile = Path.Combine(strFolder, string.Format("ITS_Console_{0}.log", DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss")));
                m_LogWriter = new StreamWriter(strFile, true, Encoding.UTF8);
                m_LogWriter.AutoFlush = true;
            }
        }

        /// <summary>
        /// 寫入Log，沒有參數時 format 原樣寫入
        /// </summary>
        /// <param name="format"></param>
        /// <param name="args"></param>
        public static void LogWrite(string format, params object[] args)
        {
            string str = (args == null || args.Length == 0) ? format : string.Format(format, args);
            lock (m_LogLock)
            {
                if (m_LogWriter != null)
                    m_LogWriter.Write(str);
                if (m_bShow)
                    Console.Write(str);
            }
        }

        /// <summary>
        /// 關閉Log
        /// </summary>
        public static void LogClose()
        {
            lock (m_LogLock)
            {
                if (m_LogWriter != null)
                    m_LogWriter.Close();
                m_LogWriter = null;
            }
        }
        #endregion
    }
}
