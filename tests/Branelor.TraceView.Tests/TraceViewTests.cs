/*
 * Tests that feed a TraceView an analog stream of two nV channels, labelled Ch1 and Ch2, and check
 * how the samples are spread over its plots. NewTraceView configures the stream, selects both
 * channels, starts the view and sends one packet. Each test then inspects the series of the plots
 * returned by GetPlot. Values are checked in µV, so 1000 nV reads as 1.0.
 */
using System.Collections.Generic;
using System.Linq;
using Branelor.DataStream;
using Steema.TeeChart.Styles;
using Xunit;

namespace Branelor.TraceView.Tests
{
    public class TraceViewTests
    {
        // Two channels in nV, one sample per ms; the plots show µV.
        private static TraceView NewTraceView(enMode mode)
        {
            var view = new TraceView(1, "Analog", false);
            view.Settings.Mode = mode;
            var stream = new InfoStreamAnalog { StreamType = enStreamType.Analog };
            foreach (int id in new[] { 1, 2 })
            {
                // A conversion factor of 1 and a unit of V with exponent -9 make each raw value a
                // count of nV. A tick of 1000 µs means one sample per ms.
                stream.Entities.Add(new InfoChannel { ID = id, Label = "Ch" + id, ConversionFactor = 1, Tick = 1000, Unit = new Unit(enUnit.V, -9) });
            }
            // The stream must be accepted before entities can be selected.
            // OnlyAnalogStreamsAreAccepted shows that a Frame stream type is refused.
            Assert.True(view.Settings.SetInputStream(stream));
            view.Settings.SelectedEntities = new List<int> { 1, 2 };
            view.Start();
            // One packet covering 0 to 2000 µs, with two samples per channel at 0 and 1 ms.
            view.Work(new Dictionary<int, RawDataPacket<int>>
            {
                { 0, new RawDataPacket<int>(0, 2000, new Dictionary<int, DataChunk<int>>
                    {
                        { 1, new DataChunk<int>(1, 0, true, new[] { 1000, 2000 }) },
                        { 2, new DataChunk<int>(2, 0, true, new[] { 3000, 4000 }) },
                    }) },
            });
            return view;
        }

        private static double[] YValues(Series series)
        {
            // This reads every y value in index order, so the order of the returned values is the
            // plotting order.
            return Enumerable.Range(0, series.Count).Select(i => series.YValues[i]).ToArray();
        }

        [Fact]
        public void WorkShowsEachSelectedEntityInItsOwnPlot()
        {
            TraceView view = NewTraceView(enMode.MultiplePlots);

            Assert.Equal(new[] { 1.0, 2.0 }, YValues(view.View.GetPlot(1).TChart.Series.Single()));
            Assert.Equal(new[] { 3.0, 4.0 }, YValues(view.View.GetPlot(2).TChart.Series.Single()));
            Assert.Equal("Ch2", view.View.GetPlot(2).TChart.Series.Single().Title);
        }

        [Fact]
        public void SinglePlotModeShowsAllEntitiesInOnePlot()
        {
            TraceView view = NewTraceView(enMode.SinglePlot);

            Assert.Null(view.View.GetPlot(2));
            // Both channels share plot 1, one series each with its two samples.
            Assert.Equal(new[] { 2, 2 }, view.View.GetPlot(1).TChart.Series.Select(s => s.Count));
        }

        [Fact]
        public void SinglePlotTakesPacketsThatShareATrace()
        {
            TraceView view = NewTraceView(enMode.SinglePlot);

            // Two packets in one Work call both carry channel 1. The assert expects their samples
            // appended after the first packet's, in key order.
            view.Work(new Dictionary<int, RawDataPacket<int>>
            {
                { 0, new RawDataPacket<int>(2000, 3000, new Dictionary<int, DataChunk<int>> { { 1, new DataChunk<int>(1, 2000, true, new[] { 5000 }) } }) },
                { 1, new RawDataPacket<int>(3000, 4000, new Dictionary<int, DataChunk<int>> { { 1, new DataChunk<int>(1, 3000, true, new[] { 6000 }) } }) },
            });

            Assert.Equal(new[] { 1.0, 2.0, 5.0, 6.0 }, YValues(view.View.GetPlot(1).TChart.Series.First()));
        }

        [Fact]
        public void OnlyAnalogStreamsAreAccepted()
        {
            var view = new TraceView(1, "Analog", false);
            Assert.False(view.Settings.SetInputStream(new InfoStreamAnalog { StreamType = enStreamType.Frame }));
        }
    }
}
