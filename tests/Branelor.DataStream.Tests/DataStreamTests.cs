/*
 * Tests for DataStream building blocks: DataQueue delivery order and state events, the StreamItems
 * XML round trip, reading one DataBlock through value, trace, frame and sub-frame views, and
 * InfoFrame conversion factors kept across a frame change. Each test builds its object, changes it
 * and checks the result through the public members.
 */
using Branelor.DataStream;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Xunit;

namespace Branelor.DataStream.Tests
{
    public class DataStreamTests
    {
        [Fact]
        public void DataQueueHandsItemsInOrderAndReportsFinished()
        {
            var queue = new DataQueue<int>();
            var received = new List<int>();
            var states = new List<enDataQueueState>();
            queue.EvtData += (sender, item) => received.Add(item);
            queue.EvtState += (sender, state) => states.Add(state.State);

            // Start comes before Add and Finish closes the queue. The assertions right after
            // Finish expect all five items already delivered and exactly two state events.
            queue.Start();
            for (int i = 1; i <= 5; i++)
            {
                queue.Add(i);
            }
            queue.Finish();

            Assert.Equal(new[] { 1, 2, 3, 4, 5 }, received);
            Assert.Equal(new List<enDataQueueState> { enDataQueueState.Started, enDataQueueState.Finished }, states);
        }

        [Fact]
        public void StreamItemsWriteToXmlAndReadBack()
        {
            var items = new StreamItems<InfoChannel>();
            items.Add(new InfoChannel { ID = 3, GroupID = 2, Label = "Aux 3", Tick = 50, Unit = new Unit(enUnit.V, -9), ConversionFactor = 7 });
            // An empty label is included to check that it reads back as "" and not as null.
            items.Add(new InfoChannel { ID = 4, Label = "" });

            var text = new StringWriter();
            using (var writer = XmlWriter.Create(text, new XmlWriterSettings { Indent = true }))
            {
                writer.WriteStartElement("Root");
                items.Write(writer);
                // The sibling element placed after the items shows where Read leaves the reader.
                writer.WriteElementString("Next", "x");
                writer.WriteEndElement();
            }

            var read = new StreamItems<InfoChannel>();
            using (var reader = XmlReader.Create(new StringReader(text.ToString())))
            {
                // Moves the reader onto Root before handing it to Read.
                reader.Read();
                reader.IsStartElement();
                read.Read(reader);
                // the reader stops on the end of the items, the next sibling follows
                reader.Read();
                reader.IsStartElement();
                Assert.Equal("Next", reader.Name);
            }

            Assert.Equal(new List<int> { 3, 4 }, read.GetIDs());
            InfoChannel channel = read[3];
            Assert.Equal(2, channel.GroupID);
            Assert.Equal("Aux 3", channel.Label);
            Assert.Equal(50, channel.Tick);
            Assert.Equal(new Unit(enUnit.V, -9), channel.Unit);
            Assert.Equal(7, channel.ConversionFactor);
            Assert.Equal("", read[4].Label);
        }

        [Fact]
        public void DataBlockValueComesBackFromFrameTraceAndSubFrame()
        {
            var meta = new DataBlockMeta { Region = new Frame(2, 3, 5, 7) };
            // Dims are (samples, columns, rows); Region (2, 3, 5, 7) gives 4 columns by 5 rows.
            var block = new DataBlock<short>(new[] { 3, 4, 5 }, meta);

            block.Set(1, 2, 3, 42);

            Assert.Equal(42, block.Get(1, 2, 3));
            // Get(x, y) returns the trace of one sensor across all three samples.
            Assert.Equal(new short[] { 0, 42, 0 }, block.Get(2, 3));
            // Get(t) returns one frame flattened column by column: index x * height + y = 2 * 5 +
            // 3 = 13.
            Assert.Equal(42, block.Get(1)[2 * 5 + 3]);
            // Sub-frame (3, 4, 5, 7) is 3 columns by 4 rows; the value at block index (2, 3), grid
            // (4, 6), moves to sub index (4 - 3, 6 - 4) = (1, 2).
            DataBlock<short> sub = block.Get(new Frame(3, 4, 5, 7));
            Assert.Equal(new[] { 3, 3, 4 }, sub.Dims);
            Assert.Equal(42, sub.Get(1, 1, 2));
        }

        [Fact]
        public void InfoFrameConversionFactorsFollowTheFrame()
        {
            var info = new InfoFrame { Frame = new Frame(1, 1, 3, 3) };
            info.SetSensorConversionFactor(2, 3, 7);

            // Moving to Frame(2, 2, 5, 6) resizes the factor array to 4 columns by 5 rows.
            info.Frame = new Frame(2, 2, 5, 6);

            Assert.Equal(4, info.SensorConversionFactors.GetLength(0));
            Assert.Equal(5, info.SensorConversionFactors.GetLength(1));
            info.SetSensorConversionFactor(5, 6, 9);
            // Grid (5, 6) is stored at [5 - 2, 6 - 2] = [3, 4].
            Assert.Equal(9, info.SensorConversionFactors[3, 4]);
            InfoFrame copy = info.Copy();
            // Grid (2, 3) lies in both frames, so its factor of 7 survives the resize and the
            // copy.
            Assert.Equal(7, copy.GetSensorConversionFactor(2, 3));
        }
    }
}
