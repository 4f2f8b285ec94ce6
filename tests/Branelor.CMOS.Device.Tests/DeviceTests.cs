/*
 * Drives the device layer through three sources: the simulator, replay of a recorded file and the
 * USB device. Simulated and replay tests build a Device and pick mode and source with Set. They
 * then power the chip on or open a file, select regions, subscribe to DataSource events, and
 * bracket StartAcq/StopAcq around polling waits. USB tests use reflection on private fields and
 * methods to reach states such as an interrupted calibration or a finished offset adjustment. They
 * check the sample rate, the ADC shift and the filter coefficients loaded into the hardware.
 * Calibration and Stimulator are also checked, alone or in simulation.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Branelor.CMOS.DeviceSettings;
using Branelor.DataStream;
using Branelor.Hdf5.FileIO;
using Branelor.Usb;
using Xunit;

namespace Branelor.CMOS.Device.Tests
{
    public class DeviceTests
    {
        /// <summary>
        /// Polls up to 100 times at 50 ms, about 5 s, then asserts once more so a timeout fails.
        /// </summary>
        private static void WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 100 && !condition(); i++)
            {
                Thread.Sleep(50);
            }
            Assert.True(condition());
        }

        /// <summary>
        /// Order matters: mode and source first, then power-on, then ROI 1, the frame ID the tests
        /// read from each packet.
        /// </summary>
        private static Device SimulatedChip(Frame roi)
        {
            Device device = new Device();
            device.Set(enDeviceMode.Simulation, enSourceType.Simulator);
            Assert.True(device.SetChipPowerOn(false));
            device.DataSource.Settings.SelectRois(new Dictionary<int, Frame> { { 1, roi } });
            return device;
        }

        [Fact]
        public void Simulator_DeliversRoiBlocksDigitalBitsAndTimeStampsUntilStop()
        {
            // The block dimensions asserted below show the bounds are inclusive: 11 - 2 + 1 = 10
            // columns and 7 - 3 + 1 = 5 rows.
            Frame roi = new Frame(2, 3, 11, 7);
            Device device = SimulatedChip(roi);
            var blocks = new ConcurrentQueue<DataBlock<short>>();
            var digital = new ConcurrentQueue<RawDataPacket<uint>>();
            var stamps = new ConcurrentQueue<long>();
            device.DataSource.EvtFrameDataBlock += e => blocks.Enqueue(e.DataPackets[1]);
            device.DataSource.EvtDigitalInData += e => digital.Enqueue(e.DataPacket);
            device.DataSource.EvtTimeStamp += e => stamps.Enqueue(e.From);

            device.DataSource.StartAcq();
            WaitFor(() => stamps.Count >= 3);
            device.DataSource.StopAcq();
            // The first pause lets in-flight stamps arrive; a count unchanged after a further 500
            // ms shows the stream really stopped.
            Thread.Sleep(300);
            int count = stamps.Count;
            Thread.Sleep(500);

            Assert.Equal(count, stamps.Count);
            // Stamps are 2000 frames * 50 ticks = 100000 apart, matching the block size and tick
            // checked below.
            Assert.Equal(new long[] { 0, 100000, 200000 }, stamps.Take(3));
            DataBlock<short> block = blocks.First();
            Assert.Equal(new[] { 2000, 10, 5 }, block.Dims);
            Assert.Equal(roi, block.Meta.Region);
            Assert.Equal(50, block.Meta.Tick);
            // the first packet holds bit 0 from 1 ms to 6 ms, and nothing after 5 ms but that bit
            uint[] bits = digital.First().Data.Values.Single().Data;
            Assert.Equal(new uint[] { 0, 1, 0 }, new[] { bits[0] & 1, bits[20] & 1, bits[200] });
        }

        [Fact]
        public void Simulator_SineFillsTheSmallerRoi()
        {
            Device device = SimulatedChip(new Frame(2, 3, 11, 7));
            // The signal type is changed after the ROI selection and before StartAcq.
            device.DataSource.Settings.SimulatorSignalType = enSimulatorSignalType.Sinus;
            var blocks = new ConcurrentQueue<DataBlock<short>>();
            device.DataSource.EvtFrameDataBlock += e => blocks.Enqueue(e.DataPackets[1]);

            device.DataSource.StartAcq();
            WaitFor(() => blocks.Count > 0);
            device.DataSource.StopAcq();

            // 1000 µV / 1 µV per step at a 200 ms period: the peak comes at 50 ms, frame 1000
            Assert.Equal(Enumerable.Repeat((short)1000, 50), blocks.First().Get(1000));
        }

        [Fact]
        public void DataFile_ReplaysTheFramesOfARecording()
        {
            // 96 values make 8 frames of 4 * 3 = 12 sensors; 8 frames at tick 50 span the 400
            // written below.
            short[] frames = Enumerable.Range(1, 96).Select(x => (short)x).ToArray();
            string fileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".cmcr");
            Guid stream = Guid.NewGuid();
            Writer writer = new Writer();
            writer.Open(fileName, new FileMeta(), new LabBook() { MeaType = "CMOS_1EL" });
            InfoStreamFrame frameStream = new InfoStreamFrame() { StreamType = enStreamType.Frame, DataSubType = enFrameSubType.CMosSensor, Stream = stream, Label = "Sensor" };
            frameStream.Entities.Add(new InfoFrame() { ID = 1, Label = "Roi", RawDataType = enRawDataType.Short, Tick = 50, Frame = new Frame(1, 1, 4, 3), ReferenceFrame = new Frame(1, 1, 65, 65) });
            writer.AddStreamDatasets(writer.AddStream(writer.AddAcquisition("Acquisition", new DataSourceMeta()), frameStream), frameStream);
            writer.WriteDataBlock(stream, 1, 0, 400, new DataBlock<short>(ref frames, new[] { 8, 4, 3 }, new DataBlockMeta()));
            writer.UpdateAcquisitionDuration(400);
            // The file is closed before replay opens it.
            writer.Close();

            Device device = new Device();
            device.Set(enDeviceMode.Simulation, enSourceType.DataFile);
            // what SetChipPowerOn does once the user has picked the file in OpenDataFile's dialog
            var replayer = (Replayer)typeof(DataSource).GetField("fileReplayer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(device.DataSource);
            Assert.True(replayer.Open(fileName));
            // The chip type set here matches the recording's MeaType; DataFileUpdate follows it.
            device.SettingsCMosMea.Reset(enChipType.CMOS_1EL, "", "");
            device.DataSource.DataFileUpdate();

            // The request runs on another task and is issued before StartAcq; 6 * 50 asks for six
            // frames.
            Task<Dictionary<int, RawDataPacket<short>>> packet = Task.Run(() => device.DataSource.GetRawDataPacket(6 * 50));
            Thread.Sleep(200);
            device.DataSource.StartAcq();
            bool collected = packet.Wait(5000);
            device.DataSource.StopAcq();

            Assert.True(collected);
            Assert.Equal(6, packet.Result[1].Data.Count);
            // Frame 5, counted from 0, holds values 61 to 72.
            Assert.Equal(frames.Skip(5 * 12).Take(12), packet.Result[1].Data[5].Data);
        }

        [Fact]
        public void DataFile_ReplaysASmallerRoiSelectedInARecordingOfOneRoi()
        {
            short[] frames = Enumerable.Range(1, 96).Select(x => (short)x).ToArray();
            string fileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".cmcr");
            Guid stream = Guid.NewGuid();
            Writer writer = new Writer();
            writer.Open(fileName, new FileMeta(), new LabBook() { MeaType = "CMOS_1EL" });
            InfoStreamFrame frameStream = new InfoStreamFrame() { StreamType = enStreamType.Frame, DataSubType = enFrameSubType.CMosSensor, Stream = stream, Label = "Sensor" };
            frameStream.Entities.Add(new InfoFrame() { ID = 1, Label = "Roi", RawDataType = enRawDataType.Short, Tick = 50, Frame = new Frame(1, 1, 4, 3), ReferenceFrame = new Frame(1, 1, 65, 65) });
            writer.AddStreamDatasets(writer.AddStream(writer.AddAcquisition("Acquisition", new DataSourceMeta()), frameStream), frameStream);
            writer.WriteDataBlock(stream, 1, 0, 400, new DataBlock<short>(ref frames, new[] { 8, 4, 3 }, new DataBlockMeta()));
            writer.UpdateAcquisitionDuration(400);
            writer.Close();

            Device device = new Device();
            device.Set(enDeviceMode.Simulation, enSourceType.DataFile);
            var replayer = (Replayer)typeof(DataSource).GetField("fileReplayer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(device.DataSource);
            Assert.True(replayer.Open(fileName));
            device.SettingsCMosMea.Reset(enChipType.CMOS_1EL, "", "");
            device.DataSource.DataFileUpdate();
            // The smaller ROI is selected after DataFileUpdate and covers columns 2–3 and rows 1–2
            // of the recorded 4 by 3 frame.
            device.DataSource.Settings.SelectRois(new Dictionary<int, Frame> { { 1, new Frame(2, 1, 3, 2) } });
            var blocks = new ConcurrentQueue<DataBlock<short>>();
            device.DataSource.EvtFrameDataBlock += e => blocks.Enqueue(e.DataPackets[1]);

            device.DataSource.StartAcq();
            WaitFor(() => blocks.Count > 0);
            device.DataSource.StopAcq();

            // columns 2 and 3, rows 1 and 2 of the first frame
            Assert.Equal(new short[] { 4, 5, 7, 8 }, blocks.First().Get(0));
        }

        [Fact]
        public void UsbDevice_InterruptedSystemCalibrationRestoresTheSampleRate()
        {
            Device device = new Device();
            device.Set(enDeviceMode.BranelorDevice, enSourceType.SensorChip);
            Assert.True(device.SetChipPowerOn(false));
            int sampleRate = device.DataSource.Settings.SampleRate;
            // the user pressed Stop in the calibration monitor, which is closed by now
            typeof(Device).GetField("terminateAutoAdjust", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(device, true);

            typeof(Device).GetMethod("DoAutomaticSystemCalibration", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(device, null);

            Assert.Equal(sampleRate, device.DataSource.Settings.SampleRate);
        }

        [Fact]
        public void SetupDialog_KeepsTheADCInputOffsetThatTheAdjustmentFound()
        {
            Device device = new Device();
            device.Set(enDeviceMode.BranelorDevice, enSourceType.SensorChip);
            Assert.True(device.SetChipPowerOn(false));
            // The dialog's constructor must not overwrite this value, and the next value arrives
            // through a finished-adjustment task state.
            device.SettingsDevice.ADCShift = 160400;

            using (var dialog = new DlgSetupCMosSystem(device))
            {
                Assert.Equal(160400, device.SettingsDevice.ADCShift);
                device.SettingsDevice.ADCShift = 158700;
                // Raises the task state the device reports when an offset adjustment ends; the new
                // shift must outlive the dialog.
                typeof(Device).GetMethod("SendTaskState", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(device, new object[] { 0L, Device.enTaskState.FinishedSensorOffsetAdjustment, "" });
            }

            Assert.Equal(158700, device.SettingsDevice.ADCShift);
        }

        [Fact]
        public void UsbDevice_ConnectsDetectsTheChipStreamsFramesAndLoadsTheFilter()
        {
            Device device = new Device();
            device.Set(enDeviceMode.BranelorDevice, enSourceType.SensorChip);
            // The connection is checked before power-on, which must detect the chip type.
            Assert.True(device.IsConnected());
            Assert.True(device.SetChipPowerOn(false));
            Assert.Equal(enChipType.CMOS_1EL, device.SettingsCMosMea.Type);

            var blocks = new ConcurrentQueue<DataBlock<short>>();
            device.DataSource.EvtFrameDataBlock += e => blocks.Enqueue(e.DataPackets[1]);
            device.DataSource.StartAcq();
            WaitFor(() => blocks.Count > 0);
            device.DataSource.StopAcq();
            // The full 65 by 65 chip, 2000 frames per block.
            Assert.Equal(new[] { 2000, 65, 65 }, blocks.First().Dims);

            device.Filter.SetFilter(FilterFamilyEnumNet.FILTER_FAMILY_BUTTERWORTH, FilterBandEnumNet.FILTER_BAND_HIGH_PASS, new Filter.CutOffFrequency(100000), 2);
            // The private USB device handle is read back by reflection to get the filter
            // coefficients actually loaded.
            var usb = (CCMOSMeaDeviceNet)typeof(Device).GetField("device", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(device);
            CFilterCoefficientsNet loaded = new CFilterConfigurationNet(usb).GetFilterParameter(DacqGroupChannelEnumNet.DACQ_GROUP_CHANNEL_INVERTING_AMPLIFIER, 1)[0];
            CFilterCoefficientsNet designed = new ButterworthFilterHighPassNet(2, 2, 25000, 100, 1).GetBiQuads()[0];
            // The first loaded biquad must equal the first biquad of a reference high-pass
            // Butterworth design.
            Assert.Equal(new[] { designed.B0, designed.B1, designed.B2, designed.A1, designed.A2 }, new[] { loaded.B0, loaded.B1, loaded.B2, loaded.A1, loaded.A2 });
            // The stream entity reports 100, so the CutOffFrequency argument of 100000 ends up as
            // 100 in the settings.
            Assert.Equal(100m, device.DataSource.Settings.OutputStreamFrame.Entities[1].HighPassFilterCutOffFrequency);
        }

        [Fact]
        public void UsbDevice_SensorOffsetAdjustmentEndsAtTheInputOffsetWhereTheSensorsReadZero()
        {
            Device device = new Device();
            device.Set(enDeviceMode.BranelorDevice, enSourceType.SensorChip);
            Assert.True(device.SetChipPowerOn(false));
            var finished = new ManualResetEventSlim();
            device.EvtTaskState += e => { if (e.State == Device.enTaskState.FinishedSensorOffsetAdjustment) finished.Set(); };

            // The adjustment reports completion only through EvtTaskState, so the test waits up to
            // 60 s for it.
            device.AdjustSensorOffset();

            Assert.True(finished.Wait(60000));
            // the stand-in's sensors read zero at 160 mV, 1 ADC unit per 100 µV: the search ends within 50 units
            Assert.InRange(device.SettingsDevice.ADCShift, 155000, 165000);
        }

        [Fact]
        public void Calibration_ConversionFactorFromTheHarmonicRegressionOfTheBathSine()
        {
            // 3000 mV peak-to-peak at 70 Hz: a period of 14280 µs, 119 samples at 120 µs
            Calibration calibration = new Calibration();
            // Amplitude 250 gives 500 units peak to peak, and 3000 mV over 500 units is 6 mV a
            // unit, the expected 6000.
            double[] sine = Enumerable.Range(0, 1000).Select(i => 50 + 250 * Math.Sin(2 * Math.PI * i / 119 + 0.3)).ToArray();
            Random random = new Random(1);
            double[] noise = Enumerable.Range(0, 1000).Select(i => 100 * random.NextDouble()).ToArray();

            // Matched to 6 decimal places.
            Assert.Equal(6000, calibration.ConversionFactor(sine, 120), 6);
            // Uniform noise has no component at the bath frequency, and the factor is expected to
            // fall back to 1.
            Assert.Equal(1, calibration.ConversionFactor(noise, 120));
        }

        [Fact]
        public void Stimulator_UnrollsThePreparedStimulusAndRunsItInSimulation()
        {
            Device device = new Device();
            device.Set(enDeviceMode.Simulation, enSourceType.Simulator);
            Stimulator.UnrolledEventArgs unrolled = null;
            Stimulator.StateEventArgs state = null;
            device.Stimulator.EvtUnrolledStimulus += e => unrolled = e;
            device.Stimulator.EvtState += e => state = e;

            device.Stimulator.PrepareStimulus(1, new ulong[] { 100, 200 }, new[] { 500, -500 }, false);
            // The assertions follow at once, so both events must have fired before StartStimulus
            // returns.
            device.Stimulator.StartStimulus(new List<int> { 1 });

            Assert.Equal(new ulong[] { 100, 200 }, unrolled.Duration);
            Assert.Equal(new[] { 500, -500 }, unrolled.Value);
            Assert.Equal(Stimulator.enState.Running, state.State[1]);
        }
    }
}
