/*
 * Judgement methods valued 0 (GoldenSample) to 6 (MF_Report_Points), in declared order.
 */
namespace CommonExt
{
    /// <summary>
    /// 判定方式 (Setting_Format.iJudgementSelectedIndex)
    /// </summary>
    public enum Judgemant_Criteria
    {
        GoldenSample = 0,
        SpecValue,
        GoldenSampleAVG,
        Array,
        LSM,
        TLS,
        MF_Report_Points,
    }
}
