/*
 * Declares the setupapi.dll calls and property keys used to list the present devices of a class
 * and read each one's instance ID and registry properties. USB_Port.FindDevLocationInfo calls them
 * in this order: class GUID from a name, device set for that GUID, enumerate its members, then
 * read the ID and location. The A entry points take ANSI strings.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace CyveNex
{
    /// <summary>
    /// setupapi.dll 的函式
    /// </summary>
    public static class DefineFunc
    {
        /// <summary>
        /// SetupDiGetDeviceRegistryProperty 的屬性
        /// </summary>
        public enum DevicePropertyKey : uint
        {
            SPDRP_HARDWAREID = 0x01,
            SPDRP_COMPATIBLEIDS = 0x02,
            /// <summary>
            /// Location paths come back as a multi-string; read into a StringBuilder, only the
            /// first path is seen.
            /// </summary>
            SPDRP_LOCATION_PATHS = 0x23,
        }

        /// <summary>
        /// HID over I2C 的 compatible ID
        /// </summary>
        public enum CompatibleID
        {
            PNP0C50,
        }

        [DllImport("setupapi.dll", SetLastError = true, EntryPoint = "SetupDiGetClassDevs")]
        public static extern IntPtr SetupDiGetClassDevs(ref Guid ClassGuid, int Enumerator, IntPtr hwndParent, DIGCF Flags);

        [DllImport("setupapi.dll", SetLastError = true, EntryPoint = "SetupDiEnumDeviceInterfaces")]
        public static extern bool SetupDiEnumDeviceInterfaces(IntPtr DeviceInfoSet, int DeviceInfoData, ref Guid InterfaceClassGuid, uint MemberIndex, ref DeviceInterfaceData DeviceInterfaceData);

        /// <summary>
        /// ClassGuidListSize counts GUIDs, not bytes; USB_Port passes 1 for its single Guid.
        /// </summary>
        [DllImport("setupapi.dll", CharSet = CharSet.Ansi, SetLastError = true, EntryPoint = "SetupDiClassGuidsFromNameA")]
        public static extern bool SetupDiClassGuidsFromName(string ClassName, ref Guid ClassGuidList, uint ClassGuidListSize, out uint RequiredSize);

        /// <summary>
        /// [In, Out] on this class lets the API's writes reach the caller; false ends the
        /// enumeration.
        /// </summary>
        [DllImport("setupapi.dll", SetLastError = true, EntryPoint = "SetupDiEnumDeviceInfo")]
        public static extern bool SetupDiEnumDeviceInfo(IntPtr DeviceInfoSet, int MemberIndex, [In, Out] SP_DEVINFO_DATA_2 DeviceInfoData);

        /// <summary>
        /// PropertyBufferSize is in bytes; passing 0 and IntPtr.Zero skips the type and
        /// required-size outputs.
        /// </summary>
        [DllImport("setupapi.dll", CharSet = CharSet.Ansi, SetLastError = true, EntryPoint = "SetupDiGetDeviceRegistryPropertyA")]
        public static extern bool SetupDiGetDeviceRegistryPropertyA(IntPtr DeviceInfoSet, SP_DEVINFO_DATA_2 DeviceInfoData, uint Property, int PropertyRegDataType, StringBuilder PropertyBuffer, int PropertyBufferSize, IntPtr RequiredSize);

        [DllImport("setupapi.dll", CharSet = CharSet.Ansi, SetLastError = true, EntryPoint = "SetupDiGetDeviceInstanceIdA")]
        public static extern bool SetupDiGetDeviceInstanceId(IntPtr DeviceInfoSet, SP_DEVINFO_DATA_2 DeviceInfoData, StringBuilder DeviceInstanceId, int DeviceInstanceIdSize, IntPtr RequiredSize);
    }
}
