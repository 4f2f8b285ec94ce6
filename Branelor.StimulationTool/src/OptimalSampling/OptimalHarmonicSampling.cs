using System;
using System.Collections.Generic;

namespace Branelor.StimulationTool.OptimalSampling
{
    /// <summary>
    /// Optimal sampling of harmonic signal
    /// </summary>
    public class OptimalHarmonicSampling
    {
        #region ---- Properties ----
        /// <summary>
        /// Amplitude used for optimal sampling
        /// </summary>
        public double Amplitude { get; private set; }
        /// <summary>
        /// Phase used for optimal sampling
        /// </summary>
        public double Phase { get; private set; }
        /// <summary>
        /// Baseline used for optimal sampling
        /// </summary>
        public double Baseline { get; private set; }
        /// <summary>
        /// Precision used for optimal sampling
        /// </summary>
        public double Precision { get; private set; }
        /// <summary>
        /// X coordinate - time in ms
        /// </summary>
        public List<double> X { get; private set; }
        /// <summary>
        /// Y coordinate - amplitude in uA mV or V
        /// </summary>
        public List<double> Y { get; private set; }
        #endregion

        #region ---- Public methods ----
        /// <summary>
        /// Find optimal sampling of a harmonic signal
        /// </summary>
        /// <param name="amplitude">Amplitude value of harmonic signal</param>
        /// <param name="phase">Phase of harmonic signal</param>
        /// <param name="period">Period of harmonic signal in microseconds</param>
        /// <param name="baseLineShift">Baseline of harmonic signal</param>
        /// <param name="tick">Tick period in microseconds</param>
        /// <returns>Sampled harmonic signal</returns>
        public static OptimalHarmonicSampling FindOptimalSampling(int amplitude, int phase, int period, double baseLineShift = 0, int tick = 20)
        {
            double a = (double)amplitude / 2;
            double p = (double)phase * Math.PI / 180;
            double q = (double)amplitude / 5000;
            int sampling = period / tick;
            return FindOptimalSampling(a, p, baseLineShift, q, sampling);
        }

        /// <summary>
        /// Find optimal sampling of a harmonic signal
        /// </summary>
        /// <param name="amplitude">Amplitude value of harmonic signal</param>
        /// <param name="phase">Phase of harmonic signal in radians</param>
        /// <param name="baseLineShift">Baseline of harmonic signal</param>
        /// <param name="precision">Precision value for optimal sampling</param>
        /// <param name="baseSamplingPerCyclePeriod">Count of sampling points per a period</param>
        /// <returns>Sampled harmonic signal</returns>
        public static OptimalHarmonicSampling FindOptimalSampling(double amplitude, double phase, double baseLineShift, double precision, int baseSamplingPerCyclePeriod)
        {
            double fulllPeriod = 2 * Math.PI;
            double increment = fulllPeriod / baseSamplingPerCyclePeriod;
            OptimalHarmonicSampling result = new OptimalHarmonicSampling();
            result.Amplitude = amplitude;
            result.Phase = phase;
            result.Precision = precision;
            result.Baseline = baseLineShift;
            double[] xs = new double[baseSamplingPerCyclePeriod + 1];
            double[] ys = new double[baseSamplingPerCyclePeriod + 1];
            bool[] included = new bool[baseSamplingPerCyclePeriod + 1];

            for(int i = 0; i < baseSamplingPerCyclePeriod; i++)
            {
                xs[i] = (double)i * increment;
                ys[i] = amplitude * Math.Sin(i * increment + phase);
                included[i] = true;
            }
            xs[baseSamplingPerCyclePeriod] = fulllPeriod;
            ys[baseSamplingPerCyclePeriod] = ys[0];
            included[baseSamplingPerCyclePeriod] = true;

            bool removed = false;
            while(removed == false)
            {
                int i = 0;
                removed = true;
                while(i < baseSamplingPerCyclePeriod - 1)
                {
                    if(included[i])
                    {
                        for(int j = i + 1; j < baseSamplingPerCyclePeriod; j++)
                        {
                            if(included[j])
                            {
                                for(int k = j + 1; k <= baseSamplingPerCyclePeriod; k++)
                                {
                                    if(included[k])
                                    {
                                        double interpolatedY = LinearInterpolation(xs[j], xs[i], ys[i], xs[k], ys[k]);
                                        if(Math.Abs(ys[j] - interpolatedY) < precision)
                                        {
                                            included[j] = false;
                                            removed = false;
                                            i = k - 1;
                                            j = baseSamplingPerCyclePeriod;
                                        }
                                        else
                                        {
                                            i = j;
                                            j = k - 1;
                                        }
                                        k = baseSamplingPerCyclePeriod + 1;
                                    }
                                }
                            }
                        }
                    }
                    i++;
                }
            }
            int sampledPointsCount = 0;
            for(int i = 0; i <= baseSamplingPerCyclePeriod; i++)
            {
                if(included[i])
                {
                    sampledPointsCount++;
                }
            }

            result.X = new List<double>();
            result.Y = new List<double>();
            for(int i = 0; i < sampledPointsCount; i++)
            {
                result.X.Add(0);
                result.Y.Add(0);
            }
            int currentIndex = 0;
            for(int i = 0; i <= baseSamplingPerCyclePeriod; i++)
            {
                if(included[i])
                {
                    result.X[currentIndex] = xs[i];
                    result.Y[currentIndex] = ys[i] + baseLineShift;
                    currentIndex++;
                }
            }
            return result;
        }
        #endregion

        #region ---- Private methods ----
        private static double LinearInterpolation(double middleX, double lowerX, double lowerY, double upperX, double upperY)
        {
            double a = (upperY - lowerY) / (upperX - lowerX);
            return a * (middleX - lowerX) + lowerY;
        }
        #endregion
    }
}
