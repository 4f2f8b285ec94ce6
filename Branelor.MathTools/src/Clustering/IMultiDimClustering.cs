using System.Collections.Generic;
using MathNet.Numerics.LinearAlgebra;

namespace Branelor.MathTools.Clustering
{
    /// <summary>
    /// A clustering of multi-dimensional observations (one column per observation).
    /// </summary>
    public interface IMultiDimClustering
    {
        bool EstimatesClusterNumber { get; }

        List<int> PerformClustering(Matrix<double> observations);
    }
}
