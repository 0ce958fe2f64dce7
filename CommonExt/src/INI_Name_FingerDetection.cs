/*
 * Each Description text is the member's own name, " = " and its default, such as FingerSize = 5 or
 * PenColor = Blue.
 */
using System.ComponentModel;

namespace CommonExt
{
    /// <summary>
    /// [FingerDetection] 的參數與預設值 (名稱 = 值)
    /// </summary>
    public enum INI_Name_FingerDetection
    {
        [Description("ClickCount = 1")]
        ClickCount,
        [Description("FingerSize = 5")]
        FingerSize,
        [Description("PenColor = Blue")]
        PenColor,
        [Description("BackColor = White")]
        BackColor,
        [Description("DetectRange = 10")]
        DetectRange,
    }
}
