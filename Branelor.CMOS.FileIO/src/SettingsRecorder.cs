/*
 * Holds the settings of a recording tool: where raw data files go and how their names are built,
 * how recording starts and stops (by hand, by timer or by an event with an offset), and which data
 * streams are recorded. Streams of five kinds are registered through the AddStream overloads. Each
 * kind has its own Guid-keyed dictionary, and every stream also gets an entry under the same Guid
 * in the shared StreamRecordInfo. Entity changes and EnableStreamRecording both go through
 * UpdateStreamRecording, which recomputes that entry and raises EvtStreamRecordInfo. Settings
 * persist only as XML through Write, Read and ReadTemplate, and saved record modes are applied
 * only to Guids registered before reading.
 */
using Branelor.CMOS.Base;
using Branelor.DataStream;
using Branelor.Hdf5.FileIO;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Branelor.CMOS.FileIO
{
    public class SettingsRecorder : SettingsToolBase
    {
        /// <summary>
        /// Passed with TypeID to the Identifier built in the constructor. Write names its root
        /// element after ID.Type, and both readers refuse a root element with any other name.
        /// </summary>
        public static string Type = "SettingsRecorder";

        public static Guid TypeID = new Guid("0EDBB800-DD76-4CBC-8114-E2E1E62C7816");

        /// <summary>
        /// Offers HDF5 as the only export format, given by its enum name. A new list is built on
        /// every get, so a caller changing it does not affect this object.
        /// </summary>
        public override List<string> SelectableExportFormats
        {
            get
            {
                return new List<string>()
                {
                    enExportFormat.HDF5.ToString()
                };
            }
        }

        public override List<string> SelectableExport
        {
            get
            {
                return new List<string>();
            }
        }

        public string WriterBranelorFileExtension { private get; set; }
        public string WriterH5FileExtension { private get; set; }
        /// <summary>
        /// Reports the value set through WriterH5FileExtension, whose own getter is private. The
        /// constructor sets neither, so this is null until a caller assigns it.
        /// </summary>
        public string FileExtension
        {
            get
            {
                return WriterH5FileExtension;
            }
        }
        
        public string SettingFileExtension { get; set; }

        public string DefaultRawDataFolder { get; set; }
        public string DefaultFileName { get; set; }
        /// <summary>
        /// Joins folder and base name with Path.Combine. With the constructor defaults "f:" and
        /// "Rec" this gives "f:Rec" on Windows, because no separator is added after a drive colon.
        /// A rooted DefaultFileName replaces the folder entirely, and a null part throws
        /// ArgumentNullException.
        /// </summary>
        public string RawDataFileNameBase
        {
            get
            {
                return Path.Combine(DefaultRawDataFolder, DefaultFileName);
            }
        }

        /// <summary>
        /// Names of enAutoExpansion in declaration order, None through Counter, as a new list on
        /// each get. These are the same names that Write emits and Enum.Parse reads back.
        /// </summary>
        public List<string> SelectableAutoExpansion
        {
            get
            {
                return new List<string>(Enum.GetNames(typeof(enAutoExpansion)));
            }
        }

        /// <summary>
        /// Stored in AutoPrefix and AutoSuffix and saved to XML by member name. Renaming a member
        /// makes Enum.Parse reject files that hold the old name.
        /// </summary>
        public enum enAutoExpansion
        {
            None = 0,
            Date = 1,
            Time = 2,
            DateTime = 3,
            Counter = 4
        }

        public enAutoExpansion AutoSuffix { get; set; }
        public enAutoExpansion AutoPrefix { get; set; }

        /// <summary>
        /// Names of enStartStopMode in declaration order, built fresh on each get.
        /// </summary>
        public List<string> SelectableStartStopModes
        {
            get
            {
                return new List<string>(Enum.GetNames(typeof(enStartStopMode)));
            }
        }

        /// <summary>
        /// Shared by StartMode and StopMode, and saved and parsed by name like enAutoExpansion.
        /// </summary>
        public enum enStartStopMode
        {
            Manual = 0,
            Timer = 1,
            Event = 2
        }

        public enStartStopMode StartMode { get; set; }
        public enStartStopMode StopMode { get; set; }

        /// <summary>
        /// Saved and read as Int64 text. The constructor sets StartTimerDuration to 0 and the other
        /// two durations to 1000000.
        /// </summary>
        public bool ReArmTimer { get; set; }
        public long StartTimerDuration { get; set; }
        public long RecordTimerDuration { get; set; }
        public long PauseTimerDuration { get; set; }

        public bool ReArmEvent { get; set; }
        /// <summary>
        /// StartStream is set only by ReadTemplate, to the event stream whose entity label matches
        /// StartEvent. StartEvent and StopEvent are written only when non-null, each followed by
        /// its offset.
        /// </summary>
        internal Guid StartStream { get; set; }
        internal Guid StopStream { get; set; }
        internal InfoEvent StartEvent { get; set; }
        internal InfoEvent StopEvent { get; set; }
        public long StartEventOffset { get; set; }
        public long StopEventOffset { get; set; }

        /// <summary>
        /// Kept per stream in Stream.RecordMode. UpdateStreamRecording picks Continuous when an
        /// enabled stream has at least one entity, and Off otherwise.
        /// </summary>
        public enum enRecordMode
        {
            Off = 0,
            Continuous = 1,
        }

        /// <summary>
        /// One dictionary per stream kind, each keyed by the stream's Guid. Every Guid added here
        /// is also added to StreamRecordInfo, so a Guid that repeats across kinds makes the second
        /// StreamRecordInfo.Add throw ArgumentException.
        /// </summary>
        internal Dictionary<Guid, InfoStreamAnalog> AnalogStreams { get; set; }
        internal Dictionary<Guid, InfoStreamFrame> FrameStreams { get; set; }
        internal Dictionary<Guid, InfoStreamEvent> EventStreams { get; set; }
        internal Dictionary<Guid, InfoStreamSegment> SegmentStreams { get; set; }
        internal Dictionary<Guid, InfoStreamSpike> SpikeStreams { get; set; }

        /// <summary>
        /// Record state per stream Guid, shared by all five kinds. UpdateStreamRecording looks the
        /// Guid up both here and in the dictionary that matches the stream type, so both must hold
        /// it.
        /// </summary>
        internal Dictionary<Guid, Stream> StreamRecordInfo { get; set; }
        /// <summary>
        /// Argument of the four events below; it carries only the Guid of the stream concerned.
        /// </summary>
        public class StreamEventArgs : EventArgs
        {
            public StreamEventArgs(Guid stream)
            {
                this.Stream = stream;
            }

            public Guid Stream { get; private set; }
        }
        /// <summary>
        /// EvtStreamEntities follows an entity change, after the record state has been recomputed.
        /// EvtStreamAdded and EvtStreamRemoved follow AddStream and RemoveStream, and
        /// EvtStreamRecordInfo follows each change to a StreamRecordInfo entry. ClearStreams raises
        /// none of them.
        /// </summary>
        public event Action<StreamEventArgs> EvtStreamEntities;
        public event Action<StreamEventArgs> EvtStreamAdded;
        public event Action<StreamEventArgs> EvtStreamRemoved;
        public event Action<StreamEventArgs> EvtStreamRecordInfo;

        /// <summary>
        /// Recording state of one stream. Inside SettingsRecorder this nested type hides
        /// System.IO.Stream from the using directive, so the name Stream in this class always means
        /// this type.
        /// </summary>
        internal class Stream
        {
            public Stream(enStreamType streamType, enRecordMode recordMode, string label, bool enabled, bool selectable)
            {
                StreamType = streamType;
                RecordMode = recordMode;
                Label = label;
                Enabled = enabled;
                Selectable = selectable;
            }

            /// <summary>
            /// Enabled is set by EnableStreamRecording. Selectable and RecordMode are derived from
            /// Enabled and the entity count by UpdateStreamRecording, and SetStreamRecordMode can
            /// overwrite RecordMode until the next recompute.
            /// </summary>
            public bool Enabled { get; set; }
            public enRecordMode RecordMode { get; set; }
            public string Label { get; set; }
            public enStreamType StreamType { get; set; }
            public bool Selectable { get; set; }
        }
        /// <summary>
        /// Starts with empty stream collections and default settings: files under "f:" named "Rec"
        /// with a DateTime prefix and no suffix, manual start and stop, no re-arming and zero event
        /// offsets. Version 5 is the value Write puts in the Version attribute.
        /// </summary>
        public SettingsRecorder(string instance, Guid instanceID)
        {
            ID = new Identifier(Type, TypeID, instance, instanceID);
            Version = 5;

            StreamRecordInfo = new Dictionary<Guid, Stream>();

            AnalogStreams = new Dictionary<Guid, InfoStreamAnalog>();
            FrameStreams = new Dictionary<Guid, InfoStreamFrame>();
            EventStreams = new Dictionary<Guid, InfoStreamEvent>();
            SegmentStreams = new Dictionary<Guid, InfoStreamSegment>();
            SpikeStreams = new Dictionary<Guid, InfoStreamSpike>();

            DefaultRawDataFolder = @"f:";
            DefaultFileName = "Rec";
            AutoPrefix = enAutoExpansion.DateTime;
            AutoSuffix = enAutoExpansion.None;

            StartMode = enStartStopMode.Manual;
            StopMode = enStartStopMode.Manual;
            ReArmTimer = false;
            ReArmEvent = false;
            StartTimerDuration = 0;
            RecordTimerDuration = 1000000;
            PauseTimerDuration = 1000000;

            StartEventOffset = 0;
            StopEventOffset = 0;
        }

        /// <summary>
        /// Registers an event stream once per Guid. The stream is stored, its EvtEntities is
        /// subscribed and a record entry is created, then EvtStreamAdded is raised. A second call
        /// with the same Guid does nothing, so the handler is never attached twice, and the four
        /// other AddStream overloads follow the same steps for their own kind.
        /// </summary>
        public void AddStream(InfoStreamEvent stream)
        {
            if (!EventStreams.ContainsKey(stream.Stream))
            {
                EventStreams.Add(stream.Stream, stream);
                stream.EvtEntities += OnStreamEvtEntities;
                // The entry starts enabled but Off and not selectable, even if the stream already
                // has entities. Nothing is recomputed until the first entity change or an
                // EnableStreamRecording call.
                StreamRecordInfo.Add(stream.Stream, new Stream(stream.StreamType, enRecordMode.Off, stream.Label, true, false));
                EvtStreamAdded?.Invoke(new StreamEventArgs(stream.Stream));
            }
        }

        /// <summary>
        /// Unsubscribes, drops the stream and raises EvtStreamRemoved only if EventStreams holds
        /// the Guid. The StreamRecordInfo entry is removed in either case, and Dictionary.Remove
        /// does nothing for a missing key.
        /// </summary>
        public void RemoveStream(InfoStreamEvent stream)
        {
            if (EventStreams.ContainsKey(stream.Stream))
            {
                stream.EvtEntities -= OnStreamEvtEntities;
                EventStreams.Remove(stream.Stream);
                EvtStreamRemoved?.Invoke(new StreamEventArgs(stream.Stream));
            }
            StreamRecordInfo.Remove(stream.Stream);
        }

        /// <summary>
        /// Analog counterpart of the event-stream AddStream. UpdateStreamRecording later reads
        /// DataSubType from AnalogStreams to decide whether this stream can be selected.
        /// </summary>
        public void AddStream(InfoStreamAnalog stream)
        {
            if (!AnalogStreams.ContainsKey(stream.Stream))
            {
                AnalogStreams.Add(stream.Stream, stream);
                stream.EvtEntities += OnStreamEvtEntities;
                StreamRecordInfo.Add(stream.Stream, new Stream(stream.StreamType, enRecordMode.Off, stream.Label, true, false));
                EvtStreamAdded?.Invoke(new StreamEventArgs(stream.Stream));
            }
        }

        /// <summary>
        /// Analog counterpart of the event-stream RemoveStream, with the same unconditional removal
        /// from StreamRecordInfo.
        /// </summary>
        public void RemoveStream(InfoStreamAnalog stream)
        {
            if (AnalogStreams.ContainsKey(stream.Stream))
            {
                stream.EvtEntities -= OnStreamEvtEntities;
                AnalogStreams.Remove(stream.Stream);
                EvtStreamRemoved?.Invoke(new StreamEventArgs(stream.Stream));
            }
            StreamRecordInfo.Remove(stream.Stream);
        }

        /// <summary>
        /// Frame streams are registered the same way; their entity count later decides both
        /// Selectable and RecordMode.
        /// </summary>
        public void AddStream(InfoStreamFrame stream)
        {
            if (!FrameStreams.ContainsKey(stream.Stream))
            {
                FrameStreams.Add(stream.Stream, stream);
                stream.EvtEntities += OnStreamEvtEntities;
                StreamRecordInfo.Add(stream.Stream, new Stream(stream.StreamType, enRecordMode.Off, stream.Label, true, false));
                EvtStreamAdded?.Invoke(new StreamEventArgs(stream.Stream));
            }
        }

        public void RemoveStream(InfoStreamFrame stream)
        {
            if (FrameStreams.ContainsKey(stream.Stream))
            {
                stream.EvtEntities -= OnStreamEvtEntities;
                FrameStreams.Remove(stream.Stream);
                EvtStreamRemoved?.Invoke(new StreamEventArgs(stream.Stream));
            }
            StreamRecordInfo.Remove(stream.Stream);
        }

        public void AddStream(InfoStreamSegment stream)
        {
            if (!SegmentStreams.ContainsKey(stream.Stream))
            {
                SegmentStreams.Add(stream.Stream, stream);
                stream.EvtEntities += OnStreamEvtEntities;
                StreamRecordInfo.Add(stream.Stream, new Stream(stream.StreamType, enRecordMode.Off, stream.Label, true, false));
                EvtStreamAdded?.Invoke(new StreamEventArgs(stream.Stream));
            }
        }

        public void RemoveStream(InfoStreamSegment stream)
        {
            if (SegmentStreams.ContainsKey(stream.Stream))
            {
                stream.EvtEntities -= OnStreamEvtEntities;
                SegmentStreams.Remove(stream.Stream);
                EvtStreamRemoved?.Invoke(new StreamEventArgs(stream.Stream));
            }
            StreamRecordInfo.Remove(stream.Stream);
        }

        /// <summary>
        /// Spike streams are registered the same way as the other kinds.
        /// </summary>
        public void AddStream(InfoStreamSpike stream)
        {
            if (!SpikeStreams.ContainsKey(stream.Stream))
            {
                SpikeStreams.Add(stream.Stream, stream);
                stream.EvtEntities += OnStreamEvtEntities;
                StreamRecordInfo.Add(stream.Stream, new Stream(stream.StreamType, enRecordMode.Off, stream.Label, true, false));
                EvtStreamAdded?.Invoke(new StreamEventArgs(stream.Stream));
            }
        }

        public void RemoveStream(InfoStreamSpike stream)
        {
            if (SpikeStreams.ContainsKey(stream.Stream))
            {
                stream.EvtEntities -= OnStreamEvtEntities;
                SpikeStreams.Remove(stream.Stream);
                EvtStreamRemoved?.Invoke(new StreamEventArgs(stream.Stream));
            }
            StreamRecordInfo.Remove(stream.Stream);
        }

        /// <summary>
        /// Empties all five kind dictionaries and StreamRecordInfo after detaching the entity
        /// handler from every stream. Unlike RemoveStream, it raises no EvtStreamRemoved for any
        /// stream.
        /// </summary>
        public void ClearStreams()
        {
            // All five info types fit in one InfoStreamBase list, so a single loop detaches the
            // handler that AddStream attached to each of them.
            var streams = new List<InfoStreamBase>(AnalogStreams.Values);
            streams.AddRange(FrameStreams.Values);
            streams.AddRange(EventStreams.Values);
            streams.AddRange(SegmentStreams.Values);
            streams.AddRange(SpikeStreams.Values);
            foreach (InfoStreamBase stream in streams)
            {
                stream.EvtEntities -= OnStreamEvtEntities;
            }
            AnalogStreams.Clear();
            FrameStreams.Clear();
            EventStreams.Clear();
            SegmentStreams.Clear();
            SpikeStreams.Clear();
            StreamRecordInfo.Clear();
        }

        /// <summary>
        /// Turns recording of a stream on or off and at once recomputes its Selectable and
        /// RecordMode, which raises EvtStreamRecordInfo. Unknown Guids are ignored. Example:
        /// disabling a frame stream with 4 entities makes it Off and not selectable; enabling it
        /// again gives Continuous and selectable.
        /// </summary>
        public void EnableStreamRecording(Guid stream, bool enable)
        {
            if (StreamRecordInfo.ContainsKey(stream))
            {
                StreamRecordInfo[stream].Enabled = enable;
                UpdateStreamRecording(StreamRecordInfo[stream].StreamType, stream);
            }
        }

        /// <summary>
        /// Handler attached to each registered stream's EvtEntities. It recomputes the record entry
        /// from the type and Guid in the event args before raising EvtStreamEntities, so listeners
        /// already see the new RecordMode.
        /// </summary>
        private void OnStreamEvtEntities(InfoStreamBase.EntitiesEventArgs obj)
        {
            UpdateStreamRecording(obj.Type, obj.Stream);
            EvtStreamEntities?.Invoke(new StreamEventArgs(obj.Stream));
        }

        /// <summary>
        /// Derives a stream's Selectable and RecordMode from Enabled and its entity count. When
        /// enabled, one or more entities give Continuous and zero give Off; Selectable follows the
        /// same test, except that event streams and OffsetSubtraction analog streams are never
        /// selectable even while they record. A disabled stream is Off and not selectable.
        /// EvtStreamRecordInfo is raised in every case, even for a type that no branch matches.
        /// </summary>
        private void UpdateStreamRecording(enStreamType type, Guid stream)
        {
            // Example: an enabled spike stream with 2 entities becomes selectable and Continuous.
            // When its count drops to 0 it becomes not selectable and Off, which replaces any mode
            // set earlier through SetStreamRecordMode.
            if (StreamRecordInfo[stream].Enabled)
            {
                // The type decides which dictionary is read. It must be the one the Guid was added
                // to, or the indexer throws KeyNotFoundException.
                if (type == enStreamType.Frame)
                {
                    StreamRecordInfo[stream].Selectable = FrameStreams[stream].Entities.Count > 0;
                    StreamRecordInfo[stream].RecordMode = FrameStreams[stream].Entities.Count > 0 ? enRecordMode.Continuous : enRecordMode.Off;
                }
                else if (type == enStreamType.Analog)
                {
                    // Offset-subtracted analog data records whenever it has entities, but it
                    // cannot be selected.
                    if (AnalogStreams[stream].DataSubType == enAnalogSubType.OffsetSubtraction)
                    {
                        StreamRecordInfo[stream].Selectable = false;
                        StreamRecordInfo[stream].RecordMode = AnalogStreams[stream].Entities.Count > 0 ? enRecordMode.Continuous : enRecordMode.Off;
                    }
                    else
                    {
                        StreamRecordInfo[stream].Selectable = AnalogStreams[stream].Entities.Count > 0;
                        StreamRecordInfo[stream].RecordMode = AnalogStreams[stream].Entities.Count > 0 ? enRecordMode.Continuous : enRecordMode.Off;
                    }
                }
                else if (type == enStreamType.Event)
                {
                    StreamRecordInfo[stream].Selectable = false;
                    StreamRecordInfo[stream].RecordMode = EventStreams[stream].Entities.Count > 0 ? enRecordMode.Continuous : enRecordMode.Off;
                }
                else if (type == enStreamType.Spike)
                {
                    StreamRecordInfo[stream].Selectable = SpikeStreams[stream].Entities.Count > 0;
                    StreamRecordInfo[stream].RecordMode = SpikeStreams[stream].Entities.Count > 0 ? enRecordMode.Continuous : enRecordMode.Off;
                }
                else if (type == enStreamType.Segment)
                {
                    StreamRecordInfo[stream].Selectable = SegmentStreams[stream].Entities.Count > 0;
                    StreamRecordInfo[stream].RecordMode = SegmentStreams[stream].Entities.Count > 0 ? enRecordMode.Continuous : enRecordMode.Off;
                }
            }
            else
            {
                StreamRecordInfo[stream].Selectable = false;
                StreamRecordInfo[stream].RecordMode = enRecordMode.Off;
            }
            EvtStreamRecordInfo?.Invoke(new StreamEventArgs(stream));
        }

        /// <summary>
        /// Sets a record mode directly, without checking Enabled or Selectable, then raises
        /// EvtStreamRecordInfo. Unknown Guids are ignored, and the next entity change or
        /// EnableStreamRecording call replaces the mode set here.
        /// </summary>
        public void SetStreamRecordMode(Guid stream, enRecordMode mode)
        {
            if (StreamRecordInfo.ContainsKey(stream))
            {
                StreamRecordInfo[stream].RecordMode = mode;
                EvtStreamRecordInfo?.Invoke(new StreamEventArgs(stream));
            }
        }

        /// <summary>
        /// Binary serialization, H5 type description and copying are not supported by this class.
        /// Each of these four overrides throws NotSupportedException, which leaves the XML methods
        /// as the only way to persist the settings.
        /// </summary>
        public override byte[] ToArray()
        {
            throw new NotSupportedException();
        }

        public override void ToObject(byte[] buffer, int version)
        {
            throw new NotSupportedException();
        }

        public override List<Tuple<string, enRawDataType>> GetH5DataType()
        {
            throw new NotSupportedException();
        }

        public override void Copy(SettingsBase copyFrom)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Template output is exactly the XML that Write produces.
        /// </summary>
        public void WriteTemplate(XmlWriter writer)
        {
            Write(writer);
        }

        /// <summary>
        /// Emits one element named after ID.Type with a Version attribute, then one child per
        /// setting. Enums and bools are written as their ToString names, for example StartMode
        /// Manual and ReArmTimer False, and longs as decimal text. Record modes are grouped under
        /// StreamRecordModes in the order analog, frame, event, spike, segment, with StreamID
        /// written before RecordMode in each entry, which is the order Read depends on.
        /// </summary>
        public void Write(XmlWriter writer)
        {
            writer.WriteStartElement(ID.Type);
            writer.WriteAttributeString("Version", Version.ToString());

            writer.WriteElementString("DefaultFolder", DefaultRawDataFolder);
            writer.WriteElementString("DefaultFileName", DefaultFileName);
            writer.WriteElementString("AutoPrefix", AutoPrefix.ToString());
            writer.WriteElementString("AutoSuffix", AutoSuffix.ToString());

            writer.WriteElementString("StartMode", StartMode.ToString());
            writer.WriteElementString("StopMode", StopMode.ToString());
            writer.WriteElementString("ReArmTimer", ReArmTimer.ToString());
            writer.WriteElementString("StartTimerDuration", StartTimerDuration.ToString());
            writer.WriteElementString("RecordTimerDuration", RecordTimerDuration.ToString());
            writer.WriteElementString("PauseTimerDuration", PauseTimerDuration.ToString());

            writer.WriteElementString("ReArmEvent", ReArmEvent.ToString());

            // The offset is written only together with its event. A file without StartEvent
            // therefore has no StartEventOffset, and reading it leaves the current offset
            // unchanged.
            if (StartEvent != null)
            {
                writer.WriteStartElement("StartEvent");
                StartEvent.Write(writer);
                writer.WriteEndElement();
                writer.WriteElementString("StartEventOffset", StartEventOffset.ToString());
            }

            if (StopEvent != null)
            {
                writer.WriteStartElement("StopEvent");
                StopEvent.Write(writer);
                writer.WriteEndElement();
                writer.WriteElementString("StopEventOffset", StopEventOffset.ToString());
            }

            writer.WriteStartElement("StreamRecordModes");
            // Count is the number of StreamRecordInfo entries. An entry below is written only for
            // a Guid present both there and in its kind dictionary.
            writer.WriteAttributeString("Count", StreamRecordInfo.Keys.Count.ToString());
            foreach (Guid stream in AnalogStreams.Keys)
            {
                if (StreamRecordInfo.ContainsKey(stream))
                {
                    writer.WriteStartElement("StreamRecordMode");
                    writer.WriteElementString("StreamID", stream.ToString());
                    writer.WriteElementString("StreamType", AnalogStreams[stream].StreamType.ToString());
                    writer.WriteElementString("DataSubType", AnalogStreams[stream].DataSubType.ToString());
                    writer.WriteElementString("RecordMode", StreamRecordInfo[stream].RecordMode.ToString());
                    writer.WriteEndElement();
                }
            }
            foreach (Guid stream in FrameStreams.Keys)
            {
                if (StreamRecordInfo.ContainsKey(stream))
                {
                    writer.WriteStartElement("StreamRecordMode");
                    writer.WriteElementString("StreamID", stream.ToString());
                    writer.WriteElementString("StreamType", FrameStreams[stream].StreamType.ToString());
                    writer.WriteElementString("DataSubType", FrameStreams[stream].DataSubType.ToString());
                    writer.WriteElementString("RecordMode", StreamRecordInfo[stream].RecordMode.ToString());
                    writer.WriteEndElement();
                }
            }
            foreach (Guid stream in EventStreams.Keys)
            {
                if (StreamRecordInfo.ContainsKey(stream))
                {
                    writer.WriteStartElement("StreamRecordMode");
                    writer.WriteElementString("StreamID", stream.ToString());
                    writer.WriteElementString("StreamType", EventStreams[stream].StreamType.ToString());
                    writer.WriteElementString("DataSubType", EventStreams[stream].DataSubType.ToString());
                    writer.WriteElementString("RecordMode", StreamRecordInfo[stream].RecordMode.ToString());
                    writer.WriteEndElement();
                }
            }
            foreach (Guid stream in SpikeStreams.Keys)
            {
                if (StreamRecordInfo.ContainsKey(stream))
                {
                    writer.WriteStartElement("StreamRecordMode");
                    writer.WriteElementString("StreamID", stream.ToString());
                    writer.WriteElementString("StreamType", SpikeStreams[stream].StreamType.ToString());
                    writer.WriteElementString("DataSubType", SpikeStreams[stream].DataSubType.ToString());
                    writer.WriteElementString("RecordMode", StreamRecordInfo[stream].RecordMode.ToString());
                    writer.WriteEndElement();
                }
            }
            foreach (Guid stream in SegmentStreams.Keys)
            {
                if (StreamRecordInfo.ContainsKey(stream))
                {
                    writer.WriteStartElement("StreamRecordMode");
                    writer.WriteElementString("StreamID", stream.ToString());
                    writer.WriteElementString("StreamType", SegmentStreams[stream].StreamType.ToString());
                    writer.WriteElementString("DataSubType", SegmentStreams[stream].DataSubType.ToString());
                    writer.WriteElementString("RecordMode", StreamRecordInfo[stream].RecordMode.ToString());
                    writer.WriteEndElement();
                }
            }
            // The first call closes StreamRecordModes, the second the root element opened at the
            // top.
            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        /// <summary>
        /// Loads settings written by Write, and also accepts DefaultRawDataFolder as a name for the
        /// folder element. Unlike Read, it resolves StartStream from the start event's label. For
        /// each saved stream it recomputes the entry with UpdateStreamRecording and then applies
        /// the saved mode, so a saved Off overrides a stream that has entities. Entries for Guids
        /// not registered beforehand are skipped.
        /// </summary>
        public void ReadTemplate(XmlReader reader)
        {
            Notify = false;

            // Read moves to the first node, and IsStartElement then calls MoveToContent, which
            // skips a declaration or whitespace so that reader.Name is the root element's name.
            reader.Read();
            reader.IsStartElement();
            if (ID.Type == reader.Name)
            {
                string attr = reader.GetAttribute("Version");
                if (null != attr)
                {
                    Int32.Parse(attr);
                }
            }
            else
            {
                // Notify is turned back on before throwing, so a rejected document leaves
                // notification enabled.
                Notify = true;
                throw new FieldAccessException("Cannot read " + ID.Type);
            }

            // Walks node by node until the root's end tag. Empty elements such as
            // <DefaultFileName/> are skipped and keep the current value, and an element with an
            // unknown name is stepped into rather than skipped.
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name == ID.Type)
                {
                    break;
                }
                if (reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement)
                {
                    if ("DefaultRawDataFolder" == reader.Name || "DefaultFolder" == reader.Name)
                    {
                        DefaultRawDataFolder = reader.ReadString();
                    }
                    else if ("DefaultFileName" == reader.Name)
                    {
                        DefaultFileName = reader.ReadString();
                    }
                    else if ("AutoPrefix" == reader.Name)
                    {
                        // Enum.Parse throws ArgumentException for a name not in the enum. The read
                        // then ends with Notify still false, since only the root-name check
                        // restores it before throwing.
                        AutoPrefix = (enAutoExpansion)Enum.Parse(typeof(enAutoExpansion), reader.ReadString());
                    }
                    else if ("AutoSuffix" == reader.Name)
                    {
                        AutoSuffix = (enAutoExpansion)Enum.Parse(typeof(enAutoExpansion), reader.ReadString());
                    }
                    else if ("StartMode" == reader.Name)
                    {
                        StartMode = (enStartStopMode)Enum.Parse(typeof(enStartStopMode), reader.ReadString());
                    }
                    else if ("StopMode" == reader.Name)
                    {
                        StopMode = (enStartStopMode)Enum.Parse(typeof(enStartStopMode), reader.ReadString());
                    }
                    else if ("ReArmTimer" == reader.Name)
                    {
                        ReArmTimer = Boolean.Parse(reader.ReadString());
                    }
                    else if ("StartTimerDuration" == reader.Name)
                    {
                        StartTimerDuration = Int64.Parse(reader.ReadString());
                    }
                    else if ("RecordTimerDuration" == reader.Name)
                    {
                        RecordTimerDuration = Int64.Parse(reader.ReadString());
                    }
                    else if ("PauseTimerDuration" == reader.Name)
                    {
                        PauseTimerDuration = Int64.Parse(reader.ReadString());
                    }
                    else if ("ReArmEvent" == reader.Name)
                    {
                        ReArmEvent = Boolean.Parse(reader.ReadString());
                    }
                    else if ("StartEvent" == reader.Name)
                    {
                        InfoEvent e = new InfoEvent();
                        e.Read(reader);
                        StartEvent = e;
                        // Searches every registered event stream for an entity whose Label equals
                        // the start event's Label. The search does not stop at a hit, so with
                        // several matches StartStream ends as the last one found, and with no
                        // match it keeps its previous value.
                        foreach (var stream in EventStreams.Keys)
                        {
                            foreach (var ev in EventStreams[stream].Entities.GetIDs())
                            {
                                if (EventStreams[stream].Entities[ev].Label == StartEvent.Label)
                                {
                                    StartStream = stream;
                                }
                            }
                        }
                    }
                    else if ("StartEventOffset" == reader.Name)
                    {
                        StartEventOffset = Int64.Parse(reader.ReadString());
                    }
                    else if ("StopEvent" == reader.Name)
                    {
                        InfoEvent e = new InfoEvent();
                        e.Read(reader);
                        StopEvent = e;
                    }
                    else if ("StopEventOffset" == reader.Name)
                    {
                        StopEventOffset = Int64.Parse(reader.ReadString());
                    }
                    else if ("StreamRecordModes" == reader.Name)
                    {
                        int count = Int32.Parse(reader.GetAttribute("Count"));
                        // Reads up to the StreamRecordModes end tag and processes only
                        // StreamRecordMode children.
                        while (reader.Read())
                        {
                            if (reader.NodeType == XmlNodeType.EndElement && reader.Name == "StreamRecordModes")
                            {
                                break;
                            }
                            if (reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement)
                            {
                                if ("StreamRecordMode" == reader.Name)
                                {
                                    // Each entry starts from Empty, Undefined and Off, so a field
                                    // missing from the entry leaves that default in place.
                                    Guid stream = Guid.Empty;
                                    enStreamType type = enStreamType.Undefined;
                                    enRecordMode mode = enRecordMode.Off;
                                    while (reader.Read())
                                    {
                                        if (reader.NodeType == XmlNodeType.EndElement && reader.Name == "StreamRecordMode")
                                        {
                                            // UpdateStreamRecording runs first to refresh
                                            // Selectable from the current entities and Enabled,
                                            // then SetStreamRecordMode sets the saved mode over
                                            // the computed one; each call raises
                                            // EvtStreamRecordInfo. The stored StreamType selects
                                            // the dictionary that is looked up, so it must match
                                            // the kind the Guid was registered as.
                                            if (StreamRecordInfo.ContainsKey(stream))
                                            {
                                                UpdateStreamRecording(type, stream);
                                                SetStreamRecordMode(stream, mode);
                                            }
                                            break;
                                        }
                                        if (reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement)
                                        {
                                            if ("StreamID" == reader.Name)
                                            {
                                                stream = new Guid(reader.ReadString());
                                            }
                                            else if ("StreamType" == reader.Name)
                                            {
                                                type = (enStreamType)Enum.Parse(typeof(enStreamType), reader.ReadString());
                                            }
                                            else if ("DataSubType" == reader.Name)
                                            {
                                                string frameSubType = reader.ReadString();
                                            }
                                            else if ("RecordMode" == reader.Name)
                                            {
                                                mode = (enRecordMode)Enum.Parse(typeof(enRecordMode), reader.ReadString());
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Reached only at the root end tag or at the end of input. A parse exception earlier
            // skips both of these lines.
            Notify = true;
            NotifyReset();
        }

        /// <summary>
        /// Loads the same settings as ReadTemplate, but accepts only DefaultFolder for the folder
        /// and leaves StartStream unchanged. It never calls UpdateStreamRecording: a saved record
        /// mode is applied straight to a registered stream, and Selectable keeps its current value.
        /// </summary>
        public void Read(XmlReader reader)
        {
            Notify = false;

            reader.Read();
            reader.IsStartElement();
            if (ID.Type == reader.Name)
            {
                string attr = reader.GetAttribute("Version");
                if (null != attr)
                {
                    Int32.Parse(attr);
                }
            }
            else
            {
                Notify = true;
                throw new FieldAccessException("Cannot read " + ID.Type);
            }

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name == ID.Type)
                {
                    break;
                }
                if (reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement)
                {
                    if ("DefaultFolder" == reader.Name)
                    {
                        DefaultRawDataFolder = reader.ReadString();
                    }
                    else if ("DefaultFileName" == reader.Name)
                    {
                        DefaultFileName = reader.ReadString();
                    }
                    else if ("AutoPrefix" == reader.Name)
                    {
                        AutoPrefix = (enAutoExpansion)Enum.Parse(typeof(enAutoExpansion), reader.ReadString());
                    }
                    else if ("AutoSuffix" == reader.Name)
                    {
                        AutoSuffix = (enAutoExpansion)Enum.Parse(typeof(enAutoExpansion), reader.ReadString());
                    }
                    else if ("StartMode" == reader.Name)
                    {
                        StartMode = (enStartStopMode)Enum.Parse(typeof(enStartStopMode), reader.ReadString());
                    }
                    else if ("StopMode" == reader.Name)
                    {
                        StopMode = (enStartStopMode)Enum.Parse(typeof(enStartStopMode), reader.ReadString());
                    }
                    else if ("ReArmTimer" == reader.Name)
                    {
                        ReArmTimer = Boolean.Parse(reader.ReadString());
                    }
                    else if ("StartTimerDuration" == reader.Name)
                    {
                        StartTimerDuration = Int64.Parse(reader.ReadString());
                    }
                    else if ("RecordTimerDuration" == reader.Name)
                    {
                        RecordTimerDuration = Int64.Parse(reader.ReadString());
                    }
                    else if ("PauseTimerDuration" == reader.Name)
                    {
                        PauseTimerDuration = Int64.Parse(reader.ReadString());
                    }
                    else if ("ReArmEvent" == reader.Name)
                    {
                        ReArmEvent = Boolean.Parse(reader.ReadString());
                    }
                    else if ("StartEvent" == reader.Name)
                    {
                        InfoEvent e = new InfoEvent();
                        e.Read(reader);
                        StartEvent = e;
                    }
                    else if ("StartEventOffset" == reader.Name)
                    {
                        StartEventOffset = Int64.Parse(reader.ReadString());
                    }
                    else if ("StopEvent" == reader.Name)
                    {
                        InfoEvent e = new InfoEvent();
                        e.Read(reader);
                        StopEvent = e;
                    }
                    else if ("StopEventOffset" == reader.Name)
                    {
                        StopEventOffset = Int64.Parse(reader.ReadString());
                    }
                    else if ("StreamRecordMode" == reader.Name)
                    {
                        Guid stream = Guid.Empty;
                        // StreamType and DataSubType children are passed over; only StreamID and
                        // RecordMode are used.
                        while (reader.Read())
                        {
                            if (reader.NodeType == XmlNodeType.EndElement && reader.Name == "StreamRecordMode")
                            {
                                break;
                            }
                            if (reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement)
                            {
                                if ("StreamID" == reader.Name)
                                {
                                    stream = new Guid(reader.ReadString());
                                }
                                else if ("RecordMode" == reader.Name)
                                {
                                    enRecordMode mode = (enRecordMode)Enum.Parse(typeof(enRecordMode), reader.ReadString());
                                    // A RecordMode is applied only after a StreamID in the same
                                    // entry, which matches the order Write uses. The Guid is then
                                    // cleared, so a second RecordMode in that entry is ignored,
                                    // and SetStreamRecordMode drops Guids that are not registered.
                                    if (stream != Guid.Empty)
                                    {
                                        SetStreamRecordMode(stream, mode);
                                        stream = Guid.Empty;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // As in ReadTemplate, an exception from any parse call before this point leaves Notify
            // false.
            Notify = true;
            NotifyReset();
        }
    }
}
