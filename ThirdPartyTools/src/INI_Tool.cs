/*
 * Reads and writes values in one INI file whose path is fixed at construction. The constructor
 * first normalises the file: a file with a byte-order mark, or one that is not valid UTF-8, is
 * rewritten without blank lines. Single-value reads go through parse_ini_str, which calls the
 * native ParseIniStr routine unless a NoIniCommonFlow directory exists, in which case it calls the
 * Win32 profile functions. Section and key listings build on IniReadAllContains, which retries
 * with a doubled buffer when the text does not fit. Most writes go through Win32 calls, but
 * IniWriteValueW edits the whole file in managed code.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;

namespace ThirdPartyTools
{
    /// <summary>
    /// INI檔案的存取器
    /// </summary>
    public class INI_Tool
    {
        #region Variable Define

        /// <summary>
        /// Checked and set only by Dispose(bool), so other methods keep working after Dispose.
        /// </summary>
        private bool bDisposed = false;
        string _FilePath = string.Empty;
        /// <summary>
        /// Buffer size for every single-value read: bytes on the native path and characters on the
        /// Win32 path. It is never changed.
        /// </summary>
        int iSize = 1024;
        /// <summary>
        /// Starting buffer for section reads. IniReadAllContains doubles it when a section does not
        /// fit and never shrinks it, so the larger size stays in use for later calls on this
        /// instance.
        /// </summary>
        int inCapacity = 4096;
        /// <summary>
        /// Chosen once in the constructor. True sends reads to ParseIniStr, false sends them to the
        /// Win32 profile functions.
        /// </summary>
        private bool use_commonflow = true;

        /// <summary>
        /// P/Invoke declarations: the kernel32 private-profile functions plus two ParseIniStr
        /// overloads. ParseIniStr takes the file name as a wide string but the section and key as
        /// narrow (LPStr) strings.
        /// </summary>
        private class NativeMethods
        {
            // 讀取ini中段落，回傳long型態
            [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
            public static extern int GetPrivateProfileSection(string section, IntPtr keyValue, int size, string filePath);

            // 讀取Ini檔案-> retVal (StringBuilder使用)
            [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
            public static extern int GetPrivateProfileString(string section, string key, string def, System.Text.StringBuilder retVal, int size, string filePath);

            // 讀取Ini檔案-> retVal (byte[]使用)
            [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
            public static extern int GetPrivateProfileString(string section, string key, string def, [MarshalAs(UnmanagedType.LPArray)] byte[] retVal, int size, string filePath);
            /// <summary>
            /// Char-array overload used by ReadAllSections. With a null section and key, Win32
            /// fills the buffer with every section name, each ending in a null character.
            /// </summary>
            [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
            public static extern int GetPrivateProfileString(
                string section,
                string key,
                string defaultValue,
                [In, Out] char[] value,
                int size,
                string filePath);

            // 將key和段落寫入檔案
            [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
            public static extern int WritePrivateProfileString(string section, string key, string val, string filePath);

            // 將key和段落寫入檔案，Unicode使用
            [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
            public static extern bool WritePrivateProfileStringW(string lpAppName, string lpKeyName, string lpString, string lpFileName);

            // 將key和段落寫入檔案，Unicode使用
            [DllImport("kernel32.dll")]
            public static extern bool WritePrivateProfileStringW(string lpAppName, byte[] lpKeyName, byte[] lpString, string lpFileName);

            // 寫入整個段落
            [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
            public static extern UInt32 WritePrivateProfileSection(
                [In] [MarshalAs(UnmanagedType.LPWStr)] string section,
                [In] [MarshalAs(UnmanagedType.LPWStr)] string lpString,
                [In] [MarshalAs(UnmanagedType.LPWStr)] string filePath
                );



            /// <summary>
            /// Byte-array overload used by parse_ini_str. Its return is taken as the number of
            /// bytes written, and a negative value means failure.
            /// </summary>
            [DllImport("CommonFlow.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern int ParseIniStr(
                [In, MarshalAs(UnmanagedType.LPWStr)] string filename,
                [In, MarshalAs(UnmanagedType.LPStr)] string section,
                [In, MarshalAs(UnmanagedType.LPStr)] string key,
                [In, Out, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U1)] byte[] str,
                int size);


            /// <summary>
            /// Char-array overload used for listings. A null key (or a null section as well) asks
            /// for null-separated entries, which the callers split on '\0'.
            /// </summary>
            [DllImport("CommonFlow.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern int ParseIniStr(
                [In, MarshalAs(UnmanagedType.LPWStr)] string filename,
                [In, MarshalAs(UnmanagedType.LPStr)] string section,
                [In, MarshalAs(UnmanagedType.LPStr)] string key,
                [In, Out, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U1)] char[] str,
                int size);
        };
        #endregion
        #region Function
        /// <summary>
        /// 建構值
        /// </summary>
        /// <param name="path"></param>
        public INI_Tool(string path)
        {
            // Every member uses this path. A relative path is resolved against the working
            // directory at the time of each call.
            _FilePath = path;

            // The file is read as UTF-8 (or the encoding of its byte-order mark) before any check.
            // When the file has a byte-order mark, these are the lines written back below.
            List<string> txt = File.ReadLines(path, System.Text.Encoding.UTF8).ToList();

            // Looks only at the first four bytes of the file.
            bool b = this.IsFileContainsBOM(path);//bom檔
            // The ANSI check runs only when there is no mark. An ANSI file is then re-read with
            // the current culture's ANSI code page, so its characters survive the rewrite below.
            if (!b && this.IsANSI_File(path))//ANSI無BOM，以 ANSI code page 讀出
            {
                // Forces the rewrite below for ANSI files as well.
                b = true;
                txt = File.ReadLines(path, Encoding.GetEncoding(CultureInfo.CurrentCulture.TextInfo.ANSICodePage)).ToList();
            }
            // A BOM-less file that decodes as UTF-8 skips this block, so its bytes and blank lines
            // are left as they are.
            if (b)
            {
                // Blank lines are dropped before rewriting.
                txt.RemoveAll(x => string.IsNullOrEmpty(x));
                // ToList has already read the whole file and closed it. WriteAllLines without an
                // encoding writes UTF-8 with no byte-order mark, so after construction a marked
                // file or an ANSI file is plain UTF-8.
                File.WriteAllLines(path, txt.ToArray());
            }

            // The folder is looked up relative to the working directory, and only once, so
            // creating it later has no effect on this instance.
            if (System.IO.Directory.Exists("NoIniCommonFlow")) use_commonflow = false;
        }

        /// <summary>
        /// A strict UTF-8 decoder throws on the first invalid byte sequence. Any exception during
        /// the first ReadLine marks the file as ANSI. Invalid bytes beyond what that first read
        /// decodes are not seen.
        /// </summary>
        private bool IsANSI_File(string _Path)
        {
            Encoding encoding = System.Text.Encoding.GetEncoding("utf-8", new EncoderExceptionFallback(), new DecoderExceptionFallback());

            bool bANSI = false;
            // Opening the file happens outside the try, so a missing file throws to the caller
            // instead of returning true.
            using (StreamReader reader = new StreamReader(_Path, encoding, true, 1024))
            {
                try
                {
                    reader.ReadLine();
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    bANSI = true;
                }
            }
            return bANSI;
        }
        /// <summary>
        /// The patterns recognised are EF BB BF, FF FE, FE FF, and 00 00 FE FF. A file shorter than
        /// four bytes leaves zeros in the unused positions of the buffer.
        /// </summary>
        private bool IsFileContainsBOM(string _Path)
        {
            byte[] fileHead = new byte[4];

            using (FileStream fs = new FileStream(_Path, FileMode.Open, FileAccess.Read))
            {
                fs.Read(fileHead, 0, 4);
            }

            if (fileHead.Length >= 3 && fileHead[0] == 0xef && fileHead[1] == 0xbb && fileHead[2] == 0xbf) //UTF-8
                return true;
            else if (fileHead[0] == 0xFF && fileHead[1] == 0xFE)//Unicode ok
                return true;
            else if (fileHead[0] == 0xFE && fileHead[1] == 0xFF)//unicode big endian byte order
                return true;
            else if (
                (fileHead[0] == 0 && fileHead[1] == 0 && fileHead[2] == 0xFE && fileHead[3] == 255))//UTF-32LE
                return true;
            else
                return false;
        }

        /// <summary>
        /// Runs Dispose(false), which only sets the flag.
        /// </summary>
        ~INI_Tool()
        {
            Dispose(false);
        }
        ///<summary>   
        ///執行完後將相關資源釋放（Unmanaged Resource）  
        ///</summary>   
        public void Dispose()
        {
            Dispose(true);
            // The finalizer is skipped once Dispose has run.
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// 傳出指定的行字串（ansi、utf-8、unicode、unicode big endien）
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="section"></param>
        /// <param name="key"></param>
        /// <param name="val"></param>
        /// <param name="size"></param>
        /// <returns></returns>
        private int parse_ini_str(string filename, string section, string key, out System.Text.StringBuilder val, int size)
        {
            // val is always a new builder, even on failure, so callers can test its Length instead
            // of the return code.
            val = new StringBuilder(size);
            if (use_commonflow)
            {
                // The buffer is counted in bytes, so a 1024-byte buffer holds fewer than 1024
                // characters when the value contains multi-byte UTF-8 text.
                byte[] str = new byte[size];
                int rs = NativeMethods.ParseIniStr(filename, section, key, str, size);
                // A negative return leaves val empty and passes the code back.
                if (rs < 0) return rs;
                // Only the first rs bytes are decoded. For example, "é" is returned as rs = 2
                // bytes and becomes a single character.
                val.Append(System.Text.Encoding.UTF8.GetString(str, 0, rs));
                return rs;
            }
            else
                return NativeMethods.GetPrivateProfileString(section, key, "", val, size, filename);
        }

        /// <summary>
        /// 讀取INI字串
        /// </summary>
        /// <param name="Section"></param>
        /// <param name="Key"></param>
        /// <param name="DefaultValue"></param>
        /// <returns></returns>
        public string IniReadValue(string Section, string Key, string DefaultValue)
        {
            StringBuilder temp;

            // The return code is ignored. A missing key, an empty value and a native failure all
            // leave temp empty, and each gives DefaultValue.
            parse_ini_str(_FilePath, Section, Key, out temp, this.iSize);
            if (temp.Length > 0)
            {
                return temp.ToString();
            }
            else
            {
                return DefaultValue;
            }
        }

        /// <summary>
        /// 讀取INI字串
        /// </summary>
        /// <param name="Section"></param>
        /// <param name="Key"></param>
        /// <param name="DefaultValue"></param>
        /// <returns></returns>
        public string IniReadValue_Unicode(string Section, string Key, string DefaultValue)
        {
            StringBuilder temp;

            parse_ini_str(_FilePath, Section, Key, out temp, iSize);
            if (temp.Length > 0)
            {
                // The read text is passed through StringTool.Unicode_To_Str, pairing with
                // IniWriteValue_Unicode.
                return StringTool.Unicode_To_Str(temp.ToString());
            }
            else
            {
                return DefaultValue;
            }
        }

        /// <summary>
        /// 讀取所有Sections，可得到sector清單
        /// </summary>
        /// <param name="SectionList"></param>
        public void ReadAllSections(ref StringCollection SectionList)
        {
            // Starts at 1024 characters and doubles on each retry.
            int size = 1024;

            if (use_commonflow)
            {
                // ini 已經有utf-8最佳偵測，所以不用陣列型態
                // 先分配1024個字節，大於1024會反應不足.
                while (true)
                {
                    char[] str = new char[size];

                    // 傳回值是取得字串的長度
                    //獲取節的名字以及‘=’以后的内容，NULL表示兩段（配置小節，配置项内容）以‘\0’结束
                    int bufferLeng = NativeMethods.ParseIniStr(this._FilePath, null, null, str, size);

                    // 大於0代表有找微正確起始點
                    if (bufferLeng >= 0)
                    {
                        //利用split去掉特殊字元再一次回傳
                        String getStr = new String(str, 0, bufferLeng);
                        // RemoveEmptyEntries drops the trailing terminators. Names are appended to
                        // the caller's collection, which must not be null, and entries already in
                        // it are kept.
                        string[] ret = getStr.Split(new char[] { '\0' }, StringSplitOptions.RemoveEmptyEntries);
                        SectionList.AddRange(ret);
                        break;
                    }
                    else
                        size *= 2;
                }
            }
            else
            {
                // 先分配1024個字節，大於1024會反應不足.
                while (true)
                {
                    char[] str = new char[size];
                    int bufferLeng = NativeMethods.GetPrivateProfileString(null, null, "", str, size, this._FilePath);

                    // 代表ini檔有問題
                    if (0 == bufferLeng)
                        break;

                    // 正常讀取到，打破循環
                    if (bufferLeng < (size - 2))
                    {
                        String getStr = new String(str, 0, bufferLeng);
                        string[] ret = getStr.Split(new char[] { '\0' }, StringSplitOptions.RemoveEmptyEntries);
                        SectionList.AddRange(ret);
                        break;
                    }
                    else
                        size *= 2;
                }
            }
        }
        /// <summary>
        /// 讀取Section內所有Keys
        /// </summary>
        /// <param name="section">Section</param>
        /// <returns>Keys</returns>
        public List<string> IniReadAllKeys(string section)
        {
            List<string> Keys = new List<string>();
            var List = IniReadAllContains(section);
            // Null comes only from the Win32 path when the section is missing or empty. The native
            // path returns an empty list instead.
            if (List == null) return null;

            string[] allkeys = List.ToArray();
            // Entries whose text before the first '=' contains '#' are skipped. An entry with no
            // '=' is returned whole as a key.
            Keys.AddRange(allkeys.Where(s => s.Split('=')[0].IndexOf("#") == -1).Select(x => x.Split('=')[0]).ToArray());
            return Keys;
        }

        /// <summary>
        /// 讀取Section內所有Key和Values 並放進Dictionary<int,string> - Index=key,string=value
        /// </summary>
        /// <param name="section">Section</param>
        /// <returns>Key,Value</returns>
        public Dictionary<int, string> IniReadAllKeysandValues(string section)
        {
            Dictionary<int, string> dic = new Dictionary<int, string>();
            var List = IniReadAllContains(section);
            if (List == null) return null;

            string[] allkeys = List.ToArray();
            for (int i = 0; i < allkeys.Count(); i++)
            {
                // Skips entries whose first character is '#'.
                if (allkeys[i].IndexOf("#", 0, 1) != 0)
                {
                    // Keys must parse as Int16; otherwise Convert throws. A duplicate key makes
                    // Dictionary.Add throw.
                    int k = Convert.ToInt16(allkeys[i].Split('=')[0]);
                    // The value is the text between the first and second '=', with quotes removed
                    // and then trimmed. For example, `3="Red" ` gives 3 → Red, and `4=a=b` gives
                    // "a". An entry with no '=' throws.
                    string value = allkeys[i].Split('=')[1].Replace("\"", "").Trim();
                    dic.Add(k, value);
                }
            }
            return dic;
        }

        public Dictionary<string, string> IniReadAllKeysandValuesByString(string section)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            var List = IniReadAllContains(section);
            if (List == null) return null;

            string[] allkeys = List.ToArray();
            for (int i = 0; i < allkeys.Count(); i++)
            {
                if (allkeys[i].IndexOf("#", 0, 1) != 0)
                {
                    // The key is not trimmed, so "name = v" is stored under "name " (with a
                    // trailing space). The native path keeps spaces.
                    string k = allkeys[i].Split('=')[0];
                    string value = allkeys[i].Split('=')[1].Replace("\"", "").Trim();
                    dic.Add(k, value);
                }
            }
            return dic;
        }
        /// <summary>
        /// 讀取Section內所有Values
        /// </summary>
        /// <param name="section">Section</param>
        /// <returns>Values</returns>
        public List<string> IniReadAllValues(string section)
        {
            try
            {
                List<string> Values = new List<string>();
                string[] allkeys = IniReadAllContains(section).ToArray();
                // Values are taken as they are, with no trimming or quote removal, unlike the
                // dictionary readers. Comment entries are filtered the same way as in
                // IniReadAllKeys.
                Values.AddRange(allkeys.Where(s => s.Split('=')[0].IndexOf("#") == -1).Select(x => x.Split('=')[1]).ToArray());
                return Values;
            }
            catch (Exception)
            {
                // Any failure, including a null listing or an entry without '=', turns the whole
                // result into null.
                return null;
            }
        }

        /// <summary>
        /// 讀取Section內所有Keys、Values
        /// </summary>
        /// <param name="section">Section</param>
        /// <returns>Key=Value List</returns>
        public List<string> IniReadAllContains(string section)
        {
            if (use_commonflow)
            {
                // ini 已經有utf-8最佳偵測，所以不用陣列型態
                while (true)
                {
                    char[] str = new char[inCapacity];

                    // 傳回值是取得字串的長度
                    //獲取節的名字以及‘=’以后的内容，NULL表示兩段（配置小節，配置项内容）以‘\0’结束
                    int bufferLeng = NativeMethods.ParseIniStr(this._FilePath, section, null, str, inCapacity);

                    // 大於0代表有找微正確起始點
                    if (bufferLeng >= 0)
                    {
                        String getStr = new String(str, 0, bufferLeng);
                        // All whitespace but the space is removed, so "name=a b" comes back as is.
                        getStr = new string(getStr.Where(c => c == ' ' || !Char.IsWhiteSpace(c)).ToArray());
                        //去掉特殊字元
                        string[] ret = getStr.Split(new char[] { '\0' }, StringSplitOptions.RemoveEmptyEntries);
                        // On this path a missing section gives an empty list, never null.
                        return ret.ToList();
                    }
                    // Any negative return doubles the field and retries. The loop ends only on a
                    // non-negative return.
                    inCapacity *= 2;
                }
            }
            else
            {
                // 先分配1024個字節，大於1024會反應不足.
                while (true)
                {
                    // Each character takes two bytes, so inCapacity characters need inCapacity * 2
                    // bytes.
                    IntPtr RetVal = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(inCapacity * 2); //inCapacity * 2 是因為開在Heap上，每一個char吃2bytes
                    int bufferLeng = NativeMethods.GetPrivateProfileSection(section, RetVal, inCapacity, _FilePath);
                    // Zero means the section is missing or empty. The block is freed before
                    // returning null.
                    if (0 == bufferLeng)
                    {
                        System.Runtime.InteropServices.Marshal.FreeCoTaskMem(RetVal);
                        return null;
                    }

                    // As with section names, a return of inCapacity - 2 means the section was cut
                    // off.
                    if (bufferLeng < (inCapacity - 2))
                    {
                        // Reading bufferLeng - 1 characters drops the final separator. Splitting
                        // on '\0' then gives one entry per key=value line.
                        string getStr = System.Runtime.InteropServices.Marshal.PtrToStringAuto(RetVal, bufferLeng - 1);
                        System.Runtime.InteropServices.Marshal.FreeCoTaskMem(RetVal);
                        string[] ret = getStr.Split('\0');
                        return ret.ToList(); //string to list
                    }

                    // Each attempt frees its own block before the buffer grows.
                    System.Runtime.InteropServices.Marshal.FreeCoTaskMem(RetVal);
                    inCapacity *= 2;
                }

            }
        }

        /// <summary>
        /// 讀取BOOL
        /// </summary>
        /// <param name="section"></param>
        /// <param name="key"></param>
        /// <param name="bDefault"></param>
        /// <returns></returns>
        public bool IniReadBool(string section, string key, bool bDefault)
        {
            StringBuilder temp;
            parse_ini_str(_FilePath, section, key, out temp, iSize);
            // Digits-only text, including empty text, takes this branch. "0" gives false, "2"
            // gives true, an empty value gives bDefault, and text above 65535 overflows.
            if (Regex.IsMatch(temp.ToString(), @"^[0-9]*$")) //如果是純數字
            {
                return (temp.Length > 0) ? Convert.ToBoolean(Convert.ToUInt16(temp.ToString())) : bDefault;
            }
            else
            {
                // Convert.ToBoolean accepts "True" or "false" in any letter case. Any other text
                // throws FormatException.
                return (temp.Length > 0) ? Convert.ToBoolean(temp.ToString()) : bDefault;
            }
        }

        /// <summary>
        /// 讀取Double
        /// </summary>
        /// <param name="section"></param>
        /// <param name="key"></param>
        /// <param name="defValue"></param>
        /// <returns></returns>
        public double IniReadDouble(string section, string key, double defValue)
        {
            StringBuilder temp;

            parse_ini_str(_FilePath, section, key, out temp, iSize);

            // The en-US format makes "1.5" parse the same under any current culture. Because
            // thousands separators are allowed, "1,5" reads as 15.
            return (temp.Length > 0) ? Convert.ToDouble(temp.ToString(), System.Globalization.CultureInfo.GetCultureInfo("en-US").NumberFormat) : defValue;



        }

        /// <summary>
        /// read int
        /// </summary>
        /// <param name="section"></param>
        /// <param name="key"></param>
        /// <param name="defValue"></param>
        /// <returns></returns>
        public int IniReadInt(string section, string key, int defValue)
        {
            StringBuilder temp;

            parse_ini_str(_FilePath, section, key, out temp, iSize);

            // Parses with the current culture. Non-numeric text throws, and an empty value gives
            // defValue.
            return (temp.Length > 0) ? Convert.ToInt32(temp.ToString()) : defValue;
        }

        /// <summary>
        /// 使用 Unicode 格式編碼的新訊息，寫入整個section
        /// </summary>
        /// <param name="IN_Section"></param>
        /// <param name="IN_Value"></param>
        public void IniWriteAllSector(string IN_Section, StringBuilder IN_Value)
        {
            // The builder's text is passed as it stands and replaces the whole section. Win32
            // expects null-separated key=value entries in it.
            NativeMethods.WritePrivateProfileSection(
                IN_Section, IN_Value.ToString(), _FilePath);
        }

        /// <summary>
        /// 有key-value当前行替换，没有则最后插入
        /// </summary>
        /// <param name="IN_Section"></param>
        /// <param name="IN_Key"></param>
        /// <param name="IN_Value"></param>
        public void IniWriteValue(string IN_Section, string IN_Key, string IN_Value)
        {
            // The Win32 result is ignored. Under Win32 rules, a null key removes the whole section
            // and a null value removes the key.
            NativeMethods.WritePrivateProfileString(IN_Section, IN_Key, IN_Value, _FilePath);
        }

        /// <summary>
        /// 有key-value当前行替换，没有则section后插入第1行
        /// </summary>
        /// <param name="IN_Section"></param>
        /// <param name="IN_Key"></param>
        /// <param name="IN_Value"></param>
        public void IniWriteValueW(string IN_Section, string IN_Key, string IN_Value)
        {
            //1、用字符串数组保存整个Ini文件
            List<string> lines = new List<string>(File.ReadLines(_FilePath, System.Text.Encoding.UTF8));

            //2、查询段Section所在行：
            IN_Section = string.Format("[{0}]", IN_Section);
            // The section is found only by an exact, case-sensitive match of the whole line. A
            // header with spaces or trailing text is missed, and a second section with the same
            // name is then appended.
            var m_line = lines.IndexOf(IN_Section);

            if (m_line == -1) //如果沒有此段落，則直接再下面加入新的段落及Key & Value
            {
                lines.Add(IN_Section);
                lines.Add($"{IN_Key}={IN_Value}");
            }
            else //如果有此段落
            {
                //3、查询关键字Key的所在行: 只找到下一個段落為止，且Key須完全相同
                var KVline = lines.Skip(m_line + 1).TakeWhile(line => !line.TrimStart().StartsWith("[")).FirstOrDefault(line => line.Split('=')[0].Trim().Equals(IN_Key, StringComparison.OrdinalIgnoreCase));

                // The search starts at the header so that an identical line in an earlier section
                // is not picked up. The key match is case-insensitive.
                int FindedIndex = KVline == null ? -1 : lines.IndexOf(KVline, m_line);

                //4、替换关键字Key所在行的值:
                if (FindedIndex == -1) //若找不到符合的Key，則把Key&Val加行段落下方
                {
                    // A new key goes directly under the header, so it becomes the section's first
                    // entry.
                    lines.Insert(m_line + 1, $"{IN_Key}={IN_Value}");
                }
                else //若找到符合的Key
                {
                    // The whole line is replaced with the caller's casing of the key, and any text
                    // after the old value is lost.
                    lines[FindedIndex] = $"{IN_Key}={IN_Value}";
                }
            }

            //5.将剩余部分原样拼接为字符串即获得修改好的字符串
            File.WriteAllLines(_FilePath, lines);

        }

        /// <summary>
        /// 寫入bool INI
        /// </summary>
        /// <param name="IN_Section"></param>
        /// <param name="IN_Key"></param>
        /// <param name="isEnable"></param>
        public void IniWriteValue(string IN_Section, string IN_Key, bool isEnable)
        {
            // Writes "True" or "False", which IniReadBool reads back through Convert.ToBoolean.
            string temp = (isEnable) ? "True" : "False";
            NativeMethods.WritePrivateProfileString(IN_Section, IN_Key, temp, _FilePath);
        }

        /// <summary>
        /// 寫入Unicode的INI
        /// </summary>
        /// <param name="IN_Section"></param>
        /// <param name="IN_Key"></param>
        /// <param name="IN_Value"></param>
        public void IniWriteValue_Unicode(string IN_Section, string IN_Key, string IN_Value)
        {
            // The value is passed through StringTool.Str_To_Unicode, the counterpart of the call
            // in IniReadValue_Unicode.
            NativeMethods.WritePrivateProfileString(IN_Section, IN_Key, StringTool.Str_To_Unicode(IN_Value), _FilePath);
        }
        /// <summary>
        /// 清除段落
        /// </summary>
        /// <param name="section"></param>
        public void ClearSector(string section)
        {
            // Passes null as the section contents.
            INI_Tool.NativeMethods.WritePrivateProfileSection(section, null, this._FilePath);
        }

        /// <summary>
        /// 指定section是否存在
        /// </summary>
        /// <param name="section"></param>
        /// <returns></returns>
        public bool IsExistSection(string section)
        {
            // StreamReader detects a byte-order mark and otherwise reads UTF-8.
            using (StreamReader sr1 = new StreamReader(this._FilePath))
            {
                string line;

                while ((line = sr1.ReadLine()) != null)
                {
                    // This test is looser than the one in IniWriteValueW: the trimmed line only
                    // has to start with "[name]". "[Main] ; note" matches "Main", but "[MainX]"
                    // does not.
                    if (line.Trim().StartsWith(string.Format("[{0}]", section)))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// 執行完後將相關資源釋放（Unmanaged Resource）  
        /// </summary>
        /// <param name="IsDisposing"></param>  
        protected virtual void Dispose(bool IsDisposing)
        {
            // A second call returns here. No other resource is released in either case.
            if (this.bDisposed)
            {
                return;
            }
            else
            {
                // Custom 執裡完後將相關資源釋放         
                this.bDisposed = true;
            }
        }
        #endregion
    }
}
