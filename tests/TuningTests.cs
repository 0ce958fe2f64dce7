using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using CommonExt;
using FuncMethodCmd;
using FuncMethodCmd.Tools.ProcessorTools;
using Xunit;

namespace ITS.Tests
{
    /// <summary>
    /// A tool folder of the test's own (ITS_Directory.Tool_CurrentDirectory) with ParaData templates,
    /// a tuning tool on it, and the log lines that its messages give.
    /// </summary>
    public sealed class TuningFolder : IDisposable
    {
        /// <summary>
        /// Ends in a slash so tests can append ParaData/... by plain concatenation, as the expected
        /// paths in ParserTPL_Path's test do.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "tpl_" + Guid.NewGuid().ToString("N")) + "/";
        /// <summary>
        /// The previous tool folder and console writer are saved so Dispose can put them back,
        /// since both are process-wide.
        /// </summary>
        readonly string m_OldFolder = ITS_Directory.Tool_CurrentDirectory;
        readonly TextWriter m_OldOut = Console.Out;
        readonly StringWriter m_Log = new StringWriter();
        /// <summary>
        /// A public field rather than a property, because the tool constructors take it by ref.
        /// </summary>
        public GBV Gbv = new GBV();

        public TuningFolder()
        {
            Directory.CreateDirectory(Folder);
            // The tool looks for ParaData under this folder, so each test sees only the templates
            // it writes itself.
            ITS_Directory.Tool_CurrentDirectory = Folder;
            // The tests read the tool's messages from this captured console text.
            Console.SetOut(m_Log);
            StaticVar.SetLogCtrl(false, "", true);
            Gbv.Globe_Multi.m_Flow.LocalVariable.Var_Multi.DevPanelInfo.MCU = "TC2510";
            Var.strTuningVersionTPL = "6.0.0.1";
            Var.inFWSupportModes = 3;
            Var.inFWEnabledModes = 3;
        }

        /// <summary>
        /// Reads through Gbv on each access, so it always follows the variables the tool fills.
        /// </summary>
        public TuningVariable Var { get { return Gbv.Globe_Multi.m_Flow.LocalVariable.TuningVar; } }
        public string Log { get { return m_Log.ToString(); } }

        /// <summary>Writes ParaData/&lt;mcu&gt;/[old/]v&lt;version&gt;/&lt;name&gt;.</summary>
        public string Write(string subFolder, string name, string text)
        {
            string dir = Path.Combine(Folder, "ParaData", subFolder);
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, name), text);
            // Returns the full path so tests can assign it to strTPLPathandFileName.
            return Path.Combine(dir, name);
        }

        public void Dispose()
        {
            // Teardown runs in reverse of the constructor: logging control off, console restored,
            // tool folder restored, then the temp tree deleted.
            StaticVar.SetLogCtrl(false, "", false);
            Console.SetOut(m_OldOut);
            ITS_Directory.Tool_CurrentDirectory = m_OldFolder;
            Directory.Delete(Folder, true);
        }
    }

    /// <summary>Reaches the protected page/group synchronisation, as a tuning tool of a generation does.</summary>
    public class TuningToolOfTest : TuningTool
    {
        public TuningToolOfTest(ref GBV gbv) : base(0, ref gbv) { }
        /// <summary>
        /// BufferType.lsGroup makes the groups the target and copies page values into them; lsXML
        /// copies group values back into the pages.
        /// </summary>
        public void ToGroups() { Update_lsTuningVar(BufferType.lsGroup); }
        public void ToPages() { Update_lsTuningVar(BufferType.lsXML); }
    }

    public class TuningTests
    {
        /// <summary>A template of two pages in three modes: Sensitivity (Gain, Level) and System (USB_VID) groups.</summary>
        static string Template(string ic, int modes = 3)
        {
            // The header supplies Gen, dummy-data address 0x2000, length 16 and byte 0xA5; IC_Name
            // is left out when ic is null so the message for a name that cannot be found can be
            // tested.
            StringBuilder xml = new StringBuilder("<Tuning>\r\n<Header><Gen>True</Gen><Addr>0x2000</Addr><Length>16</Length><Data>0xA5</Data>\r\n");
            if (ic != null)
                xml.AppendFormat("<IC_Name>{0}</IC_Name>\r\n", ic);
            xml.Append("</Header>\r\n");
            // Pages are written page-major, so for three modes the index is (page − 1) × 3 + (mode
            // − 1); index 4 is page 2, mode 2.
            for (int page = 1; page <= 2; page++)
                for (int mode = 1; mode <= modes; mode++)
                {
                    // The start address is written as bare hex digits, so page 2 gives 3200, read
                    // back as 0x3200; the page name carries quotes and a trailing backslash, which
                    // loading strips to Page2.
                    xml.AppendFormat("<Page><Pagename>\"Page{0}\\\"</Pagename><PageID>{0}</PageID><ModeID>{1}</ModeID><Start_Address>{2:X}</Start_Address>\r\n", page, mode, 0x3000 + page * 0x100);
                    // Gain uses the mode as its offset and 0x1<mode> as its value, so mode 2 gives
                    // offset 2 and 0x12; the hint holds a literal backslash-n that loading turns
                    // into CRLF.
                    xml.AppendFormat("<Sensitivity><Name>Gain{0}</Name><AddrOffset>{1}</AddrOffset><BytLen>2</BytLen><Value>0x1{1}</Value><Min>0</Min><Max>0xFF</Max><ValueFormat>Hex</ValueFormat><Share>True</Share><Visible>true</Visible><Hint_Eng>gain\\nhigher</Hint_Eng></Sensitivity>\r\n", page, mode);
                    // Level is a ComboBox whose value list loads as the mode followed by the box
                    // values, e.g. 2,1,2,3 in mode 2.
                    xml.AppendFormat("<Sensitivity><Name>Level{0}</Name><ShowType>ComboBox</ShowType><Value>{1}</Value><BoxValue>1,2,3</BoxValue></Sensitivity>\r\n", page, mode);
                    // Only page 2 carries the unshared USB_VID = 6954, and it forms the second
                    // group, System.
                    if (page == 2)
                        xml.Append("<System><Name>USB_VID</Name><Value>6954</Value><Share>False</Share></System>\r\n");
                    xml.Append("</Page>\r\n");
                }
            return xml.Append("</Tuning>\r\n").ToString();
        }

        [Fact]
        public void TemplateFolder_IsTheCurrentOneElseTheOldOne()
        {
            using (TuningFolder folder = new TuningFolder())
            {
                TuningTool tool = new TuningTool(0, ref folder.Gbv);
                // No ParaData folder exists yet, so no template folder is found.
                Assert.False(tool.check_tpl_string());

                // Only the old folder holds the template, so it is chosen and strTPLPath points
                // there.
                folder.Write("TC2510/old/v6.0.0.1", "TC2510_6.0.0.1_v1.tpl", Template("TC2510"));
                Assert.True(tool.check_tpl_string());
                Assert.EndsWith("ParaData\\TC2510\\old\\v6.0.0.1", folder.Var.strTPLPath);

                // Once the current version folder exists it takes precedence; while it holds no
                // file the check fails rather than falling back to old.
                Directory.CreateDirectory(folder.Folder + "ParaData/TC2510/v6.0.0.1");
                Assert.False(tool.check_tpl_string());
                // Any file in the current folder, even an empty one with another name, is enough
                // to pass the check.
                folder.Write("TC2510/v6.0.0.1", "other.tpl", "");
                Assert.True(tool.check_tpl_string());
                Assert.EndsWith("ParaData\\TC2510\\v6.0.0.1", folder.Var.strTPLPath);

                // getTPL_Path(false) builds the expected file name in the current folder and
                // returns false because that file is absent there; passing true looks in the old
                // folder, where the file exists.
                Assert.False(tool.getTPL_Path(false));
                Assert.EndsWith("ParaData\\TC2510\\v6.0.0.1\\TC2510_6.0.0.1_v1.tpl", folder.Var.strTPLPathandFileName);
                Assert.True(tool.getTPL_Path(true));
                Assert.EndsWith("ParaData\\TC2510\\old\\v6.0.0.1\\TC2510_6.0.0.1_v1.tpl", folder.Var.strTPLPathandFileName);

                // 2133 shares the templates of 2132S.
                folder.Gbv.Globe_Multi.m_Flow.LocalVariable.Var_Multi.DevPanelInfo.MCU = "TC2133";
                folder.Write("TC2132S/v6.0.0.1", "TC2132S_6.0.0.1_v1.tpl", Template("TC2132S"));
                Assert.True(tool.getTPL_Path(false));
            }
        }

        [Fact]
        public void LoadTpl_ReportsAMissingFolderOrAWrongVersion()
        {
            using (TuningFolder folder = new TuningFolder())
            {
                TuningTool tool = new TuningTool(0, ref folder.Gbv);
                // Without a ParaData folder, loading fails and logs that no TPL files were found.
                Assert.False(tool.bfLoadTPL());
                Assert.Contains("[WM_SENDERR_TUNING] No TPL files were found!", folder.Log);

                folder.Write("TC2510/v6.0.0.1", "TC2510_6.0.0.2_v1.tpl", Template("TC2510"));
                Assert.False(tool.bfLoadTPL());
                Assert.Contains("The TPL file version was not correct!", folder.Log);

                // StaticVar.g_Lang is static, so it is set back to English before the assertion
                // can throw and leave later tests in Chinese.
                StaticVar.g_Lang = enLangTable.LangCht;
                Assert.False(tool.bfLoadTPL());
                StaticVar.g_Lang = enLangTable.LangEng;
                Assert.Contains("TPL檔案版本不正確!", folder.Log);
            }
        }

        [Fact]
        public void LoadTpl_PicksTheCompareToolAndLoadsPagesParametersAndGroups()
        {
            using (TuningFolder folder = new TuningFolder())
            {
                TuningTool tool = new TuningTool(0, ref folder.Gbv);
                // Both folders hold a file of the same name, with a marker comment making the
                // current one differ; the load is expected to end up on the old one.
                folder.Write("TC2510/v6.0.0.1", "TC2510_6.0.0.1_v1.tpl", Template("TC2510") + "<!-- current -->");
                folder.Write("TC2510/old/v6.0.0.1", "TC2510_6.0.0.1_v1.tpl", Template("TC2510"));
                Assert.True(tool.bfLoadTPL());
                Assert.Contains("\\old\\", folder.Var.strTPLPathandFileName);
                // TC2510 selects the V6 compare tool, and Gen True turns on dummy data with the
                // header's address, length and byte.
                Assert.IsType<FuncMethodCmd.V6.TuningCompare_V6>(folder.Gbv.Globe_Multi.CompareTool);
                Assert.True(folder.Gbv.Globe_Multi.CompareTool.bDummyDataGen);
                Assert.Equal(new[] { 0x2000, 16, 0xA5 }, new[] { folder.Var.inDummyDataAddr, folder.Var.inDummyDataLen, folder.Var.inDummyData });
                // No parameter is named crc, so CRC support stays off.
                Assert.False(folder.Var.bFWSupportCRC);

                List<TuningVariable.XML_DATA> pages = folder.Var.lsXML;
                // Two pages times three modes gives six page entries.
                Assert.Equal(6, pages.Count);
                Assert.Equal("Page2", pages[4].strPageName);
                Assert.Equal(new byte[] { 2, 2 }, new[] { pages[4].inPageID, pages[4].inModeID });
                Assert.Equal(0x3200u, pages[4].inStartAddr);
                TuningVariable.TuningParameter gain = pages[4].lsTuningVar[0];
                // Names load in upper case, Max 0xFF as 255, the Hex format as HEX, and the hint's
                // backslash-n as CRLF.
                Assert.Equal(new object[] { "GAIN2", "Sensitivity", 2, 2, 0u, 255u, TuningVariable.ValueFormat_T.HEX, true, true, "gain\r\nhigher" },
                    new object[] { gain.strName, gain.strGroup, gain.inOffset, gain.inLen, gain.inMin, gain.inMax, gain.inFormat, gain.boShare, gain.boVisible, gain.strHint });
                Assert.Equal(new List<int> { 0x12 }, gain.alValue);
                TuningVariable.TuningParameter level = pages[4].lsTuningVar[1];
                Assert.Equal(ShowType.ComboBox, level.inShowType);
                Assert.Equal(new List<int> { 2, 1, 2, 3 }, level.alValue);

                // Groups: one bucket per group and mode, group-major, in first-seen order.
                Assert.Equal(new List<string> { "Sensitivity", "System" }, folder.Var.lsXMLGroups);
                List<TuningVariable.XML_DATA> groups = folder.Var.lsGroup;
                Assert.Equal(new[] { "Sensitivity", "Sensitivity", "Sensitivity", "System", "System", "System" }, groups.Select(x => x.strPageName));
                // groups[1] is Sensitivity in mode 2: page 1's Gain and Level, then page 2's.
                Assert.Equal(new[] { "GAIN1", "LEVEL1", "GAIN2", "LEVEL2" }, groups[1].lsTuningVar.Select(x => x.strName));
                // groups[3] to groups[5] are System in modes 1 to 3, and groups[4] holds USB_VID
                // with 6954.
                Assert.Equal(3, groups[5].inModeID);
                Assert.Equal(6954, groups[4].lsTuningVar[0].alValue[0]);
            }
        }

        [Fact]
        public void LoadTpl_OfASecondTemplate_ListsOnlyItsOwnGroups()
        {
            using (TuningFolder folder = new TuningFolder())
            {
                TuningTool tool = new TuningTool(0, ref folder.Gbv);
                folder.Write("TC2510/v6.0.0.1", "TC2510_6.0.0.1_v1.tpl", Template("TC2510"));
                // Replacing "Sensitivity>" renames both the opening and the closing tags, so the
                // TC2302 template has Pen groups.
                folder.Write("TC2302/old/v6.0.0.1", "TC2302_6.0.0.1_v1.tpl", Template("TC2302").Replace("Sensitivity>", "Pen>"));
                Assert.True(tool.bfLoadTPL());
                folder.Gbv.Globe_Multi.m_Flow.LocalVariable.Var_Multi.DevPanelInfo.MCU = "TC2302";
                // Loading a second template replaces the group list rather than adding to it, so
                // no Sensitivity group remains.
                Assert.True(tool.bfLoadTPL());

                Assert.Equal(new List<string> { "Pen", "System" }, folder.Var.lsXMLGroups);
                Assert.Equal(new[] { "Pen", "Pen", "Pen", "System", "System", "System" }, folder.Var.lsGroup.Select(x => x.strPageName));
            }
        }

        [Fact]
        public void DecodePtl_TakesV3ForV3IcsAndReportsAMissingIcName()
        {
            using (TuningFolder folder = new TuningFolder())
            {
                TuningTool tool = new TuningTool(0, ref folder.Gbv);
                // TC2302 selects the V3 compare tool, and renaming Gain1 to crc turns CRC support
                // on.
                folder.Var.strTPLPathandFileName = folder.Write("x", "v3.tpl", Template("TC2302").Replace("<Name>Gain1</Name>", "<Name>crc</Name>"));
                Assert.True(tool.vbDecodePTL());
                Assert.IsType<FuncMethodCmd.V3.TuningCompare_V3>(folder.Gbv.Globe_Multi.CompareTool);
                Assert.True(folder.Var.bFWSupportCRC);

                // Without IC_Name, decoding still succeeds and logs the failed search, and the
                // compare tool is V3 afterwards.
                folder.Var.strTPLPathandFileName = folder.Write("x", "none.tpl", Template(null));
                Assert.True(tool.vbDecodePTL());
                Assert.Contains("Searching <IC_Name> is failure!", folder.Log);
                Assert.IsType<FuncMethodCmd.V3.TuningCompare_V3>(folder.Gbv.Globe_Multi.CompareTool);
            }
        }

        [Fact]
        public void SysInfoUpdate_AndSetDataToTable_ChangeTheValues()
        {
            using (TuningFolder folder = new TuningFolder())
            {
                TuningTool tool = new TuningTool(0, ref folder.Gbv);
                folder.Var.strTPLPathandFileName = folder.Write("x", "a.tpl", Template("TC2510"));
                Assert.True(tool.vbDecodePTL());

                // A shared parameter whose modes differ takes the value in every mode; a plain one does not.
                tool.vbSysInfoUpdate("Sensitivity", 0, 0x55);
                // Every Sensitivity bucket, one per mode, now holds 0x55 in Gain1.
                Assert.All(folder.Var.lsGroup.Where(x => x.strPageName == "Sensitivity"), x => Assert.Equal(0x55, x.lsTuningVar[0].alValue[0]));
                tool.vbSysInfoUpdate("Sensitivity", 1, 9);
                Assert.Equal(new[] { 1, 2, 3 }, folder.Var.lsGroup.Where(x => x.strPageName == "Sensitivity").Select(x => x.lsTuningVar[1].alValue[0]));
                // With one enabled mode, the update to 0x66 leaves the mode-1 bucket at 0x55.
                folder.Var.inFWEnabledModes = 1;
                tool.vbSysInfoUpdate("Sensitivity", 0, 0x66);
                Assert.Equal(0x55, folder.Var.lsGroup[0].lsTuningVar[0].alValue[0]);

                // Names match regardless of case; Gain2 is first in each page-2 entry (indices 3
                // to 5), and every mode takes the value.
                Assert.True(tool.bfSetDataToTable("gain2", 77));
                Assert.Equal(new[] { 77, 77, 77 }, folder.Var.lsXML.Skip(3).Select(x => x.lsTuningVar[0].alValue[0]));
                // Groups hold the pages' own value lists, so the pages changed with them.
                Assert.Equal(0x55, folder.Var.lsXML[0].lsTuningVar[0].alValue[0]);
                // An unknown name changes nothing and returns false.
                Assert.False(tool.bfSetDataToTable("nothing", 1));

                // With two modes both buckets take the value.
                folder.Var.inFWSupportModes = folder.Var.inFWEnabledModes = 2;
                // The mode counts are set before decoding, so this two-mode template yields two
                // Sensitivity buckets.
                folder.Var.strTPLPathandFileName = folder.Write("x", "two.tpl", Template("TC2510", 2));
                Assert.True(tool.vbDecodePTL());
                tool.vbSysInfoUpdate("Sensitivity", 0, 0x44);
                Assert.Equal(new[] { 0x44, 0x44 }, folder.Var.lsGroup.Where(x => x.strPageName == "Sensitivity").Select(x => x.lsTuningVar[0].alValue[0]));
            }
        }

        [Fact]
        public void UpdateTuningVar_MovesValuesBetweenPagesAndGroupsAndJudgesReEnumeration()
        {
            using (TuningFolder folder = new TuningFolder())
            {
                // The subclass exposes the protected copying between pages and groups.
                TuningToolOfTest tool = new TuningToolOfTest(ref folder.Gbv);
                folder.Var.strTPLPathandFileName = folder.Write("x", "a.tpl", Template("TC2510"));
                Assert.True(tool.vbDecodePTL());

                // A groups-to-pages pass straight after decoding logs a write failure.
                tool.ToPages();
                Assert.Contains("Failed to write parameters!", folder.Log);

                // lsXML[3] is page 2, mode 1; its Gain2 is third in the mode-1 Sensitivity bucket
                // (Gain1, Level1, Gain2), hence index 2 there.
                folder.Var.lsXML[3].lsTuningVar[0].alValue[0] = 0x40;
                tool.ToGroups();
                Assert.Equal(0x40, folder.Var.lsGroup[0].lsTuningVar[2].alValue[0]);
                // Copying into groups records USB_VID's current value as a decimal string and does
                // not ask for re-enumeration.
                Assert.Equal("6954", tool.m_ReEnum_Item_Dic_Record["USB_VID"]);
                Assert.False(tool.m_bneedtoReEnum);

                // The firmware runs mode 1: a changed VID there asks for re-enumeration and an INI change.
                folder.Var.lsGroup[3].lsTuningVar[0].alValue[0] = 0x1234;
                folder.Var.lsGroup[1].lsTuningVar[0].alValue[0] = 0x21;
                tool.ToPages();
                // In page 2, mode 1, USB_VID follows Gain2 and Level2, so it is index 2; page 1,
                // mode 2 is lsXML[1], with Gain1 at index 0.
                Assert.Equal(0x1234, folder.Var.lsXML[3].lsTuningVar[2].alValue[0]);
                Assert.Equal(0x21, folder.Var.lsXML[1].lsTuningVar[0].alValue[0]);
                Assert.True(tool.m_bneedtoReEnum);
                Assert.True(tool.m_bneedtoModifyINI);
                // The record now holds 0x1234 as decimal text, 4660.
                Assert.Equal(0x1234.ToString(), tool.m_ReEnum_Item_Dic_Record["USB_VID"]);
            }
        }

        [Fact]
        public void ParserTplPath_BuildsThePathFromTheHexFilesVersions()
        {
            using (TuningFolder folder = new TuningFolder())
            {
                // The compare tool works only from the flow's variables and the hex file's decoded
                // info; no template is loaded here.
                TuningCompareTool compare = new TuningCompareTool(folder.Gbv.Globe_Multi.m_Flow);
                Hex_Processor hex = new Hex_Processor();
                // A V6 image names its template after the tuning version, with the 0x0A byte
                // written as A, giving 6.A.0.1.
                hex.DecodeHexInfo = new Hex_Processor.DecodeHexInfo_T { McuName = "TC2510", bIsV6 = true, ArrCodeVersion = new byte[] { 6, 0, 2, 0 }, ArrTuningVersion = new byte[] { 6, 0x0A, 0, 1 } };
                // While the current folder has no file the old-folder path is returned; once the
                // file exists, the current path is returned.
                Assert.Equal(folder.Folder + "ParaData\\TC2510\\old\\v6.A.0.1\\TC2510_6.A.0.1_v1.tpl", compare.ParserTPL_Path(hex, false));
                folder.Write("TC2510/v6.A.0.1", "TC2510_6.A.0.1_v1.tpl", "");
                Assert.Equal(folder.Folder + "ParaData\\TC2510\\v6.A.0.1\\TC2510_6.A.0.1_v1.tpl", compare.ParserTPL_Path(hex, false));

                hex.DecodeHexInfo.bIsV6 = false;
                hex.DecodeHexInfo.McuName = "TC2133";
                Assert.EndsWith("ParaData\\TC2132S\\old\\v6.0.2.0\\TC2132S_6.0.2.0_v1.tpl", compare.ParserTPL_Path(hex, false));
            }
        }
    }
}
