/*
 * Creates, writes and reads one dataset in an HDF5 file through HDF.PInvoke. For writing, an
 * Initialize overload creates a chunked dataset, and any dimension whose maximum is ulong.MaxValue
 * becomes the growing one. Data then comes in through WriteToBuffer, which gathers rows in
 * dataBuffer and flushes when it holds dimMem rows, or through Write, which sends each packet to
 * the file at once; both extend the file along the growing dimension and advance fileOffset. For
 * reading, Open loads type, space and layout, then InitReadNextChunk and repeated ReadNextChunk
 * calls walk dimension 0. Close stores From/To, flushes leftovers in write mode and releases the
 * dataset's handles.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using HDF.PInvoke;
using Branelor.DataStream;

namespace Branelor.Hdf5.FileIO
{
    public class Hdf5Dataset : Hdf5Object, IHasAttributes, IHasName
    {
        private readonly Hdf5Attributes m_Attributes;
        /// <summary>
        /// Index of the dimension that grows as data is appended. InitFileDimensions sets it to the
        /// last dimension whose maximum is ulong.MaxValue, and it is left at 0 otherwise. Offset
        /// and count bookkeeping advances only along this dimension.
        /// </summary>
        private int growingDimension;
        /// <summary>
        /// Set by the buffered Initialize overloads; only then does Close flush rows still waiting
        /// in dataBuffer.
        /// </summary>
        private bool useBuffer;
        /// <summary>
        /// Memory dataspace built by InitReadNextChunk and reused by every ReadNextChunk call;
        /// Close releases it and resets it to 0.
        /// </summary>
        private long mSpaceId;
        /// <summary>
        /// Byte position in dataBuffer where the next WriteToBuffer copy starts; reset to 0 after
        /// each flush.
        /// </summary>
        private int bufferIndex;
        /// <summary>
        /// Rows along the growing dimension held in dataBuffer but not yet written; compared with
        /// dimMem to decide when to flush.
        /// </summary>
        private ulong bufferedItems;
        /// <summary>
        /// Hyperslab start and size in the file and in memory. Between writes only the growing
        /// dimension's entries change; the others keep the full extent set by InitOffsetAndCounter.
        /// </summary>
        private ulong[] fileOffset;
        private ulong[] fileCount;
        private ulong[] memOffset;
        private ulong[] memCount;
        /// <summary>
        /// Shape of the memory block. When writing with the buffer it is the buffer shape; when
        /// reading it is one chunk along the growing dimension and the full extent elsewhere.
        /// </summary>
        private ulong[] dimMem;
        private enMode mode;
        /// <summary>
        /// Byte buffer shared by buffered writes and by all reads. Each read resizes it to the
        /// bytes it needs, and Close shrinks it back to one byte.
        /// </summary>
        private byte[] dataBuffer = new byte[1];

        #region Constructors

        /// <summary>
        /// Wraps a known dataset id. Attributes load at once, but FileSpace stays empty until Open
        /// or CreateDataset calls Update.
        /// </summary>
        internal Hdf5Dataset(long _fileId, long _id, string _path)
        {
            this.FileId = _fileId;
            this.Id = _id;
            this.Path = new Hdf5Path(_path);
            this.Name = Path.Name;
            m_Attributes = new Hdf5Attributes(this);
            AttributeHelper.LoadAttributes(m_Attributes);
            FileSpace = new Hdf5Dataspace();
        }

        /// <summary>
        /// Builds an object for a path that may not exist yet; Id -1 means no handle is open until
        /// Initialize or Open succeeds.
        /// </summary>
        internal Hdf5Dataset(long _fileId, string _path)
        {
            this.FileId = _fileId;
            this.Id = -1;
            this.Path = new Hdf5Path(_path);
            this.Name = Path.Name;
            m_Attributes = new Hdf5Attributes(this);
            AttributeHelper.LoadAttributes(m_Attributes);
            FileSpace = new Hdf5Dataspace();
        }

        #endregion Constructors

        #region Properties

        public string Name { get; set; }

        public Hdf5DataType DataType { get; set; }

        public Hdf5Dataspace FileSpace { get; set; }

        public Hdf5Attributes Attributes
        {
            get { return m_Attributes; }
        }

        public H5D.layout_t Layout { get; private set; }

        /// <summary>
        /// First range start passed to Write(from, to, packet); -1 means unset. Close stores From
        /// and To as attributes only when both are set.
        /// </summary>
        public long From { get; set; }

        public long To { get; set; }

        #endregion Properties

        /// <summary>
        /// Creates a one-dimensional dataset that starts empty, may grow without limit and is
        /// chunked by chunkItems. Returns false without touching the file if the path already
        /// exists. growingDimension is not set here, so it keeps its earlier value, which is 0 on a
        /// new object.
        /// </summary>
        public bool Initialize(Dictionary<Filter.TypeId, Filter> filterPipeline, enRawDataType dataType, ulong chunkItems)
        {
            if (H5L.exists(FileId, Path.FullPath, H5P.DEFAULT) > 0)
            {
                return false;
            }

            int rank = 1;
            ulong[] dimFile = new ulong[rank];
            dimFile[0] = 0;
            ulong[] dimFileMax = new ulong[rank];
            dimFileMax[0] = ulong.MaxValue;
            ulong[] dimFileChunk = new ulong[rank];
            dimFileChunk[0] = chunkItems;

            // The copy is handed to CreateDataset, which closes it after creating the dataset.
            long typeId = H5T.copy(TypeHelper.GetNativeType(dataType));
            CreateDataset(filterPipeline, rank, typeId, dimFile, dimFileMax, dimFileChunk);
            return true;
        }

        /// <summary>
        /// Creates a one-dimensional compound dataset with no filters, whose maximum extent is
        /// exactly items rows, and sizes dataBuffer to hold all of them. Example: 1000 rows of a
        /// 12-byte compound give a 12000-byte buffer.
        /// </summary>
        public bool Initialize(List<Tuple<string, enRawDataType>> dataTypes, ulong items)
        {
            useBuffer = true;
            dimMem = new ulong[] { items };
            ulong[] dimFileMax = new ulong[] { items };
            ulong[] dimFileChunk = new ulong[] { items };

            bool created = Initialize((Dictionary<Filter.TypeId, Filter>)null, dataTypes, dimFileMax, dimFileChunk);

            // The buffer is sized only after creation succeeds, because DataType is read back from
            // the new dataset; a false return leaves the buffer as it was.
            if (created && dataBuffer.Length != (long)items * DataType.Size)
            {
                dataBuffer = new byte[(long)items * DataType.Size];
            }

            return created;
        }

        /// <summary>
        /// Buffered compound variant: dimBuffer is the memory shape gathered before each flush, and
        /// the buffer holds its item count times the type size. Example: dimBuffer {100, 4} with an
        /// 8-byte type gives 3200 bytes, flushed after every 100 rows along dimension 0.
        /// </summary>
        public bool Initialize(Dictionary<Filter.TypeId, Filter> filterPipeline, List<Tuple<string, enRawDataType>> dataTypes, ulong[] dimBuffer, ulong[] dimFileMax, ulong[] dimFileChunk)
        {
            useBuffer = true;
            dimMem = dimBuffer;
            bool created = Initialize(filterPipeline, dataTypes, dimFileMax, dimFileChunk);
            ulong bufferItems = GetItemCount(dimBuffer);

            if (created && dataBuffer.Length != (long)bufferItems * DataType.Size)
            {
                dataBuffer = new byte[(long)bufferItems * DataType.Size];
            }

            return created;
        }

        /// <summary>
        /// Same as the buffered compound overload, but with a single native element type.
        /// </summary>
        public bool Initialize(Dictionary<Filter.TypeId, Filter> filterPipeline, enRawDataType dataType, ulong[] dimBuffer, ulong[] dimFileMax, ulong[] dimFileChunk)
        {
            useBuffer = true;
            dimMem = dimBuffer;
            bool created = Initialize(filterPipeline, dataType, dimFileMax, dimFileChunk);
            ulong bufferItems = GetItemCount(dimBuffer);

            if (created && dataBuffer.Length != (long)bufferItems * DataType.Size)
            {
                dataBuffer = new byte[(long)bufferItems * DataType.Size];
            }

            return created;
        }

        /// <summary>
        /// Creates a dataset of the compound type built from the name/type pairs, or returns false
        /// if the path exists. Dimensions whose maximum is ulong.MaxValue start at 0 and grow; the
        /// others are fixed at their maximum.
        /// </summary>
        public bool Initialize(Dictionary<Filter.TypeId, Filter> filterPipeline, List<Tuple<string, enRawDataType>> dataTypes, ulong[] dimFileMax, ulong[] dimFileChunk)
        {
            if (H5L.exists(FileId, Path.FullPath, H5P.DEFAULT) > 0)
            {
                return false;
            }

            int rank = dimFileMax.Length;
            ulong[] dimFile = InitFileDimensions(dimFileMax);

            long typeId = TypeHelper.CreateMemoryType(dataTypes);
            CreateDataset(filterPipeline, rank, typeId, dimFile, dimFileMax, dimFileChunk);
            return true;
        }

        /// <summary>
        /// Native-type counterpart of the overload above; the copied type id is closed inside
        /// CreateDataset.
        /// </summary>
        public bool Initialize(Dictionary<Filter.TypeId, Filter> filterPipeline, enRawDataType dataType, ulong[] dimFileMax, ulong[] dimFileChunk)
        {
            if (H5L.exists(FileId, Path.FullPath, H5P.DEFAULT) > 0)
            {
                return false;
            }

            int rank = dimFileMax.Length;
            ulong[] dimFile = InitFileDimensions(dimFileMax);

            long typeId = H5T.copy(TypeHelper.GetNativeType(dataType));
            CreateDataset(filterPipeline, rank, typeId, dimFile, dimFileMax, dimFileChunk);
            return true;
        }

        /// <summary>
        /// Appends raw bytes to dataBuffer, where chunkItems is how many rows along the growing
        /// dimension those bytes make up. It throws when the bytes would overrun the buffer, and it
        /// writes the buffer to the file as soon as the counted rows equal dimMem on the growing
        /// dimension. Example: with dimMem {100, 4}, ten calls of 10 rows each flush on the tenth
        /// call.
        /// </summary>
        public void WriteToBuffer(byte[] data, ulong chunkItems = 1)
        {
            if (bufferIndex + data.Length > dataBuffer.Length)
            {
                throw new Exception();
            }

            Buffer.BlockCopy(data, 0, dataBuffer, bufferIndex, data.Length);
            bufferedItems += chunkItems;
            bufferIndex += data.Length;

            if (bufferedItems == dimMem[growingDimension])
            {
                FlushBufferToFile();
            }
        }

        /// <summary>
        /// Writes the rows held in dataBuffer to the file, starting at fileOffset on the growing
        /// dimension. The file is extended first when those rows would run past its current extent;
        /// afterwards fileOffset advances and the buffer empties. Returns at once when nothing is
        /// buffered, so Close can call it in every case.
        /// </summary>
        private void FlushBufferToFile()
        {
            if (bufferedItems == 0)
            {
                return;
            }

            try
            {
                // The memory space has the full buffer shape, and the hyperslab below picks only
                // the filled leading rows; this matters for the partial flush at Close.
                long memSpaceId = H5S.create_simple(FileSpace.Rank, dimMem, null);
                ulong[] currentDims = new ulong[FileSpace.Rank];
                ulong[] maxDims = new ulong[FileSpace.Rank];
                H5S.get_simple_extent_dims(FileSpace.Id, currentDims, maxDims);

                // Example: extent 100, offset 100 and 30 buffered rows give a new extent of 130.
                if (currentDims[growingDimension] < fileOffset[growingDimension] + bufferedItems)
                {
                    ExtendFileDataSet(currentDims[growingDimension] + bufferedItems);
                }

                memCount[growingDimension] = bufferedItems;
                fileCount[growingDimension] = bufferedItems;

                H5S.select_hyperslab(memSpaceId, H5S.seloper_t.SET, memOffset, null, memCount, null);
                H5S.select_hyperslab(FileSpace.Id, H5S.seloper_t.SET, fileOffset, null, fileCount, null);

                // The buffer is pinned so the native write sees a fixed address, and the pin is
                // freed right after the call.
                GCHandle handle = GCHandle.Alloc(dataBuffer, GCHandleType.Pinned);
                H5D.write(Id, DataType.Id, memSpaceId, FileSpace.Id, H5P.DEFAULT, handle.AddrOfPinnedObject());
                handle.Free();
                H5S.close(memSpaceId);

                fileOffset[growingDimension] += bufferedItems;
                bufferedItems = 0;
                bufferIndex = 0;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Records the range covered by the written data: From keeps the first value seen since
        /// creation, To takes the latest one, and both become attributes at Close.
        /// </summary>
        public void Write<T>(long from, long to, DatasetPacket<T> packet)
        {
            if (From == -1)
            {
                From = from;
            }

            To = to;
            Write(packet);
        }

        /// <summary>
        /// Writes one packet to the file after the rows already written, without going through
        /// dataBuffer. packet.Dims gives the memory shape, and its growing-dimension entry gives
        /// the number of rows appended.
        /// </summary>
        public void Write<T>(DatasetPacket<T> packet)
        {
            long memSpaceId = H5S.create_simple(FileSpace.Rank, packet.Dims, null);
            ulong packetItems = packet.Dims[growingDimension];
            ulong[] currentDims = new ulong[FileSpace.Rank];
            ulong[] maxDims = new ulong[FileSpace.Rank];
            H5S.get_simple_extent_dims(FileSpace.Id, currentDims, maxDims);

            if (currentDims[growingDimension] < fileOffset[growingDimension] + packetItems)
            {
                ExtendFileDataSet(currentDims[growingDimension] + packetItems);
            }

            memCount[growingDimension] = packetItems;
            fileCount[growingDimension] = packetItems;

            H5S.select_hyperslab(memSpaceId, H5S.seloper_t.SET, memOffset, null, memCount, null);
            H5S.select_hyperslab(FileSpace.Id, H5S.seloper_t.SET, fileOffset, null, fileCount, null);

            GCHandle handle = GCHandle.Alloc(packet.Data, GCHandleType.Pinned);
            H5D.write(Id, DataType.Id, memSpaceId, FileSpace.Id, H5P.DEFAULT, handle.AddrOfPinnedObject());
            handle.Free();
            H5S.close(memSpaceId);

            // The next packet starts where this one ended.
            fileOffset[growingDimension] += packetItems;
        }

        public void WriteDirect<T>(T[] data, ulong frames)
        {
        }

        /// <summary>
        /// Opens an existing dataset for reading and loads its type, space, layout and counters,
        /// plus From and To when they are stored as attributes. Returns false when the path is
        /// missing or when any step throws.
        /// </summary>
        public bool Open()
        {
            if (H5L.exists(FileId, Path.FullPath, H5P.DEFAULT) <= 0)
            {
                return false;
            }

            mode = enMode.Read;

            try
            {
                this.Id = H5D.open(FileId, Path.FullPath, H5P.DEFAULT);
                DataType = TypeHelper.GetDataTypeFromDataset(Id);
                FileSpace.Update(Id);
                long plistId = H5D.get_create_plist(Id);
                Layout = H5P.get_layout(plistId);
                H5P.close(plistId);
                InitOffsetAndCounter();

                if (Attributes.Contains("From"))
                {
                    From = (long)Attributes["From"].Value;
                }

                if (Attributes.Contains("To"))
                {
                    To = (long)Attributes["To"].Value;
                }

                return true;
            }
            catch (Exception)
            {
            }

            return false;
        }

        /// <summary>
        /// Prepares chunk-wise reading after Open and rewinds the read position on dimension 0. The
        /// memory shape is one chunk along the growing dimension and the full extent elsewhere. For
        /// a chunked layout the chunk comes from the creation property list; for other layouts it
        /// is the whole dataset, so it is read in one step.
        /// </summary>
        public void InitReadNextChunk()
        {
            long plistId = H5D.get_create_plist(Id);
            ulong[] chunkDims = new ulong[FileSpace.Rank];
            dimMem = new ulong[FileSpace.Rank];

            if (Layout == H5D.layout_t.CHUNKED)
            {
                H5P.get_chunk(plistId, FileSpace.Rank, chunkDims);
            }
            else
            {
                Array.Copy(FileSpace.Dims, chunkDims, FileSpace.Rank);
            }

            H5P.close(plistId);

            for (int i = 0; i < FileSpace.Rank; i++)
            {
                if (i == growingDimension)
                    dimMem[i] = chunkDims[i];
                else
                    dimMem[i] = FileSpace.Dims[i];
            }

            mSpaceId = H5S.create_simple(FileSpace.Rank, dimMem, null);
            fileOffset[0] = 0;
            memCount[0] = chunkDims[0];
            fileCount[0] = chunkDims[0];
        }

        /// <summary>
        /// Reads the next block along dimension 0 into dataBuffer and returns it with its shape.
        /// Returns null at the end or when the read fails, and the last block shrinks to the rows
        /// left. Example: 250 rows in 100-row chunks return 100, 100 and 50 rows, then null.
        /// </summary>
        public DatasetPacket<byte> ReadNextChunk()
        {
            if (FileSpace.Dims[0] == fileOffset[0])
            {
                return null;
            }

            if (FileSpace.Dims[0] - fileOffset[0] < dimMem[0])
            {
                memCount[0] = FileSpace.Dims[0] - fileOffset[0];
                fileCount[0] = FileSpace.Dims[0] - fileOffset[0];
            }

            if (dataBuffer.Length != (long)GetItemCount(memCount) * DataType.Size)
            {
                dataBuffer = new byte[(long)GetItemCount(memCount) * DataType.Size];
            }

            H5S.select_hyperslab(mSpaceId, H5S.seloper_t.SET, memOffset, null, memCount, null);
            H5S.select_hyperslab(FileSpace.Id, H5S.seloper_t.SET, fileOffset, null, fileCount, null);

            GCHandle handle = GCHandle.Alloc(dataBuffer, GCHandleType.Pinned);
            int status = H5D.read(Id, DataType.Id, mSpaceId, FileSpace.Id, H5P.DEFAULT, handle.AddrOfPinnedObject());
            handle.Free();

            if (status < 0)
            {
                return null;
            }

            // Only a successful read moves the position forward, so a failed read does not skip
            // rows.
            fileOffset[0] += fileCount[0];
            return new DatasetPacket<byte>(dataBuffer, memCount);
        }

        /// <summary>
        /// Reads the whole dataset at once, selecting everything on both sides. FileSpace.Items
        /// limits this to rank 1 to 3, since it throws for other ranks.
        /// </summary>
        public DatasetPacket<byte> ReadByteArray()
        {
            if (dataBuffer.Length != (long)FileSpace.Items * DataType.Size)
            {
                dataBuffer = new byte[(long)FileSpace.Items * DataType.Size];
            }

            GCHandle handle = GCHandle.Alloc(dataBuffer, GCHandleType.Pinned);
            H5D.read(Id, DataType.Id, H5S.ALL, H5S.ALL, H5P.DEFAULT, handle.AddrOfPinnedObject());
            handle.Free();

            return new DatasetPacket<byte>(dataBuffer, FileSpace.Dims);
        }

        /// <summary>
        /// Reads the box that starts at offset with count items per dimension into a tightly packed
        /// array, or returns null when the native read reports failure. T must be a primitive type
        /// whose size equals DataType.Size, because the bytes are copied as they are into an array
        /// of that many items.
        /// </summary>
        public DatasetPacket<T> ReadRegion<T>(ulong[] offset, ulong[] count)
        {
            if (offset.Length != FileSpace.Rank || count.Length != FileSpace.Rank)
            {
                throw new ArgumentException("Dimension of Roi does not match the dimension of the dataset.");
            }

            ulong[] regionFileOffset = new ulong[FileSpace.Rank];
            ulong[] regionFileCount = new ulong[FileSpace.Rank];
            ulong[] regionMemOffset = new ulong[FileSpace.Rank];
            ulong[] regionMemCount = new ulong[FileSpace.Rank];
            ulong items = 1;

            for (int i = 0; i < FileSpace.Rank; i++)
            {
                regionFileOffset[i] = offset[i];
                regionFileCount[i] = count[i];
                regionMemOffset[i] = 0;
                regionMemCount[i] = count[i];
                items *= count[i];
            }

            if (dataBuffer.Length != (long)items * DataType.Size)
            {
                dataBuffer = new byte[(long)items * DataType.Size];
            }

            // The memory space has exactly the shape of count, so the memory selection covers all
            // of it from offset 0.
            long memSpaceId = H5S.create_simple(FileSpace.Rank, count, null);
            H5S.select_hyperslab(memSpaceId, H5S.seloper_t.SET, regionMemOffset, null, regionMemCount, null);
            H5S.select_hyperslab(FileSpace.Id, H5S.seloper_t.SET, regionFileOffset, null, regionFileCount, null);

            GCHandle handle = GCHandle.Alloc(dataBuffer, GCHandleType.Pinned);
            int status = H5D.read(Id, DataType.Id, memSpaceId, FileSpace.Id, H5P.DEFAULT, handle.AddrOfPinnedObject());
            handle.Free();
            H5S.close(memSpaceId);

            if (status < 0)
            {
                return null;
            }

            // Example: count {10, 2} with a 4-byte type gives 80 bytes and a 20-element result.
            T[] result = new T[dataBuffer.Length / DataType.Size];
            Buffer.BlockCopy(dataBuffer, 0, result, 0, dataBuffer.Length);
            return new DatasetPacket<T>(result, regionMemCount);
        }

        /// <summary>
        /// Finishes the dataset. In write mode it stores From/To and flushes leftover buffered rows
        /// first, since both need the open dataset and its file space. It then releases the file
        /// space, the read memory space and the dataset, and shrinks the buffer.
        /// </summary>
        public void Close()
        {
            if (mode == enMode.Write)
            {
                if (From != -1 && To != -1)
                {
                    Attributes.Add<long>("From", From);
                    Attributes.Add<long>("To", To);
                }

                if (useBuffer)
                {
                    FlushBufferToFile();
                }
            }

            FileSpace.Close();

            if (mSpaceId > 0)
            {
                H5S.close(mSpaceId);
                mSpaceId = 0;
            }

            if (Id > 0)
            {
                H5D.close(Id);
                this.Id = 0;
            }

            dataBuffer = new byte[1];
        }

        /// <summary>
        /// Builds the starting extent: each dimension whose maximum is ulong.MaxValue starts at 0
        /// and becomes growingDimension, with the last such dimension winning; the others start at
        /// their maximum. Example: {ulong.MaxValue, 4} gives {0, 4} and growingDimension 0.
        /// </summary>
        private ulong[] InitFileDimensions(ulong[] dimFileMax)
        {
            ulong[] dimFile = new ulong[dimFileMax.Length];

            for (int i = 0; i < dimFileMax.Length; i++)
            {
                if (dimFileMax[i] == ulong.MaxValue)
                {
                    dimFile[i] = 0;
                    growingDimension = i;
                }
                else
                {
                    dimFile[i] = dimFileMax[i];
                }
            }

            return dimFile;
        }

        /// <summary>
        /// Creates the dataset in the file and switches to write mode with From and To unset. It
        /// takes ownership of dataTypeId and closes it, and it throws when creation fails. On
        /// success it reads back the type, space and layout and resets the counters.
        /// </summary>
        private void CreateDataset(Dictionary<Filter.TypeId, Filter> filterPipeline, int rank, long dataTypeId, ulong[] dimFile, ulong[] dimFileMax, ulong[] dimFileChunk)
        {
            mode = enMode.Write;
            From = -1;
            To = -1;

            long spaceId = H5S.create_simple(rank, dimFile, dimFileMax);
            long typeId = H5T.copy(dataTypeId);
            long createPlistId = H5P.create(H5P.DATASET_CREATE);
            // Chunked layout is set in every case, because HDF5 requires it for dimensions that
            // can be extended.
            H5P.set_chunk(createPlistId, rank, dimFileChunk);

            if (filterPipeline != null)
            {
                // Shuffle is added before deflate. HDF5 applies filters in the order they are set,
                // so bytes are regrouped before they are compressed.
                if (filterPipeline.ContainsKey(Filter.TypeId.SHUFFLING))
                {
                    H5P.set_shuffle(createPlistId);
                }

                if (filterPipeline.ContainsKey(Filter.TypeId.GZIP))
                {
                    GzipFilter gzipFilter = (GzipFilter)filterPipeline[Filter.TypeId.GZIP];
                    H5P.set_deflate(createPlistId, gzipFilter.CompressionLevel);
                }
            }

            long defaultPlistId = H5P.DEFAULT;
            long datasetId = H5D.create(FileId, Path.FullPath, typeId, spaceId, defaultPlistId, createPlistId, defaultPlistId);
            H5P.close(defaultPlistId);
            H5P.close(createPlistId);
            H5S.close(spaceId);
            H5T.close(typeId);
            H5T.close(dataTypeId);

            if (datasetId <= 0)
            {
                throw new Exception();
            }

            this.Id = datasetId;
            DataType = TypeHelper.GetDataTypeFromDataset(datasetId);
            FileSpace.Update(Id);
            long plistId = H5D.get_create_plist(Id);
            Layout = H5P.get_layout(plistId);
            H5P.close(plistId);
            InitOffsetAndCounter();
        }

        /// <summary>
        /// Starts every selection at offset 0, with the full extent on fixed dimensions and a count
        /// of 0 on the growing one; each write or read then sets that count.
        /// </summary>
        private void InitOffsetAndCounter()
        {
            fileOffset = new ulong[FileSpace.Rank];
            fileCount = new ulong[FileSpace.Rank];
            memOffset = new ulong[FileSpace.Rank];
            memCount = new ulong[FileSpace.Rank];

            Array.Copy(FileSpace.Dims, fileCount, FileSpace.Rank);
            fileCount[growingDimension] = 0;
            Array.Copy(FileSpace.Dims, memCount, FileSpace.Rank);
            memCount[growingDimension] = 0;

            for (int i = 0; i < FileSpace.Rank; i++)
            {
                fileOffset[i] = 0;
                memOffset[i] = 0;
            }
        }

        /// <summary>
        /// Grows the growing dimension to newLength and keeps the others. The old file space is
        /// closed first and fetched again after set_extent, because a dataspace handle keeps the
        /// extent it had when it was obtained.
        /// </summary>
        private void ExtendFileDataSet(ulong newLength)
        {
            ulong[] newDims = new ulong[FileSpace.Rank];
            Array.Copy(FileSpace.Dims, newDims, FileSpace.Rank);
            newDims[growingDimension] = newLength;
            FileSpace.Close();
            H5D.set_extent(Id, newDims);
            FileSpace.Update(Id);
        }

        /// <summary>
        /// Product of all dimensions; an empty array gives 0.
        /// </summary>
        private ulong GetItemCount(ulong[] dims)
        {
            ulong items = 0;

            if (dims.Length == 1)
                items = dims[0];
            else if (dims.Length == 2)
                items = dims[0] * dims[1];
            else if (dims.Length == 3)
                items = dims[0] * dims[1] * dims[2];
            else if (dims.Length > 3)
            {
                items = 1;
                foreach (ulong dim in dims)
                    items *= dim;
            }

            return items;
        }

        private enum enMode
        {
            Undefined = 0,
            Write = 1,
            Read = 2,
            ReadWrite = 3
        }
    }
}
