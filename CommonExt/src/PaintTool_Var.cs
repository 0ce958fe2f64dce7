namespace CommonExt
{
    /// <summary>
    /// 畫線工具變數
    /// </summary>
    public class PaintTool_Var
    {
        /// <summary>
        /// 筆的狀態 (CdcTestSettings.i_waittype)
        /// </summary>
        public enum enum_Pen_Status
        {
        }
    }
}
