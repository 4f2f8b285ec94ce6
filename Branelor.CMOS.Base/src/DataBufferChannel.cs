/*
 * Buffer of per-channel sample arrays: each Entity, keyed by an int, carries its own From/To
 * range, channel metadata and a T array, and the buffer adds a sub type and a Tick value. Each
 * instance gets a fresh random Guid in its identifier, and Clear empties Entities and raises
 * Cleared without taking the lock.
 */
using System.Collections.Generic;
using System;
using Branelor.DataStream;
using Branelor.Hdf5.FileIO;

namespace Branelor.CMOS.Base
{
    public class DataBufferChannel<T> : DataBufferBase where T : struct
    {
        public static string Type = "ChannelData";
        public static Guid TypeID = new Guid("80CD9F69-C150-44A7-B870-6D86E33B3366");

        public enAnalogSubType DataSubType { get; set; }
        public Int64 Tick { get; set; }
        public Dictionary<int, Entity> Entities { get; set; }

        public class Entity
        {
            public Int64 From { get; set; }
            public Int64 To { get; set; }
            public InfoChannel Meta { get; set; }
            public T[] Data { get; set; }
        }

        public DataBufferChannel(Identifier ownerID, string instance)
            : base(ownerID, new Identifier(Type, TypeID, instance, Guid.NewGuid()))
        {
            Entities = new Dictionary<int, Entity>();
        }

        public override void Clear()
        {
            Entities.Clear();
            Notify(enState.Cleared);
        }
    }
}
