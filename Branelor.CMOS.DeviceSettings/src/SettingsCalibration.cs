/*
 * Holds the stimulus and measurement timing parameters of a calibration run and exchanges them as
 * one SettingsCalibration XML element. Two values are derived rather than stored: Periode rounds
 * the stimulus period down to a whole number of stimulus ticks, and StimulusBaselineShift is half
 * the peak-to-peak amplitude. Write emits the stored values plus the baseline shift, Read and
 * ReadTemplate take back the stored ones, and WriteTemplate simply reuses Write. Both reading
 * methods hold Notify false while assigning and raise EvtReset at the end.
 */
using Branelor.InstrumentBase;
using System;
using System.Xml;

namespace Branelor.CMOS.DeviceSettings
{
    public class SettingsCalibration : Settings
    {
        /// <summary>
        /// Root element name written by Write and required as the first element by Read and
        /// ReadTemplate.
        /// </summary>
        private const string name = "SettingsCalibration";

        public class ResetEventArgs : EventArgs
        {
            public SettingsCalibration Settings { get; private set; }

            public ResetEventArgs(SettingsCalibration settings)
            {
                Settings = settings;
            }
        }

        public event Action<ResetEventArgs> EvtReset;
        public int StimulusPPAmplitude { get; set; }
        public int StimulusFrequency { get; set; }
        /// <summary>
        /// Returns -1 when frequency or tick is zero, which avoids a division by zero. Otherwise
        /// the integer divisions truncate: with the defaults 70 and 10, 1000000 / 70 = 14285, then
        /// / 10 = 1428, then * 10 = 14280, a multiple of StimulusTick.
        /// </summary>
        public long Periode
        {
            get
            {
                if (StimulusFrequency == 0 || StimulusTick == 0)
                {
                    return -1;
                }
                return 1000_000 / StimulusFrequency / StimulusTick * StimulusTick;
            }
        }
        public int StimulusPhase { get; set; }
        /// <summary>
        /// Integer division halves the amplitude and drops any remainder, so 3000 gives 1500 and
        /// 3001 also gives 1500. Write stores the value, but neither read method takes it back
        /// because it follows from StimulusPPAmplitude.
        /// </summary>
        public long StimulusBaselineShift
        {
            get => StimulusPPAmplitude / 2;
        }

        public long StimulusTick { get; set; }
        public long RecordingTick { get; set; }
        public long MeasureDuration { get; set; }

        public long MeasureWaitStart { get; set; }
        public long MeasureWaitStop { get; set; }

        /// <summary>
        /// With these defaults, Periode is 14280 and StimulusBaselineShift is 1500.
        /// </summary>
        public SettingsCalibration()
        {
            Version                         = 1;
            StimulusPPAmplitude             = 3000;
            StimulusFrequency               = 70;
            StimulusPhase                   = 270;
            StimulusTick                    = 10;
            RecordingTick                   = 100;
            MeasureDuration                 = 100000;
            MeasureWaitStart                = 2000000;
            MeasureWaitStop                 = 1000000;
        }

        /// <summary>
        /// A template is the full element, so ReadTemplate and Read accept the same content.
        /// </summary>
        public void WriteTemplate(XmlWriter writer)
        {
            Write(writer);
        }

        /// <summary>
        /// Parses the same elements as Read. Element order is free, unknown or empty elements are
        /// skipped, and missing elements leave the current values unchanged.
        /// </summary>
        public void ReadTemplate(XmlReader reader)
        {
            Notify                          = false;
        
            reader.Read();
            reader.IsStartElement();
            // The first node must be the SettingsCalibration element; otherwise
            // FieldAccessException is thrown.
            if (name == reader.Name)
            {
                string versionString        = reader.GetAttribute("Version");
                if (versionString != null)
                {
                    int.Parse(versionString);
                }
            }
            else
            {
                throw new FieldAccessException("Cannot read SettingsCalibration");
            }

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name == name)
                {
                    break;
                }
                if (reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement)
                {
                    if ("StimulusPPAmplitude" == reader.Name)
                    {
                        StimulusPPAmplitude         = int.Parse(reader.ReadString());
                    }
                    else if ("StimulusFrequency" == reader.Name)
                    {
                        StimulusFrequency           = int.Parse(reader.ReadString());
                    }
                    else if ("StimulusTick" == reader.Name)
                    {
                        StimulusTick                = long.Parse(reader.ReadString());
                    }
                    else if ("StimulusPhase" == reader.Name)
                    {
                        StimulusPhase               = int.Parse(reader.ReadString());
                    }
                    else if ("RecordingTick" == reader.Name)
                    {
                        RecordingTick               = long.Parse(reader.ReadString());
                    }
                    else if ("MeasureDuration" == reader.Name)
                    {
                        MeasureDuration             = long.Parse(reader.ReadString());
                    }
                    else if ("MeasureWaitStart" == reader.Name)
                    {
                        MeasureWaitStart            = long.Parse(reader.ReadString());
                    }
                    else if ("MeasureWaitStop" == reader.Name)
                    {
                        MeasureWaitStop             = long.Parse(reader.ReadString());
                    }
                }
            }
            // EvtReset is raised only after Notify is back to true, so handlers see the fully
            // assigned values.
            Notify                                  = true;
            EvtReset?.Invoke(new ResetEventArgs(this));
        }

        public void Write(XmlWriter writer)
        {
            writer.WriteStartElement(name);
            writer.WriteAttributeString("Version", Version.ToString());
            writer.WriteElementString("StimulusPPAmplitude", StimulusPPAmplitude.ToString());
            writer.WriteElementString("StimulusFrequency", StimulusFrequency.ToString());
            writer.WriteElementString("StimulusTick", StimulusTick.ToString());
            writer.WriteElementString("StimulusBaselineShift", StimulusBaselineShift.ToString());
            writer.WriteElementString("StimulusPhase", StimulusPhase.ToString());

            writer.WriteElementString("RecordingTick", RecordingTick.ToString());
            writer.WriteElementString("MeasureDuration", MeasureDuration.ToString());
            writer.WriteElementString("MeasureWaitStart", MeasureWaitStart.ToString());
            writer.WriteElementString("MeasureWaitStop", MeasureWaitStop.ToString());

            writer.WriteEndElement();
        }

        /// <summary>
        /// Assigns each recognised child element as it is met. Values absent from the XML keep
        /// their current values rather than returning to the constructor defaults. A
        /// StimulusBaselineShift element in the input is ignored.
        /// </summary>
        public void Read(XmlReader reader)
        {
            Notify = false;
            
            reader.Read();
            reader.IsStartElement();
            if (name == reader.Name)
            {
                string versionString = reader.GetAttribute("Version");
                if (versionString != null)
                {
                    int.Parse(versionString);
                }
            }
            else
            {
                // Notify is restored before the exception leaves the method.
                Notify = true;
                throw new FieldAccessException("Cannot read SettingsCalibration");
            }

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name == name)
                {
                    break;
                }
                if (reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement)
                {
                    if ("StimulusPPAmplitude" == reader.Name)
                    {
                        StimulusPPAmplitude = int.Parse(reader.ReadString());
                    }
                    else if ("StimulusFrequency" == reader.Name)
                    {
                        StimulusFrequency = int.Parse(reader.ReadString());
                    }
                    else if ("StimulusTick" == reader.Name)
                    {
                        StimulusTick = long.Parse(reader.ReadString());
                    }
                    else if ("StimulusPhase" == reader.Name)
                    {
                        StimulusPhase = int.Parse(reader.ReadString());
                    }
                    else if ("RecordingTick" == reader.Name)
                    {
                        RecordingTick = long.Parse(reader.ReadString());
                    }
                    else if ("MeasureDuration" == reader.Name)
                    {
                        MeasureDuration = long.Parse(reader.ReadString());
                    }
                    else if ("MeasureWaitStart" == reader.Name)
                    {
                        MeasureWaitStart = long.Parse(reader.ReadString());
                    }
                    else if ("MeasureWaitStop" == reader.Name)
                    {
                        MeasureWaitStop = long.Parse(reader.ReadString());
                    }
                }
            }
            // As in ReadTemplate, EvtReset fires once after all elements are assigned, not once
            // per element.
            Notify = true;
            EvtReset?.Invoke(new ResetEventArgs(this));
        }
    }
}
