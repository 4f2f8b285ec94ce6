/*
 * Declares the option sets for trace extraction, spike detection, spike polarity, noise
 * measurement and its timing, activity type and spike alignment; none of the code shown here reads
 * them.
 */
namespace Branelor.CMOS.Tools
{
    /// <summary>
    /// Has a single member, so any switch over it has only one case to handle.
    /// </summary>
    public enum enExtractMethod
    {
        SpatialFilter
    }


    public enum enSpikeDetectionMethod
    {
        Threshold
    }


    public enum enSpikePolarity
    {
        Positive,
        Negative,
        Absolute
    }


    public enum enNoiseMeasure
    {
        StandardDeviation,
        MedianAbsoluteDeviation
    }

    public enum enNoiseMeasureTiming
    {
        Continuous,
        SingleInterval,
        RepeatInterval
    }


    public enum enActivityType
    {
        MaxAmplitude,
        MeanAmplitude,
        SpikeCount,
    }

    public enum enSpikeAlignment
    {
        Crossing,
        Max,
        Min,
        AbsoluteMax,
        GlobalAbsoluteMax,
        MaxSlope,
        MinSlope
    }

}
