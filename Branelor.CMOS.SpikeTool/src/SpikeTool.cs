/*
 * Runs spike detection on queued CMOS sensor-array packets and distributes the results to two
 * output events, a spike-count activity map, per-sensor trace displays and a spike-rate event
 * view. HandleData is the per-packet path: it detects spikes, derives rate-threshold crossings for
 * the current ROI selection, raises EvtSpikeEvent and EvtSpikeData, then updates the map and the
 * traces. Two pieces of shared state link the UI handlers to that path: the ROI-to-sensor
 * selection, guarded by selectedSensorsAccess, and the per-sensor spike timestamp queues, guarded
 * by locking the dictionary itself. Settings events rebuild the sensor table and the output stream
 * entities whenever the input frames, the chip or the On state change. SettingsCMosMea must be
 * assigned before DoInitialize runs, because that method subscribes to its events.
 */
using System.Threading.Tasks;

namespace Branelor.CMOS.SpikeTool
{
   using System;
   using System.Collections.Concurrent;
   using System.Collections.Generic;
   using System.Threading;
   using System.Linq;

   using Branelor.CMOS.Base;
   using Branelor.CMOS.DeviceSettings;
   using Branelor.CMOS.GuiTools;
   using Branelor.CMOS.Tools;

   using Branelor.DataStream;

   using BranelorInstrument = Branelor.InstrumentBase;
   using BranelorMeaTrace = Branelor.MeaTrace;

   /// <summary>
   /// Each queued item maps block IDs to Int16 data blocks that share one acquisition interval; the
   /// base class delivers them to HandleData.
   /// </summary>
   public class SpikeTool : ToolQueueBase<Dictionary<int, DataBlock<Int16>>>
   {
      #region Constants

      public static string Type = "SpikeTool";
      public static Guid TypeID = new Guid("2831E11B-180B-41FD-87DA-F7A3D877D514");

      #endregion Constants

      #region Events

      /// <summary>
      /// Raised once per processed packet with every detected spike, before any offset correction
      /// is applied.
      /// </summary>
      public event Action<SpikeDataEventArgs> EvtSpikeData;
      public class SpikeDataEventArgs : EventArgs
      {
         public SpikePacket DataPacket { get; private set; }

         public SpikeDataEventArgs(SpikePacket packet)
         {
            this.DataPacket = packet;
         }
      }
        /// <summary>
        /// Raised for each rate-threshold crossing and once more per packet with a -1 marker at the
        /// packet end time, so listeners get an event even for packets without crossings.
        /// </summary>
        public event Action<SpikeEventDataEventArgs> EvtSpikeEvent;
        public class SpikeEventDataEventArgs : EventArgs
        {
            public Guid Stream { get; set; }
            public DataEvent<UInt32> Event { get; set; }

            public SpikeEventDataEventArgs(Guid stream, DataEvent<UInt32> evt)
            {
                this.Stream = stream;
                this.Event = evt;
            }
        }

        #endregion Events

        #region Properties

        public SettingsSpikeTool Settings { get; private set; }
      public SpikeToolArrayView ArrayView { get; private set; }
      public SpikeToolTraceView TraceView { get; private set; }
      public SpikeToolEventUIView EventUIView { get; private set; }

      private SettingsCMOSMea settingsCMosMea;
      /// <summary>
      /// The setter also forwards the value to the sensor-selection peak finder, so both components
      /// always resolve sensor IDs against the same chip settings.
      /// </summary>
      public SettingsCMOSMea SettingsCMosMea
      {
         get
         {
            return this.settingsCMosMea;
         }

         set
         {
            this.settingsCMosMea = value;
            this.sensorSelectionPeakFinder.SettingsCMosMea = value;
         }
      }
      public SettingsSpikeDetector SettingsSpikeDetector
      {
         get
         {
            return this.spikeDetector.Settings;
         }
      }
      public SettingsMapCreator SettingsMapCreator
      {
         get
         {
            return this.mapCreator.Settings;
         }
      }
      public OffsetCorrection OffsetTool { get; set; }

      /// <summary>
      /// The setter enables or disables all three views and rebuilds the output stream entities.
      /// Turning it off also clears the map, the traces and the event view; HandleData ignores
      /// packets while it is false.
      /// </summary>
      public bool On
      {
         get
         {
            return this.Settings.On;
         }

         set
         {
            this.Settings.On = value;

            this.ArrayView.Enable(this.On);
            this.TraceView.Enable(this.On);
            this.EventUIView.Enable(On);
            this.UpdateOutputStream(this.On);
            if (!this.On)
            {
               this.ArrayView.SensorArray.ClearMap();
               this.TraceView.Clear();
               this.EventUIView.Clear();
            }
         }
      }
        #endregion Properties

        #region Member variables
        private SpikeDetector spikeDetector;
      private PeakFinder sensorSelectionPeakFinder;
      private SpikeEventDetector spikeEventDetector;

      // activity calculation
      private object activitySwitch = new object();
      /// <summary>
      /// Sum of (to - from) over the packets seen since the last map refresh. The map is rebuilt
      /// and this is reset to zero once it reaches Settings.SensorArrayUpdateInterval.
      /// </summary>
      private long updateInterval;
      /// <summary>
      /// One time-ordered queue of spike timestamps for each sensor selected in the input frames.
      /// The key set is rebuilt only when the input frame entities change; ClearToolData empties
      /// the queues but keeps the keys.
      /// </summary>
      private Dictionary<int, Queue<long>> accumulatedSpikeTimeStamps = new Dictionary<int, Queue<long>>();

      // map display
      private MapCreator mapCreator;

      // detected sensors - trace display
      private Dictionary<int, RawDataPacket<Int32>> lastActivityPackets = new Dictionary<int, RawDataPacket<Int32>>();
      /// <summary>
      /// Each ROI maps to one sensor and no sensor is held by two ROIs, which the add and set
      /// handlers check. Every read or write goes through selectedSensorsAccess, because packets
      /// are processed off the UI thread.
      /// </summary>
      private Dictionary<int, int> selectedSensors = new Dictionary<int, int>(); // key RoiID/value SensorID
      private object selectedSensorsAccess = new Object();

      private Progress<int> progressHandler = new Progress<int>();

      BranelorMeaTrace.enDisplayMode traceDisplayMode = BranelorMeaTrace.enDisplayMode.ContinuousData;
      /// <summary>
      /// Starts true, so the first trace update rescales the Y axes once.
      /// </summary>
      bool traceDisplayModeSwitched = true;
      #endregion Member variables

      #region Constructors

      /// <summary>
      /// Order matters here: Settings must exist before anything reads On, and the detector and map
      /// creator must exist before the views copy their initial toolstrip values from them.
      /// OnSettingsEvtReset at the end needs all three views.
      /// </summary>
      public SpikeTool(int id, string name, bool asynchron)
         : base(id, name, TypeID, asynchron)
      {
            #region Settings
            // Created first because the On property and every settings handler below read from it.
            this.Settings = new SettingsSpikeTool("SettingsSpikeTool", Guid.NewGuid());

            this.Settings.EvtReset += this.OnSettingsEvtReset;

            this.Settings.EvtInputStreamFrameSet += this.OnSettingsEvtInputStreamFrameSet;
            this.Settings.EvtInputStreamFrameEntities += this.OnSettingsEvtInputStreamFrameEntities;
            this.Settings.EvtInputStreamFrameTick += this.OnSettingsEvtInputStreamFrameTick;
            this.Settings.EvtInputStreamFrameConversionFactors += this.OnSettingsEvtInputStreamFrameConversionFactors;
            this.Settings.OutputStreamSpikes.EvtEntities += this.OnSettingsOutputStreamEvtEntities;

            this.Settings.EvtDisplayOffsetCorrection += this.OnSettingsEvtDisplayOffsetCorrection;
            #endregion Settings

            #region Spike detector
            this.spikeDetector = new SpikeDetector();

            // spike detector noise measure
            this.spikeDetector.Settings.NoiseMeasure = enNoiseMeasure.StandardDeviation;
            this.spikeDetector.Settings.NoiseMeasureTiming = enNoiseMeasureTiming.SingleInterval;
            this.spikeDetector.Settings.NoiseMeasureDuration = 100000;
            this.spikeDetector.Settings.NoiseMeasureRepeatInterval = 10000000;

            // spike detector settings
            this.spikeDetector.Settings.SpikeDetectionMethod = enSpikeDetectionMethod.Threshold;
            this.spikeDetector.Settings.Polarity = enSpikePolarity.Negative;
            // The array view later writes a factor into this same property (see
            // OnViewEvtSpikeThreshold), so the value here is that factor's default.
            this.spikeDetector.Settings.Threshold = 5;
            this.spikeDetector.Settings.ExtractWaveform = true;

            // spike cutout settings
            this.spikeDetector.Settings.SpikeAlignment = enSpikeAlignment.Min;
            this.spikeDetector.Settings.PreDetectionInterval = 1000;
            this.spikeDetector.Settings.PostDetectionInterval = 2000;

            // event registration
            this.spikeDetector.Settings.EvtResetSpikeDetection += this.OnSpikeDetectorSettingsEvtResetSpikeDetection;
            this.spikeDetector.Settings.EvtResetSpikeCutout += this.OnSpikeDetectorSettingsEvtResetSpikeCutout;
            this.spikeDetector.Settings.EvtReset += this.OnSpikeDetectorSettingsEvtReset;
            #endregion Spike detector

            #region Spike selection
            // The peak finder turns accumulated spike counts into sensor IDs for automatic ROI
            // placement. Changing either of the two watched settings re-runs that extraction.
            this.sensorSelectionPeakFinder = new PeakFinder();
            this.sensorSelectionPeakFinder.Settings.ExtractMethod = enExtractMethod.SpatialFilter;
            this.sensorSelectionPeakFinder.Settings.SpatialFilterSmoothing = 1.0M;
            this.sensorSelectionPeakFinder.Settings.MinimumSpikes = 10;
            this.sensorSelectionPeakFinder.Settings.EvtMinimumSpikes += this.OnSensorSelectionPeakFinderSettingsEvtMinimumSpikes;
            this.sensorSelectionPeakFinder.Settings.EvtSpatialFilterSmoothing += this.OnSensorSelectionPeakFinderSettingsEvtSpatialFilterSmoothing;
            #endregion Spike selection

            #region Spike event detector
            this.spikeEventDetector = new SpikeEventDetector();
            this.spikeEventDetector.Settings.Threshold = 100; // spikes/sec
            this.spikeEventDetector.Settings.ThresholdCrossing = SettingsSpikeEventDetector.enThresholdCrossing.Positive;
            #endregion Spike event detector

            #region Array view - Array map display
            this.mapCreator = new MapCreator(name + " MapCreator");
            this.mapCreator.Settings.ActivityType = Branelor.CMOS.Tools.enActivityType.SpikeCount;
            this.mapCreator.Settings.Min = 0;
            this.mapCreator.Settings.Max = 20;
            this.mapCreator.Settings.ColorMap = GuiTools.enColorMap.Parula;
            this.mapCreator.EvtData += this.OnMapCreatorEvtData;
            #endregion Array view - Array map display

            #region Array view
            // View events are wired after every processing component exists, so each handler can
            // use them immediately.
            this.ArrayView = new SpikeToolArrayView();
            this.ArrayView.EvtControl += this.OnViewEvtControl;
            this.ArrayView.EvtSpikeThreshold += this.OnViewEvtSpikeThreshold;

            // spike detector
            this.ArrayView.SetToolStripSelectableSpikePolarities(this.spikeDetector.Settings.SelectableSpikePolarities);
            // The toolstrip starts from the detector defaults set above; later detector resets
            // push new values back through OnSpikeDetectorSettingsEvtResetSpikeDetection.
            this.ArrayView.SetToolStripSpikePolarity(this.spikeDetector.Settings.Polarity);
            this.ArrayView.SetToolStripActivityThreshold(this.spikeDetector.Settings.Threshold);

            // sensor array
            this.ArrayView.SensorArray.SetToolStripRange(this.mapCreator.Settings.Max);
            this.ArrayView.SensorArray.SetSensorSelectionThreshold(this.sensorSelectionPeakFinder.Settings.MinimumSpikes);

            // registrierung
            this.ArrayView.SensorArray.EvtControl += this.OnViewSensorArrayEvtControl;
            this.ArrayView.SensorArray.EvtRange += this.OnViewSensorArrayEvtColorMapMinMax;
            this.ArrayView.SensorArray.EvtRoiCursorAdd += this.OnViewSensorArrayEvtRoiCursorAdd;
            this.ArrayView.SensorArray.EvtRoiCursorRemove += this.OnViewSensorArrayEvtRoiCursorRemove;
            this.ArrayView.SensorArray.EvtRoiCursorPos += this.OnViewSensorArrayEvtRoiCursorPos;
            this.ArrayView.SensorArray.EvtRemoveRois += this.OnViewSensorArrayEvtRemoveRois;
                this.ArrayView.SensorArray.EvtSetRois += this.OnSensorArrayEvtSetRois;
                this.ArrayView.SensorArray.EvtSensorSelectionThreshold += this.OnViewSensorArrayEvtSensorSelectionThreshold;
            #endregion Array view

            #region Trace view
            this.TraceView = new SpikeToolTraceView();
            this.TraceView.EvtControl += this.OnTraceViewEvtControl;
            this.TraceView.Traces.SetDisplayMode(this.traceDisplayMode);
            this.TraceView.Traces.EvtDisplayMode += this.OnTracesEvtDisplayMode;

            // The overlay window covers the whole spike cutout. With the defaults set above it is
            // 1000 + 2000 = 3000, in the same units as the detector intervals.
            this.TraceView.Traces.OverlayInterval =
               this.SettingsSpikeDetector.PreDetectionInterval + this.SettingsSpikeDetector.PostDetectionInterval;
            #endregion Trace view

            #region Event view with UI
            this.EventUIView = new SpikeToolEventUIView();
            this.EventUIView.AddMarker(1, System.Drawing.Color.Orange, TChart.FastLine.MarkerTool.enPointerStyle.Circle);
            this.EventUIView.AddMarker(2, System.Drawing.Color.Aqua, TChart.FastLine.MarkerTool.enPointerStyle.Circle);
            this.EventUIView.EvtCursorChanged += this.OnEventUIViewEvtCursorChanged;
            #endregion Event view with UI

            #region Offsetcorrection
            this.OffsetTool = new OffsetCorrection();
            #endregion Offsetcorrection

            // Brings the views and output streams in line with the initial On state before any
            // settings event has fired.
            this.OnSettingsEvtReset();
      }

        #endregion Constructors

        #region Event handlers
        private void OnEventUIViewEvtCursorChanged(TChart.FastLine.CursorTool.CursorEventArgs obj)
        {
            // Dragging the cursor in the event view sets the rate threshold directly; the cast
            // truncates, so a Y value of 12.7 becomes 12.
            spikeEventDetector.Settings.Threshold = (int)obj.YValue;
        }
        #endregion Event handlers

        #region Methods

        #region Overrides
        protected override void DoInitialize()
      {
         // Dereferences SettingsCMosMea, so that property must be set before initialization; chip
         // resets then update the map region and the sensor array frame.
         this.SettingsCMosMea.EvtResetChip += this.OnSettingsCMosMeaEvtResetChip;

         this.ArrayView.Enable(false);
         this.TraceView.Enable(false);
            
         this.EventUIView.Enable(false);
         this.EventUIView.SetCursor(this.spikeEventDetector.Settings.Threshold);
         this.EventUIView.SetCursor(this.spikeEventDetector.Settings.Threshold);

            this.spikeDetector.StartNoiseMeasure();
      }
      
      /// <summary>
      /// Clears accumulated activity and displays without touching the sensor table, so the next
      /// packets accumulate into the existing queues.
      /// </summary>
      public override void ClearToolData()
      {
         lock (this.accumulatedSpikeTimeStamps)
         {
            foreach (Queue<long> timeStamps in this.accumulatedSpikeTimeStamps.Values)
            {
               // Only the queue contents are cleared; the keys stay, because UpdateSensorArrayView
               // enqueues only for sensors already present.
               timeStamps.Clear();
            }
         }

         this.ArrayView.SensorArray.ClearMap();
         this.TraceView.Clear();
         this.EventUIView.Clear();
         this.EventUIView.Start();

         // Restarting the noise measure re-estimates the detection noise after the data is
         // cleared.
         this.spikeDetector.StartNoiseMeasure();
      }

      protected override void DoExit()
      {
      }
      
      /// <summary>
      /// While On is true, the steps run in a fixed order: detection, event detection, output
      /// events, map accumulation, trace display and finally the rate curve.
      /// </summary>
      protected override void HandleData(Dictionary<int, DataBlock<short>> packet, CancellationToken cancellationToken)
      {
         if (this.On)
         {
            if (packet.Keys.Count == 0)
            {
               return;
            }
            // The packet interval is taken from its first block only, so all blocks are expected
            // to share the same From and To.
            int id = packet.Keys.ToList()[0];
            long packetBeginTimeStamp = packet[id].Meta.From;
            long packetEndTimeStamp = packet[id].Meta.To;

            Dictionary<int, List<DataSpike>> spikes = this.spikeDetector.Process(packet, cancellationToken);

            #region Spike events
            List<int> selectedSensorIDs;
            // The selection is copied under the lock so ROI edits on the UI thread cannot change
            // it during detection. When nothing is selected, null is passed instead of an empty
            // list.
            lock (this.selectedSensorsAccess)
            {
               selectedSensorIDs = this.selectedSensors.Count > 0 ? this.selectedSensors.Values.ToList() : null;
            }
            // Results hold timestamp-keyed threshold crossings and spike rates computed over this
            // packet's interval.
            SpikeEventDetector.Results spikeEventResults = this.spikeEventDetector.DetectEvents(
                     from: packetBeginTimeStamp,
                     to: packetEndTimeStamp,
                     spikes: spikes,
                     selectedSensors: selectedSensorIDs);

            // EventUIView and OutputStreamEvents
            foreach (KeyValuePair<long, int> timeStampCrossing in spikeEventResults.Crossings)
            {
              // The crossing's int value is used both as the EventUIView marker ID and as the
              // first DataEvent argument; the constructor registers markers 1 and 2, and
              // UpdateOutputStream declares event entities with IDs 1 and 2.
              this.EventUIView.AddMarker(timeStampCrossing.Value, timeStampCrossing.Key);
               DataEvent<uint> completeThresholdCrossing = new DataEvent<uint>(timeStampCrossing.Value, timeStampCrossing.Key, 0, false, new uint[] { 0 });
               this.EvtSpikeEvent?.Invoke(new SpikeEventDataEventArgs(this.Settings.OutputStreamEvents.Stream, completeThresholdCrossing));
                }
            // End-of-packet marker: the -1 first argument, as opposed to 1 or 2, together with
            // packetEndTimeStamp tells listeners how far event processing has progressed.
            DataEvent<uint> complete = new DataEvent<uint>(-1, packetEndTimeStamp, 0, false, new uint[] { 0 });
            this.EvtSpikeEvent?.Invoke(new SpikeEventDataEventArgs(this.Settings.OutputStreamEvents.Stream, complete));
            #endregion Spike events

            #region OutputStreamSpikes
            // Output listeners always get the raw detector spikes; offset correction below affects
            // only the trace display.
            this.EvtSpikeData?.Invoke(
               new SpikeDataEventArgs(
                  new SpikePacket(this.Settings.OutputStreamSpikes.Stream, packetBeginTimeStamp, packetEndTimeStamp, spikes)));
            #endregion OutputStreamSpikes

            #region Array view
            // accumelate timestamps for map updates
            this.UpdateSensorArrayView(from: packetBeginTimeStamp, to: packetEndTimeStamp, spikes: spikes);
            #endregion Array view

            #region Trace view
            // With display offset correction on, the spikes are corrected by OffsetTool only for
            // the trace view, and the same flag also makes UpdateTraceView correct the continuous
            // samples.
            if (this.Settings.DisplayOffsetCorrection)
            {
               var spikesOffsetCorrected = this.OffsetTool.CorrectSpikes(spikes);
               this.UpdateTraceView(packet, spikesOffsetCorrected);
            }
            else
            {
               this.UpdateTraceView(packet, spikes);
            }
            #endregion Trace view

            #region Spike rates
            // The spike-rate curve is appended after the other views have been updated, one point
            // per timestamp returned by the event detector.
            foreach (KeyValuePair<long, int> timeStampSpikeRate in spikeEventResults.SpikeRates)
            {
              this.EventUIView.AddData(timeStampSpikeRate.Key, timeStampSpikeRate.Value);
            }
            #endregion Spike rates
         }
      }

      /// <summary>
      /// Returns a copy taken under the queue lock, so callers on other threads can use it freely.
      /// Sensors whose queue is empty are left out. The counts include timestamps that have not yet
      /// been trimmed, because trimming happens only at map refresh.
      /// </summary>
      public Dictionary<int, int> GetAccumulatedSpikesCount()
      {
         Dictionary<int, int> sensorIDSpikeCount = new Dictionary<int, int>();
         lock (this.accumulatedSpikeTimeStamps)
         {
            foreach (int sensorID in this.accumulatedSpikeTimeStamps.Keys)
            {
               if (this.accumulatedSpikeTimeStamps[sensorID].Count > 0)
               {
                  sensorIDSpikeCount.Add(sensorID, this.accumulatedSpikeTimeStamps[sensorID].Count);
               }
            }
         }

         return sensorIDSpikeCount;
      }
      #endregion Overrides
      

      #region Settings
      private void OnSettingsOutputStreamEvtEntities(InfoStreamBase.EntitiesEventArgs obj)
      {
      }
      #endregion Settings

      #region Spike detector
      /// <summary>
      /// A full detector reset re-runs both partial reset handlers, so the toolstrip and the spike
      /// entity intervals both follow the new settings.
      /// </summary>
      private void OnSpikeDetectorSettingsEvtReset()
      {
         this.OnSpikeDetectorSettingsEvtResetSpikeDetection();
         this.OnSpikeDetectorSettingsEvtResetSpikeCutout();
      }

      private void OnSpikeDetectorSettingsEvtResetSpikeDetection()
      {
         this.ArrayView.SetToolStripSpikePolarity(this.spikeDetector.Settings.Polarity);
         this.ArrayView.SetToolStripActivityThreshold(this.spikeDetector.Settings.Threshold);
      }
      
      /// <summary>
      /// Applies the cutout rule used by UpdateOutputStream to the existing spike entities: they
      /// get the detector's pre and post intervals while waveforms are extracted, and zero
      /// otherwise.
      /// </summary>
      private void OnSpikeDetectorSettingsEvtResetSpikeCutout()
      {
         foreach (int id in this.Settings.OutputStreamSpikes.Entities.GetIDs())
         {
            if (this.spikeDetector.Settings.ExtractWaveform)
            {
               this.Settings.OutputStreamSpikes.Entities[id].PreInterval = this.spikeDetector.Settings.PreDetectionInterval;
               this.Settings.OutputStreamSpikes.Entities[id].PostInterval = this.spikeDetector.Settings.PostDetectionInterval;
            }
            else
            {
               this.Settings.OutputStreamSpikes.Entities[id].PreInterval = 0;
               this.Settings.OutputStreamSpikes.Entities[id].PostInterval = 0;
            }
         }
      }
      #endregion Spike detector

      #region Settings
      /// <summary>
      /// A chip reset replaces the sensor frame, so the map creator and the sensor array view both
      /// get the new region.
      /// </summary>
      private void OnSettingsCMosMeaEvtResetChip(SettingsCMOSMea.ResetEventArgs obj)
      {
         Frame chipRegion = obj.Settings.SensorFrame;
         this.mapCreator.ChipRegion = chipRegion;
         this.ArrayView.SensorArray.SetChipRegion(new Roi(chipRegion.Left, chipRegion.Top, chipRegion.Width, chipRegion.Height));
      }

      /// <summary>
      /// For each selected sensor, every input frame containing its grid position sets the
      /// conversion factor; if several frames contain it, the last one applied wins.
      /// </summary>
      private void OnSettingsEvtInputStreamFrameConversionFactors()
      {
         foreach (int sensorID in this.selectedSensors.Values)
         {
            foreach (InfoFrame infoFrame in this.Settings.InputStream.Entities)
            {
               BranelorInstrument.InfoSite site = this.SettingsCMosMea.GetSensorInfo(sensorID);
               if (infoFrame.Frame.Containes(site.GridX, site.GridY))
               {
                  this.TraceView.Traces.SetConversionFactor(sensorID, infoFrame.GetSensorConversionFactor(site.GridX, site.GridY));
               }
            }
         }
      }

      /// <summary>
      /// All traces share the tick of the first input entity.
      /// </summary>
      private void OnSettingsEvtInputStreamFrameTick()
      {
         this.TraceView.Traces.SetTick(this.Settings.InputStream.Entities.First().Tick);
      }

      /// <summary>
      /// Rebuilds the per-sensor spike queues from the sensors selected in the input frames, then
      /// rebuilds the output entities and hands the frames to the offset tool.
      /// </summary>
      private void OnSettingsEvtInputStreamFrameEntities()
      {
         // packets queued for the former frames are dropped with the table they were detected for
         this.ClearQueue();
         // The queue table is swapped under its lock so HandleData never sees a partly built
         // table.
         lock (this.accumulatedSpikeTimeStamps)
         {
            this.accumulatedSpikeTimeStamps.Clear();

            foreach (InfoFrame infoFrame in this.Settings.InputStream.Entities)
            {
               foreach (Location l in infoFrame.GetSelectedSensors())
               {
                  // Sensor IDs come from each selected grid location. Dictionary.Add throws on a
                  // duplicate key, so a sensor may be selected in only one frame.
                  this.accumulatedSpikeTimeStamps.Add(this.SettingsCMosMea.GetSensorInfo(l.X, l.Y).ID, new Queue<long>());
               }
            }
         }

         // Spike entities are one per input frame, so they must be rebuilt whenever the frame list
         // changes; accumulated data is cleared only while the tool is on.
         this.UpdateOutputStream(this.On);
         if (this.On)
         {
            this.ClearToolData();
         }

         this.OffsetTool.SensorRois = this.Settings.InputStream.Entities.GetItems();
      }

      private void OnSettingsEvtInputStreamFrameSet()
      {
         this.UpdateOutputStream(this.On);
      }

      /// <summary>
      /// Both output entity lists are always cleared first; when inactive they stay empty, which
      /// tells downstream consumers that the tool produces nothing.
      /// </summary>
      private void UpdateOutputStream(bool active)
      {
         this.Settings.OutputStreamSpikes.Entities.Clear();
         this.Settings.OutputStreamEvents.Entities.Clear();

         if (active)
         {
            List<InfoSpike> list = new List<InfoSpike>();
            // Spike entity IDs are numbered from 1 in input frame order, so three frames give
            // entities 1, 2 and 3, each carrying its frame's tick.
            int id = 1;
            foreach (InfoFrame infoFrame in this.Settings.InputStream.Entities)
            {
               InfoSpike infoSpike = new InfoSpike();
               infoSpike.ID = id;
               infoSpike.GroupID = 1;
               infoSpike.Label = "Spikes";
               if (this.spikeDetector.Settings.ExtractWaveform)
               {
                  infoSpike.PreInterval = this.spikeDetector.Settings.PreDetectionInterval;
                  infoSpike.PostInterval = this.spikeDetector.Settings.PostDetectionInterval;
               }
               else
               {
                  infoSpike.PreInterval = 0;
                  infoSpike.PostInterval = 0;
               }
               infoSpike.Tick = infoFrame.Tick;
               infoSpike.DataType = enRawDataType.Double;
               // Spike values are declared as doubles in volts scaled by 10^-9.
               infoSpike.Unit = new Unit(enUnit.V, -9);
               list.Add(infoSpike);

               id++;
            }
            this.Settings.OutputStreamSpikes.Entities.AddRange(list);

            List<InfoEvent> list2 = new List<InfoEvent>();
            // Two fixed event entities, IDs 1 and 2, for positive and negative rate threshold
            // crossings.
            InfoEvent infoEvent = new InfoEvent();
            infoEvent.ID = 1;
            infoEvent.GroupID = 1;
            infoEvent.Label = "Spike Rate Threshold (pos)";
            infoEvent.RawDataType = enRawDataType.Single;
            list2.Add(infoEvent);
            infoEvent = new InfoEvent();
            infoEvent.ID = 2;
            infoEvent.GroupID = 1;
            infoEvent.Label = "Spike Rate Threshold (neg)";
            infoEvent.RawDataType = enRawDataType.Single;
            list2.Add(infoEvent);
            this.Settings.OutputStreamEvents.Entities.AddRange(list2);
            
            // Source channels depend on the current ROI selection, so they are filled only after
            // the event entities exist.
            this.UpdateInfoEventSourceChannels();
         }
      }

      /// <summary>
      /// Called after every selection change. Some callers hold selectedSensorsAccess, and C# locks
      /// are re-entrant on the same thread, so that nesting does not block.
      /// </summary>
      private void UpdateInfoEventSourceChannels()
      {
         foreach (int eventID in this.Settings.OutputStreamEvents.Entities.GetIDs())
         {
            this.Settings.OutputStreamEvents.Entities[eventID].SourceChannels.Clear();

            // With no ROI selected, each event entity gets a single source channel keyed -1
            // instead of per-sensor channels.
            if (this.selectedSensors.Count == 0)
            {
               this.Settings.OutputStreamEvents.Entities[eventID].SourceChannels.Add(-1, new InfoChannel());
            }
            else
            {
               foreach (int sensorID in this.selectedSensors.Values)
               {
                  this.Settings.OutputStreamEvents.Entities[eventID].SourceChannels.Add(sensorID, new InfoChannel());
               }
            }
         }
      }

      /// <summary>
      /// Enabling offset correction sets OffsetTool.Resetting; disabling it changes nothing here.
      /// </summary>
      private void OnSettingsEvtDisplayOffsetCorrection()
      {
         if (this.Settings.DisplayOffsetCorrection)
         {
            this.OffsetTool.Resetting = true;
         }
      }
      /// <summary>
      /// Re-applies the stored On state to the views and output streams without clearing any data.
      /// </summary>
      private void OnSettingsEvtReset()
      {
         this.ArrayView.Enable(this.On);
         this.TraceView.Enable(this.On);
         this.EventUIView.Enable(this.On);
         this.UpdateOutputStream(this.On);
      }
      #endregion Settings

      #region View

      #region General view
      /// <summary>
      /// Handles commands from the array view toolstrip; polarity commands write straight into the
      /// detector settings.
      /// </summary>
      private void OnViewEvtControl(SpikeToolArrayView.ControlEventArgs obj)
      {
         switch (obj.Command)
         {
            case SpikeToolArrayView.enCommand.Settings:
               DlgSettingsSpikeTool dlg = new DlgSettingsSpikeTool(this.spikeDetector.Settings, this.sensorSelectionPeakFinder.Settings)
               {
                  Location = System.Windows.Forms.Control.MousePosition
               };
               // The dialog is modal, so the overlay interval below is recomputed only after the
               // user has finished editing the cutout intervals.
               dlg.ShowDialog();
               this.TraceView.Traces.OverlayInterval =
                  this.SettingsSpikeDetector.PreDetectionInterval + this.SettingsSpikeDetector.PostDetectionInterval;
               break;

            case SpikeToolArrayView.enCommand.EstimateNoise:
               this.spikeDetector.StartNoiseMeasure();
               break;

            case SpikeToolArrayView.enCommand.AbsolutSpikePolarity:
               this.spikeDetector.Settings.Polarity = enSpikePolarity.Absolute;
               break;

            case SpikeToolArrayView.enCommand.NegativeSpikePolarity:
               this.spikeDetector.Settings.Polarity = enSpikePolarity.Negative;
               break;
            case SpikeToolArrayView.enCommand.PositiveSpikePolarity:
               this.spikeDetector.Settings.Polarity = enSpikePolarity.Positive;
               break;

            case SpikeToolArrayView.enCommand.DisplayOffsetCorrection:
               // Toggles the flag and mirrors it back to the toolstrip so the button state stays
               // consistent.
               this.Settings.DisplayOffsetCorrection = !this.Settings.DisplayOffsetCorrection;
               this.ArrayView.SetDisplayOffsetCorrection(this.Settings.DisplayOffsetCorrection);
               break;
            case SpikeToolArrayView.enCommand.DisplayOffsetCorrectionReset:
               if (this.Settings.DisplayOffsetCorrection)
               {
                  this.Settings.SendEvtDisplayOffsetCorrection();
               }
               break;
         }
      }

      private void OnViewEvtSpikeThreshold(SpikeToolArrayView.SpikeThresholdEventArgs obj)
      {
         this.spikeDetector.Settings.Threshold = obj.Factor;
      }
      
      /// <summary>
      /// Only records the new mode; the next UpdateTraceView switches between continuous and
      /// overlay output and rescales the axes.
      /// </summary>
      private void OnTracesEvtDisplayMode(object sender, BranelorMeaTrace.MeaTraces.DisplayModeEventArgs obj)
      {
         this.traceDisplayMode = obj.DisplayMode;
         this.traceDisplayModeSwitched = true;
      }
      #endregion General view

      #region Trace view
      private void OnTraceViewEvtControl(SpikeToolTraceView.ControlEventArgs obj)
      {
         switch (obj.Command)
         {
            case SpikeToolTraceView.enCommand.Close:
               break;
         }
      }
      #endregion Trace view

      #region Sensor array view
      /// <summary>
      /// Declared async void because it is an event handler; only the automatic selection command
      /// awaits work.
      /// </summary>
      private async void OnViewSensorArrayEvtControl(SensorArrayView.ControlEventArgs obj)
      {
         switch (obj.Command)
         {
            case SensorArrayView.enCommand.Settings:
               DlgSettingsSensorArray dlgArray = new DlgSettingsSensorArray(this.mapCreator.Settings)
               {
                  Location = System.Windows.Forms.Control.MousePosition
               };
               dlgArray.ShowDialog();

               // Re-renders the last activity map with the new map settings instead of waiting for
               // the next refresh interval; before the first refresh the dictionary is empty.
               this.mapCreator.Work(this.lastActivityPackets);
               break;
            case SensorArrayView.enCommand.SensorSelectionSettings:
               // The dialog is disposed by the using block once it closes; the chosen minimum is
               // then shown in the view.
               using (System.Windows.Forms.Form sensorSelectionDlg = new DlgSettingsSensorSelection(this.sensorSelectionPeakFinder.Settings)
               {
                  Location = System.Windows.Forms.Control.MousePosition
               })
               {
                  sensorSelectionDlg.ShowDialog();
               }
               this.ArrayView.SensorArray.SetSensorSelectionThreshold(this.sensorSelectionPeakFinder.Settings.MinimumSpikes);
               break;

            case SensorArrayView.enCommand.SensorSelectionAutomatic:
               await this.ExtractActivityPeaksAsync();
               break;
         }
      }
      #endregion Sensor array view

      #region SensorSelectionPeakFinder
      /// <summary>
      /// Changing the minimum spike count or the spatial smoothing re-runs automatic sensor
      /// selection on the current accumulated counts.
      /// </summary>
      private async void OnSensorSelectionPeakFinderSettingsEvtMinimumSpikes()
      {
         await ExtractActivityPeaksAsync();
      }

      private async void OnSensorSelectionPeakFinderSettingsEvtSpatialFilterSmoothing()
      {
         await ExtractActivityPeaksAsync();
      }
      #endregion SensorSelectionPeakFinder

      #region Sensor array display
      /// <summary>
      /// The lower bound is always pinned to 0; the cast to long truncates any fractional range.
      /// </summary>
      private void OnViewSensorArrayEvtColorMapMinMax(SensorArrayView.RangeEventArgs obj)
      {
         this.mapCreator.Settings.Min = 0;
         this.mapCreator.Settings.Max = (long)obj.Range;
      }

      /// <summary>
      /// The sensor is taken at the ROI's top-left grid position. A ROI is accepted only if its ID
      /// is new and no other ROI already holds that sensor, which keeps the mapping one-to-one.
      /// </summary>
      private void OnViewSensorArrayEvtRoiCursorAdd(MeaField.RoiCursorEventArgs obj)
      {
         int roiID = obj.ID;
         int sensorID = this.SettingsCMosMea.GetSensorInfo(obj.SensorRegion.Left, obj.SensorRegion.Top).ID;
         lock (this.selectedSensorsAccess)
         {
            if (!this.selectedSensors.Keys.Contains(roiID) && !this.selectedSensors.Values.Contains(sensorID))
            {
               this.selectedSensors.Add(roiID, sensorID);
               // AddTraces rebuilds the trace grid from the whole selection, so the new sensor
               // gets a slot in ROI ID order.
               this.AddTraces(new List<int> { roiID });
               this.UpdateInfoEventSourceChannels();
            }
         }
      }

      /// <summary>
      /// Removal is keyed by ROI ID; the trace grid and event source channels are then rebuilt from
      /// the remaining selection.
      /// </summary>
      private void OnViewSensorArrayEvtRoiCursorRemove(MeaField.RoiCursorEventArgs obj)
      {
         int roiID = obj.ID;
         int sensorID = this.SettingsCMosMea.GetSensorInfo(obj.SensorRegion.Left, obj.SensorRegion.Top).ID;

         lock (this.selectedSensorsAccess)
         {
            if (this.selectedSensors.Keys.Contains(roiID))
            {
               this.selectedSensors.Remove(roiID);
               this.RemoveTraces(new List<int> { roiID });
               this.UpdateInfoEventSourceChannels();
            }
         }
      }

      /// <summary>
      /// Only a change of the top-left cell matters; a move within the same sensor leaves the
      /// selection unchanged.
      /// </summary>
      private void OnViewSensorArrayEvtRoiCursorPos(SensorArrayView.RoiCursorPosEventArgs obj)
      {
         if ((obj.PreviousSensorRegion.Left != obj.NewSensorRegion.Left) ||
            (obj.PreviousSensorRegion.Top != obj.NewSensorRegion.Top))
         {
            int roiID = obj.ID;
            int sensorIDPre = this.SettingsCMosMea.GetSensorInfo(obj.PreviousSensorRegion.Left, obj.PreviousSensorRegion.Top).ID;
            int sensorIDNew = this.SettingsCMosMea.GetSensorInfo(obj.NewSensorRegion.Left, obj.NewSensorRegion.Top).ID;
            lock (this.selectedSensorsAccess)
            {
               if (this.selectedSensors.Keys.Contains(roiID))
               {
                  // The ROI keeps its ID but now points to the sensor under its new position, and
                  // the trace grid is rebuilt.
                  this.selectedSensors[roiID] = sensorIDNew;
                  this.AddTraces(new List<int> { sensorIDNew });
               }
            }
         }
      }
      
      /// <summary>
      /// The lock is taken once per ROI ID; the grid and source channels are rebuilt once after all
      /// removals.
      /// </summary>
      private void OnViewSensorArrayEvtRemoveRois(SettingsRois.RemoveRoisEventArgs obj)
      {
         foreach (int roiID in obj.IDs)
         {
            lock (this.selectedSensorsAccess)
            {
               if (this.selectedSensors.Keys.Contains(roiID))
               {
                  this.selectedSensors.Remove(roiID);
               }
            }
         }
         this.RemoveTraces(obj.IDs);
         this.UpdateInfoEventSourceChannels();
      }

      /// <summary>
      /// Replaces the whole selection. When two ROIs resolve to the same sensor, only the first in
      /// key order is kept.
      /// </summary>
      private void OnSensorArrayEvtSetRois(SettingsRois.SetRoisEventArgs obj)
      {
         var keys = new List<int>(obj.Settings.Keys);
         lock (this.selectedSensorsAccess)
         {
            this.selectedSensors.Clear();
            foreach (int key in keys)
            {
               int sensorID = this.SettingsCMosMea.GetSensorInfo(obj.Settings[key].SensorRegion.Left, obj.Settings[key].SensorRegion.Top).ID;

               if (!this.selectedSensors.Keys.Contains(key) && !this.selectedSensors.Values.Contains(sensorID))
               {
                  this.selectedSensors.Add(key, sensorID);
               }
            }
            // Called while holding the lock; AddTraces takes it again re-entrantly and lays out
            // the full new selection.
            this.AddTraces(new List<int> { 0 });

         }
         this.UpdateInfoEventSourceChannels();
      }


      private void OnViewSensorArrayEvtSensorSelectionThreshold(SensorArrayView.SensorSelectionThresholdEventArgs obj)
      {
         this.sensorSelectionPeakFinder.Settings.MinimumSpikes = obj.Threshold;
      }

      /// <summary>
      /// Converts the accumulated counts into a set of sensor IDs using the peak finder, then
      /// places a 1x1 ROI on each sensor's grid cell; for example, a sensor at grid (12, 7) gets
      /// Left 12, Top 7, Width 1, Height 1.
      /// </summary>
      public void ExtractActivityPeaks()
      {
         // GetAccumulatedSpikesCount supplies only sensors with at least one timestamp, so silent
         // sensors can never be selected.
         List<int> sensors = new List<int>(this.sensorSelectionPeakFinder.Process(this.GetAccumulatedSpikesCount()));

         Roi region;
         List<Roi> regions = new List<Roi>();
         foreach (int sensorID in sensors)
         {
            BranelorInstrument.InfoSite sensorInfo = this.SettingsCMosMea.GetSensorInfo(sensorID);
            region = new Roi();
            region.Top = sensorInfo.GridY;
            region.Left = sensorInfo.GridX;
            region.Width = 1;
            region.Height = 1;
            regions.Add(region);
         }
         // All automatically found ROIs are handed to the sensor array view in one call.
         this.ArrayView.SensorArray.SetRois(regions);
      }

      /// <summary>
      /// Runs the extraction on a thread-pool task so the calling handler does not block while the
      /// peak finder works.
      /// </summary>
      public async Task ExtractActivityPeaksAsync()
      {
         await Task.Run(() =>
            {
               this.ExtractActivityPeaks();
            }
         );
      }
      #endregion Sensor array display

      #region MapCreator
      /// <summary>
      /// The map is always shown undimmed; the legend and range are refreshed only when the map
      /// creator reports new colors.
      /// </summary>
      private void OnMapCreatorEvtData(MapCreator.DataEventArgs obj)
      {
            bool dimMap = false;
         this.ArrayView.SensorArray.SetMap(obj.Map, dimMap);

         if (obj.UpdateColors)
         {
            string max = obj.MapMin.ToString(); 
            string min = obj.MapMax.ToString();
            this.ArrayView.SensorArray.SetLegend(max, min, obj.Colors);
            this.ArrayView.SensorArray.SetToolStripRange(obj.MapMax);
         }
      }
      #endregion MapCreator

      #region SensorArrayView
      /// <summary>
      /// Update sensor array view
      /// </summary>
      /// <param name="from">in microsec</param>
      /// <param name="to">in microsec</param>
      /// <param name="spikes"></param>
      private void UpdateSensorArrayView(long from, long to, Dictionary<int, List<DataSpike>> spikes)
      {
         // The map buffer covers the whole sensor frame and starts at zero, so sensors not in the
         // queue table show no activity.
         Frame area = this.SettingsCMosMea.SensorFrame;
         int[] data = new int[area.Width * area.Height];

         int sensorID = 0;

         // Packet durations are summed so the map refreshes once per SensorArrayUpdateInterval
         // rather than on every packet.
         this.updateInterval += to - from;

         #region Accumulate time stamps
         // The whole accumulate-trim-map sequence runs under one lock, so
         // GetAccumulatedSpikesCount never sees a half-trimmed table.
         lock (this.accumulatedSpikeTimeStamps)
         {
            // accumulate all new timestamps; a packet in dispatch while the table was rebuilt (chip off) may hold sensors it lacks
            foreach (int id in spikes.Keys.Where(this.accumulatedSpikeTimeStamps.ContainsKey))
            {
               // Timestamps are appended in the detector's order; trimming below depends on each
               // queue being ordered oldest first.
               for (int i = 0; i < spikes[id].Count; i++)
               {
                  this.accumulatedSpikeTimeStamps[id].Enqueue(spikes[id][i].TimeStamp);
               }
            }

            // Trimming and mapping run only at refresh time; between refreshes the queues just
            // grow.
            if (this.updateInterval >= this.Settings.SensorArrayUpdateInterval)
            {
               // delete spikes outside accumulate window
               long accumulateThreshold = 0;
               // Spikes older than the window before the packet end are dropped. With a window of
               // 1,000,000 and to = 3,500,000, the cutoff is 2,500,000. When to does not exceed
               // the window, the cutoff stays 0 and nothing is dropped.
               if (to > this.Settings.AccumulateSpikeWindow)
               {
                  accumulateThreshold = to - this.Settings.AccumulateSpikeWindow;
               }
               foreach (int id in this.accumulatedSpikeTimeStamps.Keys)
               {
                  while (this.accumulatedSpikeTimeStamps[id].Count > 0)
                  {
                     // Because each queue is oldest first, the loop stops at the first timestamp
                     // inside the window; a queue with stamps 2,400,000 and 2,600,000 loses only
                     // the first at cutoff 2,500,000.
                     if (this.accumulatedSpikeTimeStamps[id].Peek() >= accumulateThreshold)
                     {
                        break;
                     }
                     this.accumulatedSpikeTimeStamps[id].Dequeue();
                  }
               }

               // transform to map
               foreach (int id in this.accumulatedSpikeTimeStamps.Keys)
               {
                  // Each sensor's count is written at its index within the sensor frame, so the
                  // map value is the number of spikes inside the window.
                  int idxData = this.SettingsCMosMea.GetFrameDataIndex(area, id);
                  data[idxData] = this.accumulatedSpikeTimeStamps[id].Count;
               }
            }
         }
         #endregion Accumulate time stamps

         // Checked again outside the lock so the map creator runs without holding the queue lock.
         if (this.updateInterval >= this.Settings.SensorArrayUpdateInterval)
         {
            // activity values input for color map
            var dataChunk = new DataChunk<Int32>(sensorID, 0, false, data);
            var dataBlock = new Dictionary<int, DataChunk<Int32>>();
            dataBlock.Add(0, dataChunk);
            var activityPacket = new RawDataPacket<Int32>(0, 0, dataBlock);

            // Only the newest activity packet is kept, under key 1, so the map settings dialog can
            // re-render it later.
            this.lastActivityPackets.Clear();
            this.lastActivityPackets.Add(1, activityPacket);

            // The map creator is given the full sensor frame as a single ROI with ID 1, which
            // matches the buffer built above.
            this.mapCreator.ChipRegion = area;
            var infoFrames = new Dictionary<int, InfoFrame>();
            InfoFrame infoFrame = new InfoFrame();
            infoFrame.ID = 1;
            infoFrame.Frame = area;
            infoFrames.Add(infoFrame.ID, infoFrame);
            this.mapCreator.SensorRois = infoFrames;
            this.mapCreator.Work(this.lastActivityPackets);

            // The interval restarts from zero after a refresh, so any overshoot is not carried
            // into the next period.
            this.updateInterval = 0;
         }
      }
      #endregion SensorArrayView

      #region SensorTraceView
      /// <summary>
      /// Rebuilds the whole trace grid from a copy of the current selection, sorted by ROI ID;
      /// nothing is done while there are no input entities.
      /// </summary>
      private void AddTraces(List<int> roiIDs)
      {
         if (this.Settings.InputStream.Entities.Count == 0)
            return;

         Dictionary<int, int> sensorIDs;
         lock (this.selectedSensorsAccess)
         {
            sensorIDs = new Dictionary<int, int>(this.selectedSensors);
         }

         List<int> roiIDSortedList = new List<int>(sensorIDs.Keys);
         roiIDSortedList.Sort();

         // The grid is roughly square: width = floor(sqrt(n)) and height = ceil(n / width). For 5
         // ROIs that gives width 2 and height 3, filled row by row, with the last slot left empty.
         int width = (int)Math.Sqrt(roiIDSortedList.Count);
         int height = (int)(Math.Ceiling((double)roiIDSortedList.Count / width));
         long tick = ((InfoBaseAnalog)this.Settings.InputStream.Entities.First()).Tick; ;

         // The last two arguments are the last column and row indices, one less than width and
         // height.
         this.TraceView.Traces.SetGridLayout(width, height, width - 1, height - 1);

         int i = 0;
         for (int y = 0; y < height; y++)
         {
            for (int x = 0; x < width; x++)
            {
               if (i < roiIDSortedList.Count)
               {
                  int roiID = roiIDSortedList[i];
                  // Traces are keyed by sensor ID and labelled with the ROI ID followed by the
                  // sensor name.
                  int traceID = sensorIDs[roiID];
                  this.TraceView.Traces.AddChannel(
                     traceID,
                     roiIDSortedList[i].ToString() + " " + this.SettingsCMosMea.GetSensorInfo(sensorIDs[roiID]).Name,
                     x,
                     y);

                  this.TraceView.Traces.SetTick(traceID, tick);
                  // Any input frame containing the sensor's grid cell supplies its conversion
                  // factor; if several do, the last one wins.
                  foreach (var infoFrame in this.Settings.InputStream.Entities)
                  {
                     BranelorInstrument.InfoSite site = this.SettingsCMosMea.GetSensorInfo(traceID);
                     if (infoFrame.Frame.Containes(site.GridX, site.GridY))
                     {
                        this.TraceView.Traces.SetConversionFactor(traceID, infoFrame.GetSensorConversionFactor(site.GridX, site.GridY));
                     }
                  }
                  i++;
               }
            }
         }
      }

      /// <summary>
      /// Lays out the remaining selection exactly as AddTraces does, after the removed ROIs have
      /// already left selectedSensors.
      /// </summary>
      private void RemoveTraces(List<int> sensorIDs)
      {
         if (this.Settings.InputStream.Entities.Count == 0)
            return;

         Dictionary<int, int> roiIDAndSensorIDs;
         lock (this.selectedSensorsAccess)
         {
            roiIDAndSensorIDs = new Dictionary<int, int>(this.selectedSensors);
         }

         List<int> roiIDSortedList = new List<int>(roiIDAndSensorIDs.Keys);
         roiIDSortedList.Sort();

         int width = (int)Math.Sqrt(roiIDSortedList.Count);
         int height = (int)(Math.Ceiling((double)roiIDSortedList.Count / width));
         long tick = ((InfoBaseAnalog)this.Settings.InputStream.Entities.First()).Tick; 

         this.TraceView.Traces.SetGridLayout(width, height, width - 1, height - 1);

         int i = 0;
         for (int y = 0; y < height; y++)
         {
            for (int x = 0; x < width; x++)
            {
               if (i < roiIDSortedList.Count)
               {
                  int roiID = roiIDSortedList[i];
                  int traceID = roiIDAndSensorIDs[roiID];
                  this.TraceView.Traces.AddChannel(
                     traceID,
                     roiIDSortedList[i].ToString() + " " + this.SettingsCMosMea.GetSensorInfo(roiIDAndSensorIDs[roiID]).Name,
                     x,
                     y);

                  this.TraceView.Traces.SetTick(traceID, tick);
                  foreach (var infoFrame in this.Settings.InputStream.Entities)
                  {
                     BranelorInstrument.InfoSite site = this.SettingsCMosMea.GetSensorInfo(traceID);
                     if (infoFrame.Frame.Containes(site.GridX, site.GridY))
                     {
                        this.TraceView.Traces.SetConversionFactor(traceID, infoFrame.GetSensorConversionFactor(site.GridX, site.GridY));
                     }
                  }
                  i++;
               }
            }
         }
      }

      /// <summary>
      /// Feeds the trace display in either continuous or overlay mode; nothing is done while no ROI
      /// is selected.
      /// </summary>
      private void UpdateTraceView(Dictionary<int, DataBlock<Int16>> packet, Dictionary<int, List<DataSpike>> spikes)
      {
         if (this.selectedSensors.Count == 0)
         {
            return;
         }

         Dictionary<int, int> sensorIDs;
         lock (this.selectedSensorsAccess)
         {
            sensorIDs = new Dictionary<int, int>(this.selectedSensors);
         }

         // Continuous mode shows each selected sensor's raw samples from the first block whose
         // region contains it, with a marker at each detected spike.
         if (this.traceDisplayMode == BranelorMeaTrace.enDisplayMode.ContinuousData)
         {
            foreach (int sensorID in sensorIDs.Values)
            {
               foreach (var dataBlock in packet.Values)
               {
                  if (dataBlock.Meta.Region.Containes(
                     this.SettingsCMosMea.GetSensorInfo(sensorID).GridX,
                     this.SettingsCMosMea.GetSensorInfo(sensorID).GridY))
                  {
                     // Grid coordinates are converted to block-local ones: a sensor at grid (130,
                     // 40) in a block whose region starts at (128, 32) is read at x = 2, y = 8.
                     int x = this.SettingsCMosMea.GetSensorInfo(sensorID).GridX - dataBlock.Meta.Region.Left;
                     int y = this.SettingsCMosMea.GetSensorInfo(sensorID).GridY - dataBlock.Meta.Region.Top;
                     // Dims[1] and Dims[2] are the block's width and height; an out-of-range
                     // position skips this sensor instead of reading past the block.
                     if ((x < 0) || (x >= dataBlock.Dims[1]) ||
                        (y < 0) || (y >= dataBlock.Dims[2]))
                     {
                        break;
                     }

                     // With display offset correction on, the samples are corrected per sensor
                     // before display, matching the corrected spikes passed in.
                     short[] values = dataBlock.Get(x, y);
                     if (this.Settings.DisplayOffsetCorrection)
                     {
                        values = this.OffsetTool.CorrectTrace(sensorID, values);
                     }

                     this.TraceView.Traces.AddContinuousData(sensorID, values, dataBlock.Meta.From);

                     // Samples for a sensor come from one block only; sensors without spikes in
                     // this packet get data but no markers.
                     if(!spikes.ContainsKey(sensorID))
                     {
                        break;
                     }
                     foreach (DataSpike spike in spikes[sensorID])
                     {
                        this.TraceView.Traces.NewMarker(sensorID, spike.TimeStamp);
                     }

                     break;
                  }
               }
            }
         }
         else if (this.traceDisplayMode == BranelorMeaTrace.enDisplayMode.OverlayData)
         {
            // Overlay mode draws only cutout waveforms; empty or missing waveforms are skipped.
            foreach (int sensorID in sensorIDs.Values)
            {
               if (spikes.ContainsKey(sensorID))
               {
                  foreach (DataSpike spike in spikes[sensorID])
                  {
                     if ((spike.Waveform != null) && (spike.Waveform.Length > 0))
                        this.TraceView.Traces.AddConvertedOverlayData(sensorID, spike.Waveform, spike.TimeStamp);
                  }
               }
               else
               {
                  // A sensor without spikes still has its overlay buffer time moved to the packet
                  // end, taken from the first block.
                  this.TraceView.Traces.SetOverlayBufferTimeStamp(sensorID, packet.First().Value.Meta.To);
               }
            }
         }

         // After a mode switch the Y axes are rescaled once and the flag is cleared, so later
         // packets keep the user's scaling.
         if (this.traceDisplayModeSwitched)
         {
            this.TraceView.Traces.YAdjustAxes();
            this.traceDisplayModeSwitched = false;
         }
      }
      #endregion SensorTraceView
#endregion View
      #endregion Methods
   }
}
