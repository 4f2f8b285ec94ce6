using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Branelor.CMOS.DeviceSettings;
using Branelor.CMOS.GuiTools;
using Branelor.CMOS.SensorArrayTool;
using Xunit;

namespace CMOS_MEA_Control.Tests
{
    // the sensor array tool's SensorSelection as Control joins it: Simulator, chip on, Start, the tool drop-down > SensorSelection
    public class SensorSelectionTests
    {
        static void Press(SensorArrayToolView view, SensorArrayToolView.enCommand command) =>
            ((Delegate)typeof(SensorArrayToolView).GetField("EvtControl", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(view)).DynamicInvoke(new SensorArrayToolView.ControlEventArgs(command));

        // the map's own mouse handler, at the middle of a sensor (1-based)
        static void Mouse(MeaField field, string handler, int sensorX, int sensorY)
        {
            int s = field.Width / 65;
            typeof(MeaField).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(field, new object[] { new MouseEventArgs(MouseButtons.Left, 1, (sensorX - 1) * s + s / 2, (sensorY - 1) * s + s / 2, 0) });
        }

        // waits, handling the window messages that Control's continuations are posted to
        static void WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 200 && !condition(); i++)
            {
                Application.DoEvents();
                Thread.Sleep(50);
            }
            Assert.True(condition());
        }

        static void InSensorSelection(Action<Control, MeaField> test)
        {
            Control control = ControlTests.NewControl();
            control.Initialize();
            try
            {
                control.Device.Set(enDeviceMode.Simulation, enSourceType.Simulator);
                Assert.True(control.Device.SetChipPowerOn(true));
                control.Device.DataSource.StartAcq();
                WaitFor(() => control.ActivityTool.GetSensorActivity().Count == 65 * 65);
                Press(control.SensorArrayTool.View, SensorArrayToolView.enCommand.SwitchToSensorSelectionTool);
                test(control, ControlTests.Find<MeaField>(control.SensorArrayTool.View));
            }
            finally
            {
                ControlTests.StopAndPowerOff(control);
                control.PrepareExit();
            }
        }

        [Fact]
        public void FetchFromActivityTool_MapShowsTheActivity()
        {
            InSensorSelection((control, field) =>
            {
                // switching fetched the activity tool's values: the map shows them in more than one colour
                Bitmap map = (Bitmap)field.BackgroundImage;
                int s = map.Width / 65;
                var colours = Enumerable.Range(0, 65 * 65).Select(i => map.GetPixel(i / 65 * s + s / 2, i % 65 * s + s / 2)).Distinct();
                Assert.True(colours.Count() > 2);
            });
        }

        [Fact]
        public void DrawnRoi_DownloadedToTheDataSource()
        {
            InSensorSelection((control, field) =>
            {
                var downloads = new List<Dictionary<int, Roi>>();
                control.SensorArrayTool.EvtSetAcquisitionRois += e => downloads.Add(e.Rois);

                // a click on the ROI of the current acquisition (the whole chip) removes it; then a drag from (10,10) to (20,20)
                Mouse(field, "OnMouseDown", 30, 30);
                Mouse(field, "OnMouseUp", 30, 30);
                Mouse(field, "OnMouseDown", 10, 10);
                for (int i = 11; i <= 20; i++)
                    Mouse(field, "OnMouseMove", i, i);
                Mouse(field, "OnMouseUp", 20, 20);
                Press(control.SensorArrayTool.View, SensorArrayToolView.enCommand.SensorSelectionDownload);

                Roi roi = Assert.Single(Assert.Single(downloads).Values);
                Assert.Equal((10, 10, 20, 20), (roi.Left, roi.Top, roi.Right, roi.Bottom));
                // the acquisition restarts with frames of that ROI alone
                WaitFor(() => control.State == Control.enAppState.Acquiering && control.ActivityTool.GetSensorActivity().Count == 11 * 11);
                Branelor.DataStream.Frame frame = Assert.Single(control.Device.DataSource.Settings.OutputStreamFrame.Entities).Frame;
                Assert.Equal((10, 10, 20, 20), (frame.Left, frame.Top, frame.Right, frame.Bottom));
            });
        }
    }
}
