/*
 * Names the setting XML elements, valued 0 (MachineSelectedIndex) to 38 (PassRateByID); most match
 * a Setting_Format field, such as XRes with iXRes or EdgeLimit with dEdgeLimit.
 */
namespace CommonExt
{
    /// <summary>
    /// Setting XML 的元素，依寫入順序
    /// </summary>
    public enum SettingXML
    {
        /// <summary>
        /// Values are consecutive from 0, so inserting a member shifts every later value.
        /// </summary>
        MachineSelectedIndex = 0,
        Columns,
        Rows,
        XRes,
        YRes,
        Width,
        Height,
        BorderWidth,
        BorderHeight,
        Patten_URL,
        EdgeLimit,
        CenterLimit,
        JudgementSelectedIndex,
        IDEALMAPPING,
        LCM_SCALE_X_Default,
        LCM_SCALE_Y_Default,
        LCM_SCALE_X,
        LCM_SCALE_Y,
        LCM_LCD_AA_X,
        LCM_LCD_AA_Y,
        LCM_TP_AA_X,
        LCM_TP_AA_Y,
        OFFSET_X,
        OFFSET_Y,
        HoldingTime,
        SaveRawData,
        isCalculateScale,
        LeftTopX,
        LeftTopY,
        LeftDownX,
        LeftDownY,
        RightTopX,
        RightTopY,
        RightDownX,
        RightDownY,
        CappedPoint,
        StDevP_StartIndex,
        GenBriveriaReport,
        PassRateByID,
    }
}
