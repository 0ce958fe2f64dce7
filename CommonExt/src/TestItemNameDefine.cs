/*
 * Names the sensor-test items. Each member's Description holds a code and a report name separated
 * by a colon. CommonFlow.SensorTest.Report writes element 1 of DescArr(':') in brackets, e.g.
 * "[Power Test],OK".
 */
using System.ComponentModel;

namespace CommonExt
{
    /// <summary>
    /// 感測測試的項目；Description 為 "代號:報表名稱"
    /// </summary>
    public enum TestItemNameDefine
    {
        [Description("LineTest:Line Test")]
        LineTest,
        [Description("LineConditionTest:Line Condition")]
        LineConditionTest,
        [Description("PowerTest:Power Test")]
        PowerTest,
        /// <summary>
        /// Reported when the profile's [TestItem] section enables FW_Verify.
        /// </summary>
        [Description("FW_ICVerify:FW Verify")]
        FW_ICVerify,
        /// <summary>
        /// Reported when the profile enables IC_Verify.
        /// </summary>
        [Description("CID_PID_Verify:IC Verify")]
        CID_PID_Verify,
        [Description("ShortTest:Short Test")]
        ShortTest,
        [Description("FWFixed:FW Fixed")]
        FWFixed,
        /// <summary>
        /// Reported for the profile's Open_Test item.
        /// </summary>
        [Description("IC_Open:Open Test")]
        IC_Open,
        [Description("MicroOpen:Micro Open Test")]
        MicroOpen,
        [Description("Uniformity:Uniformity Test")]
        Uniformity,
        [Description("P2PDelta:P2P Test")]
        P2PDelta,
        /// <summary>
        /// Reported for the profile's PwrTrack_Test item.
        /// </summary>
        [Description("PwrTrackResult:Power Track")]
        PwrTrackResult,
        [Description("SenShortTest:Sensor Short Test")]
        SenShortTest,
        [Description("RawDataTEST:Raw Data Test")]
        RawDataTEST,
        [Description("SPEC:Spec AC Test")]
        SPEC,
        [Description("SPECRC:Spec RC Test")]
        SPECRC,
        [Description("WVM:WVM Test")]
        WVM,
    }
}
