namespace Branelor.MeaTrace
{
    public enum enDisplayMode
    {
        ContinuousData,
        OverlayData
    }

    /// <summary>
    /// View settings of a MeaTraces grid: display mode, time span of the continuous traces (µs),
    /// half range of the y axis (converted units, 0 = adjust to the first data drawn) and the number of
    /// overlaid waveforms kept per channel.
    /// </summary>
    public class MeaTraceSettings
    {
        public enDisplayMode DisplayMode { get; set; } = enDisplayMode.ContinuousData;
        public long XSpan { get; set; } = 1000000;
        public double YRange { get; set; }
        public int OverlayCount { get; set; } = 50;
    }
}
