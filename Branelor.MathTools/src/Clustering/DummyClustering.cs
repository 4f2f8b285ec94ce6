/*
 * Ignores the input values and returns the list given to the constructor, the same list instance
 * on every call.
 */
using System.Collections.Generic;
using MathNet.Numerics.LinearAlgebra;

namespace Branelor.MathTools.Clustering
{
    public class DummyClustering : I1DClustering
    {
        private readonly List<int> clusters;

        public DummyClustering(List<int> clusters)
        {
            this.clusters = clusters;
        }

        public List<int> PerformClustering(List<double> values)
        {
            return clusters;
        }
    }
}
