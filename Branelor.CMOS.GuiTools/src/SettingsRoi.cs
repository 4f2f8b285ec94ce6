/*
 * Holds the settings for one region of interest: its numeric id, enable and visibility flags,
 * sensor region, outline colour, cross-hair flag, and drawing and size limits. The six main
 * setters raise EvtSettings while Notify is true, and SettingsRois subscribes to that event to
 * forward per-ROI changes. The drawing and limit values are plain auto-properties that raise
 * nothing. Write and Read store a small XML element. ToArray returns an empty array, ToObject does
 * nothing, and GetH5DataType and Copy(SettingsBase) throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml;
using Branelor.CMOS.Base;
using Branelor.CMOS.Tools;
using Branelor.DataStream;
using Branelor.Hdf5.FileIO;

namespace Branelor.CMOS.GuiTools
    {
    /// <summary>
    /// Holds the ROI settings
    /// </summary>
    public class SettingsRoi : SettingsBase
        {
        /// <summary>
        /// Carries the ROI instance itself. SettingsRois reuses this type for its added, changed
        /// and removed events.
        /// </summary>
        public class ResetEventArgs : EventArgs
            {
            public SettingsRoi Settings { get; private set; }
            public ResetEventArgs(SettingsRoi settings)
                {
                Settings = settings;
                }
            }

        public static string Type = "SettingsRoi";
        public static Guid TypeID = new Guid("B7868999-1799-4F9A-8940-9A9CFD00C332");


        /// <summary>
        /// Raised by the RoiID, Enable, SensorRegion, Color, Visible and ShowCrossHairLines setters
        /// when Notify is true. Changing a member of SensorRegion, such as Top, acts on the Roi
        /// object and bypasses these setters, so it raises nothing.
        /// </summary>
        public event Action<ResetEventArgs> EvtSettings;

        /// <summary>
        /// The constructor assigns these six values again through the properties, replacing the
        /// initialisers.
        /// </summary>
        private int id = -1;
        private bool enable = true;
        private Roi sensorRegion = new Roi();
        private Color color = Color.Black;
        private bool visible = true;
        private bool showCrossHairLines = true;

        /// <summary>
        /// Gets/Sets if the Roi ID
        /// </summary>
        public int RoiID
            {
            get
                {
                return id;
                }
            set
                {
                id = value;
                if(Notify && EvtSettings != null)
                    {
                    EvtSettings(new ResetEventArgs(this));
                    }
                }
            }
        /// <summary>
        /// Gets/Sets if the Roi is enabled/disabled
        /// </summary>
        public bool Enable
            {
            get
                {
                return enable;
                }
            set
                {
                enable = value;
                if(Notify && EvtSettings != null)
                    {
                    EvtSettings(new ResetEventArgs(this));
                    }
                }
            }

        /// <summary>
        /// Gets/Sets the sensor region of the Roi
        /// </summary>
        public Roi SensorRegion
            {
            get
                {
                return sensorRegion;
                }
            set
                {
                sensorRegion = value;
                if(Notify && EvtSettings != null)
                    {
                    EvtSettings(new ResetEventArgs(this));
                    }
                }
            }

        /// <summary>
        /// Gets/Sets if the color of the Roi
        /// </summary>
        public Color Color
            {
            get
                {
                return color;
                }
            set
                {
                color = value;
                if(Notify && EvtSettings != null)
                    {
                    EvtSettings(new ResetEventArgs(this));
                    }
                }
            }

        public bool Visible
            {
            get
                {
                return visible;
                }
            set
                {
                visible = value;
                if(Notify && EvtSettings != null)
                    {
                    EvtSettings(new ResetEventArgs(this));
                    }
                }
            }

        public bool ShowCrossHairLines
            {
            get
                {
                return showCrossHairLines;
                }
            set
                {
                showCrossHairLines = value;
                if(Notify && EvtSettings != null)
                    {
                    EvtSettings(new ResetEventArgs(this));
                    }
                }
            }

        /// <summary>
        /// This property and those below are plain auto-properties, so changing them never raises
        /// EvtSettings.
        /// </summary>
        public int PenWidth { get; set; }

        public DashStyle DashStyle { get; set; }

        public Color RectFillColor { get; set; }

        public int RectFillColorAlpha { get; set; }

        public int MaxSensorsPerRoi { get; set; }
        public int MaxColumnsPerRoi { get; set; }

        /// <summary>
        /// default constructor
        /// </summary>
        public SettingsRoi()
            {
            // The instance part of the identifier is the type name. Read later replaces the whole
            // identifier with one whose instance is the ROI id.
            ID = new Identifier(Type, TypeID, Type, Guid.NewGuid());
            Version = 1;
            // Notify is off while the defaults are assigned so the setters stay silent, and it is
            // switched on at the end.
            Notify = false;
            RoiID = -1;
            Enable = true;
            Visible = true;
            ShowCrossHairLines = true;
            MaxSensorsPerRoi = 200;
            MaxColumnsPerRoi = 65;

            SensorRegion = new Roi(10, 10, 4, 4);


            Color = Color.Black;
            RectFillColor = Color.Transparent;
            RectFillColorAlpha = 0;
            PenWidth = 2;
            DashStyle = DashStyle.Solid;
            Notify = true;
            }

        /// <summary>
        /// Copy settings from source
        /// </summary>
        /// <param name="source"></param>
        public void Copy(SettingsRoi source)
            {
            // Copies with Notify off so no EvtSettings fires per field, then restores Notify and
            // calls NotifyReset once. The region is copied member by member into this instance's
            // own Roi object, so the two settings do not share a region afterwards. A null source
            // throws NullReferenceException.
            Notify = false;

            RoiID = source.RoiID;
            Enable = source.Enable;
            SensorRegion.Top = source.SensorRegion.Top;
            SensorRegion.Left = source.SensorRegion.Left;
            SensorRegion.Width = source.SensorRegion.Width;  
            SensorRegion.Height = source.SensorRegion.Height;
            Color = source.Color;
            Visible = source.Visible;
            ShowCrossHairLines = source.ShowCrossHairLines;

            PenWidth = source.PenWidth;
            DashStyle = source.DashStyle;
            RectFillColor = source.RectFillColor;
            RectFillColorAlpha = source.RectFillColorAlpha;

            Notify = true;
            NotifyReset();
            }


        /// <summary>
        /// Write the XML
        /// </summary>
        /// <param name="writer"></param>
        public void Write(XmlWriter writer)
            {
            // Writes the id, enable flag, region, colour, visibility, cross-hair flag and pen
            // width. The colour is stored as the signed integer from ToArgb; opaque black, for
            // example, becomes -16777216. DashStyle, the fill colour and alpha, and the two limits
            // are not written, so after Read they keep the constructor defaults.
            writer.WriteStartElement(ID.Type);
            writer.WriteAttributeString("Version", Version.ToString());

            writer.WriteElementString("ID", RoiID.ToString());
            writer.WriteElementString("Enable", Enable.ToString());
            writer.WriteElementString("Top", SensorRegion.Top.ToString());
            writer.WriteElementString("Left", SensorRegion.Left.ToString());
            writer.WriteElementString("Width", SensorRegion.Width.ToString());
            writer.WriteElementString("Height", SensorRegion.Height.ToString());
            writer.WriteElementString("Color", Color.ToArgb().ToString());
            writer.WriteElementString("Visible", Visible.ToString());
            writer.WriteElementString("ShowCrossHairLines", ShowCrossHairLines.ToString());
            writer.WriteElementString("PenWidth", PenWidth.ToString());

            writer.WriteEndElement();
            }

        /// <summary>
        /// Read settings from XML
        /// </summary>
        /// <param name="reader"></param>
        public void Read(XmlReader reader)
            {
            // Expects the reader just before this element. When SettingsRois.Read calls this, the
            // reader sits on the Rois element or on the previous ROI's end element. The first
            // Read, together with IsStartElement's move to content, skips whitespace and lands on
            // this ROI's start element. Notify is off while parsing so no EvtSettings fires per
            // field.
            Notify = false;

            reader.Read();

            // Check if the XmlReader is placed in a Element
            reader.IsStartElement();

            // Check if the type name is the same as in this class
            if(ID.Type == reader.Name)
                {
                // Read version number
                string attrVersion = reader.GetAttribute("Version");
                if(attrVersion != null)
                    {
                    int.Parse(attrVersion);
                    }
                }
            else
                {
                // Notify is restored before a wrong element name ends the read with
                // FieldAccessException.
                Notify = true;
                throw new FieldAccessException("Cannot read " + ID.Type);
                }

            // Read data
            while(reader.Read())
                {
                // Stops on this ROI's end element and leaves the reader there, so the caller's
                // next Read continues with the following sibling.
                if(reader.NodeType == XmlNodeType.EndElement && reader.Name == ID.Type)
                    {
                    break;
                    }

                if(reader.NodeType == XmlNodeType.Element && reader.IsEmptyElement == false)
                    {
                    if("ID" == reader.Name)
                        {
                        RoiID = int.Parse(reader.ReadString());
                        }
                    else if("Enable" == reader.Name)
                        {
                        Enable = bool.Parse(reader.ReadString());
                        }
                    else if("Top" == reader.Name)
                        {
                        // Region values are written into the existing Roi object and bypass the
                        // SensorRegion setter.
                        SensorRegion.Top= int.Parse(reader.ReadString());
                        }
                    else if("Left" == reader.Name)
                        {
                        SensorRegion.Left = int.Parse(reader.ReadString());
                        }
                   else if("Width" == reader.Name)
                        {
                        SensorRegion.Width = int.Parse(reader.ReadString());
                        
                        }
                    else if("Height" == reader.Name)
                        {
                        SensorRegion.Height = int.Parse(reader.ReadString());
                        }
                    else if("Color" == reader.Name)
                        {
                        // Color here reaches System.Drawing.Color's static FromArgb, because a
                        // property named Color whose type is Color can still use the type's static
                        // members. This reverses the ToArgb value that Write stored.
                        Color = Color.FromArgb(int.Parse(reader.ReadString()));
                        }
                    else if("Visible" == reader.Name)
                        {
                        Visible = bool.Parse(reader.ReadString());
                        }
                    else if("ShowCrossHairLines" == reader.Name)
                        {
                        ShowCrossHairLines = bool.Parse(reader.ReadString());
                        }
                    else if("PenWidth" == reader.Name)
                        {
                        PenWidth = int.Parse(reader.ReadString());
                        }
                    }
                }
            // Rebuilds the identifier so its instance is the ROI id as text (RoiID 3 gives
            // instance 3), with a new InstanceID on every read.
            ID = new Identifier() { Instance = RoiID.ToString(), InstanceID = Guid.NewGuid(), Type = SettingsRoi.Type, TypeID = SettingsRoi.TypeID };
            Notify = true;
            NotifyReset();
            }

        public override byte[] ToArray()
            {
            return new byte[0];
            }

        public override void ToObject(byte[] buffer, int version)
            {
            }

        public override List<Tuple<string, enRawDataType>> GetH5DataType()
            {
            throw new NotSupportedException();
            }

        /// <summary>
        /// A Copy call through a SettingsBase-typed reference binds to this throwing override, not
        /// to Copy(SettingsRoi).
        /// </summary>
        public override void Copy(SettingsBase copyFrom)
            {
            throw new NotSupportedException();
            }
        }
    }
