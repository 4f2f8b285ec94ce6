/*
 * Serializes the header that precedes every data block: type, block size in bytes and size of one
 * item, each a 4-byte int in machine byte order, 12 bytes in all. New headers hold Undefined and
 * -1 until a writer fills them or Set parses received bytes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Branelor.CMOS.StreamIO
{
    // Interface
    public class PacketHeader
    {
        // Type definition
        public enum enDataBlockType : int
        {
            Undefined = -1,
            Handshake = 1,
            Event = 2,
            SpikeData = 3,
        }
        public enDataBlockType DataBlockType { get; set; }
        public int DataBlockSize { get; set; }
        public int ItemSize { get; set; }

        public PacketHeader()
        {
            DataBlockType = PacketHeader.enDataBlockType.Undefined;
            DataBlockSize = -1;
            ItemSize = -1;
        }

        /// <summary>
        /// Reads the first 12 bytes, so a shorter array throws. The type is cast without a range
        /// check.
        /// </summary>
        public void Set(byte[] array)
        {
            int start = 0;
            int tmpint = BitConverter.ToInt32(array, start);
            this.DataBlockType = (PacketHeader.enDataBlockType)(tmpint);
            this.DataBlockSize = BitConverter.ToInt32(array, start += 4);
            this.ItemSize = BitConverter.ToInt32(array, start += 4);
        }

        public byte[] ToArray()
        {
            List<byte> bytes = new List<byte>();
            bytes.AddRange(BitConverter.GetBytes((int)this.DataBlockType));
            bytes.AddRange(BitConverter.GetBytes(this.DataBlockSize));
            bytes.AddRange(BitConverter.GetBytes(this.ItemSize));

            return bytes.ToArray();
        }

        /// <summary>
        /// Measures by serializing, which always gives 12 bytes because all three fields are ints.
        /// </summary>
        public int GetLength()
        {
            return this.ToArray().Length;
        }
    }
}
