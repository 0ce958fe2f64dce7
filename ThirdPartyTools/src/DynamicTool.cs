/*
 * Collects unrelated helpers as instance methods: native thread and mouse-capture calls, caller
 * lookup from the stack, padding and path utilities, busy-wait delays, a daily debug log, hex and
 * bit conversions, SHA-256 and CRC digests, counter-run checks, and splitting and rejoining files.
 * The only shared state is the static lock, so log writes from every instance and thread take
 * turns. Several methods build on others: TerminateThreadAPI logs through Save_DBG_Log,
 * WaitUntilFinish polls through Delay_ms, and DecToHex parses the text from IntToHexStr. splitFile
 * writes numbered .vin parts that MergeFiles joins back in list order and deleteVinFiles removes.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Reflection;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using System.Globalization;
using System.Data;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using System.Xml.Linq;

namespace ThirdPartyTools
{
    /// <summary>
    /// 自定義工具
    /// </summary>
    public class DynamicTool
    {
        /// <summary>
        /// Static, so one lock covers all instances; each Save_DBG_Log call holds it for the whole
        /// open, write and close of the log file.
        /// </summary>
        private static System.Threading.ReaderWriterLockSlim LogWriteLock = new System.Threading.ReaderWriterLockSlim();



        /// <summary>
        /// 情境資訊
        /// </summary>
        [Flags]
        public enum DBG_Level
        {
            /// <summary>
            /// Zero adds no optional lines, and a zero flag can't be tested with &amp;, since x
            /// &amp; 0 is always 0. The other values are separate hex bits, so they combine with |:
            /// Namespace | Function is 0x101.
            /// </summary>
            FullName = 0x0,
            /// <summary>
            /// 命名空間
            /// </summary>
            Namespace = 0x1,
            /// <summary>
            /// 類別名稱
            /// </summary>
            Class = 0x10,
            /// <summary>
            /// 函式名稱
            /// </summary>
            Function = 0x100,

        }// end of [Flags] enum DBG_Level

        /// <summary>
        /// 強制刪除執行緒，HANDLE ThreadHandle，DWORD ExitCode
        /// </summary>
        /// <param name="hThread"></param>
        /// <param name="dwExitCode"></param>
        /// <returns></returns>
        public Boolean TerminateThreadAPI(int hThread, uint dwExitCode)
        {
            // Logs first, and only when the dbg folder exists, then passes the handle and exit
            // code to kernel32's TerminateThread and returns its result.
            Save_DBG_Log("TerminateThreadAPI");
            return NativeMethods.TerminateThread(hThread, dwExitCode);
        }// end of Boolean TerminateThreadAPI(int hThread, uint dwExitCode)

        /// <summary>
        /// 強制釋放軌跡圈選器
        /// </summary>
        /// <returns></returns>
        public Boolean ReleaseCaptureAPI()
        {
            return NativeMethods.ReleaseCapture();
        }// end of Boolean ReleaseCaptureAPI()

        /// <summary>
        /// 回傳呼叫此函式之實體父類資訊
        /// </summary>
        /// <param name="_Level">情境資訊</param>
        /// <returns></returns>
        public String GetParentInfo(DBG_Level _Level)
        {
            String ParentInfo = "";

            // 建立實體的呼叫端 method 跟 stack 的資訊 
            StackTrace st = new StackTrace(true);
            // Frame 0 is this method and frame 1 its caller, so frame 2 is the method that called
            // the caller. The result describes the caller's caller, not the method that asks.
            System.Reflection.MethodBase callingMethod = st.GetFrame(2).GetMethod();

            #region << 依情況取得資訊 >>
            // 1.只取得命名空間
            if ((_Level & DBG_Level.Namespace) == DBG_Level.Namespace)
                ParentInfo += String.Format("Namespace : {0}\n", callingMethod.DeclaringType.Namespace);

            // 2.只取得類別名稱
            if ((_Level & DBG_Level.Class) == DBG_Level.Class)
                ParentInfo += String.Format("Class Name : {0}\n", callingMethod.DeclaringType.Name);
        

            // 取得呼叫端的類別名稱 
            ParentInfo += String.Format("FullName Class Name : {0}\n", callingMethod.DeclaringType.FullName);

            // 3.只取得函式名稱
            if ((_Level & DBG_Level.Function) == DBG_Level.Function)
                ParentInfo += String.Format("Function Name : {0}\n", callingMethod.Name);
            #endregion

            // With Namespace | Class | Function, the result has four lines in this order:
            // namespace, class name, full class name, method name. The full-name line is added for
            // every level, including 0.
            return ParentInfo;
        }// end of String GetParentInfo(DBG_Level _Level)

        /// <summary>
        /// 右邊補上特定字元
        /// </summary>
        /// <param name="strKeyWord">原始字串</param>
        /// <param name="inlen">補0後要顯示的最小長度</param>
        /// <param name="ChString">要塞的字元</param>
        /// <returns></returns>
        public String AppendRight(String strKeyWord, int inlen, char ChString)
        {
            // PadRight returns the string unchanged when it is already inlen long or longer;
            // ("AB", 4, '*') gives "AB**".
            return strKeyWord.PadRight(inlen, ChString);
        }// end of String AppendRight(String strKeyWord, int inlen, char ChString) 

        /// <summary>
        /// 左邊補上特定字元
        /// </summary>
        /// <param name="strKeyWord">原始字串</param>
        /// <param name="inlen">補0後要顯示的最小長度</param>
        /// <param name="ChString">要塞的字元</param>
        /// <returns></returns>
        public String AppendLeft(String strKeyWord, int inlen, char ChString)
        {
            // ("7", 3, '0') gives "007"; a string of at least inlen characters comes back
            // unchanged.
            return strKeyWord.PadLeft(inlen, ChString);
        }// end of String AppendLeft(String strKeyWord, int inlen, char ChString) 

        /// <summary>
        /// 合併絕對路徑(所給參數要轉換為ABS才不會有某些路徑上的異常)
        /// </summary>
        /// <param name="basePath"></param>
        /// <param name="targetPath"></param>
        /// <returns></returns>
        public String CombineAbsolutePath(String basePath, String targetPath)
        {
            // Path.Combine returns targetPath alone when it is rooted, so basePath only counts for
            // relative targets.
            String input = Path.Combine(basePath, targetPath);
            // GetFullPath resolves "." and ".." and roots a relative base at the current
            // directory: ("C:\a\b", "..\c") gives "C:\a\c".
            return Path.GetFullPath(input);
        }// end of String CombineAbsolutePath(String basePath, String targetPath)

        /// <summary>
        /// 取得相對路徑
        /// </summary>
        /// <param name="fromPath"></param>
        /// <param name="toPath"></param>
        /// <returns></returns>
        public String GetRelativePath(String fromPath, String toPath)
        {
            if (string.IsNullOrEmpty(fromPath))
            {
                throw new ArgumentNullException(String.Format("ArgumentNullException : {0}", fromPath));
            }
            if (string.IsNullOrEmpty(toPath))
            {
                throw new ArgumentNullException(String.Format("ArgumentNullException : {0}", toPath));
            }
            // Both arguments must be absolute paths or URIs, because new Uri(string) throws
            // UriFormatException for a relative one.
            Uri fromUri = new Uri(fromPath);
            Uri toUri = new Uri(toPath);
            if (fromUri.Scheme != toUri.Scheme) { return toPath; } // path can't be made relative.

            if (fromUri.Scheme.Equals("file", StringComparison.InvariantCultureIgnoreCase) &&
                !fromPath.EndsWith("/", StringComparison.OrdinalIgnoreCase) &&
                !fromPath.EndsWith(@"\", StringComparison.OrdinalIgnoreCase))
            {
                // MakeRelativeUri treats the last segment of a path without a trailing separator
                // as a file. From "C:\a\b" to "C:\a\b\c\d.txt", this gives "c\d.txt" rather than
                // "b/c/d.txt".
                fromUri = new Uri(fromPath + Path.DirectorySeparatorChar);
            }

            Uri relativeUri = fromUri.MakeRelativeUri(toUri);
            // Uri escapes characters such as spaces as %20; unescaping turns the relative path
            // back into plain text.
            String relativePath = Uri.UnescapeDataString(relativeUri.ToString());
            if (toUri.Scheme.Equals("file", StringComparison.InvariantCultureIgnoreCase))
            {
                // Uri results use '/', so file paths are switched to the platform separator; other
                // schemes keep '/'.
                relativePath = relativePath.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
            }
            return relativePath;
        }// end of String GetRelativePath(String fromPath, String toPath)
        /// <summary>
        /// 微秒延遲
        /// </summary>
        /// <param name="delay_Time"></param>
        public void Delay_us(long delay_Time)
        {
            Stopwatch mywatch = new Stopwatch();
            mywatch.Start();
            Double iChkTime = 0.0;
            do
            {
                // Elapsed milliseconds times 1000 gives microseconds. The loop spins the thread
                // without yielding and exits only once elapsed time exceeds delay_Time, so even 0
                // spins briefly.
                iChkTime = (mywatch.Elapsed.TotalMilliseconds) * 1000;
            } while (iChkTime <= delay_Time);
        }// end of void Delay_us(long delay_Time)

        /// <summary>
        /// 毫秒延遲
        /// </summary>
        /// <param name="delay_Time"></param>
        public void Delay_ms(long delay_Time)
        {
            try
            {
                Stopwatch mywatch = new Stopwatch();
                mywatch.Start();
                do
                {
                    // For delays of 10 ms or more, every spin pumps the Windows Forms message
                    // queue so a UI thread keeps painting. Other event handlers can therefore run
                    // during the wait. Shorter delays spin without pumping.
                    if (delay_Time >= 10)
                    {
                        System.Windows.Forms.Application.DoEvents();
                    }
                } while (mywatch.ElapsedMilliseconds < delay_Time);
                mywatch.Reset();
            }
            catch(Exception e)
            {
                // A failure is only printed, and the delay ends early without telling the caller.
                Console.WriteLine(e.Message);
            }


        }// end of void Delay_ms(long delay_Time)

        /// <summary>
        /// 記錄LOG
        /// </summary>
        /// <param name="str"></param>
        /// <param name="cs_tmp_log"></param>
        public void Save_DBG_Log(String str, params Object[] cs_tmp_log)
        {
            // Logging is off unless a "dbg" folder exists under the application base directory;
            // the folder is never created here.
            String TmpLogPath = System.AppDomain.CurrentDomain.BaseDirectory + "dbg";
            if (!Directory.Exists(TmpLogPath))
                return;

            // One file per day, named from the current date as year_month_day with a .txt
            // extension.
            String LogFileName = DateTime.Now.ToString("yyyy_MM_dd");
            String TmpPath = String.Format("{0}\\{1}.txt", TmpLogPath, LogFileName);

            try
            {
                //鎖緊
                LogWriteLock.EnterWriteLock();
                // Append creates the file when it is missing and writes at its end;
                // FileShare.Write lets other writers open it at the same time.
                using (var fs = new FileStream(TmpPath, FileMode.Append, FileAccess.Write, FileShare.Write))
                {
                    using (var sw = new StreamWriter(fs, Encoding.UTF8))
                    {
                        // Each entry starts with the local time as hour_minute_second_millisecond
                        // and a tab.
                        sw.Write("{0:HH_mm_ss_fff}\t", DateTime.Now);

                        // Without arguments, str is written as it is. With arguments, it is a
                        // composite format string, so literal braces in it must be doubled.
                        if (cs_tmp_log.Length == 0)
                        {
                            sw.WriteLine(str);
                        }
                        else
                        {
                            sw.WriteLine(str, cs_tmp_log);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
            finally
            {
                //放開
                LogWriteLock.ExitWriteLock();
            }
        }// end of void Save_DBG_Log(String str, params Object[] cs_tmp_log)

        /// <summary>
        /// 16進制字串轉int
        /// </summary>
        /// <param name="str"></param>
        /// <param name="HexType"></param>
        /// <param name="ErrStr"></param>
        /// <returns></returns>
        public int HexStringToInt(String str, HEX_TYPE HexType, out String ErrStr)
        {
            String HexStr = "";

            // Input is normalized first: " 0x12,34 " becomes "1234".
            str = str.Trim().ToUpper();
            if(str.Contains("0X"))
            {
                str = str.Replace("0X", "");
            }
            if(str.Contains(","))
            {
                str = str.Replace(",", "");
            }

            ErrStr = "";

            // Up to 8 hex digits (32 bits) are accepted. Longer input returns int.MaxValue and
            // sets ErrStr; otherwise ErrStr stays empty.
            if (str.Length > 8)
            {
                ErrStr = String.Format("HexToInt over spec! : {0}", str);
                return int.MaxValue;
            }

            //大到小
            if (HexType == HEX_TYPE.LITTLE_ENDIAN)
            {
                // Byte pairs need an even count, so "12345" becomes "012345".
                if (str.Length % 2 != 0)
                {
                    str = str.Insert(0, "0");
                }

                int length = str.Length / 2;
                // Pairs are read from last to first: "123456" becomes "563412", which parses as
                // 0x563412.
                for (Int32 j = length; j != 0; j--)
                {
                    HexStr += str.Substring((j * 2) - 2, 2);
                }
            }
            else
            {
                HexStr = str;
            }

            if (!string.IsNullOrEmpty(HexStr))
            {
                // HexNumber reads 8 digits as a two's-complement value, so "FFFFFFFF" gives -1; a
                // non-hex character throws FormatException.
                return Int32.Parse(HexStr, System.Globalization.NumberStyles.HexNumber);
            }

            // Input that is empty after cleanup returns 0.
            return 0;
        }// end of int HexStringToInt(String str, HEX_TYPE HexType, out String ErrStr)

        /// <summary>
        /// int轉16進位字串
        /// </summary>
        /// <param name="inNum"></param>
        /// <param name="iLen"></param>
        /// <param name="HexType"></param>
        /// <returns></returns>
        public String IntToHexStr(int inNum, int iLen, HEX_TYPE HexType)
        {
            string HexStr = "";
            string Value = "";

            // iLen is a byte count, so each byte takes two digits: with iLen 2 the format is "X04"
            // and 0x1234 gives "1234".
            HexStr = inNum.ToString(String.Format("X0{0}", iLen * 2));

            if (HexType == HEX_TYPE.LITTLE_ENDIAN)
            {
                // Pairs are taken from the end, so 0x1234 with iLen 2 gives "0x34,0x12,".
                for (int j = iLen * 2; j > 0; j = j - 2)
                    Value = Value + "0x" + HexStr.Substring(j - 2, 2) + ",";
            }
            else if (HexType == HEX_TYPE.BIG_ENDIAN)
            {
                // Pairs are taken from the start, so 0x1234 with iLen 2 gives "0x12,0x34,".
                for (int j = 0; j < iLen * 2; j = j + 2)
                    Value = Value + "0x" + HexStr.Substring(j, 2) + ",";
            }

            // Drops the trailing comma left by the loops.
            return Value.Remove(Value.Length - 1);
        }// end of String IntToHexStr(int inNum, int iLen, HEX_TYPE HexType)

        /// <summary>
        /// 10進位轉16進位陣列
        /// </summary>
        /// <param name="inNum"></param>
        /// <param name="iLen"></param>
        /// <param name="HexType"></param>
        /// <returns></returns>
        public Int32[] DecToHex(int inNum, int iLen, HEX_TYPE HexType)
        {
            string[] DataStr = IntToHexStr(inNum, iLen, HexType).Split(',');

            // Convert.ToInt32 with base 16 accepts the "0x" prefix, so "0x34,0x12" becomes { 0x34,
            // 0x12 }.
            return DataStr.Select(x => (Convert.ToInt32(x, 16))).ToArray();
        }// end of Int32[] DecToHex(int inNum, int iLen, HEX_TYPE HexType)

        /// <summary>
        /// 清空字串陣列內部資料
        /// </summary>
        /// <param name="inCMDLen"></param>
        /// <param name="strData"></param>
        /// <param name="DefaultValue"></param>
        public void ClearBuff(ref Int32 inCMDLen, ref String[,] strData, String DefaultValue)
        {
            // Resets the caller's command length along with the buffer.
            inCMDLen = 0;

            int TmpCol = strData.GetLength(0);
            int TmpRow = strData.GetLength(1);

            for (int i = 0; i < TmpCol; i++)
                for (int j = 0; j < TmpRow; j++)
                    strData[i, j] = String.IsNullOrEmpty(DefaultValue) ? null : DefaultValue;
        }// end of void ClearBuff(ref Int32 inCMDLen, ref String[,] strData, String DefaultValue)

        /// <summary>
        /// 依照byte[]取得sha_256值
        /// </summary>
        /// <param name="inArr"></param>
        /// <returns></returns>
        public String ReturnSHA_256_byRange(Byte[] inArr)
        {
            using (SHA256 sha256 = SHA256.Create())
            {
                byte[] Tmpbytes = sha256.ComputeHash(inArr);
                StringBuilder builder = new StringBuilder();
                for (int i = 0; i < Tmpbytes.Length; i++)
                {
                    // Each of the 32 hash bytes becomes two uppercase hex digits, 64 characters in
                    // all.
                    builder.Append(Tmpbytes[i].ToString("X2"));
                }
                return builder.ToString();
            }
        }// end of String ReturnSHA_256_byRange(Byte[] inArr)

        /// <summary>
        /// 依照byte[]取得crc16值
        /// </summary>
        /// <param name="inArr"></param>
        /// <param name="StartAddr"></param>
        /// <param name="Length"></param>
        /// <returns></returns>
        public UInt32 ReturnCRC16_byRange(byte[] inArr,UInt32 StartAddr, UInt32 Length)
        {
            CRC_CCITT Tmpcrc_ccitt = new CRC_CCITT();
            UInt32 Seed = 0x8408;
            Tmpcrc_ccitt.Init();
            // The two CRC helpers differ only in how the span is given: a start and a length here,
            // a start and an end address in ReturnCRC16_byAddress. Both start from Init and use
            // the same seed.
            Tmpcrc_ccitt.Update_Range(inArr, StartAddr, Length, Seed);

            return Tmpcrc_ccitt.GetDigest();
        }// end of UInt32 ReturnCRC16_byRange(UInt32 StartAddr, UInt32 Length)

        /// <summary>
        /// 依照byte[]取得crc16值
        /// </summary>
        /// <param name="inArr"></param>
        /// <param name="StartAddr"></param>
        /// <param name="EndAddr"></param>
        /// <returns></returns>
        public UInt32 ReturnCRC16_byAddress(byte[] inArr ,UInt32 StartAddr, UInt32 EndAddr)
        {
            CRC_CCITT Tmpcrc_ccitt = new CRC_CCITT();
            UInt32 Seed = 0x8408;
            Tmpcrc_ccitt.Init();
            Tmpcrc_ccitt.Update_Addr(inArr, StartAddr, EndAddr, Seed);

            return Tmpcrc_ccitt.GetDigest();
        }// end of UInt32 ReturnCRC16_byAddress(UInt32 StartAddr, UInt32 EndAddr)

        /// <summary>
        /// 修改bit值
        /// </summary>
        /// <param name="_Resource"></param>
        /// <param name="_Mask"></param>
        /// <param name="flag"></param>
        /// <returns></returns>
        public UInt32 SetIntegerSomeBit(UInt32 _Resource, Int32 _Mask, Boolean flag)
        {
            // Sets or clears one bit: (0b1010, 0, true) gives 0b1011 and (0b1010, 1, false) gives
            // 0b1000. C# uses only the low 5 bits of the shift count, so _Mask 33 acts as 1.
            if (flag)
                _Resource |= (UInt32)(1 << _Mask);
            else
                _Resource &= ~(UInt32)(1 << _Mask);

            return _Resource;
        }// end of UInt32 SetIntegerSomeBit(UInt32 _Resource, Int32 _Mask, Boolean flag)

        /// <summary>
        /// 修改bit值
        /// </summary>
        /// <param name="_Resource"></param>
        /// <param name="_Mask"></param>
        /// <param name="flag"></param>
        /// <returns></returns>
        public Int32 SetIntegerSomeBit(Int32 _Resource, Int32 _Mask, Boolean flag)
        {
            // Same as the UInt32 overload, except that bit 31 is the sign bit, so setting it makes
            // the result negative.
            if (flag)
                _Resource |= (1 << _Mask);
            else
                _Resource &= ~(1 << _Mask);

            return _Resource;
        }// end of UInt32 SetIntegerSomeBit(Int32 _Resource, Int32 _Mask, Boolean flag)

        /// <summary>
        /// 摳指定bit值
        /// </summary>
        /// <param name="_Resource"></param>
        /// <param name="_Mask"></param>
        /// <returns></returns>
        public Int32 GetIntegerSomeBit(Int32 _Resource, Int32 _Mask)
        {
            // Returns 0 or 1: (6, 1) shifts 0b110 to 0b11, and & 1 gives 1.
            return (_Resource >> _Mask) & 1;
        }

        /// <summary>
        /// 數值的連續性檢查檢查 目的在於Aging中的COUNTER檢查
        /// </summary>
        /// <param name="numList"></param>
        /// <param name="iTolerance"></param>
        /// <returns></returns>
        public Boolean IsContinuous(List<Int32> numList, Int32 iTolerance)
        {
            int ContinuousNum = 0;
            for (int i = 0; i < numList.Count() ; i++ )
            {
                // Each step compares item i with item i + 1, so the loop stops at the last item.
                // Lists with fewer than two items return false.
                if (i == numList.Count() - 1)
                    break;

                int TmpRank = numList[i + 1] - (numList[i]);

                // A step counts as rising when the next value is at least 1 higher; an equal or
                // lower value resets the run. [5, 6, 7, 7] with tolerance 2 returns true after
                // 5→6→7.
                ContinuousNum = (TmpRank < 1) ? 0 : ContinuousNum + 1;

                if (ContinuousNum >= iTolerance)
                    return true;
            }

            return false;
        }// end of Boolean IsContinuous(List<Int32> numList, Int32 iTolerance)

        /// <summary>
        /// 數值的連續ELE 檢查 目的在於Aging中的COUNTER檢查
        /// </summary>
        /// <param name="numList"></param>
        /// <param name="iTolerance"></param>
        /// <returns></returns>
        public Int32 ContinuousCount(List<Int32> numList, Int32 iTolerance)
        {
            Int32 ContinuousNum = 0;
            Int32 errCount = 0;
            Boolean ContinuousFlag = false;
            for (int i = 0; i < numList.Count(); i++)
            {
                if (i == numList.Count() - 1)
                    break;

                Int32 TmpRank = numList[i + 1] - (numList[i]);

                ContinuousFlag = (TmpRank < 1) ? false : true;
                ContinuousNum = (ContinuousFlag) ? ContinuousNum + 1 : 0;//如果有大於就累加

                // Each step from the point where the run reaches the tolerance adds one. [1, 2, 3,
                // 4, 5] with tolerance 2 has runs 1, 2, 3, 4 and returns 3.
                if (ContinuousNum >= iTolerance)
                    errCount++;
            }

            return errCount;
        }



        /// <summary>
        /// Polls TmpFunc up to iTimeout + 1 times (once for a timeout of 0 or less), with a 1 ms
        /// busy wait after each call, including the one that succeeds. Returns the last result, so
        /// false means it timed out.
        /// </summary>
        public Boolean WaitUntilFinish( CALLBACK TmpFunc, Int32 iTimeout)
        {
            Boolean _isFinished = false;
            Int32 iTimeLimit = iTimeout;
            do
            {
                _isFinished = TmpFunc();
                Delay_ms(1);//Each waiting scan is 1 ms.
                if (_isFinished == true)
                    break;
            } while (iTimeLimit-- > 0);
                
            return _isFinished;
        }

        public void deleteVinFiles(String recvdfileName)
        {
            // recvdfileName is a folder here; GetFiles returns paths that start with that folder.
            String[] Tmpfiles = Directory.GetFiles(recvdfileName, "*.vin");
            for (int i = 0, j = Tmpfiles.Length; i < j; i++)
            {

                // Keeps files whose full path contains the folder's last name segment.
                if (Tmpfiles[i].IndexOf(System.IO.Path.GetFileName(recvdfileName)) > -1)
                    File.Delete(Tmpfiles[i]);
            }
        }

        public int splitFile(FileInfo file, double fileSize, String tmpPath)
        {
            // fileSize is in MB, and each part holds up to about 1 MB: 2.5 gives 3 parts.
            int count = (int)Math.Ceiling(fileSize / (1));//切成多少個檔案

            // The part size is rounded up to whole MB and converted to bytes: 2.5 / 3 ≈ 0.83
            // rounds to 1, which is 1048576 bytes.
            int outFileSize = (int)Math.Ceiling(fileSize / count) * 1024 * 1024;

            System.IO.FileStream Tmpfs = new System.IO.FileStream(file.ToString(), System.IO.FileMode.OpenOrCreate
                , System.IO.FileAccess.Read);
            string shortFileName = System.IO.Path.GetFileName(Tmpfs.Name);

            for (int i = 0; i < count; i++)
            {
                // For "data.bin" split into 3, the second part is
                // "<tmpPath>\data.bin.Part2_3.vin".
                string vinName = String.Format("{0}\\{1}.Part{2}_{3}.vin"
                    , tmpPath, shortFileName, i + 1, count);//檔名格式：原檔名＋ (i + 1) ＋vin
                if (!System.IO.Directory.Exists(tmpPath))
                    System.IO.Directory.CreateDirectory(tmpPath);
                // OpenOrCreate would keep an old file's tail past the new bytes, so any existing
                // part is deleted first.
                if (System.IO.File.Exists(vinName))
                    System.IO.File.Delete(vinName);
                System.IO.FileStream outFs = new System.IO.FileStream(vinName
                    , System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Write);
                int fileRead = 0;

                byte[] buffer = new byte[outFileSize];

                // One Read per part; the last part holds whatever is left and may be shorter.
                if ((fileRead = Tmpfs.Read(buffer, 0, outFileSize)) > 0)
                {
                    outFs.Write(buffer, 0, fileRead);
                }
                outFs.Close();
            }
            Tmpfs.Close();

            return count;
        }

        private class NativeMethods
        {
            /// <summary>
            /// Native entry points called through P/Invoke by the two API wrappers above.
            /// </summary>
            [DllImport("user32.dll")]
            public static extern Boolean ReleaseCapture();          // 強制釋放鼠標捕获

            [DllImport("kernel32.dll")]
            public static extern Boolean TerminateThread(int hThread, uint dwExitCode);     // 中止執行緒
        }// end of class NativeMethods

        public String MergeFiles(List<String> recvdfileName, String _Pattern)
        {
            // The pattern is matched on the first name only; the whole match is removed to get the
            // original file name, e.g. ".Part1_3.vin" from "data.bin.Part1_3.vin".
            Match Tmpmatch = Regex.Match(recvdfileName[0], _Pattern);
            //轉成原檔名
            String replacedName = Regex.Replace(recvdfileName[0], Tmpmatch.Groups[0].Value, "");

            String dirName = Path.GetDirectoryName(replacedName);

            // Lists every .vin file in the target folder; each part is looked up in this list.
            List<String> AllvinFilePath = Directory.GetFiles(dirName, "*.vin").ToList();//讀取所有散開的檔案名稱

            // Create truncates an existing file, so no old bytes stay past the merged data.
            FileStream TmpFs = new FileStream(replacedName, FileMode.Create, FileAccess.Write);//開啟原檔

            if (TmpFs != null)
                TmpFs.Flush();

            foreach (var item in recvdfileName)
            {

                // Parts are appended in list order, each from the first .vin file whose path
                // contains the list item; an item with no match is skipped.
                if (AllvinFilePath.Exists(x => x.Contains(item)))
                {
                    String tempvinFile = AllvinFilePath.Find(x => x.Contains(item));



                    FileInfo fInfo = new FileInfo(tempvinFile);
                    // The read size equals the part's length, so a part usually arrives in one
                    // Read; the loop ends when Read returns 0.
                    int blockSize = (int)fInfo.Length;//取得檔案的大小
                    int fileRead = 0;
                    byte[] buffer = new byte[51200000];
                    FileStream fs = new FileStream(tempvinFile, FileMode.OpenOrCreate, FileAccess.Read);//開啟檔案
                    while ((fileRead = fs.Read(buffer, 0, blockSize)) > 0)
                    {
                        TmpFs.Write(buffer, 0, fileRead);
                    }
                    fs.Close();

                    // Deletes the path as written in the list once its bytes are copied.
                    System.IO.File.Delete(item);
                }

            }
            TmpFs.Close();

            return replacedName;
        }

        public double converToMB(Int64 fileLength)
        {
            // Divides by 1024 twice: 3145728 bytes gives 3.0.
            return (double)fileLength / 1024f / 1024f;

        }

        public void SaveBinFile(String fileName, Byte[] _ByteArray,out String RealPath)
        {
            String _FileName = Path.GetFileName(fileName);
            String _FileNameBak = _FileName;
            int _num = 1;
            RealPath = fileName;

            // 檔名重複的話加上序號區分
            while (File.Exists(fileName))
            {
                String _UTCName = Path.GetFileNameWithoutExtension(_FileNameBak);
                String _Extetion = Path.GetExtension(_FileNameBak);

                fileName = String.Format("{0}\\{1}_{2}{3}", Path.GetDirectoryName(fileName), _UTCName, _num++, _Extetion);

            }

            RealPath = fileName;
            FileStream fs = new FileStream(RealPath, FileMode.Create);
            BinaryWriter bw = new BinaryWriter(fs);

            bw.Write(_ByteArray, 0, _ByteArray.Length);

            bw.Close();
            fs.Close();
        }
    }
}
