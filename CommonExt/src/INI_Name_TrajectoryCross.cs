/*
 * Each Description pairs the member name with its default; the two flags default to the Boolean
 * texts False and True, LineWidth to 10, Tolerance to 5, and the colors to names.
 */
using System.ComponentModel;

namespace CommonExt
{
    /// <summary>
    /// [TrajectoryCross] 的參數與預設值 (名稱 = 值)
    /// </summary>
    public enum INI_Name_TrajectoryCross
    {
        [Description("ClickCount = 1")]
        ClickCount,
        [Description("IsOnlyDetectISPGroup = False")]
        IsOnlyDetectISPGroup,
        [Description("IsCheckSequence = True")]
        IsCheckSequence,
        [Description("LineWidth = 10")]
        LineWidth,
        [Description("Tolerance = 5")]
        Tolerance,
        [Description("BackColor = White")]
        BackColor,
        [Description("LineColor = Black")]
        LineColor,
        [Description("PassColor = Green")]
        PassColor,
        [Description("FailColor = Red")]
        FailColor,
    }
}
