using System.Collections.Generic;

namespace Branelor.StimulationTool
{
    /// <summary>
    /// The signals of one stimulus as a stimulator takes them: the stimulus itself, the marker
    /// (sync) signal and the blanking signal, each as (duration, value) segments, plus whether the
    /// stimulus repeats endlessly.
    /// </summary>
    public class StgSignals
    {
        public List<DataPoint> Stimulus { get; set; }
        public List<DataPoint> Marker { get; set; }
        public List<DataPoint> Blank { get; set; }
        public bool Loop { get; set; }

        public StgSignals()
        {
            Stimulus = new List<DataPoint>();
            Marker = new List<DataPoint>();
            Blank = new List<DataPoint>();
        }
    }
}
