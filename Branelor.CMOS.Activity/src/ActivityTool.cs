/*
 * Runs a queued processing tool that turns incoming sensor-array frames into a per-sensor activity
 * map and per-region trace plots. Frame packets reach HandleData and go to an ActivityExtractor,
 * whose results come back through OnExtractorEvtData. There they are optionally offset-corrected,
 * stored as the latest packets and handed to a MapCreator, whose bitmap and legend reach the
 * ActivityView in OnMapCreatorEvtData. The same frames feed a TraceExtractor, whose per-region
 * results go, together with analog channel data, to one TraceView per region of interest drawn on
 * the sensor array. Region cursor events keep selectedRois, the trace extractor's regions and
 * RoiTraceViews in step, and settings events push changes to the extractor, mapper and views.
 * SettingsCMosMea has to be assigned before DoInitialize, which subscribes to its chip reset
 * event, and before any region is drawn.
 */
#region IMPORT

using Branelor.CMOS.Base;
using Branelor.CMOS.DeviceSettings;
using Branelor.CMOS.GuiTools;
using Branelor.CMOS.Tools;
using Branelor.DataStream;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;

#endregion IMPORT

namespace Branelor.CMOS.Activity
{
    /// <summary>
    /// Receives DataPacket items through the ToolQueueBase queue; HandleData overrides the base
    /// hook that gets each packet, and the asynchron flag is passed straight to the base.
    /// </summary>
    public class ActivityTool : ToolQueueBase<DataPacket>
    {
        // calculates the activity values
        private ActivityExtractor activityExtractor;
        // maps the values to their individual color
        private MapCreator mapCreator;
        // view of the sensor array with activity values and color map
        // view for one or more rois 

        //members shared with TraceTool
        public event PlotEventHandler EvtTracePlotAdded;
        /// <summary>
        /// Raised when a region cursor is removed, before its TraceView is disposed, so subscribers
        /// can detach the view while it is still usable.
        /// </summary>
        public event PlotEventHandler EvtTracePlotRemove;
        /// <summary>
        /// Carries the region ID and its TraceView to EvtTracePlotAdded and EvtTracePlotRemove
        /// subscribers; both values are fixed at construction.
        /// </summary>
        public class PlotEventArgs
        {
            public PlotEventArgs(int id, TraceView traceView)
            {
                ID = id;
                TraceView = traceView;
            }

            public int ID { get; private set; }
            public TraceView TraceView { get; private set; }
        }
        public delegate void PlotEventHandler(object sender, PlotEventArgs e);

            /// <summary>
            /// Identify this tool kind; TypeID is the value passed to the base constructor.
            /// </summary>
            public static string Type = "ActivityTool";
        public static Guid TypeID = new Guid("A5086A85-42A4-436D-9245-F5B4024FEE79");

        public SettingsActivityTool Settings { get; private set; }
        public ActivityView SensorArrayView { get; private set; }
        /// <summary>
        /// One TraceView per region of interest, keyed by the region cursor ID; adding, removing
        /// and packet handling lock on this dictionary because cursor events and HandleData may run
        /// on different threads.
        /// </summary>
        public Dictionary<int, TraceView> RoiTraceViews { get; private set; }
        /// <summary>
        /// Last bitmap produced by MapCreator; it starts as a blank 100 by 100 bitmap until the
        /// first map arrives.
        /// </summary>
        public Bitmap CurrentActivityMap { get; private set; }
        /// <summary>
        /// Chip layout used to map grid positions to sensor IDs and frames; it must be set before
        /// DoInitialize and before any region cursor event or GetSensorActivity call.
        /// </summary>
        public SettingsCMOSMea SettingsCMosMea { get; set; }

        public ActivityTool(int id, string name, bool asynchron)
            : base(id, name, TypeID, asynchron)
        {
            // Each settings event below is routed to a handler that pushes the changed values to
            // the extractor, map creator, offset tool or views.
            Settings = new SettingsActivityTool("SettingsActivityTool", Guid.NewGuid());
            Settings.EvtReset += OnSettingsEvtReset;
            Settings.EvtActivityType += OnSettingsEvtActivityType;
            Settings.EvtInputStreamFrameSet += OnSettingsEvtInputStreamFrameSet;
            Settings.EvtInputStreamFrameEntities += OnSettingsEvtInputStreamFrameEntities;
            Settings.EvtInputStreamFrameTick += OnSettingsEvtInputStreamFrameTick;
            Settings.EvtInputStreamFrameConversionFactors += OnSettingsEvtInputStreamFrameConversionFactors;
            Settings.EvtInputStreamAnalogEntities += OnSettingsEvtInputStreamAnalogEntities;
            Settings.EvtInputStreamAnalogTick += OnSettingsEvtInputStreamAnalogTick;
            Settings.EvtDisplayOffsetCorrection += OnSettingsEvtDisplayOffsetCorrection;

            // initialize map;
            CurrentActivityMap = new Bitmap(100, 100);

            activityExtractor = new ActivityExtractor();
            activityExtractor.EvtData += OnExtractorEvtData;
            // Reset assigns these same settings objects again whenever the settings are reset or
            // the activity type changes.
            activityExtractor.Settings = Settings.ActivityExtractor;

            mapCreator = new MapCreator(name + " MapCreator");
            mapCreator.EvtData += OnMapCreatorEvtData;
            mapCreator.Settings = Settings.ColorMap;
            SensorArrayView = new ActivityView();
            SensorArrayView.ToolStripActivityTypeVisible = true;
            SensorArrayView.SetSelectableActivityTypes(Settings.SelectableActivityTypes);
            SensorArrayView.EvtControl += OnViewEvtControl;
            SensorArrayView.EvtActivityThreshold += OnView_EvtActivityThreshold;
            SensorArrayView.SensorArray.EvtRoiCursorAdd += OnSensorArrayEvtRoiCursorAdd;
            SensorArrayView.SensorArray.EvtRoiCursorPos += OnSensorArrayEvtRoiCursorPos;
            SensorArrayView.SensorArray.EvtRoiCursorSize += OnSensorArrayEvtRoiCursorSize;
            SensorArrayView.SensorArray.EvtRoiCursorRemove += OnSensorArrayEvtRoiCursorRemove;
            SensorArrayView.SensorArray.EvtControl += OnViewSensorArrayEvtControl;
            SensorArrayView.SensorArray.EvtRange += OnViewSensorArrayEvtColorMapMinMax;
            // Roi traceViews
            traceExtractor = new TraceExtractor();
            RoiTraceViews = new Dictionary<int, TraceView>();
            //displayOffset correction
            OffsetTool = new OffsetCorrection();
            //reset the activity type
            Settings.ActivityType = enActivityType.MaxAmplitude;
        }

        private Progress<int> progressHandler = new Progress<int>();
        /// <summary>
        /// Splits frame blocks into per-sensor traces for each registered region; its region list
        /// is kept in step with selectedRois.
        /// </summary>
        private TraceExtractor traceExtractor;
        /// <summary>
        /// Latest activity values per frame-region ID, as delivered by the extractor after optional
        /// offset correction; MapCreator redraws from it when color settings change, and
        /// GetSensorActivity reads it.
        /// </summary>
        private Dictionary<int, RawDataPacket<int>> lastActivityPackets = new Dictionary<int, RawDataPacket<int>>();
        /// <summary>
        /// Current region rectangle for each cursor ID, kept so that sensor lists can be rebuilt
        /// when frame entities or conversion factors change.
        /// </summary>
        private Dictionary<int, Branelor.CMOS.GuiTools.Roi> selectedRois = new Dictionary<int, Branelor.CMOS.GuiTools.Roi>();

        /// <summary>
        /// Setting false disables the views and also clears the activity map and all trace data, so
        /// stale values are not shown later; setting true only enables them. HandleData ignores
        /// packets while off.
        /// </summary>
        public bool On
        {
            get { return Settings.On; }
            set
            {
                Settings.On = value;
                SensorArrayView.Enable(On);
                foreach (var key in RoiTraceViews.Keys)
                {
                    RoiTraceViews[key].Enable(On);
                }
                if (!On)
                {
                    SensorArrayView.SensorArray.ClearMap();
                    foreach (var key in RoiTraceViews.Keys)
                    {
                        RoiTraceViews[key].ClearData();
                    }
                }
            }
        }

        public OffsetCorrection OffsetTool { get; set; }

        /// <summary>
        /// Unlike On, this only enables or disables the views and leaves the stored on state and
        /// data untouched.
        /// </summary>
        public void EnableViews(bool enable)
        {
            SensorArrayView.Enable(enable);
            foreach (int key in RoiTraceViews.Keys)
            {
                RoiTraceViews[key].Enable(enable);
            }
        }

        protected override void HandleData(DataPacket packet, CancellationToken cancellationToken)
        {
            if (On)
            {
                //route the incommin data to the selected activityExtractor
                //we provide information about the frame dimension, the stream rate and the output rate of this stream
                //to the activity extractor
                if (packet.Content == DataPacket.enContent.Frames)
                {
                    // The return value is not used here; activity results arrive through the
                    // extractor's EvtData handler.
                    activityExtractor.Process(packet.FrameBlocks);

                    // tracePlot
                    //extract and send new trace data to tool trace
                    var traceResults = traceExtractor.Process<short>(packet.FrameBlocks, cancellationToken);
                    // Locked so that a region removed by a cursor event cannot be disposed while
                    // its view is being filled; results for a region whose view is already gone
                    // are skipped by the ContainsKey check.
                    lock (RoiTraceViews)
                    {
                        foreach (var roiID in traceResults.Keys)
                        {
                            var result = traceResults[roiID];
                            foreach (var sensorID in result.Data.Keys)
                            {
                                if (RoiTraceViews.ContainsKey(roiID))
                                {
                                    var dataChunk = result.Data[sensorID];
                                    // Correction is applied to each sensor chunk before plotting,
                                    // using the same OffsetTool as the activity map.
                                    if (Settings.DisplayOffsetCorrection)
                                    {
                                        dataChunk = OffsetTool.CorrectTrace(dataChunk);
                                    }
                                    RoiTraceViews[roiID].AddData(dataChunk.ID, dataChunk.TimeStamp, dataChunk.Data);
                                }
                            }
                        }
                    }
                }
                else if (packet.Content == DataPacket.enContent.AnalogChannels)
                {
                    // Every region view receives every analog channel, each as a custom-axes
                    // series starting at the packet's From position.
                    lock (RoiTraceViews)
                    {
                        foreach (int roiKey in RoiTraceViews.Keys)
                        {
                            foreach (int key in packet.AnalogChannel.Data.Keys)
                            {
                                RoiTraceViews[roiKey].AddCustomAxesData(key, packet.AnalogChannel.From, packet.AnalogChannel.Data[key].Data);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Subscribes to chip resets, disables the views until the tool is switched on, and
        /// restarts the extractor and the view's activity values.
        /// </summary>
        protected override void DoInitialize()
        {
            SettingsCMosMea.EvtResetChip += OnSettingsCMosMeaEvtResetChip;
            EnableViews(false);

            //resetting the thread
            activityExtractor.Initialize();
            //reset the Activities value matrix
            //map values are also resettet
            SensorArrayView.Reset();
        }

        protected override void DoExit()
        {
        }

        /// <summary>
        /// Discards stored activity packets, restarts the extractor and empties the map and all
        /// traces, but keeps regions, views and settings; a change of frame entities calls it so
        /// that values from the old layout are not shown.
        /// </summary>
        public override void ClearToolData()
        {
            lastActivityPackets.Clear();
            activityExtractor.Initialize();
            SensorArrayView.Clear();
            foreach (var key in RoiTraceViews.Keys)
            {
                RoiTraceViews[key].ClearData();
            }
        }

        /// <summary>
        /// Registers a new region under the cursor ID in selectedRois, the trace extractor and
        /// RoiTraceViews, announces the view through EvtTracePlotAdded, lays out its sensor grid
        /// and adds one custom series per analog stream. An ID already present makes Dictionary.Add
        /// throw before any view is created.
        /// </summary>
        private void OnSensorArrayEvtRoiCursorAdd(MeaField.RoiCursorEventArgs obj)
        {
            var roiID = obj.ID;
            var roi = obj.SensorRegion;
            selectedRois.Add(roiID, roi);
            //extractors
            var sensors = GetSensors(roi);
            traceExtractor.Settings.AddRoi(roiID, sensors);

            //add traceView
            var traceView = new TraceView(roiID);
            traceView.SetCursor(false);
            traceView.AdjustYAxesWhenStarting = true;
            lock (RoiTraceViews)
            {
                RoiTraceViews.Add(roiID, traceView);
            }
            // Raised after the view is stored, so a subscriber can already find it in
            // RoiTraceViews.
            EvtTracePlotAdded(this, new PlotEventArgs(roiID, traceView));

            //gridPlots
            SetRoiSensors(roiID, roi, sensors);

            foreach (var stream in Settings.InputStreamAnalog.Entities.GetItems().Values)
            {
                RoiTraceViews[obj.ID].AddCustomAxesSeries(stream.ID, stream.ConversionFactor);
            }
        }
        /// <summary>
        /// Unknown IDs are ignored. Subscribers are told before the view is disposed, and disposal
        /// plus removal happen under the lock so HandleData never writes to a disposed view.
        /// </summary>
        private void OnSensorArrayEvtRoiCursorRemove(MeaField.RoiCursorEventArgs obj)
        {
            var roiID = obj.ID;
            if (selectedRois.ContainsKey(roiID))
            {
                selectedRois.Remove(roiID);
                traceExtractor.Settings.RemoveRoi(roiID);
                EvtTracePlotRemove(this, new PlotEventArgs(roiID, RoiTraceViews[roiID]));
                lock (RoiTraceViews)
                {
                    RoiTraceViews[roiID].Dispose();
                    RoiTraceViews.Remove(roiID);
                }
            }
        }
        /// <summary>
        /// Resizing and moving both replace the stored rectangle and rebuild the sensor list, the
        /// extractor region and the grid; moving takes the new region from the position event.
        /// </summary>
        private void OnSensorArrayEvtRoiCursorSize(MeaField.RoiCursorEventArgs obj)
        {
            var roiID = obj.ID;
            if (selectedRois.ContainsKey(roiID))
            {
                var roi = obj.SensorRegion;
                selectedRois[roiID] = roi;
                var sensors = GetSensors(roi);
                traceExtractor.Settings.SetRoi(obj.ID, sensors);
                SetRoiSensors(roiID, roi, sensors);
            }
        }
        private void OnSensorArrayEvtRoiCursorPos(SensorArrayView.RoiCursorPosEventArgs obj)
        {
            var roiID = obj.ID;
            if (selectedRois.ContainsKey(roiID))
            {
                var roi = obj.NewSensorRegion;
                selectedRois[roiID] = roi;
                var sensors = GetSensors(roi);
                traceExtractor.Settings.SetRoi(obj.ID, sensors);
                SetRoiSensors(roiID, roi, sensors);
            }
        }

        /// <summary>
        /// Grid cells are relative to the region's top-left corner: a sensor at grid column 12 in a
        /// region whose Left is 10 goes to column 2. UpdateROI then receives the full sensor list.
        /// </summary>
        private void SetRoiSensors(int id, Branelor.CMOS.GuiTools.Roi roi, List<InfoSensor> sensors)
        {
            var roiSensorCount = sensors.Count;
            RoiTraceViews[id].SetGrid(roi.Width, roi.Height);
            for (int i = 0; i < roiSensorCount; i++)
            {
                RoiTraceViews[id].AddGridPlot(sensors[i].ID, sensors[i].GridX - roi.Left, sensors[i].GridY - roi.Top, sensors[i].Label);
            }
            RoiTraceViews[id].UpdateROI(sensors);
        }

        /// <summary>
        /// Walks the region column by column (x outer, y inner), maps each grid cell to a sensor ID
        /// and keeps it only if some input frame entity contains it. The first matching entity
        /// supplies region ID, tick and conversion factor, and the break stops a sensor from being
        /// added twice when frames overlap. Cells outside every frame are skipped, so a 2 by 3
        /// region yields at most 6 sensors.
        /// </summary>
        private List<InfoSensor> GetSensors(Branelor.CMOS.GuiTools.Roi roi)
        {
            var result = new List<InfoSensor>();
            var width = roi.Width;
            var height = roi.Height;
            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    var sensorY = roi.Top + y;
                    var sensorX = roi.Left + x;
                    var sensorID = SettingsCMosMea.GetSensorInfo(sensorX, sensorY).ID;
                    foreach (var infoFrame in Settings.InputStreamFrame.Entities)
                    {
                        if (SettingsCMosMea.Contains(infoFrame.Frame, sensorID))
                        {
                            var sensorInfo = new InfoSensor();
                            sensorInfo.ID = sensorID;
                            sensorInfo.Label = SettingsCMosMea.GetSensorInfo(sensorID).Name;
                            sensorInfo.GridX = sensorX;
                            sensorInfo.GridY = sensorY;
                            sensorInfo.X = SettingsCMosMea.GetSensorInfo(sensorID).X;
                            sensorInfo.Y = SettingsCMosMea.GetSensorInfo(sensorID).Y;
                            // The conversion factor is looked up by grid position in the matching
                            // entity, not by sensor ID.
                            sensorInfo.ConversionFactor = Settings.InputStreamFrame.Entities[infoFrame.ID].GetSensorConversionFactor(sensorX, sensorY);
                            sensorInfo.RegionID = infoFrame.ID;
                            sensorInfo.Tick = infoFrame.Tick;
                            result.Add(sensorInfo);
                            break;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Pushes the current settings to the extractor, map creator and view, then picks units:
        /// amplitude types set the signal unit to volts with exponent -9 and the color map unit to
        /// volts with exponent -6, while spike counts have no unit. Any other activity type keeps
        /// the units set before.
        /// </summary>
        private void Reset()
        {
            //set extractor values
            activityExtractor.Settings = Settings.ActivityExtractor;
            //set mapper values
            mapCreator.Settings = Settings.ColorMap;
            //set view values
            SensorArrayView.SetActivityType(Settings.ActivityExtractor.ActivityType, Settings.ActivityExtractor.ActivityThresholdFactor);
            SensorArrayView.SetActivityThreshold(Settings.ActivityExtractor.ActivityThresholdFactor);
            SensorArrayView.SetDisplayOffsetCorrection(Settings.DisplayOffsetCorrection);
            //set signal unit
            if (Settings.ActivityType == enActivityType.MaxAmplitude || Settings.ActivityType == enActivityType.MeanAmplitude)
            {
                SensorArrayView.SensorArray.SignalUnit = new Unit(enUnit.V, -9);
                SensorArrayView.SensorArray.ColorMapUnit = new Unit(enUnit.V, -6);
            }
            else if (Settings.ActivityType == enActivityType.SpikeCount)
            {
                SensorArrayView.SensorArray.SignalUnit = new Unit(enUnit.NoUnit, 0);
                SensorArrayView.SensorArray.ColorMapUnit = new Unit(enUnit.NoUnit, 0);
            }
            //set toolStrip values
            SensorArrayView.SensorArray.SetToolStripRange(Settings.ColorMap.Max);

            SensorArrayView.Enable(On);
        }

        /// <summary>
        /// Returns the latest activity value per sensor ID, reading each frame's first data block
        /// in the same x-outer, y-inner order: for a frame 4 wide and 3 high, the sensor at x = 1,
        /// y = 2 is read from index 1 * 3 + 2 = 5. The result is empty until the extractor has
        /// delivered packets.
        /// </summary>
        public Dictionary<int, int> GetSensorActivity()
        {
            var result = new Dictionary<int, int>();
            // Locked because OnExtractorEvtData replaces the stored packets when new results
            // arrive.
            lock (lastActivityPackets)
            {
                foreach (var key in lastActivityPackets.Keys)
                {
                    var frameInfo = Settings.InputStreamFrame.Entities.GetItem(key);
                    var width = frameInfo.Frame.Width;
                    var height = frameInfo.Frame.Height;
                    int count = 0;
                    for (int x = 0; x < width; x++)
                    {
                        for (int y = 0; y < height; y++)
                        {
                            var sensorID = SettingsCMosMea.GetSensorInfo(frameInfo.Frame.Left + x, frameInfo.Frame.Top + y).ID;
                            result.Add(sensorID, lastActivityPackets[key].Data[0].Data[count]);
                            count += 1;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Dispatches toolbar commands from the activity view; activity type commands only change
        /// Settings, and the extractor and view follow through Reset when EvtActivityType is
        /// raised.
        /// </summary>
        private void OnViewEvtControl(ActivityView.ControlEventArgs obj)
        {
            if (obj.Command == ActivityView.enCommand.Settings)
            {
                // The modal dialog edits Settings directly and opens at the mouse position.
                using (DlgSettingsActivityTool frm = new DlgSettingsActivityTool(Settings))
                {
                    frm.Location = System.Windows.Forms.Control.MousePosition;
                    frm.ShowDialog();
                }
            }
            else if (obj.Command == ActivityView.enCommand.UpdateStdDev)
            {
                // Restarts only the extractor's worker, not the whole extractor.
                activityExtractor.InitializeWorker();
            }
            else if (obj.Command == ActivityView.enCommand.ActivityMaxAmplitude)
            {
                Settings.ActivityType = enActivityType.MaxAmplitude;
            }
            else if (obj.Command == ActivityView.enCommand.ActivityMeanAmplitude)
            {
                Settings.ActivityType = enActivityType.MeanAmplitude;
            }
            else if (obj.Command == ActivityView.enCommand.ActivitySpikeCount)
            {
                Settings.ActivityType = enActivityType.SpikeCount;
            }
            else if (obj.Command == ActivityView.enCommand.DisplayOffsetCorrection)
            {
                // Toggles correction and mirrors the new state into the view.
                Settings.DisplayOffsetCorrection = !Settings.DisplayOffsetCorrection;
                SensorArrayView.SetDisplayOffsetCorrection(Settings.DisplayOffsetCorrection);
            }
            else if (obj.Command == ActivityView.enCommand.DisplayOffsetCorrectionReset)
            {
                //reset display Correction
                if (Settings.DisplayOffsetCorrection)
                {
                    // Only while correction is active; the settings event handled in
                    // OnSettingsEvtDisplayOffsetCorrection then flags OffsetTool for resetting.
                    Settings.SendEvtDisplayOffsetCorrection();
                }
            }

        }

        private void OnView_EvtActivityThreshold(ActivityView.ActivityThresholdEventArgs obj)
        {
            Settings.ActivityExtractor.ActivityThresholdFactor = obj.Factor;
        }

        /// <summary>
        /// After the color map dialog closes, the map is rebuilt from the last activity packets, so
        /// new color settings show without waiting for new frames.
        /// </summary>
        private void OnViewSensorArrayEvtControl(SensorArrayView.ControlEventArgs obj)
        {
            if (obj.Command == Branelor.CMOS.GuiTools.SensorArrayView.enCommand.Settings)
            {
                using (var frmSettings = new DlgSettingsSensorArray(Settings.ColorMap))
                {
                    frmSettings.Location = System.Windows.Forms.Control.MousePosition;
                    frmSettings.ShowDialog();
                }
                //update map
                mapCreator.Work(lastActivityPackets);
            }
        }

        /// <summary>
        /// Converts the range from the toolbar into color map bounds. For amplitudes the range is
        /// multiplied by 1000 and truncated to long, matching map values that are 1000 times the
        /// microvolt figure: a range of 50 gives MinMax 50000. For spike counts the range becomes
        /// Max, with Min 0. The map is then redrawn from the last packets.
        /// </summary>
        private void OnViewSensorArrayEvtColorMapMinMax(SensorArrayView.RangeEventArgs obj)
        {
            //toolStrip values are already set by view
            //set colormap values
            //color map is created in uV
            if (Settings.ActivityType == enActivityType.MaxAmplitude)
            {
                Settings.ColorMap.MinMax = (long)(obj.Range * 1000);
            }
            else if (Settings.ActivityType == enActivityType.MeanAmplitude)
            {
                Settings.ColorMap.MinMax = (long)(obj.Range * 1000);
            }
            else if (Settings.ActivityType == enActivityType.SpikeCount)
            {
                Settings.ColorMap.Min = (long)0;
                Settings.ColorMap.Max = (long)obj.Range;
            }
            mapCreator.Work(lastActivityPackets);
        }

        /// <summary>
        /// Passes the chip's sensor frame to the map creator and, as a GUI region, to the sensor
        /// array view, so both use the same dimensions.
        /// </summary>
        private void OnSettingsCMosMeaEvtResetChip(SettingsCMOSMea.ResetEventArgs obj)
        {
            //sets SensorArray view dims
            var frame = obj.Settings.SensorFrame;
            mapCreator.ChipRegion = frame;
            SensorArrayView.SensorArray.SetChipRegion(new Branelor.CMOS.GuiTools.Roi(frame.Left, frame.Top, frame.Width, frame.Height));
        }

        private void OnSettingsEvtActivityType()
        {
            Reset();
        }

        /// <summary>
        /// Only flags a reset while correction is on; turning correction off leaves the offset tool
        /// state as it is.
        /// </summary>
        private void OnSettingsEvtDisplayOffsetCorrection()
        {
            if (Settings.DisplayOffsetCorrection)
            {
                OffsetTool.Resetting = true;
            }
        }

        private void OnSettingsEvtReset()
        {
            Reset();
        }

        /// <summary>
        /// A non-empty frame entity set is passed to the extractor and map creator; an empty one
        /// leaves their previous regions in place.
        /// </summary>
        private void OnSettingsEvtInputStreamFrameSet()
        {
            if (Settings.InputStreamFrame.Entities.Count > 0)
            {
                activityExtractor.SensorRois = Settings.InputStreamFrame.Entities.GetItems();
                mapCreator.SensorRois = Settings.InputStreamFrame.Entities.GetItems();
            }
        }

        /// <summary>
        /// Unlike the plain set event, this clears all data first, also updates OffsetTool, and
        /// rebuilds every region's sensor list, because sensor membership, ticks and conversion
        /// factors depend on the frame entities.
        /// </summary>
        private void OnSettingsEvtInputStreamFrameEntities()
        {
            ClearToolData();
            if (Settings.InputStreamFrame.Entities.Count > 0)
            {
                activityExtractor.SensorRois = Settings.InputStreamFrame.Entities.GetItems();
                mapCreator.SensorRois = Settings.InputStreamFrame.Entities.GetItems();
                OffsetTool.SensorRois = Settings.InputStreamFrame.Entities.GetItems();

                foreach (var roiID in selectedRois.Keys)
                {
                    var roi = selectedRois[roiID];
                    var sensors = GetSensors(roi);
                    traceExtractor.Settings.SetRoi(roiID, sensors);
                    SetRoiSensors(roiID, roi, sensors);
                }
            }
        }

        /// <summary>
        /// Sensor lists carry conversion factors, so every region's list is rebuilt and pushed
        /// again.
        /// </summary>
        private void OnSettingsEvtInputStreamFrameConversionFactors()
        {
            foreach (var roiID in selectedRois.Keys)
            {
                var roi = selectedRois[roiID];
                var sensors = GetSensors(roi);
                traceExtractor.Settings.SetRoi(roiID, sensors);
                SetRoiSensors(roiID, roi, sensors);
            }
        }
        /// <summary>
        /// All region views take the tick of the first frame entity, which is read as
        /// InfoBaseAnalog.
        /// </summary>
        private void OnSettingsEvtInputStreamFrameTick()
        {
            if (Settings.InputStreamFrame.Entities.Count > 0)
            {
                foreach (int roiKey in RoiTraceViews.Keys)
                {
                    RoiTraceViews[roiKey].SetTicks(((Branelor.DataStream.InfoBaseAnalog)Settings.InputStreamFrame.Entities.First()).Tick);
                }
            }
        }

        /// <summary>
        /// With no analog streams, all custom series are removed; otherwise each view gets one
        /// series per stream ID with that stream's conversion factor.
        /// </summary>
        private void OnSettingsEvtInputStreamAnalogEntities()
        {
            var keys = Settings.InputStreamAnalog.Entities.GetIDs();
            if (keys.Count == 0)
            {
                foreach (int roiKey in RoiTraceViews.Keys)
                {
                    RoiTraceViews[roiKey].RemoveCustomAxesSeries();
                }
            }
            else
            {
                foreach (int roiKey in RoiTraceViews.Keys)
                {
                    foreach (int key in keys)
                    {
                        RoiTraceViews[roiKey].AddCustomAxesSeries(key, Settings.InputStreamAnalog.Entities[key].ConversionFactor);
                    }
                }
            }
        }

        private void OnSettingsEvtInputStreamAnalogTick()
        {
        }

        /// <summary>
        /// Applies offset correction before storing, so later redraws from lastActivityPackets show
        /// corrected values, then hands the same packets to the map creator.
        /// </summary>
        private void OnExtractorEvtData(ActivityExtractor.DataEventArgs obj)
        {
            //apply display offset
            var packets = obj.Packets;
            if (Settings.DisplayOffsetCorrection)
            {
                packets = OffsetTool.CorrectFrame(obj.Packets);

            }
            lock (lastActivityPackets)
            {
                lastActivityPackets = packets;
            }
            mapCreator.Work(packets);
        }

        /// <summary>
        /// Stores and shows the new bitmap; the legend is rebuilt only when the creator reports new
        /// colors.
        /// </summary>
        private void OnMapCreatorEvtData(MapCreator.DataEventArgs obj)
        {
            CurrentActivityMap = obj.Map;
            SensorArrayView.SensorArray.SetMap(obj.Map, obj.UpdateColors);
            if (obj.UpdateColors)
            {
                string minText = "";
                string maxText = "";
                if (activityExtractor.Settings.ActivityType == enActivityType.MaxAmplitude)
                {
                    // Amplitude map values are divided by 1000 to give microvolts: a MapMax of
                    // 25000 shows as 25 µV.
                    minText = (obj.MapMin / (double)(1000)).ToString() + " µV";
                    maxText = (obj.MapMax / (double)1000).ToString() + " µV";
                }
                else if (activityExtractor.Settings.ActivityType == enActivityType.MeanAmplitude)
                {
                    minText = (obj.MapMin / (double)1000).ToString() + " µV";
                    maxText = (obj.MapMax / (double)1000).ToString() + " µV";
                }
                else if (activityExtractor.Settings.ActivityType == enActivityType.SpikeCount)
                {
                    // Spike counts are shown as raw numbers.
                    minText = obj.MapMin.ToString();
                    maxText = obj.MapMax.ToString();
                }
                SensorArrayView.SensorArray.SetLegend(minText, maxText, obj.Colors);
            }
        }
    }
}
