/*
 * Builds stimulus sequences, either from a sine wave or from a constant level, as segments that
 * each pair a duration with a value, and every duration is a multiple of Tick. GetSineWave asks
 * OptimalHarmonicSampling for sample points over one period and turns the gaps between successive
 * phases into durations.
 */
using System;
using Branelor.StimulationTool.OptimalSampling;

namespace Branelor.CMOS.Device
{
    class BathStimulus
    {
        /// <summary>
        /// This is the time grid for every duration, and the constructor fixes it at 10.
        /// </summary>
        private long Tick { get; set; }

        public BathStimulus()
        {
            Tick = 10;
        }


        public Stimulus GetSineWave(int offset, int ppAmplitude, decimal frequency)
        {

            // The period is truncated down to a whole number of ticks. For frequency 1000 it is
            // 1000000/1000 = 1000, which gives 100 samples per period.
            long periode_ns = (long)((1000000m / frequency) / Tick) * Tick;
            int samplesPerPeriode = (int)(periode_ns / Tick);

            double amplitude_uV = (1000.0 * ppAmplitude) / 2.0;
            double offset_uV = (1000.0 * offset);
            double phase_rad = 270.0 * Math.PI / 180.0;

            double noise_uV = (double)(amplitude_uV / 1000.0);

            OptimalHarmonicSampling opt
                = OptimalHarmonicSampling.FindOptimalSampling(amplitude_uV,
                                                                                                phase_rad,
                                                                                                offset_uV,
                                                                                                noise_uV,
                                                                                                samplesPerPeriode);

            int n = opt.X.Count - 1;
            Stimulus signal = new Stimulus();
            signal.Duration = new ulong[n];
            signal.Value = new int[n];

            int j = 0;
            for (int i = 1; i < opt.X.Count; ++i)
            {
                // Each phase gap is scaled from 2π to a fraction of the period, rounded, and then
                // cut down to a tick multiple. A gap of π/2 at period 1000 gives 250/10 = 25
                // ticks, stored as 250.
                ulong dur = (ulong)(Math.Round(periode_ns * (double)(opt.X[i] - opt.X[i - 1]) / (2 * Math.PI)) / Tick) * (ulong)Tick;
                signal.Duration[j] = dur;
                signal.Value[j] = (int)opt.Y[i];
                ++j;
            }
            return signal;
        }
        

        public Stimulus GetOffset(int offset)
        {
            Stimulus signal = new Stimulus();
            signal.Duration = new ulong[1];
            signal.Value = new int[1];

            // This is a single segment ten ticks long that holds the offset times 1000.
            signal.Duration[0] = (ulong)(Tick * 10);
            signal.Value[0] = offset * 1000;
            
            return signal;
        }

    }

}
