/*
 * Returns a device interface's path using two SetupDiGetDeviceInterfaceDetail calls: the first
 * only learns the needed size, and the second fills a structure holding at most 256 characters.
 * Failure gives an empty string.
 */
using System;

namespace CyveNex
{
    /// <summary>
    /// 裝置介面的資訊
    /// </summary>
    public static class DeviceInfoClass
    {
        /// <summary>
        /// 取得裝置介面的路徑，失敗回傳空字串
        /// </summary>
        /// <param name="hInfoSet"></param>
        /// <param name="oInterface"></param>
        /// <returns></returns>
        public static string GetDevicePath(IntPtr hInfoSet, ref DeviceInterfaceData oInterface)
        {
            uint nRequiredSize = 0;
            // 第一次呼叫取得所需大小
            Static_HID.SetupDiGetDeviceInterfaceDetail(hInfoSet, ref oInterface, IntPtr.Zero, 0, ref nRequiredSize, IntPtr.Zero);

            DeviceInterfaceDetailData oDetail = new DeviceInterfaceDetailData();
            // Size is the API's fixed header size, which depends on pointer width, not the managed
            // struct's length.
            oDetail.Size = (IntPtr.Size == 8) ? 8 : 5;
            if (Static_HID.SetupDiGetDeviceInterfaceDetail(hInfoSet, ref oInterface, ref oDetail, nRequiredSize, ref nRequiredSize, IntPtr.Zero))
                return oDetail.DevicePath;

            return string.Empty;
        }
    }
}
