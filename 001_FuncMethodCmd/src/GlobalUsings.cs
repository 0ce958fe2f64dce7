// The panel-test files name the types of CommonExt.MultiPanelTest_VAR as MultiPanelTest_VAR.X
// while importing only CommonExt.
global using MultiPanelTest_VAR = CommonExt.MultiPanelTest_VAR;
