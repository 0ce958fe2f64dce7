namespace CommonExt.MultiPanelTest_VAR
{
    /// <summary>
    /// 畫 pattern 時記錄的一個報點 (由呼叫端交入)
    /// </summary>
    public class PointData
    {
        /// <summary>
        /// 所屬的 pattern 編號 (從 1 開始)
        /// </summary>
        public int number;
        /// <summary>
        /// -1 為不計入的點
        /// </summary>
        public int Status;
        public int pointX_Raw;
        public int pointY_Raw;
        public int Pressure;
        public int Tilt;
        public int Azimuth;
        public int checkSum;
        /// <summary>
        /// 控制器座標
        /// </summary>
        public double pointX;
        public double pointY;
        public string FrequencyRecord = "";
        /// <summary>
        /// 報點時間 (ms)
        /// </summary>
        public double time;
        public bool isRelease;
        public bool isCheckSumError;
        /// <summary>
        /// 原始報點資料，[1] 為筆的狀態 (0x00/0x10 為抬起)
        /// </summary>
        public byte[] penRawData = new byte[0];
    }
}
