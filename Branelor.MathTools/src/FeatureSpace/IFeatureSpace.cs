/*
 * Declares a named, described feature space that takes data matrices, is computed by
 * CalcFeatureSpace, then returns a subspace or projection of a chosen dimension.
 */
using Matrix = MathNet.Numerics.LinearAlgebra.Matrix<double>;
using Vector = MathNet.Numerics.LinearAlgebra.Vector<double>;

namespace Branelor.MathTools.FeatureSpace
{
	public interface IFeatureSpace
	{
		string Name { get; }

		string NameAbbreviation { get; }

		string ShortDescription { get; }

		void AddDataMatrix( Matrix data );

		void CalcFeatureSpace();

		Matrix GetMostDiscriminantSubspace( int dimension );

		Vector GetMostDiscriminantSubspaceProjection( Vector vector, int dimension );

		void Reset();
	}
}
