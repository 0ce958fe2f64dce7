using System.Collections.Generic;

namespace CommonExt
{
    /// <summary>
    /// 觸控 IC 的命令集 (64 bytes 的 HID report)
    /// Output report : [0] report ID, [1] 命令碼, [2..] 資料
    /// Input report  : [0] report ID, [1] 命令碼, [2] 狀態 (0 成功), [3] 資料長度, [4..] 資料
    /// </summary>
    public class Command
    {
        /// <summary>
        /// 開/關
        /// </summary>
        public enum _SWITCH : byte
        {
            Dis = 0,
            En = 1,
        }

        /// <summary>
        /// 命令碼
        /// </summary>
        public enum CMD : byte
        {
            /// <summary>
            /// 讀 IC 資訊：回傳韌體資訊區 (Hex_Processor.INFO_LEN bytes)
            /// </summary>
            GetICInfo = 0x20,
            /// <summary>
            /// 讀 tuning mode：回傳 [mode]
            /// </summary>
            GetTuningMode = 0x21,
            /// <summary>
            /// 設定 tuning mode：[mode]
            /// </summary>
            SetTuningMode = 0x22,
            /// <summary>
            /// 觸控模式開關：[TouchMode, _SWITCH]
            /// </summary>
            SetTouchMode = 0x23,
            /// <summary>
            /// 軟體重置
            /// </summary>
            SoftwareReset = 0x24,
            /// <summary>
            /// 雜訊頻率量測：[NoiseType, 頻率 kHz (2 bytes LE), frames, 筆訊號] 回傳 [max (2 bytes LE), avg (2 bytes LE)]
            /// </summary>
            NoiseFrequency = 0x25,
            /// <summary>
            /// 讀面板資訊：回傳 [X channels, Y channels, keys]
            /// </summary>
            GetPanelInfo = 0x26,
            /// <summary>
            /// 讀 frame 的一列：[FrameType, 列] 回傳每個值 2 bytes LE (最多 28 個)
            /// </summary>
            GetFrame = 0x27,
            /// <summary>
            /// 讀電源：回傳 [header 0xA5, VDD33 LVD flag, LVD level, target voltage, retry]
            /// </summary>
            GetPower = 0x28,
            /// <summary>
            /// 讀 flash block 的 CRC：[block] 回傳 [CRC (2 bytes LE)]
            /// </summary>
            GetBlockCRC = 0x30,
            /// <summary>
            /// 清除 flash block：[block]
            /// </summary>
            EraseBlock = 0x31,
            /// <summary>
            /// 寫 flash：[位址 (4 bytes LE), 長度 (最多 WRITE_LEN), 資料]
            /// </summary>
            WriteFlash = 0x32,
            /// <summary>
            /// 讀 flash：[位址 (4 bytes LE), 長度 (最多 READ_LEN)] 回傳資料
            /// </summary>
            ReadFlash = 0x33,
        }

        /// <summary>
        /// GetFrame 的 frame
        /// </summary>
        public enum FrameType : byte
        {
            /// <summary>
            /// mutual raw data 的一列 (列 Y 為 key)
            /// </summary>
            Raw = 0,
            /// <summary>
            /// 短路測試 (self) 的 X、Y channels
            /// </summary>
            ShortX = 1,
            ShortY = 2,
            /// <summary>
            /// 一列各點的 peak-to-peak 雜訊
            /// </summary>
            P2P = 3,
            /// <summary>
            /// 漏電 (V3 短路測試) 的 X、Y channels
            /// </summary>
            LeakX = 4,
            LeakY = 5,
        }

        /// <summary>
        /// report 長度，含 report ID
        /// </summary>
        public const int REPORT_LEN = 64;

        /// <summary>
        /// 一次寫入 flash 的最大長度
        /// </summary>
        public const int WRITE_LEN = 32;

        /// <summary>
        /// 一次讀取 flash 的最大長度
        /// </summary>
        public const int READ_LEN = 32;

        /// <summary>
        /// 裝置的 report 表 (Static_HID.m_Report_ID)
        /// </summary>
        public static Dictionary<REPORT_ID, DEV_FEATURE_DESCRIPT> ReportTable()
        {
            return new Dictionary<REPORT_ID, DEV_FEATURE_DESCRIPT> { { REPORT_ID.FW_CMD, new DEV_FEATURE_DESCRIPT { ID = (byte)REPORT_ID.FW_CMD, Length = REPORT_LEN } } };
        }
    }
}
