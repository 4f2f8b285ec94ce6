/*
 * Defines the shared base for CMOS tools. A tool has an identifier, a UI state, an on switch, a
 * processing mode and a raw-data flag, and it reports progress, state changes, predecessor-data
 * requests and export requests through events. All of these events carry the tool's identifier
 * except export, which carries only the format. Subclasses supply Process and react to state, mode
 * and raw-data changes through the abstract hooks. Callers start work through ProcessAsync, which
 * runs Process on a pool thread.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Branelor.Hdf5.FileIO;

namespace Branelor.CMOS.Base
{
  public abstract class CMosToolBase
  {
    public class ProgressEventArgs : EventArgs
    {
      public Identifier ID { get; private set; }
      public int Progress { get; private set; }
      public ProgressEventArgs(Identifier id, int progress)
      {
        ID = id;
        Progress = progress;
      }
    }
    public event Action<ProgressEventArgs> EvtProgress;

    public class StateEventArgs : EventArgs
    {
      public Identifier ID { get; private set; }
      public enState State { get; private set; }
      public StateEventArgs(Identifier id, enState state)
      {
        ID = id;
        State = state;
      }
    }
    public event Action<StateEventArgs> EvtState;

    public class PredecessorDataRequiredEventArgs : EventArgs
    {
      public Identifier ID { get; private set; }
      public CancellationTokenSource CancellationTokenSource { get; private set; }
      public PredecessorDataRequiredEventArgs(Identifier id, CancellationTokenSource cancellationTokenSource)
      {
        ID = id;
        CancellationTokenSource = cancellationTokenSource;
      }
    }
    public event Action<PredecessorDataRequiredEventArgs> EvtPredecessorDataRequired;

    public class ExportEventArgs : EventArgs
    {
      public SettingsToolBase.enExportFormat Format { get; private set; }
      public ExportEventArgs(SettingsToolBase.enExportFormat format)
      {
        Format = format;
      }
    }
    public event Action<ExportEventArgs> EvtExport;

    public enum enState
    {
      Idle,
      ProcessingData,
      Browsing,
      ReanlayzingData,
      Disabled
    }
    public Identifier ID { get; private set; }
    public enState State { get; private set; }

    public abstract bool On { get; set; }

    private enProcessingMode processingMode;
    public enProcessingMode ProcessingMode
    {
      get { return processingMode; }
      // OnModeChanged runs on every assignment, even when the new value equals the old one.
      set { processingMode = value; OnModeChanged(processingMode); }
    }

    private bool rawDataAvailable;
    public bool RawDataAvailable
    {
      get { return rawDataAvailable; }
      // OnRawDataAvailable likewise runs on each assignment, whether or not the value changed.
      set { rawDataAvailable = value; OnRawDataAvailable(rawDataAvailable); }
    }

    public CMosToolBase(Identifier id)
    {
      ID = id;
    }

    public async Task ProcessAsync(CancellationToken cancellationToken, IProgress<int> progressHandler)
    {
      // A token that is already cancelled skips the work. Passing the token to Task.Run also means
      // a cancellation before the task starts ends it without calling Process, and the await then
      // throws an OperationCanceledException.
      if (!cancellationToken.IsCancellationRequested)
        await Task.Run(() => { Process(cancellationToken, progressHandler); }, cancellationToken);
    }
    protected abstract void Process(CancellationToken cancellationToken, IProgress<int> progressHandler);

    /// <summary>
    /// Does nothing while On is false. Otherwise it sets Idle or Disabled and calls OnSetState, but
    /// unlike SetState it raises no EvtState event.
    /// </summary>
    public void EnableUI(bool enable)
    {
      if (On)
      {
        if (enable) State = enState.Idle;
        else State = enState.Disabled;
        OnSetState();
      }
    }
    protected void SetState(enState state)
    {
      // State and the subclass hook are updated before subscribers are told, so handlers that read
      // State see the new value.
      State = state;
      OnSetState();
      EvtState?.Invoke(new StateEventArgs(ID, state));
    }
    protected void NotifyProgress(int progress)
    {
      EvtProgress?.Invoke(new ProgressEventArgs(ID, progress));
    }
    protected void NotifyPredecessorDataRequired(CancellationTokenSource cancellationTokenSource)
    {
      EvtPredecessorDataRequired?.Invoke(new PredecessorDataRequiredEventArgs(ID, cancellationTokenSource));
    }
    protected void NotifyExport(SettingsToolBase.enExportFormat format)
    {
      EvtExport?.Invoke(new ExportEventArgs(format));
    }
    protected abstract void OnSetState();
    protected abstract void OnModeChanged(enProcessingMode newMode);
    protected abstract void OnRawDataAvailable(bool available);
    public abstract void HandleOpenFile();
  }
}
