/*
 * Holds the video export settings (frame size, input and output frame rates, codec, container
 * format, playback speed factor and timestamp overlay) and announces changes through EvtReset.
 * Each property setter stores its value and raises EvtReset only while the inherited Notify flag
 * is on, so the typed Copy switches Notify off and raises a single event at the end. ToArray and
 * ToObject write and read the fields in one fixed order, and GetH5DataType lists the same eight
 * fields with names and raw types for HDF5 storage. Equality and hashing use the seven setting
 * values alone.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Drawing;
using System.Runtime.InteropServices;
using Branelor.Hdf5.FileIO;
using Branelor.CMOS.Base;
using BranelorVideoCreator;

namespace Branelor.CMOS.GuiTools
{
  public class SettingsVideoCreator : SettingsBase
  {
    /// <summary>
    /// Hides the base class's Type and TypeID; the constructor passes both into the Identifier.
    /// </summary>
    public static new string Type = "SettingsVideoCreator";
    public static new Guid TypeID = new Guid("DE316AC6-AD66-4D78-ACC4-E3F29BD40991");

    public class SettingsEventArgs : EventArgs
    {
      public SettingsVideoCreator Settings { get; private set; }
      public SettingsEventArgs(SettingsVideoCreator settings)
      {
        Settings = settings;
      }
    }
    public event EventHandler<SettingsEventArgs> EvtReset;
    /// <summary>
    /// Entries must stay unique, because the Selectable properties build dictionaries keyed by
    /// their display strings and ToDictionary throws on a repeated key.
    /// </summary>
    private Size[] possibleResolutions = new Size[] { new Size(320, 240), new Size(640, 480), new Size(800, 600), new Size(1024, 768), new Size(1280, 1024) };
    private int[] possibleFrameRates = new int[] { 10, 20, 24, 25, 40, 50 };
    public Dictionary<string, Size> SelectableFrameSizes
    {
      // A new dictionary is built on each read; for example, Size(800, 600) is stored under the
      // key "800 x 600".
      get { return possibleResolutions.ToDictionary(MakeFrameSizeString, x => x); }
    }
    public string MakeFrameSizeString(Size resolution)
    {
      return resolution.Width + " x " + resolution.Height;
    }
    public Dictionary<string, int> SelectableFrameRates
    {
      // For example, 25 is stored under the key "25 Hz".
      get { return possibleFrameRates.ToDictionary(MakeFrameRateString, x => x); }
    }
    public string MakeFrameRateString(int frameRate)
    {
      return frameRate + " Hz";
    }
    private Size frameSize;
    private int inputFrameRate;
    private int outputFrameRate;
    private VideoCreatorSettings.enCodec codec;
    private VideoCreatorSettings.enFormat format;
    private int playbackSpeedFactor;
    private bool showTimestamp;

    public Size FrameSize
    {
      get { return frameSize; }
      set{
        frameSize = value;
        if (Notify){
          EvtReset?.Invoke(this, new SettingsEventArgs(this));
        }
      }
    }

    public int InputFrameRate
    {
      get { return inputFrameRate; }
      set {
        inputFrameRate = value;
        if (Notify)
        {
          EvtReset?.Invoke(this, new SettingsEventArgs(this));
        }
      }
    }
    public int OutputFrameRate
    {
      get { return outputFrameRate; }
      set
      {
        outputFrameRate = value;
        if (Notify)
        {
          EvtReset?.Invoke(this, new SettingsEventArgs(this));
        }
      }
    }
    public VideoCreatorSettings.enCodec Codec
    {
      get { return codec; }
      set
      {
        codec = value;
        if (Notify)
        {
          EvtReset?.Invoke(this, new SettingsEventArgs(this));
        }
      }
    }
    public VideoCreatorSettings.enFormat Format
    {
      get { return format; }
      set
      {
        format = value;
        if (Notify)
        {
          EvtReset?.Invoke(this, new SettingsEventArgs(this));
        }
      }
    }
    public int PlaybackSpeedFactor
    {
      get { return playbackSpeedFactor; }
      set
      {
        playbackSpeedFactor = value;
        if (Notify)
        {
          EvtReset?.Invoke(this, new SettingsEventArgs(this));
        }
      }
    }
    public bool ShowTimestamp
    {
      get { return showTimestamp; }
      set
      {
        showTimestamp = value;
        if (Notify)
        {
          EvtReset?.Invoke(this, new SettingsEventArgs(this));
        }
      }
    }

    public SettingsVideoCreator(string instance)
    {
      // Each instance gets a fresh Guid alongside the fixed type name, the type ID and the
      // caller's instance name.
      ID = new Identifier(Type, TypeID, instance, Guid.NewGuid());
      Version = 1;
      // Notify is on before the defaults are assigned, but no handler can be attached yet inside
      // the constructor, so the setters' EvtReset calls do nothing here.
      Notify = true;
      FrameSize = new Size(800, 600);
      InputFrameRate = 25;
      OutputFrameRate = 25;
      Codec = VideoCreatorSettings.enCodec.VIDEO_CODEC_X264;
      Format = VideoCreatorSettings.enFormat.VIDEO_FORMAT_MP4;
      PlaybackSpeedFactor = 1000;
      ShowTimestamp = true;
    }

    public void Copy(SettingsVideoCreator source)
    {
      // With Notify off the seven setters stay silent, so listeners get one EvtReset after every
      // value is in place rather than one per field on a half-copied state.
      Notify = false;
      FrameSize = new Size(source.FrameSize.Width, source.FrameSize.Height);
      InputFrameRate = source.InputFrameRate;
      OutputFrameRate = source.OutputFrameRate;
      Codec = source.Codec;
      Format = source.Format;
      PlaybackSpeedFactor = source.PlaybackSpeedFactor;
      ShowTimestamp = source.ShowTimestamp;
      Notify = true;
      EvtReset?.Invoke(this, new SettingsEventArgs(this));
    }

    /// <summary>
    /// A source that is not a SettingsVideoCreator is ignored. Unlike the typed overload, this one
    /// leaves Notify as it is, so with Notify on each setter raises EvtReset before the final
    /// NotifyReset call.
    /// </summary>
    public override void Copy(SettingsBase copyFrom)
    {
      if (copyFrom is SettingsVideoCreator)
      {
        SettingsVideoCreator source = copyFrom as SettingsVideoCreator;
        Codec = source.Codec;
        Format = source.Format;
        FrameSize = new Size(source.FrameSize.Width, source.frameSize.Height);
        InputFrameRate = source.InputFrameRate;
        OutputFrameRate = source.OutputFrameRate;
        PlaybackSpeedFactor = source.PlaybackSpeedFactor;
        ShowTimestamp = source.ShowTimestamp;
        NotifyReset();
      }
    }

    public override byte[] ToArray()
    {
      // Layout: codec and format as 64-bit values, then width, height, input rate, output rate and
      // speed factor as 32-bit ints, then the timestamp flag as a 64-bit value; ToObject reads in
      // exactly this order.
      MemoryStream mStream = new MemoryStream();
      BinaryWriter writer = new BinaryWriter(mStream);
      // Each text field is written as the 64-bit value of the handle that
      // Marshal.StringToHGlobalAnsi returns for the name string of the enum or bool.
      writer.Write(Marshal.StringToHGlobalAnsi(Codec.ToString().Trim()).ToInt64());
      writer.Write(Marshal.StringToHGlobalAnsi(Format.ToString().Trim()).ToInt64());
      writer.Write(FrameSize.Width);
      writer.Write(FrameSize.Height);
      writer.Write(InputFrameRate);
      writer.Write(outputFrameRate);
      writer.Write(PlaybackSpeedFactor);
      writer.Write(Marshal.StringToHGlobalAnsi(ShowTimestamp.ToString().Trim()).ToInt64());
      return mStream.ToArray();
    }

    public override void ToObject(byte[] buffer, int version)
    {
      BinaryReader reader = new BinaryReader(new MemoryStream(buffer));
      // Marshal.PtrToStringAnsi turns the stored value back into text, and Enum.Parse or
      // bool.Parse throw if that text is not a known name.
      Codec = (VideoCreatorSettings.enCodec)Enum.Parse(typeof(VideoCreatorSettings.enCodec), Marshal.PtrToStringAnsi((IntPtr)reader.ReadInt64()));
      Format = (VideoCreatorSettings.enFormat)Enum.Parse(typeof(VideoCreatorSettings.enFormat), Marshal.PtrToStringAnsi((IntPtr)reader.ReadInt64()));
      int w = reader.ReadInt32();
      int h = reader.ReadInt32();
      FrameSize = new Size(w, h);
      InputFrameRate = reader.ReadInt32();
      OutputFrameRate = reader.ReadInt32();
      PlaybackSpeedFactor = reader.ReadInt32();
      ShowTimestamp = bool.Parse(Marshal.PtrToStringAnsi((IntPtr)reader.ReadInt64()));
    }

    public override List<Tuple<string, DataStream.enRawDataType>> GetH5DataType()
    {
      // The entries follow ToArray's field order; the two enums and the timestamp flag are listed
      // as String because they are stored by name.
      return new List<Tuple<string, DataStream.enRawDataType>>()
      {
        new Tuple<string, DataStream.enRawDataType>("Codec", DataStream.enRawDataType.String),
        new Tuple<string, DataStream.enRawDataType>("Format", DataStream.enRawDataType.String),
        new Tuple<string, DataStream.enRawDataType>("FrameWidth", DataStream.enRawDataType.UInt),
        new Tuple<string, DataStream.enRawDataType>("FrameHeight", DataStream.enRawDataType.UInt),
        new Tuple<string, DataStream.enRawDataType>("InputFrameRate", DataStream.enRawDataType.UInt),
        new Tuple<string, DataStream.enRawDataType>("OutputFrameRate", DataStream.enRawDataType.UInt),
        new Tuple<string, DataStream.enRawDataType>("PlaybackSpeedFactor", DataStream.enRawDataType.UInt),
        new Tuple<string, DataStream.enRawDataType>("ShowTimestamp", DataStream.enRawDataType.String),
      };
    }

    #region "Overrides"
    public override bool Equals(object obj)
    {
      if (obj == null)
      {
        return false;
      }
      if (ReferenceEquals(this, obj))
      {
        return true;
      }
      // The exact type comparison means an instance of a derived class never equals a
      // SettingsVideoCreator.
      if (obj.GetType() != typeof(SettingsVideoCreator))
      {
        return false;
      }
      return Equals((SettingsVideoCreator)obj);
    }
    /// <summary>
    /// Only the seven setting values are compared; ID and Version take no part, so two instances
    /// with different identifiers can be equal.
    /// </summary>
    private bool Equals(SettingsVideoCreator other)
    {
      return FrameSize.Equals(other.FrameSize)
          && InputFrameRate == other.InputFrameRate
          && OutputFrameRate == other.OutputFrameRate
          && Codec == other.Codec
          && Format == other.Format
          && PlaybackSpeedFactor == other.PlaybackSpeedFactor
          && ShowTimestamp == other.ShowTimestamp;
    }
    public override int GetHashCode()
    {
      // Unchecked lets the repeated multiply by 397 wrap on overflow instead of throwing; it mixes
      // the same seven fields that Equals compares, so equal objects hash alike.
      unchecked
      {
        int hashCode = FrameSize.GetHashCode();
        hashCode = (hashCode * 397) ^ InputFrameRate;
        hashCode = (hashCode * 397) ^ OutputFrameRate;
        hashCode = (hashCode * 397) ^ (int)Codec;
        hashCode = (hashCode * 397) ^ (int)Format;
        hashCode = (hashCode * 397) ^ PlaybackSpeedFactor;
        hashCode = (hashCode * 397) ^ ShowTimestamp.GetHashCode();
        return hashCode;
      }
    }
    #endregion
  }
}
