namespace CommonExt
{
    /// <summary>
    /// report 的描述
    /// </summary>
    public struct DEV_FEATURE_DESCRIPT
    {
        /// <summary>
        /// report ID (report 的第一個 byte)
        /// </summary>
        public byte ID;
        /// <summary>
        /// report 長度，含 report ID
        /// </summary>
        public int Length;
    }
}
