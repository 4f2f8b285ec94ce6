/*
 * A settings dialog for a CMOS chip device: it shows the chip's power, filter, voltage, ADC
 * offset, calibration and bath stimulation settings and sends user changes to the Device passed
 * in. The constructor subscribes to four events on the device, its data source and its stimulator,
 * and Dispose removes those subscriptions. Event handlers re-enter themselves on the UI thread
 * through Invoke and then switch controls on or off for the reported state. UpdateDlg is the
 * central refresh: it copies the device settings into the controls, compares them with voltages
 * read back from the device, and sets the enabled state through Enable.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Branelor.CMOS.Device
{
	/// <summary>
	/// Display values are scaled from the stored settings. Most voltage and duration settings are
	/// held at 1000 times the number shown, and VDDI/VDD3I at 1000000 times.
	/// </summary>
	public class DlgSetupCMosSystem : Form
	{
		/// <summary>
		/// Typed delegates let each event handler pass itself to Control.Invoke when it is called
		/// from a thread other than the UI thread.
		/// </summary>
		private delegate void DelegateOnStimulatorEvtState(Stimulator.StateEventArgs obj);
		private delegate void DelegateOnDeviceEvtCMOSChip(Device.CMOSChipEventArgs obj);
		private delegate void DelegateOnDataSourceEvtState(DataSource.StateEventArgs obj);
		private delegate void DelegateOnDeviceEvtTaskState(Device.TaskStateEventArgs obj);

		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// The dialog does not own this device. It only attaches handlers to the device's events
		/// and detaches them in Dispose.
		/// </summary>
		private Device device;
		/// <summary>
		/// These hold the last accepted value of each bath stimulation control. The range checks
		/// restore one of them when a new value breaks the limits, and the frequency handler uses
		/// its value to detect crossing a step boundary.
		/// </summary>
		decimal previousStimulateFrequency;
		decimal previousStimulateAmplitude;
		decimal previousStimulateOffset;
		/// <summary>
		/// Allowed span of the stimulus waveform: offset plus half the amplitude must not exceed
		/// the maximum, and offset minus half the amplitude must not fall below the minimum.
		/// </summary>
		decimal maxStimulusAmplitude = (decimal)3.3;
		decimal minStimulusAmplitude = (decimal)-0.5;

		/// <summary>
		/// Handlers are attached before InitializeComponent so that no device event is missed. If
		/// the device is already connected, the dialog fills itself at once and asks the stimulator
		/// for a status event so the bath controls match the stimulator's current state.
		/// </summary>
		public DlgSetupCMosSystem(Device device)
		{
			this.device = device;
			device.EvtCMOSChip += OnDeviceEvtCMOSChip;
			device.EvtTaskState += OnDeviceEvtTaskState;
			device.DataSource.EvtState += OnDataSourceEvtState; 
			device.Stimulator.EvtState += OnStimulatorEvtState;

			this.InitializeComponent();

			// Setting these values raises the ValueChanged handlers wired in InitializeComponent.
			// For example, changing the offset from 2 to 1.0 runs the offset check (1.0 ± 1.0
			// stays within -0.5..3.3), and that check stores 1.0 as the previous offset.
			numericUpDownStimulateAmplitude.Value =(decimal) 2.0;
			numericUpDownStimulateOffset.Value = numericUpDownStimulateAmplitude.Value / 2;
			numericUpDownStimulateFrequency.Value = 70;
			// The chip power group is display only. Enable never turns it back on.
			groupBoxChipPower.Enabled = false;

			if (device.IsConnected())
			{
				UpdateDlg();
				device.Stimulator.ForceStatusEvent();
			}
			else
				Enable(false);

			// This reseeds the frequency tracking with the value shown after construction, for
			// example 70.
			previousStimulateFrequency = this.numericUpDownStimulateFrequency.Value;
		}

		/// ---------------------------------------------------------------------------------
		/// <summary>
		///   Stimulator has fired an event. Enables/disables buttons and input fields.
		/// </summary>
		/// <param name="obj"> event Arguments.</param>
		/// ---------------------------------------------------------------------------------
		private void OnStimulatorEvtState(Stimulator.StateEventArgs obj)
		{
			// The stimulator may raise its event on another thread. Invoke runs this same method
			// on the UI thread and waits for it, and the early return keeps the body from running
			// twice.
			if (this.InvokeRequired)
			{
				this.Invoke(new DelegateOnStimulatorEvtState(OnStimulatorEvtState), new object[]{obj});
				return;
			}

			// Changes are only made while chip power is on. When power is off, Enable(false) has
			// already disabled the whole stimulation group. States other than Idle and Running
			// leave the controls unchanged.
			if (device.IsChipPowerOn)
			{			
				if (obj.State[device.Stimulator.Settings.BathStimulatorID] == Stimulator.enState.Idle)
				{
					numericUpDownStimulateAmplitude.Enabled = true;
					// A zero amplitude means offset-only stimulation, so frequency has no effect
					// and is disabled. OnStimulateAmplitudeChanged follows the same rule.
					if (numericUpDownStimulateAmplitude.Value == 0)
						numericUpDownStimulateFrequency.Enabled = false;
					else
						numericUpDownStimulateFrequency.Enabled = true;

					numericUpDownStimulateOffset.Enabled = true;
					groupBoxSensorCalibration.Enabled = true;		
			    }
				else if (obj.State[device.Stimulator.Settings.BathStimulatorID] == Stimulator.enState.Running)
				{
					numericUpDownStimulateAmplitude.Enabled = false;
					numericUpDownStimulateFrequency.Enabled = false;
					numericUpDownStimulateOffset.Enabled = false;
					groupBoxSensorCalibration.Enabled = false;		
				}
			}
		}




		/// ---------------------------------------------------------------------------------
		/// <summary>
		///   Datasource has fired an event, change image of Button.
		/// </summary>
		/// <param name="obj"> event Arguments.</param>
		/// ---------------------------------------------------------------------------------
		private void OnDataSourceEvtState(DataSource.StateEventArgs obj)
		{
			// The same UI-thread marshalling is used here as in the stimulator handler.
			if (this.InvokeRequired)
			{
				Invoke(new DelegateOnDataSourceEvtState(OnDataSourceEvtState), new object[]{obj});
				return;
			}

			// While acquisition runs, chip power cannot be switched, and the start/stop button
			// shows a stop image. When acquisition finishes, the power switch is enabled again and
			// the button shows a play image.
			if (obj.State == DataSource.enState.Start)
			{
				this.checkBoxPowerOn.Enabled = false;
				this.buttonStartStop.Image = global::Branelor.CMOS.Device.Properties.Resources.CMOS_MEA_Control_stop;
			}
			else if (obj.State == DataSource.enState.Finished)
			{
				this.checkBoxPowerOn.Enabled = true;
				this.buttonStartStop.Image = global::Branelor.CMOS.Device.Properties.Resources.CMOS_MEA_Control_play;
			}
		}

		/// ---------------------------------------------------------------------------------
		/// <summary>
		///   Device has had an event, evaluate state.
		/// </summary>
		/// <param name="obj"> event Arguments.</param>
		/// ---------------------------------------------------------------------------------
		private void OnDeviceEvtTaskState(Device.TaskStateEventArgs obj)
		{
			if (this.InvokeRequired)
			{
				Invoke(new DelegateOnDeviceEvtTaskState(OnDeviceEvtTaskState), new object[]{obj});
				return;
			}

			// During sensor calibration the whole form is disabled and the calibrate button stays
			// pressed. After calibration the filter box is re-read from the device, because
			// calibration may leave the filter in a different state.
			if (obj.State == Device.enTaskState.StartCalibrateSensors)
			{
				this.Enabled = false;
				this.checkBoxCalibrateSensors.Checked = true;
			}
			else if (obj.State == Device.enTaskState.FinishedCalibrateSensors)
			{
				this.checkBoxFilter.Checked = device.IsFilterOn;
				this.Enabled = true;
				this.checkBoxCalibrateSensors.Checked = false;
			}
			else if(obj.State == Device.enTaskState.StartBathStimulation)
			{

			}
			else if (obj.State == Device.enTaskState.FinishedBathStimulation)
			{

			}
			else if (obj.State == Device.enTaskState.StartSensorOffsetAdjustment)
			{
				// During offset adjustment every group is disabled except the ADC group. Inside
				// that group only the toggle stays usable, relabelled "Break", so that clicking it
				// again unchecks it and calls AdjustSensorOffsetBreak.
				Enable(false);
				groupBoxSetADConverterInputOffset.Enabled=true;
				this.numericUpDownADCshift.Enabled = false;
				this.checkBoxAutoAdjustADCOffset.Checked = true;
				this.checkBoxAutoAdjustADCOffset.Enabled = true;
				this.checkBoxAutoAdjustADCOffset.Text = "Break";
			}
			else if (obj.State == Device.enTaskState.FinishedSensorOffsetAdjustment)
			{
				this.checkBoxFilter.Checked = device.IsFilterOn;
				// The handler is detached while the adjusted result is shown, so that showing it
				// does not write the rounded display value back into the setting.
				numericUpDownADCshift.ValueChanged -= OnADCInputOffsetValueChanged;
				numericUpDownADCshift.Value = Math.Round((decimal)device.SettingsDevice.ADCShift / 1000);
				numericUpDownADCshift.ValueChanged += OnADCInputOffsetValueChanged;
				Enable(true);
				this.numericUpDownADCshift.Enabled = true;
				this.checkBoxAutoAdjustADCOffset.Enabled = true;
				this.checkBoxAutoAdjustADCOffset.Checked = false;
				this.checkBoxAutoAdjustADCOffset.Text = "Adjust Offset";
			}
		}


		/// ---------------------------------------------------------------------------------
		/// <summary>
		///   Device has had an event.
		/// </summary>
		/// <param name="obj"> event Arguments.</param>
		/// ---------------------------------------------------------------------------------
		private void OnDeviceEvtCMOSChip(Device.CMOSChipEventArgs obj)
		{
			// Any chip event refreshes the dialog. If the device is no longer connected, the
			// dialog closes itself instead.
			if (this.InvokeRequired)
			{
				Invoke(new DelegateOnDeviceEvtCMOSChip(OnDeviceEvtCMOSChip), new object[]{obj});
				return;
			}
			if (device.IsConnected())
				UpdateDlg();
			else
				Close();
		}

		/// ---------------------------------------------------------------------------------
		/// <summary>
		///   Update display elements with info provided by the device.
		/// </summary>
		/// ---------------------------------------------------------------------------------
		private void UpdateDlg()
		{
			labelChipID.Text = device.SettingsCMosMea.Type.ToString() + "  SN = " + device.SettingsCMosMea.SerialNumber.ToString();
			checkBoxFilter.Checked = device.IsFilterOn;
			// The handler is detached so that rounding does not change the stored setting. For
			// example, ADCShift 12500 shows as Math.Round(12.5) = 12 (round half to even). If the
			// handler were attached, it would write back 12000.
			numericUpDownADCshift.ValueChanged -= OnADCInputOffsetValueChanged;
			numericUpDownADCshift.Value = Math.Round((decimal)device.SettingsDevice.ADCShift / 1000);
			numericUpDownADCshift.ValueChanged += OnADCInputOffsetValueChanged;
			numericUpDownVDDI.Value = (decimal) device.SettingsCMosMea.VDDIVoltage / 1000000;
			numericUpDownVDD3I.Value = (decimal)device.SettingsCMosMea.VDD3IVoltage / 1000000;

			// Voltages read back from the hardware are compared below with the configured values
			// to flag operating points that have not been applied.
			Device.SensorVoltages voltages = device.ReadSensorVoltages();

			// These assignments are not shielded from their handlers, so a changed value stores
			// the setting and turns a Set button red. The comparisons that follow run afterwards
			// and decide the final button colour.
			numericUpDownSourceDrain.Value =Math.Round(((decimal)device.SettingsCMosMea.SensorSourceDrainVoltage / 1000));
			numericUpDownSourceGate.Value = Math.Round(((decimal)device.SettingsCMosMea.SensorSourceGateVoltage / 1000));
			numericUpDownSourceBalk.Value = Math.Round(((decimal)device.SettingsCMosMea.SensorSourceBulkVoltage / 1000));
			numericUpDownGate.Value = Math.Round(((decimal)device.SettingsCMosMea.GateVoltage / 1000));

			// A Set button is shown in red when a read-back voltage, scaled by 1000 and rounded,
			// differs from the configured value scaled the same way. It returns to the normal
			// colour when they match.
			if ((Math.Round((decimal)voltages.SourceDrainVoltage / 1000) != device.SettingsCMosMea.SensorSourceDrainVoltage/1000) ||
			    (Math.Round((decimal)voltages.SourceGateVoltage / 1000) != device.SettingsCMosMea.SensorSourceGateVoltage/1000))
			{
				buttonSetSensorOperatingPoint.BackColor = Color.Red;
			}
			else
			{
				buttonSetSensorOperatingPoint.BackColor = System.Drawing.SystemColors.Control;
			}
			if ((Math.Round((decimal)voltages.SourceBulkVoltage / 1000) != device.SettingsCMosMea.SensorSourceBulkVoltage/1000) ||
			   (Math.Round((decimal)voltages.GateVoltage/1000) != device.SettingsCMosMea.GateVoltage/1000))
			{
				buttonMinimizefloatingArtefact.BackColor = Color.Red;
			}
			else
			{
				buttonMinimizefloatingArtefact.BackColor = System.Drawing.SystemColors.Control;
			}

			numericUpDownCalibrateAmplitude.Minimum = 0;
			// The maximum calibration amplitude comes from the range of the stimulator entry at
			// index 4 in the stimulator settings.
			numericUpDownCalibrateAmplitude.Maximum = (decimal)(device.Stimulator.Settings.Stimulators[4].Range / 1000000);
			numericUpDownCalibrateAmplitude.Value = (decimal)device.Calibration.Settings.StimulusPPAmplitude/1000;
			numericUpDownCalibrateFrequency.Value = device.Calibration.Settings.StimulusFrequency;
			numericUpDownCalibrateDuration.Value = (decimal)device.Calibration.Settings.MeasureDuration / 1000;

			// Resyncing the stored previous values makes the next range check restore the values
			// shown now, not older ones.
			previousStimulateAmplitude = numericUpDownStimulateAmplitude.Value;
			previousStimulateOffset = numericUpDownStimulateOffset.Value;
			previousStimulateFrequency = numericUpDownStimulateFrequency.Value;

			if (device.IsChipGateFloating)
			{
				checkBoxVOPS.Checked = true;
				checkBoxVOPS.Text = "Gate is floating";
			}
			else
			{
				checkBoxVOPS.Checked = false;
				checkBoxVOPS.Text = "Gate to VOP";
			}

			if (device.DataSource.IsRunning)
			{
				this.checkBoxPowerOn.Enabled = false;
				this.buttonStartStop.Image = global::Branelor.CMOS.Device.Properties.Resources.CMOS_MEA_Control_stop;
			}
			else
			{
				this.checkBoxPowerOn.Enabled = true;
				this.buttonStartStop.Image = global::Branelor.CMOS.Device.Properties.Resources.CMOS_MEA_Control_play;
			}

			if(device.IsChipPowerOn)
			{
				this.checkBoxPowerOn.Checked = true;
				this.checkBoxPowerOn.Text = "On";
				this.Enable(true);
			}
			else
			{
				this.checkBoxPowerOn.Checked = false;
				this.checkBoxPowerOn.Text = "Off";
				this.Enable(false);
			}

		}

		/// ---------------------------------------------------------------------------------
		/// <param name="enable"> if set to
		///   <c> true </c>
		///   [enable].
		/// </param>
		/// ---------------------------------------------------------------------------------
		private void Enable(bool enable)
		{
			// Turns the power-dependent controls on or off. Chip power, the power switch, Update
			// and Close are not affected.
			this.buttonStartStop.Enabled = enable;
			this.checkBoxFilter.Enabled = enable;
			groupBoxSetADConverterInputOffset.Enabled = enable;
			groupBoxSetSensorOperatingPoint.Enabled = enable;
			groupBoxMinimizeVOPBathArtefact.Enabled = enable;
			groupBoxBathStimulation.Enabled = enable;
			groupBoxSensorCalibration.Enabled = enable;
		}

		/// ---------------------------------------------------------------------------------
		/// <summary>
		///   Power on/off Pads and Gate VOP Gate.
		/// </summary>
		/// ---------------------------------------------------------------------------------
		private void OnCheckBoxPowerOnOffClick(object sender, EventArgs e)
		{
			// For a CheckBox, Click fires after Checked has toggled, so Checked already holds the
			// state the user asked for. The switch's text and enabled state are updated later by
			// UpdateDlg.
			CheckBox checkbox = (sender as CheckBox);
			if (checkbox.Checked)
				device.SetChipPowerOn(false); 
			else
				device.SetChipPowerOff();
		}

		/// ---------------------------------------------------------------------------------
		/// <summary>
		///   set on/off HighPass-Filter
		/// </summary>
		/// ---------------------------------------------------------------------------------
		private void OnCheckBoxFilterClick(object sender, EventArgs e)
		{
			CheckBox checkbox = (sender as CheckBox);
			if (checkbox.Checked)
				device.SetHighPassFilter(true);
			else
				device.SetHighPassFilter(false);

			// Shows the filter state the device reports, not the requested state, so the box stays
			// in step if the device did not switch.
			checkBoxFilter.Checked = device.IsFilterOn;
		}

		/// ---------------------------------------------------------------------------------
		/// <summary>
		///   Set Gate on VOP or disable S/H-Amplifier.
		/// </summary>
		/// ---------------------------------------------------------------------------------
		private void OnCheckBoxSwitchVOPBath(object sender, EventArgs e)
		{
			CheckBox checkbox = (sender as CheckBox);
			if (checkbox.Checked)
				device.SetSensorGatesFloating(true);
			else
				device.SetSensorGatesFloating(false);

			// Like the filter box, the checkbox and its label are set from the device state read
			// after the request.
			if (device.IsChipGateFloating)
			{
				checkBoxVOPS.Checked = true;
				checkBoxVOPS.Text = "Gate is floating";
			}
			else
			{
				checkBoxVOPS.Checked = false;
				checkBoxVOPS.Text = "Gate to VOP";
			}
		}

		private void OnButtonCloseClick(object sender, EventArgs e)
		{
			Close();
		}

		private void OnSourceDrainValueChanged(object sender, EventArgs e)
		{
			NumericUpDown nud = (sender as NumericUpDown);
			// The value is truncated to an integer before scaling. For example, 150 mV is stored
			// as 150000. The red button marks that the new value is not yet applied to the chip.
			device.SettingsCMosMea.SensorSourceDrainVoltage = (int)nud.Value * 1000;
			buttonSetSensorOperatingPoint.BackColor = Color.Red;
		}

		private void OnSourceGateValueChanged(object sender, EventArgs e)
		{
			NumericUpDown nud = (sender as NumericUpDown);
			device.SettingsCMosMea.SensorSourceGateVoltage = (int)nud.Value * 1000;
			buttonSetSensorOperatingPoint.BackColor = Color.Red;
		}

		private void OnSourceBulkValueChanged(object sender, EventArgs e)
		{
			NumericUpDown nud = (sender as NumericUpDown);
			device.SettingsCMosMea.SensorSourceBulkVoltage = (int)nud.Value * 1000;
			buttonMinimizefloatingArtefact.BackColor = Color.Red;
		}

		private void OnGateValueChanged(object sender, EventArgs e)
		{
			NumericUpDown nud = (sender as NumericUpDown);
			device.SettingsCMosMea.GateVoltage = (int)nud.Value * 1000;
			buttonMinimizefloatingArtefact.BackColor = Color.Red;
		}

		private void OnADCInputOffsetValueChanged(object sender, EventArgs e)
		{
			NumericUpDown nud = (sender as NumericUpDown);
			// Stored at 1000 times the displayed value. For example, 25 becomes 25000. UpdateDlg
			// and the offset-adjustment event detach this handler while they display a stored
			// value.
			device.SettingsDevice.ADCShift =(int)nud.Value * 1000;
		}

		private void OnCalibrateAmplitudeValueChanged(object sender, EventArgs e)
		{
			NumericUpDown nud = (sender as NumericUpDown);
			// Scaling is done before the cast here, so 0.5 is stored as 500.
			device.Calibration.Settings.StimulusPPAmplitude = (int)(nud.Value * 1000);
		}

		private void OnCalibrateFrequencyValueChanged(object sender, EventArgs e)
		{
			NumericUpDown nud = (sender as NumericUpDown);
			device.Calibration.Settings.StimulusFrequency = (int)nud.Value;
		}

		private void OnCalibrateDurationValueChanged(object sender, EventArgs e)
		{
			NumericUpDown nud = (sender as NumericUpDown);
			// For example, a displayed 200 is stored as 200000.
			device.Calibration.Settings.MeasureDuration =(long)nud.Value * 1000;
		}



		private void OnButtonUpdateDlg(object sender, EventArgs e)
		{
			if(device.IsConnected())
			   UpdateDlg();
		}

		private void OnButtonSetChipVolages(object sender, EventArgs e)
		{
			// Both Set buttons share this handler. Every configured sensor voltage is sent at
			// once, and UpdateDlg then compares the values again with the hardware, which may turn
			// a button red again.
			device.SetSensorVoltages();
			this.buttonSetSensorOperatingPoint.BackColor = System.Drawing.SystemColors.Control;
			this.buttonMinimizefloatingArtefact.BackColor = System.Drawing.SystemColors.Control;
			UpdateDlg();
		}

		private void OnCheckBoxAutoAdjustADCOffsetClick(object sender, EventArgs e)
		{
			CheckBox checkBox = (sender as CheckBox);
			// The checkbox pressed state starts an adjustment, and unpressing it stops one early.
			// The task-state events change the button's label and enabled state while the
			// adjustment runs.
			if (checkBox.Checked)
				device.AdjustSensorOffset();
			else
				device.AdjustSensorOffsetBreak();
		}

		private void OnCheckBoxCalibrateSensors(object sender, EventArgs e)
		{
			// The checkbox's pressed state is not read here. OnDeviceEvtTaskState sets it when
			// calibration starts and finishes.
			device.CalibrateSensors();
		}

		private void OnButtonStartStopClick(object sender, EventArgs e)
		{
			// The start/stop image is not changed here. OnDataSourceEvtState changes it when the
			// data source reports its new state.
			if (device.DataSource.IsRunning)
				device.DataSource.StopAcq();
			 else
				device.DataSource.StartAcq();
		}

		private void OnBathValueChanged(object sender, EventArgs e)
		{
		}

		/// ---------------------------------------------------------------------------------
		/// <summary>
		///   Check certain parameters
		/// </summary>
		/// ---------------------------------------------------------------------------------
		private void OnStimulateAmplitudeChanged(object sender, EventArgs e)
		{
			decimal amplitude = numericUpDownStimulateAmplitude.Value;
			decimal offset = numericUpDownStimulateOffset.Value;

			// Example: amplitude 2.0 with offset 1.0 gives 2.0..0.0, which is accepted. Amplitude
			// 3.0 with offset 2.0 gives a top of 3.5 > 3.3, so the previous amplitude is restored.
			// Restoring raises ValueChanged again, and that nested call accepts the old value.
			if ((offset + amplitude / 2 > maxStimulusAmplitude) ||
			    (offset - amplitude / 2 < minStimulusAmplitude))
			{
				numericUpDownStimulateAmplitude.Value = previousStimulateAmplitude;
			}
			else
			{
				previousStimulateAmplitude = amplitude;
			}

			if (amplitude == 0)
				numericUpDownStimulateFrequency.Enabled = false;
			else
				numericUpDownStimulateFrequency.Enabled = true;

		}

		/// ---------------------------------------------------------------------------------
		/// <summary>
		///   Check limits of stimulus voltage here.
		/// </summary>
		/// ---------------------------------------------------------------------------------
		private void OnStimulateOffsetChanged(object sender, EventArgs e)
		{
			decimal amplitude = numericUpDownStimulateAmplitude.Value;
			decimal offset = numericUpDownStimulateOffset.Value;

			// This is the same span check as for amplitude, applied when the offset changes.
			// Example: amplitude 2.0 with offset raised to 2.4 gives 3.4 > 3.3, so the previous
			// offset is restored.
			if ((offset + amplitude / 2 > maxStimulusAmplitude) ||
			    (offset - amplitude / 2 < minStimulusAmplitude))
			{
				numericUpDownStimulateOffset.Value = previousStimulateOffset;
				return;
			}
            previousStimulateOffset = offset;
		}

		/// ---------------------------------------------------------------------------------
		/// <summary>
		///   Stimulus on off.
		/// </summary>
		/// ---------------------------------------------------------------------------------
		private void OnCheckBoxStartStopBathStimulation(object sender, EventArgs e)
		{
			CheckBox checkbox = (sender as CheckBox);
			if (checkbox.Checked)
			{
				// Amplitude and offset are passed in thousandths. For example, 0.4 becomes 400 and
				// 1.0 becomes 1000. Frequency is passed as shown. A zero amplitude selects the
				// offset-only call.
				int amplitude = (int)(numericUpDownStimulateAmplitude.Value * 1000);
				if (amplitude > 0)
				{
					decimal frequency = numericUpDownStimulateFrequency.Value;
					int offset =(int)(numericUpDownStimulateOffset.Value * 1000);
					device.StartBathStimulation(offset, amplitude, frequency);
				}
				else
				{
					int offset = (int)(numericUpDownStimulateOffset.Value * 1000);
					device.StartBathStimulation(offset);
				}
			}
			else 
				device.StopBathStimulation();		
		}

		/// <summary>
		/// Set while this handler changes the frequency itself, so that the ValueChanged raised by
		/// that change returns at once instead of being treated as a user step.
		/// </summary>
		Boolean correcting = false;
		private void OnBathStimulationFrequencyValueChanged(object sender, EventArgs e)
		{

			if (correcting)
				return;

			// Crossing 0.1 or 1 changes the step size so each range keeps useful resolution. From
			// 1 upward, the step becomes 1 and the value jumps to 2. From 1 downward, the step
			// becomes 0.1 and the value becomes 0.9. From 0.1 upward, the step becomes 0.1 and the
			// value becomes 0.2. From 0.1 downward, the step becomes 0.01 and the value becomes
			// 0.09.
			Boolean goingUp = previousStimulateFrequency < numericUpDownStimulateFrequency.Value;
			Boolean goingDown = previousStimulateFrequency > numericUpDownStimulateFrequency.Value;

			if (previousStimulateFrequency == (decimal)0.1)
			{
				if (goingUp)
				{
					numericUpDownStimulateFrequency.Increment = (decimal)0.1;
					numericUpDownStimulateFrequency.DecimalPlaces = 1;
					correcting = true;
					numericUpDownStimulateFrequency.Value = (decimal)0.2;
				}

				else if (goingDown)
				{
					numericUpDownStimulateFrequency.Increment = (decimal)0.01;
					numericUpDownStimulateFrequency.DecimalPlaces = 2;
					correcting = true;
					numericUpDownStimulateFrequency.Value = (decimal)0.09;
				}
			}

			if (previousStimulateFrequency == 1)
			{
				if (goingUp)
				{
					numericUpDownStimulateFrequency.Increment = 1;
					numericUpDownStimulateFrequency.DecimalPlaces = 0;
					correcting = true;
					numericUpDownStimulateFrequency.Value = 2;
				}

				else if (goingDown)
				{
					numericUpDownStimulateFrequency.Increment = (decimal)0.1;
					numericUpDownStimulateFrequency.DecimalPlaces = 1;
					correcting = true;
					numericUpDownStimulateFrequency.Value = (decimal)0.9;
				}
			}

			// The value that ends up shown, including any jump made above, becomes the new
			// reference. After that the guard is cleared.
			previousStimulateFrequency = numericUpDownStimulateFrequency.Value;
			correcting = false;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}

			// Removing the four handlers stops the longer-lived device from calling into this
			// disposed form.
			if (disposing)
			{
				device.EvtCMOSChip -= OnDeviceEvtCMOSChip;
				device.EvtTaskState -= OnDeviceEvtTaskState;
				device.DataSource.EvtState -= OnDataSourceEvtState;
				device.Stimulator.EvtState -= OnStimulatorEvtState;
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Creates and lays out every control, sets their limits and starting values, and attaches
		/// the Click and ValueChanged handlers used above. The constructor overrides some of these
		/// starting values just after this runs.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DlgSetupCMosSystem));
			this.checkBoxPowerOn = new System.Windows.Forms.CheckBox();
			this.labelChipID = new System.Windows.Forms.Label();
			this.checkBoxFilter = new System.Windows.Forms.CheckBox();
			this.groupBoxSetSensorOperatingPoint = new System.Windows.Forms.GroupBox();
			this.buttonSetSensorOperatingPoint = new System.Windows.Forms.Button();
			this.numericUpDownSourceGate = new System.Windows.Forms.NumericUpDown();
			this.numericUpDownSourceDrain = new System.Windows.Forms.NumericUpDown();
			this.label3 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.groupBoxSetADConverterInputOffset = new System.Windows.Forms.GroupBox();
			this.checkBoxAutoAdjustADCOffset = new System.Windows.Forms.CheckBox();
			this.label6 = new System.Windows.Forms.Label();
			this.numericUpDownADCshift = new System.Windows.Forms.NumericUpDown();
			this.groupBoxMinimizeVOPBathArtefact = new System.Windows.Forms.GroupBox();
			this.numericUpDownBath = new System.Windows.Forms.NumericUpDown();
			this.label25 = new System.Windows.Forms.Label();
			this.buttonMinimizefloatingArtefact = new System.Windows.Forms.Button();
			this.numericUpDownGate = new System.Windows.Forms.NumericUpDown();
			this.numericUpDownSourceBalk = new System.Windows.Forms.NumericUpDown();
			this.label11 = new System.Windows.Forms.Label();
			this.checkBoxVOPS = new System.Windows.Forms.CheckBox();
			this.label7 = new System.Windows.Forms.Label();
			this.groupBoxSensorCalibration = new System.Windows.Forms.GroupBox();
			this.checkBoxCalibrateSensors = new System.Windows.Forms.CheckBox();
			this.numericUpDownCalibrateDuration = new System.Windows.Forms.NumericUpDown();
			this.label17 = new System.Windows.Forms.Label();
			this.numericUpDownCalibrateFrequency = new System.Windows.Forms.NumericUpDown();
			this.numericUpDownCalibrateAmplitude = new System.Windows.Forms.NumericUpDown();
			this.label14 = new System.Windows.Forms.Label();
			this.label13 = new System.Windows.Forms.Label();
			this.checkBoxStartStopBathStimulation = new System.Windows.Forms.CheckBox();
			this.buttonClose = new System.Windows.Forms.Button();
			this.numericUpDownVDDI = new System.Windows.Forms.NumericUpDown();
			this.numericUpDownVDD3I = new System.Windows.Forms.NumericUpDown();
			this.groupBoxChipPower = new System.Windows.Forms.GroupBox();
			this.label21 = new System.Windows.Forms.Label();
			this.label20 = new System.Windows.Forms.Label();
			this.buttonUpdateDlg = new System.Windows.Forms.Button();
			this.buttonStartStop = new System.Windows.Forms.Button();
			this.groupBoxBathStimulation = new System.Windows.Forms.GroupBox();
			this.numericUpDownStimulateOffset = new System.Windows.Forms.NumericUpDown();
			this.numericUpDownStimulateFrequency = new System.Windows.Forms.NumericUpDown();
			this.numericUpDownStimulateAmplitude = new System.Windows.Forms.NumericUpDown();
			this.label4 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.groupBoxSetSensorOperatingPoint.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownSourceGate)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownSourceDrain)).BeginInit();
			this.groupBoxSetADConverterInputOffset.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownADCshift)).BeginInit();
			this.groupBoxMinimizeVOPBathArtefact.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownBath)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownGate)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownSourceBalk)).BeginInit();
			this.groupBoxSensorCalibration.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownCalibrateDuration)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownCalibrateFrequency)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownCalibrateAmplitude)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownVDDI)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownVDD3I)).BeginInit();
			this.groupBoxChipPower.SuspendLayout();
			this.groupBoxBathStimulation.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownStimulateOffset)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownStimulateFrequency)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownStimulateAmplitude)).BeginInit();
			this.SuspendLayout();
			// 
			// checkBoxPowerOn
			// 
			this.checkBoxPowerOn.Appearance = System.Windows.Forms.Appearance.Button;
			this.checkBoxPowerOn.Location = new System.Drawing.Point(13, 11);
			this.checkBoxPowerOn.Name = "checkBoxPowerOn";
			this.checkBoxPowerOn.Size = new System.Drawing.Size(55, 36);
			this.checkBoxPowerOn.TabIndex = 0;
			this.checkBoxPowerOn.Text = "On";
			this.checkBoxPowerOn.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.checkBoxPowerOn.UseVisualStyleBackColor = true;
			this.checkBoxPowerOn.Click += new System.EventHandler(this.OnCheckBoxPowerOnOffClick);
			// 
			// labelChipID
			// 
			this.labelChipID.Location = new System.Drawing.Point(125, 18);
			this.labelChipID.Name = "labelChipID";
			this.labelChipID.Size = new System.Drawing.Size(236, 23);
			this.labelChipID.TabIndex = 1;
			this.labelChipID.Text = "Unknown Chip";
			this.labelChipID.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// checkBoxFilter
			// 
			this.checkBoxFilter.AutoSize = true;
			this.checkBoxFilter.Location = new System.Drawing.Point(293, 22);
			this.checkBoxFilter.Name = "checkBoxFilter";
			this.checkBoxFilter.Size = new System.Drawing.Size(66, 17);
			this.checkBoxFilter.TabIndex = 2;
			this.checkBoxFilter.Text = "HP-Filter";
			this.checkBoxFilter.UseVisualStyleBackColor = true;
			this.checkBoxFilter.Click += new System.EventHandler(this.OnCheckBoxFilterClick);
			// 
			// groupBoxSetSensorOperatingPoint
			// 
			this.groupBoxSetSensorOperatingPoint.Controls.Add(this.buttonSetSensorOperatingPoint);
			this.groupBoxSetSensorOperatingPoint.Controls.Add(this.numericUpDownSourceGate);
			this.groupBoxSetSensorOperatingPoint.Controls.Add(this.numericUpDownSourceDrain);
			this.groupBoxSetSensorOperatingPoint.Controls.Add(this.label3);
			this.groupBoxSetSensorOperatingPoint.Controls.Add(this.label2);
			this.groupBoxSetSensorOperatingPoint.Location = new System.Drawing.Point(201, 62);
			this.groupBoxSetSensorOperatingPoint.Name = "groupBoxSetSensorOperatingPoint";
			this.groupBoxSetSensorOperatingPoint.Size = new System.Drawing.Size(177, 127);
			this.groupBoxSetSensorOperatingPoint.TabIndex = 3;
			this.groupBoxSetSensorOperatingPoint.TabStop = false;
			this.groupBoxSetSensorOperatingPoint.Text = "Set Sensor Operating Point";
			// 
			// buttonSetSensorOperatingPoint
			// 
			this.buttonSetSensorOperatingPoint.Location = new System.Drawing.Point(106, 93);
			this.buttonSetSensorOperatingPoint.Name = "buttonSetSensorOperatingPoint";
			this.buttonSetSensorOperatingPoint.Size = new System.Drawing.Size(60, 23);
			this.buttonSetSensorOperatingPoint.TabIndex = 8;
			this.buttonSetSensorOperatingPoint.Text = "Set";
			this.buttonSetSensorOperatingPoint.UseVisualStyleBackColor = true;
			this.buttonSetSensorOperatingPoint.Click += new System.EventHandler(this.OnButtonSetChipVolages);
			// 
			// numericUpDownSourceGate
			// 
			this.numericUpDownSourceGate.Location = new System.Drawing.Point(109, 52);
			this.numericUpDownSourceGate.Maximum = new decimal(new int[] {
            2000,
            0,
            0,
            0});
			this.numericUpDownSourceGate.Minimum = new decimal(new int[] {
            2000,
            0,
            0,
            -2147483648});
			this.numericUpDownSourceGate.Name = "numericUpDownSourceGate";
			this.numericUpDownSourceGate.Size = new System.Drawing.Size(55, 20);
			this.numericUpDownSourceGate.TabIndex = 3;
			this.numericUpDownSourceGate.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.numericUpDownSourceGate.ValueChanged += new System.EventHandler(this.OnSourceGateValueChanged);
			// 
			// numericUpDownSourceDrain
			// 
			this.numericUpDownSourceDrain.Location = new System.Drawing.Point(109, 27);
			this.numericUpDownSourceDrain.Maximum = new decimal(new int[] {
            2000,
            0,
            0,
            0});
			this.numericUpDownSourceDrain.Minimum = new decimal(new int[] {
            2000,
            0,
            0,
            -2147483648});
			this.numericUpDownSourceDrain.Name = "numericUpDownSourceDrain";
			this.numericUpDownSourceDrain.Size = new System.Drawing.Size(55, 20);
			this.numericUpDownSourceDrain.TabIndex = 2;
			this.numericUpDownSourceDrain.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.numericUpDownSourceDrain.ValueChanged += new System.EventHandler(this.OnSourceDrainValueChanged);
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(8, 55);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(91, 13);
			this.label3.TabIndex = 1;
			this.label3.Text = "Source-Gate [mV]";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(8, 30);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(93, 13);
			this.label2.TabIndex = 0;
			this.label2.Text = "Source-Drain [mV]";
			// 
			// groupBoxSetADConverterInputOffset
			// 
			this.groupBoxSetADConverterInputOffset.Controls.Add(this.checkBoxAutoAdjustADCOffset);
			this.groupBoxSetADConverterInputOffset.Controls.Add(this.label6);
			this.groupBoxSetADConverterInputOffset.Controls.Add(this.numericUpDownADCshift);
			this.groupBoxSetADConverterInputOffset.Location = new System.Drawing.Point(389, 62);
			this.groupBoxSetADConverterInputOffset.Name = "groupBoxSetADConverterInputOffset";
			this.groupBoxSetADConverterInputOffset.Size = new System.Drawing.Size(177, 127);
			this.groupBoxSetADConverterInputOffset.TabIndex = 4;
			this.groupBoxSetADConverterInputOffset.TabStop = false;
			this.groupBoxSetADConverterInputOffset.Text = "Set AD Converter";
			// 
			// checkBoxAutoAdjustADCOffset
			// 
			this.checkBoxAutoAdjustADCOffset.Appearance = System.Windows.Forms.Appearance.Button;
			this.checkBoxAutoAdjustADCOffset.Location = new System.Drawing.Point(76, 93);
			this.checkBoxAutoAdjustADCOffset.Name = "checkBoxAutoAdjustADCOffset";
			this.checkBoxAutoAdjustADCOffset.Size = new System.Drawing.Size(85, 24);
			this.checkBoxAutoAdjustADCOffset.TabIndex = 22;
			this.checkBoxAutoAdjustADCOffset.Text = "Adjust Offset";
			this.checkBoxAutoAdjustADCOffset.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.checkBoxAutoAdjustADCOffset.UseVisualStyleBackColor = true;
			this.checkBoxAutoAdjustADCOffset.Click += new System.EventHandler(this.OnCheckBoxAutoAdjustADCOffsetClick);
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(7, 31);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(86, 13);
			this.label6.TabIndex = 2;
			this.label6.Text = "Input Offset [mV]";
			// 
			// numericUpDownADCshift
			// 
			this.numericUpDownADCshift.Location = new System.Drawing.Point(106, 30);
			this.numericUpDownADCshift.Maximum = new decimal(new int[] {
            2000,
            0,
            0,
            0});
			this.numericUpDownADCshift.Minimum = new decimal(new int[] {
            2000,
            0,
            0,
            -2147483648});
			this.numericUpDownADCshift.Name = "numericUpDownADCshift";
			this.numericUpDownADCshift.Size = new System.Drawing.Size(55, 20);
			this.numericUpDownADCshift.TabIndex = 0;
			this.numericUpDownADCshift.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.numericUpDownADCshift.ValueChanged += new System.EventHandler(this.OnADCInputOffsetValueChanged);
			// 
			// groupBoxMinimizeVOPBathArtefact
			// 
			this.groupBoxMinimizeVOPBathArtefact.Controls.Add(this.numericUpDownBath);
			this.groupBoxMinimizeVOPBathArtefact.Controls.Add(this.label25);
			this.groupBoxMinimizeVOPBathArtefact.Controls.Add(this.buttonMinimizefloatingArtefact);
			this.groupBoxMinimizeVOPBathArtefact.Controls.Add(this.numericUpDownGate);
			this.groupBoxMinimizeVOPBathArtefact.Controls.Add(this.numericUpDownSourceBalk);
			this.groupBoxMinimizeVOPBathArtefact.Controls.Add(this.label11);
			this.groupBoxMinimizeVOPBathArtefact.Controls.Add(this.checkBoxVOPS);
			this.groupBoxMinimizeVOPBathArtefact.Controls.Add(this.label7);
			this.groupBoxMinimizeVOPBathArtefact.Location = new System.Drawing.Point(13, 212);
			this.groupBoxMinimizeVOPBathArtefact.Name = "groupBoxMinimizeVOPBathArtefact";
			this.groupBoxMinimizeVOPBathArtefact.Size = new System.Drawing.Size(177, 152);
			this.groupBoxMinimizeVOPBathArtefact.TabIndex = 5;
			this.groupBoxMinimizeVOPBathArtefact.TabStop = false;
			this.groupBoxMinimizeVOPBathArtefact.Text = "Minimize Floating Artefact";
			// 
			// numericUpDownBath
			// 
			this.numericUpDownBath.Location = new System.Drawing.Point(108, 78);
			this.numericUpDownBath.Maximum = new decimal(new int[] {
            2000,
            0,
            0,
            0});
			this.numericUpDownBath.Minimum = new decimal(new int[] {
            2000,
            0,
            0,
            -2147483648});
			this.numericUpDownBath.Name = "numericUpDownBath";
			this.numericUpDownBath.Size = new System.Drawing.Size(55, 20);
			this.numericUpDownBath.TabIndex = 20;
			this.numericUpDownBath.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.numericUpDownBath.Visible = false;
			this.numericUpDownBath.ValueChanged += new System.EventHandler(this.OnBathValueChanged);
			// 
			// label25
			// 
			this.label25.AutoSize = true;
			this.label25.Location = new System.Drawing.Point(8, 82);
			this.label25.Name = "label25";
			this.label25.Size = new System.Drawing.Size(29, 13);
			this.label25.TabIndex = 19;
			this.label25.Text = "Bath";
			this.label25.Visible = false;
			// 
			// buttonMinimizefloatingArtefact
			// 
			this.buttonMinimizefloatingArtefact.Location = new System.Drawing.Point(104, 120);
			this.buttonMinimizefloatingArtefact.Name = "buttonMinimizefloatingArtefact";
			this.buttonMinimizefloatingArtefact.Size = new System.Drawing.Size(60, 23);
			this.buttonMinimizefloatingArtefact.TabIndex = 9;
			this.buttonMinimizefloatingArtefact.Text = "Set";
			this.buttonMinimizefloatingArtefact.UseVisualStyleBackColor = true;
			this.buttonMinimizefloatingArtefact.Click += new System.EventHandler(this.OnButtonSetChipVolages);
			// 
			// numericUpDownGate
			// 
			this.numericUpDownGate.Location = new System.Drawing.Point(108, 52);
			this.numericUpDownGate.Maximum = new decimal(new int[] {
            2000,
            0,
            0,
            0});
			this.numericUpDownGate.Minimum = new decimal(new int[] {
            2000,
            0,
            0,
            -2147483648});
			this.numericUpDownGate.Name = "numericUpDownGate";
			this.numericUpDownGate.Size = new System.Drawing.Size(55, 20);
			this.numericUpDownGate.TabIndex = 17;
			this.numericUpDownGate.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.numericUpDownGate.Visible = false;
			this.numericUpDownGate.ValueChanged += new System.EventHandler(this.OnGateValueChanged);
			// 
			// numericUpDownSourceBalk
			// 
			this.numericUpDownSourceBalk.Location = new System.Drawing.Point(108, 27);
			this.numericUpDownSourceBalk.Maximum = new decimal(new int[] {
            2000,
            0,
            0,
            0});
			this.numericUpDownSourceBalk.Minimum = new decimal(new int[] {
            2000,
            0,
            0,
            -2147483648});
			this.numericUpDownSourceBalk.Name = "numericUpDownSourceBalk";
			this.numericUpDownSourceBalk.Size = new System.Drawing.Size(55, 20);
			this.numericUpDownSourceBalk.TabIndex = 15;
			this.numericUpDownSourceBalk.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.numericUpDownSourceBalk.ValueChanged += new System.EventHandler(this.OnSourceBulkValueChanged);
			// 
			// label11
			// 
			this.label11.AutoSize = true;
			this.label11.Location = new System.Drawing.Point(8, 55);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(30, 13);
			this.label11.TabIndex = 14;
			this.label11.Text = "Gate";
			this.label11.Visible = false;
			// 
			// checkBoxVOPS
			// 
			this.checkBoxVOPS.Appearance = System.Windows.Forms.Appearance.Button;
			this.checkBoxVOPS.Location = new System.Drawing.Point(5, 119);
			this.checkBoxVOPS.Name = "checkBoxVOPS";
			this.checkBoxVOPS.Size = new System.Drawing.Size(85, 24);
			this.checkBoxVOPS.TabIndex = 13;
			this.checkBoxVOPS.Text = "Gate on VOP";
			this.checkBoxVOPS.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.checkBoxVOPS.UseVisualStyleBackColor = true;
			this.checkBoxVOPS.Click += new System.EventHandler(this.OnCheckBoxSwitchVOPBath);
			// 
			// label7
			// 
			this.label7.AutoSize = true;
			this.label7.Location = new System.Drawing.Point(8, 30);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(89, 13);
			this.label7.TabIndex = 8;
			this.label7.Text = "Source-Bulk [mV]";
			// 
			// groupBoxSensorCalibration
			// 
			this.groupBoxSensorCalibration.Controls.Add(this.checkBoxCalibrateSensors);
			this.groupBoxSensorCalibration.Controls.Add(this.numericUpDownCalibrateDuration);
			this.groupBoxSensorCalibration.Controls.Add(this.label17);
			this.groupBoxSensorCalibration.Controls.Add(this.numericUpDownCalibrateFrequency);
			this.groupBoxSensorCalibration.Controls.Add(this.numericUpDownCalibrateAmplitude);
			this.groupBoxSensorCalibration.Controls.Add(this.label14);
			this.groupBoxSensorCalibration.Controls.Add(this.label13);
			this.groupBoxSensorCalibration.Location = new System.Drawing.Point(389, 212);
			this.groupBoxSensorCalibration.Name = "groupBoxSensorCalibration";
			this.groupBoxSensorCalibration.Size = new System.Drawing.Size(177, 152);
			this.groupBoxSensorCalibration.TabIndex = 6;
			this.groupBoxSensorCalibration.TabStop = false;
			this.groupBoxSensorCalibration.Text = "Sensor Calibration";
			// 
			// checkBoxCalibrateSensors
			// 
			this.checkBoxCalibrateSensors.Appearance = System.Windows.Forms.Appearance.Button;
			this.checkBoxCalibrateSensors.Location = new System.Drawing.Point(109, 119);
			this.checkBoxCalibrateSensors.Name = "checkBoxCalibrateSensors";
			this.checkBoxCalibrateSensors.Size = new System.Drawing.Size(60, 24);
			this.checkBoxCalibrateSensors.TabIndex = 23;
			this.checkBoxCalibrateSensors.Text = "Calibrate";
			this.checkBoxCalibrateSensors.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.checkBoxCalibrateSensors.UseVisualStyleBackColor = true;
			this.checkBoxCalibrateSensors.Click += new System.EventHandler(this.OnCheckBoxCalibrateSensors);
			// 
			// numericUpDownCalibrateDuration
			// 
			this.numericUpDownCalibrateDuration.Increment = new decimal(new int[] {
            100,
            0,
            0,
            0});
			this.numericUpDownCalibrateDuration.Location = new System.Drawing.Point(111, 78);
			this.numericUpDownCalibrateDuration.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
			this.numericUpDownCalibrateDuration.Minimum = new decimal(new int[] {
            100,
            0,
            0,
            0});
			this.numericUpDownCalibrateDuration.Name = "numericUpDownCalibrateDuration";
			this.numericUpDownCalibrateDuration.Size = new System.Drawing.Size(55, 20);
			this.numericUpDownCalibrateDuration.TabIndex = 25;
			this.numericUpDownCalibrateDuration.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.numericUpDownCalibrateDuration.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
			this.numericUpDownCalibrateDuration.ValueChanged += new System.EventHandler(this.OnCalibrateDurationValueChanged);
			// 
			// label17
			// 
			this.label17.AutoSize = true;
			this.label17.Location = new System.Drawing.Point(7, 81);
			this.label17.Name = "label17";
			this.label17.Size = new System.Drawing.Size(93, 13);
			this.label17.TabIndex = 24;
			this.label17.Text = "Measurement [ms]";
			// 
			// numericUpDownCalibrateFrequency
			// 
			this.numericUpDownCalibrateFrequency.Increment = new decimal(new int[] {
            10,
            0,
            0,
            0});
			this.numericUpDownCalibrateFrequency.Location = new System.Drawing.Point(111, 52);
			this.numericUpDownCalibrateFrequency.Minimum = new decimal(new int[] {
            10,
            0,
            0,
            0});
			this.numericUpDownCalibrateFrequency.Name = "numericUpDownCalibrateFrequency";
			this.numericUpDownCalibrateFrequency.Size = new System.Drawing.Size(55, 20);
			this.numericUpDownCalibrateFrequency.TabIndex = 21;
			this.numericUpDownCalibrateFrequency.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.numericUpDownCalibrateFrequency.Value = new decimal(new int[] {
            50,
            0,
            0,
            0});
			this.numericUpDownCalibrateFrequency.ValueChanged += new System.EventHandler(this.OnCalibrateFrequencyValueChanged);
			// 
			// numericUpDownCalibrateAmplitude
			// 
			this.numericUpDownCalibrateAmplitude.DecimalPlaces = 1;
			this.numericUpDownCalibrateAmplitude.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
			this.numericUpDownCalibrateAmplitude.Location = new System.Drawing.Point(111, 27);
			this.numericUpDownCalibrateAmplitude.Maximum = new decimal(new int[] {
            33,
            0,
            0,
            65536});
			this.numericUpDownCalibrateAmplitude.Name = "numericUpDownCalibrateAmplitude";
			this.numericUpDownCalibrateAmplitude.Size = new System.Drawing.Size(55, 20);
			this.numericUpDownCalibrateAmplitude.TabIndex = 19;
			this.numericUpDownCalibrateAmplitude.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.numericUpDownCalibrateAmplitude.Value = new decimal(new int[] {
            2,
            0,
            0,
            0});
			this.numericUpDownCalibrateAmplitude.ValueChanged += new System.EventHandler(this.OnCalibrateAmplitudeValueChanged);
			// 
			// label14
			// 
			this.label14.AutoSize = true;
			this.label14.Location = new System.Drawing.Point(7, 55);
			this.label14.Name = "label14";
			this.label14.Size = new System.Drawing.Size(79, 13);
			this.label14.TabIndex = 1;
			this.label14.Text = "Frequency [Hz]";
			// 
			// label13
			// 
			this.label13.AutoSize = true;
			this.label13.Location = new System.Drawing.Point(7, 30);
			this.label13.Name = "label13";
			this.label13.Size = new System.Drawing.Size(94, 13);
			this.label13.TabIndex = 0;
			this.label13.Text = "PP Amplitude [mV]";
			// 
			// checkBoxStartStopBathStimulation
			// 
			this.checkBoxStartStopBathStimulation.Appearance = System.Windows.Forms.Appearance.Button;
			this.checkBoxStartStopBathStimulation.Location = new System.Drawing.Point(111, 119);
			this.checkBoxStartStopBathStimulation.Name = "checkBoxStartStopBathStimulation";
			this.checkBoxStartStopBathStimulation.Size = new System.Drawing.Size(60, 24);
			this.checkBoxStartStopBathStimulation.TabIndex = 27;
			this.checkBoxStartStopBathStimulation.Text = "Stimulate";
			this.checkBoxStartStopBathStimulation.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.checkBoxStartStopBathStimulation.UseVisualStyleBackColor = true;
			this.checkBoxStartStopBathStimulation.Click += new System.EventHandler(this.OnCheckBoxStartStopBathStimulation);
			// 
			// buttonClose
			// 
			this.buttonClose.Location = new System.Drawing.Point(500, 380);
			this.buttonClose.Name = "buttonClose";
			this.buttonClose.Size = new System.Drawing.Size(60, 23);
			this.buttonClose.TabIndex = 7;
			this.buttonClose.Text = "Close";
			this.buttonClose.UseVisualStyleBackColor = true;
			this.buttonClose.Click += new System.EventHandler(this.OnButtonCloseClick);
			// 
			// numericUpDownVDDI
			// 
			this.numericUpDownVDDI.DecimalPlaces = 2;
			this.numericUpDownVDDI.Location = new System.Drawing.Point(108, 27);
			this.numericUpDownVDDI.Maximum = new decimal(new int[] {
            10,
            0,
            0,
            0});
			this.numericUpDownVDDI.Minimum = new decimal(new int[] {
            10,
            0,
            0,
            -2147483648});
			this.numericUpDownVDDI.Name = "numericUpDownVDDI";
			this.numericUpDownVDDI.Size = new System.Drawing.Size(55, 20);
			this.numericUpDownVDDI.TabIndex = 5;
			this.numericUpDownVDDI.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// numericUpDownVDD3I
			// 
			this.numericUpDownVDD3I.DecimalPlaces = 2;
			this.numericUpDownVDD3I.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
			this.numericUpDownVDD3I.Location = new System.Drawing.Point(108, 53);
			this.numericUpDownVDD3I.Maximum = new decimal(new int[] {
            10,
            0,
            0,
            0});
			this.numericUpDownVDD3I.Minimum = new decimal(new int[] {
            10,
            0,
            0,
            -2147483648});
			this.numericUpDownVDD3I.Name = "numericUpDownVDD3I";
			this.numericUpDownVDD3I.Size = new System.Drawing.Size(55, 20);
			this.numericUpDownVDD3I.TabIndex = 9;
			this.numericUpDownVDD3I.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// groupBoxChipPower
			// 
			this.groupBoxChipPower.Controls.Add(this.label21);
			this.groupBoxChipPower.Controls.Add(this.label20);
			this.groupBoxChipPower.Controls.Add(this.numericUpDownVDD3I);
			this.groupBoxChipPower.Controls.Add(this.numericUpDownVDDI);
			this.groupBoxChipPower.Location = new System.Drawing.Point(13, 62);
			this.groupBoxChipPower.Name = "groupBoxChipPower";
			this.groupBoxChipPower.Size = new System.Drawing.Size(177, 127);
			this.groupBoxChipPower.TabIndex = 10;
			this.groupBoxChipPower.TabStop = false;
			this.groupBoxChipPower.Text = "Chip Power";
			// 
			// label21
			// 
			this.label21.AutoSize = true;
			this.label21.Location = new System.Drawing.Point(9, 57);
			this.label21.Name = "label21";
			this.label21.Size = new System.Drawing.Size(55, 13);
			this.label21.TabIndex = 11;
			this.label21.Text = "VDD3I [V]";
			// 
			// label20
			// 
			this.label20.AutoSize = true;
			this.label20.Location = new System.Drawing.Point(9, 32);
			this.label20.Name = "label20";
			this.label20.Size = new System.Drawing.Size(49, 13);
			this.label20.TabIndex = 10;
			this.label20.Text = "VDDI [V]";
			// 
			// buttonUpdateDlg
			// 
			this.buttonUpdateDlg.Location = new System.Drawing.Point(419, 380);
			this.buttonUpdateDlg.Name = "buttonUpdateDlg";
			this.buttonUpdateDlg.Size = new System.Drawing.Size(60, 23);
			this.buttonUpdateDlg.TabIndex = 11;
			this.buttonUpdateDlg.Text = "Update";
			this.buttonUpdateDlg.UseVisualStyleBackColor = true;
			this.buttonUpdateDlg.Click += new System.EventHandler(this.OnButtonUpdateDlg);
			// 
			// buttonStartStop
			// 
			this.buttonStartStop.BackColor = System.Drawing.Color.White;
			this.buttonStartStop.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
			this.buttonStartStop.ForeColor = System.Drawing.SystemColors.Control;
			this.buttonStartStop.Location = new System.Drawing.Point(74, 11);
			this.buttonStartStop.Name = "buttonStartStop";
			this.buttonStartStop.Size = new System.Drawing.Size(36, 36);
			this.buttonStartStop.TabIndex = 21;
			this.buttonStartStop.UseVisualStyleBackColor = false;
			this.buttonStartStop.Click += new System.EventHandler(this.OnButtonStartStopClick);
			// 
			// groupBoxBathStimulation
			// 
			this.groupBoxBathStimulation.Controls.Add(this.label1);
			this.groupBoxBathStimulation.Controls.Add(this.numericUpDownStimulateOffset);
			this.groupBoxBathStimulation.Controls.Add(this.checkBoxStartStopBathStimulation);
			this.groupBoxBathStimulation.Controls.Add(this.numericUpDownStimulateFrequency);
			this.groupBoxBathStimulation.Controls.Add(this.numericUpDownStimulateAmplitude);
			this.groupBoxBathStimulation.Controls.Add(this.label4);
			this.groupBoxBathStimulation.Controls.Add(this.label5);
			this.groupBoxBathStimulation.Location = new System.Drawing.Point(201, 212);
			this.groupBoxBathStimulation.Name = "groupBoxBathStimulation";
			this.groupBoxBathStimulation.Size = new System.Drawing.Size(177, 152);
			this.groupBoxBathStimulation.TabIndex = 30;
			this.groupBoxBathStimulation.TabStop = false;
			this.groupBoxBathStimulation.Text = "Bath Stimulation";
			// 
			// numericUpDownStimulateOffset
			// 
			this.numericUpDownStimulateOffset.DecimalPlaces = 2;
			this.numericUpDownStimulateOffset.Increment = new decimal(new int[] {
            5,
            0,
            0,
            131072});
			this.numericUpDownStimulateOffset.Location = new System.Drawing.Point(111, 78);
			this.numericUpDownStimulateOffset.Maximum = new decimal(new int[] {
            33,
            0,
            0,
            65536});
			this.numericUpDownStimulateOffset.Minimum = new decimal(new int[] {
            5,
            0,
            0,
            -2147418112});
			this.numericUpDownStimulateOffset.Name = "numericUpDownStimulateOffset";
			this.numericUpDownStimulateOffset.Size = new System.Drawing.Size(55, 20);
			this.numericUpDownStimulateOffset.TabIndex = 31;
			this.numericUpDownStimulateOffset.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.numericUpDownStimulateOffset.Value = new decimal(new int[] {
            2,
            0,
            0,
            0});
			this.numericUpDownStimulateOffset.ValueChanged += new System.EventHandler(this.OnStimulateOffsetChanged);
			// 
			// numericUpDownStimulateFrequency
			// 
			this.numericUpDownStimulateFrequency.Location = new System.Drawing.Point(111, 52);
			this.numericUpDownStimulateFrequency.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
			this.numericUpDownStimulateFrequency.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            131072});
			this.numericUpDownStimulateFrequency.Name = "numericUpDownStimulateFrequency";
			this.numericUpDownStimulateFrequency.Size = new System.Drawing.Size(55, 20);
			this.numericUpDownStimulateFrequency.TabIndex = 29;
			this.numericUpDownStimulateFrequency.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.numericUpDownStimulateFrequency.Value = new decimal(new int[] {
            50,
            0,
            0,
            0});
			this.numericUpDownStimulateFrequency.ValueChanged += new System.EventHandler(this.OnBathStimulationFrequencyValueChanged);
			// 
			// numericUpDownStimulateAmplitude
			// 
			this.numericUpDownStimulateAmplitude.DecimalPlaces = 1;
			this.numericUpDownStimulateAmplitude.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
			this.numericUpDownStimulateAmplitude.Location = new System.Drawing.Point(111, 27);
			this.numericUpDownStimulateAmplitude.Maximum = new decimal(new int[] {
            40,
            0,
            0,
            65536});
			this.numericUpDownStimulateAmplitude.Name = "numericUpDownStimulateAmplitude";
			this.numericUpDownStimulateAmplitude.Size = new System.Drawing.Size(55, 20);
			this.numericUpDownStimulateAmplitude.TabIndex = 28;
			this.numericUpDownStimulateAmplitude.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.numericUpDownStimulateAmplitude.Value = new decimal(new int[] {
            2,
            0,
            0,
            0});
			this.numericUpDownStimulateAmplitude.ValueChanged += new System.EventHandler(this.OnStimulateAmplitudeChanged);
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(7, 55);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(79, 13);
			this.label4.TabIndex = 1;
			this.label4.Text = "Frequency [Hz]";
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(8, 30);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(94, 13);
			this.label5.TabIndex = 0;
			this.label5.Text = "PP Amplitude [mV]";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(8, 81);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(59, 13);
			this.label1.TabIndex = 32;
			this.label1.Text = "Offset [mV]";
			// 
			// DlgSetupCMosSystem
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(578, 422);
			this.Controls.Add(this.groupBoxBathStimulation);
			this.Controls.Add(this.buttonStartStop);
			this.Controls.Add(this.buttonUpdateDlg);
			this.Controls.Add(this.groupBoxChipPower);
			this.Controls.Add(this.buttonClose);
			this.Controls.Add(this.groupBoxSensorCalibration);
			this.Controls.Add(this.groupBoxMinimizeVOPBathArtefact);
			this.Controls.Add(this.groupBoxSetADConverterInputOffset);
			this.Controls.Add(this.groupBoxSetSensorOperatingPoint);
			this.Controls.Add(this.checkBoxFilter);
			this.Controls.Add(this.labelChipID);
			this.Controls.Add(this.checkBoxPowerOn);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DlgSetupCMosSystem";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Setup CMOS System";
			this.TopMost = true;
			this.groupBoxSetSensorOperatingPoint.ResumeLayout(false);
			this.groupBoxSetSensorOperatingPoint.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownSourceGate)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownSourceDrain)).EndInit();
			this.groupBoxSetADConverterInputOffset.ResumeLayout(false);
			this.groupBoxSetADConverterInputOffset.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownADCshift)).EndInit();
			this.groupBoxMinimizeVOPBathArtefact.ResumeLayout(false);
			this.groupBoxMinimizeVOPBathArtefact.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownBath)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownGate)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownSourceBalk)).EndInit();
			this.groupBoxSensorCalibration.ResumeLayout(false);
			this.groupBoxSensorCalibration.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownCalibrateDuration)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownCalibrateFrequency)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownCalibrateAmplitude)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownVDDI)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownVDD3I)).EndInit();
			this.groupBoxChipPower.ResumeLayout(false);
			this.groupBoxChipPower.PerformLayout();
			this.groupBoxBathStimulation.ResumeLayout(false);
			this.groupBoxBathStimulation.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownStimulateOffset)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownStimulateFrequency)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownStimulateAmplitude)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		/// <summary>
		/// Controls created and wired in InitializeComponent.
		/// </summary>
		private CheckBox checkBoxPowerOn;
		private Label labelChipID;
		private CheckBox checkBoxFilter;
		private GroupBox groupBoxSetSensorOperatingPoint;
		private GroupBox groupBoxSetADConverterInputOffset;
		private NumericUpDown numericUpDownSourceGate;
		private NumericUpDown numericUpDownSourceDrain;
		private Label label3;
		private Label label2;
		private NumericUpDown numericUpDownADCshift;
		private Label label6;
		private GroupBox groupBoxMinimizeVOPBathArtefact;
		private CheckBox checkBoxVOPS;
		private Label label7;
		private NumericUpDown numericUpDownGate;
		private NumericUpDown numericUpDownSourceBalk;
		private Label label11;
		private GroupBox groupBoxSensorCalibration;
		private NumericUpDown numericUpDownCalibrateDuration;
		private Label label17;
		private NumericUpDown numericUpDownCalibrateFrequency;
		private NumericUpDown numericUpDownCalibrateAmplitude;
		private Label label14;
		private Label label13;
		private Button buttonClose;
		private NumericUpDown numericUpDownVDDI;
		private NumericUpDown numericUpDownVDD3I;
		private GroupBox groupBoxChipPower;
		private Label label21;
		private Label label20;
		private Button buttonSetSensorOperatingPoint;
		private Button buttonMinimizefloatingArtefact;
		private Button buttonUpdateDlg;
		private CheckBox checkBoxCalibrateSensors;
		private CheckBox checkBoxAutoAdjustADCOffset;
		private Button buttonStartStop;
		private NumericUpDown numericUpDownBath;
		private Label label25;
		private CheckBox checkBoxStartStopBathStimulation;
		private GroupBox groupBoxBathStimulation;
		private NumericUpDown numericUpDownStimulateFrequency;
		private NumericUpDown numericUpDownStimulateAmplitude;
		private Label label4;
		private Label label5;
		private NumericUpDown numericUpDownStimulateOffset;
		private Label label1;
	}
}
