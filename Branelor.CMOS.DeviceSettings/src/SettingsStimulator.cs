/*
 * Holds stimulus settings keyed by stimulator ID and converts them to and from XML. The XML is a
 * SettingsStimulator element with a Version attribute, holding a Stimulators element whose Count
 * attribute tells how many SettingsStimulus children follow. Read switches notification off while
 * loading, replaces the whole dictionary, then turns it back on and raises EvtReset with this
 * instance.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Branelor.CMOS.DeviceSettings
{
    public class SettingsStimulator : Branelor.InstrumentBase.Settings
    {
        #region members

        private const string name = "SettingsStimulator";

        #endregion members

        #region events

        public event Action<ResetEventArgs> EvtReset;

        #endregion events

        #region classes

        public class ResetEventArgs : EventArgs
        {
            public SettingsStimulator Settings { get; private set; }

            public ResetEventArgs(SettingsStimulator settings)
            {
                Settings = settings;
            }
        }
        #endregion classes

        #region properties

        /// <summary>
        /// The bath stimulator has fixed ID 4, and the chip stimulators are 1 to 3.
        /// </summary>
        public int BathStimulatorID { get { return 4; } }

        /// <summary>
        /// Returns a new list on each call, so a caller that changes it affects no one else.
        /// </summary>
        public List<int> ChipStimulatorIDs { get { return new List<int>() { 1, 2, 3 }; } }

        /// <summary>
        /// Read fills this with keys taken from each stimulus's own ID.
        /// </summary>
        public Dictionary<int, SettingsStimulus> Stimulators { get; set; }

        #endregion properties

        #region ctor

        public SettingsStimulator()
        {
            Version = 1;    // xml version

            Stimulators = new Dictionary<int, SettingsStimulus>();
        }

        #endregion ctor

        #region xml

        public void Write(System.Xml.XmlWriter writer)
        {
            writer.WriteStartElement(name);
            writer.WriteAttributeString("Version", Version.ToString());

            writer.WriteStartElement("Stimulators");
            // Count is written before the stimuli, because Read uses it to know how many stimuli
            // to read.
            writer.WriteAttributeString("Count", Stimulators.Count.ToString());

            foreach (SettingsStimulus stim in Stimulators.Values)
                stim.Write(writer);

            writer.WriteEndElement();

            writer.WriteEndElement();
        }

        public void ReadTemplate(XmlReader reader)
        {
            Read(reader);
        }

        /// <summary>
        /// Expects the reader to be positioned so that one Read reaches the SettingsStimulator
        /// element. Any other element name throws FieldAccessException.
        /// </summary>
        public void Read(XmlReader reader)
        {
            Notify = false;

            reader.Read();

            reader.IsStartElement();

            if (name == reader.Name)
            {
                string attr = reader.GetAttribute("Version");
                if (attr != null)
                    Int32.Parse(attr);
            }
            else
                throw new FieldAccessException(String.Format("Cannot read SettingsStimulator"));

            // Scans until this element's end tag. Elements with no content are skipped.
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name == name)
                {
                    break;
                }

                if (reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement)
                {
                    if ("Stimulators" == reader.Name)
                    {
                        // The Count attribute must be present and numeric. Each stimulus reads
                        // itself from the shared reader, and a repeated ID makes Dictionary.Add
                        // throw ArgumentException.
                        int count = Int32.Parse(reader.GetAttribute("Count"));
                        Stimulators.Clear();

                        for (int i = 0; i < count; i++)
                        {
                            SettingsStimulus stim = new SettingsStimulus();
                            stim.Read(reader);
                            Stimulators.Add(stim.ID, stim);
                        }
                    }
                }
            }

            Notify = true;

            // Raised only after Notify is back on, so subscribers see the fully loaded dictionary.
            EvtReset?.Invoke(new ResetEventArgs(this));
        }

        #endregion xml
    }

}
