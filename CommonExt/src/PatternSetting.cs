using System.Collections.Generic;
using ThirdPartyTools;

namespace CommonExt
{
    /// <summary>
    /// 一個 pattern 與其控制器座標 (InitialTestCondition 建立，65535 為填充)
    /// </summary>
    public class PatternSetting
    {
        public Pattern_Format PatternFormat = new Pattern_Format();
        public List<PointD> PattenCoordinates_Start = new List<PointD>();
        public List<PointD> PattenCoordinates_End = new List<PointD>();
    }
}
