/*
 * Base tool settings: an on switch, off by default, plus an export format (HDF5 unless set) and an
 * export scope (Selected unless set). Subclasses list the selectable choices.
 */
using System;
using System.Collections.Generic;

namespace Branelor.CMOS.Base
{
  [Serializable]
  public abstract class SettingsToolBase : SettingsBase
  {
    public enum enExportFormat
    {
      HDF5,
      CSV   
    }
    public enum enExport
    {
      Selected,
      Complete      
    }
    public bool On { get; set; }
    public enExportFormat ExportFormat { get; set; }
    public enExport Export { get; set; }
    public SettingsToolBase()
    {
      On = false;
    }
    public abstract List<string> SelectableExportFormats
    {
      get;
    }
    public abstract List<string> SelectableExport
    {
      get;
    }
  }
}
