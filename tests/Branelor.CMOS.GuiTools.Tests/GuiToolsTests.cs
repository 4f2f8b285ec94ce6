/*
 * Unit tests for the GUI tools: MapCreator colouring, ROI and range handling in SensorArrayView,
 * SettingsMapCreator events after a failed read, VideoCreator output, and ROI editing on MeaField.
 * Each test builds a control without a form and drives it through public calls. Where only mouse
 * input or inner controls would reach a member, it uses reflection instead. It then checks the
 * raised events or the resulting state. The video test also needs an ffprobe executable on the
 * path.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Branelor.CMOS.GuiTools;
using Branelor.DataStream;
using Xunit;

namespace Branelor.CMOS.GuiTools.Tests
{
    public class GuiToolsTests
    {
        [Fact]
        public void MapCreatorColoursTheSensorWithTheHighestValueWithTheTopColour()
        {
            var mapCreator = new MapCreator("Test");
            mapCreator.Settings.Min = 0;
            mapCreator.Settings.Max = 100;
            mapCreator.ChipRegion = new Frame(1, 1, 3, 2);
            // The chip is 3x2 sensors; ROI 4 covers columns 2..3 and rows 1..2, so its 4 values
            // fill the right two columns of the map.
            mapCreator.SensorRois = new Dictionary<int, InfoFrame> { { 4, new InfoFrame { Frame = new Frame(2, 1, 3, 2) } } };
            MapCreator.DataEventArgs result = null;
            mapCreator.EvtData += e => result = e;

            // ROI data column by column: (x2,y1) (x2,y2) (x3,y1) (x3,y2)
            var chunk = new DataChunk<int>(0, 1000, true, new[] { 10, 20, 100, 30 });
            // The packet starts at 1000, the time stamp the result is expected to carry.
            mapCreator.Work(new Dictionary<int, RawDataPacket<int>> { { 4, new RawDataPacket<int>(1000, 2000, new Dictionary<int, DataChunk<int>> { { 0, chunk } }) } });

            Assert.Equal(1000, result.TimeStamp);
            // Value 100 equals Max and sits at sensor (x3,y1), which is pixel (2,0) in zero-based
            // pixels; (x2,y1) holds 10 and must get a different colour.
            Assert.Equal(result.Colors.Last().ToArgb(), result.Map.GetPixel(2, 0).ToArgb());
            Assert.NotEqual(result.Colors.Last().ToArgb(), result.Map.GetPixel(1, 0).ToArgb());
        }

        [Fact]
        public void SensorArrayViewWithValuesAndRoiSetByCodeRaisesTheRoiEventWithThatRegion()
        {
            var view = new SensorArrayView();
            view.SetChipRegion(new Roi(1, 1, 65, 65));
            view.SetMap(new Bitmap(65, 65), false);
            SettingsRois.SetRoisEventArgs set = null;
            view.EvtSetRois += e => set = e;

            // Setting the ROI by code rather than by mouse must still raise EvtSetRois with that
            // region.
            view.SetRois(new List<Roi> { new Roi(5, 6, 3, 2) });

            Assert.Equal(new Roi(5, 6, 3, 2), set.Settings.Values.Single().SensorRegion);
            Assert.Equal(new Roi(5, 6, 3, 2), view.Rois.Single());
        }

        [Fact]
        public void SensorArrayViewTakesANanovoltRangeBelowTheMicrovoltBoxMinimumWithoutThrowing()
        {
            var view = new SensorArrayView();
            view.SignalUnit = new Unit(enUnit.V, -9);
            // The signal is in nV and the colour map in uV, so the range of 500 has to be
            // converted to 0.5 before it reaches the range box.
            view.ColorMapUnit = new Unit(enUnit.V, -6);

            // 500 nV is 0.5 uV, below the range box's minimum of 1
            Assert.Null(Record.Exception(() => view.SetToolStripRange(500)));
        }

        [Fact]
        public void MapCreatorSettingsStillReportMinMaxChangesAfterAFailedRead()
        {
            var settings = new SettingsMapCreator("Spike Tool");
            // Reading a SettingsRecorder element into map creator settings throws; the same
            // settings object is used afterwards.
            Assert.Throws<FieldAccessException>(() => settings.Read(XmlReader.Create(new StringReader("<SettingsRecorder Version=\"1\" />"))));
            SettingsMapCreator.SettingsEventArgs minMax = null;
            settings.EvtMinMax += e => minMax = e;

            // Changing Max after the failed read must still raise EvtMinMax.
            settings.Max = 500;

            Assert.NotNull(minMax);
        }

        [Fact]
        public void VideoCreatorWritesTheFramesAddedToAnMp4OfTheSettingsSize()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".mp4");
            var video = new VideoCreator();
            video.Settings.FrameSize = new Size(320, 240);
            video.Prepare(file);

            video.Start();
            for (int i = 0; i < 4; i++)
            {
                // 65x65 bitmaps are added while the frame size is 320x240, and the time stamps
                // step by 40000.
                video.Add(new Bitmap(65, 65), i * 40000);
            }
            video.Stop();

            // ffprobe prints the stream's width, height and counted frames as one comma-separated
            // line.
            var probe = Process.Start(new ProcessStartInfo("ffprobe", "-v error -count_frames -show_entries stream=width,height,nb_read_frames -of csv=p=0 " + file) { RedirectStandardOutput = true, UseShellExecute = false });
            Assert.Equal("320,240,4", probe.StandardOutput.ReadToEnd().Trim());
        }

        [Fact]
        public void ResizingARoiThatIsNotSelectedReportsThatRoi()
        {
            var view = new SensorArrayView();
            view.SettingsRois.AddRoi(new Roi(5, 5, 2, 2));
            view.SettingsRois.AddRoi(new Roi(20, 20, 2, 2)); // the last added is selected
            MeaField.RoiCursorEventArgs size = null;
            view.EvtRoiCursorSize += e => size = e;

            // ROI 1 is the first added, not the selected one; changing its region must still
            // report ID 1.
            view.SettingsRois.GetRoi(1).SensorRegion = new Roi(5, 5, 4, 3);

            Assert.Equal(1, size.ID);
            Assert.Equal(new Roi(5, 5, 4, 3), size.SensorRegion);
        }

        [Fact]
        public void ShrinkingARoiBesideAnotherIsNotBlocked()
        {
            var view = new SensorArrayView();
            view.SettingsRois.AddRoi(new Roi(5, 5, 4, 2));
            view.SettingsRois.AddRoi(new Roi(10, 5, 2, 2));
            MeaField field = ((MeaFieldView)typeof(SensorArrayView).GetField("meaFieldView", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(view)).MeaField;
            field.SensorSelection = MeaField.enSensorSelection.Multiple;
            // 130 pixels for 65 sensors gives 2 pixels per sensor.
            field.Size = new Size(130, 130);

            // sensors are 2 pixels wide: the first ROI's left border is at pixel 8; drag it 2 sensors to the right
            foreach (var (handler, x) in new[] { ("OnMouseDown", 8), ("OnMouseMove", 13), ("OnMouseUp", 13) })
            {
                // The private mouse handlers are invoked directly: left-button press, move and
                // release at row pixel 10, which lies inside both ROIs' rows 5..6.
                typeof(MeaField).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(field, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, 10, 0) });
            }

            // The left border moves from 5 to 7 while the right border stays at 8, and the
            // neighbour starting at column 10 does not block the shrink.
            Assert.Equal(new Roi(7, 5, 2, 2), view.SettingsRois.GetRoi(1).SensorRegion);
        }
    }
}
