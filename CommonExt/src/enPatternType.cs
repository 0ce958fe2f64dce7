/*
 * Colour shown during the short test, kept in shortPatternType.
 */
namespace CommonExt
{
    /// <summary>
    /// 短路測試時顯示的畫面
    /// </summary>
    public enum enPatternType
    {
        White,
        Black,
        Red,
        Green,
        Blue,
    }
}
