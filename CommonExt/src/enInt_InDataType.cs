namespace CommonExt
{
    /// <summary>
    /// 讀取中斷資料的用途
    /// </summary>
    public enum enInt_InDataType
    {
        LineTest,
    }
}
