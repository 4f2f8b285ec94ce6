/*
 * Lets the user edit the extraction method, spatial smoothing and minimum spike count of a
 * SettingsPeakFinder, which is written in place as the controls change. The constructor fills the
 * controls from the settings while change handlers are muted. The combo box writes its value at
 * once. The two numeric boxes go through one-shot timers, so only the value left 100 ms after the
 * last change is stored.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using Branelor.CMOS.Tools;

namespace Branelor.CMOS.GuiTools
{
    public partial class DlgSettingsSensorSelection : Form
    {
        #region Private members

        /// <summary>
        /// While false, the change handlers ignore events. This stops the constructor's own loading
        /// of control values from being written back or starting the timers.
        /// </summary>
        private bool notify = true;

        private SettingsPeakFinder settingsSpikePeakActivity;
        private System.Threading.Timer timerNumericUpDownSensorSelectionThreshold;
        private System.Threading.Timer timerNumericUpDownSensorSelectionSmoothing;

        #endregion

        public DlgSettingsSensorSelection(SettingsPeakFinder settingsSpikePeakActivity)
        {
            this.settingsSpikePeakActivity = settingsSpikePeakActivity;
            // Built with only a callback, these timers stay idle until a handler calls Change.
            timerNumericUpDownSensorSelectionThreshold = new System.Threading.Timer(OnTimerNumericUpDownSensorSelectionThreshold);
            timerNumericUpDownSensorSelectionSmoothing = new System.Threading.Timer(OnTimerNumericUpDownSensorSelectionSmoothing);
            InitializeComponent();

            notify = false;

            for (int i = 0; i < settingsSpikePeakActivity.SelectableExtractMethod.Count; i++)
            {
                comboBoxUnitExtractionMethod.Items.Add(settingsSpikePeakActivity.SelectableExtractMethod[i]);
            }
            // Matches the enum's ToString against the listed items. If nothing matches,
            // FindStringExact gives -1 and the box is left with no selection.
            comboBoxUnitExtractionMethod.SelectedIndex = comboBoxUnitExtractionMethod.FindStringExact(settingsSpikePeakActivity.ExtractMethod.ToString());

            numericUpDownUnitExtractionSmoothing.Value = settingsSpikePeakActivity.SpatialFilterSmoothing;
            numericUpDownUnitExtractionMinimumSpikes.Value = settingsSpikePeakActivity.MinimumSpikes;

            notify = true;
        }

        #region On UI event handlers

        private void OnComboBoxUnitExtractionMethodSelectedIndexChanged(object sender, EventArgs e)
        {
            if (notify)
            {
                // Parses the shown text back into enExtractMethod, so each listed item's text must
                // be an enum member name.
                settingsSpikePeakActivity.ExtractMethod = (enExtractMethod)Enum.Parse(typeof(enExtractMethod), ((ComboBox)sender).SelectedItem.ToString());
            }
        }

        private void OnNumericUpDownUnitExtractionSmoothingValueChanged(object sender, EventArgs e)
        {
            if (notify)
            {
                // Each change restarts a 100 ms one-shot countdown. Steps such as 1.0, 1.1, 1.2
                // within 100 ms store only 1.2.
                timerNumericUpDownSensorSelectionSmoothing.Change(100, Timeout.Infinite);
            }
        }

        private void OnTimerNumericUpDownSensorSelectionSmoothing(object o)
        {
            settingsSpikePeakActivity.SpatialFilterSmoothing = numericUpDownUnitExtractionSmoothing.Value;
        }

        private void OnNumericUpDownUnitExtractionMinimumSpikesValueChanged(object sender, EventArgs e)
        {
            if (notify)
            {
                timerNumericUpDownSensorSelectionThreshold.Change(100, Timeout.Infinite);
            }
        }

        private void OnTimerNumericUpDownSensorSelectionThreshold(object o)
        {
            // The designer gives this box no decimal places and a range of 1 to 10000, so the cast
            // keeps the whole value.
            settingsSpikePeakActivity.MinimumSpikes = (int)numericUpDownUnitExtractionMinimumSpikes.Value;
        }

        #endregion     
    }
}
