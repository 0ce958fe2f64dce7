/*
 * Loads an Intel HEX file into a 64 KiB flash image prefilled with 0xFF, and decodes the firmware
 * information block from it. LoadHex walks the file line by line, checking each record's form,
 * length and checksum. Type 02 and 04 records set a base address, and type 00 data bytes are
 * written at base plus offset. The type 01 end record triggers decoding of the 25 bytes at 0x0100
 * into DecodeHexInfo and ends the load. Any error returns false with a line-numbered reason.
 * m_Image is not reset inside LoadHex, so a second load on the same instance overlays the first.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace FuncMethodCmd.Tools.ProcessorTools
{
    /// <summary>
    /// 讀取 Intel HEX 檔為韌體映像，並解析韌體資訊區
    /// </summary>
    public class Hex_Processor
    {
        #region Variable Define
        /// <summary>
        /// flash 大小
        /// </summary>
        public const int FLASH_SIZE = 0x10000;

        /// <summary>
        /// 更新時的 block 大小
        /// </summary>
        public const int BLOCK_SIZE = 0x1000;

        /// <summary>
        /// 韌體資訊區：IC 名稱 (16 bytes ASCII)、韌體版本 (4 bytes)、tuning 版本 (4 bytes)、protocol (1 byte，6 為 V6)
        /// </summary>
        public const int INFO_ADDR = 0x0100;
        /// <summary>
        /// 25 is 16 name bytes, plus 4 firmware version bytes, plus 4 tuning version bytes, plus 1
        /// protocol byte. These match the offsets DecodeInfo reads.
        /// </summary>
        public const int INFO_LEN = 25;

        /// <summary>
        /// 韌體資訊
        /// </summary>
        public class DecodeHexInfo_T
        {
            public string McuName = "";
            public bool bIsV6 = false;
            public byte[] ArrCodeVersion = new byte[4];
            public byte[] ArrTuningVersion = new byte[4];
        }

        /// <summary>
        /// This is replaced only when an end-of-file record is reached. After a failed load it
        /// still holds the previous value, or the empty defaults.
        /// </summary>
        public DecodeHexInfo_T DecodeHexInfo = new DecodeHexInfo_T();

        /// <summary>
        /// 韌體映像，HEX 檔沒有的位址為 0xFF
        /// </summary>
        public byte[] m_Image = Enumerable.Repeat((byte)0xFF, FLASH_SIZE).ToArray();
        #endregion

        /// <summary>
        /// 讀取 HEX 檔，失敗時 strErr 為原因
        /// </summary>
        /// <param name="strPath"></param>
        /// <param name="strErr"></param>
        /// <returns></returns>
        public bool LoadHex(string strPath, out string strErr)
        {
            strErr = "";
            if (!File.Exists(strPath))
            {
                strErr = string.Format("Hex file not found: {0}", strPath);
                return false;
            }

            // Holds the upper address bits from the latest 02 or 04 record. They are added to each
            // data record's 16-bit offset.
            uint uiBaseAddr = 0;
            int iLine = 0;
            foreach (string strRaw in File.ReadLines(strPath))
            {
                iLine++;
                string strLine = strRaw.Trim();
                if (strLine.Length == 0)
                    continue;

                // :LLAAAATT[DD...]CC
                byte[] record;
                // The shortest record is 11 characters: the colon plus ten hex digits for length,
                // two address bytes, type and checksum. The total length must be odd, so the part
                // after the colon parses into whole bytes.
                if (!strLine.StartsWith(":") || strLine.Length < 11 || strLine.Length % 2 == 0 || !TryParseHex(strLine.Substring(1), out record))
                {
                    strErr = string.Format("Line {0}: not a hex record", iLine);
                    return false;
                }
                // Byte 0 is the data count, so a record must hold count + 5 bytes (count, two
                // address bytes, type, checksum). For example, count 0x10 needs 21 bytes.
                if (record.Length != record[0] + 5)
                {
                    strErr = string.Format("Line {0}: wrong record length", iLine);
                    return false;
                }
                // Every byte, including the checksum, must add up to 0 modulo 256. The byte cast
                // drops the carries.
                if ((byte)record.Sum(x => x) != 0)
                {
                    strErr = string.Format("Line {0}: checksum error", iLine);
                    return false;
                }

                // The offset is big-endian, taken from bytes 1 and 2.
                uint uiAddr = (uint)((record[1] << 8) | record[2]);
                switch (record[3])
                {
                    case 0x00: // data
                        for (int i = 0; i < record[0]; i++)
                        {
                            // For example, base 0, offset 0xFFF0 and 16 bytes reach 0xFFFF
                            // exactly. Any byte at 0x10000 or above stops the load rather than
                            // wrapping.
                            uint uiAbs = uiBaseAddr + uiAddr + (uint)i;
                            if (uiAbs >= FLASH_SIZE)
                            {
                                strErr = string.Format("Line {0}: address 0x{1:X} is out of the flash", iLine, uiAbs);
                                return false;
                            }
                            m_Image[uiAbs] = record[4 + i];
                        }
                        break;
                    case 0x01: // end of file
                        // The information block is decoded from the image as filled so far. Lines
                        // after this record are never read.
                        DecodeHexInfo = DecodeInfo(m_Image.Skip(INFO_ADDR).Take(INFO_LEN).ToArray());
                        return true;
                    case 0x02: // extended segment address
                        // The segment base is the 16-bit value times 16. For example, 0x1000 gives
                        // 0x10000, so any later data lands outside the image and fails.
                        uiBaseAddr = (uint)(((record[4] << 8) | record[5]) << 4);
                        break;
                    case 0x04: // extended linear address
                        // The linear base is the value shifted into the upper 16 bits. Any
                        // non-zero value therefore places the following data beyond the 64 KiB
                        // image.
                        uiBaseAddr = (uint)(((record[4] << 8) | record[5]) << 16);
                        break;
                    // Other record types, such as start addresses, are skipped without error.
                    default:
                        break;
                }
            }

            // Reaching the end of the file without a type 01 record is an error, even if data was
            // loaded.
            strErr = "No end of file record";
            return false;
        }

        /// <summary>
        /// 解析韌體資訊區 (INFO_LEN bytes)
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public static DecodeHexInfo_T DecodeInfo(byte[] info)
        {
            DecodeHexInfo_T Info = new DecodeHexInfo_T();
            // The array must hold at least INFO_LEN bytes; a shorter one throws here or at byte
            // 24. The first 16 bytes are decoded as ASCII, and trailing padding characters are
            // trimmed.
            Info.McuName = Encoding.ASCII.GetString(info, 0, 16).TrimEnd('\0', (char)0xFF);
            Info.ArrCodeVersion = info.Skip(16).Take(4).ToArray();
            Info.ArrTuningVersion = info.Skip(20).Take(4).ToArray();
            // A protocol byte of 6 sets bIsV6. Every other value, including 0xFF in an image with
            // no data there, leaves it false.
            Info.bIsV6 = info[24] == 6;
            return Info;
        }

        static bool TryParseHex(string str, out byte[] data)
        {
            // Two hex digits make each byte. LoadHex only passes even-length strings, because the
            // record length it accepts is odd including the colon.
            data = new byte[str.Length / 2];
            for (int i = 0; i < data.Length; i++)
            {
                // Stops at the first pair that is not hex, leaving the rest of data at zero.
                if (!byte.TryParse(str.Substring(i * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out data[i]))
                    return false;
            }
            return true;
        }
    }
}
