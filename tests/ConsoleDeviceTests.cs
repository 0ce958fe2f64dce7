using System.Diagnostics;
using System.IO;
using ITS_Console;
using Xunit;

namespace ITS.Tests
{
    /// <summary>
    /// The console's device commands, run as a process against the emulated touch controller.
    /// </summary>
    public class ConsoleDeviceTests
    {
        static int Code(ErrorCodes code)
        {
            return ConsoleRun.Code(code);
        }

        [Fact]
        public void Info_PrintsTheIcInformationOfItsImage()
        {
            using (EmulatedDevices devices = new EmulatedDevices())
            using (ConsoleRun run = new ConsoleRun())
            {
                devices.AddController();
                Assert.Equal(0, run.Run("/i"));
                Assert.Contains("IC: TC2510\r\nFirmware version: 06.00.01.00\r\nTuning version: 06.00.00.01\r\nProtocol: V6", run.Output);
            }
        }

        [Fact]
        public void EveryDeviceCommand_WithNoDevice_EndsWithTheInitialDeviceError()
        {
            using (EmulatedDevices devices = new EmulatedDevices())
            using (ConsoleRun run = new ConsoleRun())
            {
                foreach (string command in new[] { "/i", "/chkic=2510", "/cmd=0x20", "/getmode", "/setmode=1", "/Touch=ON", "/sw_rst", "/nf=100,120,10" })
                    Assert.Equal(Code(ErrorCodes.ITS_ERR_INITAIL_DEVICE_NG), run.Run(command));
                Assert.Contains("Error: no device was found", run.Output);
            }
        }

        [Fact]
        public void Pid_PicksTheDeviceWithThatPid()
        {
            using (EmulatedDevices devices = new EmulatedDevices())
            using (ConsoleRun run = new ConsoleRun())
            {
                devices.AddController();
                devices.AddController(0x0002, "TC2620", "PCIROOT(0)#PCI(1400)#USBROOT(0)#USB(3)", "second.state");
                Assert.Equal(0, run.Run("/pid=0x0002", "/i"));
                Assert.Contains("IC: TC2620", run.Output);
                Assert.Equal(0, run.Run("/pid=1", "/i"));
                Assert.Contains("IC: TC2510", run.Output);
                Assert.Equal(Code(ErrorCodes.ITS_ERR_INITAIL_DEVICE_NG), run.Run("/pid=0x0003", "/i"));
                // Hex digits without "0x" are no PID: the first device found is used.
                Assert.Equal(0, run.Run("/pid=1a", "/i"));
                Assert.Contains("Error: /pid= is invalid", run.Output);
                Assert.Contains("IC: TC2510", run.Output);
            }
        }

        [Fact]
        public void Delay_WaitsBeforeTheScan()
        {
            using (EmulatedDevices devices = new EmulatedDevices())
            using (ConsoleRun run = new ConsoleRun())
            {
                devices.AddController();
                Stopwatch watch = Stopwatch.StartNew();
                Assert.Equal(0, run.Run("/delay=2000", "/i"));
                Assert.True(watch.ElapsedMilliseconds >= 2000, string.Format("{0} ms", watch.ElapsedMilliseconds));
            }
        }

        [Fact]
        public void CheckIc_GoesOnOnlyWhenTheIcNumberMatches()
        {
            using (EmulatedDevices devices = new EmulatedDevices())
            using (ConsoleRun run = new ConsoleRun())
            {
                devices.AddController();
                Assert.Equal(0, run.Run("/chkic=2510", "/i"));
                Assert.Contains("Firmware version", run.Output);
                Assert.Equal(Code(ErrorCodes.ITS_ERR_Do_CHECK_IC_NG), run.Run("/chkic=2511", "/i"));
                Assert.Contains("Check IC failed: the IC is TC2510", run.Output);
                Assert.DoesNotContain("Firmware version", run.Output);
            }
        }

        [Fact]
        public void Cmd_SendsTheBytesAndPrintsTheAnswer()
        {
            using (EmulatedDevices devices = new EmulatedDevices())
            using (ConsoleRun run = new ConsoleRun())
            {
                devices.AddController();
                Assert.Equal(0, run.Run("\"/cmd=0x21\""));
                Assert.Contains("Answer: 21 00 01 00", run.Output);
                Assert.Equal(0, run.Run("\"/cmd=30 00\""));
                Assert.Contains("Answer: 30 00 02 ", run.Output);

                Assert.Equal(Code(ErrorCodes.ITS_ERR_CMD_EMPTY_NG), run.Run("/cmd="));
                Assert.Equal(Code(ErrorCodes.ITS_ERR_SEND_CMD_NG), run.Run("/cmd=0x99"));
                Assert.Equal(Code(ErrorCodes.ITS_ERR_SEND_CMD_NG), run.Run("/cmd=zz"));
            }
        }

        [Fact]
        public void TuningMode_IsSetAndReadBackInTheNextRun()
        {
            using (EmulatedDevices devices = new EmulatedDevices())
            using (ConsoleRun run = new ConsoleRun())
            {
                devices.AddController();
                Assert.Equal(0, run.Run("/getmode"));
                Assert.Contains("Tuning mode: 0", run.Output);
                Assert.Equal(0, run.Run("/setmode=2"));
                Assert.Equal(0, run.Run("/getmode"));
                Assert.Contains("Tuning mode: 2", run.Output);

                Assert.Equal(Code(ErrorCodes.ITS_ERR_SET_TUNING_MODE_NG), run.Run("/setmode=3"));
                Assert.Equal(Code(ErrorCodes.ITS_ERR_SET_TUNING_MODE_NG), run.Run("/setmode=x"));

                // A device that supports two modes refuses the third.
                File.WriteAllText(Path.Combine(devices.Folder, "controller.state"), devices.State().Replace("TuningModes=3", "TuningModes=2"));
                Assert.Equal(Code(ErrorCodes.ITS_ERR_DO_SET_TUNING_MODE_NG), run.Run("/setmode=2"));
                Assert.Equal(0, run.Run("/setmode=1"));
            }
        }

        [Fact]
        public void Touch_AndSoftwareReset_ChangeTheDevicesState()
        {
            using (EmulatedDevices devices = new EmulatedDevices())
            using (ConsoleRun run = new ConsoleRun())
            {
                devices.AddController();
                Assert.Equal(0, run.Run("/Touch=OFF"));
                Assert.Contains("Touch=0", devices.State());
                Assert.Equal(0, run.Run("/Touch=ON"));
                Assert.Contains("Touch=1", devices.State());
                Assert.Equal(Code(ErrorCodes.ITS_ERR_OTHERS_NG), run.Run("/Touch=MAYBE"));

                Assert.Equal(0, run.Run("/Touch=OFF"));
                Assert.Equal(0, run.Run("/sw_rst"));
                Assert.Contains("Software reset", run.Output);
                Assert.Contains("Touch=1", devices.State());
                Assert.Contains("Resets=1", devices.State());
            }
        }

        [Fact]
        public void NoiseFrequency_PrintsTheScanTable()
        {
            using (EmulatedDevices devices = new EmulatedDevices())
            using (ConsoleRun run = new ConsoleRun())
            {
                devices.AddController(extra: "NoiseFreq=150\r\n");
                Assert.Equal(0, run.Run("/nf=100,200,50", "/nf_cnt=4"));
                Assert.Contains("Noise frequency scan: Sine, 4 frames", run.Output);
                string[] lines = run.Output.Split('\n');
                int at = System.Array.FindIndex(lines, x => x.StartsWith("Freq(kHz)"));
                int[] max = new int[3];
                for (int i = 0; i < 3; i++)
                {
                    string[] cells = lines[at + 1 + i].Trim().Split('\t');
                    Assert.Equal((100 + 50 * i).ToString(), cells[0]);
                    max[i] = int.Parse(cells[1]);
                }
                Assert.True(max[1] > 100 && max[0] < 20 && max[2] < 20);

                Assert.Equal(0, run.Run("/nf_type=pen", "/nf=100,120,10,2,MPP"));
                Assert.Contains("Pen (signal 2, MPP)", run.Output);
            }
        }

        [Fact]
        public void NoiseFrequency_RefusesWrongInputBeforeTheDevice()
        {
            using (EmulatedDevices devices = new EmulatedDevices())
            using (ConsoleRun run = new ConsoleRun())
            {
                Assert.Equal(Code(ErrorCodes.ITS_ERR_NOISE_FRQ_PARAMS_NUMBERS_NG), run.Run("/nf=100,200"));
                Assert.Equal(Code(ErrorCodes.ITS_ERR_NOISE_FRQ_PARAMS_NUMBERS_NG), run.Run("/nf=100,x,10"));
                Assert.Equal(Code(ErrorCodes.ITS_ERR_NOISE_FRQ_SINE_PARAMS_NUMBERS_NG), run.Run("/nf=40,100,10"));
                Assert.Equal(Code(ErrorCodes.ITS_ERR_NOISE_FRQ_SWCAP_PARAMS_NUMBERS_NG), run.Run("/nf_type=swcap", "/nf=100,400,10"));
                Assert.Equal(Code(ErrorCodes.ITS_ERR_NOISE_FRQ_SELF_PARAMS_NUMBERS_NG), run.Run("/nf_type=self", "/nf=100,50,10"));
                Assert.Equal(Code(ErrorCodes.ITS_ERR_NOISE_FRQ_TYPE_NG), run.Run("/nf_type=square", "/nf=100,120,10"));
                Assert.Equal(Code(ErrorCodes.ITS_ERR_NOISE_FRQ_FRAME_CNT_NG), run.Run("/nf=100,120,10", "/nf_cnt=0"));
                Assert.NotEqual(Code(ErrorCodes.ITS_ERR_NOISE_FRQ_TYPE_NG), run.ExitCode);
                Assert.Equal(Code(ErrorCodes.ITS_ERR_NOISE_FRQ_PEN_SIGNAL_NG), run.Run("/nf_type=pen", "/nf=100,120,10,9,MPP"));
                Assert.Equal(Code(ErrorCodes.ITS_ERR_NOISE_FRQ_PEN_TYPE_EMPTY), run.Run("/nf_type=pen", "/nf=100,120,10,2,"));
                Assert.Contains("Error: the pen type is empty", run.Output);
            }
        }
    }
}
