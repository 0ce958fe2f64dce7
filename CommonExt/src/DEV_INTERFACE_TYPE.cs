/*
 * Lists device interface kinds, with HID as 0 and each later member counting up from it.
 */
namespace CommonExt
{
    /// <summary>
    /// 裝置介面類型
    /// </summary>
    public enum DEV_INTERFACE_TYPE
    {
        HID = 0,
        CYVENEX,
        MassStorage,
        SPI,
    }
}
