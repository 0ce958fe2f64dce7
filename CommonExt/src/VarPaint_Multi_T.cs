/*
 * Per-device paint-test state: only the object under test.
 */
namespace CommonExt
{
    /// <summary>
    /// 畫線測試每個裝置的變數
    /// </summary>
    public class VarPaint_Multi_T
    {
        public enPaintTestObj NowPaintTestObj;
    }
}
