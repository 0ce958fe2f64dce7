/*
 * Each Description pairs the member name with its default; RectWidth = 30 and RectTolerance = 10
 * are integers, ShowGrid = True is Boolean text, and the five colors are names.
 */
using System.ComponentModel;

namespace CommonExt
{
    /// <summary>
    /// [PaintRectangle] 的參數與預設值 (名稱 = 值)
    /// </summary>
    public enum INI_Name_PaintRectangle
    {
        [Description("ClickCount = 1")]
        ClickCount,
        [Description("RectWidth = 30")]
        RectWidth,
        [Description("FingerNumber = 1")]
        FingerNumber,
        [Description("RectTolerance = 10")]
        RectTolerance,
        /// <summary>
        /// ShowGrid is the only member here whose default is True or False text.
        /// </summary>
        [Description("ShowGrid = True")]
        ShowGrid,
        [Description("BackColor = White")]
        BackColor,
        [Description("LineColor = Black")]
        LineColor,
        [Description("PassColor = Green")]
        PassColor,
        [Description("FailColor = Red")]
        FailColor,
        [Description("PenColor = Blue")]
        PenColor,
        [Description("ISPGroup = 0")]
        ISPGroup,
        [Description("ColumnRawSelectKey = 10")]
        ColumnRawSelectKey,
    }
}
