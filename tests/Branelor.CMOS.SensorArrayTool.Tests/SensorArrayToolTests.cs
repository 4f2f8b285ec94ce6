/*
 * Tests the sensor array tool on an nMos16 chip configuration: drawing a value map, automatic ROI
 * selection from spike counts, and the sensor reset commands. Tool builds the tool in the order
 * the tests rely on, with the frame entity added after Initialize and the chip reset. Press and
 * Find reach into the views to simulate button commands and to locate the map control. Results are
 * observed through the tool's events or the drawn bitmap.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Branelor.CMOS.DeviceSettings;
using Branelor.CMOS.GuiTools;
using Branelor.CMOS.SensorArrayTool;
using Branelor.DataStream;
using Xunit;
using Cmd = Branelor.CMOS.SensorArrayTool.SensorArrayTool.SensorResetEventArgs.enCommand;

namespace Branelor.CMOS.SensorArrayTool.Tests
{
    public class SensorArrayToolTests
    {
        // sensor ID on the 65x65 chip, grid coordinates 1-based, x-major
        static int Id(int gx, int gy) => (gx - 1) * 65 + gy;

        // the tool wired as Control does: chip settings, the data source's frame stream, Initialize
        static SensorArrayTool Tool(out InfoStreamFrame stream)
        {
            var chip = new SettingsCMOSMea();
            var tool = new SensorArrayTool(1, "SensorArray Tool", false);
            tool.SettingsCMosMea = chip;
            stream = new InfoStreamFrame { StreamType = enStreamType.Frame, DataSubType = enFrameSubType.CMosSensor, Stream = Guid.NewGuid() };
            tool.Settings.SetInputStream(stream);
            tool.Initialize();
            // The chip is reset to nMos16 after Initialize, and the frame entity using its sensor
            // frame arrives last, at tick 50.
            chip.Reset(enChipType.nMos16, "", "");
            stream.Entities.Add(new InfoFrame { ID = 1, Tick = 50, ReferenceFrame = chip.SensorFrame, Frame = chip.SensorFrame });
            return tool;
        }

        // a button of a view: raises the view's EvtControl with the button's command
        static void Press(object view, object args)
        {
            // Reads the private delegate behind the view's EvtControl event and invokes it with
            // the given command args.
            var handler = (Delegate)view.GetType().GetField("EvtControl", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(view);
            handler.DynamicInvoke(args);
        }

        static T Find<T>(Control parent) where T : Control =>
            parent.Controls.OfType<T>().FirstOrDefault() ?? parent.Controls.Cast<Control>().Select(Find<T>).FirstOrDefault(c => c != null);

        [Fact]
        public void SetSensorValuesDrawsMap()
        {
            var tool = Tool(out _);

            tool.SetSensorValues(SensorArrayTool.enSensorValueType.SpikeCount, new Dictionary<int, int> { { Id(10, 20), 50 }, { Id(40, 30), 20 } });

            var map = (Bitmap)Find<MeaField>(tool.View.SensorArray).BackgroundImage;
            // s is the pixel width of one sensor cell; Pixel samples the centre of each cell.
            int s = map.Width / 65;
            Color Pixel(int gx, int gy) => map.GetPixel((gx - 1) * s + s / 2, (gy - 1) * s + s / 2);
            // range 0 .. median + 7 MAD = 140: three different colours for 0, 20 and 50
            Assert.Equal(3, new[] { Pixel(10, 20), Pixel(40, 30), Pixel(5, 5) }.Distinct().Count());
            // Sensors without a value share one colour.
            Assert.Equal(Pixel(5, 5), Pixel(60, 60));
        }

        [Fact]
        public void AutomaticSelectionDownloadsNonOverlappingRois()
        {
            var tool = Tool(out _);
            // spike counts answer the tool's request for data, as Control does
            var counts = new Dictionary<int, int> { { Id(10, 10), 50 }, { Id(13, 10), 45 }, { Id(40, 30), 40 }, { Id(1, 2), 30 }, { Id(50, 50), 5 } };
            // EvtNeedData is answered inside the handler, so the counts are in place when
            // automatic selection runs.
            tool.EvtNeedData += e => tool.SetSensorValues(SensorArrayTool.enSensorValueType.SpikeCount, counts);
            var downloads = new List<Dictionary<int, Roi>>();
            tool.EvtSetAcquisitionRois += e => downloads.Add(e.Rois);
            tool.Settings.SensorAutoSelectionRoiSize = SettingsSensorArrayTool.enSensorAutoSelectionRoiSize.Size5x5;
            tool.Settings.ActiveTool = SettingsSensorArrayTool.enTool.SensorSelection;

            Press(tool.View.SensorArray, new SensorArrayView.ControlEventArgs(SensorArrayView.enCommand.SensorSelectionAutomatic));
            Press(tool.View, new SensorArrayToolView.ControlEventArgs(SensorArrayToolView.enCommand.SensorSelectionDownload));

            // 5x5 around the peaks with at least 10 spikes, kept on the chip; (13,10) would overlap (10,10)
            Assert.Equal(new[] { "1 1", "8 8", "38 28" },
                Assert.Single(downloads).Values.Select(r => $"{r.Left} {r.Top}").OrderBy(r => r.Length).ThenBy(r => r));
            Assert.All(downloads[0].Values, r => Assert.Equal((5, 5), (r.Width, r.Height)));
        }

        [Fact]
        public void SensorResetWithDurationForTick()
        {
            var tool = Tool(out var stream);
            var resets = new List<SensorArrayTool.SensorResetEventArgs>();
            tool.EvtSensorReset += e => resets.Add(e);
            tool.Settings.ActiveTool = SettingsSensorArrayTool.enTool.SensorReset;

            stream.Entities.First().Tick = 200;
            stream.SendEvtTick(); // 200 us (5 kHz): shortest reset 0.4 ms
            // With repeat off, the first press sends a single reset.
            Press(tool.View, new SensorArrayToolView.ControlEventArgs(SensorArrayToolView.enCommand.SensorResetStartStop));

            tool.View.SetSensorResetRepeat(true);
            // With repeat on, the press starts a repeated reset.
            Press(tool.View, new SensorArrayToolView.ControlEventArgs(SensorArrayToolView.enCommand.SensorResetStartStop));
            tool.SetSensorResetSate(true); // Control: the device reports the repeated reset running
            // With the reset reported as running, the press stops it.
            Press(tool.View, new SensorArrayToolView.ControlEventArgs(SensorArrayToolView.enCommand.SensorResetStartStop));

            Assert.Equal(new[] { Cmd.SingleReset, Cmd.RepeatResetStart, Cmd.RepeatResetStop }, resets.Select(r => r.Command).ToArray());
            // Every command carries the same 400 us derived from tick 200.
            Assert.All(resets, r => Assert.Equal(400, r.ResetDuration));
        }
    }
}
