/*
 * Unit tests for the CMOS analysis tools. Each test builds sensor blocks with Block over a small
 * region of the 65x65 chip, using seeded Gaussian noise so the results repeat from run to run,
 * then checks spikes, noise levels, activity maps, traces, offsets, peaks, rate crossings,
 * spike-triggered averages and footprints against values traced from that input. Chip supplies
 * settings reset to nMos16 for tools that need the chip layout. The last two tests chain tools:
 * StaCreator fills a DataBufferSta, and the footprint analysis reads those averages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Branelor.CMOS.Base;
using Branelor.CMOS.DeviceSettings;
using Branelor.CMOS.Tools;
using Branelor.DataStream;
using Branelor.Hdf5.FileIO;
using Xunit;

namespace Branelor.CMOS.Tools.Tests
{
    public class ToolsTests
    {
        // sensor ID on the 65x65 chip, grid coordinates 1-based, x-major
        static int Id(int gx, int gy) => (gx - 1) * 65 + gy;

        static double Gauss(Random r) => Math.Sqrt(-2 * Math.Log(1 - r.NextDouble())) * Math.Cos(2 * Math.PI * r.NextDouble());

        // block over region, n samples from 'from', value(t, col, row); conversion factor 2 everywhere
        static DataBlock<T> Block<T>(Frame region, int n, long from, long tick, Func<int, int, int, T> value)
        {
            int w = region.Width, h = region.Height;
            var ids = new int[w, h];
            var cf = new long[w, h];
            for (int x = 0; x < w; x++)
                for (int y = 0; y < h; y++) { ids[x, y] = Id(region.Left + x, region.Top + y); cf[x, y] = 2; }
            // Dims are (samples, columns, rows), and To = from + n * tick.
            var block = new DataBlock<T>(new[] { n, w, h }, new DataBlockMeta { From = from, To = from + n * tick, Tick = tick, Region = region, SensorID = ids, ConversionFactor = cf });
            for (int t = 0; t < n; t++)
                for (int x = 0; x < w; x++)
                    for (int y = 0; y < h; y++) block.Set(t, x, y, value(t, x, y));
            return block;
        }

        static SettingsCMOSMea Chip()
        {
            var chip = new SettingsCMOSMea();
            chip.Reset(enChipType.nMos16, "", "");
            return chip;
        }

        [Theory]
        [InlineData(enSpikePolarity.Negative, true, false)]
        [InlineData(enSpikePolarity.Positive, false, true)]
        [InlineData(enSpikePolarity.Absolute, true, true)]
        public void SpikeDetectorFindsSpikesOfPolarity(enSpikePolarity polarity, bool neg, bool pos)
        {
            var r = new Random(1);
            // sensor (5,7): -300 at sample 1000; sensor (5,8): +300 at sample 2500; noise SD 10
            var block = Block(new Frame(5, 7, 5, 8), 4000, 1000000, 50, (t, x, y) =>
                (short)(t == 1000 && y == 0 ? -300 : t == 2500 && y == 1 ? 300 : Math.Round(10 * Gauss(r))));
            var detector = new SpikeDetector();
            detector.Settings.Polarity = polarity;
            detector.Settings.SpikeAlignment = enSpikeAlignment.AbsoluteMax;

            var spikes = detector.Process(new Dictionary<int, DataBlock<short>> { { 1, block } }, CancellationToken.None);

            var expected = new List<Tuple<int, long>>();
            // Timestamp = From + sample * tick: 1000000 + 1000 * 50 = 1050000, and for the
            // positive spike 1000000 + 2500 * 50 = 1125000.
            if (neg) expected.Add(Tuple.Create(Id(5, 7), 1000000L + 1000 * 50));
            if (pos) expected.Add(Tuple.Create(Id(5, 8), 1000000L + 2500 * 50));
            // Ordering by timestamp puts the negative spike first whenever both polarities are
            // expected.
            Assert.Equal(expected, spikes.SelectMany(s => s.Value).Select(s => Tuple.Create(s.SensorID, s.TimeStamp)).OrderBy(s => s.Item2));
            foreach (var s in spikes.SelectMany(s => s.Value))
            {
                // The assertion expects 60 samples per waveform, with the peak at index 1000 / 50
                // = 20.
                Assert.Equal((1000 + 2000) / 50, s.Waveform.Length);
                // Waveform values are scaled by the conversion factor of 2: raw -300 becomes -600
                // and raw +300 becomes 600.
                Assert.Equal(s.SensorID == Id(5, 7) ? -600 : 600, s.Waveform[1000 / 50]);
            }
        }

        [Fact]
        public void SpikeDetectorWithDeadTimeBelowOneTickFinishes()
        {
            // dead time 10 us at a 50 us tick; one spike of -300 at sample 100
            var block = Block(new Frame(1, 1, 1, 1), 400, 0, 50, (t, x, y) => (short)(t == 100 ? -300 : t % 2 == 0 ? 10 : -10));
            var detector = new SpikeDetector();
            detector.Settings.DeadTime = 10;
            detector.Settings.ExtractWaveform = false;

            // Runs on a worker task so that a Process call that never returns fails the test after
            // the 10 s wait instead of blocking the run.
            var run = Task.Run(() => detector.Process(new Dictionary<int, DataBlock<short>> { { 1, block } }, CancellationToken.None));

            Assert.True(run.Wait(10000));
            // The single spike at sample 100 is stamped 100 * 50 = 5000.
            Assert.Equal(new[] { 100L * 50 }, run.Result[Id(1, 1)].Select(s => s.TimeStamp));
        }

        [Fact]
        public void SpikeDetectorWithRepeatIntervalStartingOffTheIntervalMeasuresNoise()
        {
            // the first block starts 1 s in, off the 10 s repeat interval and past the 300 ms measuring window
            var block = Block(new Frame(1, 1, 1, 1), 400, 1000000, 50, (t, x, y) => (short)(t == 100 ? -300 : t % 2 == 0 ? 10 : -10));
            var detector = new SpikeDetector();
            detector.Settings.NoiseMeasureTiming = enNoiseMeasureTiming.RepeatInterval;
            detector.Settings.ExtractWaveform = false;

            var spikes = detector.Process(new Dictionary<int, DataBlock<short>> { { 1, block } }, CancellationToken.None);

            // Expects 1000000 + 100 * 50 = 1005000, so the spike is still found when the block
            // starts off the repeat interval.
            Assert.Equal(new[] { 1000000L + 100 * 50 }, spikes[Id(1, 1)].Select(s => s.TimeStamp));
        }

        [Fact]
        public void NoiseBySdAndByMad()
        {
            var r = new Random(2);
            // noise SD 10 with every 20th sample an outlier of 200: the SD grows, the scaled MAD stays near 10
            var block = Block(new Frame(1, 1, 1, 1), 4000, 0, 50, (t, x, y) => t % 20 == 0 ? 200.0 : 10 * Gauss(r));
            var data = new Dictionary<int, DataBlock<double>> { { 1, block } };
            var detector = new SpikeDetector();

            double sd = detector.EstimateNoise(data, enNoiseMeasure.StandardDeviation, CancellationToken.None)[Id(1, 1)];
            double mad = detector.EstimateNoise(data, enNoiseMeasure.MedianAbsoluteDeviation, CancellationToken.None)[Id(1, 1)];

            Assert.InRange(sd, 40, 50);
            Assert.InRange(mad, 9, 12);
        }

        [Theory]
        [InlineData(enActivityType.MaxAmplitude, -520, -520, 460, 460)]
        [InlineData(enActivityType.MeanAmplitude, 76, 80, -40, -36)]
        [InlineData(enActivityType.SpikeCount, 3, 3, 1, 1)]
        public void ActivityExtractorMapsPerRoi(enActivityType type, int lo1, int hi1, int lo2, int hi2)
        {
            var r = new Random(3);
            // 200 ms at 200 us; sensor (3,4): offset 40, spikes -300 at 600, 700, 800; sensor (3,5): offset -20, spike +250 at 650
            var block = Block(new Frame(3, 4, 3, 5), 1000, 0, 200, (t, x, y) => (short)(y == 0
                ? 40 + (t == 600 || t == 700 || t == 800 ? -300 : Math.Round(10 * Gauss(r)))
                : -20 + (t == 650 ? 250 : Math.Round(10 * Gauss(r)))));
            var roi = new InfoFrame { ID = 7, Tick = 200, Frame = new Frame(3, 4, 3, 5) };
            roi.SetSensorConversionFactor(3, 4, 2);
            roi.SetSensorConversionFactor(3, 5, 2);
            var extractor = new ActivityExtractor();
            extractor.Settings.ActivityType = type;
            extractor.Settings.ActivityThresholdFactor = 5;
            // The ROI ID 7 matches the block key passed to Process and the packet key read in
            // EvtData.
            extractor.SensorRois = new Dictionary<int, InfoFrame> { { 7, roi } };
            int[] map = null, sum = null;
            extractor.EvtData += e => map = e.Packets[7].Data[0].Data;
            extractor.EvtSumActivity += e => sum = e.SumActivity;

            extractor.Process(new Dictionary<int, DataBlock<short>> { { 7, block } });

            // map[0] is sensor (3,4) and map[1] is sensor (3,5), following the ROI's row order
            // within its single column.
            Assert.InRange(map[0], lo1, hi1);
            Assert.InRange(map[1], lo2, hi2);
            if (type == enActivityType.SpikeCount)
            {
                // population count per sample, not a running total
                Assert.Equal(4, sum.Sum());
            }
        }

        [Fact]
        public void TraceExtractorReturnsOneChunkPerRoiSensor()
        {
            // Values 100x + 10y + t encode column index, row index and sample, so each trace is
            // distinct.
            var block = Block(new Frame(2, 3, 3, 4), 10, 5000, 50, (t, x, y) => (short)(100 * x + 10 * y + t));
            var extractor = new TraceExtractor();
            extractor.Settings.AddRoi(1, new List<InfoSensor> { new InfoSensor { ID = Id(2, 4), GridX = 2, GridY = 4 }, new InfoSensor { ID = Id(3, 3), GridX = 3, GridY = 3 } });

            var result = extractor.Process(new Dictionary<int, DataBlock<short>> { { 1, block } }, CancellationToken.None);

            var chunks = result[1].Data;
            Assert.Equal(new[] { Id(2, 4), Id(3, 3) }, chunks.Keys.OrderBy(k => k));
            // Sensor (2,4) is column index 0 and row index 1 of Frame(2, 3, 3, 4), hence Get(0,
            // 1).
            Assert.Equal(block.Get(0, 1), chunks[Id(2, 4)].Data);
            Assert.Equal(block.Get(1, 0), chunks[Id(3, 3)].Data);
            // Chunks carry the block's From, 5000.
            Assert.Equal(5000, chunks[Id(3, 3)].TimeStamp);
        }

        [Fact]
        public void OffsetCorrectionSubtractsSetOffset()
        {
            var roi = new InfoFrame { ID = 1, Frame = new Frame(1, 1, 2, 1) };
            roi.SetSensorConversionFactor(1, 1, 2);
            roi.SetSensorConversionFactor(2, 1, 2);
            var correction = new OffsetCorrection { SensorRois = new Dictionary<int, InfoFrame> { { 1, roi } }, SettingsCMosMea = Chip() };
            correction.Set(new Frame(1, 1, 2, 1), new short[,] { { 5 }, { -3 } });
            var packet = new RawDataPacket<int>(0, 10, new Dictionary<int, DataChunk<int>> { { 0, new DataChunk<int>(0, 0, false, new[] { 100, 100 }) } });

            var frame = correction.CorrectFrame(new Dictionary<int, RawDataPacket<int>> { { 1, packet } });

            // CorrectFrame subtracts the offset times the conversion factor: 100 - 5 * 2 = 90 and
            // 100 - (-3) * 2 = 106.
            Assert.Equal(new[] { 90, 106 }, frame[1].Data[0].Data);
            // CorrectTrace subtracts the raw offset of sensor (2,1): 10 - (-3) = 13 and 0 - (-3) =
            // 3.
            Assert.Equal(new short[] { 13, 3 }, correction.CorrectTrace(Id(2, 1), new short[] { 10, 0 }));
        }

        [Fact]
        public void OffsetCorrectionClampsTraceAtShortRange()
        {
            var correction = new OffsetCorrection { SettingsCMosMea = Chip() };
            correction.Set(new Frame(1, 1, 1, 1), new short[,] { { -10 } });

            // 32760 - (-10) = 32770 exceeds 32767 and is clamped to short.MaxValue; 0 - (-10) =
            // 10.
            Assert.Equal(new short[] { short.MaxValue, 10 }, correction.CorrectTrace(Id(1, 1), new short[] { 32760, 0 }));
        }

        [Fact]
        public void OffsetCorrectionKeepsSpikesOfSensorOutsideRois()
        {
            var roi = new InfoFrame { ID = 1, Frame = new Frame(1, 1, 2, 1) };
            var correction = new OffsetCorrection { SensorRois = new Dictionary<int, InfoFrame> { { 1, roi } }, SettingsCMosMea = Chip() };
            // Sensor (3,1) has an offset of 4 but lies outside the ROI's Frame(1, 1, 2, 1).
            correction.Set(new Frame(1, 1, 3, 1), new short[,] { { 5 }, { -3 }, { 4 } });
            var spikes = new Dictionary<int, List<DataSpike>> { { Id(3, 1), new List<DataSpike> { new DataSpike(Id(3, 1), 100, new double[] { -50, 20 }) } } };

            Assert.Equal(new double[] { -50, 20 }, correction.CorrectSpikes(spikes)[Id(3, 1)][0].Waveform);
        }

        [Fact]
        public void PeakFinderFindsSensorsAtPeaksOfCountMap()
        {
            var counts = new Dictionary<int, int>();
            // Each tuple (x, y, c) lays a 3x3 patch with centre c and neighbours c / 2: centres
            // 50, 40 and 5.
            foreach (var peak in new[] { Tuple.Create(10, 10, 50), Tuple.Create(40, 50, 40), Tuple.Create(30, 30, 5) })
                for (int dx = -1; dx <= 1; dx++)
                    for (int dy = -1; dy <= 1; dy++)
                        counts[Id(peak.Item1 + dx, peak.Item2 + dy)] = dx == 0 && dy == 0 ? peak.Item3 : peak.Item3 / 2;
            var finder = new PeakFinder { SettingsCMosMea = Chip() };

            // Only the centres of the two strong patches are returned; the patch with centre 5
            // yields nothing.
            Assert.Equal(new[] { Id(10, 10), Id(40, 50) }, finder.Process(counts).OrderBy(id => id));
        }

        [Fact]
        public void SpikeEventDetectorReportsRateCrossings()
        {
            var detector = new SpikeEventDetector();
            detector.Settings.Threshold = 100;
            // 20 spikes at 0, 1000, ..., 19000.
            var spikes = new Dictionary<int, List<DataSpike>> { { 1, Enumerable.Range(0, 20).Select(i => new DataSpike(1, i * 1000L)).ToList() } };

            var up = detector.DetectEvents(0, 100000, spikes, null);
            var ignored = detector.DetectEvents(100000, 200000, spikes, new List<int> { 2 });

            // 20 spikes in a window of 100000 units give a rate of 200, stored under the window
            // start 0.
            Assert.Equal(200, up.SpikeRates[0]);
            Assert.Equal(SettingsSpikeEventDetector.EventIDposThresholdCrossing, up.Crossings[0]);
            // The second window covers 100000-200000 while every spike timestamp is below 20000;
            // the down crossing is stamped with the window start.
            Assert.Equal(SettingsSpikeEventDetector.EventIDnegThresholdCrossing, ignored.Crossings[100000]);
        }

        [Fact]
        public void SpikeEventDetectorReportsRiseFromZeroAtDefaultThreshold()
        {
            var spikes = new Dictionary<int, List<DataSpike>> { { 1, new List<DataSpike> { new DataSpike(1, 500L) } } };

            var up = new SpikeEventDetector().DetectEvents(0, 100000, spikes, null);

            Assert.Equal(SettingsSpikeEventDetector.EventIDposThresholdCrossing, up.Crossings[0]);
        }

        [Fact]
        public void StaCreatorAveragesWindowsAroundTimestampsInEachRoi()
        {
            // 100 ms at 100 us; peak 10 at 20 ms, peak 30 at 60 ms; a second ROI of one unit with peaks of -6
            var block = Block(new Frame(1, 1, 1, 1), 1000, 0, 100, (t, x, y) => t == 200 ? 10.0 : t == 600 ? 30.0 : t == 201 ? 4.0 : 0.0);
            var timeStamps = new DataBufferTimestamp(new Identifier(), "ts");
            timeStamps.Add(new UnitInfo(1, Id(1, 1), "U1"), new List<long> { 20000, 60000 });
            var sensors = new DataBufferSensor<double>(new Identifier(), "raw");
            sensors.Entities.Add(1, block);
            sensors.Entities.Add(2, Block(new Frame(5, 5, 6, 5), 1000, 0, 100, (t, x, y) => t == 200 || t == 600 ? -6.0 : 0.0));
            var stas = new DataBufferSta();

            new StaCreator().Process(timeStamps, sensors, stas, CancellationToken.None);

            // Keyed by unit 1 and ROI 1; each ROI in the sensor buffer gets its own average.
            var sta = stas.Get(1, 1);
            Assert.Equal(new[] { 40, 1, 1 }, sta.Dims);
            Assert.Equal(20.0, sta.Get(20, 0, 0));
            Assert.Equal(2.0, sta.Get(21, 0, 0));
            Assert.Equal(0.0, sta.Get(19, 0, 0));
            // ROI 2 is Frame(5, 5, 6, 5), two columns and one row; both of its windows hold -6 at
            // column index 1, so their average is -6.
            Assert.Equal(new[] { 40, 2, 1 }, stas.Get(1, 2).Dims);
            Assert.Equal(-6.0, stas.Get(1, 2).Get(20, 1, 0));
        }

        [Fact]
        public void FootprintAnalyzerExtractsFootprintOfTravellingPeak()
        {
            var r = new Random(4);
            var spikeTimes = new List<long> { 15000, 45000, 75000 };
            // region x 10..39, y 20..24; after each spike a peak of -100 travels along rows 21-23 from x=10 to x=35, 50 us per column
            var block = Block(new Frame(10, 20, 39, 24), 2000, 0, 50, (t, x, y) =>
            {
                // Column index x ≤ 25 is grid x 10-35 and row index 1-3 is grid rows 21-23. The
                // peak reaches column index x at x samples after the spike sample: for the spike
                // at 15000, sample 300 + x.
                bool onPath = x <= 25 && y >= 1 && y <= 3 && spikeTimes.Any(s => t == s / 50 + x);
                return (onPath ? -100 : 0) + Gauss(r);
            });
            var timeStamps = new DataBufferTimestamp(new Identifier(), "ts");
            var unit = new UnitInfo(1, Id(10, 22), "U1");
            timeStamps.Add(unit, spikeTimes);
            // Tick is set on the buffer that StaCreator and the analyzer read.
            var sensors = new DataBufferSensor<double>(new Identifier(), "raw") { Tick = 50 };
            sensors.Entities.Add(1, block);
            var stas = new DataBufferSta();
            new StaCreator().Process(timeStamps, sensors, stas, CancellationToken.None);
            var analyzer = new FootprintAnalyzer { SettingsCMosMea = Chip() };

            // The same analyzer instance receives all three calls, in the order CollectStdDevData,
            // ExtractSpikes, ExtractNetworkLayout.
            analyzer.CollectStdDevData(timeStamps, 1, sensors, CancellationToken.None);
            var spikes = analyzer.ExtractSpikes(stas, CancellationToken.None);
            var footprints = analyzer.ExtractNetworkLayout(spikes, new List<UnitInfo> { unit }, CancellationToken.None);

            // 26 path columns times 3 rows = 78 sensors with a spike; the flat noise of SD 1
            // elsewhere yields none.
            Assert.Equal(26 * 3, spikes[1].Keys.Count);
            var footprint = footprints[1];
            // (10, 22) is the first path column and the middle path row.
            Assert.Equal(Tuple.Create(10.0, 22.0), footprint.SomaCenter);
            var segment = footprint.Axons.Values.Single().Segments.Values.Single();
            Assert.Equal(Tuple.Create(10.0, 22.0), segment.SmoothedPath.First());
            // The path ends at grid x 10 + 25 = 35.
            Assert.Equal(Tuple.Create(35.0, 22.0), segment.SmoothedPath.Last());
            Assert.True(segment.ConductionVelocity > 0);
        }
    }
}
