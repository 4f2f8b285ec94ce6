using MathNet.Numerics.LinearAlgebra;
using System;
using System.Collections.Generic;
using System.Linq;
using MathNet.Numerics;

namespace Branelor.MathTools.Clustering
{
    /// <summary>
    /// A cluster collection is used for managing clusters in the first phase of 
    /// a two-phase hierarchical clustering (FPHC).
    /// </summary>
    public class ClusterCollection : Dictionary<int, Cluster>
    {
        /// <summary>
        /// Gets the centroids of all clusters.
        /// </summary>
        /// <value>
        /// The centroids.
        /// </value>
        public Dictionary<int, Vector<double>> Centroids => this.ToDictionary(x => x.Key, x => x.Value.Centroid);

        /// <summary>
        /// Gets or sets the distance metric. 
        /// By default it is the Euclidean metric.
        /// </summary>
        /// <value>
        /// The distance.
        /// </value>
        public DelegateDistance Distance { get; set; }

        /// <summary>
        /// Gets or sets the type of the seeding.
        /// </summary>
        /// <value>
        /// The type of the seeding.
        /// </value>
        public enSeeding Seeding { get; set; }

        /// <summary>
        /// Gets the covariances.
        /// </summary>
        /// <value>
        /// The covariances.
        /// </value>
        public Dictionary<int, Matrix<double>> Covariances => this.ToDictionary(x => x.Key, x => x.Value.CovarianceMatrix);

        /// <summary>
        /// The types of the distance function.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <returns>The distance.</returns>
        public delegate double DelegateDistance(Vector<double> x, Vector<double> y);

        /// <summary>
        /// The types of initilaizations of the K-means-like steps.
        /// </summary>
        public enum enSeeding
        {
            /// <summary>
            /// Random initialization.
            /// </summary>
            Random,

            /// <summary>
            /// Default KMeans++ initialization.
            /// </summary>
            KMeansPlusPlus,

            /// <summary>
            /// KMeans++ initialization with a fixed seed.
            /// </summary>
            KMeansPlusPlusFixed
        }

        /// <summary>
        /// Designated initializer of a new cluster collection.
        /// </summary>
        /// <param name="clusters">The number of clusters.</param>
        public ClusterCollection(int clusters)
        {
            Distance = MathNet.Numerics.Distance.Euclidean;
            for (var i = 0; i < clusters; i++)
            {
                var newCluster = new Cluster(i);
                Add(i, newCluster);
            }
        }

        /// <summary>
        /// Sets the centroids.
        /// </summary>
        /// <param name="centroids">The centroids.</param>
        public void SetCentroids(Dictionary<int, Vector<double>> centroids)
        {
            foreach (var key in centroids.Keys)
            {
                this[key].Centroid = centroids[key];
            }
        }

        /// <summary>
        /// Computes the nearest cluster to a given set of observations.
        /// </summary>
        /// <param name="observations">The observations.</param>
        public List<int> Nearest(Matrix<double> observations)
        {
            if (observations.RowCount == 1)
            {
                return Nearest1D(observations.Row(0));
            }

            var result = new List<int>();
            foreach (var observation in observations.EnumerateColumns())
            {
                var minimalDistance = double.MaxValue;
                var indexOfsMinimalDistance = -1;
                foreach (var centroid in Centroids)
                {
                    var distance = Distance(centroid.Value, observation);
                    if (distance < minimalDistance)
                    {
                        minimalDistance = distance;
                        indexOfsMinimalDistance = centroid.Key;
                    }
                }
                result.Add(indexOfsMinimalDistance);
            }
            return result;
        }

        /// <summary>
        /// Specialized implementation for 1D.
        /// </summary>
        /// <param name="observations">The observations.</param>
        private List<int> Nearest1D(Vector<double> observations)
        {
            if (Centroids.Count < 2)
            {
                return Enumerable.Repeat(0, observations.Count).ToList();
            }
            var result = new List<int>();
            
            var centroidKeys = Centroids.GroupBy(x => x.Value[0]).ToDictionary(g => g.Key, g => g.First().Key);
            var centroidList = Centroids.Values.Select(x => x[0]).ToList();
            centroidList.Sort();

            var borders = new List<double>();
            for (var i = 0; i < centroidList.Count - 1; i++)
            {
                borders.Add((centroidList[i] + centroidList[i + 1]) / 2.0);
            }
            borders.Add(double.MaxValue);

            var centroidKeyOrder = centroidList.Select(x => centroidKeys[x]).ToList();

            foreach (var observation in observations)
            {
                for (var i = 0; i < borders.Count; i++)
                {
                    if (borders[i] > observation)
                    {
                        result.Add(centroidKeyOrder[i]);
                        break;
                    }
                }
            }
            return result;
        }


        /// <summary>
        /// Initializes the clustering based on the given observations and the seeding type.
        /// </summary>
        /// <param name="observations">The observations.</param>
        public void Initialize(Matrix<double> observations)
        {
            switch (Seeding)
            {
                case enSeeding.Random:
                    RandomSeed(observations);
                    break;
                case enSeeding.KMeansPlusPlus:
                    KmeansPlusPlusSeed(observations);
                    break;
                case enSeeding.KMeansPlusPlusFixed:
                    KmeansPlusPlusSeed(observations, true);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Seeds the specified observations using a shuffled column space.
        /// </summary>
        /// <param name="observations">The observations.</param>
        private void RandomSeed(Matrix<double> observations)
        {
            // init means randomly, K-means-like approach
            var random = new Random();
            var perm = new Permutation(Enumerable.Range(0, observations.ColumnCount).OrderBy(x => random.Next()).ToArray());
            var c = 0;
            var newCentroids = new Dictionary<int, Vector<double>>();
            foreach (var ki in this.Keys)
            {
                newCentroids[ki] = observations.Column(perm[c]);
                c++;
            }
            SetCentroids(newCentroids);
        }

        /// <summary>
        /// Seeds the specified observations using K-Means++ seeding.
        /// </summary>
        /// <param name="observations">The observations.</param>
        /// <param name="useFixedSeed">if set to <c>true</c> use a fixed seed for reproducible experiments.</param>
        private void KmeansPlusPlusSeed(Matrix<double> observations, bool useFixedSeed = false)
        {
            var random = useFixedSeed ? new Random(42) : new System.Random();
            var newCentroids = new Dictionary<int, Vector<double>>();
            var c1 = random.Next(observations.ColumnCount);
            newCentroids[0] = observations.Column(c1);

            var minimalDistances = Enumerable.Repeat(double.MaxValue, observations.ColumnCount).ToList();
            for (var c = 1; c < Count; c++)
            {
                var newDistances = observations.EnumerateColumns().Select(x => Distance(newCentroids[c - 1], x)).Select(x => x * x);
                minimalDistances = minimalDistances.Zip(newDistances, Math.Min).ToList();
                var distanceSum = minimalDistances.Sum();
                var sampleValue = random.NextDouble() * distanceSum;
                var i = 0;
                var current = minimalDistances[0];
                while (current < sampleValue)
                {
                    i++;
                    current += minimalDistances[i]; // assume non-negativity
                }
                newCentroids[c] = observations.Column(i);
            }
            SetCentroids(newCentroids);
        }
    }
}
