/*
 * Fits a line by total least squares, which measures each point's perpendicular distance to the
 * line rather than only its vertical error. The constructor computes the slope and intercept once
 * and keeps them; with empty input, Average throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ThirdPartyTools
{
    public class TLS
    {
        public double Slope { get; protected set; }
        public double YIntercept { get; protected set; }
        /// <summary>
        /// A line with no points yet: slope and intercept are 0.
        /// </summary>
        public TLS() { }
        public TLS(IEnumerable<double> Xs, IEnumerable<double> Ys)
        {
            if (Xs.Count() != Ys.Count())
                throw new System.Exception("X count must be the same as the Y count.");
            var avgX = Xs.Average();
            var avgY = Ys.Average();
            var n = Xs.Count();
            var UpperSum = 0.0;
            var LowwerSum = 0.0;
            var SumX2 = 0.0;
            var SumY2 = 0.0;
            var SumXY = 0.0;
            for (int i = 0; i < Xs.Count(); ++i)
            {
                SumX2 += Math.Pow(Xs.ElementAt(i) - avgX, 2.0);
                SumY2 += Math.Pow(Ys.ElementAt(i) - avgY, 2.0);
                SumXY += ((Xs.ElementAt(i) - avgX) * (Ys.ElementAt(i) - avgY));
            }
            SumXY /= n;
            LowwerSum = 2.0 * SumXY * n;
            UpperSum = (SumY2 - SumX2);
            // Closed form (Syy − Sxx + √((Syy − Sxx)² + 4Sxy²)) / (2Sxy). Dividing SumXY by n and
            // then multiplying by n again leaves LowwerSum at 2Sxy. For points (0,0), (1,1),
            // (2,2): Sxx = Syy = Sxy = 2, slope = 4 / 4 = 1, intercept 0.
            Slope = (UpperSum + System.Math.Sqrt(System.Math.Pow(UpperSum, 2.0) + System.Math.Pow(LowwerSum, 2.0))) / LowwerSum;
            YIntercept = avgY - (avgX * Slope);
        }
    }
}
