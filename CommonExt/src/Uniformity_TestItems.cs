/*
 * Uniformity-test pages; each member's value is its page's position.
 */
namespace CommonExt
{
    /// <summary>
    /// 均勻性測試的頁面 (數值即頁面順序)
    /// </summary>
    public enum Uniformity_TestItems
    {
        MAX_Index,
        MIN_Index,
        MAX_Index_without_Key,
        MIN_Index_without_Key,
        RX_Diff,
        Win1,
        TX_Diff,
        Win2,
        Max_Min_Pass,
    }
}
