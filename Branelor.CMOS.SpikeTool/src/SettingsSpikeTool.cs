/*
 * Holds the settings of a spike tool that takes one CMOS sensor frame stream as input and declares
 * a spike output stream and an event stream derived from it. The instance subscribes to the input
 * stream's entity, tick and conversion-factor events and re-raises them as its own parameterless
 * events. When the input stream is swapped, those subscriptions move to the new stream. Settings
 * are persisted in two ways: XML templates (WriteTemplate/ReadTemplate) and a raw binary buffer
 * (ToArray/ToObject) whose field order matches the schema from GetH5DataType.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;
using Branelor.CMOS.Base;
using Branelor.DataStream;
using Branelor.Hdf5.FileIO;

// ReSharper disable once CheckNamespace
namespace Branelor.CMOS.SpikeTool {
  public class SettingsSpikeTool : SettingsToolBase {
    // type information
    public static string Type = "SettingsSpikeTool";
    public static Guid TypeID = new Guid("ECC5C6BA-6A80-4FD3-AFF0-9E4B9E64DB59");

    // stream ids
    public static Guid OutputStreamSpikesID = new Guid("C2078832-997F-4BA3-86F8-36D959947F19");
    public static Guid OutputStreamSpikeEventsID = new Guid("014B1B50-95A2-4846-9CC2-3816EE427F3B");

    /// <summary>
    /// Backing field for DisplayOffsetCorrection; the setter raises the change event only while
    /// Notify is true.
    /// </summary>
    private bool displayOffsetCorrection;

    /// <summary>
    /// Builds a chain of stream descriptors: the spike stream's SourceStream is the input stream,
    /// and the event stream's SourceStream is the spike stream. The default accumulate window
    /// (2000000) is ten times the sensor array update interval (200000).
    /// </summary>
    public SettingsSpikeTool(string instance, Guid instanceID) {
      ID = new Identifier(Type, TypeID, instance, instanceID);
      Version = 3;
      Notify = true;
      On = true;

      // define input stream
      InputStream = new InfoStreamFrame {
        StreamType = enStreamType.Frame,
        DataSubType = enFrameSubType.CMosSensor,
        Label = "Sensor Data",
      };
      // These handlers are subscribed on this first input stream; SetInputStream and
      // RemoveInputStream detach them before replacing it.
      InputStream.EvtEntities += OnInputStreamEvtEntities;
      InputStream.EvtTick += OnInputStreamEvtTick;
      InputStream.EvtConversionFactor += OnInputStreamEvtConversionFactor;

      // define spike stream
      OutputStreamSpikes = new InfoStreamSpike {
        StreamType = enStreamType.Spike,
        DataSubType = enSpikeSubType.Single,
        Stream = OutputStreamSpikesID,
        SourceStream = InputStream.Stream,
        Label = "Spike Data",
      };

      // define event stream
      OutputStreamEvents = new InfoStreamEvent {
        StreamType = enStreamType.Event,
        DataSubType = enEventSubType.DataBased,
        Stream = OutputStreamSpikeEventsID,
        SourceStream = OutputStreamSpikes.Stream,
        Label = "Spike Data Events",
      };

      SensorArrayUpdateInterval = 200000;
      AccumulateSpikeWindow = 2000000;
    }

    public InfoStreamFrame InputStream { get; private set; }
    public InfoStreamSpike OutputStreamSpikes { get; private set; }
    public InfoStreamEvent OutputStreamEvents { get; private set; }

    public long SensorArrayUpdateInterval { get; set; }
    public long AccumulateSpikeWindow { get; set; }

    public bool DisplayOffsetCorrection {
      get => displayOffsetCorrection;
      set {
        displayOffsetCorrection = value;
        if (Notify) {
          EvtDisplayOffsetCorrection?.Invoke();
        }
      }
    }

    /// <summary>
    /// Raises the event whether or not Notify is set, unlike the property setter.
    /// </summary>
    public void SendEvtDisplayOffsetCorrection() {
      EvtDisplayOffsetCorrection?.Invoke();
    }

    /// <summary>
    /// Both lists are new and empty on every access, so this tool offers no export choices.
    /// </summary>
    public override List<string> SelectableExportFormats => new List<string>();
    public override List<string> SelectableExport => new List<string>();

    public event Action EvtInputStreamFrameSet;
    public event Action EvtInputStreamFrameRemove;
    public event Action EvtInputStreamFrameEntities;
    public event Action EvtInputStreamFrameTick;
    public event Action EvtInputStreamFrameConversionFactors;
    public event Action EvtDisplayOffsetCorrection;

    /// <summary>
    /// Accepts only streams whose StreamType is Frame and returns false otherwise, leaving the
    /// current input untouched. Handlers are detached from the old stream first so it no longer
    /// calls into this instance after the swap.
    /// </summary>
    public bool SetInputStream(InfoStreamFrame stream) {
      if (stream.StreamType == enStreamType.Frame) {
        // remove old event handling
        InputStream.EvtEntities -= OnInputStreamEvtEntities;
        InputStream.EvtTick -= OnInputStreamEvtTick;
        InputStream.EvtConversionFactor -= OnInputStreamEvtConversionFactor;

        // set new value
        InputStream = stream;

        // register new event handling
        InputStream.EvtEntities += OnInputStreamEvtEntities;
        InputStream.EvtTick += OnInputStreamEvtTick;
        InputStream.EvtConversionFactor += OnInputStreamEvtConversionFactor;
        // Keeps the spike stream's source pointing at the new input; the event stream's source is
        // the spike stream and does not change here.
        OutputStreamSpikes.SourceStream = InputStream.Stream;
        EvtInputStreamFrameSet?.Invoke();
        return true;
      }
      return false;
    }

    /// <summary>
    /// Replaces the input with a fresh, empty InfoStreamFrame rather than null, and rewires the
    /// handlers to it, so InputStream is never left null.
    /// </summary>
    public void RemoveInputStream() {
      // remove old event handling
      InputStream.EvtEntities -= OnInputStreamEvtEntities;
      InputStream.EvtTick -= OnInputStreamEvtTick;
      InputStream.EvtConversionFactor -= OnInputStreamEvtConversionFactor;

      // invalidate stream
      InputStream = new InfoStreamFrame();

      // register new event handling
      InputStream.EvtEntities += OnInputStreamEvtEntities;
      InputStream.EvtTick += OnInputStreamEvtTick;
      InputStream.EvtConversionFactor += OnInputStreamEvtConversionFactor;
      EvtInputStreamFrameRemove?.Invoke();
    }

    /// <summary>
    /// Copies the Tick of the input stream's first entity, cast to InfoBaseAnalog, onto every spike
    /// entity. First() throws if the input stream has no entities, so a tick is expected only after
    /// entities exist.
    /// </summary>
    private void OnInputStreamEvtTick() {
      // first
      var sub = InputStream.Entities.GetItems().First();

      foreach (var key in OutputStreamSpikes.Entities.GetIDs()) {
        OutputStreamSpikes.Entities[key].Tick = ((InfoBaseAnalog)sub.Value).Tick;
      }

      // ready
      EvtInputStreamFrameTick?.Invoke();
    }

    private void OnInputStreamEvtConversionFactor() {
      EvtInputStreamFrameConversionFactors?.Invoke();
    }

    private void OnInputStreamEvtEntities(InfoStreamBase.EntitiesEventArgs obj) {
      EvtInputStreamFrameEntities?.Invoke();
    }

    /// <summary>
    /// Applies only when the source is also a SettingsSpikeTool; any other settings type is ignored
    /// without error. After copying it calls NotifyReset once, so listeners see a single reset
    /// instead of one event per field.
    /// </summary>
    public override void Copy(SettingsBase copyFrom) {
      if (copyFrom is SettingsSpikeTool) {
        var tmp = copyFrom as SettingsSpikeTool;
        On = tmp.On;

        AccumulateSpikeWindow = tmp.AccumulateSpikeWindow;

        // copy stream properties, assume input stream not empty, do not copy ... InputStream.Entities, ... by value but by reference
        InputStream.Copy(tmp.InputStream);
        OutputStreamSpikes.Copy(tmp.OutputStreamSpikes);

        SensorArrayUpdateInterval = tmp.SensorArrayUpdateInterval;

        // notify
        NotifyReset();
      }
    }

    #region Input/Output

    /// <summary>
    /// The element names written here are the same ones ReadTemplate looks for. Only the spike
    /// output stream is stored; the input stream is omitted.
    /// </summary>
    public void WriteTemplate(XmlWriter writer) {
      // analyzer
      writer.WriteStartElement(ID.Type);
      writer.WriteAttributeString("Version", Version.ToString());
      writer.WriteElementString("On", On.ToString());
      writer.WriteElementString("AccumulateSpikeWindow", AccumulateSpikeWindow.ToString());
      writer.WriteElementString("SensorArrayUpdateInterval", SensorArrayUpdateInterval.ToString());

      // ... input only reference and not necessary

      // ... stream
      writer.WriteStartElement("OutputStreams");
      OutputStreamSpikes.Write(writer);
      writer.WriteEndElement();
      writer.WriteEndElement();
    }

    /// <summary>
    /// Turns off Notify on the settings and on the spike entities so that clearing and refilling do
    /// not raise an event for each change. On the normal path both flags are turned back on and
    /// NotifyReset is called once at the end.
    /// </summary>
    public void ReadTemplate(XmlReader reader) {
      Notify = false;

      // ... stream
      OutputStreamSpikes.Entities.Notify = false;
      OutputStreamSpikes.Entities.Clear();

      // analyzer
      reader.Read();
      // A name mismatch means the XML is not this tool's element; the notify flags are restored
      // before throwing so the instance stays usable.
      reader.IsStartElement();
      if (ID.Type != reader.Name) {
        Notify = true;
        OutputStreamSpikes.Entities.Notify = true;
        throw new FieldAccessException("Cannot read " + ID.Type);
      }
      var attrElemVersion = reader.GetAttribute("Version");
      if (attrElemVersion != null) {
        // The version is parsed, but the result is not kept.
        int.Parse(attrElemVersion);
      }

      // Reads until the closing element of ID.Type. Non-element nodes and empty elements are
      // skipped, so an empty element such as an empty On tag leaves the current value unchanged.
      for (; reader.Read(); ) {
        if (reader.NodeType == XmlNodeType.EndElement && reader.Name == ID.Type) {
          break;
        }
        if (reader.NodeType != XmlNodeType.Element || reader.IsEmptyElement) {
          continue;
        }
        // Both the "Active" and the "On" element names set On.
        if ("Active" == reader.Name || "On" == reader.Name) {
          On = bool.Parse(reader.ReadString());
          continue;
        }
        if ("AccumulateSpikeWindow" == reader.Name) {
          AccumulateSpikeWindow = long.Parse(reader.ReadString());
          continue;
        }
        if ("SensorArrayUpdateInterval" == reader.Name) {
          SensorArrayUpdateInterval = long.Parse(reader.ReadString());
          continue;
        }
        // The spike stream is parsed into a temporary InfoStreamSpike, and its entities are then
        // appended to the existing stream, which was cleared above. This keeps the existing stream
        // object and its Stream ID.
        if ("OutputStreams" == reader.Name) {
          var outputStreamSpikes = new InfoStreamSpike();
          outputStreamSpikes.Read(reader);
          if (outputStreamSpikes.Entities.Count > 0) {
            var tmpEntities = new List<InfoSpike>();
            foreach (var streamElecID in outputStreamSpikes.Entities.GetIDs()) {
              tmpEntities.Add(outputStreamSpikes.Entities[streamElecID]);
            }
            OutputStreamSpikes.Entities.AddRange(tmpEntities);
          }
          continue;
        }
      }

      Notify = true;
      OutputStreamSpikes.Entities.Notify = true;

      // notify
      NotifyReset();
    }

    #endregion

    #region Raw-Import/-Export

    /// <summary>
    /// Writes four 64-bit values in the following order: a value for the input stream ID string,
    /// one for the spike stream ID string, then SensorArrayUpdateInterval and
    /// AccumulateSpikeWindow. This gives a 32-byte buffer, in the same order as GetH5DataType.
    /// </summary>
    public override byte[] ToArray() {
      // buffer
      var stream = new MemoryStream();
      var writer = new BinaryWriter(stream);

      // ... stream
      writer.Write(Marshal.StringToHGlobalAnsi(InputStream.Stream.ToString().Trim()).ToInt64());
      writer.Write(Marshal.StringToHGlobalAnsi(OutputStreamSpikes.Stream.ToString().Trim()).ToInt64());

      writer.Write(SensorArrayUpdateInterval);
      writer.Write(AccumulateSpikeWindow);

      // return buffer
      return stream.ToArray();
    }

    /// <summary>
    /// Reads the four values in the same order ToArray writes them; the version argument does not
    /// change how they are read. Only the two intervals are assigned back to properties.
    /// </summary>
    public override void ToObject(byte[] buffer, int version) {
      // buffer
      var stream = new MemoryStream(buffer);
      var reader = new BinaryReader(stream);

      // ... stream
      var streamAnalog = new Guid(Marshal.PtrToStringAnsi(new IntPtr(reader.ReadInt64())));
      var streamSpike = new Guid(Marshal.PtrToStringAnsi(new IntPtr(reader.ReadInt64())));

      SensorArrayUpdateInterval = reader.ReadInt64();
      AccumulateSpikeWindow = reader.ReadInt64();
    }

    /// <summary>
    /// Lists the column names and types of the raw record in the order ToArray writes them: two
    /// strings for the streams, then two longs.
    /// </summary>
    public override List<Tuple<string, enRawDataType>> GetH5DataType() {
      // representation
      var schemaElements = new List<Tuple<string, enRawDataType>> {
        new Tuple<string, enRawDataType>("InputStream", enRawDataType.String),
        new Tuple<string, enRawDataType>("OutputStream", enRawDataType.String),
        new Tuple<string, enRawDataType>("SensorArrayUpdateInterval", enRawDataType.Long),
        new Tuple<string, enRawDataType>("AccumulateSpikeWindow", enRawDataType.Long),
      };
      return schemaElements;
    }

    #endregion
  }
}
