/*
 * Holds the settings for turning sensor activity into a colour map: activity type, sensor grid
 * size, colour map, colour count, inversion, interpolation, and a value range with an
 * automatic-range flag. Most setters call the base class's NotifyReset, but Min, Max, MinMax and
 * AutoMinMax raise EvtMinMax instead, and both happen only while Notify is true. ToArray and
 * ToObject store the values as a packed binary record, and GetH5DataType gives the matching column
 * list. Write and Read store them as an XML element. Equals and GetHashCode compare the nine
 * stored values.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Xml;
using Branelor.CMOS.Base;
using Branelor.CMOS.Tools;
using Branelor.DataStream;
using Branelor.Hdf5.FileIO;

namespace Branelor.CMOS.GuiTools
    {
    /// <summary>
    /// The map settings class
    /// </summary>
    public class SettingsMapCreator : SettingsBase
        {
        /// <summary>
        /// Gives EvtMinMax handlers the settings instance itself, so a handler reads whatever
        /// values the object holds at the moment it reads them.
        /// </summary>
        public class SettingsEventArgs : EventArgs
            {
            public SettingsMapCreator Settings { get; private set; }
            public SettingsEventArgs(SettingsMapCreator settings)
                {
                Settings = settings;
                }
            }

        /// <summary>
        /// Used as the type part of the Identifier built in the constructor, and through ID.Type as
        /// the XML element name that Write emits and Read checks.
        /// </summary>
        public static string Type = "SettingsMapCreator";
        public static Guid TypeID = new Guid("A95DB4A1-D124-4C52-8889-2264FCDB489B");

        /// <summary>
        /// Raised by the Min, Max, MinMax and AutoMinMax setters only while Notify is true. Range
        /// changes are reported here instead of through NotifyReset, so a listener that needs the
        /// range must subscribe to this event.
        /// </summary>
        public event Action<SettingsEventArgs> EvtMinMax;

        private enActivityType activityType;
        private Size sensorSize;
        private enColorMap colorMap;
        private int colorCount;
        private bool invertMap;
        private long min;
        private long max;
        private System.Drawing.Drawing2D.InterpolationMode interpolation;
        private bool autoMinMax;

        /// <summary>
        /// Like the other non-range setters, this stores the value before calling NotifyReset, so
        /// anything reacting to the reset already sees the new value.
        /// </summary>
        public enActivityType ActivityType
            {
            get
                {
                return activityType;
                }
            set
                {
                activityType = value;
                if(Notify)
                    {
                    NotifyReset();
                    }
                }
            }

        public Size SensorSize
            {
            get
                {
                return sensorSize;
                }
            set
                {
                sensorSize = value;
                if(Notify)
                    {
                    NotifyReset();
                    }
                }
            }

        public enColorMap ColorMap
            {
            get
                {
                return colorMap;
                }
            set
                {
                colorMap = value;
                if(Notify)
                    {
                    NotifyReset();
                    }
                }
            }
          
        public int ColorCount
            {
            get
                {
                return colorCount;
                }
            set
                {
                colorCount = value;
                if(Notify)
                    {
                    NotifyReset();
                    }
                }
            }

        public bool InvertMap
            {
            get
                {
                return invertMap;
                }
            set
                {
                invertMap = value;
                if(Notify)
                    {
                    NotifyReset();
                    }
                }
            }

        /// <summary>
        /// Write-only shortcut for a range that is symmetric around zero. Setting 500 gives Min
        /// -500 and Max 500 and raises EvtMinMax once, whereas setting Min and Max separately
        /// raises it twice. Setting -500 gives Min 500 and Max -500.
        /// </summary>
        public long MinMax
            {
            set
                {
                min = -value;
                max = value;
                if(Notify && EvtMinMax != null)
                    {
                    EvtMinMax(new SettingsEventArgs(this));
                    }
                }
            }

        public long Min
            {
            get
                {
                return min;
                }
            set
                {
                min = value;
                if(Notify && EvtMinMax != null)
                    {
                    EvtMinMax(new SettingsEventArgs(this));
                    }
                }
            }

        public long Max
            {
            get
                {
                return max;
                }
            set
                {
                max = value;
                if(Notify && EvtMinMax != null)
                    {
                    EvtMinMax(new SettingsEventArgs(this));
                    }
                }
            }

        public bool AutoMinMax
            {
            get
                {
                return autoMinMax;
                }
            set
                {
                autoMinMax = value;
                if(Notify && EvtMinMax != null)
                    {
                    EvtMinMax(new SettingsEventArgs(this));
                    }
                }
            }

        public System.Drawing.Drawing2D.InterpolationMode Interpolation
        {
            get
            {
            return interpolation;
            }
            set
            {
            interpolation = value;
            if(Notify)
                {
                NotifyReset();
                }
            }
        }
        /// <summary>
        /// Builds a new list of the enColorMap member names on every call, in the enum's
        /// declaration order, so callers may change the list freely.
        /// </summary>
        public List<string> SelectableColorMaps
            {
            get
                {
                return new List<string>(Enum.GetNames(typeof(enColorMap)));
                }
            }

        /// <summary>
        /// Assigns the backing fields directly instead of going through the properties, so
        /// construction raises neither NotifyReset nor EvtMinMax even though Notify is already
        /// true. Write stores Version 2. Read treats Version 1, or no Version attribute, as the
        /// older colour-map naming.
        /// </summary>
        public SettingsMapCreator(string name)
            {
            ID = new Identifier(Type, TypeID, name, Guid.NewGuid());
            Version = 2;
            Notify = true;
            activityType = enActivityType.MaxAmplitude;
            sensorSize = new Size(1, 1);
            colorMap = enColorMap.BlueRed;
            interpolation = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
            colorCount = 256;
            invertMap = false;
            min = -100000;
            max = +100000;
            autoMinMax = false;
            }

        /// <summary>
        /// Does nothing unless copyFrom is a SettingsMapCreator, which also covers null. Values are
        /// assigned through the properties with Notify left as it is. When Notify is true, each
        /// non-range setter calls NotifyReset and EvtMinMax fires three times (Max is assigned
        /// before Min), and then a final NotifyReset follows.
        /// </summary>
        public override void Copy(SettingsBase copyFrom)
            {
            if(copyFrom is SettingsMapCreator)
                {
                SettingsMapCreator sel_tmp = copyFrom as SettingsMapCreator;
                ActivityType = sel_tmp.ActivityType;
                Interpolation = sel_tmp.Interpolation;
                AutoMinMax = sel_tmp.AutoMinMax;
                ColorMap = sel_tmp.ColorMap;
                ColorCount = sel_tmp.ColorCount;
                InvertMap = sel_tmp.InvertMap;
                Max = sel_tmp.Max;
                Min = sel_tmp.Min;
                SensorSize = sel_tmp.SensorSize;
                NotifyReset();
                }
            }
        /// <summary>
        /// Writes the fields in a fixed order that GetH5DataType lists and ToObject reads back.
        /// Each text-valued field is written as the 64-bit value that Marshal.StringToHGlobalAnsi
        /// returns for its text. ColorCount, width and height are 4-byte ints, and Max and Min are
        /// 8-byte longs. The record is therefore 5 × 8 + 2 × 8 + 3 × 4 = 68 bytes.
        /// </summary>
        public override byte[] ToArray()
            {
            MemoryStream memtemp = new MemoryStream();
            BinaryWriter bwtemp = new BinaryWriter(memtemp);
            bwtemp.Write(System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(ActivityType.ToString().Trim()).ToInt64());
            bwtemp.Write(System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(Interpolation.ToString().Trim()).ToInt64());
            bwtemp.Write(System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(AutoMinMax.ToString().Trim()).ToInt64());
            bwtemp.Write(System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(ColorMap.ToString().Trim()).ToInt64());
            bwtemp.Write(ColorCount);
            bwtemp.Write(System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(InvertMap.ToString().Trim()).ToInt64());
            bwtemp.Write(Max);
            bwtemp.Write(Min);
            bwtemp.Write(SensorSize.Width);
            bwtemp.Write(SensorSize.Height);
            return memtemp.ToArray();
            }

        /// <summary>
        /// Reads in exactly the order ToArray writes, so reordering either method breaks the other.
        /// Text-valued fields are recovered with Marshal.PtrToStringAnsi and then parsed, and an
        /// unknown name makes Enum.Parse or bool.Parse throw. Every assignment goes through a
        /// property, so notifications fire per field while Notify is true.
        /// </summary>
        public override void ToObject(byte[] buffer, int version)
            {
            BinaryReader bwtemp = new BinaryReader(new MemoryStream(buffer));

            ActivityType = (enActivityType)Enum.Parse(
                typeof(enActivityType), System.Runtime.InteropServices.Marshal.PtrToStringAnsi(new IntPtr(bwtemp.ReadInt64())));
            Interpolation = (System.Drawing.Drawing2D.InterpolationMode)Enum.Parse(
                typeof(System.Drawing.Drawing2D.InterpolationMode), System.Runtime.InteropServices.Marshal.PtrToStringAnsi(new IntPtr(bwtemp.ReadInt64())));
            AutoMinMax = bool.Parse(System.Runtime.InteropServices.Marshal.PtrToStringAnsi(new IntPtr(bwtemp.ReadInt64())));
            ColorMap = (enColorMap)Enum.Parse(
                typeof(enColorMap), System.Runtime.InteropServices.Marshal.PtrToStringAnsi(new IntPtr(bwtemp.ReadInt64())));

            ColorCount = bwtemp.ReadInt32();
            InvertMap = bool.Parse(System.Runtime.InteropServices.Marshal.PtrToStringAnsi(new IntPtr(bwtemp.ReadInt64())));
            Max = bwtemp.ReadInt64();
            Min = bwtemp.ReadInt64();
            int te_w = bwtemp.ReadInt32();
            int te_h = bwtemp.ReadInt32();
            SensorSize = new Size(te_w, te_h);
            }
        /// <summary>
        /// Lists column names and raw types in ToArray's order. The flag and enum fields are
        /// declared as String because they are converted to and from their text form. SensorSize is
        /// split into SensorWidth and SensorHeight.
        /// </summary>
        public override List<Tuple<string, enRawDataType>> GetH5DataType()
            {
            return new List<Tuple<string, enRawDataType>>()
                {
                new Tuple<string, enRawDataType>("ActivityType", enRawDataType.String),
                new Tuple<string, enRawDataType>("Interpolation", enRawDataType.String),
                new Tuple<string, enRawDataType>("AutoMinMax", enRawDataType.String),
                new Tuple<string, enRawDataType>("ColorMap", enRawDataType.String),
                new Tuple<string, enRawDataType>("ColorCount", enRawDataType.Int),
                new Tuple<string, enRawDataType>("InvertMap", enRawDataType.String),
                new Tuple<string, enRawDataType>("Max", enRawDataType.Long),
                new Tuple<string, enRawDataType>("Min", enRawDataType.Long),
                new Tuple<string, enRawDataType>("SensorWidth", enRawDataType.Int),
                new Tuple<string, enRawDataType>("SensorHeight", enRawDataType.Int)
                };
            }


        /// <summary>
        /// Emits one element named after ID.Type with a Version attribute and one child per value,
        /// using its ToString text. The colour map goes into an element called Type, which is the
        /// name Read matches.
        /// </summary>
        public void Write(XmlWriter writer)
            {
            writer.WriteStartElement(ID.Type);
            writer.WriteAttributeString("Version", Version.ToString());

            writer.WriteElementString("ActivityType", ActivityType.ToString());
            writer.WriteElementString("SensorWidth", SensorSize.Width.ToString());
            writer.WriteElementString("SensorHeight", SensorSize.Height.ToString());
            writer.WriteElementString("Type", ColorMap.ToString());
            writer.WriteElementString("Interpolation", Interpolation.ToString());
            writer.WriteElementString("ColorCount", ColorCount.ToString());
            writer.WriteElementString("InvertMap", InvertMap.ToString());
            writer.WriteElementString("AutoMinMax", AutoMinMax.ToString());
            writer.WriteElementString("Min", Min.ToString());
            writer.WriteElementString("Max", Max.ToString());

            writer.WriteEndElement();
            }

        /// <summary>
        /// Expects the reader to sit just before this object's start element; the first Read and
        /// IsStartElement, which calls MoveToContent, bring it onto that element. Notify stays
        /// false while parsing so no per-field events fire. The finally block turns Notify back on
        /// even when parsing throws, but the closing NotifyReset runs only after a complete read.
        /// </summary>
        public void Read(XmlReader reader)
            {
            Notify = false;
            try
                {
            // Data without a Version attribute is treated as version 1.
            int settingsVersion = 1;
            reader.Read();

            // Check if the XmlReader is placed in a Element
            reader.IsStartElement();

            // Check if the type name is the same as in this class
            if(ID.Type == reader.Name)
                {
                // Read version number
                String attrVersion = reader.GetAttribute("Version");
                if(attrVersion != null)
                    {
                    settingsVersion = int.Parse(attrVersion);
                    }
                }
            else
                {
                // Any other element name stops the read, and the finally block still restores
                // Notify.
                throw new FieldAccessException("Cannot read " + ID.Type);
                }

            // Width and height arrive as separate elements and both start at 0. SensorSize is
            // replaced only when the second of the pair arrives and the first was non-zero. For
            // example, SensorWidth 64 leaves the size alone, and a following SensorHeight 32 sets
            // it to 64 × 32. A 0 in the first element keeps the previous size.
            int w = 0, h = 0;

            // Read data
            while(reader.Read())
                {
                // Stops at this object's own end element, or at end of input.
                if(reader.NodeType == XmlNodeType.EndElement && reader.Name == ID.Type)
                    {
                    break;
                    }

                // Self-closing elements are skipped and leave the current value. Element names not
                // listed below fall through every branch and are ignored.
                if(reader.NodeType == XmlNodeType.Element && reader.IsEmptyElement == false)
                    {
                    if("ActivityType" == reader.Name)
                        {
                        ActivityType = (enActivityType)Enum.Parse(typeof(enActivityType), reader.ReadString());
                        }
                    else if("SensorWidth" == reader.Name)
                        {
                        w = int.Parse(reader.ReadString());
                        if(h != 0)
                            {
                            SensorSize = new Size(w, h);
                            }
                        }
                    else if("SensorHeight" == reader.Name)
                        {
                        h = int.Parse(reader.ReadString());
                        if(w != 0)
                            {
                            SensorSize = new Size(w, h);
                            }
                        }
                    else if("Type" == reader.Name)
                        {
                        string sel_val = reader.ReadString();
                        // In version 1 data the value Red is mapped to WhiteRed before parsing. In
                        // later versions Red is parsed unchanged, and any name enColorMap lacks
                        // makes Enum.Parse throw.
                        if(settingsVersion == 1 && sel_val == "Red")
                            {
                            sel_val = "WhiteRed";
                            }

                        ColorMap = (enColorMap)Enum.Parse(typeof(enColorMap), sel_val);
                        }
                    else if("Interpolation" == reader.Name)
                        {
                        Interpolation = (System.Drawing.Drawing2D.InterpolationMode)Enum.Parse(
                            typeof(System.Drawing.Drawing2D.InterpolationMode), reader.ReadString());
                        }
                    else if("ColorCount" == reader.Name)
                        {
                        ColorCount = int.Parse(reader.ReadString());
                        }
                    else if("InvertMap" == reader.Name)
                        {
                        InvertMap = bool.Parse(reader.ReadString());
                        }
                    else if("AutoMinMax" == reader.Name)
                        {
                        AutoMinMax = bool.Parse(reader.ReadString());
                        }
                    else if("Min" == reader.Name)
                        {
                        Min = long.Parse(reader.ReadString());
                        }
                    else if("Max" == reader.Name)
                        {
                        Max = long.Parse(reader.ReadString());
                        }
                    }
                }

                }
            finally
                {
                Notify = true;
                }
            // One notification for the whole read, reached only when nothing threw.
            NotifyReset();
            }

        /// <summary>
        /// Requires the exact runtime type, so a derived-class instance never equals a
        /// SettingsMapCreator, even when its values match.
        /// </summary>
        public override bool Equals(object obj)
            {
            if(ReferenceEquals(null, obj)) return false;
            if(ReferenceEquals(this, obj)) return true;
            if(obj.GetType() != typeof(SettingsMapCreator)) return false;
            return Equals((SettingsMapCreator)obj);
            }

        /// <summary>
        /// Compares the nine stored values only. ID and Version are not compared, so settings
        /// created with different names but equal values are equal.
        /// </summary>
        private bool Equals(SettingsMapCreator other)
            {
            return ActivityType == other.ActivityType && SensorSize.Equals(other.SensorSize) && ColorMap == other.ColorMap && ColorCount == other.ColorCount && InvertMap == other.InvertMap && Min == other.Min && Max == other.Max && Interpolation == other.Interpolation && AutoMinMax == other.AutoMinMax;
            }

        /// <summary>
        /// Combines the same nine values as Equals, so equal objects hash equally. Each step
        /// multiplies by 397 and XORs in the next value, and unchecked lets overflow wrap instead
        /// of throwing.
        /// </summary>
        public override int GetHashCode()
            {
            unchecked
                {
                var hashCode = (int)ActivityType;
                hashCode = (hashCode * 397) ^ SensorSize.GetHashCode();
                hashCode = (hashCode * 397) ^ (int)ColorMap;
                hashCode = (hashCode * 397) ^ ColorCount;
                hashCode = (hashCode * 397) ^ InvertMap.GetHashCode();
                hashCode = (hashCode * 397) ^ Min.GetHashCode();
                hashCode = (hashCode * 397) ^ Max.GetHashCode();
                hashCode = (hashCode * 397) ^ (int)Interpolation;
                hashCode = (hashCode * 397) ^ AutoMinMax.GetHashCode();
                return hashCode;
                }
            }
        }
    }
