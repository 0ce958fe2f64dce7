namespace CommonExt
{
    /// <summary>
    /// Pattern XML 的元素，依讀取順序 (DrawCount 要在各項目之前)
    /// </summary>
    public enum PanelTestPatternXML
    {
        DrawCount = 0,
        ContinuouslyDrawing,
        DrawCircle,
        Number,
        Max_X,
        Max_Y,
        StartX,
        StartY,
        EndX,
        EndY,
    }
}
