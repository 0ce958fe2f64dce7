namespace CyveNex
{
    /// <summary>
    /// HID 類別裝置與其所在的 USB port
    /// </summary>
    public class DevLocationInfo
    {
        /// <summary>
        /// 裝置的 instance ID (大寫)
        /// </summary>
        public string InstanceID;
        /// <summary>
        /// 位置路徑 (port chain)
        /// </summary>
        public string LocationPath;
    }
}
