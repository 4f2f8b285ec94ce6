/*
 * Forwards queued spike and event packets to a pipe server while the tool is on and a client is
 * connected, and feeds a transfer-rate plot in the UI. The UI's start/stop command starts or
 * closes the pipe server depending on its current state. The pipe server's state, event and
 * transfer callbacks update the UI and a byte counter. A one-second System.Threading.Timer runs on
 * a thread-pool thread, hands the counter to the UI, resets it and advances a microsecond time
 * stamp. The transfer callback and the timer share the counter under one lock.
 */
using Branelor.CMOS.Base;
using Branelor.CMOS.Server;
using Branelor.CMOS.StreamIO;
using Branelor.DataStream;
using System;
using System.Threading;

namespace Branelor.CMOS.Server
{
  public class ServerTool : ToolQueueBase<ServerPacket>
  {
    public static string Type = "ServerTool";
    public static Guid TypeID = new Guid("A64ED5C6-D26F-4034-87A1-C4641B176400");

    public UIServerTool UserInterface { get; private set; }

    public SettingsServerTool Settings { get; private set; }

    public bool On
    {
      get => Settings.On;
      set => Settings.On = value;
    }

    private PipeServer pipeServer;

    /// <summary>
    /// Bytes reported by the pipe server since the last timer tick; read and reset only under the
    /// update lock.
    /// </summary>
    private int transferdBytes;
    private Timer timerTransferedBytes;
    /// <summary>
    /// Time stamp passed to the plot; reset to 0 on each start and raised by 1000000 per tick.
    /// </summary>
    private long timeStampServerRunning;

    private CancellationTokenSource cTS = new CancellationTokenSource();
    private object update = new object();

    public ServerTool(int id, string name, bool asynchron)
      : base(id, name, TypeID, asynchron)
    {
      Settings = new SettingsServerTool();

      UserInterface = new UIServerTool();
      UserInterface.EvtControl += OnUserInterfaceEvtControl;

      pipeServer = new PipeServer();
      pipeServer.EvtState += OnPipeServerEvtState;
      pipeServer.EvtEvent += OnPipeServerEvtEvent;
      pipeServer.EvtTransfer += OnPipeServerEvtTransfer;
    }

    protected override void DoInitialize()
    {
    }

    public override void ClearToolData()
    {
    }

    protected override void DoExit()
    {
      // Null-conditional because the timer exists only after the first start.
      this.timerTransferedBytes?.Dispose();
      if (this.pipeServer.State != PipeServer.enState.Closed)
      {
        this.pipeServer.Close();
      }
    }

    protected override void HandleData(ServerPacket packet, CancellationToken cancellationToken)
    {
      // Packets that arrive while off or not connected are dropped, not kept for later.
      if (On && (pipeServer.State == PipeServer.enState.Connected))
      {
        switch (packet.Content)
        {
          case ServerPacket.enContent.Spikes:
            // Empty spike lists are skipped, so nothing is written for them.
            if (packet.Spikes.Spikes.Count > 0)
            {
              pipeServer.Write(packet.Spikes.Spikes); 
            }
            break;

          case ServerPacket.enContent.Event:
            pipeServer.Write(packet.Event);
            break;
        }
      }
    }

    private void OnUpdateTransferedBytes(object o)
    {
      lock (update)
      {
        // LogTransfer marshals to the UI thread with a blocking Invoke, so the transfer handler
        // waits on this lock until the UI has drawn the point.
        UserInterface.LogTransfer(this.timeStampServerRunning, transferdBytes);
        this.transferdBytes = 0;
        // One tick per 1000 ms, so the first three ticks log at 0, 1000000 and 2000000.
        this.timeStampServerRunning += 1000000;
      }
    }

    private void OnPipeServerEvtEvent(PipeServer.EventEventArgs obj)
    {
      UserInterface.SetServerEvent(obj.Event, obj.Message);
    }

    private void OnPipeServerEvtState(PipeServer.StateEventArgs obj)
    {
      if (obj.State == PipeServer.enState.WaitForConnection)
      {
        // Clearing the queue here means a new client never receives packets queued before it
        // connected.
        dataQueue.Clear();
      }

      UserInterface.SetServerState(obj.State, obj.Message);
    }

    private void OnPipeServerEvtTransfer(PipeServer.TransferEventArgs obj)
    {
      lock (update)
      {
        this.transferdBytes += obj.ByteCount;
      }
    }

    private void OnUserInterfaceEvtControl(UIServerTool.ControlEventArgs obj)
    {
      switch (obj.Command)
      {
        case UIServerTool.enCommand.StartStopServer:
          // Counters are reset before the timer starts, so the first tick reports from zero.
          if (this.pipeServer.State == PipeServer.enState.Closed)
          {
            this.timeStampServerRunning = 0;
            this.transferdBytes = 0;
            this.timerTransferedBytes = new Timer(OnUpdateTransferedBytes);
            // First tick after 1000 ms, then every 1000 ms.
            this.timerTransferedBytes.Change(1000, 1000);
            this.UserInterface.Start();
            this.pipeServer.Start();
          }
          else if (this.pipeServer.State == PipeServer.enState.WaitForConnection)
          {
            // Waiting and connected states both stop the timer and close the pipe; any other state
            // ignores the command.
            this.timerTransferedBytes.Dispose();
            pipeServer.Close();
          }
          else if (this.pipeServer.State == PipeServer.enState.Connected)
          {
            this.timerTransferedBytes.Dispose();
            this.pipeServer.Close();
          }
          break;
      }
    }
  }
}
