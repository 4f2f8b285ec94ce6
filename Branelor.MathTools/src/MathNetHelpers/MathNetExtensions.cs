using System;
using System.Collections.Generic;
using System.Linq;
using Branelor.MathTools;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;
using MathNet.Numerics.Statistics;
namespace Branelor.MathTools.MathNetHelpers
{
	/// <summary>
	/// Further additions to math.net matrix class
	/// </summary>
	public static class MathNetExtensions
	{
		#region conversion

		/// <summary>
		/// Wraps the specified array into a dense vector, or copies it into a new dense vector.
		/// </summary>
		/// <param name="vector"></param>
		/// <param name="createCopy">Whether the array content is copied instead of used directly as storage</param>
		/// <returns></returns>
		public static Vector<double> ToVector( this double[] vector, bool createCopy = false )
		{
			if ( createCopy )
			{
				return Vector<double>.Build.DenseOfArray( vector );
			}

			return Vector<double>.Build.Dense( vector );
		}

		/// <summary>
		/// Wraps the specified complex array into a dense vector, or copies it into a new dense vector.
		/// </summary>
		/// <param name="vector"></param>
		/// <param name="createCopy">Whether the array content is copied instead of used directly as storage</param>
		/// <returns></returns>
		public static Vector<System.Numerics.Complex> ToVector( this System.Numerics.Complex[] vector, bool createCopy = false )
		{
			if ( createCopy )
			{
				return Vector<System.Numerics.Complex>.Build.DenseOfArray( vector );
			}

			return Vector<System.Numerics.Complex>.Build.Dense( vector );
		}

		/// <summary>
		/// Copies the specified two-dimensional array into a new dense matrix.
		/// </summary>
		/// <param name="matrix"></param>
		/// <returns></returns>
		public static Matrix<double> ToMatrix( this double[,] matrix )
		{
			return Matrix<double>.Build.DenseOfArray( matrix );
		}
		#endregion

		#region vector functions

		#region row/column means (independent of correlation of variables)

		/// <summary>
		/// Computes the mean across rows for each column vector leaving the column dimension the same. Returning a vector that is the same length as the column dimension.
		/// </summary>
		/// <remarks>
		/// This is what you want to call to calculate the means of all measured entities across the rows.
		/// In order to take the mean of the entities themselves the matrix has to be passed transposed.
		/// </remarks>
		/// <param name="matrix"></param>
		/// <returns></returns>
		public static Vector<double> RowMeans( this Matrix<double> matrix )
		{
			return matrix.RowSums().Divide( matrix.ColumnCount ) as Vector<double>;
		}

		/// <summary>
		/// Computes the mean across rows for each column vector leaving the column dimension the same. But considering only the columns selected. 
		/// Returning a vector that is the same length as the column dimension.
		/// </summary>
		/// <remarks>
		/// This is a custom function based on the math.net numerics library.
		/// </remarks>
		/// <param name="matrix"></param>
		/// <param name="selectedColumns"></param>
		/// <returns></returns>
		public static Vector<double> RowMeansOfSelectedColumns( this Matrix<double> matrix, HashSet<int> selectedColumns )
		{
			var rowMeans = Vector<double>.Build.Dense( matrix.RowCount, 0 );
			for ( int c = 0; c < matrix.ColumnCount; c++ )
			{
				if ( selectedColumns.Contains( c ) )
				{
					for ( int r = 0; r < matrix.RowCount; r++ )
					{
						rowMeans[ r ] += matrix[ r, c ];
					}
				}
			}

			return rowMeans.Divide( selectedColumns.Count );
		}

		/// <summary>
		/// Computes the mean across columns for each row vector leaving the row dimension the same. Returning a vector that is the same length as the row dimension.
		/// </summary>
		/// <remarks>
		/// This is what you want to call to calculate the means of all measured entities across the columns.
		/// In order to take the mean of the entities themselves the matrix has to be passed transposed.
		/// </remarks>
		/// <param name="matrix"></param>
		/// <returns></returns>
		public static Vector<double> ColumnMeans( this Matrix<double> matrix )
		{
			return matrix.ColumnSums().Divide( matrix.RowCount ) as Vector<double>;
		}

		/// <summary>
		/// Computes the mean across columns for each row vector leaving the row dimension the same. But considering only the rows selected. 
		/// Returning a vector that is the same length as the row dimension.
		/// </summary>
		/// <remarks>
		/// This is a custom function based on the math.net numerics library.
		/// </remarks>
		/// <param name="matrix"></param>
		/// <param name="selectedRows"></param>
		/// <returns></returns>
		public static Vector<double> ColumnMeansOfSelectedRows( this Matrix<double> matrix, HashSet<int> selectedRows )
		{
			var colMeans = Vector<double>.Build.Dense( matrix.ColumnCount, 0 );
			for ( int r = 0; r < matrix.RowCount; r++ )
			{
				if ( selectedRows.Contains( r ) )
				{
					for ( int c = 0; c < matrix.ColumnCount; c++ )
					{
						colMeans[ c ] += matrix[ r, c ];
					}
				}
			}

			return colMeans.Divide( selectedRows.Count );
		}
		#endregion
		#endregion

		#region matrix functions

		#region centering

		/// <summary>
		/// Centers the specified matrix into a new matrix by subtracting the row space mean vector (i.e. the column mean vector).
		/// </summary>
		/// <param name="matrix"></param>
		/// <returns></returns>
		public static Matrix<double> CenterByRow( this Matrix<double> matrix )
		{
			var resultMatrix = Matrix<double>.Build.DenseOfMatrix( matrix );
			CenterByRowInPlace( resultMatrix );
			return resultMatrix;
		}

		/// <summary>
		/// Centers the other matrix into the specified matrix by subtracting the row space mean vector (i.e. the column mean vector).
		/// The manipulation is done in place and no new matrix is created.
		/// </summary>
		/// <param name="matrix"></param>
		/// <returns></returns>
		public static void CenterByRowInPlace( this Matrix<double> matrix )
		{
			var rowMeans = matrix.RowMeans();
			SubtractRowVectorInPlace( matrix, rowMeans );
		}

		/// <summary>
		/// Centers the specified matrix into a new matrix by subtracting the column space mean vector (i.e. the row mean vector).
		/// </summary>
		/// <param name="matrix"></param>
		/// <returns></returns>
		public static Matrix<double> CenterByColumn( this Matrix<double> matrix )
		{
			var resultMatrix = Matrix<double>.Build.DenseOfMatrix( matrix );
			CenterByColumnInPlace( resultMatrix );
			return resultMatrix;
		}

		/// <summary>
		/// Centers the other matrix into the specified matrix by subtracting the column space mean vector (i.e. the row mean vector).
		/// The manipulation is done in place and no new matrix is created.
		/// </summary>
		/// <param name="matrix"></param>
		/// <returns></returns>
		public static void CenterByColumnInPlace( this Matrix<double> matrix )
		{
			var colMeans = matrix.ColumnMeans();
			SubtractColumnVectorInPlace( matrix, colMeans );
		}

		/// <summary>
		/// Center by column vector in own new matrix.
		/// </summary>
		/// <param name="matrix">Matrix to center with column vector</param>
		/// <param name="colVector">Column mean vector</param>
		/// <returns>Centered matrix</returns>
		public static Matrix<double> SubtractColumnVector( this Matrix<double> matrix, Vector<double> colVector )
		{
			return matrix.MapIndexed( ( r, c, x ) => x - colVector[ c ], Zeros.Include );
		}

		/// <summary>
		/// Center by column vector inplace, i.e. without creating a new matrix
		/// </summary>
		/// <param name="matrix">Matrix to center with column vector</param>
		/// <param name="colVector">Column mean vector</param>
		public static void SubtractColumnVectorInPlace( this Matrix<double> matrix, Vector<double> colVector )
		{
			matrix.MapIndexedInplace( ( r, c, x ) => x - colVector[ c ], Zeros.Include );
		}

		/// <summary>
		/// Center by row vector inplace, i.e. without creating a new matrix
		/// </summary>
		/// <param name="matrix">Matrix to center with row vector</param>
		/// <param name="rowVector">Row mean vector</param>
		public static void SubtractRowVectorInPlace( this Matrix<double> matrix, Vector<double> rowVector )
		{
			matrix.MapIndexedInplace( ( r, c, x ) => x - rowVector[ r ], Zeros.Include );
		}
		#endregion

		#region standardization

		/// <summary>
		/// Standardizes the specified matrix into a new matrix by mean centering and scaling with the standard deviation for each variable across the rows.
		/// </summary>
		/// <param name="matrix"></param>
		/// <returns></returns>
		public static Matrix<double> StandardizeByRow( this Matrix<double> matrix )
		{
			var resultMatrix = Matrix<double>.Build.DenseOfMatrix( matrix );

			for ( int r = 0; r < resultMatrix.RowCount; ++r )
			{
				var meanStd = resultMatrix.Row( r ).MeanStandardDeviation();
				resultMatrix.SetRow( r, resultMatrix.Row( r ).Map( x => ( x - meanStd.Item1 ) / meanStd.Item2 ) );
			}

			return resultMatrix;
		}

		/// <summary>
		/// Standardizes the specified matrix by mean centering and scaling with the standard deviation for each variable across the rows in place, i.e. without creating a new matrix.
		/// </summary>
		/// <param name="matrix"></param>
		public static void StandardizeByRowInPlace( this Matrix<double> matrix )
		{
			// go along each row (i.e. the column space) of the matrix
			for ( int r = 0; r < matrix.RowCount; ++r )
			{
				var meanStd = matrix.Row( r ).MeanStandardDeviation();
				matrix.SetRow( r, matrix.Row( r ).Map( x => ( x - meanStd.Item1 ) / meanStd.Item2 ) );
			}
		}

		/// <summary>
		/// Standardizes the specified matrix into a new matrix by mean centering and scaling with the standard deviation for each variable across the columns.
		/// </summary>
		/// <param name="matrix"></param>
		/// <returns></returns>
		public static Matrix<double> StandardizeByColumn( this Matrix<double> matrix )
		{
			Matrix<double> resultMatrix = Matrix<double>.Build.DenseOfMatrix( matrix );

			for ( int c = 0; c < resultMatrix.ColumnCount; ++c )
			{
				var meanStd = resultMatrix.Column( c ).MeanStandardDeviation();
				resultMatrix.SetColumn( c, resultMatrix.Column( c ).Map( x => ( x - meanStd.Item1 ) / meanStd.Item2 ) );
			}

			return resultMatrix;
		}

		/// <summary>
		/// Standardizes the specified matrix by mean centering and scaling with the standard deviation for each variable across the columns in place, i.e. without creating a new matrix.
		/// </summary>
		/// <param name="matrix"></param>
		public static void StandardizeByColumnInPlace( this Matrix<double> matrix )
		{
			// go along each column (i.e. the row space) of the matrix
			for ( int c = 0; c < matrix.ColumnCount; ++c )
			{
				var meanStd = matrix.Column( c ).MeanStandardDeviation();
				matrix.SetColumn( c, matrix.Column( c ).Map( x => ( x - meanStd.Item1 ) / meanStd.Item2 ) );
			}
		}
		#endregion

		#region covariance

		/// <summary>
		/// Makes an arbitrary square matrix symmetric by mirroring the values with respect to the main diagonal.
		/// </summary>
		/// <remarks>
		/// This function is used for correlation and covariance matrices that numerical does not compute in completely symmetric correct fashion.
		/// That has dire consequences when additional operations should be conducted that rely on perfect symmetry (mostly inverse calculation).
		/// Additionally, this functions has few prerequisites and goes across the matrix space to save operations.
		/// </remarks>
		/// <param name="matrix">Arbitrary square matrix to symmetrify</param>
		public static void MakeSymmetricInPlace( this Matrix<double> matrix )
		{
			if ( matrix.RowCount != matrix.ColumnCount )
			{
				throw new ArgumentException( "Matrix has to be square!" );
			}

			for ( int r = 0; r < matrix.RowCount; r++ )
			{
				for ( int c = r + 1; c < matrix.RowCount; c++ )
				{
					matrix[ c, r ] = matrix[ r, c ];
				}
			}
		}

		/// <summary>
		/// Estimate the mean centered covariance matrix outer product along the rows.
		/// The covariance is computed pairwise for each pair of rows.
		/// </summary>
		/// <param name="matrix"></param>
		/// <returns>Covariance matrix</returns>
		public static Matrix<double> CovarianceMatrixAlongRow( this Matrix<double> matrix )
		{
			var covMatrix = Matrix<double>.Build.Dense( matrix.RowCount, matrix.RowCount );
			for ( int r = 0; r < matrix.RowCount; r++ )
			{
				for ( int c = r; c < matrix.RowCount; c++ )
				{
					covMatrix[ r, c ] = Statistics.Covariance( matrix.Row( r ), matrix.Row( c ) );
					covMatrix[ c, r ] = covMatrix[ r, c ];
				}
			}

			return covMatrix;
		}

		/// <summary>
		/// Estimate the mean centered covariance matrix outer product along the rows.
		/// Matrix content is copied, centered in the copy and then the covariance matrix generated.
		/// </summary>
		/// <param name="matrix"></param>
		/// <param name="rowMeans">Vector that contains the mean of each row, i.e. a mean vector w.r.t. the row space</param>
		/// <returns></returns>
		public static Matrix<double> CovarianceMatrixAlongRow( this Matrix<double> matrix, Vector<double> rowMeans )
		{
			// create a copy
			var meanCenteredMatrix = Matrix<double>.Build.DenseOfMatrix( matrix );
			meanCenteredMatrix.SubtractRowVectorInPlace( rowMeans );

			var covMatrix = meanCenteredMatrix.TransposeAndMultiply( meanCenteredMatrix ).Divide( meanCenteredMatrix.ColumnCount - 1 );
			covMatrix.MakeSymmetricInPlace();
			return covMatrix;
		}

		/// <summary>
		/// Estimate the mean centered covariance matrix outer product along the columns.
		/// The covariance is computed pairwise for each pair of columns.
		/// </summary>
		/// <param name="matrix"></param>
		/// <returns>Covariance matrix</returns>
		public static Matrix<double> CovarianceMatrixAlongColumn( this Matrix<double> matrix )
		{
			var covMatrix = Matrix<double>.Build.Dense( matrix.ColumnCount, matrix.ColumnCount );
			for ( int c = 0; c < matrix.ColumnCount; c++ )
			{
				for ( int r = c; r < matrix.ColumnCount; r++ )
				{
					covMatrix[ c, r ] = Statistics.Covariance( matrix.Column( c ), matrix.Column( r ) );
					covMatrix[ r, c ] = covMatrix[ c, r ];
				}
			}

			return covMatrix;
		}

		/// <summary>
		/// Estimate the mean centered covariance matrix outer product along the columns.
		/// Matrix content is copied, centered in the copy and then the covariance matrix generated.
		/// </summary>
		/// <param name="matrix"></param>
		/// <param name="colMeans">Vector that contains the mean of each columns, i.e. a mean vector w.r.t. the column space</param>
		/// <returns></returns>
		public static Matrix<double> CovarianceMatrixAlongColumn( this Matrix<double> matrix, Vector<double> colMeans )
		{
			// create a copy
			var meanCenteredMatrix = Matrix<double>.Build.DenseOfMatrix( matrix );
			meanCenteredMatrix.SubtractColumnVectorInPlace( colMeans );

			var covMatrix = meanCenteredMatrix.TransposeThisAndMultiply( meanCenteredMatrix ).Divide( matrix.RowCount - 1 );
			covMatrix.MakeSymmetricInPlace();
			return covMatrix;
		}

		/// <summary>
		/// Estimate the mean centered covariance matrix outer product along the columns.
		/// Matrix content is centered in place and this matrix is then used for the covariance matrix generation.
		/// </summary>
		/// <param name="matrix"></param>
		/// <returns></returns>
		public static Matrix<double> CovarianceMatrixAlongColumnInPlace( this Matrix<double> matrix )
		{
			matrix.CenterByColumnInPlace();

			var covMatrix = matrix.TransposeThisAndMultiply( matrix ).Divide( matrix.RowCount - 1 );
			covMatrix.MakeSymmetricInPlace();
			return covMatrix;
		}

		/// <summary>
		/// Estimate the mean centered covariance matrix outer product along the columns.
		/// Matrix content is centered in place and this matrix is then used for the covariance matrix generation.
		/// </summary>
		/// <param name="matrix"></param>
		/// <param name="colMeans">Vector that contains the mean of each columns, i.e. a mean vector w.r.t. the column space</param>
		/// <returns></returns>
		public static Matrix<double> CovarianceMatrixAlongColumnInPlace( this Matrix<double> matrix, Vector<double> colMeans )
		{
			matrix.SubtractColumnVectorInPlace( colMeans );

			var covMatrix = matrix.TransposeThisAndMultiply( matrix );
			covMatrix.Divide( matrix.RowCount - 1, covMatrix );
			covMatrix.MakeSymmetricInPlace();
			return covMatrix;
		}
		#endregion

		#region whitening

		/// <summary>
		/// Whitening an arbitrary matrix by principal component analysis with whitening of the individual components.
		/// </summary>
		/// <param name="matrix">Matrix with data to be whitened by PCA</param>
		/// <returns></returns>
		public static Matrix<double> WhiteningAlongRow( this Matrix<double> matrix, out Matrix<double> whiteningMatrix )
		{
			// calculate covariance matrix for the row space and get its svd decomposition for it's Eigenvectors u and eigenvalues s
			SvdHelper.Compute( matrix.CovarianceMatrixAlongRow(), out whiteningMatrix, out Vector<double> s );

			// create new diagonal matrix of the whitening matrix and calculate the matrix square root of it' eigenvalues
			var whiteningMatrixScalingMatrix = DenseMatrix.Create( s.Count, s.Count, 0 );
			whiteningMatrixScalingMatrix.SetDiagonal( s.Select( x => 1.0 / Math.Sqrt( x ) ).ToArray() );

			// multiply the Eigen vectors with the just generated singular values matrix and then transpose it to get the whitening matrix
			whiteningMatrix = whiteningMatrix.Multiply( whiteningMatrixScalingMatrix ).Transpose();

			// the whitened matrix by multiplying it with the whitening matrix
			return whiteningMatrix.Multiply( matrix );
		}

		/// <summary>
		/// Whitening an arbitrary matrix by principal component analysis with whitening of the individual components.
		/// </summary>
		/// <returns></returns>
		public static Matrix<double> WhiteningAlongColumn( this Matrix<double> matrix, out Matrix<double> whiteningMatrix, bool centerInPlace = true )
		{
			// calculate covariance matrix of the column space

			var covMatrix = centerInPlace ? matrix.CovarianceMatrixAlongColumnInPlace() : matrix.CovarianceMatrixAlongColumn();

			// calculate SVD of the covariance matrix
			SvdHelper.Compute( covMatrix, out whiteningMatrix, out Vector<double> s );

			// create new diagonal matrix of the whitening matrix and calculate the matrix square root of it' eigenvalues
			var whiteningMatrixScalingMatrix = DenseMatrix.Create( s.Count, s.Count, 0 );
			whiteningMatrixScalingMatrix.SetDiagonal( s.Select( x => 1.0 / Math.Sqrt( x ) ).ToArray() );

			// multiply the Eigen vectors with the just generated singular values matrix to get the whitening matrix
			whiteningMatrix = whiteningMatrix.Multiply( whiteningMatrixScalingMatrix );

			// the whitened matrix by multiplying it with the whitening matrix
			return matrix.Multiply( whiteningMatrix );
		}
		#endregion

		#region distance metrices

		public static Matrix<double> DistanceMatrixAlongRows( this Matrix<double> matrix, Func<Vector<double>, Vector<double>, double> metric )
		{
			Func<int, int, double> distFunc = ( i, j ) => i == j ? 0 : metric( matrix.Row( i ), matrix.Row( j ) );
			return Matrix<double>.Build.Dense( matrix.RowCount, matrix.RowCount, distFunc );
		}

		public static Matrix<double> DistanceMatrixAlongColumns( this Matrix<double> matrix, Func<Vector<double>, Vector<double>, double> metric )
		{
			Func<int, int, double> distFunc = ( i, j ) => i == j ? 0 : metric( matrix.Column( i ), matrix.Column( j ) );
			return Matrix<double>.Build.Dense( matrix.ColumnCount, matrix.ColumnCount, distFunc );
		}
		#endregion

		#endregion
	}
}
