using System;
using System.IO;
using System.Linq;
using ITS_Console;
using Xunit;

namespace ITS.Tests
{
    public class ConsoleTests
    {
        [Fact]
        public void Help_PrintsTheUsageAndExitsWithNoError()
        {
            using (ConsoleRun run = new ConsoleRun())
            {
                Assert.Equal(0, run.Run("/h"));
                Assert.Contains("CMD[/log] [/path=]", run.Output);
                Assert.Contains("/SensorTest: Do sensor test", run.Output);
            }
        }

        [Fact]
        public void Log_WithAnExistingPath_WritesTheVersionLineIntoThatFolder()
        {
            using (ConsoleRun run = new ConsoleRun())
            {
                Directory.CreateDirectory(Path.Combine(run.Folder, "logs"));
                Assert.Equal(0, run.Run("/log", "/path=logs"));

                string log = Directory.GetFiles(Path.Combine(run.Folder, "logs")).Single();
                Assert.Contains("Windows Console ITS V1.0.0.0", File.ReadAllText(log));
                Assert.DoesNotContain("Windows Console ITS", run.Output);
            }
        }

        [Fact]
        public void Log_WithAMissingPath_PrintsTheErrorAndLogsToTheCurrentFolder()
        {
            using (ConsoleRun run = new ConsoleRun())
            {
                Assert.Equal(0, run.Run("/log", "/path=nowhere"));

                Assert.Contains("Error: /path= is invalid, change to default path", run.Output);
                string log = Directory.GetFiles(run.Folder, "*.log").Single();
                Assert.Contains("Windows Console ITS", File.ReadAllText(log));
            }
        }

        [Fact]
        public void Show_PutsTheLogLinesOnTheConsole()
        {
            using (ConsoleRun run = new ConsoleRun())
            {
                Assert.Equal(0, run.Run("/show"));
                Assert.Contains("Windows Console ITS V1.0.0.0", run.Output);
                Assert.Empty(Directory.GetFiles(run.Folder));
            }
        }

        [Fact]
        public void Pause_WaitsForEnterBeforeItEnds()
        {
            using (ConsoleRun run = new ConsoleRun())
            using (var p = run.Start("/p", "/show"))
            {
                Assert.False(p.WaitForExit(3000));
                p.StandardInput.WriteLine();
                Assert.True(p.WaitForExit(30000));
                Assert.Equal(0, p.ExitCode);
                Assert.Contains("Press ENTER to exit...", p.StandardOutput.ReadToEnd());
            }
        }

        [Theory]
        [InlineData("CommonFlowMsg", 4)]
        [InlineData("CommonFlowDbg", 5)]
        [InlineData("CommonFlowPkt", 6)]
        [InlineData("CommonFlowErr", 0)]
        public void CommonFlowFolder_BesideTheProgram_OpensItsLogWithTheLevel(string folder, int level)
        {
            string path = Path.Combine(ConsoleRun.ProgramFolder, folder);
            Directory.CreateDirectory(path);
            try
            {
                using (EmulatedDevices devices = new EmulatedDevices())
                using (ConsoleRun run = new ConsoleRun())
                {
                    devices.AddController();
                    Assert.Equal(0, run.Run("/i"));
                }
                string log = File.ReadAllText(Directory.GetFiles(path, "CommonFlow_*.txt").Single());
                Assert.Contains(string.Format("CommonFlow log, level {0}", level), log);
                // Only the packet level (6) logs the reports sent and received: here GetICInfo (0x20) on report 3.
                Assert.Equal(level == 6, log.Contains("[6] Send: 03-20-00-"));
                Assert.Equal(level == 6, log.Contains("[6] Recv: 03-20-00-"));
            }
            finally
            {
                Directory.Delete(path, true);
            }
        }
    }
}
