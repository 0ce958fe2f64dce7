namespace CommonExt
{
    /// <summary>
    /// IC 正在執行的程式
    /// </summary>
    public enum MasterMode_T
    {
        AP = 0,
        BootLoader,
    }
}
