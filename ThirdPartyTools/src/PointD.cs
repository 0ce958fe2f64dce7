namespace ThirdPartyTools
{
    /// <summary>
    /// 浮點數座標點
    /// </summary>
    public struct PointD
    {
        /// <summary>
        /// A mutable value type, so a copy does not see later changes to X or Y.
        /// </summary>
        public double X;
        public double Y;

        public PointD(double x, double y)
        {
            X = x;
            Y = y;
        }
    }
}
