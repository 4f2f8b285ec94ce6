/*
 * Holds the acquisition settings of a CMOS sensor data source: eight pairs of input and output
 * stream descriptions, the sample tick, the chip readout column limit, and the XML reading and
 * writing of all of these. Input streams describe what the source delivers. Each output stream
 * holds the subset selected from its input twin: the chip frame becomes ROI frames, and the
 * channel streams are filtered by ID. SampleRate drives Tick, which is pushed into every entity,
 * and the base rate picks the column limit, which in turn reselects the ROI. ResetChip must run
 * with a known chip type before the ROI and conversion-factor methods, which look up the chip
 * frame by ChipFrameID, and InitSampleRates must run before any rate above 25000 Hz is set.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Xml;
using Branelor.DataStream;
using Branelor.InstrumentBase;

namespace Branelor.CMOS.DeviceSettings
{
    /// <summary>
    /// Notify and Version are used here but not declared in this class, so they come from the
    /// Settings base.
    /// </summary>
    public class SettingsDataSource : Settings
    {
        #region helpers

        /// <summary>
        /// Event argument shared by all four events; it carries the settings instance that raised
        /// the event, so handlers can read its current streams and rates.
        /// </summary>
        public class ResetEventArgs : EventArgs
        {
            /// <summary>
            /// The raising instance, fixed at construction.
            /// </summary>
            public SettingsDataSource Settings { get; private set; }
            public ResetEventArgs(SettingsDataSource settings)
            {
                Settings = settings;
            }
        }

        #endregion //helpers

        #region members

        /// <summary>
        /// Root XML element name; Write emits it, and both readers require it as the first element
        /// and stop at its end tag.
        /// </summary>
        private const string name = "SettingsDataSource";

        #endregion //members

        #region events

        /// <summary>
        /// Raised at the end of Read and ReadTemplate after Notify is back on, so handlers see the
        /// fully loaded state once.
        /// </summary>
        public event Action<ResetEventArgs> EvtReset;
        /// <summary>
        /// Raised by the Tick setter, only while Notify is true, so it stays silent during XML
        /// reads.
        /// </summary>
        public event Action<ResetEventArgs> EvtTick;
        /// <summary>
        /// Raised by ResetConversionFactors and SetConversionFactors after the output frames have
        /// received the copied factors.
        /// </summary>
        public event Action<ResetEventArgs> EvtConversionFactor;
        /// <summary>
        /// Raised by the MaxChipReadoutColumns setter before the ROI is reselected, so handlers
        /// still see the old output frame.
        /// </summary>
        public event Action<ResetEventArgs> EvtMaxChipReadoutColumns;

        #endregion //events

        #region attributes

        // user defined streams
        public static Guid InputStreamFrameID = new Guid("CF058D0E-01D3-4230-B8C6-513871A855C6");
        /// <summary>
        /// The constructor sets each input ID as its stream's Stream, and the matching output
        /// stream stores the same ID as its SourceStream.
        /// </summary>
        public static Guid InputStreamAnalogID = new Guid("E409ABAE-886D-4668-A3A5-30099CFE7218");
        public static Guid InputStreamDigitalID = new Guid("ADE6423B-14F4-45D7-BABD-A4BAFD0ADBA7");
        public static Guid InputStreamStgSidebandID = new Guid("98F58AE5-4A72-477E-A2D6-2F2296A83279");
        public static Guid InputStreamTemperatureID = new Guid("1DB06676-BE88-4538-8C26-013CC07B3030");
        public static Guid InputStreamCurrentID = new Guid("E6A3BC59-AE22-488D-AC35-7B64FB62E363");
        public static Guid InputStreamStgWaveformID = new Guid("DDC63C6F-F067-4617-9EF5-C616733F984D");
        public static Guid InputStreamAcquisitionInfoID = new Guid("45E291C0-42D4-4E55-B5D3-6A5C09C09417");

        // application defined streams
        public static Guid OutputStreamFrameID = new Guid("698D708E-30C8-484C-873A-C522D027239F");
        /// <summary>
        /// Output IDs name the selected streams that Write saves under OutputStreams; each one
        /// points back to its input through SourceStream.
        /// </summary>
        public static Guid OutputStreamAnalogID = new Guid("9FCA5354-C42C-493B-A75D-137693066AF1");
        public static Guid OutputStreamDigitalID = new Guid("76B9E2D5-476A-4C3B-BB7F-B5369922044D");
        public static Guid OutputStreamStgSidebandID = new Guid("0B598C9C-053F-4BB6-B63D-45B736CC6A44");
        public static Guid OutputStreamTemperatureID = new Guid("FEAF84DC-9F3D-451C-A186-F715F7E6B8A0");
        public static Guid OutputStreamCurrentID = new Guid("8F6F248D-FF71-442D-8BA4-6C8A53BC5C88");
        public static Guid OutputStreamStgWaveformID = new Guid("979F9E68-784E-426D-8C0C-3D9913143EB7");
        public static Guid OutputStreamAcquisitionInfoID = new Guid("C04EF84D-821C-4222-B2CA-89037D0C97B1");

        /// <summary>
        /// Saved as the DataSource element by Write and restored by Read; the constructor starts it
        /// at Simulator.
        /// </summary>
        public enSourceType SourceType { get; set; }
        public string DriverVersion { get; set; }
        public enSimulatorSignalType SimulatorSignalType { get; set; }

        // Frame IDs
        public int ChipFrameID => 1;

        // stream & frame auto-generated
        public InfoStreamFrame InputStreamFrame { get; private set; }
        public InfoStreamFrame OutputStreamFrame { get; private set; }

        // analog channels
        public InfoStreamAnalog InputStreamAnalog { get; private set; }
        public InfoStreamAnalog OutputStreamAnalog { get; private set; }

        // digital channels
        public InfoStreamAnalog InputStreamDigital { get; private set; }
        public InfoStreamAnalog OutputStreamDigital { get; private set; }

        // auto-generated digital channel index
        public int DigitalInChannelID { get; set; }

        // sensor bath current channels
        public InfoStreamAnalog InputStreamCurrent { get; private set; }
        public InfoStreamAnalog OutputStreamCurrent { get; private set; }
        public int BathCurrentChannelID { get; set; }
        public int SensorCurrentChannelID { get; set; }

        // acquisition info channels
        public InfoStreamAnalog InputStreamAcquisitionInfo { get; private set; }
        public InfoStreamAnalog OutputStreamAcquisitionInfo { get; private set; }
        public int AcquisitionInfoChannelID { get; set; }

        // temperature channels
        public InfoStreamAnalog InputStreamTemperature { get; private set; }
        public InfoStreamAnalog OutputStreamTemperature { get; private set; }
        public int ChipTemperatureChannelID { get; set; }

        // stimulator sideband channels
        public InfoStreamAnalog InputStreamStgSideband { get; private set; }
        public InfoStreamAnalog OutputStreamStgSideband { get; private set; }
        public Dictionary<int, int> MapHWIDs2StgIDs = new Dictionary<int, int>();

        // stimulator waveform channels
        public InfoStreamAnalog InputStreamStgWaveform { get; private set; }
        public InfoStreamAnalog OutputStreamStgWaveform { get; private set; }

        // auxiliary settings
        private List<int> selectableSampleRates = new List<int>(); //Hz
        /// <summary>
        /// Filled by InitSampleRates with seven fixed rates followed by the caller's base rates;
        /// the constructor leaves it empty.
        /// </summary>
        public List<int> SelectableSampleRates { get; private set; }

        // Shadow
        private Dictionary<int, int> maxReadoutColumns;
        /// <summary>
        /// Sample period. With the SampleRate formula 1000000 / tick, the default 50 gives 20000
        /// Hz. Read and ReadTemplate may overwrite it from XML.
        /// </summary>
        private long tick = 50; //tick is calculated by sample rate
        /// <summary>
        /// Rate and Tick are linked by integer division, so a rate that does not divide 1000000
        /// does not round-trip: setting 3000 gives Tick 333, and reading back gives 1000000 / 333 =
        /// 3003. A value of zero throws DivideByZeroException. Tick is set first, which pushes the
        /// period to all entities. The base rate is set next: 25000 for any rate up to 25000,
        /// otherwise the rate itself, so 50000 stays 50000.
        /// </summary>
        public int SampleRate { get => (int)(1000000L / this.Tick); set { Tick = 1000000 / value; BaseSampleRate = value <= 25000 ? 25000 : value; } }
        /// <summary>
        /// Starts at 25000, so setting any rate up to 25000 leaves the base unchanged and never
        /// looks up maxReadoutColumns; such rates can therefore be set before InitSampleRates.
        /// </summary>
        private int baseSampleRate = 25000;
        /// <summary>
        /// Only on a change does the setter look up the column limit for the new base rate in the
        /// dictionary from InitSampleRates. That dictionary must exist and hold the key, or the
        /// lookup throws.
        /// </summary>
        public int BaseSampleRate { get => this.baseSampleRate; private set { if (this.baseSampleRate != value) { this.baseSampleRate = value; MaxChipReadoutColumns = maxReadoutColumns[baseSampleRate]; } } }
        /// <summary>
        /// Column limit in effect until the first base-rate change; only the BaseSampleRate setter
        /// changes it.
        /// </summary>
        private int maxChipReadoutColumns = 65; 
        public int MaxChipReadoutColumns 
        {
            get => maxChipReadoutColumns;
            private set
            {
                // An equal value returns quietly, with no event and no ROI reselection.
                if (maxChipReadoutColumns != value)
                {
                    maxChipReadoutColumns = value;
                    EvtMaxChipReadoutColumns?.Invoke(new ResetEventArgs(this));
                    // Reselection runs only when the chip frame exists. The ROI is rebuilt from
                    // the first input frame's reference frame with its right edge replaced by the
                    // new column limit. It replaces every current output frame with a single ROI
                    // of ID 1, so any ROIs chosen earlier are dropped.
                    if (InputStreamFrame.Entities.Count > 0)
                    {
                        // reselect ROIs
                        int left = InputStreamFrame.Entities.First().ReferenceFrame.Left;
                        int right = maxChipReadoutColumns;
                        int top = InputStreamFrame.Entities.First().ReferenceFrame.Top;
                        int bottom = InputStreamFrame.Entities.First().ReferenceFrame.Bottom;
                        Frame frame = new Frame(left, top, right, bottom);
                        Dictionary<int, Frame> rois = new Dictionary<int, Frame>
                        {
                            { 1, frame }
                        };
                        // SelectRois copies the chip frame's conversion factors into the new ROI,
                        // so the factors carry over into the reselected frame.
                        SelectRois(rois);
                    }
                }
            }
        }

        public enSourceType sourceType = enSourceType.SensorChip;
        public Dictionary<int, int> MapHWIDs2DigitalInChIDs = new Dictionary<int, int>();
        /// <summary>
        /// Setting Tick pushes the period into every entity of all sixteen streams. Unlike
        /// SampleRate, it does not touch BaseSampleRate or the column limit, so a Tick loaded from
        /// XML leaves the column limit as it was.
        /// </summary>
        public long Tick
        {
            get { return tick; }
            private set
            {
                tick = value;
                // forward correct tick to all input/output stream entities
                foreach (var entity in InputStreamFrame.Entities) (entity as InfoBaseAnalog).Tick = tick;
                foreach (var entity in InputStreamAnalog.Entities) (entity as InfoBaseAnalog).Tick = tick;
                foreach (var entity in InputStreamDigital.Entities) (entity as InfoBaseAnalog).Tick = tick;
                foreach (var entity in InputStreamCurrent.Entities) (entity as InfoBaseAnalog).Tick = tick;
                foreach (var entity in InputStreamTemperature.Entities) (entity as InfoBaseAnalog).Tick = tick;
                foreach (var entity in InputStreamStgSideband.Entities) (entity as InfoBaseAnalog).Tick = tick;
                foreach (var entity in InputStreamAcquisitionInfo.Entities) (entity as InfoBaseAnalog).Tick = tick;
                foreach (var entity in InputStreamStgWaveform.Entities.GetItems().Values) (entity as InfoBaseAnalog).Tick = tick;
                foreach (InfoFrame entity in OutputStreamFrame.Entities) entity.Tick = tick;
                // Each output stream fires SendEvtTick only when Notify is on and the stream holds
                // entities, so empty selections and XML reads stay silent.
                if (Notify && OutputStreamFrame.Entities.Count > 0) OutputStreamFrame.SendEvtTick();
                foreach (InfoChannel entity in OutputStreamAnalog.Entities) entity.Tick = tick;
                if (Notify && OutputStreamAnalog.Entities.Count > 0) OutputStreamAnalog.SendEvtTick();
                foreach (InfoChannel entity in OutputStreamDigital.Entities) entity.Tick = tick;
                if (Notify && OutputStreamDigital.Entities.Count > 0) OutputStreamDigital.SendEvtTick();
                foreach (InfoChannel entity in OutputStreamCurrent.Entities) entity.Tick = tick;
                if (Notify && OutputStreamCurrent.Entities.Count > 0) OutputStreamCurrent.SendEvtTick();
                foreach (InfoChannel entity in OutputStreamTemperature.Entities) entity.Tick = tick;
                if (Notify && OutputStreamTemperature.Entities.Count > 0) OutputStreamTemperature.SendEvtTick();
                foreach (InfoChannel entity in OutputStreamAcquisitionInfo.Entities) entity.Tick = tick;
                if (Notify && OutputStreamAcquisitionInfo.Entities.Count > 0) OutputStreamAcquisitionInfo.SendEvtTick();
                foreach (InfoChannel entity in OutputStreamStgSideband.Entities) entity.Tick = tick;
                if (Notify && OutputStreamStgSideband.Entities.Count > 0) OutputStreamStgSideband.SendEvtTick();
                foreach (InfoChannel entity in OutputStreamStgWaveform.Entities.GetItems().Values) entity.Tick = tick;
                if (Notify && OutputStreamStgWaveform.Entities.Count > 0) OutputStreamStgWaveform.SendEvtTick();
                // The settings-level EvtTick comes after all the stream updates, so handlers see
                // every entity already carrying the new period.
                if (Notify) EvtTick?.Invoke(new ResetEventArgs(this));
            }
        }
        #endregion //attributes

        #region constructor / destructor



        /// <summary>
        /// Builds the eight input/output stream pairs with no entities. Each input has SourceStream
        /// Guid.Empty; each output takes its input's Stream ID as SourceStream and copies its
        /// label. Entities are added later, for example by ResetChip.
        /// </summary>
        public SettingsDataSource()
        {
            // Creation
            Version = 3;
                         // Input stream (chip sensor)
            InputStreamFrame = new InfoStreamFrame();
            InputStreamFrame.StreamType = enStreamType.Frame;
            InputStreamFrame.DataSubType = enFrameSubType.CMosSensor;
            InputStreamFrame.Stream = InputStreamFrameID;
            InputStreamFrame.SourceStream = Guid.Empty;
            InputStreamFrame.Label = "Sensor Data";

            // Output stream (application)
            OutputStreamFrame = new InfoStreamFrame();
            OutputStreamFrame.StreamType = enStreamType.Frame;
            OutputStreamFrame.DataSubType = enFrameSubType.CMosSensor;
            OutputStreamFrame.Stream = OutputStreamFrameID;
            // The output reads the input's Stream and Label, so each input must be configured
            // before its output.
            OutputStreamFrame.SourceStream = InputStreamFrame.Stream;
            OutputStreamFrame.Label = InputStreamFrame.Label;

            // digital channels
            // Input stream (chip digital)
            InputStreamDigital = new InfoStreamAnalog();
            InputStreamDigital.StreamType = enStreamType.Analog;
            InputStreamDigital.DataSubType = enAnalogSubType.Digital;
            InputStreamDigital.Stream = InputStreamDigitalID;
            InputStreamDigital.SourceStream = Guid.Empty;
            InputStreamDigital.Label = "Digital Data";

            OutputStreamDigital = new InfoStreamAnalog();
            OutputStreamDigital.StreamType = enStreamType.Analog;
            OutputStreamDigital.DataSubType = enAnalogSubType.Digital;
            OutputStreamDigital.Stream = OutputStreamDigitalID;
            OutputStreamDigital.SourceStream = InputStreamDigital.Stream;
            OutputStreamDigital.Label = InputStreamDigital.Label;

            // user defined analog channels
            // Input stream (chip analog)
            InputStreamAnalog = new InfoStreamAnalog();
            InputStreamAnalog.StreamType = enStreamType.Analog;
            InputStreamAnalog.DataSubType = enAnalogSubType.Auxiliary;
            InputStreamAnalog.Stream = InputStreamAnalogID;
            InputStreamAnalog.SourceStream = Guid.Empty;
            InputStreamAnalog.Label = "Analog Data";

            OutputStreamAnalog = new InfoStreamAnalog();
            OutputStreamAnalog.StreamType = enStreamType.Analog;
            OutputStreamAnalog.DataSubType = enAnalogSubType.Auxiliary;
            OutputStreamAnalog.Stream = OutputStreamAnalogID;
            OutputStreamAnalog.SourceStream = InputStreamAnalog.Stream;
            OutputStreamAnalog.Label = InputStreamAnalog.Label;

            // sensor bath + sensor currents
            InputStreamCurrent = new InfoStreamAnalog();
            InputStreamCurrent.StreamType = enStreamType.Analog;
            InputStreamCurrent.DataSubType = enAnalogSubType.Auxiliary;
            InputStreamCurrent.Stream = InputStreamCurrentID;
            InputStreamCurrent.SourceStream = Guid.Empty;
            InputStreamCurrent.Label = "Sensor Current";

            OutputStreamCurrent = new InfoStreamAnalog();
            OutputStreamCurrent.StreamType = enStreamType.Analog;
            OutputStreamCurrent.DataSubType = enAnalogSubType.Auxiliary;
            OutputStreamCurrent.Stream = OutputStreamCurrentID;
            OutputStreamCurrent.SourceStream = InputStreamCurrent.Stream;
            OutputStreamCurrent.Label = InputStreamCurrent.Label;

            // chip temperature
            InputStreamTemperature = new InfoStreamAnalog();
            InputStreamTemperature.StreamType = enStreamType.Analog;
            InputStreamTemperature.DataSubType = enAnalogSubType.Auxiliary;
            InputStreamTemperature.Stream = InputStreamTemperatureID;
            InputStreamTemperature.SourceStream = Guid.Empty;
            InputStreamTemperature.Label = "Chip Temperature";

            OutputStreamTemperature = new InfoStreamAnalog();
            OutputStreamTemperature.StreamType = enStreamType.Analog;
            OutputStreamTemperature.DataSubType = enAnalogSubType.Auxiliary;
            OutputStreamTemperature.Stream = OutputStreamTemperatureID;
            OutputStreamTemperature.SourceStream = InputStreamTemperature.Stream;
            OutputStreamTemperature.Label = InputStreamTemperature.Label;

            // sideband
            InputStreamStgSideband = new InfoStreamAnalog();
            InputStreamStgSideband.StreamType = enStreamType.Analog;
            InputStreamStgSideband.DataSubType = enAnalogSubType.Digital;
            InputStreamStgSideband.Stream = InputStreamStgSidebandID;
            InputStreamStgSideband.SourceStream = Guid.Empty;
            InputStreamStgSideband.Label = "STG Sideband";

            OutputStreamStgSideband = new InfoStreamAnalog();
            OutputStreamStgSideband.StreamType = enStreamType.Analog;
            OutputStreamStgSideband.DataSubType = enAnalogSubType.Digital;
            OutputStreamStgSideband.Stream = OutputStreamStgSidebandID;
            OutputStreamStgSideband.SourceStream = InputStreamStgSideband.Stream;
            OutputStreamStgSideband.Label = InputStreamStgSideband.Label;

            // stimulator
            InputStreamStgWaveform = new InfoStreamAnalog();
            InputStreamStgWaveform.StreamType = enStreamType.Analog;
            InputStreamStgWaveform.DataSubType = enAnalogSubType.StgWaveform;
            InputStreamStgWaveform.Stream = InputStreamStgWaveformID;
            InputStreamStgWaveform.SourceStream = Guid.Empty;
            InputStreamStgWaveform.Label = "STG Waveform";

            OutputStreamStgWaveform = new InfoStreamAnalog();
            OutputStreamStgWaveform.StreamType = enStreamType.Analog;
            OutputStreamStgWaveform.DataSubType = enAnalogSubType.StgWaveform;
            OutputStreamStgWaveform.Stream = OutputStreamStgWaveformID;
            OutputStreamStgWaveform.SourceStream = InputStreamStgWaveform.Stream;
            OutputStreamStgWaveform.Label = InputStreamStgWaveform.Label;

            // acquisition info
            InputStreamAcquisitionInfo = new InfoStreamAnalog();
            InputStreamAcquisitionInfo.StreamType = enStreamType.Analog;
            InputStreamAcquisitionInfo.DataSubType = enAnalogSubType.Digital;
            InputStreamAcquisitionInfo.Stream = InputStreamAcquisitionInfoID;
            InputStreamAcquisitionInfo.SourceStream = Guid.Empty;
            InputStreamAcquisitionInfo.Label = "Acquisition Info";

            OutputStreamAcquisitionInfo = new InfoStreamAnalog();
            OutputStreamAcquisitionInfo.StreamType = enStreamType.Analog;
            OutputStreamAcquisitionInfo.DataSubType = enAnalogSubType.Digital;
            OutputStreamAcquisitionInfo.Stream = OutputStreamAcquisitionInfoID;
            OutputStreamAcquisitionInfo.SourceStream = InputStreamAcquisitionInfo.Stream;
            OutputStreamAcquisitionInfo.Label = InputStreamAcquisitionInfo.Label;

            // The list is recreated empty here, and InitSampleRates fills it.
            SelectableSampleRates = new List<int>();
            SourceType = enSourceType.Simulator; 
            SimulatorSignalType = enSimulatorSignalType.Spike;
            // Notify is switched on last, so the Tick setter and the stream events it gates raise
            // events from here on.
            Notify = true;
        }

        #endregion //constructor / destructor

        #region methods

        /// <summary>
        /// Empties only the input streams; output selections keep their entities. With the input
        /// frame empty, a later column-limit change skips ROI reselection, and the ROI and
        /// conversion-factor methods need ResetChip to add the chip frame again.
        /// </summary>
        public void ClearInputStreams()
        {
            InputStreamFrame.Entities.Clear();
            InputStreamAnalog.Entities.Clear();
            InputStreamDigital.Entities.Clear();
            InputStreamCurrent.Entities.Clear();
            InputStreamTemperature.Entities.Clear();
            InputStreamStgSideband.Entities.Clear();
            InputStreamStgWaveform.Entities.Clear();
            InputStreamAcquisitionInfo.Entities.Clear();
        }

        /// <summary>
        /// Rebuilds the chip frame entity for the given sensor area and selects the whole area as
        /// ROI 1, with conversion factors of 1. For enChipType.Unknown it only clears the chip
        /// frame streams and the output acquisition-info and current selections, then returns.
        /// </summary>
        public void ResetChip(enChipType type, Frame sensorFrame)
        {
            // clear chip related streams
            if (type == enChipType.Unknown)
            {
                this.InputStreamFrame.Entities.Clear();
                this.OutputStreamFrame.Entities.Clear();
                this.OutputStreamAcquisitionInfo.Entities.Clear();
                this.OutputStreamCurrent.Entities.Clear();
                return;
            }


            // reset input streams
            this.InputStreamFrame.Entities.Clear();

            // human-readable frame (launcher-view)
            InfoFrame infoFrame = new InfoFrame();
            // ID 1 (ChipFrameID) is the key that every other method uses to find this entity.
            infoFrame.ID = ChipFrameID;
            infoFrame.GroupID = 1;
            infoFrame.ADZero = 0;
            infoFrame.ADCBits = 16;
            // Frame and ReferenceFrame both start as the full sensor area; ROI frames made later
            // keep this area as their ReferenceFrame.
            infoFrame.Frame = sensorFrame;
            infoFrame.ReferenceFrame = sensorFrame;
            infoFrame.Label = "Chip Frame " + infoFrame.ID;
            infoFrame.RawDataType = enRawDataType.Short;
            infoFrame.SensorSpacing = 1;
            // Copies the current period, so the new frame matches the other entities without
            // another Tick assignment.
            infoFrame.Tick = this.Tick;
            // initialize unit exponent to nV and tick to sampling rate
            infoFrame.Unit = new Unit(enUnit.V, -9);
            infoFrame.HighPassFilterType = "";
            infoFrame.HighPassFilterOrder = -1;
            infoFrame.HighPassFilterCutOffFrequency = -1.0m;
            infoFrame.LowPassFilterType = "";
            infoFrame.LowPassFilterOrder = -1;
            infoFrame.LowPassFilterCutOffFrequency = -1.0m;

            InputStreamFrame.Entities.Add(infoFrame);
            Frame rectangle = new Frame();
            rectangle = infoFrame.Frame;
            Dictionary<int, Frame> rois = new Dictionary<int, Frame>
            {
                { 1, rectangle }
            };
            // SelectRois runs first and copies whatever factors the new frame holds.
            // ResetConversionFactors(1) then sets every chip pixel to 1 and copies the factors
            // into the ROI, so the ROI ends up with all ones. The ROI must exist first, because
            // the copy loop only reaches output frames that are already present.
            SelectRois(rois);ResetConversionFactors(1);

            // Passing the input streams' own IDs selects every acquisition-info and current
            // channel currently present.
            SelectAcquisitionInfoChannels(InputStreamAcquisitionInfo.Entities.GetIDs());
            SelectCurrentChannels(InputStreamCurrent.Entities.GetIDs());
        }

        /// <summary>
        /// Sets every chip pixel's conversion factor to value, then copies the chip factors into
        /// each output frame over that frame's own bounds. Bounds are inclusive: Left 0 and Right
        /// 64 visit 65 columns. It raises EvtConversionFactor but, unlike SetConversionFactors, not
        /// the output stream's SendEvtConversionFactor.
        /// </summary>
        public void ResetConversionFactors(int value)
        {
            int left= InputStreamFrame.Entities[ChipFrameID].Frame.Left;
            int top= InputStreamFrame.Entities[ChipFrameID].Frame.Top;
            int right= InputStreamFrame.Entities[ChipFrameID].Frame.Right;
            int bottom= InputStreamFrame.Entities[ChipFrameID].Frame.Bottom;
            for (int x = left; x <= right; x++)
            {
                for (int y = top; y <= bottom; y++)
                {
                    InputStreamFrame.Entities[ChipFrameID].SetSensorConversionFactor(x, y, value);

                }
            }
            // Output frames read factors from the chip frame at their own coordinates, so each ROI
            // must lie inside the chip frame.
            foreach (InfoFrame entity in OutputStreamFrame.Entities)
            {
                for (int x = entity.Frame.Left; x <= entity.Frame.Right; x++)
                {
                    for (int y = entity.Frame.Top; y <= entity.Frame.Bottom; y++)
                    {
                        entity.SetSensorConversionFactor(x, y, InputStreamFrame.Entities[ChipFrameID].GetSensorConversionFactor(x, y));
                    }
                }
            }
            // and send the conversion factors event (only to reset the conversion factors
            // this does the display update
            EvtConversionFactor?.Invoke(new ResetEventArgs(this));
        }

        /// <summary>
        /// Rebuilds the rate list as seven fixed rates followed by baseSr in its given order.
        /// Duplicates are kept, so a base rate of 20000 would appear twice. The dictionary is kept
        /// by reference as the lookup BaseSampleRate uses, so it must hold every base rate that
        /// SampleRate can produce above 25000.
        /// </summary>
        public void InitSampleRates(List<int> baseSr, Dictionary<int, int> maxReadoutColumns)
        {
            // set selectable sample rates
            SelectableSampleRates.Clear();
            // available in 25kHz hardware data acq mode
            SelectableSampleRates.Add(1000);
            SelectableSampleRates.Add(2000);
            SelectableSampleRates.Add(4000);
            SelectableSampleRates.Add(5000);
            SelectableSampleRates.Add(8000);
            SelectableSampleRates.Add(10000);
            SelectableSampleRates.Add(20000);
            // available in different hardware data acq modes
            foreach (int sr in baseSr)
            {
                SelectableSampleRates.Add(sr);
            }

            this.maxReadoutColumns = maxReadoutColumns;
        }

        /// <summary>
        /// Loads a full chip table of factors; a table whose dimensions differ from the existing
        /// chip table is ignored, and no event is raised. Element [i, j] goes to pixel (Left + i,
        /// Top + j), so the first dimension runs along x: with Left 2 and Top 3, [0, 1] lands on
        /// (2, 4).
        /// </summary>
        public void SetConversionFactors(long[,] conversionFactors)
        {
            if(this.InputStreamFrame.Entities[ChipFrameID].SensorConversionFactors.GetLength(0) != conversionFactors.GetLength(0)||
                this.InputStreamFrame.Entities[ChipFrameID].SensorConversionFactors.GetLength(1) != conversionFactors.GetLength(1))
            {
                return;
            }
            for (int i= 0; i < conversionFactors.GetLength(0); i++)
            {
                for (int j = 0; j < conversionFactors.GetLength(1); j++)
                {
                    int x = this.InputStreamFrame.Entities[ChipFrameID].Frame.Left + i;
                    int y = this.InputStreamFrame.Entities[ChipFrameID].Frame.Top + j;
                    this.InputStreamFrame.Entities[ChipFrameID].SetSensorConversionFactor(x, y, conversionFactors[i, j]);

                }
            }
            // Each ROI is then refreshed from the chip table at its own coordinates, as in
            // ResetConversionFactors.
            foreach (InfoFrame entity in this.OutputStreamFrame.Entities)
            {
                for (int x = entity.Frame.Left; x <= entity.Frame.Right; x++)
                {
                    for (int y = entity.Frame.Top; y <= entity.Frame.Bottom; y++)
                    {
                        entity.SetSensorConversionFactor(x, y, this.InputStreamFrame.Entities[ChipFrameID].GetSensorConversionFactor(x, y));
                    }
                }
            }
            // and send the conversion factors event (only to reset the conversion factors
            // this does the display update
            OutputStreamFrame.SendEvtConversionFactor();
            // The settings-level event follows the stream-level SendEvtConversionFactor, so both
            // kinds of listener get the update.
            if (EvtConversionFactor != null)
                EvtConversionFactor(new ResetEventArgs(this));
        }

        /// <summary>
        /// Replaces all output frames with one frame per dictionary entry. Each is a copy of the
        /// chip frame entity, labeled ROI plus its key, with Frame set to the ROI rectangle and
        /// ReferenceFrame set to the full chip area. An empty dictionary leaves no output frames.
        /// </summary>
        public void SelectRois(Dictionary<int, Frame> rois)
        {
            // prepare clean output stream
            this.OutputStreamFrame.Entities.Clear();
            List<InfoFrame> newEntities = new List<InfoFrame>();
            foreach (int id in rois.Keys)
            {
                InfoFrame infoFrame = new InfoFrame();
                // Copy runs before ReferenceFrame, ID, Label and Frame are assigned, so those
                // assignments override the values copied from the chip frame.
                infoFrame.Copy(this.InputStreamFrame.Entities[ChipFrameID]);
                infoFrame.ReferenceFrame = this.InputStreamFrame.Entities[ChipFrameID].Frame;
                infoFrame.ID = id;
                infoFrame.Label = "ROI " + infoFrame.ID;
                infoFrame.Frame = rois[id];
                // copy conversion factors to the selected stream
                for (int x = infoFrame.Frame.Left; x <= infoFrame.Frame.Right; x++)
                {
                    for (int y = infoFrame.Frame.Top; y <= infoFrame.Frame.Bottom; y++)
                    {
                        infoFrame.SetSensorConversionFactor(x, y, this.InputStreamFrame.Entities[ChipFrameID].GetSensorConversionFactor(x, y));
                    }
                }
                // Entities are collected in a list and added in one AddRange after the loop.
                newEntities.Add(infoFrame);

            }
            // add entities
            this.OutputStreamFrame.Entities.AddRange(newEntities);
        }

        /// <summary>
        /// Replaces the selection with the requested IDs that exist in the input current stream.
        /// Unknown IDs are skipped without error, and an empty list clears the selection. The
        /// temperature, digital, acquisition-info, sideband, waveform and analog selectors below
        /// follow the same pattern.
        /// </summary>
        public void SelectCurrentChannels(List<int> channelIDs)
        {
            // prepare clean output stream
            this.OutputStreamCurrent.Entities.Clear();
            List<InfoChannel> newEntities = new List<InfoChannel>();
            foreach (int id in channelIDs)
            {
                if (this.InputStreamCurrent.Entities.Contains(id))
                    newEntities.Add(this.InputStreamCurrent.Entities[id]);
            }
            // add entities
            this.OutputStreamCurrent.Entities.AddRange(newEntities);
        }
        /// <summary>
        /// Among the methods shown, only ReadTemplate calls this, passing the IDs saved in a
        /// template.
        /// </summary>
        public void SelectTemperatureChannels(List<int> channelIDs)
        {
            // prepare clean output stream
            this.OutputStreamTemperature.Entities.Clear();
            List<InfoChannel> newEntities = new List<InfoChannel>();
            foreach (int id in channelIDs)
            {
                if (this.InputStreamTemperature.Entities.Contains(id))
                    newEntities.Add(this.InputStreamTemperature.Entities[id]);
            }
            // add entities
            this.OutputStreamTemperature.Entities.AddRange(newEntities);
        }

        /// <summary>
        /// Called from ReadTemplate with the saved digital IDs, filtered against the current input
        /// stream.
        /// </summary>
        public void SelectDigitalChannels(List<int> channelIDs)
        {
            // prepare clean output stream
            this.OutputStreamDigital.Entities.Clear();
            List<InfoChannel> newEntities = new List<InfoChannel>();
            foreach (int id in channelIDs)
            {
                if (this.InputStreamDigital.Entities.Contains(id))
                    newEntities.Add(this.InputStreamDigital.Entities[id]);
            }
            // add entities
            this.OutputStreamDigital.Entities.AddRange(newEntities);
        }

        /// <summary>
        /// ResetChip calls this with every input ID, which selects all acquisition-info channels.
        /// </summary>
        public void SelectAcquisitionInfoChannels(List<int> channelIDs)
        {
            // prepare clean output stream
            this.OutputStreamAcquisitionInfo.Entities.Clear();
            List<InfoChannel> newEntities = new List<InfoChannel>();
            foreach (int id in channelIDs)
            {
                if (this.InputStreamAcquisitionInfo.Entities.Contains(id))
                    newEntities.Add(this.InputStreamAcquisitionInfo.Entities[id]);
            }
            // add entities
            this.OutputStreamAcquisitionInfo.Entities.AddRange(newEntities);
        }

        /// <summary>
        /// Bulk form; SelectStgSidebandChannel and RemoveStgSidebandChannel below adjust the
        /// selection one channel at a time without clearing it.
        /// </summary>
        public void SelectStgSidebandChannels(List<int> stimulatorIDs)
        {
            // prepare clean output stream
            this.OutputStreamStgSideband.Entities.Clear();
            List<InfoChannel> newEntities = new List<InfoChannel>();
            foreach (int id in stimulatorIDs)
            {
                if (this.InputStreamStgSideband.Entities.Contains(id))
                    newEntities.Add(this.InputStreamStgSideband.Entities[id]);
            }
            // add entities
            this.OutputStreamStgSideband.Entities.AddRange(newEntities);
        }
        /// <summary>
        /// Adds a channel only when it is not yet selected, so repeated calls add it once.
        /// </summary>
        public void SelectStgSidebandChannel(int stimulatorID)
        {
            // Add one stimulator to selection
            if (!this.OutputStreamStgSideband.Entities.Contains(stimulatorID))
            {
                this.OutputStreamStgSideband.Entities.Add(InputStreamStgSideband.Entities.GetItem(stimulatorID));

            }
        }
        /// <summary>
        /// Removing an ID that is not selected does nothing.
        /// </summary>
        public void RemoveStgSidebandChannel(int stimulatorID)
        {
            // Remove one stimulator from selection
            if (this.OutputStreamStgSideband.Entities.Contains(stimulatorID))
            {
                OutputStreamStgSideband.Entities.Remove(stimulatorID);
            }
        }
        /// <summary>
        /// Bulk form for waveforms, with the same clear-then-filter pattern as the sideband
        /// selector.
        /// </summary>
        public void SelectStgWaveformChannels(List<int> stimulatorIDs)
        {
            // prepare clean output stream
            this.OutputStreamStgWaveform.Entities.Clear();
            List<InfoChannel> newEntities = new List<InfoChannel>();
            foreach (int id in stimulatorIDs)
            {
                if (this.InputStreamStgWaveform.Entities.Contains(id))
                    newEntities.Add(this.InputStreamStgWaveform.Entities[id]);
            }
            // add entities
            this.OutputStreamStgWaveform.Entities.AddRange(newEntities);
        }
        /// <summary>
        /// Adds a waveform channel only when it is not yet selected.
        /// </summary>
        public void SelectStgWaveformChannel(int stimulatorID)
        {
            // Add one stimulator to selection
            if (!this.OutputStreamStgWaveform.Entities.Contains(stimulatorID))
            {
                this.OutputStreamStgWaveform.Entities.Add(InputStreamStgWaveform.Entities.GetItem(stimulatorID));

            }
        }
        /// <summary>
        /// Removing a waveform ID that is not selected does nothing.
        /// </summary>
        public void RemoveStgWaveformChannel(int stimulatorID)
        {
            // Remove one stimulator from selection
            if (this.OutputStreamStgWaveform.Entities.Contains(stimulatorID))
            {
                OutputStreamStgWaveform.Entities.Remove(stimulatorID);
            }
        }

        /// <summary>
        /// ReadTemplate calls this first among the channel selectors, right after the ROIs.
        /// </summary>
        public void SelectAnalogChannels(List<int> channelIDs)
        {
            // prepare clean output stream
            this.OutputStreamAnalog.Entities.Clear();
            List<InfoChannel> newEntities = new List<InfoChannel>();
            foreach (int id in channelIDs)
            {
                if (this.InputStreamAnalog.Entities.Contains(id))
                    newEntities.Add(this.InputStreamAnalog.Entities[id]);
            }
            // add entities
            this.OutputStreamAnalog.Entities.AddRange(newEntities);
        }

        #endregion //methods

        #region implementation of IPersistable

        /// <summary>
        /// Templates use the same XML as Write; only reading differs, through ReadTemplate.
        /// </summary>
        public void WriteTemplate(XmlWriter writer)
        {
            Write(writer);
        }

        /// <summary>
        /// Applies a saved template to the current chip. It reads each saved output stream into a
        /// temporary stream and reselects by ID from the current input streams, so only channels
        /// present now are kept, and ROIs are rebuilt from the current chip frame. Notify is off
        /// while reading.
        /// </summary>
        public void ReadTemplate(XmlReader reader)
        {
            this.Notify = false;
            // A file without a Version attribute counts as version 1 and is read without the
            // waveform and acquisition-info streams.
            int templateVersion = 1;
            reader.Read();
            // IsStartElement is called for its MoveToContent effect, which skips the declaration
            // and whitespace so that reader.Name is the root element.
            reader.IsStartElement();
            if (name == reader.Name)
            {
                string attribute = reader.GetAttribute("Version");
                if (attribute != null)
                {
                    templateVersion = int.Parse(attribute);
                }
            }
            else
            {
                // Notify is restored before throwing, so a wrong root leaves events working.
                this.Notify = true;
                throw new FieldAccessException("Cannot read SettingsDataSource");
            }

            while (reader.Read())
            {
                // Stops at the root's end tag, leaving the reader there.
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name == name) break;
                // Empty elements are skipped, so an empty DriverVersion element keeps the previous
                // value.
                if (reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement)
                {
                    if ("DataSource" == reader.Name)
                    {
                        var source = (enSourceType)Enum.Parse(typeof(enSourceType), reader.ReadString());
                        if (source != this.SourceType)
                        {
                        }
                    }
                    else if ("DriverVersion" == reader.Name) DriverVersion = reader.ReadString();
                    else if ("Tick" == reader.Name) Tick = long.Parse(reader.ReadString());
                    else if ("OutputStreams" == reader.Name)
                    {
                        // read streams into temporary streams
                        InfoStreamFrame StreamFrame = new InfoStreamFrame();
                        // The streams must be read in the order Write emits them: frame, analog,
                        // digital, sideband, temperature, current, then waveform and acquisition
                        // info depending on version.
                        StreamFrame.Read(reader);
                        Dictionary<int, Frame> rois = new Dictionary<int, Frame>();
                        foreach (int id in StreamFrame.Entities.GetIDs())
                        {
                            rois.Add(id, StreamFrame.Entities[id].Frame);
                        }
                        // Only the saved ROI rectangles are used; SelectRois takes everything
                        // else, including conversion factors, from the current chip frame, which
                        // must already exist.
                        SelectRois(rois);
                        // apply selections
                        InfoStreamAnalog StreamAnalog = new InfoStreamAnalog();
                        StreamAnalog.Read(reader);
                        SelectAnalogChannels(StreamAnalog.Entities.GetIDs());
                        InfoStreamAnalog StreamDigital = new InfoStreamAnalog();
                        StreamDigital.Read(reader);
                        SelectDigitalChannels(StreamDigital.Entities.GetIDs());
                        InfoStreamAnalog StreamStgSideband = new InfoStreamAnalog();
                        StreamStgSideband.Read(reader);
                        SelectStgSidebandChannels(StreamStgSideband.Entities.GetIDs());
                        InfoStreamAnalog StreamTemperature = new InfoStreamAnalog();
                        StreamTemperature.Read(reader);
                        SelectTemperatureChannels(StreamTemperature.Entities.GetIDs());
                        InfoStreamAnalog streamCurrent = new InfoStreamAnalog();
                        streamCurrent.Read(reader);
                        SelectCurrentChannels(streamCurrent.Entities.GetIDs());
                        //
                        // older files may not have these
                        //
                        if (templateVersion >= 2)
                        {
                            // Read only when the version is at least 2; the constructor sets
                            // Version to 3, and Write stores that value.
                            InfoStreamAnalog streamStgWaveform = new InfoStreamAnalog();
                            streamStgWaveform.Read(reader);
                            SelectStgWaveformChannels(streamStgWaveform.Entities.GetIDs());
                        }
                        if (templateVersion >= 3)
                        {
                            // Read only when the version is at least 3.
                            InfoStreamAnalog streamAcquisitionInfo = new InfoStreamAnalog();
                            streamAcquisitionInfo.Read(reader);
                            SelectAcquisitionInfoChannels(streamAcquisitionInfo.Entities.GetIDs());
                        }
                    }
                }
            }
            // Notify comes back before EvtReset, so handlers run with events enabled again.
            this.Notify = true;
            // forward event
            EvtReset?.Invoke(new ResetEventArgs(this));
        }

        /// <summary>
        /// Writes the root element with its Version attribute, then DataSource, DriverVersion and
        /// Tick, then the eight output streams inside OutputStreams. This stream order is the order
        /// both readers expect.
        /// </summary>
        public void Write(XmlWriter writer)
        {
            // root
            writer.WriteStartElement(name);

            // Version
            writer.WriteAttributeString("Version", Version.ToString());

            // DataSource
            writer.WriteElementString("DataSource", SourceType.ToString());

            // DriverVersion
            writer.WriteElementString("DriverVersion", DriverVersion);

            // Tick
            writer.WriteElementString("Tick", Tick.ToString());

            // streams
            writer.WriteStartElement("OutputStreams");
            OutputStreamFrame.Write(writer);
            OutputStreamAnalog.Write(writer);
            OutputStreamDigital.Write(writer);
            OutputStreamStgSideband.Write(writer);
            OutputStreamTemperature.Write(writer);
            OutputStreamCurrent.Write(writer);
            OutputStreamStgWaveform.Write(writer);
            OutputStreamAcquisitionInfo.Write(writer);
            writer.WriteEndElement(); // Streams

            // end
            writer.WriteEndElement();
        }

        /// <summary>
        /// Restores the full saved state. The output streams are cleared and filled with the saved
        /// entities themselves rather than reselected from the inputs, and SourceType,
        /// DriverVersion and Tick come from the file. Tick goes through its setter, so every entity
        /// gets the period, but no events fire while Notify is off.
        /// </summary>
        public void Read(XmlReader reader)
        {
            this.Notify = false;

            // The output entity collections are silenced before being cleared and refilled; every
            // flag is switched back on in both the failure path and the success path.
            OutputStreamFrame.Entities.Notify = false;
            OutputStreamAnalog.Entities.Notify = false;
            OutputStreamDigital.Entities.Notify = false;
            OutputStreamStgSideband.Entities.Notify = false;
            OutputStreamTemperature.Entities.Notify = false;
            OutputStreamCurrent.Entities.Notify = false;
            OutputStreamStgWaveform.Entities.Notify = false;
            OutputStreamAcquisitionInfo.Entities.Notify = false;

            OutputStreamFrame.Entities.Clear();
            OutputStreamAnalog.Entities.Clear();
            OutputStreamDigital.Entities.Clear();
            OutputStreamStgSideband.Entities.Clear();
            OutputStreamTemperature.Entities.Clear();
            OutputStreamCurrent.Entities.Clear();
            OutputStreamStgWaveform.Entities.Clear();
            OutputStreamAcquisitionInfo.Entities.Clear();
            int templateVersion = 1;
            reader.Read();
            // Positions the reader on the root element, as in ReadTemplate.
            reader.IsStartElement();
            if (name == reader.Name)
            {
                string attribute = reader.GetAttribute("Version");
                if (attribute != null)
                {
                    templateVersion = int.Parse(attribute);
                }
            }
            else
            {
                // On a wrong root, every Notify flag is restored before the exception, and the
                // output streams stay cleared.
                this.Notify = true;
                OutputStreamFrame.Entities.Notify = true;
                OutputStreamAnalog.Entities.Notify = true;
                OutputStreamDigital.Entities.Notify = true;
                OutputStreamStgSideband.Entities.Notify = true;
                OutputStreamTemperature.Entities.Notify = true;
                OutputStreamCurrent.Entities.Notify = true;
                OutputStreamStgWaveform.Entities.Notify = true;
                OutputStreamAcquisitionInfo.Entities.Notify = true;
                throw new FieldAccessException("Cannot read SettingsDataSource");
            }

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name == name) break;
                if (reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement)
                {
                    // The element name selects the setting; SourceType is parsed from its enum
                    // name.
                    if ("DataSource" == reader.Name)
                        SourceType = (enSourceType)Enum.Parse(typeof(enSourceType), reader.ReadString());

                    else if ("DriverVersion" == reader.Name) DriverVersion = reader.ReadString();
                    else if ("Tick" == reader.Name) Tick = long.Parse(reader.ReadString());
                    // streams
                    else if ("OutputStreams" == reader.Name)
                    {
                        // Each Read consumes one stream from the reader, so this order must match
                        // Write.
                        OutputStreamFrame.Read(reader);
                        OutputStreamAnalog.Read(reader);
                        OutputStreamDigital.Read(reader);
                        OutputStreamStgSideband.Read(reader);
                        OutputStreamTemperature.Read(reader);
                        OutputStreamCurrent.Read(reader);
                        //
                        // older files may not have these
                        //
                        if (templateVersion >= 2)
                        {
                            OutputStreamStgWaveform.Read(reader);
                        }
                        if (templateVersion >= 3)
                        {
                            OutputStreamAcquisitionInfo.Read(reader);
                        }

                    }
                }
            }
            // Flags come back only after the whole root is consumed, so listeners get a single
            // EvtReset for the load.
            this.Notify = true;
            OutputStreamFrame.Entities.Notify = true;
            OutputStreamAnalog.Entities.Notify = true;
            OutputStreamDigital.Entities.Notify = true;
            OutputStreamStgSideband.Entities.Notify = true;
            OutputStreamTemperature.Entities.Notify = true;
            OutputStreamCurrent.Entities.Notify = true;
            OutputStreamStgWaveform.Entities.Notify = true;
            OutputStreamAcquisitionInfo.Entities.Notify = true;
            // forward event
            EvtReset?.Invoke(new ResetEventArgs(this));
        }
        #endregion //implementation of IPersistable
    }
}
