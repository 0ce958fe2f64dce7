/*
 * Names the test-item actions, valued 0 (Init) through 4 (MultiTest).
 */
namespace CommonExt
{
    /// <summary>
    /// 測試項目的動作
    /// </summary>
    public enum FunType
    {
        Init,
        Execute,
        Excel,
        Save_Report,
        MultiTest,
    }
}
