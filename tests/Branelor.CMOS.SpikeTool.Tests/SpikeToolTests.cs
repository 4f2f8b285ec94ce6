/*
 * Tests that feed a SpikeTool synthetic 2x2 frame blocks and check what it reports: spike packets
 * for each Work call, rate-threshold crossing events and accumulated per-sensor counts. Blocks
 * builds a single block keyed 1, as Work receives it, in which chosen sensors spike at -300 over
 * seeded noise of SD 10. Tool returns a tool that is wired, initialized and switched on. The tool
 * keeps state between Work calls, so counts, the spike rate and the sensors picked by
 * ExtractActivityPeaks carry over from the first 200 ms block into the second.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Branelor.CMOS.DeviceSettings;
using Branelor.CMOS.SpikeTool;
using Branelor.DataStream;
using Xunit;

namespace Branelor.CMOS.SpikeTool.Tests
{
    public class SpikeToolTests
    {
        // sensor ID on the 65x65 chip, grid coordinates 1-based, x-major
        static int Id(int gx, int gy) => (gx - 1) * 65 + gy;

        /// <summary>
        /// Box-Muller draw of a standard normal value; 1 - NextDouble lies in (0, 1], so the
        /// logarithm never gets zero.
        /// </summary>
        static double Gauss(Random r) => Math.Sqrt(-2 * Math.Log(1 - r.NextDouble())) * Math.Cos(2 * Math.PI * r.NextDouble());

        /// <summary>
        /// Frame(5, 7, 6, 8) spans columns 5-6 and rows 7-8, so block index (0, 0) is sensor (5, 7)
        /// and index (1, 1) is sensor (6, 8).
        /// </summary>
        static readonly Frame Region = new Frame(5, 7, 6, 8);
        /// <summary>
        /// 4000 samples at this tick make a block 200000 time units long, which the test comments
        /// call 200 ms.
        /// </summary>
        const long Tick = 50;

        // frame block as the data source sends it: n samples from 'from', conversion factor 2
        static Dictionary<int, DataBlock<short>> Blocks(int n, long from, Func<int, int, int, short> value)
        {
            int w = Region.Width, h = Region.Height;
            var ids = new int[w, h];
            var cf = new long[w, h];
            for (int x = 0; x < w; x++)
                for (int y = 0; y < h; y++) { ids[x, y] = Id(Region.Left + x, Region.Top + y); cf[x, y] = 2; }
            // To is derived from n and Tick, so blocks starting at 0 and 200000 follow each other
            // with no gap.
            var block = new DataBlock<short>(new[] { n, w, h }, new DataBlockMeta { From = from, To = from + n * Tick, Tick = Tick, Region = Region, SensorID = ids, ConversionFactor = cf });
            for (int t = 0; t < n; t++)
                for (int x = 0; x < w; x++)
                    for (int y = 0; y < h; y++) block.Set(t, x, y, value(t, x, y));
            return new Dictionary<int, DataBlock<short>> { { 1, block } };
        }

        // the tool wired as Control does: chip settings, the data source's frame stream, Initialize
        static SpikeTool Tool()
        {
            var chip = new SettingsCMOSMea();
            var tool = new SpikeTool(1, "Spike Tool", false);
            tool.SettingsCMosMea = chip;
            tool.OffsetTool.SettingsCMosMea = chip;
            var stream = new InfoStreamFrame { StreamType = enStreamType.Frame, DataSubType = enFrameSubType.CMosSensor, Stream = Guid.NewGuid() };
            tool.Settings.SetInputStream(stream);
            tool.Initialize();
            // The frame entity below reads chip.SensorFrame after this reset, so its reference
            // frame is the nMos16 chip's frame.
            chip.Reset(enChipType.nMos16, "", "");
            var frame = new InfoFrame { ID = 1, Tick = Tick, ReferenceFrame = chip.SensorFrame, Frame = Region };
            stream.Entities.Add(frame);
            tool.On = true;
            return tool;
        }

        [Fact]
        public void SpikesRateCrossingsAndCounts()
        {
            var tool = Tool();
            var spikes = new List<SpikePacket>();
            var events = new List<DataEvent<uint>>();
            tool.EvtSpikeData += e => spikes.Add(e.DataPacket);
            tool.EvtSpikeEvent += e => events.Add(e.Event);
            var r = new Random(1);

            // 200 ms: sensor (5,7) spikes every 200 samples, sensor (6,8) every 800 -> 25 spikes, 125/s; then quiet
            tool.Work(Blocks(4000, 0, (t, x, y) => (short)((x == 0 && y == 0 && t % 200 == 100) || (x == 1 && y == 1 && t % 800 == 300) ? -300 : Math.Round(10 * Gauss(r)))));
            tool.Work(Blocks(4000, 200000, (t, x, y) => (short)Math.Round(10 * Gauss(r))));

            Assert.Equal(new[] { Id(5, 7), Id(6, 8) }, spikes[0].Spikes.Keys.OrderBy(k => k));
            // Each timestamp is the sample index times Tick, counted from From = 0: spikes at
            // samples 100, 300, ..., 3900 give 5000, 15000, ..., 195000.
            Assert.Equal(Enumerable.Range(0, 20).Select(i => (100 + 200L * i) * Tick), spikes[0].Spikes[Id(5, 7)].Select(s => s.TimeStamp));
            Assert.Equal(5, spikes[0].Spikes[Id(6, 8)].Count);
            // The second block holds only noise, so its packet has no sensor entries.
            Assert.Empty(spikes[1].Spikes);
            // rate threshold 100/s: up crossing (1) in the first packet, down crossing (2) in the second, -1 closes each packet
            Assert.Equal(new[] { Tuple.Create(1, 0L), Tuple.Create(-1, 200000L), Tuple.Create(2, 200000L), Tuple.Create(-1, 400000L) },
                events.Select(e => Tuple.Create(e.EventID, e.TimeStamp)));

            // Counts add up over both Work calls, and sensors that only carried noise get no
            // entry.
            Assert.Equal(new Dictionary<int, int> { { Id(5, 7), 20 }, { Id(6, 8), 5 } }, tool.GetAccumulatedSpikesCount());
        }
    
        [Fact]
        public void EvaluatePicksPeakSensorsAndRateFollowsThem()
        {
            var tool = Tool();
            var events = new List<DataEvent<uint>>();
            tool.EvtSpikeEvent += e => events.Add(e.Event);
            var r = new Random(2);
            // (5,7) 20 spikes, (6,8) 5 spikes: only (5,7) reaches the minimum of 10 spikes
            tool.Work(Blocks(4000, 0, (t, x, y) => (short)((x == 0 && y == 0 && t % 200 == 100) || (x == 1 && y == 1 && t % 800 == 300) ? -300 : Math.Round(10 * Gauss(r)))));

            // Uses the spike counts left over from the first Work call.
            tool.ExtractActivityPeaks();

            Assert.Equal(new[] { "5 7 1 1" }, tool.ArrayView.SensorArray.RoisDict.Values.Select(roi => $"{roi.Left} {roi.Top} {roi.Width} {roi.Height}"));
            // now (6,8) fires at 125/s, but the rate counts the selected sensor (5,7) only: it falls below 100/s
            tool.Work(Blocks(4000, 200000, (t, x, y) => (short)(x == 1 && y == 1 && t % 160 == 50 ? -300 : Math.Round(10 * Gauss(r)))));
            // The down crossing is stamped with the start of the second block, 200000.
            Assert.Contains(events, e => e.EventID == 2 && e.TimeStamp == 200000);
        }
    }
}
