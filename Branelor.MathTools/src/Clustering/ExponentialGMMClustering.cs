/*
 * Clusters one-dimensional values by fitting mixtures of one exponential and zero or more Gaussian
 * components, keeping the model with the lowest Bayesian information criterion. Values are first
 * flipped so the largest becomes zero, each model size is fitted NumRepetitions times, and every
 * observation is labelled with its highest-density component, 0 meaning the exponential.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;

namespace Branelor.MathTools.Clustering
{
    public class ExponentialGMMClustering : I1DClustering
    {
        public int MaxClusters { get; set; }
        public int NumRepetitions { get; set; }
        public bool FixedSeed { get; set; }
        public ExponentialGMMClustering()
        {
            MaxClusters = 5;
            NumRepetitions = 5;
        }
        public List<int> PerformClustering(List<double> values)
        {
            // If no fit gives a BIC below double.MaxValue, for example when every log likelihood
            // is NaN, or MaxClusters is zero, an empty list is returned.
            double bestBIC = double.MaxValue;
            List<int> bestClusterAssignments = new List<int>();

            Vector<double> features = ConvertToFeatures(values);

            // normal distributions alone aren't reasonable for fitting spiking data to a GMM
            for (int numGaussians = 0; numGaussians < MaxClusters; numGaussians++)
            {
                for (int j = 0; j < NumRepetitions; j++)
                {
                    var model = new ExponentialGaussianMixtureModel(numGaussians);
                    model.FixedSeed = FixedSeed;
                    model.Fit(features);

                    // The count passed includes the exponential component, so numGaussians 2 is
                    // scored as 3 clusters.
                    double bicBest = this.BIC(numGaussians + 1, 1, values.Count,
                                              model.LogLikelihood(features));
                    if (bicBest < bestBIC)
                    {
                        bestClusterAssignments = AssignToClusters(model, features);
                        bestBIC = bicBest;
                    }
                }
            }

            return bestClusterAssignments;
        }

        private static Vector<double> ConvertToFeatures(List<double> amplitudes)
        {
            Vector<double> features = DenseVector.OfEnumerable(amplitudes);
            // negate all features to fit the diagonal data
            var maxFeat = features.Max();
            // Maps x to max − x, making every feature non-negative, where the exponential is
            // defined; values {3, 5, 10} become {7, 5, 0}.
            features.Map(x => -(x - maxFeat), features);
            return features;
        }

        private double BIC(int numClusters, int numFeatures, int numSamples, double logLikelihood)
        {
            // With one feature the parameter count is 3k − 1; for k = 2 and 100 samples this gives
            // 5 · ln 100 ≈ 23.0 minus twice the log likelihood.
            return ((numClusters * (numFeatures * (numFeatures + 1) / 2d +
                                   numFeatures + 1) - 1) *
                     Math.Log(numSamples) - 2 * logLikelihood);
        }

        private List<int> AssignToClusters(ExponentialGaussianMixtureModel model, Vector<double> features)
        {
            List<int> clusters = new List<int>();
            var exp = model.ExponentialComponent;
            var norms = model.NormalComponents.ToList();

            foreach (var f in features)
            {
                int idx = 0;
                double dens = exp.Density(f);
                for (int i = 0; i < norms.Count; i++)
                {
                    double normDens = norms[i].Density(f);
                    // Compares raw component densities without mixture coefficients; on ties the
                    // earlier component, the exponential first, keeps the label.
                    if (normDens > dens)
                    {
                        dens = normDens;
                        idx = i + 1;
                    }
                }
                clusters.Add(idx);
            }

            return clusters;
        }

    }
}
