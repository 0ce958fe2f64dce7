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
    }
}
