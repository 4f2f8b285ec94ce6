/*
 * Holds the stimulation tool's settings: blanking mode, input blocking, per-stimulator settings
 * keyed by stimulus ID, and list-mode data. CopySettingsFrom and Read replace that state in bulk,
 * raising EvtResetStarting before and EvtResetFinished after, with Notify set to false in between.
 * Write emits one XML element at version 5. Read parses that element and adjusts the values of
 * older versions as it goes.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Branelor.StimulationTool
{
    public class SettingsStimulationTool : InstrumentBase.Settings
    {
        private const string name = "SettingsStimulationTool";
        /// <summary>
        /// Written as the Version attribute; Read stores the parsed value in Version and uses it to
        /// choose the adjustments for older files.
        /// </summary>
        private const int writeVersion = 5;

        /// <summary>
        /// Both events receive this instance, so one handler type serves the start and end of a
        /// bulk replacement.
        /// </summary>
        public event ResetEventHandler EvtResetStarting;
        public event ResetEventHandler EvtResetFinished;
        internal int CurrentRange { get; set; }
        internal int CurrentResolution { get; set; }
        internal int VoltageRange { get; set; }
        internal int VoltageResolution { get; set; }

        public enBlankingMode BlankingMode { get; set; }
        public Dictionary<int, SettingsStimulator> Stimulators { get; internal set; }
        public bool BlockUserInputWhileRecording { get; set; }

        public bool ListModeEnabled { get; set; }
        public ListModeData ListModeData { get; set; }

        public SettingsStimulationTool()
        {
            Stimulators = new Dictionary<int, SettingsStimulator>();
            // These four range values are only set here; CopySettingsFrom, Write and Read neither
            // copy nor store them.
            CurrentRange = 1500000;
            CurrentResolution = 50;
            VoltageRange = 12000000;
            VoltageResolution = 571;
            BlockUserInputWhileRecording = true;
            ListModeData = new ListModeData();
        }

        public void CopySettingsFrom(SettingsStimulationTool copyFrom)
        {
            if (EvtResetStarting != null)
                EvtResetStarting(this);
            Notify = false;

            this.BlankingMode = copyFrom.BlankingMode;
            this.BlockUserInputWhileRecording = copyFrom.BlockUserInputWhileRecording;
            // Each source stimulator is rebuilt as a new object, so the copy shares no stimulator
            // instances with copyFrom.
            this.Stimulators.Clear();
            foreach (var item in copyFrom.Stimulators.Values)
            {
                var stim = new SettingsStimulator(item.StimulusID);
                stim.CopySettingsFrom(item);
                this.Stimulators.Add(stim.StimulusID, stim);
            }
            this.ListModeEnabled = copyFrom.ListModeEnabled;
            // Copy() gives this instance its own ListModeData instead of a reference to the
            // source's.
            this.ListModeData = copyFrom.ListModeData.Copy();

            Notify = true;
            if (EvtResetFinished != null)
                EvtResetFinished(this);
        }

        public void Write(XmlWriter writer)
        {
            writer.WriteStartElement(name);

            writer.WriteAttributeString("Version", writeVersion.ToString());

            writer.WriteElementString("BlankingMode", this.BlankingMode.ToString());
            writer.WriteElementString("BlockUserInputWhileRecording", BlockUserInputWhileRecording.ToString());

            writer.WriteStartElement("Stimulators");
            // Read uses this Count to know how many stimulator elements to read in sequence.
            writer.WriteAttributeString("Count", Stimulators.Count.ToString());
            foreach (var stimSettings in Stimulators.Values)
            {
                stimSettings.Write(writer);
            }
            writer.WriteEndElement();

            writer.WriteStartElement("ListMode");
            // Written as lowercase literals because Read enables list mode only on the exact
            // string "true".
            writer.WriteElementString("ListModeEnabled", ListModeEnabled ? "true" : "false");
            ListModeData.WriteXml(writer);
            writer.WriteEndElement();

            writer.WriteEndElement();
        }

        public void Read(XmlReader reader)
        {
            if (EvtResetStarting != null)
                EvtResetStarting(this);
            Notify = false;

            // Moves to the first node and expects the root element named by name. Any other name
            // throws. A missing Version attribute counts as version 1.
            reader.Read();
            reader.IsStartElement();
            if (name == reader.Name)
            {
                var versionAttr = reader.GetAttribute("Version");
                if (versionAttr == null)
                    Version = 1;
                else
                    Version = int.Parse(versionAttr);
            }
            else
            {
                throw new System.FieldAccessException("Cannot read SettingsStimulationTool");
            }
            // For versions 1 and 2 the default becomes false. A BlockUserInputWhileRecording
            // element found later in the loop still overrides it.
            if (Version < 3)
            {
                BlockUserInputWhileRecording = false;
            }

            while (reader.Read())
            {
                // The loop stops at this element's end tag. Empty elements are skipped, so
                // <Stimulators Count="0"/> leaves the existing stimulators in place.
                if (XmlNodeType.EndElement == reader.NodeType && reader.Name == name)
                    break;
                if (XmlNodeType.Element == reader.NodeType && !reader.IsEmptyElement)
                {
                    if ("BlankingMode" == reader.Name)
                    {
                        BlankingMode = (enBlankingMode)Enum.Parse(typeof(enBlankingMode), reader.ReadString());
                    }
                    else if ("BlockUserInputWhileRecording" == reader.Name)
                    {
                        BlockUserInputWhileRecording = bool.Parse(reader.ReadString());
                    }
                    else if ("Stimulators" == reader.Name)
                    {
                        Stimulators.Clear();
                        // int.Parse throws if the Count attribute is absent.
                        int cnt = int.Parse(reader.GetAttribute("Count"));
                        for (int i = 0; i < cnt; i++)
                        {
                            // Constructed with ID 0; the dictionary key below is whatever
                            // StimulusID holds after stim.Read.
                            SettingsStimulator stim = new SettingsStimulator(0);
                            stim.Read(reader);

                            if (Version == 1)
                            {
                                // Version 1 stimulators are always treated as voltage output.
                                stim.OutputMode = enOutputMode.Voltage;
                            }

                            // could happen due to some file editing for older versions
                            if (stim.OutputMode == enOutputMode.Current)
                            {
                                // Current-mode stimulators lose only the dedicated part of
                                // artefact suppression: Dedicated becomes None, and
                                // DedicatedAndBlanking keeps just Blanking.
                                if (stim.ArtefactSuppression == SettingsStimulator.enArtefactSuppression.Dedicated)
                                {
                                    stim.ArtefactSuppression = SettingsStimulator.enArtefactSuppression.None;
                                }
                                else if (stim.ArtefactSuppression == SettingsStimulator.enArtefactSuppression.DedicatedAndBlanking)
                                {
                                    stim.ArtefactSuppression = SettingsStimulator.enArtefactSuppression.Blanking;
                                }
                            }

                            // Dictionary.Add throws if two stored stimulators have the same
                            // StimulusID.
                            Stimulators.Add(stim.StimulusID, stim);
                        }
                    }
                    else if ("ListMode" == reader.Name)
                    {
                        // ReadElementContentAsString consumes the ListModeEnabled element. If the
                        // reader is then not on a ListModeData element, it skips ahead to that
                        // sibling before handing over to ListModeData.ReadXml.
                        reader.ReadToDescendant("ListModeEnabled");
                        var enabled = reader.ReadElementContentAsString();
                        ListModeEnabled = (enabled == "true");
                        if (reader.MoveToContent() != XmlNodeType.Element || reader.Name != "ListModeData")
                            reader.ReadToNextSibling("ListModeData");
                        ListModeData.ReadXml(reader);
                    }
                }
            }

            // Notify is restored and EvtResetFinished is raised only when parsing completes
            // without an exception.
            Notify = true;
            if (EvtResetFinished != null)
                EvtResetFinished(this);
        }

        public delegate void ResetEventHandler(SettingsStimulationTool settings);
    }
}
