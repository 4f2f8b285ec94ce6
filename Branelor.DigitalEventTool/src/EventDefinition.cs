/*
 * Holds one digital event: its ID, the channel it watches, how its bit conditions combine and one
 * state per bit. It can store itself as an XML element and load itself back. Write emits a Version
 * attribute and one child element per property, with the bit states in bit order. Read expects the
 * reader just before that element and fills the same properties back in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Branelor.DigitalEventTool
{
    public class EventDefinition
    {
        private const string name = nameof(EventDefinition);
        /// <summary>
        /// This version is written to the XML. Read stores the attribute it finds in Version, or 1
        /// when the attribute is absent.
        /// </summary>
        private const int writeVersion = 1;

        // props
        public int Version { get; set; }
        public int EventID { get; set; }
        public int DigitalChannelID { get; set; }
        public string Label { get; set; }
        public enCombineMode CombineMode { get; set; }
        /// <summary>
        /// A state's index in the list is its bit position: EventDetector maps index 0 to mask 1
        /// and index 3 to mask 8.
        /// </summary>
        public List<enBitState> BitStates { get; set; }
        // ctor
        public EventDefinition()
        {
            // Defaults are event ID -1, AND combination and an empty bit list.
            EventID = -1;
            CombineMode = enCombineMode.AND;
            BitStates = new List<enBitState>();
        }
        // xml
        public void Write(XmlWriter writer)
        {
            writer.WriteStartElement(name);
            writer.WriteAttributeString("Version", writeVersion.ToString());
            {
                writer.WriteElementString(nameof(EventID), EventID.ToString());
                writer.WriteElementString(nameof(DigitalChannelID), DigitalChannelID.ToString());
                writer.WriteElementString(nameof(Label), Label);
                writer.WriteElementString(nameof(CombineMode), CombineMode.ToString());
                writer.WriteStartElement(nameof(BitStates));
                // The Count attribute comes before the State children, one per bit, each written
                // as its enum name.
                writer.WriteAttributeString("Count", BitStates.Count().ToString());
                {
                    for (int index = 0; index < BitStates.Count(); ++index)
                    {
                        writer.WriteElementString("State", BitStates[index].ToString());
                    }
                }
                writer.WriteEndElement(); // BitStates
            }
            writer.WriteEndElement(); // name
        }
        public void Read(XmlReader reader)
        {
            // Moves onto the first node, which must be the EventDefinition element; any other name
            // throws FieldAccessException.
            reader.Read();
            reader.IsStartElement();
            if (name == reader.Name)
            {
                // read version
                string s = reader.GetAttribute("Version");
                if (s != null)
                {
                    Version = int.Parse(s);
                }
                else
                {
                    Version = 1;
                }
            }
            else
            {
                throw new FieldAccessException("Cannot read " + nameof(EventDefinition));
            }

            #region get elements
            // Reads until the closing EventDefinition tag. Elements are matched by name in any
            // order and unknown ones are passed over. Empty elements are skipped, so their
            // properties keep their current values.
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name == name)
                {
                    break;
                }
                else if (reader.NodeType == XmlNodeType.Element)
                {
                    if (!reader.IsEmptyElement)
                    {
                        if (nameof(EventID) == reader.Name)
                        {
                            // Numbers and enum names are parsed strictly, and malformed text
                            // throws.
                            EventID = int.Parse(reader.ReadString());
                        }
                        else if (nameof(DigitalChannelID) == reader.Name)
                        {
                            DigitalChannelID = int.Parse(reader.ReadString());
                        }
                        else if (nameof(Label) == reader.Name)
                        {
                            Label = reader.ReadString();
                        }
                        else if (nameof(CombineMode) == reader.Name)
                        {
                            CombineMode = (enCombineMode)Enum.Parse(typeof(enCombineMode), reader.ReadString());
                        }
                        else if (nameof(BitStates) == reader.Name)
                        {
                            // States are appended to the existing list rather than replacing it.
                            // At most 16 are read, and the loop also stops at the closing
                            // BitStates tag.
                            int count = int.Parse(reader.GetAttribute(nameof(BitStates.Count)));
                            int i = 0;
                            while (reader.Read() && i < 16)
                            {
                                if (reader.NodeType == XmlNodeType.EndElement && reader.Name == nameof(BitStates))
                                {
                                    break;
                                }
                                if ("State" == reader.Name)
                                {
                                    enBitState it = (enBitState)Enum.Parse(typeof(enBitState), reader.ReadString());
                                    BitStates.Add(it);
                                    i++;
                                }
                            }
                        }
                    }
                }
            }
            #endregion
        }
    }
}
