/*
 * V6 short-test report rows, with a resistance row for each axis.
 */
namespace CommonExt
{
    /// <summary>
    /// V6 短路測試報表的列，含電阻值
    /// </summary>
    public enum V6_ShortTestRowHeader_Res
    {
        X_Channel,
        X_SLK,
        X_Resistance,
        Y_Channel,
        Y_SLK,
        Y_Resistance,
    }
}
