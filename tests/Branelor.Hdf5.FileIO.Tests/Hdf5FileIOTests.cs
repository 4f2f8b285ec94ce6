/*
 * Tests that recordings written to temporary files with Writer come back unchanged through Reader
 * and Replayer. Most tests build the same recording with WriteRecording, open it, read one kind of
 * stream and compare the result with the static arrays and stream GUIDs that produced it. Writer
 * calls run in a fixed order: Open, then AddAcquisition, then AddStream for each stream before any
 * write to it, and Close last. Frame and analog streams also get AddStreamDatasets on the group
 * that AddStream returns. A Reader's File metadata can still be read after Close, and the tests
 * assert on it at that point.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Branelor.DataStream;
using Branelor.Hdf5.FileIO;
using Xunit;

namespace Branelor.Hdf5.FileIO.Tests
{
    public class Hdf5FileIOTests
    {
        /// <summary>
        /// The GUIDs are created once per test run and shared by every recording, so a reader can
        /// look up the streams of any written file with the same keys.
        /// </summary>
        private static readonly Guid FrameStream = Guid.NewGuid(), AnalogStream = Guid.NewGuid(),
            EventStream = Guid.NewGuid(), SpikeStream = Guid.NewGuid(), TimeValueStream = Guid.NewGuid();
        /// <summary>
        /// Frame samples 1 to 24: written as two blocks of 12 values, each block two frames of 2 ×
        /// 3.
        /// </summary>
        private static readonly short[] Frames = Enumerable.Range(1, 24).Select(x => (short)x).ToArray();
        /// <summary>
        /// Channel1 holds 0 to 9 and Channel2 holds 100 to 109, so each value shows which sample
        /// index it came from, which the ranged read test relies on.
        /// </summary>
        private static readonly int[] Channel1 = Enumerable.Range(0, 10).ToArray();
        private static readonly int[] Channel2 = Enumerable.Range(100, 10).ToArray();

        // A recording as the Recorder writes it: LabBook, an acquisition with a frame stream written in two
        // blocks (2 frames each, region 2x3, tick 50), two analog channels, an event, a spike and a time value.
        private static string WriteRecording()
        {
            // A new GUID name in the temp folder gives each call its own file, so tests that run
            // at the same time never share one.
            string fileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".cmcr");
            Writer writer = new Writer();
            writer.Open(fileName, new FileMeta() { ProgramName = "Test" }, new LabBook() { MeaName = "Chip 7", Tags = new List<string> { "a", "b" } });
            Hdf5Group acquisition = writer.AddAcquisition("Acquisition", new DataSourceMeta());

            InfoStreamFrame frameStream = new InfoStreamFrame() { StreamType = enStreamType.Frame, DataSubType = enFrameSubType.CMosSensor, Stream = FrameStream, Label = "Sensor" };
            // Frame(1, 1, 2, 3) matches the region the first test reads back, and Tick 50 is the
            // value that test finds in the stream metadata.
            frameStream.Entities.Add(new InfoFrame() { ID = 1, Label = "Roi", RawDataType = enRawDataType.Short, Tick = 50, Frame = new Frame(1, 1, 2, 3), ReferenceFrame = new Frame(1, 1, 65, 65), HighPassFilterCutOffFrequency = 0.5m });
            // AddStream returns the stream's group, and AddStreamDatasets fills that group, so the
            // stream has to exist before its datasets.
            writer.AddStreamDatasets(writer.AddStream(acquisition, frameStream), frameStream);
            for (int block = 0; block < 2; block++)
            {
                // Block 0 takes values 1 to 12 and block 1 takes values 13 to 24.
                short[] data = Frames.Skip(block * 12).Take(12).ToArray();
                // Dims {2, 2, 3} are two frames of 2 × 3. Block b spans 100·b to 100·b + 100, so
                // the two blocks cover 0 to 200 without a gap, which is the From and To the reader
                // reports.
                writer.WriteDataBlock(FrameStream, 1, block * 100, block * 100 + 100, new DataBlock<short>(ref data, new int[] { 2, 2, 3 }, new DataBlockMeta()));
            }

            InfoStreamAnalog analogStream = new InfoStreamAnalog() { StreamType = enStreamType.Analog, Stream = AnalogStream, Label = "Analog" };
            analogStream.Entities.Add(new InfoChannel() { ID = 1, Label = "ch1", RawDataType = enRawDataType.Int, Tick = 100, LowPassFilterCutOffFrequency = 3500.5m });
            analogStream.Entities.Add(new InfoChannel() { ID = 2, Label = "ch2", RawDataType = enRawDataType.Int, Tick = 100 });
            writer.AddStreamDatasets(writer.AddStream(acquisition, analogStream), analogStream);
            // Both channels are written in one call. With Tick 100, the ranged read test finds
            // sample i at time 100·i.
            writer.WriteChannel(AnalogStream, 0, new Dictionary<int, int[]> { { 1, Channel1 }, { 2, Channel2 } });

            InfoStreamEvent eventStream = new InfoStreamEvent() { StreamType = enStreamType.Event, DataSubType = enEventSubType.DigitalPort, Stream = EventStream, Label = "Events" };
            InfoEvent infoEvent = new InfoEvent() { ID = 3, Label = "Trigger", RawDataType = enRawDataType.UInt };
            // The event entity gets one source channel keyed 1. Another test writes the same
            // entity without one.
            infoEvent.SourceChannels.Add(1, new InfoChannel());
            eventStream.Entities.Add(infoEvent);
            writer.AddStream(acquisition, eventStream);
            // One event at time 500 with duration 40 and payload 7, which are the values the
            // second test expects.
            writer.WriteEvent(EventStream, 3, 500, 40, new uint[] { 7 });

            InfoStreamSpike spikeStream = new InfoStreamSpike() { StreamType = enStreamType.Spike, DataSubType = enSpikeSubType.Single, Stream = SpikeStream, Label = "Spikes" };
            // The waveform written below has four values, the same count as (PreInterval +
            // PostInterval) / Tick = 200 / 50.
            spikeStream.Entities.Add(new InfoSpike() { ID = 5, Label = "Unit", PreInterval = 100, PostInterval = 100, Tick = 50, DataType = enRawDataType.Double });
            writer.AddStream(acquisition, spikeStream);
            writer.WriteSpike(SpikeStream, 5, 700, new double[] { 1.5, 2, 3, 4 });

            InfoStreamTimeValue timeValueStream = new InfoStreamTimeValue() { StreamType = enStreamType.TimeValue, DataSubType = enTimeValueSubType.Analyzer, Stream = TimeValueStream, Label = "Values" };
            // SourceStream points at the spike stream, and the second test checks it after reading
            // the metadata back.
            InfoTimeValue infoTimeValue = new InfoTimeValue() { ID = 9, Label = "Rate", DataType = enRawDataType.Double, SourceStream = SpikeStream };
            infoTimeValue.SourceChannels.Add(5, new InfoChannel());
            timeValueStream.Entities.Add(infoTimeValue);
            writer.AddStream(acquisition, timeValueStream);
            writer.WriteTimeValue(TimeValueStream, 9, 800, 2.5);

            // The duration of 200 equals the end of the second frame block, and the LabBook
            // reports it as RecordingDuration.
            writer.UpdateAcquisitionDuration(200);
            writer.Close();
            return fileName;
        }

        [Fact]
        public void Reader_ReadsLabBookAndFrameStream()
        {
            Reader reader = new Reader();
            // Open returns true when the file could be read.
            Assert.True(reader.Open(WriteRecording()));

            Assert.Equal("Chip 7", reader.File.LabBook.MeaName);
            Assert.Equal(new[] { "a", "b" }, reader.File.LabBook.Tags);
            Assert.Equal(200, reader.File.LabBook.RecordingDuration);
            Assert.Equal(50, reader.File.Acquisition.SensorData[FrameStream].DataIO[1][1].Meta.Tick);

            // Reading the whole region merges both blocks: the dims become {4, 2, 3}, the data is
            // 1 to 24 in write order, and From 0 to To 200 spans both blocks. Result blocks until
            // the task completes.
            DataBlock<short> block = reader.ReadSensorDataAsync<short>(FrameStream, 1, 1, new Frame(1, 1, 2, 3)).Result;
            reader.Close();

            Assert.Equal(Frames, block.Data);
            Assert.Equal(new[] { 4, 2, 3 }, block.Dims);
            Assert.Equal(0, block.Meta.From);
            Assert.Equal(200, block.Meta.To);
        }

        [Fact]
        public void Reader_ReadsChannelEventSpikeAndTimeValueStreams()
        {
            Reader reader = new Reader();
            Assert.True(reader.Open(WriteRecording()));

            Dictionary<int, int[]> channels = reader.ReadChannelDataAsync<int>(AnalogStream, 1).Result;
            // Each result is a dictionary keyed by entity ID, and Single asserts that exactly one
            // item was written for that ID.
            DataEvent<uint> evt = reader.ReadEventsAsync<uint>(EventStream).Result[3].Single();
            DataSpike spike = reader.ReadSpikesAsync(SpikeStream).Result[5].Single();
            DataTimeValue value = reader.ReadTimeValuesAsync(TimeValueStream).Result[9].Single();
            InfoTimeValue info = reader.File.Acquisition.TimeValueData[TimeValueStream].DataIO.Meta[9];
            // a failing read is reported, not answered with nothing
            Assert.Throws<AggregateException>(() => reader.ReadSpikesAsync(Guid.NewGuid()).Result);
            reader.Close();

            Assert.Equal(Channel1, channels[1]);
            Assert.Equal(Channel2, channels[2]);
            // Boxing into object[] makes the comparison check types as well as values, so the
            // timestamp and duration must be long (500L, 40L) and the payload uint (7u).
            Assert.Equal(new object[] { 500L, 40L, 7u }, new object[] { evt.TimeStamp, evt.Duration, evt.Info.Single() });
            Assert.Equal(700, spike.TimeStamp);
            Assert.Equal(new double[] { 1.5, 2, 3, 4 }, spike.Waveform);
            // The timestamp is expected as long and the value as double.
            Assert.Equal(new object[] { 800L, 2.5 }, new object[] { value.TimeStamp, value.Value });
            Assert.Equal(SpikeStream, info.SourceStream);
        }

        [Fact]
        public void Reader_ReadsEventAndTimeValueEntitiesWithoutSourceChannels()
        {
            // This recording has no LabBook content and no data, only event and time-value
            // entities with no SourceChannels added.
            string fileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".cmcr");
            Writer writer = new Writer();
            writer.Open(fileName, new FileMeta() { ProgramName = "Test" }, new LabBook());
            Hdf5Group acquisition = writer.AddAcquisition("Acquisition", new DataSourceMeta());
            InfoStreamEvent eventStream = new InfoStreamEvent() { StreamType = enStreamType.Event, DataSubType = enEventSubType.DigitalPort, Stream = EventStream, Label = "Events" };
            eventStream.Entities.Add(new InfoEvent() { ID = 3, Label = "Trigger", RawDataType = enRawDataType.UInt });
            writer.AddStream(acquisition, eventStream);
            InfoStreamTimeValue timeValueStream = new InfoStreamTimeValue() { StreamType = enStreamType.TimeValue, DataSubType = enTimeValueSubType.Analyzer, Stream = TimeValueStream, Label = "Values" };
            timeValueStream.Entities.Add(new InfoTimeValue() { ID = 9, Label = "Rate", DataType = enRawDataType.Double, SourceStream = SpikeStream });
            writer.AddStream(acquisition, timeValueStream);
            writer.Close();

            Reader reader = new Reader();
            Assert.True(reader.Open(fileName));
            // An entity written without source channels must come back with an empty collection,
            // not a missing one.
            Assert.Empty(reader.File.Acquisition.EventData[EventStream].DataIO.Meta[3].SourceChannels);
            Assert.Empty(reader.File.Acquisition.TimeValueData[TimeValueStream].DataIO.Meta[9].SourceChannels);
            reader.Close();
        }

        [Fact]
        public void Reader_ReadsFilterFrequenciesUnderCommaDecimalCulture()
        {
            // The file is written before the culture changes, so only reading runs under the comma
            // culture.
            string fileName = WriteRecording();
            // The culture is saved so the finally block can restore it even if Open throws,
            // leaving later tests on this thread unaffected.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Reader reader = new Reader();
            try
            {
                // de-DE uses a comma as the decimal separator, so 3500.5 and 0.5 only come back
                // exactly if the stored decimals are parsed without depending on the current
                // culture.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                Assert.True(reader.Open(fileName));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
            // First() takes the first entry of the channel stream's DataIO, whose Meta is indexed
            // by channel ID 1.
            InfoChannel channel = reader.File.Acquisition.ChannelData[AnalogStream].DataIO.Values.First().Meta[1];
            InfoFrame frame = reader.File.Acquisition.SensorData[FrameStream].DataIO[1][1].Meta;
            reader.Close();

            Assert.Equal(3500.5m, channel.LowPassFilterCutOffFrequency);
            Assert.Equal(0.5m, frame.HighPassFilterCutOffFrequency);
        }

        [Fact]
        public void Reader_RangedChannelReadReturnsRequestedSamples()
        {
            Reader reader = new Reader();
            Assert.True(reader.Open(WriteRecording()));

            // With sample i at time 100·i, the range 300 to 700 yields the samples at 300, 400,
            // 500 and 600, which are indices 3 to 6; the sample at 700 is not included.
            Dictionary<int, int[]> channels = reader.ReadChannelDataAsync<int>(AnalogStream, 1, 300, 700).Result;
            reader.Close();

            Assert.Equal(new[] { 3, 4, 5, 6 }, channels[1]);
            Assert.Equal(new[] { 103, 104, 105, 106 }, channels[2]);
        }

        [Fact]
        public void Reader_OpenedTwiceKeepsLabBookTagsOnce()
        {
            string fileName = WriteRecording();
            Reader reader = new Reader();
            Assert.True(reader.Open(fileName));
            reader.Close();
            // Opening the same Reader a second time must replace the LabBook tags, not append to
            // them, or the list would read a, b, a, b.
            Assert.True(reader.Open(fileName));
            reader.Close();

            // The assertion runs after Close, so File must still hold the metadata of the last
            // open.
            Assert.Equal(new[] { "a", "b" }, reader.File.LabBook.Tags);
        }

        [Fact]
        public void Writer_WritesSpikeWithSingleWaveform()
        {
            string fileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".cmcr");
            Writer writer = new Writer();
            writer.Open(fileName, new FileMeta(), new LabBook());
            InfoStreamSpike spikeStream = new InfoStreamSpike() { StreamType = enStreamType.Spike, DataSubType = enSpikeSubType.Single, Stream = SpikeStream, Label = "Spikes" };
            // DataType Single is paired with a float[] waveform, unlike the double waveform in
            // WriteRecording.
            spikeStream.Entities.Add(new InfoSpike() { ID = 5, Label = "Unit", PreInterval = 100, PostInterval = 100, Tick = 50, DataType = enRawDataType.Single });
            writer.AddStream(writer.AddAcquisition("Acquisition", new DataSourceMeta()), spikeStream);
            writer.WriteSpike(SpikeStream, 5, 700, new float[] { 1.5f, 2, 3, 4 });
            writer.Close();

            Reader reader = new Reader();
            Assert.True(reader.Open(fileName));
            DataSpike spike = reader.ReadSpikesAsync(SpikeStream).Result[5].Single();
            reader.Close();

            // Only the timestamp is compared, which shows the spike was stored and read back.
            Assert.Equal(700, spike.TimeStamp);
        }

        [Fact]
        public void Replayer_RaisesFrameDataWithWrittenFrames()
        {
            Replayer replayer = new Replayer();
            Assert.True(replayer.Open(WriteRecording()));
            Replayer.FrameDataEventArgs received = null;
            ManualResetEvent done = new ManualResetEvent(false);
            // The handler keeps the latest event args and signals the waiting test thread.
            replayer.EvtFrameData += e => { received = e; done.Set(); };

            replayer.Replay(CancellationToken.None, false);
            // The test waits up to 5 seconds for the first frame event and fails if none arrives.
            Assert.True(done.WaitOne(5000));
            Thread.Sleep(200);
            replayer.Close();

            Assert.Equal(FrameStream, received.Stream);
            // DataPacket is keyed by entity ID. The expected data is all 24 values, so the
            // replayed packet holds both written blocks.
            Assert.Equal(Frames, received.DataPacket[1].Data);
        }
    }
}
