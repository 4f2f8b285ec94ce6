/*
 * Clusters observations stored as matrix columns by starting from one k-means cluster and
 * splitting any cluster whose data fail a normality test along the axis between two trial
 * sub-centroids. PerformClustering runs a queue of (cluster, member indices) pairs through
 * TestGaussianConformityForCluster. That method returns either the two halves of a significant
 * split or an empty list, which accepts the cluster. The accepted centroids seed one final KMeans
 * run over all observations, and each resulting cluster becomes a multivariate normal
 * distribution. The two membership methods read those distributions, so they need an earlier
 * PerformClustering call on the same instance.
 */
using Branelor.MathTools.Analysis.PCA;
using Branelor.MathTools.MathNetHelpers;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.Statistics;
using System;
using System.Collections.Generic;
using System.Linq;

using Accord.Statistics.Distributions.Univariate;
using Accord.Statistics.Testing;

namespace Branelor.MathTools.Clustering
{
	public class GMeans : IMultiDimClustering
	{
		/// <summary>
		/// One distribution per final cluster ID, created by PerformClustering; it stays null until
		/// that method has run.
		/// </summary>
		private Dictionary<int, MultivariateNormalDistribution> ClusterDistributions;


		public ClusterCollection Clusters { get; private set; }
		/// <summary>
		/// Significance level: a cluster is split when the normality test's p-value falls below it,
		/// so smaller values give fewer splits.
		/// </summary>
		private double alpha;
		public double Alpha
		{
			get
			{
				return alpha;
			}
			set
			{
				if (this.alpha != value)
				{
					this.alpha = value;
				}
			}
		}

		public GMeans() : this(alpha: 0.001) { }

		public GMeans(double alpha)
		{
			this.alpha = alpha;
			this.Clusters = null;
		}

		public bool EstimatesClusterNumber => true;

		public void SetClusterNumber(int clusterNumber)
		{
		}


		/// <summary>
		/// For one cluster the centroid is the per-dimension mean over all observation columns,
		/// stored under the collection's first key; for more clusters the centroids come from
		/// k-means++ seeding.
		/// </summary>
		private static ClusterCollection InitialClusterCollection(Matrix<double> observations, int assumedNumberOfClusters)
		{
			ClusterCollection clusProto = new ClusterCollection(assumedNumberOfClusters);
			if (assumedNumberOfClusters == 1)
			{
				Vector<double> cent = observations.RowMeans();
                Dictionary<int, Vector<double>> dict = new Dictionary<int, Vector<double>>();
				dict[clusProto.Keys.First()] = cent;
				clusProto.SetCentroids(dict);
			}
			else
			{
				clusProto.Seeding = ClusterCollection.enSeeding.KMeansPlusPlus;
				clusProto.Initialize(observations);
			}

			return clusProto;
		}

		/// <summary>
		/// Splits the selected columns with a two-centroid k-means started on either side of the
		/// given centroid, projects them onto the line joining the two resulting centroids and
		/// tests that projection for normality; a non-empty result means normality was rejected at
		/// alpha.
		/// </summary>
		private static List<(Cluster, List<int>)> TestGaussianConformityForCluster(Matrix<double> observations, List<int> selectedObs, Vector<double> centroid, double alpha)
		{
			// Rows stay dimensions and column j is observation selectedObs[j], so indices inside
			// this method are positions in selectedObs.
			Matrix<double> selectedObsMat = Matrix<double>.Build.Dense(observations.RowCount, selectedObs.Count, (i, j) => observations[i, selectedObs[j]]);
			Matrix<double> cov = selectedObsMat.CovarianceMatrixAlongRow();
			var pca = PrincipalComponentAnalysis.FromCovarianceMatrix(selectedObsMat.RowMeans(), cov);
			pca.Compute();

			// The two start points sit on either side of the centroid along PCA component 0,
			// displaced by its eigenvector times sqrt(2·eigenvalue); an eigenvalue of 8 gives a
			// factor of 4.
			Vector<double> shiftVec = Vector<double>.Build.DenseOfArray(pca.ComponentCollection[0].Eigenvector).Multiply(Math.Sqrt(2 * pca.ComponentCollection[0].Eigenvalue));
			Vector<double> alteredCentA = centroid.Add(shiftVec);
			Vector<double> alteredCentB = centroid.Subtract(shiftVec);

			KMeans kmeansSplit = new KMeans(groups: 2);
			// Setting the centroids before PerformClustering makes the split start from the two
			// shifted points.
			kmeansSplit.Clusters.SetCentroids(new Dictionary<int, Vector<double>>() { [0] = alteredCentA, [1] = alteredCentB });
			List<int> memb = kmeansSplit.PerformClustering(selectedObsMat);

			// Projecting onto this unit direction reduces the test to one dimension.
			Vector<double> unitDiffVec = kmeansSplit.Clusters[0].Centroid.Subtract(kmeansSplit.Clusters[1].Centroid).Normalize(2);
			double[] projectedData = selectedObsMat.EnumerateColumns().Select(x => x.DotProduct(unitDiffVec)).ToArray();
			var meanStd = ArrayStatistics.MeanStandardDeviation(projectedData);
			// Standardizing to zero mean and unit deviation lets the values be tested against the
			// standard normal.
			for (int i = 0; i < projectedData.Length; i++)
			{
				projectedData[i] = (projectedData[i] - meanStd.Item1) / meanStd.Item2;
			}

			double pValue;

			// Anderson–Darling is tried first; only when it throws with this exact NaN message
			// does Kolmogorov–Smirnov supply the p-value, and any other InvalidOperationException
			// propagates.
			try
			{
				pValue = new AndersonDarlingTest(projectedData, NormalDistribution.Standard).PValue;
			}
			catch (InvalidOperationException e)
			{
				if (string.Equals(e.Message, "CCDF computation generated NaN values."))
				{
					pValue = new KolmogorovSmirnovTest(projectedData, NormalDistribution.Standard).PValue;
				}
				else
				{
					throw;
				}
			}

			List<(Cluster, List<int>)> retVal = new List<(Cluster, List<int>)>();
			// Rejecting normality returns the split; otherwise the empty list tells the caller to
			// keep the cluster whole.
			if (pValue < alpha)
			{
				// In this Select overload the first lambda parameter is the assigned label and the
				// second is the position, so each group collects the positions that received one
				// label.
				var grps = memb.Select((i, cl) => new Tuple<int, int>(i, cl)).GroupBy(p => p.Item1, p => p.Item2);
				foreach (var g in grps)
				{
					// Maps positions back to column indices of the full observation matrix.
					List<int> dataPointIndicesOfCurrentGroup = g.Select(i => selectedObs[i]).ToList();
					retVal.Add((kmeansSplit.Clusters[g.Key], dataPointIndicesOfCurrentGroup));
				}
			}

			return retVal;
		}

		public List<int> PerformClustering(Matrix<double> observations)
		{
			int assumedNumberOfClusters = 1;

			if (assumedNumberOfClusters < 1)
			{
				throw new ArgumentOutOfRangeException("Assumed number of clusters has to be greater than 0!");
			}

			// With the count fixed at 1, this rejects a matrix with no columns.
			if (observations.ColumnCount < assumedNumberOfClusters)
			{
				throw new ArgumentException("There need to be at least as many observations as clusters!");
			}

			KMeans cl = new KMeans(1);
			var members = cl.PerformClustering(observations);
			List<Cluster> selectedClusters = new List<Cluster>();
			Queue<(Cluster, List<int>)> openClusters = new Queue<(Cluster, List<int>)>();
			// The queue starts with the single k-means cluster and the positions 0, 1, 2, … of its
			// membership list as member indices.
			openClusters.Enqueue((cl.Clusters.First().Value, members.Select((x, i) => i).ToList()));
			// Each dequeued cluster is either replaced by its two halves at the back of the queue
			// or accepted, so splitting goes on until no open cluster is rejected.
			while (openClusters.Count > 0)
			{
				var current = openClusters.Dequeue();

				List<(Cluster, List<int>)> result = TestGaussianConformityForCluster(observations, current.Item2, current.Item1.Centroid, this.Alpha);
				// A split is taken only with exactly two halves whose covariance matrices hold no
				// NaN; double.Equals treats NaN as equal to itself, so Exists finds such entries,
				// and any other outcome keeps the current cluster.
				if (result.Count == 2)
				{
					if (!result[0].Item1.CovarianceMatrix.Exists(i => i.Equals(double.NaN))
						&& !result[1].Item1.CovarianceMatrix.Exists(i => i.Equals(double.NaN)))
					{
						openClusters.Enqueue(result[0]);
						openClusters.Enqueue(result[1]);
						continue;
					}
				}

				selectedClusters.Add(current.Item1);
			}

			// The accepted centroids, renumbered 0..n−1, seed a final KMeans over all
			// observations, so every point is reassigned against all accepted centroids, not only
			// within the half it was split into.
			cl = new KMeans(selectedClusters.Count);
			cl.Clusters.Clear();
			for (int i = 0; i < selectedClusters.Count; i++)
			{
				Cluster newCl = new Cluster(i);
				newCl.Centroid = selectedClusters[i].Centroid;
				cl.Clusters[i] = newCl;
			}
			members = cl.PerformClustering(observations);
			this.Clusters = cl.Clusters;
			this.ClusterDistributions = new Dictionary<int, MultivariateNormalDistribution>();

			foreach (var item in this.Clusters.Values)
			{
				// Each final cluster's centroid and covariance define the density used for
				// membership scoring.
				this.ClusterDistributions[item.ID] = new MultivariateNormalDistribution(item.Centroid.ToArray(), item.CovarianceMatrix.ToArray(), inverse: true);
			}

			return members;
		}

		/// <summary>
		/// For each observation column, returns the cluster ID with the highest density together
		/// with that density; it is a raw density, not a probability normalized over clusters, so
		/// it can exceed 1.
		/// </summary>
		public List<(int, double)> GetClusterMembershipWithConfidence(Matrix<double> observations)
		{
			List<(int, double)> retVal = new List<(int, double)>(observations.ColumnCount);
			foreach (var item in observations.EnumerateColumnsIndexed())
			{
				var data = item.Item2.ToArray();
				var dense = this.ClusterDistributions
					.Select(clDist =>
					{
						double dens = clDist.Value.ProbabilityDensityFunction(data);
						return (clDist.Key, dens);
					});
				var sortedDense = dense.OrderByDescending(entry => entry.Item2);

				retVal.Add(sortedDense.First());
			}

			return retVal;
		}

		/// <summary>
		/// Like GetClusterMembershipWithConfidence, but keeps every cluster's density for each
		/// column, ordered from highest to lowest.
		/// </summary>
		public List<List<(int, double)>> GetAllClusterMembershipConfidences(Matrix<double> observations)
		{
			List<List<(int, double)>> retVal = new List<List<(int, double)>>(observations.ColumnCount);

			foreach (var item in observations.EnumerateColumnsIndexed())
			{
				var data = item.Item2.ToArray();
				var dense = this.ClusterDistributions
					.Select(clDist =>
					{
						double dens = clDist.Value.ProbabilityDensityFunction(data);
						return (clDist.Key, dens);
					});
				var sortedDense = dense.OrderByDescending(entry => entry.Item2);

				retVal.Add(sortedDense.ToList());
			}

			return retVal;
		}
	}
}
