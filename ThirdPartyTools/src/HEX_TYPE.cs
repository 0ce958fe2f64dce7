namespace ThirdPartyTools
{
    /// <summary>
    /// 16進制字串的位元組順序
    /// </summary>
    public enum HEX_TYPE
    {
        /// <summary>
        /// The least significant byte comes first.
        /// </summary>
        LITTLE_ENDIAN = 0,
        /// <summary>
        /// The most significant byte comes first.
        /// </summary>
        BIG_ENDIAN = 1,
    }
}
