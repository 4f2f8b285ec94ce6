/*
 * Produces the calibration sine stimulus and derives a scaling factor from the sensor's response
 * to it, and both are driven by the shared Settings object. GetSineWave follows the same
 * sampling-to-duration scheme as the bath stimulus, but takes the period, tick, amplitude, offset
 * and phase from Settings. ConversionFactor fits a harmonic to recorded samples and compares the
 * fitted amplitude with the configured one.
 */
using System;
using Branelor.NrLib;
using Branelor.StimulationTool.OptimalSampling;

namespace Branelor.CMOS.Device
{
    public class Calibration
    {
        public DeviceSettings.SettingsCalibration Settings { get; set; }

        public Calibration()
        {
            Settings = new DeviceSettings.SettingsCalibration();
        }

        /// <summary>
        /// Sinussignal erzeugen.
        /// </summary>
        public Stimulus GetSineWave()
        {
            int samplesPerPeriode = (int)(Settings.Periode / Settings.StimulusTick);

            double amplitude_uV = (1000.0 * Settings.StimulusPPAmplitude) / 2.0;
            double offset_uV = (1000.0 * Settings.StimulusBaselineShift);
            double phase_rad = Settings.StimulusPhase * Math.PI / 180.0;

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
                // Phase gaps from the sampler become fractions of Settings.Periode. Each is
                // rounded and cut down to a multiple of Settings.StimulusTick.
                ulong dur = (ulong)(Math.Round(Settings.Periode * (double)(opt.X[i] - opt.X[i - 1]) / (2 * Math.PI)) / Settings.StimulusTick) * (ulong)Settings.StimulusTick;
                signal.Duration[j] = dur;
                signal.Value[j] = (int)opt.Y[i];
                ++j;
            }
            return signal;
        }

        /// <summary>
        /// Berechnung des Skalierungsfaktors.
        /// </summary>
        /// <param name="sensorADData"></param>
        /// <param name="sensorDataTick"></param>
        /// <returns></returns>
        public double ConversionFactor(double[] sensorADData, long sensorDataTick)
        {
            // The fit needs the period counted in samples of the recorded data, so the sensor tick
            // divides the period, not the stimulus tick.
            int samplesPerPeriode = (int)(Settings.Periode / sensorDataTick);

            try
            {
                CHarmonicRegressionResultNet res = CNrFitNet.HarmonicRegressionForSampledSignal(sensorADData, samplesPerPeriode);
                // The fit is used only when it is highly significant and explains over 90% of the
                // variance. The result is the configured peak-to-peak times 1000, divided by twice
                // the fitted amplitude; for example, 2 and 500 give 2000/1000 = 2.
                if ((res.FStatPValue < 0.001) && (res.AdjustedRSquare > 0.9))
                {
                    return (Settings.StimulusPPAmplitude * 1000) / (2.0 * res.Amplitude);
                }
            }
            catch (System.ArithmeticException) { }
            // A rejected fit, or an ArithmeticException raised inside the fit, leaves the scale
            // neutral at 1.
            return 1;
        }

    }

}
