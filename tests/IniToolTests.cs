/*
 * Checks INI_Tool against small INI files written to a fresh temp folder, running most tests once
 * per back end: useCommonFlow tells IniFile whether to create the NoIniCommonFlow folder that
 * selects kernel32. IniFile changes the process's current folder for its lifetime and restores it
 * on Dispose, so each INI_Tool is built and used inside the using block. The tests cover
 * case-insensitive lookups with defaults, typed reads, escaped Unicode values, section and key
 * listings, and writes of single keys and whole sections. They also cover the constructor's
 * rewrite of files with a BOM or non-UTF-8 bytes.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using ThirdPartyTools;
using Xunit;

namespace ITS.Tests
{
    /// <summary>
    /// An INI file of the test's own, read through CommonFlow's ParseIniStr or, with a
    /// NoIniCommonFlow folder in the current folder, through kernel32's profile calls.
    /// </summary>
    public sealed class IniFile : IDisposable
    {
        /// <summary>
        /// Captured when the object is built, before the constructor changes the current folder, so
        /// Dispose can put it back.
        /// </summary>
        readonly string m_OldDirectory = Directory.GetCurrentDirectory();
        /// <summary>
        /// A new GUID per instance keeps each test's folder apart; the constructor creates it and
        /// Dispose deletes it with its contents.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "ini_" + Guid.NewGuid().ToString("N"));
        public readonly string Path_;

        public IniFile(bool useCommonFlow, string text)
        {
            Directory.CreateDirectory(Folder);
            // The back end is chosen only by whether this folder exists relative to the current
            // folder, which is why the constructor then moves into Folder.
            if (!useCommonFlow)
                Directory.CreateDirectory(Path.Combine(Folder, "NoIniCommonFlow"));
            // The current folder is process-wide and stays changed until Dispose.
            Directory.SetCurrentDirectory(Folder);
            Path_ = Path.Combine(Folder, "test.ini");
            // WriteAllText writes UTF-8 without a BOM, the plain case that
            // Constructor_LeavesAPlainUtf8FileAlone expects the constructor to leave as it is.
            File.WriteAllText(Path_, text);
        }

        public void Dispose()
        {
            // Restored first, so the folder being deleted is not the process's current folder.
            Directory.SetCurrentDirectory(m_OldDirectory);
            Directory.Delete(Folder, true);
        }
    }

    public class IniToolTests
    {
        /// <summary>
        /// Shared input with several edge cases: Name has spaces around the equals sign, and the
        /// values of Quoted and of key 2 carry quotes. #Comment is a line the key listing leaves
        /// out, Main holds a blank line, and Empty has no keys.
        /// </summary>
        const string Sample =
            "[Main]\r\n" +
            "Name = Panel A\r\n" +
            "Count=12\r\n" +
            "Ratio=3.25\r\n" +
            "Flag=0\r\n" +
            "Enabled=true\r\n" +
            "Quoted=\"a b\"\r\n" +
            "#Comment=x\r\n" +
            "\r\n" +
            "[Numbers]\r\n" +
            "1=one\r\n" +
            "2=\"two\"\r\n" +
            "[Empty]\r\n";

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ReadValue_GivesTheValueOrTheDefault(bool useCommonFlow)
        {
            using (IniFile file = new IniFile(useCommonFlow, Sample))
            {
                INI_Tool ini = new INI_Tool(file.Path_);
                // Section and key match regardless of case, and the spaces around the equals sign
                // are trimmed while the inner space stays.
                Assert.Equal("Panel A", ini.IniReadValue("main", "name", "none"));
                // A single read drops the surrounding quotes.
                Assert.Equal("a b", ini.IniReadValue("Main", "Quoted", "none"));
                Assert.Equal("none", ini.IniReadValue("Main", "Missing", "none"));
                Assert.Equal("none", ini.IniReadValue("Nowhere", "Name", "none"));
                Assert.Equal(12, ini.IniReadInt("Main", "Count", 0));
                Assert.Equal(7, ini.IniReadInt("Main", "Missing", 7));
                Assert.Equal(3.25, ini.IniReadDouble("Main", "Ratio", 0));
                Assert.False(ini.IniReadBool("Main", "Flag", true));
                Assert.True(ini.IniReadBool("Main", "Enabled", false));
                Assert.True(ini.IniReadBool("Main", "Missing", true));
                // A value that is present but not boolean, such as Panel A, throws FormatException
                // instead of giving the default, unlike the missing key above.
                Assert.Throws<FormatException>(() => ini.IniReadBool("Main", "Name", true));
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void UnicodeValue_IsStoredEscapedAndReadBack(bool useCommonFlow)
        {
            using (IniFile file = new IniFile(useCommonFlow, Sample))
            {
                INI_Tool ini = new INI_Tool(file.Path_);
                // The value is stored as one backslash-u escape of four hex digits per character,
                // ASCII ones included, so a plain read returns the escaped text and only the
                // Unicode read turns it back.
                ini.IniWriteValue_Unicode("Main", "Title", "觸控 A");
                Assert.Equal("觸控 A", ini.IniReadValue_Unicode("Main", "Title", ""));
                Assert.Equal("\\u89f8\\u63a7\\u0020\\u0041", ini.IniReadValue("Main", "Title", ""));
                Assert.Equal("x", ini.IniReadValue_Unicode("Main", "Missing", "x"));
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void Listings_GiveSectionsKeysAndValues(bool useCommonFlow)
        {
            using (IniFile file = new IniFile(useCommonFlow, Sample))
            {
                INI_Tool ini = new INI_Tool(file.Path_);
                StringCollection sections = new StringCollection();
                ini.ReadAllSections(ref sections);
                // Section names come back in file order, Empty included although it has no keys.
                Assert.Equal(new[] { "Main", "Numbers", "Empty" }, sections.Cast<string>());

                // The key listing leaves out the #Comment line and the blank line, while the raw
                // line listing checked next keeps the comment.
                Assert.Equal(new[] { "Name", "Count", "Ratio", "Flag", "Enabled", "Quoted" }, ini.IniReadAllKeys("Main"));
                Assert.Contains("#Comment=x", ini.IniReadAllContains("Main"));
                // This listing parses the keys as int and strips the quotes of two; the plain
                // value listing on the next line keeps them.
                Assert.Equal(new Dictionary<int, string> { { 1, "one" }, { 2, "two" } }, ini.IniReadAllKeysandValues("Numbers"));
                Assert.Equal(new[] { "one", "\"two\"" }, ini.IniReadAllValues("Numbers"));

                // Both listings keep the spaces inside values.
                Assert.Equal("a b", ini.IniReadAllKeysandValuesByString("Main")["Quoted"]);
                Assert.Equal("Panel A", ini.IniReadAllValues("Main")[0]);

                // A missing or empty section: an empty list from ParseIniStr, null from kernel32.
                if (useCommonFlow)
                    Assert.Empty(ini.IniReadAllKeys("Nowhere"));
                else
                {
                    // With kernel32, both an existing section with no keys and a missing section
                    // give null, so callers on that back end must check for null.
                    Assert.Null(ini.IniReadAllKeys("Empty"));
                    Assert.Null(ini.IniReadAllValues("Nowhere"));
                }
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void Listings_GrowTheirBufferForALargeFile(bool useCommonFlow)
        {
            StringBuilder text = new StringBuilder();
            // 200 names of 11 characters plus a terminator come to 2,400 characters, and 800 lines
            // of 17 characters plus a terminator come to 14,400, so the listings must return far
            // more than a small buffer holds.
            for (int s = 0; s < 200; s++)
                text.AppendFormat("[Section_{0:000}]\r\n", s);
            text.Append("[Big]\r\n");
            for (int k = 0; k < 800; k++)
                text.AppendFormat("Key_{0:000}=Value_{0:000}\r\n", k);
            using (IniFile file = new IniFile(useCommonFlow, text.ToString()))
            {
                INI_Tool ini = new INI_Tool(file.Path_);
                StringCollection sections = new StringCollection();
                ini.ReadAllSections(ref sections);
                Assert.Equal(201, sections.Count);
                Assert.Equal("Big", sections[200]);

                List<string> lines = ini.IniReadAllContains("Big");
                Assert.Equal(800, lines.Count);
                Assert.Equal("Key_799=Value_799", lines[799]);
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void Writes_ChangeTheFileAsTheirCommentsSay(bool useCommonFlow)
        {
            using (IniFile file = new IniFile(useCommonFlow, Sample))
            {
                INI_Tool ini = new INI_Tool(file.Path_);
                // Overwriting Count keeps its place; Extra is new to Main and, per the check of
                // the last line below, goes at the end of the section as Extra=new without spaces.
                ini.IniWriteValue("Main", "Count", "13");
                ini.IniWriteValue("Main", "Extra", "new");
                // The bool overload creates the Added section, and the value reads back through
                // IniReadBool.
                ini.IniWriteValue("Added", "Switch", true);
                Assert.Equal("13", ini.IniReadValue("Main", "Count", ""));
                Assert.Equal("new", ini.IniReadValue("Main", "Extra", ""));
                Assert.True(ini.IniReadBool("Added", "Switch", false));
                Assert.Equal("Extra=new", ini.IniReadAllContains("Main").Last());

                // IniWriteValueW puts a new key directly below the section header, replaces an
                // existing key in place, and appends a missing section at the end of the file.
                ini.IniWriteValueW("Numbers", "3", "three");
                ini.IniWriteValueW("Numbers", "1", "uno");
                ini.IniWriteValueW("Other", "K", "V");
                // A key of a later section or a longer key of this one is not the key written.
                ini.IniWriteValueW("Main", "1", "x");
                ini.IniWriteValueW("Main", "Co", "y");
                Assert.Equal("uno", ini.IniReadValue("Numbers", "1", ""));
                Assert.Equal("13", ini.IniReadValue("Main", "Count", ""));
                Assert.Equal("y", ini.IniReadValue("Main", "Co", ""));
                List<string> lines = File.ReadAllLines(file.Path_).ToList();
                // The file is read from disk here because line positions cannot be seen through
                // the INI reads.
                Assert.Equal("3=three", lines[lines.IndexOf("[Numbers]") + 1]);
                Assert.Equal("uno", ini.IniReadValue("Numbers", "1", ""));
                Assert.Equal(new[] { "[Other]", "K=V" }, lines.Skip(lines.Count - 2));

                // The section text is key=value entries, each ending in a null character, with one
                // more null at the end; it replaces the section, so keys 1, 2 and 3 written above
                // are gone.
                ini.IniWriteAllSector("Numbers", new StringBuilder("7=seven\09=nine\0\0"));
                Assert.Equal(new Dictionary<int, string> { { 7, "seven" }, { 9, "nine" } }, ini.IniReadAllKeysandValues("Numbers"));

                Assert.True(ini.IsExistSection("Numbers"));
                // ClearSector removes the section itself, header included, since IsExistSection
                // turns false afterwards.
                ini.ClearSector("Numbers");
                Assert.False(ini.IsExistSection("Numbers"));
                Assert.Equal("x", ini.IniReadValue("Numbers", "7", "x"));
                Assert.True(ini.IsExistSection("Main"));
            }
        }

        /// <summary>
        /// The first case is the UTF-8 byte order mark; the second is a lone 0xB0, which is not
        /// valid UTF-8 and reads as U+00B0 in code page 1252.
        /// </summary>
        [Theory]
        [InlineData(new byte[] { 0xEF, 0xBB, 0xBF }, "; note")]
        [InlineData(new byte[] { 0xB0 }, "\u00B0; note")]
        public void Constructor_RewritesABomOrNonUtf8FileAsUtf8(byte[] head, string first)
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            using (IniFile file = new IniFile(true, ""))
            {
                byte[] body = Encoding.ASCII.GetBytes("; note\r\n[A]\r\n\r\nKey=1\r\n");
                File.WriteAllBytes(file.Path_, head.Concat(body).ToArray());
                // A file that is not UTF-8 is read in the ANSI code page of the culture: 1252 here.
                CultureInfo.CurrentCulture = new CultureInfo("en-US");
                INI_Tool ini = new INI_Tool(file.Path_);
                // Restored straight after the constructor, because the rewrite happens there.
                CultureInfo.CurrentCulture = culture;

                byte[] rewritten = File.ReadAllBytes(file.Path_);
                // The decoder throws on invalid bytes, and GetString keeps a leading BOM as
                // U+FEFF, so the StartsWith check below also proves the BOM was removed.
                string text = new UTF8Encoding(false, true).GetString(rewritten);
                Assert.StartsWith(first + Environment.NewLine, text);
                // The rewrite uses Environment.NewLine line ends and drops the blank line between
                // [A] and Key=1, which the untouched file in the next test keeps.
                Assert.EndsWith("[A]" + Environment.NewLine + "Key=1" + Environment.NewLine, text);
                Assert.Equal("1", ini.IniReadValue("A", "Key", ""));
            }
        }

        [Fact]
        public void Constructor_LeavesAPlainUtf8FileAlone()
        {
            using (IniFile file = new IniFile(true, "[A]\r\n\r\nKey=1\r\n"))
            {
                new INI_Tool(file.Path_);
                // A UTF-8 file without a BOM stays as written, blank line and CRLF ends included.
                Assert.Equal("[A]\r\n\r\nKey=1\r\n", File.ReadAllText(file.Path_));
            }
        }
    }
}
