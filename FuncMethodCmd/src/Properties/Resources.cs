/*
 * Exposes four illustration bitmaps for the report. Each property reads an embedded PNG named
 * FuncMethodCmd.Properties.<name>.png.
 */
using System.Drawing;

namespace FuncMethodCmd.Properties
{
    /// <summary>
    /// 報表中測試方法的示意圖 (FuncMethodCmd/Resources)
    /// </summary>
    public static class Resources
    {
        public static Bitmap Line { get { return Load("Line"); } }
        public static Bitmap Dot { get { return Load("Dot"); } }
        public static Bitmap ContinuouslyDrawing { get { return Load("ContinuouslyDrawing"); } }
        public static Bitmap Circle { get { return Load("Circle"); } }

        static Bitmap Load(string strName)
        {
            // A new Bitmap is built from the manifest stream on every property read. A name with
            // no matching resource gives a null stream, and the Bitmap construction then fails.
            return new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream("FuncMethodCmd.Properties." + strName + ".png"));
        }
    }
}
