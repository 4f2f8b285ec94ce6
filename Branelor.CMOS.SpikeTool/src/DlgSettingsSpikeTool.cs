/*
 * Edits a spike-detector settings object in place through a fixed dialog. The constructor keeps
 * the object, builds the controls, then has UpdateDlg copy each setting into its control with
 * notify cleared, so change events raised while filling do not write back. After that, each
 * handler converts its control's value and assigns it straight to the settings object, so changes
 * take effect as they are made. Times are stored as 1000 times the millisecond figure shown, and
 * the repeat interval as 1000000 times the seconds shown.
 */
using System;
using System.Windows.Forms;


namespace Branelor.CMOS.SpikeTool
{
    /// <summary>
    /// Settings for the spike tool
    /// </summary>
    public partial class DlgSettingsSpikeTool : Form
    {
        /// <summary>
        /// InitializeComponent must run before UpdateDlg, because UpdateDlg writes into the
        /// controls it creates.
        /// </summary>
        public DlgSettingsSpikeTool(Branelor.CMOS.Tools.SettingsSpikeDetector settingsSpikeDetector,
                                     Branelor.CMOS.Tools.SettingsPeakFinder settingsSpikePeakActivity)
        {
            this.settingsSpikeDetector = settingsSpikeDetector;
            this.settingsSpikePeakActivity = settingsSpikePeakActivity;
            InitializeComponent();
            UpdateDlg();
        }
        void UpdateDlg()
        {
            // Setting Items, SelectedIndex, Value and Checked raises the handlers below; while
            // notify is false they skip writing back to the settings.
            notify = false;

            {
                for(int i = 0; i < settingsSpikeDetector.SelectableNoiseMeasures.Count; i++)
                        comboBoxNoiseMeasure.Items.Add(settingsSpikeDetector.SelectableNoiseMeasures[i]);
                // FindStringExact matches the setting's enum name against the item text; if
                // nothing matches it returns -1, which leaves the combo box with no selection.
                comboBoxNoiseMeasure.SelectedIndex = comboBoxNoiseMeasure.FindStringExact(settingsSpikeDetector.NoiseMeasure.ToString());

            }

            {
                for(int i = 0; i < settingsSpikeDetector.SelectableNoiseMeasureTimings.Count; i++)
                    comboBoxNoiseMeasureTiming.Items.Add(settingsSpikeDetector.SelectableNoiseMeasureTimings[i]);
                comboBoxNoiseMeasureTiming.SelectedIndex = comboBoxNoiseMeasureTiming.FindStringExact(settingsSpikeDetector.NoiseMeasureTiming.ToString());
                // The duration box is usable only for SingleInterval and RepeatInterval timing,
                // the repeat box only for RepeatInterval; the timing handler applies the same
                // rule.
                numericUpDownNoiseMeasureDuration.Enabled = settingsSpikeDetector.NoiseMeasureTiming == Branelor.CMOS.Tools.enNoiseMeasureTiming.SingleInterval || settingsSpikeDetector.NoiseMeasureTiming == Branelor.CMOS.Tools.enNoiseMeasureTiming.RepeatInterval;
                // The stored duration is divided by 1000 for display, e.g. 250000 shows as 250;
                // the result must lie within the box's 100 to 1000 range, or assigning Value
                // throws ArgumentOutOfRangeException.
                numericUpDownNoiseMeasureDuration.Value = (decimal)settingsSpikeDetector.NoiseMeasureDuration / 1000;
                // E.g. 10000000 shows as 10; the box accepts 1 to 3600.
                numericUpDownNoiseMeasureRepeat.Value = (decimal)settingsSpikeDetector.NoiseMeasureRepeatInterval / 1000000;
                numericUpDownNoiseMeasureRepeat.Enabled = settingsSpikeDetector.NoiseMeasureTiming == Branelor.CMOS.Tools.enNoiseMeasureTiming.RepeatInterval;
            }

            {
                for(int i = 0; i < settingsSpikeDetector.SelectableSpikePolarities.Count; i++)
                    comboBoxThresholdType.Items.Add(settingsSpikeDetector.SelectableSpikePolarities[i]);
                comboBoxThresholdType.SelectedIndex = comboBoxThresholdType.FindStringExact(settingsSpikeDetector.Polarity.ToString());
            }

            numericUpDownThreshold.Value = (decimal)settingsSpikeDetector.Threshold;
            // Dead time uses the same factor of 1000, e.g. 500 shows as 0.5; the box allows 0.1 up
            // to the default maximum of 100.
            numericUpDownDetectionDeadTime.Value = (decimal)settingsSpikeDetector.DeadTime / 1000;

            {
                checkBoxExtractWaveform.Checked = settingsSpikeDetector.ExtractWaveform;
                numericUpDownPreInterval.Enabled = settingsSpikeDetector.ExtractWaveform;
                numericUpDownPostInterval.Enabled = settingsSpikeDetector.ExtractWaveform;
                comboBoxWaveformAlignment.Enabled = settingsSpikeDetector.ExtractWaveform;
                for(int i = 0; i < settingsSpikeDetector.SelectableSpikeAlignments.Count; i++)
                    comboBoxWaveformAlignment.Items.Add(settingsSpikeDetector.SelectableSpikeAlignments[i]);
                comboBoxWaveformAlignment.SelectedIndex = comboBoxWaveformAlignment.FindStringExact(settingsSpikeDetector.SpikeAlignment.ToString());
            }

            
            // Both intervals divide by 1000, e.g. 2000 shows as 2.0; both boxes have a minimum of
            // 1.
            numericUpDownPreInterval.Value = (decimal)settingsSpikeDetector.PreDetectionInterval / 1000;
            numericUpDownPostInterval.Value = (decimal)settingsSpikeDetector.PostDetectionInterval / 1000;

            notify = true;
        }
    

        void OnComboBoxNoiseMeasureTimingSelectedIndexChanged(object sender, EventArgs e)
        {
            if(notify)
            {
                // The selected item's text must be an enum name, since Enum.Parse turns it back
                // into the value.
                settingsSpikeDetector.NoiseMeasureTiming = (Tools.enNoiseMeasureTiming)System.Enum.Parse(typeof(Tools.enNoiseMeasureTiming), ((ComboBox)sender).SelectedItem.ToString());
                numericUpDownNoiseMeasureDuration.Enabled = settingsSpikeDetector.NoiseMeasureTiming == Branelor.CMOS.Tools.enNoiseMeasureTiming.SingleInterval || settingsSpikeDetector.NoiseMeasureTiming == Branelor.CMOS.Tools.enNoiseMeasureTiming.RepeatInterval;
                numericUpDownNoiseMeasureRepeat.Enabled = settingsSpikeDetector.NoiseMeasureTiming == Branelor.CMOS.Tools.enNoiseMeasureTiming.RepeatInterval;

            }
        }

        void OnNumericUpDownNoiseMeasureDuration(object sender, EventArgs e)
        {
            if(notify == true)
            {
                // Converts shown milliseconds back to stored units by multiplying by 1000 and
                // truncating through int, e.g. 250 becomes 250000.
                settingsSpikeDetector.NoiseMeasureDuration = (long)((int)(1000m * ((NumericUpDown)sender).Value));
            }
        }

        void OnNumericUpDownNoiseMeasureRepeatValueChanged(object sender, EventArgs e)
        {
            if(notify == true)
            {
                // Only a long cast here: 3600 s gives 3600000000, which is beyond int range but
                // fits in long.
                settingsSpikeDetector.NoiseMeasureRepeatInterval = (long)(1000000m * ((NumericUpDown)sender).Value);
            }
        }

        void OnComboBoxNoiseMeasureSelectedIndexChanged(object sender, EventArgs e)
        {
            if(notify == true)
            {
                settingsSpikeDetector.NoiseMeasure = (Tools.enNoiseMeasure)System.Enum.Parse(typeof(Tools.enNoiseMeasure), ((ComboBox)sender).SelectedItem.ToString());
            }
        }

        void OnComboBoxThresholdTypeSelectedIndexChanged(object sender, EventArgs e)
        {
            if(notify == true)
            {
                settingsSpikeDetector.Polarity = (Tools.enSpikePolarity)System.Enum.Parse(typeof(Tools.enSpikePolarity), ((ComboBox)sender).SelectedItem.ToString());
                
                // Negative selects the Min alignment and Positive the Max; any other polarity
                // leaves it unchanged. Because notify is true, changing SelectedIndex raises the
                // alignment handler, which stores the new alignment too.
                if( settingsSpikeDetector.Polarity == Tools.enSpikePolarity.Negative) {
                    comboBoxWaveformAlignment.SelectedIndex = comboBoxWaveformAlignment.FindStringExact(Tools.enSpikeAlignment.Min.ToString());
                } else if(settingsSpikeDetector.Polarity == Tools.enSpikePolarity.Positive) {
                    comboBoxWaveformAlignment.SelectedIndex = comboBoxWaveformAlignment.FindStringExact(Tools.enSpikeAlignment.Max.ToString());

                }
            }
        }
        void OnNumericUpDownDetectionDeadTimeValueChanged(object sender, EventArgs e)
        {
            if(notify == true)
            {
                // E.g. 0.5 ms becomes 500; the int cast drops any fraction of the product.
                settingsSpikeDetector.DeadTime = (long)((int)(1000m * ((NumericUpDown)sender).Value));
            }
        }
        void OnNumericUpDownThresholdValueChanged(object sender, EventArgs e)
        {
            if(notify == true)
            {
                settingsSpikeDetector.Threshold = (double)((NumericUpDown)sender).Value;
            }
        }

        void OnNumericUpDownPostIntervalValueChanged(object sender, EventArgs e)
        {
            if(notify == true)
            {                
                // Same conversion as the pre interval, e.g. 1.5 becomes 1500.
                settingsSpikeDetector.PostDetectionInterval = (long)((int)(1000m * ((NumericUpDown)sender).Value));
            }
        }

        void OnNumericUpDownPreIntervalValueChanged(object sender, EventArgs e)
        {
            if(notify == true)
            {
                settingsSpikeDetector.PreDetectionInterval = (long)((int)(1000m * ((NumericUpDown)sender).Value));
            }
        }

        void OnComboBoxWaveformAlignmentSelectedIndexChanged(object sender, EventArgs e)
        {
            if(notify == true)
            {
                settingsSpikeDetector.SpikeAlignment = (Tools.enSpikeAlignment)System.Enum.Parse(typeof(Tools.enSpikeAlignment), ((ComboBox)sender).SelectedItem.ToString());
            }
        }
        void OnCheckBoxExtractWaveform(object sender, EventArgs e)
        {
            if(notify == true)
            {                
                settingsSpikeDetector.ExtractWaveform = ((CheckBox)sender).Checked;
            }
            // These run whether or not notify is set, so the cutout controls follow the check box
            // even while UpdateDlg is filling them.
            numericUpDownPreInterval.Enabled = ((CheckBox)sender).Checked;
            numericUpDownPostInterval.Enabled = ((CheckBox)sender).Checked;
            comboBoxWaveformAlignment.Enabled = ((CheckBox)sender).Checked;
        }

        /// <summary>
        /// Starts true; UpdateDlg clears it while copying and sets it again at the end.
        /// </summary>
        bool notify = true;
        Tools.SettingsSpikeDetector settingsSpikeDetector;
        Tools.SettingsPeakFinder settingsSpikePeakActivity;
    }
}
