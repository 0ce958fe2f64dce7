/*
 * V3 short-test report rows: channel, SLK, LK and difference, X then Y.
 */
namespace CommonExt
{
    /// <summary>
    /// V3 短路測試報表的列
    /// </summary>
    public enum V3_ShortTestRowHeader
    {
        X_Channel,
        X_SLK,
        X_LK,
        X_Diff,
        Y_Channel,
        Y_SLK,
        Y_LK,
        Y_Diff,
    }
}
