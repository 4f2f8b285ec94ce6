/*
 * Holds the list-mode patterns in memory and saves them to, or loads them from, an XML file. When
 * AddPattern, AddClone or RemoveCurrentPattern changes the list, it moves currentPatternIndex and
 * then calls NamePatterns, which renumbers every name so the numbers follow list order.
 * currentPatternIndex is the cursor the other members share: GetCurrentPattern reads it and
 * SetCurrentPatternIndex sets it without checks. Write and Read open a writer or reader on a file
 * path and hand it to WriteXml or ReadXml. ReadMeaID only scans a file for its MEA ID and loads
 * nothing into this object.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Branelor.StimulationTool
{
    /// <summary>
    /// The ordered electrode patterns of list mode, the pattern now current, the loop settings and
    /// the MEA the patterns were made for. Patterns are named by position: the name given when a
    /// pattern is added, without trailing digits, followed by its place in the list ("P1", "P2").
    /// </summary>
    public class ListModeData
    {
        /// <summary>
        /// Written as the root element name; ReadXml throws InvalidDataException when the first
        /// content element has another name.
        /// </summary>
        private const string TagName = "ListModeData";
        /// <summary>
        /// Written as the Version attribute; ReadXml never reads it back.
        /// </summary>
        private const int WriteVersion = 1;

        private List<ListModePattern> patterns = new List<ListModePattern>();
        /// <summary>
        /// -1 means no current pattern, and GetCurrentPattern treats any other value outside the
        /// list the same way.
        /// </summary>
        private int currentPatternIndex = -1;

        public string MeaID { get; set; }
        public string MeaName { get; set; }
        public bool Loop { get; set; }
        public int LoopCount { get; set; }

        /// <summary>
        /// Exposes the list itself, not a copy, so enumeration sees later changes, and changing the
        /// list during enumeration invalidates the enumerator.
        /// </summary>
        public IEnumerable<ListModePattern> ElectrodePatterns { get { return patterns; } }

        public ListModeData()
        {
            // Empty rather than null from the start; ReadXml resets them the same way before
            // reading.
            MeaID = string.Empty;
            MeaName = string.Empty;
        }

        public ListModeData Copy()
        {
            ListModeData copy = new ListModeData
            {
                MeaID = MeaID,
                MeaName = MeaName,
                Loop = Loop,
                LoopCount = LoopCount,
            };
            foreach (var pattern in patterns)
            {
                // Each pattern goes through ListModePattern.Copy, and the index is copied as it
                // is, so the copy has the same current position.
                copy.patterns.Add(pattern.Copy());
            }
            copy.currentPatternIndex = currentPatternIndex;
            return copy;
        }

        public void Clear()
        {
            patterns.Clear();
            currentPatternIndex = -1;
        }

        public ListModePattern GetCurrentPattern()
        {
            if (currentPatternIndex < 0 || currentPatternIndex >= patterns.Count)
            {
                return null;
            }
            return patterns[currentPatternIndex];
        }

        public int GetCurrentPatternIndex()
        {
            return currentPatternIndex;
        }

        public void SetCurrentPatternIndex(int index)
        {
            // No range check: an index outside the list makes GetCurrentPattern return null, while
            // AddClone and SetSitesToCurrentPattern need a valid one.
            currentPatternIndex = index;
        }

        /// <summary>
        /// Appends a pattern holding a copy of the sites and makes it current.
        /// </summary>
        public void AddPattern(string name, ElectrodeSelection sites)
        {
            // The sites are copied, so later edits to the caller's selection do not reach the
            // stored pattern.
            patterns.Add(new ListModePattern { Name = name, Sites = sites.Copy() });
            currentPatternIndex = patterns.Count - 1;
            // Adding "P" to a list of two patterns gives "P3", and so does adding "P7", because
            // NamePatterns trims trailing digits before numbering.
            NamePatterns();
        }

        /// <summary>
        /// Appends a copy of the current pattern and makes the copy current.
        /// </summary>
        public ListModePattern AddClone()
        {
            // Precondition: a pattern must be current, since Copy is called on GetCurrentPattern's
            // result. The clone keeps its source's name until renumbering, so cloning "P2" in a
            // three-pattern list gives "P4".
            ListModePattern clone = GetCurrentPattern().Copy();
            patterns.Add(clone);
            currentPatternIndex = patterns.Count - 1;
            NamePatterns();
            return clone;
        }

        public void SetSitesToCurrentPattern(ElectrodeSelection sites)
        {
            // Same precondition as AddClone: a pattern must be current.
            GetCurrentPattern().Sites = sites.Copy();
        }

        /// <summary>
        /// Removes the current pattern; the one before it becomes current, or the new first one.
        /// </summary>
        public void RemoveCurrentPattern()
        {
            // With no current pattern, nothing is removed and the index keeps its value.
            if (GetCurrentPattern() == null)
            {
                return;
            }
            patterns.RemoveAt(currentPatternIndex);
            // With three patterns and index 2, the index becomes 1. With index 0 it stays 0 and
            // now points at the former second pattern. Removing the only pattern leaves -1.
            currentPatternIndex = patterns.Count == 0 ? -1 : Math.Max(0, currentPatternIndex - 1);
            NamePatterns();
        }

        private void NamePatterns()
        {
            for (int i = 0; i < patterns.Count; i++)
            {
                // Only trailing digits are trimmed: "Stim2a" at position 1 becomes "Stim2a1", and
                // an all-digit name "12" at position 1 becomes "1".
                patterns[i].Name = patterns[i].Name.TrimEnd('0', '1', '2', '3', '4', '5', '6', '7', '8', '9') + (i + 1).ToString();
            }
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement(TagName);
            writer.WriteAttributeString("Version", WriteVersion.ToString());
            writer.WriteElementString("MeaID", MeaID);
            writer.WriteElementString("MeaName", MeaName);
            // bool.ToString gives "True" or "False", both of which Boolean.Parse in ReadXml
            // accepts.
            writer.WriteElementString("Loop", Loop.ToString());
            writer.WriteElementString("LoopCount", LoopCount.ToString());

            writer.WriteStartElement("Patterns");
            // ReadXml uses this Count to decide how many times to call ListModePattern.Read.
            writer.WriteAttributeString("Count", patterns.Count.ToString());
            foreach (var pattern in patterns)
            {
                pattern.Write(writer);
            }
            writer.WriteEndElement();

            writer.WriteEndElement();
        }

        /// <summary>
        /// The reader stands on the ListModeData element or on white space before it; it is left on
        /// its end element. The first pattern becomes current.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            // MoveToContent skips the XML declaration, comments and white space, so a reader fresh
            // from XmlReader.Create lands on the root element.
            reader.MoveToContent();
            if (reader.Name != TagName) { throw new InvalidDataException("Tag '" + TagName + "' not found"); }

            // The patterns and index are reset and the MEA strings emptied, but Loop and LoopCount
            // keep their previous values unless the file sets them.
            Clear();
            MeaID = string.Empty;
            MeaName = string.Empty;
            // A self-closing root leaves everything cleared with no current pattern.
            if (reader.IsEmptyElement)
            {
                return;
            }

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name == TagName)
                {
                    break;
                }

                // Self-closing child elements are skipped, so <MeaID/> leaves MeaID empty.
                // Elements with other names are passed over one node at a time.
                if (reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement)
                {
                    if ("MeaID" == reader.Name)
                    {
                        MeaID = reader.ReadString();
                    }
                    else if ("MeaName" == reader.Name)
                    {
                        MeaName = reader.ReadString();
                    }
                    else if ("Loop" == reader.Name)
                    {
                        Loop = Boolean.Parse(reader.ReadString());
                    }
                    else if ("LoopCount" == reader.Name)
                    {
                        LoopCount = Int32.Parse(reader.ReadString());
                    }
                    else if ("Patterns" == reader.Name)
                    {
                        // The pattern count comes from the attribute, not from the child elements
                        // found. Int32.Parse throws if the attribute is missing, because
                        // GetAttribute then returns null.
                        int count = Int32.Parse(reader.GetAttribute("Count"));
                        for (int i = 0; i < count; i++)
                        {
                            ListModePattern pattern = new ListModePattern();
                            pattern.Read(reader);
                            patterns.Add(pattern);
                        }
                    }
                }
            }

            currentPatternIndex = patterns.Count > 0 ? 0 : -1;
        }

        public void Write(string fileName)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            // The indentation only changes layout; ReadXml passes over white-space nodes because
            // they are not elements.
            settings.IndentChars = "    ";

            // XmlWriter.Create with a path creates or overwrites the file, and the using block
            // closes it even if WriteXml throws.
            using (XmlWriter writer = XmlWriter.Create(fileName, settings))
            {
                WriteXml(writer);
                writer.Flush();
            }
        }

        public void Read(string fileName)
        {
            // ReadXml checks the root name before it calls Clear, so a file with another root
            // leaves this object unchanged.
            using (XmlReader reader = XmlReader.Create(fileName, new XmlReaderSettings()))
            {
                ReadXml(reader);
            }
        }

        /// <summary>
        /// Returns the MEA ID stored in a pattern file, or null if the file holds none.
        /// </summary>
        public string ReadMeaID(string fileName)
        {
            using (XmlReader reader = XmlReader.Create(fileName, new XmlReaderSettings()))
            {
                // ReadToFollowing finds the first MeaID element anywhere in the document without
                // checking the root element's name.
                if (reader.ReadToFollowing("MeaID"))
                {
                    // A self-closing <MeaID/> gives an empty string, which differs from the null
                    // returned for a file without the element.
                    return reader.IsEmptyElement ? string.Empty : reader.ReadString();
                }
            }
            return null;
        }
    }
}
