/*
 * Packs the samples of several analog channels into one two-dimensional dataset, with one row per
 * channel and one column per sample, and unpacks them again by channel ID. The constructors fix
 * the channel order from the metadata keys. They take sample size, tick and raw type from the
 * first channel. CreateDataset must run before any Write or Read because it sets up the dataset
 * and identifier those calls use. Writes flatten each block row by row and stamp the time span it
 * covers, while reads either walk the stored chunks or cut out a time range.
 */
using System.Diagnostics.Contracts;
using System.Collections.Generic;
using System;
using HDF.PInvoke;
using System.Linq;
using Branelor.DataStream;
namespace Branelor.Hdf5.FileIO
{
    /// <summary>
    /// DataIO for channel streams
    /// </summary>
    public class DataIOChannels : DataIOBase
    {
    #region Properties
        /// <summary>
        /// These sample settings come from the first channel's analog info, and every channel is
        /// treated as having the same values.
        /// </summary>
        Branelor.DataStream.enRawDataType rawDataType;
        int sizeT;
        long tick;
        int channelCount;
        public Dictionary<int, InfoChannel> Meta { get; private set; }
    #endregion Properties

    #region Write
        /// <summary>
        /// This is replaced in CreateDataset by the sample count that fills one chunk.
        /// </summary>
        ulong chunkItems = 1000;        // should get optimized for h5 purposes!
        /// <summary>
        /// It is written as the DataChunkID attribute and stays -1 when the single-argument
        /// constructor is used.
        /// </summary>
        int dataChunkID = -1;
        /// <summary>
        /// Channel IDs are kept in the dictionary's key order; a channel's index in this list is
        /// its row index in the dataset, so writes and reads depend on the same order.
        /// </summary>
        List<int> chIDs = new List<int>();
        /// <summary>
        /// An empty map throws ArgumentException, and a first entry that is not InfoBaseAnalog
        /// makes the cast throw InvalidCastException.
        /// </summary>
        public DataIOChannels(Dictionary<int, InfoChannel> meta)
        {
            Version = 1;
            Meta = new Dictionary<int, InfoChannel>();

            if (meta.Count == 0)
                throw new ArgumentException("Empty channel stream is not allowed.");

            chIDs = new List<int>(meta.Keys);
            Meta = meta;
            sizeT = ((Branelor.DataStream.InfoBaseAnalog)Meta[chIDs[0]]).RawDataBytes;
            tick = ((Branelor.DataStream.InfoBaseAnalog)Meta[chIDs[0]]).Tick;
            rawDataType = ((Branelor.DataStream.InfoBaseAnalog)Meta[chIDs[0]]).RawDataType;

            channelCount = Meta.Keys.Count;
        }


        /// <summary>
        /// Works like the other constructor but also keeps the given chunk ID for the dataset
        /// attribute.
        /// </summary>
        public DataIOChannels(Dictionary<int, InfoChannel> meta, int dataChunkID)
        {
            Version = 1;
            Meta = new Dictionary<int, InfoChannel>();
            this.dataChunkID = dataChunkID;

            if (meta.Count == 0)
                throw new ArgumentException("Empty channel stream is not allowed.");

            chIDs = new List<int>(meta.Keys);
            Meta = meta;
            sizeT = ((Branelor.DataStream.InfoBaseAnalog)Meta[chIDs[0]]).RawDataBytes;
            tick = ((Branelor.DataStream.InfoBaseAnalog)Meta[chIDs[0]]).Tick;
            rawDataType = ((Branelor.DataStream.InfoBaseAnalog)Meta[chIDs[0]]).RawDataType;

            channelCount = Meta.Keys.Count;
        }

        internal override void CreateDataset(Hdf5Group group, string name,
            Dictionary<Filter.TypeId, Filter> filterPipeline)
        {
            // With tick 100 this gives 1000000 / 100 = 10000 samples per chunk; a tick of zero
            // throws DivideByZeroException.
            chunkItems = (ulong)(1000000 / tick);  // 1s chunks
            // The sample dimension is sized at ulong.MaxValue so the recording has no fixed
            // length.
            ulong[] fileSpaceDims = new ulong[2] { (ulong)channelCount, ulong.MaxValue };   // dim0 rows, dim1 samples
            ulong[] memSpaceDims = new ulong[2] { (ulong)channelCount, chunkItems };

            identifier = new Identifier()
            {
                Instance = name,
                InstanceID = Guid.NewGuid(),
                Type = BaseH5IO.TypeChannelEntityData,
                TypeID = BaseH5IO.TypeIDChannelEntityData,
            };

            dataset = group.Datasets.Add(identifier.Instance);
 
                dataset.Initialize(filterPipeline, rawDataType, fileSpaceDims, memSpaceDims);

            identifier.Write(dataset);

            dataset.Attributes.Add("DataChunkID", dataChunkID);
            dataset.Attributes.Add("Version", Version);
        }
        /// <summary>
        /// Flattens the packet channel by channel: with 3 channels of 5 samples the buffer holds 15
        /// values, and channel chIDs[1] fills positions 5 to 9. The count comes from the first
        /// channel, so every ID in chIDs must be present and hold at least that many samples, or
        /// the lookup or copy throws.
        /// </summary>
        internal void Write<T>(long timeStamp, Dictionary<int, DataChunk<T>> packet) where T:struct
        {
            int chunksampleCount = packet[chIDs[0]].Data.Length;
            T[] data = new T[channelCount * chunksampleCount];

            int pos = 0;
            
            for (int ch = 0; ch < channelCount; ch++)
            {
                Array.Copy(packet[chIDs[ch]].Data, 0, data, pos, chunksampleCount);
                pos += chunksampleCount;
            }

            ulong[] memSpaceDims = new ulong[2] { (ulong)channelCount, (ulong)chunksampleCount };
            // Gives the end time of the block: timestamp 1000, 5 samples and tick 100 give 1000 +
            // 5 * 100 = 1500, just past the last sample.
            to = timeStamp + chunksampleCount * tick;

            dataset.Write(timeStamp, to, new DatasetPacket<T>(data, memSpaceDims));
        }

        /// <summary>
        /// Flattens the same way as the packet overload, but takes plain arrays per channel.
        /// </summary>
        internal void Write<T>(long timeStamp, Dictionary<int, T[]> data) where T : struct
        {
            int chunksampleCount = data[chIDs[0]].Length;
            T[] _data = new T[channelCount * chunksampleCount];

            int pos = 0;
            for (int ch = 0; ch < channelCount; ch++)
            {
                Array.Copy(data[chIDs[ch]], 0, _data, pos, chunksampleCount);
                pos += chunksampleCount;
            }

            ulong[] memSpaceDims = new ulong[2] { (ulong)channelCount, (ulong)chunksampleCount };
            to = timeStamp + chunksampleCount * tick;

            dataset.Write(timeStamp, to, new DatasetPacket<T>(_data, memSpaceDims));
        }

    #endregion Write

    #region Read

    /// <summary>
    /// Splits the next stored chunk into one array per channel, taking Dims[1] consecutive values
    /// per row in chIDs order, and returns null once no chunk is left.
    /// </summary>
    internal Dictionary<int, T[]> ReadNextChunk<T>()
    {
        Dictionary<int, T[]> d = new Dictionary<int, T[]>();

        DatasetPacket<Byte> packet = dataset.ReadNextChunk();

        if (packet == null)
            return null;

        // create dict from packet

        long chunkitemsRead = (long)packet.Dims[1];
        long sPos = 0;
        for (int ch=0; ch<chIDs.Count;ch++)
        {
            T[] values = new T[chunkitemsRead];
            Buffer.BlockCopy(packet.Data, (int)sPos * sizeT, values, 0, (int)chunkitemsRead * sizeT);
            d.Add(chIDs[ch], values);
            sPos += chunkitemsRead;
        }
        return d;
    }

    internal Dictionary<int, T[]> Read<T>()
    {
        // Covers the dataset's whole recorded time span.
        return Read<T>(dataset.From, dataset.To);
    }

    /// <summary>
    /// Returns null when the range lies outside the stream's start and end or when no region comes
    /// back.
    /// </summary>
    internal Dictionary<int, T[]> Read<T>(long from, long to)
    {

         Dictionary<int, T[]> d = new Dictionary<int, T[]>();


         if (from >= From && to <= To)
         {
             // Converts the start time to a column: with stream start 0, tick 100 and from 2500
             // this gives column 25, and partial ticks are truncated.
             ulong[] start = new ulong[2] { 0, (ulong)((from - From) / tick) }; //rows, columns
             ulong[] count =new ulong[2] { dataset.FileSpace.Dims[0], (ulong)((to - from) / tick) }; //rows, columns

             DatasetPacket<T> packet = dataset.ReadRegion<T>(start, count);

             if (packet != null)
             {
                 // create dict from packet

                 long chunkitemsRead = (long)packet.Dims[1];
                 long sPos = 0;
                 for (int ch = 0; ch < chIDs.Count; ch++)
                 {
                     T[] values = new T[chunkitemsRead];
                     Array.Copy(packet.Data, sPos, values, 0, chunkitemsRead);
                     d.Add(chIDs[ch], values);
                     sPos += chunkitemsRead;
                 }
                 return d;
             }
            
         }
             return null;
       


    }
    #endregion Read
  }

}
