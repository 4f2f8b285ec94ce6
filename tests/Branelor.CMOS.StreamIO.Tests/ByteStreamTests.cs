/*
 * Round-trip tests for ByteStream packet framing: one ByteStream writes spike and event packets
 * into a stream, the stream is rewound, and a second ByteStream reads them back. Each packet is
 * read in three steps, in this order: the header, then a data block of the header's DataBlockSize,
 * then the extract call given that block and the header's ItemSize. Packets come back in the order
 * they were written, and each header directly follows the previous data block. One test runs the
 * async readers over a stream that delivers at most five bytes per read.
 */
using Branelor.CMOS.StreamIO;
using Branelor.DataStream;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Xunit;

namespace Branelor.CMOS.StreamIO.Tests
{
    public class ByteStreamTests
    {
        [Fact]
        public void SpikePacketAndEventAreReadBackAsPipeClientDoes()
        {
            var pipe = new MemoryStream();
            // Both spike lists must fit in one packet under this limit, because the test reads a
            // single SpikeData header before it reaches the event.
            var writer = new ByteStream(pipe) { MaxPacketSize = 1024 * 64 };
            var spikes = new Dictionary<int, List<DataSpike>>
            {
                { 7, new List<DataSpike> { new DataSpike(7, 100, new[] { 1.5, -2.5 }), new DataSpike(7, 200, new[] { 3.0, 4.0 }) } },
                { 9, new List<DataSpike> { new DataSpike(9, 150, new[] { 0.5, 0.25 }) } },
            };
            writer.WriteSpikes(spikes);
            writer.WriteEvent(new Event(Event.enSource.Timer, 4, 12345, 17, "Timer Tick"));

            // Writer and reader share one MemoryStream, whose position is at the end after
            // writing; rewinding lets the reader start at the first header.
            pipe.Position = 0;
            var reader = new ByteStream(pipe);
            PacketHeader hdr = reader.ReadPacketHeader();
            Assert.Equal(PacketHeader.enDataBlockType.SpikeData, hdr.DataBlockType);
            // Spikes come back grouped by sensor ID, with each sensor's timestamps and waveforms
            // in the order they were written.
            var read = reader.ExtractSpikes(reader.ReadPacketDataBlock(hdr.DataBlockSize), hdr.ItemSize);
            Assert.Equal(new[] { 100L, 200L }, read[7].ConvertAll(s => s.TimeStamp));
            Assert.Equal(new[] { 3.0, 4.0 }, read[7][1].Waveform);
            Assert.Equal(150L, read[9][0].TimeStamp);

            // The event header is read directly after the spike data block; skipping
            // ReadPacketDataBlock would leave the reader inside the spike data.
            hdr = reader.ReadPacketHeader();
            Assert.Equal(PacketHeader.enDataBlockType.Event, hdr.DataBlockType);
            Event evt = reader.ExtractEvent(reader.ReadPacketDataBlock(hdr.DataBlockSize), hdr.ItemSize);
            Assert.Equal(Event.enSource.Timer, evt.Source);
            Assert.Equal(4, evt.ID);
            Assert.Equal(12345L, evt.TimeStamp);
            Assert.Equal(17u, evt.Data);
            Assert.Equal("Timer Tick", evt.Label);
        }

        /// <summary>
        /// Returns at most 5 bytes per Read, so no single read delivers a whole header; the test
        /// passes only if the async readers keep reading until every requested byte has arrived.
        /// </summary>
        private class ShortReadStream : MemoryStream
        {
            public override int Read(byte[] buffer, int offset, int count)
            {
                return base.Read(buffer, offset, Math.Min(count, 5));
            }
        }

        [Fact]
        public void PacketHeaderIsReadWhenThePipeDeliversItInPieces()
        {
            var pipe = new ShortReadStream();
            new ByteStream(pipe).WriteEvent(new Event(Event.enSource.Timer, 4, 12345, 17, "Timer Tick"));

            pipe.Position = 0;
            var reader = new ByteStream(pipe);
            // .Result blocks the test thread until the header has been assembled from the short
            // reads.
            PacketHeader hdr = reader.ReadPacketHeaderAsync(CancellationToken.None).Result;

            Assert.Equal(PacketHeader.enDataBlockType.Event, hdr.DataBlockType);
            Assert.Equal("Timer Tick", reader.ExtractEvent(reader.ReadPacketDataBlockAsync(hdr.DataBlockSize, CancellationToken.None).Result, hdr.ItemSize).Label);
        }

        [Fact]
        public void EventWithoutLabelIsSent()
        {
            var pipe = new MemoryStream();
            // An event with a null label must still produce a packet the reader can parse; only
            // the ID is checked.
            new ByteStream(pipe).WriteEvent(new Event(Event.enSource.Application, 4, 12345, 17, null));

            pipe.Position = 0;
            var reader = new ByteStream(pipe);
            PacketHeader hdr = reader.ReadPacketHeader();

            Assert.Equal(4, reader.ExtractEvent(reader.ReadPacketDataBlock(hdr.DataBlockSize), hdr.ItemSize).ID);
        }
    }
}
