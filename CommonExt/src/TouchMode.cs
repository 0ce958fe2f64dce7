namespace CommonExt
{
    /// <summary>
    /// 觸控模式 (Command.CMD.SetTouchMode)
    /// </summary>
    public enum TouchMode : byte
    {
        /// <summary>
        /// 一般觸控回報
        /// </summary>
        Normal = 0,
        /// <summary>
        /// 除錯資料回報
        /// </summary>
        Debug = 1,
    }
}
