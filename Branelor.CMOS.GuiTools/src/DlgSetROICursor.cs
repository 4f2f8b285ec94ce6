/*
 * Shows a ROI's settings for editing and writes them back to the same SettingsRoi only when OK is
 * pressed; Cancel leaves them unchanged. The constructor builds the designer controls first and
 * then loads the colour, the cross hair flag and the region size into them.
 */
using System;
using System.Windows.Forms;

namespace Branelor.CMOS.GuiTools
{
    /// <summary>
    /// Edits a ROI cursor: colour, cross hair lines and (if EnableUISize) its size in sensors.
    /// The changes go to the ROI settings on OK.
    /// </summary>
    public partial class DlgSetROICursor : Form
    {
        #region Private members

        private readonly SettingsRoi settings;

        #endregion

        /// <summary>
        /// The getter reads only the width control's Enabled state; the setter keeps both size
        /// controls in step.
        /// </summary>
        public bool EnableUISize
        {
            get { return numericUpDownWidth.Enabled; }
            set
            {
                numericUpDownWidth.Enabled = value;
                numericUpDownHeight.Enabled = value;
            }
        }

        public DlgSetROICursor(SettingsRoi settings)
        {
            this.settings = settings;
            InitializeComponent();

            Text = "ROI " + settings.RoiID;
            buttonColor.BackColor = settings.Color;
            checkBoxCrossHairLines.Checked = settings.ShowCrossHairLines;
            // Maximum is set before Value, and raised to the current region size if that is
            // larger, so assigning Value below stays within range.
            numericUpDownWidth.Maximum = Math.Max(settings.MaxColumnsPerRoi, settings.SensorRegion.Width);
            numericUpDownHeight.Maximum = Math.Max(settings.MaxSensorsPerRoi, settings.SensorRegion.Height);
            // The designer sets Minimum to 1, so a region whose width or height is 0 is shown as
            // 1.
            numericUpDownWidth.Value = Math.Max(1, settings.SensorRegion.Width);
            numericUpDownHeight.Value = Math.Max(1, settings.SensorRegion.Height);
        }

        #region On UI event handlers

        private void OnButtonColorClick(object sender, EventArgs e)
        {
            using (ColorDialog dlg = new ColorDialog())
            {
                // The button's back colour holds the pending choice until OK copies it into the
                // settings.
                dlg.Color = buttonColor.BackColor;
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    buttonColor.BackColor = dlg.Color;
                }
            }
        }

        private void OnButtonOKClick(object sender, EventArgs e)
        {
            settings.Color = buttonColor.BackColor;
            settings.ShowCrossHairLines = checkBoxCrossHairLines.Checked;
            // The region is replaced only when sizing is enabled and a size has changed. Left and
            // Top are kept, so the region grows or shrinks from its top-left corner.
            if (EnableUISize && (numericUpDownWidth.Value != settings.SensorRegion.Width || numericUpDownHeight.Value != settings.SensorRegion.Height))
            {
                settings.SensorRegion = new Roi(settings.SensorRegion.Left, settings.SensorRegion.Top, (int)numericUpDownWidth.Value, (int)numericUpDownHeight.Value);
            }
        }

        #endregion
    }
}
