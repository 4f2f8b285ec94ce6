using System;
using System.Configuration;
using System.IO;

namespace Branelor.WebUpdate
{
  /// <summary>
  /// Settings of an update check: the program, the dialog style and the address of the update info.
  /// The address is read from the program's configuration (appSettings key "UpdateInfoAddress");
  /// a relative path is taken from the program's folder.
  /// </summary>
  public class WebUpdateSettings
  {
    public enum enDialogStyle { ModalDialog, Dialog }

    public WebUpdateSettings(SoftwareName.enSoftwareName softwareName)
    {
      SoftwareName = softwareName;
      DialogStyle = enDialogStyle.ModalDialog;
      string address = ConfigurationManager.AppSettings["UpdateInfoAddress"];
      if (!String.IsNullOrEmpty(address) && !Uri.IsWellFormedUriString(address, UriKind.Absolute))
        address = new Uri(Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, address))).AbsoluteUri;
      UpdateInfoAddress = address;
    }

    public SoftwareName.enSoftwareName SoftwareName { get; private set; }
    public enDialogStyle DialogStyle { get; set; }
    public string UpdateInfoAddress { get; set; }
  }
}
