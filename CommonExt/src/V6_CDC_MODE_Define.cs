namespace CommonExt
{
    /// <summary>
    /// V6 CDC 模式定義
    /// </summary>
    public class V6_CDC_MODE_Define
    {
        /// <summary>
        /// 背景/基準測試模式參數 (CdcTestSettings.TestModeParams)
        /// </summary>
        public struct TEST_MODE_BG_BK_Params
        {
        }
    }
}
