/*
 * Shows and edits the artefact suppression, stimulus output mode and block-input-while-recording
 * settings, and reports user edits through three events. Owners push state in with the Set
 * methods. Each Set method clears notify around its control writes, so the CheckedChanged handlers
 * still recolor the buttons but raise no event. User clicks reach the handlers with notify true;
 * the handlers map control state to an enum or flag and invoke the matching event if it has
 * subscribers. Checked buttons are painted with colorButtonChecked and unchecked ones with
 * colorButtonUnchecked.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Branelor.StimulationTool
{
    /// <summary>
    /// Settings view.
    /// </summary>
    public partial class SettingsView : UserControl
    {
        // indicates whether events of controls shall be notified to the user-of-this-class
        private bool notify = true;

        /// <summary>
        /// Applied by the Update...Colors methods, replacing the LawnGreen background the designer
        /// assigns.
        /// </summary>
        private Color colorButtonChecked = Color.LightGreen;
        private Color colorButtonUnchecked = SystemColors.Control;

        public SettingsView()
        {
            InitializeComponent();

            toolTipBlanking.SetToolTip(checkBoxBlanking, "Blank recording electrodes while stimulating.");
            toolTipDedicatedElectrodes.SetToolTip(checkBoxDedicated, "Use dedicated stimulation electrodes.");
            toolTipCurrentMode.SetToolTip(radioButtonCurrent, "Set stimulus generator output to current mode.");
            toolTipVoltageMode.SetToolTip(radioButtonVoltage, "Set stimulus generator output to voltage mode.");

            // The designer starts voltage and both suppression buttons checked with LawnGreen;
            // these calls repaint every button from its Checked state so the panel's own colors
            // apply from the start.
            UpdateCheckBoxesArtefactSuppressionColors();
            UpdateRadioButtonsOutputModeColors();
        }

        #region Interface

        /// <summary>
        /// Invoked only from the CheckedChanged handlers below and only while notify is true; each
        /// is null-checked because it may have no subscribers.
        /// </summary>
        internal event Action<SelectionView.OutputModeChangedEventArgs> EvtOutputModeChanged;
        internal event Action<SelectionView.ArtefactSuppressionEventArgs> EvtArtefactSuppressionChanged;
        internal event Action<ExperimentStrictnessSettingsChangedEventArgs> EvtExperimentStrictnessSettingsChanged;

        internal void SetOutputMode(enOutputMode mode)
        {
            // Only radioButtonCurrent has a CheckedChanged handler. Because both radio buttons
            // share a group box, switching between them changes its Checked either way, so the
            // handler still recolors while staying silent. Values other than Voltage and Current
            // leave the buttons unchanged.
            notify = false;
            switch (mode)
            {
                case enOutputMode.Voltage:
                    radioButtonCurrent.Checked = false;
                    radioButtonVoltage.Checked = true;
                    break;
                case enOutputMode.Current:
                    radioButtonCurrent.Checked = true;
                    radioButtonVoltage.Checked = false;
                    break;
                default:
                    break;
            }
            notify = true;
        }

        internal void SetArtefactSuppression(bool blanking, bool dedicatedElectrodes)
        {
            // Each assignment fires OnCheckBoxArtefactSuppressionCheckedChanged separately. Going
            // from blanking only to dedicated only would otherwise first report None and then
            // Dedicated.
            notify = false;
            checkBoxBlanking.Checked = blanking;
            checkBoxDedicated.Checked = dedicatedElectrodes;
            notify = true;
        }

        /// <summary>
        /// Any value outside the four named cases clears both boxes, the same as None.
        /// </summary>
        internal void SetArtefactSuppression(SettingsStimulator.enArtefactSuppression artefactSuppression)
        {
            notify = false;
            switch (artefactSuppression)
            {
                case SettingsStimulator.enArtefactSuppression.None:
                    checkBoxBlanking.Checked = false;
                    checkBoxDedicated.Checked = false;
                    break;
                case SettingsStimulator.enArtefactSuppression.Blanking:
                    checkBoxBlanking.Checked = true;
                    checkBoxDedicated.Checked = false;
                    break;
                case SettingsStimulator.enArtefactSuppression.Dedicated:
                    checkBoxBlanking.Checked = false;
                    checkBoxDedicated.Checked = true;
                    break;
                case SettingsStimulator.enArtefactSuppression.DedicatedAndBlanking:
                    checkBoxBlanking.Checked = true;
                    checkBoxDedicated.Checked = true;
                    break;
                default:
                    checkBoxBlanking.Checked = false;
                    checkBoxDedicated.Checked = false;
                    break;
            }
            notify = true;
        }

        internal void SetExperimentStrictness(bool blockUserInputWhileRecording)
        {
            notify = false;
            checkBoxBlockInputWhileRecording.Checked = blockUserInputWhileRecording;
            notify = true;
        }

        internal void ShowOuputModeControls(bool show)
        {
            // With show false the output mode group box is removed from the panel; with show
            // true it is added back. The Contains checks make a repeated call with the same
            // argument do nothing.
            if (!show && this.Controls.Contains(groupBoxOutput))
                this.Controls.Remove(groupBoxOutput);
            else if (show && !this.Controls.Contains(groupBoxOutput))
                this.Controls.Add(groupBoxOutput);
        }

        /// <summary>
        /// Both radio buttons share one flag, so output mode is enabled or disabled as a whole.
        /// Checked is not touched, so no events fire.
        /// </summary>
        internal void EnableControls(bool enableBlanking, bool enableDedicated, bool enableOutputMode, bool enableExperimentStrictness)
        {
            checkBoxBlanking.Enabled = enableBlanking;
            checkBoxDedicated.Enabled = enableDedicated;
            radioButtonCurrent.Enabled = enableOutputMode;
            radioButtonVoltage.Enabled = enableOutputMode;
            checkBoxBlockInputWhileRecording.Enabled = enableExperimentStrictness;
        }

        #endregion

        #region Internals

        #region Experiment strictness
        /// <summary>
        /// Immutable payload of EvtExperimentStrictnessSettingsChanged carrying the check box state
        /// at the moment of the change.
        /// </summary>
        internal class ExperimentStrictnessSettingsChangedEventArgs : EventArgs
        {
            public bool BlockUserInputWhileRecording { get; private set; }

            public ExperimentStrictnessSettingsChangedEventArgs(bool blockUserInputWhileRecording)
            {
                this.BlockUserInputWhileRecording = blockUserInputWhileRecording;
            }
        }
        #endregion
        #endregion

        #region Events

        #region Artefact suppression
        private void UpdateCheckBoxesArtefactSuppressionColors()
        {
            if (checkBoxBlanking.Checked)
                checkBoxBlanking.BackColor = colorButtonChecked;
            else
                checkBoxBlanking.BackColor = colorButtonUnchecked;

            if (checkBoxDedicated.Checked)
                checkBoxDedicated.BackColor = colorButtonChecked;
            else
                checkBoxDedicated.BackColor = colorButtonUnchecked;
        }

        /// <summary>
        /// Shared by both suppression check boxes. It recomputes the state from both boxes rather
        /// than from sender, so the event always carries the full combination; for example,
        /// blanking checked and dedicated unchecked gives Blanking.
        /// </summary>
        private void OnCheckBoxArtefactSuppressionCheckedChanged(object sender, EventArgs e)
        {
            UpdateCheckBoxesArtefactSuppressionColors();

            SettingsStimulator.enArtefactSuppression artefactSuppressionType = SettingsStimulator.enArtefactSuppression.None;
            if (checkBoxBlanking.Checked && checkBoxDedicated.Checked)
                artefactSuppressionType = SettingsStimulator.enArtefactSuppression.DedicatedAndBlanking;
            else if (checkBoxBlanking.Checked)
                artefactSuppressionType = SettingsStimulator.enArtefactSuppression.Blanking;
            else if (checkBoxDedicated.Checked)
                artefactSuppressionType = SettingsStimulator.enArtefactSuppression.Dedicated;

            // Colors are updated before this check, so programmatic Set calls still repaint even
            // though they send no event.
            if (notify && EvtArtefactSuppressionChanged != null)
                EvtArtefactSuppressionChanged(new SelectionView.ArtefactSuppressionEventArgs(artefactSuppressionType));
        }
        #endregion

        /// <summary>
        /// If neither radio button is checked, both keep their current colors.
        /// </summary>
        private void UpdateRadioButtonsOutputModeColors()
        {
            if (radioButtonCurrent.Checked)
            {
                radioButtonCurrent.BackColor = colorButtonChecked;
                radioButtonVoltage.BackColor = colorButtonUnchecked;
            }
            else if (radioButtonVoltage.Checked)
            {
                radioButtonCurrent.BackColor = colorButtonUnchecked;
                radioButtonVoltage.BackColor = colorButtonChecked;
            }
        }

        /// <summary>
        /// Runs when radioButtonCurrent is checked or unchecked, so one user switch raises one
        /// event. Voltage is the fallback, so the state with neither button checked is reported as
        /// Voltage.
        /// </summary>
        private void OnRadioButtonOutputModeCheckedChanged(object sender, EventArgs e)
        {
            UpdateRadioButtonsOutputModeColors();

            enOutputMode mode = enOutputMode.Voltage;
            if (radioButtonCurrent.Checked)
                mode = enOutputMode.Current;

            if (notify && EvtOutputModeChanged != null)
                EvtOutputModeChanged(new SelectionView.OutputModeChangedEventArgs(mode));
        }

        /// <summary>
        /// Forwards the new Checked value unchanged. There is no recoloring because this box uses
        /// the normal check box appearance.
        /// </summary>
        private void OnCheckBoxDisableWhileRecordingCheckedChanged(object sender, EventArgs e)
        {
            if (notify && EvtExperimentStrictnessSettingsChanged != null)
                EvtExperimentStrictnessSettingsChanged(new ExperimentStrictnessSettingsChangedEventArgs(checkBoxBlockInputWhileRecording.Checked));
        }
        #endregion
    }
}
