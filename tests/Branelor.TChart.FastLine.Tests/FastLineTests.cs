/*
 * Tests that drive one FastLine scope through its public API and through simulated mouse input,
 * then read the results back from the TeeChart series and axes it owns. Each test builds a fresh
 * scope with NewFastLine, or a raster scope directly, so no state is shared between tests. Mouse
 * tests reach the protected WinForms mouse handlers by reflection, and the rendering test counts
 * strongly blue pixels in a drawn bitmap. Values in µV and s come from signal data in nV and
 * timestamps in µs.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Branelor.DataStream;
using Branelor.TChart.FastLine;
using Steema.TeeChart.Styles;
using Xunit;

namespace Branelor.TChart.FastLine.Tests
{
    public class FastLineTests
    {
        // Default units: signal nV, y axis µV, time µs, x axis s; one sample per ms.
        private static FastLine NewFastLine()
        {
            var fastLine = new FastLine(1, FastLine.enStyle.FastLineTimeSpan);
            // A tick of 1000 µs gives one sample per millisecond, so sample i of a block starting
            // at t µs lies at t/1e6 + i/1000 s.
            fastLine.Settings.Tick = 1000;
            fastLine.Traces.AddTrace(1);
            return fastLine;
        }

        private static Series Trace(FastLine fastLine)
        {
            // Series 0 is the trace added in NewFastLine, because that is the only trace these
            // tests add before reading it.
            return fastLine.TChart.Series[0];
        }

        [Fact]
        public void PacketDataIsPlottedScaledAndAxesFollowIt()
        {
            FastLine fastLine = NewFastLine();
            var packet = new RawDataPacket<int>(2000000, 2003000, new Dictionary<int, DataChunk<int>>
            {
                { 1, new DataChunk<int>(1, 2000000, true, new[] { 10000, 20000, 30000 }) },
            });

            // 10000 nV plots as 10 µV, and the third sample lies at 2 s + 2 ms. The asserts expect
            // the x window to end at the packet end, 2.003 s, and to start 1 s earlier.
            fastLine.AddDataDict(packet.From, packet.Data.ToDictionary(d => d.Key, d => d.Value.Data));

            Assert.Equal(new[] { 10.0, 20.0, 30.0 }, Enumerable.Range(0, 3).Select(i => Trace(fastLine).YValues[i]));
            Assert.Equal(2.002, Trace(fastLine).XValues[2], 9);
            Assert.Equal(1.003, fastLine.XAxisMinimum, 9);
            Assert.Equal(2.003, fastLine.XAxisMaximum, 9);
            // The expected limits 9 and 31 widen the 10 to 30 µV signal by 1 on each side, which
            // is 5% of its 20 µV range.
            fastLine.Zoom.YAdjustSignal();
            Assert.Equal(9, fastLine.TChart.Axes.Left.Minimum, 9);
            Assert.Equal(31, fastLine.TChart.Axes.Left.Maximum, 9);
        }

        [Fact]
        public void TimeSpanStyleKeepsOnlyTheSpan()
        {
            FastLine fastLine = NewFastLine();
            // A span of 10000 µs holds ten 1 ms samples. Of the three blocks at 0, 10 and 20 ms,
            // only the last one should remain, so the first point is at 0.02 s.
            fastLine.Settings.XAxesSpan = 10000;

            for (long block = 0; block < 3; block++)
            {
                fastLine.AddData(1, block * 10000, new int[10]);
            }

            Assert.Equal(10, Trace(fastLine).Count);
            Assert.Equal(0.02, Trace(fastLine).XValues[0], 9);
        }

        [Fact]
        public void PausedScopeDiscardsDataAndStartClearsIt()
        {
            FastLine fastLine = NewFastLine();
            fastLine.AddData(1, 0, new int[5]);
            fastLine.Pause = true;
            // Added while paused, so the count stays at the 5 samples from before the pause.
            fastLine.AddData(1, 5000, new int[5]);
            Assert.Equal(5, Trace(fastLine).Count);

            fastLine.Start();
            Assert.Equal(0, Trace(fastLine).Count);
            // After Start clears the trace, the asserted axis maximum is 1 s.
            Assert.Equal(1, fastLine.XAxisMaximum, 9);
        }

        [Fact]
        public void CsvExportHoldsVisibleTracesOnly()
        {
            FastLine fastLine = NewFastLine();
            fastLine.Traces.AddTrace(2);
            fastLine.AddDataDict(0, new Dictionary<int, int[]> { { 1, new[] { 1000 } }, { 2, new[] { 2000 } } });
            fastLine.Traces.SetTraceVisibility(1, false);

            // Skip(1) drops the header line. With trace 1 hidden, the only row is time 0 and trace
            // 2's 2000 nV as 2 µV.
            Assert.Equal(new[] { "0,2" }, fastLine.GetData().Split('\n').Skip(1));
        }

        [Fact]
        public void DraggedCursorReportsItsValueInSignalUnits()
        {
            FastLine fastLine = NewFastLine();
            fastLine.Cursors.AddCursor(1, CursorTool.enCursorStyle.Horizontal, DashStyle.Solid);
            CursorTool.CursorEventArgs reported = null;
            fastLine.Cursors.EvtCursorChanged += e => reported = e;
            Steema.TeeChart.Axis left = fastLine.TChart.Axes.Left;
            // This is the pixel row of 50 µV on the left axis. The drag goes from the 0 µV row to
            // this row.
            int y = left.CalcYPosValue(50);

            Mouse(fastLine.TChart, "OnMouseDown", left.CalcYPosValue(0));
            Mouse(fastLine.TChart, "OnMouseMove", y);
            Mouse(fastLine.TChart, "OnMouseUp", y);

            Assert.Equal(1, reported.ID);
            // The reported value is the axis value at the release pixel divided by the unit
            // factor, in signal nV. The range allows for pixel rounding around 50000 nV.
            Assert.Equal((long)(left.CalcPosPoint(y) / fastLine.Settings.YAxisUnitFactor), reported.YValue);
            Assert.InRange(reported.YValue, 45000, 55000);
        }

        [Fact]
        public void IntervalWithoutMaxDurationCanBeResized()
        {
            FastLine fastLine = NewFastLine();
            fastLine.Intervals.AddInterval(1, 200000, 400000);
            Interval.IntervalChangedEventArgs reported = null;
            fastLine.Intervals.EvtIntervalChanged += e => reported = e;
            // The interval runs from 200000 to 400000 µs, that is 0.2 to 0.4 s on the bottom axis.
            // Pressing on its right edge and dragging 30 pixels right should move To past 400000.
            int right = fastLine.TChart.Axes.Bottom.CalcXPosValue(0.4);

            Mouse(fastLine.TChart, "OnMouseDown", right, 50);
            Mouse(fastLine.TChart, "OnMouseMove", right + 30, 50);
            Mouse(fastLine.TChart, "OnMouseUp", right + 30, 50);

            Assert.True(reported.To > 400000);
        }

        [Fact]
        public void RenderedAndExportedScopeShowsTheTrace()
        {
            FastLine fastLine = NewFastLine();
            // A ramp of 500 samples from 0 to 49900 nV, so the trace crosses many pixels.
            fastLine.AddData(1, 0, Enumerable.Range(0, 500).Select(i => i * 100).ToArray());

            using (var bitmap = new Bitmap(fastLine.TChart.Width, fastLine.TChart.Height))
            {
                fastLine.TChart.DrawToBitmap(bitmap, new Rectangle(Point.Empty, bitmap.Size));
                Assert.True(TracePixels(bitmap) > 50);
            }
            using (var image = (Bitmap)fastLine.GetImage(FastLine.enImageFormat.png))
            {
                Assert.Equal(fastLine.TChart.Size, image.Size);
                Assert.True(TracePixels(image) > 50);
            }
        }

        [Fact]
        public void AdjustToSignalStartingAtZeroKeepsTheAxisUnit()
        {
            FastLine fastLine = NewFastLine();
            fastLine.AddData(1, 0, new[] { 0, 10000 });

            fastLine.Zoom.YAdjustSignal();

            // The signal spans 0 to 10 µV, and the limits add the same 5% margin of 0.5 on each
            // side.
            Assert.Equal(-0.5, fastLine.TChart.Axes.Left.Minimum, 9);
            Assert.Equal(10.5, fastLine.TChart.Axes.Left.Maximum, 9);
        }

        [Fact]
        public void RemovingARasterTraceMovesTheRowsAboveByTheTraceDistance()
        {
            var fastLine = new FastLine(1, FastLine.enStyle.Raster);
            ((SettingsRasterTrace)fastLine.Settings).TraceDistance = 2;
            fastLine.Traces.AddTraces(new List<int> { 1, 2 });
            fastLine.AddData(2, 1000000, new int[1]);

            fastLine.Traces.RemoveTrace(1);

            Series row = fastLine.TChart.Series.Single();
            Assert.Equal(new[] { 1.0, 1.25, 0.75 }, Enumerable.Range(0, row.Count).Select(i => row.YValues[i]));
        }

        [Fact]
        public void ReadSettingsKeepTheStoredYAxisLimits()
        {
            var stored = new SettingsFastLine();
            // SignalUnit is V with exponent -12. The test checks that YAxesMin and YAxesMax come
            // back unchanged after writing and reading the XML.
            stored.SignalUnit = new Unit(enUnit.V, -12);
            stored.YAxesMin = -5000;
            stored.YAxesMax = 5000;
            var text = new System.Text.StringBuilder();
            using (var writer = System.Xml.XmlWriter.Create(text))
                stored.Write(writer);

            var read = new SettingsFastLine();
            using (var reader = System.Xml.XmlReader.Create(new System.IO.StringReader(text.ToString())))
                read.Read(reader);

            Assert.Equal(-5000, read.YAxesMin);
            Assert.Equal(5000, read.YAxesMax);
        }

        private static int TracePixels(Bitmap bitmap)
        {
            int count = 0;
            for (int x = 0; x < bitmap.Width; x++)
            {
                for (int y = 0; y < bitmap.Height; y++)
                {
                    Color c = bitmap.GetPixel(x, y);
                    // This counts pixels with a blue component above 200 and red and green below
                    // 80 each. The thresholds keep out grey, black and white.
                    count += c.B > 200 && c.R < 80 && c.G < 80 ? 1 : 0;
                }
            }
            return count;
        }

        private static void Mouse(Control control, string handler, int y)
        {
            // Uses a fixed x of 200 pixels, for tests where only the vertical position matters.
            Mouse(control, handler, 200, y);
        }

        private static void Mouse(Control control, string handler, int x, int y)
        {
            // OnMouseDown, OnMouseMove and OnMouseUp are protected on Control, so reflection calls
            // them directly with a left-button event, one click and no wheel delta.
            typeof(Control).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(control, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });
        }
    }
}
