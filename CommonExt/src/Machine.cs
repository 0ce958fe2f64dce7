/*
 * Drawing machine models valued 0 (AutoLinearitymechine) to 5 (Balance), in declared order.
 */
namespace CommonExt
{
    /// <summary>
    /// 畫線機台 (Setting_Format.iMachineSelectedIndex)
    /// </summary>
    public enum Machine
    {
        AutoLinearitymechine = 0,
        AutoMachineV2Linearity,
        Y1963,
        FirstGen,
        Charlotte,
        Balance,
    }
}
