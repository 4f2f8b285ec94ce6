using System;
using System.Collections.Generic;
using System.Linq;
using Branelor.MathTools.SignalProcessing;
using MathNet.Numerics.LinearAlgebra;
using Matrix = MathNet.Numerics.LinearAlgebra.Matrix<double>;
using Vector = MathNet.Numerics.LinearAlgebra.Vector<double>;
using Statistics = MathNet.Numerics.Statistics.Statistics;

namespace Branelor.MathTools.FeatureSpace
{
	public class DwtFeatureSpace : IFeatureSpace
	{
		Matrix data;
		Matrix dwt;

		List<(int waveletPosition, double statistic, double pValue)> ranking;
		private DiscreteWaveletTransform.Type waveletType;

		public DiscreteWaveletTransform.Type Wavelet
		{
			get
			{
				return waveletType;
			}
			set
			{
				if ( waveletType != value )
				{
					dwt = null;
					ranking = null;
					waveletType = value;
				}
			}
		}

		public DwtFeatureSpace() : this( DiscreteWaveletTransform.Type.Haar )
		{ }

		public DwtFeatureSpace( DiscreteWaveletTransform.Type wavelet )
		{
			data = null;
			waveletType = wavelet;
		}

		public string Name
		{ 
			get
			{
				return "Discrete Wavelet Transformation";
			}
		}

		public string NameAbbreviation
		{ 
			get 
			{ 
				return "DWT"; 
			} 
		}

		public string ShortDescription 
		{
			get
			{
				return $"{ NameAbbreviation } ({ waveletType })";
			}
		}

		public void AddDataMatrix( Matrix data )
		{
			this.data = this.data == null ? data : this.data.Stack( data );
			dwt = null;
			ranking = null;
		}

		public void CalcFeatureSpace()
		{
			var result = DiscreteWaveletTransform.Forward( data.Row( 0 ).AsArray(), waveletType, DiscreteWaveletTransform.SignalLengthPreconditioning.ZeroPadding );
			dwt = Matrix.Build.Dense( data.RowCount, result.Decomposition.Length );
			dwt.SetRow( 0, result.Decomposition );

			for ( int c = 1; c < data.RowCount; c++ )
			{
				result = DiscreteWaveletTransform.Forward( data.Row( c ).AsArray(), waveletType, DiscreteWaveletTransform.SignalLengthPreconditioning.ZeroPadding );
				dwt.SetRow( c, result.Decomposition );
			}
		}

		private static List<(int waveletPosition, double statistic, double pValue)> GetRankingFromKSTest( Matrix wvtCoefficients )
		{
			var ranking = new List<(int waveletPosition, double statistic, double pValue)>();

			var normDist = Accord.Statistics.Distributions.Univariate.NormalDistribution.Standard;
			for ( int s = 0; s < wvtCoefficients.ColumnCount; s++ )
			{
				var meanStd = Statistics.MeanStandardDeviation( wvtCoefficients.Column( s ) );

				if ( meanStd.Item2 < 1e-6 )
				{
					ranking.Add( (s, 0, 1) );
					continue;
				}

				var ks = new Accord.Statistics.Testing.KolmogorovSmirnovTest( wvtCoefficients.Column( s ).Map( x => ( x - meanStd.Item1 ) / meanStd.Item2 ).ToArray(), normDist );
				ranking.Add( (s, ks.Statistic, ks.PValue) );
			}

			ranking.Sort( StatisticsComparerHighToLow );
			return ranking;
		}

		public Matrix GetMostDiscriminantSubspace( int dimension )
		{
			if ( data == null )
			{
				throw new ArgumentNullException( "Not enough data provided to execute the subspace calculation!" );
			}

			if ( dimension < 1 )
			{
				throw new ArgumentOutOfRangeException( "Number of subspace dimensions has to be at least 1!" );
			}

			if ( dwt == null )
			{
				CalcFeatureSpace();
			}

			// get ranking of the wavelet decomposition coefficients according to normality se H0 hypothesis testing
			if ( ranking == null )
			{
				ranking = GetRankingFromKSTest( dwt );
			}

			// check whether the number of requested wavelet coefficients is smaller than the maximum number of coefficients
			var subspaceDimension = dimension < dwt.ColumnCount ? dimension : dwt.ColumnCount;

			// get the indexes of the coefficients in the wavelet decomposition that will be used for the subspace
			var coeffSubspaceIndices = ranking.GetRange( 0, subspaceDimension ).Select( entry => entry.waveletPosition );

			// create subspace matrix
			var subspaceMatrix = Matrix.Build.Dense( dwt.RowCount, subspaceDimension );

			// assign the wavelet coefficients according to the indexing in "coeffSubspaceIndices"
			int column = 0;
			foreach ( var i in coeffSubspaceIndices )
			{
				subspaceMatrix.SetColumn( column, dwt.Column( i ) );
				column++;
			}

			// return subspace matrix
			return subspaceMatrix;
		}

		public Vector GetMostDiscriminantSubspaceProjection( Vector vector, int dimension )
		{
			if ( data == null )
			{
				throw new ArgumentNullException( "Not enough data provided to execute the subspace calculation!" );
			}

			if ( dimension < 1 )
			{
				throw new ArgumentOutOfRangeException( "Number of subspace dimensions has to be at least 1!" );
			}

			if ( dwt == null )
			{
				CalcFeatureSpace();
			}

			// get ranking of the wavelet decomposition coefficients according to normality se H0 hypothesis testing
			if ( ranking == null )
			{
				ranking = GetRankingFromKSTest( dwt );
			}

			// check whether the number of requested wavelet coefficients is smaller than the maximum number of coefficients
			var subspaceDimension = dimension < dwt.ColumnCount ? dimension : dwt.ColumnCount;

			// get the indexes of the coefficients in the wavelet decomposition that will be used for the subspace
			var coeffSubspaceIndices = ranking.GetRange( 0, subspaceDimension ).Select( entry => entry.waveletPosition );

			// calculate the forward wavlet decomposition of the vector
			var wvtDec = DiscreteWaveletTransform.Forward( vector.AsArray(), waveletType, DiscreteWaveletTransform.SignalLengthPreconditioning.ZeroPadding );

			// create subspace vector
			var subspaceVector = Vector.Build.Dense( subspaceDimension );

			// assign the wavelet coefficients according to the indexing in "coeffSubspaceIndices"
			int index = 0;
			foreach ( var i in coeffSubspaceIndices )
			{
				subspaceVector[ index ] = wvtDec.Decomposition[ i ];
				index++;
			}

			// return subspace projection of the vector
			return subspaceVector;
		}

		public void Reset()
		{
			data = null;
			dwt = null;
			ranking = null;
		}

		private static Comparison<(int, double, double)> StatisticsComparerHighToLow = ( x, y ) => x.Item2 < y.Item2 ? 1 : x.Item2 > y.Item2 ? -1 : 0;
		private static Comparison<(int, double, double)> PValueComparerLowToHigh = ( x, y ) => x.Item2 < y.Item2 ? -1 : x.Item2 > y.Item2 ? 1 : 0;
	}
}
