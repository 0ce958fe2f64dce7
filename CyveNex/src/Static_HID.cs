/*
 * Finds attached HID devices that carry the firmware report interface and keeps a shared table of
 * device slots in step with them. EnumDevice serializes scans with a mutex, runs
 * ThreadGetDevPort_DoWork on a BackgroundWorker and blocks until it finishes. The worker rebuilds
 * m_New_USBDevInfo from the present HID interfaces, keeping those with a listed vendor ID, the
 * expected report lengths and usage, and either a HID-over-I2C match or a bound USB port chain.
 * JudgeEnumDeviceResult compares that list with StaticVar.lsMain_USBDevInfo by device path, and
 * SyncMaiDevInfoBuff then runs one of four routines that place, refill or blank slots matched by
 * port chain.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using CommonExt;
using ErrorMessage;
using ThirdPartyTools;

namespace CyveNex
{
    public static class Static_HID
    {
        /// <summary>
        /// Result of the latest scan: ThreadGetDevPort_DoWork clears and refills it, and the
        /// comparison and sync routines read it, so it reflects only the most recent EnumDevice
        /// call.
        /// </summary>
        public static List<USBHID_DATA> m_New_USBDevInfo = new List<USBHID_DATA>();
        /// <summary>
        /// Marks a slot with no UI position (UI_Idx) and is also List.FindIndex's not-found result,
        /// which is why the index checks below compare against it.
        /// </summary>
        public const int INVALID_VALUE = -1;
        /// <summary>
        /// Upper bound on interface indexes probed per scan: indexes 0 to 127 are each tried and a
        /// failed index is skipped without ending the loop, so an interface past 127 is never seen.
        /// </summary>
        private const int HID_ENUM_COUNT = 0x80;
        public static readonly IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);
        /// <summary>
        /// EnumDevice holds this across the delay, the scan and the wait, so two callers cannot
        /// clear and refill m_New_USBDevInfo at the same time.
        /// </summary>
        public static Mutex muEnumDevice_2 = new Mutex();
        /// <summary>
        /// Template copied into each found device's Dev_Item_Tag; it must be assigned before a scan
        /// finds a matching device, because building a Dictionary from a null source throws
        /// ArgumentNullException.
        /// </summary>
        public static Dictionary<REPORT_ID, DEV_FEATURE_DESCRIPT> m_Report_ID;
        #region [--- Dll api declaration ---]
        [DllImport("setupapi.dll", CharSet = CharSet.Auto, SetLastError = true, EntryPoint = "SetupDiDestroyDeviceInfoList")]
        public static extern int SetupDiDestroyDeviceInfoList(IntPtr DeviceInfoSet);

        [DllImport("kernel32.dll", SetLastError = true, EntryPoint = "CloseHandle")]
        public static extern int CloseHandle(IntPtr hFile);

        [DllImport("kernel32.dll", SetLastError = true, EntryPoint = "CreateFile")]
        public static extern IntPtr CreateFile([MarshalAs(UnmanagedType.LPStr)] string strName, enFILE nAccess, enFILE nShareMode, IntPtr lpSecurity, enFILE nCreationFlags, enFILE nAttributes, IntPtr lpTemplate);

        [DllImport("kernel32.dll", EntryPoint = "GetLastError")]
        public static extern uint GetLastError();

        [DllImport("kernel32.dll", SetLastError = true, EntryPoint = "GetOverlappedResult")]
        public static extern bool GetOverlappedResult(IntPtr hFile, ref OVERLAPPED lpOverlapped, out int lpNumberOfBytesTransferred, bool bWait);

        [DllImport("HID.dll", SetLastError = true, EntryPoint = "HidD_FlushQueue")]
        public static extern bool HidD_FlushQueue(IntPtr HidDeviceObject);

        [DllImport("HID.dll", CharSet = CharSet.Auto, EntryPoint = "HidD_FreePreparsedData")]
        public static extern bool HidD_FreePreparsedData(IntPtr PreparsedData);

        [DllImport("HID.dll", CharSet = CharSet.Auto, EntryPoint = "HidD_GetAttributes")]
        public static extern bool HidD_GetAttributes(IntPtr HidDeviceObject, out HIDD_ATTRIBUTES Attributes);

        [DllImport("HID.dll", SetLastError = true, EntryPoint = "HidD_GetFeature")]
        public static extern bool HidD_GetFeature(IntPtr HidDeviceObject, [Out] Byte[] ReportBuffer, int ReportBufferLength);

        [DllImport("HID.dll", CharSet = CharSet.Auto, EntryPoint = "HidD_GetHidGuid")]
        public static extern void HidD_GetHidGuid(ref Guid HID_GUID);

        [DllImport("HID.dll", CharSet = CharSet.Auto, EntryPoint = "HidD_GetPreparsedData")]
        public static extern void HidD_GetPreparsedData(IntPtr HidDeviceObject, ref IntPtr PreparsedData);

        [DllImport("HID.dll", SetLastError = true, EntryPoint = "HidD_GetProductString")]
        public static extern bool HidD_GetProductString(IntPtr hFile, Byte[] lpBuffer, int bufferLength);

        [DllImport("HID.dll", SetLastError = true, EntryPoint = "HidD_SetFeature")]
        public static extern bool HidD_SetFeature(IntPtr HidDeviceObject, byte[] ReportBuffer, int ReportBufferLength);

        [DllImport("HID.dll", SetLastError = true, EntryPoint = "HidD_SetOutputReport")]
        public static extern bool HidD_SetOutputReport(IntPtr HidDeviceObject, byte[] ReportBuffer, int ReportBufferLength);

        [DllImport("HID.dll", CharSet = CharSet.Auto, EntryPoint = "HidP_GetCaps")]
        public static extern int HidP_GetCaps(IntPtr PreparsedData, out HidCaps Capabilities);

        /// <summary>
        /// Two overloads bind the same SetupAPI entry point, so the detail argument can be a raw
        /// pointer or a marshalled DeviceInterfaceDetailData struct.
        /// </summary>
        [DllImport("setupapi.dll", CharSet = CharSet.Auto, SetLastError = true, EntryPoint = "SetupDiGetDeviceInterfaceDetail")]
        public static extern bool SetupDiGetDeviceInterfaceDetail(IntPtr lpDeviceInfoSet, ref DeviceInterfaceData oInterfaceData, IntPtr lpDeviceInterfaceDetailData, uint nDeviceInterfaceDetailDataSize, ref uint nRequiredSize, IntPtr lpDeviceInfoData);

        [DllImport("setupapi.dll", CharSet = CharSet.Auto, SetLastError = true, EntryPoint = "SetupDiGetDeviceInterfaceDetail")]
        public static extern bool SetupDiGetDeviceInterfaceDetail(IntPtr lpDeviceInfoSet, ref DeviceInterfaceData oInterfaceData, ref DeviceInterfaceDetailData oDetailData, uint nDeviceInterfaceDetailDataSize, ref uint nRequiredSize, IntPtr lpDeviceInfoData);

        [DllImport("Kernel32.dll", EntryPoint = "ReadFile", SetLastError = false)]
        public static extern bool ReadFile(IntPtr HidDeviceObject, [Out] Byte[] buffer, int numberOfBytesToRead, out int numberOfBytesRead, ref OVERLAPPED flag);
        /// <summary>
        /// Same kernel32 ReadFile entry point as above under a second name, with the same
        /// overlapped signature.
        /// </summary>
        [DllImport("Kernel32.dll", EntryPoint = "ReadFile", SetLastError = false)]
        public static extern bool thReadFile(IntPtr HidDeviceObject, [Out] Byte[] buffer, int numberOfBytesToRead, out int numberOfBytesRead, ref OVERLAPPED flag);

        [DllImport("kernel32.dll", EntryPoint = "WriteFile")]
        public static extern bool WriteFile(IntPtr HidDeviceObject, byte[] lpBuffer, int nNumberOfBytesToWrite, out int lpNumberOfBytesWritten, IntPtr lpOverlapped);

        [DllImport("kernel32.dll", EntryPoint = "CancelIoEx", ExactSpelling = true, SetLastError = true)]
        static internal extern bool CancelIoEx(IntPtr hFile, IntPtr lpOverlapped);
        #endregion
        #region [--- USB HID device 列舉 will be used ---]
        /// <summary>
        /// Classifies the latest scan against the main table by device path. A plug-in is reported
        /// whenever the scan has more paths than the table has non-empty paths. Otherwise any table
        /// path absent from the scan means a removal. Example: table {A,B} and scan {A,C} have
        /// equal counts with B missing, so DevPlugOut; scan {A,B,C} gives DevPlugin. A path
        /// replaced by a new one at equal count is reported as a removal.
        /// </summary>
        public static DevEnumResult JudgeEnumDeviceResult()
        {
            // Slots blanked by the remove routines have empty paths and are left out here, so they
            // count neither toward the table size nor as missing.
            List<string> MainStationList = (from x in StaticVar.lsMain_USBDevInfo where !string.IsNullOrEmpty(x.strDevPath)  select x.strDevPath).ToList();
            List<string> NewDetectedList = (from x in m_New_USBDevInfo           select x.strDevPath).ToList();
            if (NewDetectedList.Count > MainStationList.Count)
            {
                return DevEnumResult.DevPlugin;
            }
            else if ((MainStationList.Except(NewDetectedList).Count()) > 0)
            {
                return DevEnumResult.DevPlugOut;
            }
            
            return DevEnumResult.NoDevChange;
        }

        static ThirdPartyTools.DynamicTool MyTool = new ThirdPartyTools.DynamicTool();
        static BackgroundWorker ThreadGetDevPort = new BackgroundWorker();
        /// <summary>
        /// Completion flag polled by EnumDevice; it is reset before each scan and set when the
        /// worker ends.
        /// </summary>
        static bool ReadPortOver = false;
        /// <summary>
        /// Runs one full scan and returns how many devices passed its filters. First it reloads the
        /// manual HID-over-I2C setting from the INI file, with spaces removed and "False" as the
        /// default, because the worker and the I2C helpers read
        /// StaticVar.Manual_Assignment_HidOverI2c. The calling thread then polls every millisecond
        /// until the worker ends, so the method is synchronous despite the BackgroundWorker.
        /// </summary>
        public static int EnumDevice(int iDelay)
        {
            INI_Tool ini = new INI_Tool(ITS_Directory.Setting_INI);
            string strTmpValue = ini.IniReadValue("HID_OVER_I2C", "Manual_Assignment", "False");
            StaticVar.Manual_Assignment_HidOverI2c = strTmpValue.Trim().Replace(" ", "");

            muEnumDevice_2.WaitOne();
            if (iDelay > 0)
            {
                // Optional wait in milliseconds before scanning, taken while the mutex is already
                // held.
                MyTool.Delay_ms(iDelay);
            }

            ReadPortOver = false;
            // A fresh worker for each call keeps handlers from earlier scans from being attached
            // again.
            ThreadGetDevPort = new BackgroundWorker();
            // The flag is set even when the scan throws, so the wait below always ends.
            ThreadGetDevPort.DoWork += (s, e) => { try { ThreadGetDevPort_DoWork(s, e); } finally { ReadPortOver = true; } };
            ThreadGetDevPort.RunWorkerAsync();
            while (!ReadPortOver)
            {
                System.Threading.Thread.Sleep(1);
            }

            muEnumDevice_2.ReleaseMutex();
            return m_New_USBDevInfo.Count;
        }

        /// <summary>
        /// Builds m_New_USBDevInfo from the present HID interfaces. USB_Port first locates devices
        /// and ports, and its binding list is then used below to match each non-I2C device to a
        /// port chain. Each interface is opened only to read its attributes and capabilities, and
        /// the handle is closed before each skip or after the device is added.
        /// </summary>
        private static void ThreadGetDevPort_DoWork(object sender, DoWorkEventArgs e)
        {            
            List<DevLocationInfo> lsDevLocationInfo = USB_Port.FindDevLocationInfo();

            USB_Port.SearchDevicePort(lsDevLocationInfo, StaticVar.m_VID_Filter.ToArray(), StaticVar.AssignedPortInfo);

            IntPtr hidHandle = INVALID_HANDLE_VALUE;
            HIDD_ATTRIBUTES hidAttributes = new HIDD_ATTRIBUTES();
            HidCaps hidCaps = new HidCaps();

            m_New_USBDevInfo.Clear();
            Guid hidGuid = new Guid();
            HidD_GetHidGuid(ref hidGuid);
            // Lists only present devices that expose the HID interface class. A failure throws a
            // Win32Exception with the last error, and the finally in EnumDevice's wrapper still
            // ends the wait.
            IntPtr hidInfoSet = DefineFunc.SetupDiGetClassDevs(ref hidGuid, 0, IntPtr.Zero, DIGCF.DIGCF_PRESENT | DIGCF.DIGCF_DEVICEINTERFACE);
            if (hidInfoSet == INVALID_HANDLE_VALUE)
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }
            
            for (int Idx = 0; Idx < HID_ENUM_COUNT; ++Idx)
            {
                DeviceInterfaceData hidInterfaceData = new DeviceInterfaceData();
                hidInterfaceData.Size = Marshal.SizeOf(hidInterfaceData);                

                // A false return for an index only skips that index; the loop still runs to 128.
                if (DefineFunc.SetupDiEnumDeviceInterfaces(hidInfoSet, 0, ref hidGuid, (uint)Idx, ref hidInterfaceData))
                {
                    string fullPath = DeviceInfoClass.GetDevicePath(hidInfoSet, ref hidInterfaceData);
                    hidHandle = CreateFile(fullPath, enFILE.FILE_FLAG_OVERLAPPED | enFILE.GENERIC_READ, enFILE.OPEN_EXISTING, IntPtr.Zero, enFILE.OPEN_EXISTING, enFILE.FILE_ATTRIBUTE_NORMAL | enFILE.FILE_FLAG_OVERLAPPED, IntPtr.Zero);
                    if (hidHandle == INVALID_HANDLE_VALUE)
                    {
                        CloseHandle(hidHandle);
                        continue;
                    }
                    if (!HidD_GetAttributes(hidHandle, out hidAttributes))
                    {
                        CloseHandle(hidHandle);
                        continue;
                    }

                    // FirstOrDefault returns 0 when the vendor ID is not in
                    // StaticVar.m_VID_Filter, so an unlisted vendor, or a vendor ID of 0, is
                    // dropped.
                    if (StaticVar.m_VID_Filter.FirstOrDefault(x => x == hidAttributes.VendorID) == 0)//zero is NULL
                    {
                        CloseHandle(hidHandle);
                        continue;
                    }

                    GetDeviceCapabilities(hidHandle, ref hidCaps);
                    // Keeps only the vendor-defined collection (usage page 0xFF00, usage 1) whose
                    // input and output reports are both Command.REPORT_LEN bytes; the device's
                    // other collections are skipped.
                    bool HaveFWReport = hidCaps.OutputReportByteLength == Command.REPORT_LEN;
                         HaveFWReport &= hidCaps.InputReportByteLength == Command.REPORT_LEN;
                         HaveFWReport &= hidCaps.Usage == 0x01;
                         HaveFWReport &= hidCaps.UsagePage == 0xFF00;
                    if (!HaveFWReport)
                    {
                        CloseHandle(hidHandle);
                        continue;
                    }

                    USBHID_DATA usbHidData = new USBHID_DATA();
                    usbHidData.UI_Idx = INVALID_VALUE;
                    usbHidData.strDevPath = fullPath;
                    usbHidData.usVID = hidAttributes.VendorID;
                    usbHidData.usPID = hidAttributes.ProductID;
                    // Each device gets its own dictionary built from the template, so adding or
                    // removing entries for one device leaves m_Report_ID and the other devices
                    // unchanged.
                    usbHidData.Dev_Item_Tag = new Dictionary<REPORT_ID, DEV_FEATURE_DESCRIPT>(m_Report_ID);
                    usbHidData.bIsHID_Over_I2C = false;
                    // The product ID sets the type. 0x03 is MassStorage and is never checked for
                    // HID over I2C. 0x06, or any ID whose high byte is 0xFF such as 0xFF12, is
                    // CYVENEX, and any other ID is HID. Every type except MassStorage is tested
                    // for HID over I2C: first by the path containing ILTK0001, then by the
                    // hardware-ID search.
                    switch (hidAttributes.ProductID)
                    {
                        case 0x03:  
                            usbHidData.stuDeviceType = DEV_INTERFACE_TYPE.MassStorage; 
                            break;
                        case 0x06:  
                            usbHidData.stuDeviceType = DEV_INTERFACE_TYPE.CYVENEX; 
                            usbHidData.bIsHID_Over_I2C = fullPath.ToUpper().Contains("ILTK0001") || Win10_Judge_HIDoverI2C_Dev(fullPath);
                            break; //改以 DevicePath 來判斷 HID_over_I2C
                        default:
                            if ((hidAttributes.ProductID & 0xFF00) == 0xFF00) 
                                usbHidData.stuDeviceType = DEV_INTERFACE_TYPE.CYVENEX;
                            else
                                usbHidData.stuDeviceType = DEV_INTERFACE_TYPE.HID;
                            usbHidData.bIsHID_Over_I2C = fullPath.ToUpper().Contains("ILTK0001") || Win10_Judge_HIDoverI2C_Dev(fullPath);
                            break;
                    }
                    usbHidData.NowDevStatus = DevStatus.Working;
                    // A setting of exactly "True" marks every kept device as HID over I2C, which
                    // also skips the port-chain check below.
                    if (StaticVar.Manual_Assignment_HidOverI2c == "True")
                    {
                        usbHidData.bIsHID_Over_I2C = true;
                    }

                    if (!usbHidData.bIsHID_Over_I2C)//不是 Touch-HID_over_I2C 才做此比對
                    {
                        // The second-to-last '#' segment of the path, upper-cased, is the search
                        // key; for a path shaped a#b#c#d the key is "C".
                        string[] tmpArr = fullPath.Split('#');
                        string KeyWord = tmpArr[(tmpArr.Length - 2)].ToUpper();

                        // There is no break, so when several bindings contain the key, the last
                        // one in the list sets Port_Info.
                        foreach (Device_Port_Binding DeviceBinding_Item in USB_Port.m_DeviceBinding_List)
                        {
                            List<string> DevPath_List = DeviceBinding_Item.lsDevice_Path;

                            if (DevPath_List.FindAll(x => x.Contains(KeyWord)).Count > 0)
                            {
                                usbHidData.Port_Info = new Device_Port_Binding(DeviceBinding_Item.Port_Chain, DeviceBinding_Item.Port_ID, string.Empty, new List<string>());
                            }
                        }

                        // A non-I2C device with no bound port chain is not recorded, since the
                        // sync routines find slots by port chain.
                        if (string.IsNullOrEmpty(usbHidData.Port_Info.Port_Chain))
                        {
                            CloseHandle(hidHandle);
                            continue;
                        }
                    }


                    m_New_USBDevInfo.Add(usbHidData);
                    CloseHandle(hidHandle);
                }
            }

            SetupDiDestroyDeviceInfoList(hidInfoSet);
            ReadPortOver = true;
        }

        /// <summary>
        /// Checks whether the HID class device at DeviceIndex is an ACPI HID-over-I2C device whose
        /// hardware ID matches dev_path_str. It returns _CID_IDMatch on a match and
        /// _CID_VenNumberInvalid when the IDs do not fit. It returns IndexOutOfBoundary once the
        /// index passes the last device, which ends the loop in Win10_Judge_HIDoverI2C_Dev.
        /// </summary>
        public static ErrMsg.HID_ErrCodes Find_HidOverI2C_Dev(int DeviceIndex, string dev_path_str)
        {
            uint requiredLen = 0;

            Guid[] guids = new Guid[1];
            string ClsName = "HIDClass";
            // The first call, with a zero-length buffer, asks how many class GUIDs are named
            // HIDClass; if it fails for lack of room, the array is resized to that count and the
            // call is repeated.
            bool ret = DefineFunc.SetupDiClassGuidsFromName(ClsName, ref guids[0], requiredLen, out requiredLen);
            if (requiredLen == 0)
            {
                return ErrMsg.HID_ErrCodes.InternalError_IINVALID_VALUE;
            }
            if (!ret)
            {
                guids = new Guid[requiredLen];
                ret = DefineFunc.SetupDiClassGuidsFromName(ClsName, ref guids[0], requiredLen, out requiredLen);
                if (!ret || requiredLen == 0)
                {
                    return ErrMsg.HID_ErrCodes.InternalError_IINVALID_VALUE;
                }
            }
            
            // Lists present devices of the first returned class without the interface flag, so
            // DeviceIndex counts devices, not interfaces.
            IntPtr device_info_handle = DefineFunc.SetupDiGetClassDevs(ref guids[0], 0, IntPtr.Zero, DIGCF.DIGCF_PRESENT);
            if (device_info_handle == INVALID_HANDLE_VALUE)
            {
                return ErrMsg.HID_ErrCodes._CID_NumberInvalid;
            }
            
            SP_DEVINFO_DATA_2 deviceInfoData = new SP_DEVINFO_DATA_2();
            // SP_DEVINFO_DATA size for the current process: 32 bytes with 8-byte pointers, 28 with
            // 4-byte pointers. SetupAPI checks cbSize against the structure size.
            deviceInfoData.cbSize = (IntPtr.Size == 8) ? 32 : 28;
            deviceInfoData.DevInst = 0;
            deviceInfoData.ClassGuid = Guid.Empty;
            deviceInfoData.Reserved = 0;
            // This call fails once DeviceIndex passes the last listed device; the list is freed
            // before IndexOutOfBoundary is returned.
            ret = DefineFunc.SetupDiEnumDeviceInfo(device_info_handle, DeviceIndex, deviceInfoData);
            if (!ret)
            {
                SetupDiDestroyDeviceInfoList(device_info_handle);
                return ErrMsg.HID_ErrCodes.IndexOutOfBoundary;
            }
            // The info set is destroyed on every return from here on.
            try
            {
                //query device hardware id first
                StringBuilder lpBuffer = new StringBuilder(@"");
                lpBuffer.Capacity = 1000; //SetupDiGetDeviceRegistryProperty required large enough to get all info
                //get compatible ID , hardware ID
                if (DefineFunc.SetupDiGetDeviceRegistryPropertyA(device_info_handle, deviceInfoData, (uint)DefineFunc.DevicePropertyKey.SPDRP_COMPATIBLEIDS, 0, lpBuffer, 1000, IntPtr.Zero))
                {
                    //Check its cpatible ID
                    if (StaticVar.Manual_Assignment_HidOverI2c != "False")
                    {
                        StaticVar.LogWrite("[HID over I2C]  CID = {0}\r\n", lpBuffer.ToString());
                    }
                    // The compatible IDs must contain the PNP0C50 name or the text ACPI; otherwise
                    // the device is not treated as HID over I2C.
                    if (!lpBuffer.ToString().Contains(DefineFunc.CompatibleID.PNP0C50.ToString()) && !lpBuffer.ToString().Contains("ACPI"))
                    {
                        return ErrMsg.HID_ErrCodes._CID_VenNumberInvalid;
                    }
                    // Check Hardware ID
                    StringBuilder HWIDbuff = new StringBuilder(@"");
                                  HWIDbuff.Capacity = 1000;
                    if (DefineFunc.SetupDiGetDeviceRegistryPropertyA(device_info_handle, deviceInfoData, (uint)DefineFunc.DevicePropertyKey.SPDRP_HARDWAREID, 0, HWIDbuff, 1000, IntPtr.Zero))
                    {
                        if (StaticVar.Manual_Assignment_HidOverI2c != "False")
                        {
                            StaticVar.LogWrite("[HID over I2C]  HWID = {0}\r\n", HWIDbuff.ToString());
                        }
                        // Takes the vendor part between ACPI\VEN_ and &DEV_; for a hardware ID
                        // ACPI\VEN_ABCD&DEV_1234 it yields ABCD.
                        System.Text.RegularExpressions.Match regMatch = System.Text.RegularExpressions.Regex.Match(HWIDbuff.ToString(), @"(?<=ACPI\\VEN_)(\w*)(?=&DEV_)");
                        string HWID_Ven_str =  regMatch.Groups[0].ToString();
                        if (StaticVar.Manual_Assignment_HidOverI2c != "False")
                        {
                            StaticVar.LogWrite("[HID over I2C]  HWID_1st = {0}\r\n", HWID_Ven_str);
                        }
                        if (HWID_Ven_str == "")
                        {
                            return ErrMsg.HID_ErrCodes._CID_VenNumberInvalid;
                        }
                        else
                        {
                            // The device part is the run of word characters after DEV_, which is
                            // 1234 in that example; the two parts are joined in lower case as
                            // abcd1234 and compared with the token from the device path.
                            regMatch = System.Text.RegularExpressions.Regex.Match(HWIDbuff.ToString(), @"(?<=DEV_)(\w*)");
                            string HWID_Dev_str = regMatch.Groups[0].ToString();

                            if (StaticVar.Manual_Assignment_HidOverI2c != "False")
                            {
                                StaticVar.LogWrite("[HID over I2C]  HWID_2nd = {0}\r\n", HWID_Dev_str);
                            }
                            if (HWID_Dev_str == "")
                            {
                                return ErrMsg.HID_ErrCodes._CID_VenNumberInvalid;
                            }
                            else
                            {
                                string strTmp = string.Format("{0}{1}", HWID_Ven_str.ToLower(), HWID_Dev_str.ToLower());
                                if (StaticVar.Manual_Assignment_HidOverI2c != "False")
                                {
                                    StaticVar.LogWrite("[HID over I2C]  HWID_1st+2nd = {0} path_str = {1}\r\n", strTmp, dev_path_str);
                                }
                                if (strTmp == dev_path_str)
                                {
                                    return ErrMsg.HID_ErrCodes._CID_IDMatch;
                                }
                                else
                                {
                                    // Failing that, a manual setting equal to the whole
                                    // hardware-ID string also counts as a match.
                                    if (StaticVar.Manual_Assignment_HidOverI2c == HWIDbuff.ToString())
                                    {
                                        return ErrMsg.HID_ErrCodes._CID_IDMatch;
                                    }
                                    else
                                    {
                                        return ErrMsg.HID_ErrCodes._CID_VenNumberInvalid;//遞迴比到最後仍沒有相符者，表示不是 HID_over_I2C device，繼續下一個比對
                                    }
                                }
                            }
                        }
                    }
                    //end of Check its cpatible ID
                }

                // Reached when either registry property cannot be read.
                return 0;
            }
            finally
            {
                SetupDiDestroyDeviceInfoList(device_info_handle);
            }
        }
        /// <summary>
        /// Decides whether a device path belongs to a HID-over-I2C device. A token is taken from
        /// the path in up to three tries: the word characters after "\hid#" up to '&amp;', then up
        /// to '#', then 8 characters after the first '#' of a span between '#' signs. Example: a
        /// path beginning \\?\hid#abcd1234&amp;col01# yields abcd1234. The lookbehind is
        /// case-sensitive, so "hid#" must be lower case in the path.
        /// </summary>
        public static bool Win10_Judge_HIDoverI2C_Dev(string strDevicePath)
        {
            // Logging here and in Find_HidOverI2C_Dev happens whenever the manual setting is
            // anything other than "False".
            if (StaticVar.Manual_Assignment_HidOverI2c != "False")
            {
                StaticVar.LogWrite("\r\n[HID over I2C]  DevicePath={0}\r\n", strDevicePath);
            }
            System.Text.RegularExpressions.Match regMatch = System.Text.RegularExpressions.Regex.Match(strDevicePath, @"(?<=\\?\\hid#)(\w*)(?=&)");
            string HWID_Str = regMatch.Groups[0].ToString();
            if (HWID_Str == "")
            {
                regMatch = System.Text.RegularExpressions.Regex.Match(strDevicePath, @"(?<=\\?\\hid#)(\w*)(?=#)");
                HWID_Str = regMatch.Groups[0].ToString();
                if (HWID_Str == "")
                {
                    regMatch = System.Text.RegularExpressions.Regex.Match(strDevicePath, @"\b#\S*#\b");
                    HWID_Str = regMatch.Groups[0].ToString();
                    // This keeps the 8 characters that follow the leading '#' of the matched span; a
                    // shorter span gives no token.
                    HWID_Str = (HWID_Str.Trim().Length > 8) ? HWID_Str.Trim().Substring(1, 8) : "";
                }

                if (HWID_Str == "")
                {
                    return false;
                }
            }
            int DeviceIndex = 0;
            ErrorMessage.ErrMsg.HID_ErrCodes eResult;
            do
            {
                // DeviceIndex is post-incremented, so each pass checks the next HID class device.
                // The loop stops only on a match or on IndexOutOfBoundary.
                eResult = Find_HidOverI2C_Dev( DeviceIndex++, HWID_Str);
                if (eResult == ErrorMessage.ErrMsg.HID_ErrCodes._CID_IDMatch)
                {
                    return true;
                }
            } while (eResult != ErrorMessage.ErrMsg.HID_ErrCodes.IndexOutOfBoundary);   //check Hardware ID vender and device id.
            return false;
        }

        /// <summary>
        /// Reads the HID capabilities through the device's preparsed data. The data is freed once
        /// HidP_GetCaps has filled Capabilities, so it does not outlive the call.
        /// </summary>
        public static void GetDeviceCapabilities(IntPtr DeviceHandle, ref HidCaps Capabilities)
        {
            IntPtr lpData = IntPtr.Zero;
            HidD_GetPreparsedData( DeviceHandle, ref lpData);
            HidP_GetCaps( lpData, out Capabilities ) ;
            HidD_FreePreparsedData(lpData);
        }

        /// <summary>
        /// 模式切換：只需要補充資訊
        /// </summary>
        /// <returns></returns>
        private static bool HID_SwitchMode_Add() // HID, Main, Boot loader 模式切換
        {
            // Used while a device restarts in another mode. For each new device on the same port
            // chain as the first Busying slot, the first slot found marked Busying is overwritten
            // and keeps the busy device's UI_Idx. Returns true if any slot was overwritten.
            bool result = false;

            USBHID_DATA NowExecuteDev = StaticVar.lsMain_USBDevInfo.FirstOrDefault(x => x.NowDevStatus == DevStatus.Busying); //取得正在進行更新的裝置
            foreach (var NewDetectedDev in m_New_USBDevInfo)
            {
                for (int i = 0; i < StaticVar.lsMain_USBDevInfo.Length; ++i)
                {
                    if (StaticVar.lsMain_USBDevInfo[i].NowDevStatus == DevStatus.Busying)
                    {
                        // The chain is compared with the busy device found above, not with slot i.
                        if (NewDetectedDev.Port_Info.Port_Chain == NowExecuteDev.Port_Info.Port_Chain)
                        {
                            StaticVar.lsMain_USBDevInfo[i] = NewDetectedDev;
                            StaticVar.lsMain_USBDevInfo[i].UI_Idx = NowExecuteDev.UI_Idx;

                            result = true;
                            break;
                        }
                    }
                }//end of for (int i=0...
            }
            return result;
        }

        private static bool HID_SwitchMode_Remove() //HID, Main, Boot loader 模式切換
        {
            // For each Busying slot, the first slot with the same port chain is blanked to a
            // placeholder. It keeps status, port chain, UI_Idx, the I2C flag and the vendor ID,
            // and clears path, tags and type. The empty path drops it from JudgeEnumDeviceResult's
            // table list, and the null Dev_Item_Tag lets AddDev refill it when a device returns on
            // that chain.
            List<USBHID_DATA> NotExistedList = (from x in StaticVar.lsMain_USBDevInfo where x.NowDevStatus == DevStatus.Busying  select x).ToList();
            bool result = false;

            foreach (var NotExistedItem in NotExistedList)
            {
                int result_index = StaticVar.lsMain_USBDevInfo.ToList().FindIndex(x => x.Port_Info.Port_Chain == NotExistedItem.Port_Info.Port_Chain);
                if (result_index != INVALID_VALUE)
                {
                    StaticVar.lsMain_USBDevInfo[result_index] = new USBHID_DATA { NowDevStatus = NotExistedItem.NowDevStatus, Port_Info = { Port_Chain = NotExistedItem.Port_Info.Port_Chain }, UI_Idx = NotExistedItem.UI_Idx, bIsHID_Over_I2C = NotExistedItem.bIsHID_Over_I2C , usVID = NotExistedItem.usVID , strDevPath = string.Empty , Dev_Item_Tag = null , stuDeviceType = 0 };
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Places each newly found device into the main table by port chain. Returns true if any
        /// device was placed or refilled. A device whose slot still has tags, or that finds no free
        /// slot, leaves the result unchanged.
        /// </summary>
        private static bool AddDev() // 偵測到裝置，重新填寫資訊
        {
            bool result = false;

            foreach (var NewDetectedDev in m_New_USBDevInfo)
            {
                int result_index = StaticVar.lsMain_USBDevInfo.ToList().FindIndex(x => x.Port_Info.Port_Chain == NewDetectedDev.Port_Info.Port_Chain); //利用 Port[x] 方式識別裝置

                // For a new chain, the device takes the first slot whose UI_Idx is -1 and the next
                // UI position. Example: slots with UI_Idx 0, 1 and -1 put it in the third slot. It
                // still carries -1 from the scan, so the maximum is 1 and it gets 2. In an
                // all-empty table the maximum is -1 and the first device gets 0.
                if (result_index == INVALID_VALUE) // 原始記錄中查無資料，需要去檢視可以放在哪些欄位
                {
                    int SlotNum = StaticVar.lsMain_USBDevInfo.ToList().FindIndex(x => x.UI_Idx == INVALID_VALUE); //找出空的欄位
                    if (SlotNum == INVALID_VALUE) // 沒有空的欄位
                        continue;
                    StaticVar.lsMain_USBDevInfo[SlotNum] = NewDetectedDev;
                    int nMAX_UI_Idx = StaticVar.lsMain_USBDevInfo.ToList().Max(x => x.UI_Idx);
                    StaticVar.lsMain_USBDevInfo[SlotNum].UI_Idx = nMAX_UI_Idx + 1; //將裝置存入 UI 陣列
                    StaticVar.lsMain_USBDevInfo[SlotNum].IsFirstPlug = enFirstPlug.FirstPlug;
                }
                else
                {
                    StaticVar.lsMain_USBDevInfo[result_index].IsFirstPlug = enFirstPlug.Already_Plug;

                    // A slot that still has tags keeps its record. Only a slot with null tags is
                    // overwritten, and it keeps its UI position.
                    if (StaticVar.lsMain_USBDevInfo[result_index].Dev_Item_Tag != null)
                    {
                        continue;
                    }

                    //有可能為 MCU 情況，此狀況需要補充而非重寫記錄
                    int UI_Idx_BackupValue = StaticVar.lsMain_USBDevInfo[result_index].UI_Idx; // 保留 UI 顯示順序
                    StaticVar.lsMain_USBDevInfo[result_index] = NewDetectedDev;                //寫入裝置
                    StaticVar.lsMain_USBDevInfo[result_index].UI_Idx = UI_Idx_BackupValue;     // 還原 UI 顯示順序
                }

                result = true;
            }

            return result;
        }

        /// <summary>
        /// Clears the slots of devices missing from the latest scan; always returns true.
        /// </summary>
        private static bool RemoveDev() // 偵測到裝置，重新填寫資訊
        {
            bool result = false;
            List<string> oldMainItem = (from x in StaticVar.lsMain_USBDevInfo.ToList() where !string.IsNullOrEmpty(x.strDevPath) select x.strDevPath).ToList();
            List<USBHID_DATA> NotExistedList = new List<USBHID_DATA>();
            List<string> newMainItem = (from x in m_New_USBDevInfo           select x.strDevPath).ToList(); // widows10 OS : HID_OVER device & InteralID of TS1 & TS2 are equal 
            // An empty scan blanks every slot and drops UI positions and port chains, unless the
            // current tool is Scan_I2C_HID_BL; in that case the path comparison below runs
            // instead.
            if (newMainItem.Count == 0 && StaticVar.NowExecuteTool != enToolName.Scan_I2C_HID_BL) //Cater scenario of scan feature in I2C HID device
            {
                NotExistedList.AddRange(StaticVar.lsMain_USBDevInfo);

                int idx = 0;
                foreach (var item in NotExistedList)
                {
                    StaticVar.lsMain_USBDevInfo[idx++] = new USBHID_DATA { NowDevStatus = DevStatus.Unknown, UI_Idx = INVALID_VALUE, Port_Info = { Port_Chain = string.Empty } };
                }
                result = true;
                return result;
            }

            //移除 HID_over_I2C 裝置
            IEnumerable<string> result_list = oldMainItem.Except(newMainItem);
            foreach (string Item in result_list)
            {
                NotExistedList.Add(StaticVar.lsMain_USBDevInfo.ToList().Find(x => x.strDevPath == Item));
            }

            //處理 MCU 裝置
            foreach (var NotExistedItem in NotExistedList)
            {
                int result_index = StaticVar.lsMain_USBDevInfo.ToList().FindIndex(x => x.Port_Info.Port_Chain == NotExistedItem.Port_Info.Port_Chain);//利用 Port[x] 方式識別裝置
                if (result_index != INVALID_VALUE)
                {
                    // The placeholder keeps UI_Idx and Port_Info, so AddDev's free-slot search
                    // passes over it and a device returning on the same chain is matched to this
                    // slot.
                    StaticVar.lsMain_USBDevInfo[result_index] = new USBHID_DATA { NowDevStatus = DevStatus.Unknown, UI_Idx = NotExistedItem.UI_Idx, IsFirstPlug = enFirstPlug.Already_Plug, Port_Info = NotExistedItem.Port_Info };
                }
            }
            result = true;

            return result;
        }
        #endregion
        /// <summary>
        /// Runs the update routine named by _DevStatus on StaticVar.lsMain_USBDevInfo; any status
        /// other than the four handled ones changes nothing and returns false.
        /// </summary>
        public static bool SyncMaiDevInfoBuff(DevSyncStatus _DevStatus) //此方式為把變數寫入參考方式； C 語言中需由指標搭配 struct 達成
        {
            bool result = false;
            switch (_DevStatus)
            {
                case DevSyncStatus.AddDev:
                    result = AddDev();
                    break;
                case DevSyncStatus.RemoveDev:
                    result = RemoveDev();
                    break;
                case DevSyncStatus.HID_SwitchMode_Add:
                    result = HID_SwitchMode_Add();
                    break;
                case DevSyncStatus.HID_SwitchMode_Remove:
                    result = HID_SwitchMode_Remove();
                    break;
            }
            return result;
        }
    }
}
