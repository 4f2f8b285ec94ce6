/*
 * Exercises the activity tool end to end on synthetic data from one small sensor region. Each tool
 * test wires a tool, feeds it frame packets and checks one of four outcomes: per-sensor activity
 * values, the colour map, spike counts against a threshold set through the sensor array view, or
 * the trace views made for regions of interest. Packet builds a single DataBlock whose metadata
 * carries each sensor's chip ID and one fixed conversion factor. Tool attaches the chip settings
 * and both input streams before Initialize, and fills the frame entity afterwards. The remaining
 * tests drive TraceView or SettingsActivityTool on their own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Branelor.CMOS.Activity;
using Branelor.CMOS.Base;
using Branelor.CMOS.DeviceSettings;
using Branelor.CMOS.GuiTools;
using Branelor.DataStream;
using Xunit;

namespace Branelor.CMOS.Activity.Tests
{
    public class ActivityToolTests
    {
        // sensor ID on the 65x65 chip, grid coordinates 1-based, x-major
        static int Id(int gx, int gy) => (gx - 1) * 65 + gy;

        /// <summary>
        /// Box–Muller transform giving a standard normal sample; taking 1 - NextDouble keeps the
        /// log argument in (0, 1], so Math.Log never sees zero.
        /// </summary>
        static double Gauss(Random r) => Math.Sqrt(-2 * Math.Log(1 - r.NextDouble())) * Math.Cos(2 * Math.PI * r.NextDouble());

        /// <summary>
        /// The four IDs the first test expects show this covers columns 3 to 4 and rows 4 to 5, so
        /// Width and Height are 2 and local index (1, 1) is sensor (4, 5).
        /// </summary>
        static readonly Frame Region = new Frame(3, 4, 4, 5);
        static readonly Guid Stream = Guid.NewGuid();
        /// <summary>
        /// With 1000 samples a packet spans 1000 * 200 = 200000 time units, the 200 ms the first
        /// test names.
        /// </summary>
        const long Tick = 200;
        /// <summary>
        /// Activity values come out as raw sample times this factor: the -300 deflection is
        /// expected as -30000.
        /// </summary>
        const long Factor = 100;

        // frame packet as Control hands it to the tool: n samples from 'from'
        static DataPacket Packet(int n, long from, Func<int, int, int, short> value)
        {
            // Each local cell (x, y) maps to grid cell (Region.Left + x, Region.Top + y), which
            // gives its sensor ID; every cell gets the same conversion factor.
            int w = Region.Width, h = Region.Height;
            var ids = new int[w, h];
            var cf = new long[w, h];
            for (int x = 0; x < w; x++)
                for (int y = 0; y < h; y++) { ids[x, y] = Id(Region.Left + x, Region.Top + y); cf[x, y] = Factor; }
            // Dimensions are ordered time, x, y, and To is From plus n ticks, e.g. 1000 samples
            // from 0 end at 200000.
            var block = new DataBlock<short>(new[] { n, w, h }, new DataBlockMeta { From = from, To = from + n * Tick, Tick = Tick, Region = Region, SensorID = ids, ConversionFactor = cf });
            for (int t = 0; t < n; t++)
                for (int x = 0; x < w; x++)
                    for (int y = 0; y < h; y++) block.Set(t, x, y, value(t, x, y));
            // The block is keyed by 1, the same frame ID that Tool gives its InfoFrame.
            return new DataPacket(Stream, new Dictionary<int, DataBlock<short>> { { 1, block } });
        }

        // the tool wired as Control does: chip settings, the data source's frame and analog streams, Initialize
        static ActivityTool Tool()
        {
            // One chip settings object is shared by the tool and its offset tool.
            var chip = new SettingsCMOSMea();
            var tool = new ActivityTool(1, "Activity Tool", false);
            tool.SettingsCMosMea = chip;
            tool.OffsetTool.SettingsCMosMea = chip;
            var frames = new InfoStreamFrame { StreamType = enStreamType.Frame, DataSubType = enFrameSubType.CMosSensor, Stream = Stream };
            tool.Settings.SetInputStream(frames);
            tool.Settings.SetInputStream(new InfoStreamAnalog { StreamType = enStreamType.Analog, Stream = Guid.NewGuid() });
            tool.Initialize();
            // The InfoFrame below takes its reference frame from the chip's SensorFrame after this
            // Reset.
            chip.Reset(enChipType.nMos16, "", "");
            var frame = new InfoFrame { ID = 1, Tick = Tick, ReferenceFrame = chip.SensorFrame, Frame = Region };
            foreach (var l in frame.GetSelectedSensors()) frame.SetSensorConversionFactor(l.X, l.Y, Factor);
            frames.Entities.Add(frame);
            return tool;
        }

        [Fact]
        public void MaxAmplitudeMapAndSensorActivity()
        {
            var tool = Tool();
            var maps = new List<System.Drawing.Bitmap>();
            var r = new Random(1);

            // 200 ms: sensor (4,5) carries a -300 deflection, the others noise of SD 10
            tool.Work(Packet(1000, 0, (t, x, y) => (short)(x == 1 && y == 1 && t == 600 ? -300 : Math.Round(10 * Gauss(r)))));

            // Max-amplitude mode keys the result by sensor ID, exactly the four region sensors.
            var activity = tool.GetSensorActivity();
            Assert.Equal(new[] { Id(3, 4), Id(3, 5), Id(4, 4), Id(4, 5) }, activity.Keys.OrderBy(k => k));
            Assert.Equal(-300 * Factor, activity[Id(4, 5)]);
            // The noise sensors must be non-zero but stay under 60 raw units (6000 after the
            // factor).
            Assert.All(activity.Where(a => a.Key != Id(4, 5)), a => Assert.InRange(Math.Abs(a.Value), 1, 60 * Factor));
            // the map shows the deflection at the sensor (3,4 in the bitmap) darkest
            var map = tool.CurrentActivityMap;
            // Pixel (3, 4) is sensor (4, 5) and pixel (2, 3) is sensor (3, 4): bitmap coordinates
            // are grid coordinates minus one.
            Assert.True(map.GetPixel(3, 4).GetBrightness() < map.GetPixel(2, 3).GetBrightness());
        }

        /// <summary>
        /// With noise of SD 10, a threshold factor of 5 lets the single -300 sample count as one
        /// spike, while 50 counts none.
        /// </summary>
        [Theory]
        [InlineData(5, 1)]
        [InlineData(50, 0)]
        public void ThresholdFromViewCountsSpikes(int factor, int count)
        {
            var tool = Tool();
            // SpikeCount mode makes GetSensorActivity return counts rather than amplitudes.
            tool.Settings.ActivityType = Branelor.CMOS.Tools.enActivityType.SpikeCount;
            var r = new Random(2);

            // The threshold is set on the view only, so the test also checks that it reaches the
            // tool's extraction.
            tool.SensorArrayView.SetActivityThreshold(factor);
            tool.Work(Packet(1000, 0, (t, x, y) => (short)(x == 1 && y == 1 && t == 600 ? -300 : Math.Round(10 * Gauss(r)))));

            Assert.Equal(count, tool.GetSensorActivity()[Id(4, 5)]);
        }

        [Fact]
        public void AddingRoiAddsTraceView()
        {
            var tool = Tool();
            var added = new List<ActivityTool.PlotEventArgs>();
            tool.EvtTracePlotAdded += (s, e) => added.Add(e);

            // The handler is attached first, so exactly one EvtTracePlotAdded must fire for one
            // added ROI.
            tool.SensorArrayView.Settings.AddRoi(new Roi(3, 4, 2, 2));

            var plot = Assert.Single(added);
            Assert.Same(tool.RoiTraceViews[plot.ID], plot.TraceView);
            // No assertion follows: processing a packet with an ROI trace view attached must
            // simply not throw.
            tool.Work(Packet(1000, 0, (t, x, y) => (short)t));
        }

        [Fact]
        public void ZoomTickIsTheSelectedChannelsTick()
        {
            var view = new TraceView(1);
            view.Settings.SelectedZoomChID = 5;

            // The zoom tick must follow the selected channel 5 (tick 50), not the other channel's
            // 200.
            view.UpdateROI(new List<InfoSensor> { new InfoSensor { ID = 5, Tick = 50, ConversionFactor = 1 }, new InfoSensor { ID = 6, Tick = 200, ConversionFactor = 1 } });

            Assert.Equal(50, view.Settings.ZoomDisplay.Tick);
        }

        [Fact]
        public void ZoomChannelInFirstGroupKeepsStimulationData()
        {
            var view = new TraceView(1);
            view.Settings.SelectedZoomChID = 5;
            view.UpdateROI(new Dictionary<int, List<InfoSensor>>
            {
                { 1, new List<InfoSensor> { new InfoSensor { ID = 5, Tick = 50, ConversionFactor = 1 } } },
                { 2, new List<InfoSensor> { new InfoSensor { ID = 6, Tick = 50, ConversionFactor = 1 } } }
            });
            // The zoom channel 5 is in group 1, and the series is added for that group.
            view.AddCustomAxesSeries(1, 500000);

            view.AddCustomAxesData(1, 0, new[] { 1, 2, 3 });

            // The zoom chart is the first control in Panel2 of the view's SplitContainer, and the
            // series just added is the last in it.
            var zoom = (Branelor.TChart.FastLine.FastLine)((System.Windows.Forms.SplitContainer)view.Controls[0]).Panel2.Controls[0];
            Assert.Equal(3, zoom.TChart.Series.Last().Count);
            // scaled without losing the fraction
            Assert.Equal(new[] { 0.5, 1, 1.5 }, Enumerable.Range(0, 3).Select(i => zoom.TChart.Series.Last().YValues[i]));
        }
    
        [Fact]
        public void FailedTemplateReadKeepsTheSettingsUsable()
        {
            // The XML root names another tool's settings, and ReadTemplate is expected to refuse
            // it with FieldAccessException.
            var settings = new SettingsActivityTool("SettingsActivityTool", Guid.NewGuid());
            using (var reader = System.Xml.XmlReader.Create(new System.IO.StringReader("<SettingsSpikeTool Version=\"1\"/>")))
                Assert.Throws<FieldAccessException>(() => settings.ReadTemplate(reader));

            Assert.NotNull(settings.ColorMap);
            Assert.True(settings.Notify);
        }

        [Fact]
        public void TemplateRoundTrip()
        {
            // A fresh settings object with its own Guid reads the written template back, so only
            // the template content carries ActivityType and the decimal threshold.
            var settings = new SettingsActivityTool("SettingsActivityTool", Guid.NewGuid());
            settings.ActivityType = Branelor.CMOS.Tools.enActivityType.SpikeCount;
            settings.ActivityExtractor.ActivityThresholdFactor = 7.5m;
            var text = new System.Text.StringBuilder();
            using (var writer = System.Xml.XmlWriter.Create(text))
                settings.WriteTemplate(writer);

            var read = new SettingsActivityTool("SettingsActivityTool", Guid.NewGuid());
            using (var reader = System.Xml.XmlReader.Create(new System.IO.StringReader(text.ToString())))
                read.ReadTemplate(reader);

            Assert.Equal(Branelor.CMOS.Tools.enActivityType.SpikeCount, read.ActivityType);
            Assert.Equal(7.5m, read.ActivityExtractor.ActivityThresholdFactor);
        }
    }
}
