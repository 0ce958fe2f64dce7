using System;
using System.Linq;
using System.Text;
using System.Diagnostics;
using System.Reflection;

using ThirdPartyTools;

namespace ThirdPartyTools
{
    /// <summary>
    /// Debug Information
    /// </summary>
    public class _DEBUG_
    {
        /// <summary>
        /// 計時器
        /// </summary>
        Stopwatch m_timer = new Stopwatch();

        /// <summary>
        /// StringBuilder物件
        /// </summary>
        StringBuilder m_str = new StringBuilder();

        DynamicTool MyTool = new DynamicTool();

        /// <summary>
        /// 碼表用到類型
        /// Restart : 重新開始碼表
        /// Start : 開始碼表
        /// Show : 顯示碼表時間
        /// Stop : 關掉碼表
        /// </summary>
        public enum enStopWatch
        {
            Restart = 0,
            Start = 1,
            Show = 2,
            Stop = 3,
        }

        /// <summary>
        /// 碼表控制
        /// </summary>
        /// <param name="WatchType">碼表類型控制</param>
        [Conditional("WANT_DGB")]
        public void WriteTimer(enStopWatch WatchType)
        {

        }

        /// <summary>
        /// 碼表控制
        /// </summary>
        /// <param name="WatchType">碼表類型控制</param>
        /// <param name="str">要記錄的訊息</param>
        /// <param name="args">需要記錄的參數</param>
        [Conditional("WANT_DGB")]
        public void WriteTimer(enStopWatch WatchType,string str, params object[] args)
        { 
            // The message is recorded before the switch for every type but Show, which records it
            // with the time prefix.
            if (!String.IsNullOrEmpty(str) && WatchType != enStopWatch.Show)
                m_str.AppendLine(str);

            string TmpStr = "";
            switch (WatchType)
            { 
                //重新啟動Timer
                case enStopWatch.Restart:
                    // A new Stopwatch is created on Restart, so time from any earlier run is
                    // discarded.
                    m_timer = new Stopwatch();
                    m_timer.Restart();
                    TmpStr = String.IsNullOrEmpty(str) ? "{0}" : str;
                    MyTool.Save_DBG_Log(str, args);    
                    break;
 
                //秒錶計時開始了
                case enStopWatch.Start:
                    TmpStr = String.IsNullOrEmpty(str) ? "{0}" : str;
                    m_timer.Start();
                    // Here the message is used as a format string with the elapsed milliseconds as
                    // argument {0}; the args are not used.
                    Console.Write(TmpStr, m_timer.ElapsedMilliseconds);
                    break;

                //秒錶停止計時
                case enStopWatch.Stop:
                    // Elapsed time is read before Stop, so the printed value includes the whole
                    // run up to this call.
                    Console.Write("Stop : {0} ms", m_timer.ElapsedMilliseconds);
                    m_timer.Stop();
                    break;

                //顯示經過時間
                case enStopWatch.Show:
                    // The message goes inside the formatted text, so any {n} placeholders it holds
                    // are filled from args later by Save_DBG_Log.
                    TmpStr = String.Format("[{0} ms]\t{1}",m_timer.ElapsedMilliseconds, str);

                    MyTool.Save_DBG_Log(TmpStr, args);
                    m_str.AppendLine(TmpStr);
                    break;
            }
        }// end of void WriteTimer(_enStopWatch WatchType, string[] args)

        /// <summary>
        /// 清除訊息內容
        /// </summary>
        public void ClrString()
        { 
            m_str.Clear();
        }

        /// <summary>
        /// 回傳訊息內容
        /// </summary>
        public string GetString
        {
            get
            {
                return m_str.ToString();
            }
        }// end of string GetString

        /// <summary>
        /// 列印物件屬性內容 (這功能真心好用)
        /// </summary>
        /// <param name="myObj">物件</param>
        public void PrintProperties(object myObj)
        {
            // An indexer takes arguments and has no single value, so it is not printed.
            foreach (PropertyInfo pi in myObj.GetType().GetProperties().Where(x => x.GetIndexParameters().Length == 0))
                Console.WriteLine("[GetProperties] {0}: {1}", pi.Name, pi.GetValue(myObj, null));

            foreach (FieldInfo pi in myObj.GetType().GetFields())
                Console.WriteLine("[GetFields] {0}: {1}", pi.Name, pi.GetValue(myObj));

            Console.WriteLine(">>>>>>>>>>>>>>>>>>>>>");
        }// end of void PrintProperties(object myObj)

    }
}
