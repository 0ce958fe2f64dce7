/*
 * Formats a spec value can take; values 0 to 5.
 */
namespace CommonExt
{
    /// <summary>
    /// 規格的格式
    /// </summary>
    public enum enSPECFormat
    {
        Dec,
        Hex,
        Str,
        String,
        Boolean,
        Decima_0_Val,
    }
}
