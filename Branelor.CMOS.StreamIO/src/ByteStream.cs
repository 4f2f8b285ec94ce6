/*
 * Frames messages on a duplex stream as packets. Each packet is a 12-byte header (block type, data
 * block size, item size) followed by a data block, and each write and stream read has a
 * synchronous and an asynchronous form. Writers build the header and payload in a list, copy them
 * into one array and send it with one Write call. The spike writers split their payload over as
 * many packets as MaxPacketSize needs. Readers work as a chain: ReadPacketHeader first, then
 * ReadPacketDataBlock with the header's DataBlockSize, then an Extract method with its ItemSize to
 * turn the block back into values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;

namespace Branelor.CMOS.StreamIO
{
    public class ByteStream
    {
        // Interface
        private Stream ioStream;
        /// <summary>
        /// A default UnicodeEncoding is UTF-16 little-endian and GetBytes adds no byte-order mark,
        /// so every UTF-16 code unit costs exactly 2 bytes on the wire.
        /// </summary>
        private UnicodeEncoding messageEncoding;
        /// <summary>
        /// Caps the scratch buffer in ReadPacketDataBlock, so a large block is read in slices of at
        /// most 81920 bytes rather than through one buffer of its full size.
        /// </summary>
        private const int ReadBufferSize = 81920;
        /// <summary>
        /// Upper bound in bytes, header included, used only by the spike writers when they split
        /// batches; it stays 0 unless the owner assigns it, as PipeServer does with 64 KiB.
        /// </summary>
        public int MaxPacketSize { get; set; }

        /// <summary>
        /// The stream is not owned here: nothing in this class closes or disposes it, so the pipe
        /// classes close it themselves.
        /// </summary>
        public ByteStream(Stream ioStream)
        {
            this.ioStream = ioStream;
            this.messageEncoding = new UnicodeEncoding();
        }

        // Sender
        public void WriteHandshake(String id)
        {
            byte[] idBytes = messageEncoding.GetBytes(id);
            PacketHeader hdr = new PacketHeader();
            hdr.DataBlockType = PacketHeader.enDataBlockType.Handshake;
            // DataBlockSize and ItemSize are both the encoded length, so the reader's
            // ExtractStrings sees exactly one item spanning the whole block; for "AB" both are 4.
            hdr.DataBlockSize = idBytes.Length;
            hdr.ItemSize = idBytes.Length;
            List<byte> packet = new List<byte>();
            packet.AddRange(hdr.ToArray());
            packet.AddRange(idBytes);
            byte[] packetArray = packet.ToArray();

            // Header and payload were joined beforehand, so the whole packet goes out in a single
            // Write call.
            this.ioStream.Write(packetArray, 0, packetArray.Length);
        }

        /// <summary>
        /// Same packet as WriteHandshake; the token reaches only WriteAsync, so encoding runs
        /// before any cancellation is seen.
        /// </summary>
        public async Task WriteHandshakeAsync(String id, CancellationToken cancellationToken)
        {
            byte[] idBytes = messageEncoding.GetBytes(id);
            PacketHeader hdr = new PacketHeader();
            hdr.DataBlockType = PacketHeader.enDataBlockType.Handshake;
            hdr.DataBlockSize = idBytes.Length;
            hdr.ItemSize = idBytes.Length;
            
            List<byte> packet = new List<byte>();
            packet.AddRange(hdr.ToArray());
            packet.AddRange(idBytes);
            byte[] packetArray = packet.ToArray();

            await this.ioStream.WriteAsync(packetArray, 0, packetArray.Length, cancellationToken);
        }

        /// <summary>
        /// Blocks until a full header and its block have arrived and throws EndOfStreamException if
        /// the stream ends first; the header's DataBlockType is not checked, so any packet's block
        /// is decoded as a string.
        /// </summary>
        public String ReadHandshake()
        {
            PacketHeader hdr = this.ReadPacketHeader();
            byte[] dataBlock = this.ReadPacketDataBlock(hdr.DataBlockSize);

            // An empty id encodes to a zero-length block, from which ExtractStrings returns an
            // empty list, so indexing [0] throws ArgumentOutOfRangeException.
            return this.ExtractStrings(dataBlock, hdr.ItemSize)[0];
        }

        public async Task<String> ReadHandshakeAsync(CancellationToken cancellationToken)
        {
            PacketHeader hdr = await this.ReadPacketHeaderAsync(cancellationToken);
            byte[] dataBlock = await this.ReadPacketDataBlockAsync(hdr.DataBlockSize, cancellationToken);

            return this.ExtractStrings(dataBlock, hdr.ItemSize)[0];
        }

        public int WriteEvent(Event evt)
        {
            byte[] eventBytes = evt.ToArray();
            PacketHeader hdr = new PacketHeader();
            hdr.DataBlockType = PacketHeader.enDataBlockType.Event;
            hdr.DataBlockSize = eventBytes.Length;
            // An event packet carries exactly one event, so the item is the whole block.
            hdr.ItemSize = eventBytes.Length;

            List<byte> packet = new List<byte>();
            packet.AddRange(hdr.ToArray());
            packet.AddRange(eventBytes);
            byte[] packetArray = packet.ToArray();

            this.ioStream.Write(packetArray, 0, packetArray.Length);

            // The count includes the 12 header bytes: an event with label "Hi" is 24 bytes, so 36
            // is returned.
            return packetArray.Length;
        }

        public async Task<int> WriteEventAsync(Event evt, CancellationToken cancellationToken)
        {
            byte[] eventBytes = evt.ToArray();
            PacketHeader hdr = new PacketHeader();
            hdr.DataBlockType = PacketHeader.enDataBlockType.Event;
            hdr.DataBlockSize = eventBytes.Length;
            hdr.ItemSize = eventBytes.Length;

            List<byte> packet = new List<byte>();
            packet.AddRange(hdr.ToArray());
            packet.AddRange(eventBytes);
            byte[] packetArray = packet.ToArray();

            await this.ioStream.WriteAsync(packetArray, 0, packetArray.Length, cancellationToken);

            return packetArray.Length;
        }

        /// <summary>
        /// Walks every spike of every sensor and packs them into consecutive SpikeData packets
        /// bounded by MaxPacketSize. Returns the total bytes written, headers included, or 0 with
        /// nothing written when there is no spike at all.
        /// </summary>
        public int WriteSpikes(Dictionary<int, List<DataStream.DataSpike>> spikes)
        {
            int transferedBytes = 0;

            PacketHeader hdr = new PacketHeader();
            hdr.DataBlockType = PacketHeader.enDataBlockType.SpikeData;
            // FirstOrDefault yields null only when the dictionary is empty or all of its lists are
            // empty.
            DataStream.DataSpike firstSpike = spikes.Values.SelectMany(list => list).FirstOrDefault();
            if (firstSpike == null)
            {
                return transferedBytes;
            }
            // The receiver slices each block by this one ItemSize, so every spike must serialize
            // to the same length as the first one.
            hdr.ItemSize = firstSpike.ToArray().Length;
            List<byte> packet = new List<byte>();
            // At this point the header bytes carry the constructor's -1 DataBlockSize as a
            // placeholder; they are overwritten in the array once the packet's size is known.
            packet.AddRange(hdr.ToArray());

            foreach (int sensorID in spikes.Keys)
            {
                foreach (DataStream.DataSpike spike in spikes[sensorID])
                {
                    byte[] spikeArray = spike.ToArray();
                    // A spike is appended only while the packet stays strictly below
                    // MaxPacketSize. With the 65536 limit and, for example, 20-byte spikes, a
                    // packet starts at 12 bytes and takes 3276 spikes (65532 bytes); the 3277th
                    // would make 65552 and opens a new packet.
                    if (packet.Count + spikeArray.Length < this.MaxPacketSize)
                    {
                        packet.AddRange(spikeArray);
                    }
                    else
                    {
                        byte[] packetArray = packet.ToArray();
                        transferedBytes += packetArray.Length;

                        // The block size excludes the header: for the 65532-byte packet above it
                        // is 65520.
                        hdr.DataBlockSize = packetArray.Length - hdr.GetLength();
                        // Overwrites the placeholder header at the front of the array with the one
                        // holding the real size, without rebuilding the list.
                        Buffer.BlockCopy(hdr.ToArray(), 0, packetArray, 0, hdr.GetLength());
                        this.ioStream.Write(packetArray, 0, packetArray.Length);

                        // The new packet's header bytes temporarily carry the previous packet's
                        // DataBlockSize and are replaced the same way when it is flushed; the
                        // spike that did not fit opens it.
                        packet = new List<byte>();
                        packet.AddRange(hdr.ToArray());
                        packet.AddRange(spikeArray);
                    }
                }
            }

            // The packet holds at least the last spike here, since each iteration leaves its spike
            // in the current packet, so this final flush always sends.
            if (packet.Count > 0)
            {
                byte[] packetArray = packet.ToArray();
                transferedBytes += packetArray.Length;

                hdr.DataBlockSize = packetArray.Length - hdr.GetLength();
                Buffer.BlockCopy(hdr.ToArray(), 0, packetArray, 0, hdr.GetLength());
                this.ioStream.Write(packetArray, 0, packetArray.Length);
            }

            return transferedBytes;
        }

        /// <summary>
        /// Mirrors WriteSpikes; if a later WriteAsync throws or is cancelled, packets sent before
        /// it stay sent.
        /// </summary>
        public async Task<int> WriteSpikesAsync(Dictionary<int, List<DataStream.DataSpike>> spikes, CancellationToken cancellationToken)
        {
            int transferedBytes = 0;

            PacketHeader hdr = new PacketHeader();
            hdr.DataBlockType = PacketHeader.enDataBlockType.SpikeData;
            DataStream.DataSpike firstSpike = spikes.Values.SelectMany(list => list).FirstOrDefault();
            if (firstSpike == null)
            {
                return transferedBytes;
            }
            hdr.ItemSize = firstSpike.ToArray().Length;
            List<byte> packet = new List<byte>();
            packet.AddRange(hdr.ToArray());

            foreach (int sensorID in spikes.Keys)
            {
                foreach (DataStream.DataSpike spike in spikes[sensorID])
                {
                    byte[] spikeArray = spike.ToArray();
                    if (packet.Count + spikeArray.Length < this.MaxPacketSize)
                    {
                        packet.AddRange(spikeArray);
                    }
                    else
                    {
                        byte[] packetArray = packet.ToArray();
                        transferedBytes += packetArray.Length;

                        hdr.DataBlockSize = packetArray.Length - hdr.GetLength();
                        Buffer.BlockCopy(hdr.ToArray(), 0, packetArray, 0, hdr.GetLength());
                        await this.ioStream.WriteAsync(packetArray, 0, packetArray.Length, cancellationToken);

                        packet = new List<byte>();
                        packet.AddRange(hdr.ToArray());
                        packet.AddRange(spikeArray);
                    }
                }
            }

            if (packet.Count > 0)
            {
                byte[] packetArray = packet.ToArray();
                transferedBytes += packetArray.Length;

                hdr.DataBlockSize = packetArray.Length - hdr.GetLength();
                Buffer.BlockCopy(hdr.ToArray(), 0, packetArray, 0, hdr.GetLength());
                await this.ioStream.WriteAsync(packetArray, 0, packetArray.Length, cancellationToken);
            }

            return transferedBytes;
        }


        // Receiver
        public PacketHeader ReadPacketHeader()
        {
            PacketHeader hdr = new PacketHeader();
            // The size comes from serializing an empty header, so it follows PacketHeader's layout
            // (12 bytes).
            int hdrSize = hdr.GetLength();
            byte[] hdrArray = new Byte[hdrSize];

            int offset = 0;
            // Read may return fewer bytes than requested, so the loop keeps filling from offset
            // until the header is complete; a return of 0 means the peer closed the stream.
            while (offset < hdrSize)
            {
                int bytesRead = this.ioStream.Read(hdrArray, offset, hdrSize - offset);
                if (bytesRead == 0)
                {
                    throw new EndOfStreamException("Stream ended before the packet header was complete.");
                }
                offset += bytesRead;
            }
            // The type value is cast without a range check, so an unknown number yields an
            // undefined enum value rather than an error.
            hdr.Set(hdrArray);

            return hdr;
        }

        /// <summary>
        /// Same loop as ReadPacketHeader; the token also ends a pending read.
        /// </summary>
        public async Task<PacketHeader> ReadPacketHeaderAsync(CancellationToken cancellationToken)
        {
            PacketHeader hdr = new PacketHeader();
            int hdrSize = hdr.GetLength();
            byte[] hdrArray = new Byte[hdrSize];

            int offset = 0;
            while (offset < hdrSize)
            {
                int bytesRead = await this.ioStream.ReadAsync(hdrArray, offset, hdrSize - offset, cancellationToken);
                if (bytesRead == 0)
                {
                    throw new EndOfStreamException("Stream ended before the packet header was complete.");
                }
                offset += bytesRead;
            }
            hdr.Set(hdrArray);

            return hdr;
        }

        public byte[] ReadPacketDataBlock(int size)
        {
            // Rejects negative sizes, such as a header still holding the -1 placeholder.
            if (size < 0)
            {
                throw new ArgumentOutOfRangeException("size", size, "Data block size must not be negative.");
            }

            using (MemoryStream dataBlock = new MemoryStream())
            {
                // For size 200000, reads are at most 81920 bytes each, for example 81920, 81920
                // and 36160. Size 0 gives an empty buffer, skips the loop and returns an empty
                // array.
                byte[] buffer = new Byte[Math.Min(size, ReadBufferSize)];
                int remaining = size;
                while (remaining > 0)
                {
                    // Limiting each request to the remaining count keeps the last read from
                    // consuming bytes of the next packet.
                    int bytesRead = this.ioStream.Read(buffer, 0, Math.Min(remaining, buffer.Length));
                    if (bytesRead == 0)
                    {
                        throw new EndOfStreamException("Stream ended before the data block was complete.");
                    }
                    dataBlock.Write(buffer, 0, bytesRead);
                    remaining -= bytesRead;
                }

                return dataBlock.ToArray();
            }
        }

        /// <summary>
        /// Same chunked loop as ReadPacketDataBlock, with each read awaited under the token.
        /// </summary>
        public async Task<byte[]> ReadPacketDataBlockAsync(int size, CancellationToken cancellationToken)
        {
            if (size < 0)
            {
                throw new ArgumentOutOfRangeException("size", size, "Data block size must not be negative.");
            }

            using (MemoryStream dataBlock = new MemoryStream())
            {
                byte[] buffer = new Byte[Math.Min(size, ReadBufferSize)];
                int remaining = size;
                while (remaining > 0)
                {
                    int bytesRead = await this.ioStream.ReadAsync(buffer, 0, Math.Min(remaining, buffer.Length), cancellationToken);
                    if (bytesRead == 0)
                    {
                        throw new EndOfStreamException("Stream ended before the data block was complete.");
                    }
                    dataBlock.Write(buffer, 0, bytesRead);
                    remaining -= bytesRead;
                }

                return dataBlock.ToArray();
            }
        }

        /// <summary>
        /// Cuts the block into itemSize slices and decodes the first 4 bytes of each as an Int32 in
        /// machine byte order; an 8-byte block with itemSize 4 gives two values. itemSize must be
        /// at least 4 and the block length a multiple of it, or BlockCopy or ToInt32 throws.
        /// </summary>
        public List<int> ExtractIntegers(byte[] dataBlock, int itemSize)
        {
            List<int> dataList = new List<int>();
            for(int itemStart = 0; itemStart < dataBlock.Length; itemStart += itemSize)
            {
                byte[] item = new byte[itemSize];
                Buffer.BlockCopy(dataBlock, itemStart, item, 0, itemSize);
                dataList.Add(BitConverter.ToInt32(item, 0));
            }

            return dataList;
        }

        /// <summary>
        /// Each slice is decoded as UTF-16; handshake packets set itemSize to the block length, so
        /// they yield one string, and an empty block yields an empty list.
        /// </summary>
        public List<String> ExtractStrings(byte[] dataBlock, int itemSize)
        {
            List<String> dataList = new List<string>();
            for (int itemStart = 0; itemStart < dataBlock.Length; itemStart += itemSize)
            {
                byte[] item = new byte[itemSize];
                Buffer.BlockCopy(dataBlock, itemStart, item, 0, itemSize);
                dataList.Add(this.messageEncoding.GetString(item));
            }

            return dataList;
        }

        /// <summary>
        /// itemSize is ignored because an event block holds one event, which the Event constructor
        /// parses to the end of the array.
        /// </summary>
        public Event ExtractEvent(byte[] dataBlock, int itemSize)
        {
            return new Event(dataBlock);
        }

        /// <summary>
        /// Rebuilds the per-sensor map from fixed-size slices, creating a list on a sensor's first
        /// spike. Each list keeps the order its spikes had in the block.
        /// </summary>
        public Dictionary<int, List<DataStream.DataSpike>> ExtractSpikes(byte[] dataBlock, int itemSize)
        {
            Dictionary<int, List<DataStream.DataSpike>> spikes = new Dictionary<int, List<DataStream.DataSpike>>();
            byte[] item = new byte[itemSize];
            for (int itemStart = 0; itemStart < dataBlock.Length; itemStart += itemSize)
            {
                Buffer.BlockCopy(dataBlock, itemStart, item, 0, itemSize);
                DataStream.DataSpike spike = new DataStream.DataSpike(item);
                if(!spikes.ContainsKey(spike.SensorID))
                {
                    spikes.Add(spike.SensorID, new List<DataStream.DataSpike>());
                }
                spikes[spike.SensorID].Add(spike);
            }

            return spikes;
        }
    }
}
