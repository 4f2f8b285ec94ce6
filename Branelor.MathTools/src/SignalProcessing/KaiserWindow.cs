/*
 * Builds an n-point Kaiser window that equals 1 at the center, with beta setting the taper.
 */
using System;
using MathNet.Numerics;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;

namespace Branelor.MathTools.SignalProcessing
{
    public static class KaiserWindow
    {
        public static Vector<double> Compute(int n, double beta = 0.5)
        {
            var bes = SpecialFunctions.BesselI0(beta);
            var alpha = (n - 1) / 2.0;
            // The endpoints get 1/I0(beta); for n = 5, alpha = 2, and index 2 gives 1.
            return DenseVector.Create(n, i => i).Map(x => SpecialFunctions.BesselI0(beta * Math.Sqrt(1 - Math.Pow((x - alpha) / alpha, 2))) / bes);
        }
    }
}
