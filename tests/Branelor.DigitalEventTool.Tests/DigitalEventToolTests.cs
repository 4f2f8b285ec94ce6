/*
 * Tests for DigitalEventTool: events detected from 16-bit digital input words by per-bit states in
 * OR and AND mode, the event raised at the end of a packet, and the XML round trip of the tool
 * settings. Definition builds a bit-state list set to Ignore except the given bits; Tool wires a
 * single digital channel with ID 1, adds the definitions and calls Start; Packet stamps sample i
 * at from + i * tick. The tool carries the previous word from one Work call to the next, so edges
 * that span two packets are detected.
 */
using Branelor.DataStream;
using Branelor.DigitalEventTool;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Xunit;

namespace Branelor.DigitalEventTool.Tests
{
    public class DigitalEventToolTests
    {
        private const long tick = 50;

        private static EventDefinition Definition(int eventID, enCombineMode mode, int stateCount, params (int bit, enBitState state)[] bits)
        {
            var ed = new EventDefinition { EventID = eventID, DigitalChannelID = 1, Label = "Event " + eventID, CombineMode = mode };
            // Every bit index passed in must be below stateCount; a larger one makes the List
            // indexer below throw.
            ed.BitStates = new List<enBitState>(Enumerable.Repeat(enBitState.Ignore, stateCount));
            foreach (var b in bits)
                ed.BitStates[b.bit] = b.state;
            return ed;
        }

        // the digital-in stream as 017 gives it: one channel with ID 1
        private static DigitalEventTool Tool(bool useUIView, params EventDefinition[] definitions)
        {
            var stream = new InfoStreamAnalog { StreamType = enStreamType.Analog, DataSubType = enAnalogSubType.Digital, Stream = Guid.NewGuid(), Label = "Digital In" };
            stream.Entities.Add(new InfoChannel { ID = 1, GroupID = 1, Label = "DigitalIn 1", Tick = tick, ConversionFactor = 1 });
            var tool = new DigitalEventTool(1, "Digital Event Tool", false, useUIView);
            tool.SetDigitalBits(16);
            Assert.True(tool.Settings.SetInputStream(stream));
            foreach (var ed in definitions)
                tool.Settings.SetEventDefinition(ed);
            tool.Start();
            return tool;
        }

        private static RawDataPacket<uint> Packet(long from, params uint[] values)
        {
            var data = new Dictionary<int, DataChunk<uint>> { { 1, new DataChunk<uint>(1, from, false, values) } };
            // To is one tick past the last sample: from + values.Length * tick.
            return new RawDataPacket<uint>(from, from + values.Length * tick, data);
        }

        private static List<DataEvent<uint>> Collect(DigitalEventTool tool)
        {
            var events = new List<DataEvent<uint>>();
            // Must be subscribed before Work, since events are only gathered as they are raised.
            tool.EvtDetect += e => events.Add(e.DataEvent);
            return events;
        }

        [Fact]
        public void OrModeReportsRisingEdgeOfConfiguredBitAtItsTimestamp()
        {
            var tool = Tool(false, Definition(3, enCombineMode.OR, 16, (2, enBitState.RisingEdge)));
            var events = Collect(tool);

            tool.Work(Packet(1000, 0, 1, 5, 4, 0));
            tool.Work(Packet(1250, 4)); // edge across packets

            // Bit 2 has value 4. Words 0, 1, 5, 4, 0 at 1000-1200 first set it at 5 (1100). The
            // following packet's 4 at 1250 follows the earlier 0, so it is a second rising edge.
            // Info[0] carries the word itself.
            Assert.Equal(new[] { (3, 1100L, 5u), (3, 1250L, 4u) }, events.Select(e => (e.EventID, e.TimeStamp, e.Info[0])));
        }

        [Fact]
        public void AndModeFiresOnEnteringThePatternAndAgainAfterReentering()
        {
            // levels as 008 defines them: bit 0 set and bit 1 unset
            var tool = Tool(false, Definition(2, enCombineMode.AND, 16, (0, enBitState.Set), (1, enBitState.Unset)));
            var events = Collect(tool);

            tool.Work(Packet(0, 1, 1, 0, 5, 3, 1));

            // Words 1, 1, 0, 5, 3, 1 at 0, 50, ..., 250 match "bit 0 set, bit 1 unset" at 1, 1, 5
            // and 1. Events fire only when the pattern is entered: at 0, at 150 after the 0, and
            // at 250 after the 3.
            Assert.Equal(new[] { 0L, 3 * tick, 5 * tick }, events.Select(e => e.TimeStamp));
        }

        [Fact]
        public void WorkRaisesEvtDetectWithEventIdOnTheOutputStreamAndProgress()
        {
            var tool = Tool(true, Definition(7, enCombineMode.OR, 16, (0, enBitState.FallingEdge)));
            tool.NotifyProgess = true;
            var detected = new List<DigitalEventTool.DetectEventArgs>();
            tool.EvtDetect += e => detected.Add(e);

            tool.Work(Packet(100, 1, 0));

            // The falling edge of bit 0 (1 → 0) is stamped 150, and the -1 event carries the
            // packet end 100 + 2 * 50 = 200.
            Assert.Equal(new[] { (7, 150L), (-1, 200L) }, detected.Select(e => (e.DataEvent.EventID, e.DataEvent.TimeStamp)));
            Assert.All(detected, e => Assert.Equal(tool.Settings.OutputStreamEvent.Stream, e.Stream));
        }

        [Fact]
        public void SettingsXmlRoundTripKeepsEventDefinitions()
        {
            // Definitions of different lengths (3 and 16 states) check that each BitStates list is
            // written and read at its own length.
            var tool = Tool(false,
                Definition(1, enCombineMode.AND, 3, (0, enBitState.Set)),
                Definition(2, enCombineMode.OR, 16, (15, enBitState.FallingEdge), (4, enBitState.RisingEdge)));

            var text = new StringBuilder();
            using (var writer = XmlWriter.Create(text, new XmlWriterSettings { Indent = true }))
                tool.Settings.Write(writer);

            var read = new SettingsDigitalEventTool();
            using (var reader = XmlReader.Create(new StringReader(text.ToString())))
                read.Read(reader);

            Assert.Equal(16, read.DigitalBits);
            Assert.Equal(new[] { 1 }, read.SelectableChannels);
            var expected = tool.Settings.GetEventDefinitions().Values.OrderBy(d => d.EventID).ToList();
            var actual = read.GetEventDefinitions().Values.OrderBy(d => d.EventID).ToList();
            // BitStates are joined into strings because List<T> compares by reference, so tuples
            // holding the lists themselves would never be equal.
            Assert.Equal(expected.Select(d => (d.EventID, d.DigitalChannelID, d.Label, d.CombineMode, string.Join(",", d.BitStates))),
                         actual.Select(d => (d.EventID, d.DigitalChannelID, d.Label, d.CombineMode, string.Join(",", d.BitStates))));
            // The output event stream has one entity per event definition ID.
            Assert.Equal(new[] { 1, 2 }, read.OutputStreamEvent.Entities.GetIDs().OrderBy(i => i));
        }

        [Fact]
        public void SettingsXmlRoundTripKeepsTheOutputStream()
        {
            var tool = Tool(false, Definition(1, enCombineMode.AND, 3, (0, enBitState.Set)));
            var id = Guid.NewGuid();
            tool.Settings.SetOutputStreamID(id);
            tool.Settings.SetOutputStreamDataSubType(enEventSubType.StgSideband);

            var text = new StringBuilder();
            using (var writer = XmlWriter.Create(text, new XmlWriterSettings { Indent = true }))
                tool.Settings.Write(writer);

            var read = new SettingsDigitalEventTool();
            using (var reader = XmlReader.Create(new StringReader(text.ToString())))
                read.Read(reader);

            // The stream ID and sub-type set before Write come back after Read, along with the
            // label the output stream was given.
            Assert.Equal((id, enEventSubType.StgSideband, "Digital In Events"),
                         (read.OutputStreamEvent.Stream, read.OutputStreamEvent.DataSubType, read.OutputStreamEvent.Label));
            Assert.Equal(new[] { 1 }, read.OutputStreamEvent.Entities.GetIDs());
        }
    }
}
