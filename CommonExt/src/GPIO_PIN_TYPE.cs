namespace CommonExt
{
    /// <summary>
    /// bridge 的 INT 腳位狀態
    /// </summary>
    public enum GPIO_PIN_TYPE
    {
        DEFAULT,
    }
}
