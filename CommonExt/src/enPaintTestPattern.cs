/*
 * Patterns the paint test can run, from detection and rectangles through cross lines, trajectories
 * and free drawing to linearity and centre-of-gravity checks. Values follow declaration order,
 * from 0 for DetectFingers_1R_2R up to 30 for XTrajectoryReportRatio, so inserting a member
 * renumbers every one after it.
 */
namespace CommonExt
{
    /// <summary>
    /// 畫線測試的 pattern
    /// </summary>
    public enum enPaintTestPattern
    {
        DetectFingers_1R_2R,
        DetectPens_1R_2R,
        Rectangle_4R_4R,
        Rectangle_1R_None,
        CrossLine_4R_4R,
        CrossLine_1R_None,
        NoDetectObjOnPanel,
        Trajectory1R_1R,
        Trajectory2R_2R,
        Trajectory4R_4R,
        TrajectoryAndTilt2R_2R,
        Rectangle3R_3R,
        Rectangle1R_None_3R,
        CrossLine3R_3R,
        CrossLine_1R_None_3R,
        LinearityTest,
        RectanglePhysical,
        RectangleReportRatio,
        RectangleGapPhysical,
        RectangleGapReportRatio,
        FreeDrawingPoint,
        FreeDrawingTrajectory,
        CenterOfGravity,
        XcrossPhysical,
        XcrossReportRatio,
        XcrossGapPhysical,
        XcrossGapReportRatio,
        TrajectoryPhysical,
        TrajectoryReportRatio,
        XTrajectoryPhysical,
        XTrajectoryReportRatio,
    }
}
