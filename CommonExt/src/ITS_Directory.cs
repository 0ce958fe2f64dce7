using System;

namespace CommonExt
{
    /// <summary>
    /// 工具的目錄與檔案
    /// </summary>
    public static class ITS_Directory
    {
        /// <summary>
        /// 程式所在目錄 (結尾有分隔符號)
        /// </summary>
        public static string Tool_CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        /// 設定檔
        /// </summary>
        public static string Setting_INI = Tool_CurrentDirectory + "Setting.ini";
    }
}
