using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace CMOS_MEA_Control
{
  /// <summary>
  /// Edits the application settings: the default folders and the flags. OK writes the settings file.
  /// The dialog closes only with three existing folders: the ones entered on OK, the settings' own otherwise.
  /// </summary>
  public class DlgSettingsApp : Form
  {
    readonly SettingsApp settings;
    readonly TextBox textBoxRawDataFolder;
    readonly TextBox textBoxTemplateFolder;
    readonly TextBox textBoxStimulationFileFolder;
    readonly CheckBox checkBoxSkipChipDetection;
    readonly CheckBox checkBoxSaveSensorCalibration;
    readonly CheckBox checkBoxEnableCurrentRecording;

    public DlgSettingsApp(SettingsApp settings)
    {
      this.settings = settings;
      Text = "Application Settings";
      FormBorderStyle = FormBorderStyle.FixedDialog;
      StartPosition = FormStartPosition.CenterScreen;
      ClientSize = new Size(520, 250);

      textBoxRawDataFolder = AddFolderRow("Raw Data Folder", settings.DefaultRawDataFolder, 12);
      textBoxTemplateFolder = AddFolderRow("Template Folder", settings.DefaultTemplateFolder, 42);
      textBoxStimulationFileFolder = AddFolderRow("Stimulation File Folder", settings.DefaultStimulationFileFolder, 72);
      checkBoxSkipChipDetection = AddCheckBox("Skip Chip Detection", settings.SkipChipDetection, 110);
      checkBoxSaveSensorCalibration = AddCheckBox("Save Sensor Calibration", settings.SaveSensorCalibration, 135);
      checkBoxEnableCurrentRecording = AddCheckBox("Enable Current Recording", settings.EnableCurrentRecording, 160);

      var buttonOK = new Button { Text = "OK", Location = new Point(352, 210) };
      var buttonCancel = new Button { Text = "Cancel", Location = new Point(433, 210), DialogResult = DialogResult.Cancel };
      buttonOK.Click += OnButtonOKClick;
      Controls.Add(buttonOK);
      Controls.Add(buttonCancel);
      AcceptButton = buttonOK;
      CancelButton = buttonCancel;
    }

    TextBox AddFolderRow(string label, string folder, int top)
    {
      var textBox = new TextBox { Text = folder, Location = new Point(150, top), Width = 280 };
      var button = new Button { Text = "...", Location = new Point(438, top - 1), Width = 70 };
      button.Click += (sender, e) =>
      {
        using (var dlg = new FolderBrowserDialog { SelectedPath = textBox.Text })
          if (dlg.ShowDialog() == DialogResult.OK)
            textBox.Text = dlg.SelectedPath;
      };
      Controls.Add(new Label { Text = label, Location = new Point(12, top + 3), AutoSize = true });
      Controls.Add(textBox);
      Controls.Add(button);
      return textBox;
    }

    CheckBox AddCheckBox(string text, bool value, int top)
    {
      var checkBox = new CheckBox { Text = text, Checked = value, Location = new Point(150, top), AutoSize = true };
      Controls.Add(checkBox);
      return checkBox;
    }

    void OnButtonOKClick(object sender, EventArgs e)
    {
      if (FolderMissing(textBoxRawDataFolder.Text, textBoxTemplateFolder.Text, textBoxStimulationFileFolder.Text))
        return;
      settings.DefaultRawDataFolder = textBoxRawDataFolder.Text;
      settings.DefaultTemplateFolder = textBoxTemplateFolder.Text;
      settings.DefaultStimulationFileFolder = textBoxStimulationFileFolder.Text;
      settings.SkipChipDetection = checkBoxSkipChipDetection.Checked;
      settings.SaveSensorCalibration = checkBoxSaveSensorCalibration.Checked;
      settings.EnableCurrentRecording = checkBoxEnableCurrentRecording.Checked;
      if (!settings.Write())
      {
        MessageBox.Show("The application settings could not be saved.");
        return;
      }
      DialogResult = DialogResult.OK;
    }

    protected override void OnFormClosing(FormClosingEventArgs e)
    {
      if (DialogResult != DialogResult.OK && FolderMissing(settings.DefaultRawDataFolder, settings.DefaultTemplateFolder, settings.DefaultStimulationFileFolder))
        e.Cancel = true;
      base.OnFormClosing(e);
    }

    /// <summary>
    /// Tells the user the first of the raw data, template and stimulation file folders that does not exist.
    /// </summary>
    bool FolderMissing(params string[] folders)
    {
      int missing = Array.FindIndex(folders, folder => !Directory.Exists(folder));
      if (missing >= 0)
        MessageBox.Show(new[] { "Raw Data Folder", "Template Folder", "Stimulation File Folder" }[missing] + " does not exist.", Text);
      return missing >= 0;
    }
  }
}
