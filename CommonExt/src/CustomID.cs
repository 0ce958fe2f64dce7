namespace CommonExt
{
    /// <summary>
    /// 客製化ID
    /// </summary>
    public enum CustomID
    {
        ID_Unknow = 0,
    }
}
