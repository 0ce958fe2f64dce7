using System.Collections.Generic;

namespace CommonExt
{
    /// <summary>
    /// Tuning 參數：tpl 範本載入的頁面、參數與群組
    /// </summary>
    public class TuningVariable
    {
        /// <summary>
        /// 數值格式
        /// </summary>
        public enum ValueFormat_T
        {
            DEC = 0,
            HEX,
        }

        /// <summary>
        /// 一頁 (或一個群組) 的參數
        /// </summary>
        public struct XML_DATA
        {
            public string strPageName;
            public byte inPageID;
            public byte inModeID;
            public uint inStartAddr;
            public List<TuningParameter> lsTuningVar;
        }

        /// <summary>
        /// 一個參數
        /// </summary>
        public struct TuningParameter
        {
            public string strName;
            public string strGroup;
            public string strHint;
            public int inOffset;
            public int inLen;
            public uint inMin;
            public uint inMax;
            /// <summary>
            /// [0] 為目前的值，其後為下拉選單的選項
            /// </summary>
            public List<int> alValue;
            public ValueFormat_T inFormat;
            public ShowType inShowType;
            public bool boShare;
            public bool boVisible;
        }

        /// <summary>
        /// 頁面 (依 PageID、Mode 排列)
        /// </summary>
        public List<XML_DATA> lsXML = new List<XML_DATA>();
        /// <summary>
        /// 群組 (依群組、Mode 排列)
        /// </summary>
        public List<XML_DATA> lsGroup = new List<XML_DATA>();
        /// <summary>
        /// 群組名稱，依第一次出現的順序
        /// </summary>
        public List<string> lsXMLGroups = new List<string>();

        public string strTPLPath = "";
        public string strTPLPathandFileName = "";
        /// <summary>
        /// 要找的 tpl 版本 (資料夾 v&lt;版本&gt;)
        /// </summary>
        public string strTuningVersionTPL = "";

        public bool bFWSupportCRC = false;
        public int inDummyData = 0;
        public int inDummyDataAddr = 0;
        public int inDummyDataLen = 0;

        /// <summary>
        /// 韌體支援的 mode 數、啟用的 mode 數、目前的 mode
        /// </summary>
        public int inFWSupportModes = 0;
        public int inFWEnabledModes = 0;
        public int inFWCurrentModeNumber = 0;
    }
}
