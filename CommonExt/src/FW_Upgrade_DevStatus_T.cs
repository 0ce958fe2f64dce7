/*
 * Holds which program the IC runs during an upgrade; it starts as AP.
 */
namespace CommonExt
{
    /// <summary>
    /// 韌體更新時裝置的狀態
    /// </summary>
    public class FW_Upgrade_DevStatus_T
    {
        public MasterMode_T Master_Mode = MasterMode_T.AP;
    }
}
