/*
 * Checks the chip and data-source settings objects: tick propagation on a sample-rate change,
 * creation of sensor and stimulation sites on Reset, XML write and read of five settings objects
 * in a fixed order, and ADC shift events after a refused template read.
 */
using Branelor.CMOS.DeviceSettings;
using Branelor.DataStream;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Xunit;

namespace Branelor.CMOS.DeviceSettings.Tests
{
    public class DeviceSettingsTests
    {
        private static SettingsDataSource ChipDataSource()
        {
            var dataSource = new SettingsDataSource();
            // ResetChip is given the full 65 by 65 chip frame.
            dataSource.ResetChip(enChipType.CMOS_1EL, new Frame(1, 1, 65, 65));
            return dataSource;
        }

        [Fact]
        public void SampleRateChangeSetsTickOnOutputStreamsAndRaisesEvtTick()
        {
            SettingsDataSource dataSource = ChipDataSource();
            int evtTick = 0, streamTick = 0;
            dataSource.EvtTick += e => evtTick++;
            dataSource.OutputStreamFrame.EvtTick += () => streamTick++;

            // 1000000 / 10000 gives the tick of 100 asserted below, and each event must fire once.
            dataSource.SampleRate = 10000;

            Assert.Equal(100, dataSource.Tick);
            Assert.Equal(100, dataSource.OutputStreamFrame.Entities[1].Tick);
            Assert.Equal(1, evtTick);
            Assert.Equal(1, streamTick);
        }

        [Fact]
        public void ResetForDeviceChipTypeBuildsSensorAndStimulationSites()
        {
            var mea = new SettingsCMOSMea();

            mea.Reset(enChipType.CMOS_1EL, "CMOS_1EL", "0001");

            // (3 - 1) * 65 + 5 = 135: IDs count x-major from 1.
            Assert.Equal((3 - 1) * 65 + 5, mea.GetSensorInfo(3, 5).ID);
            // One sensor site per cell: 65 * 65 = 4225.
            Assert.Equal(65 * 65, mea.SensorSiteInfos.Count);
            Assert.NotEmpty(mea.StimulusSiteInfos);
        }

        [Fact]
        public void SettingsAreWrittenAndReadBackInSequence()
        {
            var device = new SettingsDevice { Mode = enDeviceMode.BranelorDevice, SerialNumber = "SN1" };
            var mea = new SettingsCMOSMea { GroundVoltage = 12 };
            mea.Reset(enChipType.CMOS_1EL, "Chip", "0001");
            SettingsDataSource dataSource = ChipDataSource();
            dataSource.SelectRois(new Dictionary<int, Frame> { { 2, new Frame(3, 4, 10, 12) } });
            var stimulator = new SettingsStimulator();
            stimulator.Stimulators.Add(1, new SettingsStimulus { ID = 1, HWID = 11 });
            stimulator.Stimulators.Add(2, new SettingsStimulus { ID = 2, HWID = 12 });
            var calibration = new SettingsCalibration { MeasureDuration = 4321 };

            var text = new StringWriter();
            using (var writer = XmlWriter.Create(text, new XmlWriterSettings { Indent = true }))
            {
                // Each object writes its own element inside one wrapper, so the reads below must
                // follow the same order through the shared reader.
                writer.WriteStartElement("Settings");
                device.Write(writer);
                mea.Write(writer);
                dataSource.Write(writer);
                stimulator.Write(writer);
                calibration.Write(writer);
                writer.WriteEndElement();
            }

            var device2 = new SettingsDevice();
            var mea2 = new SettingsCMOSMea();
            var dataSource2 = new SettingsDataSource();
            var stimulator2 = new SettingsStimulator();
            var calibration2 = new SettingsCalibration();
            using (var reader = XmlReader.Create(new StringReader(text.ToString())))
            {
                // Read positions the reader on the Settings start element; IsStartElement's result
                // is unused.
                reader.Read();
                reader.IsStartElement();
                device2.Read(reader);
                mea2.Read(reader);
                dataSource2.Read(reader);
                stimulator2.Read(reader);
                calibration2.Read(reader);
            }

            Assert.Equal(enDeviceMode.BranelorDevice, device2.Mode);
            Assert.Equal("SN1", device2.SerialNumber);
            Assert.Equal(enChipType.CMOS_1EL, mea2.Type);
            Assert.Equal(12, mea2.GroundVoltage);
            // ROI 2 survives with its bounds, and the chip subtype comes back with the stream.
            Assert.Equal(new Frame(3, 4, 10, 12), dataSource2.OutputStreamFrame.Entities[2].Frame);
            Assert.Equal(enFrameSubType.CMosSensor, dataSource2.OutputStreamFrame.DataSubType);
            // Stimulators come back with their hardware IDs in insertion order.
            Assert.Equal(new[] { 11, 12 }, stimulator2.Stimulators.Values.Select(s => s.HWID));
            Assert.Equal(4321, calibration2.MeasureDuration);
        }

        [Fact]
        public void RefusedSimulationTemplateLeavesADCShiftEventsOn()
        {
            var text = new StringWriter();
            using (var writer = XmlWriter.Create(text))
            {
                // The template comes from a Simulation-mode device and is read into a
                // BranelorDevice-mode one, which must reject it.
                new SettingsDevice { Mode = enDeviceMode.Simulation }.WriteTemplate(writer);
            }
            var device = new SettingsDevice { Mode = enDeviceMode.BranelorDevice };
            int shift = 0;
            device.EvtADCShift += e => shift = e.ADCShift;

            using (var reader = XmlReader.Create(new StringReader(text.ToString())))
            {
                Assert.ThrowsAny<System.Exception>(() => device.ReadTemplate(reader));
            }
            // After the rejected read, setting ADCShift must still raise EvtADCShift with the new
            // value.
            device.ADCShift = 160000;

            Assert.Equal(160000, shift);
        }
    }
}
