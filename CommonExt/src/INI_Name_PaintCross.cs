/*
 * Each Description pairs the member name with its default: counts and widths are integers, such as
 * LineWidth = 10, and colors are names, with failures Red and passes Green.
 */
using System.ComponentModel;

namespace CommonExt
{
    /// <summary>
    /// [PaintCross] 的參數與預設值 (名稱 = 值)
    /// </summary>
    public enum INI_Name_PaintCross
    {
        [Description("ClickCount = 1")]
        ClickCount,
        [Description("ISPGroup = 0")]
        ISPGroup,
        [Description("LineWidth = 10")]
        LineWidth,
        [Description("FailColor = Red")]
        FailColor,
        [Description("BackColor = White")]
        BackColor,
        [Description("LineColor = Black")]
        LineColor,
        [Description("PassColor = Green")]
        PassColor,
        [Description("PenColor = Blue")]
        PenColor,
        [Description("ColumnRawSelectKey = 10")]
        ColumnRawSelectKey,
    }
}
