using System.Collections.Generic;

namespace Branelor.MathTools.Clustering
{
    /// <summary>
    /// A clustering of one-dimensional values.
    /// </summary>
    public interface I1DClustering
    {
        List<int> PerformClustering(List<double> values);
    }
}
