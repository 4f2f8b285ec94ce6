using Branelor.DataStream;

namespace BranelorFilterLib
{
    /// <summary>
    /// Multiplies each sensor's trace by its factor [col, row], in place.
    /// </summary>
    public class ScalingFilter
    {
        private readonly long[,] factors;

        public ScalingFilter(long[,] factors)
        {
            this.factors = factors;
        }

        public void Apply(DataBlock<double> block)
        {
            int cols = block.Dims[1];
            int rows = block.Dims[2];
            for (int t = 0; t < block.Dims[0]; t++)
            {
                for (int x = 0; x < cols; x++)
                {
                    for (int y = 0; y < rows; y++)
                    {
                        block.Data[(t * cols + x) * rows + y] *= factors[x, y];
                    }
                }
            }
        }
    }
}
