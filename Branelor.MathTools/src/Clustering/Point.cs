namespace Branelor.MathTools.Clustering
{
    using MathNet.Numerics.LinearAlgebra.Double;

    /// <summary>
    /// Wraps a <see cref="Vector"/> together with a cluster id.
    /// </summary>
    internal class Point
    {
        public const int Unclassified = 0;

        public const int Noise = -1;

        public int ClusterId;

        public readonly Vector Vector;

        public Point(double[] vector)
        {
            this.Vector = new MathNet.Numerics.LinearAlgebra.Double.DenseVector(vector);
        }
    }
}
