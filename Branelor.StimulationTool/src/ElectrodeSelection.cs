using System;
using System.Collections.Generic;
using System.Xml;
using Branelor.InstrumentBase;

namespace Branelor.StimulationTool
{
    /// <summary>
    /// The electrode sites selected per stimulus, keyed by stimulus ID.
    /// </summary>
    public class ElectrodeSelection
    {
        private const string stimulusTag = "Stimulus";
        private const string sitesTag = "Sites";

        public Dictionary<int, List<InfoSite>> Selection { get; private set; }

        public ElectrodeSelection()
        {
            Selection = new Dictionary<int, List<InfoSite>>();
        }

        /// <summary>
        /// Starts with an empty site list for each of the given stimulus IDs.
        /// </summary>
        public ElectrodeSelection(List<int> stimulusIDs) : this()
        {
            foreach (var id in stimulusIDs)
            {
                Selection[id] = new List<InfoSite>();
            }
        }

        /// <summary>
        /// Copies the lists and the sites, so the copy does not change with the source.
        /// </summary>
        public ElectrodeSelection Copy()
        {
            ElectrodeSelection copy = new ElectrodeSelection();
            foreach (var pair in Selection)
            {
                List<InfoSite> sites = new List<InfoSite>();
                foreach (var site in pair.Value)
                {
                    sites.Add(site.Copy());
                }
                copy.Selection.Add(pair.Key, sites);
            }
            return copy;
        }

        public List<int> GetElectrodeIDsForStimulator(int stimulatorID)
        {
            List<int> ids = new List<int>();
            if (Selection.ContainsKey(stimulatorID))
            {
                foreach (var site in Selection[stimulatorID])
                {
                    ids.Add(site.ID);
                }
            }
            return ids;
        }

        /// <summary>
        /// Writes the content of the enclosing Sites element: one Stimulus element per stimulus ID
        /// holding its sites.
        /// </summary>
        public void Write(XmlWriter writer)
        {
            foreach (var pair in Selection)
            {
                writer.WriteStartElement(stimulusTag);
                writer.WriteAttributeString("ID", pair.Key.ToString());
                writer.WriteAttributeString("Count", pair.Value.Count.ToString());
                foreach (var site in pair.Value)
                {
                    site.Write(writer);
                }
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// The reader stands on the Sites start element; it is left on the Sites end element.
        /// </summary>
        public void Read(XmlReader reader)
        {
            Selection.Clear();
            if (reader.IsEmptyElement)
            {
                return;
            }

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name == sitesTag)
                {
                    break;
                }

                if (reader.NodeType == XmlNodeType.Element && reader.Name == stimulusTag)
                {
                    int id = Int32.Parse(reader.GetAttribute("ID"));
                    int count = Int32.Parse(reader.GetAttribute("Count"));
                    List<InfoSite> sites = new List<InfoSite>();
                    for (int i = 0; i < count; i++)
                    {
                        InfoSite site = new InfoSite();
                        site.Read(reader);
                        sites.Add(site);
                    }
                    Selection[id] = sites;
                }
            }
        }
    }
}
