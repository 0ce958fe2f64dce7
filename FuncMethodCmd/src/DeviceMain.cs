/*
 * Drives a touch IC over an open HID handle, one command at a time. Each command is one output
 * report written and one input report read back. SendRaw frames the bytes behind the report ID,
 * writes the report, waits for the reply and trims it by its length byte. SendCommand checks the
 * echoed command code and status, then strips the header. The IC, panel, frame, power and flash
 * methods build argument bytes, call SendCommand and decode little-endian fields from the reply.
 * They all share m_hDev and m_ReportID, so Open must succeed first.
 */
using System;
using System.Linq;
using CommonExt;
using CyveNex;
using FuncMethodCmd.Tools.ProcessorTools;

namespace FuncMethodCmd
{
    /// <summary>
    /// 裝置：透過 HID 的 report 對觸控 IC 下命令 (CommonExt.Command)
    /// </summary>
    public class DeviceMain
    {
        #region Variable Define
        /// <summary>
        /// Stays invalid until Open succeeds, and Close puts it back to invalid.
        /// </summary>
        IntPtr m_hDev = Static_HID.INVALID_HANDLE_VALUE;
        /// <summary>
        /// Default report ID for firmware commands, used unless Open finds a device-specific one.
        /// </summary>
        byte m_ReportID = (byte)REPORT_ID.FW_CMD;
        #endregion

        #region Open / Close
        /// <summary>
        /// 開啟裝置
        /// </summary>
        /// <param name="dev"></param>
        /// <returns></returns>
        public bool Open(USBHID_DATA dev)
        {
            // The handle is opened with the overlapped flag, which is why SendRaw reads through an
            // OVERLAPPED structure and waits with GetOverlappedResult.
            m_hDev = Static_HID.CreateFile(dev.strDevPath, enFILE.GENERIC_READ | enFILE.FILE_FLAG_OVERLAPPED, enFILE.OPEN_EXISTING, IntPtr.Zero, enFILE.OPEN_EXISTING, enFILE.FILE_ATTRIBUTE_NORMAL, IntPtr.Zero);
            // The device's own FW_CMD report ID replaces the current one when its tag table has
            // that entry; otherwise the current value is kept.
            if (dev.Dev_Item_Tag != null && dev.Dev_Item_Tag.ContainsKey(REPORT_ID.FW_CMD))
                m_ReportID = dev.Dev_Item_Tag[REPORT_ID.FW_CMD].ID;
            // Success depends only on the handle; the report ID is updated either way.
            return m_hDev != Static_HID.INVALID_HANDLE_VALUE;
        }

        /// <summary>
        /// 關閉裝置
        /// </summary>
        public void Close()
        {
            // The guard skips closing an invalid handle, and the reset makes a second Close
            // harmless.
            if (m_hDev != Static_HID.INVALID_HANDLE_VALUE)
                Static_HID.CloseHandle(m_hDev);
            m_hDev = Static_HID.INVALID_HANDLE_VALUE;
        }
        #endregion

        #region Command
        /// <summary>
        /// 送出 [命令碼, 資料...]，answer 為回應的 [命令碼, 狀態, 長度, 資料...]；送不出或沒有回應回傳 false
        /// </summary>
        /// <param name="raw"></param>
        /// <param name="answer"></param>
        /// <returns></returns>
        public bool SendRaw(byte[] raw, out byte[] answer)
        {
            answer = null;
            // The report always has the full REPORT_LEN bytes: byte 0 is the report ID, raw
            // follows and is cut off after REPORT_LEN - 1 bytes, and unused bytes stay zero.
            byte[] report = new byte[Command.REPORT_LEN];
            report[0] = m_ReportID;
            Array.Copy(raw, 0, report, 1, Math.Min(raw.Length, Command.REPORT_LEN - 1));

            int iWritten;
            if (!Static_HID.WriteFile(m_hDev, report, report.Length, out iWritten, IntPtr.Zero))
                return false;
            CommonFlow.log_write(6, "Send: {0}", BitConverter.ToString(report));

            byte[] input = new byte[Command.REPORT_LEN];
            OVERLAPPED ov = new OVERLAPPED();
            int iRead;
            // If ReadFile returns false, GetOverlappedResult with wait set to true blocks until
            // the input report arrives. Only a failure of both returns false.
            if (!Static_HID.ReadFile(m_hDev, input, input.Length, out iRead, ref ov) && !Static_HID.GetOverlappedResult(m_hDev, ref ov, out iRead, true))
                return false;
            CommonFlow.log_write(6, "Recv: {0}", BitConverter.ToString(input, 0, iRead));

            // input[0] is the report ID and is dropped; [1] command, [2] status and [3] data
            // length follow. 3 + length bytes are kept, capped at iRead - 1. Example: iRead 64 and
            // input[3] = 4 give 7 bytes (command, status, length, 4 data bytes).
            answer = input.Skip(1).Take(Math.Min(iRead - 1, 3 + input[3])).ToArray();
            return true;
        }

        /// <summary>
        /// 送出命令，回傳裝置回應的資料；失敗或裝置拒絕回傳 null
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public byte[] SendCommand(Command.CMD cmd, params byte[] data)
        {
            byte[] answer;
            // The command code goes first, followed by the parameters.
            if (!SendRaw(new byte[] { (byte)cmd }.Concat(data).ToArray(), out answer))
                return null;
            // Status 0 means the device accepted the command, and a reply echoing a different code
            // is rejected. An accepted reply with no data yields an empty array, not null.
            if (answer.Length < 3 || answer[0] != (byte)cmd || answer[1] != 0)
                return null;
            return answer.Skip(3).ToArray();
        }
        #endregion

        #region IC
        /// <summary>
        /// 讀 IC 的韌體資訊
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public bool GetICInfo(out Hex_Processor.DecodeHexInfo_T info)
        {
            byte[] data = SendCommand(Command.CMD.GetICInfo);
            // A reply shorter than INFO_LEN counts as a failure without being decoded.
            info = (data != null && data.Length >= Hex_Processor.INFO_LEN) ? Hex_Processor.DecodeInfo(data) : null;
            return info != null;
        }

        /// <summary>
        /// 讀 IC 名稱 (AP 與 BootLoader 都回應同一個命令)，失敗時 errCode 為原因
        /// </summary>
        public void Get_IC_Information(MasterMode_T masterMode, bool flag, ref string icName, ref string errCode)
        {
            Hex_Processor.DecodeHexInfo_T info;
            // On success only icName is set and errCode keeps its value; on failure icName keeps
            // its value.
            if (GetICInfo(out info))
                icName = info.McuName;
            else
                errCode = "Get IC information failed";
        }

        /// <summary>
        /// 觸控模式開關
        /// </summary>
        /// <param name="mode"></param>
        /// <param name="sw"></param>
        /// <returns></returns>
        public bool SetTouchMode_API(TouchMode mode, Command._SWITCH sw)
        {
            return SendCommand(Command.CMD.SetTouchMode, (byte)mode, (byte)sw) != null;
        }

        /// <summary>
        /// 讀 tuning mode
        /// </summary>
        /// <param name="mode"></param>
        /// <returns></returns>
        public bool GetTuningMode(out int mode)
        {
            byte[] data = SendCommand(Command.CMD.GetTuningMode);
            // -1 marks failure, since a successful reply gives 0 to 255.
            mode = (data != null && data.Length > 0) ? data[0] : -1;
            return mode >= 0;
        }

        /// <summary>
        /// 設定 tuning mode
        /// </summary>
        /// <param name="mode"></param>
        /// <returns></returns>
        public bool SetTuningMode(byte mode)
        {
            return SendCommand(Command.CMD.SetTuningMode, mode) != null;
        }

        /// <summary>
        /// 軟體重置
        /// </summary>
        /// <returns></returns>
        public bool SoftwareReset()
        {
            return SendCommand(Command.CMD.SoftwareReset) != null;
        }

        /// <summary>
        /// 量測一個頻率 (kHz) 在 frames 個 frame 中的雜訊最大值與平均值 (penSignal 只用於筆)
        /// </summary>
        public bool NoiseFrequency(NoiseType type, int freq, int frames, int penSignal, out int max, out int avg)
        {
            // freq goes out as two little-endian bytes, so 300 kHz becomes 0x2C, 0x01. frames and
            // penSignal keep only their low byte.
            byte[] data = SendCommand(Command.CMD.NoiseFrequency, (byte)type, (byte)freq, (byte)(freq >> 8), (byte)frames, (byte)penSignal);
            max = avg = 0;
            if (data == null || data.Length < 4)
                return false;
            // Both results are unsigned 16-bit little-endian values: bytes 0x10, 0x02 give 528.
            max = data[0] | (data[1] << 8);
            avg = data[2] | (data[3] << 8);
            return true;
        }

        /// <summary>
        /// 讀面板的 channel 數與 key 數
        /// </summary>
        public bool GetPanelInfo(out int x, out int y, out int key)
        {
            byte[] data = SendCommand(Command.CMD.GetPanelInfo);
            x = y = key = 0;
            if (data == null || data.Length < 3)
                return false;
            x = data[0];
            y = data[1];
            key = data[2];
            return true;
        }

        /// <summary>
        /// 讀 frame 的一列，失敗回傳 null
        /// </summary>
        public int[] GetFrame(Command.FrameType type, int index)
        {
            byte[] data = SendCommand(Command.CMD.GetFrame, (byte)type, (byte)index);
            if (data == null)
                return null;
            // Each byte pair becomes a signed 16-bit value through the short cast, so 0xFF, 0xFF
            // gives -1. An odd trailing byte is ignored.
            return Enumerable.Range(0, data.Length / 2).Select(i => (int)(short)(data[2 * i] | (data[2 * i + 1] << 8))).ToArray();
        }

        /// <summary>
        /// 讀電源：[header, VDD33 LVD flag, LVD level, target voltage, retry]，失敗回傳 null
        /// </summary>
        public byte[] GetPower()
        {
            byte[] data = SendCommand(Command.CMD.GetPower);
            // The five fields are returned as raw bytes, in the order the summary lists.
            return (data != null && data.Length >= 5) ? data : null;
        }
        #endregion

        #region Flash
        /// <summary>
        /// 讀 flash block 的 CRC
        /// </summary>
        /// <param name="block"></param>
        /// <param name="crc"></param>
        /// <returns></returns>
        public bool GetBlockCRC(int block, out uint crc)
        {
            byte[] data = SendCommand(Command.CMD.GetBlockCRC, (byte)block);
            // The CRC is the first two reply bytes, little-endian; it is 0 when the reply fails or
            // is too short.
            crc = (data != null && data.Length >= 2) ? (uint)(data[0] | (data[1] << 8)) : 0;
            return data != null && data.Length >= 2;
        }

        /// <summary>
        /// 更新一個 block：清除、寫入 image 中該 block 的資料，再讀回比對
        /// </summary>
        /// <param name="block"></param>
        /// <param name="image"></param>
        /// <returns></returns>
        public bool WriteBlock(int block, byte[] image)
        {
            // The method stops at the first failed command, so a failure after the erase can leave
            // the block erased or partly written.
            if (SendCommand(Command.CMD.EraseBlock, (byte)block) == null)
                return false;

            // image is indexed by absolute flash address, so block n reads image from n *
            // BLOCK_SIZE onward.
            int iStart = block * Hex_Processor.BLOCK_SIZE;
            for (int addr = iStart; addr < iStart + Hex_Processor.BLOCK_SIZE; addr += Command.WRITE_LEN)
            {
                // The write header is the 4-byte little-endian address followed by the chunk
                // length.
                byte[] head = { (byte)addr, (byte)(addr >> 8), (byte)(addr >> 16), (byte)(addr >> 24), (byte)Command.WRITE_LEN };
                if (SendCommand(Command.CMD.WriteFlash, head.Concat(image.Skip(addr).Take(Command.WRITE_LEN)).ToArray()) == null)
                    return false;
            }

            // Verification runs only after the whole block is written. It reads back READ_LEN
            // bytes at a time and fails on the first chunk that differs from image.
            for (int addr = iStart; addr < iStart + Hex_Processor.BLOCK_SIZE; addr += Command.READ_LEN)
            {
                byte[] data = SendCommand(Command.CMD.ReadFlash, (byte)addr, (byte)(addr >> 8), (byte)(addr >> 16), (byte)(addr >> 24), (byte)Command.READ_LEN);
                if (data == null || !data.SequenceEqual(image.Skip(addr).Take(Command.READ_LEN)))
                    return false;
            }
            return true;
        }
        #endregion
    }
}
