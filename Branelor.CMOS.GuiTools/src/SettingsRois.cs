/*
 * Keeps ROI settings in a dictionary keyed by ROI id, plus a DefaultRoiCursor whose values seed
 * every new ROI. AddRoi picks the lowest free id and subscribes to the new ROI's EvtSettings.
 * OnRoiEvtSettings forwards each per-ROI change as EvtRoiChanged, and RemoveRoi and RemoveRois
 * unsubscribe before removing. SetRois, Copy and Read rebuild the set and announce the new ROIs
 * with a single EvtSetRois or NotifyReset, not EvtRoiAdded. In XML, one SettingsRoi element per
 * ROI is nested inside a Rois element whose Count attribute Read depends on.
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
    /// Holds all Roi settings in a dictionary
    /// </summary>
    public class SettingsRois : SettingsBase
        {
        public class ResetEventArgs : EventArgs
            {
            public SettingsRois Settings { get; private set; }
            public ResetEventArgs(SettingsRois settings)
                {
                Settings = settings;
                }
            }
        /// <summary>
        /// Holds the collection's own dictionary, not a copy, so handlers see the live set.
        /// </summary>
        public class SetRoisEventArgs : EventArgs
            {
            public Dictionary<int, SettingsRoi> Settings { get; private set; }
            public SetRoisEventArgs(Dictionary<int, SettingsRoi> settings)
                {
                Settings = settings;
                }
            }
        /// <summary>
        /// IDs lists the removed ids. Notify carries the caller's flag, which the collection only
        /// passes on and does not act on.
        /// </summary>
        public class RemoveRoisEventArgs : EventArgs
            {
            public bool Notify { get; private set; }
            public List<int> IDs { get; private set; }
            public RemoveRoisEventArgs(List<int> ids, bool notify)
                {
                IDs = ids;
                this.Notify = notify;
                }
            }

        public static string Type = "SettingsRois";
        public static Guid TypeID = new Guid("196D8128-8817-453E-83D5-89A6D727C21D");

        /// <summary>
        /// EvtRoiAdded depends on Notify and on AddRoi's notify argument. EvtRoiRemoved and
        /// EvtRemoveRois are raised whenever they have a subscriber, whatever Notify is.
        /// </summary>
        public event Action<SettingsRoi.ResetEventArgs> EvtRoiAdded;
        public event Action<SettingsRoi.ResetEventArgs> EvtRoiChanged;
        public event Action<SettingsRoi.ResetEventArgs> EvtRoiRemoved;
        public event Action<SetRoisEventArgs> EvtSetRois;
        public event Action<RemoveRoisEventArgs> EvtRemoveRois;

        private Dictionary<int, SettingsRoi> rois;

        /// <summary>
        /// Template for new ROIs; AddRoi copies its flags, limits and drawing values into each one.
        /// It is never put into the dictionary itself.
        /// </summary>
        public SettingsRoi DefaultRoiCursor { get; private set; }

        /// <summary>
        /// Default constructor
        /// </summary>
        public SettingsRois()
            {
            ID = new Identifier(Type, TypeID, Type, Guid.NewGuid());
            Version = 1;
            // Notify is off during construction. DefaultRoiCursor's own Notify is also off while
            // it is configured, and its MaxColumnsPerRoi keeps the 65 set by the SettingsRoi
            // constructor.
            Notify = false;

            rois = new Dictionary<int, SettingsRoi>();
            DefaultRoiCursor = new SettingsRoi();
            DefaultRoiCursor.Notify = false;
            DefaultRoiCursor.RoiID = -1;
            DefaultRoiCursor.Enable = true;
            DefaultRoiCursor.Visible = true;
            DefaultRoiCursor.ShowCrossHairLines = true;
            DefaultRoiCursor.MaxSensorsPerRoi = 200;
            DefaultRoiCursor.SensorRegion = new Roi(10, 10, 4, 4);

            DefaultRoiCursor.Color = Color.Black;
            DefaultRoiCursor.RectFillColor = Color.Transparent;
            DefaultRoiCursor.RectFillColorAlpha = 0;
            DefaultRoiCursor.PenWidth = 2;
            DefaultRoiCursor.DashStyle = DashStyle.Solid;
            DefaultRoiCursor.Notify = true;

            Notify = true;
            }

        /// <summary>
        /// Passes DefaultRoiCursor's Roi object itself, not a copy, so the added ROI and the cursor
        /// share one region. A change to its Top or Left made through either one is seen by both.
        /// </summary>
        public void SetTraceDefaultRoi()
            {
            AddRoi(DefaultRoiCursor.SensorRegion, true);
            }

        /// <summary>
        /// Add Roi section, this will create a unique ROI id
        /// </summary>
        /// <param name="region"></param>
        /// <param name="notify"></param>
        public void AddRoi(Roi region, bool notify = true)
            {
            // Searches ids 1 to 999 for the lowest unused one; with keys 1, 2 and 4 the result is
            // 3. If all 999 are taken, 1000 is used, and if 1000 is also taken, rois.Add throws
            // ArgumentException.
            int roi_id = 1000;
            for(int i = 1; i < 1000; i++)
                {
                bool found_id = false;
                foreach(int id in rois.Keys)
                    {
                    if(i == id)
                        {
                        found_id = true;
                        }
                    }

                if(!found_id)
                    {
                    roi_id = i;
                    break;
                    }
                }

            // The new ROI is configured with Notify off so these assignments raise nothing. Its
            // region is the caller's Roi object, and it is subscribed before Notify is turned back
            // on.
            SettingsRoi roiSettings = new SettingsRoi();
            roiSettings.Notify = false;

            roiSettings.RoiID = roi_id;
            roiSettings.Enable = DefaultRoiCursor.Enable;
            roiSettings.Visible = DefaultRoiCursor.Visible;
            roiSettings.SensorRegion = region;
            roiSettings.MaxSensorsPerRoi = DefaultRoiCursor.MaxSensorsPerRoi;
            roiSettings.MaxColumnsPerRoi = DefaultRoiCursor.MaxColumnsPerRoi;
            roiSettings.ShowCrossHairLines = DefaultRoiCursor.ShowCrossHairLines;

            roiSettings.Color = DefaultRoiCursor.Color;
            roiSettings.RectFillColor = DefaultRoiCursor.RectFillColor;
            roiSettings.RectFillColorAlpha = DefaultRoiCursor.RectFillColorAlpha;
            roiSettings.PenWidth = DefaultRoiCursor.PenWidth;
            roiSettings.DashStyle = DefaultRoiCursor.DashStyle;

            roiSettings.EvtSettings += OnRoiEvtSettings;
            roiSettings.Notify = true;

            rois.Add(roiSettings.RoiID, roiSettings);

            // SetRois passes notify false here so it can announce everything with one EvtSetRois
            // instead of one event per ROI.
            if(Notify && notify && EvtRoiAdded != null)
                {
                EvtRoiAdded(new SettingsRoi.ResetEventArgs(roiSettings));
                }
            }

        /// <summary>
        /// Remove the Roi
        /// </summary>
        /// <param name="id"></param>
        public void RemoveRoi(int id)
            {
            // Unknown ids are ignored. The handler is detached first, so a removed ROI that is
            // still held elsewhere no longer produces EvtRoiChanged.
            if(rois.ContainsKey(id))
                {
                SettingsRoi roi = rois[id];
                rois[id].EvtSettings -= OnRoiEvtSettings;
                rois.Remove(id);

                if(EvtRoiRemoved != null)
                    {
                    EvtRoiRemoved(new SettingsRoi.ResetEventArgs(roi));
                    }
                }
            }

        public void RemoveRois(bool notify = true)
            {
            // Loops over a copied id list, which allows removing from the dictionary inside the
            // loop. When there are no ROIs, no event is raised.
            List<int> ids = GetRoiIDs();
            if (ids.Count > 0)
                {
                foreach (int id in ids)
                    {
                    rois[id].EvtSettings -= OnRoiEvtSettings;
                    rois.Remove(id);
                    }

                if (EvtRemoveRois != null)
                    {
                    EvtRemoveRois(new RemoveRoisEventArgs(ids, notify));
                    }
                }
            }

        /// <summary>
        /// Clears the set, then adds the regions with new ids from 1 upward in list order; three
        /// regions get ids 1, 2 and 3. Clearing raises EvtRemoveRois if any ROI existed. The adds
        /// raise nothing, and one EvtSetRois follows when Notify is true.
        /// </summary>
        public void SetRois(List<Roi> items)
            {
            RemoveRois(true);
            foreach (var item in items)
                {
                AddRoi(item, false);
                }
            if (Notify)
                {
                if (EvtSetRois != null)
                    {
                    EvtSetRois(new SetRoisEventArgs(this.rois));
                    }
                }
            }


        /// <summary>
        /// Returnr a settings for a Roi or null if the id doesnt exists
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public SettingsRoi GetRoi(int id)
            {
            if(rois.ContainsKey(id))
                {
                return rois[id];
                }
            return null;
            }

        /// <summary>
        /// Returns all Roi id's
        /// </summary>
        /// <returns></returns>
        public List<int> GetRoiIDs()
            {
            // Returns a copy of the keys, so callers may add or remove ROIs while iterating it.
            return new List<int>(rois.Keys);
            }

        /// <summary>
        /// Copies the new source to this
        /// </summary>
        /// <param name="source"></param>
        public void Copy(SettingsRois source)
            {
            // remove all rois
            List<int> ids = new List<int>(rois.Keys);

            // Goes through RemoveRoi, so EvtRoiRemoved fires once per existing ROI whatever Notify
            // is. New entries are then built with Notify off and keyed by the source's keys, so
            // ids are kept rather than renumbered. One NotifyReset ends the copy.
            foreach(int id in ids)
                {
                RemoveRoi(id);
                }
            this.rois.Clear();

            this.Notify = false;

            foreach(int id in source.rois.Keys)
                {
                // This local hides the field, which is why the field is written as this.rois.
                // SettingsRoi.Copy gives each new entry its own Roi object, so the source and the
                // copy share no regions.
                SettingsRoi rois = new SettingsRoi();
                rois.Copy(source.rois[id]);
                rois.EvtSettings += OnRoiEvtSettings;
                this.rois.Add(id, rois);
                }

            this.Notify = true;
            NotifyReset();
            }

        /// <summary>
        /// Same output as Write; ReadTemplate likewise just calls Read.
        /// </summary>
        public void WriteTemplate(XmlWriter writer)
            {
            Write(writer);
            }

        public void ReadTemplate(XmlReader reader)
            {
            Read(reader);
            }

        /// <summary>
        /// Save the settings into xml file writter
        /// </summary>
        /// <param name="writer"></param>
        public void Write(XmlWriter writer)
            {
            // Count is written before the children because Read uses it to decide how many
            // SettingsRoi elements to read. ROIs appear in dictionary enumeration order.
            writer.WriteStartElement(ID.Type);
            writer.WriteAttributeString("Version", Version.ToString());

            writer.WriteStartElement("Rois");
            writer.WriteAttributeString("Count", rois.Count.ToString());
            foreach(SettingsRoi rs in rois.Values)
                {
                rs.Write(writer);
                }
            writer.WriteEndElement();
            writer.WriteEndElement();
            }

        /// <summary>
        /// Read the settingas from the xml file
        /// </summary>
        /// <param name="reader"></param>
        public void Read(XmlReader reader)
            {
            // remove all rois
            List<int> ids = new List<int>(rois.Keys);

            // Existing ROIs are removed through RemoveRoi before Notify is turned off, so
            // EvtRoiRemoved fires for each one. Like SettingsRoi.Read, this expects the reader
            // just before its own element.
            foreach(int id in ids)
                {
                RemoveRoi(id);
                }
            this.rois.Clear();
            this.Notify = false;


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
                    int.Parse(attrVersion);
                    }
                }
            else
                {
                // Notify is restored before a wrong element name ends the read.
                this.Notify = true;
                throw new FieldAccessException("Cannot read " + ID.Type);
                }

            // Read data
            while(reader.Read())
                {
                if(reader.NodeType == XmlNodeType.EndElement && reader.Name == ID.Type)
                    {
                    break;
                    }

                if(reader.NodeType == XmlNodeType.Element && reader.IsEmptyElement == false)
                    {
                    if( "Rois" == reader.Name)
                        {
                        // A missing Count attribute makes int.Parse throw ArgumentNullException.
                        // Each SettingsRoi.Read consumes one ROI element and stops on its end
                        // element, so the loop reads Count siblings. If there are fewer, the next
                        // SettingsRoi.Read meets the Rois end element and throws
                        // FieldAccessException.
                        int count = int.Parse(reader.GetAttribute("Count"));
                        for(int i = 0; i < count; ++i)
                            {
                            SettingsRoi rs = new SettingsRoi();
                            rs.Read(reader);
                            rs.EvtSettings += OnRoiEvtSettings;
                            // Keys come from each ROI's ID element, so two ROIs with the same id
                            // make Add throw ArgumentException.
                            rois.Add(rs.RoiID, rs);
                            }
                        }                    
                    }
                }

            this.Notify = true;
            NotifyReset();
            }

        /// <summary>
        /// Forwards a ROI's change only while the collection's Notify is true, so Copy and Read,
        /// which switch Notify off, suppress forwarding during the rebuild. The payload wraps the
        /// same ROI instance.
        /// </summary>
        private void OnRoiEvtSettings(SettingsRoi.ResetEventArgs obj)
            {
            if(Notify)
                {
                if(EvtRoiChanged != null)
                    {
                    EvtRoiChanged(new SettingsRoi.ResetEventArgs(obj.Settings));
                    }
                }
            }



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

        /// <summary>
        /// A Copy call through a SettingsBase-typed reference binds to this throwing override, not
        /// to Copy(SettingsRois).
        /// </summary>
        public override void Copy(SettingsBase copyFrom)
            {
            throw new NotSupportedException();
            }
        }
    }
