namespace Branelor.Hdf5.FileIO {
    using Branelor.DataStream;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Contains all information about the measurement setup. Sample fields:
    /// <pre>
    /// StudyID, StudyName, ExperimentID, CellType, CellAge, Compound, Medium, MeaName,
    /// MeaType, MeaSN, Institution, Director, Lab, Scientist, Tags, Operator
    /// </pre>
    /// </summary>
    public class LabBook {

        /// <summary>
        /// Gets or sets the source file ID in case the raw data file was converted to Hdf5.
        /// </summary>
        /// <value>
        /// The source file ID.
        /// </value>
        public Guid SourceFileID { get; set; }

        /// <summary>
        /// Gets or sets the recording duration.
        /// </summary>
        /// <value>
        /// The recording duration.
        /// </value>
        public long RecordingDuration { get; set; }

        /// <summary>
        /// Gets or sets the type of the tick unit.
        /// </summary>
        /// <value>
        /// The type of the tick.
        /// </value>
        public Unit TickUnit { get; set; }

        /// <summary>
        /// Gets or sets the name of the MEA. e.g. "MEA256-Standard"
        /// </summary>
        /// <value>
        /// The name of the mea.
        /// </value>
        public string MeaName { get; set; }

        /// <summary>
        /// Gets or sets the type of the Mea. e.g. "MEA256-30-200-iR-ITO"
        /// </summary>
        /// <value>
        /// Type of the mea.
        /// </value>
        public string MeaType { get; set; }

        /// <summary>
        /// Gets or sets the MEA serial number.
        /// </summary>
        /// <value>
        /// The mea sn.
        /// </value>
        public string MeaSN { get; set; }

        /// <summary>
        /// Gets or sets the study ID. Mandatory if the recording is part of a study.
        /// </summary>
        /// <value>
        /// The study ID.
        /// </value>
        public string StudyID { get; set; }

        /// <summary>
        /// Gets or sets the name of the study.
        /// </summary>
        /// <value>
        /// The name of the study.
        /// </value>
        public string StudyName { get; set; }

        /// <summary>
        /// Gets or sets the experiment ID. Mandatory for a single recording too.
        /// </summary>
        /// <value>
        /// The experiment ID.
        /// </value>
        public string ExperimentID { get; set; }

        /// <summary>
        /// Gets or sets the type of the cell. e.g. "Rat Primary Cortex"
        /// </summary>
        /// <value>
        /// The type of the cell.
        /// </value>
        public string CellType { get; set; }

        /// <summary>
        /// Gets or sets the cell age.e.g. "DIV 11"
        /// </summary>
        /// <value>
        /// The age of the cell.
        /// </value>
        public string CellAge { get; set; }

        /// <summary>
        /// Gets or sets the compound. e.g. "Camptothecin 1uM"
        /// </summary>
        /// <value>
        /// The compound.
        /// </value>
        public string Compound { get; set; }

        /// <summary>
        /// Gets or sets the medium.
        /// </summary>
        /// <value>
        /// The medium.
        /// </value>
        public string Medium { get; set; }

        /// <summary>
        /// Gets or sets the institution.
        /// </summary>
        /// <value>
        /// The institution.
        /// </value>
        public string Institution { get; set; }

        /// <summary>
        /// Gets or sets the director. e.g. "Any director"
        /// </summary>
        /// <value>
        /// The director.
        /// </value>
        public string Director { get; set; }

        /// <summary>
        /// Gets or sets the lab. e.g. "Neuronal Electrophysiology"
        /// </summary>
        /// <value>
        /// The lab.
        /// </value>
        public string Lab { get; set; }

        /// <summary>
        /// Gets or sets the scientist.
        /// </summary>
        /// <value>
        /// The scientist.
        /// </value>
        public string Scientist { get; set; }

        /// <summary>
        /// Gets or sets the operator.
        /// </summary>
        /// <value>
        /// The operator.
        /// </value>
        public string Operator { get; set; }

        /// <summary>
        /// Gets or sets the tags. e.g. "Reuptake", "Transverse recording"
        /// </summary>
        /// <value>
        /// The tags.
        /// </value>
        public List<string> Tags { get; set; }

        /// <summary>
        /// Gets or sets the notes. e.g. "Weather humid green and sunny"
        /// </summary>
        /// <value>
        /// The notes.
        /// </value>
        public string Notes { get; set; }

        private int version = 1;

        /// <summary>
        /// Initializes a new instance of the <see cref="LabBook"/> class.
        /// </summary>
        public LabBook() {
            this.SourceFileID = Guid.Empty;
            this.RecordingDuration = -1;
            this.TickUnit = new DataStream.Unit(enUnit.s, -6);
            this.MeaName = "Unknown";
            this.MeaType = "Unknown";
            this.MeaSN = "Unknown";
            this.StudyID = "";
            this.StudyName = "";
            this.ExperimentID = "";
            this.CellType = "";
            this.CellAge = "";
            this.Compound = "";
            this.Medium = "";
            this.Institution = "";
            this.Director = "";
            this.Lab = "";
            this.Scientist = "";
            this.Operator = "";
            this.Tags = new List<string>();
            this.Notes = "";
        }

        /// <summary>
        /// Copies the specified source.
        /// </summary>
        /// <param name="source">The source.</param>
        public void Copy(LabBook source) {
            this.SourceFileID = source.SourceFileID;
            this.RecordingDuration = source.RecordingDuration;
            this.TickUnit = source.TickUnit;
            this.MeaName = source.MeaName;
            this.MeaType = source.MeaType;
            this.MeaSN = source.MeaSN;
            this.StudyID = source.StudyID;
            this.StudyName = source.StudyName;
            this.ExperimentID = source.ExperimentID;
            this.CellType = source.CellType;
            this.CellAge = source.CellAge;
            this.Compound = source.Compound;
            this.Medium = source.Medium;
            this.Institution = source.Institution;
            this.Director = source.Director;
            this.Lab = source.Lab;
            this.Scientist = source.Scientist;
            this.Operator = source.Operator;
            this.Tags = new List<string>(source.Tags);
            this.Notes = source.Notes;
        }

        /// <summary>
        /// Writes the specified .file.
        /// </summary>
        /// <param name="file">The .file.</param>
        public void Write(Hdf5File file) {
            file.Attributes.Add<Int32>("LB.Version", this.version);

            file.Attributes.Add<string>("LB.TickUnit", this.TickUnit.Type.ToString());
            file.Attributes.Add<Int32>("LB.TickUnitExponent", this.TickUnit.Exponent);

            file.Attributes.Add<string>("LB.SourceFileID", this.SourceFileID.ToString());
            file.Attributes.Add<long>("LB.RecordingDuration", this.RecordingDuration);

            file.Attributes.Add<string>("LB.MeaName", this.MeaName);
            file.Attributes.Add<string>("LB.MeaType", this.MeaType);
            file.Attributes.Add<string>("LB.MeaSN", this.MeaSN);
            file.Attributes.Add<string>("LB.StudyID", this.StudyID);
            file.Attributes.Add<string>("LB.StudyName", this.StudyName);
            file.Attributes.Add<string>("LB.ExperimentID", this.ExperimentID);
            file.Attributes.Add<string>("LB.CellType", this.CellType);
            file.Attributes.Add<string>("LB.CellAge", this.CellAge);
            file.Attributes.Add<string>("LB.Compound", this.Compound);
            file.Attributes.Add<string>("LB.Medium", this.Medium);
            file.Attributes.Add<string>("LB.Institution", this.Institution);
            file.Attributes.Add<string>("LB.Director", this.Director);
            file.Attributes.Add<string>("LB.Lab", this.Lab);
            file.Attributes.Add<string>("LB.Scientist", this.Scientist);
            file.Attributes.Add<string>("LB.Operator", this.Operator);

            string tagstring = "";
            int i = 1;
            foreach (string tag in this.Tags) {
                if (tag.Length > 0) {
                    tagstring += tag;
                    if (i < this.Tags.Count) {
                        tagstring += ", ";
                    }
                    ++i;
                }
            }
            file.Attributes.Add<string>("LB.Tags", tagstring);
            file.Attributes.Add<string>("LB.Notes", this.Notes);
        }

        /// <summary>
        /// Reads the specified .file.
        /// </summary>
        /// <param name="file">The .file.</param>
        /// <exception cref="System.Exception">Error reading file header.</exception>
        public void Read(Hdf5File file) {
            try {
                var version = (int)file.Attributes["LB.Version"].Value;

                this.SourceFileID = Guid.Parse((string)file.Attributes["LB.SourceFileID"].Value);
                this.RecordingDuration = (long)file.Attributes["LB.RecordingDuration"].Value;

                enUnit tickType = (enUnit)Enum.Parse(typeof(enUnit), (string)file.Attributes["LB.TickUnit"].Value);
                Int32 tickExp = (Int32)file.Attributes["LB.TickUnitExponent"].Value;
                this.TickUnit = new Unit(tickType, tickExp);

                this.MeaName = (string)file.Attributes["LB.MeaName"].Value;
                this.MeaType = (string)file.Attributes["LB.MeaType"].Value;
                this.MeaSN = (string)file.Attributes["LB.MeaSN"].Value;
                this.StudyID = (string)file.Attributes["LB.StudyID"].Value;
                this.StudyName = (string)file.Attributes["LB.StudyName"].Value;
                this.ExperimentID = (string)file.Attributes["LB.ExperimentID"].Value;
                this.CellType = (string)file.Attributes["LB.CellType"].Value;
                this.CellAge = (string)file.Attributes["LB.CellAge"].Value;
                this.Compound = (string)file.Attributes["LB.Compound"].Value;
                this.Medium = (string)file.Attributes["LB.Medium"].Value;
                this.Institution = (string)file.Attributes["LB.Institution"].Value;
                this.Director = (string)file.Attributes["LB.Director"].Value;
                this.Lab = (string)file.Attributes["LB.Lab"].Value;
                this.Scientist = (string)file.Attributes["LB.Scientist"].Value;
                this.Operator = (string)file.Attributes["LB.Operator"].Value;

                var tagstring = (string)file.Attributes["LB.Tags"].Value;
                this.Tags = new List<string>();
                string[] tokens = tagstring.Split(',');
                foreach (string token in tokens) {
                    string tag = token.Trim();
                    if (tag.Length > 0) {
                        this.Tags.Add(tag);
                    }
                }

                this.Notes = (string)file.Attributes["LB.Notes"].Value;
            }
            catch (System.Exception) {
                throw new System.Exception("Error reading file header.");
            }
        }

        /// <summary>
        /// Writes the specified writer.
        /// </summary>
        /// <param name="writer">The writer.</param>
        public void Write(System.Xml.XmlWriter writer) {
            writer.WriteStartElement("LabBook");
            writer.WriteAttributeString("Version", this.version.ToString());
            writer.WriteElementString("StudyID", this.StudyID);
            writer.WriteElementString("StudyName", this.StudyName);
            writer.WriteElementString("ExperimentID", this.ExperimentID);
            writer.WriteElementString("CellType", this.CellType);
            writer.WriteElementString("CellAge", this.CellAge);
            writer.WriteElementString("Compound", this.Compound);
            writer.WriteElementString("Medium", this.Medium);
            writer.WriteElementString("Institution", this.Institution);
            writer.WriteElementString("Director", this.Director);
            writer.WriteElementString("Lab", this.Lab);
            writer.WriteElementString("Scientist", this.Scientist);
            writer.WriteElementString("Operator", this.Operator);

            string tagstring = "";
            foreach (string tag in this.Tags) {
                tagstring += tag;
                tagstring += ", ";
            }
            writer.WriteElementString("Tags", tagstring);

            writer.WriteElementString("Notes", this.Notes);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads the specified reader.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <exception cref="System.FieldAccessException">Cannot read LabBook</exception>
        public void Read(System.Xml.XmlReader reader) {

            reader.Read();

            reader.IsStartElement();
            if ("LabBook" == reader.Name) {
                string val = reader.GetAttribute("Version");
                if (val != null) {
                    Int32.Parse(val);
                }
            }
            else {
                throw new System.FieldAccessException("Cannot read LabBook");
            }

            this.Tags = new List<string>();
            while (reader.Read()) {
                if (reader.NodeType == System.Xml.XmlNodeType.EndElement && reader.Name == "LabBook") {
                    break;
                }

                if (reader.NodeType == System.Xml.XmlNodeType.Element) {
                    if (!reader.IsEmptyElement) {
                        if ("StudyID" == reader.Name) {
                            this.StudyID = reader.ReadString();
                        }
                        else if ("StudyName" == reader.Name) {
                            this.StudyName = reader.ReadString();
                        }

                        else if ("ExperimentID" == reader.Name) {
                            this.ExperimentID = reader.ReadString();
                        }
                        else if ("CellType" == reader.Name) {
                            this.CellType = reader.ReadString();
                        }
                        else if ("CellAge" == reader.Name) {
                            this.CellAge = reader.ReadString();
                        }
                        else if ("Compound" == reader.Name) {
                            this.Compound = reader.ReadString();
                        }
                        else if ("Medium" == reader.Name) {
                            this.Medium = reader.ReadString();
                        }
                        else if ("Institution" == reader.Name) {
                            this.Institution = reader.ReadString();
                        }
                        else if ("Director" == reader.Name) {
                            this.Director = reader.ReadString();
                        }
                        else if ("Lab" == reader.Name) {
                            this.Lab = reader.ReadString();
                        }
                        else if ("Scientist" == reader.Name) {
                            this.Scientist = reader.ReadString();
                        }
                        else if ("Operator" == reader.Name) {
                            this.Operator = reader.ReadString();
                        }
                        else if ("Tags" == reader.Name) {
                            string tagstring = reader.ReadString();
                            string[] tokens = tagstring.Split(',');
                            foreach (string token in tokens) {
                                string tag = token.Trim();
                                if (tag.Length > 0) {
                                    this.Tags.Add(tag);
                                }
                            }
                        }
                        else if ("Notes" == reader.Name) {
                            this.Notes = reader.ReadString();
                        }
                    }
                }
            }
        }
    } // class
} // namespace
