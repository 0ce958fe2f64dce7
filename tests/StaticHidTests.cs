/*
 * Tests Static_HID's device scan and its slot table against emulated devices. EnumDevice(0) fills
 * Static_HID.m_New_USBDevInfo and returns how many devices it kept. JudgeEnumDeviceResult compares
 * that scan with StaticVar.lsMain_USBDevInfo, and SyncMaiDevInfoBuff merges the scan into that
 * main table, where each slot holds a UI index and a port. Both lists are static, so each test
 * changes the devices, scans and then judges or syncs in that order, and a step's result depends
 * on what earlier steps left behind.
 */
using System.Linq;
using System.Threading.Tasks;
using CommonExt;
using CyveNex;
using ErrorMessage;
using Xunit;

namespace ITS.Tests
{
    public class StaticHidTests
    {
        /// <summary>
        /// The three port chains differ only in their last segment, which becomes Port_ID, for
        /// example "USB(1)".
        /// </summary>
        const string PortA = "PCIROOT(0)#PCI(1400)#USBROOT(0)#USB(1)";
        const string PortB = "PCIROOT(0)#PCI(1400)#USBROOT(0)#USB(2)";
        const string PortC = "PCIROOT(0)#PCI(1400)#USBROOT(0)#USB(3)";
        /// <summary>
        /// A HID path with no USB vendor/product segment. Its "abcd0001" part is the string
        /// Find_HidOverI2C_Dev matches against.
        /// </summary>
        const string I2cPath = @"\\?\hid#abcd0001&col01#4&2f1e&0&0000#" + EmulatedDevices.HidGuid;
        /// <summary>
        /// With pid 0x0006 this path is kept as a HID-over-I2C device of type CYVENEX.
        /// </summary>
        const string MarkerPath = @"\\?\hid#iltk0001&col01#4&9a9a&0&0000#" + EmulatedDevices.HidGuid;

        static USBHID_DATA Found(string path)
        {
            // Single also checks that the scan holds exactly one device with this path.
            return Static_HID.m_New_USBDevInfo.Single(x => x.strDevPath == path);
        }

        [Fact]
        public void EnumDevice_KeepsOnlyTheFirmwareInterfacesOfTheFilteredVendors()
        {
            using (EmulatedDevices devices = new EmulatedDevices())
            {
                string usb = EmulatedDevices.UsbPath(0x1B2A, 0x0001, "7&aa&0&0000");
                devices.Add(usb, port: PortA);
                // This device and the five after it each differ from usb in one argument: input
                // length, output length, usage, usage page, vendor id, or having no port. None of
                // them is counted among the five kept devices.
                devices.Add(EmulatedDevices.UsbPath(0x1B2A, 0x0001, "7&ab&0&0000"), port: PortA, input: 8);
                devices.Add(EmulatedDevices.UsbPath(0x1B2A, 0x0001, "7&ac&0&0000"), port: PortA, output: 32);
                devices.Add(EmulatedDevices.UsbPath(0x1B2A, 0x0001, "7&ad&0&0000"), port: PortA, usage: 2);
                devices.Add(EmulatedDevices.UsbPath(0x1B2A, 0x0001, "7&ae&0&0000"), port: PortA, usagePage: 0x0D);
                devices.Add(EmulatedDevices.UsbPath(0x1234, 0x0001, "7&af&0&0000"), vid: 0x1234, port: PortA);
                string vendor = EmulatedDevices.UsbPath(0x1B2A, 0xFF01, "7&b0&0&0000");
                devices.Add(vendor, pid: 0xFF01, port: PortB);
                string storage = EmulatedDevices.UsbPath(0x1B2A, 0x0003, "7&c0&0&0000");
                devices.Add(storage, pid: 0x0003, port: PortC);
                devices.Add(EmulatedDevices.UsbPath(0x1B2A, 0x0001, "7&d0&0&0000"));
                devices.Add(MarkerPath, pid: 0x0006);
                devices.Add(I2cPath, hardwareId: @"ACPI\VEN_ABCD&DEV_0001", compatibleId: "PNP0C50");

                // The five kept are usb, vendor, storage, MarkerPath and I2cPath.
                Assert.Equal(5, Static_HID.EnumDevice(0));

                USBHID_DATA dev = Found(usb);
                Assert.Equal(DEV_INTERFACE_TYPE.HID, dev.stuDeviceType);
                Assert.False(dev.bIsHID_Over_I2C);
                Assert.Equal(PortA, dev.Port_Info.Port_Chain);
                Assert.Equal("USB(1)", dev.Port_Info.Port_ID);
                // A device gets no UI index until it is synced into the main table.
                Assert.Equal(-1, dev.UI_Idx);
                Assert.Equal(DevStatus.Working, dev.NowDevStatus);
                Assert.Equal(0x1B2A, dev.usVID);
                Assert.Equal(64, dev.Dev_Item_Tag[REPORT_ID.FW_CMD].Length);
                // Each device has its own report table, not the shared static one.
                Assert.NotSame(Static_HID.m_Report_ID, dev.Dev_Item_Tag);

                Assert.Equal(DEV_INTERFACE_TYPE.CYVENEX, Found(vendor).stuDeviceType);
                Assert.Equal(PortB, Found(vendor).Port_Info.Port_Chain);
                Assert.Equal(DEV_INTERFACE_TYPE.MassStorage, Found(storage).stuDeviceType);
                Assert.True(Found(MarkerPath).bIsHID_Over_I2C);
                Assert.Equal(DEV_INTERFACE_TYPE.CYVENEX, Found(MarkerPath).stuDeviceType);
                Assert.True(Found(I2cPath).bIsHID_Over_I2C);
                // An I2C device has no USB port chain.
                Assert.Null(Found(I2cPath).Port_Info.Port_Chain);
            }
        }

        [Fact]
        public void EnumDevice_EndsWhenTheScanThrows()
        {
            using (EmulatedDevices devices = new EmulatedDevices())
            {
                // A device path with no '#' has no instance key, and the scan throws at it.
                devices.Add(@"\\?\storage", pid: 0x0003);
                // The scan runs on a task with a 30-second wait, so a hang fails the test instead
                // of blocking it.
                Task<int> scan = Task.Run(() => Static_HID.EnumDevice(0));
                Assert.True(scan.Wait(30000), "EnumDevice did not end");

                devices.Clear();
                devices.Add(EmulatedDevices.UsbPath(0x1B2A, 0x0001, "7&aa&0&0000"), port: PortA);
                // A later scan still works and counts the one USB device.
                Assert.Equal(1, Static_HID.EnumDevice(0));
            }
        }

        [Fact]
        public void EnumDevice_WithManualAssignment_TakesEveryDeviceAsHidOverI2c()
        {
            // The "True" argument sets manual assignment, as the check below confirms.
            using (EmulatedDevices devices = new EmulatedDevices("True"))
            {
                string unbound = EmulatedDevices.UsbPath(0x1B2A, 0x0001, "7&d0&0&0000");
                devices.Add(unbound);
                devices.Add(EmulatedDevices.UsbPath(0x1B2A, 0x0001, "7&aa&0&0000"), port: PortA);

                Assert.Equal(2, Static_HID.EnumDevice(0));
                Assert.Equal("True", StaticVar.Manual_Assignment_HidOverI2c);
                // Every device is taken as HID over I2C, including the unbound one with no port,
                // which is kept here with a null port chain.
                Assert.True(Static_HID.m_New_USBDevInfo.All(x => x.bIsHID_Over_I2C));
                Assert.Null(Found(unbound).Port_Info.Port_Chain);
            }
        }

        [Fact]
        public void JudgeEnumDeviceResult_TellsPlugInPlugOutAndNoChange()
        {
            using (EmulatedDevices devices = new EmulatedDevices())
            {
                devices.Add(EmulatedDevices.UsbPath(0x1B2A, 0x0001, "7&aa&0&0000"), port: PortA);
                Static_HID.EnumDevice(0);
                // The main table is still empty, so the first device counts as plugged in.
                Assert.Equal(DevEnumResult.DevPlugin, Static_HID.JudgeEnumDeviceResult());
                Static_HID.SyncMaiDevInfoBuff(DevSyncStatus.AddDev);

                Static_HID.EnumDevice(0);
                Assert.Equal(DevEnumResult.NoDevChange, Static_HID.JudgeEnumDeviceResult());

                devices.Add(EmulatedDevices.UsbPath(0x1B2A, 0x0001, "7&bb&0&0000"), port: PortB);
                Static_HID.EnumDevice(0);
                // The second device has been scanned but not synced, so it still counts as new.
                Assert.Equal(DevEnumResult.DevPlugin, Static_HID.JudgeEnumDeviceResult());

                devices.Clear();
                devices.Add(EmulatedDevices.UsbPath(0x1B2A, 0x0001, "7&bb&0&0000"), port: PortB);
                Static_HID.EnumDevice(0);
                // The main table still holds only the first device. A scan without it reports
                // DevPlugOut even though the second device is also new to that table.
                Assert.Equal(DevEnumResult.DevPlugOut, Static_HID.JudgeEnumDeviceResult());
            }
        }

        [Fact]
        public void HidOverI2cDevice_HasASlotOfItsOwnBesideUsbDevices()
        {
            using (EmulatedDevices devices = new EmulatedDevices())
            {
                string usb = EmulatedDevices.UsbPath(0x1B2A, 0x0001, "7&aa&0&0000");
                devices.Add(I2cPath, pid: 0x0002, hardwareId: @"ACPI\VEN_ABCD&DEV_0001", compatibleId: "PNP0C50");
                Static_HID.EnumDevice(0);
                Static_HID.SyncMaiDevInfoBuff(DevSyncStatus.AddDev);
                // The I2C device takes slot 0.
                Assert.Equal(0, StaticVar.lsMain_USBDevInfo[0].UI_Idx);

                // A USB device that comes takes a free slot, not the I2C device's.
                devices.Add(usb, port: PortA);
                Static_HID.EnumDevice(0);
                Static_HID.SyncMaiDevInfoBuff(DevSyncStatus.AddDev);
                Assert.Equal(new[] { I2cPath, usb }, StaticVar.lsMain_USBDevInfo.Take(2).Select(x => x.strDevPath));
                Assert.Equal(new[] { 0, 1 }, StaticVar.lsMain_USBDevInfo.Take(2).Select(x => x.UI_Idx));
                Static_HID.EnumDevice(0);
                // After the sync, scanning the same two devices again shows no change.
                Assert.Equal(DevEnumResult.NoDevChange, Static_HID.JudgeEnumDeviceResult());

                devices.Clear();
                devices.Add(usb, port: PortA);
                Static_HID.EnumDevice(0);
                Assert.Equal(DevEnumResult.DevPlugOut, Static_HID.JudgeEnumDeviceResult());
                Static_HID.SyncMaiDevInfoBuff(DevSyncStatus.RemoveDev);
                // Slots that have been emptied stay in the table, so only the slots with a path
                // are compared.
                Assert.Equal(new[] { usb }, StaticVar.lsMain_USBDevInfo.Where(x => !string.IsNullOrEmpty(x.strDevPath)).Select(x => x.strDevPath));

                // After every device has gone, the I2C device that comes back gets a UI index again.
                devices.Clear();
                Static_HID.EnumDevice(0);
                Static_HID.SyncMaiDevInfoBuff(DevSyncStatus.RemoveDev);
                devices.Add(I2cPath, pid: 0x0002, hardwareId: @"ACPI\VEN_ABCD&DEV_0001", compatibleId: "PNP0C50");
                Static_HID.EnumDevice(0);
                Static_HID.SyncMaiDevInfoBuff(DevSyncStatus.AddDev);
                // After an empty scan and a remove sync, the I2C device starts again at slot 0.
                Assert.Equal(0, StaticVar.lsMain_USBDevInfo[0].UI_Idx);
            }
        }

        [Fact]
        public void SyncMaiDevInfoBuff_AddsAndRemovesDevicesBySlotAndPort()
        {
            using (EmulatedDevices devices = new EmulatedDevices())
            {
                string first = EmulatedDevices.UsbPath(0x1B2A, 0x0001, "7&aa&0&0000");
                string second = EmulatedDevices.UsbPath(0x1B2A, 0x0001, "7&bb&0&0000");
                devices.Add(first, port: PortA);
                Static_HID.EnumDevice(0);
                Assert.True(Static_HID.SyncMaiDevInfoBuff(DevSyncStatus.AddDev));
                devices.Add(second, port: PortB);
                Static_HID.EnumDevice(0);
                Assert.True(Static_HID.SyncMaiDevInfoBuff(DevSyncStatus.AddDev));

                USBHID_DATA[] table = StaticVar.lsMain_USBDevInfo;
                Assert.Equal(new[] { first, second }, table.Take(2).Select(x => x.strDevPath));
                Assert.Equal(new[] { 0, 1 }, table.Take(2).Select(x => x.UI_Idx));
                // After the second add, the first device is marked as already plugged and the new
                // one as a first plug.
                Assert.Equal(enFirstPlug.Already_Plug, table[0].IsFirstPlug);
                Assert.Equal(enFirstPlug.FirstPlug, table[1].IsFirstPlug);

                // The first device goes: its slot keeps the UI index and port as a placeholder.
                devices.Clear();
                devices.Add(second, port: PortB);
                Static_HID.EnumDevice(0);
                Assert.True(Static_HID.SyncMaiDevInfoBuff(DevSyncStatus.RemoveDev));
                // RemoveDev clears the path to null, sets the status to Unknown and keeps the UI
                // index and port, so the slot can be found again by port.
                Assert.Null(StaticVar.lsMain_USBDevInfo[0].strDevPath);
                Assert.Equal(DevStatus.Unknown, StaticVar.lsMain_USBDevInfo[0].NowDevStatus);
                Assert.Equal(0, StaticVar.lsMain_USBDevInfo[0].UI_Idx);
                Assert.Equal(PortA, StaticVar.lsMain_USBDevInfo[0].Port_Info.Port_Chain);

                // Back on the same port under another path, it fills its old slot.
                string again = EmulatedDevices.UsbPath(0x1B2A, 0x0001, "7&cc&0&0000");
                devices.Add(again, port: PortA);
                Static_HID.EnumDevice(0);
                Static_HID.SyncMaiDevInfoBuff(DevSyncStatus.AddDev);
                Assert.Equal(again, StaticVar.lsMain_USBDevInfo[0].strDevPath);
                Assert.Equal(0, StaticVar.lsMain_USBDevInfo[0].UI_Idx);

                // Nothing left: every slot is reset.
                devices.Clear();
                Static_HID.EnumDevice(0);
                Static_HID.SyncMaiDevInfoBuff(DevSyncStatus.RemoveDev);
                // Once no device is left, every slot goes back to UI index -1 and a null path.
                Assert.True(StaticVar.lsMain_USBDevInfo.All(x => x.UI_Idx == -1 && x.strDevPath == null));
            }
        }

        [Fact]
        public void SwitchMode_KeepsTheBusyDevicesSlotAcrossItsNewPath()
        {
            using (EmulatedDevices devices = new EmulatedDevices())
            {
                string main = EmulatedDevices.UsbPath(0x1B2A, 0x0001, "7&aa&0&0000");
                devices.Add(main, port: PortA);
                Static_HID.EnumDevice(0);
                Static_HID.SyncMaiDevInfoBuff(DevSyncStatus.AddDev);
                // The device is marked busy, as it would be during a mode switch.
                StaticVar.lsMain_USBDevInfo[0].NowDevStatus = DevStatus.Busying;

                Assert.True(Static_HID.SyncMaiDevInfoBuff(DevSyncStatus.HID_SwitchMode_Remove));
                USBHID_DATA placeholder = StaticVar.lsMain_USBDevInfo[0];
                // Unlike RemoveDev, the switch-mode remove leaves an empty path rather than null,
                // drops the report table and keeps the busy status and port.
                Assert.Equal(string.Empty, placeholder.strDevPath);
                Assert.Null(placeholder.Dev_Item_Tag);
                Assert.Equal(DevStatus.Busying, placeholder.NowDevStatus);
                Assert.Equal(PortA, placeholder.Port_Info.Port_Chain);

                string bootloader = EmulatedDevices.UsbPath(0x1B2A, 0x0001, "7&bb&0&0000");
                devices.Clear();
                devices.Add(bootloader, port: PortA);
                Static_HID.EnumDevice(0);
                // The new path on the same port fills the held slot and keeps UI index 0.
                Assert.True(Static_HID.SyncMaiDevInfoBuff(DevSyncStatus.HID_SwitchMode_Add));
                Assert.Equal(bootloader, StaticVar.lsMain_USBDevInfo[0].strDevPath);
                Assert.Equal(0, StaticVar.lsMain_USBDevInfo[0].UI_Idx);
                // A second switch-mode add with no held slot left returns false.
                Assert.False(Static_HID.SyncMaiDevInfoBuff(DevSyncStatus.HID_SwitchMode_Add));
            }
        }

        [Fact]
        public void HidOverI2c_IsMatchedByHardwareAndCompatibleId()
        {
            using (EmulatedDevices devices = new EmulatedDevices())
            {
                devices.Add(EmulatedDevices.UsbPath(0x1B2A, 0x0001, "7&aa&0&0000"), port: PortA);
                devices.Add(I2cPath, hardwareId: @"ACPI\VEN_ABCD&DEV_0001", compatibleId: "PNP0C50");
                devices.Add(@"\\?\hid#wxyz0002&col01#4&1&0&0000#" + EmulatedDevices.HidGuid, hardwareId: @"ACPI\VEN_WXYZ&DEV_0002", compatibleId: "HID_DEVICE");
                devices.Add(@"\\?\hid#qrst0003&col01#4&2&0&0000#" + EmulatedDevices.HidGuid, hardwareId: @"HID\VEN_QRST&DEV_0003", compatibleId: "ACPI\\PNP0C50");
                // Manual assignment is static, so it is set explicitly here and set back at the
                // end to keep it from leaking into other tests.
                StaticVar.Manual_Assignment_HidOverI2c = "False";

                // Index 0 is the USB device, which has no ACPI hardware ID, so it is rejected.
                Assert.Equal(ErrMsg.HID_ErrCodes._CID_VenNumberInvalid, Static_HID.Find_HidOverI2C_Dev(0, "abcd0001"));
                Assert.Equal(ErrMsg.HID_ErrCodes._CID_IDMatch, Static_HID.Find_HidOverI2C_Dev(1, "abcd0001"));
                // The right device with the wrong vendor string is rejected.
                Assert.Equal(ErrMsg.HID_ErrCodes._CID_VenNumberInvalid, Static_HID.Find_HidOverI2C_Dev(1, "abcd0002"));
                // The wxyz device has an ACPI hardware ID but its compatible ID is not PNP0C50.
                Assert.Equal(ErrMsg.HID_ErrCodes._CID_VenNumberInvalid, Static_HID.Find_HidOverI2C_Dev(2, "wxyz0002"));
                // The qrst device's hardware ID is HID\ rather than ACPI\, and its compatible ID
                // carries an ACPI\ prefix, so it does not match either.
                Assert.Equal(ErrMsg.HID_ErrCodes._CID_VenNumberInvalid, Static_HID.Find_HidOverI2C_Dev(3, "qrst0003"));
                // Index 4 is past the four added devices.
                Assert.Equal(ErrMsg.HID_ErrCodes.IndexOutOfBoundary, Static_HID.Find_HidOverI2C_Dev(4, "abcd0001"));

                // Only the path of the ACPI device with compatible ID PNP0C50 is judged HID over
                // I2C.
                Assert.True(Static_HID.Win10_Judge_HIDoverI2C_Dev(I2cPath));
                Assert.False(Static_HID.Win10_Judge_HIDoverI2C_Dev(@"\\?\hid#wxyz0002&col01#4&1&0&0000#" + EmulatedDevices.HidGuid));
                Assert.False(Static_HID.Win10_Judge_HIDoverI2C_Dev(EmulatedDevices.UsbPath(0x1B2A, 0x0001, "7&aa&0&0000")));

                // A manual assignment that holds the full hardware ID matches whatever the path says.
                StaticVar.Manual_Assignment_HidOverI2c = @"ACPI\VEN_ABCD&DEV_0001";
                Assert.Equal(ErrMsg.HID_ErrCodes._CID_IDMatch, Static_HID.Find_HidOverI2C_Dev(1, "zzzz9999"));
                StaticVar.Manual_Assignment_HidOverI2c = "False";
            }
        }
    }
}
