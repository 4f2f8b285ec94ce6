/*
 * The dialog only keeps track of whether calibration is idle or running and turns button clicks
 * into commands on EvtControl. It does not start or stop anything itself. The owner must carry out
 * the command and call SetTask so that the buttons and the close lock follow. Add can be called
 * from any thread.
 */
using System;
using System.Windows.Forms;

namespace Branelor.CMOS.Device
{
	/// ---------------------------------------------------------------------------------
	/// <summary>
	///   Starts, stops and skips the steps of the automatic system calibration and shows
	///   the log messages of the device while it runs.
	/// </summary>
	/// ---------------------------------------------------------------------------------
	public class DlgMonitorSystemCalibration : Form
	{
		/// <summary>
		/// Commands raised through EvtControl; each button sends exactly one of them.
		/// </summary>
		public enum enCommand { StartAutoAdjust, StopAutoAdjust, SkipCurrentTask };
		public enum enTask { Idle, AutoAdjust };

		public class ControlEventArgs : EventArgs
		{
			public enCommand Command { get; private set; }

			public ControlEventArgs(enCommand command)
			{
				Command = command;
			}
		}

		public event Action<ControlEventArgs> EvtControl;

		private delegate void DelegateSetTask(enTask task);
		private delegate void DelegateAdd(string message);

		/// <summary>
		/// Mirrors the last SetTask call. It decides which command the Start/Stop button sends and
		/// whether the form may close.
		/// </summary>
		private enTask task = enTask.Idle;

		public DlgMonitorSystemCalibration()
		{
			this.InitializeComponent();
			SetTask(enTask.Idle);
		}

		/// ---------------------------------------------------------------------------------
		/// <summary>
		///   Shows whether the automatic calibration runs. While it runs the dialog can't be
		///   closed, only stopped.
		/// </summary>
		/// ---------------------------------------------------------------------------------
		public void SetTask(enTask task)
		{
			if (this.InvokeRequired)
			{
				// Invoke is synchronous, so the buttons already match the task when the caller
				// continues.
				this.Invoke(new DelegateSetTask(SetTask), new object[] { task });
				return;
			}

			this.task = task;
			if (task == enTask.AutoAdjust)
			{
				this.buttonStartStop.Text = "Stop";
				this.buttonSkip.Enabled = true;
				this.buttonClose.Enabled = false;
			}
			else
			{
				this.buttonStartStop.Text = "Start";
				this.buttonSkip.Enabled = false;
				this.buttonClose.Enabled = true;
			}
		}

		/// ---------------------------------------------------------------------------------
		/// <summary>
		///   Appends a log message.
		/// </summary>
		/// ---------------------------------------------------------------------------------
		public void Add(string message)
		{
			if (this.InvokeRequired)
			{
				// BeginInvoke queues the message, so the logging thread does not wait for the UI
				// thread.
				this.BeginInvoke(new DelegateAdd(Add), new object[] { message });
				return;
			}

			this.textBoxLog.AppendText(message + Environment.NewLine);
		}

		private void SendCommand(enCommand command)
		{
			// With no subscribers, the click has no effect.
			EvtControl?.Invoke(new ControlEventArgs(command));
		}

		private void OnButtonStartStopClick(object sender, EventArgs e)
		{
			// The click does not change task; the button label switches only when the owner calls
			// SetTask.
			if (task == enTask.Idle)
				SendCommand(enCommand.StartAutoAdjust);
			else
				SendCommand(enCommand.StopAutoAdjust);
		}

		private void OnButtonSkipClick(object sender, EventArgs e)
		{
			SendCommand(enCommand.SkipCurrentTask);
		}

		private void OnButtonCloseClick(object sender, EventArgs e)
		{
			Close();
		}

		private void OnFormClosing(object sender, FormClosingEventArgs e)
		{
			// Cancels every close request while calibration runs, not only the Close button,
			// including the title-bar close box.
			e.Cancel = (task == enTask.AutoAdjust);
		}

		private void InitializeComponent()
		{
			this.textBoxLog = new System.Windows.Forms.TextBox();
			this.buttonStartStop = new System.Windows.Forms.Button();
			this.buttonSkip = new System.Windows.Forms.Button();
			this.buttonClose = new System.Windows.Forms.Button();
			this.SuspendLayout();
			//
			// textBoxLog
			//
			this.textBoxLog.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.textBoxLog.Location = new System.Drawing.Point(12, 12);
			this.textBoxLog.Multiline = true;
			this.textBoxLog.Name = "textBoxLog";
			this.textBoxLog.ReadOnly = true;
			this.textBoxLog.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.textBoxLog.Size = new System.Drawing.Size(460, 300);
			this.textBoxLog.TabIndex = 0;
			//
			// buttonStartStop
			//
			this.buttonStartStop.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.buttonStartStop.Location = new System.Drawing.Point(12, 324);
			this.buttonStartStop.Name = "buttonStartStop";
			this.buttonStartStop.Size = new System.Drawing.Size(90, 25);
			this.buttonStartStop.TabIndex = 1;
			this.buttonStartStop.Text = "Start";
			this.buttonStartStop.Click += new System.EventHandler(this.OnButtonStartStopClick);
			//
			// buttonSkip
			//
			this.buttonSkip.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.buttonSkip.Location = new System.Drawing.Point(108, 324);
			this.buttonSkip.Name = "buttonSkip";
			this.buttonSkip.Size = new System.Drawing.Size(90, 25);
			this.buttonSkip.TabIndex = 2;
			this.buttonSkip.Text = "Skip Task";
			this.buttonSkip.Click += new System.EventHandler(this.OnButtonSkipClick);
			//
			// buttonClose
			//
			this.buttonClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonClose.Location = new System.Drawing.Point(382, 324);
			this.buttonClose.Name = "buttonClose";
			this.buttonClose.Size = new System.Drawing.Size(90, 25);
			this.buttonClose.TabIndex = 3;
			this.buttonClose.Text = "Close";
			this.buttonClose.Click += new System.EventHandler(this.OnButtonCloseClick);
			//
			// DlgMonitorSystemCalibration
			//
			this.ClientSize = new System.Drawing.Size(484, 361);
			this.Controls.Add(this.textBoxLog);
			this.Controls.Add(this.buttonStartStop);
			this.Controls.Add(this.buttonSkip);
			this.Controls.Add(this.buttonClose);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DlgMonitorSystemCalibration";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Automatic System Calibration";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OnFormClosing);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private TextBox textBoxLog;
		private Button buttonStartStop;
		private Button buttonSkip;
		private Button buttonClose;
	}
}
