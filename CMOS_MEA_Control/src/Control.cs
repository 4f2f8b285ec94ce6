/*
 * Builds and coordinates a sensor-chip acquisition, stimulation and recording application. The
 * Control class creates the device and every tool, subscribes to their events, and relays data
 * between them. Device data-source events fan out to the recorder, the analysis tools, the event
 * detectors, the trace views and the server tool. Stimulus definitions travel the other way, from
 * the stimulation tool to the device stimulator. The constructor, Initialize and PrepareExit must
 * run in that order, and SetStreams rewires tool inputs each time the device reports a connection.
 * HandleStateChange is the only place the coarse application State changes; it also raises
 * EvtState and notifies the server tool.
 */
using Branelor.CMOS.Activity;
using Branelor.CMOS.Base;
using Branelor.CMOS.Device;
using Branelor.CMOS.DeviceSettings;
using Branelor.CMOS.FileIO;
using Branelor.CMOS.Server;
using Branelor.CMOS.SpikeTool;
using Branelor.CMOS.StreamIO;
using Branelor.CMOS.Tools;
using Branelor.DataStream;
using Branelor.DigitalEventTool;
using Branelor.InstrumentBase;
using Branelor.StimulationTool;
using Branelor.TraceView;
using TraceView = Branelor.TraceView.TraceView;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;
using Branelor.CMOS.SensorArrayTool;
using System.Collections;


namespace CMOS_MEA_Control
{
    /// <summary>
    /// Owns every tool instance. All tool properties have private setters and are assigned only in
    /// the constructor, so once construction finishes the handlers below can use them without null
    /// checks.
    /// </summary>
    public class Control
    {
        /// <summary>
        /// Relative folder under the roaming application-data directory; ApplicationSettingsPath
        /// combines the two, and every settings, template and lab book path is built on top of that
        /// result.
        /// </summary>
        const string appSettingsLocation = @"Northwind Labs\CMOS-MEA-Control";        
        const string appSettingsFile = "ApplicationSettings.xml";
        readonly string defaultTemplateFile = "DefaultTemplate." + Branelor.CMOS.Base.FileExtensions.ContolTemplate;
        readonly string defaultLabBookFile = "DefaultLabBook.xml";
        /// <summary>
        /// Counter read by GetNextInstrumentID. Because it starts at 1, the constructor's creation
        /// order fixes the IDs: ActivityTool 1, SpikeTool 2, SensorArrayTool 3, the three event
        /// tools 4 to 6, the four trace views 7 to 10, Recorder 11 and ServerTool 12. Reordering
        /// the constructor changes these IDs.
        /// </summary>
        int instrumentID = 1;

        /// <summary>
        /// One-shot flags for the disk checks in OnSystemLoadTimerTick. Each is cleared when its
        /// message is shown and set back to true when the recorder turns on, so a recording gets
        /// one warning and one automatic stop rather than one per timer tick.
        /// </summary>
        bool notifyFreeDiskSpaceWarning = true;
        bool notifyFreeDiskSpaceStopped = true;
        /// <summary>
        /// Created in Initialize and disposed in PrepareExit, so PrepareExit before Initialize
        /// would hit a null reference here.
        /// </summary>
        System.Threading.Timer systemLoadTimer;
        PerformanceCounter cpuCounter;
        
        /// <summary>
        /// Saved on/off states of SpikeTool and ServerTool. OnDeviceEvtTaskState writes them when a
        /// device task starts and restores the tools from them when that task finishes.
        /// </summary>
        bool spikeToolActive = true;
        bool serverToolActive = true;
        /// <summary>
        /// Chip type whose stimulus-site layout was last sent to the stimulation tool. The layout
        /// is rebuilt only when a newly powered chip reports a different type.
        /// </summary>
        enChipType previousChipType;
        /// <summary>
        /// Set when a device error forces the recorder off. The Recorder Off branch of
        /// OnRecorderEvtState then stops acquisition and clears it, so acquisition stops only after
        /// the recorder has closed its file.
        /// </summary>
        bool stoppedByDeviceError;

        /// <summary>
        /// Changed only by HandleStateChange, which maps each enAppStateChange to one of these
        /// states.
        /// </summary>
        public Control.enAppState State { get; private set; }

        /// <summary>
        /// The order matters. SettingsApp must exist first because every later step reads it, and
        /// Device must exist before the tools because they share its SettingsCMosMea and their
        /// settings are handed to TemplateIO and Recorder.
        /// </summary>
        public Control()
        {
            //first of all make sure the ApplicationSettings folder in the users appdata folder exists
            if (!Directory.Exists(ApplicationSettingsPath))
                Directory.CreateDirectory(ApplicationSettingsPath);

            //read the appSettings from File, which is stored in appdata folder
            //if the file isn't there, create one using default values
            SettingsApp = new SettingsApp(ApplicationSettingsFile);
            // When the settings file is missing, the folder dialog is shown so the user chooses
            // the folders before anything uses them.
            if (File.Exists(ApplicationSettingsFile))
            {
                // The dialog appears only if the file reads successfully and at least one of the
                // three configured folders no longer exists. A failed Read does not prompt and
                // continues with whatever SettingsApp holds. Recorder is still null here, so
                // SetDefaultFolders only updates SettingsApp, and the Recorder picks the folders
                // up further down.
                if (SettingsApp.Read() && (!Directory.Exists(SettingsApp.DefaultRawDataFolder) || !Directory.Exists(SettingsApp.DefaultTemplateFolder) || !Directory.Exists(SettingsApp.DefaultStimulationFileFolder)))
                    SetDefaultFolders();
            }
            else
                SetDefaultFolders();



            #region Device
            //create Device 
            Device = new Device();
            // The device receives its serial number and chip-detection options before any event
            // subscription and before Initialize calls Device.Set.
            Device.SettingsDevice.SerialNumber = SettingsApp.DefaultCMOSMEASerialNumber;
            Device.SkipChipDetection = SettingsApp.SkipChipDetection;
            Device.EnforceChipType = SettingsApp.EnforceChipType;
            // Every device, data-source, settings and stimulator event is subscribed here, once,
            // in the constructor. Only the stream-level subscriptions in SetStreams are renewed
            // later.
            Device.EvtState += OnDeviceEvtState;
            Device.EvtTaskState += OnDeviceEvtTaskState;
            Device.EvtCMOSChip += OnDeviceEvtCMOSChip;
            Device.EvtLogMessage += OnDevice_EvtLogMessage;
            Device.DataSource.EvtState += OnDataSourceEvtState;
            Device.EvtCalibration += OnDeviceEvtCalibration;
            Device.DataSource.EvtTimeStamp += OnDataSourceEvtTimeStamp;
            Device.DataSource.EvtFrameDataBlock += OnDataSourceEvtFrameDataBlock;
            Device.DataSource.EvtDigitalInData += OnDataSourceEvtDigitalInData;
            Device.DataSource.EvtStgSidebandData += OnDataSourceEvtStgSidebandData;
            Device.DataSource.EvtStgWaveformData += OnDataSourceEvtStgWaveformData;
            Device.DataSource.EvtAnalogData += OnDataSourceEvtAnalogData;
            Device.DataSource.EvtSensorCurrentData += OnDataSourceEvtSensorCurrentData;
            Device.DataSource.EvtTemperatureData += OnDataSourceEvtTemperatureData;
            Device.DataSource.EvtAcquisitionInfoData += OnDataSourceEvtAcquisitionInfoData;
            Device.DataSource.EvtSensorOffsets += OnDataSourceEvtSensorOffsets;
            Device.DataSource.EvtWatchdog += OnDataSourceEvtWatchdog;
            Device.DataSource.Settings.EvtTick += OnDataSourceSettingsEvtTick;
            Device.DataSource.Settings.EvtConversionFactor += OnDataSourceSettingsEvtConversionFactor;
            Device.DataSource.Settings.EvtMaxChipReadoutColumns += OnDataSourceSettingsEvtMaxChipReadoutColumns;
            Device.Stimulator.EvtUnrolledStimulus += OnDeviceStimulatorEvtUnrolledStimulus;
            Device.Stimulator.EvtUnrolledMarker += OnDeviceStimulatorEvtUnrolledMarker;
            Device.Stimulator.EvtState += OnDeviceStimulatorEvtState;
            Device.Stimulator.EvtDownloadState += OnDeviceStimulatorEvtDownloadState;
            #endregion

            #region StimulationTool
            //create Stimulation Tool
            ConfigStimulationTool config = new ConfigStimulationTool();
            // The stimulation tool is limited to manual start mode, four primitive shapes, digital
            // input bits and marker ports 1 to 4, and it loads stimulus patterns from the
            // configured stimulation folder.
            config.StimulatorProtocol = enStimulatorProtocol.Step;
            config.OutputRestriction = enOutputRestriciton.PositiveRange;
            config.ElectrodeStyle = Branelor.FormsTools.SelectionGrid.enStyle.Hexagon;
            config.ToggleElectrodeSelection = true;
            config.ShowSelectionViewButtonDisplayActivityMap = true;
            config.ShowSelectionViewButtonArtefactSuppression = false;
            config.ShowDlgStimulusDefinitionStartStimulusMode = true;
            config.DownloadAndStart = true;
            config.ExternalStimulationPanelVisible = false;
            config.MeaLayoutTitlePanelVisible = false;
            config.SelectableStartModes.Clear();
            config.SelectableStartModes.Add(Branelor.StimulationTool.SettingsStimulator.enStartMode.Manual);
            config.SupportedPrimitives.Clear();
            config.SupportedPrimitives.Add(enPrimitiveType.PositivePulse);
            config.SupportedPrimitives.Add(enPrimitiveType.BiPhasicPulse);
            config.SupportedPrimitives.Add(enPrimitiveType.Sinus);
            config.SupportedPrimitives.Add(enPrimitiveType.BiPhasicRamp);
            config.SelectableDigitalInputBits = new List<int>() { 1, 2, 3, 4 };
            config.SelectableMarkerPortIDs = new List<int>() { 1, 2, 3, 4 };
            config.PathToStimulusPatternFiles = SettingsApp.DefaultStimulationFileFolder;

            // The five subscriptions below turn stimulation tool actions into calls on
            // Device.Stimulator and Device.
            StimulationTool = new StimulationTool(config);
            StimulationTool.EvtSelection += OnStimulationToolEvtSelection;
            StimulationTool.EvtCommand += OnStimulationToolEvtCommand;
            StimulationTool.EvtStimulus += OnStimulationToolEvtStimulus;
            StimulationTool.EvtDownloadStimulus += OnStimulationToolEvtDownloadStimulus;
            StimulationTool.EvtMarkerPort += OnStimulationToolEvtMarkerPort;
            #endregion

            #region Activity Tool
            //create Activity Tool
            ActivityTool = new ActivityTool(GetNextInstrumentID(), "Activity Tool", SettingsApp.ActivityTool.Asynchron);
            // Each tool's queue limit and size come from its own section of SettingsApp; the queue
            // watchdog of each is forwarded through EvtToolQueueWatchdog.
            ActivityTool.SetDataQueueLimit(SettingsApp.ActivityTool.QueueLimit, SettingsApp.ActivityTool.QueueSize);
            ActivityTool.EvtQueueWatchdog += OnToolEvtQueueWatchdog;
            ActivityTool.Settings.EvtDisplayOffsetCorrection += OnActivityToolSettingsEvtDisplayOffsetCorrection;
            // ActivityTool and its offset tool both receive Device.SettingsCMosMea; SpikeTool and
            // SensorArrayTool receive the same object below.
            ActivityTool.SettingsCMosMea = Device.SettingsCMosMea;
            ActivityTool.OffsetTool.SettingsCMosMea = Device.SettingsCMosMea;

            #endregion

            #region Spike Tool
            //create Spike Tool            
            SpikeTool = new SpikeTool(GetNextInstrumentID(), "Spike Tool", SettingsApp.SpikeTool.Asynchron);
            SpikeTool.SetDataQueueLimit(SettingsApp.SpikeTool.QueueLimit, SettingsApp.SpikeTool.QueueSize);
            // SpikeTool starts switched off. OnDeviceEvtCMOSChip enables its views on chip
            // power-on only while On is true.
            SpikeTool.On = false;
            SpikeTool.EvtSpikeData += OnSpikeToolEvtSpikeData;
            SpikeTool.EvtSpikeEvent += OnSpikeToolEvtSpikeEvent;
            SpikeTool.EvtProgress += OnSpikeToolEvtProgress;
            SpikeTool.EvtQueueWatchdog += OnToolEvtQueueWatchdog;
            SpikeTool.SettingsCMosMea = Device.SettingsCMosMea;
            SpikeTool.OffsetTool.SettingsCMosMea = Device.SettingsCMosMea;
            SpikeTool.Settings.EvtDisplayOffsetCorrection += OnSpikeToolSettingsEvtDisplayOffsetCorrection;

            #endregion

            #region SensorArray Tool
            //create ConversionFactor Tool
            SensorArrayTool = new SensorArrayTool(GetNextInstrumentID(), "SensorArray Tool", SettingsApp.ConversionFactorTool.Asynchron);
            SensorArrayTool.SetDataQueueLimit(SettingsApp.ConversionFactorTool.QueueLimit, SettingsApp.ConversionFactorTool.QueueSize);
            // These events let the sensor array tool ask the device to calibrate, change
            // acquisition regions, supply display values and reset sensors; each handler is
            // further down.
            SensorArrayTool.EvtCalibrateSensors += OnSensorArrayToolEvtCalibrateSensors;
            SensorArrayTool.EvtSetAcquisitionRois += OnSensorArrayToolEvtSetAcquisitionRois;
            SensorArrayTool.EvtNeedData += OnSensorArrayToolEvtNeedData;
            SensorArrayTool.EvtSensorReset += OnSensorArrayToolEvtSensorReset;
            SensorArrayTool.SettingsCMosMea = Device.SettingsCMosMea;

            #endregion

            #region Digital Event Detector
            //DigitalInPortEventTool
            DigitalInPortEventTool = new DigitalEventTool(GetNextInstrumentID(), "Digital Event Tool", SettingsApp.DigitalInPortEventTool.Asynchron, true);
            DigitalInPortEventTool.NotifyProgess = true;
            DigitalInPortEventTool.SetDataQueueLimit(SettingsApp.DigitalInPortEventTool.QueueLimit, SettingsApp.DigitalInPortEventTool.QueueSize);
            // Sixteen bits, matching the 16-entry BitStates lists built for the event definitions.
            DigitalInPortEventTool.SetDigitalBits(16);
            DigitalInPortEventTool.EvtDetect += OnDigitalInPortEventToolEvtDetect;
            #endregion

            #region Stimulator Event Detector
            //StgSidebandEventTool
            StgSidebandEventTool = new DigitalEventTool(GetNextInstrumentID(), "Stimulator Event Tool", SettingsApp.StgSidebandEventTool.Asynchron, false);
            // The stimulator event tool is created the same way as the digital input one but with
            // false as its last constructor argument. Its event definitions are built in
            // OnStgSidebandEventToolSettingsEvtSelectedChannels.
            StgSidebandEventTool.NotifyProgess = true;
            StgSidebandEventTool.SetDataQueueLimit(SettingsApp.StgSidebandEventTool.QueueLimit, SettingsApp.StgSidebandEventTool.QueueSize);
            StgSidebandEventTool.SetDigitalBits(16);
            StgSidebandEventTool.EvtDetect += OnStgSidebandEventToolEvtDetect;
            #endregion

            #region Acquisition Info Event Detector
            //AcquisitionInfoEventTool
            AcquisitionInfoEventTool = new DigitalEventTool(GetNextInstrumentID(), "Acquisition Event Tool", SettingsApp.StgSidebandEventTool.Asynchron, false);
            AcquisitionInfoEventTool.NotifyProgess = true;
            AcquisitionInfoEventTool.SetDataQueueLimit(SettingsApp.StgSidebandEventTool.QueueLimit, SettingsApp.StgSidebandEventTool.QueueSize);
            AcquisitionInfoEventTool.SetDigitalBits(16);
            AcquisitionInfoEventTool.EvtDetect += OnAcquisitionInfoEventToolEvtDetect;
            #endregion

            #region TraceViews
            //BathCurrentView
            BathCurrentView = new TraceView(GetNextInstrumentID(), "Bath Current", SettingsApp.BathCurrentView.Asynchron);
            // Each trace view gets its own queue settings from SettingsApp, and the three
            // single-value views use a single plot.
            BathCurrentView.SetDataQueueLimit(SettingsApp.BathCurrentView.QueueLimit, SettingsApp.BathCurrentView.QueueSize);
            BathCurrentView.AnnotationVisible = false;
            BathCurrentView.Settings.Mode = enMode.SinglePlot;

            //SensorCurrentView
            SensorCurrentView = new TraceView(GetNextInstrumentID(), "Sensor Current", SettingsApp.SensorCurrentView.Asynchron);
            SensorCurrentView.SetDataQueueLimit(SettingsApp.SensorCurrentView.QueueLimit, SettingsApp.SensorCurrentView.QueueSize);
            SensorCurrentView.AnnotationVisible = false;
            SensorCurrentView.Settings.Mode = enMode.SinglePlot;

            //TemperatureView
            TemperatureView = new TraceView(GetNextInstrumentID(), "Temperature", SettingsApp.TemperatureView.Asynchron);
            TemperatureView.SetDataQueueLimit(SettingsApp.TemperatureView.QueueLimit, SettingsApp.TemperatureView.QueueSize);
            TemperatureView.AnnotationVisible = false;
            TemperatureView.Settings.Mode = enMode.SinglePlot;

            //AnalogChannelView
            AnalogChannelView = new TraceView(GetNextInstrumentID(), "Analog", SettingsApp.AuxiliaryChannelView.Asynchron);
            AnalogChannelView.SetDataQueueLimit(SettingsApp.AuxiliaryChannelView.QueueLimit, SettingsApp.AuxiliaryChannelView.QueueSize);
            AnalogChannelView.AnnotationVisible = true;
            // Multiple plots because OnAnalogChannelViewSettingsInputStreamEvtEntities selects
            // every analog channel at once.
            AnalogChannelView.Settings.Mode = enMode.MultiplePlots;
            #endregion

            #region FileIO
            //create Recorder            
            Recorder = new Recorder(GetNextInstrumentID(), "Recorder");
            // Recording cannot be started until acquisition runs; OnDataSourceEvtState turns this
            // on at acquisition start and off at finish.
            Recorder.EnableStart(false);
            Recorder.EvtState += OnRecorderEvtState;
            Recorder.Settings.DefaultRawDataFolder = SettingsApp.DefaultRawDataFolder;
            Recorder.Settings.SettingFileExtension = Branelor.CMOS.Base.FileExtensions.RawDataSetting;
            Recorder.Settings.WriterH5FileExtension = Branelor.CMOS.Base.FileExtensions.ControlRawData;
            Recorder.Enable(true);

            //create TemplateIO
            TemplateIO = new TemplateIO();
            TemplateIO.TemplateFileExtension = Branelor.CMOS.Base.FileExtensions.ContolTemplate;
            TemplateIO.EvtState += OnTemplateIOEvtState;
            TemplateIO.Device = Device.SettingsDevice;
            TemplateIO.DeviceCMosMea = Device.SettingsCMosMea;
            TemplateIO.DeviceDataSource = Device.DataSource.Settings;
            TemplateIO.DeviceStimulator = Device.Stimulator.Settings;
            TemplateIO.DeviceCalibration = Device.Calibration.Settings;
            TemplateIO.ActivityTool = ActivityTool.Settings;
            TemplateIO.ActivityToolRois = ActivityTool.SensorArrayView.Settings;
            TemplateIO.DigitalEventDetector = DigitalInPortEventTool.Settings;
            TemplateIO.StgSidebandEventDetector = StgSidebandEventTool.Settings;
            TemplateIO.StimulationTool = StimulationTool.Settings;
            TemplateIO.SensorArrayTool = SensorArrayTool.Settings;
            TemplateIO.SpikeTool = SpikeTool.Settings;
            TemplateIO.SpikeToolSpikeDetector = SpikeTool.SettingsSpikeDetector;
            TemplateIO.SpikeToolMapCreator = SpikeTool.SettingsMapCreator;
            TemplateIO.Recorder = Recorder.Settings;

            // The same device and tool settings are handed to the recorder, together with this
            // program's title and version taken from the executing assembly.
            Recorder.SettingsIO.Environment.ProgramName = AssemblyTitle;
            Recorder.SettingsIO.Environment.ProgramVersion = AssemblyVersion;
            Recorder.SettingsIO.Device = Device.SettingsDevice;
            Recorder.SettingsIO.DeviceCMosMea = Device.SettingsCMosMea;
            Recorder.SettingsIO.DeviceDataSource = Device.DataSource.Settings;
            Recorder.SettingsIO.DeviceStimulator = Device.Stimulator.Settings;
            Recorder.SettingsIO.DeviceCalibration = Device.Calibration.Settings;
            Recorder.SettingsIO.DigitalEventDetector = DigitalInPortEventTool.Settings;
            Recorder.SettingsIO.StgSidebandEventDetector = StgSidebandEventTool.Settings;
            Recorder.SettingsIO.StimulationTool = StimulationTool.Settings;
            Recorder.SettingsIO.Recorder = Recorder.Settings;

            #endregion

            #region Server Tool
            // The server tool receives timer, digital input, stimulator, spike and
            // application-state events from the handlers below through ServerTool.Work.
            ServerTool = new ServerTool(GetNextInstrumentID(), "Server Tool", true);
            ServerTool.EvtQueueWatchdog += OnToolEvtQueueWatchdog;
            #endregion

            // The default lab book is loaded only if it was saved earlier through the lab book
            // dialog. A malformed file makes XmlReader throw out of the constructor.
            if (File.Exists(DefaultLabBookFile))
                ReadDefaultLabBook();
        }

        /// <summary>
        /// Calibration data is written to a file only when SettingsApp.SaveSensorCalibration is
        /// set; otherwise the event is ignored.
        /// </summary>
        private void OnDeviceEvtCalibration(Device.CalibrationDataBlockEventArgs obj)
        {
            if (SettingsApp.SaveSensorCalibration)
                Recorder.WriteCalibrationFile(obj.Data);
        }

        #region initialize
        /// <summary>
        /// Must run once, after construction and before PrepareExit. It creates the CPU counter
        /// before the timer because every timer tick reads the counter.
        /// </summary>
        public void Initialize()
        {
            //connect to system performance counter            
            cpuCounter = new PerformanceCounter();
            cpuCounter.CategoryName = "Processor";
            cpuCounter.CounterName = "% Processor Time";
            cpuCounter.InstanceName = "_Total";
            //start system performance timer
            systemLoadTimer = new System.Threading.Timer(new TimerCallback(OnSystemLoadTimerTick));
            // The first tick comes after 1000 ms and then every 1000 ms, on a thread-pool thread
            // rather than the UI thread.
            systemLoadTimer.Change(1000, 1000);
            //Intiliaze device            
            Device.Set(enDeviceMode.BranelorDevice, enSourceType.SensorChip);
            // The default region of interest is set before InitializeTools starts the activity
            // tool.
            ActivityTool.SensorArrayView.SensorArray.SetDefaultRoi();
            InitializeTools();
        }

        /// <summary>
        /// Analysis tools, server, recorder and sensor array tool are initialized, while the three
        /// event tools and four trace views are started. ExitTools mirrors this split with Exit and
        /// Break.
        /// </summary>
        private void InitializeTools()
        {
            ActivityTool.Initialize();
            SpikeTool.Initialize();
            ServerTool.Initialize();
            Recorder.Initialize();
            SensorArrayTool.Initialize();
            DigitalInPortEventTool.Start();
            StgSidebandEventTool.Start();
            AcquisitionInfoEventTool.Start();
            SensorCurrentView.Start();
            BathCurrentView.Start();
            TemperatureView.Start();
            AnalogChannelView.Start();
            //initialize stimulation tool
            StimulationTool.SelectionView.Enabled = true;
        }

        /// <summary>
        /// Waits for the three queue-based analysis tools one after another.
        /// OnSensorArrayToolEvtSetAcquisitionRois uses it so that no stale frame data is still
        /// being processed when the regions change.
        /// </summary>
        private async Task CancelToolDataProcessing()
        {
            await ActivityTool.CancelProcessing();
            await SpikeTool.CancelProcessing();
            await ServerTool.CancelProcessing();
        }

        /// <summary>
        /// Runs at every acquisition start. It clears the analysis tools and calls Start again on
        /// the event tools and views, which are the same Start calls InitializeTools makes.
        /// </summary>
        private void ClearToolsData()
        {
            ActivityTool.ClearToolData();
            SpikeTool.ClearToolData();
            ServerTool.ClearToolData();
            DigitalInPortEventTool.Start();
            StgSidebandEventTool.Start();
            AcquisitionInfoEventTool.Start();
            SensorCurrentView.Start();
            BathCurrentView.Start();
            TemperatureView.Start();
            AnalogChannelView.Start();
        }

        private void ExitTools()
        {
            ActivityTool.Exit();
            SpikeTool.Exit();
            ServerTool.Exit();
            Recorder.Exit();
            SensorArrayTool.Exit();
            DigitalInPortEventTool.Break();
            StgSidebandEventTool.Break();
            AcquisitionInfoEventTool.Break();
            SensorCurrentView.Break();
            BathCurrentView.Break();
            TemperatureView.Break();
            AnalogChannelView.Break();
        }

        #endregion

        #region prepare exit program

        /// <summary>
        /// Tools are stopped before the timer and CPU counter are disposed.
        /// </summary>
        public void PrepareExit()
        {
            ExitTools();
            systemLoadTimer.Dispose();
            cpuCounter.Dispose();
        }
        #endregion

        #region events hadling

        /// <summary>
        /// Called on every DeviceConnected event. It binds each tool's input to the data source's
        /// output streams and registers all recorded streams.
        /// </summary>
        private void SetStreams()
        {
            // SensorArrayTool
            SensorArrayTool.Settings.SetInputStream(Device.DataSource.Settings.OutputStreamFrame);

            // Activity Tool
            ActivityTool.Settings.SetInputStream(Device.DataSource.Settings.OutputStreamFrame);
            // The activity tool takes two inputs: the frame stream and the stimulator waveform
            // stream.
            ActivityTool.Settings.SetInputStream(Device.DataSource.Settings.OutputStreamStgWaveform);

            // Event Tools
            DigitalInPortEventTool.Settings.SetInputStream(Device.DataSource.Settings.OutputStreamDigital);
            // The fixed GUIDs defined further down keep each event tool's output stream ID the
            // same across connections and runs.
            DigitalInPortEventTool.Settings.SetOutputStreamID(DigitalInPortEventToolOutputStreamID);
            DigitalInPortEventTool.Settings.SetOutputStreamDataSubType(enEventSubType.DigitalPort);
            DigitalInPortEventTool.Settings.SelectedChannels = new List<int>() { Device.DataSource.Settings.DigitalInChannelID };

            StgSidebandEventTool.Settings.SetInputStream(Device.DataSource.Settings.OutputStreamStgSideband);
            StgSidebandEventTool.Settings.SetOutputStreamID(StgSidebandEventToolOutputStreamID);
            StgSidebandEventTool.Settings.SetOutputStreamDataSubType(enEventSubType.StgSideband);
            // Removing a handler before adding it keeps exactly one subscription even though
            // SetStreams runs on each reconnect; adding alone would make the handler run once per
            // connection so far.
            StgSidebandEventTool.Settings.EvtInputStreamEntities -= OnStgSidebandEventToolSettingsEvtInputStreamEntities;
            StgSidebandEventTool.Settings.EvtInputStreamEntities += OnStgSidebandEventToolSettingsEvtInputStreamEntities;
            StgSidebandEventTool.Settings.EvtSelectedChannels -= OnStgSidebandEventToolSettingsEvtSelectedChannels;
            StgSidebandEventTool.Settings.EvtSelectedChannels += OnStgSidebandEventToolSettingsEvtSelectedChannels;

            AcquisitionInfoEventTool.Settings.SetInputStream(Device.DataSource.Settings.OutputStreamAcquisitionInfo);            
            AcquisitionInfoEventTool.Settings.SetOutputStreamID(AcquisitionInfoEventToolOutputStreamID);
            AcquisitionInfoEventTool.Settings.SetOutputStreamDataSubType(enEventSubType.Acquisition);
            AcquisitionInfoEventTool.Settings.EvtInputStreamEntities -= OnAcquisitionInfoEventToolSettingsEvtInputStreamEntities;
            AcquisitionInfoEventTool.Settings.EvtInputStreamEntities += OnAcquisitionInfoEventToolSettingsEvtInputStreamEntities;
            AcquisitionInfoEventTool.Settings.EvtSelectedChannels -= OnAcquisitionInfoEventToolSettingsEvtSelectedChannels;
            AcquisitionInfoEventTool.Settings.EvtSelectedChannels += OnAcquisitionInfoEventToolSettingsEvtSelectedChannels;

            //Views
            BathCurrentView.Settings.SetInputStream(Device.DataSource.Settings.OutputStreamCurrent);
            // The default channel is selected both now, when the entity list is already known, and
            // in the EvtEntities handler, for when the entities appear or change later.
            BathCurrentView.Settings.InputStream.EvtEntities -= OnBathCurrentViewInputStreamEvtEntities;
            BathCurrentView.Settings.InputStream.EvtEntities += OnBathCurrentViewInputStreamEvtEntities;
            // The channel is selected only if the stream offers it; otherwise the view keeps its
            // current selection.
            if (BathCurrentView.Settings.SelectableEntities.Contains(Device.DataSource.Settings.BathCurrentChannelID))
                BathCurrentView.Settings.SelectedEntities = new List<int>() { Device.DataSource.Settings.BathCurrentChannelID };

            SensorCurrentView.Settings.SetInputStream(Device.DataSource.Settings.OutputStreamCurrent);
            SensorCurrentView.Settings.InputStream.EvtEntities -= OnSensorCurrentViewInputStreamEvtEntities;
            SensorCurrentView.Settings.InputStream.EvtEntities += OnSensorCurrentViewInputStreamEvtEntities;
            if (SensorCurrentView.Settings.SelectableEntities.Contains(Device.DataSource.Settings.SensorCurrentChannelID))
                SensorCurrentView.Settings.SelectedEntities = new List<int>() { Device.DataSource.Settings.SensorCurrentChannelID };

            TemperatureView.Settings.SetInputStream(Device.DataSource.Settings.OutputStreamTemperature);
            TemperatureView.Settings.InputStream.EvtEntities -= OnTemperatureViewInputStreamEvtEntities;
            TemperatureView.Settings.InputStream.EvtEntities += OnTemperatureViewInputStreamEvtEntities;
            if (TemperatureView.Settings.SelectableEntities.Contains(Device.DataSource.Settings.ChipTemperatureChannelID))
                TemperatureView.Settings.SelectedEntities = new List<int>() { Device.DataSource.Settings.ChipTemperatureChannelID };

            AnalogChannelView.Settings.SetInputStream(Device.DataSource.Settings.OutputStreamAnalog);
            AnalogChannelView.Settings.InputStream.EvtEntities -= OnAnalogChannelViewSettingsInputStreamEvtEntities;
            AnalogChannelView.Settings.InputStream.EvtEntities += OnAnalogChannelViewSettingsInputStreamEvtEntities;
            // Analog view defaults to showing all channels.
            AnalogChannelView.Settings.SelectedEntities = AnalogChannelView.Settings.SelectableEntities;

            // Spike Tool
            SpikeTool.Settings.SetInputStream(Device.DataSource.Settings.OutputStreamFrame);

            // Recorder
            Recorder.Settings.AddStream(Device.DataSource.Settings.OutputStreamDigital);
            // Eleven streams reach the recorder: six data-source streams, the three event tool
            // outputs and the spike tool's spike and event outputs.
            Recorder.Settings.AddStream(Device.DataSource.Settings.OutputStreamFrame);
            Recorder.Settings.AddStream(Device.DataSource.Settings.OutputStreamAnalog);
            Recorder.Settings.AddStream(Device.DataSource.Settings.OutputStreamCurrent);
            Recorder.Settings.AddStream(Device.DataSource.Settings.OutputStreamStgWaveform);
            Recorder.Settings.AddStream(Device.DataSource.Settings.OutputStreamAcquisitionInfo);
            Recorder.Settings.AddStream(DigitalInPortEventTool.Settings.OutputStreamEvent);
            Recorder.Settings.AddStream(StgSidebandEventTool.Settings.OutputStreamEvent);
            Recorder.Settings.AddStream(AcquisitionInfoEventTool.Settings.OutputStreamEvent);
            Recorder.Settings.AddStream(SpikeTool.Settings.OutputStreamSpikes);
            Recorder.Settings.AddStream(SpikeTool.Settings.OutputStreamEvents);
            // The current stream is registered like the others, but recording it is switched on or
            // off from SettingsApp.EnableCurrentRecording; SetDefaultFolders reapplies this after
            // the dialog.
            Recorder.Settings.EnableStreamRecording(Device.DataSource.Settings.OutputStreamCurrent.Stream, SettingsApp.EnableCurrentRecording);
        }

        /// <summary>
        /// Re-selects every analog channel whenever the analog stream's entities change, so newly
        /// appearing channels are shown too.
        /// </summary>
        private void OnAnalogChannelViewSettingsInputStreamEvtEntities(Branelor.DataStream.InfoStreamBase.EntitiesEventArgs obj)
        {
            //select all analog channels in the view as default
            AnalogChannelView.Settings.SelectedEntities = AnalogChannelView.Settings.SelectableEntities;
        }

        /// <summary>
        /// Runs when the temperature stream's entities change and reapplies the chip temperature
        /// channel as the default selection if it is offered.
        /// </summary>
        private void OnTemperatureViewInputStreamEvtEntities(Branelor.DataStream.InfoStreamBase.EntitiesEventArgs obj)
        {
            //select chip temperature as default
            if (TemperatureView.Settings.SelectableEntities.Contains(Device.DataSource.Settings.ChipTemperatureChannelID))
                TemperatureView.Settings.SelectedEntities = new List<int>() { Device.DataSource.Settings.ChipTemperatureChannelID };
        }

        private void OnSensorCurrentViewInputStreamEvtEntities(Branelor.DataStream.InfoStreamBase.EntitiesEventArgs obj)
        {
            //select sensor current as default
            if (SensorCurrentView.Settings.SelectableEntities.Contains(Device.DataSource.Settings.SensorCurrentChannelID))
                SensorCurrentView.Settings.SelectedEntities = new List<int>() { Device.DataSource.Settings.SensorCurrentChannelID };
        }

        private void OnBathCurrentViewInputStreamEvtEntities(Branelor.DataStream.InfoStreamBase.EntitiesEventArgs obj)
        {
            //select bath current as default
            if (BathCurrentView.Settings.SelectableEntities.Contains(Device.DataSource.Settings.BathCurrentChannelID))
                BathCurrentView.Settings.SelectedEntities = new List<int>() { Device.DataSource.Settings.BathCurrentChannelID };
        }

        /// <summary>
        /// Shows the application settings dialog modally. It is called from the constructor and is
        /// public so it can be called again later.
        /// </summary>
        public void SetDefaultFolders()
        {
            DlgSettingsApp dlg = new DlgSettingsApp(SettingsApp);
            dlg.ShowDialog();
            // The Recorder null check matters for the call from the constructor, which happens
            // before Recorder exists; there only SettingsApp changes. Later calls also push the
            // raw-data folder, extensions, current-recording flag and stimulation folder into the
            // live tools.
            if (dlg.DialogResult == DialogResult.OK && Recorder != null)
            {

                Recorder.Settings.DefaultRawDataFolder = SettingsApp.DefaultRawDataFolder;
                Recorder.Settings.SettingFileExtension = Branelor.CMOS.Base.FileExtensions.RawDataSetting;
                Recorder.Settings.WriterH5FileExtension = Branelor.CMOS.Base.FileExtensions.ControlRawData;
                Recorder.Settings.EnableStreamRecording(Device.DataSource.Settings.OutputStreamCurrent.Stream, SettingsApp.EnableCurrentRecording);
                StimulationTool.SetPathToStimulusFiles(SettingsApp.DefaultStimulationFileFolder);
            }
        }

        /// <summary>
        /// Opens the recorder's lab book in a modal dialog. Its save-as-default action writes the
        /// lab book to DefaultLabBookFile, and the constructor reads that file back on the next
        /// start.
        /// </summary>
        public void SetLabbookEntries()
        {
            DlgLabBook dlgLabBook = new DlgLabBook(Recorder.LabBook, true);
            dlgLabBook.EvtSaveDefault += OnDlgLabBookEvtSaveDefault;
            dlgLabBook.ShowDialog();
            DialogResult result = dlgLabBook.DialogResult;
        }

        private void OnDlgLabBookEvtSaveDefault()
        {
            WriteDefaultLabBook();
        }

        private void WriteDefaultLabBook()
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            // Entitize writes newlines inside text as character references, so multi-line lab book
            // entries are read back unchanged by ReadDefaultLabBook. Indentation is four spaces.
            settings.NewLineHandling = NewLineHandling.Entitize;
            settings.Indent = true;
            settings.IndentChars = "    ";
            using (XmlWriter writer = XmlWriter.Create(DefaultLabBookFile, settings))
            {
                Recorder.LabBook.Write(writer);
                writer.Flush();
                writer.Close();
            }
        }
        
        /// <summary>
        /// Default XmlReader settings; any XML error surfaces as an exception to the caller, which
        /// here is the constructor.
        /// </summary>
        private void ReadDefaultLabBook()
        {
            XmlReaderSettings settings = new XmlReaderSettings();
            using (XmlReader reader = XmlReader.Create(DefaultLabBookFile, settings))
                Recorder.LabBook.Read(reader);
        }

        /// <summary>
        /// Runs about once per second on a thread-pool thread. It sends disk and CPU figures to
        /// EvtSystemState and, during recording, enforces the free-space limits.
        /// </summary>
        private void OnSystemLoadTimerTick(object state)
        {
            long diskSpaceFree = 0;
            long diskSpaceTotal = 0;

            DriveInfo[] drives = DriveInfo.GetDrives();
            // Only the drive holding the raw-data folder is checked. For a folder D:\Data the root
            // is D:\, which equals the RootDirectory.Name of drive D. A relative folder has an
            // empty root, so no drive matches and both figures stay 0.
            string externalDrivePath = Path.GetPathRoot(Recorder.Settings.DefaultRawDataFolder);
            foreach (DriveInfo d in drives)
            {
                if (d.RootDirectory.Name == externalDrivePath)
                {
                    // Integer division by 1073741824 gives whole GiB, truncated; 4.9 GiB free
                    // counts as 4, so the 5 GiB stop triggers once less than 5 full GiB remain.
                    diskSpaceFree = d.AvailableFreeSpace / (1024 * 1024 * 1024);
                    diskSpaceTotal = d.TotalSize / (1024 * 1024 * 1024);

                    // The limits only apply while State is Recording; while acquiring or armed, no
                    // warning or stop occurs.
                    if (State == enAppState.Recording)
                    {
                        // Below 5 GiB the recorder is stopped and the stop flag is cleared before
                        // the blocking message box. Timer callbacks can overlap, and a tick
                        // arriving while the box is open then skips this branch.
                        if (notifyFreeDiskSpaceStopped && diskSpaceFree < 5)
                        {
                            Recorder.SyncRecodingOff();
                            notifyFreeDiskSpaceStopped = false;
                            LogMessage("Stopped recording because disk is full.");
                            MessageBox.Show("Free disk space is below 5GB. Recording was stopped.");
                        }
                        else if (notifyFreeDiskSpaceWarning && diskSpaceFree < 20)
                        {
                            notifyFreeDiskSpaceWarning = false;
                            MessageBox.Show("Warning! Free disk space is below 20GB");
                        }
                    }
                }
            }
            // Any exception from the counter or from event subscribers is swallowed, so a failing
            // tick never reaches the timer thread and the next tick still runs.
            try
            {
                // The processor-time percentage is truncated to a whole number, for example 37.8
                // becomes 37.
                long cpu = (long)cpuCounter.NextValue();

                if (EvtSystemState != null)
                    EvtSystemState(new SystemStateEventArgs(diskSpaceTotal, diskSpaceTotal - diskSpaceFree, cpu));
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Relays template read and write state changes to subscribers of EvtTemplateIOState.
        /// </summary>
        private void OnTemplateIOEvtState(TemplateIO.StateEventArgs obj)
        {
            if (EvtTemplateIOState != null)
                EvtTemplateIOState(obj);
        }

        /// <summary>
        /// Start and Stop are forwarded for the given stimulus IDs. NeedBackgroundImage answers
        /// with the activity tool's current map, and any other command is ignored.
        /// </summary>
        private void OnStimulationToolEvtCommand(StimulationTool.CommandEventArgs obj)
        {
            if (obj.Command == StimulationTool.enCommand.Start)
                Device.Stimulator.StartStimulus(obj.StimulusIDs);
            else if (obj.Command == StimulationTool.enCommand.Stop)
                Device.Stimulator.StopStimulus(obj.StimulusIDs);
            else if (obj.Command == StimulationTool.enCommand.NeedBackgroundImage)
                StimulationTool.SetActivityMap(ActivityTool.CurrentActivityMap);
        }

        /// <summary>
        /// The stimulus must already have been prepared by OnStimulationToolEvtStimulus; only its
        /// ID is passed here.
        /// </summary>
        private void OnStimulationToolEvtDownloadStimulus(StimulationTool.DownloadStimulusEventArgs obj)
        {
            Device.Stimulator.DownloadPreparedStimulus(obj.StimulusID);
        }

        /// <summary>
        /// Forwards the electrode selection the user made in the stimulation tool as the
        /// stimulator's stimulus sites.
        /// </summary>
        private void OnStimulationToolEvtSelection(StimulationTool.SelectionEventArgs obj)
        {
            Device.Stimulator.SetStimulusSites(obj.Selection.Selection);
        }

        /// <summary>
        /// Ties a stimulus to a digital output bit chosen from the marker ports offered in the
        /// configuration, 1 to 4.
        /// </summary>
        private void OnStimulationToolEvtMarkerPort(Branelor.StimulationTool.SettingsStimulator.MarkerPortEventArgs obj)
        {
            Device.SetStimulatorMarkerDigitalOutputBit(obj.StimulusID, obj.MarkerPortID);
        }

        /// <summary>
        /// Converts a stimulus definition into two device programs: the waveform from Stimulus, and
        /// the sideband from Blank and Marker.
        /// </summary>
        private void OnStimulationToolEvtStimulus(Branelor.StimulationTool.SettingsStimulator.StimulusEventArgs obj)
        {
            // send pulse
            if (obj.StgSignals.Stimulus.Count == 0)
            {
                Device.Stimulator.ClearStimulus(obj.StimulusID);
                return;
            }

            int[] values;
            ulong[] times;

            // BRANELOR_Pulse    
            values = new int[obj.StgSignals.Stimulus.Count];
            times = new ulong[obj.StgSignals.Stimulus.Count];
            for (int i = 0; i < obj.StgSignals.Stimulus.Count; ++i)
            {
                values[i] = obj.StgSignals.Stimulus[i].Value;
                times[i] = (ulong)obj.StgSignals.Stimulus[i].Time;
            }

            // The Loop setting of the signals is passed with the waveform only; the sideband call
            // below has no loop argument.
            Device.Stimulator.PrepareStimulus(obj.StimulusID, times, values, obj.StgSignals.Loop);

            // BRANELOR_Pulse sideband
            values = new int[obj.StgSignals.Blank.Count];
            times = new ulong[obj.StgSignals.Blank.Count];
            for (int i = 0; i < obj.StgSignals.Blank.Count; ++i)
            {
                times[i] = (ulong)obj.StgSignals.Blank[i].Time;
                // A point at time 0 keeps its raw Blank value. Later points pack three bits: bit 0
                // is always 1, bit 1 is the Blank value and bit 2 is the Marker value. For
                // example, Blank 1 with Marker 0 gives 1 + 2 = 3, and Blank 1 with Marker 1 gives
                // 7.
                if (times[i] == 0)
                    values[i] = obj.StgSignals.Blank[i].Value;
                else
                {
                    // Values other than 0 or 1 in Blank or Marker would spill into the higher bits
                    // because they are shifted without masking.
                    values[i] = 1;
                    values[i] += obj.StgSignals.Blank[i].Value << 1;
                    values[i] += obj.StgSignals.Marker[i].Value << 2;
                }
            }
            Device.Stimulator.PrepareSideband(obj.StimulusID, times, values);
        }

        private void OnDevice_EvtLogMessage(Device.LogMessageEventArgs obj)
        {
            LogMessage(obj.Message);
        }

        /// <summary>
        /// Adjusts the tools around device tasks. It sets the activity measure when a chip starts
        /// or stops, and pauses the spike and server tools while ADC offset estimation, drift
        /// monitoring or sensor calibration runs.
        /// </summary>
        private void OnDeviceEvtTaskState(Device.TaskStateEventArgs obj)
        {
            if (obj.State == Device.enTaskState.SetCurrentChip)
            {
                // A current chip uses the mean amplitude; a stopped chip uses the maximum
                // amplitude. OnSensorArrayToolEvtNeedData shows both as field potential.
                ActivityTool.Settings.ActivityType = enActivityType.MeanAmplitude;
            }
            else if (obj.State == Device.enTaskState.StopChip)
            {
                ActivityTool.Settings.ActivityType = enActivityType.MaxAmplitude;
            }
            else if (obj.State == Device.enTaskState.EstimateADCInputOffset)
            {
                // The current on/off states are saved before the tools are switched off, and the
                // matching Finished state restores them. Only one saved pair exists, so a second
                // start arriving before the first finish would save the already-cleared values.
                spikeToolActive = SpikeTool.On;
                serverToolActive = ServerTool.On;
                SpikeTool.On = false;
                ServerTool.On = false;
            }
            else if (obj.State == Device.enTaskState.FinishedEstimateADCInputOffset)
            {
                SpikeTool.On = spikeToolActive;
                ServerTool.On = serverToolActive;
            }
            else if (obj.State == Device.enTaskState.StartMonitorSensorDrift)
            {
                spikeToolActive = SpikeTool.On;
                serverToolActive = ServerTool.On;
                SpikeTool.On = false;
                ServerTool.On = false;
            }
            else if (obj.State == Device.enTaskState.FinishedMonitorSensorDrift)
            {
                SpikeTool.On = spikeToolActive;
                ServerTool.On = serverToolActive;
            }
            else if (obj.State == Device.enTaskState.StartCalibrateSensors)
            {
                spikeToolActive = SpikeTool.On;
                serverToolActive = ServerTool.On;
                SpikeTool.On = false;
                ServerTool.On = false;

                // Calibration additionally locks the sensor array, recorder and device interfaces
                // until FinishedCalibrateSensors unlocks them.
                SensorArrayTool.View.EnableToolsUI(false);
                Recorder.UserInterface.Enable(false);
                Device.UserInterface.Enable(false);
            }
            else if (obj.State == Device.enTaskState.FinishedCalibrateSensors)
            {
                SpikeTool.On = spikeToolActive;
                ServerTool.On = serverToolActive;

                SensorArrayTool.View.EnableToolsUI(true);
                Recorder.UserInterface.Enable(true);
                Device.UserInterface.Enable(true);
            }
            else if (obj.State == Device.enTaskState.StartSensorReset)
            {
                // Reflects sensor reset progress in the sensor array tool; false is sent when the
                // reset finishes.
                SensorArrayTool.SetSensorResetSate(true);
            }
            else if (obj.State == Device.enTaskState.FinishedSensorReset)
            {
                SensorArrayTool.SetSensorResetSate(false);
            }
        }
        
        /// <summary>
        /// Every device state message is logged first, whatever the state.
        /// </summary>
        private void OnDeviceEvtState(Device.StateEventArgs obj)
        {
            LogMessage(obj.Message);

            if (obj.State == Device.enState.DeviceConnected)
            {
                // Remembers the connected device's serial number in SettingsApp, so the
                // constructor's next run presets Device with it.
                if (SettingsApp.DefaultCMOSMEASerialNumber != Device.SettingsDevice.SerialNumber)
                    SettingsApp.DefaultCMOSMEASerialNumber = Device.SettingsDevice.SerialNumber;                

                // Only the stimulator IDs listed in ChipStimulatorIDs are set up, each with its
                // own range and resolution.
                foreach (int id in Device.Stimulator.Settings.ChipStimulatorIDs)
                    StimulationTool.SetStimulator(id, 10, Device.Stimulator.Settings.Stimulators[id].Range, Device.Stimulator.Settings.Stimulators[id].Resolution);

                StimulationTool.SetDataAcquisitionTick(Device.DataSource.Settings.Tick);
                StimulationTool.SetStimulatorState(StimulationTool.enState.Idle);
                StimulationTool.SelectionView.Enabled = true;
                StimulationTool.AllowUserInput(true, true, true);
                // The stimulation tool is made usable before the streams are rebound for this
                // connection.
                SetStreams();
            }

            else if (obj.State == Device.enState.DeviceDisconnected)
            {
                // On disconnect the loaded stimuli are cleared and site selection is blocked until
                // the next connection enables it again.
                StimulationTool.ClearStimulatorStimuli();
                StimulationTool.SelectionView.Enabled = false;
                StimulationTool.SetStimulatorState(StimulationTool.enState.Disconnected);
            }

            else if (obj.State == Device.enState.DeviceError)
            {
                // The message is copied into a local so the thread below can capture it.
                string overloadMessage = obj.Message;

                // If the recorder is running, it is forced off first and acquisition stops later
                // in OnRecorderEvtState, after the file is closed. Otherwise acquisition is
                // stopped at once.
                if (Recorder.State != Recorder.enState.Off)
                {
                    Recorder.ForceRecodingOff();
                    stoppedByDeviceError = true;
                }
                else
                    Device.DataSource.StopAcq();

                // The error box is shown on its own thread so this device event handler returns
                // immediately instead of blocking until the user clicks OK; DefaultDesktopOnly
                // shows it without an owner window.
                new Thread(() =>
                {
                    MessageBox.Show("Message: " + overloadMessage + "\n\n\n" +
                        "Stopped data aquisition and closed open raw data file." +
                        "\nThis error may have been caused by a too high system load or a suboptimal USB port connection." +
                        "\nPlease check your USB ports and cables and close other running applications.",
                        "Device Error", MessageBoxButtons.OK, MessageBoxIcon.Stop, MessageBoxDefaultButton.Button1,
                        MessageBoxOptions.DefaultDesktopOnly);
                }).Start();
            }
        }

        /// <summary>
        /// Reacts to chip power changes. Power-on fills the lab book, enables views, updates the
        /// stimulus layout and loads the default template. Power-off clears chip data and disables
        /// the chip-dependent views.
        /// </summary>
        private void OnDeviceEvtCMOSChip(Device.CMOSChipEventArgs e)
        {

            if (e.On == true)
            {
                // The lab book records the chip's type, name and serial number, which the
                // power-off branch resets to empty strings.
                Recorder.LabBook.MeaType = Device.SettingsCMosMea.Type.ToString();
                Recorder.LabBook.MeaName = Device.SettingsCMosMea.ChipName;
                Recorder.LabBook.MeaSN = Device.SettingsCMosMea.SerialNumber;

                ActivityTool.EnableViews(true);

                // Layout changes only when the type differs from the last powered chip, so
                // repowering the same chip type keeps the stimulation tool's layout and selection.
                if (previousChipType != e.Settings.Type)
                {
                    previousChipType = e.Settings.Type;
                    StimulationTool.SetLayout(e.Settings.StimulusSiteInfos, "", "", null, 0);
                }

                SensorArrayTool.View.EnableToolSelection(true);
                SensorArrayTool.View.EnableToolsUI(true);

                // Spike views are enabled only if the spike tool is on; power-off disables them
                // regardless.
                if (SpikeTool.On)
                {
                    SpikeTool.ArrayView.Enable(true);
                    SpikeTool.TraceView.Enable(true);
                    SpikeTool.EventUIView.Enable(true);
                }

                // The default template is applied only in the device mode that Initialize sets and
                // only if the file exists. A read error is shown in a message box instead of
                // aborting the power-on handling.
                if (Device.Mode == enDeviceMode.BranelorDevice && File.Exists(DefaultTemplateFile))
                {
                    try
                    {
                        TemplateIO.Read(DefaultTemplateFile);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Exception while reading " + DefaultTemplateFile + "\n\nMessage: " + ex.Message);
                    }
                }
                // The state change comes last, after the template has been applied; State then
                // becomes ChipBooted.
                HandleStateChange(0, enAppStateChange.ChipOn, "");
            }

            else
            {
                // Clears the chip fields written by the power-on branch.
                Recorder.LabBook.MeaType = "";
                Recorder.LabBook.MeaName = "";
                Recorder.LabBook.MeaSN = "";

                StimulationTool.ClearStimulatorStimuli();

                // Tool data and the sensor selection are discarded, so values from the previous
                // chip cannot appear for the next one.
                ActivityTool.ClearToolData();
                SpikeTool.ClearToolData();
                SensorArrayTool.ClearToolData();
                SensorArrayTool.ClearSensorSelection();
                ActivityTool.EnableViews(false);
                SensorArrayTool.View.EnableToolSelection(false);
                SensorArrayTool.View.EnableToolsUI(false);
                SpikeTool.ArrayView.Enable(false);
                SpikeTool.TraceView.Enable(false);
                SpikeTool.EventUIView.Enable(false);

                HandleStateChange(0, enAppStateChange.ChipOff, "");
            }
        }

        /// <summary>
        /// Rebuilds the device's expanded stimulus as points of (duration, value) for display;
        /// obj.Value must be at least as long as obj.Duration.
        /// </summary>
        private void OnDeviceStimulatorEvtUnrolledStimulus(Branelor.CMOS.Device.Stimulator.UnrolledEventArgs obj)
        {
            List<Branelor.StimulationTool.DataPoint> list = new List<Branelor.StimulationTool.DataPoint>();
            for (int i = 0; i < obj.Duration.Length; ++i)
                list.Add(new Branelor.StimulationTool.DataPoint((long)obj.Duration[i], obj.Value[i]));
            StimulationTool.SetUnrolledStimulus(obj.StimulusID, list);
        }

        /// <summary>
        /// Shows only the marker bit of each unrolled sideband value.
        /// </summary>
        private void OnDeviceStimulatorEvtUnrolledMarker(Branelor.CMOS.Device.Stimulator.UnrolledEventArgs obj)
        {
            List<Branelor.StimulationTool.DataPoint> list = new List<Branelor.StimulationTool.DataPoint>();
            for (int i = 0; i < obj.Duration.Length; ++i)
            {
                // Bit 2 is the marker bit packed by OnStimulationToolEvtStimulus. A value of 7
                // yields 1 and a value of 3 yields 0.
                BitArray pb = new BitArray(BitConverter.GetBytes(obj.Value[i]));
                int dividend = System.Convert.ToInt32(pb.Get(2));
                list.Add(new Branelor.StimulationTool.DataPoint((long)obj.Duration[i], dividend));
            }
            StimulationTool.SetUnrolledMarker(obj.StimulusID, list);
        }

        /// <summary>
        /// Converts the device's per-stimulator states into the stimulation tool's states, keyed by
        /// stimulator ID.
        /// </summary>
        private void OnDeviceStimulatorEvtState(Branelor.CMOS.Device.Stimulator.StateEventArgs obj)
        {
            Dictionary<int, Branelor.StimulationTool.StimulationTool.enState> list = new Dictionary<int, Branelor.StimulationTool.StimulationTool.enState>();
            foreach (int stimulatorID in obj.State.Keys)
            {                
                // Stimulators outside ChipStimulatorIDs are skipped, and any device state other
                // than Idle, Running or Disconnected is left out of the dictionary.
                if (Device.Stimulator.Settings.ChipStimulatorIDs.Contains(stimulatorID))
                {
                    if (obj.State[stimulatorID] == Branelor.CMOS.Device.Stimulator.enState.Idle)
                        list.Add(stimulatorID, Branelor.StimulationTool.StimulationTool.enState.Idle);
                    else if (obj.State[stimulatorID] == Branelor.CMOS.Device.Stimulator.enState.Running)
                        list.Add(stimulatorID, Branelor.StimulationTool.StimulationTool.enState.Running);
                    else if (obj.State[stimulatorID] == Branelor.CMOS.Device.Stimulator.enState.Disconnected)
                        list.Add(stimulatorID, Branelor.StimulationTool.StimulationTool.enState.Disconnected);
                }
            }
            StimulationTool.SetStimulatorState(list);
        }

        /// <summary>
        /// Two separate checks; download states other than Downloaded and Cleared leave the
        /// stimulation tool unchanged.
        /// </summary>
        private void OnDeviceStimulatorEvtDownloadState(Branelor.CMOS.Device.Stimulator.DownloadStateEventArgs obj)
        {
            if (obj.State == Branelor.CMOS.Device.Stimulator.enDownloadState.Downloaded)
                StimulationTool.SetDownloadState(obj.StimulatorID, true);
            if (obj.State == Branelor.CMOS.Device.Stimulator.enDownloadState.Cleared)
                StimulationTool.SetDownloadState(obj.StimulatorID, false);
        }

        /// <summary>
        /// Sends each sensor's conversion factor to the sensor array tool, keyed by sensor ID and
        /// taken from the chip frame of the reset settings.
        /// </summary>
        private void OnDataSourceSettingsEvtConversionFactor(SettingsDataSource.ResetEventArgs obj)
        {
            Dictionary<int, int> conversionfactors = new Dictionary<int, int>();
            
            Branelor.DataStream.InfoFrame s = obj.Settings.InputStreamFrame.Entities[obj.Settings.ChipFrameID];
                        
            // The loop bounds are inclusive: Left 0 and Right 63 cover 64 columns. Factors are
            // truncated to int, so 2.7 becomes 2, and Dictionary.Add throws if two positions map
            // to the same sensor ID.
            for (int x = s.ReferenceFrame.Left; x <= s.ReferenceFrame.Right; x++)
                for (int y = s.ReferenceFrame.Top; y <= s.ReferenceFrame.Bottom; y++)
                    conversionfactors.Add(Device.SettingsCMosMea.GetSensorInfo(x, y).ID, (int)s.GetSensorConversionFactor(x, y));
            SensorArrayTool.SetSensorValues(SensorArrayTool.enSensorValueType.ConversionFactor, conversionfactors);
        }

        private void OnDataSourceSettingsEvtTick(SettingsDataSource.ResetEventArgs obj)
        {
             StimulationTool.SetDataAcquisitionTick(obj.Settings.Tick);
        }

        /// <summary>
        /// The column limit is forwarded only while the chip is powered.
        /// </summary>
        private void OnDataSourceSettingsEvtMaxChipReadoutColumns(SettingsDataSource.ResetEventArgs obj)
        {
            if (Device.IsChipPowerOn)
                SensorArrayTool.SetMaxChipReadoutColumns(obj.Settings.MaxChipReadoutColumns);
        }

        /// <summary>
        /// The start time of each block synchronizes both event tools, and the recorder receives
        /// the full From and To range.
        /// </summary>
        private void OnDataSourceEvtTimeStamp(Branelor.CMOS.Device.DataSource.TimeStampEventArgs obj)
        {
            DigitalInPortEventTool.SetTimeStamp(obj.From);
            StgSidebandEventTool.SetTimeStamp(obj.From);
            Recorder.SetCurrentTime(obj.From, obj.To);
            // Every timestamp block also produces a timer event with ID 1 for the server tool.
            ServerTool.Work(new ServerPacket(new Event(Event.enSource.Timer, 1, obj.From, 0, "Timer Tick")));
        }

        /// <summary>
        /// The recorder and the activity tool each get their own DataPacket wrapper around the same
        /// frame packets; the spike tool takes the raw packets.
        /// </summary>
        private void OnDataSourceEvtFrameDataBlock(Branelor.CMOS.Device.DataSource.FrameDataBlockEventArgs obj)
        {
            Recorder.Work(new DataPacket(obj.Stream, obj.DataPackets));
            SpikeTool.Work(obj.DataPackets);
            ActivityTool.Work(new DataPacket(obj.Stream, obj.DataPackets));
        }
        
        /// <summary>
        /// Analog data is recorded first and then handed to the analog view.
        /// </summary>
        private void OnDataSourceEvtAnalogData(Branelor.CMOS.Device.DataSource.ChannelDataEventArgs<int> obj)
        {
            Recorder.Work(new DataPacket(obj.Stream, obj.DataPacket));
            Dictionary<int, Branelor.DataStream.RawDataPacket<int>> dp = new Dictionary<int, RawDataPacket<int>>();            
            // The trace views take a dictionary of packets; key 1 is the only entry here and in
            // the sensor current handler.
            dp.Add(1, obj.DataPacket);
            AnalogChannelView.Work(dp);
        }

        private void OnDataSourceEvtStgSidebandData(Branelor.CMOS.Device.DataSource.ChannelDataEventArgs<uint> obj)
        {
            StgSidebandEventTool.Work(obj.DataPacket);
        }

        private void OnDataSourceEvtStgWaveformData(Branelor.CMOS.Device.DataSource.ChannelDataEventArgs<int> obj)
        {
            Recorder.Work(new Branelor.CMOS.Base.DataPacket(obj.Stream, obj.DataPacket));
            ActivityTool.Work(new Branelor.CMOS.Base.DataPacket(obj.Stream, obj.DataPacket));
        }

        private void OnDataSourceEvtDigitalInData(Branelor.CMOS.Device.DataSource.ChannelDataEventArgs<uint> obj)
        {
            DigitalInPortEventTool.Work(obj.DataPacket);
            Recorder.Work(new DataPacket(obj.Stream, obj.DataPacket));
        }

        private void OnDataSourceEvtTemperatureData(Branelor.CMOS.Device.DataSource.ChannelDataEventArgs<int> obj)
        {
        }
        
        /// <summary>
        /// Recorded first; the same packet then goes to both current views, and each view shows
        /// only its own selected channel.
        /// </summary>
        private void OnDataSourceEvtSensorCurrentData(Branelor.CMOS.Device.DataSource.ChannelDataEventArgs<int> obj)
        {
            Recorder.Work(new DataPacket(obj.Stream, obj.DataPacket));

            Dictionary<int, Branelor.DataStream.RawDataPacket<int>> dp = new Dictionary<int, RawDataPacket<int>>();
            dp.Add(1, obj.DataPacket);
            SensorCurrentView.Work(dp);
            BathCurrentView.Work(dp);
        }

        private void OnDataSourceEvtAcquisitionInfoData(Branelor.CMOS.Device.DataSource.ChannelDataEventArgs<uint> obj)
        {
            Recorder.Work(new DataPacket(obj.Stream, obj.DataPacket));
            AcquisitionInfoEventTool.Work(obj.DataPacket);
        }

        /// <summary>
        /// Both offset tools receive the same chip frame and offsets, and each one's Resetting flag
        /// is cleared afterwards.
        /// </summary>
        private void OnDataSourceEvtSensorOffsets(Branelor.CMOS.Device.DataSource.SensorOffsetsEventArgs obj)
        {
            ActivityTool.OffsetTool.Set(obj.ChipFrame, obj.Offsets);
            ActivityTool.OffsetTool.Resetting = false;
            SpikeTool.OffsetTool.Set(obj.ChipFrame, obj.Offsets);
            SpikeTool.OffsetTool.Resetting = false;
        }

        /// <summary>
        /// Only Start and Finished are handled; other data-source states are ignored.
        /// </summary>
        private void OnDataSourceEvtState(Branelor.CMOS.Device.DataSource.StateEventArgs e)
        {
            if (e.State == Branelor.CMOS.Device.DataSource.enState.Start)
            {
                // Old tool data is cleared before State becomes Acquiering and before recording
                // may be started.
                ClearToolsData();
                HandleStateChange(0, enAppStateChange.AcquisitionStart, "");
                Recorder.EnableStart(true);

            }
            else if (e.State == Branelor.CMOS.Device.DataSource.enState.Finished)
            {
                // A running repeated sensor reset is stopped and recording start is disabled
                // before State returns to ChipBooted.
                SensorArrayTool.StopSensorResetRepeat();
                Recorder.EnableStart(false);
                HandleStateChange(e.TimeStamp, enAppStateChange.AcquisitionStop, "");
            }
        }

        /// <summary>
        /// Converts the data source's watchdog report into the same QueueWatchdogEventArgs the
        /// tools use, so subscribers see one event type.
        /// </summary>
        private void OnDataSourceEvtWatchdog(WatchdogEventArgs obj)
        {
            if (EvtToolQueueWatchdog != null)
                EvtToolQueueWatchdog(new QueueWatchdogEventArgs(obj.TimeStamp, obj.ID, obj.Name, obj.DataQueueSize));
        }

        /// <summary>
        /// Every detection is recorded, including those with EventID -1.
        /// </summary>
        private void OnDigitalInPortEventToolEvtDetect(DigitalEventTool.DetectEventArgs obj)
        {
            Recorder.Work(new DataPacket(obj.Stream, obj.DataEvent));
            // Only detections with a real event ID go to the server; the first Info entry is
            // passed along, so Info must not be empty.
            if (obj.DataEvent.EventID != -1)
                ServerTool.Work(new ServerPacket(new Event(Event.enSource.DigitalIn, obj.DataEvent.EventID, obj.DataEvent.TimeStamp, obj.DataEvent.Info[0], "Digital In")));
        }

        #region StgSidebandEventTool

        /// <summary>
        /// Rebuilds all stimulator event definitions whenever the channel selection changes. Each
        /// channel gets five consecutive IDs: with channels {1, 2}, channel 1 gets IDs 1 to 5 and
        /// channel 2 gets IDs 6 to 10.
        /// </summary>
        private void OnStgSidebandEventToolSettingsEvtSelectedChannels(Branelor.DigitalEventTool.SettingsDigitalEventTool.ResetEventArgs obj)
        {
            // define events
            int eventID = 0;
            StgSidebandEventTool.Settings.ClearEventDefinitions();
            // IDs follow the order of SelectedChannels, so reordering the selection renumbers the
            // events.
            foreach (int channelID in obj.Settings.SelectedChannels)
            {
                EventDefinition ed = new EventDefinition();

                eventID++;
                ed.EventID = eventID;
                ed.DigitalChannelID = channelID;
                ed.Label = "Stimulator " + channelID.ToString() + " Start";
                ed.CombineMode = enCombineMode.AND;
                // All 16 bits start as Ignore and exactly one bit is tested, so with AND the
                // condition depends on that bit alone.
                ed.BitStates = new List<enBitState>(Enumerable.Repeat(enBitState.Ignore, 16));
                // Bit 0 is the bit that OnStimulationToolEvtStimulus sets to 1 for every sideband
                // point after time 0; Set means Start and Unset means Stop.
                ed.BitStates[0] = enBitState.Set;
                StgSidebandEventTool.Settings.SetEventDefinition(ed);

                ed = new EventDefinition();
                eventID++;
                ed.EventID = eventID;
                ed.DigitalChannelID = channelID;
                ed.Label = "Stimulator " + channelID.ToString() + " Stop";
                ed.CombineMode = enCombineMode.AND;
                ed.BitStates = new List<enBitState>(Enumerable.Repeat(enBitState.Ignore, 16));
                ed.BitStates[0] = enBitState.Unset;
                StgSidebandEventTool.Settings.SetEventDefinition(ed);

                ed = new EventDefinition();
                eventID++;
                ed.EventID = eventID;
                ed.DigitalChannelID = channelID;
                ed.Label = "Stimulator " + channelID.ToString() + " Stimulus On";
                ed.CombineMode = enCombineMode.AND;
                ed.BitStates = new List<enBitState>(Enumerable.Repeat(enBitState.Ignore, 16));
                // Bit 1 is the position of the packed Blank value.
                ed.BitStates[1] = enBitState.Set;
                StgSidebandEventTool.Settings.SetEventDefinition(ed);

                ed = new EventDefinition();
                eventID++;
                ed.EventID = eventID;
                ed.DigitalChannelID = channelID;
                ed.Label = "Stimulator " + channelID.ToString() + " Stimulus Off";
                ed.CombineMode = enCombineMode.AND;
                ed.BitStates = new List<enBitState>(Enumerable.Repeat(enBitState.Ignore, 16));
                ed.BitStates[1] = enBitState.Unset;
                StgSidebandEventTool.Settings.SetEventDefinition(ed);

                ed = new EventDefinition();
                eventID++;
                ed.EventID = eventID;
                ed.DigitalChannelID = channelID;
                ed.Label = "Stimulator " + channelID.ToString() + " Marker";
                ed.CombineMode = enCombineMode.AND;
                ed.BitStates = new List<enBitState>(Enumerable.Repeat(enBitState.Ignore, 16));
                // Bit 2 is the packed Marker bit; no unset counterpart is defined for it.
                ed.BitStates[2] = enBitState.Set;
                StgSidebandEventTool.Settings.SetEventDefinition(ed);
            }
        }

        /// <summary>
        /// Selects every available channel whenever the stimulator stream's entities change; the
        /// selection change then rebuilds the definitions above.
        /// </summary>
        private void OnStgSidebandEventToolSettingsEvtInputStreamEntities(Branelor.DigitalEventTool.SettingsDigitalEventTool.ResetEventArgs obj)
        {
            StgSidebandEventTool.Settings.SelectedChannels = StgSidebandEventTool.Settings.SelectableChannels;
        }

        /// <summary>
        /// Records every detection, then routes it by the label of its definition.
        /// </summary>
        private void OnStgSidebandEventToolEvtDetect(Branelor.DigitalEventTool.DigitalEventTool.DetectEventArgs obj)
        {
            Recorder.Work(new DataPacket(obj.Stream, obj.DataEvent));
            // Detections with ID -1 have no definition, so they are recorded but not looked up.
            if (obj.DataEvent.EventID == -1)
                return;

            // Routing relies on the label text. Start and Stop are logged with their timestamp,
            // and Start, Stop and Marker go to the server. Stimulus On and Stimulus Off contain
            // none of these words, so they are only recorded; renaming labels changes this
            // routing.
            string label = StgSidebandEventTool.Settings.GetEventDefinition(obj.DataEvent.EventID).Label;
            if (label.Contains("Start") || label.Contains("Stop"))
                LogMessage(label + " timestamp = " + obj.DataEvent.TimeStamp.ToString());

            if (label.Contains("Start") || label.Contains("Stop") || label.Contains("Marker"))
                ServerTool.Work(new ServerPacket(new Event(Event.enSource.Stimulator, obj.DataEvent.EventID, obj.DataEvent.TimeStamp, obj.DataEvent.Info[0], label)));
        }

        #endregion StgSidebandEventTool

        #region AcquisitionInfoEventTool

        /// <summary>
        /// Same scheme as the stimulator events, but with two IDs per channel, bit 0 set for reset
        /// on and unset for reset off: channels {1, 2} get IDs 1 to 2 and 3 to 4.
        /// </summary>
        private void OnAcquisitionInfoEventToolSettingsEvtSelectedChannels(Branelor.DigitalEventTool.SettingsDigitalEventTool.ResetEventArgs obj)
        {
            // define events
            int eventID = 0;
            AcquisitionInfoEventTool.Settings.ClearEventDefinitions();
            foreach (int channelID in obj.Settings.SelectedChannels)
            {
                EventDefinition ed = new EventDefinition();

                eventID++;
                ed.EventID = eventID;
                ed.DigitalChannelID = channelID;
                ed.Label = "SensorReset On";
                ed.CombineMode = enCombineMode.AND;
                ed.BitStates = new List<enBitState>(Enumerable.Repeat(enBitState.Ignore, 16));
                ed.BitStates[0] = enBitState.Set;
                AcquisitionInfoEventTool.Settings.SetEventDefinition(ed);

                ed = new EventDefinition();
                eventID++;
                ed.EventID = eventID;
                ed.DigitalChannelID = channelID;
                ed.Label = "SensorReset Off";
                ed.CombineMode = enCombineMode.AND;
                ed.BitStates = new List<enBitState>(Enumerable.Repeat(enBitState.Ignore, 16));
                ed.BitStates[0] = enBitState.Unset;
                AcquisitionInfoEventTool.Settings.SetEventDefinition(ed);
            }
        }

        /// <summary>
        /// Selects every available acquisition info channel when its entities change, which
        /// triggers the definition rebuild above.
        /// </summary>
        private void OnAcquisitionInfoEventToolSettingsEvtInputStreamEntities(Branelor.DigitalEventTool.SettingsDigitalEventTool.ResetEventArgs obj)
        {
            AcquisitionInfoEventTool.Settings.SelectedChannels = AcquisitionInfoEventTool.Settings.SelectableChannels;
        }

        /// <summary>
        /// Acquisition info detections are only recorded and never sent to the server.
        /// </summary>
        private void OnAcquisitionInfoEventToolEvtDetect(Branelor.DigitalEventTool.DigitalEventTool.DetectEventArgs obj)
        {
            Recorder.Work(new DataPacket(obj.Stream, obj.DataEvent));
        }
        #endregion AcquisitionInfoEventTool

        /// <summary>
        /// Answers a sensor array tool request with values from the named source; sources not
        /// listed here get no reply.
        /// </summary>
        private void OnSensorArrayToolEvtNeedData(SensorArrayTool.NeedDataEventArgs obj)
        {
            if (obj.Source == SensorArrayTool.enSensorDataSource.SpikeTool)
            {
                Dictionary<int, int> sensors = SpikeTool.GetAccumulatedSpikesCount();
                SensorArrayTool.SetSensorValues(SensorArrayTool.enSensorValueType.SpikeCount, sensors);
            }
            else if (obj.Source == SensorArrayTool.enSensorDataSource.ActivityTool)
            {
                // Mean and maximum amplitude are both sent as field potential and spike count as
                // spike count; any other activity type sends nothing.
                if (ActivityTool.Settings.ActivityType == enActivityType.MaxAmplitude || ActivityTool.Settings.ActivityType == enActivityType.MeanAmplitude)
                    SensorArrayTool.SetSensorValues(SensorArrayTool.enSensorValueType.FieldPotential, ActivityTool.GetSensorActivity());

                if (ActivityTool.Settings.ActivityType == enActivityType.SpikeCount)
                    SensorArrayTool.SetSensorValues(SensorArrayTool.enSensorValueType.SpikeCount, ActivityTool.GetSensorActivity());
            }
            else if (obj.Source == SensorArrayTool.enSensorDataSource.Calibration)
            {
                Dictionary<int, int> conversionfactors = new Dictionary<int, int>();

                // Same per-sensor conversion factor map as
                // OnDataSourceSettingsEvtConversionFactor, read from the data source's current
                // settings instead of the event arguments.
                Branelor.DataStream.InfoFrame s = Device.DataSource.Settings.InputStreamFrame.Entities[Device.DataSource.Settings.ChipFrameID];

                for (int x = s.ReferenceFrame.Left; x <= s.ReferenceFrame.Right; x++)
                    for (int y = s.ReferenceFrame.Top; y <= s.ReferenceFrame.Bottom; y++)
                        conversionfactors.Add(Device.SettingsCMosMea.GetSensorInfo(x, y).ID, (int)s.GetSensorConversionFactor(x, y));
                SensorArrayTool.SetSensorValues(SensorArrayTool.enSensorValueType.ConversionFactor, conversionfactors);
            }
        }

        private void OnSensorArrayToolEvtCalibrateSensors(SensorArrayTool.CalibrateSensorsEventArgs obj)
        {
            Device.CalibrateSensors();
        }
        /// <summary>
        /// Async void event handler: it stops acquisition if needed, applies the new regions, then
        /// restarts acquisition.
        /// </summary>
        private async void OnSensorArrayToolEvtSetAcquisitionRois(SensorArrayTool.SetAquisitionRoisEventArgs obj)
        {
            // The state is captured first because stopping acquisition can move State to
            // ChipBooted through the Finished event before the restart check.
            enAppState previousAppState = State;
            if (State == enAppState.Acquiering)
            {
                // Acquisition stops and tool processing is cancelled before the regions change, so
                // frames shaped for the old regions are not processed after the change.
                Device.DataSource.StopAcq();
                await CancelToolDataProcessing();
            }

            Dictionary<int, Branelor.DataStream.Frame> rois = new Dictionary<int, Frame>();
            foreach (int id in obj.Rois.Keys)
                rois.Add(id, new Branelor.DataStream.Frame(obj.Rois[id].Left, obj.Rois[id].Top, obj.Rois[id].Right, obj.Rois[id].Bottom));

            // Each region is converted to a Frame of Left, Top, Right, Bottom under its original
            // ID.
            Device.DataSource.Settings.SelectRois(rois);

            // Restarts only if acquisition was running at entry; otherwise only the regions
            // change.
            if (previousAppState == enAppState.Acquiering)
                Device.DataSource.StartAcq();
        }

        /// <summary>
        /// Maps the three reset commands to a single reset, a repeated reset with an interval, or
        /// stopping the repetition; other commands are ignored.
        /// </summary>
        private void OnSensorArrayToolEvtSensorReset(SensorArrayTool.SensorResetEventArgs obj)
        {
            if (obj.Command == SensorArrayTool.SensorResetEventArgs.enCommand.SingleReset)
                Device.ResetSensors(obj.ResetDuration, obj.FilterOff);
            else if (obj.Command == SensorArrayTool.SensorResetEventArgs.enCommand.RepeatResetStart)
                Device.ResetSensorsStart(obj.ResetDuration, obj.RepeatInterval, obj.FilterOff);
            else if (obj.Command == SensorArrayTool.SensorResetEventArgs.enCommand.RepeatResetStop)
                Device.ResetSensorsStop();
        }

        /// <summary>
        /// Offsets are requested only when the correction was switched on; switching it off
        /// requests nothing.
        /// </summary>
        private void OnActivityToolSettingsEvtDisplayOffsetCorrection()
        {
            if (ActivityTool.Settings.DisplayOffsetCorrection)
                Device.DataSource.UpdateSensorOffsets();
        }

        /// <summary>
        /// Locks or unlocks the user interface as the recorder changes state and moves State
        /// accordingly.
        /// </summary>
        private void OnRecorderEvtState(Recorder.StateEventArgs obj)
        {
            if (obj.State == Recorder.enState.Off)
            {
                // Finishes a device-error shutdown: the recorder is already off, so acquisition is
                // stopped now and the flag cleared.
                if (stoppedByDeviceError)
                {
                    stoppedByDeviceError = false;
                    Device.DataSource.StopAcq();
                }

                // Sensor array tools are re-enabled only with a powered chip, and the digital
                // input view only if the digital stream has entities.
                Device.EnableUI(true);
                SensorArrayTool.View.EnableToolsUI(Device.IsChipPowerOn);
                DigitalInPortEventTool.View.Enable(Device.DataSource.Settings.OutputStreamDigital.Entities.Count > 0);
                StimulationTool.AllowUserInput(true, true, true);
                Device.Filter.EnableFilterDialog(true);
                HandleStateChange(obj.TimeStamp, enAppStateChange.RecorderOff, "");
                LogMessage("Recorder Off");
            }

            else if (obj.State == Recorder.enState.TimerArmed || obj.State == Recorder.enState.EventArmed)
            {
                Device.EnableUI(false);
                SensorArrayTool.View.EnableToolsUI(false);
                DigitalInPortEventTool.View.Enable(false);
                // While recording or armed, the first permission passed to the stimulation tool is
                // false and the other two stay true.
                StimulationTool.AllowUserInput(false, true, true);
                Device.Filter.EnableFilterDialog(false);
                HandleStateChange(obj.TimeStamp, enAppStateChange.RecorderArmed, "");
                LogMessage("Recorder Armed");
            }

            else if (obj.State == Recorder.enState.On)
            {
                // A new recording re-arms both disk space messages checked in
                // OnSystemLoadTimerTick.
                notifyFreeDiskSpaceStopped = true;
                notifyFreeDiskSpaceWarning = true;
                Device.EnableUI(false);
                SensorArrayTool.View.EnableToolsUI(false);
                DigitalInPortEventTool.View.Enable(false);
                StimulationTool.AllowUserInput(false, true, true);
                Device.Filter.EnableFilterDialog(false);
                HandleStateChange(obj.TimeStamp, enAppStateChange.RecorderOn, "");
                LogMessage("Recorder On");
            }
        }

        private void OnRecorderEvtQueueWatchdog(QueueWatchdogEventArgs obj)
        {
            if (EvtToolQueueWatchdog != null)
                EvtToolQueueWatchdog(obj);
        }

        /// <summary>
        /// Detected spikes are sent to the server tool and recorded on the spike packet's own
        /// stream.
        /// </summary>
        private void OnSpikeToolEvtSpikeData(SpikeTool.SpikeDataEventArgs obj)
        {
            ServerTool.Work(new ServerPacket(obj.DataPacket));
            Recorder.Work(new DataPacket(obj.DataPacket.Stream, obj.DataPacket));
        }

        private void OnSpikeToolEvtSpikeEvent(SpikeTool.SpikeEventDataEventArgs obj)
        {
            Recorder.Work(new DataPacket(obj.Stream, obj.Event));
        }

        private void OnSpikeToolEvtProgress(Branelor.CMOS.Base.ProgressEventArgs obj)
        {
        }

        private void OnSpikeToolSettingsEvtDisplayOffsetCorrection()
        {
            if (SpikeTool.Settings.DisplayOffsetCorrection)
                Device.DataSource.UpdateSensorOffsets();
        }

        #endregion

        #region props
        /// <summary>
        /// Uses the assembly's title attribute, or the executable's file name without extension
        /// when the attribute is missing or empty.
        /// </summary>
        public string AssemblyTitle
        {
            get
            {
                var attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyTitleAttribute), false);
                if (attributes.Length > 0)
                {
                    var titleAttribute = (AssemblyTitleAttribute)attributes[0];
                    if (titleAttribute.Title != "")
                    {
                        return titleAttribute.Title;
                    }
                }
                // CodeBase is a file URI, and the file name part of it is taken as the title.
                return System.IO.Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().CodeBase);
            }
        }

        public string AssemblyVersion
        {
            get
            {
                // Version of the executing assembly as Major.Minor.Build.Revision; the constructor
                // gives it to the recorder with the title.
                return Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }
        }

        /// <summary>
        /// These attribute properties return an empty string when the attribute is absent.
        /// </summary>
        public string AssemblyDescription
        {
            get
            {
                object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyDescriptionAttribute), false);
                if (attributes.Length == 0)
                {
                    return "";
                }
                return ((AssemblyDescriptionAttribute)attributes[0]).Description;
            }
        }

        public string AssemblyProduct
        {
            get
            {
                object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyProductAttribute), false);
                if (attributes.Length == 0)
                {
                    return "";
                }
                return ((AssemblyProductAttribute)attributes[0]).Product;
            }
        }

        public string AssemblyCopyright
        {
            get
            {
                object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
                if (attributes.Length == 0)
                {
                    return "";
                }
                return ((AssemblyCopyrightAttribute)attributes[0]).Copyright;
            }
        }

        public string AssemblyCompany
        {
            get
            {
                object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCompanyAttribute), false);
                if (attributes.Length == 0)
                {
                    return "";
                }
                return ((AssemblyCompanyAttribute)attributes[0]).Company;
            }
        }
        /// <summary>
        /// Public so the user interface can host each tool's views; the setters are private and
        /// assigned only in the constructor.
        /// </summary>
        public Device Device { get; private set; }
        public ActivityTool ActivityTool { get; private set; }
        public SensorArrayTool SensorArrayTool { get; private set; }
        public StimulationTool StimulationTool { get; private set; }
        public Recorder Recorder { get; private set; }
        public DigitalEventTool DigitalInPortEventTool { get; private set; }
        public DigitalEventTool StgSidebandEventTool { get; private set; }
        public DigitalEventTool AcquisitionInfoEventTool { get; private set; }
        public TraceView SensorCurrentView { get; private set; }
        public TraceView BathCurrentView { get; private set; }
        public TraceView AnalogChannelView { get; private set; }
        public TraceView TemperatureView { get; private set; }
        public ServerTool ServerTool { get; private set; }
        public SpikeTool SpikeTool { get; private set; }
        /// <summary>
        /// Fixed IDs for the three event tool output streams, applied in SetStreams, so the streams
        /// keep the same identity across connections and runs.
        /// </summary>
        public static Guid DigitalInPortEventToolOutputStreamID = new Guid("4E7215BE-A6A5-468C-937E-07D8DFE9A636");
        public static Guid StgSidebandEventToolOutputStreamID = new Guid("1D9A780C-23A0-4509-91FD-549FC399AA61");
        public static Guid AcquisitionInfoEventToolOutputStreamID = new Guid("BCCDD842-2618-4309-AC2A-9B2ED1DFF672");

        /// <summary>
        /// Roaming application-data folder plus the relative settings folder. The template, lab
        /// book and settings file paths below are all combined from it.
        /// </summary>
        public string ApplicationSettingsPath { get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), appSettingsLocation); } }
        public string DefaultTemplateFile { get { return Path.Combine(ApplicationSettingsPath, defaultTemplateFile); } }
        public string DefaultLabBookFile { get { return Path.Combine(ApplicationSettingsPath, defaultLabBookFile); } }
        public string ApplicationSettingsFile { get { return Path.Combine(ApplicationSettingsPath, appSettingsFile); } }

        public TemplateIO TemplateIO { get; private set; }
        public SettingsApp SettingsApp { get; private set; }
        #endregion

        #region Event definitions

        public event Action<SystemStateEventArgs> EvtSystemState;
        /// <summary>
        /// Disk figures in whole GiB as computed in OnSystemLoadTimerTick, and CPU as a whole
        /// percentage.
        /// </summary>
        public class SystemStateEventArgs : EventArgs
        {
            public SystemStateEventArgs(long totalDiskSpace, long freeDiskSpace, long cpu)
            {
                TotalDiskSpace = totalDiskSpace;
                FreeDiskSpace = freeDiskSpace;
                CPU = cpu;
            }
            public long TotalDiskSpace { get; private set; }
            public long FreeDiskSpace { get; private set; }
            public long CPU { get; private set; }
        }

        /// <summary>
        /// Raised by HandleStateChange with the change that occurred, not the resulting State.
        /// </summary>
        public event Action<StateEventArgs> EvtState;
        public class StateEventArgs : EventArgs
        {
            /// <summary>
            /// TimeStampExperiment comes from the data source or recorder event; the chip on and
            /// off changes pass 0.
            /// </summary>
            public StateEventArgs(  long timeStampExperiment, enAppStateChange state, string message)
            {
                TimeStampExperiment = timeStampExperiment;
                State = state;
                Message = message;
            }
            public long TimeStampExperiment { get; private set; }
            public enAppStateChange State { get; private set; }            
            public string Message { get; private set; }
        }

        /// <summary>
        /// Carries queue watchdog reports from the tools and from the data source.
        /// </summary>
        public event Action<QueueWatchdogEventArgs> EvtToolQueueWatchdog;

        public event Action<LogMessageEventArgs> EvtLogMessage;
        public class LogMessageEventArgs : EventArgs
        {
            public string Message { get; private set; }
            public LogMessageEventArgs(string message) { Message = message; }
        }

        /// <summary>
        /// Read through Control.State; HandleStateChange maps each change to one of these values.
        /// </summary>
        public enum enAppState
        {
            ChipOff,
            ChipBooted,
            Acquiering,
            Recording,
            RecorderArmed
        }

        /// <summary>
        /// Starting at 1 makes the values 1 to 7, and these numbers become the event IDs sent to
        /// the server tool: RecorderOn is 6.
        /// </summary>
        public enum enAppStateChange
        {
            ChipOn = 1,
            ChipOff,
            AcquisitionStart,
            AcquisitionStop,
            RecorderOff,
            RecorderOn,
            RecorderArmed
        }

        public event Action<TemplateIO.StateEventArgs> EvtTemplateIOState;



        #endregion

        #region utilities

        /// <summary>
        /// Post-increment: the first call returns 1 and the next call returns 2.
        /// </summary>
        public int GetNextInstrumentID()
        {
            return instrumentID++;
        }

        private void OnInstrumentEvtWatchdog(WatchdogEventArgs obj)
        {
            if (EvtToolQueueWatchdog != null)
                EvtToolQueueWatchdog(new QueueWatchdogEventArgs(obj.TimeStamp, obj.ID, obj.Name, obj.DataQueueSize));
        }

        /// <summary>
        /// Passes a tool's report through unchanged to subscribers of EvtToolQueueWatchdog.
        /// </summary>
        private void OnToolEvtQueueWatchdog(QueueWatchdogEventArgs obj)
        {
            if (EvtToolQueueWatchdog != null)
                EvtToolQueueWatchdog(obj);
        }

        /// <summary>
        /// ChipOff gives ChipOff; ChipOn and AcquisitionStop give ChipBooted; AcquisitionStart and
        /// RecorderOff give Acquiering; RecorderOn gives Recording; RecorderArmed gives
        /// RecorderArmed.
        /// </summary>
        private void HandleStateChange(long timeStamp, enAppStateChange state, string msg)
        {
            if (state == enAppStateChange.ChipOff)
                State = enAppState.ChipOff;
            else if (state == enAppStateChange.ChipOn)
                State = enAppState.ChipBooted;
            else if (state == enAppStateChange.AcquisitionStop)
                State = enAppState.ChipBooted;
            else if (state == enAppStateChange.AcquisitionStart)
                State = enAppState.Acquiering;
            else if (state == enAppStateChange.RecorderOff)
                State = enAppState.Acquiering;
            else if (state == enAppStateChange.RecorderOn)
                State = enAppState.Recording;
            else if (state == enAppStateChange.RecorderArmed)
                State = enAppState.RecorderArmed;
            


            // Subscribers see State already updated when EvtState is raised.
            if (EvtState != null)
                EvtState(new StateEventArgs(timeStamp, state, msg));

            // Each change also goes to the server tool as an application event whose ID is the
            // numeric change value and whose text is its name.
            ServerTool.Work(new ServerPacket( new Event(Event.enSource.Application, (int)state, timeStamp, 0, state.ToString())));
        }

        /// <summary>
        /// Log messages reach subscribers only through EvtLogMessage; with no subscriber they are
        /// dropped.
        /// </summary>
        private void LogMessage(string message)
        {
            if (EvtLogMessage != null)
                EvtLogMessage(new LogMessageEventArgs(message));
        }

        #endregion

    }
}
