/*
 * Stores timestamped values as fixed-size binary records in a one-dimensional, growable dataset
 * and reads them back grouped by ID. It follows the same cycle as the spike stream. CreateDataset
 * derives the record type from the first entry's info, Write encodes and buffers one record per
 * call, and Read rewinds and drains chunk after chunk.
 */
using Branelor.DataStream;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Branelor.Hdf5.FileIO
{
    /// <summary>    
    /// DataIO for time value streams
    /// </summary>
    public class DataIOTimeValue : DataIOBase
    {
    #region Properties
        public Dictionary<int, InfoTimeValue> Meta { get; private set; }
        /// <summary>
        /// This value is both the initial record count and the chunk length, so the dataset starts
        /// with 100 records stored in chunks of 100.
        /// </summary>
        ulong chunkItems = 100;    // should get optimized for h5 purposes!
    #endregion Properties

    #region Write
        public DataIOTimeValue(Dictionary<int, InfoTimeValue> meta)
        {
            Version = 1;
            Meta = meta;
        }

        internal override void CreateDataset(Hdf5Group group, string name,
            Dictionary<Filter.TypeId, Filter> filterPipeline)
        {

            ulong[] fileSpaceDims = { chunkItems };        // should be same as mem size count
            ulong[] maxDims = { ulong.MaxValue };
            ulong[] chunkDims = { chunkItems };
            
            identifier = new Identifier()
            {
                Instance = name,
                InstanceID = Guid.NewGuid(),
                Type = BaseH5IO.TypeTimeValueEntityData,
                TypeID = BaseH5IO.TypeIDTimeValueEntityData,
            };

            dataset = group.Datasets.Add(identifier.Instance);

            // Only the first entry's info sets the record type, so an empty map throws on index 0.
            List<int> _chIDs = new List<int>(Meta.Keys);


            dataset.Initialize(filterPipeline, 
                DataStreamExtensions.GetTimeValueDataType(Meta[_chIDs[0]]), fileSpaceDims, maxDims, chunkDims);
            


            identifier.Write(dataset);

            dataset.Attributes.Add("Version", Version);
        }


        /// <summary>
        /// Adds one record per call, and the ID is the key the value is grouped under when it is
        /// read back.
        /// </summary>
        internal void Write(int id, long timeStamp, double value)
        {
            dataset.WriteToBuffer(ToArray(id, timeStamp, value), 1);
        }


        internal Dictionary<int, List<DataTimeValue>> Read()
        {
            Dictionary<int, List<DataTimeValue>> d =
                new Dictionary<int, List<DataTimeValue>>();


            // Rewinds so every call reads from the first chunk.
            SetFilePosToFirstChunk();

            while (true)
            {

                List<DataTimeValue> timeValues = ReadNextChunk();

                if (timeValues == null)
                    break;


                foreach (DataTimeValue dataTimeValue in timeValues)
                {
                    // Values keep their stored order within each ID's list.
                    if (!d.ContainsKey(dataTimeValue.ID))
                        d.Add(dataTimeValue.ID, new List<DataTimeValue>());

                    d[dataTimeValue.ID].Add(dataTimeValue);
                }
                
            }

            return d;
        }

        internal List<DataTimeValue> ReadNextChunk()
        {

            DatasetPacket<Byte> packet = dataset.ReadNextChunk();

            if (packet == null)
                return null;

            List<DataTimeValue> datarows = new List<DataTimeValue>();

            // Records are cut at multiples of the stored type size, giving offsets 0, 20, 40 for a
            // 20-byte type.
            int length = dataset.DataType.Size;
            byte[] data = new byte[length];

            int sPos = 0;

            for (ulong i = 0; i < packet.Dims[0]; i++)
            {
                
                Buffer.BlockCopy(packet.Data, sPos, data, 0, length);

                DataTimeValue x

                    = new DataTimeValue(data);
                
                datarows.Add(x);

                sPos += length;
            }


            return datarows;
        }

        #endregion Write


        /// <summary>
        /// Encodes the ID (4 bytes), the timestamp (8) and the value (8) in the machine's byte
        /// order, 20 bytes in all, which must equal the dataset's record size for reads to split
        /// correctly.
        /// </summary>
        Byte[] ToArray(int id, long timeStamp, double value)
        {
            List<byte> bytes = new List<byte>();
            bytes.AddRange(BitConverter.GetBytes(id));
            bytes.AddRange(BitConverter.GetBytes(timeStamp));
            bytes.AddRange(BitConverter.GetBytes(value));

            return bytes.ToArray();
        }
    }
}
