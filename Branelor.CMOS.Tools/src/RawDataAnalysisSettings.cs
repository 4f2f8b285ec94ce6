/*
 * Settings base for analyses over a raw-data time range. NSamples divides the duration by Tick
 * with truncation: From 0, To 1000 and Tick 30 give 33.
 */
using Branelor.DataStream;

namespace Branelor.CMOS.Tools
{
    public abstract class RawDataAnalysisSettings : BaseAnalysisSettings
    {
        public long Tick { get; set; }
        public long From { get; set; }
        public long To { get; set; }
        public long Duration => To - From;
        public long NSamples => Duration / Tick;
        public Frame Frame { get; set; }
    }
}
