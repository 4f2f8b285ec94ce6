using System;
using System.Drawing;
using System.Windows.Forms;

namespace Branelor.WebUpdate.Dialog
{
  public interface IUpdateCheckDialog
  {
    event EventHandler<FileDownloadFinishedEventArgs> EvtFileDownloadFinished;
    void Close();
  }

  /// <summary>
  /// Shows the result of an update check and downloads the newest version on request.
  /// </summary>
  public class UpdateCheckDialog : Form, IUpdateCheckDialog
  {
    readonly UpdateInfo info;

    public UpdateCheckDialog(UpdateInfo info)
    {
      this.info = info;
      Text = "Software Update";
      ClientSize = new Size(360, 110);
      FormBorderStyle = FormBorderStyle.FixedDialog;
      StartPosition = FormStartPosition.CenterParent;
      var label = new Label { Location = new Point(12, 12), Size = new Size(336, 40) };
      label.Text = info.HasNewerVersion()
        ? "Version " + info.NewestVersion.Version + " is available."
        : "The program is up to date.";
      var buttonDownload = new Button { Text = "Download", Location = new Point(184, 70), Enabled = info.HasNewerVersion() };
      var buttonClose = new Button { Text = "Close", Location = new Point(270, 70), DialogResult = DialogResult.Cancel };
      buttonDownload.Click += OnButtonDownloadClick;
      Controls.AddRange(new Control[] { label, buttonDownload, buttonClose });
      CancelButton = buttonClose;
    }

    public event EventHandler<FileDownloadFinishedEventArgs> EvtFileDownloadFinished;

    public bool Downloaded { get; private set; }

    void OnButtonDownloadClick(object sender, EventArgs e)
    {
      try
      {
        string fileName = WebUpdate.Download(info.NewestVersion);
        Downloaded = true;
        EvtFileDownloadFinished?.Invoke(this, new FileDownloadFinishedEventArgs(fileName));
      }
      catch (Exception ex)
      {
        MessageBox.Show("Download failed: " + ex.Message);
      }
    }
  }
}
