/*
 * Visibility choices for a spec; values 0 to 4 in order.
 */
namespace CommonExt
{
    /// <summary>
    /// 規格的可見度
    /// </summary>
    public enum enSPECVisible
    {
        Show,
        Hide,
        Visible,
        Necessary,
        ReportOnly,
    }
}
