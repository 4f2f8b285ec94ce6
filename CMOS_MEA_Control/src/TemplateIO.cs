/*
 * Saves and loads an experiment template: one XML file in which each device and tool settings
 * object writes or reads its own section, in a fixed order, under a root element that carries a
 * version number. Write and Read report progress to EvtState subscribers as a Start event followed
 * by either Finished or Error. They return false for errors raised while handling the sections
 * instead of throwing. Each section reader consumes the stream in turn, so the order in Read must
 * mirror Write, with version checks skipping sections that older files lack or consuming ones only
 * they contain. All settings properties must be assigned before either call.
 */
using Branelor.CMOS.Base;
using Branelor.CMOS.DeviceSettings;

using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace CMOS_MEA_Control
{
  public class TemplateIO : SettingsBase
  {
    /// <summary>
    /// Root element name; Read rejects any file whose first element has another name.
    /// </summary>
    private const string name = "CMOS-MEA-Control-Template";

    /// <summary>
    /// Each Write or Read raises one Start value, then exactly one Finished or Error value, unless
    /// opening the file throws first and no event is raised.
    /// </summary>
    public enum enState
    {
      ReadStart = 0,
      ReadFinished = 1,
      ReadError = 2,
      WriteStart = 3,
      WriteFinished = 4,
      WriteError = 5,
    }

    public class StateEventArgs : EventArgs
    {
      public StateEventArgs(string filename, enState state, string message)
      {
        FileName = filename;
        State = state;
        Message = message;
      }

      public string FileName { get; private set; }
      public enState State { get; private set; }
      public string Message { get; private set; }
    }

    public string TemplateFileExtension { get; set; }

    /// <summary>
    /// Handlers run synchronously on the thread that called Write or Read, before that call
    /// returns.
    /// </summary>
    public event Action<StateEventArgs> EvtState;

    public SettingsDevice Device { get; set; }
    public SettingsCMOSMea DeviceCMosMea { get; set; }
    public SettingsDataSource DeviceDataSource { get; set; }
    public SettingsStimulator DeviceStimulator { get; set; }
    public SettingsCalibration DeviceCalibration { get; set; }

    public Branelor.CMOS.Activity.SettingsActivityTool ActivityTool { get; set; }
    public Branelor.CMOS.GuiTools.SettingsRois ActivityToolRois { get; set; }

    public Branelor.DigitalEventTool.SettingsDigitalEventTool DigitalEventDetector { get; set; }
    public Branelor.DigitalEventTool.SettingsDigitalEventTool StgSidebandEventDetector { get; set; }
    public Branelor.StimulationTool.SettingsStimulationTool StimulationTool { get; set; }
    public Branelor.CMOS.SensorArrayTool.SettingsSensorArrayTool SensorArrayTool { get; set; }
    public Branelor.CMOS.SpikeTool.SettingsSpikeTool SpikeTool { get; set; }
    public Branelor.CMOS.Tools.SettingsSpikeDetector SpikeToolSpikeDetector { get; set; }
    public Branelor.CMOS.GuiTools.SettingsMapCreator SpikeToolMapCreator { get; set; }
    
    public Branelor.CMOS.FileIO.SettingsRecorder Recorder { get; set; }

    /// <summary>
    /// Format number written into new files; Read compares a file's number with it to decide which
    /// sections to expect and whether to warn.
    /// </summary>
    public TemplateIO()
    {
      Version = 4;
    }

    /// <summary>
    /// Writes every section to fileName and returns true; returns false for an empty name, or when
    /// any section throws, in which case WriteError carries the exception message. Errors from
    /// creating the file are not caught and reach the caller.
    /// </summary>
    public bool Write(string fileName)
    {
      if (fileName.Length == 0)
      {
        return false;
      }

      XmlWriterSettings roSettings = new XmlWriterSettings();
      roSettings.Indent = true;
      roSettings.IndentChars = ("    ");
      using (XmlWriter xmlWriter = XmlWriter.Create(fileName, roSettings))
      {
        if (null != EvtState)
        {
          EvtState(new StateEventArgs(fileName, enState.WriteStart, ""));
        }

        try
        {
          //Application
          xmlWriter.WriteStartElement(name);
          // Read takes this number as the template version; a file without it counts as version 1,
          // which Read refuses.
          xmlWriter.WriteAttributeString("Version", Version.ToString());

          //write instrument settings
          Device.WriteTemplate(xmlWriter);
          // This section order is the order Read consumes them in, so moving a call here requires
          // the same move in Read; a null settings property throws here and becomes a WriteError.
          DeviceCMosMea.WriteTemplate(xmlWriter);
          DeviceDataSource.WriteTemplate(xmlWriter);
          DeviceCalibration.WriteTemplate(xmlWriter);
          SensorArrayTool.WriteTemplate(xmlWriter);
          ActivityTool.WriteTemplate(xmlWriter);
          ActivityToolRois.WriteTemplate(xmlWriter);
          DigitalEventDetector.WriteTemplate(xmlWriter);
          StgSidebandEventDetector.WriteTemplate(xmlWriter);
          StimulationTool.Write(xmlWriter);
          SpikeTool.WriteTemplate(xmlWriter);
          SpikeToolSpikeDetector.WriteTemplate(xmlWriter);
          SpikeToolMapCreator.Write(xmlWriter);
          Recorder.WriteTemplate(xmlWriter);
        }
        catch (Exception ex)
        {
          if (null != EvtState)
          {
            EvtState(new StateEventArgs(fileName, enState.WriteError, ex.Message));
          }
          return false;
        }

        xmlWriter.WriteEndElement();

        xmlWriter.Flush();
        xmlWriter.Close();

        EvtState?.Invoke(new StateEventArgs(fileName, enState.WriteFinished, ""));
      }

      return true;
    }//Write

    /// <summary>
    /// Loads every section from fileName into the assigned settings objects and returns true, or
    /// raises ReadError and returns false for a file that is not well-formed XML, a wrong root, a
    /// Version that is not a number, a version 1 file or any exception while reading sections.
    /// There is no empty-name check, and errors opening the file reach the caller.
    /// </summary>
    public bool Read(string fileName)
    {
      XmlReaderSettings roSettings = new XmlReaderSettings();
      using (XmlReader xmlReader = XmlReader.Create(fileName, roSettings))
      {
        if (null != EvtState)
        {
          EvtState(new StateEventArgs(fileName, enState.ReadStart, ""));
        }

        int tplVersion = 1;  // default version if attribute is not present

        try
        {
          xmlReader.Read();
          // Moves past the XML declaration and whitespace to the root element, so its name and
          // Version attribute can be checked.
          xmlReader.IsStartElement();
          if (name == xmlReader.Name)
          {
            string attr = xmlReader.GetAttribute("Version");
            if (attr != null)
            {
              tplVersion = int.Parse(attr);
            }
          }
          else
          {
            EvtState?.Invoke(new StateEventArgs(fileName, enState.ReadError, "Failed to read template file. This may be due to a wrong file type or a corrupted file."));
            return false;
          }
        }
        catch (Exception ex) when (ex is XmlException || ex is FormatException || ex is OverflowException)
        {
          // A file that is not well-formed XML, or whose Version is not a number, is a wrong file too.
          EvtState?.Invoke(new StateEventArgs(fileName, enState.ReadError, "Failed to read template file. This may be due to a wrong file type or a corrupted file."));
          return false;
        }

        // With Version 4: a version 1 file is refused here, versions 2 and 3 get the warning below
        // and load with the adjustments that follow, and 4 or higher loads without a warning.
        if (tplVersion == 1)
        {
          EvtState?.Invoke(new StateEventArgs(fileName, enState.ReadError, "Template files of version 1 are not supported anymore. Please create the template anew."));
          return false;
        }
        if (tplVersion < Version)
        {
          // The modal dialog blocks the calling thread until dismissed, and appears before any
          // section is read.
          System.Windows.Forms.MessageBox.Show("This Template file has an obsolete version. It may happen that the file can not be opened. Even if the settings are loaded without error message please check the settings carefully and save the template again.");
        }

        try
        {
          Device.ReadTemplate(xmlReader);
          DeviceCMosMea.ReadTemplate(xmlReader);
          DeviceDataSource.ReadTemplate(xmlReader);
          DeviceCalibration.ReadTemplate(xmlReader);
          // Files before version 4 have no SensorArrayTool section, so reading one would consume
          // the next section; for such files SensorArrayTool keeps its current values.
          if (tplVersion >= 4)
          {
            SensorArrayTool.ReadTemplate(xmlReader);
          }
          ActivityTool.ReadTemplate(xmlReader);
          ActivityToolRois.ReadTemplate(xmlReader);
          DigitalEventDetector.ReadTemplate(xmlReader);
          StgSidebandEventDetector.ReadTemplate(xmlReader);
          StimulationTool.Read(xmlReader);
          // Files before version 3 hold a trace tool section after the stimulation section; it is
          // consumed and discarded so the spike tool reader starts at its own section. For
          // example, a version 2 file runs this branch and skips the SensorArrayTool read above.
          if (tplVersion < 3)
          {
            FakeReadTraceToolTemplate(xmlReader);
          }
          SpikeTool.ReadTemplate(xmlReader);
          SpikeToolSpikeDetector.ReadTemplate(xmlReader);
          SpikeToolMapCreator.Read(xmlReader);
          Recorder.ReadTemplate(xmlReader);
        }
        catch (Exception ex)
        {
          // Any section failure, including the FieldAccessException from
          // FakeReadTraceToolTemplate, becomes a ReadError; sections read before it keep their new
          // values.
          EvtState?.Invoke(new StateEventArgs(fileName, enState.ReadError, ex.Message));
          return false;
        }

        EvtState?.Invoke(new StateEventArgs(fileName, enState.ReadFinished, ""));
      }

      return true;
    }//Read

    /// <summary>
    /// Consumes one SettingsTraceTool element and discards its contents, leaving the reader on its
    /// end tag. Throws FieldAccessException if the next element has another name, and bool.Parse
    /// throws if an Active value is not a boolean, so a malformed section still fails the load.
    /// </summary>
    private void FakeReadTraceToolTemplate(XmlReader reader)
    {
      reader.Read();
      reader.IsStartElement();
      if ("SettingsTraceTool" == reader.Name)
      {
        string attr = reader.GetAttribute("Version");
        if (attr != null)
        {
          int ver = int.Parse(attr);
        }
      }
      else
      {
        throw new System.FieldAccessException("Cannot read SettingsTraceTool");
      }

      while (reader.Read())
      {
        if ((reader.NodeType == XmlNodeType.EndElement) && (reader.Name == "SettingsTraceTool"))
        {
          break;
        }

        if (reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement)
        {
          if ("Active" == reader.Name)
          {
            bool dummy = bool.Parse(reader.ReadString());
          }
        }
      }//while xmlReader
    }

    /// <summary>
    /// TemplateIO is stored only through Write and Read; this and the following SettingsBase
    /// overrides always throw NotSupportedException.
    /// </summary>
    public override byte[] ToArray()
    {
      throw new System.NotSupportedException();
    }

    public override void ToObject(byte[] buffer, int version)
    {
      throw new System.NotSupportedException();
    }

    public override System.Collections.Generic.List<Tuple<string, Branelor.DataStream.enRawDataType>> GetH5DataType()
    {
      throw new System.NotSupportedException();
    }
    public override void Copy(SettingsBase copyFrom)
    {
      throw new System.NotSupportedException();
    }
  }
}
