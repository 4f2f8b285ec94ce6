using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Branelor.CMOS.DeviceSettings;
using Branelor.CMOS.FileIO;
using Branelor.CMOS.GuiTools;
using Branelor.CMOS.SensorArrayTool;
using Branelor.DataStream;
using Xunit;
using Forms = System.Windows.Forms;
using H5Reader = Branelor.Hdf5.FileIO.Reader;

namespace CMOS_MEA_Control.Tests
{
    public class ControlTests
    {
        // Control as MainForm creates it, with its settings folder (ApplicationData: XDG_CONFIG_HOME under Mono)
        // in a new temporary folder holding an ApplicationSettings.xml whose folders exist, so that the ctor
        // opens no DlgSettingsApp.
        internal static Control NewControl()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", folder);
            string appData = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Northwind Labs\CMOS-MEA-Control");
            Directory.CreateDirectory(appData);
            SettingsApp settings = new SettingsApp(Path.Combine(appData, "ApplicationSettings.xml"));
            settings.DefaultRawDataFolder = settings.DefaultTemplateFolder = settings.DefaultStimulationFileFolder = Directory.CreateDirectory(Path.Combine(folder, "data")).FullName;
            Assert.True(settings.Write());
            Control control = new Control();
            // MainForm docks the ROI trace views the activity tool adds
            control.ActivityTool.EvtTracePlotAdded += (sender, e) => { };
            control.ActivityTool.EvtTracePlotRemove += (sender, e) => { };
            return control;
        }

        static void WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 200 && !condition(); i++)
                Thread.Sleep(50);
            Assert.True(condition());
        }

        // a button of a view: raises its private event with the button's arguments
        static void Press(object view, string evt, object args)
        {
            ((Delegate)view.GetType().GetField(evt, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(view)).DynamicInvoke(args);
        }

        // the device view's Stop and chip power-off buttons; the data source ends the packet it dispatches in between
        internal static void StopAndPowerOff(Control control)
        {
            control.Device.DataSource.StopAcq();
            Thread.Sleep(500);
            control.Device.SetChipPowerOff();
        }

        // the recorder's Record button, on and, after a while, off
        static void Record(Control control, int milliseconds)
        {
            ManualResetEvent off = new ManualResetEvent(false);
            control.Recorder.EvtState += e => { if (e.State == Recorder.enState.Off) off.Set(); };
            MethodInfo record = typeof(UIRecorder).GetMethod("SendCommand", BindingFlags.NonPublic | BindingFlags.Instance);
            record.Invoke(control.Recorder.UserInterface, new object[] { UIRecorder.enCommand.RecordOnOff });
            WaitFor(() => control.State == Control.enAppState.Recording);
            Thread.Sleep(milliseconds);
            record.Invoke(control.Recorder.UserInterface, new object[] { UIRecorder.enCommand.RecordOnOff });
            Assert.True(off.WaitOne(10000));
        }

        internal static T Find<T>(System.Windows.Forms.Control parent) where T : System.Windows.Forms.Control =>
            parent.Controls.OfType<T>().FirstOrDefault() ?? parent.Controls.Cast<System.Windows.Forms.Control>().Select(Find<T>).FirstOrDefault(c => c != null);

        [Fact]
        public void Simulator_FramesReachTheToolsAndARecording()
        {
            Control control = NewControl();
            control.Initialize();
            try
            {
                // Setup > Device > Simulator, the device view's power-on button, an acquisition ROI of 8x6 sensors,
                // Settings > Tools > Spike Tool, the device view's start button
                control.Device.Set(enDeviceMode.Simulation, enSourceType.Simulator);
                Assert.True(control.Device.SetChipPowerOn(true));
                Frame roi = new Frame(10, 10, 17, 15);
                control.Device.DataSource.Settings.SelectRois(new Dictionary<int, Frame> { { 1, roi } });
                control.SpikeTool.On = true;
                int spikePackets = 0;
                control.SpikeTool.EvtSpikeData += e => Interlocked.Increment(ref spikePackets);
                control.Device.DataSource.StartAcq();
                Assert.Equal(Control.enAppState.Acquiering, control.State);

                Record(control, 1000);

                WaitFor(() => spikePackets > 0 && control.ActivityTool.GetSensorActivity().Count == 48);
                // the sensor array tool's "fetch from activity tool": Control hands it the activity, which it maps
                MeaField field = Find<MeaField>(control.SensorArrayTool.View);
                Image map = field.BackgroundImage;
                Press(control.SensorArrayTool.View, "EvtControl", new SensorArrayToolView.ControlEventArgs(SensorArrayToolView.enCommand.SensorSelectionFetchFromActivityTool));
                Assert.NotSame(map, field.BackgroundImage);

                H5Reader reader = new H5Reader();
                Assert.True(reader.Open(control.Recorder.CurrentFileName + "." + Branelor.CMOS.Base.FileExtensions.ControlRawData));
                DataBlock<short> frames = reader.ReadSensorDataAsync<short>(control.Device.DataSource.Settings.OutputStreamFrame.Stream, 1, 1, roi).Result;
                reader.Close();
                // about 1 s at 20 kHz
                Assert.InRange(frames.Dims[0], 10000, 60000);
            }
            finally
            {
                StopAndPowerOff(control);
                control.PrepareExit();
            }
        }

        [Fact]
        public void TemplateIO_WritesAndReadsBackTheToolSettings()
        {
            Control control = NewControl();
            control.Initialize();
            try
            {
                // File > Save Template and Open Template are enabled with the chip on
                control.Device.Set(enDeviceMode.Simulation, enSourceType.Simulator);
                Assert.True(control.Device.SetChipPowerOn(true));
                string file = Path.Combine(control.SettingsApp.DefaultTemplateFolder, "t." + Branelor.CMOS.Base.FileExtensions.ContolTemplate);
                control.ActivityTool.Settings.ActivityType = Branelor.CMOS.Tools.enActivityType.SpikeCount;
                Assert.True(control.TemplateIO.Write(file));
                control.ActivityTool.Settings.ActivityType = Branelor.CMOS.Tools.enActivityType.MaxAmplitude;
                long[,] factors = (long[,])control.Device.DataSource.Settings.OutputStreamFrame.Entities[1].SensorConversionFactors.Clone();

                Assert.True(control.TemplateIO.Read(file));
                Assert.Equal(Branelor.CMOS.Tools.enActivityType.SpikeCount, control.ActivityTool.Settings.ActivityType);
                // the frames keep the conversion factors of the calibration at chip on
                Assert.Equal(factors, control.Device.DataSource.Settings.OutputStreamFrame.Entities[1].SensorConversionFactors);
                // a recording after the template: the recorder writes the streams the template leaves switched on
                control.Device.DataSource.StartAcq();
                Record(control, 500);
            }
            finally
            {
                StopAndPowerOff(control);
                control.PrepareExit();
            }
        }

        [Fact]
        public void TemplateIO_ReadOfAWrongFileRaisesReadError()
        {
            // File > Open Template on a file that is no XML, and on one whose Version is no number
            foreach (string text in new[] { "not a template", "<CMOS-MEA-Control-Template Version=\"x\"/>" })
            {
                string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
                File.WriteAllText(file, text);
                TemplateIO templateIO = new TemplateIO();
                List<TemplateIO.enState> states = new List<TemplateIO.enState>();
                templateIO.EvtState += e => states.Add(e.State);

                Assert.False(templateIO.Read(file));
                Assert.Equal(new[] { TemplateIO.enState.ReadStart, TemplateIO.enState.ReadError }, states.ToArray());
            }
        }

        [Fact]
        public void Control_HandsTheStimulationFolderToTheStimulationTool()
        {
            Control control = NewControl();
            // Define Stimulus > Load/Save open in the Application Settings' stimulation file folder
            Assert.Equal(control.SettingsApp.DefaultStimulationFileFolder, control.StimulationTool.Configuration.PathToStimulusPatternFiles);
        }

        [Fact]
        public void UsbDevice_AnalogChannelsReachTheAnalogChannelView()
        {
            Control control = NewControl();
            control.Initialize();
            try
            {
                control.Device.Set(enDeviceMode.BranelorDevice, enSourceType.SensorChip);
                Assert.True(control.Device.SetChipPowerOn(false));
                List<int> analog = control.Device.DataSource.Settings.InputStreamAnalog.Entities.GetIDs();
                Assert.NotEmpty(analog);
                Assert.Equal(analog, control.AnalogChannelView.Settings.SelectableEntities);
            }
            finally
            {
                control.Device.SetChipPowerOff();
                control.PrepareExit();
            }
        }

        [Fact]
        public void SimulatorThenDataFile_ReplaysTheFileFramesAfterATemplate()
        {
            Control control = NewControl();
            control.Initialize();
            try
            {
                // a recording made with the Recorder from the simulator, the chip switched off
                control.Device.Set(enDeviceMode.Simulation, enSourceType.Simulator);
                Assert.True(control.Device.SetChipPowerOn(true));
                control.Device.DataSource.StartAcq();
                Record(control, 500);
                StopAndPowerOff(control);

                // Setup > Device > Data File; the power-on button opens the file dialog, where the recording is picked
                // Mono's file dialog falls back to the desktop folder when the folder it last used is gone
                Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory));
                control.Device.Set(enDeviceMode.Simulation, enSourceType.DataFile);
                string file = control.Recorder.CurrentFileName + "." + Branelor.CMOS.Base.FileExtensions.ControlRawData;
                Forms.Timer pick = new Forms.Timer { Interval = 200 };
                pick.Tick += (sender, e) =>
                {
                    Forms.ComboBox name = Forms.Application.OpenForms.Cast<Forms.Form>().SelectMany(f => f.Controls.OfType<Forms.ComboBox>()).FirstOrDefault(c => c.DropDownStyle == Forms.ComboBoxStyle.DropDown);
                    if (name != null)
                    {
                        pick.Stop();
                        name.Text = file;
                        ((Forms.Button)name.FindForm().AcceptButton).PerformClick();
                    }
                };
                pick.Start();
                Assert.True(control.Device.SetChipPowerOn(true));
                // File > Save Template and Open Template with the file open: the replay keeps the file's frames
                string template = Path.Combine(control.SettingsApp.DefaultTemplateFolder, "t." + Branelor.CMOS.Base.FileExtensions.ContolTemplate);
                Assert.True(control.TemplateIO.Write(template));
                Assert.True(control.TemplateIO.Read(template));
                int frames = 0;
                control.Device.DataSource.EvtFrameDataBlock += e => Interlocked.Add(ref frames, e.DataPackets.Values.Sum(b => b.Dims[0]));
                control.Device.DataSource.StartAcq();
                WaitFor(() => frames >= 4000);
            }
            finally
            {
                // the chip stays on: a replay tick still running after Stop would find the frames it replays gone
                control.Device.DataSource.StopAcq();
                control.PrepareExit();
            }
        }

        [Fact]
        public void DeviceThenSimulator_SpikeToolOn_DeliversSpikes()
        {
            Control control = NewControl();
            control.Initialize();
            try
            {
                // a simulator run with the spike tool on, stopped and the chip switched off while the spike tool,
                // seconds behind the source, still holds packets in its queue
                control.Device.Set(enDeviceMode.Simulation, enSourceType.Simulator);
                Assert.True(control.Device.SetChipPowerOn(true));
                control.SpikeTool.On = true;
                int spikes = 0;
                long queued = -1;
                control.SpikeTool.EvtSpikeData += e => Interlocked.Add(ref spikes, e.DataPacket.Spikes.Values.Sum(l => l.Count));
                control.SpikeTool.EvtQueueWatchdog += e => queued = e.DataQueueSize;
                control.Device.DataSource.StartAcq();
                WaitFor(() => spikes > 0);
                StopAndPowerOff(control);
                WaitFor(() => queued == 0);

                // device mode: chip on, Settings > Save as Defaults, chip off; Setup > Device > Simulator, chip on, Start
                control.Device.Set(enDeviceMode.BranelorDevice, enSourceType.SensorChip);
                Assert.True(control.Device.SetChipPowerOn(false));
                Assert.True(control.TemplateIO.Write(control.DefaultTemplateFile));
                control.Device.SetChipPowerOff();
                control.Device.Set(enDeviceMode.Simulation, enSourceType.Simulator);
                Assert.True(control.Device.SetChipPowerOn(true));
                spikes = 0;
                control.Device.DataSource.StartAcq();
                WaitFor(() => spikes > 0);
            }
            finally
            {
                StopAndPowerOff(control);
                control.PrepareExit();
            }
        }
    }
}
