/*
 * Holds the server tool's settings, whose only own value is the On switch. It offers no export
 * formats. Its array and H5 conversion methods throw NotImplementedException.
 */
using Branelor.CMOS.Base;
using Branelor.DataStream;
using System;
using System.Collections.Generic;

namespace Branelor.CMOS.Server
{
  public class SettingsServerTool : SettingsToolBase
  {
    /// <summary>
    /// Each access returns a new empty list.
    /// </summary>
    public override List<string> SelectableExportFormats => new List<string>();
    public override List<string> SelectableExport => new List<string>();

    public SettingsServerTool()
    {
      Version = 1;
      Notify = true;
      On = true;
    }

    public override void Copy(SettingsBase copyFrom)
    {
      // Copy takes On only from another SettingsServerTool, then calls NotifyReset; any other
      // settings type is ignored.
      if (copyFrom is SettingsServerTool)
      {
        On = ((SettingsServerTool)copyFrom).On;
        NotifyReset();
      }
    }

    #region  Settings to array, settings from array

    public override List<Tuple<string, enRawDataType>> GetH5DataType()
    {
      throw new NotImplementedException();
    }

    public override byte[] ToArray()
    {
      throw new NotImplementedException();
    }

    public override void ToObject(byte[] buffer, int version)
    {
      throw new NotImplementedException();
    }
    #endregion
  }
}
