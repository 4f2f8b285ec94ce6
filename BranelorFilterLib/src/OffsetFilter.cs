using Branelor.DataStream;

namespace BranelorFilterLib
{
    /// <summary>
    /// Removes each sensor's offset from its trace, in place: a fixed offset and, if asked, the trace's mean.
    /// </summary>
    public class OffsetFilter
    {
        private readonly int offset;
        private readonly bool subtractMean;

        public OffsetFilter(int offset, bool subtractMean)
        {
            this.offset = offset;
            this.subtractMean = subtractMean;
        }

        public void Apply(DataBlock<double> block)
        {
            int frames = block.Dims[0];
            int frameSize = block.Dims[1] * block.Dims[2];
            for (int s = 0; s < frameSize; s++)
            {
                double mean = 0.0;
                if (subtractMean)
                {
                    for (int t = 0; t < frames; t++)
                    {
                        mean += block.Data[t * frameSize + s];
                    }
                    mean /= frames;
                }
                for (int t = 0; t < frames; t++)
                {
                    block.Data[t * frameSize + s] -= offset + mean;
                }
            }
        }
    }
}
