/*
 * Checks the clustering, feature-space, filter and statistics helpers against synthetic data whose
 * answer is known in advance. Every random source is seeded, so each test sees the same numbers on
 * every run. The clustering tests share Blobs and AssertBlobs: two well-separated groups must come
 * back as exactly two labels, split at the midpoint. DbScan, GMeans and ClusterCollection receive
 * points as columns, while the dendrogram and ClusterCountOptimization receive points as rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Accord.Statistics.Distributions.Univariate;
using Accord.Statistics.Testing;
using Branelor.MathTools.Clustering;
using Branelor.MathTools.FeatureSpace;
using Branelor.MathTools.MathNetHelpers;
using Branelor.MathTools.SignalProcessing;
using MathNet.Numerics;
using MathNet.Numerics.Distributions;
using MathNet.Numerics.LinearAlgebra;
using Xunit;

namespace Branelor.MathTools.Tests
{
    public class MathToolsTests
    {
        // n points around (0,0), then n around (10,10); one row per point
        private static Matrix<double> Blobs(int n = 20)
        {
            // Seed 7 makes every call return the same matrix, so the two Blobs(100) calls in the
            // GMeans test see identical points. The spread of 0.5 is small next to the distance of
            // 10·√2 ≈ 14.1 between the two centres.
            var noise = new Normal(0, 0.5, new Random(7));
            // Rows below n are centred at (0, 0) and the rest at (10, 10); with n = 20 that is
            // rows 0 to 19 and rows 20 to 39.
            return Matrix<double>.Build.Dense(2 * n, 2, (r, c) => (r < n ? 0 : 10) + noise.Sample());
        }

        private static void AssertBlobs(IList<int> labels)
        {
            int n = labels.Count / 2;
            // Label values are arbitrary: only the grouping is checked, one distinct label in each
            // half and different labels across the halves.
            Assert.Single(labels.Take(n).Distinct());
            Assert.Single(labels.Skip(n).Distinct());
            Assert.NotEqual(labels[0], labels[n]);
        }

        [Fact]
        public void DbScanSplitsTwoBlobs()
        {
            // Transpose turns the 40 × 2 matrix into 2 × 40, one column per point.
            var labels = new DbScan(2.0, 3).PerformClustering(Blobs().Transpose());
            AssertBlobs(labels);
            // No point may end up with the label −1.
            Assert.DoesNotContain(-1, labels);
        }

        [Fact]
        public void WardSplitsTwoBlobs()
        {
            var dendrogram = new Dendrogram(HierarchicalClustering.AgglomerativeMethods.Ward, Blobs().DistanceMatrixAlongRows(Distance.Euclidean));
            // Sorting the clusters by their smallest index makes the order independent of the
            // dendrogram; the expected clusters are indices 0 to 19 and 20 to 39.
            var clusters = dendrogram.GetClustering(2).OrderBy(c => c.Min()).ToList();
            Assert.Equal(Enumerable.Range(0, 20), clusters[0]);
            Assert.Equal(Enumerable.Range(20, 20), clusters[1]);
        }

        [Fact]
        public void GMeansSplitsTwoBlobs()
        {
            var gmeans = new GMeans();
            // Blobs(100) gives 200 points, 100 in each group.
            AssertBlobs(gmeans.PerformClustering(Blobs(100).Transpose()));
            Assert.Equal(2, gmeans.Clusters.Count);
            var confidences = gmeans.GetClusterMembershipWithConfidence(Blobs(100).Transpose());
            // Points 0 and 199 lie in different groups, so their most likely clusters (Item1) must
            // differ.
            Assert.NotEqual(confidences[0].Item1, confidences[199].Item1);
        }

        [Fact]
        public void ClusterCountOptimizationPicksTwo()
        {
            Assert.Equal(2, ClusterCountOptimization.FindOptimalClusteringDH(Blobs()));
            Assert.Equal(2, ClusterCountOptimization.FindOptimalClusteringMDLforKMeans(5, Blobs()));
        }

        [Fact]
        public void ExponentialGmmSeparatesExponentialFromGaussian()
        {
            // With x exponential at rate 1, 10 − x gives 200 values no larger than 10, piled near
            // 10 and trailing downwards. The 100 Gaussian values sit around −10, so labels must
            // split after index 200.
            var exponential = new Exponential(1.0, new Random(3)).Samples().Take(200).Select(x => 10 - x);
            var gaussian = new Normal(-10, 1, new Random(4)).Samples().Take(100);
            var labels = new ExponentialGMMClustering { FixedSeed = true }.PerformClustering(exponential.Concat(gaussian).ToList());
            Assert.Single(labels.Take(200).Distinct());
            Assert.Single(labels.Skip(200).Distinct());
            Assert.NotEqual(labels[0], labels[200]);
        }

        [Fact]
        public void WaveletRoundTripReturnsTheInput()
        {
            // 64 samples of a sine plus a slow quadratic trend.
            double[] signal = Enumerable.Range(0, 64).Select(i => Math.Sin(i * 0.3) + 0.01 * i * i).ToArray();
            foreach (DiscreteWaveletTransform.Type type in Enum.GetValues(typeof(DiscreteWaveletTransform.Type)))
            {
                // Every Type value must reproduce the input length and each sample to 8 decimal
                // places.
                double[] back = DiscreteWaveletTransform.Backward(DiscreteWaveletTransform.Forward(signal, type));
                Assert.Equal(signal.Length, back.Length);
                for (int i = 0; i < signal.Length; i++)
                    Assert.Equal(signal[i], back[i], 8);
            }
        }

        [Fact]
        public void PcaFirstComponentFollowsLargestSpread()
        {
            var noise = new Normal(0, 1, new Random(5));
            // spread 10 along (1,1)/√2, 1 across it
            var data = Matrix<double>.Build.Dense(200, 2);
            for (int r = 0; r < 200; r++)
            {
                double along = 10 * noise.Sample(), across = noise.Sample();
                // The (along, across) pair is rotated by 45°: x = (along − across)/√2 and y =
                // (along + across)/√2, so the wide axis is (1, 1)/√2.
                data[r, 0] = (along - across) / Math.Sqrt(2);
                data[r, 1] = (along + across) / Math.Sqrt(2);
            }
            var pca = new PcaFeatureSpace();
            pca.AddDataMatrix(data);
            pca.CalcFeatureSpace();
            var first = pca.ComponentMatrix.Column(0);
            // A component's sign is free, so the absolute dot product with (1, 1)/√2 is used; a
            // value above 0.99 means within about 8° of that axis.
            Assert.True(Math.Abs(first[0] + first[1]) / Math.Sqrt(2) > 0.99);
            // Variances of 100 and 1 give an expected share of 100/101 ≈ 0.99; the test asks only
            // for 0.9, leaving room for sampling error.
            Assert.True(pca.ComponentProportions[0] > 0.9);
        }

        [Fact]
        public void NearestIn1DHandlesEqualCentroids()
        {
            var clusters = new ClusterCollection(2);
            clusters.SetCentroids(new Dictionary<int, Vector<double>> { [0] = Vector<double>.Build.Dense(1, 3.0), [1] = Vector<double>.Build.Dense(1, 3.0) });
            // The 1 × 2 matrix holds two 1-D points, 1 and 5. Each is 2 from both centroids, and
            // both ties must resolve to cluster 0.
            Assert.Equal(new[] { 0, 0 }, clusters.Nearest(Matrix<double>.Build.DenseOfArray(new double[,] { { 1, 5 } })));
        }

        [Fact]
        public void CombinedIndicesEstimateWithoutCalinskiHarabasz()
        {
            // CalinskiHarabasz is left unset; the three indices that are set all agree on 2.
            var indices = new ClusterCountOptimization.ClusterIndices { DudaHart = 2, Hartigan = 2, Pseudot2 = 2 };
            Assert.Equal(2, ClusterCountOptimization.ClusterIndices.CombineAnClusterNumberEstimateFromIndices(indices));
        }

        [Fact]
        public void CombinedIndicesEstimateWithoutPseudot2()
        {
            // Here Pseudot2 is also unset; the two remaining indices agree on 5.
            var indices = new ClusterCountOptimization.ClusterIndices { DudaHart = 5, Hartigan = 5 };
            Assert.Equal(5, ClusterCountOptimization.ClusterIndices.CombineAnClusterNumberEstimateFromIndices(indices));
        }

        [Fact]
        public void SplitSetsDifferWhenFirstHasMoreSplits()
        {
            var three = new List<DendrogramEntry> { new DendrogramEntry(3, 0, 1, 1.0), new DendrogramEntry(4, 3, 2, 2.0) };
            var two = new List<DendrogramEntry> { new DendrogramEntry(3, 0, 1, 1.0) };
            // The second list holds only the first entry of the first, so the extra split must
            // make the two sets unequal.
            Assert.False(HierarchicalClustering.EqualSetsOfNonTrivialSplits(three, two));
        }

        [Fact]
        public void PcaAddsSecondMatrixAsMoreSamples()
        {
            var pca = new PcaFeatureSpace();
            pca.AddDataMatrix(Blobs().SubMatrix(0, 20, 0, 2));
            pca.AddDataMatrix(Blobs().SubMatrix(20, 20, 0, 2));
            // The two 20-row matrices add up to 40 samples, and the subspace has one row per
            // sample.
            Assert.Equal(40, pca.GetMostDiscriminantSubspace(2).RowCount);
            // ComponentMatrix has one row per input variable, so 2.
            Assert.Equal(2, pca.ComponentMatrix.RowCount);
        }

        [Fact]
        public void DwtProjectionMatchesSubspaceWidth()
        {
            var signals = Matrix<double>.Build.Dense(8, 10, (r, c) => Math.Sin(c + r));
            var dwt = new DwtFeatureSpace();
            dwt.AddDataMatrix(signals);
            // Twelve dimensions are requested. The projection of one row must have as many values
            // as the subspace has columns, whatever count that is.
            Assert.Equal(dwt.GetMostDiscriminantSubspace(12).ColumnCount, dwt.GetMostDiscriminantSubspaceProjection(signals.Row(0), 12).Count);
        }

        [Fact]
        public void CenteringSparseMatrixShiftsZeros()
        {
            // column means 0, 0, 2
            var sparse = Matrix<double>.Build.SparseOfArray(new double[,] { { 1, 1, 0 }, { -1, -1, 4 } });
            // The means are 0, 0 and 2, so the unstored zero in row 0, column 2 must become −2.
            // Centring therefore has to reach entries the sparse matrix does not store.
            sparse.CenterByColumnInPlace();
            Assert.Equal(new double[,] { { 1, 1, -2 }, { -1, -1, 2 } }, sparse.ToArray());
        }

        [Fact]
        public void NormalityTestsTellNormalFromUniform()
        {
            double[] normal = new Normal(0, 1, new Random(1)).Samples().Take(200).ToArray();
            // A uniform distribution on ±√3 has mean 0 and variance (2√3)²/12 = 1, the same as the
            // standard normal, so only its shape tells it apart.
            double[] uniform = new ContinuousUniform(-Math.Sqrt(3), Math.Sqrt(3), new Random(2)).Samples().Take(2000).ToArray();
            // For the normal sample, neither test may reject the standard normal at 0.05.
            Assert.True(new KolmogorovSmirnovTest(normal, NormalDistribution.Standard).PValue > 0.05);
            Assert.True(new AndersonDarlingTest(normal, NormalDistribution.Standard).PValue > 0.05);
            // For the uniform sample, both tests must reject the standard normal below 0.01.
            Assert.True(new KolmogorovSmirnovTest(uniform, NormalDistribution.Standard).PValue < 0.01);
            Assert.True(new AndersonDarlingTest(uniform, NormalDistribution.Standard).PValue < 0.01);
        }

        [Fact]
        public void FirFilterPassesLowToneAndDampsHighTone()
        {
            var window = KaiserWindow.Compute(31, 5);
            // Dividing the 31-tap Kaiser window by its sum gives a gain of 1 at zero frequency, so
            // a slow tone keeps an amplitude near 1.
            var lowPass = window.Divide(window.Sum());
            double Amplitude(Func<int, double> tone) =>
                new FirFilter(lowPass).Process(Enumerable.Range(0, 400).Select(tone)).Skip(100).Max(Math.Abs);
            // A tone with a period of 200 samples must pass with a peak above 0.9.
            Assert.True(Amplitude(i => Math.Sin(2 * Math.PI * i / 200)) > 0.9);
            // π·i/2 is a tone with a period of 4 samples, a quarter of the sample rate, and its
            // peak must fall below 0.05.
            Assert.True(Amplitude(i => Math.Sin(Math.PI * i / 2 + 0.5)) < 0.05);
        }
    }
}
