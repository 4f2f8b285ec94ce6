/*
 * Saves the application's settings sections to one XML file and reads them back. The file has a
 * fixed root element name and a Version attribute. Write and Read visit the sections in the same
 * fixed order, and each section writes or reads its own part through the shared XmlWriter or
 * XmlReader, so both orders must stay matched. Read raises EvtReset once every section has been
 * read. Recorder uses Write to save a settings file next to each recording.
 */
using System;
using System.Xml;
using System.IO;
using Branelor.CMOS.DeviceSettings;
using Branelor.InstrumentBase;
using Branelor.DigitalEventTool;
using Branelor.StimulationTool;
using SettingsStimulator = Branelor.CMOS.DeviceSettings.SettingsStimulator;

namespace Branelor.CMOS.FileIO
{
    public class SettingsIO : Settings
    {
        /// <summary>
        /// Root element name; Read and FileGUID throw when the first element of a file has a
        /// different name.
        /// </summary>
        const string name = "CMOS-MEA-Control-Settings";

        public SettingsEnvironment Environment { get; set; }
        public SettingsDevice Device { get; set; }
        public SettingsCMOSMea DeviceCMosMea { get; set; }
        public SettingsDataSource DeviceDataSource { get; set; }
        public SettingsStimulator DeviceStimulator { get; set; }
        public SettingsCalibration DeviceCalibration { get; set; }
        public SettingsDigitalEventTool DigitalEventDetector { get; set; }
        public SettingsDigitalEventTool StgSidebandEventDetector { get; set; }
        public SettingsStimulationTool StimulationTool { get; set; }
        public SettingsRecorder Recorder { get; set; }

        /// <summary>
        /// Only Environment is created here. Every other section must be assigned before Write or
        /// Read, because both methods call into each section directly.
        /// </summary>
        public SettingsIO() : base()
        {
            Version = 1;
            Environment = new SettingsEnvironment();
        }

        /// <summary>
        /// An existing file whose first element is not the settings root causes a
        /// FieldAccessException; a missing file is not opened.
        /// </summary>
        public Guid FileGUID(string fileName)
        {
            if (File.Exists(fileName))
            {
                XmlReaderSettings settings = new XmlReaderSettings();
                using (XmlReader xmlReader = XmlReader.Create(fileName, settings))
                {
                    xmlReader.Read();
                    xmlReader.IsStartElement();

                    if (name != xmlReader.Name)
                        throw new FieldAccessException("Cannot read info from settings file.");
                }
            }

            return new Guid("00000000000000000000000000000000");
        }

        /// <summary>
        /// An empty name returns false without touching the disk. XmlWriter.Create creates the file
        /// or overwrites an existing one, and output is indented with four spaces.
        /// </summary>
        public bool Write(string fileName)
        {
            if (fileName.Length == 0)
                return false;

            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.IndentChars = "    ";

            using (XmlWriter xmlWriter = XmlWriter.Create(fileName, settings))
            {
                // The section order below must match the read order in Read.
                xmlWriter.WriteStartElement(name);
                xmlWriter.WriteAttributeString("Version", this.Version.ToString());

                this.Environment.Write(xmlWriter);
                this.Device.Write(xmlWriter);
                this.DeviceCMosMea.Write(xmlWriter);
                this.DeviceDataSource.Write(xmlWriter);
                this.DeviceStimulator.Write(xmlWriter);
                this.DeviceCalibration.Write(xmlWriter);
                this.DigitalEventDetector.Write(xmlWriter);
                this.StgSidebandEventDetector.Write(xmlWriter);
                this.StimulationTool.Write(xmlWriter);
                this.Recorder.Write(xmlWriter);

                xmlWriter.WriteEndElement();
                xmlWriter.Flush();
                xmlWriter.Close();
            }

            return true;
        }

        public class ResetEventArgs : EventArgs
        {
            public SettingsIO Settings { get; private set; }

            public ResetEventArgs(SettingsIO settings)
            {
                Settings = settings;
            }
        }

        /// <summary>
        /// Raised at the end of a successful Read, carrying this instance, so listeners can take
        /// over the newly read values.
        /// </summary>
        public event Action<ResetEventArgs> EvtReset;
        /// <summary>
        /// Reads the settings from the file.
        /// </summary>
        /// <param name="fileName">The name of the file the settings are read from.</param>
        /// <returns>Returns <c>false</c> if the file does not exist, otherwise <c>true</c>.</returns>
        public bool Read(string fileName)
        {
            XmlReaderSettings settings = null;
            XmlReader xmlReader = null;
            if (!File.Exists(fileName))
                return false;

            settings = new XmlReaderSettings();
            using (xmlReader = XmlReader.Create(fileName, settings))
            {
                // Only the first node is examined. Its name must equal the root name, or the
                // method throws before any section is read.
                xmlReader.Read();
                xmlReader.IsStartElement();
                if (name == xmlReader.Name)
                {
                    string attribute = xmlReader.GetAttribute("Version");
                    if (attribute != null)
                    {
                        int.Parse(attribute);
                    }
                }
                else
                {
                    throw new FieldAccessException("Cannot read CMOS-MEA-Control-Settings");
                }

                // Sections are read in the same order Write emits them; each reads its own part
                // from the reader's current position.
                this.Environment.Read(xmlReader);
                this.Device.Read(xmlReader);
                this.DeviceCMosMea.Read(xmlReader);
                this.DeviceDataSource.Read(xmlReader);
                this.DeviceStimulator.Read(xmlReader);
                this.DeviceCalibration.Read(xmlReader);
                this.DigitalEventDetector.Read(xmlReader);
                this.StgSidebandEventDetector.Read(xmlReader);
                this.StimulationTool.Read(xmlReader);
                this.Recorder.Read(xmlReader);

                // Raised inside the using block, while the reader is still open, after every
                // section has been read.
                EvtReset?.Invoke(new ResetEventArgs(this));
            }

            return true;
        }
    }
}
