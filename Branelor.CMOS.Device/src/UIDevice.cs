/*
 * A WinForms user control that shows the state of an acquisition device and a chip, and turns
 * clicks into commands raised through EvtControl. The owner pushes state in through the public
 * Enable and Set methods, each of which first re-runs itself on the UI thread when called from
 * another thread. The control keeps the last chip and acquisition state in two fields and reads
 * them to choose which command a click sends. Clicks never change that state themselves; the owner
 * must call SetCMOSMea or SetAcquisitionState back before the images and the next click change.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using BranelorUsbDotNet;

using Branelor.UsbDevice;

namespace Branelor.CMOS.Device
{
  //**************************************************************************************************
  public partial class UIDevice : UserControl
  {
    public enum enCMOSState {CMOSPowerOn, CMOSPowerOff};
    public enum enAcquisitionState {Idle, Running};
    public enum enCommand { DeviceSettings, CMOSPowerOn, CMOSPowerOff, AcquisitionStart, AcquisitionPause, AcquisitionStop };

    /// <summary>
    /// Subscribers receive the chosen command; with no subscriber SendCommand does nothing, so
    /// clicks have no effect.
    /// </summary>
    public event Action<ControlEventArgs> EvtControl;

    /// <summary>
    /// Starts powered off, matching the inactive chip image set in the constructor; only SetCMOSMea
    /// changes it.
    /// </summary>
    enCMOSState cmosState = enCMOSState.CMOSPowerOff;
    /// <summary>
    /// Not initialised, so it starts at the enum default Idle and the first start/stop click sends
    /// AcquisitionStart.
    /// </summary>
    enAcquisitionState acquisitionState;

    //**************************************************************************************************
    public UIDevice()
    {
      InitializeComponent();

      labelAcquisitionTimeStamp.Text = "";

      buttonDataAcquisition.Image = Properties.Resources.CMOS_MEA_Control_daq_inactive;
      labelDataAcquisitionName.Text = "No Device";
      
      // Both buttons stay disabled until SetDeviceState reports DeviceConnected.
      buttonCMOS.Enabled = false;
      buttonCMOS.Image = Properties.Resources.CMOS_MEA_Control_chip_inactive;

      buttonStartStop.Image = Properties.Resources.CMOS_MEA_Control_play;
      buttonStartStop.Enabled = false;
    }

    public void Enable(bool enable)
    {
      // Invoke blocks the calling thread until the UI thread has run the call with the same
      // argument, then returns without repeating the work.
      if (InvokeRequired) {

        Invoke(new DelegateEnable(Enable), new object[] { enable });
        return;
      }

      Enabled = enable;
    }

    public void EnableToolStrip(bool enable)
    {
      if (InvokeRequired) {

        Invoke(new DelegateEnableToolStrip(EnableToolStrip), new object[] { enable });
        return;
      }

      toolStrip.Enabled = enable;
    }

    public void SetCMOSMea(bool on, string cmosName, string id)
    {
      if (InvokeRequired) {

        Invoke(new DelegateSetCMOSMEA(SetCMOSMea), new object[] { on, cmosName, id });
        return;
      }

      if (on) {
        buttonCMOS.Image = Properties.Resources.CMOS_MEA_Control_chip_active;
        cmosState = enCMOSState.CMOSPowerOn;
      }
      else {
        buttonCMOS.Image = Properties.Resources.CMOS_MEA_Control_chip_inactive;
        cmosState = enCMOSState.CMOSPowerOff;
      }

      labelCMOSName.Text = cmosName;
      // An id of "42" shows as "ID 42"; the Idle branch of SetAcquisitionState does not read this
      // label.
      labelCMOSSerialNumber.Text = "ID " + id;
    }

    public void SetAcquisitionState(enAcquisitionState state)
    {
      if (InvokeRequired) {

        Invoke(new DelegateSetAcquisitionState(SetAcquisitionState), new object[] { state });
        return;
      }

      acquisitionState = state;

      if (acquisitionState == enAcquisitionState.Running) {

        buttonStartStop.Image = Properties.Resources.CMOS_MEA_Control_stop;

        // Settings stays disabled while running, so DeviceSettings cannot be sent during an
        // acquisition.
        toolStripButtonSettings.Enabled = false;

      } else if (acquisitionState == enAcquisitionState.Idle) {

        // The label holds "Running HH:mm:ss" from SetTimeStamp, so keeping the second word turns
        // "Running 00:01:05" into "Stopped 00:01:05". If no time was ever shown, the text is
        // empty, the split yields one element and the label is left as is.
        string[] timestr = labelAcquisitionTimeStamp.Text.Split(' ');

        if (timestr.GetLength(0) > 1) {
          labelAcquisitionTimeStamp.Text = "Stopped " + timestr[1];
        }

        buttonStartStop.Image = Properties.Resources.CMOS_MEA_Control_play;

        toolStripButtonSettings.Enabled = true;
      }
    }

    public void SetTimeStamp(long timeStamp)
    {
      if (InvokeRequired) {

        // BeginInvoke queues the update and returns at once, unlike the other setters, so the
        // caller does not wait for the UI thread.
        BeginInvoke(new DelegateSetTimeStamp(SetTimeStamp), new object[] { timeStamp });
        return;
      }

      // Only exact multiples of 1,000,000 update the label; all other values are dropped.
      // Multiplying by 10 treats the value as microseconds, since a DateTime tick is 100 ns:
      // 65,000,000 becomes 650,000,000 ticks, 65 seconds after DateTime.MinValue, shown as
      // "00:01:05". The HH format wraps after 24 hours.
      if (timeStamp % 1000000L == 0) {

        DateTime ts = new DateTime(timeStamp * 10);

        labelAcquisitionTimeStamp.Text = "Running " + ts.ToString("HH:mm:ss");

      }
    }

    public void SetDeviceState(Device.enState state, string acquisistionName)
    {
      if (InvokeRequired) {

        Invoke(new DelegateSetDeviceState(SetDeviceState), new object[] { state, acquisistionName });
        return;
      }

      // Any other enState value leaves the control unchanged.
      if (state == Device.enState.DeviceConnected) {

        buttonCMOS.Enabled = true;
        buttonStartStop.Enabled = true;

        buttonDataAcquisition.Image = Properties.Resources.CMOS_MEA_Control_daq_active;
        labelDataAcquisitionName.Text = acquisistionName;

      } else if (state == Device.enState.DeviceDisconnected) {

        buttonCMOS.Enabled = false;
        buttonStartStop.Enabled = false;

        buttonDataAcquisition.Image = Properties.Resources.CMOS_MEA_Control_daq_inactive;
        labelDataAcquisitionName.Text = acquisistionName;
      }
    }

    private delegate void DelegateEnable(bool enable);
    private delegate void DelegateEnableToolStrip(bool enable);
    private delegate void DelegateSetCMOSMEA(bool on, string cmosName, string serialNumber);
    private delegate void DelegateSetDeviceState(Device.enState dataSourceMode, string acquisistionName);
    private delegate void DelegateSetAcquisitionState(enAcquisitionState state);
    private delegate void DelegateSetTimeStamp(long timeStamp);


    private void OnButtonDataAcquisitionClick(object sender, EventArgs e)
    {
    }

    private void OnButtonCMOSClick(object sender, EventArgs e)
    {
      // Chip clicks are ignored while running; otherwise the command is the opposite of the cached
      // chip state.
      if (acquisitionState == enAcquisitionState.Idle) {

        if (cmosState == enCMOSState.CMOSPowerOn) {

          SendCommand(enCommand.CMOSPowerOff);

        } else {

          SendCommand(enCommand.CMOSPowerOn);
        }
      }
    }

    private void OnButtonStartStopClick(object sender, EventArgs e)
    {
      // Any state other than Running sends AcquisitionStart.
      if (acquisitionState == enAcquisitionState.Running) {

        SendCommand(enCommand.AcquisitionStop);

      } else {

        SendCommand(enCommand.AcquisitionStart);
      }
    }

    private void SendCommand(enCommand command)
    {
      if (EvtControl != null) {

        // Handlers run synchronously on the UI thread that handled the click.
        EvtControl(new UIDevice.ControlEventArgs(command));
      }
    }

    private void OnToolStripButtonSettingsClick(object sender, EventArgs e)
    {
      SendCommand(enCommand.DeviceSettings);
    }

  }

  //******************************************************************************************************
  //******************************************************************************************************
  //******************************************************************************************************
  //******************************************************************************************************
  //******************************************************************************************************
  //******************************************************************************************************
  //******************************************************************************************************
  //******************************************************************************************************
  //******************************************************************************************************
  //******************************************************************************************************
  //******************************************************************************************************
  //******************************************************************************************************
  //******************************************************************************************************
  //******************************************************************************************************
  //******************************************************************************************************
  //******************************************************************************************************
  //******************************************************************************************************
  //******************************************************************************************************
  //******************************************************************************************************
  //******************************************************************************************************
  public partial class UIDevice : UserControl
  {
    /// <summary>
    /// Carries one command to EvtControl subscribers; Command is set only by the constructor.
    /// </summary>
    public class ControlEventArgs : EventArgs
    {
      public enCommand Command { get; private set; }

      public ControlEventArgs(enCommand command)
      {
        Command = command;
      }
    }
  }
}
