/*
 * Holds stimulus settings (two IDs, three sideband bit numbers, a tick count, a range and a
 * resolution) and saves or loads them as an XML element named SettingsStimulus. Write emits all
 * eight as decimal text. Read accepts them in any order and leaves absent or empty elements at
 * their current values. Read works with the inherited Notify flag cleared and raises EvtReset once
 * it finishes.
 */
using System;
using System.Xml;

namespace Branelor.CMOS.DeviceSettings
{
    public enum enSimulatorSignalType
    {
        Noise, Sinus, Spike, Zeros
    }

    public class SettingsStimulus : Branelor.InstrumentBase.Settings
    {
        #region members

        private const string name = "SettingsStimulus";

        #endregion members

        #region events

        public event Action<ResetEventArgs> EvtReset;

        #endregion events

        #region classes

        public class ResetEventArgs : EventArgs
        {
            public SettingsStimulus Settings { get; private set; }

            public ResetEventArgs(SettingsStimulus settings)
            {
                Settings = settings;
            }
        }
        #endregion classes

        #region properties

        public int ID { get; set; }

        public int HWID { get; set; }

        public int MarkerSidebandBit { get; set; }

        public int StimulusOnOffSidebandBit { get; set; }

        public int StimulationOnOffSidebandBit { get; set; }

        public long Tick { get; set; }

        public int Range { get; set; }

        public int Resolution { get; set; }

        #endregion properties

        #region ctor

        /// <summary>
        /// Only the three sideband bit numbers get defaults, 0, 1 and 2, so each starts on a
        /// distinct bit; ID, HWID, Tick, Range and Resolution start at zero.
        /// </summary>
        public SettingsStimulus()
        {
            Version = 1;    // xml version

            StimulusOnOffSidebandBit = 0;
            StimulationOnOffSidebandBit = 1;
            MarkerSidebandBit = 2;
        }

        #endregion ctor

        #region xml

        public void Write(System.Xml.XmlWriter writer)
        {
            writer.WriteStartElement(name);
            writer.WriteAttributeString("Version", Version.ToString());

            writer.WriteElementString("ID", ID.ToString());
            writer.WriteElementString("HWID", HWID.ToString());

            writer.WriteElementString("StimulusOnOffSidebandBit", StimulusOnOffSidebandBit.ToString());
            writer.WriteElementString("StimulationOnOffSidebandBit", StimulationOnOffSidebandBit.ToString());
            writer.WriteElementString("MarkerSidebandBit", MarkerSidebandBit.ToString());

            writer.WriteElementString("Tick", Tick.ToString());
            writer.WriteElementString("Range", Range.ToString());
            writer.WriteElementString("Resolution", Resolution.ToString());

            writer.WriteEndElement();
        }

        /// <summary>
        /// Expects the reader just before a SettingsStimulus element. After Read and IsStartElement
        /// skip to content, any other element name throws FieldAccessException.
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
                throw new FieldAccessException(String.Format("Cannot read SettingsStimulus"));

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name == name)
                {
                    break;
                }

                // Tick is parsed as Int64 to match its long type and the rest as Int32, so a value
                // outside the int range throws OverflowException there.
                if (reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement)
                {
                    if ("ID" == reader.Name)
                        ID = Int32.Parse(reader.ReadString());

                    else if ("HWID" == reader.Name)
                        HWID = Int32.Parse(reader.ReadString());

                    else if ("StimulusOnOffSidebandBit" == reader.Name)
                        StimulusOnOffSidebandBit= Int32.Parse(reader.ReadString());
                    else if ("StimulationOnOffSidebandBit" == reader.Name)
                        StimulationOnOffSidebandBit = Int32.Parse(reader.ReadString());
                    else if ("MarkerSidebandBit" == reader.Name)
                        MarkerSidebandBit = Int32.Parse(reader.ReadString());


                    else if ("Tick" == reader.Name)
                        Tick = Int64.Parse(reader.ReadString());

                    else if ("Range" == reader.Name)
                        Range = Int32.Parse(reader.ReadString());

                    else if ("Resolution" == reader.Name)
                        Resolution = Int32.Parse(reader.ReadString());

                }
            }

            // Reached only if the loop finished without an exception, so EvtReset signals a
            // complete load carrying this instance.
            Notify = true;

            EvtReset?.Invoke(new ResetEventArgs(this));
        }

        #endregion xml
    }
}
