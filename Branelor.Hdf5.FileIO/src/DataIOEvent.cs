/*
 * Records timestamped events in a one-dimensional HDF5 dataset of fixed-size records and reads
 * them back grouped by event ID. Each record holds the event ID, a timestamp, a duration and an
 * optional info payload. Writes go one record at a time into the dataset's buffer. Reading starts
 * at the first chunk and decodes every record with the sizeT taken from the meta table.
 */
using Branelor.DataStream;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Branelor.Hdf5.FileIO
{
    public class DataIOEvent : DataIOBase
    {
        /// <summary>
        /// The payload element size comes from the first entry of Meta, so every event kind in this
        /// dataset is decoded with that one size.
        /// </summary>
        private int sizeT;
        private enRawDataType rawDataType;

        public Dictionary<int, InfoEvent> Meta { get; private set; }
        /// <summary>
        /// Initial DataChunk timespan for this stream.
        /// </summary>
        private ulong chunkItems = 100;

        /// <summary>
        /// Constructor for event data.
        /// </summary>
        /// <param name="meta">Meta data for this event data.</param>
        public DataIOEvent(Dictionary<int, InfoEvent> meta)
        {
            Version = 1;
            Meta = meta;
            // An empty meta dictionary throws here, because the key list has no element at index
            // 0.
            var metaKeyList = new List<int>(Meta.Keys);
            sizeT = Meta[metaKeyList[0]].RawDataBytes;
            rawDataType = Meta[metaKeyList[0]].RawDataType;
        }
        /// <summary>
        /// Wraps a HDF5 dataset so that it can be used as a data stream inside HDF5 files for the BRANELOR.
        /// </summary>
        /// <param name="group">Link to the HDF5 file group on which this instance should be created.</param>
        /// <param name="name">Name of this instance</param>
        /// <param name="filterPipeline">Filter pipeline for this dataset.</param>
        internal override void CreateDataset(Hdf5Group group, string name, Dictionary<Filter.TypeId, Filter> filterPipeline)
        {
            // Uses chunks of 100 records on one unbounded axis, so events can be added without a
            // preset count.
            ulong[] chunk = new ulong[] {chunkItems };
            ulong[] size = new ulong[] { ulong.MaxValue};
            ulong[] maxChunk = new ulong[] { chunkItems };

            identifier = new Identifier()
            {
                Instance = name,
                InstanceID = Guid.NewGuid(),
                Type = BaseH5IO.TypeEventEntityData,
                TypeID = BaseH5IO.TypeIDEventEntityData
            };

            var metaKeyList = new List<int>(Meta.Keys);
            dataset = group.Datasets.Add(identifier.Instance);
            // The record layout comes from the first meta entry only.
            dataset.Initialize(filterPipeline, DataStreamExtensions.GetEventDataType(Meta[metaKeyList[0]]), chunk, size, maxChunk);
            identifier.Write(dataset);
            dataset.Attributes.Add("Version", Version);
            
        }

        internal void Write<T>(DataEvent<T> evt) where T : struct
        {
            // Writes one serialized record to the dataset buffer; the count of 1 matches one event
            // per call.
            dataset.WriteToBuffer(evt.ToArray(sizeT), 1);
        }
        internal void Write<T>(int eventID, long timeStamp, long duration, T[] info = null) where T : struct
        {
            dataset.WriteToBuffer(ToArray(eventID, timeStamp, duration, info), 1);
        }

        internal Dictionary<int, List<DataEvent<T>>> Read<T>() where T : struct
        {
            Dictionary<int, List<DataEvent<T>>> results = new Dictionary<int, List<DataEvent<T>>>();
            // Rewinds to the first chunk, so every call returns all stored events, and each ID's
            // list keeps the order in which its events were stored.
            SetFilePosToFirstChunk();

            while (true)
            {
                List<DataEvent<T>> evtList = ReadNextChunk<T>();
                if (evtList == null) { break; }
                foreach (var evt in evtList)
                {
                    if (!results.ContainsKey(evt.EventID)) {
                        results.Add(evt.EventID, new List<DataEvent<T>>());
                    }
                    results[evt.EventID].Add(evt);
                }
            }

            return results;
        }

        internal List<DataEvent<T>> ReadNextChunk<T>() where T : struct
        {
            DatasetPacket<Byte> chunk = dataset.ReadNextChunk();

            if (chunk == null) { return null; }

            int itemSize = dataset.DataType.Size;
            byte[] buffer = new byte[itemSize];
            int pointer = 0;

            List<DataEvent<T>> evtList = new List<DataEvent<T>>();
            // Walks the chunk's record count, copying each fixed-size record into a scratch buffer
            // before it is decoded.
            for (ulong i = 0; i < chunk.Dims[0]; i++)
            {
                System.Buffer.BlockCopy(chunk.Data, pointer, buffer, 0, itemSize);
                DataEvent<T> evt = buffer.ToEvent<T>(sizeT);
                evtList.Add(evt);
                pointer += itemSize;
            }
            return evtList;
        }

        private byte[] ToArray<T>(int eventID, long timeStamp, long duration, T[] info = null) where T : struct
        {
            List<byte> result = new List<byte>();
            // The record is a 4-byte event ID, an 8-byte timestamp and an 8-byte duration,
            // followed by the payload, in the machine's byte order. An event with 2 info values of
            // 2 bytes each gives 4 + 8 + 8 + 4 = 24 bytes.
            result.AddRange(BitConverter.GetBytes(eventID));
            result.AddRange(BitConverter.GetBytes(timeStamp));
            result.AddRange(BitConverter.GetBytes(duration));
            if (info != null)
            {
                // The payload length uses sizeT, the element size of the fixed record layout. Each
                // element of T must be at least that many bytes, or BlockCopy throws.
                byte[] infoBuffer = new byte[info.Length * sizeT];
                System.Buffer.BlockCopy(info, 0, infoBuffer, 0, infoBuffer.Length);
                result.AddRange(infoBuffer);
            }
            return result.ToArray();
        }

    }

}
