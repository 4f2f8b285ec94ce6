/*
 * Holds the configuration of one stimulator channel and turns it into output signals. The
 * configuration covers an ordered list of stimulus primitives and loop markers, shared output
 * settings, port selections and attached sites. Adding, removing or moving primitives, and setting
 * amplitude factor, offset or loop, calls UpdateStimulus. UpdateStimulus rebuilds a flat timeline
 * of appearances with loops unrolled per cycle, builds stimulus, marker and blank point lists, and
 * raises EvtStimulus when the inherited Notify flag is set and a handler is attached. Setters for
 * Tick, Range, Resolution, output restriction and acquisition tick push their value to the default
 * templates and to every PrimitiveBase in the list. XML reading and CopySettingsFrom clear Notify
 * while they rebuild state, raise the reset events around the work, and pair loop markers by ID
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using System.Linq;
using System.Runtime.CompilerServices;
using Branelor.InstrumentBase;


namespace Branelor.StimulationTool
{
    /// <summary>
    /// Each instance belongs to one stimulus ID, which is stamped into every event it raises so
    /// that listeners handling several stimulators can tell them apart.
    /// </summary>
    public class SettingsStimulator : Settings
    {
        /// <summary>
        /// Name of the root XML element: both writers emit it, and Read throws if the first element
        /// of the input has any other name.
        /// </summary>
        private const string name = "SettingsStimulator";
        /// <summary>
        /// Written into the Version attribute; Read compares the stored version against each step
        /// in the list below to default the fields that older files lack, so a newly serialized
        /// field needs both a higher number here and a matching fallback in Read.
        /// </summary>
        private const int WriteVersion = 7;

        // Version description
        //
        // 1: Initial version
        // 2: OutputMode added
        // 3: RetriggerAction added
        // 4: FeedbackPortID added
        // 5: UpdateStimulus is now called by AmplitudeFactor and Offset setter
        // 6: ExternalStimulationElectrodeEnabled added
        // 7: SerialNumber added


        public class StimulusEventArgs : EventArgs
        {
            /// <summary>
            /// Carries the finished signal set for one stimulus together with the output mode that
            /// was current when UpdateStimulus built it.
            /// </summary>
            public StimulusEventArgs(int stimulusID, StgSignals stgSignals, enOutputMode outputMode)
            {
                StimulusID = stimulusID;
                StgSignals = stgSignals;
                OutputMode = outputMode;
            }

            public int StimulusID { get; private set; } 
            public StgSignals StgSignals { get; private set; }

            public enOutputMode OutputMode { get; private set; }
        }

		public class MarkerPortEventArgs : EventArgs
		{
			/// <summary>
			/// Raised by the MarkerPortID setter, including the assignment made in the constructor
			/// and each one made while reading or copying settings.
			/// </summary>
			public MarkerPortEventArgs(int stimulusID, int markerPortID)
			{
				StimulusID = stimulusID;
				MarkerPortID = markerPortID;
			}

			public int StimulusID { get; private set; }
			public int MarkerPortID { get; private set; } 
		}

        public class TriggerPortEventArgs : EventArgs
        {
            /// <summary>
            /// Raised on every TriggerPortID assignment, whether or not the value changed.
            /// </summary>
            public TriggerPortEventArgs(int stimulusID, int triggerPortID)
            {
                StimulusID = stimulusID;
                TriggerPortID = triggerPortID;
            }

            public int StimulusID { get; private set; }
            public int TriggerPortID { get; private set; }
        }

        public class FeedbackPortEventArgs : EventArgs
        {
            /// <summary>
            /// Raised on every FeedbackPortID assignment, including the version fallback applied in
            /// Read.
            /// </summary>
            public FeedbackPortEventArgs(int stimulusID, int feedbackPortID)
            {
                StimulusID = stimulusID;
                FeedbackPortID = feedbackPortID;
            }

            public int StimulusID { get; private set; }
            public int FeedbackPortID { get; private set; }
        }

        public class StartModeEventArgs : EventArgs
        {
            public int StimulusID { get; private set; }
            public enStartMode StartMode { get; private set; }
            public enRetriggerAction RetriggerAction { get; private set; }

            /// <summary>
            /// Both the StartMode and the RetriggerAction setters raise this with the pair of
            /// current values, so a listener always receives a consistent combination rather than
            /// one field alone.
            /// </summary>
            public StartModeEventArgs(int stimulusID, enStartMode startMode, enRetriggerAction retriggerAction)
            {
                StimulusID = stimulusID;
                StartMode = startMode;
                RetriggerAction = retriggerAction;
            }
        }

        public class PrimitiveChangedEventArgs : EventArgs
        {
            /// <summary>
            /// Raised when a primitive is added, reported after loading or copying, or reports a
            /// state change of its own.
            /// </summary>
            public PrimitiveChangedEventArgs(PrimitiveBaseCore primitive)
            {
                Primitive = primitive;
            }

            public PrimitiveBaseCore Primitive { get; private set; }
        }

        public class OutputRestrictionEventArgs : EventArgs
        {
            /// <summary>
            /// OutputValid is false when UpdateStimulus rejected a stimulus under the
            /// positive-range restriction and true when the stimulus was sent.
            /// </summary>
            public OutputRestrictionEventArgs(bool outputValid)
            {
                OutputValid = outputValid;
            }

            public bool OutputValid{ get; private set; }
        }


        /// <summary>
        /// One entry of the expanded timeline built by ExpandPrimitiveAppearances. A primitive
        /// inside a loop gets one entry per cycle, all sharing its ID. Loop start and end markers
        /// appear as container entries that carry the loop length without advancing time. The -1
        /// defaults are overwritten for every entry the expansion keeps.
        /// </summary>
        private class PrimitiveAppearance
        {
            public PrimitiveAppearance()
            {
                PrimitiveID = Guid.Empty;
                TimeStamp = -1;
                Duration = -1;
                IsContainerPrimitive = false;
            }

            public Guid PrimitiveID { get; set; }
            public long TimeStamp { get; set; }
            public long Duration { get; set; }
            public bool IsContainerPrimitive { get; set; }

            /// <summary>
            /// Needed because the same enclosed appearance is added once per loop cycle; without
            /// separate objects the final timestamp pass would overwrite a single shared entry and
            /// all cycles would report the last timestamp.
            /// </summary>
            public PrimitiveAppearance Copy()
            {
                return new PrimitiveAppearance()
                {
                    PrimitiveID = PrimitiveID,
                    TimeStamp = TimeStamp,
                    Duration = Duration,
                    IsContainerPrimitive = IsContainerPrimitive
                };
            }
        }

        /// <summary>
        /// Enum names are what the XML stores and what Enum.Parse reads back, and
        /// SelectableArtefactSuppressions lists them in declaration order, so renaming or
        /// reordering members changes both the file format and the choices offered.
        /// </summary>
        public enum enArtefactSuppression {
            None,
            Blanking,
            Dedicated,
            DedicatedAndBlanking,
        }

        /// <summary>
        /// Stored by name in XML like the other enums here; SetSelectableStartModes decides which
        /// of these members are offered for a given device.
        /// </summary>
        public enum enStartMode {
            Manual,
            Event,
            DacqStart,
            DigitalInput,
            Feedback,
        }

        /// <summary>
        /// Defaults to Ignore through the field initializer below, which is also the value Read
        /// applies to files older than version 3.
        /// </summary>
        public enum enRetriggerAction {
            Stop,
            Ignore,
            Restart,
            Gate,
        }
        
        public delegate void ResetEventHandler(SettingsStimulator settings);
        public event ResetEventHandler EvtResetStarting;
        public event ResetEventHandler EvtResetFinished;
        public event Action<StimulusEventArgs> EvtStimulus;
        public event Action<MarkerPortEventArgs> EvtMarkerPort;
        public event Action<TriggerPortEventArgs> EvtTriggerPort;
        public event Action<FeedbackPortEventArgs> EvtFeedbackPort;
        public event Action<StartModeEventArgs> EvtStartMode;
        public event Action<PrimitiveChangedEventArgs> EvtPrimitiveChanged;
        public event Action<OutputRestrictionEventArgs> EvtOutputRestriction;

        /// <summary>
        /// The authoritative ordered list of primitives and loop markers; a loop is represented by
        /// a start marker and an end marker that refer to each other by ID. Readonly so that the
        /// many loops over it always see the same list object.
        /// </summary>
        private readonly List<PrimitiveBaseCore> primitives = new List<PrimitiveBaseCore>();
        /// <summary>
        /// Derived from primitives by ExpandPrimitiveAppearances and replaced on every
        /// UpdateStimulus and at the end of Read; lookups by timestamp, marker and blank generation
        /// and ExpandOverlay all read this snapshot, so it is stale between a list edit and the
        /// next rebuild.
        /// </summary>
        private List<PrimitiveAppearance> primitiveAppearances = new List<PrimitiveAppearance>();

        /// <summary>
        /// Templates that AddPrimitive deep-copies into each new primitive; the hardware setters
        /// keep six of them in step, while the loop template only supplies Cycles.
        /// </summary>
        public PrimitiveArbitrary DefaultPrimitiveArbitrary { get; set; }
        public PrimitiveBiPhasicPulse DefaultPrimitiveBiPhasicPulse { get; set; }
        public PrimitivePositivePulse DefaultPrimitivePositivePulse { get; set; }
        public PrimitiveBiPhasicRamp DefaultPrimitiveBiPhasicRamp { get; set; }
        public PrimitiveConstant DefaultPrimitiveConstant { get; set; }
        public PrimitiveSinus DefaultPrimitiveSinus { get; set; }
        public PrimitiveLoopMarker DefaultPrimitiveLoop { get; set; }


        public string SerialNumber { get; set; }

         /// <summary>
         /// Set once by the constructor, and overwritten by Read only when the whole settings
         /// block, not just a stimulus file, is loaded.
         /// </summary>
         public int StimulusID { get; private set; }

        public enStimulatorProtocol StimulatorProtocol { get; set; }

        private enOutputRestriciton outputRestriction;
        public enOutputRestriciton OutputRestriction
        {
            get { return outputRestriction; }
            // Applies the restriction to six default templates and every PrimitiveBase in the
            // list. Loop markers are reached only if they cast to PrimitiveBase. UpdateStimulus
            // later checks this field to refuse negative output.
            set
            {
                this.outputRestriction = value;

                DefaultPrimitiveArbitrary.OutputRestriction = value;
                DefaultPrimitiveBiPhasicPulse.OutputRestriction = value;
                DefaultPrimitivePositivePulse.OutputRestriction = value;
                DefaultPrimitiveBiPhasicRamp.OutputRestriction = value;
                DefaultPrimitiveConstant.OutputRestriction = value;
                DefaultPrimitiveSinus.OutputRestriction = value;

                foreach (var p in primitives)
                {
                    PrimitiveBase primitive = p as PrimitiveBase;
                    if (primitive != null)
                        primitive.OutputRestriction = value;
                }
            }
        }
        
        private long tick;
        public long Tick
        {
            get { return this.tick; }
            // Assigns the backing field first because the propagation below reads the getter; the
            // templates must already exist, which the constructor guarantees before anything
            // outside can call this.
            set
            {
                this.tick = value;

                DefaultPrimitiveArbitrary.Tick = this.Tick;
                DefaultPrimitiveBiPhasicPulse.Tick = this.Tick;
                DefaultPrimitivePositivePulse.Tick = this.Tick;
                DefaultPrimitiveBiPhasicRamp.Tick = this.Tick;
                DefaultPrimitiveConstant.Tick = this.Tick;
                DefaultPrimitiveSinus.Tick = this.Tick;

                foreach (var p in primitives)
                {
                    PrimitiveBase primitive = p as PrimitiveBase;
                    if (primitive != null)
                        primitive.Tick = this.Tick;
                }
            }
        }


        private long dataAcquisitionTick;
        public long DataAcquisitionTick
        {
            // Write-only. The field is also read while loading primitives from XML, where a
            // non-zero value replaces whatever the file stored for each non-loop primitive.
            set
            {
                this.dataAcquisitionTick = value;

                DefaultPrimitiveArbitrary.DataAcquisitionTick = value;
                DefaultPrimitiveBiPhasicPulse.DataAcquisitionTick = value;
                DefaultPrimitivePositivePulse.DataAcquisitionTick = value;
                DefaultPrimitiveBiPhasicRamp.DataAcquisitionTick = value;
                DefaultPrimitiveConstant.DataAcquisitionTick = value;
                DefaultPrimitiveSinus.DataAcquisitionTick = value;

                foreach (var p in primitives)
                {
                    PrimitiveBase primitive = p as PrimitiveBase;
                    if (primitive != null)
                        primitive.DataAcquisitionTick = value;
                }
            }
        }

        private int range;
        public int Range
        {
            get { return this.range; }
            // Besides being pushed to primitives, Range is the clamp limit GetStimulus applies
            // when trimming, so values beyond plus or minus Range become exactly plus or minus
            // Range.
            set
            {
                this.range = value;

                DefaultPrimitiveArbitrary.Range = this.Range;
                DefaultPrimitiveBiPhasicPulse.Range = this.Range;
                DefaultPrimitivePositivePulse.Range = this.Range;
                DefaultPrimitiveBiPhasicRamp.Range = this.Range;
                DefaultPrimitiveConstant.Range = this.Range;
                DefaultPrimitiveSinus.Range = this.Range;

                foreach (var p in primitives)
                {
                    PrimitiveBase primitive = p as PrimitiveBase;
                    if (primitive != null)
                        primitive.Range = this.Range;
                }
            }
        }


        private int resolution;
        public int Resolution
        {
            get { return resolution; }
            set
            {
                this.resolution = value;

                this.DefaultPrimitiveArbitrary.Resolution = this.Resolution;
                this.DefaultPrimitiveBiPhasicPulse.Resolution = this.Resolution;
                this.DefaultPrimitivePositivePulse.Resolution = this.Resolution;
                this.DefaultPrimitiveBiPhasicRamp.Resolution = this.Resolution;
                this.DefaultPrimitiveConstant.Resolution = this.Resolution;
                this.DefaultPrimitiveSinus.Resolution = this.Resolution;

                foreach (var p in this.primitives)
                {
                    PrimitiveBase primitive = p as PrimitiveBase;
                    if (primitive != null)
                        primitive.Resolution = this.Resolution;
                }
            }
        }

        private int amplitudeFactor;
        public int AmplitudeFactor
        {
            get { return this.amplitudeFactor; }
            // Percent gain applied in GetStimulus: a point of value 1000 with factor 10 becomes
            // 1000 + 1000 * 10 / 100 = 1100 before the offset is added.
            set
            {
                this.amplitudeFactor = value;

                UpdateStimulus();
            }
        }

        private int offset;
        public int Offset
        {
            get { return this.offset; }
            // Added after the amplitude factor to every point whose Time is non-zero; with Offset
            // 50 the 1100 of the factor example becomes 1150.
            set
            {
                this.offset = value;

                UpdateStimulus();
            }
        }


        private bool loop;
        public bool Loop
        {
            get { return this.loop; }
            // Copied into StgSignals.Loop by UpdateStimulus; Read forces it back to false when
            // list mode is active, after the stored value has already been applied once.
            set
            {
                this.loop = value;

                UpdateStimulus();
            }
        }



        /// <summary>
        /// True as soon as any PrimitiveBase in the list has its marker signal enabled; the default
        /// templates are not consulted, and an empty list gives false.
        /// </summary>
        public bool MarkerSignal
        {
            get
            {
                foreach (var p in this.primitives)
                {
                    PrimitiveBase primitive = p as PrimitiveBase;
                    if (primitive != null)
                    {
                        if (primitive.MarkerSignal)
                            return true;
                    }
                }

                return false;
            }
        }

		/// <summary>
		/// Filled in by other code of this assembly; the setter below does not check that
		/// MarkerPortID is one of these IDs.
		/// </summary>
		public List<int> SelectableMarkerPortIDs { get; internal set; }
		
		private int markerPortID;
		public int MarkerPortID
		{
			get { return markerPortID; }
			set
			{
				this.markerPortID = value;
				if (EvtMarkerPort != null)
					EvtMarkerPort(new MarkerPortEventArgs(StimulusID, this.markerPortID));
			}
		}

		/// <summary>
		/// Builds a new list from the enum names on every access, so adding to or clearing the
		/// returned list does not change what the next call returns.
		/// </summary>
		public List<string> SelectableArtefactSuppressions
		{
			get { return new List<string>(Enum.GetNames(typeof(enArtefactSuppression))); }
		}

		/// <summary>
		/// Settable only inside the assembly and raises no event; it is persisted as the enum name.
		/// </summary>
		public enArtefactSuppression ArtefactSuppression { get; internal set; }

        /// <summary>
        /// Holds enum member names as strings; SetSelectableStartModes rebuilds the contents and
        /// CopySettingsFrom replaces them, while the list object itself never changes.
        /// </summary>
        private readonly List<string> selectableStartModes;
        public List<string> SelectableStartModes { get { return selectableStartModes; } }

        private enStartMode startMode;
        public enStartMode StartMode
        {
            get { return this.startMode; }
            // Setting this always raises EvtStartMode, even during the constructor and during Read
            // or CopySettingsFrom, where Notify does not suppress it.
            set {
                this.startMode = value;
                if (EvtStartMode != null) 
                    EvtStartMode(new StartModeEventArgs(StimulusID, this.startMode, this.RetriggerAction));
            }
        }

        private enRetriggerAction retriggerAction = enRetriggerAction.Ignore;
        public enRetriggerAction RetriggerAction
        {
            get { return this.retriggerAction; }
            set
            {
                this.retriggerAction = value;
                if (EvtStartMode != null)
                    EvtStartMode(new StartModeEventArgs(StimulusID, this.StartMode, this.retriggerAction));
            }
        }

        public List<int> SelectableTriggerPortIDs { get; internal set; }

        private int triggerPortID;
        public int TriggerPortID
        {
            get { return this.triggerPortID; }
            set 
            {
                this.triggerPortID = value;
                if (EvtTriggerPort != null) EvtTriggerPort(new TriggerPortEventArgs(StimulusID, this.triggerPortID));
            }
        }

        public List<int> SelectableFeedbackPortIDs { get; internal set; }

        private int feedbackPortID;
        public int FeedbackPortID
        {
            get { return feedbackPortID; }
            set
            {
                this.feedbackPortID = value;
                if (EvtFeedbackPort != null)
                    EvtFeedbackPort(new FeedbackPortEventArgs(StimulusID, this.feedbackPortID));
            }
        }

        /// <summary>
        /// A plain property with no propagation or event; UpdateStimulus passes its current value
        /// along with each new stimulus.
        /// </summary>
        public enOutputMode OutputMode { get; set; }
        
        /// <summary>
        /// Sites are compared by ID, optionally also by Name, in the add and remove methods below;
        /// the list object is created once and only its contents change.
        /// </summary>
        public List<InfoSite> Sites { get; private set; }

        private bool externalStimulationElectrodeEnabled;
        public bool ExternalStimulationElectrodeEnabled
        {
            get { return this.externalStimulationElectrodeEnabled; }
            // Unlike the neighbouring settings this raises no event and triggers no rebuild; it is
            // written to XML in lower case and read back with Boolean.Parse, which accepts either
            // case.
            set
            {
                this.externalStimulationElectrodeEnabled = value;
            }
        }
        
        /// <summary>
        /// Sets up a channel with no primitives. Loop is assigned before the templates exist, which
        /// works because UpdateStimulus only rebuilds an empty appearance list here. The marker
        /// port defaults to the stimulus ID. Tick, Range and Resolution are still zero when copied
        /// into the templates, so real values arrive later through their setters.
        /// </summary>
        public SettingsStimulator(int stimulusID)
        {
            this.StimulusID = stimulusID;

            this.Sites = new List<InfoSite>();
            this.Loop = false;

            this.ArtefactSuppression = enArtefactSuppression.None;
            this.StartMode = enStartMode.Manual;

            this.SelectableMarkerPortIDs = new List<int>();
			this.MarkerPortID = stimulusID;
            this.selectableStartModes = new List<string>();
            this.SelectableTriggerPortIDs = new List<int>();
            this.SelectableFeedbackPortIDs = new List<int>();

            this.DefaultPrimitiveArbitrary = new PrimitiveArbitrary();
            this.DefaultPrimitiveArbitrary.Tick = this.Tick;
            this.DefaultPrimitiveArbitrary.Range = this.Range;
            this.DefaultPrimitiveArbitrary.Resolution = this.Resolution;
            this.DefaultPrimitiveArbitrary.MarkerSignal = false;
            this.DefaultPrimitiveArbitrary.MarkerSignalRepeat = false;
            this.DefaultPrimitiveArbitrary.MarkerSignalOffset = 0;
            this.DefaultPrimitiveArbitrary.MarkerSignalDuration = 500;
            this.DefaultPrimitiveArbitrary.Amplitude = 0;
            this.DefaultPrimitiveArbitrary.Cycles = 1;
            this.DefaultPrimitiveArbitrary.ISI = 0;
            this.DefaultPrimitiveArbitrary.DeltaAmplitude = 0;

            this.DefaultPrimitiveBiPhasicPulse = new PrimitiveBiPhasicPulse();
            this.DefaultPrimitiveBiPhasicPulse.Tick = this.Tick;
            this.DefaultPrimitiveBiPhasicPulse.Range = this.Range;
            this.DefaultPrimitiveBiPhasicPulse.Resolution = this.Resolution;
            this.DefaultPrimitiveBiPhasicPulse.MarkerSignal = false;
            this.DefaultPrimitiveBiPhasicPulse.MarkerSignalRepeat = false;
            this.DefaultPrimitiveBiPhasicPulse.MarkerSignalOffset = 0;
            this.DefaultPrimitiveBiPhasicPulse.MarkerSignalDuration = 500;
            // The biphasic default starts with a negative phase; under the positive-range
            // restriction a stimulus built from this template is refused until its amplitudes are
            // changed.
            this.DefaultPrimitiveBiPhasicPulse.AmplitudePulse1 = -1000000;
            this.DefaultPrimitiveBiPhasicPulse.DurationPulse1 = 200;
            this.DefaultPrimitiveBiPhasicPulse.DurationPause = 0;
            this.DefaultPrimitiveBiPhasicPulse.AmplitudePulse2 = 1000000;
            this.DefaultPrimitiveBiPhasicPulse.DurationPulse2 = 200;
            this.DefaultPrimitiveBiPhasicPulse.Cycles = 1;
            this.DefaultPrimitiveBiPhasicPulse.ISI = 0;
            this.DefaultPrimitiveBiPhasicPulse.DeltaAmplitudePulse1 = 0;
            this.DefaultPrimitiveBiPhasicPulse.DeltaDurationPulse1 = 0;
            this.DefaultPrimitiveBiPhasicPulse.DeltaDurationPause = 0;
            this.DefaultPrimitiveBiPhasicPulse.DeltaAmplitudePulse2 = 0;
            this.DefaultPrimitiveBiPhasicPulse.DeltaDurationPulse2 = 0;

            this.DefaultPrimitivePositivePulse = new PrimitivePositivePulse();
            this.DefaultPrimitivePositivePulse.Tick = this.Tick;
            this.DefaultPrimitivePositivePulse.Range = this.Range;
            this.DefaultPrimitivePositivePulse.Resolution = this.Resolution;
            this.DefaultPrimitivePositivePulse.MarkerSignal = false;
            this.DefaultPrimitivePositivePulse.MarkerSignalRepeat = false;
            this.DefaultPrimitivePositivePulse.MarkerSignalOffset = 0;
            this.DefaultPrimitivePositivePulse.MarkerSignalDuration = 500;
            this.DefaultPrimitivePositivePulse.AmplitudePulse1 = 1000000;
            this.DefaultPrimitivePositivePulse.DurationPulse1 = 1000;
            this.DefaultPrimitivePositivePulse.Cycles = 1;
            this.DefaultPrimitivePositivePulse.ISI = 0;
            this.DefaultPrimitivePositivePulse.DeltaAmplitudePulse1 = 0;
            this.DefaultPrimitivePositivePulse.DeltaDurationPulse1 = 0;
            this.DefaultPrimitivePositivePulse.DeltaDurationPause = 0;

            this.DefaultPrimitiveBiPhasicRamp = new PrimitiveBiPhasicRamp();
            this.DefaultPrimitiveBiPhasicRamp.Tick = this.Tick;
            this.DefaultPrimitiveBiPhasicRamp.Range = this.Range;
            this.DefaultPrimitiveBiPhasicRamp.Resolution = this.Resolution;
            this.DefaultPrimitiveBiPhasicRamp.MarkerSignal = false;
            this.DefaultPrimitiveBiPhasicRamp.MarkerSignalRepeat = false;
            this.DefaultPrimitiveBiPhasicRamp.MarkerSignalOffset = 0;
            this.DefaultPrimitiveBiPhasicRamp.MarkerSignalDuration = 500;
            this.DefaultPrimitiveBiPhasicRamp.Amplitude = 100000;
            this.DefaultPrimitiveBiPhasicRamp.DurationRamp1 = 1000;
            this.DefaultPrimitiveBiPhasicRamp.DurationPause = 1000;
            this.DefaultPrimitiveBiPhasicRamp.DurationRamp2 = 1000;
            this.DefaultPrimitiveBiPhasicRamp.Cycles = 1;
            this.DefaultPrimitiveBiPhasicRamp.ISI = 0;
            this.DefaultPrimitiveBiPhasicRamp.DeltaAmplitude = 0;
            this.DefaultPrimitiveBiPhasicRamp.DeltaDurationRamp1 = 0;
            this.DefaultPrimitiveBiPhasicRamp.DeltaDurationPause = 0;
            this.DefaultPrimitiveBiPhasicRamp.DeltaDurationRamp2 = 0;

            this.DefaultPrimitiveConstant = new PrimitiveConstant();
            this.DefaultPrimitiveConstant.Tick = this.Tick;
            this.DefaultPrimitiveConstant.Range = this.Range;
            this.DefaultPrimitiveConstant.Resolution = this.Resolution;
            this.DefaultPrimitiveConstant.MarkerSignal = false;
            this.DefaultPrimitiveConstant.MarkerSignalRepeat = false;
            this.DefaultPrimitiveConstant.MarkerSignalOffset = 0;
            this.DefaultPrimitiveConstant.MarkerSignalDuration = 500;
            this.DefaultPrimitiveConstant.Amplitude = 0;
            this.DefaultPrimitiveConstant.Length = 10000;

            this.DefaultPrimitiveSinus = new PrimitiveSinus();
            this.DefaultPrimitiveSinus.Tick = this.Tick;
            this.DefaultPrimitiveSinus.Range = this.Range;
            this.DefaultPrimitiveSinus.Resolution = this.Resolution;
            this.DefaultPrimitiveSinus.MarkerSignal = false;
            this.DefaultPrimitiveSinus.MarkerSignalRepeat = false;
            this.DefaultPrimitiveSinus.MarkerSignalOffset = 0;
            this.DefaultPrimitiveSinus.MarkerSignalDuration = 500;
            this.DefaultPrimitiveSinus.Amplitude = 100000;
            this.DefaultPrimitiveSinus.Periode = 1000;
            this.DefaultPrimitiveSinus.Phase = 0;
            this.DefaultPrimitiveSinus.Shift = 0;
            this.DefaultPrimitiveSinus.Cycles = 1;
            this.DefaultPrimitiveSinus.ISI = 0;
            this.DefaultPrimitiveSinus.DeltaAmplitude = 0;
            this.DefaultPrimitiveSinus.DeltaPeriode = 0;

            // Created as Undefined because AddPrimitive builds its own Start and End markers and
            // copies only the template's settings into them.
            this.DefaultPrimitiveLoop = new PrimitiveLoopMarker(PrimitiveLoopMarker.enLoopElementType.Undefined);
            this.DefaultPrimitiveLoop.Cycles = 1;
        }

        /// <summary>
        /// Adds each site whose key (ID, or ID and Name) is not already present. Sites added
        /// earlier in the same call count as present, so duplicates inside the input collapse to
        /// the first one. The cost grows with both list sizes, and no event is raised.
        /// </summary>
        public void AddSites(List<InfoSite> sites, bool withNameComparison)
        {
            foreach(var site in sites)
            {
                bool isUnique = true;
                foreach(var addedSite in Sites)
                {
                    // With name comparison two sites with the same ID but different names are both
                    // kept, so the later ID-only removal can then find more than one match.
                    bool isequal = withNameComparison ? (addedSite.ID == site.ID && addedSite.Name == site.Name) :
                                                        (addedSite.ID == site.ID);

                    if (isequal)
                        isUnique = false;
                }

                if (isUnique)
                    Sites.Add(site);
            }
        }

        /// <summary>
        /// Removes at most one site per entry in the input. When several stored sites match, the
        /// inner loop keeps overwriting foundSite, so the last match is removed: two stored sites
        /// with ID 3 and an input of one site with ID 3 leave the first of them in place.
        /// </summary>
        public void RemoveSites(List<InfoSite> sites, bool withNameComparison)
        {
            foreach(var site in sites)
            {
                InfoSite foundSite = null;
                foreach(var addedSite in Sites)
                {
                    bool isequal = withNameComparison ? (addedSite.ID == site.ID && addedSite.Name == site.Name) :
                                                        (addedSite.ID == site.ID);


                    if (isequal)
                        foundSite = addedSite;
                }

                if (foundSite != null)
                    Sites.Remove(foundSite);
            }
        }

        /// <summary>
        /// Same last-match rule as the overload above, keyed on ID only; IDs not present are
        /// ignored.
        /// </summary>
        public void RemoveSites(List<int> hardwareChannelIDs)
        {
            foreach (var hcID in hardwareChannelIDs)
            {
                InfoSite foundSite = null;
                foreach (var s in Sites)
                {
                    if (s.ID == hcID)
                        foundSite = s;
                }

                if (foundSite != null)
                    Sites.Remove(foundSite);
            }
        }
        
        public void RemoveSites()
        {
            Sites.Clear();
        }

        public List<int> GetSiteIDs()
        {
            List<int> ids = new List<int>();
            foreach (var s in Sites)
                ids.Add(s.ID);
            return ids;
        }

        /// <summary>
        /// Replaces a slot without subscribing to the primitive's state events or rebuilding the
        /// timeline. CopySettingsFrom fills placeholder slots this way and then calls
        /// NotifyLoadedPrimitives to do both.
        /// </summary>
        public void SetExistingPrimitive(int index, PrimitiveBaseCore p)
        {
            primitives[index] = p;
        }

        /// <summary>
        /// Subscribes to each primitive's state changes, announces each one, then rebuilds once.
        /// Each call adds another handler per primitive, so it belongs exactly once after
        /// primitives were placed with SetExistingPrimitive; primitives added by AddPrimitive or
        /// Read are already subscribed.
        /// </summary>
        public void NotifyLoadedPrimitives()
        {
            foreach(var p in primitives)
            {
                p.EvtState += OnPrimitiveEvtState;

                if (EvtPrimitiveChanged != null)
                    EvtPrimitiveChanged(new PrimitiveChangedEventArgs(p));
            }

            UpdateStimulus();
        }

        /// <summary>
        /// Builds new primitives of the requested type from the matching default template and
        /// inserts them at index, which List.InsertRange requires to lie between 0 and the current
        /// count. A loop yields a paired start and end marker inserted next to each other, so the
        /// new loop is empty until primitives are placed between them. An unknown type inserts
        /// nothing and still rebuilds. The inserted items are returned in list order.
        /// </summary>
        public List<PrimitiveBaseCore> AddPrimitive(
            int index,
            enPrimitiveType primitiveType)
        {
            List<PrimitiveBaseCore> returnPrimitive = new List<PrimitiveBaseCore>();

            if (primitiveType == enPrimitiveType.Arbitrary)
            {
                PrimitiveArbitrary primitive = new PrimitiveArbitrary();
                primitive.DeepCopy(this.DefaultPrimitiveArbitrary);
                returnPrimitive.Add(primitive);
            }
            else if (primitiveType == enPrimitiveType.BiPhasicPulse)
            {
                PrimitiveBiPhasicPulse primitive = new PrimitiveBiPhasicPulse();
                primitive.DeepCopy(this.DefaultPrimitiveBiPhasicPulse);
                returnPrimitive.Add(primitive);
            }
            else if (primitiveType == enPrimitiveType.PositivePulse)
            {
                PrimitivePositivePulse primitive = new PrimitivePositivePulse();
                primitive.DeepCopy(this.DefaultPrimitivePositivePulse);
                returnPrimitive.Add(primitive);
            }
            else if (primitiveType == enPrimitiveType.BiPhasicRamp)
            {
                PrimitiveBiPhasicRamp primitive = new PrimitiveBiPhasicRamp();
                primitive.DeepCopy(this.DefaultPrimitiveBiPhasicRamp);
                returnPrimitive.Add(primitive);
            }
            else if (primitiveType == enPrimitiveType.Constant)
            {
                PrimitiveConstant primitive = new PrimitiveConstant();
                primitive.DeepCopy(this.DefaultPrimitiveConstant);
                returnPrimitive.Add(primitive);
            }
            else if (primitiveType == enPrimitiveType.Sinus)
            {
                PrimitiveSinus primitive = new PrimitiveSinus();
                primitive.DeepCopy(this.DefaultPrimitiveSinus);
                returnPrimitive.Add(primitive);
            }
            else if (primitiveType == enPrimitiveType.Loop)
            {
                PrimitiveLoopMarker primitive = new PrimitiveLoopMarker(PrimitiveLoopMarker.enLoopElementType.Start);
                primitive.DeepCopy(this.DefaultPrimitiveLoop);

                PrimitiveLoopMarker counterpart = new PrimitiveLoopMarker(PrimitiveLoopMarker.enLoopElementType.End);
                counterpart.DeepCopy(this.DefaultPrimitiveLoop);


                // Each marker records the other's ID; RemovePrimitive, GetStimulus,
                // ExpandPrimitiveAppearances and ExpandOverlay all find the partner through that
                // ID.
                primitive.SetCounterPart(counterpart);
                counterpart.SetCounterPart(primitive);

                returnPrimitive.Add(primitive);
                returnPrimitive.Add(counterpart);
            }
            
            // Inserted before subscribing and announcing so that handlers reacting to
            // EvtPrimitiveChanged already find the primitive in the list.
            primitives.InsertRange(index, returnPrimitive);

            foreach (var p in returnPrimitive)
            {
                p.EvtState += OnPrimitiveEvtState;

                if(EvtPrimitiveChanged != null)
                    EvtPrimitiveChanged(new PrimitiveChangedEventArgs(p));
            }

            UpdateStimulus();

            return returnPrimitive;
        }

        /// <summary>
        /// Ignores primitives not in this list. Removing either loop marker also removes its
        /// partner, found by matching CounterPartID, so a pair is never split by this call; the
        /// primitives the loop enclosed stay in place. Handlers are detached before removal, and no
        /// EvtPrimitiveChanged is raised for the removed items.
        /// </summary>
        public void RemovePrimitive(PrimitiveBaseCore primitive)
        {
            if (PrimitiveExists(primitive) == false)
                return;

            var remList = new List<PrimitiveBaseCore>();
            remList.Add(primitive);

            if(primitive is PrimitiveLoopMarker)
            {
                // Find counterpart also
                foreach(var prim in primitives)
                {
                    if(prim is PrimitiveLoopMarker)
                    {
                        if (((PrimitiveLoopMarker)prim).ID == ((PrimitiveLoopMarker)primitive).CounterPartID)
                        {
                            remList.Add(prim);
                            break;
                        }
                    }
                }
            }

            foreach(var prim in remList)
            { 
                prim.EvtState -= OnPrimitiveEvtState;
                primitives.Remove(prim);
            }

            UpdateStimulus();
        }

        /// <summary>
        /// Detaches this instance from every primitive's state event before clearing, so primitives
        /// still held elsewhere can no longer trigger a rebuild here. Read calls this both for an
        /// empty Primitives element and before loading a non-empty one.
        /// </summary>
        public void RemovePrimitives()
        {
            for (int p = primitives.Count - 1; p >= 0; p--)
            {
                primitives[p].EvtState -= OnPrimitiveEvtState;
            }
            primitives.Clear();

            UpdateStimulus();
        }

        /// <summary>
        /// Because the primitive is removed before it is inserted, toIndex counts positions in the
        /// shortened list: moving A in [A, B, C] to index 2 gives [B, C, A]. Loop markers are moved
        /// singly and their pairing is not checked.
        /// </summary>
        public void MovePrimitive(PrimitiveBaseCore primitive, int toIndex)
        {
            if (PrimitiveExists(primitive) == false)
                return;

            primitives.Remove(primitive);
            primitives.Insert(toIndex, primitive);

            UpdateStimulus();
        }

        public int GetPrimitiveCount()
        {
            return this.primitives.Count;
        }

        /// <summary>
        /// Linear search returning the first primitive with the ID, or null; used to map
        /// appearances, which store only IDs, back to objects.
        /// </summary>
        private PrimitiveBaseCore GetPrimitive(Guid primitiveID)
        {
            foreach (var p in this.primitives)
            {
                if (p.ID == primitiveID)
                    return p;
            }

            return null;
        }

        /// <summary>
        /// Returns the primitive at the given list position, or null when the index is not below
        /// the count.
        /// </summary>
        public PrimitiveBaseCore GetPrimitive(int primitiveIndex)
        {
            if (PrimitiveExists(primitiveIndex) == false)
                return null;

            return primitives[primitiveIndex];
        }

        /// <summary>
        /// Resolves a time position to the primitive defined there; a looped primitive resolves to
        /// its single definition, whatever cycle the time falls into.
        /// </summary>
        public PrimitiveBaseCore GetPrimitive(long timeStamp)
        {
            int ind = GetPrimitiveIndex(timeStamp);

            if (ind >= 0 && ind < primitives.Count)
                return primitives[ind];

            return null;
        }

        /// <summary>
        /// Returns the list index of the primitive whose non-container appearance covers timeStamp,
        /// or -1. Both interval ends are inclusive, so a boundary resolves to the earlier
        /// primitive: with A at 0 lasting 100 and B at 100, time 100 gives A. Only the first
        /// covering appearance is considered; if its ID is no longer in the list, the result is -1
        /// rather than a later match.
        /// </summary>
        public int GetPrimitiveIndex(long timeStamp)
        {
            foreach (var p in primitiveAppearances)
            {
                if (p.IsContainerPrimitive == false)
                {
                    if (p.TimeStamp <= timeStamp && p.TimeStamp + p.Duration >= timeStamp)
                    {
                        Guid primitiveID = p.PrimitiveID;

                        for (int i = 0; i < primitives.Count; i++)
                        {
                            if (primitives[i].ID == primitiveID)
                                return i;
                        }

                        break;
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// Returns one (start, end) pair per appearance of the primitive, so a primitive in a loop
        /// of three cycles yields three pairs. For a loop marker the pairs come from its container
        /// entry: the end marker's negative duration puts its end value before its start, for
        /// example (200, 100).
        /// </summary>
        public List<Tuple<long, long>> GetPrimitiveTimeStampsFromTo(PrimitiveBaseCore primitive)
        {
            List<Tuple<long, long>> retVal = new List<Tuple<long, long>>();

            foreach(var p in primitiveAppearances)
            {
                if(p.PrimitiveID == primitive.ID)
                {
                    retVal.Add(new Tuple<long, long>(p.TimeStamp, p.TimeStamp + p.Duration));
                }
            }

            return retVal;
        }

        /// <summary>
        /// Checks the scaled but untrimmed stimulus, so amplitude factor and offset count toward
        /// the limit. It stops at the first point whose absolute value exceeds rangeToCheck, and an
        /// empty stimulus counts as within range.
        /// </summary>
        public bool IsWithinRange(int rangeToCheck)
        {
            var stgPoints = this.GetStimulus(false);
            bool isWithinRange = true;
            foreach (var point in stgPoints)
            {
                if (Math.Abs(point.Value) > rangeToCheck) 
                {
                    isWithinRange = false;
                    break;
                }
            }

            return isWithinRange;
        }

        /// <summary>
        /// Builds the point list sent to the device from the list order of primitives, not from the
        /// expanded timeline. Each primitive contributes its ramp or step form according to
        /// StimulatorProtocol; a loop marker contributes a single time-zero point as a start or end
        /// code. An end point carries the cycle count as its value, so the loop is repeated
        /// downstream rather than unrolled here.
        /// </summary>
        private List<DataPoint> GetStimulus(bool trimToRange)
        {
            // Determine which loop markers should be evaluated
            // 1. loop markers which enclose at least one primitive before their end marker -> These will be evaluated
            // 2. loop markers without an enclosed primitive will be ignored
            List<Guid> ignoreIDs = new List<Guid>();
            // For each start marker, scans forward until its counterpart; finding any
            // PrimitiveBase first marks the loop as used, while other loop markers in between are
            // passed over.
            for(int i = 0; i < primitives.Count; i++)
            {
                if (primitives[i] as PrimitiveLoopMarker != null)
                {
                    var autoContAdd = (PrimitiveLoopMarker)primitives[i];
                    if (autoContAdd.ElementType == PrimitiveLoopMarker.enLoopElementType.Start)
                    {
                        Guid startID = autoContAdd.ID;
                        Guid counterpartID = autoContAdd.CounterPartID;

                        bool containsNoPrimitives = true;
                        for(int j = i+ 1; j < primitives.Count; j++)
                        {
                            if(primitives[j] as PrimitiveLoopMarker != null)
                            {
                                if (((PrimitiveLoopMarker)primitives[j]).ID == counterpartID)
                                    break;
                            }

                            if(primitives[j] as PrimitiveBase != null)
                            {
                                // Primitive found -> loop marker is evaluated
                                containsNoPrimitives = false;
                                break;
                            }
                        }

                        // Both IDs of an empty loop are recorded, so neither of its markers emits
                        // a point below.
                        if (containsNoPrimitives)
                        {
                            // -> Loop without enclosed primitives
                            ignoreIDs.Add(startID);
                            ignoreIDs.Add(counterpartID);
                        }
                    }
                }
            }


            List<DataPoint> stimulus = new List<DataPoint>();
            for (int i = 0; i < primitives.Count; i++)
            {
                List<DataPoint> primitiveDataPoints = new List<DataPoint>();
                
                PrimitiveBase primitive = primitives[i] as PrimitiveBase;
                PrimitiveLoopMarker loopMarker = primitives[i] as PrimitiveLoopMarker;

                if (primitive != null)
                {
                    // With any protocol other than Ramp or Step the primitive contributes no
                    // points at all.
                    if (this.StimulatorProtocol == enStimulatorProtocol.Ramp)
                        primitiveDataPoints.AddRange(primitive.GetAsRamp());
                    else if (this.StimulatorProtocol == enStimulatorProtocol.Step)
                        primitiveDataPoints.AddRange(primitive.GetAsStep());
                }
                else if (loopMarker != null)
                {
                    if (ignoreIDs.Contains(loopMarker.ID) == false)
                    {
                        if (loopMarker.ElementType == PrimitiveLoopMarker.enLoopElementType.Start)
                        {
                            // <-| case
                            primitiveDataPoints.Add(new DataPoint(0, 0)); // Start-Marker
                        }
                        else if (loopMarker.ElementType == PrimitiveLoopMarker.enLoopElementType.End)
                        {
                            // |-> case
                            primitiveDataPoints.Add(new DataPoint(0, loopMarker.Cycles)); // End-Marker
                        }
                    }
                }

                if (primitiveDataPoints.Count > 0)
                {
                    stimulus.AddRange(primitiveDataPoints);
                }
            }

            for (int i = 0; i < stimulus.Count; i++)
            {
                // Any point with Time 0 is left unscaled, which covers every loop marker point and
                // keeps the end marker's cycle count from being multiplied or offset.
                if (stimulus[i].Time != 0)
                {
                    stimulus[i].Value += stimulus[i].Value * this.AmplitudeFactor / 100;
                    stimulus[i].Value += this.Offset;                 
                }
            }

            // Trimming happens after scaling and offset, so a point of 1150 with Range 1000 is
            // sent as 1000; IsWithinRange asks for the untrimmed list instead.
            if (trimToRange)
            {
                foreach (var dp in stimulus)
                {
                    if (dp.Value > this.Range)
                        dp.Value = this.Range;
                    else if (dp.Value < -this.Range)
                        dp.Value = -this.Range;
                }
            }

            return stimulus;
        }


        /// <summary>
        /// Walks the expanded timeline rather than the primitive list, so each looped primitive
        /// contributes its marker points once per cycle; entries whose primitive is missing or not
        /// a PrimitiveBase are skipped.
        /// </summary>
        private List<DataPoint> GetMarker()
        {
            List<DataPoint> markers = new List<DataPoint>();

            foreach (var primitiveAppearance in primitiveAppearances)
            {
                PrimitiveBase p = this.GetPrimitive(primitiveAppearance.PrimitiveID) as PrimitiveBase;
                if (p != null)
                {
                    List<DataPoint> stimus = p.GetMarker();

                    if (stimus.Count > 0)
                    {
                        markers.AddRange(stimus);
                    }
                }
            }

            return markers;
        }

        /// <summary>
        /// Collects blanking points the same way GetMarker collects marker points, once per
        /// appearance in the expanded timeline.
        /// </summary>
        private List<DataPoint> GetBlank()
        {
            List<DataPoint> blank = new List<DataPoint>();

            foreach (var primitiveAppearance in primitiveAppearances)
            {
                PrimitiveBase p = this.GetPrimitive(primitiveAppearance.PrimitiveID) as PrimitiveBase;
                if (p != null)
                {
                    List<DataPoint> stimus = p.GetBlank();

                    if (stimus.Count > 0)
                    {
                        blank.AddRange(stimus);
                    }
                }
            }

            return blank;
        }

        /// <summary>
        /// Always rebuilds the timeline first, so lookups by time stay current even while Notify is
        /// off; the signals themselves are built and sent only when Notify is set and EvtStimulus
        /// has a handler.
        /// </summary>
        public void UpdateStimulus()
        {
            primitiveAppearances = ExpandPrimitiveAppearances(0);

            if (Notify && this.EvtStimulus != null)
            {
                List<DataPoint> stimulus = GetStimulus(true);

                bool canOutput = true;
                // Under the positive-range restriction one negative trimmed value is enough to
                // refuse the whole stimulus. A message box is shown on the calling thread and
                // listeners get OutputValid false instead of a stimulus.
                if (outputRestriction == enOutputRestriciton.PositiveRange)
                {
                    foreach (var dp in stimulus)
                    {
                        if (dp.Value < 0)
                        {
                            MessageBox.Show("Output is restricted to positive values. " +
                                            "Please check your stimulus definition to eliminate negative output values.");
                            canOutput = false;
                            break;
                        }
                    }
                }

                if (canOutput)
                {
                    // Stimulus comes from the unrolled-by-device list while marker and blank come
                    // from the expanded timeline; all three reflect the same primitive list
                    // because the timeline was rebuilt above.
                    StgSignals stgSignals = new StgSignals();
                    stgSignals.Stimulus = stimulus;
                    stgSignals.Marker = GetMarker();
                    stgSignals.Blank = GetBlank();
                    stgSignals.Loop = Loop;
                    EvtStimulus(new StimulusEventArgs(StimulusID, stgSignals, this.OutputMode));

                    if (this.EvtOutputRestriction != null)
                        this.EvtOutputRestriction(new OutputRestrictionEventArgs(true));
                }
                else
                {
                    if (this.EvtOutputRestriction != null)
                        this.EvtOutputRestriction(new OutputRestrictionEventArgs(false));
                }
            }
        }

        /// <summary>
        /// Entry point for the whole list: starting at index 0 with an empty end ID lets the
        /// expansion run to the end of the primitive list.
        /// </summary>
        private List<PrimitiveAppearance> ExpandPrimitiveAppearances(int primitiveIndex)
        {
            return ExpandPrimitiveAppearances(primitiveIndex, Guid.Empty);
        }

        /// <summary>
        /// This method converts all primitives and loop markers (also recursive)
        /// into appearances which can be evaluated later, i.e. gives a duration for each
        /// primitive
        /// </summary>
        /// <returns></returns>
        private List<PrimitiveAppearance> ExpandPrimitiveAppearances(int primitiveIndex, Guid endMarkerID)
        {
            // An out-of-range start index, including an empty primitive list, returns an empty
            // timeline, which also ends recursion for a loop start that is the last element.
            List<PrimitiveAppearance> expandedPrimitives = new List<PrimitiveAppearance>();
            
            if ((primitiveIndex < 0) || (primitiveIndex >= primitives.Count))
                return expandedPrimitives;

            Guid currentCounterpart = Guid.Empty;
            bool insideLoop = false;

            // Trace with A(100), LoopStart cycles 2, B(50), LoopEnd, C(30): A is added; the start
            // marker recurses from B and gets B alone; the loop lasts 2 * 50 = 100; start
            // container, B, B, end container are added; B and the end marker are then skipped at
            // this level; C is added.
            for (int i = primitiveIndex;  i < primitives.Count; i++)
            {
                PrimitiveLoopMarker loopMarker = primitives[i] as PrimitiveLoopMarker;
                PrimitiveBase primitive = primitives[i] as PrimitiveBase;

                if (loopMarker != null)
                {
                    // Reaching the end marker the caller is expanding for stops this level, which
                    // is how a recursive call returns only the contents of its own loop.
                    if (loopMarker.ID == endMarkerID)
                        break;

                    // The end of the loop expanded at this level clears insideLoop again; nothing
                    // else is emitted for it, because its container entry was already added
                    // together with the start.
                    if (loopMarker.ID == currentCounterpart)
                        insideLoop = false;
                    else
                    {
                        // While a loop is open, further markers belong to nested loops that the
                        // recursive call already expanded, so they are skipped here along with
                        // their contents.
                        if (insideLoop == false)
                            insideLoop = true;
                        else
                            continue;
                        
                        Guid startMarkerID = loopMarker.ID;
                        currentCounterpart = loopMarker.CounterPartID;

                        long loopDuration = 0;

                        // Nested loops inside this one are unrolled by the recursion, so their
                        // copies arrive as plain non-container entries and their length is already
                        // multiplied by their own cycles.
                        List<PrimitiveAppearance> enclosedPrimitives = ExpandPrimitiveAppearances(i + 1, currentCounterpart);
                        foreach (var l in enclosedPrimitives)
                        {
                            if (!l.IsContainerPrimitive)
                                loopDuration += l.Duration;
                        }
                        // A cycle count of zero gives a zero-length loop whose contents are added
                        // no times, leaving only the two container entries.
                        loopDuration *= loopMarker.Cycles;

                        var startApp = new PrimitiveAppearance();
                        startApp.PrimitiveID = startMarkerID;
                        startApp.IsContainerPrimitive = true;
                        startApp.Duration = loopDuration;
                        expandedPrimitives.Add(startApp);
                        for(int j = 0; j < loopMarker.Cycles; j++)
                        {
                            foreach (var p in enclosedPrimitives)
                            {
                                expandedPrimitives.Add(p.Copy());
                            }
                        }

                        var endApp = new PrimitiveAppearance();
                        endApp.PrimitiveID = currentCounterpart;
                        endApp.IsContainerPrimitive = true;
                        // The negated length pairs the end marker with the start marker's positive
                        // length; since containers never advance time, the sign only affects
                        // callers that read Duration directly.
                        endApp.Duration = -loopDuration;
                        expandedPrimitives.Add(endApp);
                    }
                }

                if (insideLoop == false)
                {
                    if (primitive != null)
                    {
                        var app = new PrimitiveAppearance();
                        app.PrimitiveID = primitive.ID;
                        app.Duration = primitive.Duration();
                        app.IsContainerPrimitive = false;

                        expandedPrimitives.Add(app);
                    }
                }
            }

            // Timestamps are assigned only after the whole list is built, overwriting those set
            // inside recursive calls. Containers take the current time without advancing it: in
            // the trace above A is at 0, the loop start at 100, the two B copies at 100 and 150,
            // and the loop end and C both at 200.
            long curTimeStamp = 0;
            foreach(var expandedPrimitive in expandedPrimitives)
            {
                expandedPrimitive.TimeStamp = curTimeStamp;
                if (!expandedPrimitive.IsContainerPrimitive)
                    curTimeStamp += expandedPrimitive.Duration;
            }

            return expandedPrimitives;
        }

        /// <summary>
        /// Any state change reported by a subscribed primitive rebuilds the stimulus before
        /// listeners are told which primitive changed, so they see the updated timeline.
        /// </summary>
        private void OnPrimitiveEvtState(PrimitiveBaseCore.StateEventArgs obj)
        {
            UpdateStimulus();
            if (EvtPrimitiveChanged != null)
                EvtPrimitiveChanged(new PrimitiveChangedEventArgs(obj.Primitive));
        }

        /// <summary>
        /// Replaces the offered start modes with their enum names; the current StartMode is not
        /// checked against the new set.
        /// </summary>
        internal void SetSelectableStartModes(List<enStartMode> startModes)
        {
            selectableStartModes.Clear();
            foreach(var sm in startModes)
            {
                selectableStartModes.Add(sm.ToString());
            }
        }

        /// <summary>
        /// Writes a file containing only the stimulus block, without sites; an empty file name
        /// returns false without touching the disk, and other failures surface as exceptions from
        /// XmlWriter.
        /// </summary>
        public bool WriteStimulus(string fileName)
        {
            if (fileName.Length == 0)
                return false;

            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.IndentChars = "    ";

            using (XmlWriter writer = XmlWriter.Create(fileName, settings))
            {
                writer.WriteStartElement(name);
                writer.WriteAttributeString("Version", SettingsStimulator.WriteVersion.ToString());

                WriteStimulus(writer);

                writer.WriteEndElement();
                writer.Flush();
                writer.Close();
            }

            return true;
        }

        /// <summary>
        /// Writes the full settings block, stimulus followed by sites, into an existing writer,
        /// which the caller keeps open; this is the form Read without options expects.
        /// </summary>
        public void Write(XmlWriter writer)
        {
            writer.WriteStartElement(name);
            writer.WriteAttributeString("Version", SettingsStimulator.WriteVersion.ToString());

            WriteStimulus(writer);
            WriteSites(writer);

            writer.WriteEndElement();
        }


        /// <summary>
        /// Element names here must match the names Read looks for; values are written with
        /// ToString, so enums are stored by name and numbers in the current culture's format, which
        /// the Parse calls in Read also use.
        /// </summary>
        private void WriteStimulus(XmlWriter writer)
        {
            writer.WriteElementString("StimulusID", this.StimulusID.ToString());
            writer.WriteElementString("SerialNumber", this.SerialNumber);
            writer.WriteElementString("StimulatorProtocol", this.StimulatorProtocol.ToString());
            writer.WriteElementString("OutputMode", this.OutputMode.ToString());
            writer.WriteElementString("OutputRestriction", this.OutputRestriction.ToString());
            writer.WriteElementString("Tick", this.Tick.ToString());
            writer.WriteElementString("Range", this.Range.ToString());
            writer.WriteElementString("Resolution", this.Resolution.ToString());
            writer.WriteElementString("AmplitudeFactor", this.AmplitudeFactor.ToString());
            writer.WriteElementString("Offset", this.Offset.ToString());
            writer.WriteElementString("Loop", this.Loop.ToString());
			writer.WriteElementString("MarkerPortID", this.MarkerPortID.ToString());
			writer.WriteElementString("ArtefactSuppression", this.ArtefactSuppression.ToString());
            writer.WriteElementString("StartMode", this.StartMode.ToString());
            writer.WriteElementString("TriggerPortID", this.TriggerPortID.ToString());
            writer.WriteElementString("FeedbackPortID", this.FeedbackPortID.ToString());
            writer.WriteElementString("RetriggerAction", this.RetriggerAction.ToString());
            writer.WriteElementString("ExternalStimulationElectrodeEnabled", ExternalStimulationElectrodeEnabled.ToString().ToLowerInvariant());

            writer.WriteStartElement("Primitives");
            // The Count attribute is what Read uses to decide how many child elements to load, so
            // it has to match the number of children written below.
            writer.WriteAttributeString("Count", this.primitives.Count.ToString());
           
            foreach (var primitive in this.primitives)
            {
                // Each element is named after the primitive type so Read can pick the class to
                // construct before handing the element to the primitive's own Read.
                writer.WriteStartElement(primitive.PrimitiveType.ToString());
                primitive.Write(writer);
                writer.WriteEndElement();
            }

            writer.WriteEndElement();
        }

        private void WriteSites(XmlWriter writer)
        {
            writer.WriteStartElement("Sites");
            writer.WriteAttributeString("Count", this.Sites.Count.ToString());

            foreach (var addedSite in this.Sites)
            {
               addedSite.Write(writer);
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Loads a file written by WriteStimulus; StimulusID and SerialNumber in the file are
        /// ignored so the stimulus can be applied to another channel. With temporaryOnly the data
        /// is loaded without the reset-finished event or a rebuilt stimulus being sent.
        /// </summary>
        public void ReadStimulus(string fileName, bool temporaryOnly, bool listModeActive)
        {
            XmlReaderSettings settings = new XmlReaderSettings();

            using (XmlReader reader = XmlReader.Create(fileName, settings))
            {
                Read(reader, true, temporaryOnly, listModeActive);
            }
        }


        /// <summary>
        /// Reads the full block written by Write, including StimulusID, SerialNumber and sites, and
        /// notifies listeners afterwards.
        /// </summary>
        public void Read(XmlReader reader)
        {
            Read(reader, false, false, false);
        }

        /// <summary>
        /// Replaces current settings from XML. Reset-starting is raised first and Notify is cleared
        /// so that the many setters below rebuild without sending partial stimuli. Elements missing
        /// from the file keep their current values unless a version fallback applies, and an
        /// unparsable value throws out of the loop with Notify still false.
        /// </summary>
        private void Read(XmlReader reader, bool readStimulusOnly, bool temporaryOnly, bool listModeActive)
        {
            if (this.EvtResetStarting != null)
                this.EvtResetStarting(this);

            this.Notify = false;

            reader.Read();
            // IsStartElement moves the reader to the next content node, skipping the declaration
            // and whitespace, so the name check below sees the root element.
            reader.IsStartElement();

            if (SettingsStimulator.name == reader.Name)
            {
                string strVersion = reader.GetAttribute("Version");
                // A file without a Version attribute is treated as version 1, so every fallback
                // below applies to it.
                if (strVersion == null)
                    this.Version = 1;
                else
                    this.Version = System.Int32.Parse(strVersion);
            }
            else
                throw new System.FieldAccessException("Cannot read SettingsStimulator");


            // Fallbacks are applied before the elements are read, so they only survive when the
            // file lacks the element the version step introduced.
            if (this.Version < 2)
            {
                OutputMode = enOutputMode.Voltage;
            }

            if (this.Version < 3)
            {
                RetriggerAction = enRetriggerAction.Ignore;
            }
            if(this.Version < 4)
            {
                // Files older than version 4 get the first selectable feedback port, or 0 when
                // none is configured yet.
                if(SelectableFeedbackPortIDs.Count > 0)
                    FeedbackPortID = SelectableFeedbackPortIDs[0];
                else
                    FeedbackPortID = 0;
            }

            if(this.Version < 7)
            {
                this.SerialNumber = string.Empty;
            }

            // The loop consumes nodes until the closing root element or the end of input; unknown
            // elements fall through and are skipped node by node.
            while (reader.Read())
            {
                // End element is encountered?
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name == SettingsStimulator.name)
                {
                    break;
                }

                if (reader.NodeType == XmlNodeType.Element)
                {
                    // An empty Primitives or Sites element means the stored list was empty, so the
                    // current one is cleared; the non-empty branch below would never see it.
                    if (reader.IsEmptyElement && "Primitives" == reader.Name)
                        RemovePrimitives();
                    else if (reader.IsEmptyElement && "Sites" == reader.Name)
                        Sites.Clear();

                    if (!reader.IsEmptyElement)
                    {
                        if ("StimulusID" == reader.Name)
                        {
                            if(!readStimulusOnly)
                                StimulusID = Int32.Parse(reader.ReadString());
                        }
                        else if ("SerialNumber" == reader.Name)
                        {
                            if (!readStimulusOnly)
                                this.SerialNumber = reader.ReadString();
                        }
                        else if ("StimulatorProtocol" == reader.Name)
                        {
                            this.StimulatorProtocol = (enStimulatorProtocol)Enum.Parse(typeof(enStimulatorProtocol), reader.ReadString());
                        }
                         else if("OutputMode" == reader.Name)
                        {
                            this.OutputMode = (enOutputMode) Enum.Parse(typeof(enOutputMode) ,reader.ReadString());
                        }
                         else if("OutputRestriction" == reader.Name)
                        {
                            var restriction = (enOutputRestriciton)Enum.Parse(typeof(enOutputRestriciton), reader.ReadString());
                            this.OutputRestriction = restriction;
                        }
                        else if ("Tick" == reader.Name)
                        {
                            // Assigned through the property setters, so each value reaches the
                            // templates and any primitives already loaded; primitives read later
                            // keep what their own XML stored.
                            Tick = long.Parse(reader.ReadString());
                        }
                        else if ("Range" == reader.Name)
                        {
                            Range = Int32.Parse(reader.ReadString());
                        }
                        else if ("Resolution" == reader.Name)
                        {
                            Resolution = Int32.Parse(reader.ReadString());
                        }
                        else if ("AmplitudeFactor" == reader.Name)
                        {
                            AmplitudeFactor = Int32.Parse(reader.ReadString());
                        }
                        else if ("Offset" == reader.Name)
                        {
                            Offset = Int32.Parse(reader.ReadString());
                        }
                        else if ("Loop" == reader.Name)
                        {
                            // The stored value is applied first and then overridden; both
                            // assignments call UpdateStimulus, which sends nothing while Notify is
                            // off.
                            Loop = Boolean.Parse(reader.ReadString());
                            if (listModeActive)
                                Loop = false;
                        }
                        else if("MarkerPortID" == reader.Name)
						{
							MarkerPortID = Int32.Parse(reader.ReadString());
                        }
                        else if("ArtefactSuppression" == reader.Name)
                        {
                            var restriciton = (enArtefactSuppression)Enum.Parse(typeof(enArtefactSuppression), reader.ReadString());
                            this.ArtefactSuppression = restriciton;
                        }
                        else if("StartMode" == reader.Name)
                        {
                            StartMode = (enStartMode)Enum.Parse(typeof(enStartMode), reader.ReadString());
                        }
                        else if("TriggerPortID" == reader.Name)
                        {
                            TriggerPortID = Int32.Parse(reader.ReadString());
                        }
                        else if ("RetriggerAction" == reader.Name)
                        {
                            RetriggerAction = (enRetriggerAction)Enum.Parse(typeof(enRetriggerAction), reader.ReadString());
                        }
                        else if ("FeedbackPortID" == reader.Name)
                        {
                            FeedbackPortID = Int32.Parse(reader.ReadString());
                        }
                        else if ("ExternalStimulationElectrodeEnabled" == reader.Name)
                        {
                            ExternalStimulationElectrodeEnabled = Boolean.Parse(reader.ReadString());
                        }
                        else if ("Primitives" == reader.Name)
                        {
                            // Reset primitives
                            RemovePrimitives();

                            // Loads exactly Count primitives. Each one must begin at the next node
                            // the reader reaches, and its element name must be an enPrimitiveType
                            // member name or Enum.Parse throws.
                            int numPrimitives = Int32.Parse(reader.GetAttribute("Count"));
                            for (int i = 0; i < numPrimitives; i++)
                            {
                                reader.Read();
                                reader.IsStartElement();

                                PrimitiveBaseCore primitive = null;

                                enPrimitiveType primitiveType = (enPrimitiveType)(Enum.Parse(typeof(enPrimitiveType), reader.Name));
                                if (primitiveType == enPrimitiveType.Arbitrary)
                                {
                                    primitive = new PrimitiveArbitrary();
                                    primitive.Read(reader);

                                    // The acquisition tick known to this instance replaces the
                                    // value just read, but only when it is non-zero, so files keep
                                    // their own value until a tick is set.
                                    if (this.dataAcquisitionTick != 0)
                                        ((PrimitiveArbitrary)primitive).DataAcquisitionTick = this.dataAcquisitionTick;
                                }
                                else if (primitiveType == enPrimitiveType.BiPhasicRamp)
                                {
                                    primitive = new PrimitiveBiPhasicRamp();
                                    primitive.Read(reader);
                                    
                                    if (this.dataAcquisitionTick != 0)
                                        ((PrimitiveBiPhasicRamp)primitive).DataAcquisitionTick = this.dataAcquisitionTick;
                                }
                                else if (primitiveType == enPrimitiveType.BiPhasicPulse)
                                {
                                    primitive = new PrimitiveBiPhasicPulse();
                                    primitive.Read(reader);

                                    if (this.dataAcquisitionTick != 0)
                                        ((PrimitiveBiPhasicPulse)primitive).DataAcquisitionTick = this.dataAcquisitionTick;
                                }
                                else if (primitiveType == enPrimitiveType.PositivePulse)
                                {
                                    primitive = new PrimitivePositivePulse();
                                    primitive.Read(reader);

                                    if (this.dataAcquisitionTick != 0)
                                        ((PrimitivePositivePulse)primitive).DataAcquisitionTick = this.dataAcquisitionTick;
                                }
                                else if (primitiveType == enPrimitiveType.Constant)
                                {
                                    primitive = new PrimitiveConstant();
                                    primitive.Read(reader);

                                    if (this.dataAcquisitionTick != 0)
                                        ((PrimitiveConstant)primitive).DataAcquisitionTick = this.dataAcquisitionTick;
                                }
                                else if (primitiveType == enPrimitiveType.Sinus)
                                {
                                    primitive = new PrimitiveSinus();
                                    primitive.Read(reader);

                                    if (this.dataAcquisitionTick != 0)
                                        ((PrimitiveSinus)primitive).DataAcquisitionTick = this.dataAcquisitionTick;
                                }
                                else if(primitiveType == enPrimitiveType.Loop)
                                {
                                    // Created as Undefined; its type and partner ID are expected
                                    // to come from its own XML, and the pairing pass after the
                                    // loop turns the stored IDs back into linked pairs.
                                    primitive = new PrimitiveLoopMarker(PrimitiveLoopMarker.enLoopElementType.Undefined);
                                    primitive.Read(reader);
                                }

                                if (primitive != null)
                                {
                                    // Loaded primitives are subscribed here and appended directly,
                                    // so no EvtPrimitiveChanged is raised for them.
                                    primitive.EvtState += OnPrimitiveEvtState;
                                    primitives.Add(primitive);
                                }
                            }
                        }
                        else if ("Sites" == reader.Name)
                        {
                            Sites.Clear();
                            // Sites are replaced, not merged; each InfoSite reads its own element
                            // from the current reader position.
                            int numSites = Int32.Parse(reader.GetAttribute("Count"));
                            for (int i = 0; i < numSites; i++)
                            {
                                InfoSite site = new InfoSite();
                                site.Read(reader);
                                Sites.Add(site);
                            }
                        }
                    }
                }
            }

            // Resolve counter parts in case of loops
            for (int i = 0; i < primitives.Count; i++)
            {
                PrimitiveLoopMarker loopMarker = primitives[i] as PrimitiveLoopMarker;
                // Pairs each start marker with the first later marker whose ID equals its stored
                // CounterPartID; a start without such a partner is left unpaired.
                if (loopMarker?.ElementType == PrimitiveLoopMarker.enLoopElementType.Start)
                {
                    for(int j = i + 1; j < primitives.Count; j++)
                    {
                        PrimitiveLoopMarker m = primitives[j] as PrimitiveLoopMarker;
                        if (m?.ID == loopMarker.CounterPartID)
                        {
                            loopMarker.SetCounterPart(m);
                            m.SetCounterPart(loopMarker);

                            break;
                        }
                    }
                }
            }

            // Rebuilt here explicitly because the temporary path below skips UpdateStimulus, yet
            // timestamp lookups must still match the loaded list.
            primitiveAppearances = ExpandPrimitiveAppearances(0);

            this.Notify = true;

            // Notify is restored on both paths; only a non-temporary read announces the finished
            // reset and sends the new stimulus.
            if (!temporaryOnly)
            {
                if (this.EvtResetFinished != null)
                    this.EvtResetFinished(this);
                UpdateStimulus();
            }
        }

        /// <summary>
        /// Used by GetPrimitive to return null for indexes at or past the end of the list.
        /// </summary>
        private bool PrimitiveExists(int primitiveIndex)
        {
            if (primitiveIndex < this.primitives.Count)
                return true;

            return false;
        }

        /// <summary>
        /// Identity and equality follow List.Contains, so this matches the object instances held in
        /// the list.
        /// </summary>
        private bool PrimitiveExists(PrimitiveBaseCore primitive)
        {
            return this.primitives.Contains(primitive);
        }

        /// <summary>
        /// Makes this stimulator an independent copy of another one while keeping its own
        /// StimulusID. Notify stays off throughout, so none of the rebuilds sends a stimulus, and
        /// listeners only get the reset events at the start and end.
        /// </summary>
        internal void CopySettingsFrom(SettingsStimulator copyFrom)
        {
            if (this.EvtResetStarting != null)
                this.EvtResetStarting(this);

            this.Notify = false;

            this.SerialNumber = copyFrom.SerialNumber;
            // Assigned to the field rather than the setter, so it is not pushed to the templates
            // or primitives; it affects later Read calls that load primitives.
            this.dataAcquisitionTick = copyFrom.dataAcquisitionTick;
            this.AmplitudeFactor = copyFrom.AmplitudeFactor;
            this.ArtefactSuppression = copyFrom.ArtefactSuppression;

            this.DefaultPrimitiveArbitrary.DeepCopy(copyFrom.DefaultPrimitiveArbitrary);
            this.DefaultPrimitiveBiPhasicPulse.DeepCopy(copyFrom.DefaultPrimitiveBiPhasicPulse);
            this.DefaultPrimitivePositivePulse.DeepCopy(copyFrom.DefaultPrimitivePositivePulse);
            this.DefaultPrimitiveBiPhasicRamp.DeepCopy(copyFrom.DefaultPrimitiveBiPhasicRamp);
            this.DefaultPrimitiveConstant.DeepCopy(copyFrom.DefaultPrimitiveConstant);
            this.DefaultPrimitiveSinus.DeepCopy(copyFrom.DefaultPrimitiveSinus);
            this.DefaultPrimitiveLoop.DeepCopy(copyFrom.DefaultPrimitiveLoop);

            this.RemovePrimitives();
            // Placeholder slots make SetExistingPrimitive's index assignment valid; List indexing
            // cannot append.
            for (int i = 0; i < copyFrom.GetPrimitiveCount(); i++)
            {
                this.primitives.Add(null);
            }

            // Each primitive is copied, so edits to one stimulator's primitives leave the other's alone
            for (int i = 0; i < copyFrom.GetPrimitiveCount(); i++)
            {
                var primitive = copyFrom.GetPrimitive(i);
                // Loop markers need their element type in the constructor; every other type is
                // created through its parameterless constructor, which Activator.CreateInstance
                // requires to exist.
                var copy = (primitive is PrimitiveLoopMarker marker) ? new PrimitiveLoopMarker(marker.ElementType) : (PrimitiveBaseCore)Activator.CreateInstance(primitive.GetType());
                copy.DeepCopy(primitive);
                this.SetExistingPrimitive(i,copy);
            }

            // Pair the copied loop markers as their originals are paired
            for (int i = 0; i < primitives.Count; i++)
            {
                // Positions are taken from the source list and the partner is looked up by the
                // source's IDs, then the copies at the same positions are linked, so the pairing
                // holds whether or not DeepCopy keeps IDs.
                PrimitiveLoopMarker loopMarker = copyFrom.GetPrimitive(i) as PrimitiveLoopMarker;
                if (loopMarker?.ElementType == PrimitiveLoopMarker.enLoopElementType.Start)
                {
                    for (int j = i + 1; j < primitives.Count; j++)
                    {
                        if (copyFrom.GetPrimitive(j).ID == loopMarker.CounterPartID)
                        {
                            ((PrimitiveLoopMarker)primitives[i]).SetCounterPart((PrimitiveLoopMarker)primitives[j]);
                            ((PrimitiveLoopMarker)primitives[j]).SetCounterPart((PrimitiveLoopMarker)primitives[i]);

                            break;
                        }
                    }
                }
            }
            // Copies are placed before Range, Resolution, Tick and restriction-related settings
            // are assigned below, so those setters then push the copied values to the new
            // primitives.
            this.NotifyLoadedPrimitives();
            
            this.Loop = copyFrom.Loop;
            this.MarkerPortID = copyFrom.MarkerPortID;
            this.Offset = copyFrom.Offset;
            this.OutputMode = copyFrom.OutputMode;
            this.Range = copyFrom.Range;
            this.Resolution = copyFrom.Resolution;
            this.RetriggerAction = copyFrom.RetriggerAction;

            this.SelectableArtefactSuppressions.Clear();
            this.SelectableArtefactSuppressions.AddRange(copyFrom.SelectableArtefactSuppressions);

            this.SelectableMarkerPortIDs.Clear();
            this.SelectableMarkerPortIDs.AddRange(copyFrom.SelectableMarkerPortIDs);

            this.SelectableStartModes.Clear();
            // Writes into the backing list the getter returns, which CopySettingsFrom can do
            // because both are the same object.
            this.selectableStartModes.AddRange(copyFrom.SelectableStartModes);

            this.SelectableTriggerPortIDs.Clear();
            this.SelectableTriggerPortIDs.AddRange(copyFrom.SelectableTriggerPortIDs);
            
            this.SelectableFeedbackPortIDs.Clear();
            this.SelectableFeedbackPortIDs.AddRange(copyFrom.SelectableFeedbackPortIDs);
            
            this.Sites.Clear();
            this.Sites.AddRange(copyFrom.Sites);
            
            // StartMode, RetriggerAction, MarkerPortID, TriggerPortID and FeedbackPortID each
            // raise their own event here even though Notify is off.
            this.StartMode = copyFrom.StartMode;
            this.StimulatorProtocol = copyFrom.StimulatorProtocol;
            this.Tick = copyFrom.Tick;
            this.TriggerPortID = copyFrom.TriggerPortID;
            this.FeedbackPortID = copyFrom.FeedbackPortID;
            this.ExternalStimulationElectrodeEnabled = copyFrom.ExternalStimulationElectrodeEnabled;

            // No UpdateStimulus follows, so listeners must rebuild their view from the
            // reset-finished event.
            this.Notify = true;

            if (this.EvtResetFinished != null)
                this.EvtResetFinished(this);

        }



        /// <summary>
        /// Returns display data for one primitive. A PrimitiveBase returns its own overlay. A loop
        /// marker, start or end, yields a single list that chains one cycle of the loop's contents
        /// end to end. An unknown ID gives an empty list.
        /// </summary>
        public List<List<DataPoint>> ExpandOverlay(Guid primitiveID)
        {
            List<List<DataPoint>> overlay = new List<List<DataPoint>>();

            PrimitiveBase primitive = GetPrimitive(primitiveID) as PrimitiveBase;
            if (primitive != null)
            {
                return primitive.ExpandOverlay();
            }

            PrimitiveLoopMarker loopP = GetPrimitive(primitiveID) as PrimitiveLoopMarker;
            if (loopP != null)
            {
                if (loopP.ElementType == PrimitiveLoopMarker.enLoopElementType.End)
                    loopP = GetPrimitive(loopP.CounterPartID) as PrimitiveLoopMarker;  // Goto the start marker

                if (loopP != null)
                {
                    // Expand the content of the loop and get the primitives Guids
                    Guid startGuid = loopP.ID;
                    Guid counterpartGuid = loopP.CounterPartID;

                    bool insideLoop = false;

                    List<int> primitiveIndizes = new List<int>();
                    // Collects the timeline positions of plain appearances between the first
                    // occurrence of the start marker and its end marker; container entries of
                    // nested loops are left out.
                    for (int i = 0; i < primitiveAppearances.Count; i++)
                    {
                        PrimitiveAppearance pa = primitiveAppearances[i];
                        if (pa.PrimitiveID == startGuid)
                        {
                            insideLoop = true;
                            continue;
                        }
                        else if (insideLoop && (pa.IsContainerPrimitive == false) && (pa.PrimitiveID != counterpartGuid))
                        {
                            // Primitive
                            primitiveIndizes.Add(i);
                        }
                        else if (pa.PrimitiveID == counterpartGuid)
                        {
                            break;
                        }
                    }

                    // Expand one loop cycle
                    long totalLenght = 0;
                    // The collected positions cover every cycle, so only the first Count / Cycles
                    // of them are used: two primitives in a loop of three cycles give six
                    // positions, of which the first two form one cycle.
                    for (int idx = 0; idx < primitiveIndizes.Count / loopP.Cycles; idx++)
                    {
                        if (overlay.Count == 0)
                            overlay.Add(new List<DataPoint>());

                        Guid appearancePrimitiveID = primitiveAppearances[primitiveIndizes[idx]].PrimitiveID;
                        PrimitiveBase pbase = GetPrimitive(appearancePrimitiveID) as PrimitiveBase;

                        if (pbase != null)
                        {
                            var tmp = pbase.ExpandOverlay();

                            // Update timestamps of expanded first channel of logged stimulus
                            List<DataPoint> expandedFirstChn = new List<DataPoint>();
                            // Every channel of the primitive's overlay is appended to the one
                            // result list, each shifted by the running length; the length then
                            // grows by the last Time of that channel, so the next channel or
                            // primitive starts where this one ended.
                            foreach (var chn in tmp)
                            {
                                foreach (var dp in chn)
                                {
                                    expandedFirstChn.Add(new DataPoint(totalLenght + dp.Time, dp.Value));
                                }
                                if (chn.Count > 0)
                                    totalLenght += chn.Last().Time;
                            }

                            overlay[0].AddRange(expandedFirstChn.GetRange(0, expandedFirstChn.Count));
                        }
                    }
                }
            }

            return overlay;
        }
    }
}
