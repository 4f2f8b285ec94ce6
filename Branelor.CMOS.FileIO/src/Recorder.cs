/*
 * Records incoming data packets into an HDF5 file between a start and a stop time stamp, driven by
 * a small state machine. Work passes each packet to a StreamBuffer and first checks event packets
 * for start or stop triggers. SetCurrentTime advances the clock: it turns the Sync* states
 * requested by the user interface into armed or running states and starts timer recordings.
 * RecordingOn creates the file through PrepareFile and hands the record window to the buffer,
 * which calls OnBufferEvtData for each dispatched packet; that handler trims the data to the
 * window and writes it with time stamps relative to the start. When the buffer reports that
 * dispatch is complete, RecordingOff closes the file and either re-arms or turns off.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Branelor.CMOS.Base;
using Branelor.DataStream;
using Branelor.Hdf5.FileIO;
using Branelor.InstrumentBase;
using System.Windows.Forms;
using InfoSite = Branelor.CMOS.Base.InfoSite;

namespace Branelor.CMOS.FileIO
{
    public class Recorder
    {
        static ManualResetEvent mre = new ManualResetEvent(true);

        /// <summary>
        /// Type name and type id written into the identifier of the stimulation-sites dataset
        /// created by WriteSites.
        /// </summary>
        public static string Type = "Sites";
        public static Guid TypeID = new Guid("9D414464-F85D-455F-B5DA-5E8AC137AFCE");

        /// <summary>
        /// Sync* values are requests made outside the time flow, by the user interface or
        /// SyncRecodingOff. The next SetCurrentTime call resolves them using that call's time
        /// window. SyncOffWait means the stop time has been passed to the buffer and the recorder
        /// is waiting for dispatch to complete. Off, TimerArmed, EventArmed and On are the states
        /// in effect.
        /// </summary>
        public enum enState
        {
            SyncOff,
            SyncOffWait,
            SyncTimerArmed,
            SyncEvtArmed,
            SyncOn,
            Off,
            TimerArmed,
            EventArmed,
            On,
        }

        private StreamBuffer buffer;
        /// <summary>
        /// Volatile because it is read and written by the control handler, the data path (Work,
        /// SetCurrentTime) and the buffer callbacks.
        /// </summary>
        private volatile enState state = enState.Off;

        /// <summary>
        /// Tells RecordingOff to end in Off instead of re-arming a timer or event; RecordingOff
        /// clears it again.
        /// </summary>
        private volatile bool forceStop;
        /// <summary>
        /// End of the most recent window given to SetCurrentTime; ForceRecodingOff uses it as the
        /// stop time.
        /// </summary>
        private long lastToTimeStamp;

        /// <summary>
        /// -1 means not set yet. Once recording starts, recordingOnTimeStamp is the zero point for
        /// every time stamp written to the file, and recordingOffTimeStamp is the upper bound of
        /// the record window.
        /// </summary>
        private long armedTimeStamp = -1;
        private long recordingOnTimeStamp = -1;
        private long recordingOffTimeStamp = -1;
        private long triggerStreamToTimeStamp = -1;

        /// <summary>
        /// One writer is reused for every file: PrepareFile and WriteCalibrationFile open it, and
        /// CloseFile closes it.
        /// </summary>
        private Writer writer = new Writer();

        public string CurrentFileName { get; protected set; }
        public SettingsRecorder Settings { get; protected set; }
        public enState State { get { return state; } }
        public SettingsIO SettingsIO { get; private set; }

        public UIRecorder UserInterface { get; private set; }

        public FileMeta FileMeta { get; set; }
        public LabBook LabBook { get; set; }

        public event Action<StateEventArgs> EvtState;
        public class StateEventArgs : EventArgs
        {
            public long TimeStamp { get; private set; }
            public enState State { get; private set; }
            public string Message { get; private set; }

            public StateEventArgs(long timeStamp, enState state, string message)
            {
                TimeStamp = timeStamp;
                State = state;
                Message = message;
            }
        }

        public event Action<StreamBuffer.WatchdogEventArgs> EvtBufferWatchdog;

        /// <summary>
        /// SetState is called with notify false because UserInterface is not created until the end
        /// of the constructor, and a notifying call would use it. The buffer handlers are attached
        /// before any data can arrive.
        /// </summary>
        public Recorder(int id, string name)
        {
            buffer = new StreamBuffer(id, name);
            buffer.EvtData += OnBufferEvtData;
            buffer.EvtWatchdog += OnBufferEvtWatchdog;
            buffer.EvtDispatchCompleted += OnBufferEvtDispatchCompleted;
            SetState(enState.Off, false, -1, "");

            Settings = new SettingsRecorder("SettingsRecorder", Guid.NewGuid());
            Settings.EvtStreamRecordInfo += OnSettingsEvtStreamRecordInfo;

            SettingsIO = new SettingsIO();

            FileMeta = new FileMeta();
            LabBook = new LabBook();

            UserInterface = new UIRecorder(Settings);
            UserInterface.EvtControl += OnUserInterfaceEvtControl;
        }

        /// <summary>
        /// Keeps the buffer's stream set in line with the settings: Continuous adds the stream so
        /// its packets are queued and dispatched, and Off removes it. Any other record mode leaves
        /// the buffer as it is.
        /// </summary>
        void OnSettingsEvtStreamRecordInfo(SettingsRecorder.StreamEventArgs obj)
        {
            if(Settings.StreamRecordInfo[obj.Stream].RecordMode == SettingsRecorder.enRecordMode.Continuous)
            {
                buffer.AddStream(obj.Stream, 
                    Settings.StreamRecordInfo[obj.Stream].StreamType, 
                    Settings.StreamRecordInfo[obj.Stream].Label);
            }
            else if (Settings.StreamRecordInfo[obj.Stream].RecordMode == SettingsRecorder.enRecordMode.Off)
            {
                buffer.RemoveStream(obj.Stream);
            }
        }

        void OnBufferEvtWatchdog(StreamBuffer.WatchdogEventArgs obj)
        {
            EvtBufferWatchdog?.Invoke(obj);
        }
        public void Enable(bool enable)
        {
            UserInterface.Enable(enable);
        }

        /// <summary>
        /// Starting the buffer enables dispatching to OnBufferEvtData, and Break halts it. The user
        /// interface start control is switched at the same time.
        /// </summary>
        public void EnableStart(bool enable)
        {
            if (enable)
                buffer.Start();
            else
                buffer.Break();

            UserInterface.EnableStart(enable);
        }

        public void Initialize()
        {
        }

        public void Exit()
        {
        }

        /// <summary>
        /// Event packets are analysed before the packet is queued. A start or stop found in them is
        /// therefore handed to the buffer before the buffer receives the packet itself.
        /// </summary>
        public void Work(DataPacket dataPacket)
        {
            if (dataPacket.Content == DataPacket.enContent.Events)
            {
                AnalyzeTriggerStream(dataPacket.Stream, dataPacket.Event.EventID, dataPacket.Event.TimeStamp);
            }

            buffer.Add(dataPacket);
        }

        /// <summary>
        /// Stops at the end of the last known time window without waiting for the next
        /// SetCurrentTime. The state is not changed here: RecordingOff runs when the buffer signals
        /// dispatch completed, and forceStop makes it end in Off.
        /// </summary>
        public void ForceRecodingOff()
        {
            forceStop = true;

            recordingOffTimeStamp = lastToTimeStamp;

            buffer.SetDispatchStopTimeStamp(recordingOffTimeStamp);
        }

        /// <summary>
        /// When armed but not yet recording, no file is open, so RecordingOff runs at once and ends
        /// in Off. While recording, only SyncOff is set silently, and the next SetCurrentTime fixes
        /// the stop time. In any other state only forceStop is set.
        /// </summary>
        public void SyncRecodingOff()
        {
            forceStop = true;

            if (state == enState.TimerArmed || state == enState.EventArmed)
            {
                RecordingOff();
            }
            else if (state == enState.On)
            {
                SetState(enState.SyncOff, false, -1, "");
            }
        }

        /// <summary>
        /// Called with each new time window [from, to). Example: in SyncTimerArmed with from=1000
        /// and StartTimerDuration=500, the start becomes 1500 and the state becomes TimerArmed. A
        /// later call with from=1400 and to=1600 contains 1500, so the start is moved to 1400 and
        /// recording begins.
        /// </summary>
        public void SetCurrentTime(long from, long to)
        {
            lastToTimeStamp = to;

            if (state == enState.SyncOn)
            {
                // A manual start begins at the start of the current window.
                recordingOnTimeStamp = from;
                RecordingOn();
            }
            else if (state == enState.SyncTimerArmed)
            {
                armedTimeStamp = from;
                recordingOnTimeStamp = from + Settings.StartTimerDuration;
                SetState(enState.TimerArmed, true, from, "Timer armed");
            }
            else if (state == enState.SyncEvtArmed)
            {
                armedTimeStamp = from;
                SetState(enState.EventArmed, true, from, "Event armed");
            }
            else if (state == enState.SyncOff)
            {
                // A manual or synchronised stop ends at the end of the current window; the file is
                // closed later, when the buffer reports dispatch completed.
                recordingOffTimeStamp = to;

                buffer.SetDispatchStopTimeStamp(recordingOffTimeStamp);

                SetState(enState.SyncOffWait, false, -1, "");
            }

            // While armed, the user interface shows the time elapsed since arming.
            if (state != enState.On)
            {
                if (state == enState.TimerArmed)
                {
                    UserInterface.SetTimeStamp(from - armedTimeStamp, "Armed");

                    // The start time is tested against the half-open window. If it falls inside,
                    // it is moved back to the window start so recording begins on a window
                    // boundary.
                    if (recordingOnTimeStamp >= from && recordingOnTimeStamp < to)
                    {
                        recordingOnTimeStamp = from;
                        RecordingOn();
                    }
                }
                else if (state == enState.EventArmed)
                {
                    UserInterface.SetTimeStamp(from - armedTimeStamp, "Armed");
                }
            }

            // With a manual or timer stop, the buffer's sync queues advance to the window end on
            // every call. With an event stop, they advance from AnalyzeTriggerStream on
            // stop-stream events while recording. Here they advance only once a stop is pending
            // (SyncOffWait).
            if(Settings.StopMode == SettingsRecorder.enStartStopMode.Manual || 
                Settings.StopMode == SettingsRecorder.enStartStopMode.Timer)
            {
                buffer.SetSyncQueuesTimeStamp(to);
            }
            else if(Settings.StopMode == SettingsRecorder.enStartStopMode.Event)
            {
                if(state == enState.SyncOffWait)
                    buffer.SetSyncQueuesTimeStamp(to);
            }
        }

        /// <summary>
        /// RecordOnOff toggles. If recording or armed, it requests a synchronised stop; in every
        /// other state it requests a start in the mode chosen by StartMode. The request takes
        /// effect on the next SetCurrentTime.
        /// </summary>
        void OnUserInterfaceEvtControl(UIRecorder.ControlEventArgs obj)
        {
            if (obj.Command == UIRecorder.enCommand.RecordOnOff)
            {
                if (state == enState.On || state == enState.TimerArmed || state == enState.EventArmed)
                {
                    SyncRecodingOff();
                }
                else
                {
                    // A missing raw data folder aborts the start before any state change and shows
                    // an error box.
                    if (!Directory.Exists(Settings.DefaultRawDataFolder))
                    {
                        MessageBox.Show(
                            "Can not record data because the default raw data folder does not exist. Please select an existing folder.",
                            "CMOS-MEA-Control Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }

                    if(Settings.StartMode == SettingsRecorder.enStartStopMode.Manual)
                    {
                        SetState(enState.SyncOn, false, -1, "");
                    }
                    else if(Settings.StartMode == SettingsRecorder.enStartStopMode.Timer)
                    {
                        SetState(enState.SyncTimerArmed, false, -1, "");
                    }
                    else if (Settings.StartMode == SettingsRecorder.enStartStopMode.Event)
                    {
                        SetState(enState.SyncEvtArmed, false, -1, "");
                    }
                }
            }
        }

        /// <summary>
        /// A start trigger requires EventArmed plus a matching stream and event id. Recording then
        /// starts at the event time plus StartEventOffset; for example, an event at 10000 with
        /// offset -2000 starts at 8000.
        /// </summary>
        private void AnalyzeTriggerStream(Guid stream, int eventID, long timeStamp)
        { 
            if (Settings.StartMode == SettingsRecorder.enStartStopMode.Event)
            {
                if (state == enState.EventArmed && Settings.StartStream == stream && Settings.StartEvent.ID == eventID)
                {
                    recordingOnTimeStamp = timeStamp + Settings.StartEventOffset;
                    RecordingOn();
                }
            }

            if (Settings.StopMode == SettingsRecorder.enStartStopMode.Event)
            {
                // While recording, every event on the stop stream advances the sync queues to that
                // event's time. Only a matching event id sets the stop time (event time plus
                // StopEventOffset).
                if (state == enState.On && Settings.StopStream == stream)
                {
                    if (Settings.StopEvent.ID == eventID)
                    {
                        recordingOffTimeStamp = timeStamp + Settings.StopEventOffset;
                        buffer.SetDispatchStopTimeStamp(recordingOffTimeStamp);
                    }

                    buffer.SetSyncQueuesTimeStamp(timeStamp);
                }
            }
        }

        /// <summary>
        /// The file is created before the state turns On, so CurrentFileName can be reported with
        /// the On notification.
        /// </summary>
        private void RecordingOn()
        {
            if (PrepareFile())
            {
                SetState(enState.On, true, recordingOnTimeStamp, CurrentFileName);

                // A timer stop is computed from the start: start 1400 with RecordTimerDuration
                // 1000 gives a stop at 2400. Other stop modes use long.MaxValue until a stop event
                // or sync stop sets the real value.
                if(Settings.StopMode == SettingsRecorder.enStartStopMode.Timer)
                {
                    recordingOffTimeStamp = recordingOnTimeStamp + Settings.RecordTimerDuration;
                }
                else
                {
                    recordingOffTimeStamp = long.MaxValue;
                }

                buffer.SetDispatchStartStopTimeStamps(recordingOnTimeStamp, recordingOffTimeStamp);
            }
        }

        /// <summary>
        /// Moving both dispatch bounds to long.MaxValue leaves no packet inside the record window.
        /// The file is closed only in the states where one is open.
        /// </summary>
        private void RecordingOff()
        {
            buffer.SetDispatchStartStopTimeStamps(long.MaxValue, long.MaxValue);

            if (state == enState.On || state == enState.SyncOffWait)
            {
                // The duration written to the file is the window length; for example, 2400 - 1400
                // = 1000.
                CloseFile(recordingOffTimeStamp - recordingOnTimeStamp);
            }

            if (forceStop)
            {
                forceStop = false;
                SetState(enState.Off, true, recordingOffTimeStamp, "");
            }
            else if (Settings.ReArmTimer)
            {
                armedTimeStamp = recordingOffTimeStamp;
                recordingOnTimeStamp = recordingOffTimeStamp + Settings.PauseTimerDuration;
                SetState(enState.TimerArmed, true, recordingOffTimeStamp, "Timer armed");
            }
            else if (Settings.ReArmEvent)
            {
                armedTimeStamp = recordingOffTimeStamp;
                SetState(enState.EventArmed, true, recordingOffTimeStamp, "Event armed");
            }
            else
            {
                SetState(enState.Off, true, recordingOffTimeStamp, "");
            }
        }

        /// <summary>
        /// Writes one block from the first frame stream as a complete file named after the current
        /// time. This needs at least one entry in FrameStreams, because First throws on an empty
        /// key set. The block's own From and To are written unchanged, under entity key 1, and the
        /// acquisition duration is To - From.
        /// </summary>
        public void WriteCalibrationFile(DataBlock<short> data)
        {
            string fileName = Settings.DefaultRawDataFolder + Path.DirectorySeparatorChar;
            fileName += "Calibration-";
            DateTime dateTime = DateTime.Now;
            fileName += dateTime.ToString("yyyy.MM.dd-HH.mm.ss");
            fileName += ".";
            fileName += Settings.FileExtension;

            FileMeta.DateTimeTicks = dateTime.Ticks;

            FileMeta.ProgramName = SettingsIO.Environment.ProgramName;
            FileMeta.ProgramVersion = SettingsIO.Environment.ProgramVersion;

            writer.Open(fileName, FileMeta, LabBook, false);

            DataSourceMeta meta = new DataSourceMeta();
            meta.DateTicks = FileMeta.DateTimeTicks;
            meta.From = 0;
            Hdf5Group groupStream = writer.AddAcquisition("Acquisition", meta);

            InfoStreamFrame stream = Settings.FrameStreams[Settings.FrameStreams.Keys.First()];

            Hdf5Group groupChunks = writer.AddStream(groupStream, stream);
            writer.AddStreamDatasets(groupChunks, stream);

            var from = data.Meta.From;
            var to = data.Meta.To;
            writer.WriteDataBlock(stream.Stream, 1, from, to, data);

            CloseFile(to - from);
        }

        /// <summary>
        /// Returns the path without extension and repeats until no file with that name and
        /// extension exists. Example with a Counter prefix, name "rec" and no suffix: the first
        /// pass gives "0001-rec". If that file exists, the same pass appends a post counter, giving
        /// "0001-rec-0001". If that also exists, the next pass gives "0002-rec-0002", because both
        /// counters rise on each pass.
        /// </summary>
        private string CreateFileName(long dateTicks, string fileExtension)
        {
            int counterPre = 0;
            int counterPost = 0;

            string fileName = "";

            do
            {
                fileName = Settings.DefaultRawDataFolder + Path.DirectorySeparatorChar;

                if (Settings.AutoPrefix == SettingsRecorder.enAutoExpansion.Date)
                {
                    DateTime dateTime = new DateTime(dateTicks);
                    fileName += dateTime.ToString("yyyy.MM.dd");
                    fileName += "-";
                }
                else if (Settings.AutoPrefix == SettingsRecorder.enAutoExpansion.Time)
                {
                    DateTime dateTime = new DateTime(dateTicks);
                    fileName += dateTime.ToString("HH.mm.ss");
                    fileName += "-";
                }
                else if (Settings.AutoPrefix == SettingsRecorder.enAutoExpansion.DateTime)
                {
                    DateTime dateTime = new DateTime(dateTicks);
                    fileName += dateTime.ToString("yyyy.MM.dd-HH.mm.ss");
                    fileName += "-";
                }
                else if (Settings.AutoPrefix == SettingsRecorder.enAutoExpansion.Counter)
                {
                    counterPre++;
                    fileName += counterPre.ToString("0000");
                    fileName += "-";
                }

                fileName += Settings.DefaultFileName;

                if (Settings.AutoSuffix == SettingsRecorder.enAutoExpansion.Date)
                {
                    DateTime dateTime = new DateTime(dateTicks);
                    fileName += dateTime.ToString("-yyyy.MM.dd");
                }
                else if (Settings.AutoSuffix == SettingsRecorder.enAutoExpansion.Time)
                {
                    DateTime dateTime = new DateTime(dateTicks);
                    fileName += dateTime.ToString("-HH.mm.ss");
                }
                else if (Settings.AutoSuffix == SettingsRecorder.enAutoExpansion.DateTime)
                {
                    DateTime dateTime = new DateTime(dateTicks);
                    fileName += dateTime.ToString("-yyyy.MM.dd-HH.mm.ss");
                }

                // A Counter suffix is always appended. For other suffix modes a counter is
                // appended only when the name built so far is already taken.
                if (Settings.AutoSuffix == SettingsRecorder.enAutoExpansion.Counter ||
                    File.Exists(fileName + "." + fileExtension))
                {
                    counterPost++;
                    fileName += "-";
                    fileName += counterPost.ToString("0000");
                }
            }
            while (File.Exists(fileName + "." + fileExtension));

            return fileName;
        }

        /// <summary>
        /// Without notify, only the field changes. This is used for Sync* requests and the
        /// constructor. With notify, the user interface and EvtState subscribers receive the new
        /// state with its experiment time stamp.
        /// </summary>
        private void SetState(enState state, bool notify, long timeStampExperiment, string msg)
        {
            this.state = state;

            if (notify)
            {
                UserInterface.SetState(state);

                EvtState?.Invoke(new StateEventArgs(timeStampExperiment, state, msg));
            }
        }

        /// <summary>
        /// Stamps FileMeta with the current time and program data. It then flattens every
        /// stimulator's sites into one list, using the stimulator key as GroupID, and opens a new
        /// file with one acquisition group. A stream group is added for each stream whose record
        /// mode is Continuous. Frame and analog streams also get datasets; spike, segment and event
        /// streams get only the group. Every key of each stream dictionary must have an entry in
        /// StreamRecordInfo, or the indexer throws.
        /// </summary>
        private bool PrepareFile()
        {
            FileMeta.DateTimeTicks = DateTime.Now.Ticks;

            FileMeta.ProgramName = SettingsIO.Environment.ProgramName;
            FileMeta.ProgramVersion = SettingsIO.Environment.ProgramVersion;

            List<InfoSite> sites = new List<InfoSite>();
            foreach (int key in SettingsIO.StimulationTool.Stimulators.Keys)
            {
                var electrodeStimulationUnit = SettingsIO.StimulationTool.Stimulators[key];

                foreach (Branelor.InstrumentBase.InfoSite s in electrodeStimulationUnit.Sites)
                {
                    InfoSite site = new InfoSite();
                    site.GroupID = key;
                    site.ID = s.ID;
                    site.Label = s.Name;
                    site.X = s.X;
                    site.Y = s.Y;
                    site.GridX = s.GridX;
                    site.GridY = s.GridY;

                    sites.Add(site);
                }
            }

            CurrentFileName = CreateFileName(FileMeta.DateTimeTicks, Settings.FileExtension);
            UserInterface.SetFileName(CurrentFileName);

            writer.Open(CurrentFileName + "." + Settings.FileExtension, FileMeta, LabBook, false);

            DataSourceMeta meta = new DataSourceMeta();
            meta.DateTicks = FileMeta.DateTimeTicks;
            meta.From = 0;
            Hdf5Group groupStream = writer.AddAcquisition("Acquisition", meta);

            foreach (Guid key in Settings.FrameStreams.Keys)
            {
                if (Settings.StreamRecordInfo[key].RecordMode == SettingsRecorder.enRecordMode.Continuous)
                {
                    InfoStreamFrame stream = Settings.FrameStreams[key];
                    Hdf5Group group = writer.AddStream(groupStream, stream);
                    writer.AddStreamDatasets(group, stream);
                }
            }

            foreach (Guid key in Settings.AnalogStreams.Keys)
            {
                if (Settings.StreamRecordInfo[key].RecordMode == SettingsRecorder.enRecordMode.Continuous)
                {
                    InfoStreamAnalog stream = Settings.AnalogStreams[key];
                    Hdf5Group groupAnalog = writer.AddStream(groupStream, stream);
                    writer.AddStreamDatasets(groupAnalog, stream);

                    // Stimulator waveform analog streams and sideband event streams also receive
                    // the stimulation-sites table.
                    if (stream.DataSubType == Branelor.DataStream.enAnalogSubType.StgWaveform)
                    {
                        WriteSites(groupAnalog, sites);
                    }
                }
            }

            foreach (Guid key in Settings.EventStreams.Keys)
            {
                if (Settings.StreamRecordInfo[key].RecordMode == SettingsRecorder.enRecordMode.Continuous)
                {
                    InfoStreamEvent stream = Settings.EventStreams[key];
                    Hdf5Group groupDat = writer.AddStream(groupStream, stream);

                    if (stream.DataSubType == Branelor.DataStream.enEventSubType.StgSideband)
                    {
                        WriteSites(groupDat, sites);
                    }
                }
            }

            foreach (Guid key in Settings.SpikeStreams.Keys)
            {
                if (Settings.StreamRecordInfo[key].RecordMode == SettingsRecorder.enRecordMode.Continuous)
                {
                    InfoStreamSpike stream = Settings.SpikeStreams[key];
                    writer.AddStream(groupStream, stream);
                }
            }

            foreach (Guid key in Settings.SegmentStreams.Keys)
            {
                if (Settings.StreamRecordInfo[key].RecordMode == SettingsRecorder.enRecordMode.Continuous)
                {
                    InfoStreamSegment stream = Settings.SegmentStreams[key];
                    writer.AddStream(groupStream, stream);
                }
            }

            // The settings are saved on a background task under a lock on the SettingsIO object.
            // They are tagged with the data file's instance id and written next to it, with the
            // same base name. The file name and settings object are copied to locals first, so the
            // task does not see a later change to CurrentFileName.
            Guid fileInstanceID = writer.File.FileID.InstanceID;
            string settingsFileName = CurrentFileName + "." + Settings.SettingFileExtension;
            SettingsIO settingsIO = SettingsIO;

            Task.Run(() =>
            {
                lock (settingsIO)
                {
                    settingsIO.Environment.Guid = fileInstanceID;
                    settingsIO.Environment.DateTicks = DateTime.Now.Ticks;

                    settingsIO.Write(settingsFileName);
                }
            });

            return true;
        }

        /// <summary>
        /// Each call creates a new instance id. The dataset is sized to the number of sites, and
        /// each site is written as one record, in list order, with a Version attribute of 1.
        /// </summary>
        private void WriteSites(Hdf5Group group, List<InfoSite> sites)
        {
            Identifier identifier = new Identifier()
            {
                Instance = "StimulationSites",
                InstanceID = Guid.NewGuid(),
                Type = Recorder.Type,
                TypeID = Recorder.TypeID,
            };

            int version = 1;

            Hdf5Dataset datasetSites = group.Datasets.Add(identifier.Instance);
            datasetSites.Initialize(InfoSite.H5DataType(), (ulong)sites.Count);
            identifier.Write(datasetSites);
            datasetSites.Attributes.Add("Version", version);

            foreach (InfoSite c in sites)
                datasetSites.WriteToBuffer(c.ToArray(), 1UL);

            datasetSites.Close();
        }

        /// <summary>
        /// The duration must be written before Close, because the acquisition group is reached
        /// through the open writer.
        /// </summary>
        private void CloseFile(long duration)
        {
            writer.UpdateAcquisitionDuration(duration);

            writer.Close();
        }

        /// <summary>
        /// Routes each dispatched packet to the writer for its content type; digital channels use
        /// the same path as analog channels. The elapsed time shown is relative to the recording
        /// start.
        /// </summary>
        void OnBufferEvtData(DataPacket packet)
        {
            if (packet.Content == DataPacket.enContent.Frames)
            {
                WriteFrameStream(packet.Stream, packet.FrameBlocks);
            }
            else if (packet.Content == DataPacket.enContent.AnalogChannels)
            {
                WriteAnalogStream(packet.Stream, packet.AnalogChannel);
            }
            else if (packet.Content == DataPacket.enContent.DigitalChannels)
            {
                WriteAnalogStream(packet.Stream, packet.DigitalChannel);
            }
            else if (packet.Content == DataPacket.enContent.Events)
            {
                WriteEventStream(packet.Stream, packet.Event);
            }
            else if (packet.Content == DataPacket.enContent.Segments)
            {
            }
            else if (packet.Content == DataPacket.enContent.Spikes)
            {
                WriteSpikeStream(packet.Stream, packet.Spikes);
            }

            UserInterface.SetTimeStamp(packet.To - recordingOnTimeStamp, "Recording");
        }

        void OnBufferEvtDispatchCompleted()
        {
            RecordingOff();
        }

        /// <summary>
        /// Writes each entity's block. A block that lies wholly inside the window is written with
        /// shifted times. A block that crosses a bound is cut to whole samples, with Width*Height
        /// values per sample. Example: From=1000, To=2000 and tick 100 (10 samples), with the
        /// window [1300, 1700). The offset is 3 and toSample is 7, so 4 samples are copied, and the
        /// times become 0..400.
        /// </summary>
        private void WriteFrameStream<T>(Guid stream, Dictionary<int, DataBlock<T>> packets) where T : struct
        {
            foreach (int key in packets.Keys)
            {
                if (recordingOnTimeStamp <= packets[key].Meta.From && recordingOffTimeStamp >= packets[key].Meta.To)
                {
                    long from = packets[key].Meta.From - recordingOnTimeStamp;
                    long to = packets[key].Meta.To - recordingOnTimeStamp;

                    writer.WriteDataBlock(stream, key, from, to, packets[key]);
                }
                else
                {
                    DataBlockMeta m = new DataBlockMeta(packets[key].Meta);

                    m.From -= recordingOnTimeStamp;
                    m.To -= recordingOnTimeStamp;

                    int offset = 0;
                    if (recordingOnTimeStamp > packets[key].Meta.From &&
                        recordingOnTimeStamp <= packets[key].Meta.To)
                    {
                        // The start offset uses the entity tick from the settings, while the
                        // default end below uses the block's own tick.
                        offset = (int)((recordingOnTimeStamp - packets[key].Meta.From) / ((InfoBaseAnalog)Settings.FrameStreams[stream].Entities[key]).Tick);
                        m.From = 0;
                    }

                    int toSample = (int)((packets[key].Meta.To - packets[key].Meta.From) / packets[key].Meta.Tick);
                    if (recordingOffTimeStamp < packets[key].Meta.To)
                    {
                        m.To = recordingOffTimeStamp - recordingOnTimeStamp;

                        toSample = (int)((recordingOffTimeStamp - packets[key].Meta.From) / ((InfoBaseAnalog)Settings.FrameStreams[stream].Entities[key]).Tick);
                    }

                    if (toSample > offset)
                    {
                        int length = (toSample - offset) * m.Region.Width * m.Region.Height;
                        T[] dat = new T[length];
                        Array.Copy(packets[key].Data, offset * m.Region.Width * m.Region.Height, dat, 0, length);

                        // The dimensions are copied so the source block is not changed; only the
                        // sample count in the first dimension is reduced.
                        int[] dims = new int[packets[key].Dims.Length];
                        for (int i = 0; i < packets[key].Dims.Length; i++)
                            dims[i] = packets[key].Dims[i];

                        dims[0] = toSample - offset;

                        DataBlock<T> block = new DataBlock<T>(ref dat, dims, m);

                        writer.WriteDataBlock(stream, key, m.From, m.To, block);
                    }
                }
            }
        }

        /// <summary>
        /// Channel packets are cut like frame blocks. Tick and default length come from the first
        /// entity of the stream in AnalogStreams, so digital streams must also be listed there.
        /// Example: From=0, To=1000 and tick 50 (20 samples), with the start at 200: the offset is
        /// 4, so 16 samples are copied per channel and the written span is 0..800.
        /// </summary>
        private void WriteAnalogStream<T>(Guid stream, RawDataPacket<T> packet) where T : struct
        {
            if (recordingOnTimeStamp <= packet.From && recordingOffTimeStamp >= packet.To)
            {
                writer.WriteChannel(stream, packet.From - recordingOnTimeStamp, packet);
            }
            else
            {
                int key = Settings.AnalogStreams[stream].Entities.GetIDs()[0];

                long tick = ((InfoBaseAnalog)Settings.AnalogStreams[stream].Entities.GetItem(key)).Tick;

                long from = packet.From - recordingOnTimeStamp;
                int offset = 0;

                if (recordingOnTimeStamp > packet.From && recordingOnTimeStamp <= packet.To)
                {
                    offset = (int)((recordingOnTimeStamp - packet.From) / tick);
                    from = 0;
                }

                int toSample = packet.Data[key].Data.Length;
                if (recordingOffTimeStamp < packet.To)
                {
                    toSample = (int)((recordingOffTimeStamp - packet.From) / tick);
                }

                if (toSample > offset)
                {
                    int length = toSample - offset;

                    Dictionary<int, DataChunk<T>> chunks = new Dictionary<int, DataChunk<T>>();

                    // Every channel in the packet is cut to the same sample range, so they stay
                    // aligned.
                    foreach (DataChunk<T> sub in packet.Data.Values)
                    {
                        T[] data = new T[length];
                        Array.Copy(sub.Data, offset, data, 0, length);

                        DataChunk<T> chunk = new DataChunk<T>(sub.ID, from, false, data);

                        chunks.Add(sub.ID, chunk);
                    }

                    long to = from + (toSample - offset) * tick;
                    writer.WriteChannel(stream, from, new RawDataPacket<T>(from, to, chunks));
                }
            }
        }

        /// <summary>
        /// Both window bounds are inclusive for events. The time stamp is written relative to the
        /// recording start.
        /// </summary>
        private void WriteEventStream(Guid stream, DataEvent<uint> evt)
        {
            if (evt.TimeStamp >= recordingOnTimeStamp && evt.TimeStamp <= recordingOffTimeStamp)
            {
                writer.WriteEvent(stream, evt.EventID, evt.TimeStamp - recordingOnTimeStamp, evt.Duration, evt.Info);
            }
        }

        /// <summary>
        /// If the whole packet lies in the window, every spike is written. Otherwise each spike is
        /// checked against the half-open window [on, off).
        /// </summary>
        private void WriteSpikeStream(Guid stream, SpikePacket packet)
        {
            if (packet.Spikes.Count > 0)
            {
                if (recordingOnTimeStamp <= packet.From && recordingOffTimeStamp >= packet.To)
                {
                    foreach (int key in packet.Spikes.Keys)
                    {
                        foreach (DataSpike s in packet.Spikes[key])
                        {
                            writer.WriteSpike<double>(stream, s.SensorID, s.TimeStamp - recordingOnTimeStamp, s.Waveform);
                        }
                    }
                }
                else
                {
                    foreach (int key in packet.Spikes.Keys)
                    {
                        foreach (DataSpike s in packet.Spikes[key])
                        {
                            if (s.TimeStamp >= recordingOnTimeStamp && s.TimeStamp < recordingOffTimeStamp)
                            {
                                writer.WriteSpike<double>(stream, s.SensorID, s.TimeStamp - recordingOnTimeStamp, s.Waveform);
                            }
                        }
                    }
                }
            }
        }

        private void WriteSegmentStream<T>(Guid stream, DataSegment<T> segment) where T : struct
        {

        }
    }
}
