using System.Collections.Generic;

namespace CommonExt
{
    /// <summary>
    /// 一個 USB HID 裝置的資訊 (StaticVar.lsMain_USBDevInfo 的一格)
    /// </summary>
    public struct USBHID_DATA
    {
        /// <summary>
        /// UI 顯示順序，-1 為空的欄位
        /// </summary>
        public int UI_Idx;
        public string strDevPath;
        public ushort usVID;
        public ushort usPID;
        /// <summary>
        /// 裝置的 report 表
        /// </summary>
        public Dictionary<REPORT_ID, DEV_FEATURE_DESCRIPT> Dev_Item_Tag;
        public bool bIsHID_Over_I2C;
        public DEV_INTERFACE_TYPE stuDeviceType;
        public DevStatus NowDevStatus;
        /// <summary>
        /// 裝置所在的 USB port
        /// </summary>
        public Device_Port_Binding Port_Info;
        public enFirstPlug IsFirstPlug;
    }
}
