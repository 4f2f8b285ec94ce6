/*
 * Writes acquisition files: Open creates the HDF5 file with its identifier and metadata, and
 * AddAcquisition and AddStream then build groups and register per-stream writer objects in
 * File.Acquisition, keyed by stream Guid. The Write methods look those objects up and forward data
 * to them, so each stream must be added before anything is written to it. Frame and analog streams
 * are chunked: AddStream starts a counter at 0, and each AddStreamDatasets call increments it and
 * creates fresh datasets that later writes go to. The filter pipeline chosen at Open is applied to
 * every dataset created afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Branelor.Hdf5.FileIO;
using Branelor.DataStream;


namespace Branelor.Hdf5.FileIO
{
    public class Writer : BaseH5IO
    {
        public FileMeta FileMeta { get { return File.Meta; } }

        /// <summary>
        /// Per-stream chunk counter; it starts at 0 in AddStream, so the first dataset set created
        /// is chunk 1.
        /// </summary>
        private Dictionary<Guid, int> currentDataChunkID = new Dictionary<Guid, int>();
        /// <summary>
        /// Filters passed to every dataset; an empty dictionary means datasets are written
        /// uncompressed.
        /// </summary>
        private Dictionary<Filter.TypeId, Filter> filterPipeline = new Dictionary<Filter.TypeId, Filter>();

        public Writer()
        {
            File = new BranelorHdfFile();
        }

        /// <summary>
        /// Creates a settings-type file; unlike Open, it neither resets chunk counters nor stores
        /// the identifier on File.
        /// </summary>
        public Hdf5File OpenExport(string fileName, FileMeta meta)
        {
            Identifier id = new Identifier(SettingsFileType, SettingsFileTypeID, fileName, Guid.NewGuid());
            h5File = Hdf5File.Create(fileName, id);
            meta.Write(h5File);
            File.Meta = meta;
            return h5File;
        }

        public void CloseExport()
        {
            // Guarded so that closing before any export was opened does nothing.
            if (h5File != null)
            {
                h5File.Close();
                h5File.Dispose();
            }
        }

        public Hdf5File Open(string fileName, FileMeta meta, bool useCompression = false)
        {
            // Clearing restarts chunk numbering for the new file and lets stream Guids be added
            // again.
            currentDataChunkID.Clear();
            if (useCompression) CreateFilterPipeline();
            else filterPipeline = new Dictionary<Filter.TypeId, Filter>();
            // A new Guid is issued on every call, so each file gets a distinct instance identity.
            File.FileID = new Identifier(DataFileType, DataFileTypeID, fileName, Guid.NewGuid());
            h5File = Hdf5File.Create(fileName, File.FileID);
            meta.Write(h5File);
            File.Meta = meta;
            return h5File;
        }

        public Hdf5File Open(string fileName, FileMeta meta, LabBook labBook, bool useCompression = false)
        {
            currentDataChunkID.Clear();
            if (useCompression) CreateFilterPipeline();
            else filterPipeline = new Dictionary<Filter.TypeId, Filter>();
            File.FileID = new Identifier(DataFileType, DataFileTypeID, fileName, Guid.NewGuid());
            h5File = Hdf5File.Create(fileName, File.FileID);
            meta.Write(h5File);
            // The lab book is written after the metadata, onto the file root.
            labBook.Write(h5File);
            File.Meta = meta;
            return h5File;
        }

        private void CreateFilterPipeline()
        {
            // Both filters are enabled; gzip runs at level 3, and the factory turns this into the
            // pipeline keyed by filter type.
            FilterPipelineFactory f = new FilterPipelineFactory(
                new Filter[] { new GzipFilter() { CompressionLevel = 3 }, new ShufflingFilter() },
                new Dictionary<Filter.TypeId, bool>()
                {
                    { Filter.TypeId.GZIP, true },
                    { Filter.TypeId.SHUFFLING, true }
                }
                );

            filterPipeline = f.GetConfiguredH5FilterPipeline();
        }

        public void UpdateAcquisitionDuration(long duration)
        {
            // Value is changed in memory first and then pushed to HDF5 by Update; either step
            // alone leaves the file unchanged.
            if (h5File.Attributes.Contains("LB.RecordingDuration"))
            {
                h5File.Attributes["LB.RecordingDuration"].Value = duration;
                h5File.Attributes.Update(h5File.Attributes["LB.RecordingDuration"]);
            }

            // Only direct children of the root are scanned, and each one's identifier is read to
            // find the acquisition groups.
            foreach (Hdf5Group g in h5File.Groups)
            {
                Identifier id = new Identifier();
                id.Read(g);
                if (id.TypeID == TypeIDAcquisition)
                {
                    if (g.Attributes.Contains("To"))
                    {
                        g.Attributes["To"].Value = duration;
                        g.Attributes.Update(g.Attributes["To"]);
                    }
                    else
                    {
                        // The boxed long goes to Add with T as long, so the attribute is stored as
                        // a 64-bit integer.
                        g.Attributes.Add("To", duration);
                    }
                }
            }
        }

        public Hdf5Group AddAcquisition(string label, DataSourceMeta meta)
        {
            // The group is named after the label, while a new Guid gives the acquisition its
            // identity.
            Identifier id = new Identifier() { Instance = label, InstanceID = Guid.NewGuid(), Type = TypeAcquisition, TypeID = TypeIDAcquisition };
            Hdf5Group acq = AddGroup(h5File, id);
            meta.Write(acq);
            return acq;
        }

        public Hdf5Group AddStream(Hdf5Group group, InfoStreamFrame infoStream)
        {
            // Dictionary.Add throws if the same stream Guid is added twice before the next Open.
            currentDataChunkID.Add(infoStream.Stream, 0);

            Identifier id = new Identifier() { Instance = infoStream.Label, InstanceID = infoStream.Stream, Type = TypeSensorStream, TypeID = TypeIDSensorStream };
            Hdf5Group streamGroup = group.Groups.Add(id.Instance);
            id.Write(streamGroup);
            // The subtype is stored as its enum name string.
            SetAttribute(streamGroup, enRawDataType.String, StreamSubType, infoStream.DataSubType.ToString());
            streamGroup.WriteMetaDataset(infoStream.Entities.GetItems());

            return streamGroup;
        }

        public void AddStreamDatasets(Hdf5Group streamGroup, InfoStreamFrame infoStream)
        {
            // Incrementing first makes this call's datasets the current chunk; a stream never
            // passed to AddStream fails this lookup.
            currentDataChunkID[infoStream.Stream]++;

            if (!File.Acquisition.SensorData.ContainsKey(infoStream.Stream))
            {
                File.Acquisition.SensorData.Add(infoStream.Stream, new SensorStream(infoStream.DataSubType));
                File.Acquisition.SensorData[infoStream.Stream].DataIO = new Dictionary<int, Dictionary<int, DataIOArray>>();
            }

            foreach (InfoFrame info in infoStream.Entities.GetItems().Values)
            {
                DataIOArray dataIO = new DataIOArray(info, currentDataChunkID[infoStream.Stream]);
                // Example: entity 5 in chunk 2 gives the prefix, then " 5 2", so each chunk gets
                // its own dataset per entity.
                string dataName = TypeSensorEntityData + " " + info.ID + " " + currentDataChunkID[infoStream.Stream];
                dataIO.CreateDataset(streamGroup, dataName, filterPipeline);

                // Registry nesting is entity ID, then chunk number, then the writer that
                // WriteDataBlock later picks.
                if (!File.Acquisition.SensorData[infoStream.Stream].DataIO.ContainsKey(dataIO.Meta.ID))
                {
                    File.Acquisition.SensorData[infoStream.Stream].DataIO.Add(dataIO.Meta.ID, new Dictionary<int, DataIOArray>());
                }
                File.Acquisition.SensorData[infoStream.Stream].DataIO[info.ID].Add(currentDataChunkID[infoStream.Stream], dataIO);
            }
        }

        public Hdf5Group AddStream(Hdf5Group group, InfoStreamAnalog infoStream)
        {
            currentDataChunkID.Add(infoStream.Stream, 0);

            Identifier id = new Identifier() { Instance = infoStream.Label, InstanceID = infoStream.Stream, Type = TypeChannelStream, TypeID = TypeIDChannelStream };
            Hdf5Group streamGroup = group.Groups.Add(id.Instance);
            id.Write(streamGroup);
            SetAttribute(streamGroup, enRawDataType.String, StreamSubType, infoStream.DataSubType.ToString());
            streamGroup.WriteMetaDataset(infoStream.Entities.GetItems());

            return streamGroup;
        }

        public void AddStreamDatasets(Hdf5Group streamGroup, InfoStreamAnalog infoStream)
        {

            currentDataChunkID[infoStream.Stream]++;
            // One dataset holds all channels of the stream, with one dataset per chunk, named by
            // the chunk number alone.
            DataIOChannels dataIO = new DataIOChannels(infoStream.Entities.GetItems(), currentDataChunkID[infoStream.Stream]);
            string dataName = TypeChannelEntityData + " " + currentDataChunkID[infoStream.Stream];
            dataIO.CreateDataset(streamGroup, dataName, filterPipeline);

            if (!File.Acquisition.ChannelData.ContainsKey(infoStream.Stream))
            {
                File.Acquisition.ChannelData.Add(infoStream.Stream, new ChannelStream(infoStream.DataSubType));
                File.Acquisition.ChannelData[infoStream.Stream].DataIO = new Dictionary<int, DataIOChannels>();
            }
            // Each chunk number is new after the increment, so this registers the writer that
            // WriteChannel uses.
            if (!File.Acquisition.ChannelData[infoStream.Stream].DataIO.ContainsKey(currentDataChunkID[infoStream.Stream]))
            {
                File.Acquisition.ChannelData[infoStream.Stream].DataIO.Add(currentDataChunkID[infoStream.Stream], dataIO);
            }
        }

        public Hdf5Group AddStream(Hdf5Group group, InfoStreamEvent infoStream)
        {
            Identifier id = new Identifier() { Instance = infoStream.Label, InstanceID = infoStream.Stream, Type = TypeEventStream, TypeID = TypeIDEventStream };
            Hdf5Group streamGroup = group.Groups.Add(id.Instance);
            id.Write(streamGroup);
            SetAttribute(streamGroup, enRawDataType.String, StreamSubType, infoStream.DataSubType.ToString());
            streamGroup.WriteMetaDataset(infoStream.Entities.GetItems());

            // Event streams are not chunked: one fixed-name dataset covers all entities for the
            // whole file.
            DataIOEvent dataIO = new DataIOEvent(infoStream.Entities.GetItems());
            dataIO.CreateDataset(streamGroup, TypeEventEntityData, filterPipeline);

            // If the stream is already registered, the new dataset is still created but the
            // earlier writer is kept.
            if (!File.Acquisition.EventData.ContainsKey(infoStream.Stream))
            {
                File.Acquisition.EventData.Add(infoStream.Stream, new EventStream(infoStream.DataSubType));
                File.Acquisition.EventData[infoStream.Stream].DataIO = dataIO;
            }

            return streamGroup;
        }

        public Hdf5Group AddStream(Hdf5Group group, InfoStreamSpike infoStream)
        {
            Identifier id = new Identifier() { Instance = infoStream.Label, InstanceID = infoStream.Stream, Type = TypeSpikeStream, TypeID = TypeIDSpikeStream };
            Hdf5Group streamGroup = group.Groups.Add(id.Instance);
            id.Write(streamGroup);
            SetAttribute(streamGroup, enRawDataType.String, StreamSubType, infoStream.DataSubType.ToString());
            streamGroup.WriteMetaDataset(infoStream.Entities.GetItems());

            // Same single-dataset scheme as event streams, with spike waveforms written through
            // one writer.
            DataIOSpikes dataIO = new DataIOSpikes(infoStream.Entities.GetItems());
            dataIO.CreateDataset(streamGroup, TypeSpikeEntityData, filterPipeline);

            if (!File.Acquisition.SpikeData.ContainsKey(infoStream.Stream))
            {
                File.Acquisition.SpikeData.Add(infoStream.Stream, new SpikeStream(infoStream.DataSubType));
                File.Acquisition.SpikeData[infoStream.Stream].DataIO = dataIO;
            }

            return streamGroup;
        }

        public Hdf5Group AddStream(Hdf5Group group, InfoStreamTimeValue infoStream)
        {
            Identifier id = new Identifier() { Instance = infoStream.Label, InstanceID = infoStream.Stream, Type = TypeTimeValueStream, TypeID = TypeIDTimeValueStream };
            Hdf5Group streamGroup = group.Groups.Add(id.Instance);
            id.Write(streamGroup);
            SetAttribute(streamGroup, enRawDataType.String, StreamSubType, infoStream.DataSubType.ToString());
            streamGroup.WriteMetaDataset(infoStream.Entities.GetItems());

            // Same single-dataset scheme, holding time and value pairs per entity.
            DataIOTimeValue dataIO = new DataIOTimeValue(infoStream.Entities.GetItems());
            dataIO.CreateDataset(streamGroup, TypeTimeValueEntityData, filterPipeline);

            if (!File.Acquisition.TimeValueData.ContainsKey(infoStream.Stream))
            {
                File.Acquisition.TimeValueData.Add(infoStream.Stream, new TimeValueStream(infoStream.DataSubType));
                File.Acquisition.TimeValueData[infoStream.Stream].DataIO = dataIO;
            }

            return streamGroup;
        }

        public Hdf5Group AddStream(Hdf5Group group, InfoStreamSegment infoStream)
        {

            Identifier id = new Identifier() { Instance = infoStream.Label, InstanceID = infoStream.Stream, Type = TypeSegmentStream, TypeID = TypeIDSegmentStream };
            Hdf5Group streamGroup = group.Groups.Add(id.Instance);
            id.Write(streamGroup);
            SetAttribute(streamGroup, enRawDataType.String, StreamSubType, infoStream.DataSubType.ToString());

            Dictionary<int, InfoSegment> components = infoStream.Entities.GetItems();

            streamGroup.WriteMetaDataset(components);

            Dictionary<int, InfoChannel> sourceChannels = new Dictionary<int, InfoChannel>();
            // Segments can share source channels, so they are merged by key, with the first
            // occurrence kept.
            foreach (KeyValuePair<int, InfoChannel> c in components.Values.SelectMany(x => x.SourceChannels))
            {
                if (!sourceChannels.ContainsKey(c.Key))
                {
                    sourceChannels.Add(c.Key, c.Value);
                }
            }
            // The extra meta datasets are written only when at least one segment has sources.
            if (sourceChannels.Count > 0) streamGroup.WriteMetaDataset(sourceChannels);

            Dictionary<int, InfoFrame> sourceFrames = new Dictionary<int, InfoFrame>();
            // Segments without a source frame are skipped, and frames are deduplicated by ID.
            foreach (InfoFrame f in components.Values.Select(x => x.SourceFrame).Where(x => x != null))
            {
                if (!sourceFrames.ContainsKey(f.ID))
                {
                    sourceFrames.Add(f.ID, f);
                }
            }
            if (sourceFrames.Count > 0) streamGroup.WriteMetaDataset(sourceFrames);

            if (!File.Acquisition.SegmentData.ContainsKey(infoStream.Stream))
            {
                File.Acquisition.SegmentData.Add(infoStream.Stream, new SegmentStream(infoStream.DataSubType));
            }

            // Each segment gets its own dataset, named by its key, and a writer registered under
            // that key for WriteSegment.
            foreach (KeyValuePair<int, InfoSegment> segment in components)
            {
                DataIOSegment dataIO = new DataIOSegment(segment.Value);
                string dataName = TypeSegmentEntityData + " " + segment.Key;
                dataIO.CreateDataset(streamGroup, dataName, filterPipeline);
                File.Acquisition.SegmentData[infoStream.Stream].DataIO.Add(segment.Key, dataIO);
            }

            return streamGroup;
        }

        public void WriteDataBlock<T>(Guid stream, int entityID, long from, long to, DataBlock<T> data)
        {
            // Writes always go to the current chunk, which is the one created by the latest
            // AddStreamDatasets for this stream.
            this.File.Acquisition.SensorData[stream].DataIO[entityID][currentDataChunkID[stream]].Write(from, to, data);
        }

        public void WriteChannel<T>(Guid stream, long timeStamp, RawDataPacket<T> packet)
            where T : struct
        {
            // Only the packet's data arrays are passed on, stamped with the given time.
            this.File.Acquisition.ChannelData[stream].DataIO[currentDataChunkID[stream]].Write(timeStamp, packet.Data);
        }

        public void WriteChannel<T>(Guid stream, long timeStamp, Dictionary<int, T[]> data)
            where T : struct
        {
            this.File.Acquisition.ChannelData[stream].DataIO[currentDataChunkID[stream]].Write(timeStamp, data);
        }

        public void WriteEvent<T>(Guid stream, DataEvent<T> evt) where T : struct
        {
            this.File.Acquisition.EventData[stream].DataIO.Write<T>(evt);
        }

        public void WriteEvent<T>(Guid stream, int eventID, long timeStamp, long duration, T[] info = null) where T : struct
        {
            this.File.Acquisition.EventData[stream].DataIO.Write(eventID, timeStamp, duration, info);
        }

        public void WriteSpike<T>(Guid stream, int sensorID, long timeStamp, T[] waveform = null) where T : struct
        {
            this.File.Acquisition.SpikeData[stream].DataIO.Write(sensorID, timeStamp, waveform);
        }

        public void WriteTimeValue(Guid stream, int id, long timeStamp, Double value)
        {
            this.File.Acquisition.TimeValueData[stream].DataIO.Write(id, timeStamp, value);
        }

        public void WriteSegment<T>(Guid stream, int id, DataSegment<T> segment) where T : struct
        {
            // Segment IDs that were never registered are ignored without error, but an unknown
            // stream still fails the lookup.
            if (this.File.Acquisition.SegmentData[stream].DataIO.ContainsKey(id))
            {
                this.File.Acquisition.SegmentData[stream].DataIO[id].Write(segment);
            }
        }

        public Hdf5Group AddSourceGroup(Identifier id, DataSourceMeta meta)
        {
            // Source groups sit directly under the file root.
            Hdf5Group group = AddGroup(h5File, id);
            meta.Write(group);
            return group;
        }

        public Hdf5Group AddGroup<T>(T obj, Identifier id) where T : IHasGroups
        {
            // The group name comes from id.Instance, and the full identifier is stored on the new
            // group.
            Hdf5Group group = obj.Groups.Add(id.Instance);
            id.Write(group);
            return group;
        }

        public void SetAttribute<T>(T obj, enRawDataType type, string name, object value) where T : IHasAttributes
        {
            // The casts unbox value to the exact type chosen by type, which also fixes the T
            // passed to Add and so the stored HDF5 type. A value boxed as another type throws
            // InvalidCastException; for example, an int passed with type Long fails. Types not
            // listed leave an existing value unchanged but still call Update, and in the add
            // branch they create nothing.
            if (obj.Attributes.Contains(name))
            {
                if (type == enRawDataType.Byte) obj.Attributes[name].Value = (byte)value;
                else if (type == enRawDataType.Double) obj.Attributes[name].Value = (double)value;
                else if (type == enRawDataType.Int) obj.Attributes[name].Value = (Int32)value;
                else if (type == enRawDataType.Long) obj.Attributes[name].Value = (Int64)value;
                else if (type == enRawDataType.SByte) obj.Attributes[name].Value = (sbyte)value;
                else if (type == enRawDataType.Short) obj.Attributes[name].Value = (short)value;
                else if (type == enRawDataType.Single) obj.Attributes[name].Value = (Single)value;
                else if (type == enRawDataType.String) obj.Attributes[name].Value = (string)value;
                else if (type == enRawDataType.UInt) obj.Attributes[name].Value = (UInt32)value;
                else if (type == enRawDataType.ULong) obj.Attributes[name].Value = (UInt64)value;
                else if (type == enRawDataType.UShort) obj.Attributes[name].Value = (UInt16)value;

                obj.Attributes.Update(obj.Attributes[name]);
            }
            else
            {
                if (type == enRawDataType.Byte) obj.Attributes.Add(name, (byte)value);
                else if (type == enRawDataType.Double) obj.Attributes.Add(name, (double)value);
                else if (type == enRawDataType.Int) obj.Attributes.Add(name, (Int32)value);
                else if (type == enRawDataType.Long) obj.Attributes.Add(name, (Int64)value);
                else if (type == enRawDataType.SByte) obj.Attributes.Add(name, (sbyte)value);
                else if (type == enRawDataType.Short) obj.Attributes.Add(name, (short)value);
                else if (type == enRawDataType.Single) obj.Attributes.Add(name, (Single)value);
                else if (type == enRawDataType.String) obj.Attributes.Add(name, (string)value);
                else if (type == enRawDataType.UInt) obj.Attributes.Add(name, (UInt32)value);
                else if (type == enRawDataType.ULong) obj.Attributes.Add(name, (UInt64)value);
                else if (type == enRawDataType.UShort) obj.Attributes.Add(name, (UInt16)value);
            }
        }

        public Hdf5Dataset WriteCustomDataset(Hdf5Group group, Identifier id, int version, List<Tuple<string, enRawDataType>> dataType, UInt64[] dim, Byte[] data)
        {
            Hdf5Dataset dataSet = group.Datasets.Add(id.Instance);
            // The identifier and Version attribute are written only if initialisation succeeds,
            // but the dataset is closed either way and returned closed.
            if (dataSet.Initialize(filterPipeline, dataType, dim, dim))
            {
                // The data is written as raw bytes shaped by dim; this overload's dataType lists
                // named fields, each with its own raw type.
                DatasetPacket<Byte> d = new DatasetPacket<byte>(data, dim);
                dataSet.Write(d);
                id.Write(dataSet);
                SetAttribute(dataSet, enRawDataType.Int, "Version", version);
            }
            dataSet.Close();
            return dataSet;
        }

        public Hdf5Dataset WriteCustomDataset(Hdf5Group group, Identifier id, int version, enRawDataType dataType, UInt64[] dim, Byte[] data)
        {
            Hdf5Dataset dataSet = group.Datasets.Add(id.Instance);
            // Same as above, but the dataset holds a single element type instead of named fields.
            if (dataSet.Initialize(filterPipeline, dataType, dim, dim))
            {
                DatasetPacket<Byte> d = new DatasetPacket<byte>(data, dim);
                dataSet.Write(d);
                id.Write(dataSet);
                SetAttribute(dataSet, enRawDataType.Int, "Version", version);
            }
            dataSet.Close();
            return dataSet;
        }

        public static void AddExternalLink(Hdf5Object linkLocation, string linkName, string fileName, string linkTargetPath)
        {
            Helpers.LinkHelper.CreateExternalLink(linkLocation, linkName, fileName, linkTargetPath);
        }

        public void AddLinkToExternalAcquisition(string fileName)
        {
            // Creates a link at the root, named like the acquisition group, that points to the
            // acquisition group of the other file.
            AddExternalLink(h5File, TypeAcquisition, fileName, TypeAcquisition);
        }

        public static void AddLinkToExternalAcquisition(string sourceFile, string targetFile)
        {
            Hdf5File src = new Hdf5File();
            // The source file is opened read-write because the link is written into it.
            src.Open(sourceFile, Hdf5File.enFileOpenAccess.ReadWrite);
            try
            {
                AddExternalLink(src, TypeAcquisition, targetFile, TypeAcquisition);
            }
            finally
            {
                // Runs even if creating the link throws, so the opened file is always closed.
                src.Close();
            }
        }
    }
}
