/*
 * Computes a multi-level periodic discrete wavelet transform with Haar or Daubechies filters, and
 * inverts it. Forward pads a signal to the next power of two, and ForwardPowerOfTwo accepts only
 * exact powers. Both validate the level before ForwardUnchecked runs the circular
 * filter-and-downsample cascade. Result keeps the scaling and detail coefficients of every level
 * in two flat vectors and slices them by level, with level 0 the coarsest. Backward rebuilds the
 * signal from the finest stored level of a Result. BackwardDecomposition rebuilds it step by step
 * from the flat coarse-then-details array that Result.Decomposition produces.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;
using Branelor.MathTools.MathNetHelpers;

namespace Branelor.MathTools.SignalProcessing
{
    public class DiscreteWaveletTransform
    {
        public enum Type
        {
            Haar,
            Daub4,
            Daub6,
            Daub8
        };

        /// <summary>
        ///     Type of preconditioning concerning signal length. Only applies if signal length is not a power of 2,
        ///     because then another sample value than zero is padded in order to allow for dwt computation.
        /// </summary>
        public enum SignalLengthPreconditioning
        {
            ZeroPadding, // as usual, fill in zeros
            LastValuePadding // persist last value
        }


        /// <summary>
        /// Low-pass (scaling) filter taps for each wavelet type, of length 2, 4, 6 and 8. Each set
        /// sums to about √2 and its squares sum to about 1, which lets the backward steps reuse the
        /// same taps to undo the forward step.
        /// </summary>
        public static Dictionary<Type, double[]> DwtScalingCoefficients = new Dictionary<Type, double[]>
        {
            { Type.Haar, new[] { 1 / Math.Sqrt(2), 1 / Math.Sqrt(2) } },
            { Type.Daub4, new[] { 0.482962913145, 0.836516303738, 0.224143868042, -0.129409522551 } },
            { Type.Daub6, new[] { 0.33267055295, 0.806891509311, 0.459877502118, -0.13501102001, -0.085441273882, 0.035226291882 } },
            { Type.Daub8, new[] { 0.230377813309, 0.714846570553, 0.63088076793, -0.027983769417, -0.187034811719, 0.030841381836, 0.032883011667, -0.010597401785 } }
        };

        /// <summary>
        ///     Return pair of scaling and wavelet coefficients for given dwt type.
        /// </summary>
        public static (double[] scaling, double[] wavelet) GetScalingAndWaveletCoefficients(Type waveletType)
        {
            var scaling = DwtScalingCoefficients[waveletType];
            // The high-pass filter is the quadrature mirror of the scaling taps: reverse them and
            // negate every odd position, so Haar [a, a] gives [a, -a].
            var wavelet = DwtScalingCoefficients[waveletType].Reverse().Select((val, ind) => ind % 2 == 0 ? val : -val).ToArray();

            return (scaling, wavelet);
        }

        /// <summary>
        ///     Return pair of scaling and wavelet coefficient vectors for given dwt type.
        /// </summary>
        private static (Vector<double> scaling, Vector<double> wavelet) GetScalingAndWaveletCoefficientVectors(Type waveletType)
        {
            var scaling = DwtScalingCoefficients[waveletType].ToVector();
            var wavelet = DwtScalingCoefficients[waveletType].Reverse().Select((val, ind) => ind % 2 == 0 ? val : -val).ToArray().ToVector();

            return (scaling, wavelet);
        }

        /// <summary>
        ///     Runs the discrete wavelet forward transformation with the given DWT type
        ///     up to decompLevel decomposition levels; signal length and decomposition level
        ///     are not checked here.
        /// </summary>
        private static Result ForwardUnchecked(double[] signal, Type waveletType, int maxDecompLevel, int level)
        {
            var (scaling, wavelet) = GetScalingAndWaveletCoefficientVectors(waveletType);

            // Total coefficients per band over all levels: N/2 + N/4 + ... + N/2^level = N -
            // N/2^level. For N = 8 and three levels that is 8 - 1 = 7.
            var subLength = (int)(signal.Length - Math.Pow(2, maxDecompLevel - level));
            // The first N entries hold the signal and the rest receive each level's scaling
            // outputs in turn, so every level reads its input from the block the previous level
            // wrote.
            var input = Vector<double>.Build.Dense(signal.Length + subLength);
            // Collects the detail coefficients of every level, finest level first, in the same
            // order as the scaling blocks.
            var lastLevelCoeffs = Vector<double>.Build.Dense(subLength);

            input.SetSubVector(0, signal.Length, signal.ToVector());
            var arrayLen = signal.Length;
            var inputStart = 0;
            var lastLevelCoeffsStart = 0;

            var coeffStart = inputStart + arrayLen;

            for (var l = 0; l < level; l++)
            {
                var oi = 0;
                var coeffOffset = 0;
                while (oi < arrayLen)
                {
                    for (var si = 0; si < scaling.Count; si++)
                    {
                        // Circular convolution at even offsets: indices wrap modulo the current
                        // block length, so a Daub8 filter on a 2-sample block wraps several times
                        // and never reads outside the block. Both sums rely on the target entries
                        // starting at zero.
                        input[coeffStart + coeffOffset] += scaling[si] * input[inputStart + (si + oi) % arrayLen];
                        lastLevelCoeffs[lastLevelCoeffsStart + coeffOffset] += wavelet[si] * input[inputStart + (si + oi) % arrayLen];
                    }

                    oi += 2;
                    coeffOffset += 1;
                }

                // Move to the block just written and halve its length. For N = 8 the scaling
                // blocks start at 8, 12 and 14, and the detail blocks at 0, 4 and 6.
                inputStart = coeffStart;
                arrayLen >>= 1;
                coeffStart = inputStart + arrayLen;
                lastLevelCoeffsStart += arrayLen;
            }

            // arrayLen now equals the coarsest block length, N / 2^level, from which Result
            // derives the signal length and every slice position.
            return new Result(waveletType, input.SubVector(signal.Length, subLength), lastLevelCoeffs, level, arrayLen);
        }

        /// <summary>
        ///     Runs the discrete wavelet forward transformation with the given DWT type,
        ///     throws in case of invalid signal length - has to be exactly 2^n - or decomposition level;
        ///     if no decomposition level is handed over, maximal decomposition level is used.
        /// </summary>
        public static Result ForwardPowerOfTwo(double[] signal, Type waveletType, int? decompLevel = null)
        {
            // Truncating the logarithm and shifting back rejects lengths that are not exact powers
            // of two; for example 12 gives 3, and 8 ≠ 12.
            var maxDecompLevel = (int)Math.Log(signal.Length, 2);

            if ((1 << maxDecompLevel) != signal.Length)
                throw new ArgumentOutOfRangeException($"Signal length (currently {signal.Length}) has to be exactly a power of 2!!!");

            // set to max. if not given
            var level = maxDecompLevel;
            if (decompLevel != null)
                level = decompLevel.Value;

            // Comparisons on a nullable level are false when it is null, so an omitted level
            // passes this check and the maximum is used.
            if (decompLevel <= 0 || maxDecompLevel < decompLevel)
                throw new ArgumentOutOfRangeException($"Given decomposition level {decompLevel} is outside the valid level range from 1 to {maxDecompLevel}!!!");

            return ForwardUnchecked(signal, waveletType, maxDecompLevel, level);
        }

        /// <summary>
        ///     Runs the discrete wavelet forward transformation with the given DWT type
        ///     up to decompLevel decomposition levels on the signal; ensures that signal
        ///     has a power of 2 length by augmenting signal with preconditioned values see
        ///     <see cref="SignalLengthPreconditioning" />; throws in case of an invalid
        ///     decomposition level.
        /// </summary>
        public static Result Forward(double[] signal, Type waveletType, SignalLengthPreconditioning preCond = SignalLengthPreconditioning.ZeroPadding, int? decompLevel = null)
        {
            // ensure radix-2 signal length
            var maxDecompLevel = (int)Math.Ceiling(Math.Log(signal.Length, 2));
            // Next power of two at or above the length; for example 5 samples give level 3 and a
            // length of 8. A length that is already a power of two is used as is, without copying.
            var biggerLength = 1 << maxDecompLevel;

            var array = signal;
            if (signal.Length < biggerLength)
            {
                array = new double[biggerLength];
                Array.Copy(signal, array, signal.Length);
                var insert = 0.0;
                if (preCond == SignalLengthPreconditioning.LastValuePadding)
                    insert = signal[signal.Length - 1];

                for (var i = signal.Length; i < array.Length; i++)
                    array[i] = insert;
            }

            // set to max. if not given
            var level = maxDecompLevel;
            if (decompLevel != null)
                level = decompLevel.Value;

            if (decompLevel <= 0 || maxDecompLevel < decompLevel)
                throw new ArgumentOutOfRangeException($"Given decomposition level {decompLevel} is outside the valid level range from 1 to {maxDecompLevel}!!!");

            // The padded length, not the caller's, becomes Result.SignalLength, so Backward
            // returns the padded signal.
            return ForwardUnchecked(array, waveletType, maxDecompLevel, level);
        }


        /// <summary>
        ///     Runs the discrete wavelet backward transformation with the given DWT type.
        /// </summary>
        /// <returns>The inverse transformation of the DWT.</returns>
        public static double[] Backward(Result dwt)
        {
            var (scaling, wavelet) = GetScalingAndWaveletCoefficientVectors(dwt.WaveletType);

            var decompLength = dwt.SignalLength;
            var reconst = Vector<double>.Build.Dense(decompLength);

            // Level Levels - 1 in Result is the finest, so c and w are the first-level scaling and
            // detail coefficients of length N/2. A single synthesis step recovers the signal
            // because every level's scaling coefficients are kept.
            var c = dwt.C(dwt.Levels - 1).ToVector();
            var w = dwt.D(dwt.Levels - 1).ToVector();
            for (var i = 0; i < c.Count; i++)
                for (var j = 0; j < scaling.Count; j++)
                {
                    // Upsamples and filters with the same taps and the same modulo wrap as the
                    // forward step, whose transpose this is. For Haar it gives x[2i] = (c + w)/√2
                    // and x[2i+1] = (c - w)/√2.
                    reconst[(2 * i + j) % decompLength] += scaling[j] * c[i];
                    reconst[(2 * i + j) % decompLength] += wavelet[j] * w[i];
                }

            return reconst.AsArray();
        }

        /// <summary>
        ///     Runs the discrete wavelet backward transformation on a flat decomposition
        ///     array over the given number of decomposition levels.
        /// </summary>
        public static double[] BackwardDecomposition(double[] decomposition, Type wtType, int decompLevel)
        {
            var maxDecompLevel = (int)Math.Log(decomposition.Length, 2);

            if ((1 << maxDecompLevel) != decomposition.Length)
                throw new ArgumentOutOfRangeException($"Length of decomposition (currently {decomposition.Length}) has to be exactly a power of 2!!!");

            if (decompLevel <= 0 || maxDecompLevel < decompLevel)
                throw new ArgumentOutOfRangeException($"Given decomposition level {decompLevel} is outside the valid level range from 0 to {maxDecompLevel}!!!");

            var decomp = decomposition.ToVector();
            var (scaling, wavelet) = GetScalingAndWaveletCoefficientVectors(wtType);

            // Length of the coarsest scaling block at the front; for 8 values it is 1 with 3
            // levels and 4 with 1 level.
            var preLength = decomposition.Length >> decompLevel;
            var n = preLength;

            var lastC = decomp.SubVector(0, preLength);

            for (var level = 0; level < decompLevel; level++, n <<= 1)
            {
                var c = lastC;
                // The detail block of the current size sits right after everything already
                // consumed. With 8 values and 3 levels the blocks are [1], [2..3] and [4..7],
                // matching Result.Decomposition.
                var w = decomp.SubVector(n, n);

                lastC = Vector<double>.Build.Dense(n << 1);
                for (var i = 0; i < n; i++)
                    for (var j = 0; j < scaling.Count; j++)
                    {
                        // Each pass doubles the approximation, so after decompLevel passes lastC
                        // has the full decomposition length.
                        lastC[(2 * i + j) % lastC.Count] += scaling[j] * c[i];
                        lastC[(2 * i + j) % lastC.Count] += wavelet[j] * w[i];
                    }
            }

            return lastC.AsArray();
        }

        /// <summary>
        /// Holds a forward transform's output: c and d store the scaling and detail blocks of all
        /// levels, finest first, and are sliced on demand by level.
        /// </summary>
        public class Result
        {
            private readonly Vector<double> c;
            private readonly Vector<double> d;
            /// <summary>
            /// Length of the coarsest block; every block size is this value shifted left by its
            /// level.
            /// </summary>
            private int numberOfCoeffsLastLevel;

            public Result(Type waveletType, Vector<double> c, Vector<double> d, int levels, int numberOfLastLevelCoefficients)
            {
                this.WaveletType = waveletType;
                this.Levels = levels;

                this.c = c;
                this.d = d;
                this.numberOfCoeffsLastLevel = numberOfLastLevelCoefficients;
            }

            public Type WaveletType { get; }
            public int Levels { get; }
            /// <summary>
            /// Coarsest length times 2^Levels, for example 1 &lt;&lt; 3 = 8; for a padded input
            /// this is the padded length.
            /// </summary>
            public int SignalLength => this.numberOfCoeffsLastLevel << this.Levels;

            /// <summary>
            ///     Concatenates the coarsest scaling coefficients and the wavelet
            ///     coefficients of all levels into one array.
            /// </summary>
            public double[] Decomposition
            {
                get
                {
                    // Room for the coarsest scaling block plus all details: 1 + 7 = 8 values for N
                    // = 8, the same length as the transformed signal.
                    var deco = Vector<double>.Build.Dense(this.d.Count + this.numberOfCoeffsLastLevel);
                    var coeffs0 = this.coeffs(this.c, 0);
                    deco.SetSubVector(0, coeffs0.Count, coeffs0);
                    var start = coeffs0.Count;

                    // Details follow from coarsest to finest, giving [c0, d0, d1, d1, d2, d2, d2,
                    // d2] for N = 8 and three levels.
                    for (var l = 0; l < this.Levels; l++)
                    {
                        var coeffs = this.coeffs(this.d, l);
                        deco.SetSubVector(start, coeffs.Count, coeffs);
                        start += coeffs.Count;
                    }

                    return deco.ToArray();
                }
            }

            private int NumberOfDataPoints()
            {
                var factor = 1L << this.Levels;

                // Inverts c.Count = N(2^L - 1)/2^L; for example 8 · 7 / 7 = 8.
                return (int)(factor * this.c.Count / (factor - 1));
            }

            private Vector<double> coeffs(Vector<double> array, int level)
            {
                if (level < 0 || this.Levels <= level)
                    throw new ArgumentOutOfRangeException($"Given level {level} is outside the valid level range from 0 to {this.Levels - 1}!!!");

                var curLength = this.numberOfCoeffsLastLevel << level;
                // Blocks are stored finest first, so level l (0 = coarsest) starts n·(2^(l+1) - 1)
                // values before the end, skipping back over itself and all coarser blocks. With 7
                // values and n = 1, level 0 is index 6, level 1 is indices 4-5 and level 2 is
                // indices 0-3.
                var start = array.Count - ((1 << (level + 1)) - 1) * this.numberOfCoeffsLastLevel;

                return array.SubVector(start, curLength);
            }

            public double[] D(int level)
            {
                return this.coeffs(this.d, level).ToArray();
            }

            public double[] C(int level)
            {
                return this.coeffs(this.c, level).ToArray();
            }
        }
    }
}
