using System.Drawing;
using ThirdPartyTools;

namespace CommonExt
{
    /// <summary>
    /// DPS 檔的一個點 (PanelTestTool.GenDPSFIle)
    /// </summary>
    public class DataFormat
    {
        /// <summary>
        /// panel 上的位置
        /// </summary>
        public PointD location;
        /// <summary>
        /// 機台的行列
        /// </summary>
        public Point Machinelocation;
        public int pointType;
        public int iMaxX;
        public int iMaxY;
    }
}
