namespace Branelor.MathTools.MathNetHelpers
{
	using MathNet.Numerics.LinearAlgebra;
	using MathNet.Numerics.LinearAlgebra.Double;
	using MathNet.Numerics.Providers.LinearAlgebra;

	/// <summary>
	/// Misc helper class for interfacing with MKL fortran lapack wrapper.
	/// </summary>
	internal static class SvdHelper
	{
		private static object svdLock = new object();

		/// <summary>
		/// Calculates the SVD of the input matrix.
		/// </summary>
		/// <param name="matrix">The input matrix.</param>
		/// <param name="u">The left singular vectors.</param>
		/// <param name="s">The singular values.</param>
		public static void Compute( Matrix<double> matrix, out Matrix<double> u, out Vector<double> s )
		{
			var a = matrix.Clone(); // the call to the linear algebra provider will internally overwrite the input matrix

			u = new DenseMatrix( matrix.RowCount );
			s = new DenseVector( System.Math.Min( matrix.RowCount, matrix.ColumnCount ) );

			lock( svdLock)
			{
				var vt = new DenseMatrix( matrix.ColumnCount );
				( (ILinearAlgebraProvider<double>)LinearAlgebraControl.Provider ).SingularValueDecomposition( true, ( (DenseMatrix)a ).Values, a.RowCount, a.ColumnCount, ( (DenseVector)s ).Values, ( (DenseMatrix)u ).Values, vt.Values );
			}
			
		}
	}
}
