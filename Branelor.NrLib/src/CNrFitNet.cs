using System;

namespace Branelor.NrLib
{
    /// <summary>
    /// Result of a harmonic regression y = c + a cos(wt) + b sin(wt).
    /// </summary>
    public class CHarmonicRegressionResultNet
    {
        /// <summary>
        /// p-value of the F statistic of the regression against the constant model.
        /// </summary>
        public double FStatPValue { get; internal set; }

        /// <summary>
        /// Coefficient of determination adjusted for the two harmonic regressors.
        /// </summary>
        public double AdjustedRSquare { get; internal set; }

        /// <summary>
        /// Amplitude sqrt(a² + b²) of the fitted harmonic.
        /// </summary>
        public double Amplitude { get; internal set; }
    }

    /// <summary>
    /// Least-squares fits.
    /// </summary>
    public static class CNrFitNet
    {
        /// <summary>
        /// Fits y[i] = c + a cos(2 pi i / samplesPerPeriod) + b sin(2 pi i / samplesPerPeriod) by least squares.
        /// </summary>
        /// <param name="signal">Equidistant samples.</param>
        /// <param name="samplesPerPeriod">Samples per period of the harmonic.</param>
        /// <exception cref="ArithmeticException">Fewer than four samples, or the regressors are linearly dependent.</exception>
        public static CHarmonicRegressionResultNet HarmonicRegressionForSampledSignal(double[] signal, int samplesPerPeriod)
        {
            int n = signal.Length;
            if (n < 4 || samplesPerPeriod <= 0)
            {
                throw new ArithmeticException("Harmonic regression needs at least four samples and a positive period.");
            }

            double w = 2.0 * Math.PI / samplesPerPeriod;

            // normal equations X'X p = X'y with the regressors 1, cos, sin
            double[,] m = new double[3, 4];
            for (int i = 0; i < n; i++)
            {
                double[] x = { 1.0, Math.Cos(w * i), Math.Sin(w * i) };
                for (int r = 0; r < 3; r++)
                {
                    for (int c = 0; c < 3; c++)
                    {
                        m[r, c] += x[r] * x[c];
                    }
                    m[r, 3] += x[r] * signal[i];
                }
            }
            double[] p = Solve(m);

            double mean = 0;
            for (int i = 0; i < n; i++)
            {
                mean += signal[i];
            }
            mean /= n;

            double ssRes = 0;
            double ssTot = 0;
            for (int i = 0; i < n; i++)
            {
                double fit = p[0] + p[1] * Math.Cos(w * i) + p[2] * Math.Sin(w * i);
                ssRes += (signal[i] - fit) * (signal[i] - fit);
                ssTot += (signal[i] - mean) * (signal[i] - mean);
            }

            int dfModel = 2;
            int dfError = n - dfModel - 1;
            double rSquare = 1.0 - ssRes / ssTot;
            double f = ((ssTot - ssRes) / dfModel) / (ssRes / dfError);

            return new CHarmonicRegressionResultNet
            {
                Amplitude = Math.Sqrt(p[1] * p[1] + p[2] * p[2]),
                AdjustedRSquare = 1.0 - (1.0 - rSquare) * (n - 1) / dfError,
                // upper tail of the F distribution with (2, dfError) degrees of freedom
                FStatPValue = Math.Pow(1.0 + dfModel * f / dfError, -dfError / 2.0)
            };
        }

        /// <summary>
        /// Gauss-Jordan elimination with partial pivoting of an augmented 3x4 system.
        /// </summary>
        private static double[] Solve(double[,] m)
        {
            int size = 3;
            for (int col = 0; col < size; col++)
            {
                int pivot = col;
                for (int r = col + 1; r < size; r++)
                {
                    if (Math.Abs(m[r, col]) > Math.Abs(m[pivot, col]))
                    {
                        pivot = r;
                    }
                }
                if (Math.Abs(m[pivot, col]) < 1e-12 * Math.Max(1.0, Math.Abs(m[0, 0])))
                {
                    throw new ArithmeticException("Harmonic regression is singular for this sampling.");
                }
                for (int c = 0; c <= size; c++)
                {
                    double t = m[col, c];
                    m[col, c] = m[pivot, c];
                    m[pivot, c] = t;
                }
                for (int r = 0; r < size; r++)
                {
                    if (r != col)
                    {
                        double factor = m[r, col] / m[col, col];
                        for (int c = col; c <= size; c++)
                        {
                            m[r, c] -= factor * m[col, c];
                        }
                    }
                }
            }
            return new[] { m[0, 3] / m[0, 0], m[1, 3] / m[1, 1], m[2, 3] / m[2, 2] };
        }
    }
}
