using FuncMethodCmd.CommandFlow;

namespace FuncMethodCmd.V6
{
    /// <summary>
    /// V6 世代 IC 的 tpl 處理
    /// </summary>
    public class TuningCompare_V6 : TuningCompareTool
    {
        public TuningCompare_V6(FlowClass _FlowClass) : base(_FlowClass)
        {
        }
    }
}
