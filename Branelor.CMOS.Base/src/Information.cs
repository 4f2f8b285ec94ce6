/*
 * Describes recording sites. InfoSite holds a site's id, group, label, and pixel and grid
 * coordinates, and InfoSensor adds version, region, conversion factor and tick. A site can be
 * copied field by field, packed into bytes and read back. H5DataType lists its fields with raw
 * data types, in the order ToArray writes them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Branelor.DataStream;

namespace Branelor.CMOS.Base
{
  public class InfoSensor : InfoSite
  {
    public Int32 Version { get; set; }
    public Int32 RegionID { get; set; }
    public Int64 ConversionFactor { get; set; }
    public Int64 Tick { get; set; }

    public InfoSensor() :base()
    {
      name = GetType().Name;
    }

    /// <summary>
    /// Copies the InfoSite fields plus RegionID, ConversionFactor and Tick; Version keeps its
    /// current value.
    /// </summary>
    public void Copy(InfoSensor source)
    {
      base.Copy(source);

      RegionID = source.RegionID;
      ConversionFactor = source.ConversionFactor;
      Tick = source.Tick;
    }
  }

  public class InfoSite
  {
    protected string name;

    public Int32 ID { get; set; }
    public Int32 GroupID { get; set; }
    public string Label { get; set; }
    public Int32 X { get; set; }
    public Int32 Y { get; set; }
    public Int32 GridX { get; set; }
    public Int32 GridY { get; set; }

    public InfoSite()
    {
      name = GetType().Name;

      GroupID = 1;
      ID = -1;
      Label = "";
      X = -1;
      Y = -1;
      GridX = -1;
      GridY = -1;
    }

    public void Copy(InfoSite source)
    {
      GroupID = source.GroupID;
      ID = source.ID;
      Label = source.Label;
      X = source.X;
      Y = source.Y;
      GridX = source.GridX;
      GridY = source.GridY;
    }

    /// <summary>
    /// BinaryWriter writes little-endian: GroupID and ID at 4 bytes each, then 8 bytes for the
    /// label, then X, Y, GridX and GridY, for 32 bytes in all. The label slot holds the address of
    /// an unmanaged ANSI copy of the trimmed label rather than its characters.
    /// </summary>
    public byte[] ToArray()
    {
      System.IO.MemoryStream strm = new System.IO.MemoryStream();
      System.IO.BinaryWriter wr = new System.IO.BinaryWriter(strm);
      wr.Write(GroupID);
      wr.Write(ID);
      wr.Write(System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(Label.Trim()).ToInt64());
      wr.Write(X);
      wr.Write(Y);
      wr.Write(GridX);
      wr.Write(GridY);

      return strm.ToArray();
    }

    /// <summary>
    /// Expects ToArray's layout and order. The label is rebuilt by reading an ANSI string at the
    /// stored address.
    /// </summary>
    public void ToObject(byte[] buffer, Int32 version)
    {
      System.IO.BinaryReader rdr = new System.IO.BinaryReader(new System.IO.MemoryStream(buffer));
      GroupID = rdr.ReadInt32();
      ID = rdr.ReadInt32();
      Label = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(new System.IntPtr(rdr.ReadInt64()));
      X = rdr.ReadInt32();
      Y = rdr.ReadInt32();
      GridX = rdr.ReadInt32();
      GridY = rdr.ReadInt32();
    }

    /// <summary>
    /// Keep this list in step with ToArray: the same seven fields in the same order.
    /// </summary>
    public static List<Tuple<string, enRawDataType>> H5DataType()
    {
      return new List<Tuple<string, enRawDataType>>()
      {
        new Tuple<string, enRawDataType>(nameof(GroupID), enRawDataType.Int),
        new Tuple<string, enRawDataType>(nameof(ID), enRawDataType.Int),
        new Tuple<string, enRawDataType>(nameof(Label), enRawDataType.String),
        new Tuple<string, enRawDataType>(nameof(X), enRawDataType.Int),
        new Tuple<string, enRawDataType>(nameof(Y), enRawDataType.Int),
        new Tuple<string, enRawDataType>(nameof(GridX), enRawDataType.Int),
        new Tuple<string, enRawDataType>(nameof(GridY), enRawDataType.Int)
      };
    }
  }
}
