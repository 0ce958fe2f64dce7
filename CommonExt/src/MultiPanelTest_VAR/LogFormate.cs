/*
 * Holds one panel-test log row: border, pass, release, checksum-error and position flags,
 * distances and spreads, the reported position and the line start and end points with and without
 * the _mm suffix, pen tilt, azimuth and pressure, raw values and the pattern style.
 */
namespace CommonExt.MultiPanelTest_VAR
{
    /// <summary>
    /// Panel test 一個報點的結果 (一列 Log)
    /// </summary>
    public class LogFormate
    {
        public bool isBorder;
        /// <summary>
        /// 偏移量在邊界/中心的規格內
        /// </summary>
        public bool isPass;
        public bool isRelease;
        public bool isCheckSumError;
        public bool isNotInPosition;
        /// <summary>
        /// 到擬合線的距離 (mm)，-999 為不判定的邊界點
        /// </summary>
        public double LSM;
        /// <summary>
        /// 到目標的偏移量 (mm)
        /// </summary>
        public double Tolerance;
        public double stdDevP;
        public double stdDevPWithAbs;
        public double JitterMax_mm;
        public double PrecisionMax_mm;
        public double X;
        public double Y;
        public double X_mm;
        public double Y_mm;
        public double StartX;
        public double StartY;
        public double EndX;
        public double EndY;
        public double StartX_mm;
        public double StartY_mm;
        public double EndX_mm;
        public double EndY_mm;
        public double Tilt;
        public double Azimuth;
        public double Delta_T;
        public int X_Raw;
        public int Y_Raw;
        public int Pressure;
        public int iNumber;
        public int Status;
        public int checkSum;
        /// <summary>
        /// FrequencyRecord and Time start as empty strings and RawData as an empty array, so none
        /// of them is null in a fresh row.
        /// </summary>
        public string FrequencyRecord = "";
        public string Time = "";
        public Pattern_Style PatternStyle;
        public byte[] RawData = new byte[0];
    }
}
