/*
 * Bundles the per-device state objects; each of the nine fields is initialised with new, so every
 * instance starts with its own objects and none of them null.
 */
namespace CommonExt
{
    /// <summary>
    /// 每個裝置各自的變數
    /// </summary>
    public class NotStaticVar
    {
        public Var_Multi_T Var_Multi = new Var_Multi_T();
        public TuningVariable TuningVar = new TuningVariable();
        public PanelTestTool_Var PanelTestTool_Var = new PanelTestTool_Var();
        public VarPanelTest_Multi_T VarPanelTest_Multi = new VarPanelTest_Multi_T();
        public PaintTool_Var PaintTool_Var = new PaintTool_Var();
        public VarSenTest_Multi_T VarSenTest_Multi = new VarSenTest_Multi_T();
        public VarPaint_Multi_T VarPaint_Multi = new VarPaint_Multi_T();
        public VarUpgrade_Multi_T VarUpgrade_Multi = new VarUpgrade_Multi_T();
        public FW_Upgrade_DevStatus_T FW_Upgrade_DevStatus = new FW_Upgrade_DevStatus_T();
    }
}
