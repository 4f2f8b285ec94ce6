/*
 * Edits the settings for the currently selected activity type. The activity list is display-only
 * because the designer disables the combo box. The constructor builds the controls and then fills
 * them from the settings. From then on, each numeric control's ValueChanged handler writes its
 * value straight back into the extractor of the current activity type. The controls show
 * milliseconds, while the extractor values are 1000 times larger.
 */
using System;
using System.Windows.Forms;

namespace Branelor.CMOS.Activity
{
    /// <summary>
    /// Dialog which provides control over the activity settings.
    /// </summary>
    public partial class DlgSettingsActivityTool : Form
    {
        SettingsActivityTool settings;

        public DlgSettingsActivityTool(SettingsActivityTool settings)
        {
            this.settings = settings;
            // InitializeComponent must run first, because UpdateDlg needs the controls to exist.
            InitializeComponent();
            UpdateDlg();
        }

        void UpdateDlg()
        {
            for (int idx = 0; idx < this.settings.SelectableActivityTypes.Count; idx++)
            {
                comboBoxActivity.Items.Add(this.settings.SelectableActivityTypes[idx]);
            }

            // FindStringExact returns -1 when the current type's name is not in the list, and
            // setting -1 leaves the combo box with nothing selected.
            comboBoxActivity.SelectedIndex = comboBoxActivity.FindStringExact(this.settings.ActivityType.ToString());
            // Setting Value also fires ValueChanged, so each stored value is written back as 1000
            // times the displayed number. Each result must lie within the designer's Minimum and
            // Maximum, for example 100 to 10000 for update.
            numericUpDownUpdate.Value
                = this.settings.ActivityExtractor.UpdateWindow / 1000;
            numericUpDownAccumulate.Value
                = this.settings.ActivityExtractor.AccumulateWindow / 1000;
            // The cast to decimal keeps the fraction, so a stored 1500 shows as 1.5.
            numericUpDownDetectionDeadTime.Value
                = (decimal)this.settings.ActivityExtractor.SpikeDetectionDeadTime / 1000;

            UpdateControls();
        }

        /// <summary>
        /// The accumulate and dead-time controls are enabled only for SpikeCount and disabled for
        /// both amplitude types. Any other type keeps the designer state.
        /// </summary>
        void UpdateControls()
        {
            if (this.settings.ActivityType == Tools.enActivityType.MeanAmplitude)
            {
                numericUpDownAccumulate.Enabled = false;
                numericUpDownDetectionDeadTime.Enabled = false;
            }

            if (this.settings.ActivityType == Tools.enActivityType.MaxAmplitude)
            {
                numericUpDownAccumulate.Enabled = false;
                numericUpDownDetectionDeadTime.Enabled = false;
            }

            if (this.settings.ActivityType == Tools.enActivityType.SpikeCount)
            {
                numericUpDownAccumulate.Enabled = true;
                numericUpDownDetectionDeadTime.Enabled = true;
            }
        }

        void OnNumericUpDownUpdateValueChanged(object sender, EventArgs e)
        {
            // Writes to the extractor of the current ActivityType, for example 250 becomes 250000.
            settings.ActivityExtractor.UpdateWindow = (long)(1000 * (sender as NumericUpDown).Value);
        }

        void OnNumericUpDownAccumulateValueChanged(object sender, EventArgs e)
        {
            settings.ActivityExtractor.AccumulateWindow = (long)(1000 * (sender as NumericUpDown).Value);
        }

        void OnNumericUpDownDetectionDeadTimeValueChanged(object sender, EventArgs e)
        {
            // A fractional entry keeps one decimal before truncation, so 1.5 is stored as 1500.
            settings.ActivityExtractor.SpikeDetectionDeadTime = (long)(1000 * (sender as NumericUpDown).Value);
        }
    }
}
