/*
 * Each Description text is the member's name and its default; IsOnlyDetectISPGroup defaults to the
 * Boolean text False, and the others to 1 or to color names.
 */
using System.ComponentModel;

namespace CommonExt
{
    /// <summary>
    /// [FreeDrawing] 的參數與預設值 (名稱 = 值)
    /// </summary>
    public enum INI_Name_FreeDrawing
    {
        [Description("ClickCount = 1")]
        ClickCount,
        [Description("PenColor = Blue")]
        PenColor,
        [Description("BackColor = White")]
        BackColor,
        [Description("IsOnlyDetectISPGroup = False")]
        IsOnlyDetectISPGroup,
    }
}
