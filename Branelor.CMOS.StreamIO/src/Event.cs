/*
 * Holds one event record and converts it to and from the byte layout of an Event packet's data
 * block. Source and ID come first as 4-byte ints, then the timestamp as 8 bytes and Data as 4
 * bytes, then the label as UTF-16 up to the end of the array. Numbers use BitConverter's machine
 * byte order, so both ends must share it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Branelor.CMOS.StreamIO
{
    public class Event
    {
        // Interface
        public enum enSource : int
        {
            Application = 0x01,
            Stimulator = 0x02,
            DigitalIn = 0x03,
            Timer = 0x04
        }
        public enSource Source { get; set; }
        public int ID { get; set; }
        public long TimeStamp { get; set; }
        public UInt32 Data { get; set; }
        public String Label { get; set; }

        // Helpter
        private UnicodeEncoding stringEncoding;

        public Event(enSource source, int id, long timeStamp, UInt32 data, String label)
        {
            this.stringEncoding = new UnicodeEncoding();
            this.Source = source;
            this.ID = id;
            this.TimeStamp = timeStamp;
            this.Data = data;
            this.Label = label;
        }

        /// <summary>
        /// Offsets advance 0, 4, 8, 16 and finish at 20. An array shorter than 20 bytes throws from
        /// BitConverter, and with exactly 20 bytes Label stays null.
        /// </summary>
        public Event(byte[] array)
        {
            // src, id, timestamp, data, label
            int start = 0;
            this.stringEncoding = new UnicodeEncoding();
            // The source is cast without a range check.
            this.Source = (enSource)BitConverter.ToInt32(array, start);
            this.ID = BitConverter.ToInt32(array, start += 4);
            this.TimeStamp = BitConverter.ToInt64(array, start += 4);
            this.Data = BitConverter.ToUInt32(array, start += 8);
            if (array.Length > (start += 4))
            {
                byte[] strArray = new Byte[array.Length - start];
                Buffer.BlockCopy(array, start, strArray, 0, array.Length - start);
                this.Label = stringEncoding.GetString(strArray);
            }
        }

        public byte[] ToArray()
        {
            List<byte> eventBytes = new List<byte>();
            eventBytes.AddRange(BitConverter.GetBytes((int)this.Source));
            eventBytes.AddRange(BitConverter.GetBytes(this.ID));
            eventBytes.AddRange(BitConverter.GetBytes(this.TimeStamp));
            eventBytes.AddRange(BitConverter.GetBytes(this.Data));
            // A null label writes no bytes, so a null or empty label comes back as null after a
            // round trip; label "Hi" makes a 24-byte array.
            eventBytes.AddRange(stringEncoding.GetBytes(this.Label ?? String.Empty));

            return eventBytes.ToArray();
        }
    }
}
