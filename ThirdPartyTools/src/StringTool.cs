using System;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace ThirdPartyTools
{
    /// <summary>
    /// 字串工具
    /// </summary>
    public static class StringTool
    {
        /// <summary>
        /// 將 \uXXXX 形式的字串還原為文字 (與 Str_To_Unicode 成對)
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static string Unicode_To_Str(string s)
        {
            // Each escape becomes one UTF-16 char, so a surrogate pair comes back from two
            // escapes. Text without escapes is returned unchanged.
            return Regex.Replace(s, @"\\u([0-9A-Fa-f]{4})", m => ((char)Convert.ToUInt16(m.Groups[1].Value, 16)).ToString());
        }

        /// <summary>
        /// 將文字轉為 \uXXXX 形式，INI 檔只存 ASCII
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static string Str_To_Unicode(string s)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in s)
                sb.AppendFormat("\\u{0:x4}", (int)c);
            return sb.ToString();
        }

        /// <summary>
        /// 字串轉byte，"0x"開頭為16進位，否則為10進位；無法轉換回傳null
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static byte? StringToByte(this string s)
        {
            byte value;
            string str = s.Trim();
            // The prefix check ignores case, so "0X1F" parses as 31.
            if (str.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                if (byte.TryParse(str.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
                    return value;
            }
            else if (byte.TryParse(str, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
                return value;
            // Out of range ("256", "0x100"), negative, or empty after the prefix all end here.
            return null;
        }
    }
}
