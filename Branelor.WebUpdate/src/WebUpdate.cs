using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;
using Branelor.WebUpdate.Dialog;

namespace Branelor.WebUpdate
{
  public class FileDownloadFinishedEventArgs : EventArgs
  {
    public FileDownloadFinishedEventArgs(string fileName)
    {
      FileName = fileName;
    }

    public string FileName { get; private set; }
  }

  /// <summary>
  /// Checks the update server for a newer version of a program, shows the result and downloads the
  /// newest version. EvtDownloadFinished is raised by the dialog (IUpdateCheckDialog) that downloaded it.
  /// </summary>
  public class WebUpdate
  {
    readonly WebUpdateSettings settings;
    readonly Version currentVersion;
    readonly bool reportNoUpdate;

    public WebUpdate(WebUpdateSettings settings, string currentVersion, bool reportNoUpdate)
    {
      this.settings = settings;
      this.currentVersion = new Version(currentVersion);
      this.reportNoUpdate = reportNoUpdate;
    }

    public event EventHandler<FileDownloadFinishedEventArgs> EvtDownloadFinished;

    public async Task<UpdateInfo> CheckForUpdate()
    {
      string text;
      using (WebResponse response = await WebRequest.Create(settings.UpdateInfoAddress).GetResponseAsync().ConfigureAwait(false))
      using (var reader = new StreamReader(response.GetResponseStream()))
        text = await reader.ReadToEndAsync().ConfigureAwait(false);
      var doc = new XmlDocument();
      doc.LoadXml(text);
      return new UpdateInfo(doc, settings.UpdateInfoAddress, settings.SoftwareName, currentVersion);
    }

    /// <summary>
    /// Checks for an update and shows the result.
    /// </summary>
    public void ShowDialogAndCheck()
    {
      ShowDialogWithCheckResult(CheckForUpdate().GetAwaiter().GetResult(), reportNoUpdate);
    }

    /// <summary>
    /// Shows the result of a check; true if the user downloaded the newest version.
    /// </summary>
    public bool ShowDialogWithCheckResult(UpdateInfo info, bool showNoUpdate)
    {
      if (!info.HasNewerVersion() && !showNoUpdate)
        return false;
      using (var dialog = new UpdateCheckDialog(info))
      {
        if (EvtDownloadFinished != null)
          dialog.EvtFileDownloadFinished += EvtDownloadFinished;
        if (settings.DialogStyle == WebUpdateSettings.enDialogStyle.ModalDialog)
          dialog.ShowDialog();
        else
          Application.Run(dialog);
        return dialog.Downloaded;
      }
    }

    /// <summary>
    /// Downloads a version into the temporary folder and returns the file name.
    /// </summary>
    public static string Download(VersionInfo version)
    {
      string fileName = Path.Combine(Path.GetTempPath(), Path.GetFileName(new Uri(version.DownloadAddress).LocalPath));
      using (var client = new WebClient())
        client.DownloadFile(version.DownloadAddress, fileName);
      return fileName;
    }
  }
}
