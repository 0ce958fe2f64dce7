/*
 * Message codes written to the log. They start at 0x0400 + 1 = 1025 and rise by one, so LineTest
 * is 1026 and MSG_Update_ProgressBarStep is 1034.
 */
namespace CommonExt
{
    /// <summary>
    /// 送往主視窗的訊息 (這個程式沒有主視窗：寫入 Log，見 Var_Multi_T.MultiDev_SendMSG)
    /// </summary>
    public enum enWM_MSG
    {
        WM_SENDERR_TUNING = 0x0400 + 1,
        LineTest,
        LineTestFinished,
        LogWrite_SensorTest_Status,
        MSG_Pattern,
        MSG_Eye,
        MSG_WELVINO_CheckResultInit,
        MSG_General,
        MSG_UpdateSta,
        MSG_Update_ProgressBarStep,
    }
}
