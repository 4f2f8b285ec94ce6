/*
 * Converts data-stream descriptions to and from the Hdf5 layer in two forms. Stream headers and
 * single entity descriptions are stored as named attributes on a group or any IHasAttributes
 * object. Shared base helpers write the common keys before each subtype adds its own. Collections
 * of channel, frame, event, spike, time-value and segment descriptions are packed instead into
 * fixed-layout binary records, one per dataset row, whose field order must match the column list
 * returned by the matching DataType method. WriteMetaDataset creates and stamps the dataset and
 * appends the rows, ToObject decodes one row back, and separate column lists and byte packers
 * handle event, spike and time-value samples.
 */
using Branelor.DataStream;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Branelor.Hdf5.FileIO
{
    /// <summary>
    /// Holds no state; every member is a static or extension helper. Write and Read pairs for the
    /// same type must use the same attribute keys and the same stored value types, so a key renamed
    /// or retyped on one side has to change on the other too.
    /// </summary>
    public static class DataStreamExtensions
    {
        /// <summary>
        /// Stores the header fields every stream subtype shares. StreamType is written as its enum
        /// member name and both Guids as their default string form; ReadStreamBase parses these
        /// back with Enum.Parse and the Guid string constructor, so renaming an enum member makes
        /// groups written earlier unreadable.
        /// </summary>
        private static void WriteStreamBase(InfoStreamBase info, Hdf5Group group)
        {
            group.Attributes.Add<string>("StreamType", info.StreamType.ToString());
            group.Attributes.Add<string>("Label", info.Label);
            group.Attributes.Add<string>("Guid", info.Stream.ToString());            
            group.Attributes.Add<string>("SourceGuid", info.SourceStream.ToString());   
            group.Attributes.Add<int>("Version", info.Version);
        }

        /// <summary>
        /// Reads the keys WriteStreamBase wrote and overwrites info's type, label and both Guids in
        /// place. The subtype readers check StreamType only afterwards, so these fields are already
        /// replaced even when that check then throws.
        /// </summary>
        private static void ReadStreamBase(InfoStreamBase info, Hdf5Group group)
        {
            int version = (int)(group.Attributes["Version"].Value);

            // Enum.Parse is called without ignoreCase, so it matches the stored name exactly and
            // throws ArgumentException for text that is no enStreamType member.
            info.StreamType = (enStreamType)(Enum.Parse(typeof(enStreamType), (string)(group.Attributes["StreamType"].Value)));
            info.Label = (string)group.Attributes["Label"].Value;
            info.Stream = new Guid((string)(group.Attributes["Guid"].Value));
            info.SourceStream = new Guid((string)(group.Attributes["SourceGuid"].Value));           
        }

        /// <summary>
        /// Every subtype writer follows this pattern: the common header first, then the subtype
        /// enum name under the shared key DataSubType, whose enum type depends on the stored
        /// StreamType.
        /// </summary>
        public static void Write(this InfoStreamAnalog info, Hdf5Group group)
        {
            WriteStreamBase(info, group);
            group.Attributes.Add<string>("DataSubType", info.DataSubType.ToString());          
        }

        /// <summary>
        /// Accepts the group only if the StreamType just read from it is Analog; otherwise it
        /// throws ArgumentException naming the label read from the group. The check has to follow
        /// ReadStreamBase because it tests the value from the file, not the object's earlier state.
        /// </summary>
        public static void Read(this InfoStreamAnalog info, Hdf5Group group)
        {
            ReadStreamBase(info, group);
            if (info.StreamType == enStreamType.Analog)
            {
                // DataSubType is parsed as enAnalogSubType only after the type check, so a subtype
                // name belonging to another stream kind is never fed to the wrong enum.
                info.DataSubType = (enAnalogSubType)(Enum.Parse(typeof(enAnalogSubType), (string)(group.Attributes["DataSubType"].Value)));                              
                return;
            }
            throw new ArgumentException("Wrong stream type found in " + info.Label);
        }

        /// <summary>
        /// Same layout as the analog writer; DataSubType holds an enEventSubType name.
        /// </summary>
        public static void Write(this InfoStreamEvent info, Hdf5Group group)
        {
            WriteStreamBase(info, group);
            group.Attributes.Add<string>("DataSubType", info.DataSubType.ToString());
        }

        /// <summary>
        /// Throws for any stored StreamType other than Event; a group written by the analog writer,
        /// for example, is rejected here instead of having its DataSubType parsed as an event
        /// subtype.
        /// </summary>
        public static void Read(this InfoStreamEvent info, Hdf5Group group)
        {
            ReadStreamBase(info, group);
            if (info.StreamType == enStreamType.Event )
            {
                info.DataSubType = (enEventSubType)(Enum.Parse(typeof(enEventSubType), (string)(group.Attributes["DataSubType"].Value)));
                return;
            }
            throw new ArgumentException("Wrong stream type found in " + info.Label);
        }

        /// <summary>
        /// Same layout as the other subtype writers; DataSubType holds an enSpikeSubType name.
        /// </summary>
        public static void Write(this InfoStreamSpike info, Hdf5Group group)
        {
            WriteStreamBase(info, group);
            group.Attributes.Add<string>("DataSubType", info.DataSubType.ToString());
        }

        /// <summary>
        /// Rejects any group whose stored StreamType is not Spike, after the header fields have
        /// already been copied into info.
        /// </summary>
        public static void Read(this InfoStreamSpike info, Hdf5Group group)
        {
            ReadStreamBase(info, group);
            if (info.StreamType == enStreamType.Spike)
            {
                info.DataSubType = (enSpikeSubType)(Enum.Parse(typeof(enSpikeSubType), (string)(group.Attributes["DataSubType"].Value)));
                return;
            }
            throw new ArgumentException("Wrong stream type found in " + info.Label);
        }

        /// <summary>
        /// Same layout as the other subtype writers; DataSubType holds an enFrameSubType name.
        /// </summary>
        public static void Write(this InfoStreamFrame info, Hdf5Group group)
        {
            WriteStreamBase(info, group);
            group.Attributes.Add<string>("DataSubType", info.DataSubType.ToString());
        }

        /// <summary>
        /// Rejects any group whose stored StreamType is not Frame; only then is DataSubType parsed
        /// as enFrameSubType.
        /// </summary>
        public static void Read(this InfoStreamFrame info, Hdf5Group group)
        {
            ReadStreamBase(info, group);
            if (info.StreamType == enStreamType.Frame)
            {
                info.DataSubType = (enFrameSubType)(Enum.Parse(typeof(enFrameSubType), (string)(group.Attributes["DataSubType"].Value)));
                return;
            }
            throw new ArgumentException("Wrong stream type found in " + info.Label);
        }

        /// <summary>
        /// Same layout as the other subtype writers; DataSubType holds an enTimeValueSubType name.
        /// </summary>
        public static void Write(this InfoStreamTimeValue info, Hdf5Group group)
        {
            WriteStreamBase(info, group);
            group.Attributes.Add<string>("DataSubType", info.DataSubType.ToString());
        }

        /// <summary>
        /// Rejects any group whose stored StreamType is not TimeValue.
        /// </summary>
        public static void Read(this InfoStreamTimeValue info, Hdf5Group group)
        {
            ReadStreamBase(info, group);
            if (info.StreamType == enStreamType.TimeValue)
            {
                info.DataSubType = (enTimeValueSubType)(Enum.Parse(typeof(enTimeValueSubType), (string)(group.Attributes["DataSubType"].Value)));
                return;
            }
            throw new ArgumentException("Wrong stream type found in " + info.Label);
        }

        /// <summary>
        /// Same layout as the other subtype writers; DataSubType holds an enSegmentSubType name.
        /// </summary>
        public static void Write(this InfoStreamSegment info, Hdf5Group group)
        {
            WriteStreamBase(info, group);
            group.Attributes.Add<string>("DataSubType", info.DataSubType.ToString());
        }

        /// <summary>
        /// Rejects any group whose stored StreamType is not Segment.
        /// </summary>
        public static void Read(this InfoStreamSegment info, Hdf5Group group)
        {
            ReadStreamBase(info, group);
            if (info.StreamType == enStreamType.Segment)
            {
                info.DataSubType = (enSegmentSubType)(Enum.Parse(typeof(enSegmentSubType), (string)(group.Attributes["DataSubType"].Value)));
                return;
            }
            throw new ArgumentException("Wrong stream type found in " + info.Label);
        }

        /// <summary>
        /// Writes the attributes every entity description shares. It is generic over
        /// IHasAttributes, so the same code can target groups and datasets alike. ReadEntityBase
        /// expects ID and GroupID as int and Label as string, so the types passed to Add here must
        /// stay as they are.
        /// </summary>
        private static void WriteEntityBase<T>(InfoBase info, T obj) where T:IHasAttributes
        {
            obj.Attributes.Add<int>("Version", info.Version); 
            obj.Attributes.Add<int>("ID", info.ID);
            obj.Attributes.Add<int>("GroupID", info.GroupID);
            obj.Attributes.Add<string>("Label", info.Label);
        }

        /// <summary>
        /// Reads back the keys written by WriteEntityBase, casting each attribute value to the type
        /// it was stored with.
        /// </summary>
        private static void ReadEntityBase<T>(InfoBase info, T obj) where T : IHasAttributes
        {
            int version = (int)(obj.Attributes["Version"].Value);
            info.ID = (int)(obj.Attributes["ID"].Value);
            info.GroupID = (int)(obj.Attributes["GroupID"].Value);
            info.Label = (string)obj.Attributes["Label"].Value;
        }

        /// <summary>
        /// Adds the analog attributes after the base ones. Unit is split into its enum name and its
        /// exponent under two keys, and the decimal cut-off frequencies are cast to double because
        /// they are stored with Add&lt;double&gt;.
        /// </summary>
        internal static void WriteEntityAnalogBase<T>(InfoBaseAnalog info, T obj) where T : IHasAttributes
        {
            WriteEntityBase(info, obj);
            obj.Attributes.Add<string>("RawDataType", info.RawDataType.ToString());
            obj.Attributes.Add<string>("Unit", info.Unit.Type.ToString());
            obj.Attributes.Add<int>("UnitExponent", info.Unit.Exponent);
            obj.Attributes.Add<int>("ADCBits", info.ADCBits);
            obj.Attributes.Add<int>("ADZero", info.ADZero);
            obj.Attributes.Add<long>("Tick", info.Tick);
            obj.Attributes.Add<string>("HighPassFilterType", info.HighPassFilterType.ToString());
            // The decimal-to-double cast keeps double precision only; ReadEntityAnalogBase
            // converts back to decimal, so a value such as 300.5 round-trips unchanged.
            obj.Attributes.Add<double>("HighPassFilterCutOffFrequency", (double)info.HighPassFilterCutOffFrequency);
            obj.Attributes.Add<int>("HighPassFilterOrder", info.HighPassFilterOrder);
            obj.Attributes.Add<string>("LowPassFilterType", info.LowPassFilterType.ToString());
            obj.Attributes.Add<double>("LowPassFilterCutOffFrequency", (double)info.LowPassFilterCutOffFrequency);
            obj.Attributes.Add<int>("LowPassFilterOrder", info.LowPassFilterOrder);
        }

        /// <summary>
        /// Mirror of WriteEntityAnalogBase. It reads the same keys and rebuilds Unit from the
        /// stored enum name and UnitExponent, for example a stored exponent of -3 with its unit
        /// name becomes new Unit(unit, -3).
        /// </summary>
        internal static void ReadEntityAnalogBase<T>(InfoBaseAnalog info, T obj) where T : IHasAttributes
        {
            ReadEntityBase(info, obj);
            info.RawDataType = (enRawDataType)(Enum.Parse(typeof(enRawDataType), (string)obj.Attributes["RawDataType"].Value));
            // Unit type and exponent are read into locals first because Unit is assigned as one
            // new value built from both.
            enUnit unit = (enUnit)(Enum.Parse(typeof(enUnit) ,(string)obj.Attributes["Unit"].Value));
            int unitExponent = (int)obj.Attributes["UnitExponent"].Value;
            info.Unit = new Unit(unit, unitExponent);
            info.ADCBits = (int)obj.Attributes["ADCBits"].Value;
            info.ADZero = (int)obj.Attributes["ADZero"].Value;
            info.Tick = (long)obj.Attributes["Tick"].Value;
            info.HighPassFilterType = (string)obj.Attributes["HighPassFilterType"].Value;
            // The stored value is unboxed as double, the type Add<double> wrote, before it is
            // converted to decimal; casting it straight to decimal would need the stored type to
            // be decimal.
            info.HighPassFilterCutOffFrequency = (decimal)(double)obj.Attributes["HighPassFilterCutOffFrequency"].Value;
            info.HighPassFilterOrder = (int)obj.Attributes["HighPassFilterOrder"].Value;
            info.LowPassFilterType = (string)obj.Attributes["LowPassFilterType"].Value;
            info.LowPassFilterCutOffFrequency = (decimal)(double)obj.Attributes["LowPassFilterCutOffFrequency"].Value;
            info.LowPassFilterOrder = (int)obj.Attributes["LowPassFilterOrder"].Value;

        }


        /// <summary>
        /// Channel description as attributes: the analog base keys plus ConversionFactor, stored as
        /// long.
        /// </summary>
        public static void Write<T>(this InfoChannel info, T obj) where T : IHasAttributes
        {
            WriteEntityAnalogBase(info, obj);
            obj.Attributes.Add<long>("ConversionFactor", info.ConversionFactor);
        }

        /// <summary>
        /// Reads the analog base keys, then ConversionFactor as the long its writer stored.
        /// </summary>
        public static void Read<T>(this InfoChannel info, T obj) where T : IHasAttributes
        {
            ReadEntityAnalogBase(info, obj);
            info.ConversionFactor = (long)obj.Attributes["ConversionFactor"].Value;
        }

        /// <summary>
        /// Frame description as attributes: the analog base keys, sensor spacing, both regions edge
        /// by edge under Region.* and RefRegion.*, and one conversion factor per sensor of Frame
        /// packed into a single space-separated string.
        /// </summary>
        public static void Write<T>(this InfoFrame info, T obj) where T : IHasAttributes
        {
            WriteEntityAnalogBase(info, obj);
            obj.Attributes.Add<int>("SensorSpacing", info.SensorSpacing);
            obj.Attributes.Add<int>("Region.Left", info.Frame.Left);
            obj.Attributes.Add<int>("Region.Top", info.Frame.Top);
            obj.Attributes.Add<int>("Region.Right", info.Frame.Right);
            obj.Attributes.Add<int>("Region.Bottom", info.Frame.Bottom);
            obj.Attributes.Add<int>("RefRegion.Left", info.ReferenceFrame.Left);
            obj.Attributes.Add<int>("RefRegion.Top", info.ReferenceFrame.Top);
            obj.Attributes.Add<int>("RefRegion.Right", info.ReferenceFrame.Right);
            obj.Attributes.Add<int>("RefRegion.Bottom", info.ReferenceFrame.Bottom);
            // Sensors are visited column by column, with the outer loop over x from Left and the
            // inner loop over y from Top. For Left 2, Top 5, Width 2 and Height 3 the order is
            // (2,5),(2,6),(2,7),(3,5),(3,6),(3,7). Every value is followed by a space, so the
            // string ends with one, and Read must walk the same order.
            string factor = "";
            for (int i = 0; i < info.Frame.Width; i++)
            {
                for (int j = 0; j < info.Frame.Height; j++)
                {
                    factor = factor + info.GetSensorConversionFactor(info.Frame.Left + i, info.Frame.Top + j).ToString() + " ";
                }
            }
            obj.Attributes.Add<string>("ConversionFactors", factor);
        }

        /// <summary>
        /// Decodes the attributes written by Write(InfoFrame). Frame has to be rebuilt before the
        /// factor loop because the Left, Top, Width and Height of the region just read decide how
        /// many factors are consumed and which sensor each one goes to.
        /// </summary>
        public static void Read<T>(this InfoFrame info, T obj) where T : IHasAttributes
        {
            ReadEntityAnalogBase(info, obj);
            info.SensorSpacing = (int)obj.Attributes["SensorSpacing"].Value;
            int left = (int)obj.Attributes["Region.Left"].Value;
            int top = (int)obj.Attributes["Region.Top"].Value;
            int right = (int)obj.Attributes["Region.Right"].Value;
            int bottom = (int)obj.Attributes["Region.Bottom"].Value;
            // Frame's constructor takes left, top, right, bottom, the same order the four locals
            // are read in.
            info.Frame = new Frame(left, top, right, bottom);

            left = (int)obj.Attributes["RefRegion.Left"].Value;
            top = (int)obj.Attributes["RefRegion.Top"].Value;
            right = (int)obj.Attributes["RefRegion.Right"].Value;
            bottom = (int)obj.Attributes["RefRegion.Bottom"].Value;
            info.ReferenceFrame = new Frame(left, top, right, bottom);

            // Splitting on single spaces leaves one trailing empty entry from the writer's final
            // space. The loops read exactly Width × Height entries, so that entry is never parsed.
            // A string with fewer entries makes the array index throw IndexOutOfRangeException.
            string[] factorsAsString = ((string)obj.Attributes["ConversionFactors"].Value).Split(' ');
            int count = 0;
            for (int i = 0; i < info.Frame.Width; i++)
            {
                for (int j = 0; j < info.Frame.Height; j++)
                {
                    // Entries are taken in the same column-major order Write used, so index count
                    // maps back to the sensor it came from.
                    info.SetSensorConversionFactor(info.Frame.Left + i, info.Frame.Top + j, long.Parse(factorsAsString[count]));
                    count++;
                }
            }

        }

        /// <summary>
        /// Block metadata: the From and To time span, Tick, and the four region edges. The
        /// attributes are looked up by name, so the edges can be written in a different order from
        /// the one Read uses.
        /// </summary>
        public static void Write<T>(this DataBlockMeta meta, T obj) where T : IHasAttributes
        {
            obj.Attributes.Add<long>("From", meta.From);
            obj.Attributes.Add<long>("To", meta.To);
            obj.Attributes.Add<long>("Tick", meta.Tick);
            obj.Attributes.Add<int>("Region.Top", meta.Region.Top);
            obj.Attributes.Add<int>("Region.Left", meta.Region.Left);
            obj.Attributes.Add<int>("Region.Bottom", meta.Region.Bottom);
            obj.Attributes.Add<int>("Region.Right", meta.Region.Right);
        }

        /// <summary>
        /// Rebuilds the block metadata from the named attributes; every key written by
        /// Write(DataBlockMeta) must be present.
        /// </summary>
        public static void Read<T>(this DataBlockMeta meta, T group) where T : IHasAttributes
        {
            meta.From = (long)group.Attributes["From"].Value;
            meta.To = (long)group.Attributes["To"].Value;
            meta.Tick = (long)group.Attributes["Tick"].Value;
            int top = (int)group.Attributes["Region.Top"].Value;
            int left = (int)group.Attributes["Region.Left"].Value;
            int bottom = (int)group.Attributes["Region.Bottom"].Value;
            int right = (int)group.Attributes["Region.Right"].Value;
            // The locals were read top-first, but Frame's constructor takes left, top, right,
            // bottom, so they are reordered here.
            meta.Region = new Frame(left, top, right, bottom);
        }

        /// <summary>
        /// Column layout for one channel row of the metadata dataset. ToArray(InfoChannel) must
        /// write its fields in exactly this order. Each String column takes the 8-byte value
        /// ToArray writes for text, and the cut-off frequencies are String columns because the
        /// record carries them as invariant-culture text.
        /// </summary>
        public static List<Tuple<string, enRawDataType>> InfoChannelDataType()
        {
            List<Tuple<string, enRawDataType>> dataTypeList = new List<Tuple<string, enRawDataType>> {   
                    new Tuple<string, enRawDataType>("ChannelID", enRawDataType.Int),
                    new Tuple<string, enRawDataType>("GroupID", enRawDataType.Int), 
                    new Tuple<string, enRawDataType>("Label", enRawDataType.String),
                    new Tuple<string, enRawDataType>("RawDataType", enRawDataType.String),
                    new Tuple<string, enRawDataType>("Unit", enRawDataType.String),
                    new Tuple<string, enRawDataType>("Exponent", enRawDataType.Int),
                    new Tuple<string, enRawDataType>("Tick", enRawDataType.Long),
                    new Tuple<string, enRawDataType>("ADCBits", enRawDataType.Int),
                    new Tuple<string, enRawDataType>("LowPassFilterType", enRawDataType.String),
                    new Tuple<string, enRawDataType>("LowPassFilterCutOffFrequency", enRawDataType.String),
                    new Tuple<string, enRawDataType>("LowPassFilterOrder", enRawDataType.Int),
                    new Tuple<string, enRawDataType>("HighPassFilterType", enRawDataType.String),
                    new Tuple<string, enRawDataType>("HighPassFilterCutOffFrequency", enRawDataType.String),
                    new Tuple<string, enRawDataType>("HighPassFilterOrder", enRawDataType.Int),
                    new Tuple<string, enRawDataType>("ConversionFactor", enRawDataType.Long) 
               };
            return dataTypeList;
        }

        /// <summary>
        /// Packs one channel row. Numbers go in through BinaryWriter, which always writes
        /// little-endian. Each text field is first copied into unmanaged memory with
        /// Marshal.StringToHGlobalAnsi, and the 64-bit address of that copy is what lands in the
        /// record; ToObject turns it back into a string with PtrToStringAnsi. Label and the filter
        /// types are trimmed first.
        /// </summary>
        public static byte[] ToArray(this InfoChannel info)
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter bw = new BinaryWriter(stream);
            bw.Write(info.ID);
            bw.Write(info.GroupID);
            bw.Write(System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(info.Label.Trim()).ToInt64());
            bw.Write(System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi((info.RawDataType).ToString()).ToInt64());
            bw.Write(System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(info.Unit.Type.ToString()).ToInt64());
            bw.Write(info.Unit.Exponent);
            bw.Write(info.Tick);
            bw.Write(info.ADCBits);
            bw.Write(System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(info.LowPassFilterType.Trim()).ToInt64());
            // Cut-off frequencies are formatted with the invariant culture so the text always uses
            // '.' as the decimal separator, matching the decimal.Parse with the same culture in
            // ToObject; 0.5m becomes "0.5", never "0,5".
            bw.Write(System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(info.LowPassFilterCutOffFrequency.ToString(CultureInfo.InvariantCulture)).ToInt64());
            bw.Write(info.LowPassFilterOrder);
            bw.Write(System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(info.HighPassFilterType.Trim()).ToInt64());
            bw.Write(System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(info.HighPassFilterCutOffFrequency.ToString(CultureInfo.InvariantCulture)).ToInt64());
            bw.Write(info.HighPassFilterOrder);
            bw.Write(info.ConversionFactor);
            // The row is the whole MemoryStream content, so its length is the sum of the field
            // widths written above.
            return stream.ToArray();
        }

        /// <summary>
        /// Reads the fields in exactly the order ToArray wrote them: two ints, then 8-byte text
        /// addresses interleaved with ints and longs. Each 8-byte value goes to PtrToStringAnsi, so
        /// it must be the address of a null-terminated ANSI string still allocated in this process.
        /// </summary>
        public static void ToObject(this InfoChannel info, byte[] buffer, int version)
        {
            BinaryReader br = new BinaryReader(new MemoryStream(buffer));
            info.ID = br.ReadInt32();
            info.GroupID = br.ReadInt32();
            info.Label = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(new IntPtr(br.ReadInt64()));
            // Enum names are parsed back with Enum.Parse; a name that is not a member throws
            // ArgumentException.
            info.RawDataType = (enRawDataType)Enum.Parse(typeof(enRawDataType), System.Runtime.InteropServices.Marshal.PtrToStringAnsi(new IntPtr(br.ReadInt64())));
            enUnit unit = (enUnit)(Enum.Parse(typeof(enUnit), System.Runtime.InteropServices.Marshal.PtrToStringAnsi(new IntPtr(br.ReadInt64()))));
            int unitExponent = br.ReadInt32();
            info.Unit = new Unit(unit, unitExponent);
            info.Tick = br.ReadInt64();
            info.ADCBits = br.ReadInt32();
            info.LowPassFilterType = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(new IntPtr(br.ReadInt64()));
            // The frequency text is parsed with the same invariant culture it was formatted with,
            // so "0.5" reads back as 0.5 whatever the current culture is.
            info.LowPassFilterCutOffFrequency = decimal.Parse(System.Runtime.InteropServices.Marshal.PtrToStringAnsi(new IntPtr(br.ReadInt64())), CultureInfo.InvariantCulture);
            info.LowPassFilterOrder = br.ReadInt32();
            info.HighPassFilterType = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(new IntPtr(br.ReadInt64()));
            info.HighPassFilterCutOffFrequency = decimal.Parse(System.Runtime.InteropServices.Marshal.PtrToStringAnsi(new IntPtr(br.ReadInt64())), CultureInfo.InvariantCulture);
            info.HighPassFilterOrder = br.ReadInt32();
            
            info.ConversionFactor = br.ReadInt64();
        }

        /// <summary>
        /// Writes every channel into one dataset named after TypeChannelEntityMeta. The dataset is
        /// sized to entities.Count rows before any data goes in, the identifier and Version
        /// attributes are attached, and then ToArray output is appended one row at a time in the
        /// dictionary's enumeration order before Close finishes the write. Each call gives the
        /// identifier a new InstanceID.
        /// </summary>
        public static void WriteMetaDataset(this Hdf5Group group, Dictionary<int, InfoChannel> entities)
        {
            Identifier identifier = new Identifier
            {
                Instance = BaseH5IO.TypeChannelEntityMeta,
                InstanceID = Guid.NewGuid(),
                Type = BaseH5IO.TypeChannelEntityMeta,
                TypeID = BaseH5IO.TypeIDChannelEntityMeta
            };

            int version = 1;

            Hdf5Dataset ds = group.Datasets.Add(identifier.Instance);
            ds.Initialize(InfoChannelDataType(), (ulong)entities.Count);
            identifier.Write(ds);
            // The dataset is stamped with format version 1.
            ds.Attributes.Add<int>("Version", version);

            foreach (int uniqueKey in entities.Keys)
            {
                // 1ul appends a single row, so each byte array must match the row size declared by
                // InfoChannelDataType.
                ds.WriteToBuffer(entities[uniqueKey].ToArray(), 1ul);
                version = entities[uniqueKey].Version;
            }
            ds.Close();
        }

        /// <summary>
        /// Column layout for one frame row. The first fourteen columns have the same types in the
        /// same order as the channel layout; then come sensor spacing, the eight region edges and a
        /// final String column for the conversion factors.
        /// </summary>
        public static List<Tuple<string, enRawDataType>> InfoFrameDataType()
        {
            List<Tuple<string, enRawDataType>> dataTypeList = new List<Tuple<string, enRawDataType>> {            
                    new Tuple<string, enRawDataType>("RegionID", enRawDataType.Int),
                    new Tuple<string, enRawDataType>("GroupID", enRawDataType.Int),
                    new Tuple<string, enRawDataType>("Label", enRawDataType.String),
                    new Tuple<string, enRawDataType>("RawDataType", enRawDataType.String),
                    new Tuple<string, enRawDataType>("Unit", enRawDataType.String),
                    new Tuple<string, enRawDataType>("Exponent", enRawDataType.Int),
                    new Tuple<string, enRawDataType>("Tick", enRawDataType.Long),
                    new Tuple<string, enRawDataType>("ADCBits", enRawDataType.Int),
                    new Tuple<string, enRawDataType>("LowPassFilterType", enRawDataType.String),
                    new Tuple<string, enRawDataType>("LowPassFilterCutOffFrequency", enRawDataType.String),
                    new Tuple<string, enRawDataType>("LowPassFilterOrder", enRawDataType.Int),
                    new Tuple<string, enRawDataType>("HighPassFilterType", enRawDataType.String),
                    new Tuple<string, enRawDataType>("HighPassFilterCutOffFrequency", enRawDataType.String),
                    new Tuple<string, enRawDataType>("HighPassFilterOrder", enRawDataType.Int),                    
                    new Tuple<string, enRawDataType>("SensorSpacing", enRawDataType.Int),
                    new Tuple<string, enRawDataType>("Region.Left", enRawDataType.Int),
                    new Tuple<string, enRawDataType>("Region.Top", enRawDataType.Int),
                    new Tuple<string, enRawDataType>("Region.Right", enRawDataType.Int),
                    new Tuple<string, enRawDataType>("Region.Bottom", enRawDataType.Int),
                    new Tuple<string, enRawDataType>("RefRegion.Left", enRawDataType.Int),
                    new Tuple<string, enRawDataType>("RefRegion.Top", enRawDataType.Int),
                    new Tuple<string, enRawDataType>("RefRegion.Right", enRawDataType.Int),
                    new Tuple<string, enRawDataType>("RefRegion.Bottom", enRawDataType.Int),
                    new Tuple<string, enRawDataType>("Conversion Factors", enRawDataType.String)
               };
            return dataTypeList;
        }

        /// <summary>
        /// Same leading fields as the channel record, then SensorSpacing, the eight edges of Frame
        /// and ReferenceFrame as ints, and the conversion-factor string. That string is built in
        /// the same column-major order as Write(InfoFrame) and stored by address like the other
        /// text fields.
        /// </summary>
        public static byte[] ToArray(this InfoFrame info)
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter bw = new BinaryWriter(stream);
            bw.Write(info.ID);
            bw.Write(info.GroupID);
            bw.Write(System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(info.Label.Trim()).ToInt64());
            bw.Write(System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi((info.RawDataType).ToString()).ToInt64());
            bw.Write(System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(info.Unit.Type.ToString()).ToInt64());
            bw.Write(info.Unit.Exponent);
            bw.Write(info.Tick);
            bw.Write(info.ADCBits);
            bw.Write(System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(info.LowPassFilterType.Trim()).ToInt64());
            bw.Write(System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(info.LowPassFilterCutOffFrequency.ToString(CultureInfo.InvariantCulture)).ToInt64());
            bw.Write(info.LowPassFilterOrder);
            bw.Write(System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(info.HighPassFilterType.Trim()).ToInt64());
            bw.Write(System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(info.HighPassFilterCutOffFrequency.ToString(CultureInfo.InvariantCulture)).ToInt64());
            bw.Write(info.HighPassFilterOrder);
            bw.Write(info.SensorSpacing);
            bw.Write(info.Frame.Left);
            bw.Write(info.Frame.Top);
            bw.Write(info.Frame.Right);
            bw.Write(info.Frame.Bottom);
            bw.Write(info.ReferenceFrame.Left);
            bw.Write(info.ReferenceFrame.Top);
            bw.Write(info.ReferenceFrame.Right);
            bw.Write(info.ReferenceFrame.Bottom);

            string factor = "";
            for (int i = 0; i < info.Frame.Width; i++)
            {
                for (int j = 0; j < info.Frame.Height; j++)
                {
                    factor = factor + info.GetSensorConversionFactor(info.Frame.Left + i, info.Frame.Top + j).ToString() + " ";
                }
            }
            bw.Write(System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(factor).ToInt64());
            return stream.ToArray();
        }

        /// <summary>
        /// Decodes a frame row in ToArray's field order. Frame is assigned before the factor loop
        /// because its size sets how many factors are read.
        /// </summary>
        public static void ToObject(this InfoFrame info, byte[] buffer, int version)
        {
            BinaryReader br = new BinaryReader(new MemoryStream(buffer));
            info.ID = br.ReadInt32();
            info.GroupID = br.ReadInt32();
            info.Label = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(new IntPtr(br.ReadInt64()));
            info.RawDataType = (enRawDataType)Enum.Parse(typeof(enRawDataType), System.Runtime.InteropServices.Marshal.PtrToStringAnsi(new IntPtr(br.ReadInt64())));
            enUnit unit = (enUnit)(Enum.Parse(typeof(enUnit), System.Runtime.InteropServices.Marshal.PtrToStringAnsi(new IntPtr(br.ReadInt64()))));
            int unitExponent = br.ReadInt32();
            info.Unit = new Unit(unit, unitExponent);
            info.Tick = br.ReadInt64();
            info.ADCBits = br.ReadInt32();
            info.LowPassFilterType = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(new IntPtr(br.ReadInt64()));
            info.LowPassFilterCutOffFrequency = decimal.Parse(System.Runtime.InteropServices.Marshal.PtrToStringAnsi(new IntPtr(br.ReadInt64())), CultureInfo.InvariantCulture);
            info.LowPassFilterOrder = br.ReadInt32();
            info.HighPassFilterType = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(new IntPtr(br.ReadInt64()));
            info.HighPassFilterCutOffFrequency = decimal.Parse(System.Runtime.InteropServices.Marshal.PtrToStringAnsi(new IntPtr(br.ReadInt64())), CultureInfo.InvariantCulture);
            info.HighPassFilterOrder = br.ReadInt32();
            info.SensorSpacing = br.ReadInt32();
            int left = br.ReadInt32();
            int top = br.ReadInt32();
            int right = br.ReadInt32();
            int bottom = br.ReadInt32();
            info.Frame = new Frame(left, top, right, bottom);
            left = br.ReadInt32();
            top = br.ReadInt32();
            right = br.ReadInt32();
            bottom = br.ReadInt32();
            info.ReferenceFrame = new Frame(left, top, right, bottom);

            // TrimEnd drops the trailing space first, so for well-formed text Split gives exactly
            // Width × Height entries: "4 4 5 " becomes "4", "4", "5".
            string[] factorsAsString = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(new IntPtr(br.ReadInt64())).TrimEnd(' ').Split(' ');
            int count = 0;
            for (int i = 0; i < info.Frame.Width; i++)
            {
                for (int j = 0; j < info.Frame.Height; j++)
                {
                    // long.Parse throws FormatException for an entry that is not an integer, for
                    // example an empty entry left by doubled spaces.
                    info.SetSensorConversionFactor(info.Frame.Left + i, info.Frame.Top + j, long.Parse(factorsAsString[count]));
                    count++;
                }
            }
        }

        /// <summary>
        /// Same steps as the channel overload, using the sensor-entity identifier and the frame
        /// column layout; rows again follow the dictionary's enumeration order.
        /// </summary>
        public static void WriteMetaDataset(this Hdf5Group group, Dictionary<int, InfoFrame> entities)
        {
            Identifier identifier = new Identifier
            {
                Instance = BaseH5IO.TypeSensorEntityMeta, 
                InstanceID = Guid.NewGuid(),
                Type = BaseH5IO.TypeSensorEntityMeta,
                TypeID = BaseH5IO.TypeIDSensorEntityMeta
            };

            int version = 1;

            Hdf5Dataset ds = group.Datasets.Add(identifier.Instance);
            ds.Initialize(InfoFrameDataType(), (ulong)entities.Count);
            identifier.Write(ds);
            ds.Attributes.Add<int>("Version", version);

            foreach (int uniqueKey in entities.Keys)
            {
                ds.WriteToBuffer(entities[uniqueKey].ToArray(), 1ul);
                version = entities[uniqueKey].Version;
            }
            ds.Close();
        }

        #region Event

        /// <summary>
        /// Event description rows: two ints, then three String columns, the last holding the source
        /// channel IDs as space-separated text.
        /// </summary>
        public static List<Tuple<string, enRawDataType>> InfoEventDataType()
        {
            List<Tuple<string, enRawDataType>> dataTypeList = new List<Tuple<string, enRawDataType>> {            
                    new Tuple<string, enRawDataType>("EventID", enRawDataType.Int),
                    new Tuple<string, enRawDataType>("GroupID", enRawDataType.Int),
                    new Tuple<string, enRawDataType>("Label", enRawDataType.String),
                    new Tuple<string, enRawDataType>("RawDataType", enRawDataType.String),
                    new Tuple<string, enRawDataType>("SourceChannelIDs", enRawDataType.String)                    
               };
            return dataTypeList;
        }

        /// <summary>
        /// Packs an event description row. The source channel IDs are joined with single spaces in
        /// key enumeration order and the trailing space is trimmed; an empty SourceChannels stores
        /// an empty string.
        /// </summary>
        public static byte[] ToArray(this InfoEvent info)
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter bw = new BinaryWriter(stream);
            bw.Write(info.ID);
            bw.Write(info.GroupID);
            bw.Write(System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(info.Label.Trim()).ToInt64());
            bw.Write(System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(info.RawDataType.ToString()).ToInt64());

            string ids = "";
            foreach (int id in info.SourceChannels.Keys)
            {
                ids = ids + id.ToString() + " ";
            }
            ids = ids.TrimEnd(' ');
            bw.Write(System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(ids).ToInt64());

            return stream.ToArray();
        }

        /// <summary>
        /// Only IDs are stored, so each source channel comes back as a new, empty InfoChannel under
        /// its ID. The entries are added to whatever SourceChannels already holds.
        /// </summary>
        public static void ToObject(this InfoEvent info, byte[] buffer, int version)
        {
            BinaryReader br = new BinaryReader(new MemoryStream(buffer));
            info.ID = br.ReadInt32();
            info.GroupID = br.ReadInt32();
            info.Label = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(new IntPtr(br.ReadInt64()));
            info.RawDataType = (enRawDataType)Enum.Parse(typeof(enRawDataType), System.Runtime.InteropServices.Marshal.PtrToStringAnsi(new IntPtr(br.ReadInt64())));
            // Split with an empty separator array splits on any whitespace, and RemoveEmptyEntries
            // drops blanks, so an empty string gives no IDs and "3 7" gives 3 and 7.
            string[] IDs = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(new IntPtr(br.ReadInt64())).Split(new char[0], StringSplitOptions.RemoveEmptyEntries);
            foreach (string id in IDs)
            {
                info.SourceChannels.Add(int.Parse(id), new InfoChannel());
            }
           
        }

        /// <summary>
        /// Same steps as the channel overload, with the event-entity identifier and
        /// InfoEventDataType columns.
        /// </summary>
        public static void WriteMetaDataset(this Hdf5Group group, Dictionary<int, InfoEvent> entities)
        {
            Identifier identifier = new Identifier
            {
                Instance = BaseH5IO.TypeEventEntityMeta,
                InstanceID = Guid.NewGuid(),
                Type = BaseH5IO.TypeEventEntityMeta,
                TypeID = BaseH5IO.TypeIDEventEntityMeta
            };

            int version = 1;

            Hdf5Dataset ds = group.Datasets.Add(identifier.Instance);
            ds.Initialize(InfoEventDataType(), (ulong)entities.Count);
            identifier.Write(ds);
            ds.Attributes.Add<int>("Version", version);

            foreach (int uniqueKey in entities.Keys)
            {
                ds.WriteToBuffer(entities[uniqueKey].ToArray(), 1ul);
                version = entities[uniqueKey].Version;
            }
            ds.Close();
        }


        /// <summary>
        /// Column layout for event sample rows, in the byte order
        /// ToArray&lt;T&gt;(DataEvent&lt;T&gt;) writes: an int ID, a long time stamp, a long
        /// duration, then an Info column whose element type comes from the description's
        /// RawDataType.
        /// </summary>
        public static List<Tuple<string, enRawDataType>> GetEventDataType(this InfoEvent info)
        {
            List<Tuple<string, enRawDataType>> dataTypeList = new List<Tuple<string, enRawDataType>>
            {
                new Tuple<string, enRawDataType>("EventID", enRawDataType.Int),
                new Tuple<string, enRawDataType>("TimeStamp", enRawDataType.Long),
                new Tuple<string, enRawDataType>("Duration", enRawDataType.Long),
                new Tuple< string,enRawDataType >("Info", info.RawDataType)
            };
            return dataTypeList;
        }

        /// <summary>
        /// Packs an event as its header fields followed by the raw bytes of Info. ToEvent reads the
        /// header back as a 4-byte ID and two 8-byte values, 20 bytes in all, so those field types
        /// must keep these widths. BitConverter uses the machine's byte order.
        /// </summary>
        public static byte[] ToArray<T>(this DataEvent<T> evt, int infoDataTypeSize) where T : struct
        {
            List<byte> list = new List<byte>();
            list.AddRange(BitConverter.GetBytes(evt.EventID));
            list.AddRange(BitConverter.GetBytes(evt.TimeStamp));
            list.AddRange(BitConverter.GetBytes(evt.Duration));

            // A null Info yields only the header, which ToEvent reads back as an empty Info array.
            if (evt.Info != null)
            {
                // infoDataTypeSize must equal the byte size of one T. Buffer.BlockCopy copies
                // Info.Length × infoDataTypeSize bytes and throws if that exceeds the array or if
                // T is not a primitive type.
                int infoLength = evt.Info.Length * infoDataTypeSize;
                byte[] infoBytes = new byte[infoLength];
                Buffer.BlockCopy(evt.Info, 0, infoBytes, 0, infoLength);
                list.AddRange(infoBytes);
            }
            return list.ToArray();
        }

        /// <summary>
        /// Reverse of ToArray&lt;T&gt;. It reads the header at offsets 0, 4 and 12 and treats all
        /// remaining bytes as Info elements. Integer division drops a partial trailing element: a
        /// 31-byte array with infoDataTypeSize 4 leaves 11 bytes and yields 2 elements.
        /// </summary>
        public static DataEvent<T> ToEvent<T>(this byte[] array, int infoDataTypeSize) where T : struct
        {
            int offset = 0;
            int eventID = BitConverter.ToInt32(array, offset);
            offset += sizeof(Int32);
            long timeStamp = BitConverter.ToInt64(array, offset);
            offset += sizeof(Int64);
            long duration = BitConverter.ToInt64(array, offset);
            offset += sizeof(Int64);

            // An array of exactly 20 bytes gives infoLength 0 and an empty, non-null Info.
            int infoLength = (array.Length - offset) / infoDataTypeSize;
            T[] info = new T[infoLength];
            Buffer.BlockCopy(array, offset, info, 0, infoLength * infoDataTypeSize);
            
            return new DataEvent<T>(eventID, timeStamp, duration, false, info);
        }
        #endregion

        #region Spike
        /// <summary>
        /// Spike sample rows: SensorID and TimeStamp, then one column per waveform point named by
        /// its 1-based index, all of the description's DataType. A WaveformLength of 3 gives
        /// columns "1", "2" and "3"; zero or less gives only the two header columns.
        /// </summary>
        public static List<Tuple<string, enRawDataType>> GetSpikeDataType(this InfoSpike info)
        {
            List<Tuple<string, enRawDataType>> dataTypeList = new List<Tuple<string, enRawDataType>>
            {
                new Tuple<string, enRawDataType>("SensorID", enRawDataType.Int),
                new Tuple<string, enRawDataType>("TimeStamp", enRawDataType.Long)
            };

            for (int i = 1; i <= info.WaveformLength; i++)
            {
                dataTypeList.Add(new Tuple<string, enRawDataType>(i.ToString(), info.DataType));
            }

            return dataTypeList;
        }

        /// <summary>
        /// Column layout for spike description rows. ToArray(InfoSpike) writes the same nine fields
        /// in this order.
        /// </summary>
        public static List<Tuple<string, enRawDataType>> InfoSpikeDataType()
        {
            List<Tuple<string, enRawDataType>> dataTypeList = new List<Tuple<string, enRawDataType>> {            
                    new Tuple<string, enRawDataType>("ID", enRawDataType.Int),
                    new Tuple<string, enRawDataType>("GroupID", enRawDataType.Int),
                    new Tuple<string, enRawDataType>("Label", enRawDataType.String),
                    new Tuple<string, enRawDataType>("PreInterval", enRawDataType.Long),
                    new Tuple<string, enRawDataType>("PostInterval", enRawDataType.Long),
                    new Tuple<string, enRawDataType>("RawDataType", enRawDataType.String),
                    new Tuple<string, enRawDataType>("Unit", enRawDataType.String),
                    new Tuple<string, enRawDataType>("Exponent", enRawDataType.Int),
                    new Tuple<string, enRawDataType>("Tick", enRawDataType.Long)
               };
            return dataTypeList;
        }

        /// <summary>
        /// Spike description row. The column named RawDataType is filled from info.DataType, and
        /// text fields are stored by address as in the other description records.
        /// </summary>
        public static byte[] ToArray(this InfoSpike info)
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter bw = new BinaryWriter(stream);
            bw.Write(info.ID);
            bw.Write(info.GroupID);
            bw.Write(System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(info.Label.Trim()).ToInt64());
            bw.Write(info.PreInterval);
            bw.Write(info.PostInterval);
            bw.Write(System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(info.DataType.ToString()).ToInt64());
            bw.Write(System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(info.Unit.Type.ToString()).ToInt64());
            bw.Write(info.Unit.Exponent);
            bw.Write(info.Tick);
            return stream.ToArray();
        }

        /// <summary>
        /// Decodes a spike description row in ToArray's field order; DataType and the unit name go
        /// through Enum.Parse and throw for unknown names.
        /// </summary>
        public static void ToObject(this InfoSpike info, byte[] buffer, int version)
        {
            BinaryReader br = new BinaryReader(new MemoryStream(buffer));
            info.ID = br.ReadInt32();
            info.GroupID = br.ReadInt32();
            info.Label = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(new IntPtr(br.ReadInt64()));
            info.PreInterval = br.ReadInt64();
            info.PostInterval = br.ReadInt64();
            info.DataType = (enRawDataType)Enum.Parse(typeof(enRawDataType), System.Runtime.InteropServices.Marshal.PtrToStringAnsi(new IntPtr(br.ReadInt64())));
            enUnit unit = (enUnit)(Enum.Parse(typeof(enUnit), System.Runtime.InteropServices.Marshal.PtrToStringAnsi(new IntPtr(br.ReadInt64()))));
            int unitExponent = br.ReadInt32();
            info.Unit = new Unit(unit, unitExponent);
            info.Tick = br.ReadInt64();
        }

        /// <summary>
        /// Same steps as the channel overload, with the spike-entity identifier and
        /// InfoSpikeDataType columns.
        /// </summary>
        public static void WriteMetaDataset(this Hdf5Group group, Dictionary<int, InfoSpike> entities)
        {
            Identifier identifier = new Identifier
            {
                Instance = BaseH5IO.TypeSpikeEntityMeta,
                InstanceID = Guid.NewGuid(),
                Type = BaseH5IO.TypeSpikeEntityMeta,
                TypeID = BaseH5IO.TypeIDSpikeEntityMeta
            };

            int version = 1;

            Hdf5Dataset ds = group.Datasets.Add(identifier.Instance);
            ds.Initialize(InfoSpikeDataType(), (ulong)entities.Count);
            identifier.Write(ds);
            ds.Attributes.Add<int>("Version", version);

            foreach (int uniqueKey in entities.Keys)
            {
                ds.WriteToBuffer(entities[uniqueKey].ToArray(), 1ul);
                version = entities[uniqueKey].Version;
            }
            ds.Close();
        }

        /// <summary>
        /// Reads back what the spike WriteMetaDataset wrote. A dataset whose identifier TypeID is
        /// not the spike-meta ID gives an empty dictionary instead of an exception. Otherwise the
        /// whole dataset is read as bytes and cut into rows of DataType.Size bytes, each decoded by
        /// ToObject with the dataset's Version attribute.
        /// </summary>
        public static Dictionary<int, InfoSpike> ReadSpikeMetaDataset(Hdf5Dataset dataSet)
        {
            Dictionary<int, InfoSpike> entities = new Dictionary<int, InfoSpike>();
            Identifier identifier = new Identifier();
            identifier.Read(dataSet);

            if (identifier.TypeID == BaseH5IO.TypeIDSpikeEntityMeta)
            {
                int infoDataTypeSize = dataSet.DataType.Size;
                int version = (int)dataSet.Attributes["Version"].Value;
                DatasetPacket<byte> packet = dataSet.ReadByteArray();
                // One scratch buffer is reused for every row. ToObject finishes reading it before
                // the next copy overwrites it, so a row is never decoded from half-replaced data.
                byte[] infoBuffer = new byte[infoDataTypeSize];
                int offset = 0;
                // Rows are sliced until the data is used up. A byte count that is not a multiple
                // of the row size makes the last BlockCopy throw ArgumentException.
                while (offset < packet.Data.Length)
                {
                    Buffer.BlockCopy(packet.Data, offset, infoBuffer, 0, infoDataTypeSize);
                    InfoSpike info = new InfoSpike();
                    info.ToObject(infoBuffer, version);
                    // Rows are keyed by their decoded ID; two rows with the same ID make
                    // Dictionary.Add throw ArgumentException.
                    entities.Add(info.ID, info);
                    offset += infoDataTypeSize;
                }
            }
            return entities;
        }

        #endregion

        #region TimeValue

        /// <summary>
        /// Time-value description rows: two ints, text for label, data type and unit, an int
        /// exponent, then the source stream Guid and source channel IDs as text.
        /// </summary>
        public static List<Tuple<string, enRawDataType>> InfoTimeValueDataType()
        {
            List<Tuple<string, enRawDataType>> dataTypeList = new List<Tuple<string, enRawDataType>> {            
                    new Tuple<string, enRawDataType>("ID", enRawDataType.Int),
                    new Tuple<string, enRawDataType>("GroupID", enRawDataType.Int),
                    new Tuple<string, enRawDataType>("Label", enRawDataType.String),
                    new Tuple<string, enRawDataType>("DataType", enRawDataType.String),                    
                    new Tuple<string, enRawDataType>("Unit", enRawDataType.String),
                    new Tuple<string, enRawDataType>("UnitExponent", enRawDataType.Int),
                    new Tuple<string, enRawDataType>("SourceStream", enRawDataType.String),
                    new Tuple<string, enRawDataType>("SourceChannelIDs", enRawDataType.String)
               };
            return dataTypeList;
        }

        /// <summary>
        /// The SourceStream Guid is stored as its string form so ToObject can rebuild it with the
        /// Guid string constructor. Source channel IDs follow in the same space-separated form as
        /// the event record, and an empty set gives an empty string.
        /// </summary>
        public static byte[] ToArray(this InfoTimeValue info)
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter bw = new BinaryWriter(stream);
            bw.Write(info.ID);
            bw.Write(info.GroupID);
            bw.Write(System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(info.Label.Trim()).ToInt64());            
            bw.Write(System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(info.DataType.ToString()).ToInt64());
            bw.Write(System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(info.Unit.Type.ToString()).ToInt64());
            bw.Write(info.Unit.Exponent);            
            bw.Write(System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(info.SourceStream.ToString()).ToInt64());

            string ids = "";
            foreach (int id in info.SourceChannels.Keys)
            {
                ids = ids + id.ToString() + " ";
            }
            ids = ids.TrimEnd(' ');
            bw.Write(System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(ids).ToInt64());

            return stream.ToArray();
        }

        /// <summary>
        /// Decodes a time-value description row in ToArray's field order; the source channels come
        /// back as empty InfoChannel objects keyed by ID, as for events.
        /// </summary>
        public static void ToObject(this InfoTimeValue info, byte[] buffer, int version)
        {
            BinaryReader br = new BinaryReader(new MemoryStream(buffer));
            info.ID = br.ReadInt32();
            info.GroupID = br.ReadInt32();
            info.Label = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(new IntPtr(br.ReadInt64()));
            info.DataType = (enRawDataType)Enum.Parse(typeof(enRawDataType), System.Runtime.InteropServices.Marshal.PtrToStringAnsi(new IntPtr(br.ReadInt64())));
            enUnit unit = (enUnit)(Enum.Parse(typeof(enUnit), System.Runtime.InteropServices.Marshal.PtrToStringAnsi(new IntPtr(br.ReadInt64()))));
            int unitExponent = br.ReadInt32();
            info.Unit = new Unit(unit, unitExponent);           
            // new Guid(string) throws FormatException if the stored text is not a Guid.
            info.SourceStream = new Guid(System.Runtime.InteropServices.Marshal.PtrToStringAnsi(new IntPtr(br.ReadInt64())));
            string[] IDs = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(new IntPtr(br.ReadInt64())).Split(new char[0], StringSplitOptions.RemoveEmptyEntries);
            foreach (string id in IDs)
            {
                info.SourceChannels.Add(int.Parse(id), new InfoChannel());
            }
        }

        /// <summary>
        /// Same steps as the channel overload, with the time-value identifier and
        /// InfoTimeValueDataType columns.
        /// </summary>
        public static void WriteMetaDataset(this Hdf5Group group, Dictionary<int, InfoTimeValue> entities)
        {
            Identifier identifier = new Identifier
            {
                Instance = BaseH5IO.TypeTimeValueEntityMeta,
                InstanceID = Guid.NewGuid(),
                Type = BaseH5IO.TypeTimeValueEntityMeta,
                TypeID = BaseH5IO.TypeIDTimeValueEntityMeta
            };

            int version = 1;

            Hdf5Dataset ds = group.Datasets.Add(identifier.Instance);
            ds.Initialize(InfoTimeValueDataType(), (ulong)entities.Count);
            identifier.Write(ds);
            ds.Attributes.Add<int>("Version", version);

            foreach (int uniqueKey in entities.Keys)
            {
                ds.WriteToBuffer(entities[uniqueKey].ToArray(), 1ul);
                version = entities[uniqueKey].Version;
            }
            ds.Close();
        }

        /// <summary>
        /// Sample rows for time values: ID, TimeStamp, and one value column named after the
        /// description's Label and typed by its DataType. ToTimeValue reads that value back as a
        /// double.
        /// </summary>
        public static List<Tuple<string, enRawDataType>> GetTimeValueDataType(this InfoTimeValue info)
        {
            List<Tuple<string, enRawDataType>> dataTypeList = new List<Tuple<string, enRawDataType>>
            {
                new Tuple<string, enRawDataType>("ID", enRawDataType.Int),
                new Tuple<string, enRawDataType>("TimeStamp", enRawDataType.Long),
                new Tuple<string, enRawDataType>(info.Label, info.DataType)                
            };
            return dataTypeList;
        }

        /// <summary>
        /// Joins the BitConverter bytes of ID, TimeStamp and Value in the machine's byte order.
        /// ToTimeValue reads them at offsets 0, 4 and 12, so the fields must be 4, 8 and 8 bytes
        /// wide for the two to agree.
        /// </summary>
        public static byte[] ToArray(this DataTimeValue tv)
        {
            List<byte> list = new List<byte>();
            list.AddRange(BitConverter.GetBytes(tv.ID));
            list.AddRange(BitConverter.GetBytes(tv.TimeStamp));
            list.AddRange(BitConverter.GetBytes(tv.Value));            
            return list.ToArray();
        }

        /// <summary>
        /// Needs at least 20 bytes; a shorter array makes BitConverter throw, and bytes past the
        /// 20th are ignored.
        /// </summary>
        public static DataTimeValue ToTimeValue(byte[] array)
        {
            int offset = 0;
            int unitID = BitConverter.ToInt32(array, offset);
            offset += sizeof(Int32);
            long timeStamp = BitConverter.ToInt64(array, offset);
            offset += sizeof(Int64);            
            double val = BitConverter.ToDouble(array, offset);
            return new DataTimeValue(unitID, timeStamp, val);
        }



        #endregion

        #region Segment
        /// <summary>
        /// Segment description rows; SourceFrameID is an int where -1 means no frame, and the
        /// channel IDs are stored as text.
        /// </summary>
        public static List<Tuple<string, enRawDataType>> InfoSegmentDataType()
        {
            List<Tuple<string, enRawDataType>> dataTypeList = new List<Tuple<string, enRawDataType>> {            
                    new Tuple<string, enRawDataType>("ID", enRawDataType.Int),
                    new Tuple<string, enRawDataType>("GroupID", enRawDataType.Int),
                    new Tuple<string, enRawDataType>("Label", enRawDataType.String),
                    new Tuple<string, enRawDataType>("SegmentType", enRawDataType.String),
                    new Tuple<string, enRawDataType>("PreInterval", enRawDataType.Long),
                    new Tuple<string, enRawDataType>("PostInterval", enRawDataType.Long),
                    new Tuple<string, enRawDataType>("SourceFrameID", enRawDataType.Int),
                    new Tuple<string, enRawDataType>("SourceChannelIDs", enRawDataType.String)
               };
            return dataTypeList;
        }

        /// <summary>
        /// Packs a segment description row. The source frame and channels are stored only as IDs,
        /// so ToObject has to resolve them against dictionaries that are already loaded.
        /// </summary>
        public static byte[] ToArray(this InfoSegment info)
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter bw = new BinaryWriter(stream);
            bw.Write(info.ID);
            bw.Write(info.GroupID);
            bw.Write(System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(info.Label.Trim()).ToInt64());
            bw.Write(System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(info.SegmentType.ToString().Trim()).ToInt64());
            bw.Write(info.PreInterval);
            bw.Write(info.PostInterval);
            // -1 marks a segment with no SourceFrame, and ToObject treats that value as absent; a
            // frame whose own ID is -1 therefore reads back as no frame.
            bw.Write(info.SourceFrame?.ID ?? -1);
            if (info.SourceChannels.Count > 0)
            {
                // IDs are sorted ascending before joining, so the stored text does not depend on
                // dictionary order: keys {9, 2, 5} give "2 5 9".
                string ids = String.Join(" ", info.SourceChannels.Keys.OrderBy(x => x).Select(x => x.ToString()));
                bw.Write(System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(ids.Trim()).ToInt64());
            }
            else
            {
                // An empty channel set stores an empty string, which ToObject's whitespace split
                // turns into zero IDs.
                bw.Write(System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(String.Empty).ToInt64());
            }

            return stream.ToArray();
        }

        /// <summary>
        /// Resolves references instead of creating placeholders, so sourceFrames and sourceChannels
        /// must be loaded before segments are decoded. IDs missing from them are skipped silently:
        /// SourceFrame keeps its earlier value and that channel is left out.
        /// </summary>
        public static void ToObject(this InfoSegment info, byte[] buffer, Dictionary<int, InfoFrame> sourceFrames, Dictionary<int, InfoChannel> sourceChannels, int version)
        {
            BinaryReader br = new BinaryReader(new MemoryStream(buffer));
            info.ID = br.ReadInt32();
            info.GroupID = br.ReadInt32();
            info.Label = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(new IntPtr(br.ReadInt64()));
            info.SegmentType = (enSegmentType)Enum.Parse(typeof(enSegmentType), System.Runtime.InteropServices.Marshal.PtrToStringAnsi(new IntPtr(br.ReadInt64())));
            info.PreInterval = br.ReadInt64();
            info.PostInterval = br.ReadInt64();
            // -1 is the writer's value for no frame, so the dictionary is not consulted for it.
            int frameID = br.ReadInt32();
            if (frameID != -1)
            {
                if (sourceFrames.ContainsKey(frameID))
                {
                    info.SourceFrame = sourceFrames[frameID];
                }
            }

            // The whitespace split with RemoveEmptyEntries turns an empty string into no IDs;
            // int.Parse throws FormatException for any entry that is not an integer.
            string[] IDs = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(new IntPtr(br.ReadInt64())).Split(new char[0], StringSplitOptions.RemoveEmptyEntries);
            foreach (string id in IDs)
            {
                int channelID = int.Parse(id);
                if (sourceChannels.ContainsKey(channelID))
                {
                    info.SourceChannels.Add(channelID, sourceChannels[channelID]);
                }
            }


        }

        /// <summary>
        /// Same steps as the channel overload, with the segment identifier and InfoSegmentDataType
        /// columns. The rows refer to frames and channels only by ID, so reading them back needs
        /// the frame and channel rows decoded first.
        /// </summary>
        public static void WriteMetaDataset(this Hdf5Group group, Dictionary<int, InfoSegment> entities)
        {
            Identifier identifier = new Identifier
            {
                Instance = BaseH5IO.TypeSegmentEntityMeta,
                InstanceID = Guid.NewGuid(),
                Type = BaseH5IO.TypeSegmentEntityMeta,
                TypeID = BaseH5IO.TypeIDSegmentEntityMeta
            };

            int version = 1;

            Hdf5Dataset ds = group.Datasets.Add(identifier.Instance);
            ds.Initialize(InfoSegmentDataType(), (ulong)entities.Count);
            identifier.Write(ds);
            ds.Attributes.Add<int>("Version", version);

            foreach (int uniqueKey in entities.Keys)
            {
                ds.WriteToBuffer(entities[uniqueKey].ToArray(), 1ul);
                version = entities[uniqueKey].Version;
            }
            ds.Close();
        }



        #endregion

    }
}
