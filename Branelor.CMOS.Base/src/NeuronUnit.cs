/*
 * Holds one unit's quality scores, peaks, ROI, unmixing weights, STA averages and tags, and
 * converts it to and from two formats. Write emits an XML element whose children Read dispatches
 * by name, so child order does not matter when reading. For STA and the source signal only counts,
 * lengths and ticks are written, not sample values. ToArray packs the scalar fields into a fixed
 * little-endian record whose field order and types are listed by GetH5DataType or
 * GetH5DataTypeWithTags, and ToObject reads that record back in the same order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Threading.Tasks;
using System.Runtime.InteropServices;
using System.Globalization;

using Branelor.DataStream;
using Branelor.Tools;


namespace Branelor.CMOS.Base
{
    /// <summary>
    /// Each instance gets a new Guid when constructed. Read replaces it with the stored one, so an
    /// XML round trip keeps the identity.
    /// </summary>
    [Serializable()]
    public class NeuronUnit
    {
        #region ENUMERATIONS

        /// <summary>
        /// The numbers are fixed, but the XML holds the names: Write uses State.ToString and Read
        /// uses Enum.Parse.
        /// </summary>
        public enum enState : int { Unchecked = 0, Mixture = 1, Single = 2, Deleted = 3 };

        #endregion

        #region PROPERTIES

        public double SDScore { get; set; }

        public double AmplitudeSD { get; set; }
        public double RSTD { get; set; }
        
        public double Separability { get; set; }

        public double IsoINN { get; set; }
        public double IsoIBg { get; set; }

        /// <summary>
        /// Builds a new list on every call from the peaks left by GetWithoutCutout, keeping only
        /// those with IncludePeak set. It returns an empty list when none qualify.
        /// </summary>
        public List<long> Time
        {
            get
            {
                return Peaks.GetWithoutCutout().Where(x => x.IncludePeak).Select(x => x.TimeStamp).ToList();
            }
        }

        public List<double> Amplitude
        {
            get
            {
                List<double>    retVal      = Peaks.GetWithoutCutout().Where(x => x.IncludePeak).Select(x => x.Amplitude).ToList();

                // Unlike Time, an empty result comes back as null, so callers must check for null
                // before using it.
                return ((retVal.Count == 0) ? (null) : (retVal));
            }
        }

        public IPeakCutoutSource Peaks { get; set; }
        public double NoiseStd { get; set; }
        public int RoiIndex { get; set; }
        public SpatialRoi Roi { get; set; }
        public ISourceSignalSource SourceSignal { get; set; }
        /// <summary>
        /// Keyed by channel index. Write uses the length of the first vector as the Embedding
        /// attribute.
        /// </summary>
        public Dictionary<int, double[]> Unmixing { get; set; }
        public int IcaIterations { get; set; }
        public bool IcaConverged { get; set; }
        public IStaSignalSource STA { get; set; }
        public int SensorID { get; set; }
        public int Row { get; set; }
        public int Column { get; set; }
        public double SNR { get; set; }
        public double Skewness { get; set; }
        public double Kurtosis { get; set; }
        public enState State { get; set; }
        public List<string> Tags { get; set; }
        public System.Guid ID { get; private set; }
        
        #endregion

        #region MEMBERS

        #endregion

        #region CONSTRUCTION

        /// <summary>
        /// Serves as the element name for both Write and Read, so renaming it breaks reading files
        /// that were already written.
        /// </summary>
        private string name = "NeuronUnit";

        /// <summary>
        /// Every source and collection is created here, so the members Write uses are non-null
        /// except Roi, which Write calls unconditionally.
        /// </summary>
        public NeuronUnit() 
        {
            STA = new MemoryStaSource();
            Tags = new List<string>();
            Unmixing = new Dictionary<int, double[]>();
            Peaks = new MemoryPeakSource();
            SourceSignal = new MemorySignalSource();
            GenerateID();
        }

        /// <summary>
        /// this() runs first, then Unmixing is replaced by the caller's dictionary by reference. A
        /// later Read calls Unmixing.Clear, which empties the caller's dictionary too.
        /// </summary>
        public NeuronUnit(int roiIndex, SpatialRoi roi, Dictionary<int, double[]> unmixing)
            : this()
        {
            RoiIndex = roiIndex;
            Roi = roi;
            Unmixing = unmixing;
        }
        
        #endregion

        #region METHODS

        private void GenerateID()
        {
            ID = System.Guid.NewGuid();
        }

        /// <summary>
        /// Expects one reader.Read to reach the NeuronUnit start element, and throws
        /// FieldAccessException otherwise. It then consumes children until the matching end tag.
        /// </summary>
        public void Read(XmlReader reader)
        {
            reader.Read();

            // The return value is ignored. The call moves the reader past whitespace onto content
            // so the name check sees the element.
            reader.IsStartElement();
            if (name != reader.Name)
                throw new FieldAccessException("Cannot read NeuronUnit from settings file.");

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name == name)
                    break;

                // Self-closing elements are skipped. XmlWriter writes an element with attributes
                // but no children in that form, for example Peaks with Count 0, so empty Peaks,
                // STA, Tags or Unmixing keep their current values and ticks. Names without a
                // branch, such as UnitID, are ignored.
                if (reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement)
                {
                    if ("ID" == reader.Name)
                        ID = Guid.Parse(reader.ReadString());
                    else if ("SDScore" == reader.Name)
                        SDScore = double.Parse(reader.ReadString(), CultureInfo.InvariantCulture);
                    else if ("AmplitudeSD" == reader.Name)
                        AmplitudeSD = double.Parse(reader.ReadString(), CultureInfo.InvariantCulture);
                    else if ("RSTD" == reader.Name)
                        RSTD = double.Parse(reader.ReadString(), CultureInfo.InvariantCulture);
                    else if ("Separability" == reader.Name)
                        Separability = double.Parse(reader.ReadString(), CultureInfo.InvariantCulture);
                    else if ("IsoINN" == reader.Name)
                        IsoINN = double.Parse(reader.ReadString(), CultureInfo.InvariantCulture);
                    else if ("IsoIBg" == reader.Name)
                        IsoIBg = double.Parse(reader.ReadString(), CultureInfo.InvariantCulture);
                    else if ("Peaks" == reader.Name)
                    {
                        // Count decides how many Peak elements are searched for. Each inner loop
                        // advances the reader to the next Peak and stops there.
                        int count = int.Parse(reader.GetAttribute("Count"));
                        var tick = long.Parse(reader.GetAttribute("Tick"));
                        Peaks = new MemoryPeakSource();
                        var peaks = new List<SourcePeak>();
                        for (int i = 0; i < count; i++)
                        {
                            while (reader.Read())
                            {
                                if (reader.NodeType == XmlNodeType.Element && reader.Name == "Peak")
                                {
                                    var time = long.Parse(reader.GetAttribute("Time"));
                                    var amp = double.Parse(reader.GetAttribute("Amplitude"), CultureInfo.InvariantCulture);

                                    // A peak without an Include attribute counts as included.
                                    var include = true;
                                    if (reader.GetAttribute("Include") != null)
                                        include = bool.Parse(reader.GetAttribute("Include"));

                                    // The peaks collected here replace the previous Peaks source
                                    // as a whole, together with the stored Tick.
                                    peaks.Add(new SourcePeak(time, amp, include));
                                    break;
                                }
                            }
                        }
                        Peaks.Set(peaks, tick, false);
                    }
                    else if ("NoiseStd" == reader.Name)
                        NoiseStd = double.Parse(reader.ReadString(), CultureInfo.InvariantCulture);
                    else if ("RoiID" == reader.Name)
                        RoiIndex = int.Parse(reader.ReadString());
                    else if ("SpatialRoi" == reader.Name)
                    {
                        // The element name chooses the ROI type, and Roi.Read continues reading
                        // from the current position.
                        Roi = new SpatialRoi();
                        Roi.Read(reader);
                    }
                    else if ("MergedSpatialRoi" == reader.Name)
                    {
                        Roi = new MergedSpatialRoi();
                        Roi.Read(reader);
                    }
                    else if ("STA" == reader.Name)
                    {
                        int count = int.Parse(reader.GetAttribute("Count"));
                        var tick = long.Parse(reader.GetAttribute("Tick"));
                        var preInterval = long.Parse(reader.GetAttribute("PreInterval"));
                        var postInterval = long.Parse(reader.GetAttribute("PostInterval"));
                        STA = new MemoryStaSource();
                        var sta = new Dictionary<int, double[]>();
                        for (int i = 0; i < count; i++)
                        {
                            // Only the key and length of each average are stored, so the arrays
                            // come back filled with zeros. For example, Index 3 with Count 40
                            // gives sta[3] = new double[40]. A repeated Index makes Dictionary.Add
                            // throw.
                            var index = -1;
                            var length = -1;
                            while (reader.Read())
                            {
                                if (reader.NodeType == XmlNodeType.Element && reader.Name == "Average")
                                {
                                    index = int.Parse(reader.GetAttribute("Index"));
                                    length = int.Parse(reader.GetAttribute("Count"));
                                    sta.Add(index, new double[length]);
                                    break;
                                }
                            }
                        }
                        STA.Set(sta, preInterval, postInterval, tick);
                    }
                    else if ("SourceSignalTick" == reader.Name)
                    {
                        var tick = long.Parse(reader.ReadString());
                        // Only the tick survives the round trip. The signal values start out
                        // empty.
                        SourceSignal.Set(new double[] {}, tick);
                    }
                    else if ("SensorID" == reader.Name)
                        SensorID = int.Parse(reader.ReadString());
                    else if ("Row" == reader.Name)
                        Row = int.Parse(reader.ReadString());
                    else if ("Column" == reader.Name)
                        Column = int.Parse(reader.ReadString());
                    else if ("SNR" == reader.Name)
                        SNR = double.Parse(reader.ReadString(), CultureInfo.InvariantCulture);
                    else if ("Skewness" == reader.Name)
                        Skewness = double.Parse(reader.ReadString(), CultureInfo.InvariantCulture);
                    else if ("Kurtosis" == reader.Name)
                        Kurtosis = double.Parse(reader.ReadString(), CultureInfo.InvariantCulture);
                    else if ("State" == reader.Name)
                        State = (enState)Enum.Parse(typeof(enState), reader.ReadString());
                    else if ("IcaIterations" == reader.Name)
                        IcaIterations = int.Parse(reader.ReadString());
                    else if ("IcaConverged" == reader.Name)
                        IcaConverged = bool.Parse(reader.ReadString());
                    else if ("Tags" == reader.Name)
                    {
                        // Existing tags are discarded before the Count Tag elements are read.
                        int count = int.Parse(reader.GetAttribute("Count"));
                        Tags.Clear();
                        for (int i = 0; i < count; i++)
                        {
                            while (reader.Read())
                            {
                                if (reader.NodeType == XmlNodeType.Element && reader.Name == "Tag")
                                {
                                    Tags.Add(reader.ReadString());
                                    break;
                                }
                            }
                        }
                    }
                    else if ("Unmixing" == reader.Name)
                    {
                        int count = int.Parse(reader.GetAttribute("Count"));

                        Unmixing.Clear();
                        for (int i = 0; i < count; i++)
                        {
                            // The index stays 0 if no Channel element comes before Coefficients. A
                            // repeated index makes Unmixing.Add throw.
                            int index = 0;
                            double[] unmix = null;
                            while (reader.Read())
                            {
                                if (reader.NodeType == XmlNodeType.Element && reader.Name == "Channel")
                                {
                                    index = int.Parse(reader.GetAttribute("Index"));
                                }
                                else if (reader.NodeType == XmlNodeType.Element && reader.Name == "Coefficients")
                                {
                                    // Parses comma-separated invariant-culture numbers, for
                                    // example "0.5,-1.25" into [0.5, -1.25].
                                    unmix = reader.ReadString().Split(',').Select(x => double.Parse(x, CultureInfo.InvariantCulture)).ToArray();
                                    break;
                                }
                            }
                            Unmixing.Add(index, unmix);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The method is async only because STA values are fetched with GetAsync, so callers must
        /// await it before closing the writer. The index argument is written as UnitID, which Read
        /// does not restore.
        /// </summary>
        public async Task Write(XmlWriter writer, int index)
        {
            writer.WriteStartElement(name);
            writer.WriteElementString("ID", ID.ToString());
            writer.WriteElementString("UnitID", index.ToString());
            writer.WriteElementString("SDScore", SDScore.ToString(CultureInfo.InvariantCulture));
            writer.WriteElementString("AmplitudeSD", AmplitudeSD.ToString(CultureInfo.InvariantCulture));
            writer.WriteElementString("RSTD", RSTD.ToString(CultureInfo.InvariantCulture));
            writer.WriteElementString("Separability", Separability.ToString(CultureInfo.InvariantCulture));
            writer.WriteElementString("IsoINN", IsoINN.ToString(CultureInfo.InvariantCulture));
            writer.WriteElementString("IsoIBg", IsoIBg.ToString(CultureInfo.InvariantCulture));
            writer.WriteStartElement("Peaks");
            // Read searches for exactly this many Peak children, while the loop below writes one
            // child per entry of GetWithoutCutout.
            writer.WriteAttributeString("Count", Peaks.Count.ToString());
            writer.WriteAttributeString("Tick", Peaks.Tick.ToString());
            var withoutCutout = Peaks.GetWithoutCutout();
            for (int i = 0; i < withoutCutout.Count; i++)
            {
                writer.WriteStartElement("Peak");
                writer.WriteAttributeString("Time", withoutCutout[i].TimeStamp.ToString());
                writer.WriteAttributeString("Amplitude", withoutCutout[i].Amplitude.ToString(CultureInfo.InvariantCulture));
                // Boolean.ToString gives "True" or "False", which bool.Parse in Read accepts.
                writer.WriteAttributeString("Include", withoutCutout[i].IncludePeak.ToString(CultureInfo.InvariantCulture));
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
            writer.WriteElementString("NoiseStd", NoiseStd.ToString(CultureInfo.InvariantCulture));
            writer.WriteElementString("RoiID", RoiIndex.ToString());
            Roi.Write(writer);
            writer.WriteStartElement("STA");
            // For each average only its key and length are written, which is why Read rebuilds
            // zero-filled arrays.
            var sta = await STA.GetAsync();
            writer.WriteAttributeString("Count", sta.Count.ToString());
            writer.WriteAttributeString("Tick", STA.Tick.ToString());
            writer.WriteAttributeString("PreInterval", STA.PreInterval.ToString());
            writer.WriteAttributeString("PostInterval", STA.PostInterval.ToString());
            foreach (var entry in sta)
            {
                writer.WriteStartElement("Average");
                writer.WriteAttributeString("Index", entry.Key.ToString());
                writer.WriteAttributeString("Count", entry.Value.Length.ToString());
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
            writer.WriteElementString("SourceSignalTick", SourceSignal.Tick.ToString());
            writer.WriteElementString("SensorID", SensorID.ToString());
            writer.WriteElementString("Row", Row.ToString());
            writer.WriteElementString("Column", Column.ToString());
            writer.WriteElementString("SNR", SNR.ToString(CultureInfo.InvariantCulture));
            writer.WriteElementString("Skewness", Skewness.ToString(CultureInfo.InvariantCulture));
            writer.WriteElementString("Kurtosis", Kurtosis.ToString(CultureInfo.InvariantCulture));
            writer.WriteElementString("State", State.ToString());
            writer.WriteElementString("IcaIterations", IcaIterations.ToString());
            writer.WriteElementString("IcaConverged", IcaConverged.ToString());
            writer.WriteStartElement("Tags");
            writer.WriteAttributeString("Count", Tags.Count.ToString());
            foreach (var tag in Tags)
            {
                writer.WriteElementString("Tag", tag);
            }
            writer.WriteEndElement();
            writer.WriteStartElement("Unmixing");
            writer.WriteAttributeString("Count", Unmixing.Count.ToString());
            if (Unmixing.Count > 0)
                writer.WriteAttributeString("Embedding", Unmixing.Values.First().Length.ToString());
            else
                writer.WriteAttributeString("Embedding", "0");
            foreach (var entry in Unmixing)
            {
                writer.WriteStartElement("Channel");
                writer.WriteAttributeString("Index", entry.Key.ToString());
                // Invariant culture keeps the decimal point a dot, so the comma separators stay
                // unambiguous.
                var vec = String.Join(",", entry.Value.Select(x => x.ToString(CultureInfo.InvariantCulture)));
                writer.WriteElementString("Coefficients", vec);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
            // Closes the NeuronUnit element that Read uses as its end marker.
            writer.WriteEndElement();
        }

        /// <summary>
        /// The entries match ToArray's byte layout in order and type: 5 ints, 10 doubles and 2
        /// ints, which is 20 + 80 + 8 = 108 bytes. IcaConverged is stored as an int.
        /// </summary>
        public static List<Tuple<string, enRawDataType>> GetH5DataType()
        {
            return new List<Tuple<string, enRawDataType>>
                        {
                            new Tuple<string, enRawDataType>("UnitID", enRawDataType.Int),
                            new Tuple<string, enRawDataType>("SensorID", enRawDataType.Int),
                            new Tuple<string, enRawDataType>("Row", enRawDataType.Int),
                            new Tuple<string, enRawDataType>("Column", enRawDataType.Int),
                            new Tuple<string, enRawDataType>("RoiID", enRawDataType.Int),
                            new Tuple<string, enRawDataType>("SDScore", enRawDataType.Double),
                            new Tuple<string, enRawDataType>("AmplitudeSD", enRawDataType.Double),
                            new Tuple<string, enRawDataType>("RSTD", enRawDataType.Double),
                            new Tuple<string, enRawDataType>("Separability", enRawDataType.Double),
                            new Tuple<string, enRawDataType>("IsoINN", enRawDataType.Double),
                            new Tuple<string, enRawDataType>("IsoIBg", enRawDataType.Double),
                            new Tuple<string, enRawDataType>("NoiseStd", enRawDataType.Double),
                            new Tuple<string, enRawDataType>("SNR", enRawDataType.Double),
                            new Tuple<string, enRawDataType>("Skewness", enRawDataType.Double),
                            new Tuple<string, enRawDataType>("Kurtosis", enRawDataType.Double),
                            new Tuple<string, enRawDataType>("IcaConverged", enRawDataType.Int),
                            new Tuple<string, enRawDataType>("IcaIterations", enRawDataType.Int)
                        };
        }

        /// <summary>
        /// Same layout as GetH5DataType plus a trailing Tags entry, which matches the 8-byte value
        /// ToArray appends when includeTags is set, giving 116 bytes.
        /// </summary>
        public static List<Tuple<string, enRawDataType>> GetH5DataTypeWithTags()
        {
            return new List<Tuple<string, enRawDataType>>
                        {
                            new Tuple<string, enRawDataType>("UnitID", enRawDataType.Int),
                            new Tuple<string, enRawDataType>("SensorID", enRawDataType.Int),
                            new Tuple<string, enRawDataType>("Row", enRawDataType.Int),
                            new Tuple<string, enRawDataType>("Column", enRawDataType.Int),
                            new Tuple<string, enRawDataType>("RoiID", enRawDataType.Int),
                            new Tuple<string, enRawDataType>("SDScore", enRawDataType.Double),
                            new Tuple<string, enRawDataType>("AmplitudeSD", enRawDataType.Double),
                            new Tuple<string, enRawDataType>("RSTD", enRawDataType.Double),
                            new Tuple<string, enRawDataType>("Separability", enRawDataType.Double),
                            new Tuple<string, enRawDataType>("IsoINN", enRawDataType.Double),
                            new Tuple<string, enRawDataType>("IsoIBg", enRawDataType.Double),
                            new Tuple<string, enRawDataType>("NoiseStd", enRawDataType.Double),
                            new Tuple<string, enRawDataType>("SNR", enRawDataType.Double),
                            new Tuple<string, enRawDataType>("Skewness", enRawDataType.Double),
                            new Tuple<string, enRawDataType>("Kurtosis", enRawDataType.Double),
                            new Tuple<string, enRawDataType>("IcaConverged", enRawDataType.Int),
                            new Tuple<string, enRawDataType>("IcaIterations", enRawDataType.Int),
                            new Tuple<string, enRawDataType>("Tags", enRawDataType.String)
                        };
        }

        /// <summary>
        /// BinaryWriter writes little-endian values, 4 bytes per int and 8 per double, with no
        /// padding. The order must stay in step with ToObject and the GetH5DataType lists.
        /// </summary>
        public byte[] ToArray(int index, bool includeTags)
        {
            using (var stream = new MemoryStream())
            using (var bw = new BinaryWriter(stream))
            {
                bw.Write(index);
                bw.Write(SensorID);
                bw.Write(Row);
                bw.Write(Column);
                bw.Write(RoiIndex);
                bw.Write(SDScore);
                bw.Write(AmplitudeSD);
                bw.Write(RSTD);
                bw.Write(Separability);
                bw.Write(IsoINN);
                bw.Write(IsoIBg);
                bw.Write(NoiseStd);
                bw.Write(SNR);
                bw.Write(Skewness);
                bw.Write(Kurtosis);
                // The bool is stored as an int, 1 or 0, to match the Int column type.
                bw.Write(Convert.ToInt32(IcaConverged));
                bw.Write(IcaIterations);

                if (includeTags)
                {
                    // Tags are sorted with the default string comparer and joined with commas,
                    // then trimmed. For example, {"b","a"} becomes "a,b".
                    var joinedTags = String.Join(",", Tags.OrderBy(x => x));
                    // StringToHGlobalAnsi copies the string into unmanaged memory. Only that
                    // address is written, as an Int64, so the record holds no characters.
                    bw.Write(Marshal.StringToHGlobalAnsi(joinedTags.Trim()).ToInt64());
                }
                bw.Flush();
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Fills this instance from a record laid out as ToArray writes it, and returns the stored
        /// index instead of keeping it. Any version other than 1 throws ArgumentException, and a
        /// buffer that is too short makes BinaryReader throw EndOfStreamException.
        /// </summary>
        public int ToObject(byte[] buffer, int version, bool includeTags)
        {
            if (version != 1)
            {
                throw new ArgumentException("only version 1 is supported");
            }
            int index = -1;
            using (var stream = new MemoryStream(buffer))
            using (var br = new BinaryReader(stream))
            {
                index = br.ReadInt32();
                SensorID = br.ReadInt32();
                Row = br.ReadInt32();
                Column = br.ReadInt32();
                RoiIndex = br.ReadInt32();
                SDScore = br.ReadDouble();
                AmplitudeSD = br.ReadDouble();
                RSTD = br.ReadDouble();
                Separability = br.ReadDouble();
                IsoINN = br.ReadDouble();
                IsoIBg = br.ReadDouble();
                NoiseStd = br.ReadDouble();
                SNR = br.ReadDouble();
                Skewness = br.ReadDouble();
                Kurtosis = br.ReadDouble();
                IcaConverged = Convert.ToBoolean(br.ReadInt32());
                IcaIterations = br.ReadInt32();

                if (includeTags)
                {
                    Tags.Clear();
                    // The 64-bit value is treated as the address of an ANSI string in this
                    // process, such as the one ToArray allocates, and the characters are copied
                    // from there.
                    var ptrString = Marshal.PtrToStringAnsi((IntPtr)br.ReadInt64());
                    var carray = ptrString.Split(',');
                    // Empty pieces are dropped, so "a,,b" yields [a, b] and an empty string yields
                    // no tags. A tag that contained a comma comes back split.
                    Tags = new List<string>(carray.Where(t => t.Length > 0));
                }
            }
            return index;
        }

        #endregion
    }
}
