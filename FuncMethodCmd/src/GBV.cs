using CommonExt;
using FuncMethodCmd.CommandFlow;

namespace FuncMethodCmd
{
    /// <summary>
    /// 全域變數，與每個裝置的流程、工具
    /// </summary>
    public class GBV : StaticVar
    {
        /// <summary>
        /// 一個裝置的流程與工具
        /// </summary>
        public class Globe_T
        {
            public FlowClass m_Flow;
            /// <summary>
            /// tpl 範本的比對工具，vbDecodePTL 依 IC 換成 V3 或 V6
            /// </summary>
            public TuningCompareTool CompareTool;
            /// <summary>
            /// 裝置
            /// </summary>
            public DeviceMain _DeviceMain = new DeviceMain();
            public PaintTool _PaintTool = new PaintTool();
            public CDCTool _CDCTool_ = new CDCTool();
            public Method_CMD m_Method_CMD = new Method_CMD();

            public Globe_T()
            {
                m_Flow = new FlowClass();
                CompareTool = new TuningCompareTool(m_Flow);
            }
        }

        public Globe_T Globe_Multi = new Globe_T();
    }
}
