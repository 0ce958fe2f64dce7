/*
 * Ways the device table is synced; values 0 to 3 in order.
 */
namespace CyveNex
{
    /// <summary>
    /// 裝置表的同步方式 (Static_HID.SyncMaiDevInfoBuff)
    /// </summary>
    public enum DevSyncStatus
    {
        AddDev = 0,
        RemoveDev,
        HID_SwitchMode_Add,
        HID_SwitchMode_Remove,
    }
}
