/*
 * Shows a map-creator settings object in a fixed dialog and writes each control change straight
 * back to that object. The constructor fills the controls from the settings while a notify flag is
 * off. Without that, the change events raised by filling them would write clamped or re-parsed
 * values back. The event handlers then turn each UI value into the matching settings type: enum
 * names parsed back from the combo boxes, decimals cast to long, and one number turned into a
 * square size.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Branelor.CMOS.GuiTools
{
    /// <summary>
    /// Edits the map settings of a sensor array view: colour map, inversion, colour range (fixed or
    /// automatic), interpolation and the size of a sensor in the map. Changes go to the settings at once.
    /// </summary>
    public partial class DlgSettingsSensorArray : Form
    {
        #region Private members

        /// <summary>
        /// Handlers write to the settings only while this is true; the constructor clears it while
        /// it sets up the controls.
        /// </summary>
        private bool notify = true;
        private readonly SettingsMapCreator settings;
        /// <summary>
        /// Only these modes are offered; their enum names become the combo items and are parsed
        /// back with Enum.Parse when the selection changes.
        /// </summary>
        private readonly InterpolationMode[] selectableInterpolations =
        {
            InterpolationMode.NearestNeighbor, InterpolationMode.Bilinear, InterpolationMode.Bicubic,
            InterpolationMode.HighQualityBilinear, InterpolationMode.HighQualityBicubic
        };

        #endregion

        public DlgSettingsSensorArray(SettingsMapCreator settings)
        {
            this.settings = settings;
            InitializeComponent();

            notify = false;

            foreach (string colorMap in settings.SelectableColorMaps)
            {
                comboBoxColorMap.Items.Add(colorMap);
            }
            // Needs the strings in SelectableColorMaps to equal the enColorMap names, because the
            // handler parses the selected text back with Enum.Parse. If there is no exact match,
            // the index is -1 and nothing is selected.
            comboBoxColorMap.SelectedIndex = comboBoxColorMap.FindStringExact(settings.ColorMap.ToString());
            checkBoxInvertMap.Checked = settings.InvertMap;
            checkBoxAutoMinMax.Checked = settings.AutoMinMax;
            // NumericUpDown throws when Value is outside Minimum..Maximum, so a stored limit
            // beyond the control's range is shown at the nearest bound instead.
            numericUpDownMin.Value = Math.Max(numericUpDownMin.Minimum, Math.Min(numericUpDownMin.Maximum, settings.Min));
            numericUpDownMax.Value = Math.Max(numericUpDownMax.Minimum, Math.Min(numericUpDownMax.Maximum, settings.Max));
            numericUpDownMin.Enabled = !settings.AutoMinMax;
            numericUpDownMax.Enabled = !settings.AutoMinMax;
            foreach (InterpolationMode interpolation in selectableInterpolations)
            {
                comboBoxInterpolation.Items.Add(interpolation.ToString());
            }
            comboBoxInterpolation.SelectedIndex = comboBoxInterpolation.FindStringExact(settings.Interpolation.ToString());
            // The sensor is treated as square: only the width is read, clamped to 1..Maximum (20),
            // so a stored width of 0 shows as 1.
            numericUpDownSensorSize.Value = Math.Max(1, Math.Min(numericUpDownSensorSize.Maximum, settings.SensorSize.Width));

            notify = true;
        }

        #region On UI event handlers

        private void OnComboBoxColorMapSelectedIndexChanged(object sender, EventArgs e)
        {
            if (notify)
            {
                settings.ColorMap = (enColorMap)Enum.Parse(typeof(enColorMap), comboBoxColorMap.SelectedItem.ToString());
            }
        }

        private void OnCheckBoxInvertMapCheckedChanged(object sender, EventArgs e)
        {
            if (notify)
            {
                settings.InvertMap = checkBoxInvertMap.Checked;
            }
        }

        private void OnCheckBoxAutoMinMaxCheckedChanged(object sender, EventArgs e)
        {
            // The enabled state is updated even while notify is off, so the range fields follow
            // the checkbox during setup as well.
            numericUpDownMin.Enabled = !checkBoxAutoMinMax.Checked;
            numericUpDownMax.Enabled = !checkBoxAutoMinMax.Checked;
            if (notify)
            {
                settings.AutoMinMax = checkBoxAutoMinMax.Checked;
            }
        }

        private void OnNumericUpDownMinValueChanged(object sender, EventArgs e)
        {
            if (notify)
            {
                settings.Min = (long)numericUpDownMin.Value;
            }
        }

        private void OnNumericUpDownMaxValueChanged(object sender, EventArgs e)
        {
            if (notify)
            {
                settings.Max = (long)numericUpDownMax.Value;
            }
        }

        private void OnComboBoxInterpolationSelectedIndexChanged(object sender, EventArgs e)
        {
            if (notify)
            {
                settings.Interpolation = (InterpolationMode)Enum.Parse(typeof(InterpolationMode), comboBoxInterpolation.SelectedItem.ToString());
            }
        }

        private void OnNumericUpDownSensorSizeValueChanged(object sender, EventArgs e)
        {
            if (notify)
            {
                // The single value sets both sides, e.g. 4 gives a 4×4 size.
                settings.SensorSize = new Size((int)numericUpDownSensorSize.Value, (int)numericUpDownSensorSize.Value);
            }
        }

        #endregion
    }
}
