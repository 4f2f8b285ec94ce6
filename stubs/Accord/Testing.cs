// Stand-in for the goodness-of-fit tests of Accord.NET's Accord.Statistics (Accord.Statistics.Testing),
// which can't be had here (the package is not served). Both test a sample against a fully specified
// distribution and compute statistic and p-value for real.
using System;
using System.Linq;
using Accord.Statistics.Distributions.Univariate;

namespace Accord.Statistics.Testing
{
    /// <summary>
    /// Kolmogorov–Smirnov and Anderson–Darling goodness-of-fit tests of a sorted sample against one
    /// given normal distribution. Unlike Accord.NET, whose tests accept any univariate distribution
    /// and whose Kolmogorov–Smirnov test also takes an alternative hypothesis, this stub takes only
    /// NormalDistribution and always tests two-sided.
    /// </summary>
    public class KolmogorovSmirnovTest
    {
        public double Statistic { get; }
        public double PValue { get; }

        public KolmogorovSmirnovTest(double[] sample, NormalDistribution hypothesizedDistribution)
        {
            double[] x = sample.OrderBy(v => v).ToArray();
            int n = x.Length;
            double d = 0;
            for (int i = 0; i < n; i++)
            {
                double f = hypothesizedDistribution.DistributionFunction(x[i]);
                d = Math.Max(d, Math.Max((i + 1.0) / n - f, f - (double)i / n));
            }
            Statistic = d;

            // Kolmogorov distribution with Stephens' small-sample correction
            double sqrtN = Math.Sqrt(n);
            PValue = KolmogorovComplement((sqrtN + 0.12 + 0.11 / sqrtN) * d);
        }

        private static double KolmogorovComplement(double lambda)
        {
            if (lambda < 1e-3)
                return 1.0;
            if (lambda < 1.18)
            {
                double y = Math.PI * Math.PI / (8 * lambda * lambda);
                double sum = 0;
                for (int k = 1; k <= 7; k += 2)
                    sum += Math.Exp(-k * k * y);
                return 1.0 - Math.Sqrt(2 * Math.PI) / lambda * sum;
            }
            double q = 0;
            for (int k = 1; k <= 100; k++)
            {
                double term = Math.Exp(-2.0 * k * k * lambda * lambda);
                q += (k % 2 == 1 ? 2 : -2) * term;
                if (term < 1e-16)
                    break;
            }
            return Math.Max(0.0, Math.Min(1.0, q));
        }
    }

    /// <summary>
    /// Only PValue is kept here, while Accord's AndersonDarlingTest also exposes the statistic A²
    /// through Statistic.
    /// </summary>
    public class AndersonDarlingTest
    {
        public double PValue { get; }

        public AndersonDarlingTest(double[] sample, NormalDistribution hypothesizedDistribution)
        {
            double[] x = sample.OrderBy(v => v).ToArray();
            int n = x.Length;
            double s = 0;
            for (int i = 0; i < n; i++)
            {
                s += (2 * i + 1) * (Math.Log(hypothesizedDistribution.DistributionFunction(x[i]))
                                    + Math.Log(1 - hypothesizedDistribution.DistributionFunction(x[n - 1 - i])));
            }
            double a2 = -n - s / n;

            PValue = Math.Max(0.0, Math.Min(1.0, 1.0 - AndersonDarlingDistribution(n, a2)));
        }

        // Distribution of A^2 for a fully specified distribution (Marsaglia & Marsaglia 2004):
        // the limiting distribution plus a correction for n.
        private static double AndersonDarlingDistribution(int n, double z)
        {
            double x = z < 2
                ? Math.Exp(-1.2337141 / z) / Math.Sqrt(z) * (2.00012 + (.247105 - (.0649821 - (.0347962 - (.011672 - .00168691 * z) * z) * z) * z) * z)
                : Math.Exp(-Math.Exp(1.0776 - (2.30695 - (.43424 - (.082433 - (.008056 - .0003146 * z) * z) * z) * z) * z));

            double c = .01265 + .1757 / n;
            double t;
            if (x > .8)
                return x + (-130.2137 + (745.2337 - (1705.091 - (1950.646 - (1116.360 - 255.7844 * x) * x) * x) * x) * x) / n;
            if (x < c)
            {
                t = x / c;
                t = Math.Sqrt(t) * (1 - t) * (49 * t - 102);
                return x + t * (.0037 / ((double)n * n) + .00078 / n + .00006) / n;
            }
            t = (x - c) / (.8 - c);
            t = -.00022633 + (6.54034 - (14.6538 - (14.458 - (8.259 - 1.91864 * t) * t) * t) * t) * t;
            return x + t * (.04213 / n + .01365 / ((double)n * n));
        }
    }
}
