/*
 * Two tests of the application settings. One writes a SettingsApp to a temporary XML file and
 * reads it into a second instance, comparing every value it set. The other opens DlgSettingsApp
 * with the raw data folder unset and presses its accept button, expecting neither an OK result nor
 * a written file.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Branelor.CMOS.DeviceSettings;
using Xunit;

namespace CMOS_MEA_Control.Tests
{
    public class SettingsAppTests
    {
        [Fact]
        public void WriteThenRead_KeepsTheValues()
        {
            // A GUID name gives each run a new path, so Read depends on what this Write saved and
            // not on an earlier run.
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

            // A second instance on the same path, so the values can only come back through the
            // file.
            SettingsApp read = new SettingsApp(file);
            Assert.True(read.Read());

            Assert.Equal(("MEA 0042", "/data/raw", "/data/templates", "/data/stim"), (read.DefaultCMOSMEASerialNumber, read.DefaultRawDataFolder, read.DefaultTemplateFolder, read.DefaultStimulationFileFolder));
            Assert.Equal((true, enChipType.CMOS_3EL, true, true), (read.SkipChipDetection, read.EnforceChipType, read.SaveSensorCalibration, read.EnableCurrentRecording));
            // The literal is 7L so the expected tuple's third element is a long, matching the type
            // of the value read back.
            Assert.Equal((false, true, 7L), (read.SpikeTool.Asynchron, read.SpikeTool.QueueLimit, read.SpikeTool.QueueSize));
        }

        [Fact]
        public void DlgSettingsApp_RefusesAMissingFolder()
        {
            // Application Settings with Raw Data Folder left empty and OK pressed; a timer closes the message that names it
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            SettingsApp settings = new SettingsApp(file);
            // The template and stimulation folders get an existing path, so the raw data folder is
            // the one left missing.
            settings.DefaultTemplateFolder = settings.DefaultStimulationFileFolder = Path.GetTempPath();
            // A Windows Forms timer ticks on this thread's message loop, which keeps running while
            // the click's modal message is shown, so it can close that message.
            using (Timer close = new Timer { Interval = 200, Enabled = true })
            using (DlgSettingsApp dlg = new DlgSettingsApp(settings))
            {
                // Every open form except the dialog is closed, which leaves dlg alive for the
                // assertions.
                close.Tick += (sender, e) => Application.OpenForms.Cast<Form>().Where(f => f != dlg).ToList().ForEach(f => f.Close());
                dlg.Show();
                ((Button)dlg.AcceptButton).PerformClick();
                Assert.NotEqual(DialogResult.OK, dlg.DialogResult);
                // The refused settings were not saved.
                Assert.False(File.Exists(file));
            }
        }
    }
}
