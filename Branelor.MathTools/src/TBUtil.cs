using System;
using System.Collections.Generic;
using System.Linq;
using MathNet.Numerics;
using MathNet.Numerics.Statistics;

namespace Branelor.MathTools
{
    public class AveResult
    {
        public double mean;
        public double stdDev;
    }

    public class LinearFitResult
    {
        public double slope;
    }

    public static class TBUtil
    {
        /// <summary>
        /// Mean and standard deviation of the data. With outlier > 0 the values farther than outlier standard
        /// deviations from the mean are left out and both are taken again from the rest.
        /// </summary>
        public static AveResult Ave(double[] data, int outlier = 0)
        {
            var meanStd = ArrayStatistics.MeanStandardDeviation(data);
            if (outlier > 0)
            {
                double limit = outlier * meanStd.Item2;
                double[] inliers = data.Where(x => Math.Abs(x - meanStd.Item1) <= limit).ToArray();
                meanStd = ArrayStatistics.MeanStandardDeviation(inliers);
            }
            return new AveResult { mean = meanStd.Item1, stdDev = meanStd.Item2 };
        }

        /// <summary>
        /// Least-squares straight line y = a + slope·x.
        /// </summary>
        public static LinearFitResult LineFit(double[] x, double[] y)
        {
            var line = Fit.Line(x, y);
            return new LinearFitResult { slope = line.Item2 };
        }
    }
}
