/*
 * Holds a named electrode selection and moves it to and from a versioned XML element. Write emits
 * a ListModePattern element with a Version attribute, a Name element and a Sites wrapper whose
 * content ElectrodeSelection writes. Read walks the same layout back and replaces Sites with a
 * freshly read selection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Branelor.StimulationTool
{
    public class ListModePattern
    {
        #region Internal Properties

        const string TagName = "ListModePattern";

        const int WriteVersion = 1;

        #endregion // Internal Properties

        #region Public Properties

        public string Name { get; set; }
        public ElectrodeSelection Sites { get; set; }

        #endregion // Public Properties

        #region Copy

        public ListModePattern Copy()
        {
            // Requires Name and Sites to be non-null: string.Copy throws on null, and Sites.Copy()
            // needs an instance.
            ListModePattern l = new ListModePattern
            {
                Name = string.Copy(Name),
                Sites = Sites.Copy(),
            };

            return l;
        }

        /// <summary>
        /// Delegates directly to Sites, so Sites must be set first.
        /// </summary>
        public List<int> GetElectrodeIDsForStimulator(int stimulatorID)
        {
            return Sites.GetElectrodeIDsForStimulator(stimulatorID);
        }

        #endregion // Copy

        #region I/O

        internal void Write(XmlWriter writer)
        {
            writer.WriteStartElement(TagName);
            writer.WriteAttributeString("Version", WriteVersion.ToString());

            writer.WriteElementString("Name", Name);

            writer.WriteStartElement("Sites");
            Sites.Write(writer);
            writer.WriteEndElement();

            writer.WriteEndElement();
        }

        internal void Read(XmlReader reader)
        {
            // Read advances one node before checking the tag, so the caller leaves the reader just
            // before the ListModePattern start tag; MoveToContent then skips whitespace and
            // comments.
            reader.Read();
            reader.MoveToContent();
            if (reader.Name != TagName) { throw new InvalidDataException("Tag '" + TagName + "' not found"); }

            while (reader.Read())
            {
                // Stops at this pattern's own end tag, so sibling content is left for the caller.
                if ((reader.NodeType == XmlNodeType.EndElement) && (reader.Name == TagName)) { break; }

                if (reader.NodeType == XmlNodeType.Element)
                {
                    if (reader.Name == "Name") { Name = reader.ReadElementContentAsString(); }

                    if (reader.Name == "Sites")
                    {
                        if (reader.IsStartElement())
                        {
                            Sites = new ElectrodeSelection();
                            Sites.Read(reader);
                        }
                    }

                    if (reader.Name == "Sites" && reader.NodeType == XmlNodeType.EndElement) { break; }
                }
            }
        }
        #endregion // I/O
    }
}
