namespace CommonExt
{
    /// <summary>
    /// IC 驗證的項目
    /// </summary>
    public enum Testitem_IC_Verify
    {
        Customer,
        Interface,
        PID,
        Channel,
    }
}
