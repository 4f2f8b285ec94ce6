/*
 * Holds one cluster's state: a fixed ID plus a settable centroid, member count and covariance
 * matrix.
 */
using MathNet.Numerics.LinearAlgebra;

namespace Branelor.MathTools.Clustering
{
    public class Cluster
    {
        public Vector<double> Centroid { get; set; }
        public int MemberCount { get; set; }
        /// <summary>
        /// ClusterCollection uses the same number as this cluster's dictionary key.
        /// </summary>
        public int ID { get; }
        public Matrix<double> CovarianceMatrix { get; set; }

        public Cluster(int id)
        {
            ID = id;
        }
    }
}
