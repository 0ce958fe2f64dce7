namespace CommonExt
{
    /// <summary>
    /// 裝置狀態
    /// </summary>
    public enum DevStatus
    {
        Unknown = 0,
        Working,
        /// <summary>
        /// 正在更新 (模式切換中)
        /// </summary>
        Busying,
    }
}
