/*
 * Models one-dimensional data as a mixture whose component 0 is an exponential distribution and
 * whose remaining numGaussians components are normal distributions. Fit seeds the normal means and
 * standard deviations from a k-means clustering, runs ExpectationMaximization on all components
 * starting from equal coefficients of 1, then replaces the stored mixture with the fitted
 * distributions and coefficients, which the accessor properties and LogLikelihood read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;
using MathNet.Numerics.Distributions;

namespace Branelor.MathTools.Clustering
{
    internal class ExponentialGaussianMixtureModel
    {
        private readonly int numGaussians;
        private Mixture mixture;

        /// <summary>
        /// Relies on component 0 staying an Exponential; the constructor puts it there and
        /// DistributionFit returns the same type on refit.
        /// </summary>
        public Exponential ExponentialComponent =>  (Exponential)mixture.Components[0].Distribution;
        public double ExponentialCoefficient => mixture.Components[0].Coefficient;

        public IEnumerable<Normal> NormalComponents
        {
            get
            {
                if (numGaussians == 0)
                    return new List<Normal>();

                // Lazy query over the current mixture, so enumerating after Fit yields the fitted
                // components.
                return
                    mixture.Components
                    .Skip(1)
                    .Select(x => (Normal)x.Distribution);
            }
        }
        public IEnumerable<double> NormalCoefficients
        {
            get
            {
                if (numGaussians == 0)
                    return new List<double>();

                return
                    mixture.Components
                    .Skip(1)
                    .Select(x => x.Coefficient);
            }
        }

        public int NumGaussians => numGaussians;

        public bool FixedSeed { get; set; }

        public ExponentialGaussianMixtureModel(
          int numGaussians)
        {
            this.numGaussians = numGaussians;
            mixture = new Mixture();
            // add exponential distribution
            mixture.Components.Add(new MixtureComponent(new Exponential(1.0), 1.0));
            // add gauss distribution
            for (int i = 0; i < numGaussians; i++)
            {
                mixture.Components.Add(new MixtureComponent(new Normal(0.0, 1.0), 1.0));
            }
        }
        public void Fit(Vector<double> observations)
        {            
            // Runs before the component list is copied below so EM starts from the k-means
            // estimates.
            InitializeGaussiansFromKMeans(observations);
          
            // fit a mixture distribution to the observations
            Vector<double> coefficients = DenseVector.OfEnumerable(mixture.Components.Select(x => x.Coefficient));
            var initialComponents = new List<IContinuousDistribution>();
            initialComponents.Add(ExponentialComponent);
            initialComponents.AddRange(NormalComponents);

            var em = new ExpectationMaximization(coefficients, initialComponents);
            em.Compute(observations);

            // EM writes its results into the coefficient vector and list passed to it, which are
            // read here into a fresh Mixture.
            mixture = new Mixture();
            for (int i = 0; i < em.Components.Count; i++)
            {
                mixture.Components.Add(new MixtureComponent(em.Components[i], em.Coefficients[i]));
            }

        }

        public double LogLikelihood(Vector<double> observations)
        {
            return ExpectationMaximization.LogLikelihood(DenseVector.OfEnumerable(mixture.Coefficients), mixture.Distributions, observations);
        }

        private void InitializeGaussiansRandomly(double min, double max)
        {
            Random random = new Random();
            for (int i = 0; i < numGaussians; i++)
            {
                var normDist = new Normal(random.NextDouble() * (max - min) + min, 1.0);
                mixture.Components[i + 1] = new MixtureComponent(normDist, 1.0);
            }
        }

        private void InitializeGaussiansFromKMeans(Vector<double> observations)
        {
            // With no Gaussians only the exponential remains and there is nothing to seed.
            if (numGaussians == 0)
                return;

            var kmeans = new KMeans(numGaussians);
            // FixedSeed selects fixed k-means++ seeding, otherwise random seeding, so repeated
            // fits can differ.
            kmeans.Seeding = FixedSeed ?
                             Branelor.MathTools.Clustering.ClusterCollection.enSeeding.KMeansPlusPlusFixed :
                             Branelor.MathTools.Clustering.ClusterCollection.enSeeding.Random;
            kmeans.PerformClustering(observations.ToList());

            for (int i = 0; i < numGaussians; i++)
            {
                double variance = kmeans.Clusters[i].CovarianceMatrix.At(0, 0);
                // A non-positive variance is replaced by 1 so the standard deviation passed to
                // Normal is positive.
                variance = variance > 0 ? variance : 1;
                var normDist = new Normal(kmeans.Clusters[i].Centroid[0], Math.Sqrt(variance));
                mixture.Components[i + 1] = new MixtureComponent(normDist, 1.0);
            }

        }
    }
}
