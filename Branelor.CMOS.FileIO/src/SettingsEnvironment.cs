/*
 * Stores the program, program version, GUID and tick count that a settings file belongs to. Write
 * and Read handle them as one XML element named SettingsEnvironment, with a Version attribute and
 * one child element per value. Read expects the reader to reach that element on its first step and
 * reads until the matching end element.
 */
using System;
using System.Xml;
using Branelor.InstrumentBase;

namespace Branelor.CMOS.FileIO
{
    /// <summary>
    /// The program and the recording file a settings file belongs to.
    /// </summary>
    public class SettingsEnvironment : Settings
    {
        /// <summary>
        /// Read throws unless the element it reaches has this name.
        /// </summary>
        private const string name = "SettingsEnvironment";

        public string ProgramName { get; set; }
        public string ProgramVersion { get; set; }
        public Guid Guid { get; set; }
        public long DateTicks { get; set; }

        /// <summary>
        /// These defaults remain for any child element that Read does not find or finds empty.
        /// </summary>
        public SettingsEnvironment()
        {
            ProgramName = "";
            ProgramVersion = "";
            Guid = Guid.Empty;
            DateTicks = 0;
        }

        public void Write(XmlWriter writer)
        {
            writer.WriteStartElement(name);
            // Version is inherited from Settings.
            writer.WriteAttributeString("Version", Version.ToString());

            writer.WriteElementString("ProgramName", ProgramName);
            writer.WriteElementString("ProgramVersion", ProgramVersion);
            writer.WriteElementString("Guid", Guid.ToString());
            // Read parses this text back with Int64.Parse.
            writer.WriteElementString("DateTicks", DateTicks.ToString());

            writer.WriteEndElement();
        }

        public void Read(XmlReader reader)
        {
            // Read moves one node forward, and IsStartElement then skips to the next content node,
            // so the reader must be positioned just before this element. The name check below
            // decides whether reading goes on.
            reader.Read();
            reader.IsStartElement();
            if (name == reader.Name)
            {
                string attr = reader.GetAttribute("Version");
                if (attr != null)
                {
                    // A Version attribute that is not an integer throws FormatException here.
                    Int32.Parse(attr);
                }
            }
            else
            {
                throw new FieldAccessException("Cannot read " + name);
            }

            // The loop ends at the closing SettingsEnvironment tag or at the end of input.
            // Elements with other names are passed over, and empty elements are skipped, so their
            // values keep their defaults.
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name == name)
                {
                    break;
                }
                if (reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement)
                {
                    if ("ProgramName" == reader.Name)
                    {
                        ProgramName = reader.ReadString();
                    }
                    else if ("ProgramVersion" == reader.Name)
                    {
                        ProgramVersion = reader.ReadString();
                    }
                    else if ("Guid" == reader.Name)
                    {
                        // Text that is not a GUID throws FormatException, and the fields read
                        // before it keep their new values.
                        Guid = new Guid(reader.ReadString());
                    }
                    else if ("DateTicks" == reader.Name)
                    {
                        // Text that is not an integer throws FormatException in the same way.
                        DateTicks = Int64.Parse(reader.ReadString());
                    }
                }
            }
        }
    }
}
