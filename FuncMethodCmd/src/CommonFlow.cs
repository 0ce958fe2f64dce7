using System;
using System.IO;
using System.Text;

namespace FuncMethodCmd
{
    /// <summary>
    /// Common flow: its log (level and file) and the flows that report through it
    /// </summary>
    public static partial class CommonFlow
    {
        #region Log
        /// <summary>
        /// Messages at or under this level are written: 0 error, 4 message, 5 debug, 6 packet
        /// </summary>
        public static int log_level = 0;

        private static object m_LogLock = new object();
        private static StreamWriter m_LogFile = null;

        /// <summary>
        /// Opens the log file that the messages go to
        /// </summary>
        /// <param name="path"></param>
        public static void set_log_fopen(string path)
        {
            lock (m_LogLock)
            {
                if (m_LogFile != null)
                    m_LogFile.Close();
                m_LogFile = new StreamWriter(path, true, Encoding.UTF8);
                m_LogFile.AutoFlush = true;
            }
            log_write(0, "CommonFlow log, level {0}", log_level);
        }

        /// <summary>
        /// Writes one message line when a log file is open and level is at or under log_level
        /// </summary>
        /// <param name="level"></param>
        /// <param name="format"></param>
        /// <param name="args"></param>
        public static void log_write(int level, string format, params object[] args)
        {
            lock (m_LogLock)
            {
                if (m_LogFile == null || level > log_level)
                    return;
                m_LogFile.WriteLine("{0:HH:mm:ss.fff} [{1}] {2}", DateTime.Now, level, (args.Length == 0) ? format : string.Format(format, args));
            }
        }
        #endregion
    }
}
