namespace CommonExt
{
    /// <summary>
    /// V3 世代的 IC (其餘為 V6)
    /// </summary>
    public enum V3_MCU
    {
        TC2302,
        TC2303,
        TC2312,
    }
}
