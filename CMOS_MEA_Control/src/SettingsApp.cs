/*
 * Holds application-wide defaults (serial number, default folders, chip detection options,
 * recording flags) and queue options for each tool and view, and stores them as one XML file at
 * the path given to the constructor. The constructor fills every property with its default. A
 * caller creates the object, calls Read to overwrite whatever the file contains, and calls Write
 * to store the current values. Write emits a root element with a Version attribute, text elements
 * for the scalar settings and one element per tool. Read walks the file matching elements by name,
 * so their order does not matter and absent ones keep their current values.
 */
using Branelor.CMOS.DeviceSettings;

using System.IO;
using System.Xml;

namespace CMOS_MEA_Control
{
  public class SettingsApp
  {
    /// <summary>
    /// Root element name, written by Write and checked by Read; the end-of-root test in Read
    /// repeats the same text as a literal, so both must change together.
    /// </summary>
    private const string name = "ApplicationSettings";
    /// <summary>
    /// File to write and read, set only by the constructor; an empty string makes both Write and
    /// Read return false without touching the disk, and a null path makes their Length check throw.
    /// </summary>
    private string path = "";

    /// <summary>
    /// Format number written as the root's Version attribute; fixed at 3 by the constructor and not
    /// changed by Read.
    /// </summary>
    public int Version { get; private set; }

    public string DefaultCMOSMEASerialNumber { get; set; }
    public string DefaultRawDataFolder { get; set; }
    public string DefaultTemplateFolder { get; set; }
    public string DefaultStimulationFileFolder { get; set; }

    /// <summary>
    /// Queue options for one tool or view, stored as one XML element whose three attributes are
    /// named after these properties.
    /// </summary>
    public class InstrumentConfig
    {
      public bool Asynchron { get; set; }
      public bool QueueLimit { get; set; }
      /// <summary>
      /// In the defaults, -1 is always paired with QueueLimit false and a positive count with
      /// QueueLimit true.
      /// </summary>
      public long QueueSize { get; set; }
    }

    /// <summary>
    /// Each instance is created in the constructor and only has its fields set by Read, never
    /// replaced, so references taken before Read see the loaded values.
    /// </summary>
    public InstrumentConfig ActivityTool { get; set; }
    public InstrumentConfig SensorArrayTool { get; set; }
    public InstrumentConfig ConversionFactorTool { get; set; }
    public InstrumentConfig DigitalInPortEventTool { get; set; }
    public InstrumentConfig StgSidebandEventTool { get; set; }
    public InstrumentConfig BathCurrentView { get; set; }
    public InstrumentConfig SensorCurrentView { get; set; }
    public InstrumentConfig TemperatureView { get; set; }
    public InstrumentConfig AuxiliaryChannelView { get; set; }
    public InstrumentConfig SpikeTool { get; set; }

    public bool SkipChipDetection { get; set; }
    /// <summary>
    /// Stored in the file by enum member name, so renaming a member of enChipType makes existing
    /// files fail in Enum.Parse.
    /// </summary>
    public enChipType EnforceChipType { get; set; }

    public bool SaveSensorCalibration { get; set; }
    public bool EnableCurrentRecording { get; set; }

    /// <summary>
    /// Sets every property to its default; nothing is read from disk here, so Read must be called
    /// to load the file.
    /// </summary>
    public SettingsApp(string path)
    {
      this.path = path;
      Version = 3;

      DefaultCMOSMEASerialNumber = "";
      DefaultRawDataFolder = "";
      DefaultTemplateFolder = "";
      DefaultStimulationFileFolder = "";

      // Defaults fall into three groups: ActivityTool and the four views are asynchronous with a
      // limited queue (50 for ActivityTool, 20 for each view), SpikeTool is asynchronous with no
      // limit, and the remaining tools are synchronous with no limit and QueueSize -1.
      ActivityTool = new InstrumentConfig();
      ActivityTool.Asynchron = true;
      ActivityTool.QueueLimit = true;
      ActivityTool.QueueSize = 50;

      SensorArrayTool = new InstrumentConfig();
      SensorArrayTool.Asynchron = false;
      SensorArrayTool.QueueLimit = false;
      SensorArrayTool.QueueSize = -1;

      ConversionFactorTool = new InstrumentConfig();
      ConversionFactorTool.Asynchron = false;
      ConversionFactorTool.QueueLimit = false;
      ConversionFactorTool.QueueSize = -1;

      DigitalInPortEventTool = new InstrumentConfig();
      DigitalInPortEventTool.Asynchron = false;
      DigitalInPortEventTool.QueueLimit = false;
      DigitalInPortEventTool.QueueSize = -1;

      StgSidebandEventTool = new InstrumentConfig();
      StgSidebandEventTool.Asynchron = false;
      StgSidebandEventTool.QueueLimit = false;
      StgSidebandEventTool.QueueSize = -1;

      BathCurrentView = new InstrumentConfig();
      BathCurrentView.Asynchron = true;
      BathCurrentView.QueueLimit = true;
      BathCurrentView.QueueSize = 20;

      SensorCurrentView = new InstrumentConfig();
      SensorCurrentView.Asynchron = true;
      SensorCurrentView.QueueLimit = true;
      SensorCurrentView.QueueSize = 20;

      TemperatureView = new InstrumentConfig();
      TemperatureView.Asynchron = true;
      TemperatureView.QueueLimit = true;
      TemperatureView.QueueSize = 20;

      AuxiliaryChannelView = new InstrumentConfig();
      AuxiliaryChannelView.Asynchron = true;
      AuxiliaryChannelView.QueueLimit = true;
      AuxiliaryChannelView.QueueSize = 20;

      SpikeTool = new InstrumentConfig();
      SpikeTool.Asynchron = true;
      SpikeTool.QueueLimit = false;
      SpikeTool.QueueSize = -1;

      SkipChipDetection = false;
      // default(enChipType) is the value 0; Write stores it as the member name that has value 0,
      // or as the text 0 if no member has it, and Enum.Parse accepts either form.
      EnforceChipType = default(enChipType);

      SaveSensorCalibration = false;
      EnableCurrentRecording = false;
    }

    /// <summary>
    /// Overwrites the file at path with the current values and returns true; returns false only for
    /// an empty path. Errors from creating or writing the file are not caught and reach the caller.
    /// </summary>
    public bool Write()
    {
      if (path.Length == 0)
      {
        return false;
      }

      // Indentation only affects how the file looks; Read acts only on Element nodes, so the
      // whitespace it adds is passed over.
      XmlWriterSettings roSettings = new XmlWriterSettings();
      roSettings.Indent = true;
      roSettings.IndentChars = ("    ");
      // XmlWriter.Create replaces any existing file at path, and the using block disposes the
      // writer even if a write throws.
      using (XmlWriter xmlWriter = XmlWriter.Create(path, roSettings))
      {
        //Application
        xmlWriter.WriteStartElement(name);
        xmlWriter.WriteAttributeString("Version", Version.ToString());

        // String settings become element text; an empty string produces an element with no
        // content, which Read skips, so the property keeps the value it held before Read (an empty
        // string right after the constructor).
        xmlWriter.WriteElementString("DefaultCMOSMEASerialNumber", DefaultCMOSMEASerialNumber);
        xmlWriter.WriteElementString("DefaultRawDataFolder", DefaultRawDataFolder);
        xmlWriter.WriteElementString("DefaultTemplateFolder", DefaultTemplateFolder);
        xmlWriter.WriteElementString("DefaultStimulationFileFolder", DefaultStimulationFileFolder);

        // Booleans are written by bool.ToString as True or False, which bool.Parse in Read
        // accepts.
        xmlWriter.WriteElementString("SkipChipDetection", SkipChipDetection.ToString());
        xmlWriter.WriteElementString("EnforceChipType", EnforceChipType.ToString());
        
        xmlWriter.WriteElementString("SaveSensorCalibration", SaveSensorCalibration.ToString());
        xmlWriter.WriteElementString("EnableCurrentRecording", EnableCurrentRecording.ToString());

        // Each tool is one element whose three attributes hold its InstrumentConfig; Write and
        // Read are kept in step only by element name, so a new tool needs both a block here and a
        // matching branch in Read.
        xmlWriter.WriteStartElement("ActivityTool");
        xmlWriter.WriteAttributeString("Asynchron", ActivityTool.Asynchron.ToString());
        xmlWriter.WriteAttributeString("QueueLimit", ActivityTool.QueueLimit.ToString());
        xmlWriter.WriteAttributeString("QueueSize", ActivityTool.QueueSize.ToString());
        xmlWriter.WriteEndElement();

        xmlWriter.WriteStartElement("SensorArrayTool");
        xmlWriter.WriteAttributeString("Asynchron", SensorArrayTool.Asynchron.ToString());
        xmlWriter.WriteAttributeString("QueueLimit", SensorArrayTool.QueueLimit.ToString());
        xmlWriter.WriteAttributeString("QueueSize", SensorArrayTool.QueueSize.ToString());
        xmlWriter.WriteEndElement();

        xmlWriter.WriteStartElement("ConversionFactorTool");
        xmlWriter.WriteAttributeString("Asynchron", ConversionFactorTool.Asynchron.ToString());
        xmlWriter.WriteAttributeString("QueueLimit", ConversionFactorTool.QueueLimit.ToString());
        xmlWriter.WriteAttributeString("QueueSize", ConversionFactorTool.QueueSize.ToString());
        xmlWriter.WriteEndElement();

        xmlWriter.WriteStartElement("DigitalInPortEventTool");
        xmlWriter.WriteAttributeString("Asynchron", DigitalInPortEventTool.Asynchron.ToString());
        xmlWriter.WriteAttributeString("QueueLimit", DigitalInPortEventTool.QueueLimit.ToString());
        xmlWriter.WriteAttributeString("QueueSize", DigitalInPortEventTool.QueueSize.ToString());
        xmlWriter.WriteEndElement();

        xmlWriter.WriteStartElement("StgSidebandEventTool");
        xmlWriter.WriteAttributeString("Asynchron", StgSidebandEventTool.Asynchron.ToString());
        xmlWriter.WriteAttributeString("QueueLimit", StgSidebandEventTool.QueueLimit.ToString());
        xmlWriter.WriteAttributeString("QueueSize", StgSidebandEventTool.QueueSize.ToString());
        xmlWriter.WriteEndElement();

        xmlWriter.WriteStartElement("BathCurrentView");
        xmlWriter.WriteAttributeString("Asynchron", BathCurrentView.Asynchron.ToString());
        xmlWriter.WriteAttributeString("QueueLimit", BathCurrentView.QueueLimit.ToString());
        xmlWriter.WriteAttributeString("QueueSize", BathCurrentView.QueueSize.ToString());
        xmlWriter.WriteEndElement();

        xmlWriter.WriteStartElement("SensorCurrentView");
        xmlWriter.WriteAttributeString("Asynchron", SensorCurrentView.Asynchron.ToString());
        xmlWriter.WriteAttributeString("QueueLimit", SensorCurrentView.QueueLimit.ToString());
        xmlWriter.WriteAttributeString("QueueSize", SensorCurrentView.QueueSize.ToString());
        xmlWriter.WriteEndElement();

        xmlWriter.WriteStartElement("TemperatureView");
        xmlWriter.WriteAttributeString("Asynchron", TemperatureView.Asynchron.ToString());
        xmlWriter.WriteAttributeString("QueueLimit", TemperatureView.QueueLimit.ToString());
        xmlWriter.WriteAttributeString("QueueSize", TemperatureView.QueueSize.ToString());
        xmlWriter.WriteEndElement();

        xmlWriter.WriteStartElement("AuxiliaryChannelView");
        xmlWriter.WriteAttributeString("Asynchron", AuxiliaryChannelView.Asynchron.ToString());
        xmlWriter.WriteAttributeString("QueueLimit", AuxiliaryChannelView.QueueLimit.ToString());
        xmlWriter.WriteAttributeString("QueueSize", AuxiliaryChannelView.QueueSize.ToString());
        xmlWriter.WriteEndElement();

        xmlWriter.WriteStartElement("SpikeTool");
        xmlWriter.WriteAttributeString("Asynchron", SpikeTool.Asynchron.ToString());
        xmlWriter.WriteAttributeString("QueueLimit", SpikeTool.QueueLimit.ToString());
        xmlWriter.WriteAttributeString("QueueSize", SpikeTool.QueueSize.ToString());
        xmlWriter.WriteEndElement();

        // Closes the root element; every WriteStartElement above must be balanced for the file to
        // be well-formed.
        xmlWriter.WriteEndElement();

        xmlWriter.Flush();
        xmlWriter.Close();
      }

      return true;
    }//Write

    /// <summary>
    /// Loads values from the file at path into the existing properties and returns true; returns
    /// false only for an empty path. A missing or locked file, a wrong root element, or text that
    /// fails bool.Parse, int.Parse or Enum.Parse throws to the caller, and properties set before
    /// the failure stay changed.
    /// </summary>
    public bool Read()
    {
      if (path.Length == 0)
      {
        return false;
      }

      XmlReaderSettings roSettings = new XmlReaderSettings();
      using (XmlReader xmlReader = XmlReader.Create(path, roSettings))
      {
        // The first Read lands on the first node of the document, which may be the XML declaration
        // rather than the root element.
        xmlReader.Read();
        // Called for its side effect: IsStartElement moves to the next content node, skipping the
        // declaration and whitespace, so Name below is the root element's name.
        xmlReader.IsStartElement();
        // A file whose root has another name, for example a template file written by TemplateIO,
        // is rejected before any property changes.
        if (name == xmlReader.Name)
        {
          string attr = xmlReader.GetAttribute("Version");
          if (attr != null)
          {
            int ver = int.Parse(attr);
          }
        }
        else
        {
          // Thrown to the caller rather than reported as false, unlike the empty-path case.
          throw new System.FieldAccessException("Cannot read ApplicationSettings");
        }

        // Each iteration advances one node; elements with names not matched below are passed over,
        // so unknown elements do not stop the read.
        while (xmlReader.Read())
        {
          // Ends at the root's closing tag; without this test the loop would still end at the end
          // of the file.
          if ((xmlReader.NodeType == XmlNodeType.EndElement) && (xmlReader.Name == "ApplicationSettings"))
          {
            break;
          }

          // Start tags with content are handled, and self-closing tags with attributes (Write closes
          // each tool element that way); a self-closing text element leaves its property unchanged.
          if (xmlReader.NodeType == XmlNodeType.Element && (!xmlReader.IsEmptyElement || xmlReader.HasAttributes))
          {
            if ("DefaultCMOSMEASerialNumber" == xmlReader.Name)
            {
              // ReadString returns the element's text and leaves the reader on its end tag, so the
              // next iteration continues after this element.
              DefaultCMOSMEASerialNumber = xmlReader.ReadString();
            }
            else if ("DefaultRawDataFolder" == xmlReader.Name)
            {
              DefaultRawDataFolder = xmlReader.ReadString();
            }
            else if ("DefaultTemplateFolder" == xmlReader.Name)
            {
              DefaultTemplateFolder = xmlReader.ReadString();
            }
            else if ("DefaultStimulationFileFolder" == xmlReader.Name)
            {
              DefaultStimulationFileFolder = xmlReader.ReadString();
            }
            else if ("SkipChipDetection" == xmlReader.Name)
            {
              // bool.Parse accepts True or False in any letter case, with surrounding whitespace;
              // any other text throws FormatException and ends the whole Read.
              SkipChipDetection = bool.Parse(xmlReader.ReadString());
            }
            else if ("EnforceChipType" == xmlReader.Name)
            {
              string sSensorType = xmlReader.ReadString().TrimEnd(new char[] { (char)0xb5 });
              // The trimmed text must match an enChipType member name or a number, otherwise
              // Enum.Parse throws ArgumentException and ends the whole Read.
              EnforceChipType = (enChipType)System.Enum.Parse(typeof(enChipType), sSensorType);
            }
            else if ("SaveSensorCalibration" == xmlReader.Name)
            {
              SaveSensorCalibration = bool.Parse(xmlReader.ReadString());
            }
            else if ("EnableCurrentRecording" == xmlReader.Name)
            {
              EnableCurrentRecording = bool.Parse(xmlReader.ReadString());
            }
            else if ("ActivityTool" == xmlReader.Name)
            {
              // GetAttribute returns null for a missing attribute and bool.Parse throws on null,
              // so a handled tool element must carry all three attributes.
              ActivityTool.Asynchron = bool.Parse(xmlReader.GetAttribute("Asynchron"));
              ActivityTool.QueueLimit = bool.Parse(xmlReader.GetAttribute("QueueLimit"));
              // The attribute is parsed as an int and widened to long on assignment; for example
              // QueueSize="50" gives 50 and QueueSize="-1" gives -1.
              ActivityTool.QueueSize = int.Parse(xmlReader.GetAttribute("QueueSize"));
            }
            else if ("SensorArrayTool" == xmlReader.Name)
            {
              SensorArrayTool.Asynchron = bool.Parse(xmlReader.GetAttribute("Asynchron"));
              SensorArrayTool.QueueLimit = bool.Parse(xmlReader.GetAttribute("QueueLimit"));
              SensorArrayTool.QueueSize = int.Parse(xmlReader.GetAttribute("QueueSize"));
            }
            else if ("ConversionFactorTool" == xmlReader.Name)
            {
              ConversionFactorTool.Asynchron = bool.Parse(xmlReader.GetAttribute("Asynchron"));
              ConversionFactorTool.QueueLimit = bool.Parse(xmlReader.GetAttribute("QueueLimit"));
              ConversionFactorTool.QueueSize = int.Parse(xmlReader.GetAttribute("QueueSize"));
            }
            else if ("DigitalInPortEventTool" == xmlReader.Name)
            {
              DigitalInPortEventTool.Asynchron = bool.Parse(xmlReader.GetAttribute("Asynchron"));
              DigitalInPortEventTool.QueueLimit = bool.Parse(xmlReader.GetAttribute("QueueLimit"));
              DigitalInPortEventTool.QueueSize = int.Parse(xmlReader.GetAttribute("QueueSize"));
            }
            else if ("StgSidebandEventTool" == xmlReader.Name)
            {
              StgSidebandEventTool.Asynchron = bool.Parse(xmlReader.GetAttribute("Asynchron"));
              StgSidebandEventTool.QueueLimit = bool.Parse(xmlReader.GetAttribute("QueueLimit"));
              StgSidebandEventTool.QueueSize = int.Parse(xmlReader.GetAttribute("QueueSize"));
            }
            else if ("BathCurrentView" == xmlReader.Name)
            {
              BathCurrentView.Asynchron = bool.Parse(xmlReader.GetAttribute("Asynchron"));
              BathCurrentView.QueueLimit = bool.Parse(xmlReader.GetAttribute("QueueLimit"));
              BathCurrentView.QueueSize = int.Parse(xmlReader.GetAttribute("QueueSize"));
            }
            else if ("SensorCurrentView" == xmlReader.Name)
            {
              SensorCurrentView.Asynchron = bool.Parse(xmlReader.GetAttribute("Asynchron"));
              SensorCurrentView.QueueLimit = bool.Parse(xmlReader.GetAttribute("QueueLimit"));
              SensorCurrentView.QueueSize = int.Parse(xmlReader.GetAttribute("QueueSize"));
            }
            else if ("TemperatureView" == xmlReader.Name)
            {
              TemperatureView.Asynchron = bool.Parse(xmlReader.GetAttribute("Asynchron"));
              TemperatureView.QueueLimit = bool.Parse(xmlReader.GetAttribute("QueueLimit"));
              TemperatureView.QueueSize = int.Parse(xmlReader.GetAttribute("QueueSize"));
            }
            else if ("AuxiliaryChannelView" == xmlReader.Name)
            {
              AuxiliaryChannelView.Asynchron = bool.Parse(xmlReader.GetAttribute("Asynchron"));
              AuxiliaryChannelView.QueueLimit = bool.Parse(xmlReader.GetAttribute("QueueLimit"));
              AuxiliaryChannelView.QueueSize = int.Parse(xmlReader.GetAttribute("QueueSize"));
            }
            else if ("SpikeTool" == xmlReader.Name)
            {
              SpikeTool.Asynchron = bool.Parse(xmlReader.GetAttribute("Asynchron"));
              SpikeTool.QueueLimit = bool.Parse(xmlReader.GetAttribute("QueueLimit"));
              SpikeTool.QueueSize = int.Parse(xmlReader.GetAttribute("QueueSize"));
            }
          }
        }//while xmlReader
        // Reached at the root's closing tag or at the end of the file; the using block then closes
        // the file.
        return true;
      }
    }//Read
  }
}
