/*
 * Stores and reloads fixed-length signal segments in two HDF5 datasets: one holds the sample bytes
 * of each segment, and the other holds one long timestamp per segment. The two datasets name each
 * other in attributes. CreateDataset sets up both datasets, or SetTimestampDataset attaches an
 * existing timestamp set, before Write appends a segment. Write appends channel blocks
 * concatenated in ascending channel ID order plus the segment's timestamp. Read loads every
 * timestamp first, then walks the segment chunks and splits each row back into channels using the
 * stored channel ID list, which multiSegmentSequence shares across all of these paths.
 * DatasetPacket carries raw chunk data together with its dimensions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Branelor.DataStream;

using Buffer = System.Buffer;

namespace Branelor.Hdf5.FileIO
{
    public class DataIOSegment : DataIOBase
    {
        //---------------------------------------------------------------------------
        // Member variables
        //---------------------------------------------------------------------------
        private int sizeT;       // size of data type,
        /// <summary>
        /// Segment description supplying the ID, pre and post interval, segment count, and either a
        /// source frame or source channels.
        /// </summary>
        private InfoSegment infoEntity;

        private Hdf5Dataset datasetTimestamp;
        /// <summary>
        /// Ascending channel IDs giving the order of channel blocks within a row; set by
        /// CreateDataset for channel sources, by the first Write otherwise, and parsed from the
        /// attribute on Read.
        /// </summary>
        private List<int> multiSegmentSequence = null;  // used for multiple segment data to be read

        /// <summary>
        /// Sample interval; dividing the full pre plus post window by it gives the samples per
        /// segment.
        /// </summary>
        private long tick = 0;
        private enRawDataType rawDataType;
        //---------------------------------------------------------------------------
        // Public methods
        //---------------------------------------------------------------------------

        public DataIOSegment(InfoSegment infoSegment)
        {
            Version = 1;
            infoEntity = infoSegment;

            // A source frame takes precedence; otherwise only the first source channel is
            // consulted for sample size, tick and type, and an empty channel collection makes
            // First throw.
            if (infoEntity.SourceFrame != null)
            {
                sizeT = infoEntity.SourceFrame.RawDataBytes;
                tick = infoEntity.SourceFrame.Tick;
                rawDataType = infoEntity.SourceFrame.RawDataType;
            }
            else
            {
                sizeT = infoEntity.SourceChannels.First().Value.RawDataBytes;
                tick = infoEntity.SourceChannels.First().Value.Tick;
                rawDataType = infoEntity.SourceChannels.First().Value.RawDataType;
            }
        }
        
        /// <summary>
        /// Assigns the segment dataset and the timestamp dataset that Write and Read use, so it
        /// runs before either of them on a new file.
        /// </summary>
        internal override void CreateDataset(Hdf5Group group, string name, Dictionary<Filter.TypeId, Filter> filterPipeline)
        {
            // Dimensions special cases (Entity have a variable size dimension in it)
            var dimensions = infoEntity.SegmentCount == 1 ? GetSingleSegmentDimensions() : GetMultiSegmentDimensions();
            var dimMax = dimensions.dimMax;
            var chunkDims = dimensions.chunkDims;


            // create dataset
            identifier = new Identifier
            {
                Instance = name,
                InstanceID = Guid.NewGuid(),
                Type = BaseH5IO.TypeSegmentEntityData,
                TypeID = BaseH5IO.TypeIDSegmentEntityData,
            };
            dataset = group.Datasets.Add(identifier.Instance);
            dataset.Initialize(
                filterPipeline,
                rawDataType,
                chunkDims,
                dimMax,
                chunkDims
                );
            // id attributes
            identifier.Write(dataset);
            // version
            dataset.Attributes.Add("Version", Version);
            // segment id
            dataset.Attributes.Add("SegmentID", infoEntity.ID);

            // create dataset for segment timestamp
            Identifier id = new Identifier
            {
                Instance = name + "_ts",
                InstanceID = Guid.NewGuid(),
                Type = BaseH5IO.TypeSegmentTimestampEntityData,
                TypeID = BaseH5IO.TypeIDSegmentTimestampEntityData,
            };
            datasetTimestamp = group.Datasets.Add(id.Instance);
            // The timestamp dataset is one-dimensional and unbounded, chunked 1000 longs at a
            // time, holding one long per written segment.
            datasetTimestamp.Initialize(
                filterPipeline,
                enRawDataType.Long,
                new ulong[] { 1000 },
                new ulong[] { ulong.MaxValue },
                new ulong[] { 1000 }
                );
            // id attributes
            id.Write(datasetTimestamp);
            // version
            datasetTimestamp.Attributes.Add("Version", Version);
            // segment id
            datasetTimestamp.Attributes.Add("SegmentID", infoEntity.ID);
            // Each dataset names the other ("SegmentsDataset" here, "TimestampDataset" below), so
            // either can be located from the other.
            datasetTimestamp.Attributes.Add("SegmentsDataset", identifier.Instance);


            // set infos
            dataset.Attributes.Add("TimestampDataset", id.Instance);

            if (infoEntity.SourceFrame != null)
            {
                dataset.Attributes.Add("SourceFrame", infoEntity.SourceFrame.ID);
            }
            else
            {
                // Channel IDs are stored space-separated in ascending order, e.g. keys {7, 2, 5}
                // give "2 5 7"; Read parses this string back and ToSegment relies on the same
                // order.
                multiSegmentSequence = infoEntity.SourceChannels.Keys.OrderBy(x => x).ToList();
                string idString = string.Join(" ", multiSegmentSequence.Select(x => x.ToString()));
                dataset.Attributes.Add("SourceChannelIDs", idString);
            }            
        }

        private (ulong[] dimMax, ulong[] chunkDims) GetSingleSegmentDimensions()
        {
            // Samples per segment = (PostInterval + |PreInterval|) / tick, e.g. pre -10, post 90,
            // tick 1 gives 100; the first dimension is unbounded, with 10 segments per chunk.
            var size = (ulong)((infoEntity.PostInterval + Math.Abs(infoEntity.PreInterval)) / tick);
            var dimMax = new[] { ulong.MaxValue, size };
            var chunkDims = new[] { (ulong)(10), size };
            return (dimMax, chunkDims);
        }

        private (ulong[] dimMax, ulong[] chunkDims) GetMultiSegmentDimensions()
        {
            var size = (ulong)((infoEntity.PostInterval + Math.Abs(infoEntity.PreInterval)) / tick);
            // Multiple segments add a third dimension of SegmentCount channel blocks, so one chunk
            // holds 10 rows of size × SegmentCount samples.
            var dimMax = new[] { ulong.MaxValue, size, (ulong)infoEntity.SegmentCount};
            var chunkDims = new[] { (ulong)(10), size, (ulong)infoEntity.SegmentCount};
            return (dimMax, chunkDims);
        }

        internal void Write<T>(DataSegment<T> segment) where T : struct
        {           
            // Rejects segments whose channel arrays differ in length; an empty Segments dictionary
            // gives a distinct count of zero and also throws.
            if(segment.Segments.Values.Select(x => x.Length).Distinct().Count() != 1)
            {               
                throw new ArgumentException("All segments need to have the same length!");
            }
            
            // Segment dataset
            dataset.WriteToBuffer(SegmentsToArray(segment), 1);
            // Timestamp dataset
            datasetTimestamp.WriteToBuffer(TimestampToArray(segment),1);
        }       


        internal List<DataSegment<T>> Read<T>() where T : struct
        {
            var list = new List<DataSegment<T>>();
            var tsList = new List<long>();

            // read all timestamps
            datasetTimestamp.InitReadNextChunk();
            // All timestamps are read up front so that each segment chunk can be paired with the
            // timestamps at its offset.
            while(true)
            {
                var timestamps = ReadNextTimestampChunk();
                if (timestamps == null)
                    break;                
                tsList.AddRange(timestamps);
            }

            // set channel id sequence
            string s = (string)dataset.Attributes["SourceChannelIDs"].Value;
            // The attribute determines the channel order used by ToSegment, replacing whatever
            // CreateDataset or Write had set.
            multiSegmentSequence = s.Split(' ').Select(int.Parse).ToList();
            // read dataset
            SetFilePosToFirstChunk();
            int count = 0;
            while (true)
            {
                // Passes only the timestamps not yet consumed, so row s of this chunk maps to
                // tsList[count + s]; e.g. after two chunks of 10 rows the third chunk starts at
                // timestamp 20.
                var segments = ReadNextChunk<T>(tsList.GetRange(count, tsList.Count - count));
                if (segments == null)
                    break;
                
                list.AddRange(segments);
                
                count += segments.Count;

            }
            return list;
        }

        private List<DataSegment<T>> ReadNextChunk<T>(List<long> timeStamps) where T : struct
        {
            var packet = dataset.ReadNextChunk();
            if (packet == null)
                return null;

            // size of one segment
            int segmentSize = (int)((Math.Abs(infoEntity.PreInterval) + infoEntity.PostInterval) / tick) * sizeT;

            // chunk size
            int chunkSize = packet.Dims.Length == 2 ? segmentSize : segmentSize * (int)packet.Dims[2];

            // allocate array for segment byte data
            var array = new byte[chunkSize];

            // read x-segments
            int cnt = 0;
            var segmentList = new List<DataSegment<T>>();
            // Dims[0] is the number of rows in this chunk; the same byte buffer is reused for
            // every row because ToSegment copies the data out into new arrays.
            for (ulong s = 0; s < packet.Dims[0]; s++)
            {
                // copy segment
                Buffer.BlockCopy(packet.Data, cnt, array, 0, chunkSize);
                
                // create segment
                var seg = ToSegment<T>(array, segmentSize, timeStamps[(int)s]);                
                segmentList.Add(seg);
                
                // step counter
                cnt += chunkSize;
            }
            return segmentList;
        }

        private long[] ReadNextTimestampChunk()
        {
            var pack = datasetTimestamp.ReadNextChunk();
            if (pack == null)
                return null;

            // allocate long array
            var longArray = new long[pack.Data.Length / sizeof(long)];
            // copy
            Buffer.BlockCopy(pack.Data, 0, longArray, 0, pack.Data.Length);
            return longArray;
        }
        
        private byte[] SegmentsToArray<T>(DataSegment<T> segment) where T : struct
        {
            List<byte> byteList = new List<byte>();

            // When no order was set (source-frame case, or datasets not made by CreateDataset),
            // the first written segment's sorted keys fix the order and are stored as the
            // attribute.
            if(multiSegmentSequence == null)
            {
                multiSegmentSequence = segment.Segments.Keys.OrderBy(x => x).ToList();
                string idString = string.Join(" ", multiSegmentSequence.Select(x => x.ToString()));
                dataset.Attributes.Add("SourceChannelIDs", idString);
            }
            
            foreach (int id in multiSegmentSequence)
            {
                // Indexing throws if a channel in the sequence is missing from the segment; null
                // or empty arrays contribute no bytes.
                if (segment.Segments[id] != null)
                {
                    int arraySize = segment.Segments[id].Length * sizeT;

                    if (arraySize > 0)
                    {
                        // allocate packed array
                        var arr = new byte[arraySize];
                        // copy segment content into packed byte array
                        Buffer.BlockCopy(segment.Segments[id], 0, arr, 0, arraySize);
                        // add content
                        byteList.AddRange(arr);
                    }
                }
            }
            return byteList.ToArray();
        }

        private byte[] TimestampToArray<T>(DataSegment<T> segment) where T : struct
        {
            List<byte> result = new List<byte>();            
            // One 8-byte timestamp per segment, in BitConverter's machine byte order.
            result.AddRange(BitConverter.GetBytes(segment.TimeStamp));
            return result.ToArray();
        }

        private DataSegment<T> ToSegment<T>(byte[] array, int segmentSize, long timeStamp) where T : struct
        {
            int count = 0;
            Dictionary<int, T[]> segments = new Dictionary<int, T[]>();

            // read segments
            while (count < array.Length)
            {
                // allocate segment
                var data = new T[segmentSize / sizeT];
                // copy segment
                Buffer.BlockCopy(array, count, data, 0, segmentSize);
                // create segment                
                segments.Add(multiSegmentSequence[count / segmentSize], data);
                
                // step counter
                count += segmentSize;
            }

            // Rebuilt segments carry the info ID and the stored timestamp; the false and -1
            // arguments are fixed constants.
            return new DataSegment<T>(infoEntity.ID, timeStamp, false, segments, -1);
        }
        
        /// <summary>
        /// Attaches an existing timestamp dataset, which Read and Close need when CreateDataset was
        /// not called.
        /// </summary>
        internal void SetTimestampDataset(Hdf5Dataset tsDataset)
        {
            datasetTimestamp = tsDataset;
        }

        internal override void Close()
        {
            base.Close();
            // Closes the segment dataset through the base class, then the timestamp dataset, which
            // therefore has to be set.
            datasetTimestamp.Close();
        }
    }

    /// <summary>
    /// Holds one chunk read from a dataset: its flat data and its dimensions, with Rank taken from
    /// the dimension count.
    /// </summary>
    public class DatasetPacket<T>
    {        
        public ulong[] Dims;
        public T[] Data;

        public int Rank => Dims.Length;

        public DatasetPacket(T[] data, ulong[] dims)
        {
            Data = data;
            Dims = dims;           
        }
    }
}
