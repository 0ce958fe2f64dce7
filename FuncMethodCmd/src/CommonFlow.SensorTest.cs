/*
 * Runs the sensor test for one device and produces its report lines. run reads the panel size and
 * firmware info once. Then, for each item the profile enables, it measures the item through
 * DeviceMain and judges the values against that item's profile section. It passes a result struct
 * by ref to the matching static callback, when one is set, and appends the item's OK/NG line.
 * Open, MicroOpen and Uniformity judge the same raw frame, read once. Array results reach
 * callbacks through zero-filled native buffers, which are freed as soon as the callback returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using CommonExt;
using FuncMethodCmd.Tools.ProcessorTools;
using ThirdPartyTools;

namespace FuncMethodCmd
{
    public static partial class CommonFlow
    {
        /// <summary>
        /// The sensor test: for each item that the profile's [TestItem] section enables, it reads the
        /// frames and answers of the device, judges them against the profile's limits, hands the
        /// result to the registered callback and gives the item's report lines ("[name],OK|NG" and,
        /// for the power test, its values).
        /// </summary>
        public static class SensorTest
        {
            #region Results (the buffers behind an IntPtr hold BUFFER_LEN values, KEY_LEN for keys and averages)
            /// <summary>
            /// Length in elements of each int or double buffer, and in bytes of each flag buffer,
            /// handed to callbacks; entries past the copied values stay zero.
            /// </summary>
            public const int BUFFER_LEN = 90000;
            /// <summary>
            /// Key flag buffers in Uniformity use this byte length instead of BUFFER_LEN.
            /// </summary>
            public const int KEY_LEN = 300;

            /// <summary>
            /// block_num is set from crc.Length, so the two agree after FWVerify or FWFixed.
            /// </summary>
            public struct fw_verify_result
            {
                public byte[] fw_ver;
                public uint[] crc;
                public uint block_num;
                public bool is_pass;
            }

            public struct fw_fixed_result
            {
                public byte[] fw_ver;
                public uint[] crc;
                public uint block_num;
                public bool is_pass;
            }

            /// <summary>
            /// The three char arrays hold the exact strings ICVerify compared; is_pass is the AND
            /// of the four matched flags.
            /// </summary>
            public struct ic_verify_result
            {
                public bool ic_type_matched;
                public bool interface_matched;
                public bool pid_matched;
                public bool channel_matched;
                public bool is_pass;
                public char[] ic_name;
                public char[] ic_interface;
                public char[] ic_pid;
                public int ic_x_ch;
                public int ic_y_ch;
            }

            /// <summary>
            /// After Short, each x array holds the X frame's length plus key entries and each y
            /// array the Y frame's length plus one; diff is lk minus slk.
            /// </summary>
            public struct short_test_result
            {
                public int X;
                public int Y;
                public int key;
                public bool is_v3;
                public bool is_pass;
                public int[] x_slk;
                public int[] y_slk;
                public int[] x_lk;
                public int[] y_lk;
                public int[] x_diff;
                public int[] y_diff;
                public bool[] x_node_failed;
                public bool[] y_node_failed;
            }

            public struct open_test_result
            {
                public int X;
                public int Y;
                public int key;
                /// <summary>
                /// Both pointers refer to Buffers memory that is freed right after on_open_test
                /// returns, so a callback must copy what it keeps; the same holds for every IntPtr
                /// field below.
                /// </summary>
                public IntPtr frame_raw;
                public IntPtr node_failed;
                public bool is_pass;
            }

            public struct mopen_test_result
            {
                public int X;
                public int Y;
                public IntPtr rx_delta;
                public IntPtr rx_delta_node_failed;
                public IntPtr tx_avg_delta;
                public IntPtr tx_avg_delta_node_failed;
                public bool is_pass;
            }

            /// <summary>
            /// Node arrays cover the X*Y nodes and key arrays the entries after them; tx_diff and
            /// rx_diff point to doubles, the rest to ints or one-byte flags.
            /// </summary>
            public struct uniformity_test_result
            {
                public int X;
                public int Y;
                public int key;
                public bool max_over_min_pass;
                public bool is_pass;
                public double max_over_min;
                public IntPtr frame_raw;
                public IntPtr win1;
                public IntPtr win2;
                public IntPtr tx_diff;
                public IntPtr rx_diff;
                public IntPtr max_node_failed;
                public IntPtr min_node_failed;
                public IntPtr key_max_node_failed;
                public IntPtr key_min_node_failed;
                public IntPtr win1_node_failed;
                public IntPtr win2_node_failed;
                public IntPtr tx_diff_node_failed;
                public IntPtr rx_diff_node_failed;
            }

            public struct p2p_test_result
            {
                public int X;
                public int Y;
                public IntPtr frame_raw;
                public IntPtr node_failed;
                public bool is_pass;
            }

            /// <summary>
            /// Only PwrTrack fills this; PowerTest writes its values as report text.
            /// </summary>
            public struct power_test_result
            {
                public bool header_matched;
                public bool flag_matched;
                public bool is_pass;
                public byte vdd33_lvd_flag;
                public byte vdd33_lvd_level_sel;
            }
            #endregion

            #region Callbacks
            /// <summary>
            /// Each callback gets its result by ref with IntPtr.Zero as data, and the item returns
            /// result.is_pass afterwards, so a callback that changes is_pass changes the verdict.
            /// </summary>
            public delegate void fw_verify_callback(ref fw_verify_result result, IntPtr data);
            public delegate void fw_fixed_callback(ref fw_fixed_result result, IntPtr data);
            public delegate void ic_verify_callback(ref ic_verify_result result, IntPtr data);
            public delegate void short_test_callback(ref short_test_result result, IntPtr data);
            public delegate void open_test_callback(ref open_test_result result, IntPtr data);
            public delegate void mopen_test_callback(ref mopen_test_result result, IntPtr data);
            public delegate void uniformity_test_callback(ref uniformity_test_result result, IntPtr data);
            public delegate void p2p_test_callback(ref p2p_test_result result, IntPtr data);
            public delegate void power_test_callback(ref power_test_result result, IntPtr data);
            /// <summary>
            /// item is the ParsingReportSpecItemIndex cast to int; Step sends progress only as 0
            /// and 100.
            /// </summary>
            public delegate void progress_callback(int item, byte progress, IntPtr data);
            /// <summary>
            /// run starts edid at 0 and logs the returned int together with edid as eight hex
            /// digits.
            /// </summary>
            public delegate int edid_callback(ref uint edid, IntPtr data);

            /// <summary>
            /// These fields are static, so every run and every device shares them; a null callback
            /// is simply skipped.
            /// </summary>
            public static fw_verify_callback on_fw_verify;
            public static fw_fixed_callback on_fw_fixed;
            public static ic_verify_callback on_ic_verify;
            public static short_test_callback on_short_test;
            public static open_test_callback on_open_test;
            public static mopen_test_callback on_mopen_test;
            public static uniformity_test_callback on_uniformity_test;
            public static p2p_test_callback on_p2p_test;
            public static power_test_callback on_power_test;
            public static progress_callback on_progress;
            public static edid_callback on_get_edid;
            #endregion

            /// <summary>
            /// Runs the enabled items on the device (dev is its entry in the device table); returns
            /// the report lines, or null when the panel cannot be read.
            /// </summary>
            public static List<string> run(DeviceMain device, USBHID_DATA dev, INI_Tool profile)
            {
                List<string> report = new List<string>();
                int X, Y, key;
                // Every item needs the panel size, so an unreadable panel returns null, which
                // differs from the empty list given when nothing is enabled.
                if (!device.GetPanelInfo(out X, out Y, out key))
                    return null;
                // An item absent from [TestItem] counts as disabled.
                Func<string, bool> enabled = item => profile.IniReadBool("TestItem", item, false);
                // The IC's firmware information, read once for the items that need it (null when it does not answer).
                Hex_Processor.DecodeHexInfo_T info;
                // The call's result is ignored. When info is null, ICVerify compares an empty IC
                // name, BlockCRC reports a zero version and Short uses the V6 layout.
                device.GetICInfo(out info);
                log_write(4, "Sensor test: panel {0} x {1}, {2} keys", X, Y, key);

                if (on_get_edid != null)
                {
                    uint edid = 0;
                    // E.g. a callback returning 1 and setting edid to 0x00A1B2C3 logs "EDID: 1
                    // (0x00A1B2C3)".
                    log_write(4, "EDID: {0} (0x{1:X8})", on_get_edid(ref edid, IntPtr.Zero), edid);
                }
                // Items run and report in this fixed order whatever the profile's order; the
                // profile key and report name differ, e.g. IC_Verify is reported as "[IC Verify]".
                if (enabled("IC_Verify"))
                    Report(report, TestItemNameDefine.CID_PID_Verify, ICVerify(info, dev, profile, X, Y));
                // IC verify, FW verify and the power test send no progress, as they are not
                // wrapped in Step.
                if (enabled("FW_Verify"))
                    Report(report, TestItemNameDefine.FW_ICVerify, FWVerify(device, info, profile));
                if (enabled("FW_Fixed"))
                    Report(report, TestItemNameDefine.FWFixed, Step(ParsingReportSpecItemIndex.FWFixedTest, () => FWFixed(device, info, profile)));
                // PowerTest appends its own OK/NG line followed by four value lines.
                if (enabled("Power_Test"))
                    PowerTest(device, profile, report);
                if (enabled("PwrTrack_Test"))
                    Report(report, TestItemNameDefine.PwrTrackResult, Step(ParsingReportSpecItemIndex.MpPowerResult, () => PwrTrack(device, profile)));

                // The three items share this single read so they judge the same frame; it is
                // skipped, leaving null, when none of them is enabled. When each row gives X
                // values, its length is X*Y plus key.
                int[] raw = (enabled("Open_Test") || enabled("MicroOpen_Test") || enabled("Uniformity_Test")) ? ReadRaw(device, X, Y, key) : null;
                if (enabled("Open_Test"))
                    Report(report, TestItemNameDefine.IC_Open, Step(ParsingReportSpecItemIndex.OpenTest, () => Open(raw, X, Y, key, profile)));
                // Short reads its own frames, so running it between the raw-based items does not
                // change their input.
                if (enabled("Short_Test"))
                    Report(report, TestItemNameDefine.ShortTest, Step(ParsingReportSpecItemIndex.ShortTest, () => Short(device, info, X, Y, key, profile)));
                if (enabled("MicroOpen_Test"))
                    Report(report, TestItemNameDefine.MicroOpen, Step(ParsingReportSpecItemIndex.MicroOpenTest, () => MicroOpen(raw, X, Y, profile)));
                if (enabled("Uniformity_Test"))
                    Report(report, TestItemNameDefine.Uniformity, Step(ParsingReportSpecItemIndex.UniformityTest, () => Uniformity(raw, X, Y, key, profile)));
                if (enabled("P2P_Test"))
                    Report(report, TestItemNameDefine.P2PDelta, Step(ParsingReportSpecItemIndex.P2pTest, () => P2P(device, X, Y, profile)));
                return report;
            }

            #region Items
            static bool ICVerify(Hex_Processor.DecodeHexInfo_T info, USBHID_DATA dev, INI_Tool profile, int X, int Y)
            {
                ic_verify_result result = new ic_verify_result();
                // The device table gives the interface ("I2C" or "USB") and the PID, written as
                // four upper-case hex digits, e.g. 6699 becomes 0x1A2B.
                string strName = (info == null) ? "" : info.McuName, strInterface = dev.bIsHID_Over_I2C ? "I2C" : "USB", strPid = string.Format("0x{0:X4}", dev.usPID);
                result.ic_name = strName.ToCharArray();
                result.ic_interface = strInterface.ToCharArray();
                result.ic_pid = strPid.ToCharArray();
                result.ic_x_ch = X;
                result.ic_y_ch = Y;
                // The IC name must match exactly, case included.
                result.ic_type_matched = strName == profile.IniReadValue("IC_Verify", "IC_Name", "");
                // Only the profile value is upper-cased, so "usb" in the profile still matches.
                result.interface_matched = strInterface == profile.IniReadValue("IC_Verify", "Interface", "USB").ToUpper();
                // The PID is parsed as hex with or without a 0x prefix, so "1A2B" and "0x1A2B"
                // both give 6699; text that is not hex throws.
                result.pid_matched = dev.usPID == Convert.ToUInt16(profile.IniReadValue("IC_Verify", "PID", "0"), 16);
                // Both channel counts must equal the profile's; missing keys read as 0.
                result.channel_matched = X == profile.IniReadInt("IC_Verify", "X_Channel", 0) && Y == profile.IniReadInt("IC_Verify", "Y_Channel", 0);
                result.is_pass = result.ic_type_matched && result.interface_matched && result.pid_matched && result.channel_matched;
                on_ic_verify?.Invoke(ref result, IntPtr.Zero);
                return result.is_pass;
            }

            /// <summary>
            /// Each flash block's CRC of the IC against the profile's hex file.
            /// </summary>
            static bool FWVerify(DeviceMain device, Hex_Processor.DecodeHexInfo_T info, INI_Tool profile)
            {
                Hex_Processor hex = new Hex_Processor();
                string strErr;
                // A failed load is logged and makes the item NG, but the block CRCs are still read
                // and passed to the callback.
                bool bHex = hex.LoadHex(profile.IniReadValue("FW_Verify", "Hex", ""), out strErr);
                if (!bHex)
                    log_write(0, "FW verify: {0}", strErr);
                DynamicTool MyTool = new DynamicTool();
                fw_verify_result result = new fw_verify_result();
                // The version comes from the IC's firmware info, not from the hex file.
                result.crc = BlockCRC(device, info, out result.fw_ver);
                result.block_num = (uint)result.crc.Length;
                // Pass needs three things: the hex loaded, one CRC for each of the FLASH_SIZE /
                // BLOCK_SIZE blocks, and each CRC equal to the CRC16 of the same BLOCK_SIZE range
                // of the hex image. Block b starts at b * BLOCK_SIZE.
                result.is_pass = bHex && result.crc.Length == Hex_Processor.FLASH_SIZE / Hex_Processor.BLOCK_SIZE
                    && Enumerable.Range(0, result.crc.Length).All(b => result.crc[b] == MyTool.ReturnCRC16_byRange(hex.m_Image, (uint)(b * Hex_Processor.BLOCK_SIZE), Hex_Processor.BLOCK_SIZE));
                on_fw_verify?.Invoke(ref result, IntPtr.Zero);
                return result.is_pass;
            }

            /// <summary>
            /// The IC's firmware version against the profile's.
            /// </summary>
            static bool FWFixed(DeviceMain device, Hex_Processor.DecodeHexInfo_T info, INI_Tool profile)
            {
                fw_fixed_result result = new fw_fixed_result();
                result.crc = BlockCRC(device, info, out result.fw_ver);
                result.block_num = (uint)result.crc.Length;
                // The version compares as upper-case hex bytes joined by dots, e.g. {1, 42, 0, 3}
                // gives "01.2A.00.03", which must equal Version exactly; the CRCs are read but not
                // judged.
                result.is_pass = string.Join(".", result.fw_ver.Select(x => x.ToString("X2"))) == profile.IniReadValue("FW_Fixed", "Version", "");
                on_fw_fixed?.Invoke(ref result, IntPtr.Zero);
                return result.is_pass;
            }

            static uint[] BlockCRC(DeviceMain device, Hex_Processor.DecodeHexInfo_T info, out byte[] fw_ver)
            {
                // Without info the version is four zero bytes, which FWFixed prints as
                // 00.00.00.00.
                fw_ver = (info != null) ? info.ArrCodeVersion : new byte[4];
                List<uint> crc = new List<uint>();
                uint value;
                // Reading stops at the first block the IC does not answer, so a shorter array
                // means a partial read, which FWVerify treats as NG.
                for (int block = 0; block < Hex_Processor.FLASH_SIZE / Hex_Processor.BLOCK_SIZE && device.GetBlockCRC(block, out value); block++)
                    crc.Add(value);
                return crc.ToArray();
            }

            /// <summary>
            /// The target voltage (255 in the profile takes any) and the retries, at most the profile's.
            /// </summary>
            static void PowerTest(DeviceMain device, INI_Tool profile, List<string> report)
            {
                // The value lines below read [1] as the LVD flag, [2] as its level, [3] as the
                // target voltage and [4] as retries; no reply gives five zeros.
                byte[] power = device.GetPower() ?? new byte[5];
                int iTarget = profile.IniReadInt("Power_Test", INI_Name_PowerTest.TargetVol.ToString(), 255);
                // A target of 255, which is also the default, accepts any voltage; retries pass up
                // to and including the limit, e.g. Retry 2 passes 0, 1 or 2.
                bool bPass = (iTarget == 255 || power[3] == iTarget) && power[4] <= profile.IniReadInt("Power_Test", INI_Name_PowerTest.Retry.ToString(), 2);
                Report(report, TestItemNameDefine.PowerTest, bPass);
                // The value lines follow the OK/NG line whether or not the test passed.
                report.Add("(Test Result)");
                report.Add(string.Format("{0},{1}", MPResult_PowerTest.TargetV_Dec, power[3]));
                report.Add(string.Format("{0},{1}", MPResult_PowerTest.Retry_Dec, power[4]));
                // The flag and level print as two upper-case hex digits, e.g. 10 gives 0x0A.
                report.Add(string.Format("{0},0x{1:X2}", MPResult_PowerTest.VccLVD_Flag, power[1]));
                report.Add(string.Format("{0},0x{1:X2}", MPResult_PowerTest.VccLVD_LEVEL, power[2]));
            }

            /// <summary>
            /// The power rail's header and its VDD33 LVD flag against the profile's.
            /// </summary>
            static bool PwrTrack(DeviceMain device, INI_Tool profile)
            {
                // Reads the power reply again instead of reusing PowerTest's.
                byte[] power = device.GetPower() ?? new byte[5];
                power_test_result result = new power_test_result();
                // The zero-filled fallback fails this header check, so a device that does not
                // answer is NG.
                result.header_matched = power[0] == 0xA5;
                result.vdd33_lvd_flag = power[1];
                result.vdd33_lvd_level_sel = power[2];
                // LVD_Flag is hex text; the default 0x00 expects the flag byte to be clear.
                result.flag_matched = power[1] == Convert.ToByte(profile.IniReadValue("PwrTrack_Test", "LVD_Flag", "0x00"), 16);
                result.is_pass = result.header_matched && result.flag_matched;
                on_power_test?.Invoke(ref result, IntPtr.Zero);
                return result.is_pass;
            }

            static int[] ReadRaw(DeviceMain device, int X, int Y, int key)
            {
                // Builds one flat array row by row, which later items index as y * X + x, then
                // appends the keys read as frame index Y. A row that cannot be read becomes X
                // zeros. E.g. X=3, Y=2, key=2 gives 3 + 3 + 2 = 8 values.
                List<int> raw = new List<int>();
                for (int y = 0; y < Y; y++)
                    raw.AddRange(device.GetFrame(Command.FrameType.Raw, y) ?? new int[X]);
                if (key > 0)
                    raw.AddRange(device.GetFrame(Command.FrameType.Raw, Y) ?? new int[key]);
                return raw.ToArray();
            }

            /// <summary>
            /// Every node (and key) within [Min, Max].
            /// </summary>
            static bool Open(int[] raw, int X, int Y, int key, INI_Tool profile)
            {
                // Limits are inclusive: a value equal to Min or Max passes.
                int iMin = profile.IniReadInt("Open_Test", "Min", 2000), iMax = profile.IniReadInt("Open_Test", "Max", 4000);
                // raw includes the keys, so they are judged by the same limits as the nodes.
                bool[] failed = raw.Select(v => v < iMin || v > iMax).ToArray();
                open_test_result result = new open_test_result { X = X, Y = Y, key = key, is_pass = !failed.Any(x => x) };
                // The native copies exist only inside this block and are freed as soon as the
                // callback returns.
                using (Buffers buffers = new Buffers())
                {
                    result.frame_raw = buffers.Ints(raw);
                    result.node_failed = buffers.Flags(failed);
                    on_open_test?.Invoke(ref result, IntPtr.Zero);
                }
                return result.is_pass;
            }

            /// <summary>
            /// Every channel's self value at most Max; V3 ICs also give their leakage and its difference.
            /// </summary>
            static bool Short(DeviceMain device, Hex_Processor.DecodeHexInfo_T info, int X, int Y, int key, INI_Tool profile)
            {
                int iMax = profile.IniReadInt("Short_Test", "Max", 100);
                // V3 is chosen only when firmware info exists and says the IC is not V6; otherwise
                // the leakage arrays are zeros.
                short_test_result result = new short_test_result { X = X, Y = Y, key = key, is_v3 = info != null && !info.bIsV6 };
                result.x_slk = device.GetFrame(Command.FrameType.ShortX, 0) ?? new int[X];
                result.y_slk = device.GetFrame(Command.FrameType.ShortY, 0) ?? new int[Y];
                result.x_lk = result.is_v3 ? (device.GetFrame(Command.FrameType.LeakX, 0) ?? new int[X]) : new int[X];
                // With zero leakage, the diff of a V6 IC is minus its self value.
                result.y_lk = result.is_v3 ? (device.GetFrame(Command.FrameType.LeakY, 0) ?? new int[Y]) : new int[Y];
                // The report lays out keys as X channels after the panel's and one more Y channel.
                result.x_node_failed = result.x_slk.Select(v => v > iMax).Concat(new bool[key]).ToArray();
                // Padding flags are false and padding values zero, so the added positions never
                // fail; one Y entry is added even with no keys. E.g. X=4, key=2 gives x arrays of
                // 6 whose last two entries are 0.
                result.y_node_failed = result.y_slk.Select(v => v > iMax).Concat(new bool[1]).ToArray();
                // Values are padded after the flags are computed, so the padding cannot affect the
                // verdict.
                result.x_slk = result.x_slk.Concat(new int[key]).ToArray();
                result.y_slk = result.y_slk.Concat(new int[1]).ToArray();
                result.x_lk = result.x_lk.Concat(new int[key]).ToArray();
                result.y_lk = result.y_lk.Concat(new int[1]).ToArray();
                // Zip stops at the shorter array, so each diff has the padded length when lk and
                // slk match.
                result.x_diff = result.x_lk.Zip(result.x_slk, (lk, slk) => lk - slk).ToArray();
                result.y_diff = result.y_lk.Zip(result.y_slk, (lk, slk) => lk - slk).ToArray();
                // Only the self values decide the verdict; leakage and diff are reported but not
                // judged.
                result.is_pass = !result.x_node_failed.Any(x => x) && !result.y_node_failed.Any(x => x);
                on_short_test?.Invoke(ref result, IntPtr.Zero);
                return result.is_pass;
            }

            /// <summary>
            /// Neighbouring nodes of a row differ by at most RX_Max; neighbouring rows' averages by at most TX_Max.
            /// </summary>
            static bool MicroOpen(int[] raw, int X, int Y, INI_Tool profile)
            {
                int iRxMax = profile.IniReadInt("MicroOpen_Test", "RX_Max", 150), iTxMax = profile.IniReadInt("MicroOpen_Test", "TX_Max", 100);
                // Absolute differences of neighbouring nodes within each row, X - 1 per row and
                // Y*(X - 1) in all; keys are not used. E.g. a row of 1000, 1080, 1300 gives 80 and
                // 220.
                int[] rx = Enumerable.Range(0, Y).SelectMany(y => Enumerable.Range(0, X - 1).Select(x => Math.Abs(raw[y * X + x + 1] - raw[y * X + x]))).ToArray();
                // Each row's average covers only its own X nodes.
                double[] avg = Enumerable.Range(0, Y).Select(y => raw.Skip(y * X).Take(X).Average()).ToArray();
                // Absolute differences of neighbouring row averages, rounded to int, giving Y - 1
                // values; e.g. 1010.4 and 1125.8 give 115.
                int[] tx = Enumerable.Range(0, Y - 1).Select(y => (int)Math.Round(Math.Abs(avg[y + 1] - avg[y]))).ToArray();
                // Both limits are inclusive maxima.
                bool[] rx_failed = rx.Select(v => v > iRxMax).ToArray(), tx_failed = tx.Select(v => v > iTxMax).ToArray();
                mopen_test_result result = new mopen_test_result { X = X, Y = Y, is_pass = !rx_failed.Any(x => x) && !tx_failed.Any(x => x) };
                using (Buffers buffers = new Buffers())
                {
                    result.rx_delta = buffers.Ints(rx);
                    result.rx_delta_node_failed = buffers.Flags(rx_failed);
                    result.tx_avg_delta = buffers.Ints(tx);
                    result.tx_avg_delta_node_failed = buffers.Flags(tx_failed);
                    on_mopen_test?.Invoke(ref result, IntPtr.Zero);
                }
                return result.is_pass;
            }

            /// <summary>
            /// Nodes within [Min, Max] (keys within [Key_Min, Key_Max]), neighbour differences
            /// (Win1: rows, Win2: 2 x 2 windows, TX/RX_Diff: % of the node) within their limits,
            /// and the largest over the smallest node at most MaxOverMin.
            /// </summary>
            static bool Uniformity(int[] raw, int X, int Y, int key, INI_Tool profile)
            {
                // Each limit is re-read from the profile at every use, including once per element
                // inside the Select lambdas below.
                Func<string, double, double> limit = (name, def) => profile.IniReadDouble("Uniformity_Test", name, def);
                // raw holds the X*Y nodes first; whatever follows them is treated as keys.
                int[] nodes = raw.Take(X * Y).ToArray(), keys = raw.Skip(X * Y).ToArray();
                Func<int, int, int> at = (x, y) => nodes[y * X + x];
                // Win1: absolute differences between vertically neighbouring nodes, X*(Y - 1)
                // values.
                int[] win1 = Enumerable.Range(0, Y - 1).SelectMany(y => Enumerable.Range(0, X).Select(x => Math.Abs(at(x, y + 1) - at(x, y)))).ToArray();
                // Win2: for each 2 x 2 window, |top-left + bottom-right - top-right -
                // bottom-left|; e.g. 1000, 1010 over 1020, 1050 gives |1000 + 1050 - 1010 - 1020|
                // = 20.
                int[] win2 = Enumerable.Range(0, Y - 1).SelectMany(y => Enumerable.Range(0, X - 1).Select(x => Math.Abs(at(x, y) + at(x + 1, y + 1) - at(x + 1, y) - at(x, y + 1)))).ToArray();
                // TX_Diff: the vertical change as a percentage of the upper node, rounded to 2
                // places; e.g. 2000 then 2150 gives 7.5. A zero upper node with a different lower
                // one gives infinity, which fails.
                double[] tx = Enumerable.Range(0, Y - 1).SelectMany(y => Enumerable.Range(0, X).Select(x => Math.Round(100.0 * Math.Abs(at(x, y + 1) - at(x, y)) / at(x, y), 2))).ToArray();
                // RX_Diff: the same percentage between horizontal neighbours, relative to the left
                // node, giving Y*(X - 1) values.
                double[] rx = Enumerable.Range(0, Y).SelectMany(y => Enumerable.Range(0, X - 1).Select(x => Math.Round(100.0 * Math.Abs(at(x + 1, y) - at(x, y)) / at(x, y), 2))).ToArray();

                // Node limits are inclusive; keys use their own Key_Max and Key_Min.
                bool[] max_failed = nodes.Select(v => v > limit("Max", 4000)).ToArray(), min_failed = nodes.Select(v => v < limit("Min", 2000)).ToArray();
                bool[] key_max_failed = keys.Select(v => v > limit("Key_Max", 4000)).ToArray(), key_min_failed = keys.Select(v => v < limit("Key_Min", 2000)).ToArray();
                bool[] win1_failed = win1.Select(v => v > limit("Win1_Max", 300)).ToArray(), win2_failed = win2.Select(v => v > limit("Win2_Max", 300)).ToArray();
                bool[] tx_failed = tx.Select(v => v > limit("TX_Diff_Max", 10)).ToArray(), rx_failed = rx.Select(v => v > limit("RX_Diff_Max", 10)).ToArray();

                uniformity_test_result result = new uniformity_test_result { X = X, Y = Y, key = key };
                // Largest node over smallest node, rounded to 3 places; a smallest node at or
                // below 0 is replaced by 1. E.g. 3000 / 2400 gives 1.25.
                result.max_over_min = Math.Round((double)nodes.Max() / Math.Max(1, nodes.Min()), 3);
                result.max_over_min_pass = result.max_over_min <= limit("MaxOverMin", 1.5);
                // Pass needs the ratio check and no failure in any of the eight flag arrays.
                result.is_pass = result.max_over_min_pass && !new[] { max_failed, min_failed, key_max_failed, key_min_failed, win1_failed, win2_failed, tx_failed, rx_failed }.Any(f => f.Any(x => x));
                using (Buffers buffers = new Buffers())
                {
                    result.frame_raw = buffers.Ints(raw);
                    result.win1 = buffers.Ints(win1);
                    result.win2 = buffers.Ints(win2);
                    // The two percentage arrays go out as doubles, the others as ints.
                    result.tx_diff = buffers.Doubles(tx);
                    result.rx_diff = buffers.Doubles(rx);
                    result.max_node_failed = buffers.Flags(max_failed);
                    result.min_node_failed = buffers.Flags(min_failed);
                    // Key flags use KEY_LEN-byte buffers instead of BUFFER_LEN.
                    result.key_max_node_failed = buffers.Flags(key_max_failed, KEY_LEN);
                    result.key_min_node_failed = buffers.Flags(key_min_failed, KEY_LEN);
                    result.win1_node_failed = buffers.Flags(win1_failed);
                    result.win2_node_failed = buffers.Flags(win2_failed);
                    result.tx_diff_node_failed = buffers.Flags(tx_failed);
                    result.rx_diff_node_failed = buffers.Flags(rx_failed);
                    on_uniformity_test?.Invoke(ref result, IntPtr.Zero);
                }
                return result.is_pass;
            }

            /// <summary>
            /// Every node's peak-to-peak noise at most Max.
            /// </summary>
            static bool P2P(DeviceMain device, int X, int Y, INI_Tool profile)
            {
                int iMax = profile.IniReadInt("P2P_Test", "Max", 50);
                // Y rows and no key row; a row that cannot be read becomes X zeros, which pass any
                // non-negative Max.
                int[] p2p = Enumerable.Range(0, Y).SelectMany(y => device.GetFrame(Command.FrameType.P2P, y) ?? new int[X]).ToArray();
                // Max is an inclusive limit.
                bool[] failed = p2p.Select(v => v > iMax).ToArray();
                p2p_test_result result = new p2p_test_result { X = X, Y = Y, is_pass = !failed.Any(x => x) };
                using (Buffers buffers = new Buffers())
                {
                    result.frame_raw = buffers.Ints(p2p);
                    result.node_failed = buffers.Flags(failed);
                    on_p2p_test?.Invoke(ref result, IntPtr.Zero);
                }
                return result.is_pass;
            }
            #endregion

            #region Helpers
            /// <summary>
            /// Reports the item's progress from 0 to 100 around the measurement.
            /// </summary>
            static bool Step(ParsingReportSpecItemIndex item, Func<bool> measure)
            {
                // Progress goes out only at 0 and 100; if measure throws, the 100 is never sent.
                on_progress?.Invoke((int)item, 0, IntPtr.Zero);
                bool bPass = measure();
                on_progress?.Invoke((int)item, 100, IntPtr.Zero);
                return bPass;
            }

            static void Report(List<string> report, TestItemNameDefine item, bool bPass)
            {
                // E.g. ShortTest failing gives "[Short Test],NG". The bracketed name is element 1
                // of DescArr(':'), and the same verdict is logged at level 4.
                report.Add(string.Format("[{0}],{1}", item.DescArr(':')[1], bPass ? "OK" : "NG"));
                log_write(4, "{0}: {1}", item, bPass ? "OK" : "NG");
            }

            /// <summary>
            /// Native buffers for the results' IntPtr fields, freed when disposed.
            /// </summary>
            sealed class Buffers : IDisposable
            {
                /// <summary>
                /// Every block handed out is kept here so that Dispose frees them all together.
                /// </summary>
                readonly List<IntPtr> m_Buffers = new List<IntPtr>();

                IntPtr Alloc(int size)
                {
                    IntPtr p = Marshal.AllocHGlobal(size);
                    // Zero-fills the whole block so entries past the copied values read as 0 or
                    // false.
                    Marshal.Copy(new byte[size], 0, p, size);
                    m_Buffers.Add(p);
                    return p;
                }

                public IntPtr Ints(int[] values)
                {
                    // Always BUFFER_LEN ints, 360,000 bytes, however few values are copied.
                    IntPtr p = Alloc(BUFFER_LEN * sizeof(int));
                    Marshal.Copy(values, 0, p, values.Length);
                    return p;
                }

                public IntPtr Doubles(double[] values)
                {
                    // Always BUFFER_LEN doubles, 720,000 bytes.
                    IntPtr p = Alloc(BUFFER_LEN * sizeof(double));
                    Marshal.Copy(values, 0, p, values.Length);
                    return p;
                }

                /// <summary>
                /// Each flag becomes one byte, 1 for true and 0 for false; size is in bytes.
                /// </summary>
                public IntPtr Flags(bool[] flags, int size = BUFFER_LEN)
                {
                    IntPtr p = Alloc(size);
                    Marshal.Copy(flags.Select(x => x ? (byte)1 : (byte)0).ToArray(), 0, p, flags.Length);
                    return p;
                }

                public void Dispose()
                {
                    // After Dispose every pointer from this instance is freed, so callbacks must
                    // not keep them.
                    m_Buffers.ForEach(Marshal.FreeHGlobal);
                }
            }
            #endregion
        }
    }
}
