using System.Drawing;
using CommonExt;

namespace FuncMethodCmd
{
    /// <summary>
    /// 畫線測試的畫布 (這個程式沒有視窗：只保留畫布的設定)
    /// </summary>
    public class PaintTool
    {
        /// <summary>
        /// 畫布對應的面板大小
        /// </summary>
        public Size m_PanelSize;

        /// <summary>
        /// 畫布初始化：清除已畫的軌跡
        /// </summary>
        public void Interface_Init_API()
        {
            m_PanelSize = Size.Empty;
            StaticVar.LogWrite("Paint tool: cleared\r\n");
        }

        /// <summary>
        /// 設定畫布的面板大小
        /// </summary>
        /// <param name="panelSize"></param>
        public void Parameter_Init_API(Size panelSize)
        {
            m_PanelSize = panelSize;
        }
    }
}
