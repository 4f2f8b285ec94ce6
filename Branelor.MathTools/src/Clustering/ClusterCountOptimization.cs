// ClusterCountOptimization.cs

using MathNet.Numerics.LinearAlgebra;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Accord.Statistics.Distributions.Univariate;
using MathNet.Numerics;
using MathNet.Numerics.Statistics;
using Branelor.MathTools.MathNetHelpers;
using Branelor.MathTools.Optimization;

namespace Branelor.MathTools.Clustering
{
    /// <summary>
    /// Calculates the indices of comparing the within group dispersion to the between group dispersion, to get an indicator for the optimal number of clusters
    /// </summary>
    public class ClusterCountOptimization
    {
        #region Within and Between group dispersion matrices
        /// <summary>
        /// Calculates the matrix of the within group dispersion
        /// </summary>
        /// <param name="clusterTuples">list of tuples holding the group and its mean vector</param>
        public static Matrix<double> WithinGroupDispersionMatrix(List<Tuple<Matrix<double>, Vector<double>>> clusterTuples)
        {
            // initialize results
            int vecSize = clusterTuples.First().Item1.ColumnCount;
            Matrix<double> dispersion = Matrix<double>.Build.Dense(vecSize, vecSize);

            // loop clusters
            foreach (var cluster in clusterTuples)
            {
                // loop vectors
                for (int i=0; i<cluster.Item1.RowCount; i++)
                {
                    // get centered vector
                    Vector<double> centeredVector = cluster.Item1.Row(i).Subtract(cluster.Item2);

                    // add to within dispersion matrix from centered data
                    dispersion = dispersion.Add(
                        centeredVector.ToColumnMatrix().Multiply(centeredVector.ToRowMatrix())
                    );
                }
            }

            return dispersion;
        }

        /// <summary>
        /// Calculates the matrix of the between group dispersion
        /// </summary>
        /// <param name="clusterTuples">list of tuples holding number of samples and the cluster's mean vector</param>
        /// <param name="overallMean">overall mean</param>
        public static Matrix<double> BetweenGroupDispersionMatrix(List<Tuple<int, Vector<double>>> clusterTuples, Vector<double> overallMean)
        {
            // initialize results
            int vecSize = overallMean.Count;
            Matrix<double> dispersion = Matrix<double>.Build.Dense(vecSize, vecSize);

            // loop clusters
            foreach (var cluster in clusterTuples)
            {
                // get centered cluster mean vector
                Vector<double> centeredVector = cluster.Item2.Subtract(overallMean);

                // add to between dispersion matrix from centered data
                dispersion = dispersion.Add(
                    centeredVector.ToColumnMatrix().Multiply(centeredVector.ToRowMatrix()).Multiply(cluster.Item1)
                );
            }

            return dispersion;
        }
        #endregion

        #region Calinski-Harabasz-Index
        /// <summary>
        /// Calculates the Calinski-Harabasz-Index (CH-Index) from the within and between dispersion matrices
        /// It is a ratio between both measures accounting for degrees of freedom of the used number of clusters
        /// </summary>
        /// <remarks>
        /// Sometimes the CH-Index is named Variance-Ratio Criterion, it measures the cluster quality
        /// according to Calinski, not more than one extreme value should show up for a good clustering
        /// </remarks>
        /// <param name="WithinGroupDispersion">
        /// matrix of variabilities of variables within cluster (rows: from cluster 1 to n clusters ; columns: from metabolite 1 to m metabolites)
        /// </param>
        /// <param name="BetweenGroupDispersion">
        /// matrix of variabilities of variables between clusters (rows: from cluster 1 to n clusters ; columns: from metabolite 1 to m metabolites)
        /// </param>
        /// <param name="clusterCount">number of clusters</param>
        /// <param name="sampleCount">number of metaboloids</param>
        public static double CalcCHIndex(
            Matrix<double> WithinGroupDispersion,
            Matrix<double> BetweenGroupDispersion,
            int clusterCount,
            int sampleCount)
        {
            return BetweenGroupDispersion.Trace() / (clusterCount - 1) / (WithinGroupDispersion.Trace() / (sampleCount - clusterCount));
        }

        /// <summary>
        /// Finds optimal clustering by sequentially trying clusters in range of two up to upperLimitClusterCount
        /// according to the Calinski-Harabasz-Index (CH-Index)
        /// </summary>
        /// <param name="upperLimitClusterCount">number of cluster up to which should be searched</param>
        /// <param name="data">The data to be clustered, a matrix of double with one row for feature, and one column for sample</param>
        /// <returns>the cluster configuration with highest CH-Index</returns>
        public static KMeans FindOptimalClusteringCH(int upperLimitClusterCount, Matrix<double> data)
        {
            var calculator = new CHIndexCalculator(data: data);
            double bestIndex = double.MinValue;
            KMeans bestClustering = null;
            for (int clusterCount = 2; clusterCount < upperLimitClusterCount; clusterCount++)
            {
                KMeans km = new KMeans(clusterCount);
                var clustering = km.PerformClustering(data.Transpose());

                // transform kMeans clusters/centroids into needed format
                var clusters = new Dictionary<int, List<int>>();
                for (int i = 0; i < clustering.Count; i++)
                {
                    if (!clusters.ContainsKey(clustering[i]))
                        clusters[clustering[i]] = new List<int>();
                    clusters[clustering[i]].Add(i);
                }
                var clusteringSpec = new List<Tuple<List<int>, Vector<double>>>();
                foreach (var key in clusters.Keys)
                {
                    var clus = new Tuple<List<int>, Vector<double>>(clusters[key], km.Clusters[key].Centroid);
                    clusteringSpec.Add(clus);
                }

                double index = calculator.GetIndexFor(clusteringSpec);
                if (bestIndex <= index)
                {
                    bestIndex = index;
                    bestClustering = km;
                }

            }
            return bestClustering;
        }
        #endregion

        #region Hartigan-Index
        /// <summary>
        /// Calculates the Hartigan-Index (H-Index) from the within and between dispersion matrices
        /// The dispersion matrices are from k and k+1 clusters, they are compared in that way that (Hk - Hk+1) has
        /// to be less than ten, according to Hartigan; the H-Index of k clusters is given back
        /// </summary>
        /// <param name="WithinGroupDispersionK">
        /// matrix of variabilities of variables within cluster (rows: from cluster 1 to n clusters ; columns: from metabolite 1 to m metabolites)
        /// </param>
        /// <param name="WithinGroupDispersionKplus1">
        /// matrix of variabilities of variables within cluster (rows: from cluster 1 to n clusters ; columns: from metabolite 1 to m metabolites)
        /// </param>
        /// <param name="k">number of clusters for WithinGroupDispersionK</param>
        /// <param name="sampleCount">number of metabolites</param>
        public static double CalcHartiganIndex(
            Matrix<double> WithinGroupDispersionK,
            Matrix<double> WithinGroupDispersionKplus1,
            int k,
            int sampleCount)
        {
            return (WithinGroupDispersionK.Trace() / WithinGroupDispersionKplus1.Trace() - 1) * (sampleCount - k - 1);
        }

        /// <summary>
        /// Calculates the Hartigan-Index (H-Index) from the within and between group sum of squares
        /// The sum of squares are from k and k+1 clusters, they are compared in that way that (Hk - Hk+1) has
        /// to be less than ten, according to Hartigan; the H-Index of k clusters is given back
        /// </summary>
        /// <param name="WithinGroupSumOfSquaresForK">
        /// sum of squares within cluster for k clusters
        /// </param>
        /// <param name="WithinGroupSumOfSquaresForKplus1">
        /// sum of squares within cluster for k+1 clusters
        /// </param>
        /// <param name="k">number of clusters in k</param>
        /// <param name="sampleCount">number of metabolites</param>
        public static double CalcHartiganIndex(
            double WithinGroupSumOfSquaresForK,
            double WithinGroupSumOfSquaresForKplus1,
            int k,
            int sampleCount)
        {
            return (WithinGroupSumOfSquaresForK / WithinGroupSumOfSquaresForKplus1 - 1) * (sampleCount - k - 1);
        }

        /// <summary>
        /// Finds optimal clustering by sequentially trying clusters in range of two up to upperLimitClusterCount
        /// according to the Hartigan-Index
        /// </summary>
        /// <param name="upperLimitClusterCount">number of cluster up to which should be searched</param>
        /// <param name="data">The data to be clustered, a matrix of double with one row for feature, and one column for sample</param>
        /// <returns>optimal cluster number</returns>
        public static int FindOptimalClusteringHartigan(int upperLimitClusterCount, Matrix<double> data)
        {
            List<double> hIndices = new List<double>();
            double dispersionK = double.NaN;
            for (int clusterCount = 2; clusterCount < upperLimitClusterCount; clusterCount++)
            {
                KMeans km = new KMeans(clusterCount);
                var clustering = km.PerformClustering(data.Transpose());

                double nextDispersion = 0.0;
                for (int i = 0; i < clustering.Count; i++)
                {
                    double d = Distance.Euclidean(data.Row(i), km.Clusters[clustering[i]].Centroid);
                    nextDispersion += d * d;
                }

                if (double.IsNaN(dispersionK))
                {
                    dispersionK = nextDispersion;
                    continue;
                }

                double hartiganIndex = CalcHartiganIndex(
                    WithinGroupSumOfSquaresForK: dispersionK,
                    WithinGroupSumOfSquaresForKplus1: nextDispersion,
                    k: clusterCount - 1,
                    sampleCount: data.RowCount);

                hIndices.Add(hartiganIndex);

                dispersionK = nextDispersion;
            }

            if (hIndices.Count < 2)
                return 2;

            // search for largest difference between consecutive indices
            double lastDiff = double.MinValue;
            int optClustK = 0;
            for (int i = 1; i < hIndices.Count; i++)
            {
                double diff = Math.Abs(hIndices[i] - hIndices[i - 1]);
                if (lastDiff < diff)
                {
                    lastDiff = diff;
                    optClustK = i + 2; // recover number of clusters
                }
            }

            return optClustK;
        }
        #endregion

        #region Beale-Index
        /// <summary>
        /// Calculates the Beale-Index out of three within group sum of squares for cluster merge
        /// </summary>
        /// <param name="WithinGroupSumOfSquaresForM">
        /// sum of squares within cluster for merged clusters k and l
        /// </param>
        /// <param name="WithinGroupSumOfSquaresForK">
        /// sum of squares within cluster for cluster k
        /// </param>
        /// <param name="WithinGroupSumOfSquaresForL">
        /// sum of squares within cluster for cluster l
        /// </param>
        /// <param name="samplesInM">number of samples in merged cluster M</param>
        /// <param name="varCount">number of variables</param>
        public static double CalcBealeIndex(
            double WithinGroupSumOfSquaresForM,
            double WithinGroupSumOfSquaresForK,
            double WithinGroupSumOfSquaresForL,
            int samplesInM,
            int varCount)
        {
            return (WithinGroupSumOfSquaresForM / (WithinGroupSumOfSquaresForK + WithinGroupSumOfSquaresForL) - 1) /
                (Math.Pow(2.0, 2.0 / varCount) * ((samplesInM - 1.0) / (samplesInM - 2.0)) - 1);
        }

        /// <summary>
        /// Calculates critical value from Beale-Index
        /// </summary>
        /// <param name="bealeIndex">values input</param>
        /// <param name="samplesInM">number of samples in merged cluster M</param>
        /// <param name="varCount">number of variables</param>
        public static double CalcCriticalValueBealeIndex(
            double bealeIndex,
            int samplesInM,
            int varCount)
        {
            if (samplesInM > 2 && !double.IsNaN(bealeIndex))
            {
                FDistribution f = new FDistribution(varCount, (samplesInM - 2) * varCount);
                return 1 - f.DistributionFunction(bealeIndex);
            }

            return 1.0;
        }

        /// <summary>
        /// Calculates the within group dispersion of one group from the object indices of a data point
        /// </summary>
        /// <param name="data">data matrix</param>
        /// <param name="rowsInCluster">row indices to combine to cluster</param>
        public static double WithinGroupSumOfSquares(Matrix<double> data, HashSet<int> rowsInCluster)
        {
            var clusterMean = data.ColumnMeansOfSelectedRows(rowsInCluster);
            double withinClusterDispersion = 0.0;
            foreach (var i in rowsInCluster)
            {
                double d = Distance.Euclidean(data.Row(i), clusterMean);
                withinClusterDispersion += d * d;
            }
            return withinClusterDispersion;
        }
        /// <summary>
        /// Finds optimal clustering by the Beale-Index (variant of Calinski-Harabasz-Index, a form of ratio between
        /// within and between group dispersion, but not the trace)
        /// </summary>
        /// <param name="alphaBeale">alpha-Error to use for criterion value</param>
        /// <param name="data">The data to be clustered, a matrix of double with one row for feature, and one column for sample</param>
        /// <param name="agnesMethod">agglomerative linkage method to use for merging steps for comparison</param>
        /// <returns>optimal cluster number</returns>
        public static int FindOptimalClusteringBeale(
            Matrix<double> data,
            double alphaBeale = 0.1,
            HierarchicalClustering.AgglomerativeMethods agnesMethod = HierarchicalClustering.AgglomerativeMethods.Ward)
        {
            return FindOptimalClusteringCombinedIndices(data, BealeDudaIndices.Beale, agnesMethod, alphaBeale)[BealeDudaIndices.Beale];
        }

        /// <summary>
        /// Finds optimal clustering by the Beale-Index (variant of Calinski-Harabasz-Index, a form of ratio between
        /// within and between group dispersion, but not the trace)
        /// </summary>
        /// <param name="data">The data to be clustered, a matrix of double with one row for feature, and one column for sample</param>
        /// <param name="dendrogram">dendrogram/hierarchy of data</param>
        /// <param name="alphaBeale">alpha-Error to use for criterion value</param>
        /// <returns>optimal cluster number</returns>
        public static int FindOptimalClusteringBeale(
            Matrix<double> data,
            Dendrogram dendrogram,
            double alphaBeale = 0.1)
        {
            return FindOptimalClusteringCombinedIndices(
                data,
                BealeDudaIndices.Beale,
                dendrogram: dendrogram,
                alphaBeale: alphaBeale)[BealeDudaIndices.Beale];
        }
        #endregion
        #region Duda-Hart-Index
        /// <summary>
        /// Calculates the Duda-Hart-Index out of three within group sum of squares for cluster merge
        /// </summary>
        /// <param name="WithinGroupSumOfSquaresForM">
        /// sum of squares within cluster for merged clusters k and l
        /// </param>
        /// <param name="WithinGroupSumOfSquaresForK">
        /// sum of squares within cluster for cluster k
        /// </param>
        /// <param name="WithinGroupSumOfSquaresForL">
        /// sum of squares within cluster for cluster l
        /// </param>
        public static double CalcDHIndex(
            double WithinGroupSumOfSquaresForM,
            double WithinGroupSumOfSquaresForK,
            double WithinGroupSumOfSquaresForL)
        {
            return (WithinGroupSumOfSquaresForK + WithinGroupSumOfSquaresForL) / WithinGroupSumOfSquaresForM;
        }

        /// <summary>
        /// Calculates critical value from Duda-Hart-Index
        /// according to https://en.wikipedia.org/wiki/Standard_normal_table
        /// </summary>
        /// <param name="samplesInM">number of samples in merged cluster M</param>
        /// <param name="varCount">number of variables</param>
        /// <param name="standardNormalScore">standard normal score, usually between two and three (corresponds to 0.95)</param>
        public static double CalcCriticalValueDHIndex(
                int samplesInM,
                int varCount,
                double standardNormalScore = 3.2)
        {
            return 1 - (2.0 / (varCount * Math.PI))
                - standardNormalScore * Math.Sqrt(2.0 / (samplesInM * varCount) * (1 - 8.0 / (varCount * Math.PI * Math.PI)));
        }

        /// <summary>
        /// Finds optimal clustering by the Duda-Hart Index (a form of ratio between within and between group dispersion threshold comparison)
        /// </summary>
        /// <param name="data">The data to be clustered, a matrix of double with one row for feature, and one column for sample</param>
        /// <param name="agnesMethod">agglomerative linkage method to use for merging step results</param>
        /// <param name="standardNormalScore">standard normal score, usually between two and three (corresponds to 0.95)</param>
        /// <returns>optimal cluster number</returns>
        public static int FindOptimalClusteringDH(
            Matrix<double> data,
            HierarchicalClustering.AgglomerativeMethods agnesMethod = HierarchicalClustering.AgglomerativeMethods.Ward,
            double standardNormalScore = 3.2)
        {
            return FindOptimalClusteringCombinedIndices(
                data,
                BealeDudaIndices.DudaHart,
                agnesMethod,
                alphaBeale: 0.1,
                standardNormalScore: standardNormalScore)[BealeDudaIndices.DudaHart];
        }

        /// <summary>
        /// Finds optimal clustering by the Duda-Hart Index (a form of ratio between within and between group dispersion threshold comparison)
        /// </summary>
        /// <param name="data">The data to be clustered, a matrix of double with one row for feature, and one column for sample</param>
        /// <param name="dendrogram">hierarchy of data to be clustered, a matrix of double with one row for feature, and one column for sample</param>
        /// <param name="standardNormalScore">standard normal score, usually between two and three (corresponds to 0.95)</param>
        /// <returns>optimal cluster number</returns>
        public static int FindOptimalClusteringDH(
            Matrix<double> data,
            Dendrogram dendrogram,
            double standardNormalScore = 3.2)
        {
            return FindOptimalClusteringCombinedIndices(
                data,
                BealeDudaIndices.DudaHart,
                dendrogram: dendrogram,
                alphaBeale: 0.1,
                standardNormalScore: standardNormalScore)[BealeDudaIndices.DudaHart];
        }
        #endregion
        #region Pseudo-t^2
        /// <summary>
        /// Calculates the pseudo-t^2 index from three within group sum of squares out of a hierarchical clustering merge procedure
        /// <param name="WithinGroupSumOfSquaresForM">
        /// sum of squares within cluster for merged clusters k and l
        /// </param>
        /// <param name="WithinGroupSumOfSquaresForK">
        /// sum of squares within cluster for cluster k
        /// </param>
        /// <param name="WithinGroupSumOfSquaresForL">
        /// sum of squares within cluster for cluster l
        /// </param>
        /// <param name="samplesInK">number of samples in cluster k</param>
        /// <param name="samplesInL">number of samples in cluster l</param>
        /// </summary>
        public static double CalcPseudot2(
            double WithinGroupSumOfSquaresForM,
            double WithinGroupSumOfSquaresForK,
            double WithinGroupSumOfSquaresForL,
            int samplesInK,
            int samplesInL)
        {
            return (WithinGroupSumOfSquaresForM / (WithinGroupSumOfSquaresForK + WithinGroupSumOfSquaresForL) - 1) *
                (samplesInK + samplesInL - 2);
        }

        /// <summary>
        /// Calculates critical value of the Pseudo-t^2 index from the critical value of the Duda-Hart-Index
        /// </summary>
        /// <param name="criticalValueDHIndex">critical value from Duda-Hart index</param>
        /// <param name="samplesInK">number of samples in cluster k</param>
        /// <param name="samplesInL">number of samples in cluster l</param>
        public static double CalcCriticalValuePseudot2(
            double criticalValueDHIndex,
            int samplesInK,
            int samplesInL)
        {
            return (1 / criticalValueDHIndex - 1) * (samplesInK + samplesInL - 2);
        }

        /// <summary>
        /// Finds optimal clustering by the Pseudo-t^2 criterion on the Duda-Hart Index result (both being a form of ratio between within and between group dispersion threshold comparison)
        /// This is recommended as a criterion for merging further steps when using hierarchical algorithms like "Ward", which is the usual agglomerative method here
        /// </summary>
        /// <param name="data">The data to be clustered, a matrix of double with one row for feature, and one column for sample</param>
        /// <param name="agnesMethod">agglomerative linkage method to use for merging sample</param>
        /// <param name="standardNormalScore">standard normal score, usually between two and three (corresponds to 0.95)</param>
        /// <returns>optimal cluster number</returns>
        public static int FindOptimalClusteringPseudot2(
            Matrix<double> data,
            HierarchicalClustering.AgglomerativeMethods agnesMethod = HierarchicalClustering.AgglomerativeMethods.Ward,
            double standardNormalScore = 3.2)
        {
            return FindOptimalClusteringCombinedIndices(
                data,
                BealeDudaIndices.Pseudot2,
                agnesMethod,
                alphaBeale: 0.1,
                standardNormalScore: standardNormalScore)[BealeDudaIndices.Pseudot2];
        }

        /// <summary>
        /// Finds optimal clustering by the Pseudo-t^2 criterion on the Duda-Hart Index result (both being a form of ratio between within and between group dispersion threshold comparison)
        /// This is recommended as a criterion for merging further steps when using hierarchical algorithms like "Ward", which is the usual agglomerative method here
        /// </summary>
        /// <param name="data">The data to be clustered, a matrix of double with one row for feature, and one column for sample</param>
        /// <param name="dendrogram">hierarchy of data to be clustered, a matrix of double with one row for feature, and one column for sample</param>
        /// <param name="standardNormalScore">standard normal score, usually between two and three (corresponds to 0.95)</param>
        /// <returns>optimal cluster number</returns>
        public static int FindOptimalClusteringPseudot2(
            Matrix<double> data,
            Dendrogram dendrogram,
            double standardNormalScore = 3.2)
        {
            return FindOptimalClusteringCombinedIndices(
                data,
                BealeDudaIndices.Pseudot2,
                dendrogram: dendrogram,
                alphaBeale: 0.1,
                standardNormalScore: standardNormalScore)[BealeDudaIndices.Pseudot2];
        }
        #endregion
        /// <summary>
        /// Finds optimal clustering by the Beale-, Duda-Hart, and Pseudo-t2-Indices (variants of Calinski-Harabasz-Index, forms of ratio between
        /// within and between group dispersion)
        /// </summary>
        /// <param name="data">The data to be clustered, a matrix of double with one row for feature, and one column for sample</param>
        /// <param name="indices">indices to calculate, may contain combinations of the flags in the enum "BealeDudaIndices"</param>
        /// <param name="agnesMethod">agglomerative linkage method to use for merging sample</param>
        /// <param name="alphaBeale">alpha-Error to use for criterion value</param>
        /// <param name="standardNormalScore">standard normal score, usually between two and three (corresponds to 0.95)</param>
        /// <returns>optimal cluster number</returns>
        public static Dictionary<BealeDudaIndices, int> FindOptimalClusteringCombinedIndices(
            Matrix<double> data,
            BealeDudaIndices indices,
            HierarchicalClustering.AgglomerativeMethods agnesMethod = HierarchicalClustering.AgglomerativeMethods.Ward,
            double alphaBeale = 0.1,
            double standardNormalScore = 3.2)
        {
            // create full distance matrix for hiercharchical clustering
            var distMat = data.DistanceMatrixAlongRows(Distance.Euclidean);
            var dendro = new Dendrogram(agnesMethod, distMat);
            return FindOptimalClusteringCombinedIndices(
                data,
                indices,
                dendro,
                alphaBeale,
                standardNormalScore);
        }

        /// <summary>
        /// Finds optimal clustering by the Beale-, Duda-Hart, and Pseudo-t2-Indices (variants of Calinski-Harabasz-Index, forms of ratio between
        /// within and between group dispersion)
        /// </summary>
        /// <param name="data">The data to be clustered, a matrix of double with one row for feature, and one column for sample</param>
        /// <param name="indices">indices to calculate, may contain combinations of the flags in the enum "BealeDudaIndices"</param>
        /// <param name="dendrogram">dendrogram of hierachical clustered distance matrix of data to be clustered</param>
        /// <param name="alphaBeale">alpha-Error to use for criterion value</param>
        /// <param name="standardNormalScore">standard normal score, usually between two and three (corresponds to 0.95)</param>
        /// <returns>optimal cluster number</returns>
        public static Dictionary<BealeDudaIndices, int> FindOptimalClusteringCombinedIndices(
            Matrix<double> data,
            BealeDudaIndices indices,
            Dendrogram dendrogram,
            double alphaBeale = 0.1,
            double standardNormalScore = 3.2)
        {
            // initialize results and intermediate variables
            var withinGroupSumOfSquares = new Dictionary<int, double>();
            var dendroSplitEnumerator = dendrogram.NextSplit.GetEnumerator();
            withinGroupSumOfSquares[dendrogram.RootNode] = WithinGroupSumOfSquares(data, new HashSet<int>(Enumerable.Range(0, data.RowCount)));
            var currentNodes = new HashSet<int> { dendrogram.RootNode };

            // check if indices are available
            var clusterIndex = new Dictionary<BealeDudaIndices, int>();
            foreach (BealeDudaIndices flag in Enum.GetValues(typeof(BealeDudaIndices)))
            {
                if ((indices & flag) == flag)
                {
                    clusterIndex[flag] = 0;
                }
            }

            // go through merge results
            while (clusterIndex.Values.Any(x => x == 0) && dendroSplitEnumerator.MoveNext())
            {
                // calculate merge at next enumerator
                withinGroupSumOfSquares[dendroSplitEnumerator.Current.Item2] = WithinGroupSumOfSquares(data, new HashSet<int>(dendrogram.GetContainedLeafs(dendroSplitEnumerator.Current.Item2)));
                withinGroupSumOfSquares[dendroSplitEnumerator.Current.Item3] = WithinGroupSumOfSquares(data, new HashSet<int>(dendrogram.GetContainedLeafs(dendroSplitEnumerator.Current.Item3)));

                // bookkeeping present nodes/clusters in current hierarchy
                currentNodes.Remove(dendroSplitEnumerator.Current.Item1);
                currentNodes.Add(dendroSplitEnumerator.Current.Item2);
                currentNodes.Add(dendroSplitEnumerator.Current.Item3);

                // calculate indices, if above alpha, return number of clusters in hierarchical step before,
                // which was below/equal to alpha, so hierarchical clustering has the full number of clusters in hierarchy at call
                var withinGroupSumOfSquaresMerged = withinGroupSumOfSquares[dendroSplitEnumerator.Current.Item1];
                var withinGroupSumOfSquaresMergedOne = withinGroupSumOfSquares[dendroSplitEnumerator.Current.Item2];
                var withinGroupSumOfSquaresMergedTwo = withinGroupSumOfSquares[dendroSplitEnumerator.Current.Item3];
                if (clusterIndex.ContainsKey(BealeDudaIndices.Beale) && clusterIndex[BealeDudaIndices.Beale] == 0 &&
                    CalcCriticalValueBealeIndex(
                        bealeIndex: CalcBealeIndex(
                            withinGroupSumOfSquaresMerged,
                            withinGroupSumOfSquaresMergedOne,
                            withinGroupSumOfSquaresMergedTwo,
                            dendrogram.GetContainedLeafs(dendroSplitEnumerator.Current.Item1).Count,
                            data.ColumnCount),
                        samplesInM: dendrogram.GetContainedLeafs(dendroSplitEnumerator.Current.Item1).Count,
                        varCount: data.ColumnCount) > alphaBeale)
                {
                    clusterIndex[BealeDudaIndices.Beale] = currentNodes.Count - 1;
                }

                if (clusterIndex.ContainsKey(BealeDudaIndices.DudaHart) && clusterIndex[BealeDudaIndices.DudaHart] == 0)
                {
                    var dhIndex = CalcDHIndex(
                        WithinGroupSumOfSquaresForM: withinGroupSumOfSquaresMerged,
                        WithinGroupSumOfSquaresForK: withinGroupSumOfSquaresMergedOne,
                        WithinGroupSumOfSquaresForL: withinGroupSumOfSquaresMergedTwo);
                    var criticalValueDH = CalcCriticalValueDHIndex(
                        dendrogram.GetContainedLeafs(dendroSplitEnumerator.Current.Item1).Count,
                        data.ColumnCount,
                        standardNormalScore);
                    if (criticalValueDH <= dhIndex)
                    {
                        clusterIndex[BealeDudaIndices.DudaHart] = currentNodes.Count - 1;
                    }
                }

                if (clusterIndex.ContainsKey(BealeDudaIndices.Pseudot2) && clusterIndex[BealeDudaIndices.Pseudot2] == 0)
                {
                    var t2Index = CalcPseudot2(
                        WithinGroupSumOfSquaresForM: withinGroupSumOfSquaresMerged,
                        WithinGroupSumOfSquaresForK: withinGroupSumOfSquaresMergedOne,
                        WithinGroupSumOfSquaresForL: withinGroupSumOfSquaresMergedTwo,
                        samplesInK: dendrogram.GetContainedLeafs(dendroSplitEnumerator.Current.Item2).Count,
                        samplesInL: dendrogram.GetContainedLeafs(dendroSplitEnumerator.Current.Item3).Count);
                    var criticalValueDH = CalcCriticalValueDHIndex(
                        dendrogram.GetContainedLeafs(dendroSplitEnumerator.Current.Item1).Count,
                        data.ColumnCount,
                        standardNormalScore);
                    var criticalValueT2 = CalcCriticalValuePseudot2(
                        criticalValueDHIndex: criticalValueDH,
                        samplesInK: dendrogram.GetContainedLeafs(dendroSplitEnumerator.Current.Item2).Count,
                        samplesInL: dendrogram.GetContainedLeafs(dendroSplitEnumerator.Current.Item3).Count);
                    if (t2Index <= criticalValueT2)
                    {
                        clusterIndex[BealeDudaIndices.Pseudot2] = currentNodes.Count - 1;
                    }
                }
            }

            // fill values missing, which are not available until the end
            foreach (var k in clusterIndex.Keys.ToList())
            {
                if (clusterIndex[k] == 0)
                    clusterIndex[k] = currentNodes.Count;
            }

            return clusterIndex;
        }

        #region MDL for K-Means
        public static int FindOptimalClusteringMDLforKMeans(int upperLimitClusterCount, Matrix<double> data)
        {
            List<double> mdlSums = new List<double>();
            for (int clusterCount = 1; clusterCount <= upperLimitClusterCount; clusterCount++)
            {
                KMeans km = new KMeans(clusterCount);
                var dataT = data.Transpose();
                km.PerformClustering(dataT);

                mdlSums.Add(MinimumDescriptionLength.MDLforKMeans(km, dataT));
            }

            double bestMDL = double.MaxValue;
            int bestIndex = 0;
            for (int i = 0; i < mdlSums.Count; i++)
            {
                if (mdlSums[i] < bestMDL)
                {
                    bestMDL = mdlSums[i];
                    bestIndex = i + 1;
                }
            }
            return bestIndex;
        }

        #endregion

        #region CH-Index calculation
        /// <summary>
        /// Calculates the Calinski-Harabasz-Index of clusterings of one fixed data set
        /// </summary>
        public class CHIndexCalculator
        {
            private Matrix<double> data;
            private double globalPopulationVariance;

            public Vector<double> GlobalMean { get; private set; }

            public double TotalSumOfSquares => globalPopulationVariance * data.RowCount;

            public CHIndexCalculator(Matrix<double> data)
            {
                this.data = data;
                calcTotalSumOfSquares();
            }

            private void calcTotalSumOfSquares()
            {
                // collect statistics per column
                var columns = new List<RunningStatistics>(data.ColumnCount);
                for (int col = 0; col < data.ColumnCount; col++)
                    columns.Add(new RunningStatistics());

                for (int row = 0; row < data.RowCount; row++)
                {
                    for (int col = 0; col < columns.Count; col++)
                        columns[col].Push(data[row, col]);
                }

                GlobalMean = Vector<double>.Build.Dense(columns.Count, j => columns[j].Mean);
                globalPopulationVariance = columns.Select(col => col.PopulationVariance).Sum();
            }

            public double CalcBetweenSumOfSquaresFromWithinSumOfSquares(double withinSumOfSquares)
            {
                return TotalSumOfSquares - withinSumOfSquares;
            }

            public double CalcWithinSumOfSquaresFromBetweenSumOfSquares(double betweenSumOfSquares)
            {
                return TotalSumOfSquares - betweenSumOfSquares;
            }

            /// <summary>
            /// sum of squared distances of all rows to the centroid of their cluster
            /// </summary>
            /// <param name="clustering">list of tuples holding the row indices of a cluster and its centroid</param>
            public double CalcWithinSumOfSquares(List<Tuple<List<int>, Vector<double>>> clustering)
            {
                double withinSumOfSquares = 0.0;
                foreach (var cluster in clustering)
                {
                    foreach (int row in cluster.Item1)
                    {
                        for (int col = 0; col < cluster.Item2.Count; col++)
                        {
                            double diff = data[row, col] - cluster.Item2[col];
                            withinSumOfSquares += diff * diff;
                        }
                    }
                }
                return withinSumOfSquares;
            }

            /// <summary>
            /// Calculates the CH-Index of the given clustering
            /// </summary>
            /// <param name="clustering">list of tuples holding the row indices of a cluster and its centroid</param>
            public double GetIndexFor(List<Tuple<List<int>, Vector<double>>> clustering)
            {
                double withinSumOfSquares = CalcWithinSumOfSquares(clustering);
                double betweenMeanSquares = CalcBetweenSumOfSquaresFromWithinSumOfSquares(withinSumOfSquares) / (clustering.Count - 1);
                double withinMeanSquares = withinSumOfSquares / (data.RowCount - clustering.Count);
                return betweenMeanSquares / withinMeanSquares;
            }
        }
        #endregion

        #region cluster indize storage
        /// <summary>
        /// stores calculated indices for later analysis of these
        /// </summary>
        public class ClusterIndices
        {
            private Dictionary<string, int> indices;
            public ImmutableHashSet<string> KnownClusterIndices;
            public int? CalinskiHarabasz
            {
                get
                {
                    if (indices.ContainsKey(nameof(CalinskiHarabasz)))
                        return indices[nameof(CalinskiHarabasz)];
                    return null;
                }
                set
                {
                    if (value == null && indices.ContainsKey(nameof(CalinskiHarabasz)))
                        indices.Remove(nameof(CalinskiHarabasz));
                    if (value != null && value > 0)
                        indices[nameof(CalinskiHarabasz)] = (int)value;
                }
            }
            public int? Hartigan
            {
                get
                {
                    if (indices.ContainsKey(nameof(Hartigan)))
                        return indices[nameof(Hartigan)];
                    return null;
                }
                set
                {
                    if (value == null && indices.ContainsKey(nameof(Hartigan)))
                        indices.Remove(nameof(Hartigan));
                    if (value != null && value > 0)
                        indices[nameof(Hartigan)] = (int)value;
                }
            }
            public int? Beale
            {
                get
                {
                    if (indices.ContainsKey(nameof(Beale)))
                        return indices[nameof(Beale)];
                    return null;
                }
                set
                {
                    if (value == null && indices.ContainsKey(nameof(Beale)))
                        indices.Remove(nameof(Beale));
                    if (value != null && value > 0)
                        indices[nameof(Beale)] = (int)value;
                }
            }
            public int? DudaHart
            {
                get
                {
                    if (indices.ContainsKey(nameof(DudaHart)))
                        return indices[nameof(DudaHart)];
                    return null;
                }
                set
                {
                    if (value == null && indices.ContainsKey(nameof(DudaHart)))
                        indices.Remove(nameof(DudaHart));
                    if (value != null && value > 0)
                        indices[nameof(DudaHart)] = (int)value;
                }
            }
            public int? Pseudot2
            {
                get
                {
                    if (indices.ContainsKey(nameof(Pseudot2)))
                        return indices[nameof(Pseudot2)];
                    return null;
                }
                set
                {
                    if (value == null && indices.ContainsKey(nameof(Pseudot2)))
                        indices.Remove(nameof(Pseudot2));
                    if (value != null && value > 0)
                        indices[nameof(Pseudot2)] = (int)value;
                }
            }
            public IEnumerable<int> CurrentIndexValues => indices.Values; //< values, which are available
            public IEnumerable<string> CurrentIndexNames => indices.Keys; //< names of values, which are available

            public ClusterIndices()
            {
                indices = new Dictionary<string, int>();
                KnownClusterIndices = new HashSet<string>
                {
                    nameof(CalinskiHarabasz),
                    nameof(Hartigan),
                    nameof(Beale),
                    nameof(DudaHart),
                    nameof(Pseudot2)
                }.ToImmutableHashSet();
            }
            /// <summary>
            /// consensus approach for number of cluster estimate after different indices anlalysis (compare "FindOptimalClusteringCombinedIndices")
            /// </summary>
            /// <param name="indices">cluster indices, which are available according to their setter</param>
            public static int CombineAnClusterNumberEstimateFromIndices(ClusterIndices indices)
            {
                // Beale-Index of one and Duda-Hart- and CH-Index smaller than three lead to assumption of only one cluster
                if (indices.Beale == 1 && indices.DudaHart < 3 && indices.CalinskiHarabasz < 3)
                    return 1;
                // for less than four clusters weight CH-, Duda-Hart- and Hartigan-Index
                if (indices.DudaHart < 4 && indices.Hartigan < 4 && indices.CalinskiHarabasz.HasValue)
                {
                    double weightCH = 0.2, weightDH = 0.4, weightH = 0.4;
                    double? weightedValue1 = weightCH * indices.CalinskiHarabasz + weightDH * indices.DudaHart;
                    double? finalWeightedValue = weightedValue1 + weightH * indices.Hartigan;
                    return (int)finalWeightedValue.Value;
                }
                // otherwise Beale does not play a role anymore,
                // take weighted mean of Duda-Hart-, Hartigan- and Pseudo-t2-Index in that case (of those which are available)
                int weightD = 5, weightHartigan = 3, weightP = 2;
                int? dudaWeight = weightD * indices.DudaHart,
                    hartiganWeight = weightHartigan * indices.Hartigan,
                    pseudot2Weight = weightP * indices.Pseudot2;
                int weightSum = (dudaWeight.HasValue ? weightD : 0) + (hartiganWeight.HasValue ? weightHartigan : 0) + (pseudot2Weight.HasValue ? weightP : 0);
                int weightedValue = ((dudaWeight ?? 0) + (hartiganWeight ?? 0) + (pseudot2Weight ?? 0)) / weightSum;
                return weightedValue;
            }
        }

        #endregion
        [Flags]
        public enum BealeDudaIndices
        {
            Beale = 1,
            DudaHart = 1 << 1,
            Pseudot2 = 1 << 2
        }
    }
}
