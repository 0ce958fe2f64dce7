namespace ThirdPartyTools
{
    /// <summary>
    /// 等待條件，回傳 true 代表完成 (DynamicTool.WaitUntilFinish 使用)
    /// </summary>
    public delegate bool CALLBACK();
}
