/*
 * Describes a panel-test pattern: its XML path, each item's number, grid maxima and start and end
 * coordinates, plus continuous-drawing, circle and border flags and the style.
 */
using System.Collections.Generic;

namespace CommonExt
{
    /// <summary>
    /// Panel test 的 pattern：每一項為一條線、一個點或一個圓，座標為格點編號 (或 DPS 的 panel 位置)
    /// </summary>
    public class Pattern_Format
    {
        /// <summary>
        /// XML 檔路徑
        /// </summary>
        public string sURL;
        /// <summary>
        /// All seven lists start empty, not null.
        /// </summary>
        public List<int> iNumber = new List<int>();
        public List<int> iMax_X = new List<int>();
        public List<int> iMax_Y = new List<int>();
        public List<double> StartX = new List<double>();
        public List<double> StartY = new List<double>();
        public List<double> EndX = new List<double>();
        public List<double> EndY = new List<double>();
        public bool isContinuouslyDrawing;
        public bool isDrawingCircle;
        public bool isBorder;
        public Pattern_Style PatternStyle;
    }
}
