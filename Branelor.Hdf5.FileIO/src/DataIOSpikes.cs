/*
 * Stores spike events as fixed-size binary records in a one-dimensional, growable dataset and
 * reads them back grouped by sensor. CreateDataset derives the record type from the first sensor's
 * info and must run before Write, which encodes one record per call and hands it to the dataset
 * buffer. Read rewinds to the first chunk and keeps pulling chunks until none remain, cutting each
 * into records of the stored type size.
 */
using Branelor.DataStream;
using System.Collections.Generic;
using System;
using HDF.PInvoke;
using System.Linq;
using System.Runtime.InteropServices;
using System.Reflection.Emit;

namespace Branelor.Hdf5.FileIO
{
    /// <summary>
    ///  DataIO for spike streams
    /// </summary>
    public class DataIOSpikes : DataIOBase
    {
    #region Properties

        public Dictionary<int, InfoSpike> Meta { get; private set; }
    #endregion Properties

    #region Write

        public DataIOSpikes(Dictionary<int, InfoSpike> meta)
        {
            Version = 1;
            Meta = meta;
        }

        internal override void CreateDataset(Hdf5Group group, string name,
            Dictionary<Filter.TypeId, Filter> filterPipeline)
        {
            ulong[] fileSpaceDims = { 1000 };       //spikes are one dimensional but complex. so we will just pick a random arbitrary count.
            // The unlimited maximum lets the dataset grow past its initial 1000 records.
            ulong[] maxDims = { ulong.MaxValue };
            ulong[] chunkDims = { 1000 }; //arbitrary, diff inital values are no avail

            identifier = new Identifier()
            {
                Instance = name,
                InstanceID = Guid.NewGuid(),
                Type = BaseH5IO.TypeSpikeEntityData,
                TypeID = BaseH5IO.TypeIDSpikeEntityData,
            };

            dataset = group.Datasets.Add(identifier.Instance);

            // Only the first sensor's info decides the record type, so an empty map throws when
            // index 0 is read.
            List<int> _chIDs = new List<int>(Meta.Keys);


            dataset.Initialize(filterPipeline, DataStreamExtensions.GetSpikeDataType(Meta[_chIDs[0]]), fileSpaceDims, maxDims, chunkDims);

            identifier.Write(dataset);

            dataset.Attributes.Add("Version", Version);
        }


        /// <summary>
        /// Each call adds exactly one record, whose encoded length must equal the record size set
        /// in CreateDataset for reads to split it correctly.
        /// </summary>
        internal void Write<T>(int sensorID, long timeStamp, T[] waveform=null)  where T:struct
        {
            dataset.WriteToBuffer(ToArray(sensorID, timeStamp, waveform), 1);
        }

        internal Dictionary<int, List<DataSpike>> Read()
        {
            Dictionary<int, List<DataSpike>> d = 
                new Dictionary<int, List<DataSpike>>();


            // Rewinds before the loop so every call reads the stream from its first chunk.
            SetFilePosToFirstChunk();

            while (true)
            {

                List<DataSpike> spikes = ReadNextChunk();

                if (spikes == null)
                    break;

                foreach (DataSpike s in spikes)
                {
                    // Spikes keep their stored order within each sensor's list.
                    if(!d.ContainsKey(s.SensorID))
                        d.Add(s.SensorID, new List<DataSpike>());

                    d[s.SensorID].Add(s);
                }

            }

            return d;


        }

        internal List<DataSpike> ReadNextChunk()
        {

            DatasetPacket<Byte> packet = dataset.ReadNextChunk();

            if (packet == null)
                return null;

            List<DataSpike> datarows = new List<DataSpike>();
            // Records are cut at multiples of the stored type size; a 20-byte type gives offsets
            // 0, 20, 40 and so on.
            int length = dataset.DataType.Size;
            byte[] data = new byte[length];

            int sPos = 0;

            for (ulong i = 0; i < packet.Dims[0]; i++)
            {


                Buffer.BlockCopy(packet.Data, sPos, data, 0, length);

                DataSpike spike =
                    new DataSpike(data);

                datarows.Add(spike);

                sPos += length;
            }


            return datarows;
        }
        #endregion Write

        /// <summary>
        /// Encodes the sensor ID as 4 bytes, then the timestamp as 8 bytes, then the waveform
        /// bytes, in the machine's byte order; without a waveform the record is 12 bytes.
        /// </summary>
        Byte[] ToArray<T>(int sensorID, long timeStamp, T[] waveform=null) where T:struct
        {
            List<byte> bytes = new List<byte>();
            bytes.AddRange(BitConverter.GetBytes(sensorID));
            bytes.AddRange(BitConverter.GetBytes(timeStamp));

            if (waveform != null)
            {
                Byte[] w = new Byte[Buffer.ByteLength(waveform)];
                Buffer.BlockCopy(waveform, 0, w, 0, w.Length);
                bytes.AddRange(w);
            }


            return bytes.ToArray();
        }
    }
}
