// Stand-in for the USB device driver's CMOS-MEA data acquisition device (namespace Branelor.Usb), which
// can't be had here. It takes every call, keeps what is set and answers with plain values: a SuperSpeed
// connection on an Intel root hub, a powered chip of type CHIP_CMOS_1EL, voltages as last set. After
// StartDacq a timer raises ChannelDataEvent each time the set number of frames has passed at the set
// rate, and the data calls hand out samples for the set regions and enabled channels: the frames carry the
// offset that the set ADC input offset gives, the channels zeros. It starts with a DSP high-pass and
// low-pass filter loaded.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Branelor.Usb
{
    public delegate void ErrorEventHandler(string msg, int action);
    public delegate void ChannelDataEventHandler(CBranelorUsbDacqNet dacq, int cbHandle, int numFrames);

    public class CBranelorUsbDacqNet
    {
        // filter properties and biquads loaded into the DSP, by group and filter index
        internal readonly Dictionary<DacqGroupChannelEnumNet, SortedDictionary<int, CFilterPropertyNet>> filterProperties = new Dictionary<DacqGroupChannelEnumNet, SortedDictionary<int, CFilterPropertyNet>>();
        internal readonly Dictionary<DacqGroupChannelEnumNet, SortedDictionary<int, CFilterCoefficientsNet[]>> filterCoefficients = new Dictionary<DacqGroupChannelEnumNet, SortedDictionary<int, CFilterCoefficientsNet[]>>();
        internal bool highpassFilterEnable;

        public CFilterPropertyNet[] GetFilterProperties(DacqGroupChannelEnumNet group)
        {
            SortedDictionary<int, CFilterPropertyNet> properties;
            if (!filterProperties.TryGetValue(group, out properties))
            {
                return new CFilterPropertyNet[0];
            }
            // a high-pass filter that is switched off reports itself inactive
            return properties.Values.Select(p => p.FilterBand == FilterBandEnumNet.FILTER_BAND_HIGH_PASS && !highpassFilterEnable
                ? new CFilterPropertyNet(p.CornerFrequencymHz, p.Order, p.FilterBand, p.FilterFamily, p.FilterType, false) : p).ToArray();
        }
    }

    public class CCMOSMeaDeviceNet : CBranelorUsbDacqNet
    {
        public class CRegionOfInterestRect
        {
            public CRegionOfInterestRect(int left, int top, int right, int bottom)
            {
                Left = left;
                Top = top;
                Right = right;
                Bottom = bottom;
            }

            public int Left { get; private set; }
            public int Top { get; private set; }
            public int Right { get; private set; }
            public int Bottom { get; private set; }
        }

#pragma warning disable 67
        public event ErrorEventHandler ErrorEvent;
#pragma warning restore 67
        public event ChannelDataEventHandler ChannelDataEvent;

        private CBranelorUsbListEntryNet connectedEntry;
        private readonly object dacqLock = new object();
        private readonly object callbackLock = new object();
        private Timer dacqTimer;
        private int sampleRate = 25000;
        private int framesPerCallback = 2500;
        private Dictionary<int, CRegionOfInterestRect> regions = new Dictionary<int, CRegionOfInterestRect>();

        public CCMOSMeaDeviceNet()
        {
            CMosMea = new CCMOSMeaFunctionNet();
            Stimulus = new CStimulusFunctionNet();

            // the device holds its DSP filters from the start: a 1 Hz high pass and a 3.5 kHz low pass, second-order Bessel
            var filters = new CFilterConfigurationNet(this);
            filters.SetFilterParameter(DacqGroupChannelEnumNet.DACQ_GROUP_CHANNEL_INVERTING_AMPLIFIER, 1,
                new BesselFilterHighPassNet(2, 2, 25000, 1, 1).GetBiQuads()[0], new BesselFilterHighPassNet(1, 1, 25000, 1, 1).GetBiQuads()[0],
                new CFilterPropertyNet(1000, 2, FilterBandEnumNet.FILTER_BAND_HIGH_PASS, FilterFamilyEnumNet.FILTER_FAMILY_BESSEL, FilterTypeEnumNet.FILTER_TYPE_DSP, true));
            filters.SetFilterParameter(DacqGroupChannelEnumNet.DACQ_GROUP_CHANNEL_INVERTING_AMPLIFIER, 2,
                new BesselFilterLowPassNet(2, 2, 25000, 3500, 1).GetBiQuads()[0],
                new CFilterPropertyNet(3500000, 2, FilterBandEnumNet.FILTER_BAND_LOW_PASS, FilterFamilyEnumNet.FILTER_FAMILY_BESSEL, FilterTypeEnumNet.FILTER_TYPE_DSP, true));
        }

        public CCMOSMeaFunctionNet CMosMea { get; private set; }
        public CStimulusFunctionNet Stimulus { get; private set; }

        /// <summary>
        /// Only stores the entry and always returns 0. lockMask is ignored and nothing is opened,
        /// so IsConnected turns true for any non-null entry.
        /// </summary>
        public int Connect(CBranelorUsbListEntryNet entry, int lockMask)
        {
            connectedEntry = entry;
            return 0;
        }

        public void Disconnect()
        {
            StopDacq();
            connectedEntry = null;
        }

        public bool IsConnected()
        {
            return connectedEntry != null;
        }

        public CBranelorUsbListEntryNet GetUsbListEntry()
        {
            return connectedEntry;
        }

        public BranelorUsbSpeedEnumNet GetDeviceSpeed()
        {
            return BranelorUsbSpeedEnumNet.BranelorUsbSpeed3_super;
        }

        public UsbVendorIdEnumNet GetDeviceRootHubVendorEnum()
        {
            return UsbVendorIdEnumNet.VendorIntel;
        }

        public DriverVersionNet GetVersion()
        {
            return new DriverVersionNet();
        }

        public IEnumerable<int> GetAvailableBaseSamplerates()
        {
            return new List<int> { 25000 };
        }

        public void SetBaseSamplerate(int baseSampleRate)
        {
        }

        /// <summary>
        /// Oversampling and mode are dropped. The rate only sets what GetChannelLayout reports and
        /// the timer period at the next StartDacq.
        /// </summary>
        public void SetSamplerate(int sampleRate, int oversampling, int mode)
        {
            this.sampleRate = sampleRate;
        }

        public void SetRegionOfInterests(Dictionary<int, CRegionOfInterestRect> regions)
        {
            this.regions = new Dictionary<int, CRegionOfInterestRect>(regions);
        }

        /// <summary>
        /// Both checksums always come back 0 and index is ignored. The channel counts are the fixed
        /// group sizes: 8 analog and 1 digital.
        /// </summary>
        public void GetChannelLayout(out int sampleRate, out int analogChSize, out int analogChChecksum, out int digitalSize, out int digitalChChecksum, int index)
        {
            sampleRate = this.sampleRate;
            analogChSize = CMosMea.GetGroupNumberOfChannels(DacqGroupChannelEnumNet.Analog);
            analogChChecksum = 0;
            digitalSize = CMosMea.GetGroupNumberOfChannels(DacqGroupChannelEnumNet.Digital);
            digitalChChecksum = 0;
        }

        /// <summary>
        /// Only framesPerCallback is kept. A running timer keeps its old period until StopDacq and
        /// StartDacq are called again.
        /// </summary>
        public void UpdateChannelBlock(int queueSize, int framesPerCallback, int checksum)
        {
            this.framesPerCallback = framesPerCallback;
        }

        public void ChannelBlock_SetCheckChecksum(uint analogChecksum, uint digitalChecksum)
        {
        }

        public void StartDacq()
        {
            lock (dacqLock)
            {
                if (dacqTimer != null)
                {
                    return;
                }
                // The period is in whole milliseconds, truncated, and at least 1. 2500 frames at
                // 25000 Hz gives 100 ms, but 10 frames at 25000 Hz gives 0.4 ms, which is raised
                // to 1 ms, so callbacks then come slower than the set rate.
                int period = Math.Max(1, (int)(1000L * framesPerCallback / Math.Max(1, sampleRate)));
                dacqTimer = new Timer(OnDacqTimer, null, period, period);
            }
        }

        public void StopDacq()
        {
            lock (dacqLock)
            {
                if (dacqTimer != null)
                {
                    dacqTimer.Dispose();
                    dacqTimer = null;
                }
            }
        }

        private void OnDacqTimer(object state)
        {
            // a callback still running takes the next one's place
            if (!Monitor.TryEnter(callbackLock))
            {
                return;
            }
            try
            {
                // The handle passed is always 0.
                ChannelDataEvent?.Invoke(this, 0, framesPerCallback);
            }
            finally
            {
                Monitor.Exit(callbackLock);
            }
        }

        /// <summary>
        /// Hands out samples frames for each region, whatever time has passed, and rc is always 0.
        /// Bounds are inclusive: a region from (0,0) to (64,0) gives 65 sensors per frame.
        /// </summary>
        public Dictionary<int, short[][]> GetCMOSDataDictionary(int samples, out int rc)
        {
            rc = 0;
            var data = new Dictionary<int, short[][]>();
            foreach (var region in regions)
            {
                int sensors = (region.Value.Right - region.Value.Left + 1) * (region.Value.Bottom - region.Value.Top + 1);
                var frames = new short[samples][];
                short offset = CMosMea.SensorOffset;
                for (int i = 0; i < samples; i++)
                {
                    frames[i] = Enumerable.Repeat(offset, sensors).ToArray();
                }
                data.Add(region.Key, frames);
            }
            return data;
        }

        public Dictionary<int, int[]> GetChannelDataI32(DacqGroupChannelEnumNet group, int samples, ref int rc)
        {
            rc = 0;
            var data = new Dictionary<int, int[]>();
            // Channel IDs are 1-based positions in the enabled list: [true, false, true] gives IDs
            // 1 and 3, each with samples zeros.
            foreach (int hwID in CMosMea.GetEnabledChannels(group))
            {
                data.Add(hwID, new int[samples]);
            }
            return data;
        }

        public Dictionary<int, uint[]> GetChannelDataUI32(DacqGroupChannelEnumNet group, int samples, ref int rc)
        {
            rc = 0;
            var data = new Dictionary<int, uint[]>();
            foreach (int hwID in CMosMea.GetEnabledChannels(group))
            {
                data.Add(hwID, new uint[samples]);
            }
            return data;
        }

        /// <summary>
        /// Ignored: no digital source is set.
        /// </summary>
        public void SetDigitalSource<T>(DigitalTargetEnumNet target, int bit, DigitalSource<T> source, int markerBit)
        {
        }
    }

    public class CCMOSMeaFunctionNet
    {
        // the groups the device reports and their channel counts
        private static readonly Dictionary<DacqGroupChannelEnumNet, int> groups = new Dictionary<DacqGroupChannelEnumNet, int>
        {
            { DacqGroupChannelEnumNet.Frame, 1 },
            { DacqGroupChannelEnumNet.Digital, 1 },
            { DacqGroupChannelEnumNet.Analog, 8 },
            { DacqGroupChannelEnumNet.AcquisitionInfo, 1 },
            { DacqGroupChannelEnumNet.StimulationStatus, 4 },
            { DacqGroupChannelEnumNet.StimulationChannel, 4 },
            { DacqGroupChannelEnumNet.HeadstageNC_1_Col_2, 1 },
            { DacqGroupChannelEnumNet.HeadstageNC_1_Bath, 1 },
            { DacqGroupChannelEnumNet.HeadstageNC_1_MiscOut, 1 },
            { DacqGroupChannelEnumNet.Frame_Context, 1 },
        };

        private readonly Dictionary<DacqGroupChannelEnumNet, List<bool>> enabledChannels = new Dictionary<DacqGroupChannelEnumNet, List<bool>>();
        private bool chipPowered;
        private bool gateFloating;
        private int sourceDrain, sourceGate, sourceBulk, gate;

        internal IEnumerable<int> GetEnabledChannels(DacqGroupChannelEnumNet group)
        {
            List<bool> enabled;
            if (!enabledChannels.TryGetValue(group, out enabled))
            {
                return new int[0];
            }
            return Enumerable.Range(0, enabled.Count).Where(i => enabled[i]).Select(i => i + 1).ToList();
        }

        public bool IsChipPowered() { return chipPowered; }
        public void PowerChip(bool on) { chipPowered = on; }
        /// <summary>
        /// The type comes only from the power flag, not from any chip.
        /// </summary>
        public enCMosMeaChipType DetectChipType() { return chipPowered ? enCMosMeaChipType.CHIP_CMOS_1EL : enCMosMeaChipType.CHIP_Unknown; }
        public void SetBathMode(CMOSMeaBathModeEnumNet mode) { }

        public void VOPSTimerSetResetTimes(uint resetDuration, uint repeatInterval, uint overwriteHighpass) { }

        // the sensors read 1 ADC unit per 100 µV that the ADC input offset (in µV) lies below 160 mV, where they read zero
        private int adcInputOffset;
        /// <summary>
        /// For example, an offset of 60000 µV gives 1000 units.
        /// </summary>
        internal short SensorOffset { get { return (short)((160000 - adcInputOffset) / 100); } }
        public void SetADCInputOffset(int offset) { adcInputOffset = offset; }
        public bool IsGateFloating() { return gateFloating; }
        public void SetGateFloating() { gateFloating = true; }
        public void SetGateToVOP() { gateFloating = false; }

        // voltages in µV
        public int GetVDDI() { return 1800000; }
        public int GetVDD3I() { return 3300000; }
        public int GetGNDI() { return 0; }
        public int GetSourceDrain() { return sourceDrain; }
        public int GetSourceGate() { return sourceGate; }
        public int GetSourceBulk() { return sourceBulk; }
        public int GetGate() { return gate; }
        public void SetSourceDrain(int voltage) { sourceDrain = voltage; }
        public void SetSourceGate(int voltage) { sourceGate = voltage; }
        public void SetSourceBulk(int voltage) { sourceBulk = voltage; }
        public void SetGate(int voltage) { gate = voltage; }
        /// <summary>
        /// Empty: the set voltages are only stored and read back by the getters, never applied.
        /// </summary>
        public void UpdateTransistorVoltages() { }

        public uint GetNumberOfSupportedGroups() { return (uint)groups.Count; }
        public DacqGroupChannelEnumNet GetGroupID(uint index) { return groups.Keys.ElementAt((int)index); }
        /// <summary>
        /// A group missing from the table throws KeyNotFoundException.
        /// </summary>
        public int GetGroupNumberOfChannels(DacqGroupChannelEnumNet group) { return groups[group]; }
        public int GetGroupDCOffset(DacqGroupChannelEnumNet group) { return 0; }
        public long GetGroupResolutionPerDigit(DacqGroupChannelEnumNet group) { return 1; }
        public uint GetMaxNumOfColumns(uint baseSampleRate) { return 65; }

        public SampleSizeNet GetGroupSampleSize(DacqGroupChannelEnumNet group)
        {
            return group == DacqGroupChannelEnumNet.Frame ? SampleSizeNet.bps16 : SampleSizeNet.bps32;
        }

        public CMOSMeaValueUnitEnumNet GetGroupUnit(DacqGroupChannelEnumNet group)
        {
            switch (group)
            {
                case DacqGroupChannelEnumNet.Frame:
                case DacqGroupChannelEnumNet.Analog:
                case DacqGroupChannelEnumNet.StimulationChannel:
                    return CMOSMeaValueUnitEnumNet.Volt;
                case DacqGroupChannelEnumNet.HeadstageNC_1_Col_2:
                case DacqGroupChannelEnumNet.HeadstageNC_1_Bath:
                    return CMOSMeaValueUnitEnumNet.Ampere;
                case DacqGroupChannelEnumNet.HeadstageNC_1_MiscOut:
                    return CMOSMeaValueUnitEnumNet.Celsius;
                default:
                    return CMOSMeaValueUnitEnumNet.NA;
            }
        }

        public void EnableChannelsInGroup(DacqGroupChannelEnumNet group, List<bool> enable)
        {
            enabledChannels[group] = new List<bool>(enable);
        }

        /// <summary>
        /// These ignore channel and each return one fixed bitmask.
        /// </summary>
        public CMOSMeaIFDigChannelEnumNet GetGroupChannelBitmaskIFDigChannels(uint channel) { return CMOSMeaIFDigChannelEnumNet.IF_DIG_IN_3; }
        public CMOSMeaHeadstage1NCCol2CurrentEnumNet GetGroupChannelBitmaskHS1NCCol2Current(uint channel) { return CMOSMeaHeadstage1NCCol2CurrentEnumNet.COL_HS_1_NC_SENSE_CURRENT; }
        public CMOSMeaHeadstage1NCBathCurrentEnumNet GetGroupChannelBitmaskHS1NCBathCurrent(uint channel) { return CMOSMeaHeadstage1NCBathCurrentEnumNet.BATH_HS_1_NC_BATH_CURRENT; }
        public CMOSMeaHeadstage1NChipTempEnumNet GetGroupChannelBitmaskHS1NChipTemp(uint channel) { return CMOSMeaHeadstage1NChipTempEnumNet.MISC_HS_1_NC_CHIP_TEMP; }
        public CMOSMeaPacketFrameContextGroupEnumNet GetGroupChannelBitmaskPacketFrameContext(uint channel) { return CMOSMeaPacketFrameContextGroupEnumNet.CMOS_PACKET_FRAME_CTX_PACKET_ID; }

        /// <summary>
        /// Ignored: stimulus sites are not kept.
        /// </summary>
        public void SetStimulusSites(List<short> switchPositions) { }
    }
}
