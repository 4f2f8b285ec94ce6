// Stand-in for the USB device driver's DSP filter classes (namespace Branelor.Usb), which can't be had
// here. The Bessel and Butterworth designers give the biquad of a first- or second-order filter by the
// bilinear transform; CFilterConfigurationNet loads biquads and properties into the stand-in device,
// which reports them back through GetFilterProperties.
using System;
using System.Collections.Generic;

namespace Branelor.Usb
{
    public class CFilterCoefficientsNet
    {
        public CFilterCoefficientsNet(double b0, double b1, double b2, double a1, double a2)
        {
            B0 = b0;
            B1 = b1;
            B2 = b2;
            A1 = a1;
            A2 = a2;
        }

        // y[n] = B0 x[n] + B1 x[n-1] + B2 x[n-2] - A1 y[n-1] - A2 y[n-2]
        public double B0 { get; private set; }
        public double B1 { get; private set; }
        public double B2 { get; private set; }
        public double A1 { get; private set; }
        public double A2 { get; private set; }
    }

    public class CFilterPropertyNet
    {
        /// <param name="cornerFrequency">corner frequency in mHz</param>
        public CFilterPropertyNet(uint cornerFrequency, uint order, FilterBandEnumNet band, FilterFamilyEnumNet family, FilterTypeEnumNet type, bool active)
        {
            CornerFrequencymHz = cornerFrequency;
            Order = order;
            FilterBand = band;
            FilterFamily = family;
            FilterType = type;
            FilterActive = active;
        }

        internal uint CornerFrequencymHz { get; private set; }

        /// <summary>Corner frequency in Hz.</summary>
        public double CornerFrequency { get { return CornerFrequencymHz / 1000.0; } }
        public uint Order { get; private set; }
        public FilterBandEnumNet FilterBand { get; private set; }
        public FilterFamilyEnumNet FilterFamily { get; private set; }
        public FilterTypeEnumNet FilterType { get; private set; }
        public bool FilterActive { get; private set; }
    }

    public abstract class CCreateFilterNet
    {
        private readonly int order;
        private readonly int sampleRate;
        private readonly double cutoff;
        private readonly bool highPass;
        private readonly double frequencyScale;
        private readonly double q;

        protected CCreateFilterNet(int order, int sampleRate, double cutoffHz, bool highPass, double frequencyScale, double q)
        {
            if (order < 1 || order > 2)
            {
                throw new ArgumentOutOfRangeException("order", "The stand-in designs first- and second-order filters.");
            }
            this.order = order;
            this.sampleRate = sampleRate;
            this.cutoff = cutoffHz;
            this.highPass = highPass;
            this.frequencyScale = frequencyScale;
            this.q = q;
        }

        public CFilterCoefficientsNet[] GetBiQuads()
        {
            // Second-order designs move the pole frequency by frequencyScale: the Bessel 3.5 kHz
            // low pass gets 3500 × 1.272 ≈ 4452 Hz, and the 1 Hz high pass gets 1 / 1.272 ≈ 0.79
            // Hz. First-order designs use the cutoff as given.
            double f0 = (order == 2) ? (highPass ? cutoff / frequencyScale : cutoff * frequencyScale) : cutoff;
            // Capped just under Nyquist, for example at 12250 Hz for 25000 Hz, so the tangent
            // stays finite.
            f0 = Math.Min(f0, 0.49 * sampleRate);
            double k = Math.Tan(Math.PI * f0 / sampleRate);

            if (order == 1)
            {
                double norm = 1 / (1 + k);
                double b0 = highPass ? norm : k * norm;
                return new[] { new CFilterCoefficientsNet(b0, highPass ? -b0 : b0, 0, (k - 1) * norm, 0) };
            }
            else
            {
                double norm = 1 / (1 + k / q + k * k);
                double b0 = highPass ? norm : k * k * norm;
                return new[] { new CFilterCoefficientsNet(b0, highPass ? -2 * b0 : 2 * b0, b0, 2 * (k * k - 1) * norm, (1 - k / q + k * k) * norm) };
            }
        }
    }

    // second-order Bessel, normalised to -3 dB at the cutoff: Q = 1/sqrt(3), pole frequency 1.272 * cutoff
    public class BesselFilterHighPassNet : CCreateFilterNet
    {
        /// <summary>
        /// amplifier and channels are not used.
        /// </summary>
        public BesselFilterHighPassNet(int amplifier, int order, int sampleRate, double cutoffHz, int channels)
            : base(order, sampleRate, cutoffHz, true, 1.27201965, 1 / Math.Sqrt(3)) { }
    }

    public class BesselFilterLowPassNet : CCreateFilterNet
    {
        public BesselFilterLowPassNet(int amplifier, int order, int sampleRate, double cutoffHz, int channels)
            : base(order, sampleRate, cutoffHz, false, 1.27201965, 1 / Math.Sqrt(3)) { }
    }

    public class ButterworthFilterHighPassNet : CCreateFilterNet
    {
        public ButterworthFilterHighPassNet(int amplifier, int order, int sampleRate, double cutoffHz, int channels)
            : base(order, sampleRate, cutoffHz, true, 1, 1 / Math.Sqrt(2)) { }
    }

    public class ButterworthFilterLowPassNet : CCreateFilterNet
    {
        public ButterworthFilterLowPassNet(int amplifier, int order, int sampleRate, double cutoffHz, int channels)
            : base(order, sampleRate, cutoffHz, false, 1, 1 / Math.Sqrt(2)) { }
    }

    public class CFilterConfigurationNet
    {
        private readonly CCMOSMeaDeviceNet device;

        public CFilterConfigurationNet(CCMOSMeaDeviceNet device)
        {
            this.device = device;
        }

        public void SetFilterParameter(DacqGroupChannelEnumNet group, int index, CFilterCoefficientsNet coefficients, CFilterPropertyNet property)
        {
            Load(group, index, new[] { coefficients }, property);
        }

        public void SetFilterParameter(DacqGroupChannelEnumNet group, int index, CFilterCoefficientsNet coefficients, CFilterCoefficientsNet secondCoefficients, CFilterPropertyNet property)
        {
            Load(group, index, new[] { coefficients, secondCoefficients }, property);
        }

        public CFilterCoefficientsNet[] GetFilterParameter(DacqGroupChannelEnumNet group, int index)
        {
            SortedDictionary<int, CFilterCoefficientsNet[]> loaded;
            CFilterCoefficientsNet[] coefficients;
            if (device.filterCoefficients.TryGetValue(group, out loaded) && loaded.TryGetValue(index, out coefficients))
            {
                return coefficients;
            }
            return new CFilterCoefficientsNet[0];
        }

        /// <summary>
        /// Empty, as are the two permanent-storage methods below: nothing is reset or stored.
        /// </summary>
        public void ResetHighpassFilter()
        {
        }

        public void SetFilterParameterPermanent(DacqGroupChannelEnumNet group, int index)
        {
        }

        public void EraseFilterParameterPermanent(DacqGroupChannelEnumNet group, int index)
        {
        }

        public void SetHighpassFilterEnable(bool enable)
        {
            device.highpassFilterEnable = enable;
        }

        public bool GetHighpassFilterEnable()
        {
            return device.highpassFilterEnable;
        }

        private void Load(DacqGroupChannelEnumNet group, int index, CFilterCoefficientsNet[] coefficients, CFilterPropertyNet property)
        {
            if (!device.filterCoefficients.ContainsKey(group))
            {
                device.filterCoefficients.Add(group, new SortedDictionary<int, CFilterCoefficientsNet[]>());
                device.filterProperties.Add(group, new SortedDictionary<int, CFilterPropertyNet>());
            }
            device.filterCoefficients[group][index] = coefficients;
            device.filterProperties[group][index] = property;
            // Loading a high pass sets the device-wide enable from its FilterActive flag. The last
            // high pass loaded therefore decides whether GetFilterProperties reports every high
            // pass as active.
            if (property.FilterBand == FilterBandEnumNet.FILTER_BAND_HIGH_PASS)
            {
                device.highpassFilterEnable = property.FilterActive;
            }
        }
    }
}
