/*
 * Savitzky-Golay smoothing: each sample is replaced by the value at its position of the least-squares
 * polynomial of the given order through the frameLength samples around it. The first and last
 * frameLength/2 samples take the polynomial through the first or last full frame.
 */
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Factorization;

namespace Branelor.MathTools.SignalProcessing
{
    public class SavitzkyGolayFilter
    {
        private readonly int frameLength;
        private readonly Matrix<double> projection;

        public SavitzkyGolayFilter(int order, int frameLength)
        {
            this.frameLength = frameLength;
            int half = frameLength / 2;
            var vandermonde = Matrix<double>.Build.Dense(frameLength, order + 1, (i, p) => System.Math.Pow(i - half, p));
            var q = vandermonde.QR(QRMethod.Thin).Q;
            // row i maps a frame of samples to the fitted polynomial's value at position i of the frame
            projection = q.TransposeAndMultiply(q);
        }

        public Vector<double> Filter(Vector<double> data)
        {
            int half = frameLength / 2;
            int last = data.Count - frameLength;
            var result = Vector<double>.Build.Dense(data.Count);
            for (int i = 0; i < data.Count; i++)
            {
                int start = i < half ? 0 : i > last + half ? last : i - half;
                double sum = 0.0;
                for (int j = 0; j < frameLength; j++)
                {
                    sum += projection[i - start, j] * data[start + j];
                }
                result[i] = sum;
            }
            return result;
        }
    }
}
