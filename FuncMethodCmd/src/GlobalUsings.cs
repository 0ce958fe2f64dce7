// The panel-test files name the types of CommonExt.MultiPanelTest_VAR as MultiPanelTest_VAR.X
// while importing only CommonExt.
global using MultiPanelTest_VAR = CommonExt.MultiPanelTest_VAR;
// SensorTestTool.TestItems.cs names these two types of CommonExt.MultiSenTest_VAR unqualified.
global using TestStatus = CommonExt.MultiSenTest_VAR.TestStatus;
global using _SPEC_ = CommonExt.MultiSenTest_VAR._SPEC_;
