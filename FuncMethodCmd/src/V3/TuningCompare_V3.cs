using FuncMethodCmd.CommandFlow;

namespace FuncMethodCmd.V3
{
    /// <summary>
    /// V3 世代 IC 的 tpl 處理
    /// </summary>
    public class TuningCompare_V3 : TuningCompareTool
    {
        public TuningCompare_V3(FlowClass _FlowClass) : base(_FlowClass)
        {
        }
    }
}
