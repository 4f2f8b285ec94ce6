using System;
using Branelor.DataStream;

namespace BranelorFilterLib.SpaceFilter
{
    /// <summary>
    /// Smooths every frame of a block with a 2-D Gaussian (sigma in sensors), in place.
    /// </summary>
    public class Gaussian
    {
        private readonly double sigma;

        public Gaussian(double sigma)
        {
            this.sigma = sigma;
        }

        public void Apply(DataBlock<double> block)
        {
            ApplyStatic(block, sigma, BorderHandlingMethod.Mirror);
        }

        public static void ApplyStatic(DataBlock<double> block, double sigma, BorderHandlingMethod borderHandling)
        {
            int radius = Math.Max(1, (int)Math.Ceiling(3 * sigma));
            var kernel = new double[2 * radius + 1];
            double sum = 0.0;
            for (int k = -radius; k <= radius; k++)
            {
                kernel[k + radius] = Math.Exp(-k * k / (2 * sigma * sigma));
                sum += kernel[k + radius];
            }
            for (int k = 0; k < kernel.Length; k++)
            {
                kernel[k] /= sum;
            }

            int cols = block.Dims[1];
            int rows = block.Dims[2];
            int frameSize = cols * rows;
            var tmp = new double[frameSize];
            for (int t = 0; t < block.Dims[0]; t++)
            {
                int offset = t * frameSize;
                // along x, into tmp
                for (int x = 0; x < cols; x++)
                {
                    for (int y = 0; y < rows; y++)
                    {
                        double value = 0.0;
                        for (int k = -radius; k <= radius; k++)
                        {
                            value += kernel[k + radius] * block.Data[offset + Border(x + k, cols, borderHandling) * rows + y];
                        }
                        tmp[x * rows + y] = value;
                    }
                }
                // along y, back into the block
                for (int x = 0; x < cols; x++)
                {
                    for (int y = 0; y < rows; y++)
                    {
                        double value = 0.0;
                        for (int k = -radius; k <= radius; k++)
                        {
                            value += kernel[k + radius] * tmp[x * rows + Border(y + k, rows, borderHandling)];
                        }
                        block.Data[offset + x * rows + y] = value;
                    }
                }
            }
        }

        private static int Border(int i, int n, BorderHandlingMethod borderHandling)
        {
            // Mirror, repeated for kernels wider than the map
            i = ((i % (2 * n)) + 2 * n) % (2 * n);
            return i < n ? i : 2 * n - 1 - i;
        }
    }
}
