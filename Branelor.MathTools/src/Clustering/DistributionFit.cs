/*
 * Refits a MathNet continuous distribution of the same family to a vector of observations,
 * optionally weighted per observation, as the maximization step of expectation-maximization needs.
 * The public Fit dispatches on the runtime type to private overloads for Normal and Exponential,
 * each estimating parameters from a plain or weighted mean and keeping the original's random
 * source.
 */
using System;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.Distributions;
using MathNet.Numerics.Statistics;

namespace Branelor.MathTools.Clustering
{
    internal static class DistributionFit
    {
        public static IContinuousDistribution Fit(
          IContinuousDistribution distribution,
          Vector<double> observations,
          Vector<double> weights = null)
        {
            // Normal is tested before Exponential; any other type ends in the ArgumentException
            // below.
            Normal normal = distribution as Normal;
            if (normal != null)
                return Fit(normal, observations, weights);

            if (distribution is Exponential)
                return Fit((Exponential)distribution, observations, weights);

            throw new ArgumentException(
              "Distribution type is not supported for fitting!");
        }

        private static IContinuousDistribution Fit(
          Exponential dist,
          Vector<double> observations,
          Vector<double> weights = null)
        {
            // The rate is the reciprocal of the mean, e.g. observations {1, 3} give mean 2 and
            // lambda 0.5.
            double lambda = 0;
            if (weights == null)
            {
                // MathNet.Numerics exponential parameter is lambda, not the scale! (which would be 1/lambda) 
                lambda = 1.0 / observations.Mean();
            }
            else
            {
                // MathNet.Numerics exponential parameter is lambda, not the scale! (which would be 1/lambda) 
                lambda = 1.0 / observations.WeightedMean(weights);
            }
            return new Exponential(lambda, dist.RandomSource);
        }

        /// <summary>
        /// Fit a normal distribution to weighted observations.
        /// </summary>
        /// <returns>Fitted distribution.</returns>
        private static IContinuousDistribution Fit(
          Normal dist,
          Vector<double> observations,
          Vector<double> weights = null)
        {
            double mu, sigma;
            if (weights == null)
            {
                mu = observations.Mean();
                sigma = observations.StandardDeviation();
            }
            else
            {
                mu = observations.WeightedMean(weights);
                sigma = Math.Sqrt(observations.WeightedVariance(weights, mu));
            }
            // A NaN sigma falls back to a unit standard deviation while keeping the fitted mean;
            // for example, weights putting all mass on one observation make the weighted variance
            // infinity times zero, which is NaN.
            if (double.IsNaN(sigma))
                return new Normal(mu, 1, dist.RandomSource);
            IContinuousDistribution result = null;
            // If the Normal constructor rejects mu or sigma, the exception is swallowed and null
            // is returned.
            try
            {
                result = new Normal(mu, sigma, dist.RandomSource);

            }
            catch (Exception)
            {
            }
            return result;
        }

        private static double WeightedMean(
          this Vector<double> observations,
          Vector<double> weights)
        {
            // Weights need not sum to one; dividing by their sum normalizes them.
            return observations.DotProduct(weights) / weights.Sum();
        }

        private static double WeightedVariance(
          this Vector<double> observations,
          Vector<double> weights,
          double weightedMean)
        {
            double weightedSquares = 0.0;
            double sumSquaredWeights = 0.0;
            double sumWeights = 0.0;
            for (int index = 0; index < observations.Count; ++index)
            {
                double deviation = observations[index] - weightedMean;
                double weight = weights[index];
                weightedSquares += weight * (deviation * deviation);
                sumWeights += weight;
                sumSquaredWeights += weight * weight;
            }
            // Unbiased variance with reliability weights, sumW / (sumW² − Σw²) · Σw·d². With
            // weights {1, 1} on {0, 2}: mean 1, weightedSquares 2, result 2 / (4 − 2) · 2 = 2, the
            // ordinary sample variance.
            return sumWeights / (sumWeights * sumWeights - sumSquaredWeights) * weightedSquares;
        }
    }
}
