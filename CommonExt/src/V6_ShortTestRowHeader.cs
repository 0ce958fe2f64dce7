namespace CommonExt
{
    /// <summary>
    /// V6 短路測試報表的列 (NULL 為空白列)
    /// </summary>
    public enum V6_ShortTestRowHeader
    {
        X_Channel,
        X_SLK,
        NULL_1,
        Y_Channel,
        Y_SLK,
        NULL_2,
    }
}
