using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using CommonExt;
using CyveNex;

namespace ITS.Tests
{
    /// <summary>
    /// A device config of the test's own for the HID stand-in (ITS_STUB_DEVICES), a settings file,
    /// and an empty device table.
    /// </summary>
    public sealed class EmulatedDevices : IDisposable
    {
        public const string HidGuid = "{4d1e55b2-f16f-11cf-88cb-001111000030}";
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "dev_" + Guid.NewGuid().ToString("N"));
        public string Config { get { return Path.Combine(Folder, "devices.ini"); } }
        readonly string m_OldSetting = ITS_Directory.Setting_INI;

        public EmulatedDevices(string manualAssignment = "False")
        {
            Directory.CreateDirectory(Folder);
            File.WriteAllText(Config, "");
            Environment.SetEnvironmentVariable("ITS_STUB_DEVICES", Config);
            ITS_Directory.Setting_INI = Path.Combine(Folder, "Setting.ini");
            File.WriteAllText(ITS_Directory.Setting_INI, "[HID_OVER_I2C]\r\nManual_Assignment=" + manualAssignment + "\r\n");
            Static_HID.m_Report_ID = new Dictionary<REPORT_ID, DEV_FEATURE_DESCRIPT> { { REPORT_ID.FW_CMD, new DEV_FEATURE_DESCRIPT { ID = 3, Length = 64 } } };
            StaticVar.lsMain_USBDevInfo = Enumerable.Repeat(new USBHID_DATA { UI_Idx = -1, Port_Info = { Port_Chain = string.Empty } }, 8).ToArray();
        }

        /// <summary>A USB interface path: \\?\hid#vid_xxxx&amp;pid_yyyy&amp;col01#instance#{guid}.</summary>
        public static string UsbPath(ushort vid, ushort pid, string instance)
        {
            return string.Format(@"\\?\hid#vid_{0:x4}&pid_{1:x4}&col01#{2}#{3}", vid, pid, instance, HidGuid);
        }

        /// <summary>Adds one HID interface; the firmware interface unless told otherwise.</summary>
        public void Add(string path, ushort vid = 0x1B2A, ushort pid = 0x0001, string port = null, int input = 64, int output = 64,
            int usage = 1, int usagePage = 0xFF00, string hardwareId = "HID\\VID_1B2A", string compatibleId = "HID_DEVICE", string state = "controller.state")
        {
            StringBuilder text = new StringBuilder(File.ReadAllText(Config));
            text.AppendFormat("[Interface{0}]\r\nPath={1}\r\nVID=0x{2:X4}\r\nPID=0x{3:X4}\r\nInputLength={4}\r\nOutputLength={5}\r\n", Guid.NewGuid().ToString("N"), path, vid, pid, input, output);
            text.AppendFormat("Usage=0x{0:X4}\r\nUsagePage=0x{1:X4}\r\nHardwareID={2}\r\nCompatibleID={3}\r\nLocationPath={4}\r\nState={5}\r\n", usage, usagePage, hardwareId, compatibleId, port ?? "", state);
            File.WriteAllText(Config, text.ToString());
        }

        /// <summary>The controller of the console tests: TC2510 on a USB port, its state in controller.state.</summary>
        public void AddController(ushort pid = 0x0001, string ic = "TC2510", string port = "PCIROOT(0)#PCI(1400)#USBROOT(0)#USB(2)", string state = "controller.state", string extra = "", int protocol = 6)
        {
            Add(UsbPath(0x1B2A, pid, "7&" + pid.ToString("x") + "&0&0000"), pid: pid, port: port, state: state);
            File.AppendAllText(Config, "IC=" + ic + "\r\nFirmwareVersion=06.00.01.00\r\nTuningVersion=06.00.00.01\r\nProtocol=" + protocol + "\r\n" + extra);
        }

        /// <summary>The device's state file, as the stand-in keeps it.</summary>
        public string State(string state = "controller.state")
        {
            return File.ReadAllText(Path.Combine(Folder, state));
        }

        public void Clear()
        {
            File.WriteAllText(Config, "");
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("ITS_STUB_DEVICES", null);
            ITS_Directory.Setting_INI = m_OldSetting;
            Directory.Delete(Folder, true);
        }
    }
}
