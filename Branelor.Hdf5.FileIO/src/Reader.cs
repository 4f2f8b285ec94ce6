/*
 * Opens a Branelor-tagged HDF5 file read-only, rebuilds its acquisition model, and then serves
 * reads of stream data. Open checks the identifier, loads the object tree, reads the file meta and
 * lab book, and passes each group to RetrieveGroup, which sorts it by type ID into the matching
 * stream dictionary. Each Retrieve*Stream method first decodes the group's meta datasets into
 * ID-keyed definitions, then binds its data datasets to DataIO readers built from those
 * definitions. The public async reads look up a stream by Guid and run its reader through
 * ReadFromFileWithLock, which holds AccessLock for the whole read unless AllowParallelAccess is
 * set.
 */
using Branelor.DataStream;
using Branelor.Hdf5.FileIO.Helpers;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Branelor.Hdf5.FileIO
{
    public class Reader : BaseH5IO, IDisposable
    {
        /// <summary>
        /// Gets or sets whether to allow parallel access to the file, if false, all reads will be locking the file to ensure thread safe access.
        /// </summary>
        public bool AllowParallelAccess { get; set; }
        /// <summary>
        /// Parallel access starts off, so Open, Close and every async read are serialized through
        /// AccessLock until a caller turns it on.
        /// </summary>
        public Reader()
        {
            AllowParallelAccess = false;
            File = new BranelorHdfFile();
        }
        /// <summary>
        /// On .NET Framework this attribute lets the catch below also receive corrupted-state
        /// exceptions, such as access violations raised inside native HDF5 code, so Open returns
        /// false instead of the process ending.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        public bool Open(string fileName)
        {
            if (!AllowParallelAccess)
                AccessLock.Lock();
            // Any file opened before is closed first. Locking is skipped here because this method
            // already holds the lock when parallel access is off.
            CloseInternal(false);

            try
            {
                h5File = new Hdf5File();
                h5File.Open(fileName, Hdf5File.enFileOpenAccess.ReadOnly);

                // Files without the Branelor identifier are closed and rejected with false, and
                // nothing in File is filled in for them.
                if (h5File.HasBranelorIdentifier())
                {
                    // Objects are loaded before the reads below, because those reads work on
                    // h5File's in-memory groups and datasets.
                    h5File.LoadHdf5Objects();
                    File.IsOpen = true;
                    File.FileID = h5File.BranelorID;
                    // retrieve meta
                    File.Meta.Read(h5File);

                    // restore data
                    if (h5File.BranelorID.TypeID == DataFileTypeID)
                        File.LabBook.Read(h5File);

                    // Each top-level group is classified in file order, and RetrieveGroup descends
                    // into acquisition groups from there.
                    foreach (Hdf5Group group in h5File.Groups)
                        RetrieveGroup(group, File.FileID.InstanceID);

                    return true;
                }
                else
                {
                    h5File.Close();
                    return false;
                }
            }
            catch (Exception)
            {
                // Any failure while loading closes the file, including a throw from a stream
                // decoder or a duplicate key. The exception is discarded and Open falls through to
                // return false.
                h5File.Close();
            }
            finally
            {
                // The lock is released on every path, including both early returns inside the try.
                if (!AllowParallelAccess)
                    AccessLock.Release();
            }

            return false;
        }

        public void Close()
        {
            CloseInternal(true);
        }
        /// <summary>
        /// Exceptions from the base close are swallowed, so neither Close nor the cleanup step at
        /// the start of Open can fail here. The lock is taken only when the caller asks for it and
        /// parallel access is off.
        /// </summary>
        private void CloseInternal(bool useLocking)
        {
            if (!AllowParallelAccess & useLocking)
                AccessLock.Lock();

            try
            {
                base.Close();
            }
            catch (Exception) { }
            finally
            {
                if (!AllowParallelAccess & useLocking)
                    AccessLock.Release();
            }
        }
        /// <summary>
        /// Dispatches a group by the type ID read from its identifier. An acquisition group
        /// replaces File.Acquisition and is the only kind whose child groups are visited, so stream
        /// groups beneath it register into that acquisition. Streams are keyed by their InstanceID,
        /// and Dictionary.Add throws on a repeated ID, which Open turns into a false result. Groups
        /// of any other type go to CustomData as raw groups, and their children are not visited.
        /// </summary>
        private void RetrieveGroup(Hdf5Group group, Guid parentGuid)
        {
            Identifier streamID = new Identifier();
            streamID.Read(group);
            bool recursion = false;

            if (streamID.TypeID == TypeIDAcquisition)
            {
                File.Acquisition = new Acquisition();
                File.Acquisition.Meta.Read(group);
                recursion = true;
            }
            else if (streamID.TypeID == TypeIDSensorStream)
            {
                SensorStream temp = RetrieveSensorStream(group);
                File.Acquisition.SensorData.Add(streamID.InstanceID, temp);
            }
            else if (streamID.TypeID == TypeIDChannelStream)
            {
                ChannelStream temp = RetrieveChannelStream(group);
                File.Acquisition.ChannelData.Add(streamID.InstanceID, temp);
            }
            else if (streamID.TypeID == TypeIDEventStream)
            {
                EventStream temp = RetrieveEventStream(group);
                File.Acquisition.EventData.Add(streamID.InstanceID, temp);
            }
            else if (streamID.TypeID == TypeIDSpikeStream)
            {
                SpikeStream temp = RetrieveSpikeStream(group);
                File.Acquisition.SpikeData.Add(streamID.InstanceID, temp);
            }
            else if (streamID.TypeID == TypeIDTimeValueStream)
            {
                TimeValueStream temp = RetrieveTimeValueStream(group);
                File.Acquisition.TimeValueData.Add(streamID.InstanceID, temp);
            }
            else if (streamID.TypeID == TypeIDSegmentStream)
            {
                SegmentStream temp = RetrieveSegmentStream(group);
                File.Acquisition.SegmentData.Add(streamID.InstanceID, temp);
            }
            else
            {
                File.CustomData.Add(streamID.InstanceID, group);
                recursion = false;
            }

            if (recursion)
                for (int i = 0; i < group.Groups.Count; i++)
                {
                    Hdf5Group gr = group.Groups[i];
                    RetrieveGroup(gr, streamID.InstanceID);
                }
        }
        /// <summary>
        /// Decodes every sensor-meta dataset in the group into InfoFrame definitions keyed by ID.
        /// Each dataset is one byte buffer holding Dims[0] records of DataType.Size bytes each. For
        /// example, with size 24 and three records, frames are copied from offsets 0, 24 and 48.
        /// Datasets of other types are skipped, a group without meta yields an empty dictionary,
        /// and a repeated ID throws.
        /// </summary>
        private Dictionary<int, InfoFrame> ReadSensorDataMeta(Hdf5Group group)
        {
            Dictionary<int, InfoFrame> definitions = new Dictionary<int, InfoFrame>();

            for (int i = 0; i < group.Datasets.Count; i++)
            {
                Hdf5Dataset ds = group.Datasets[i];

                Identifier metaID = new Identifier();
                metaID.Read(ds);
                if (metaID.TypeID == TypeIDSensorEntityMeta)
                {
                    ds.Open();
                    DatasetPacket<byte> data = ds.ReadByteArray();

                    int pos = 0;
                    int size = ds.DataType.Size;
                    // One scratch buffer is reused for all records, so its contents are
                    // overwritten by the next copy once ToObject returns.
                    byte[] frame = new byte[size];
                    // The Version attribute is read once per dataset and passed to every record's
                    // ToObject call.
                    int version = (int)ds.Attributes["Version"].Value;

                    for (ulong j = 0; j < data.Dims[0]; j++)
                    {
                        Buffer.BlockCopy(data.Data, pos, frame, 0, size);

                        InfoFrame entity = new InfoFrame();
                        entity.ToObject(frame, version);
                        definitions.Add(entity.ID, entity);
                        pos += size;
                    }

                }
            }
            return definitions;
        }

        /// <summary>
        /// Builds a sensor stream whose subtype is parsed by name from the StreamSubType attribute,
        /// and Enum.Parse throws on an unknown name. Data datasets are nested by region ID, then by
        /// data chunk ID. Each one is wrapped in a DataIOArray built from the frame definition of
        /// its region.
        /// </summary>
        private SensorStream RetrieveSensorStream(Hdf5Group group)
        {
            SensorStream sensor = new SensorStream((enFrameSubType)Enum.Parse(typeof(enFrameSubType), (string)group.Attributes[BaseH5IO.StreamSubType].Value));

            Dictionary<int, InfoFrame> sensorDefs = ReadSensorDataMeta(group);

            for (int i = 0; i < group.Datasets.Count; i++)
            {
                Hdf5Dataset ds = group.Datasets[i];

                Identifier dataID = new Identifier();
                dataID.Read(ds);

                if (dataID.TypeID == TypeIDSensorEntityData)
                {
                    int regionID = (int)ds.Attributes["RegionID"].Value;
                    int dataChunkID = (int)ds.Attributes["DataChunkID"].Value;

                    ds.Open();
                    // A RegionID with no matching meta record throws KeyNotFoundException here.
                    DataIOArray dataIO = new DataIOArray(sensorDefs[regionID]);
                    dataIO.SetDataset(ds);

                    // The inner dictionary is created for the first chunk of a region. A second
                    // dataset with the same region and chunk IDs throws on Add.
                    if (!sensor.DataIO.ContainsKey(regionID))
                        sensor.DataIO.Add(regionID, new Dictionary<int, DataIOArray>());

                    sensor.DataIO[regionID].Add(dataChunkID, dataIO);
                }
            }
            return sensor;
        }

        /// <summary>
        /// Uses the same fixed-size record decoding as ReadSensorDataMeta, producing InfoChannel
        /// definitions from channel-meta datasets.
        /// </summary>
        private Dictionary<int, InfoChannel> ReadChannelMeta(Hdf5Group group)
        {
            Dictionary<int, InfoChannel> definitions = new Dictionary<int, InfoChannel>();

            for (int i = 0; i < group.Datasets.Count; i++)
            {
                Hdf5Dataset ds = group.Datasets[i];

                Identifier metaID = new Identifier();
                metaID.Read(ds);
                if (metaID.TypeID == TypeIDChannelEntityMeta)
                {
                    ds.Open();
                    DatasetPacket<byte> data = ds.ReadByteArray();

                    int pos = 0;
                    int size = ds.DataType.Size;
                    byte[] frame = new byte[size];
                    int version = (int)ds.Attributes["Version"].Value;

                    for (ulong j = 0; j < data.Dims[0]; j++)
                    {
                        Buffer.BlockCopy(data.Data, pos, frame, 0, size);

                        InfoChannel entity = new InfoChannel();
                        entity.ToObject(frame, version);
                        definitions.Add(entity.ID, entity);
                        pos += size;
                    }

                }
            }
            return definitions;
        }

        /// <summary>
        /// Every chunk reader receives the full map of channel definitions rather than a single
        /// entry. Chunks are keyed by their DataChunkID attribute, and a repeated ID throws on Add.
        /// </summary>
        private ChannelStream RetrieveChannelStream(Hdf5Group group)
        {
            ChannelStream channel = new ChannelStream((enAnalogSubType)Enum.Parse(typeof(enAnalogSubType), (string)group.Attributes[BaseH5IO.StreamSubType].Value));

            Dictionary<int, InfoChannel> channelDefs = ReadChannelMeta(group);

            for (int i = 0; i < group.Datasets.Count; i++)
            {
                Hdf5Dataset ds = group.Datasets[i];

                Identifier dataID = new Identifier(); 
                dataID.Read(ds);

                if (dataID.TypeID == TypeIDChannelEntityData)
                {
                    int dataChunkID = (int)ds.Attributes["DataChunkID"].Value;
                    ds.Open();
                    DataIOChannels dataIO = new DataIOChannels(channelDefs);
                    dataIO.SetDataset(ds);
                    channel.DataIO.Add(dataChunkID, dataIO);
                }
            }
            return channel;
        }
        /// <summary>
        /// Uses the same fixed-size record decoding, producing InfoEvent definitions from
        /// event-meta datasets.
        /// </summary>
        private Dictionary<int, InfoEvent> ReadEventMeta(Hdf5Group group)
        {
            Dictionary<int, InfoEvent> definitions = new Dictionary<int, InfoEvent>();

            for (int i = 0; i < group.Datasets.Count; i++)
            {
                Hdf5Dataset ds = group.Datasets[i];

                Identifier dataID = new Identifier();
                dataID.Read(ds);
                if (dataID.TypeID == TypeIDEventEntityMeta)
                {
                    ds.Open();
                    DatasetPacket<byte> data = ds.ReadByteArray();

                    int pos = 0;
                    int size = ds.DataType.Size;
                    byte[] frame = new byte[size];
                    int version = (int)ds.Attributes["Version"].Value;

                    for (ulong j = 0; j < data.Dims[0]; j++)
                    {
                        Buffer.BlockCopy(data.Data, pos, frame, 0, size);

                        InfoEvent entity = new InfoEvent();
                        entity.ToObject(frame, version);
                        definitions.Add(entity.ID, entity);
                        pos += size;
                    }

                }
            }
            return definitions;
        }
        /// <summary>
        /// Only one DataIOEvent reader is kept. Each event-data dataset replaces the one before it,
        /// so with several such datasets only the last in group order is read.
        /// </summary>
        private EventStream RetrieveEventStream(Hdf5Group group)
        {
            EventStream eventData = new EventStream((enEventSubType)Enum.Parse(typeof(enEventSubType), (string)group.Attributes[BaseH5IO.StreamSubType].Value));

            Dictionary<int, InfoEvent> EventDefs = ReadEventMeta(group);

            for (int i = 0; i < group.Datasets.Count; i++)
            {
                Hdf5Dataset ds = group.Datasets[i];

                Identifier dataID = new Identifier();
                dataID.Read(ds);

                if (dataID.TypeID == TypeIDEventEntityData)
                {
                    ds.Open();
                    eventData.DataIO = new DataIOEvent(EventDefs);
                    eventData.DataIO.SetDataset(ds);
                }
            }
            return eventData;
        }
        /// <summary>
        /// Uses the same fixed-size record decoding, producing InfoSpike definitions from
        /// spike-meta datasets.
        /// </summary>
        private Dictionary<int, InfoSpike> ReadSpikeMeta(Hdf5Group group)
        {
            Dictionary<int, InfoSpike> definitions = new Dictionary<int, InfoSpike>();

            for (int i = 0; i < group.Datasets.Count; i++)
            {
                Hdf5Dataset ds = group.Datasets[i];

                Identifier metaID = new Identifier();
                metaID.Read(ds);
                if (metaID.TypeID == TypeIDSpikeEntityMeta)
                {
                    ds.Open();
                    DatasetPacket<byte> data = ds.ReadByteArray();

                    int pos = 0;
                    int size = ds.DataType.Size;
                    byte[] frame = new byte[size];
                    int version = (int)ds.Attributes["Version"].Value;

                    for (ulong j = 0; j < data.Dims[0]; j++)
                    {
                        Buffer.BlockCopy(data.Data, pos, frame, 0, size);

                        InfoSpike entity = new InfoSpike();
                        entity.ToObject(frame, version);
                        definitions.Add(entity.ID, entity);
                        pos += size;
                    }

                }
            }
            return definitions;
        }
        /// <summary>
        /// As with events, each spike-data dataset replaces the single DataIOSpikes reader, so the
        /// last one in group order wins.
        /// </summary>
        private SpikeStream RetrieveSpikeStream(Hdf5Group group)
        {
            SpikeStream spikeData = new SpikeStream((enSpikeSubType)Enum.Parse(typeof(enSpikeSubType), (string)group.Attributes[BaseH5IO.StreamSubType].Value));

            Dictionary<int, InfoSpike> SpikeDefs = ReadSpikeMeta(group);

            for (int i = 0; i < group.Datasets.Count; i++)
            {
                Hdf5Dataset ds = group.Datasets[i];

                Identifier dataID = new Identifier();
                dataID.Read(ds);

                if (dataID.TypeID == TypeIDSpikeEntityData)
                {
                    ds.Open();
                    spikeData.DataIO = new DataIOSpikes(SpikeDefs);
                    spikeData.DataIO.SetDataset(ds);
                }
            }
            return spikeData;
        }
        /// <summary>
        /// Uses the same fixed-size record decoding, producing InfoTimeValue definitions from
        /// time-value meta datasets.
        /// </summary>
        private Dictionary<int, InfoTimeValue> ReadTimeValueMeta(Hdf5Group group)
        {
            Dictionary<int, InfoTimeValue> definitions = new Dictionary<int, InfoTimeValue>();

            for (int i = 0; i < group.Datasets.Count; i++)
            {
                Hdf5Dataset ds = group.Datasets[i];

                Identifier metaID = new Identifier();
                metaID.Read(ds);
                if (metaID.TypeID == TypeIDTimeValueEntityMeta)
                {
                    ds.Open();
                    DatasetPacket<byte> data = ds.ReadByteArray();

                    int pos = 0;
                    int size = ds.DataType.Size;
                    byte[] frame = new byte[size];
                    int version = (int)ds.Attributes["Version"].Value;

                    for (ulong j = 0; j < data.Dims[0]; j++)
                    {
                        Buffer.BlockCopy(data.Data, pos, frame, 0, size);

                        InfoTimeValue entity = new InfoTimeValue();
                        entity.ToObject(frame, version);
                        definitions.Add(entity.ID, entity);
                        pos += size;
                    }

                }
            }
            return definitions;
        }
        /// <summary>
        /// Each time-value data dataset replaces the single DataIOTimeValue reader, so the last one
        /// in group order wins.
        /// </summary>
        private TimeValueStream RetrieveTimeValueStream(Hdf5Group group)
        {
            TimeValueStream timevalue = new TimeValueStream((enTimeValueSubType)Enum.Parse(typeof(enTimeValueSubType), (string)group.Attributes[BaseH5IO.StreamSubType].Value));

            Dictionary<int, InfoTimeValue> timevalueDefs = ReadTimeValueMeta(group);

            for (int i = 0; i < group.Datasets.Count; i++)
            {
                Hdf5Dataset ds = group.Datasets[i];

                Identifier dataID = new Identifier();
                dataID.Read(ds);

                if (dataID.TypeID == TypeIDTimeValueEntityData)
                {
                    ds.Open();
                    timevalue.DataIO = new DataIOTimeValue(timevalueDefs);
                    timevalue.DataIO.SetDataset(ds);
                }
            }
            return timevalue;
        }
        /// <summary>
        /// Segment readers are keyed by each data dataset's SegmentID. Each needs both a definition
        /// and a timestamp dataset with that ID, and either one missing throws
        /// KeyNotFoundException. Because the readers are stored by indexer assignment, a repeated
        /// SegmentID replaces the earlier reader.
        /// </summary>
        private SegmentStream RetrieveSegmentStream(Hdf5Group group)
        {
            SegmentStream segment = new SegmentStream((enSegmentSubType)Enum.Parse(typeof(enSegmentSubType), (string)group.Attributes[BaseH5IO.StreamSubType].Value));           

            Dictionary<int, InfoSegment> segmentDefs = ReadSegmentMeta(group);
            Dictionary<int, Hdf5Dataset> tsDatasets = ReadSegmentTimestampDatasets(group);

            foreach (Hdf5Dataset ds in group.Datasets)
            {
                Identifier dataID = new Identifier();
                dataID.Read(ds);

                if (dataID.TypeID == TypeIDSegmentEntityData)
                {
                    ds.Open();

                    int entityID = (int)ds.Attributes["SegmentID"].Value;
                    segment.DataIO[entityID] = new DataIOSegment(segmentDefs[entityID]);
                    segment.DataIO[entityID].SetDataset(ds);
                    segment.DataIO[entityID].SetTimestampDataset(tsDatasets[entityID]);
                }
            }
            return segment;
        }

        /// <summary>
        /// The frame and channel definitions of the same group are decoded first, because
        /// InfoSegment.ToObject receives both maps along with each record.
        /// </summary>
        private Dictionary<int, InfoSegment> ReadSegmentMeta(Hdf5Group group)
        {
            Dictionary<int, InfoSegment> definitions = new Dictionary<int, InfoSegment>();
            Dictionary<int, InfoFrame> infoFrames = ReadSensorDataMeta(group);
            Dictionary<int, InfoChannel> infoChannels = ReadChannelMeta(group);

            for (int i = 0; i < group.Datasets.Count; i++)
            {
                Hdf5Dataset ds = group.Datasets[i];

                Identifier dataID = new Identifier();
                dataID.Read(ds);

                if (dataID.TypeID == TypeIDSegmentEntityMeta)
                {
                    ds.Open();
                    DatasetPacket<byte> data = ds.ReadByteArray();

                    int pos = 0;
                    int size = ds.DataType.Size;
                    byte[] frame = new byte[size];
                    int version = (int)ds.Attributes["Version"].Value;

                    for (ulong j = 0; j < data.Dims[0]; j++)
                    {
                        Buffer.BlockCopy(data.Data, pos, frame, 0, size);

                        InfoSegment entity = new InfoSegment();
                        entity.ToObject(frame, infoFrames, infoChannels, version);

                        definitions.Add(entity.ID, entity);
                        pos += size;
                    }

                }
            }
            return definitions;
        }

        /// <summary>
        /// Maps each SegmentID to its opened timestamp dataset. A later dataset with the same ID
        /// overwrites the earlier one.
        /// </summary>
        private Dictionary<int, Hdf5Dataset> ReadSegmentTimestampDatasets(Hdf5Group group)
        {
            Dictionary<int, Hdf5Dataset> tsDatasets = new Dictionary<int, Hdf5Dataset>();

            foreach (Hdf5Dataset ds in group.Datasets)
            {
                Identifier dataID = new Identifier();
                dataID.Read(ds);

                if (dataID.TypeID == TypeIDSegmentTimestampEntityData)
                {
                    ds.Open();
                    int version = (int)ds.Attributes["Version"].Value;
                    int entityID = (int)ds.Attributes["SegmentID"].Value;

                    tsDatasets[entityID] = ds;
                }
            }
            return tsDatasets;
        }
        /// <summary>
        /// Resolves the stream Guid, then entityID at the region level, then datasetID at the chunk
        /// level, all inside the locked task. A missing key therefore surfaces as an exception from
        /// the awaited call.
        /// </summary>
        public async Task<DataBlock<T>> ReadSensorDataAsync<T>(Guid stream, int entityID, int datasetID, Frame frame)
        {
            DataBlock<T> result = await ReadFromFileWithLock(() =>
            {
                return File.Acquisition.SensorData[stream].DataIO[entityID][datasetID].Read<T>(frame);
            }).ConfigureAwait(false);

            return result;
        }
        /// <summary>
        /// The caller's array is captured by the lambda and passed to Read by reference. If Read
        /// assigns a new array, only the captured variable changes, not the caller's own reference.
        /// </summary>
        public async Task<DataBlock<T>> ReadSensorDataAsync<T>(Guid stream, int entityID, int datasetID, Frame frame, T[] array)
        {
            DataBlock<T> result = await ReadFromFileWithLock(() =>
            {
                return File.Acquisition.SensorData[stream].DataIO[entityID][datasetID].Read<T>(frame, ref array);
            }).ConfigureAwait(false);

            return result;
        }
        public async Task<DataBlock<T>> ReadSensorDataAsync<T>(Guid stream, int entityID, int datasetID, Frame frame, long from, long to)
        {
            DataBlock<T> result = await ReadFromFileWithLock(() =>
            {
                return File.Acquisition.SensorData[stream].DataIO[entityID][datasetID].Read<T>(frame, from, to);
            }).ConfigureAwait(false);

            return result;
        }
        public async Task<DataBlock<T>> ReadSensorDataAsync<T>(Guid stream, int entityID, int datasetID, Frame frame, long from, long to, T[] array)
        {
            DataBlock<T> result = await ReadFromFileWithLock(() =>
            {
                return File.Acquisition.SensorData[stream].DataIO[entityID][datasetID].Read<T>(frame, from, to, ref array);

            }).ConfigureAwait(false);
            return result;
        }

        /// <summary>
        /// datasetID selects the chunk-level DataIOChannels reader, which returns a dictionary of
        /// arrays.
        /// </summary>
        public async Task<Dictionary<int, T[]>> ReadChannelDataAsync<T>(Guid stream, int datasetID)
        {
            Dictionary<int, T[]> result = await ReadFromFileWithLock(() =>
            {
                return File.Acquisition.ChannelData[stream].DataIO[datasetID].Read<T>();
            }).ConfigureAwait(false);

            return result;
        }

        public async Task<Dictionary<int, T[]>> ReadChannelDataAsync<T>(Guid stream, int datasetID, long from, long to)
        {
            Dictionary<int, T[]> result = await ReadFromFileWithLock(() =>
            {
                return File.Acquisition.ChannelData[stream].DataIO[datasetID].Read<T>(from, to);
            }).ConfigureAwait(false);
            return result;
        }

        public async Task<Dictionary<int, List<DataEvent<T>>>> ReadEventsAsync<T>(Guid stream) where T : struct
        {
            Dictionary<int, List<DataEvent<T>>> result = await ReadFromFileWithLock(() =>
            {
                return File.Acquisition.EventData[stream].DataIO.Read<T>();
            }).ConfigureAwait(false);
            return result;
        }
        /// <summary>
        /// entityID selects the reader keyed by SegmentID that RetrieveSegmentStream built.
        /// </summary>
        public async Task<List<DataSegment<T>>> ReadSegmentsAsync<T>(Guid stream, int entityID) where T : struct
        {
            List<DataSegment<T>> result = await ReadFromFileWithLock(() =>
            {
                return File.Acquisition.SegmentData[stream].DataIO[entityID].Read<T>();
            }).ConfigureAwait(false);
            return result;
        }
        public async Task<Dictionary<int, List<DataSpike>>> ReadSpikesAsync(Guid stream)
        {
            Dictionary<int, List<DataSpike>> result = await ReadFromFileWithLock(() =>
            {
                return File.Acquisition.SpikeData[stream].DataIO.Read();
            }).ConfigureAwait(false);
            return result;
        }
        public async Task<Dictionary<int, List<DataTimeValue>>> ReadTimeValuesAsync(Guid stream)
        {
            Dictionary<int, List<DataTimeValue>> result = await ReadFromFileWithLock(() =>
            {
                return File.Acquisition.TimeValueData[stream].DataIO.Read();
            }).ConfigureAwait(false);
            return result;
        }

        /// <summary>
        /// The lock is taken before the task starts and released in finally only after the awaited
        /// task has completed, so the whole read runs under the lock as a separate task. Exceptions
        /// from accessFunction are rethrown to the caller once the lock has been released.
        /// </summary>
        private async Task<T> ReadFromFileWithLock<T>(Func<T> accessFunction)
        {
            if (!AllowParallelAccess)
                AccessLock.Lock();
            try
            {
                return await Task.Factory.StartNew(accessFunction).ConfigureAwait(false);
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (!AllowParallelAccess)
                    AccessLock.Release();
            }
            return default(T);
        }

        /// <summary>
        /// Get the target path of a the hdf5 acquisition stream. Used to determine if the file is external or embedded.
        /// Returned path will be the file path if embeded or the external file path if external else returns null
        /// </summary>
        public string GetAcquisitionTargetPath()
        {
            string result = null;

            // An external acquisition link yields its target path, or null when the link cannot be
            // resolved. An embedded acquisition yields this file's own name.
            if (LinkHelper.IsExternalLink(h5File, TypeAcquisition))
            {
                try
                {
                    result = LinkHelper.GetExternalLinkTarget(h5File, TypeAcquisition);
                }
                catch (Hdf5LinkAccessException)
                {
                    result = null;
                }
            }
            else
            {
                return h5File.FileName;
            }

            return result;
        }

        public void Dispose()
        {

        }
    }
}
