using System;
using System.Collections.Generic;
using System.Linq;
using Branelor.MathTools.Clustering;
using MathNet.Numerics.LinearAlgebra;

namespace Branelor.MathTools.Optimization
{
	/// <summary>
	/// Description lengths of clustering models, in nats; the smaller, the better the model.
	/// </summary>
	public static class MinimumDescriptionLength
	{
		/// <summary>
		/// Two-part description length of a k-means clustering read as a mixture of spherical Gaussians with one common
		/// variance: the negative log-likelihood of the data plus (p/2)·ln N for the p free parameters
		/// (k-1 weights, k·d centroid coordinates, one variance).
		/// </summary>
		/// <param name="kMeans">a k-means that has clustered <paramref name="data"/></param>
		/// <param name="data">the observations, one row per feature and one column per observation</param>
		public static double MDLforKMeans( KMeans kMeans, Matrix<double> data )
		{
			int n = data.ColumnCount;
			int d = data.RowCount;
			int k = kMeans.Clusters.Count;
			List<int> membership = kMeans.Clusters.Nearest( data );

			double squaredErrors = 0.0;
			for ( int i = 0; i < n; i++ )
			{
				var diff = data.Column( i ) - kMeans.Clusters[ membership[ i ] ].Centroid;
				squaredErrors += diff.DotProduct( diff );
			}
			double variance = squaredErrors / ( (double)n * d );

			double logLikelihood = membership.GroupBy( m => m ).Sum( g => g.Count() * Math.Log( (double)g.Count() / n ) )
				- 0.5 * n * d * ( Math.Log( 2 * Math.PI * variance ) + 1 );

			int parameters = ( k - 1 ) + k * d + 1;
			return -logLikelihood + 0.5 * parameters * Math.Log( n );
		}
	}
}
