/*
 * Fills the device and sample-rate lists from the device when constructed. Nothing is applied
 * until OK is clicked, and then only values that differ from the current ones are sent to the
 * device. Cancel closes without changes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Branelor.CMOS.Device
{
	/// ---------------------------------------------------------------------------------
	/// <summary>
	///   Selects the device to acquire from and the sample rate.
	/// </summary>
	/// ---------------------------------------------------------------------------------
	public class DlgSettingsDevice : Form
	{
		private Device device;

		public DlgSettingsDevice(Device device)
		{
			this.device = device;

			this.InitializeComponent();

			foreach (string name in device.AvailableDeviceNames)
			{
				comboBoxDevice.Items.Add(name);
			}
			comboBoxDevice.SelectedItem = device.SelectedDeviceName;

			// The current rate is added if it is not selectable, so the list can still show it.
			// For example, selectable 10000 and 20000 with a current 25000 give 10000, 20000,
			// 25000. With a single rate the box is disabled.
			List<int> sampleRates = new List<int>(device.DataSource.Settings.SelectableSampleRates);
			if (!sampleRates.Contains(device.DataSource.Settings.SampleRate))
			{
				sampleRates.Add(device.DataSource.Settings.SampleRate);
			}
			sampleRates.Sort();
			foreach (int sampleRate in sampleRates)
			{
				comboBoxSampleRate.Items.Add(sampleRate);
			}
			comboBoxSampleRate.SelectedItem = device.DataSource.Settings.SampleRate;
			comboBoxSampleRate.Enabled = (sampleRates.Count > 1);
		}

		/// ---------------------------------------------------------------------------------
		/// <summary>
		///   Connects the selected device if it is another one and sets the sample rate.
		/// </summary>
		/// ---------------------------------------------------------------------------------
		private void OnButtonOKClick(object sender, EventArgs e)
		{
			// The as-cast yields null when nothing is selected, and then no connect is attempted.
			string deviceName = comboBoxDevice.SelectedItem as string;
			if ((deviceName != null) && (deviceName != device.SelectedDeviceName))
			{
				device.Connect(deviceName);
			}

			// Items were added as boxed ints, so they unbox with a plain cast. The rate is read
			// and written on device.DataSource after any Connect call has returned.
			if ((comboBoxSampleRate.SelectedItem != null) && ((int)comboBoxSampleRate.SelectedItem != device.DataSource.Settings.SampleRate))
			{
				device.DataSource.Settings.SampleRate = (int)comboBoxSampleRate.SelectedItem;
			}

			Close();
		}

		private void OnButtonCancelClick(object sender, EventArgs e)
		{
			Close();
		}

		private void InitializeComponent()
		{
			this.labelDevice = new System.Windows.Forms.Label();
			this.comboBoxDevice = new System.Windows.Forms.ComboBox();
			this.labelSampleRate = new System.Windows.Forms.Label();
			this.comboBoxSampleRate = new System.Windows.Forms.ComboBox();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			//
			// labelDevice
			//
			this.labelDevice.AutoSize = true;
			this.labelDevice.Location = new System.Drawing.Point(12, 15);
			this.labelDevice.Name = "labelDevice";
			this.labelDevice.Text = "Device";
			//
			// comboBoxDevice
			//
			this.comboBoxDevice.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxDevice.Location = new System.Drawing.Point(110, 12);
			this.comboBoxDevice.Name = "comboBoxDevice";
			this.comboBoxDevice.Size = new System.Drawing.Size(180, 21);
			this.comboBoxDevice.TabIndex = 0;
			//
			// labelSampleRate
			//
			this.labelSampleRate.AutoSize = true;
			this.labelSampleRate.Location = new System.Drawing.Point(12, 42);
			this.labelSampleRate.Name = "labelSampleRate";
			this.labelSampleRate.Text = "Sample Rate [Hz]";
			//
			// comboBoxSampleRate
			//
			this.comboBoxSampleRate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxSampleRate.Location = new System.Drawing.Point(110, 39);
			this.comboBoxSampleRate.Name = "comboBoxSampleRate";
			this.comboBoxSampleRate.Size = new System.Drawing.Size(180, 21);
			this.comboBoxSampleRate.TabIndex = 1;
			//
			// buttonOK
			//
			this.buttonOK.Location = new System.Drawing.Point(134, 76);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(75, 23);
			this.buttonOK.TabIndex = 2;
			this.buttonOK.Text = "OK";
			this.buttonOK.Click += new System.EventHandler(this.OnButtonOKClick);
			//
			// buttonCancel
			//
			this.buttonCancel.Location = new System.Drawing.Point(215, 76);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 3;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.Click += new System.EventHandler(this.OnButtonCancelClick);
			//
			// DlgSettingsDevice
			//
			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(302, 111);
			this.Controls.Add(this.labelDevice);
			this.Controls.Add(this.comboBoxDevice);
			this.Controls.Add(this.labelSampleRate);
			this.Controls.Add(this.comboBoxSampleRate);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DlgSettingsDevice";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Device Settings";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private Label labelDevice;
		private ComboBox comboBoxDevice;
		private Label labelSampleRate;
		private ComboBox comboBoxSampleRate;
		private Button buttonOK;
		private Button buttonCancel;
	}
}
