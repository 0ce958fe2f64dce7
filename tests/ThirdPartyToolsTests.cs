/*
 * Exercises the helper library through xUnit facts: DynamicTool's number and hex conversions, CRC
 * and SHA digests, bit and continuity helpers, file splitting, merging and saving, path helpers
 * and the dated debug log, then EnumTool's description lookups, the LSM and TLS line fits, the
 * _DEBUG_ timer and printer, and the report and script line processors. Each fact pins exact
 * outputs for small inputs, so a change in byte order, rounding or matching rule shows up as a
 * failed assertion. Facts that touch the disk or the console set up a folder, file or writer first
 * and undo it in a finally block, so nothing carries over into the next fact.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using ThirdPartyTools;
using Xunit;

namespace ITS.Tests
{
    public class ThirdPartyToolsTests
    {
        /// <summary>
        /// xUnit builds a new instance of the test class for each fact, so every fact works on a
        /// fresh DynamicTool.
        /// </summary>
        readonly DynamicTool m_Tool = new DynamicTool();

        [Fact]
        public void HexStrings_ConvertToNumbersInBothByteOrders()
        {
            // err is overwritten by each call, so each check below sees only the message of the
            // conversion just before it.
            string err;
            // Big-endian input may carry 0x prefixes and commas; little-endian digits are taken in
            // byte pairs with the pair order reversed, so "3412" gives 0x1234.
            Assert.Equal(0x1234, m_Tool.HexStringToInt("0x12,0x34", HEX_TYPE.BIG_ENDIAN, out err));
            Assert.Equal(0x1234, m_Tool.HexStringToInt("3412", HEX_TYPE.LITTLE_ENDIAN, out err));
            // With an odd digit count, "123" yields 0x2301, which is 0x0123 with its two bytes
            // swapped.
            Assert.Equal(0x2301, m_Tool.HexStringToInt("123", HEX_TYPE.LITTLE_ENDIAN, out err));
            Assert.Equal("", err);
            // Nine hex digits exceed 32 bits, so the result is clamped to int.MaxValue and the
            // error text calls the input over spec.
            Assert.Equal(int.MaxValue, m_Tool.HexStringToInt("123456789", HEX_TYPE.BIG_ENDIAN, out err));
            Assert.Contains("over spec", err);

            // IntToHexStr writes exactly the requested byte count; in the three-byte big-endian
            // case a leading 0x00 pads the high byte.
            Assert.Equal("0x34,0x12", m_Tool.IntToHexStr(0x1234, 2, HEX_TYPE.LITTLE_ENDIAN));
            Assert.Equal("0x00,0x12,0x34", m_Tool.IntToHexStr(0x1234, 3, HEX_TYPE.BIG_ENDIAN));
            Assert.Equal(new[] { 0x12, 0x34 }, m_Tool.DecToHex(0x1234, 2, HEX_TYPE.BIG_ENDIAN));
            // Both pad helpers fill with '0' up to a total width of 4, on the left or on the
            // right.
            Assert.Equal("00ab", m_Tool.AppendLeft("ab", 4, '0'));
            Assert.Equal("ab00", m_Tool.AppendRight("ab", 4, '0'));
        }

        [Fact]
        public void Crc16_IsTheReflectedCcittOverTheRangeOrAddresses()
        {
            // Bytes 2 through 10 of this buffer are the nine ASCII digits; the xx and yy guards
            // show whether anything outside the chosen span is hashed.
            byte[] check = Encoding.ASCII.GetBytes("xx123456789yy");
            // ByRange takes a start and a count (2, 9), while ByAddress takes a start and an
            // inclusive end (2, 10); both cover the same nine bytes and must agree.
            Assert.Equal(0x2189u, m_Tool.ReturnCRC16_byRange(check, 2, 9));
            Assert.Equal(0x2189u, m_Tool.ReturnCRC16_byAddress(check, 2, 10));
            // A count of 8 drops the final digit, so the checksum must change.
            Assert.NotEqual(0x2189u, m_Tool.ReturnCRC16_byRange(check, 2, 8));
        }

        [Fact]
        public void Sha256_IsUpperCaseHex()
        {
            // The expected text is the SHA-256 digest of "abc" as upper-case hex with no
            // separators.
            Assert.Equal("BA7816BF8F01CFEA414140DE5DAE2223B00361A396177A9CB410FF61F20015AD", m_Tool.ReturnSHA_256_byRange(Encoding.ASCII.GetBytes("abc")));
        }

        [Fact]
        public void Bits_AreSetClearedAndRead()
        {
            // Setting bit 3 in zero gives 8; clearing bit 0 of 0xFF gives 0xFE.
            Assert.Equal(0x08u, m_Tool.SetIntegerSomeBit(0u, 3, true));
            Assert.Equal(0xFEu, m_Tool.SetIntegerSomeBit(0xFFu, 0, false));
            // The int overloads act on the two's-complement bits: clearing bit 0 of -1 gives -2,
            // and bit 31 of -1, the sign bit, reads as 1.
            Assert.Equal(-2, m_Tool.SetIntegerSomeBit(-1, 0, false));
            Assert.Equal(1, m_Tool.GetIntegerSomeBit(-1, 31));
            // 0x10 has only bit 4 set, so bit 3 reads 0.
            Assert.Equal(0, m_Tool.GetIntegerSomeBit(0x10, 3));
        }

        [Fact]
        public void Continuity_CountsRisingRunsAgainstTheTolerance()
        {
            Assert.True(m_Tool.IsContinuous(new List<int> { 1, 2, 3 }, 2));
            // A repeated value breaks the rising run, so 1,2,2,3 is not continuous at tolerance 2.
            Assert.False(m_Tool.IsContinuous(new List<int> { 1, 2, 2, 3 }, 2));
            // For five strictly rising values at tolerance 2 the count is fixed at 3, and a
            // falling list counts 0.
            Assert.Equal(3, m_Tool.ContinuousCount(new List<int> { 1, 2, 3, 4, 5 }, 2));
            Assert.Equal(0, m_Tool.ContinuousCount(new List<int> { 5, 4, 3 }, 1));
            // WaitUntilFinish returns true when the condition holds and false when it never holds
            // within the given limit.
            Assert.True(m_Tool.WaitUntilFinish(() => true, 5));
            Assert.False(m_Tool.WaitUntilFinish(() => false, 2));
        }

        [Fact]
        public void Files_SplitIntoMegabytePartsAndMergeBack()
        {
            // A GUID-named temp folder keeps repeated runs apart; the finally block deletes it
            // together with all the parts.
            string folder = Path.Combine(Path.GetTempPath(), "split_" + Guid.NewGuid().ToString("N"));
            string parts = Path.Combine(folder, "parts");
            Directory.CreateDirectory(folder);
            try
            {
                // 2,621,440 bytes is 2.5 × 1,048,576, so the file splits into two full megabyte
                // parts and one half part; i * 7 makes the bytes vary, so a misordered merge would
                // be caught.
                byte[] data = Enumerable.Range(0, 2621440).Select(i => (byte)(i * 7)).ToArray();
                string file = Path.Combine(folder, "image.bin");
                File.WriteAllBytes(file, data);

                // converToMB divides by 1,048,576 without rounding, giving 2.5.
                Assert.Equal(2.5, m_Tool.converToMB(data.Length));
                // splitFile writes the parts as .vin files into the parts folder and returns how
                // many it wrote.
                Assert.Equal(3, m_Tool.splitFile(new FileInfo(file), m_Tool.converToMB(data.Length), parts));
                // Sorting by name hands the parts to the merge in order; with single-digit part
                // numbers the ordinal sort matches the numeric one.
                List<string> names = Directory.GetFiles(parts, "*.vin").OrderBy(x => x).ToList();
                Assert.Equal(new long[] { 1048576, 1048576, 524288 }, names.Select(x => new FileInfo(x).Length));
                // A longer file of the same name is replaced, not overwritten from its start.
                File.WriteAllBytes(Path.Combine(parts, "image.bin"), new byte[3000000]);

                // The regex matches the suffix each part name carries; MergeFiles strips it to
                // name the output, so the merge lands on image.bin in the parts folder.
                string merged = m_Tool.MergeFiles(names, @"\.Part\d+_\d+\.vin");
                Assert.Equal(Path.Combine(parts, "image.bin"), merged);
                // The merged file must equal the original bytes, and the part files are removed
                // afterwards.
                Assert.Equal(data, File.ReadAllBytes(merged));
                Assert.Empty(Directory.GetFiles(parts, "*.vin"));

                string saved;
                // SaveBinFile does not overwrite an existing file: because image.bin is present it
                // saves under image_1.bin and returns that path through the out argument.
                m_Tool.SaveBinFile(merged, new byte[] { 1, 2 }, out saved);
                Assert.Equal(Path.Combine(parts, "image_1.bin"), saved.Replace('\\', '/'));
                Assert.Equal(new byte[] { 1, 2 }, File.ReadAllBytes(saved));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void Paths_AreMadeRelativeAndCombined()
        {
            // A base with or without a trailing slash counts as the same folder; a target outside
            // it is reached by climbing with ../.
            Assert.Equal("c/d.txt", m_Tool.GetRelativePath("/a/b", "/a/b/c/d.txt"));
            Assert.Equal("../e", m_Tool.GetRelativePath("/a/b/", "/a/e"));
            // CombineAbsolutePath resolves .. against the base, so /a/b with ../c lands on /a/c.
            Assert.Equal("/a/c", m_Tool.CombineAbsolutePath("/a/b", "../c"));
            // An empty base is rejected with ArgumentNullException specifically, not its base
            // ArgumentException.
            Assert.Throws<ArgumentNullException>(() => m_Tool.GetRelativePath("", "/a"));
        }

        [Fact]
        public void DebugLog_IsWrittenOnlyWhenTheDbgFolderExists()
        {
            // BaseDirectory ends with a separator, so appending dbg names a subfolder of the run
            // folder; the log file is named after today's date.
            string folder = AppDomain.CurrentDomain.BaseDirectory + "dbg";
            string file = Path.Combine(folder, DateTime.Now.ToString("yyyy_MM_dd") + ".txt");
            // While there is no dbg folder the call writes nothing and does not create the folder.
            m_Tool.Save_DBG_Log("not written");
            Assert.False(Directory.Exists(folder));

            Directory.CreateDirectory(folder);
            try
            {
                // Each entry is one line ending in a tab and the message; arguments fill the
                // format, and a call without arguments leaves {0} as literal text.
                m_Tool.Save_DBG_Log("value {0}", 5);
                m_Tool.Save_DBG_Log("plain {0}");
                string[] lines = File.ReadAllLines(file);
                Assert.EndsWith("\tvalue 5", lines[0]);
                Assert.EndsWith("\tplain {0}", lines[1]);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// A flags enum whose descriptions look like binary strings, so the tests can read them as
        /// text, as bits and as a boolean; Four has no Description, so lookups fall back to its
        /// name.
        /// </summary>
        [Flags]
        enum Sample
        {
            [Description("Zero")]
            None = 0,
            [Description("0b01")]
            One = 1,
            [Description("11")]
            Two = 2,
            Four = 4,
        }

        /// <summary>
        /// Both descriptions contain On, which shows that an exact description wins over one that
        /// merely contains the text.
        /// </summary>
        enum Switch
        {
            [Description("Turn On")]
            TurnOn,
            [Description("On")]
            On,
        }

        [Fact]
        public void EnumTool_ReadsDescriptionsAndParsesNames()
        {
            Assert.Equal("0b01", EnumTool.GetEnumDescription(Sample.One));
            // Without a Description attribute the member's name is returned.
            Assert.Equal("Four", EnumTool.GetEnumDescription(Sample.Four));
            // The second argument sets the result type: with an int default, "11" is read as
            // binary and gives 3; with a bool default, "0b01" gives true and "11" false; with a
            // string default, a member without a description gives an empty string.
            Assert.Equal(3, EnumTool.GetEnumDescription_Bit(Sample.Two, 0));
            Assert.Equal(true, EnumTool.GetEnumDescription_Bit(Sample.One, false));
            Assert.Equal(false, EnumTool.GetEnumDescription_Bit(Sample.Two, false));
            Assert.Equal("", EnumTool.GetEnumDescription_Bit(Sample.Four, ""));
            // BitToInt reads a string of binary digits: 0010100 is 16 + 4 = 20.
            Assert.Equal(20, EnumTool.BitToInt("0010100"));

            // GetFlags lists only the flags that are set, in declaration order, and leaves out
            // None.
            Assert.Equal(new Enum[] { Sample.One, Sample.Four }, EnumTool.GetFlags(Sample.One | Sample.Four));
            Assert.Equal(new[] { Sample.None, Sample.One, Sample.Two, Sample.Four }, EnumTool.EnumToList<Sample>().ToArray());
            // For Sample, the index of Two and the integer 2 used in the lookup below both lead to
            // the member described "11".
            Assert.Equal(2, EnumTool.GetEnumIndex(Sample.Two));
            Assert.Equal("11", EnumTool.GetEnumDescription<Sample>(2));
            // The generic form uses the name for Four, the Type form leaves undescribed members
            // out and so gives three entries, and the value form returns only that member's
            // description.
            Assert.Equal(new List<string> { "Zero", "0b01", "11", "Four" }, EnumTool.GetDescriptions<Sample>());
            Assert.Equal(new[] { "Zero", "0b01", "11" }, EnumTool.GetDescriptions(typeof(Sample)));
            Assert.Equal(new[] { "11" }, EnumTool.GetDescriptions(Sample.Two));

            // ParseEnum and the string extension ToEnum match names regardless of case.
            Assert.Equal(Sample.Two, EnumTool.ParseEnum<Sample>("two"));
            Assert.Equal(Sample.Four, "FOUR".ToEnum<Sample>());
            // IsContainsDescription accepts part of a description ("Ze" in "Zero") and also Four,
            // which has only its name.
            Assert.True(EnumTool.IsContainsDescription<Sample>("Ze"));
            Assert.True(EnumTool.IsContainsDescription<Sample>("Four"));
            Assert.False(EnumTool.IsContainsDescription<Sample>("Five"));
            // GetValueFromDescription matches substrings: "b0" lies inside "0b01", so One is
            // returned.
            Assert.Equal(Sample.One, EnumTool.GetValueFromDescription<Sample>("b0"));
            // Both Switch descriptions contain On; the member whose description is exactly On is
            // returned.
            Assert.Equal(Switch.On, EnumTool.GetValueFromDescription<Switch>("On"));
            // The DrawingTestSetting variant needs the whole description: a partial match throws
            // ArgumentException, while "11" finds Two.
            Assert.Throws<ArgumentException>(() => EnumTool.GetValueFromDescription_DrawingTestSetting<Sample>("b0"));
            Assert.Equal(Sample.Two, EnumTool.GetValueFromDescription_DrawingTestSetting<Sample>("11"));
            // IsEnumDefined matches names case-sensitively, and accepts a number only when it
            // equals a declared value: 4 is Four, but 3 (One | Two) is not declared.
            Assert.True(EnumTool.IsEnumDefined<Sample>("Two"));
            Assert.False(EnumTool.IsEnumDefined<Sample>("two"));
            Assert.True(EnumTool.IsEnumDefined<Sample>("4"));
            Assert.False(EnumTool.IsEnumDefined<Sample>("3"));
        }

        [Fact]
        public void LineFits_TlsWeighsBothAxesAndLsmOnlyY()
        {
            // For the points (1,1), (2,3) and (3,2) both means are 2, and Sxy = 1, Sxx = 2, Syy =
            // 2.
            double[] xs = { 1, 2, 3 };
            double[] ys = { 1, 3, 2 };
            // Least squares measures error along y only: slope Sxy/Sxx = 0.5, intercept 2 − 0.5 ×
            // 2 = 1.
            LSM lsm = new LSM(xs, ys);
            Assert.Equal(0.5, lsm.Slope, 9);
            Assert.Equal(1.0, lsm.YIntercept, 9);

            // Weighing both axes, the orthogonal slope (Syy − Sxx + √((Syy − Sxx)² + 4Sxy²)) /
            // (2Sxy) = (0 + 2) / 2 = 1 for these points, and the intercept is 2 − 1 × 2 = 0.
            TLS tls = new TLS(xs, ys);
            Assert.Equal(1.0, tls.Slope, 9);
            Assert.Equal(0.0, tls.YIntercept, 9);

            // Points exactly on y = 2x give slope 2 for TLS as well.
            TLS line = new TLS(new double[] { 0, 1, 2 }, new double[] { 0, 2, 4 });
            Assert.Equal(2.0, line.Slope, 9);
            // A TLS built without points reports slope 0.
            Assert.Equal(0.0, new TLS().Slope);
            // Unequal x and y lengths must throw the base Exception type itself; Assert.Throws
            // fails on a subclass.
            Assert.Throws<Exception>(() => new LSM(xs, new double[] { 1 }));
        }

        [Fact]
        public void Debug_RecordsTimerMessagesAndPrintsMembers()
        {
            _DEBUG_ dbg = new _DEBUG_();
            // Restart records its message alone on a line; Show then adds the elapsed time as [n
            // ms], a tab and the message.
            dbg.WriteTimer(_DEBUG_.enStopWatch.Restart, "start");
            dbg.WriteTimer(_DEBUG_.enStopWatch.Show, "step");
            string text = dbg.GetString;
            Assert.StartsWith("start" + Environment.NewLine + "[", text);
            Assert.Contains(" ms]\tstep", text);
            // ClrString empties the recorded text.
            dbg.ClrString();
            Assert.Equal("", dbg.GetString);

            // Console output is captured in a StringWriter, and the old writer is restored in
            // finally so that a failure here does not redirect the console for later tests.
            TextWriter old = Console.Out;
            StringWriter sw = new StringWriter();
            Console.SetOut(sw);
            try
            {
                // PrintProperties prints fields with a [GetFields] prefix and properties with
                // [GetProperties]; PointD shows X and Y as fields, and the list shows its Count
                // property.
                dbg.PrintProperties(new PointD(1, 2));
                dbg.PrintProperties(new List<int> { 7 });
                // _Message writes its arguments joined without a separator, followed by a newline.
                _ITS_Console_._Message(_ITS_Console_.MsgType.Text, "a", 1, "b");
            }
            finally
            {
                Console.SetOut(old);
            }
            Assert.Contains("[GetFields] X: 1", sw.ToString());
            Assert.Contains("[GetFields] Y: 2", sw.ToString());
            Assert.Contains("[GetProperties] Count: 1", sw.ToString());
            Assert.Contains("a1b" + Environment.NewLine, sw.ToString());
        }

        [Fact]
        public void Processors_MapLinesFromOne()
        {
            // GetTempFileName creates the file, and the finally block deletes it.
            string file = Path.GetTempFileName();
            try
            {
                // The blank middle line checks that empty lines keep their place and their number.
                File.WriteAllLines(file, new[] { "first", "", "third" });
                // The file stays open for reading and writing with ReadWrite sharing, so the
                // processors must be able to read it while another handle holds it.
                using (FileStream held = new FileStream(file, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite))
                {
                    var report = new FuncMethodCmd.Tools.ProcessorTools.Report_Processor(file);
                    // Report keys are line numbers counted from 1, and lsReport keeps the lines in
                    // order, including the blank one.
                    Assert.Equal(new[] { 1, 2, 3 }, report.Report.Keys);
                    Assert.Equal("third", report.Report[3]);
                    Assert.Equal(new List<string> { "first", "", "third" }, report.lsReport);

                    // Script_Processor builds the same numbered map and line list.
                    var script = new FuncMethodCmd.Tools.ProcessorTools.Script_Processor(file);
                    Assert.Equal("first", script.Report[1]);
                    Assert.Equal(3, script.lsReport.Count);
                }
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
