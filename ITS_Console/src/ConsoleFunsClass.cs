/*
 * Runs the console's command-line actions against one HID touch device. Action parses the switches
 * and refuses a bad /setmode=, an empty /cmd= or bad noise options before any device is opened.
 * With no device switch it returns success without enumerating at all. Otherwise OpenDevice picks
 * the first device that opens, and DoDeviceCommands runs the simple commands in a fixed order.
 * Firmware check or upgrade follows, then the sensor test, each only if the previous stage
 * returned ITS_ERR_NO_NG, and the device is closed afterwards. cmd_init must run first, because
 * Print, Upgrade and SensorTest read m_cmd, not the cmd passed to Action.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using CommonExt;
using CyveNex;
using FuncMethodCmd;
using FuncMethodCmd.Tools.ProcessorTools;
using ThirdPartyTools;

namespace ITS_Console
{
    public class ConsoleFunsClass
    {
        #region Variable Define
        /// <summary>
        /// 命令列設定
        /// </summary>
        protected console_ctl m_cmd;

        /// <summary>
        /// 韌體更新是否透過 CommonFlow 記錄
        /// </summary>
        protected bool m_use_commonflow = true;

        /// <summary>
        /// USB 裝置變更通知的 handle
        /// </summary>
        protected IntPtr m_hDevNotify = IntPtr.Zero;

        // GUID_DEVINTERFACE_HID
        static readonly Guid HID_GUID = new Guid("4D1E55B2-F16F-11CF-88CB-001111000030");
        /// <summary>
        /// The device-interface broadcast type placed in dbcc_devicetype, so the filter selects by
        /// interface class GUID.
        /// </summary>
        const int DBT_DEVTYP_DEVICEINTERFACE = 5;
        /// <summary>
        /// Flag telling RegisterDeviceNotification that the recipient handle is a window.
        /// </summary>
        const uint DEVICE_NOTIFY_WINDOW_HANDLE = 0;

        /// <summary>
        /// Mirrors the Win32 DEV_BROADCAST_DEVICEINTERFACE layout field by field. dbcc_name marks
        /// the start of the name, so Marshal.SizeOf yields the filter size handed to the API.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        struct DEV_BROADCAST_DEVICEINTERFACE
        {
            public int dbcc_size;
            public int dbcc_devicetype;
            public int dbcc_reserved;
            public Guid dbcc_classguid;
            public short dbcc_name;
        }
        #endregion

        #region Dll api declaration
        [DllImport("kernel32.dll")]
        public static extern IntPtr GetConsoleWindow();

        [DllImport("user32.dll")]
        public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll", SetLastError = true)]
        static extern IntPtr RegisterDeviceNotification(IntPtr hRecipient, IntPtr NotificationFilter, uint Flags);
        #endregion

        /// <summary>
        /// 命令列設定初始化
        /// </summary>
        public void cmd_init()
        {
            // Resets the settings to their defaults. With b_force false, Upgrade writes only the
            // blocks whose CRC differs from the hex file.
            m_cmd = new console_ctl();
            m_cmd.str_log_path = "";
            m_cmd.upgrade = new upgrade_info();
            m_cmd.upgrade.b_force = false;
        }

        /// <summary>
        /// 註冊 HID 裝置的插拔通知
        /// </summary>
        /// <param name="hwnd"></param>
        public void RegisterUsbDeviceNotification(IntPtr hwnd)
        {
            DEV_BROADCAST_DEVICEINTERFACE dbi = new DEV_BROADCAST_DEVICEINTERFACE();
            // The API reads dbcc_size to learn the filter size, so it is set from the marshalled
            // struct size.
            dbi.dbcc_size = Marshal.SizeOf(dbi);
            dbi.dbcc_devicetype = DBT_DEVTYP_DEVICEINTERFACE;
            dbi.dbcc_classguid = HID_GUID;

            IntPtr buffer = Marshal.AllocHGlobal(dbi.dbcc_size);
            Marshal.StructureToPtr(dbi, buffer, true);
            // The handle is kept in m_hDevNotify. The Win32 call returns zero when registration
            // fails.
            m_hDevNotify = RegisterDeviceNotification(hwnd, buffer, DEVICE_NOTIFY_WINDOW_HANDLE);
            Marshal.FreeHGlobal(buffer);
        }

        /// <summary>
        /// 程式版本
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public string GetAppVersion(CustomID id)
        {
            return Assembly.GetEntryAssembly().GetName().Version.ToString();
        }

        /// <summary>
        /// 產品版本
        /// </summary>
        /// <returns></returns>
        public string GetProductVersion()
        {
            // ProductVersion comes from the version resource of the entry assembly file, which is
            // separate from the assembly version GetAppVersion reports.
            return FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location).ProductVersion;
        }

        /// <summary>
        /// 印出命令的結果 (也寫入 Log)
        /// </summary>
        /// <param name="format"></param>
        /// <param name="args"></param>
        protected void Print(string format, params object[] args)
        {
            // With no args the format is printed as is, so literal braces need no escaping. With
            // args, string.Format applies.
            string str = (args.Length == 0) ? format : string.Format(format, args);
            // When b_show is set, the text goes only to the log and not to the console.
            if (!m_cmd.b_show)
                Console.Write(str);
            StaticVar.LogWrite(str);
        }

        /// <summary>
        /// 執行命令列的動作，回傳 ErrorCodes
        /// </summary>
        /// <param name="args"></param>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public int Action(string[] args, console_ctl cmd)
        {
            bool b_info = false, b_getmode = false, b_sw_rst = false, b_check_fw = false;
            string str_chkic = null, str_touch = null, str_nf = null, str_nf_type = null, str_nf_cnt = null, str_profile = null;
            // -1 marks that /setmode= was absent. DoDeviceCommands sets the tuning mode only for
            // values of 0 or more.
            cmd.mode = -1;

            foreach (string arg in args)
            {
                // Switch names match case-insensitively. Values cut from str are lowercased, while
                // those cut from arg (/chkic=, /cmd=, /nf=, /sensortest:) keep their case.
                string str = arg.ToLower();
                if (str == "/i" || str == "/i=")
                    b_info = true;
                else if (str == "/getmode")
                    b_getmode = true;
                else if (str == "/sw_rst")
                    b_sw_rst = true;
                else if (str == "/check_fw")
                    b_check_fw = true;
                else if (str.StartsWith("/chkic="))
                    str_chkic = arg.Substring(7);
                else if (str.StartsWith("/cmd="))
                    cmd.str_cmd = arg.Substring(5).Trim('"').Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
                else if (str.StartsWith("/setmode="))
                {
                    // Out of 0~2 (or not a number) is refused before the device is opened.
                    if (!int.TryParse(str.Substring(9), out cmd.mode) || cmd.mode < 0 || cmd.mode > 2)
                    {
                        Print("Error: /setmode= supports 0~2\r\n");
                        return (int)ErrorCodes.ITS_ERR_SET_TUNING_MODE_NG;
                    }
                }
                else if (str.StartsWith("/touch="))
                    str_touch = str.Substring(7);
                else if (str.StartsWith("/nf="))
                    str_nf = arg.Substring(4);
                else if (str.StartsWith("/nf_type="))
                    str_nf_type = str.Substring(9);
                else if (str.StartsWith("/nf_cnt="))
                    str_nf_cnt = str.Substring(8);
                else if (str.StartsWith("/sensortest:"))
                    str_profile = arg.Substring(12).Trim('"');
                else if (str.StartsWith("/delay="))
                    int.TryParse(str.Substring(7), out cmd.i_delay_time);
            }

            // A /cmd= whose value holds only quotes, spaces or commas splits into an empty array
            // and is refused here. A null str_cmd means no raw command.
            if (cmd.str_cmd != null && cmd.str_cmd.Length == 0)
            {
                Print("Error: /cmd= is empty\r\n");
                return (int)ErrorCodes.ITS_ERR_CMD_EMPTY_NG;
            }

            NoiseScan noise = null;
            // Any one of the three noise switches triggers parsing. The ones not given reach
            // NoiseScan.Parse as null.
            if (str_nf != null || str_nf_type != null || str_nf_cnt != null)
            {
                ErrorCodes nf_ret = NoiseScan.Parse(str_nf, str_nf_type, str_nf_cnt, out noise);
                if (nf_ret != ErrorCodes.ITS_ERR_NO_NG)
                {
                    // The reason text is read from the noise object Parse produced.
                    Print("Error: {0}\r\n", noise.Error);
                    return (int)nf_ret;
                }
            }

            // Lists every switch that needs hardware. A hex path already set on cmd.upgrade also
            // counts, while /delay= alone does not.
            bool b_device = b_info || b_getmode || b_sw_rst || b_check_fw || str_chkic != null || cmd.str_cmd != null || cmd.mode >= 0
                || str_touch != null || noise != null || !string.IsNullOrEmpty(cmd.upgrade.hex) || str_profile != null;
            // Runs with no device command (usage, log settings) need no device.
            if (!b_device)
                return (int)ErrorCodes.ITS_ERR_NO_NG;

            int iDev;
            // iDev is the opened device's index in StaticVar.lsMain_USBDevInfo, and it is passed
            // on to the sensor test.
            DeviceMain device = OpenDevice(cmd, out iDev);
            if (device == null)
            {
                Print("Error: no device was found\r\n");
                return (int)ErrorCodes.ITS_ERR_INITAIL_DEVICE_NG;
            }

            try
            {
                // Stages run in order: simple commands, then firmware check or upgrade, then the
                // sensor test. The first non-zero code skips the later stages and is returned.
                int ret = (int)DoDeviceCommands(device, cmd, b_info, b_getmode, b_sw_rst, str_chkic, str_touch, noise);
                // /check_fw without a hex path still enters Upgrade, which then prints that a hex
                // file is needed.
                if (ret == (int)ErrorCodes.ITS_ERR_NO_NG && (b_check_fw || !string.IsNullOrEmpty(cmd.upgrade.hex)))
                    ret = Upgrade(device, cmd.upgrade, b_check_fw);
                if (ret == (int)ErrorCodes.ITS_ERR_NO_NG && str_profile != null)
                    ret = (int)SensorTest(device, iDev, str_profile);
                return ret;
            }
            finally
            {
                // The finally block closes the device on every return or exception after it was
                // opened.
                device.Close();
            }
        }

        /// <summary>
        /// 列舉裝置並開啟 (/pid= 指定 PID 的) 第一個裝置；沒有裝置回傳 null
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        DeviceMain OpenDevice(console_ctl cmd, out int iDev)
        {
            // Set before the delay so the out value is assigned. If no device opens, the loop
            // leaves it at the list length, while null is returned.
            iDev = -1;
            // /delay= waits before the scan.
            if (cmd.i_delay_time > 0)
                new DynamicTool().Delay_ms(cmd.i_delay_time);

            // The report table is set, then devices are enumerated, then the shared
            // StaticVar.lsMain_USBDevInfo is synced, in that order. Only after that does the loop
            // read the list.
            Static_HID.m_Report_ID = Command.ReportTable();
            Static_HID.EnumDevice(0);
            Static_HID.SyncMaiDevInfoBuff(DevSyncStatus.AddDev);

            for (iDev = 0; iDev < StaticVar.lsMain_USBDevInfo.Length; iDev++)
            {
                USBHID_DATA dev = StaticVar.lsMain_USBDevInfo[iDev];
                // Entries with no device path are skipped. A non-zero /pid= keeps only devices
                // with that PID, while 0 accepts any PID.
                if (string.IsNullOrEmpty(dev.strDevPath) || (cmd.upgrade.us_pid != 0 && dev.usPID != cmd.upgrade.us_pid))
                    continue;

                DeviceMain device = new DeviceMain();
                // A device that fails to open is passed over and the next candidate is tried.
                if (device.Open(dev))
                {
                    StaticVar.LogWrite("Device: {0} (VID 0x{1:X4}, PID 0x{2:X4})\r\n", dev.strDevPath, dev.usVID, dev.usPID);
                    return device;
                }
            }
            return null;
        }

        /// <summary>
        /// 依序執行裝置的命令，第一個失敗的命令結束執行
        /// </summary>
        ErrorCodes DoDeviceCommands(DeviceMain device, console_ctl cmd, bool b_info, bool b_getmode, bool b_sw_rst, string str_chkic, string str_touch, NoiseScan noise)
        {
            Hex_Processor.DecodeHexInfo_T info;

            // The commands run in this fixed order whatever their order on the command line:
            // chkic, info, cmd, getmode, setmode, touch, sw_rst, then noise. The first failure
            // returns its code.
            if (str_chkic != null)
            {
                // The IC number is the digits of the IC name, e.g. 2510 for TC2510.
                if (!device.GetICInfo(out info) || Regex.Match(info.McuName, @"\d+").Value != str_chkic.Trim())
                {
                    Print("Check IC failed: the IC is {0}\r\n", (info == null) ? "unknown" : info.McuName);
                    return ErrorCodes.ITS_ERR_Do_CHECK_IC_NG;
                }
                Print("Check IC OK: {0}\r\n", info.McuName);
            }

            if (b_info)
            {
                if (!device.GetICInfo(out info))
                    return ErrorCodes.ITS_ERR_SHOW_IC_INFORMAITON_NG;
                Print("IC: {0}\r\nFirmware version: {1}\r\nTuning version: {2}\r\nProtocol: {3}\r\n", info.McuName,
                    string.Join(".", info.ArrCodeVersion.Select(x => x.ToString("X2"))), string.Join(".", info.ArrTuningVersion.Select(x => x.ToString("X2"))), info.bIsV6 ? "V6" : "V3");
            }

            if (cmd.str_cmd != null)
            {
                byte[] raw = new byte[cmd.str_cmd.Length], answer;
                for (int i = 0; i < raw.Length; i++)
                {
                    // Each token becomes one byte after any 0x prefix is removed. For example,
                    // /cmd="0x2A,5" sends 2A 05.
                    string str = cmd.str_cmd[i].ToLower().Replace("0x", "");
                    // A token above FF or one that is not hex stops the command before anything is
                    // sent.
                    if (!byte.TryParse(str, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out raw[i]))
                    {
                        Print("Error: {0} is not a hex byte\r\n", cmd.str_cmd[i]);
                        return ErrorCodes.ITS_ERR_SEND_CMD_NG;
                    }
                }
                // Success needs an answer of at least two bytes whose second byte is 0. Anything
                // else, including a failed send, is reported as one error.
                if (!device.SendRaw(raw, out answer) || answer.Length < 2 || answer[1] != 0)
                {
                    Print("Send command failed\r\n");
                    return ErrorCodes.ITS_ERR_SEND_CMD_NG;
                }
                Print("Answer: {0}\r\n", string.Join(" ", answer.Select(x => x.ToString("X2"))));
            }

            int mode;
            if (b_getmode)
            {
                if (!device.GetTuningMode(out mode))
                    return ErrorCodes.ITS_ERR_GET_TUNING_MODE_NG;
                Print("Tuning mode: {0}\r\n", mode);
            }

            if (cmd.mode >= 0)
            {
                // The parse check in Action limits mode to 0..2, so the byte cast keeps its value.
                if (!device.SetTuningMode((byte)cmd.mode))
                {
                    Print("Set tuning mode {0} failed\r\n", cmd.mode);
                    return ErrorCodes.ITS_ERR_DO_SET_TUNING_MODE_NG;
                }
                Print("Tuning mode is set to {0}\r\n", cmd.mode);
            }

            if (str_touch != null)
            {
                // str_touch was lowercased in Action, so ON, On and on all match here.
                if (str_touch != "on" && str_touch != "off")
                {
                    Print("Error: /Touch= takes ON or OFF\r\n");
                    return ErrorCodes.ITS_ERR_OTHERS_NG;
                }
                bool bOn = str_touch == "on";
                // The returned error code tells which of the two switches failed.
                if (!device.SetTouchMode_API(TouchMode.Normal, bOn ? Command._SWITCH.En : Command._SWITCH.Dis))
                    return bOn ? ErrorCodes.ITS_ERR_ENALBE_TOUCH_MODE_NG : ErrorCodes.ITS_ERR_DISALBE_TOUCH_MODE_NG;
                Print("Touch is {0}\r\n", bOn ? "ON" : "OFF");
            }

            if (b_sw_rst)
            {
                if (!device.SoftwareReset())
                    return ErrorCodes.ITS_ERR_OTHERS_NG;
                Print("Software reset\r\n");
            }

            if (noise != null)
            {
                // Print is passed as the output callback, so the scan's lines go to the log and,
                // unless b_show is set, to the console.
                ErrorCodes nf_ret = noise.Run(device, this.Print);
                if (nf_ret != ErrorCodes.ITS_ERR_NO_NG)
                    return nf_ret;
            }

            return ErrorCodes.ITS_ERR_NO_NG;
        }

        /// <summary>
        /// 韌體更新 (hex 檔)：/f 寫入每個 block，否則只寫 CRC 與 IC 不同的 block；
        /// /c 先比對 IC 與 hex 的 IC 名稱 (不符回傳 -13)；/check_fw 只列出不同的 block
        /// </summary>
        /// <param name="device"></param>
        /// <param name="upgrade"></param>
        /// <param name="b_check_fw"></param>
        /// <returns></returns>
        int Upgrade(DeviceMain device, upgrade_info upgrade, bool b_check_fw)
        {
            Hex_Processor hex = new Hex_Processor();
            string strErr;
            // strErr ends up null only when a hex path is given and LoadHex succeeds. Otherwise it
            // holds the reason printed below.
            if (string.IsNullOrEmpty(upgrade.hex))
                strErr = "/check_fw needs a hex file";
            else if (hex.LoadHex(upgrade.hex, out strErr))
                strErr = null;
            if (strErr != null)
            {
                Print("Error: {0}\r\n", strErr);
                return (int)ErrorCodes.ITS_ERR_UPGRADE_FW_NG;
            }
            // Logs the IC name decoded from the hex file's information block at 0x0100.
            UpgradeLog("Hex file {0}: IC {1}", upgrade.hex, hex.DecodeHexInfo.McuName);

            Hex_Processor.DecodeHexInfo_T info;
            // This tests upgrade.b_check_fw, the /c name check from the summary. It is distinct
            // from the b_check_fw parameter, which selects the check-only mode.
            if (upgrade.b_check_fw && (!device.GetICInfo(out info) || info.McuName != hex.DecodeHexInfo.McuName))
            {
                Print("Error: the IC ({0}) does not match the hex file ({1})\r\n", (info == null) ? "unknown" : info.McuName, hex.DecodeHexInfo.McuName);
                return -13;
            }

            // The blocks whose CRC in the IC differs from the hex file's.
            DynamicTool MyTool = new DynamicTool();
            // 0x10000 / 0x1000 gives 16 blocks, numbered 0 to 15.
            int iBlocks = Hex_Processor.FLASH_SIZE / Hex_Processor.BLOCK_SIZE;
            List<int> lsDiffer = new List<int>();
            for (int block = 0; block < iBlocks; block++)
            {
                // Each block's CRC16 covers its 0x1000 image bytes, including 0xFF fill where the
                // hex file had no data. For example, block 3 spans 0x3000 to 0x3FFF.
                uint crc_ic, crc_hex = MyTool.ReturnCRC16_byRange(hex.m_Image, (uint)(block * Hex_Processor.BLOCK_SIZE), Hex_Processor.BLOCK_SIZE);
                // A failure to read any block's CRC ends the upgrade before a single block is
                // written.
                if (!device.GetBlockCRC(block, out crc_ic))
                {
                    Print("Error: reading the CRC of block {0} failed\r\n", block);
                    return (int)ErrorCodes.ITS_ERR_UPGRADE_FW_NG;
                }
                UpgradeLog("Block {0}: IC CRC 0x{1:X4}, hex CRC 0x{2:X4}", block, crc_ic, crc_hex);
                if (crc_ic != crc_hex)
                    lsDiffer.Add(block);
            }

            // Check-only mode prints the differing block numbers, or "none", and writes nothing.
            if (b_check_fw)
            {
                Print("Different blocks: {0}\r\n", (lsDiffer.Count == 0) ? "none" : string.Join(",", lsDiffer));
                return (int)ErrorCodes.ITS_ERR_NO_NG;
            }

            // A forced upgrade writes all 16 blocks. Otherwise only the differing blocks are
            // written, so an IC already matching the hex writes zero blocks and still succeeds.
            List<int> lsWrite = upgrade.b_force ? Enumerable.Range(0, iBlocks).ToList() : lsDiffer;
            for (int i = 0; i < lsWrite.Count; i++)
            {
                // WriteBlock receives the block index and the whole image. The first failed write
                // stops the loop, and blocks written before it stay written.
                if (!device.WriteBlock(lsWrite[i], hex.m_Image))
                {
                    Print("Error: writing block {0} failed\r\n", lsWrite[i]);
                    return (int)ErrorCodes.ITS_ERR_UPGRADE_FW_NG;
                }
                UpgradeLog("Block {0} written", lsWrite[i]);
                // The progress value is the percentage of blocks done, using integer division; for
                // example, 3 of 4 gives 75. It is sent only when b_show is set.
                if (m_cmd.b_show)
                    _ITS_Console_._Message(_ITS_Console_.MsgType.Bar, _ITS_Console_.BarEmployee._Bar_SetValue, (i + 1) * 100 / lsWrite.Count);
            }
            // After the count, the written block numbers are listed in parentheses, or nothing
            // when no block was written.
            Print("Upgrade done: {0} block(s) written{1}\r\n", lsWrite.Count, (lsWrite.Count == 0) ? "" : " (" + string.Join(",", lsWrite) + ")");
            return (int)ErrorCodes.ITS_ERR_NO_NG;
        }

        /// <summary>
        /// 感測測試 (/SensorTest:profile)：報表寫入 Log 的資料夾 (沒有時為目前路徑)，每個項目都通過才成功
        /// </summary>
        ErrorCodes SensorTest(DeviceMain device, int iDev, string strProfile)
        {
            // A missing profile fails before any test state is built.
            if (!File.Exists(strProfile))
            {
                Print("Error: the profile {0} does not exist\r\n", strProfile);
                return ErrorCodes.ITS_ERR_OTHERS_NG;
            }
            // A new GBV is created with its device replaced by the one already open, so the test
            // uses the same device that Action closes afterwards.
            GBV gbv = new GBV();
            gbv.Globe_Multi._DeviceMain = device;
            // The report goes to the log folder, or to the current directory when no log path is
            // set. Its name embeds the local time to the second in yyyy_MM_dd_HH_mm_ss form.
            string strReport = Path.Combine(string.IsNullOrEmpty(m_cmd.str_log_path) ? Directory.GetCurrentDirectory() : m_cmd.str_log_path, string.Format("SensorTest_{0}.csv", DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss")));
            bool bPass = new SensorTestTool(gbv, iDev).SensorTest(strProfile, strReport);
            Print("Sensor test: {0}\r\n", bPass ? "PASS" : "FAIL");
            return bPass ? ErrorCodes.ITS_ERR_NO_NG : ErrorCodes.ITS_ERR_OTHERS_NG;
        }

        /// <summary>
        /// 韌體更新的記錄：m_use_commonflow 時寫入 CommonFlow 的 log，否則寫入程式的 log
        /// </summary>
        void UpgradeLog(string format, params object[] args)
        {
            // With m_use_commonflow, the format and args go to CommonFlow.log_write unformatted.
            // Otherwise they are formatted here and a CRLF is appended, because the messages carry
            // none.
            if (m_use_commonflow)
                FuncMethodCmd.CommonFlow.log_write(4, format, args);
            else
                StaticVar.LogWrite(string.Format(format, args) + "\r\n");
        }
    }
}
