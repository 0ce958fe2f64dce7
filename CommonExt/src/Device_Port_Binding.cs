using System.Collections.Generic;

namespace CommonExt
{
    /// <summary>
    /// 一個 USB port 與其上的裝置
    /// </summary>
    public struct Device_Port_Binding
    {
        /// <summary>
        /// port 的位置路徑，例如 PCIROOT(0)#PCI(1400)#USBROOT(0)#USB(2)
        /// </summary>
        public string Port_Chain;
        /// <summary>
        /// 位置路徑的最後一段，例如 USB(2)
        /// </summary>
        public string Port_ID;
        /// <summary>
        /// port 上裝置的 instance ID
        /// </summary>
        public List<string> lsDevice_Path;

        public Device_Port_Binding(string port_Chain, string port_ID, string devPath, List<string> lsDevPath)
        {
            Port_Chain = port_Chain;
            Port_ID = port_ID;
            lsDevice_Path = lsDevPath;
            if (!string.IsNullOrEmpty(devPath))
                lsDevice_Path.Add(devPath);
        }
    }
}
