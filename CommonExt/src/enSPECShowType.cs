/*
 * How a spec is shown; values follow declaration order, 0 to 3.
 */
namespace CommonExt
{
    /// <summary>
    /// 規格的顯示方式
    /// </summary>
    public enum enSPECShowType
    {
        Text,
        CheckBox,
        Combox,
        OnlyInfo,
    }
}
