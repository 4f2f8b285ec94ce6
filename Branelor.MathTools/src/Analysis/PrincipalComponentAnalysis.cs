using System.Collections.Generic;
using System.Linq;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Factorization;

namespace Branelor.MathTools.Analysis.PCA
{
	/// <summary>
	/// One principal component: a unit eigenvector of the covariance matrix and its eigenvalue (the variance along it).
	/// </summary>
	public class PrincipalComponent
	{
		public double[] Eigenvector { get; }

		public double Eigenvalue { get; }

		public PrincipalComponent( double[] eigenvector, double eigenvalue )
		{
			Eigenvector = eigenvector;
			Eigenvalue = eigenvalue;
		}
	}

	/// <summary>
	/// Principal component analysis from a covariance matrix; the components are sorted by descending eigenvalue.
	/// </summary>
	public class PrincipalComponentAnalysis
	{
		private readonly Vector<double> mean;
		private readonly Matrix<double> covariance;

		public List<PrincipalComponent> ComponentCollection { get; private set; }

		public Vector<double> Eigenvalues { get; private set; }

		public Vector<double> ComponentProportions { get; private set; }

		/// <summary>
		/// The eigenvectors as columns, in the order of <see cref="ComponentCollection"/>.
		/// </summary>
		public Matrix<double> ComponentMatrix { get; private set; }

		private PrincipalComponentAnalysis( Vector<double> mean, Matrix<double> covariance )
		{
			this.mean = mean;
			this.covariance = covariance;
		}

		public static PrincipalComponentAnalysis FromCovarianceMatrix( Vector<double> mean, Matrix<double> covariance )
		{
			return new PrincipalComponentAnalysis( mean, covariance );
		}

		public void Compute()
		{
			var evd = covariance.Evd( Symmetricity.Symmetric );
			int[] order = Enumerable.Range( 0, covariance.RowCount ).OrderByDescending( i => evd.EigenValues[ i ].Real ).ToArray();

			ComponentCollection = order.Select( i => new PrincipalComponent( evd.EigenVectors.Column( i ).ToArray(), evd.EigenValues[ i ].Real ) ).ToList();
			Eigenvalues = Vector<double>.Build.Dense( order.Length, i => ComponentCollection[ i ].Eigenvalue );
			ComponentProportions = Eigenvalues.Divide( Eigenvalues.Sum() );
			ComponentMatrix = Matrix<double>.Build.Dense( covariance.RowCount, order.Length, ( r, c ) => ComponentCollection[ c ].Eigenvector[ r ] );
		}
	}
}
