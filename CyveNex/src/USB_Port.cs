/*
 * Maps present HID-class devices to the USB port they sit on. FindDevLocationInfo walks the HID
 * class through setupapi and keeps each device whose instance ID and location path both read.
 * SearchDevicePort takes that list and rebuilds the shared static m_DeviceBinding_List, one
 * binding per distinct location path, admitting only devices whose VID is in the filter. Each
 * SearchDevicePort call clears the list first, so the bindings reflect only the list last passed
 * in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using CommonExt;

namespace CyveNex
{
    /// <summary>
    /// 裝置所在的 USB port
    /// </summary>
    public static class USB_Port
    {
        /// <summary>
        /// 每個 port 與其上的裝置 (SearchDevicePort 建立)
        /// </summary>
        public static List<Device_Port_Binding> m_DeviceBinding_List = new List<Device_Port_Binding>();

        /// <summary>
        /// HID 類別中有位置路徑 (掛在 USB port 上) 的裝置
        /// </summary>
        /// <returns></returns>
        public static List<DevLocationInfo> FindDevLocationInfo()
        {
            List<DevLocationInfo> lsDevLocationInfo = new List<DevLocationInfo>();
            Guid hidClassGuid = Guid.Empty;
            uint requiredLen;
            // If the class lookup fails, an empty list comes back rather than null, as with an
            // invalid device set below.
            if (!DefineFunc.SetupDiClassGuidsFromName("HIDClass", ref hidClassGuid, 1, out requiredLen))
                return lsDevLocationInfo;

            IntPtr hInfoSet = DefineFunc.SetupDiGetClassDevs(ref hidClassGuid, 0, IntPtr.Zero, DIGCF.DIGCF_PRESENT);
            if (hInfoSet == Static_HID.INVALID_HANDLE_VALUE)
                return lsDevLocationInfo;

            SP_DEVINFO_DATA_2 deviceInfoData = new SP_DEVINFO_DATA_2();
            // Must match SP_DEVINFO_DATA's native size, 32 bytes with 8-byte pointers and 28 with
            // 4, for the enumeration call to accept it.
            deviceInfoData.cbSize = (IntPtr.Size == 8) ? 32 : 28;
            // The loop ends at the first index the API rejects, normally once past the last
            // device; the same object is reused on each pass.
            for (int Idx = 0; DefineFunc.SetupDiEnumDeviceInfo(hInfoSet, Idx, deviceInfoData); Idx++)
            {
                StringBuilder strInstanceID = new StringBuilder(1000);
                StringBuilder strLocation = new StringBuilder(1000);
                // Devices whose ID or location cannot be read are skipped, not reported.
                if (!DefineFunc.SetupDiGetDeviceInstanceId(hInfoSet, deviceInfoData, strInstanceID, strInstanceID.Capacity, IntPtr.Zero))
                    continue;
                if (!DefineFunc.SetupDiGetDeviceRegistryPropertyA(hInfoSet, deviceInfoData, (uint)DefineFunc.DevicePropertyKey.SPDRP_LOCATION_PATHS, 0, strLocation, strLocation.Capacity, IntPtr.Zero))
                    continue;

                // Upper-casing lets SearchDevicePort's VID_ pattern, which only matches upper-case
                // hex, find the ID; e.g. hid\vid_1a2b&pid_0001 becomes HID\VID_1A2B&PID_0001.
                lsDevLocationInfo.Add(new DevLocationInfo { InstanceID = strInstanceID.ToString().ToUpper(), LocationPath = strLocation.ToString() });
            }
            // The device set is released only on this path; both early returns happen before a
            // valid set exists.
            Static_HID.SetupDiDestroyDeviceInfoList(hInfoSet);
            return lsDevLocationInfo;
        }

        /// <summary>
        /// 依 port 建立 m_DeviceBinding_List，只收 VID 在 vidFilter 內的裝置
        /// </summary>
        /// <param name="lsDevLocationInfo"></param>
        /// <param name="vidFilter"></param>
        /// <param name="assignedPortInfo">指定的 port，null 為全部 (目前沒有指定的方式)</param>
        public static void SearchDevicePort(List<DevLocationInfo> lsDevLocationInfo, ushort[] vidFilter, object assignedPortInfo)
        {
            // The shared list is rebuilt from scratch on every call.
            m_DeviceBinding_List.Clear();
            foreach (DevLocationInfo DevLocation in lsDevLocationInfo)
            {
                // Takes the four hex digits after VID_; e.g. HID\VID_1A2B&PID_0001\... gives 1A2B,
                // which parses as 0x1A2B = 6699.
                Match regMatch = Regex.Match(DevLocation.InstanceID, @"(?<=VID_)([0-9A-F]{4})");
                // Devices without a VID_ part, or whose VID is not in vidFilter, are dropped; an
                // empty filter drops every device.
                if (!regMatch.Success || !vidFilter.Contains(Convert.ToUInt16(regMatch.Value, 16)))
                    continue;

                // A binding is keyed by the exact location path, so devices sharing a path land in
                // one binding.
                int Idx = m_DeviceBinding_List.FindIndex(x => x.Port_Chain == DevLocation.LocationPath);
                if (Idx == Static_HID.INVALID_VALUE)
                {
                    // The port ID is the text after the last '#', e.g.
                    // PCIROOT(0)#PCI(1400)#USBROOT(0)#USB(3) gives USB(3); a path without '#' is
                    // used whole.
                    string strPortID = DevLocation.LocationPath.Split('#').Last();
                    // The first device's instance ID goes to the constructor together with a new
                    // empty list; later devices on the same path are appended to lsDevice_Path
                    // instead.
                    m_DeviceBinding_List.Add(new Device_Port_Binding(DevLocation.LocationPath, strPortID, DevLocation.InstanceID, new List<string>()));
                }
                else
                    m_DeviceBinding_List[Idx].lsDevice_Path.Add(DevLocation.InstanceID);
            }
        }
    }
}
