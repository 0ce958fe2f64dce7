namespace FuncMethodCmd
{
    /// <summary>
    /// 更新訊息框 (TuningTool.eventFunc_UpdateRichTextBox)
    /// </summary>
    public delegate void DelFunc_UpdateRichTextBox();
}
