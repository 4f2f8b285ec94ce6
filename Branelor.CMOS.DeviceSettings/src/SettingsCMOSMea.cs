/*
 * Holds the chip type, identity and voltage settings of a CMOS chip, and derives from the chip
 * type a grid of sensor sites and a grid of stimulation sites with their positions.
 * Reset(chipType, ...) is the one place that rebuilds those site tables. Read, ToObject and
 * Reset(source) each end by calling it, so after those calls the tables match Type; setting Type
 * directly does not rebuild them. The lookup methods scan the tables and return a new InfoSite
 * when nothing matches. GetFrameDataIndex maps a sensor ID to its slot in a column-major frame
 * buffer. Write/Read and WriteTemplate/ReadTemplate exchange the settings as one XML element,
 * while ToArray, ToObject and GetH5DataType describe a fixed record of four string fields followed
 * by eight voltages.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Branelor.InstrumentBase;
using Branelor.DataStream;

namespace Branelor.CMOS.DeviceSettings
{
    public class SettingsCMOSMea : Settings
    {
        /// <summary>
        /// Element name written as the root by Write and WriteTemplate. Read and ReadTemplate
        /// require it as the first element and treat its end tag as the stop, so changing it stops
        /// existing XML from being read.
        /// </summary>
        private const string name = "SettingsCMOSMea";

        /// <summary>
        /// Carries the instance that was reset or reloaded, so a handler attached to several
        /// settings objects can tell which one changed.
        /// </summary>
        public class ResetEventArgs : EventArgs
        {
            public SettingsCMOSMea Settings { get; private set; }

            public ResetEventArgs(SettingsCMOSMea settings)
            {
                Settings = settings;
            }
        }

        /// <summary>
        /// Raised at the end of Read, ReadTemplate and ToObject after Notify is set back to true.
        /// Reset itself raises EvtResetChip instead, so a Read raises EvtResetChip first and
        /// EvtReset afterwards.
        /// </summary>
        public event Action<ResetEventArgs> EvtReset;

        public enChipType Type { get; set; }
        public string ChipName { get; set; }
        public string SerialNumber { get; set; }
        public string Layout { get; set; }
        public int GroundVoltage { get; set; }
        public int VDDIVoltage { get; set; }
        public int VDD3IVoltage { get; set; }
        public int SensorSourceDrainVoltage { get; set; }
        public int SensorSourceGateVoltage { get; set; }
        public int SensorSourceBulkVoltage { get; set; }
        public int BathVoltage { get; set; }
        public int GateVoltage { get; set; }

        /// <summary>
        /// Reset reassigns SensorFrame, StimulationFrame and StimulusIDs with new objects, so a
        /// reference kept across a Reset still points at the old one. SensorSiteInfos and
        /// StimulusSiteInfos are cleared and refilled in place.
        /// </summary>
        public Frame SensorFrame { get; private set; }
        public Frame StimulationFrame { get; private set; }
        public List<int> StimulusIDs { get; private set; }
        /// <summary>
        /// Keyed by sensor ID, so GetSensorInfo(int) is a direct lookup. Stimulation sites sit in a
        /// plain list and are found by scanning.
        /// </summary>
        public Dictionary<int, InfoSite> SensorSiteInfos { get; private set; }
        public List<InfoSite> StimulusSiteInfos { get; private set; }
        /// <summary>
        /// Pitches turn grid indices into positions in Reset as X = (GridX - 1) * pitch, so with
        /// pitch 16 the site at GridX 3 gets X 32.
        /// </summary>
        public int SensorGridPitch { get; private set; }
        public int StimulationGridPitch { get; private set; }

        /// <summary>
        /// Builds the default-voltage table and sets a zeroed, Unknown-type state with empty site
        /// tables. No sites exist until Reset is called with a handled chip type.
        /// </summary>
        public SettingsCMOSMea()
        {
            // The dictionary is static but is rebuilt by every constructor call, so each new
            // instance replaces the table that all instances read. Its entries are the same each
            // time.
            defaultSensorVoltages = new Dictionary<enChipType, (int, int)>();
            defaultSensorVoltages.Add(enChipType.nMos16, (-600_000, -650_000));
            defaultSensorVoltages.Add(enChipType.nMos32, (-600_000, -650_000));
            defaultSensorVoltages.Add(enChipType.nMos36, (-800_000, -950_000));
            defaultSensorVoltages.Add(enChipType.nMos64, (-800_000, -950_000));
            // These types reuse the nMos16 pair. The tuple is a value type, so each entry holds
            // its own copy of the two numbers.
            defaultSensorVoltages.Add(enChipType.CMOS_1EL, defaultSensorVoltages[enChipType.nMos16]);
            defaultSensorVoltages.Add(enChipType.CMOS_3EL, defaultSensorVoltages[enChipType.nMos16]);
            defaultSensorVoltages.Add(enChipType.Test_CMOS_1EL, defaultSensorVoltages[enChipType.nMos16]);
            defaultSensorVoltages.Add(enChipType.MEA2K_10us, defaultSensorVoltages[enChipType.nMos16]);

            Version                         = 1;
            Type                            = enChipType.Unknown;
            SerialNumber                    = "";
            Layout                          = "";

            SensorSourceDrainVoltage        = 0;
            SensorSourceGateVoltage         = 0;
            SensorSourceBulkVoltage         = 0;
            GroundVoltage                   = 0;
            BathVoltage                     = 0;
            GateVoltage                     = 0;

            VDDIVoltage                     = 0;
            VDD3IVoltage                    = 0;

            SensorFrame                     = new Frame();
            SensorSiteInfos                 = new Dictionary<int, InfoSite>();
            StimulusIDs                     = new List<int>();
            StimulationFrame                = new Frame();
            StimulusSiteInfos               = new List<InfoSite>();

            // These pitches match the nMos16 branch of Reset, so a new instance reports them
            // before any chip type is set.
            SensorGridPitch                 = 16;
            StimulationGridPitch            = 32;
        }

        /// <summary>
        /// Copies all eight voltages from source, then rebuilds the rest through Reset(chipType,
        /// ...). That call overwrites the copied drain and gate voltages with 0 for Unknown and
        /// with the table defaults for each type it handles, so in those cases only the other six
        /// voltages survive from source. Layout is not copied and ends up empty.
        /// </summary>
        public void Reset(SettingsCMOSMea source)
        {
            SensorSourceDrainVoltage        = source.SensorSourceDrainVoltage;
            SensorSourceGateVoltage         = source.SensorSourceGateVoltage;
            SensorSourceBulkVoltage         = source.SensorSourceBulkVoltage;
            GroundVoltage                   = source.GroundVoltage;
            BathVoltage                     = source.BathVoltage;
            GateVoltage                     = source.GateVoltage;
            VDDIVoltage                     = source.VDDIVoltage;
            VDD3IVoltage                    = source.VDD3IVoltage;
            Reset(source.Type, source.ChipName, source.SerialNumber);
        }

        /// <summary>
        /// Sets identity and clears Layout and the site tables. Then, by chip type, it loads the
        /// default drain and gate voltages, frames and pitches, regenerates every sensor and
        /// stimulation site, and finally raises EvtResetChip. Every handled branch uses sensor
        /// frame (1,1,65,65), stimulation frame (1,1,32,32) and stimulus IDs 1 to 3. The branches
        /// differ only in the voltage pair and the pitches, with the stimulation pitch always twice
        /// the sensor pitch. A type that matches no branch keeps its previous voltages, frames and
        /// pitches but has no sites.
        /// </summary>
        public void Reset(enChipType chipType, string chipName, string serialNumber)
        {
            Type                              = chipType;
            ChipName                          = chipName;
            SerialNumber                      = serialNumber;
            Layout                            = "";

            // Clearing first is required because the loops below Add IDs starting at 1 again, and
            // Dictionary.Add throws on a key that is already present.
            SensorSiteInfos.Clear();
            StimulusSiteInfos.Clear();
            StimulusIDs.Clear();

            // Unknown only zeroes the two sensor voltages. Frames and pitches keep their earlier
            // values and the tables stay empty, so later lookups return new InfoSite objects.
            if (Type == enChipType.Unknown)
            {
                SensorSourceDrainVoltage        = 0;
                SensorSourceGateVoltage         = 0;
            }
            else if (Type == enChipType.nMos16 || Type == enChipType.CMOS_1EL || Type == enChipType.CMOS_3EL || Type == enChipType.Test_CMOS_1EL || Type == enChipType.MEA2K_10us)
            {
                SensorSourceDrainVoltage = defaultSensorVoltages[Type].Item1;
                SensorSourceGateVoltage = defaultSensorVoltages[Type].Item2;
                SensorFrame                     = new Frame(1,1,65,65);
                SensorGridPitch                 = 16;
                StimulationGridPitch            = 32;

                // IDs are handed out column by column: for each GridX the inner loop walks every
                // GridY before GridX advances. With Top 1 and Bottom 65, the site at GridX 2,
                // GridY 1 therefore gets ID 66. GetFrameDataIndex relies on this same column-major
                // order.
                int sensorId                    = 1;
                for (int i = SensorFrame.Left; i <= SensorFrame.Right; i++)
                {
                    for (int j = SensorFrame.Top; j <= SensorFrame.Bottom; j++)
                    {
                        InfoSite info           = new InfoSite();
                        info.ID                 = sensorId;
                        info.GridX              = i;
                        info.GridY              = j;
                        info.X                  = (i - 1) * SensorGridPitch;
                        info.Y                  = (j - 1) * SensorGridPitch;
                        // Name is the coordinate pair, so GridX 3, GridY 7 gives "(3,7)".
                        info.Name               = "(" + i.ToString() + "," + j.ToString() + ")";

                        SensorSiteInfos.Add(sensorId,info);

                        sensorId++;
                    }
                }

                StimulusIDs                 = new List<int>();
                StimulusIDs.Add(1);
                StimulusIDs.Add(2);
                StimulusIDs.Add(3);
                StimulationFrame                = new Frame(1, 1, 32, 32);
                // The counter restarts at 1 for stimulation sites, so sensor and stimulation IDs
                // overlap and only mean something within their own table.
                sensorId = 1;
                for (int i = StimulationFrame.Left; i <= StimulationFrame.Right; i++)
                {
                    for (int j = StimulationFrame.Top; j <= StimulationFrame.Bottom; j++)
                    {
                        InfoSite info           = new InfoSite();
                        info.ID                 = sensorId;
                        info.GridX              = i;
                        info.GridY              = j;
                        // Stimulation positions use StimulationGridPitch. With this branch's pitch
                        // of 32, GridX 32 gives X = 31 * 32 = 992.
                        info.X                  = (i - 1) * StimulationGridPitch;
                        info.Y                  = (j - 1) * StimulationGridPitch;
                        info.Name               = "(" + i.ToString() + "," + j.ToString() + ")"; 
                        StimulusSiteInfos.Add(info);

                        sensorId++;
                    }
                }
            }
            else if (Type == enChipType.nMos32)
            {
                // Same layout as the branch above, with pitches 32 and 64, so sensor GridX 65 sits
                // at X = 64 * 32 = 2048.
                SensorSourceDrainVoltage = defaultSensorVoltages[Type].Item1;
                SensorSourceGateVoltage = defaultSensorVoltages[Type].Item2;
                SensorFrame                     = new Frame(1, 1, 65, 65);
                SensorGridPitch                 = 32;
                StimulationGridPitch            = 64;

                int sensorId                    = 1;
                for (int i = SensorFrame.Left; i <= SensorFrame.Right; i++)
                {
                    for (int j = SensorFrame.Top; j <= SensorFrame.Bottom; j++)
                    {
                        InfoSite info           = new InfoSite();
                        info.ID                 = sensorId;
                        info.GridX              = i;
                        info.GridY              = j;
                        info.X                  = (i - 1) * SensorGridPitch;
                        info.Y                  = (j - 1) * SensorGridPitch;
                        info.Name               = "(" + i.ToString() + "," + j.ToString() + ")";

                        SensorSiteInfos.Add(sensorId, info);

                        sensorId++;
                    }
                }
                StimulusIDs                 = new List<int>();
                StimulusIDs.Add(1);
                StimulusIDs.Add(2);
                StimulusIDs.Add(3);
                StimulationFrame                = new Frame(1, 1, 32, 32);
                sensorId = 1;
                for (int i = StimulationFrame.Left; i <= StimulationFrame.Right; i++)
                {
                    for (int j = StimulationFrame.Top; j <= StimulationFrame.Bottom; j++)
                    {
                        InfoSite info           = new InfoSite();
                        info.ID                 = sensorId;
                        info.GridX              = i;
                        info.GridY              = j;
                        info.X                  = (i - 1) * StimulationGridPitch;
                        info.Y                  = (j - 1) * StimulationGridPitch;
                        info.Name               = "(" + i.ToString() + "," + j.ToString() + ")";
                        StimulusSiteInfos.Add(info);

                        sensorId++;
                    }
                }
            }
            else if (Type == enChipType.nMos36)
            {
                // Uses the second voltage pair and pitches 36 and 72, so sensor GridX 65 sits at X
                // = 64 * 36 = 2304.
                SensorSourceDrainVoltage = defaultSensorVoltages[Type].Item1;
                SensorSourceGateVoltage = defaultSensorVoltages[Type].Item2;
                SensorFrame                     = new Frame(1, 1, 65, 65);
                SensorGridPitch                 = 36;
                StimulationGridPitch            = 72;

                int sensorId                    = 1;
                for (int i = SensorFrame.Left; i <= SensorFrame.Right; i++)
                {
                    for (int j = SensorFrame.Top; j <= SensorFrame.Bottom; j++)
                    {
                        InfoSite info           = new InfoSite();
                        info.ID                 = sensorId;
                        info.GridX              = i;
                        info.GridY              = j;
                        info.X                  = (i - 1) * SensorGridPitch;
                        info.Y                  = (j - 1) * SensorGridPitch;
                        info.Name               = "(" + i.ToString() + "," + j.ToString() + ")";

                        SensorSiteInfos.Add(sensorId, info);

                        sensorId++;
                    }
                }
                StimulusIDs                 = new List<int>();
                StimulusIDs.Add(1);
                StimulusIDs.Add(2);
                StimulusIDs.Add(3);
                StimulationFrame                = new Frame(1, 1, 32, 32);
                sensorId = 1;
                for (int i = StimulationFrame.Left; i <= StimulationFrame.Right; i++)
                {
                    for (int j = StimulationFrame.Top; j <= StimulationFrame.Bottom; j++)
                    {
                        InfoSite info           = new InfoSite();
                        info.ID                 = sensorId;
                        info.GridX              = i;
                        info.GridY              = j;
                        info.X                  = (i - 1) * StimulationGridPitch;
                        info.Y                  = (j - 1) * StimulationGridPitch;
                        info.Name               = "(" + i.ToString() + "," + j.ToString() + ")";
                        StimulusSiteInfos.Add(info);

                        sensorId++;
                    }
                }
            }
            else if (Type == enChipType.nMos64)
            {
                // Pitches 64 and 128, so stimulation GridX 32 sits at X = 31 * 128 = 3968.
                SensorSourceDrainVoltage = defaultSensorVoltages[Type].Item1;
                SensorSourceGateVoltage = defaultSensorVoltages[Type].Item2;
                SensorFrame                     = new Frame(1, 1, 65, 65);
                SensorGridPitch                 = 64;
                StimulationGridPitch            = 128;

                int sensorId                    = 1;
                for (int i = SensorFrame.Left; i <= SensorFrame.Right; i++)
                {
                    for (int j = SensorFrame.Top; j <= SensorFrame.Bottom; j++)
                    {
                        InfoSite info           = new InfoSite();
                        info.ID                 = sensorId;
                        info.GridX              = i;
                        info.GridY              = j;
                        info.X                  = (i - 1) * SensorGridPitch;
                        info.Y                  = (j - 1) * SensorGridPitch;
                        info.Name               = "(" + i.ToString() + "," + j.ToString() + ")";

                        SensorSiteInfos.Add(sensorId, info);

                        sensorId++;
                    }
                }
                StimulusIDs                 = new List<int>();
                StimulusIDs.Add(1);
                StimulusIDs.Add(2);
                StimulusIDs.Add(3);
                StimulationFrame                = new Frame(1, 1, 32, 32);
                sensorId = 1;
                for (int i = StimulationFrame.Left; i <= StimulationFrame.Right; i++)
                {
                    for (int j = StimulationFrame.Top; j <= StimulationFrame.Bottom; j++)
                    {
                        InfoSite info           = new InfoSite();
                        info.ID                 = sensorId;
                        info.GridX              = i;
                        info.GridY              = j;
                        info.X                  = (i - 1) * StimulationGridPitch;
                        info.Y                  = (j - 1) * StimulationGridPitch;
                        info.Name               = "(" + i.ToString() + "," + j.ToString() + ")";
                        StimulusSiteInfos.Add(info);

                        sensorId++;
                    }

                }
            }

            // A direct Reset call notifies only EvtResetChip listeners. EvtReset is raised by the
            // loading methods after they call Reset.
            EvtResetChip?.Invoke(new ResetEventArgs(this));
        }

        /// <summary>
        /// Direct dictionary lookup. An unknown ID, or any ID after an Unknown or unhandled chip
        /// type, yields a new InfoSite rather than null.
        /// </summary>
        public InfoSite GetSensorInfo(int sensorID)
        {
            if(SensorSiteInfos.ContainsKey(sensorID))
            {
                return SensorSiteInfos[sensorID];
            }
            return new InfoSite();
        }

        /// <summary>
        /// Linear scan over all sensor sites that returns the first one with the given grid
        /// coordinates, or a new InfoSite if none matches.
        /// </summary>
        public InfoSite GetSensorInfo(int gridX, int gridY)
        {
            foreach (var item in SensorSiteInfos.Values)
            {
                if (item.GridX == gridX && item.GridY == gridY)
                {
                    return item;
                }
            }
            return new InfoSite();
        }

        /// <summary>
        /// Raised by every call of Reset(chipType, ...), including the calls made from
        /// Reset(source), Read and ToObject.
        /// </summary>
        public event Action<ResetEventArgs> EvtResetChip;

        /// <summary>
        /// Scans because stimulation sites are stored without a key. These IDs restart at 1 and are
        /// independent of sensor IDs.
        /// </summary>
        public InfoSite GetStimulationSiteInfo(int stimulusSiteID)
        {
            foreach (var item in StimulusSiteInfos)
            {
                if (item.ID == stimulusSiteID)
                {
                    return item;
                }
            }
            return new InfoSite();
        }
        public InfoSite GetStimulationSiteInfo(int gridX, int gridY)
        {
            foreach (var item in StimulusSiteInfos)
            {
                if (item.GridX == gridX && item.GridY == gridY)
                {
                    return item;
                }
            }
            return new InfoSite();
        }

        /// <summary>
        /// Looks up the sensor's grid coordinates and asks the frame whether it covers them. An
        /// unknown ID is tested with the coordinates of a new InfoSite.
        /// </summary>
        public bool Contains(Frame frame,int sensorID)
        {
            InfoSite info                       = GetSensorInfo(sensorID);
            if (frame.Containes(info.GridX, info.GridY))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the sensor's position in a buffer laid out column by column over frame, or -1
        /// when the frame does not cover it. Offsets are 1-based from the frame's Left and Top. For
        /// example, Left 10, Top 20, Height 5 and a site at GridX 12, GridY 22 give xOffset 3,
        /// yOffset 3 and index 2 * 5 + 2 = 12.
        /// </summary>
        public int GetFrameDataIndex(Frame frame,int sensorID)
        {
            int index                           = -1;
            if(Contains(frame,sensorID))
            {
                InfoSite info                   = GetSensorInfo(sensorID);
                int xOffset                     = info.GridX - (frame.Left - 1);
                int yOffset                     = info.GridY - (frame.Top  - 1);
                index                           = (xOffset - 1) * frame.Height + (yOffset - 1);
            }
            return index;
        }

        /// <summary>
        /// Item1 becomes SensorSourceDrainVoltage and Item2 becomes SensorSourceGateVoltage in
        /// Reset. A chip type handled in a Reset branch but missing here would make that indexer
        /// throw KeyNotFoundException.
        /// </summary>
        private static Dictionary<enChipType, (int sourceDrain, int wsaGate)> defaultSensorVoltages;

        /// <summary>
        /// Writes only the subset that ReadTemplate applies: Type and the drain, gate, bulk, bath
        /// and gate voltages. Identity, layout and supply voltages are left out.
        /// </summary>
        public void WriteTemplate(XmlWriter writer)
        {
            writer.WriteStartElement(name);
            writer.WriteAttributeString("Version", Version.ToString());

            //Type
            writer.WriteElementString("Type", Type.ToString());

            writer.WriteElementString("SensorSourceDrainVoltage", SensorSourceDrainVoltage.ToString());
            writer.WriteElementString("SensorSourceGateVoltage", SensorSourceGateVoltage.ToString());
            writer.WriteElementString("SensorSourceBulkVoltage", SensorSourceBulkVoltage.ToString());
            writer.WriteElementString("BathVoltage", BathVoltage.ToString());
            writer.WriteElementString("GateVoltage", GateVoltage.ToString());

            writer.WriteEndElement();
        }

        /// <summary>
        /// Applies a template on top of the current settings without changing Type or rebuilding
        /// sites. Bulk, bath and gate voltages are taken as read. The drain and gate sensor
        /// voltages apply only if the template's Type equals the current Type, and a template
        /// without a Type element counts as Unknown.
        /// </summary>
        public void ReadTemplate(XmlReader reader)
        {
            Notify                              = false;

            // Moves to the first node, which must be the SettingsCMOSMea element; any other name
            // throws FieldAccessException.
            reader.Read();
            reader.IsStartElement();
            if (name == reader.Name)
            {
                string versionString            = reader.GetAttribute("Version");
                if (versionString != null)
                {
                    int.Parse(versionString);
                }
            }
            else
            {
                throw new FieldAccessException("Cannot read SettingsCMOSMea");
            }

            enChipType chipType                 = enChipType.Unknown;
            int sourceDrainVoltage              = 0;
            int gateVoltage                     = 0;
            // Drain and gate sensor voltages go into locals first because whether they apply
            // depends on the Type element, which may appear anywhere inside the element.
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name == name)
                {
                    break;
                }
                if (reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement)
                {
                    if ("Type" == reader.Name)
                    {
                        chipType                = (enChipType)Enum.Parse(typeof(enChipType), reader.ReadString());
                    }
                    else if ("SensorSourceDrainVoltage" == reader.Name)
                    {
                        sourceDrainVoltage      = int.Parse(reader.ReadString());
                    }
                    else if ("SensorSourceGateVoltage" == reader.Name)
                    {
                        gateVoltage             = int.Parse(reader.ReadString());
                    }
                    else if ("SensorSourceBulkVoltage" == reader.Name)
                    {
                        SensorSourceBulkVoltage = int.Parse(reader.ReadString());
                    }
                    else if ("BathVoltage" == reader.Name)
                    {
                        BathVoltage             = int.Parse(reader.ReadString());
                    }
                    else if ("GateVoltage" == reader.Name)
                    {
                        GateVoltage             = int.Parse(reader.ReadString());
                    }
                }
            }
            if (chipType == Type)
            {
                SensorSourceDrainVoltage = sourceDrainVoltage;
                SensorSourceGateVoltage      = gateVoltage;
            }
            Notify                              = true;
            EvtReset?.Invoke(new ResetEventArgs(this));
        }

        #region Write Version 1
        /// <summary>
        /// Writes identity, layout and all eight voltages. The site tables are not written because
        /// Read regenerates them from Type.
        /// </summary>
        public void Write(XmlWriter writer)
        {
            writer.WriteStartElement(name);
            writer.WriteAttributeString("Version", Version.ToString());

            //Type
            writer.WriteElementString("Type", Type.ToString());

            //ChipName
            writer.WriteElementString("ChipName", ChipName);

            //SerialNumber
            writer.WriteElementString("SerialNumber", SerialNumber);

            //Layout
            writer.WriteElementString("Layout", Layout);

            //Voltages
            writer.WriteElementString("GroundVoltage", GroundVoltage.ToString());
            writer.WriteElementString("VDDIVoltage", VDDIVoltage.ToString());
            writer.WriteElementString("VDD3IVoltage", VDD3IVoltage.ToString());

            writer.WriteElementString("SensorSourceDrainVoltage", SensorSourceDrainVoltage.ToString());
            writer.WriteElementString("SensorSourceGateVoltage", SensorSourceGateVoltage.ToString());
            writer.WriteElementString("SensorSourceBulkVoltage", SensorSourceBulkVoltage.ToString());
            writer.WriteElementString("BathVoltage", BathVoltage.ToString());
            writer.WriteElementString("GateVoltage", GateVoltage.ToString());

            writer.WriteEndElement();
        }

        /// <summary>
        /// Loads every field written by Write, then calls Reset so the site tables match the loaded
        /// Type. Reset also empties Layout and, for the chip types it handles, replaces the loaded
        /// drain and gate voltages with the table defaults.
        /// </summary>
        public void Read(XmlReader reader)
        {
            Notify = false;
           
            reader.Read();
            reader.IsStartElement();
            if(name == reader.Name)
            {
                string versionString                    = reader.GetAttribute("Version");
                if (versionString != null)
                {
                    int.Parse(versionString);
                }
            }
            else
            {
                // Notify is restored before throwing, so a failed Read leaves it true.
                Notify = true;
                throw new FieldAccessException("Cannot read SettingsCMOSMea");
            }

            // Elements are matched by name, so their order in the XML is free and unknown or empty
            // elements are skipped. A missing element leaves its field at its previous value.
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name == name)
                {
                    break;
                }
                if (reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement)
                {
                    if ("Type" == reader.Name)
                    {
                        // Enum.Parse expects a member name exactly as Type.ToString() writes it in
                        // Write.
                        Type                            = (enChipType)Enum.Parse(typeof(enChipType), reader.ReadString());
                    }
                    else if ("ChipName" == reader.Name)
                    {
                        ChipName                        = reader.ReadString();
                    }
                    else if ("SerialNumber" == reader.Name)
                    {
                        SerialNumber                    = reader.ReadString();
                    }
                    else if ("Layout" == reader.Name)
                    {
                        Layout                          = reader.ReadString();
                    }

                    else if ("GroundVoltage" == reader.Name)
                    {
                        GroundVoltage                   = int.Parse(reader.ReadString());
                    }
                    else if ("VDDIVoltage" == reader.Name)
                    {
                        VDDIVoltage                     = int.Parse(reader.ReadString());
                    }
                    else if ("VDD3IVoltage" == reader.Name)
                    {
                        VDD3IVoltage                    = int.Parse(reader.ReadString());
                    }
                    
                    else if ("SensorSourceDrainVoltage" == reader.Name)
                    {
                        SensorSourceDrainVoltage        = int.Parse(reader.ReadString());
                    }
                    else if ("SensorSourceGateVoltage" == reader.Name)
                    {
                        SensorSourceGateVoltage         = int.Parse(reader.ReadString());
                    }
                    else if ("SensorSourceBulkVoltage" == reader.Name)
                    {
                        SensorSourceBulkVoltage         = int.Parse(reader.ReadString());
                    }
                    else if ("BathVoltage" == reader.Name)
                    {
                        BathVoltage                     = int.Parse(reader.ReadString());
                    }
                    else if ("GateVoltage" == reader.Name)
                    {
                        GateVoltage                     = int.Parse(reader.ReadString());
                    }
                }
            }
            {
                Reset(Type, ChipName, SerialNumber);
            }
            Notify = true;
            EvtReset?.Invoke(new ResetEventArgs(this));
        }

        /// <summary>
        /// Builds the fixed record that ToObject reads back. It holds four Int64 values, one per
        /// trimmed string field in the order Type, ChipName, SerialNumber, Layout, followed by the
        /// eight voltages as Int32, for 4 * 8 + 8 * 4 = 64 bytes in total.
        /// </summary>
        public byte[] ToArray()
        {
            MemoryStream        stream                      = new MemoryStream();
            BinaryWriter        writer                      = new BinaryWriter(stream);

            writer.Write(System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(Type.ToString().Trim()).ToInt64());
            writer.Write(System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(ChipName.Trim()).ToInt64());
            writer.Write(System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(SerialNumber.Trim()).ToInt64());
            writer.Write(System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(Layout.Trim()).ToInt64());
            writer.Write(GroundVoltage);
            writer.Write(VDDIVoltage);
            writer.Write(VDD3IVoltage);
            writer.Write(SensorSourceDrainVoltage);
            writer.Write(SensorSourceGateVoltage);
            writer.Write(SensorSourceBulkVoltage);
            writer.Write(BathVoltage);
            writer.Write(GateVoltage);

            return stream.ToArray();
        }

        /// <summary>
        /// Reads the fields in exactly the order ToArray writes them, so any reordering must be
        /// mirrored there and in GetH5DataType. It ends with Reset, which rebuilds the site tables
        /// and, as in Read, empties Layout and applies default drain and gate voltages for handled
        /// types.
        /// </summary>
        public void ToObject(byte[] buffer, int version)
        {
            BinaryReader reader                             = new BinaryReader(new MemoryStream(buffer));

            Notify                                          = false;

            Type                                            = (enChipType)Enum.Parse(typeof(enChipType), System.Runtime.InteropServices.Marshal.PtrToStringAnsi((IntPtr)reader.ReadInt64()));
            ChipName                                        = System.Runtime.InteropServices.Marshal.PtrToStringAnsi((IntPtr)reader.ReadInt64());
            SerialNumber                                    = System.Runtime.InteropServices.Marshal.PtrToStringAnsi((IntPtr)reader.ReadInt64());
            Layout                                          = System.Runtime.InteropServices.Marshal.PtrToStringAnsi((IntPtr)reader.ReadInt64());

            GroundVoltage                                   = reader.ReadInt32();
            VDDIVoltage                                     = reader.ReadInt32();
            VDD3IVoltage                                    = reader.ReadInt32();
            SensorSourceDrainVoltage                        = reader.ReadInt32();
            SensorSourceGateVoltage                         = reader.ReadInt32();
            SensorSourceBulkVoltage                         = reader.ReadInt32();
            BathVoltage                                     = reader.ReadInt32();
            GateVoltage                                     = reader.ReadInt32();

            Reset(Type, ChipName, SerialNumber);
                 
            Notify                                          = true;
            EvtReset?.Invoke(new ResetEventArgs(this));
        }

        /// <summary>
        /// Names and value kinds of the twelve record fields, in the same order as ToArray: four
        /// strings followed by eight integers.
        /// </summary>
        public List<Tuple<string, enRawDataType>> GetH5DataType()
        {
            List<Tuple<string, enRawDataType>> list         = new List<Tuple<string, enRawDataType>>();
            list.Add(new Tuple<string, enRawDataType>("Type", enRawDataType.String));
            list.Add(new Tuple<string, enRawDataType>("ChipName", enRawDataType.String));
            list.Add(new Tuple<string, enRawDataType>("SerialNumber", enRawDataType.String));
            list.Add(new Tuple<string, enRawDataType>("Layout", enRawDataType.String));

            list.Add(new Tuple<string, enRawDataType>("GroundVoltage", enRawDataType.Int));
            list.Add(new Tuple<string, enRawDataType>("VDDIVoltage", enRawDataType.Int));
            list.Add(new Tuple<string, enRawDataType>("VDD3IVoltage", enRawDataType.Int));
            list.Add(new Tuple<string, enRawDataType>("SensorSourceDrainVoltage", enRawDataType.Int));
            list.Add(new Tuple<string, enRawDataType>("SensorSourceGateVoltage", enRawDataType.Int));
            list.Add(new Tuple<string, enRawDataType>("SensorSourceBulkVoltage", enRawDataType.Int));
            list.Add(new Tuple<string, enRawDataType>("BathVoltage", enRawDataType.Int));
            list.Add(new Tuple<string, enRawDataType>("GateVoltage", enRawDataType.Int));

            return list;
        }
        #endregion
    }
}
