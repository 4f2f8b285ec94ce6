/*
 * A user control that puts a toolbar above a sensor-array view and turns toolbar actions into
 * events for its owner. Button clicks and polarity picks become a ControlEventArgs carrying an
 * enCommand, raised on EvtControl. Edits of the threshold spinner become a
 * SpikeThresholdEventArgs, raised on EvtSpikeThreshold. The owner pushes state back through the
 * public Set methods, which may be called from any thread. The polarity drop-down starts empty,
 * and SetToolStripSelectableSpikePolarities must fill it with strings equal to enSpikePolarity
 * names before a pick or SetToolStripSpikePolarity can work.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Branelor.CMOS.Tools;
using Branelor.CMOS.GuiTools;

namespace Branelor.CMOS.SpikeTool
{
    /// <summary>
    /// Control that allows to set/get the
    /// - spike polarity
    /// - spike threshold factor
    /// </summary>
    public partial class SpikeToolArrayView : UserControl
    {
        /// <summary>
        /// Requested by button
        /// </summary>
        public enum enCommand { Settings, AbsolutSpikePolarity, PositiveSpikePolarity, NegativeSpikePolarity, EstimateNoise, DisplayOffsetCorrection, DisplayOffsetCorrectionReset}
        /// <summary>
        /// Raised for the settings, noise, offset and reset buttons and for polarity picks; Command
        /// tells the receiver which one.
        /// </summary>
        public event Action<ControlEventArgs> EvtControl;

        /// <summary>
        /// Change of threshold factor
        /// </summary>
        public event Action<SpikeThresholdEventArgs> EvtSpikeThreshold;

        /// <summary>
        /// Sensor array view
        /// </summary>
        public SensorArrayView SensorArray { get; private set; }


        /// <summary>
        /// Constructor
        /// </summary>
        public SpikeToolArrayView()
        {
            // The designer sets the spinner wrapper to 0 decimals, step 1 and range 0..100; the
            // lines below then reconfigure the inner NumericUpDown.
            InitializeComponent();

            // NumericUpDown reacted if value was changed by user
            this.toolStripNumericUpDownSpikeThreshold.NumericUpDownControl.DecimalPlaces = 1; // Not localized, because calculations are not
            // These replace the designer values, so the factor moves in steps of 0.1 between 0 and
            // 99; for example, 4.5 can be entered but 99.5 cannot.
            this.toolStripNumericUpDownSpikeThreshold.NumericUpDownControl.Increment = 0.1M; // Not localized, because calculations are not
            this.toolStripNumericUpDownSpikeThreshold.NumericUpDownControl.Minimum = 0.0M; // Not localized, because calculations are not
            this.toolStripNumericUpDownSpikeThreshold.NumericUpDownControl.Maximum = 99.0M; // Not localized, because calculations are not
            this.toolStripNumericUpDownSpikeThreshold.NumericUpDownControl.TextAlign = HorizontalAlignment.Right;
            // NumericUpDown raises ValueChanged on any change of Value, so
            // SetToolStripActivityThreshold also raises EvtSpikeThreshold whenever it sets a
            // different value.
            this.toolStripNumericUpDownSpikeThreshold.NumericUpDownControl.ValueChanged += new System.EventHandler(OnToolStripNumericUpDownSpikeThresholdValueChanged);

            // Create and configure ArrayView 
            this.SensorArray = new SensorArrayView();
            // The embedded view shows its own toolbar, allows many sensors but one site to be
            // selected, and does not let ROIs be resized.
            this.SensorArray.ToolStripVisible = true;
            this.SensorArray.ToolStripSelectSensorsSpikesFixedSizeVisible = true;
            this.SensorArray.ToolStripRangeVisible = true;
            this.SensorArray.ToolStripOpenSettingsDialogVisible = true;
            this.SensorArray.SensorSelection = MeaField.enSensorSelection.Multiple;
            this.SensorArray.SiteSelection = MeaField.enSiteSelection.Single;
            this.SensorArray.EnableRoiResize = false;
            this.SensorArray.SettingsRois.DefaultRoiCursor.ShowCrossHairLines = false;
            
            // The panel is docked to fill the area below the toolbar, so the array view lives
            // there.
            this.panel.Controls.Add(this.SensorArray);
        }

        //++
        #region... Methods ...

        //+
        public void Enable(bool enable)
        {
            // When called from a non-UI thread, Invoke blocks until the UI thread runs this same
            // method again, which then takes the else branch; every Set method below follows this
            // pattern.
            if (this.InvokeRequired)
            {
                Invoke(new DelegateEnable(Enable), new object[] { enable });
            }
            else
            {
                Enabled = enable;
            }
        }
        private delegate void DelegateEnable(bool enable);

        //+
        public void SetToolStripSelectableSpikePolarities(List<string> types)
        {
            if (this.InvokeRequired)
            {
                Invoke(new DelegateSetSelectablethresholdTypes(SetToolStripSelectableSpikePolarities), new object[] { types });
            }
            else
            {
                // Items are appended and never removed, so a second call duplicates every entry;
                // each item's text is later parsed as an enSpikePolarity.
                for (int i = 0; i < types.Count; i++)
                    toolStripDropDownButtonThresholdTypes.DropDownItems.Add(types[i]);
            }
        }
        private delegate void DelegateSetSelectablethresholdTypes(List<string> types);
        
        //+
        public void SetToolStripSpikePolarity(enSpikePolarity type)
        {
            if (this.InvokeRequired)
            {
                Invoke(new DelegateSetThresholdType(SetToolStripSpikePolarity), new object[] { type });
            }
            else
            {
                //++ Check radio buttons
                foreach (ToolStripMenuItem button in toolStripDropDownButtonThresholdTypes.DropDownItems)
                {
                    // Acts like a radio group: every item is unchecked, then the one whose text
                    // equals the enum name is checked; if no text matches, nothing stays checked.
                    button.Checked = false;
                    if (button.ToString() == type.ToString())
                    {
                        button.Checked = true;
                    }
                }

                //++ Check icon
                switch (type)
                {
                    // The tooltip and image follow the polarity; a value outside these three cases
                    // keeps the previous tooltip and image.
                    case enSpikePolarity.Positive:
                        toolStripDropDownButtonThresholdTypes.ToolTipText = "Positive Threshold";
                        toolStripDropDownButtonThresholdTypes.Image = global::Branelor.CMOS.SpikeTool.Properties.Resources.CMOS_MEA_Control_spike_detection_pos_24;
                        break;
                    case enSpikePolarity.Negative:
                        toolStripDropDownButtonThresholdTypes.ToolTipText = "Negative Threshold";
                        toolStripDropDownButtonThresholdTypes.Image = global::Branelor.CMOS.SpikeTool.Properties.Resources.CMOS_MEA_Control_spike_detection_neg_24;
                        break;
                    case enSpikePolarity.Absolute:
                        toolStripDropDownButtonThresholdTypes.ToolTipText = "Absolute Threshold";
                        toolStripDropDownButtonThresholdTypes.Image = global::Branelor.CMOS.SpikeTool.Properties.Resources.CMOS_MEA_Control_spike_detection_abs_24;
                        break;
                }
            }
        }
        private delegate void DelegateSetThresholdType(enSpikePolarity type);

        //+
        public void SetToolStripActivityThreshold(double factor)
        {
            if (this.InvokeRequired)
            {
                Invoke(new DelegateSetToolStripActivityThreshold(SetToolStripActivityThreshold), new object[] { factor });
            }
            else
            {
                // Converting the double to decimal throws for NaN or infinity, and the Value
                // setter throws for anything outside 0..99; for example, 5.0 is accepted and 150
                // throws.
                toolStripNumericUpDownSpikeThreshold.NumericUpDownControl.Value = (decimal)factor;
            }
        }
        private delegate void DelegateSetToolStripActivityThreshold(double factor);

        /// <summary>
        /// Update toolStripCheckBoxDisplayOffsetCorrection. Call must be thread safe.
        /// </summary>
        /// <param name="on"></param>
        public void SetDisplayOffsetCorrection(bool on)
        {
            if (this.InvokeRequired)
            {
                Invoke(new DelegateSetDisplayOffsetCorrection(SetDisplayOffsetCorrection), new object[] { on });
            }
            else
            {
                toolStripCheckBoxDisplayOffsetCorrection.Checked = on;
            }
        }
        private delegate void DelegateSetDisplayOffsetCorrection(bool on);

        //+
        private void SendCommand(enCommand command)
        {
            // With no subscribers the command is dropped.
            if (EvtControl != null)
            { EvtControl(new ControlEventArgs(command)); }
        }

        //+
        private void OnToolStripButtonSettingsClick(object sender, System.EventArgs e)
        {
            SendCommand(enCommand.Settings);
        }

        //+
        private void OnToolStripDropDownButtonThresholdTypesDropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            // ClickedItem.ToString returns the item's text, and Enum.Parse matches it
            // case-sensitively; text that is not an enSpikePolarity name makes Enum.Parse throw.
            enSpikePolarity type = (enSpikePolarity) Enum.Parse(typeof(enSpikePolarity), e.ClickedItem.ToString());

            // This default is used only when the parsed value is none of the three polarities
            // checked below.
            enCommand command = enCommand.NegativeSpikePolarity;

            if(type == enSpikePolarity.Absolute)
                command = enCommand.AbsolutSpikePolarity;
            else if(type == enSpikePolarity.Negative)
                command = enCommand.NegativeSpikePolarity;
            else if(type == enSpikePolarity.Positive)
                command = enCommand.PositiveSpikePolarity;

            // The drop-down's checks and icon are left as they were; in the code shown, only
            // SetToolStripSpikePolarity changes them.
            if (EvtControl != null)
            { EvtControl(new ControlEventArgs(command)); }
        }


        //+
        private void OnToolStripButtonUpdateStdDevMeasureClick(object sender, System.EventArgs e)
        {
            // Noise estimation is requested through the same EvtControl event, not through an
            // event of its own.
            if (EvtControl != null)
            { EvtControl(new ControlEventArgs(enCommand.EstimateNoise)); }
        }


        //+
        private void OnToolStripNumericUpDownSpikeThresholdValueChanged(object sender, EventArgs e)
        {
            // The value is read at the moment the event is raised, so it is the spinner's new
            // value.
            if (EvtSpikeThreshold != null)
            { EvtSpikeThreshold(new SpikeThresholdEventArgs(toolStripNumericUpDownSpikeThreshold.NumericUpDownControl.Value)); }
        }

        /// <summary>
        /// Contols event
        /// </summary>
        public class ControlEventArgs : EventArgs
        {
            /// <summary>
            /// Command
            /// </summary>
            public enCommand Command { get; private set; }

            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="command"></param>
            public ControlEventArgs(enCommand command)
            {
                // Each command gets its own instance, and Command cannot be changed after
                // construction.
                this.Command = command;
            }
        }

        /// <summary>
        /// Spike threshold event
        /// </summary>
        public class SpikeThresholdEventArgs : EventArgs
        {
            /// <summary>
            /// Spike threshold factor
            /// </summary>
            public double Factor { get; private set; }

            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="factor"></param>
            public SpikeThresholdEventArgs(decimal factor)
            {
                // The decimal becomes the nearest double: 4.5M gives exactly 4.5, while 0.1M gives
                // the closest double to 0.1.
                Factor = (double)factor;
            }
        }

        //+
        private void OnToolStripCheckBoxDisplayOffsetCorrectionClick(object sender, EventArgs e)
        {
            // Only the command is sent; the event carries no checked state.
            this.EvtControl?.Invoke(new ControlEventArgs(enCommand.DisplayOffsetCorrection));
        }
        private void OnToolStripButtonDisplayOffsetCorrectionReset(object sender, EventArgs e)
        {
            // The reset button uses its own command on the same event.
            this.EvtControl?.Invoke(new ControlEventArgs(enCommand.DisplayOffsetCorrectionReset));
        }

        #endregion
    }
}
