/*
 * Holds one buffer of sensor data: blocks of T keyed by integer id, plus the buffered range,
 * region frames keyed by id, a tick and device settings. Clearing the blocks and replacing the
 * block dictionary send notifications through the base class, and Clone builds a separate buffer
 * with the same values.
 */
using System;
using System.Collections.Generic;
using Branelor.DataStream;
using Branelor.Hdf5.FileIO;
using Branelor.CMOS.DeviceSettings;

namespace Branelor.CMOS.Base
{
  public class DataBufferSensor<T> : DataBufferBase where T : struct
  {
    /// <summary>
    /// Type and TypeID go into every buffer's Identifier, and only the Guid, new for each instance,
    /// tells buffers apart.
    /// </summary>
    public static string Type = "SensorData";
    public static Guid TypeID = new Guid("049C094E-43E2-4604-989A-923C394DDF00");

    #region public properties

    private Dictionary<Int32, DataBlock<T>> entities = new Dictionary<int, DataBlock<T>>();

    public enFrameSubType DataSubType { get; set; }
    public Int64 BufferedFrom { get; set; }
    public Int64 BufferedTo { get; set; }
    public Dictionary<int, Frame> Rois { get; set; } 
    public Int64 Tick { get; set; }
    public SettingsCMOSMea CMosMeaMeta { get; set; }

    public bool HasData()
    {
      if (Entities.Count == 0) { return false; }
      return true;
    }
    public override void Clear()
    {
      Entities.Clear();
      Notify(enState.Cleared);
    }
    public DataBufferSensor<T> Clone()
    {
      // The clone gets its own identifier and new dictionaries, so adding or removing entries in
      // one buffer leaves the other's dictionaries unchanged.
      DataBufferSensor<T> buffer = new DataBufferSensor<T>(OwnerID, "local clone");
      buffer.DataSubType = DataSubType;
      buffer.BufferedFrom = BufferedFrom;
      buffer.BufferedTo = BufferedTo;
      buffer.Rois = new Dictionary<int, Frame>(Rois);
      buffer.Tick = Tick;
      buffer.From = From;
      buffer.To = To;
      buffer.CMosMeaMeta = CMosMeaMeta;
      foreach (int id in Entities.Keys)
      {
        buffer.Entities.Add(id, new DataBlock<T>(Entities[id].Data, Entities[id].Dims, Entities[id].Meta));
      }
      return buffer;
    }

    public Dictionary<int, DataBlock<T>> Entities
    {
      get { return entities; }
      // Only replacing the whole dictionary notifies Modified, and the constructor also goes
      // through here. Entries added through the getter send nothing.
      set { entities = value; Notify(enState.Modified); }
    }
    #endregion

    public DataBufferSensor(Identifier ownerID, string instance) :
      base(ownerID, new Identifier(Type, TypeID, instance, Guid.NewGuid()))
    {
      CMosMeaMeta = new SettingsCMOSMea();
      Entities = new Dictionary<int, DataBlock<T>>();
      Rois = new Dictionary<int, Frame>();
    }
  }
}
