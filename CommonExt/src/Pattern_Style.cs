namespace CommonExt
{
    /// <summary>
    /// Panel test 的 pattern 樣式
    /// </summary>
    public enum Pattern_Style
    {
        Pattern_1 = 0,
        Pattern_2,
        Pattern_3,
        Pattern_4,
        Dot,
        DotStyle,
        SpecialStyle,
        SinglePoint,
        SinglePoint_zigZag,
        CROSS,
        C2CD,
        C2CD_ROW,
        SINGLEPOINT,
        /// <summary>
        /// 點的量測 (jitter、precision)
        /// </summary>
        SMC_10W,
    }
}
