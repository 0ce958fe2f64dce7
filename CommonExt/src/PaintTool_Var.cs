using System;
using System.Collections.Generic;
using System.Drawing;

namespace CommonExt
{
    /// <summary>
    /// 畫線工具變數
    /// </summary>
    public class PaintTool_Var
    {
        /// <summary>
        /// 面板大小
        /// </summary>
        public Size PanelSize;
        public enPaintTestPattern g_NowTestPattern;
        /// <summary>
        /// pattern 的逾時 (秒)
        /// </summary>
        public int inTimeOut;
        public bool bClickResultButton;
        /// <summary>
        /// 每個手指的畫筆與顏色，各一格對應 _BasicColor_
        /// </summary>
        public IntPtr[] _ColorPen;
        public Color[] inFingerColorRBG;
        public Color[] coFingerColor;
        public List<Color> _BasicColor_ = new List<Color> { Color.Red, Color.Blue, Color.Green, Color.Orange, Color.Purple, Color.Brown, Color.Magenta, Color.Cyan };

        /// <summary>
        /// 筆的狀態 (CdcTestSettings.i_waittype)
        /// </summary>
        public enum enum_Pen_Status
        {
        }
    }
}
