/*
 * Exercises the CMOS recorder end to end: a Rig builds a Recorder with frame, analog, digital,
 * event and spike streams, feeds it synthetic 1000 us slices through Work, and drives recording
 * with simulated record-button commands and SetCurrentTime calls. The written HDF5 file is then
 * opened with the HDF5 reader or the CMOS Reader, and its contents are compared with values
 * computed from the feed. Expected numbers are therefore sample times divided by 100, cut to the
 * recording window. Tests that read the file first wait for the recorder's Off state. Two further
 * tests round-trip SettingsRecorder through XML.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;
using Branelor.CMOS.Base;
using Branelor.CMOS.DeviceSettings;
using Branelor.CMOS.FileIO;
using Branelor.DataStream;
using Branelor.DigitalEventTool;
using Branelor.StimulationTool;
using Xunit;
using H5Reader = Branelor.Hdf5.FileIO.Reader;
using SettingsStimulator = Branelor.CMOS.DeviceSettings.SettingsStimulator;

namespace Branelor.CMOS.FileIO.Tests
{
    public class RecorderTests
    {
        // A Recorder wired as 008 Control wires it: data-source frame, analog and digital streams, a digital
        // event tool's event stream and a spike stream; entities arrive after the streams are added.
        // Every 1000 us slice holds 10 samples (tick 100) whose value is the sample's time / 100.
        private class Rig
        {
            public readonly Recorder Recorder = new Recorder(1, "Recorder");
            public readonly SettingsDataSource Source = new SettingsDataSource();
            public readonly SettingsDigitalEventTool EventTool = new SettingsDigitalEventTool();
            public readonly InfoStreamSpike Spikes = new InfoStreamSpike() { StreamType = enStreamType.Spike, Stream = Guid.NewGuid(), Label = "Spike Data" };
            /// <summary>
            /// Signalled by the EvtState handler once the recorder reaches Off; tests wait on it
            /// before opening the file.
            /// </summary>
            public readonly ManualResetEvent Off = new ManualResetEvent(false);

            public Rig()
            {
                // Each rig gets a fresh folder under the temp path, so files from different tests
                // do not meet.
                string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
                Directory.CreateDirectory(folder);
                Recorder.Settings.DefaultRawDataFolder = folder;
                Recorder.Settings.SettingFileExtension = FileExtensions.RawDataSetting;
                Recorder.Settings.WriterH5FileExtension = FileExtensions.ControlRawData;
                Recorder.LabBook.MeaType = enChipType.CMOS_1EL.ToString();
                Recorder.SettingsIO.Environment.ProgramName = "CMOS-MEA-Control";
                // SettingsIO is handed the very source, event tool and recorder settings objects
                // that the rig drives below.
                Wire(Recorder.SettingsIO, Source, EventTool, Recorder.Settings);

                // The event tool takes the digital stream as input; the event entities below name
                // channel 2, the digital channel's ID, as their source.
                EventTool.SetInputStream(Source.OutputStreamDigital);
                Recorder.Settings.AddStream(Source.OutputStreamDigital);
                Recorder.Settings.AddStream(Source.OutputStreamFrame);
                Recorder.Settings.AddStream(Source.OutputStreamAnalog);
                Recorder.Settings.AddStream(EventTool.OutputStreamEvent);
                Recorder.Settings.AddStream(Spikes);

                // A 2x2 ROI at sensors (1,1)..(2,2) of the 65x65 reference frame, with short
                // samples every 100 us.
                InfoFrame roi = new InfoFrame() { ID = 1, Label = "Roi", RawDataType = enRawDataType.Short, Tick = 100, Frame = new Frame(1, 1, 2, 2), ReferenceFrame = new Frame(1, 1, 65, 65) };
                foreach (int f in new[] { 1, 2, 3, 4 })
                {
                    // f = 1..4 maps to (1,1), (1,2), (2,1), (2,2): x = 1 + (f-1)/2 uses integer
                    // division and y = 1 + (f-1)%2, so the factor at (x, y) is 2x + y - 2.
                    roi.SetSensorConversionFactor(1 + (f - 1) / 2, 1 + (f - 1) % 2, f);
                }
                Source.OutputStreamFrame.Entities.Add(roi);
                Source.OutputStreamAnalog.Entities.Add(new InfoChannel() { ID = 1, Label = "A1", RawDataType = enRawDataType.Int, Tick = 100 });
                Source.OutputStreamDigital.Entities.Add(new InfoChannel() { ID = 2, Label = "D", RawDataType = enRawDataType.UInt, Tick = 100 });
                foreach (int id in new[] { 3, 4 })
                {
                    InfoEvent info = new InfoEvent() { ID = id, Label = "Event " + id, RawDataType = enRawDataType.UInt };
                    info.SourceChannels.Add(2, new InfoChannel());
                    EventTool.OutputStreamEvent.Entities.Add(info);
                }
                // Spike entity 5 has pre and post intervals of 100 at tick 50; the waveforms Feed
                // sends carry four values.
                Spikes.Entities.Add(new InfoSpike() { ID = 5, Label = "Unit", PreInterval = 100, PostInterval = 100, Tick = 50, DataType = enRawDataType.Double });

                Recorder.EvtState += e => { if (e.State == Recorder.enState.Off) Off.Set(); };
                // Start is enabled only after the streams, the entities and the Off handler are
                // all set up.
                Recorder.EnableStart(true);
            }

            /// <summary>
            /// The HDF5 file of the current recording: the recorder's current name plus the raw
            /// data extension set in the constructor.
            /// </summary>
            public string File { get { return Recorder.CurrentFileName + "." + FileExtensions.ControlRawData; } }

            public void RecordOnOff()
            {
                // Invokes the user interface's private SendCommand through reflection, as a record
                // button would; the same command toggles both on and off.
                typeof(UIRecorder).GetMethod("SendCommand", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Recorder.UserInterface, new object[] { UIRecorder.enCommand.RecordOnOff });
            }

            // The data of the slice [t, t+1000]: 10 frames, 10 analog and digital samples, an event 3 at t+200
            // (event 4 at t+100) and a spike at t+300.
            public void Feed(long t)
            {
                // n is the index of the slice's first sample. With t = 2000, n = 20, so analog and
                // digital carry 20..29, and each frame value 20..29 is repeated for the 4 sensors.
                int n = (int)(t / 100);
                // i / 4 steps once per frame, so the 40 values form 10 frames of 4 sensors,
                // matching dims {10, 2, 2}.
                short[] frames = Enumerable.Range(0, 40).Select(i => (short)(n + i / 4)).ToArray();
                DataBlockMeta meta = new DataBlockMeta() { From = t, To = t + 1000, Tick = 100, Region = new Frame(1, 1, 2, 2) };
                Recorder.Work(new DataPacket(Source.OutputStreamFrame.Stream, new Dictionary<int, DataBlock<short>> { { 1, new DataBlock<short>(ref frames, new[] { 10, 2, 2 }, meta) } }));
                Recorder.Work(new DataPacket(Source.OutputStreamAnalog.Stream, new RawDataPacket<int>(t, t + 1000, new Dictionary<int, DataChunk<int>> { { 1, new DataChunk<int>(1, t, false, Enumerable.Range(n, 10).ToArray()) } })));
                Recorder.Work(new DataPacket(Source.OutputStreamDigital.Stream, new RawDataPacket<uint>(t, t + 1000, new Dictionary<int, DataChunk<uint>> { { 2, new DataChunk<uint>(2, t, false, Enumerable.Range(n, 10).Select(x => (uint)x).ToArray()) } })));
                // Both events carry n as data; within each slice event 4 comes 100 before event 3.
                Recorder.Work(new DataPacket(EventTool.OutputStreamEvent.Stream, new DataEvent<uint>(4, t + 100, 0, false, new uint[] { (uint)n })));
                Recorder.Work(new DataPacket(EventTool.OutputStreamEvent.Stream, new DataEvent<uint>(3, t + 200, 0, false, new uint[] { (uint)n })));
                // The first waveform value is n, so each spike identifies the slice it came from.
                Recorder.Work(new DataPacket(Spikes.Stream, new SpikePacket(Spikes.Stream, t, t + 1000, new Dictionary<int, List<DataSpike>> { { 5, new List<DataSpike> { new DataSpike(5, t + 300, new double[] { n, 1, 2, 3 }) } } })));
            }

            // Recording on at 1500 (manual), off at 3500.
            public void RecordManually()
            {
                RecordOnOff();
                // Switching on first and then setting the window 1500..2500 makes recording begin
                // at 1500, as the expected frames starting at value 15 show.
                Recorder.SetCurrentTime(1500, 2500);
                // Five slices cover 0..5000, more than the recorded window, so data outside it has
                // to be dropped.
                for (long t = 0; t < 5000; t += 1000)
                {
                    Feed(t);
                }
                RecordOnOff();
                // Advancing time past the off command lets the recorder finish at 3500; with the
                // start at 1500 this gives the duration of 2000 asserted later.
                Recorder.SetCurrentTime(2500, 3500);
                Recorder.SetCurrentTime(3500, 4500);
                // Waits at most 10 s for the Off state.
                Assert.True(Off.WaitOne(10000));
            }
        }

        // The settings 008 Control hands the SettingsIO.
        private static SettingsIO Wire(SettingsIO io, SettingsDataSource source, SettingsDigitalEventTool events, SettingsRecorder recorder)
        {
            // Every device and tool slot gets an object, with fresh defaults for those the tests
            // do not drive; the same helper prepares the SettingsIO that reads the settings file
            // back.
            io.Device = new SettingsDevice();
            io.DeviceCMosMea = new SettingsCMOSMea();
            io.DeviceDataSource = source;
            io.DeviceStimulator = new SettingsStimulator();
            io.DeviceCalibration = new SettingsCalibration();
            io.DigitalEventDetector = events;
            io.StgSidebandEventDetector = new SettingsDigitalEventTool();
            io.StimulationTool = new SettingsStimulationTool();
            io.Recorder = recorder;
            return io;
        }

        /// <summary>
        /// Opens a recording and reads all samples of ROI entity 1 from its one sensor-data stream
        /// (Single fails unless there is exactly one). It returns them together with the lab book's
        /// recording duration.
        /// </summary>
        private static short[] Frames(string file, out long duration)
        {
            H5Reader reader = new H5Reader();
            Assert.True(reader.Open(file));
            Guid stream = reader.File.Acquisition.SensorData.Keys.Single();
            short[] data = reader.ReadSensorDataAsync<short>(stream, 1, 1, new Frame(1, 1, 2, 2)).Result.Data;
            duration = reader.File.LabBook.RecordingDuration;
            reader.Close();
            return data;
        }

        [Fact]
        public void Recorder_ManualRecording_WritesEveryStreamWithinStartStopAndTheSettingsFile()
        {
            Rig rig = new Rig();
            rig.RecordManually();

            H5Reader reader = new H5Reader();
            Assert.True(reader.Open(rig.File));
            short[] frames = reader.ReadSensorDataAsync<short>(rig.Source.OutputStreamFrame.Stream, 1, 1, new Frame(1, 1, 2, 2)).Result.Data;
            int[] analog = reader.ReadChannelDataAsync<int>(rig.Source.OutputStreamAnalog.Stream, 1).Result[1];
            uint[] digital = reader.ReadChannelDataAsync<uint>(rig.Source.OutputStreamDigital.Stream, 1).Result[2];
            List<DataEvent<uint>> events = reader.ReadEventsAsync<uint>(rig.EventTool.OutputStreamEvent.Stream).Result[3];
            List<DataSpike> spikes = reader.ReadSpikesAsync(rig.Spikes.Stream).Result[5];
            long duration = reader.File.LabBook.RecordingDuration;
            Guid fileID = reader.File.FileID.InstanceID;
            reader.Close();

            // Samples 1500..3400 at tick 100 hold 15..34: 20 frames, with each value repeated 4
            // times for the 2x2 ROI.
            Assert.Equal(Enumerable.Range(15, 20).SelectMany(x => Enumerable.Repeat((short)x, 4)), frames);
            Assert.Equal(Enumerable.Range(15, 20), analog);
            Assert.Equal(Enumerable.Range(15, 20).Select(x => (uint)x), digital);
            // Event 3 fires at 2200 and 3200 inside the window; stored time stamps are relative to
            // the start at 1500, giving 700 and 1700.
            Assert.Equal(new long[] { 700, 1700 }, events.Select(e => e.TimeStamp));
            // Spikes at 2300 and 3300 become 800 and 1800 in the same way.
            Assert.Equal(new long[] { 800, 1800 }, spikes.Select(s => s.TimeStamp));
            Assert.Equal(2000, duration);

            // A fresh SettingsIO, wired like the rig's, reads back the settings file written
            // beside the recording.
            SettingsIO settings = Wire(new SettingsIO(), new SettingsDataSource(), new SettingsDigitalEventTool(), new SettingsRecorder("SettingsRecorder", Guid.NewGuid()));
            Assert.True(settings.Read(rig.Recorder.CurrentFileName + "." + FileExtensions.RawDataSetting));
            // The settings file carries the HDF5 file's instance ID, which links the two files.
            Assert.Equal(fileID, settings.Environment.Guid);
            Assert.Equal("CMOS-MEA-Control", settings.Environment.ProgramName);
            Assert.Equal(rig.Recorder.Settings.DefaultRawDataFolder, settings.Recorder.DefaultRawDataFolder);
        }

        [Fact]
        public void Recorder_TimerStopMode_StopsAfterTheRecordTime()
        {
            Rig rig = new Rig();
            // In timer stop mode, recording ends RecordTimerDuration after the start, with no
            // second RecordOnOff.
            rig.Recorder.Settings.StopMode = SettingsRecorder.enStartStopMode.Timer;
            rig.Recorder.Settings.RecordTimerDuration = 1000;

            rig.RecordOnOff();
            rig.Recorder.SetCurrentTime(1500, 2500);
            for (long t = 0; t < 4000; t += 1000)
            {
                rig.Feed(t);
            }
            rig.Recorder.SetCurrentTime(2500, 3500);
            rig.Recorder.SetCurrentTime(3500, 4500);

            Assert.True(rig.Off.WaitOne(10000));
            short[] frames = Frames(rig.File, out long duration);
            Assert.Equal(1000, duration);
            // 1000 of recording at tick 100 is 10 frames, values 15..24.
            Assert.Equal(Enumerable.Range(15, 10).SelectMany(x => Enumerable.Repeat((short)x, 4)), frames);
        }

        [Fact]
        public void Recorder_EventStartMode_StartsOnTheSelectedEvent()
        {
            Rig rig = new Rig();
            rig.Recorder.Settings.StartMode = SettingsRecorder.enStartStopMode.Event;
            ComboBox startEvent = (ComboBox)rig.Recorder.UserInterface.Controls.Find("comboBoxStartEvent", true).Single();
            // Only Event 3 is the trigger. Event 4 fires earlier in each slice (at 1100 here), so
            // the first frame of 12 rather than 11 shows it did not start recording.
            startEvent.SelectedIndex = startEvent.FindStringExact("Event 3");

            rig.RecordOnOff();
            rig.Recorder.SetCurrentTime(1000, 2000);
            // In event start mode, switching on arms the recorder instead of starting it.
            Assert.Equal(Recorder.enState.EventArmed, rig.Recorder.State);
            for (long t = 1000; t < 5000; t += 1000)
            {
                rig.Feed(t);
            }
            // Event 3 at 1200 started the recording during the fed data.
            Assert.Equal(Recorder.enState.On, rig.Recorder.State);
            rig.RecordOnOff();
            rig.Recorder.SetCurrentTime(2500, 3500);
            rig.Recorder.SetCurrentTime(3500, 4500);

            Assert.True(rig.Off.WaitOne(10000));
            short[] frames = Frames(rig.File, out long duration);
            // Start at event 3's time 1200 and stop at 3500 give 2300; the first frame is the
            // sample at 1200, whose value is 12.
            Assert.Equal(2300, duration);
            Assert.Equal(12, frames.First());
        }

        [Fact]
        public void Reader_LoadsRoiWithOffsetCorrectionAndConversionScaling()
        {
            Rig rig = new Rig();
            rig.RecordManually();

            Reader reader = new Reader();
            // With offset correction on, each sensor's values are shifted by its mean and scaled
            // by its conversion factor, as the expected values below show.
            reader.Settings.CorrectSensorOffsets = true;
            // off the thread the recorder's controls gave a WinForms synchronization context
            Assert.True(Task.Run(() => reader.OpenFile(rig.File)).Result);
            Task.Run(() => reader.LoadSelectedSensorDataAsync(new Frame(1, 1, 2, 2), CancellationToken.None)).Wait();
            // Loaded data arrives as doubles in OutSensorData under ROI entity 1.
            DataBlock<double> block = reader.OutSensorData.Entities[1];
            reader.CloseFile();

            // sensor factors 1..4 in [x, y] order; each sensor's mean of 15..34 is 24.5
            Assert.Equal(new[] { 20, 2, 2 }, block.Dims);
            // First frame: (15 − 24.5) × f gives −9.5, −19, −28.5 and −38 for f = 1..4.
            Assert.Equal(new double[] { -9.5, -19, -28.5, -38 }, block.Data.Take(4));
            // The last 4 of the 80 values are frame 20, value 34: (34 − 24.5) × f.
            Assert.Equal(new double[] { 9.5, 19, 28.5, 38 }, block.Data.Skip(76));
        }

        [Fact]
        public void Reader_LoadOfARoiThatWasNotRecordedStillFinishes()
        {
            Rig rig = new Rig();
            rig.RecordManually();

            Reader reader = new Reader();
            bool finished = false;
            // The or-assignment keeps true once Finished has been seen, whatever states follow.
            reader.OutSensorData.EvtState += e => finished |= e.State == DataBufferBase.enState.Finished;
            Assert.True(Task.Run(() => reader.OpenFile(rig.File)).Result);
            // The ROI (10,10)..(12,12) lies outside the recorded 2x2 region; the test only
            // requires the load to end in Finished.
            Task.Run(() => reader.LoadSelectedSensorDataAsync(new Frame(10, 10, 12, 12), CancellationToken.None)).Wait();
            reader.CloseFile();

            Assert.True(finished);
        }

        [Fact]
        public void SettingsRecorder_WriteThenRead_KeepsEverySetting()
        {
            Rig rig = new Rig();
            // Each setting gets a distinct value, so a field lost by Write or Read shows up in the
            // XML comparison.
            SettingsRecorder s = rig.Recorder.Settings;
            s.DefaultFileName = "Slice";
            s.AutoPrefix = SettingsRecorder.enAutoExpansion.Counter;
            s.AutoSuffix = SettingsRecorder.enAutoExpansion.Date;
            s.StartMode = SettingsRecorder.enStartStopMode.Event;
            s.StopMode = SettingsRecorder.enStartStopMode.Event;
            s.ReArmTimer = true;
            s.ReArmEvent = true;
            s.StartTimerDuration = 11;
            s.RecordTimerDuration = 22;
            s.PauseTimerDuration = 33;
            s.StartEventOffset = 44;
            s.StopEventOffset = 55;
            // Event selections go through the view's combo boxes, found by control name anywhere
            // in the user interface.
            foreach (var select in new[] { Tuple.Create("comboBoxStartEvent", "Event 4"), Tuple.Create("comboBoxStopEvent", "Event 3") })
            {
                ComboBox comboBox = (ComboBox)rig.Recorder.UserInterface.Controls.Find(select.Item1, true).Single();
                comboBox.SelectedIndex = comboBox.FindStringExact(select.Item2);
            }
            // The analog stream is switched off, so per-stream record modes are part of the round
            // trip.
            s.SetStreamRecordMode(rig.Source.OutputStreamAnalog.Stream, SettingsRecorder.enRecordMode.Off);

            // a recorder with the same streams, all not recording
            SettingsRecorder r = new SettingsRecorder("SettingsRecorder", Guid.NewGuid());
            r.AddStream(rig.Source.OutputStreamDigital);
            r.AddStream(rig.Source.OutputStreamFrame);
            r.AddStream(rig.Source.OutputStreamAnalog);
            r.AddStream(rig.EventTool.OutputStreamEvent);
            r.AddStream(rig.Spikes);
            r.Read(XmlReader.Create(new StringReader(Xml(s))));

            // Writing r must give the same XML as s.
            Assert.Equal(Xml(s), Xml(r));
        }

        [Fact]
        public void SettingsRecorder_ClearStreamsReleasesTheStreams()
        {
            SettingsRecorder r = new SettingsRecorder("SettingsRecorder", Guid.NewGuid());
            InfoStreamEvent stream = new InfoStreamEvent() { StreamType = enStreamType.Event, Stream = Guid.NewGuid() };
            r.AddStream(stream);
            r.ClearStreams();

            // The test has no assertion and passes if adding the stream again, after ClearStreams
            // and a change to its entities, throws nothing.
            stream.Entities.Add(new InfoEvent() { ID = 1 });
            r.AddStream(stream);
        }

        private static string Xml(SettingsRecorder settings)
        {
            StringBuilder xml = new StringBuilder();
            // Disposing the writer flushes it into the StringBuilder before ToString.
            using (XmlWriter writer = XmlWriter.Create(xml))
            {
                settings.Write(writer);
            }
            return xml.ToString();
        }
    }
}
