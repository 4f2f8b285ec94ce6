/*
 * A Windows Forms control showing a message log, a start/stop button and a plot of transfer volume
 * in KiB. The button does not act itself. It raises EvtControl with StartStopServer, and the owner
 * decides what happens. Every public update method checks InvokeRequired and calls itself again on
 * the UI thread through Invoke, so timer or pipe threads can call it. Such callers block until the
 * UI thread has run it. Log lines are prefixed with the local time, and the button image switches
 * between play and stop to match the reported state.
 */
using Branelor.CMOS.Base;
using Branelor.CMOS.StreamIO;
using Branelor.CMOS.Server.Properties;
using Branelor.DataStream;
using System;
using System.Windows.Forms;

namespace Branelor.CMOS.Server
{
  public partial class UIServerTool : UserControl
  {
    public enum enCommand { StartStopServer };

    public class ControlEventArgs : EventArgs
    {
      public enCommand Command { get; private set; }

      public ControlEventArgs(enCommand command)
      {
        Command = command;
      }

    }

    public event Action<ControlEventArgs> EvtControl;

    /// <summary>
    /// Ids for the plot and its single trace; AddTrace and AddData must use the same traceID.
    /// </summary>
    int plotID = 1;
    int traceID = 1;

    private Branelor.TChart.FastLine.FastLine transferPlot;

    public UIServerTool()
    {
      InitializeComponent();

      transferPlot = new Branelor.TChart.FastLine.FastLine(plotID, Branelor.TChart.FastLine.FastLine.enStyle.FastLineTimeSpan);
      transferPlot.ToolStripVisible = false;
      transferPlot.Dock = DockStyle.Fill;
      transferPlot.Enabled = true;
      transferPlot.LegendVisible = false;
      transferPlot.Traces.AddTrace(traceID);
      transferPlot.Settings.Tick = 1;
      transferPlot.Settings.SignalUnit = new Unit(enUnit.Byte, 3);
      transferPlot.Settings.YAxesUnit = new Unit(enUnit.Byte, 3);
      transferPlot.Settings.SignalTimeUnit = new Unit(enUnit.s, -6);
      transferPlot.Settings.XAxesUnit = new Unit(enUnit.s, 0);
      // 60000000 is sixty times the 1000000 step ServerTool adds to the time stamp per tick.
      transferPlot.Settings.XAxesSpan = 60000000;

      // The starting range 0 to 1000 matches the middle band of the auto-scaling in LogTransfer.
      transferPlot.Settings.YAxesMin = 0;
      transferPlot.Settings.YAxesMax = 1000;

      transferPlot.Start();
      this.splitContainer1.Panel2.Controls.Add(transferPlot);
    }

    private delegate void DelegateLogTransfer(long timeStamp, int value);
    public void LogTransfer(long timeStamp, int value)
    {
      if (this.InvokeRequired)
      {
        // Invoke blocks the caller until the UI thread has finished; ServerTool calls this while
        // holding its update lock.
        this.Invoke(new DelegateLogTransfer(LogTransfer), new object[] { timeStamp, value });
      }
      else
      {
        int[] kiBytes = new int[1];
        // Integer division rounds down, e.g. 1536000 bytes gives 1500, and anything under 1024
        // bytes plots as 0.
        kiBytes[0] = value / 1024;
        transferPlot.AddData(traceID, timeStamp, kiBytes);

        // auto scale y axes

        if (kiBytes[0] < 100) // <0.1 MiB / s
        {
          // Auto-scaling sets the maximum to 100 below 100 KiB and to 1000 below 1000 KiB.
          if (transferPlot.Settings.YAxesMax != 100L)
          { transferPlot.Settings.YAxesMax = 100L; }
        }
        else if (kiBytes[0] < 1000) //  <1 MiB /s
        {
          if (transferPlot.Settings.YAxesMax != 1000L)
          { transferPlot.Settings.YAxesMax = 1000; }
        }
        else
        {
          // From 1000 KiB up, the maximum only grows. For example, 1500 then 1200 keeps 1500, and
          // a later 50 drops it back to 100.
          if (kiBytes[0] > transferPlot.Settings.YAxesMax)
          {
            transferPlot.Settings.YAxesMax = kiBytes[0];
          }
        }
      }
    }

    private delegate void DelegateClearPlot();
    public void ClearPlot()
    {
      if (this.InvokeRequired)
      {
        this.Invoke(new DelegateClearPlot(ClearPlot), new object[] { });
      }
      else
      {
        transferPlot.Traces.ClearData();
      }
    }

    private delegate void DelegateStart();
    public void Start()
    {
      if (this.InvokeRequired)
      {
        this.Invoke(new DelegateStart(Start), new object[] { });
      }
      else
      {
        // Old data is cleared so each server run starts with an empty plot.
        transferPlot.Traces.ClearData();
        transferPlot.Start();
      }
    }

    private delegate void DelegateSetToolState(enToolState state, string message);
    public void SetToolState(enToolState state, string message)
    {
      if (this.InvokeRequired)
      {
        this.Invoke(new DelegateSetToolState(SetToolState), new object[] { state, message });
      }
      else
      {
        this.textBoxLog.AppendText(" < " + DateTime.Now.ToString("T") + " >  " + message + "\r\n");

        // Busy shows the stop image and Idle the play image; other states are only logged.
        if (state == enToolState.Busy)
        {
          toolStripButtonStartStopServer.Image = Resources.CMOS_MEA_Control_stop_24;
        }
        else if (state == enToolState.Idle)
        {
          toolStripButtonStartStopServer.Image = Resources.CMOS_MEA_Control_play_24;
        }
      }
    }

    private delegate void DelegateSetServerEvent(PipeServer.enEvent evt, string message);
    public void SetServerEvent(PipeServer.enEvent evt, string message)
    {
      if (this.InvokeRequired)
      {
        this.Invoke(new DelegateSetServerEvent(SetServerEvent), new object[] { evt, message });
      }
      else
      {
        this.textBoxLog.AppendText(" < " + DateTime.Now.ToString("T") + " >  " + message + "\r\n");

        // Only UnhandledException changes the image, back to play; other events are only logged.
        if (evt == PipeServer.enEvent.UnhandledException)
        {
          toolStripButtonStartStopServer.Image = Resources.CMOS_MEA_Control_play_24;
        }
      }
    }

    private delegate void DelegateSetServerState(PipeServer.enState state, string message);
    public void SetServerState(PipeServer.enState state, string message)
    {
      if (this.InvokeRequired)
      {
        this.Invoke(new DelegateSetServerState(SetServerState), new object[] { state, message });
      }
      else
      {
        this.textBoxLog.AppendText(" < " + DateTime.Now.ToString("T") + " >  " + message + "\r\n");

        // Connected and waiting show stop because a click in either state closes the server in
        // ServerTool; Closed shows play.
        if (state == PipeServer.enState.Connected)
        {
          toolStripButtonStartStopServer.Image = Resources.CMOS_MEA_Control_stop_24;
        }
        else if (state == PipeServer.enState.Closed)
        {
          toolStripButtonStartStopServer.Image = Resources.CMOS_MEA_Control_play_24;
        }
        else if (state == PipeServer.enState.WaitForConnection)
        {
          toolStripButtonStartStopServer.Image = Resources.CMOS_MEA_Control_stop_24;
        }
      }
    }

    private void OnToolStripButtonStartStopServerClick(object sender, EventArgs e)
    {
      SendCommand(enCommand.StartStopServer);
      return;
    }

    #region Events

    private void SendCommand(enCommand command)
    {
      // With no subscriber, a click does nothing.
      if (EvtControl != null)
      {
        EvtControl(new ControlEventArgs(command));
      }
    }

    #endregion
  }
}
