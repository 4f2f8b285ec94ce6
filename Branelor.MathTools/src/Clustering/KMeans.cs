/*
 * Clusters the columns of a matrix by alternating two steps: each cluster's centroid moves to the
 * mean of its assigned columns, then every column is reassigned to its nearest centroid, until the
 * assignment stops changing or 300 rounds have run. Afterwards each cluster is given its member
 * count and the covariance of its members. One-dimensional input is turned into a one-row matrix
 * and goes the same way.
 */
using System.Collections.Generic;
using System.Linq;
using Branelor.MathTools.MathNetHelpers;
using MathNet.Numerics.LinearAlgebra;

namespace Branelor.MathTools.Clustering
{
    /// <summary>
    /// Lloyd's k-means on the columns of a matrix. Centroids set in <see cref="Clusters"/> before
    /// clustering are kept as the start; otherwise the clusters are seeded by <see cref="Seeding"/>.
    /// </summary>
    public class KMeans : IMultiDimClustering, I1DClustering
    {
        private const int MaxIterations = 300;

        public ClusterCollection Clusters { get; }

        public ClusterCollection.enSeeding Seeding
        {
            get { return Clusters.Seeding; }
            set { Clusters.Seeding = value; }
        }

        public bool EstimatesClusterNumber => false;

        public KMeans(int groups)
        {
            Clusters = new ClusterCollection(groups);
        }

        public List<int> PerformClustering(List<double> values)
        {
            // Each value becomes one column of a single row, e.g. [1, 5, 9] becomes a 1×3 matrix,
            // so the multi-dimensional path handles it.
            return PerformClustering(Matrix<double>.Build.Dense(1, values.Count, (r, c) => values[c]));
        }

        public List<int> PerformClustering(Matrix<double> observations)
        {
            // A single cluster without a centroid is enough to hand the whole collection to
            // Initialize; only when every centroid is set are they used as the start.
            if (Clusters.Values.Any(cluster => cluster.Centroid == null))
            {
                Clusters.Initialize(observations);
            }

            List<int> membership = Clusters.Nearest(observations);
            for (int iteration = 0; iteration < MaxIterations; iteration++)
            {
                foreach (var cluster in Clusters)
                {
                    var members = new HashSet<int>(Enumerable.Range(0, membership.Count).Where(i => membership[i] == cluster.Key));
                    // A cluster that lost all its members keeps its previous centroid instead of
                    // being moved.
                    if (members.Count > 0)
                    {
                        cluster.Value.Centroid = observations.RowMeansOfSelectedColumns(members);
                    }
                }

                List<int> next = Clusters.Nearest(observations);
                // Once two assignments match, the centroids just computed already fit that
                // assignment, so the loop can stop.
                bool changed = !next.SequenceEqual(membership);
                membership = next;
                if (!changed)
                {
                    break;
                }
            }

            foreach (var cluster in Clusters)
            {
                int[] members = Enumerable.Range(0, membership.Count).Where(i => membership[i] == cluster.Key).ToArray();
                cluster.Value.MemberCount = members.Length;
                // An empty cluster gets a d×d matrix of NaN; otherwise the member columns are
                // gathered into a d×m matrix whose row covariance is taken.
                cluster.Value.CovarianceMatrix = members.Length == 0
                    ? Matrix<double>.Build.Dense(observations.RowCount, observations.RowCount, double.NaN)
                    : Matrix<double>.Build.Dense(observations.RowCount, members.Length, (r, c) => observations[r, members[c]]).CovarianceMatrixAlongRow();
            }

            return membership;
        }
    }
}
