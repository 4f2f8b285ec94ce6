// Stand-in for the distributions of Accord.NET's Accord.Statistics (Accord.Statistics.Distributions.Univariate),
// which can't be had here (the package is not served). Only the members 019 calls; the values come from Math.NET.
using MathNet.Numerics.Distributions;

namespace Accord.Statistics.Distributions.Univariate
{
    public class NormalDistribution
    {
        private readonly Normal normal;

        private NormalDistribution(double mean, double stdDev)
        {
            normal = new Normal(mean, stdDev);
        }

        public static NormalDistribution Standard { get; } = new NormalDistribution(0, 1);

        public double DistributionFunction(double x)
        {
            return normal.CumulativeDistribution(x);
        }
    }

    public class FDistribution
    {
        private readonly FisherSnedecor f;

        public FDistribution(int degrees1, int degrees2)
        {
            f = new FisherSnedecor(degrees1, degrees2);
        }

        public double DistributionFunction(double x)
        {
            return f.CumulativeDistribution(x);
        }
    }
}
