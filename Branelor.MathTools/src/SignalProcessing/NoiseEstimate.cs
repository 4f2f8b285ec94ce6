/*
 * Estimates the noise standard deviation as the median absolute value divided by 0.6745, the ratio
 * of these two for zero-mean Gaussian data.
 */
using System;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.Statistics;

namespace Branelor.MathTools.SignalProcessing
{
    public static class NoiseEstimate
    {
        public static double MedianAbsoluteDeviation(Vector<double> data)
        {
            return Statistics.Median(data.Map(Math.Abs)) / 0.6745;
        }
    }
}
