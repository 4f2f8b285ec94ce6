/*
 * Collects sample rows and turns them into principal-component scores, with rows as samples and
 * columns as variables. AddDataMatrix stacks the new rows under the earlier ones and drops any
 * cached analysis. The analysis is built only when first needed, from per-variable means and
 * covariances, and is reused until data changes or Reset is called. Projection keeps the leading
 * component columns of the component matrix.
 */
using System;
using Branelor.MathTools.Analysis.PCA;
using Branelor.MathTools.MathNetHelpers;
using MathNet.Numerics.LinearAlgebra;
using Matrix = MathNet.Numerics.LinearAlgebra.Matrix<double>;
using Vector = MathNet.Numerics.LinearAlgebra.Vector<double>;

namespace Branelor.MathTools.FeatureSpace
{
	public class PcaFeatureSpace : IFeatureSpace
	{
		Matrix data;

		/// <summary>
		/// Cached analysis; null means no analysis matches the current data yet.
		/// </summary>
		PrincipalComponentAnalysis pca;

		public Vector Eigenvalues
		{
			get
			{
				// Returns null until CalcFeatureSpace has run, directly or through a subspace
				// call.
				return pca?.Eigenvalues;
			}
		}

		public Vector ComponentProportions
		{
			get
			{
				return pca?.ComponentProportions;
			}
		}

		public Matrix ComponentMatrix
		{
			get
			{
				return pca?.ComponentMatrix;
			}
		}

		public PcaFeatureSpace()
		{
			data = null;
		}

		public string Name
		{
			get
			{
				return "Principle Component Analysis";
			}
		}

		public string NameAbbreviation
		{
			get
			{
				return "PCA";
			}
		}

		public string ShortDescription
		{
			get
			{
				return NameAbbreviation ?? "";
			}
		}

		public void AddDataMatrix( Matrix data )
		{
			// Stack appends rows, so every added matrix must have the same column count.
			this.data = this.data == null ? data : this.data.Stack( data );
			pca = null;
		}

		public void CalcFeatureSpace()
		{
			// After transposing, each row holds one variable across all samples. The row-wise
			// helpers then give a 5x5 covariance matrix and five means for 100x5 data.
			var iPopulationData = data.Transpose(); // centering along column dimension
			var covMatrix = iPopulationData.CovarianceMatrixAlongRow(); // calculate covariance matrix along the column dimension
			var colMeans = iPopulationData.RowMeans();
			pca = PrincipalComponentAnalysis.FromCovarianceMatrix( colMeans, covMatrix );
			pca.Compute();
		}

		public Matrix GetMostDiscriminantSubspace( int dimension )
		{
			if ( data == null )
			{
				throw new ArgumentNullException( "No data provided to execute the PCA!" );
			}

			if ( dimension < 1 )
			{
				throw new ArgumentOutOfRangeException( "Number of subspace dimensions has to be at least 1!" );
			}

			if ( pca == null )
			{
				CalcFeatureSpace();
			}

			// check if the number of components requested is larger than the actual number of components
			var subspaceDimensions = Math.Min( dimension, pca.ComponentCollection.Count );

			// Retain only the first 'numVectors' subspace
			var pcaProjectionMatrix = pca.ComponentMatrix.SubMatrix( 0, pca.ComponentMatrix.RowCount, 0, subspaceDimensions );
			// For 100x5 data and a dimension of 2, the 5x2 projection yields 100x2 scores.
			return data.Multiply( pcaProjectionMatrix );
		}

		public Vector GetMostDiscriminantSubspaceProjection( Vector vector, int dimension )
		{
			if ( data == null )
			{
				throw new ArgumentNullException( "No data provided to execute the PCA!" );
			}

			if ( dimension < 1 )
			{
				throw new ArgumentOutOfRangeException( "Number of subspace dimensions has to be at least 1!" );
			}

			if ( pca == null )
			{
				CalcFeatureSpace();
			}

			// check if the number of components requested is larger than the actual number of components
			var subspaceDimensions = Math.Min( dimension, pca.ComponentCollection.Count );

			// Retain only the first 'numVectors' subspace
			var pcaProjectionMatrix = pca.ComponentMatrix.SubMatrix( 0, pca.ComponentMatrix.RowCount, 0, subspaceDimensions );
			// Computes vector times projection, so the vector needs one entry per data column.
			return pcaProjectionMatrix.LeftMultiply( vector );
		}

		public void Reset()
		{
			data = null;
			// Until more data is added, both subspace methods throw.
			pca = null;
		}
	}
}
