using System;
using System.Linq;
using CommonExt;
using FuncMethodCmd;

namespace ITS_Console
{
    /// <summary>
    /// 雜訊頻率掃描 (/nf=, /nf_type=, /nf_cnt=)
    /// /nf_type= sine、swcap、self 或 pen (預設 sine)
    /// /nf= 起始,結束,間隔 (kHz)；pen 另加 ,筆訊號 (1~4),筆類型
    /// /nf_cnt= 每個頻率量測的 frame 數 (1~255，預設 10)
    /// </summary>
    public class NoiseScan
    {
        #region Variable Define
        public NoiseType Type = NoiseType.Sine;
        public int Start, End, Step;
        public int Frames = 10;
        public int PenSignal = 0;
        public string PenType = "";
        /// <summary>
        /// 參數錯誤的說明
        /// </summary>
        public string Error = "";
        #endregion

        /// <summary>
        /// 解析參數，錯誤回傳對應的 ErrorCodes
        /// </summary>
        public static ErrorCodes Parse(string str_nf, string str_nf_type, string str_nf_cnt, out NoiseScan scan)
        {
            // The instance is created before any check, so scan is never null on return; on
            // failure its Error holds the message that goes with the returned code.
            scan = new NoiseScan();

            // The frequency range and its error code of each type; pen signals share the sine range.
            int iMin = 50, iMax = 500;
            ErrorCodes range_err = ErrorCodes.ITS_ERR_NOISE_FRQ_SINE_PARAMS_NUMBERS_NG;
            // A null type means sine. The string switch is case-sensitive, so "Sine" or "SINE"
            // falls to the default branch and fails.
            switch (str_nf_type ?? "sine")
            {
                case "sine":
                    break;
                case "pen":
                    scan.Type = NoiseType.Pen;
                    break;
                case "swcap":
                    scan.Type = NoiseType.SwCap;
                    iMin = 10;
                    iMax = 300;
                    range_err = ErrorCodes.ITS_ERR_NOISE_FRQ_SWCAP_PARAMS_NUMBERS_NG;
                    break;
                case "self":
                    scan.Type = NoiseType.Self;
                    iMin = 10;
                    iMax = 300;
                    range_err = ErrorCodes.ITS_ERR_NOISE_FRQ_SELF_PARAMS_NUMBERS_NG;
                    break;
                default:
                    return scan.Fail(ErrorCodes.ITS_ERR_NOISE_FRQ_TYPE_NG, "/nf_type= takes sine, swcap, self or pen");
            }

            // A null /nf= becomes one empty field, which fails the field-count check below.
            string[] values = (str_nf ?? "").Split(',');
            int[] freq = new int[3];
            // The count is checked before any indexing, so values[0..2] always exist here. Pen
            // needs 5 fields and the others need 3, but only the first three are parsed as numbers
            // here.
            if (values.Length != ((scan.Type == NoiseType.Pen) ? 5 : 3) || !Enumerable.Range(0, 3).All(i => int.TryParse(values[i], out freq[i])))
                return scan.Fail(ErrorCodes.ITS_ERR_NOISE_FRQ_PARAMS_NUMBERS_NG, "/nf= takes start,end,step (pen: and signal,pen type)");
            scan.Start = freq[0];
            scan.End = freq[1];
            scan.Step = freq[2];
            // Only Start is checked against iMin and only End against iMax; with Start <= End both
            // then lie in range. Sine 50,500,10 passes and gives 46 points.
            if (scan.Start < iMin || scan.End > iMax || scan.Start > scan.End || scan.Step <= 0)
                return scan.Fail(range_err, string.Format("/nf= of {0} takes {1}~{2} kHz, start <= end, step > 0", scan.Type, iMin, iMax));

            if (scan.Type == NoiseType.Pen)
            {
                // values[3] and values[4] exist because pen already required exactly 5 fields.
                if (!int.TryParse(values[3], out scan.PenSignal) || scan.PenSignal < 1 || scan.PenSignal > 4)
                    return scan.Fail(ErrorCodes.ITS_ERR_NOISE_FRQ_PEN_SIGNAL_NG, "the pen signal takes 1~4");
                scan.PenType = values[4].Trim();
                if (scan.PenType.Length == 0)
                    return scan.Fail(ErrorCodes.ITS_ERR_NOISE_FRQ_PEN_TYPE_EMPTY, "the pen type is empty");
            }

            // If /nf_cnt= is absent, Frames keeps its default of 10.
            if (str_nf_cnt != null && (!int.TryParse(str_nf_cnt, out scan.Frames) || scan.Frames < 1 || scan.Frames > 255))
                return scan.Fail(ErrorCodes.ITS_ERR_NOISE_FRQ_FRAME_CNT_NG, "/nf_cnt= takes 1~255");

            return ErrorCodes.ITS_ERR_NO_NG;
        }

        /// <summary>
        /// Stores the message and passes the code through, so each check can end with a single
        /// return scan.Fail(...).
        /// </summary>
        ErrorCodes Fail(ErrorCodes code, string strError)
        {
            Error = strError;
            return code;
        }

        /// <summary>
        /// 逐一量測每個頻率並印出表格
        /// </summary>
        public ErrorCodes Run(DeviceMain device, Action<string, object[]> print)
        {
            print("Noise frequency scan: {0}{1}, {2} frames\r\n", new object[] { Type, (Type == NoiseType.Pen) ? string.Format(" (signal {0}, {1})", PenSignal, PenType) : "", Frames });
            print("Freq(kHz)\tMax\tAvg\r\n", new object[0]);
            // The last point is the largest Start + k*Step not above End. For example, 10,300,40
            // measures 10, 50, ..., 290 and never 300.
            for (int freq = Start; freq <= End; freq += Step)
            {
                int max, avg;
                // The first device failure stops the scan and returns ITS_ERR_OTHERS_NG; rows
                // already printed stay printed. PenSignal is passed for every type and stays 0
                // unless the type is pen.
                if (!device.NoiseFrequency(Type, freq, Frames, PenSignal, out max, out avg))
                    return ErrorCodes.ITS_ERR_OTHERS_NG;
                print("{0}\t{1}\t{2}\r\n", new object[] { freq, max, avg });
            }
            return ErrorCodes.ITS_ERR_NO_NG;
        }
    }
}
