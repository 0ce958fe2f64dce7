/*
 * Change seen between two device enumerations; NoDevChange is 0.
 */
namespace CyveNex
{
    /// <summary>
    /// 列舉前後的裝置變化
    /// </summary>
    public enum DevEnumResult
    {
        NoDevChange = 0,
        DevPlugin,
        DevPlugOut,
    }
}
