/*
 * Progress items valued 0 (ShortTest) through 14 (SelfShortTest) in declared order, so reordering
 * them changes their numbers.
 */
namespace CommonExt
{
    /// <summary>
    /// 測試引擎回報進度的項目
    /// </summary>
    public enum ParsingReportSpecItemIndex
    {
        ShortTest,
        VWMApa,
        MicroShort,
        EyeTest,
        OpenTest,
        RawDataTest,
        SpecACTest,
        SpecRcTest,
        FWFixedTest,
        UniformityTest,
        MicroOpenTest,
        P2pTest,
        WVMTest,
        MpPowerResult,
        SelfShortTest,
    }
}
