namespace CommonExt
{
    /// <summary>
    /// 測試站
    /// </summary>
    public enum SensorTestStation
    {
        Module,
        FPC,
    }
}
