/*
 * Buffer of event data grouped into streams keyed by Guid; each Stream has a label, a sub type, a
 * From/To range and its own int-keyed entities, and each entity holds a list of DataEvent values
 * with a label and a source. Clear empties every stream and raises Cleared, while Clear(Guid)
 * drops a single stream.
 */
using System.Collections.Generic;
using System;
using Branelor.DataStream;
using Branelor.Hdf5.FileIO;

namespace Branelor.CMOS.Base
{
    public class DataBufferEvent<T> : DataBufferBase where T : struct
    {
        public static string Type = "EventData";
        public static Guid TypeID = new Guid("DBDEBA40-8AFB-4611-A08E-D4871C93D723");

        public class Stream
        {
            public string Label { get; set; }
            public enEventSubType DataSubType { get; set; }
            public Int64 From { get; set; }
            public Int64 To { get; set; }
            public Dictionary<int, Entity> Entities { get; set; }
        }
        public class Entity
        {
            public string Label { get; set; }
            public string Source { get; set; }
            public List<DataEvent<T>> Data { get; set; }
        }

        public Dictionary<Guid, Stream> Streams { get; set; }

        public DataBufferEvent(Identifier ownerID, string instance)
            : base(ownerID, new Identifier(Type, TypeID, instance, Guid.NewGuid()))
        {
            Streams = new Dictionary<Guid, Stream>();
        }

        public override void Clear()
        {
            Streams.Clear();
            Notify(enState.Cleared);
        }

        /// <summary>
        /// An unknown Guid is ignored and raises no event; a removed stream raises Modified, not
        /// Cleared, because the other streams remain.
        /// </summary>
        public void Clear(Guid stream)
        {
            if (Streams.ContainsKey(stream))
            {
                Streams.Remove(stream);
                Notify(enState.Modified);
            }
        }
    }
}
