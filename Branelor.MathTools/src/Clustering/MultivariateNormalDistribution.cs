using System;
using System.Linq;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Factorization;

namespace Branelor.MathTools.Clustering
{
	/// <summary>
	/// Multivariate normal distribution given by its mean and covariance matrix.
	/// </summary>
	public class MultivariateNormalDistribution
	{
		private readonly Vector<double> mean;
		private readonly Cholesky<double> cholesky;
		private readonly Matrix<double> inverseCovariance;
		private readonly double logNormalization;

		/// <param name="inverse">
		/// true: invert the covariance once, as a pseudo-inverse, so a singular covariance (e.g. a flat cluster) still gives
		/// a density on its subspace; false: solve with the Cholesky factor of the covariance at each evaluation.
		/// </param>
		public MultivariateNormalDistribution( double[] mean, double[,] covariance, bool inverse = false )
		{
			this.mean = Vector<double>.Build.DenseOfArray( mean );
			var covarianceMatrix = Matrix<double>.Build.DenseOfArray( covariance );

			double logDeterminant;
			int rank;
			if ( inverse )
			{
				var svd = covarianceMatrix.Svd( true );
				double tolerance = svd.S.Maximum() * mean.Length * 1e-12;
				var s = svd.S.Map( x => x > tolerance ? x : 0.0 );
				rank = s.Count( x => x > 0 );
				logDeterminant = s.Where( x => x > 0 ).Sum( Math.Log );
				inverseCovariance = svd.VT.TransposeThisAndMultiply( Matrix<double>.Build.DiagonalOfDiagonalVector( s.Map( x => x > 0 ? 1.0 / x : 0.0 ) ) ).Multiply( svd.U.Transpose() );
			}
			else
			{
				rank = mean.Length;
				cholesky = covarianceMatrix.Cholesky();
				logDeterminant = cholesky.DeterminantLn;
			}

			logNormalization = -0.5 * ( rank * Math.Log( 2 * Math.PI ) + logDeterminant );
		}

		public double ProbabilityDensityFunction( double[] x )
		{
			var d = Vector<double>.Build.DenseOfArray( x ) - mean;
			double mahalanobis = inverseCovariance != null ? d.DotProduct( inverseCovariance * d ) : d.DotProduct( cholesky.Solve( d ) );
			return Math.Exp( logNormalization - 0.5 * mahalanobis );
		}
	}
}
