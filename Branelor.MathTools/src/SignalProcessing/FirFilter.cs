/*
 * Runs a direct-form FIR filter over a stream, keeping the last Order samples in a circular buffer
 * between Process calls. Process is lazy, so samples enter the history only as its results are
 * enumerated, and Reset clears that history.
 */
using System.Collections.Generic;
using System.Linq;

namespace Branelor.MathTools.SignalProcessing
{
    public class FirFilter
    {
        private readonly double[] buffer;
        private double[] coefficientsInternal;
        private int offset;

        public FirFilter(IEnumerable<double> coefficients)
        {
            Coefficients = coefficients.ToArray();
            offset = 0;
            buffer = new double[Order];
            // The coefficients are stored twice so that a window starting at Order - offset never
            // needs a modulo.
            coefficientsInternal = new double[2 * Order];
            for (var k = 0; k < Order; k++)
            {
                coefficientsInternal[k] = Coefficients[k];
                coefficientsInternal[Order + k] = Coefficients[k];
            }
        }

        public double[] Coefficients { get; }
        public int Order => Coefficients.Length;

        public IEnumerable<double> Process(IEnumerable<double> input)
        {
            foreach (var sample in input)
            {
                // insert newest context
                offset = offset != 0 ? offset - 1 : Order - 1;
                buffer[offset] = sample;

                var result = 0.0;
                // compute FIR filter
                for (int i = 0, j = Order - offset; i < Order; i++, j++)
                    result += buffer[i] * coefficientsInternal[j];

                yield return result;
            }
        }

        public void Reset()
        {
            offset = 0;
            for (var i = 0; i < buffer.Length; i++)
                buffer[i] = 0;
        }
    }
}
