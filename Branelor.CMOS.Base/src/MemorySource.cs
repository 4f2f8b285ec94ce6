/*
 * Keeps a raw signal, per-sensor STA arrays and a peak list in memory and returns them through
 * Task.FromResult, so the async getters complete at once with the stored objects. Each Set keeps
 * the caller's array, dictionary or list as given, so later changes on either side are shared. The
 * peak source also holds an amplitude threshold that decides each peak's IncludePeak flag and is
 * reapplied whenever Threshold is set or Set asks for it.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Branelor.CMOS.Base
{
    [Serializable]
    public class MemorySignalSource : ISourceSignalSource
    {
        public long Tick { get; private set; }
        public int Count { get; private set; }

        public MemorySignalSource()
        {

        }

        /// <summary>
        /// Total span in tick units: 2000 samples at tick 50 give 100000. Clear leaves Tick and
        /// Count as they were, so this keeps the last value.
        /// </summary>
        public long Duration => Tick * Count;


        public double[] SourceSignal { get; set; } = null;
        public Task<double[]> GetAsync()
        {
            return Task.FromResult(SourceSignal);
        }



        /// <summary>
        /// signal must not be null, since its Length is read.
        /// </summary>
        public void Set(double[] signal, long tick)
        {
            SourceSignal = signal;
            Tick = tick;
            Count = signal.Length;
        }
        public void Clear()
        {
            SourceSignal = null;
        }

    }

    [Serializable]
    public class MemoryStaSource : IStaSignalSource
    {
        public MemoryStaSource()
        {
            stas = new System.Collections.Generic.Dictionary<int, double[]>();
            maxAbs = new System.Collections.Generic.Dictionary<int, double>();
        }

        public long Tick { get; private set; }
        public long PreInterval { get; private set; }
        public long PostInterval { get; private set; }
        /// <summary>
        /// A pre interval of 20 and a post interval of 40 give a width of 60.
        /// </summary>
        public long StaWidth { get { return PreInterval + PostInterval; } }
        public int NumSamples { get; private set; }

        public int Count => stas.Count;

        public System.Collections.Generic.IEnumerable<int> GetKeys()
        {
            return stas.Keys;
        }
        private System.Collections.Generic.Dictionary<int, double[]> stas;
        private System.Collections.Generic.Dictionary<int, double> maxAbs;

        public Task<System.Collections.Generic.Dictionary<int, double[]>> GetAsync()
        {
            return Task.FromResult(stas);
        }


        public System.Collections.Generic.Dictionary<int, double> GetAbsoluteMaximum() { return maxAbs; }

        public void Set(System.Collections.Generic.Dictionary<int, double[]> stas, long pre, long post, long tick)
        {
            this.stas = stas;
            Tick = tick;
            // With an empty dictionary NumSamples and both intervals keep their previous values;
            // only Tick changes.
            if (stas.Count > 0)
            {
                NumSamples = stas.Values.First().Length;
                PreInterval = pre;
                PostInterval = post;
            }
            // Stores each sensor's largest absolute sample, so {-3, 2} gives 3; an empty array
            // makes Max throw.
            maxAbs = stas.ToDictionary(x => x.Key, x => x.Value.Select(Math.Abs).Max());
        }
        public void Add(int sensorID, double[] sta)
        {
            // Replaces any STA already stored for the sensor together with its maximum, keeping
            // both dictionaries keyed alike.
            stas[sensorID] = sta;
            maxAbs[sensorID] = sta.Select(Math.Abs).Max();
        }
        public void Clear()
        {
            stas.Clear();
            maxAbs.Clear();
        }
    }

    [Serializable]
    public class MemoryPeakSource : IPeakCutoutSource
    {
        public MemoryPeakSource()
        {
            peaks = new System.Collections.Generic.List<SourcePeak>();
        }
        private System.Collections.Generic.List<SourcePeak> peaks;

        public long Tick { get; private set; }


        public long CutoutWidth { get; private set; }
        public int NumSamples { get; private set; }
        public int Count => peaks.Count;

        public System.Collections.Generic.List<SourcePeak> GetWithoutCutout()
        {
            return peaks;
        }

        public Task<System.Collections.Generic.List<SourcePeak>> GetWithCutoutAsync()
        {
            return Task.FromResult(peaks);
        }

        public double Threshold { get => threshold; set { threshold = value; ApplyThreshold(); } }
        /// <summary>
        /// Starts at double.MaxValue so every peak counts as included until a threshold is set.
        /// </summary>
        private double threshold = double.MaxValue;

        public void Set(System.Collections.Generic.List<SourcePeak> peaks, long tick, bool applyCurrentThreshold = false)
        {
            this.peaks = peaks;
            Tick = tick;
            // Sample count and width come from the first peak's cutout only: 30 samples at tick 50
            // give 1500. With no peaks or no cutout the previous values stay.
            if (peaks.Count > 0 && peaks[0].Cutout!=null)
            {
                NumSamples = peaks[0].Cutout.Length;
                CutoutWidth = NumSamples * Tick;
            }
            if (applyCurrentThreshold)
            {
                ApplyThreshold();
            }
            else
            {
                // Without reapplying, the threshold becomes the highest amplitude among peaks
                // already flagged as included: amplitudes 4 and 7 included and 9 excluded give 7.
                // If none is included, the old threshold is kept.
                threshold = peaks.Where(x => x.IncludePeak).Select(x => x.Amplitude).DefaultIfEmpty(threshold).Max();
            }
        }

        private void ApplyThreshold()
        {
            foreach (var peak in peaks)
            {
                // A peak stays in only when its amplitude is at or below the threshold, so
                // equality counts as included.
                peak.IncludePeak = peak.Amplitude <= threshold;
            }
        }


        public void Clear()
        {
            // Set keeps the caller's list, so this empties that list as well.
            peaks.Clear();
            threshold = double.MaxValue;
        }
    }





    [Serializable]
    public class SourcePeak : Peak
    {
        public SourcePeak(long timeStamp, double amplitude, bool include = true) : base(timeStamp, amplitude)
        {
            Cutout = null;
            IncludePeak = include;
        }
        public SourcePeak(long timeStamp, double amplitude, double[] cutout, bool include = true) : base(timeStamp, amplitude)
        {
            Cutout = cutout;
            IncludePeak = include;
        }

        public double[] Cutout { get; set; }
        /// <summary>
        /// Only code in this assembly can change the flag; here that is the constructors and
        /// MemoryPeakSource.ApplyThreshold.
        /// </summary>
        public bool IncludePeak { get; internal set; }

    }

    [Serializable]
    public class Peak
    {
        public Peak(long timeStamp, double amplitude)
        {
            TimeStamp = timeStamp;
            Amplitude = amplitude;
        }


        public long TimeStamp { get; }

        public double Amplitude { get; }
    }


}
