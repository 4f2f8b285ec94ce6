/*
 * Lists the filter choices offered to the user, turns a chosen high-pass or low-pass setting into
 * DSP coefficients written to the connected device, and reports the resulting configuration
 * through EvtFilterChanged. SetFilter computes biquad coefficients with the Bessel or Butterworth
 * calculators at a fixed internal sample rate and sends them through a CFilterConfigurationNet
 * created per call. GetFilterConfig reads the active settings back from the device, or returns
 * fixed values in simulation. A high-pass set to 0 mHz counts as switched off, and the family and
 * order given with it are kept so the read-back can still show them. At most one non-modal
 * settings dialog is opened against this object.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Branelor.Usb;
using Branelor.CMOS.DeviceSettings;

namespace Branelor.CMOS.Device
{
    public class Filter
    {
        /// <summary>
        /// May be null; every device call in this class is guarded by DeviceAccessible.
        /// </summary>
        private CCMOSMeaDeviceNet device;

        /// <summary>
        /// Holds the open dialog or null; OpenDlgSetDeviceFilter uses it to keep a single instance,
        /// and the FormClosed handler resets it.
        /// </summary>
        private DlgSetDeviceFilter dlgSetDeviceFilter;

        /// <summary>
        /// True only for a non-null, connected device; Mode is not checked here, so SetFilter
        /// writes to any connected device whatever the mode, while GetFilterConfig checks Mode
        /// itself.
        /// </summary>
        private bool DeviceAccessible
        {
            get
            {
                return ((device != null) && device.IsConnected());
            }
        }

        /// <summary>
        /// Carries the filter property read back for the affected band after a change, as produced
        /// by GetFilterConfig.
        /// </summary>
        public class FilterChangedEventArgs
        {
            public FilterChangedEventArgs(CFilterPropertyNet configuration)
            {
                Configuration = configuration;
            }

            public CFilterPropertyNet Configuration { get; private set; }
        }

        /// <summary>
        /// Raised after SetFilter writes coefficients, and from EnableFilter and
        /// NotifyConfiguration; handlers run synchronously on the calling thread.
        /// </summary>
        public event Action<FilterChangedEventArgs> EvtFilterChanged;

        /// <summary>
        /// Cut-off stored as an integer in millihertz, so sub-hertz steps such as 100 mHz need no
        /// floating point; 0 means the filter is off.
        /// </summary>
        public class CutOffFrequency
        {
            public CutOffFrequency(int frequencymHz)
            {
                this.FrequencymHz = frequencymHz;
            }

            public int FrequencymHz { get; private set; }

            /// <summary>
            /// Converts to hertz for the coefficient calculators, e.g. 500000 mHz gives 500.0 Hz.
            /// </summary>
            public double Frequency
            {
                get { return FrequencymHz / 1000d; }
            }

            /// <summary>
            /// Below 1,000,000 mHz the text is in Hz, otherwise in kHz, each with at most one
            /// decimal: 100 gives "0.1 Hz", 12500000 gives "12.5 kHz", and 0 gives "Off".
            /// </summary>
            public override string ToString()
            {
                String s;
                if (this.FrequencymHz != 0)
                {
                    if (FrequencymHz < 1000000)
                    {
                        s = String.Format("{0:0.#} Hz", FrequencymHz / 1000d);
                    }
                    else
                    {
                        s = String.Format("{0:0.#} kHz", FrequencymHz / 1e6);
                    }
                }
                else
                {
                    s = @"Off";
                }
                return s;
            }
        }

        /// <summary>
        /// Created once per instance in the constructor; SetFilter does not check its arguments
        /// against these lists, so any cut-off, family or order passed to it is used as given.
        /// </summary>
        public List<FilterFamilyEnumNet> HPFamily { get; private set; }
        public List<CutOffFrequency> HPCutOffFrequencies { get; private set; }
        public List<int> HPOrders { get; private set; }

        public List<FilterFamilyEnumNet> LPFamily { get; private set; }
        public List<CutOffFrequency> LPCutOffFrequencies { get; private set; }
        public List<int> LPOrders { get; private set; }

        /// <summary>
        /// Sample rate passed to every coefficient calculator in SetFilter, so all coefficients are
        /// computed for this one rate.
        /// </summary>
        private int deviceInternalSampleRate = 25000;

        /// <summary>
        /// Family and order reported for a switched-off high-pass; SetFilter overwrites them
        /// whenever it is called with a high-pass cut-off of 0.
        /// </summary>
        private FilterFamilyEnumNet offHPFamily = FilterFamilyEnumNet.FILTER_FAMILY_BESSEL;
        private int offHPOrder = 2;

        /// <summary>
        /// Selects how GetFilterConfig answers: read from the device, fixed simulation values, or
        /// an unknown-family default.
        /// </summary>
        public DeviceSettings.enDeviceMode Mode { get; set; }

        public Filter(CCMOSMeaDeviceNet device)
        {
            this.device = device;

            HPFamily = new List<FilterFamilyEnumNet>();
            HPFamily.Add(FilterFamilyEnumNet.FILTER_FAMILY_BESSEL);
            HPFamily.Add(FilterFamilyEnumNet.FILTER_FAMILY_BUTTERWORTH);

            HPOrders = new List<int>();
            HPOrders.Add(1);
            HPOrders.Add(2);

            // High-pass choices: Off, then 0.1 Hz, 0.5 Hz, 1 Hz, 10 Hz, 100 Hz and 300 Hz, all
            // given in millihertz.
            HPCutOffFrequencies = new List<CutOffFrequency>();
            HPCutOffFrequencies.Add(new CutOffFrequency(0));
            HPCutOffFrequencies.Add(new CutOffFrequency(100));
            HPCutOffFrequencies.Add(new CutOffFrequency(500));
            HPCutOffFrequencies.Add(new CutOffFrequency(1000));
            HPCutOffFrequencies.Add(new CutOffFrequency(10000));
            HPCutOffFrequencies.Add(new CutOffFrequency(100000));
            HPCutOffFrequencies.Add(new CutOffFrequency(300000));

            LPFamily = new List<FilterFamilyEnumNet>();
            LPFamily.Add(FilterFamilyEnumNet.FILTER_FAMILY_BESSEL);
            LPFamily.Add(FilterFamilyEnumNet.FILTER_FAMILY_BUTTERWORTH);

            LPOrders = new List<int>();
            LPOrders.Add(1);
            LPOrders.Add(2);

            // Low-pass choices from 500 Hz up to 12.5 kHz; unlike the high-pass list there is no
            // Off entry.
            LPCutOffFrequencies = new List<CutOffFrequency>();
            LPCutOffFrequencies.Add(new CutOffFrequency(500000));
            LPCutOffFrequencies.Add(new CutOffFrequency(1000000));
            LPCutOffFrequencies.Add(new CutOffFrequency(2000000));
            LPCutOffFrequencies.Add(new CutOffFrequency(3500000));
            LPCutOffFrequencies.Add(new CutOffFrequency(5000000));
            LPCutOffFrequencies.Add(new CutOffFrequency(7000000));
            LPCutOffFrequencies.Add(new CutOffFrequency(10000000));
            LPCutOffFrequencies.Add(new CutOffFrequency(12500000));
        }

        /// <summary>
        /// Writes one band's filter to the device; the cut-off goes to the calculators in hertz and
        /// into the stored property in millihertz. A null cof throws before any device access, and
        /// any exception reaches the caller unchanged. Nothing is written and no event is raised
        /// when the device is not accessible or the family is neither Bessel nor Butterworth.
        /// </summary>
        public void SetFilter(FilterFamilyEnumNet filterFamily, FilterBandEnumNet filterBand, CutOffFrequency cof, int order)
        {
            try
            {
                // Stored even when the device is unreachable, so a later read-back of a
                // switched-off high-pass shows the last requested family and order.
                if ((filterBand == FilterBandEnumNet.FILTER_BAND_HIGH_PASS) && (cof.Frequency == 0))
                {
                    // remember filter settings for RE-enabling the filter
                    this.offHPFamily = filterFamily;
                    this.offHPOrder = order;
                }

                if (DeviceAccessible)
                {
                    CCreateFilterNet filterCalculatorInvertingAmplifier = null;
                    CCreateFilterNet filterCalculatorNonInvertingAmplifier = null;

                    // Create a Bessel high-pass filter with a cutoff frequency and appropriate order
                    if ((filterFamily == FilterFamilyEnumNet.FILTER_FAMILY_BESSEL) &&
                        (filterBand == FilterBandEnumNet.FILTER_BAND_HIGH_PASS))
                    {
                        // High-pass uses two calculators: the inverting-amplifier filter at the
                        // requested order, and a fixed first-order filter at the same cut-off for
                        // the non-inverting side.
                        filterCalculatorInvertingAmplifier = new BesselFilterHighPassNet(2, order, deviceInternalSampleRate, cof.Frequency, 1);
                        filterCalculatorNonInvertingAmplifier = new BesselFilterHighPassNet(1, 1, deviceInternalSampleRate, cof.Frequency, 1);
                    }
                    else if ((filterFamily == FilterFamilyEnumNet.FILTER_FAMILY_BESSEL) &&
                             (filterBand == FilterBandEnumNet.FILTER_BAND_LOW_PASS))
                    {
                        // Low-pass uses only the inverting-amplifier calculator, so the
                        // non-inverting one stays null.
                        filterCalculatorInvertingAmplifier = new BesselFilterLowPassNet(2, order, deviceInternalSampleRate, cof.Frequency, 1);
                    }

                    // Create a Butterworth high-pass filter with a cutoff frequency and appropriate order
                    else if ((filterFamily == FilterFamilyEnumNet.FILTER_FAMILY_BUTTERWORTH) &&
                             (filterBand == FilterBandEnumNet.FILTER_BAND_HIGH_PASS))
                    {
                        filterCalculatorInvertingAmplifier = new ButterworthFilterHighPassNet(2, order, deviceInternalSampleRate, cof.Frequency, 1);
                        filterCalculatorNonInvertingAmplifier = new ButterworthFilterHighPassNet(1, 1, deviceInternalSampleRate, cof.Frequency, 1);
                    }
                    else if ((filterFamily == FilterFamilyEnumNet.FILTER_FAMILY_BUTTERWORTH) &&
                             (filterBand == FilterBandEnumNet.FILTER_BAND_LOW_PASS))
                    {
                        filterCalculatorInvertingAmplifier = new ButterworthFilterLowPassNet(2, order, deviceInternalSampleRate, cof.Frequency, 1);
                    }

                    // Calculate filter coefficients and describe the filter settings
                    if (filterCalculatorInvertingAmplifier != null)
                    {
                        // Get the filter coefficients
                        CFilterCoefficientsNet[] filterCoefficientsInvertingAmplifier = filterCalculatorInvertingAmplifier.GetBiQuads();

                        // Describes the applied filter: cut-off in millihertz, order, band,
                        // family, DSP type and a true final flag, where the switched-off entries
                        // in GetFilterConfig carry false.
                        CFilterPropertyNet configuration = new CFilterPropertyNet(
                                                               (uint)cof.FrequencymHz,
                                                               (uint)order,
                                                               filterBand,
                                                               filterFamily,
                                                               FilterTypeEnumNet.FILTER_TYPE_DSP,
                                                               true);

                        CFilterConfigurationNet filterConfiguration = new CFilterConfigurationNet(device);

                        // High-pass filter
                        if (filterBand == FilterBandEnumNet.FILTER_BAND_HIGH_PASS)
                        {
                            // Every high-pass branch above sets both calculators, so this one is
                            // non-null whenever the band is high-pass.
                            CFilterCoefficientsNet[] filterCoefficientsNonInvertingAmplifier = filterCalculatorNonInvertingAmplifier.GetBiQuads();

                            // Only the first biquad section of each coefficient set is sent; slot
                            // 1 of the inverting-amplifier group holds the high-pass, the same
                            // slot that SetFilterPermanent and ErasePermanentFilter address.
                            filterConfiguration.SetFilterParameter(
                                DacqGroupChannelEnumNet.DACQ_GROUP_CHANNEL_INVERTING_AMPLIFIER,
                                1,
                                filterCoefficientsInvertingAmplifier[0],
                                filterCoefficientsNonInvertingAmplifier[0],
                                configuration);

                            // Follows the parameter write on the high-pass path only; the low-pass
                            // path has no such step.
                            filterConfiguration.ResetHighpassFilter();
                        }
                        // Low-pass filter
                        else if (filterBand == FilterBandEnumNet.FILTER_BAND_LOW_PASS)
                        {
                            // Slot 2 holds the low-pass, written with the inverting-amplifier
                            // coefficients only.
                            filterConfiguration.SetFilterParameter(
                                DacqGroupChannelEnumNet.DACQ_GROUP_CHANNEL_INVERTING_AMPLIFIER,
                                2,
                                filterCoefficientsInvertingAmplifier[0],
                                configuration);
                        }

                        if (EvtFilterChanged != null)
                        {
                            // The event reports what GetFilterConfig reads back, not the
                            // configuration object built above.
                            EvtFilterChanged(new FilterChangedEventArgs(GetFilterConfig(filterBand)));
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }


        /// <summary>
        /// Issues the permanent-store call for slot 1 and then slot 2 of the inverting-amplifier
        /// group; does nothing without an accessible device.
        /// </summary>
        public void SetFilterPermanent()
        {
            if (DeviceAccessible)
            {
                CFilterConfigurationNet filterConfiguration = new CFilterConfigurationNet(device);
                filterConfiguration.SetFilterParameterPermanent(
                    DacqGroupChannelEnumNet.DACQ_GROUP_CHANNEL_INVERTING_AMPLIFIER,
                    1);

                filterConfiguration.SetFilterParameterPermanent(
                    DacqGroupChannelEnumNet.DACQ_GROUP_CHANNEL_INVERTING_AMPLIFIER,
                    2);
            }
        }

        /// <summary>
        /// Counterpart of SetFilterPermanent that erases slot 1 and then slot 2.
        /// </summary>
        public void ErasePermanentFilter()
        {
            if (DeviceAccessible)
            {
                CFilterConfigurationNet filterConfiguration = new CFilterConfigurationNet(device);
                filterConfiguration.EraseFilterParameterPermanent(
                    DacqGroupChannelEnumNet.DACQ_GROUP_CHANNEL_INVERTING_AMPLIFIER,
                    1);

                filterConfiguration.EraseFilterParameterPermanent(
                    DacqGroupChannelEnumNet.DACQ_GROUP_CHANNEL_INVERTING_AMPLIFIER,
                    2);
            }
        }

        /// <summary>
        /// Only the high-pass band has an enable switch on the device; for low-pass the call just
        /// re-reports the current configuration. Without an accessible device neither the switch
        /// nor the event happens.
        /// </summary>
        public void EnableFilter(FilterBandEnumNet band, bool on)
        {
            if (DeviceAccessible)
            {
                if (band == FilterBandEnumNet.FILTER_BAND_HIGH_PASS)
                {
                    CFilterConfigurationNet filterConfiguration = new CFilterConfigurationNet(device);
                    filterConfiguration.SetHighpassFilterEnable(on);
                }

                NotifyConfiguration(band);
            }
        }

        /// <summary>
        /// Raises EvtFilterChanged with a fresh read-back regardless of the device state;
        /// GetFilterConfig supplies defaults when the device is unavailable.
        /// </summary>
        public void NotifyConfiguration(FilterBandEnumNet band)
        {
            if (EvtFilterChanged != null)
            {
                EvtFilterChanged(new FilterChangedEventArgs(GetFilterConfig(band)));
            }
        }

        /// <summary>
        /// Returns the active filter for a band according to Mode. In BranelorDevice mode the
        /// device is cast to CBranelorUsbDacqNet and its inverting-amplifier properties are
        /// searched; if nothing matches or the device is not accessible, an order-1 entry with
        /// unknown family and 0 cut-off is returned. Any mode other than BranelorDevice or
        /// Simulation gives the same default.
        /// </summary>
        public CFilterPropertyNet GetFilterConfig(FilterBandEnumNet band)
        {
            if (Mode == DeviceSettings.enDeviceMode.BranelorDevice)
            {
                if (DeviceAccessible)
                {
                    CFilterPropertyNet[] properties = ((CBranelorUsbDacqNet)device).GetFilterProperties(DacqGroupChannelEnumNet.DACQ_GROUP_CHANNEL_INVERTING_AMPLIFIER);
                    foreach (CFilterPropertyNet cfp in properties)
                    {
                        // The first DSP entry that fits wins. For a high-pass request, a DSP entry
                        // with corner frequency 0 is taken as the switched-off high-pass and
                        // reported with the remembered family and order and a false final flag.
                        if ((cfp.FilterType == FilterTypeEnumNet.FILTER_TYPE_DSP) &&
                            (band == FilterBandEnumNet.FILTER_BAND_HIGH_PASS) &&
                            (cfp.CornerFrequency == 0))
                        {
                            return new CFilterPropertyNet(
                                0,
                                (uint)this.offHPOrder,
                                band,
                                this.offHPFamily,
                                FilterTypeEnumNet.FILTER_TYPE_DSP,
                                false);
                        }
                        else if ((cfp.FilterType == FilterTypeEnumNet.FILTER_TYPE_DSP) &&
                                 (cfp.FilterBand == band))
                        {
                            return cfp;
                        }
                    }
                }

                return new CFilterPropertyNet(
                            0, 1, 
                            band, 
                            FilterFamilyEnumNet.FILTER_FAMILY_UNKNOWN, 
                            FilterTypeEnumNet.FILTER_TYPE_DSP, 
                            false);
            }
            else if (Mode == DeviceSettings.enDeviceMode.Simulation)
            {
                // Simulation reports a fixed first-order Bessel filter: 10000 mHz (10 Hz) for
                // high-pass, 10000000 mHz (10 kHz) for low-pass, and 0 for any other band.
                uint freq = 0;
                CFilterPropertyNet cfp = new CFilterPropertyNet(0, 1,
                                                        band,
                                                        FilterFamilyEnumNet.FILTER_FAMILY_UNKNOWN,
                                                        FilterTypeEnumNet.FILTER_TYPE_DSP,
                                                        false);
                if (band == FilterBandEnumNet.FILTER_BAND_HIGH_PASS)
                {
                    freq = 10000;
                }
                else if (band==FilterBandEnumNet.FILTER_BAND_LOW_PASS)
                {
                    freq = 10000000;
                }
                cfp = new CFilterPropertyNet(freq, 1,
                                                        band,
                                                        FilterFamilyEnumNet.FILTER_FAMILY_BESSEL,
                                                        FilterTypeEnumNet.FILTER_TYPE_DSP,
                                                        false);
                return cfp;
            }

            return new CFilterPropertyNet(
                            0, 1,
                            band,
                            FilterFamilyEnumNet.FILTER_FAMILY_UNKNOWN,
                            FilterTypeEnumNet.FILTER_TYPE_DSP,
                            false);
        }

        /// <summary>
        /// Opens at most one dialog, placed at the mouse pointer and shown modelessly so the call
        /// returns at once; a call while it is open does nothing.
        /// </summary>
        public void OpenDlgSetDeviceFilter()
        {
            if (dlgSetDeviceFilter == null)
            {
                dlgSetDeviceFilter = new DlgSetDeviceFilter(this)
                {
                    Location = Control.MousePosition
                };
                // Clearing the field on close lets the next call create a new dialog.
                dlgSetDeviceFilter.FormClosed += OnDlgSetDeviceFilterFormClosed;
                dlgSetDeviceFilter.Show();
            }
        }

        private void OnDlgSetDeviceFilterFormClosed(object sender, FormClosedEventArgs e)
        {
            dlgSetDeviceFilter = null;
        }

        /// <summary>
        /// Passes the flag to the open dialog; has no effect when none is open.
        /// </summary>
        public void EnableFilterDialog(bool enable)
        {
            if (dlgSetDeviceFilter != null)
            {
                dlgSetDeviceFilter.Enable(enable);
            }
        }
    }
}
