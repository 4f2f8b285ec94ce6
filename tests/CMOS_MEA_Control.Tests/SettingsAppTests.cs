using System;
using System.IO;
using Branelor.CMOS.DeviceSettings;
using Xunit;

namespace CMOS_MEA_Control.Tests
{
    public class SettingsAppTests
    {
        [Fact]
        public void WriteThenRead_KeepsTheValues()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            SettingsApp written = new SettingsApp(file);
            written.DefaultCMOSMEASerialNumber = "MEA 0042";
            written.DefaultRawDataFolder = "/data/raw";
            written.DefaultTemplateFolder = "/data/templates";
            written.DefaultStimulationFileFolder = "/data/stim";
            written.SkipChipDetection = true;
            written.EnforceChipType = enChipType.CMOS_3EL;
            written.SaveSensorCalibration = true;
            written.EnableCurrentRecording = true;
            written.SpikeTool.Asynchron = false;
            written.SpikeTool.QueueLimit = true;
            written.SpikeTool.QueueSize = 7;
            Assert.True(written.Write());

            SettingsApp read = new SettingsApp(file);
            Assert.True(read.Read());

            Assert.Equal(("MEA 0042", "/data/raw", "/data/templates", "/data/stim"), (read.DefaultCMOSMEASerialNumber, read.DefaultRawDataFolder, read.DefaultTemplateFolder, read.DefaultStimulationFileFolder));
            Assert.Equal((true, enChipType.CMOS_3EL, true, true), (read.SkipChipDetection, read.EnforceChipType, read.SaveSensorCalibration, read.EnableCurrentRecording));
            Assert.Equal((false, true, 7L), (read.SpikeTool.Asynchron, read.SpikeTool.QueueLimit, read.SpikeTool.QueueSize));
        }
    }
}
