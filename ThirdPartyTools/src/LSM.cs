using System;
using System.Collections.Generic;
using System.Linq;

namespace ThirdPartyTools
{
    /// <summary>
    /// Ordinary least squares line fit: minimises the vertical (Y) distance only, unlike TLS.
    /// </summary>
    public class LSM
    {
        public double Slope { get; protected set; }
        public double YIntercept { get; protected set; }
        public LSM() : this(null, null) { }
        public LSM(IEnumerable<double> Xs, IEnumerable<double> Ys)
        {
            if (Xs.Count() != Ys.Count())
                throw new System.Exception("X count must be the same as the Y count.");
            var avgX = Xs.Average();
            var avgY = Ys.Average();
            var SumX2 = 0.0;
            var SumXY = 0.0;
            for (int i = 0; i < Xs.Count(); ++i)
            {
                SumX2 += Math.Pow(Xs.ElementAt(i) - avgX, 2.0);
                SumXY += ((Xs.ElementAt(i) - avgX) * (Ys.ElementAt(i) - avgY));
            }
            // Slope = Sxy / Sxx. For points (0,1),(1,3),(2,5): Sxx=2, Sxy=4, giving 2. When all X
            // are equal the division gives infinity or NaN.
            Slope = SumXY / SumX2;
            YIntercept = avgY - (avgX * Slope);
        }
    }
}
