/*
 * Loads each pattern's result into the shared TotalLog, optionally writes raw CSV data per pattern
 * style, then writes a single Xls log; it also holds a line-equation type, a log-kind enum and an
 * image-to-bytes helper.
 */
namespace FuncMethodCmd {
    using CyveNex;
    using System.Windows.Forms;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using Microsoft.Win32;
    using CommonExt;
    using NPOI;
    using NPOI.HSSF.UserModel;
    using NPOI.SS.UserModel;
    using System.Drawing.Imaging;
    using LineG = System.Drawing.Drawing2D.LinearGradientBrush;
    using System.Management;
    public partial class PanelTestTool    
    {
        public void GenAllLog() {
            if (m_Panel_LocalVar.VarPanelTest_Multi.AllPatternTestResultData.Count > 0) {
                foreach (var item in m_Panel_LocalVar.VarPanelTest_Multi.AllPatternTestResultData) {
                    // TotalLog is overwritten on each pass, so WriteLog_Xls runs with the last
                    // entry's value left in it.
                    m_Panel_LocalVar.VarPanelTest_Multi.TotalLog = item.Value; //加載MUK LOG                    
                    if (m_Panel_LocalVar.PanelTestTool_Var.SettingVar.isSaveRawData)
                    { WriteOriginalRawData_Csv(item.Key.PatternFormat.PatternStyle.ToString()); }
                }
                WriteLog_Xls();
            }
        }

        /// <summary>
        /// Line y = k·x + b; with k = 2 and b = 1, x = 3 gives y = 7.
        /// </summary>
        public struct LineEquation {
            public double k;  // slope
            public double b;  //  y-intercept
        }

        private enum emLogType { FullData = 1 , Simple = 2 }; //紀錄LOG 種類

        public static byte[] ImageToByte(Image img) {
            ImageConverter converter = new ImageConverter();
            return (byte[])converter.ConvertTo(img, typeof(byte[]));
        }
    }
}
