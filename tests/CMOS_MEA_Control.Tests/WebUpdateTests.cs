/*
 * Runs the update check against a local update-info file. The helper writes one offered version
 * into XML, points the settings at that file and compares the offer with the Control assembly's
 * version. The test expects "newer" for a raised minor version and not for an equal one.
 */
using System;
using System.IO;
using Branelor.WebUpdate;
using Xunit;

namespace CMOS_MEA_Control.Tests
{
    public class WebUpdateTests
    {
        // MainForm's start-up check: the program's version against the update info at the settings' address
        static UpdateInfo Check(Version offered)
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            File.WriteAllText(file, "<?xml version=\"1.0\" encoding=\"utf-8\"?><UpdateInfo><Software Name=\"CMOS_MEA_Control\">" +
                "<Version Number=\"" + offered + "\" Level=\"Standard\" File=\"CMOS-MEA-Control-Setup.exe\" /></Software></UpdateInfo>");
            WebUpdateSettings settings = new WebUpdateSettings(SoftwareName.enSoftwareName.CMOS_MEA_Control);
            settings.UpdateInfoAddress = new Uri(file).AbsoluteUri;
            // .Result blocks until the asynchronous check completes.
            return new WebUpdate(settings, typeof(Control).Assembly.GetName().Version.ToString(), false).CheckForUpdate().Result;
        }

        [Fact]
        public void CheckForUpdate_ReportsANewerVersionOnlyWhenOffered()
        {
            Version current = typeof(Control).Assembly.GetName().Version;
            Version newer = new Version(current.Major, current.Minor + 1, 0, 0);

            UpdateInfo info = Check(newer);
            Assert.True(info.HasNewerVersion());
            Assert.Equal(newer, info.NewestVersion.Version);
            Assert.False(Check(current).HasNewerVersion());
        }
    }
}
