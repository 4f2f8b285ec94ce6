/*
 * Stores and reads back one block of sensor-array samples as a three-dimensional HDF5 dataset of
 * frames by sensor columns by sensor rows, with an unbounded time axis. CreateDataset sizes the
 * chunks from the sampling tick and tags the dataset, and Write then adds packets of samples.
 * Reading goes either chunk by chunk through ReadNextChunk, which advances its own from/to cursor,
 * or by time span and sub-region through the Read overloads. Those overloads turn timestamps into
 * frame offsets with the tick and attach each sensor's conversion factor. All timing maths treats
 * Meta as an InfoBaseAnalog whose Tick is the time per frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Branelor.DataStream;

namespace Branelor.Hdf5.FileIO
{
    /// <summary>
    /// Data block of a heaxagonal data stream.
    /// </summary>
    public class DataIOArray : DataIOBase
    {
        /// <summary>
        /// Meta data of this data block.
        /// </summary>
        public InfoFrame Meta { get; }

        /// <summary>
        /// Chunk width of this data block.
        /// </summary>
        private ulong chunkFrameItems = 1000;
        /// <summary>
        /// Chunks cover at most 13 columns and 13 rows of sensors; CreateDataset shrinks either
        /// extent to the frame size when the frame is smaller.
        /// </summary>
        private ulong chunkColItems = 13;
        private ulong chunkRowItems = 13;

        /// <summary>
        /// Stored as the DataChunkID attribute; it stays -1 when the single-argument constructor is
        /// used.
        /// </summary>
        private int dataChunkID = -1;

        /// <summary>
        /// Data block of a heaxagonal data stream.
        /// </summary>
        /// <param name="meta">Meta data of this data block.</param>
        public DataIOArray(InfoFrame meta)
        {
            Version = 1;
            Meta = meta;
        }

        public DataIOArray(InfoFrame infoFrame, int dataChunkID)
        {
            Version = 1;
            this.Meta = infoFrame;
            this.dataChunkID = dataChunkID;
        }

        internal override void CreateDataset(Hdf5Group group, string name, Dictionary<Filter.TypeId, Filter> filterPipeline)
        {
            // Each chunk spans about 100000 time units, with any fraction dropped. A Tick of 100
            // gives 1000 frames per chunk, and a Tick of 40 gives 2500.
            chunkFrameItems = (ulong)(100000 / ((InfoBaseAnalog)Meta).Tick);
            // Only the time axis is unbounded; width and height are fixed to the frame size, so
            // the dataset always holds whole frames.
            ulong[] maxDims = new ulong[] { ulong.MaxValue, (ulong)Meta.Frame.Width, (ulong)Meta.Frame.Height };
            ulong[] chunkDims = new ulong[] { chunkFrameItems, chunkColItems, chunkRowItems };
            // A frame of width 8 and height 20 gives chunk dimensions {1000, 8, 13} when Tick is
            // 100, because only the column extent is larger than the frame.
            if (maxDims[1] < chunkDims[1])
            {
                chunkDims[1] = maxDims[1];
            }
            if (maxDims[2] < chunkDims[2])
            {
                chunkDims[2] = maxDims[2];
            }
            // A new InstanceID is generated on every call, so each created dataset carries its own
            // instance ID.
            identifier = new Identifier()
            {
                Instance = name,
                InstanceID = Guid.NewGuid(),
                Type = BaseH5IO.TypeSensorEntityData,
                TypeID = BaseH5IO.TypeIDSensorEntityData
            };
            dataset = group.Datasets.Add(identifier.Instance);
            dataset.Initialize(
                filterPipeline,
                ((InfoBaseAnalog)Meta).RawDataType,
                maxDims,
                chunkDims);
            identifier.Write(dataset);
            dataset.Attributes.Add("RegionID", ((InfoBase)Meta).ID);
            dataset.Attributes.Add("DataChunkID", dataChunkID);
            dataset.Attributes.Add("Version", Version);
        }

        /// <summary>
        /// Copies the block's int dimensions into the ulong array the dataset packet expects; the
        /// samples and the from/to times go to the dataset unchanged.
        /// </summary>
        internal void Write<T>(long from, long to, DataBlock<T> dataBlock)
        {
            ulong[] dims = new ulong[dataBlock.Dims.Length];
            for (int i = 0; i < dataBlock.Dims.Length; i++)
            {
                dims[i] = (ulong)dataBlock.Dims[i];
            }
            DatasetPacket<T> dataPacket = new DatasetPacket<T>(dataBlock.Data, dims);
            dataset.Write(from, to, dataPacket);
        }

        internal DataBlock<T> ReadNextChunk<T>()
        {
            // Yields one stored chunk as raw bytes, with null ending the sequence;
            // SetFilePosToFirstChunk has to be called first to start the walk.
            DatasetPacket<byte> chunk = dataset.ReadNextChunk();

            if (chunk == null) { return null; }

            // T should be a primitive of the dataset's element size. If T is smaller, the buffer
            // is too short and Buffer.BlockCopy throws; if T is larger, the bytes are
            // reinterpreted rather than converted.
            T[] buffer = new T[chunk.Data.Length / dataset.DataType.Size];
            System.Buffer.BlockCopy(chunk.Data, 0, buffer, 0, chunk.Data.Length);

            int[] dims = new int[chunk.Rank];
            for (int i = 0; i < chunk.Rank; i++) { dims[i] = (int)chunk.Dims[i]; }

            {
                // Moves the running cursor on: the new start is the previous end, and the end adds
                // the chunk's frame count times Tick. Starting from zero with a Tick of 100, a
                // 1000-frame chunk covers 0 to 100000 and the next one covers 100000 to 200000.
                this.from = to;
                this.to = from + dims[0] * ((InfoBaseAnalog)Meta).Tick;
            }

            // Unlike the Read overloads, this carries the whole frame as its region and passes
            // Meta's own conversion factor table, because each chunk spans the full sensor array.
            DataBlockMeta meta = new DataBlockMeta()
            {
                From = this.from,
                To = this.to,
                Tick = ((InfoBaseAnalog)Meta).Tick,
                Region = new Frame(Meta.Frame),
                ConversionFactor = Meta.SensorConversionFactors,
            };
            return new DataBlock<T>(ref buffer, dims, meta);
        }

        /// <summary>
        /// Read the given <paramref name="region"/> of this LongSignalMeta into the specified <paramref name="array"/>.
        /// </summary>
        /// <typeparam name="T">The type of the data.</typeparam>
        /// <param name="region">The region to read.</param>
        /// <param name="from">From timestamp of the region</param>
        /// <param name="to">To timestamp of the region</param>
        /// <param name="array">Reference to an array to store the data in.</param>
        /// <returns>A new DataBlock based on the elements in the array with the given dimensions or
        /// null if the file size does not match the requested region or any other error occurs.</returns>
        internal DataBlock<T> Read<T>(Frame region, long from, long to, ref T[] array)
        {
            // The request must lie inside the dataset's time range and its sensor frame; otherwise
            // null is returned without touching the file.
            if (from >= this.From &&
                to <= this.To &&
                Meta.Frame.Containes(region))
            {
                // Maps the request to dataset coordinates. With From 0, Tick 100, from 5000, to
                // 15000 and a region at column 2, row 3 of a frame starting at 0,0, the offset is
                // {50, 2, 3} and the size is {100, width, height}.
                ulong[] frameView = new ulong[]
                {
                    (ulong)((from - this.From) / ((InfoBaseAnalog)Meta).Tick),
                    (ulong)(region.Left - Meta.Frame.Left),
                    (ulong)(region.Top - Meta.Frame.Top),
                };
                ulong[] frameSize = new ulong[]
                {
                    (ulong)((to - from) / ((InfoBaseAnalog)Meta).Tick),
                    (ulong)region.Width,
                    (ulong)region.Height,
                };
                // Samples are always read as Int16, whatever T is. Array.Copy below then widens
                // them into larger primitive types such as Int32 or Double, and throws for target
                // types it cannot convert to.
                DatasetPacket<Int16> buffer = dataset.ReadRegion<Int16>(frameView, frameSize);
                if (buffer != null)
                {
                    int[] dims = new int[buffer.Dims.Length];
                    for (int i = 0; i < buffer.Dims.Length; i++) { dims[i] = (int)buffer.Dims[i]; }

                    {
                        // The end time is rebuilt from the frame count actually returned, so the
                        // span is cut to whole frames. For example, from 5000 to 15050 with Tick
                        // 100 reads 100 frames and reports to as 15000.
                        to = from + dims[0] * ((InfoBaseAnalog)Meta).Tick;
                    }

                    DataBlockMeta meta = new DataBlockMeta()
                    {
                        From = from,
                        To = to,
                        Tick = ((InfoBaseAnalog)Meta).Tick,
                        Region = new Frame(region),
                    };
                    // Factors are indexed [column, row] relative to the region but looked up by
                    // absolute sensor position, which is why region.Left and region.Top are added
                    // back.
                    meta.ConversionFactor = new long[meta.Region.Width, meta.Region.Height];
                    meta.SensorID = new int[meta.Region.Width, meta.Region.Height];
                    for (int w = 0; w < meta.Region.Width; w++)
                    {
                        for (int h = 0; h < meta.Region.Height; h++)
                        {
                            meta.ConversionFactor[w, h] = Meta.GetSensorConversionFactor(region.Left + w, region.Top + h);
                        }
                    }

                    // The caller's array is reused when its length already matches and replaced
                    // otherwise, so after the call the ref argument may point to a new array.
                    if (array.Length != buffer.Data.Length)
                    {
                        array = new T[buffer.Data.Length];
                    }
                    Array.Copy(buffer.Data, array, buffer.Data.Length);

                    return new DataBlock<T>(ref array, dims, meta);
                }
            }
            return null;
        }
        /// <summary>
        /// Read the given <paramref name="region"/> of this LongSignalMeta
        /// </summary>
        /// <typeparam name="T">The type of the data.</typeparam>
        /// <param name="region">The region to read.</param>
        /// <param name="from">From timestamp of the region</param>
        /// <param name="to">To timestamp of the region</param>
        /// <returns>A new DataBlock based on the elements in the array with the given dimensions or
        /// null if the file size does not match the requested region or any other error occurs.</returns>
        internal DataBlock<T> Read<T>(Frame region, long from, long to)
        {
            if (from >= this.From &&
                to <= this.To &&
                Meta.Frame.Containes(region))
            {
                ulong[] frameView = new ulong[]
                {
                    (ulong)((from - this.From) / ((InfoBaseAnalog)Meta).Tick),
                    (ulong)(region.Left - Meta.Frame.Left),
                    (ulong)(region.Top - Meta.Frame.Top),
                };
                ulong[] frameSize = new ulong[]
                {
                    (ulong)((to - from) / ((InfoBaseAnalog)Meta).Tick),
                    (ulong)region.Width,
                    (ulong)region.Height,
                };
                DatasetPacket<Int16> buffer = dataset.ReadRegion<Int16>(frameView, frameSize);
                if (buffer != null)
                {
                    int[] dims = new int[buffer.Dims.Length];
                    for (int i = 0; i < buffer.Dims.Length; i++) { dims[i] = (int)buffer.Dims[i]; }

                    {
                        to = from + dims[0] * ((InfoBaseAnalog)Meta).Tick;
                    }

                    DataBlockMeta meta = new DataBlockMeta()
                    {
                        From = from,
                        To = to,
                        Tick = ((InfoBaseAnalog)Meta).Tick,
                        Region = new Frame(region),
                    };
                    meta.ConversionFactor = new long[meta.Region.Width, meta.Region.Height];
                    meta.SensorID = new int[meta.Region.Width, meta.Region.Height];
                    for (int w = 0; w < meta.Region.Width; w++)
                    {
                        for (int h = 0; h < meta.Region.Height; h++)
                        {
                            meta.ConversionFactor[w, h] = Meta.GetSensorConversionFactor(region.Left + w, region.Top + h);
                        }
                    }

                    // This overload always allocates a new array for the result.
                    T[] array = new T[buffer.Data.Length];
                    Array.Copy(buffer.Data, array, buffer.Data.Length);

                    return new DataBlock<T>(ref array, dims, meta);
                }
            }
            return null;
        }
        /// <summary>
        /// Read the given <paramref name="region"/> of this LongSignalMeta
        /// </summary>
        /// <typeparam name="T">The type of the data.</typeparam>
        /// <param name="region">The region to read.</param>
        /// <returns>A new DataBlock based on the elements in the array with the given dimensions or
        /// null if the file size does not match the requested region or any other error occurs.</returns>
        internal DataBlock<T> Read<T>(Frame region)
        {
            // Reads the region across the dataset's whole recorded span, from From to To.
            return Read<T>(region, From, To);
        }

        internal DataBlock<T> Read<T>(Frame region, ref T[] array)
        {
            return Read<T>(region, From, To, ref array);
        }

    }
}
