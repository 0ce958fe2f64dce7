namespace CommonExt
{
    /// <summary>
    /// 韌體工具變數
    /// </summary>
    public class MultiFirmwareTool_VAR
    {
        /// <summary>
        /// HEX 檔的內容 (TuningCompareTool.Combine_TuningToHex)
        /// </summary>
        public class HEX_CONTENT
        {
        }
    }
}
