/*
 * Lets the user edit a SettingsRecorder: the raw data folder, the default file name and the
 * automatic prefix and suffix. The constructor builds every control in code and fills it from the
 * settings. Nothing is written back until OK, whose handler copies all four values into the same
 * settings object and sets DialogResult to OK. Cancel only closes the form and leaves the settings
 * as they were.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Branelor.CMOS.FileIO
{
    /// <summary>
    /// Edits where the recorder writes: the folder, the file name and its automatic prefix and suffix.
    /// </summary>
    public class DlgRecorder : Form
    {
        private readonly SettingsRecorder settings;
        private readonly TextBox textBoxFolder;
        private readonly TextBox textBoxFileName;
        private readonly ComboBox comboBoxPrefix;
        private readonly ComboBox comboBoxSuffix;

        /// <summary>
        /// StartPosition is Manual, so the dialog opens at its Location property, which the caller
        /// sets before showing it.
        /// </summary>
        public DlgRecorder(SettingsRecorder settings)
        {
            // Assigned first because AddComboBox reads settings.SelectableAutoExpansion.
            this.settings = settings;
            Text = "Recorder Settings";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.Manual;
            MaximizeBox = false;
            MinimizeBox = false;
            ClientSize = new Size(440, 170);

            textBoxFolder = new TextBox { Text = settings.DefaultRawDataFolder, Location = new Point(100, 12), Width = 250 };
            var buttonFolder = new Button { Text = "...", Location = new Point(358, 11), Width = 70 };
            buttonFolder.Click += OnButtonFolderClick;
            textBoxFileName = new TextBox { Text = settings.DefaultFileName, Location = new Point(100, 42), Width = 250 };
            comboBoxPrefix = AddComboBox(settings.AutoPrefix, 72);
            comboBoxSuffix = AddComboBox(settings.AutoSuffix, 102);

            AddLabel("Folder", 12);
            AddLabel("File Name", 42);
            AddLabel("Prefix", 72);
            AddLabel("Suffix", 102);
            Controls.Add(textBoxFolder);
            Controls.Add(buttonFolder);
            Controls.Add(textBoxFileName);

            var buttonOK = new Button { Text = "OK", Location = new Point(272, 136) };
            var buttonCancel = new Button { Text = "Cancel", Location = new Point(353, 136), DialogResult = DialogResult.Cancel };
            buttonOK.Click += OnButtonOKClick;
            Controls.Add(buttonOK);
            Controls.Add(buttonCancel);
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
        }

        private void AddLabel(string text, int top)
        {
            // The label sits 3 pixels below the top used by the control in the same row.
            Controls.Add(new Label { Text = text, Location = new Point(12, top + 3), AutoSize = true });
        }

        private ComboBox AddComboBox(SettingsRecorder.enAutoExpansion value, int top)
        {
            // DropDownList stops free typing, so the selection can only be one of the
            // SelectableAutoExpansion entries.
            var comboBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(100, top), Width = 150 };
            comboBox.Items.AddRange(settings.SelectableAutoExpansion.ToArray());
            // The item is chosen by its enum name. It is selected only if the list holds an equal
            // string; otherwise the box starts with nothing selected.
            comboBox.SelectedItem = value.ToString();
            Controls.Add(comboBox);
            return comboBox;
        }

        private void OnButtonFolderClick(object sender, EventArgs e)
        {
            // The browser opens at the folder currently typed in the box, and the text changes
            // only when the user confirms a folder.
            using (var dlg = new FolderBrowserDialog { SelectedPath = textBoxFolder.Text })
            {
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    textBoxFolder.Text = dlg.SelectedPath;
                }
            }
        }

        private void OnButtonOKClick(object sender, EventArgs e)
        {
            settings.DefaultRawDataFolder = textBoxFolder.Text;
            settings.DefaultFileName = textBoxFileName.Text;
            // The selected text goes back through Enum.Parse, which is case-sensitive here, so the
            // list entries must match the enum member names exactly.
            settings.AutoPrefix = (SettingsRecorder.enAutoExpansion)Enum.Parse(typeof(SettingsRecorder.enAutoExpansion), comboBoxPrefix.SelectedItem.ToString());
            settings.AutoSuffix = (SettingsRecorder.enAutoExpansion)Enum.Parse(typeof(SettingsRecorder.enAutoExpansion), comboBoxSuffix.SelectedItem.ToString());
            // Setting DialogResult on a modal form closes it and returns OK to the caller of
            // ShowDialog.
            DialogResult = DialogResult.OK;
        }
    }
}
