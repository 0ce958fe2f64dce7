using System;
using System.Diagnostics;
using System.IO;
using Xunit;

// The console tests create folders beside the program and in the current folder: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ITS.Tests
{
    /// <summary>
    /// Starts the console program as a user does (mono ITS_Console.exe args) in a folder of the test's own.
    /// </summary>
    public sealed class ConsoleRun : IDisposable
    {
        public static readonly string ProgramFolder = AppDomain.CurrentDomain.BaseDirectory;
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "its_" + Guid.NewGuid().ToString("N"));

        public int ExitCode;
        public string Output;

        public ConsoleRun()
        {
            Directory.CreateDirectory(Folder);
        }

        /// <summary>Linux keeps the low 8 bits of the code that Environment.Exit is given.</summary>
        public static int Code(ITS_Console.ErrorCodes code)
        {
            return (int)code & 0xFF;
        }

        public Process Start(params string[] args)
        {
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + Path.Combine(ProgramFolder, "ITS_Console.exe") + "\" " + string.Join(" ", args));
            info.WorkingDirectory = Folder;
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            info.RedirectStandardInput = true;
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            return Process.Start(info);
        }

        public int Run(params string[] args)
        {
            using (Process p = Start(args))
            {
                p.StandardInput.Close();
                Output = p.StandardOutput.ReadToEnd();
                Assert.True(p.WaitForExit(60000), "the program did not end");
                ExitCode = p.ExitCode;
            }
            return ExitCode;
        }

        public void Dispose()
        {
            Directory.Delete(Folder, true);
        }
    }
}
