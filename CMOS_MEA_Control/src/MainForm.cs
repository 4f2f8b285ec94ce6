/*
 * Main window of the control program. It creates one Control object and subscribes to its state,
 * log, watchdog, calibration-task and trace-plot events. It then arranges the device, recorder,
 * tool and monitoring views in two docking hosts inside the split container. Events from Control
 * may arrive on any thread, so handlers re-enter themselves on the UI thread through the private
 * delegate types before they switch menu items, toolbar buttons or load gauges. Load builds the
 * docking layout, then calls control.Initialize, then starts an update check in the background.
 * Closing is refused while the chip is powered; otherwise the form detaches its handlers and calls
 * PrepareExit.
 */
using System;
using System.Net;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

using System.Threading.Tasks;

using Branelor.CMOS;
using Branelor.CMOS.Base;
using Branelor.CMOS.Activity;
using Branelor.CMOS.Device;
using Branelor.WebUpdate;
using Branelor.WebUpdate.Dialog;
using Branelor.Tools;

namespace CMOS_MEA_Control
{
  public partial class MainForm : Form
  {
    //
    // Members
    //
    Control control;
    /// <summary>
    /// Together with control above, these are the form's long-lived members: viewLog and viewLoad
    /// are created in the constructor but placed by InitializeDocking, dockControl fills the left
    /// split panel and dockData the right one. Control here is the program's own class, not the
    /// Windows Forms base type, which is why the About handler spells out the Windows Forms type in
    /// full.
    /// </summary>
    ViewLog viewLog;
    ViewLoad viewLoad;
    DockControl dockControl;
    DockData dockData;

    //delegates
    private delegate void DelegateOnControl_EvtState(Control.StateEventArgs obj);
    /// <summary>
    /// Each delegate type matches the signature of one handler, so that handler can pass itself to
    /// Invoke or BeginInvoke with the same arguments and run again on the UI thread.
    /// </summary>
    private delegate void DelegateOnDeviceEvtTaskState(Device.TaskStateEventArgs obj);
    private delegate void DelegateOnControl_EvtSystemState(Control.SystemStateEventArgs obj);
    private delegate void DelegateControl_EvtToolQueueWatchdog(QueueWatchdogEventArgs obj);
    private delegate void DelegateOnControlRecorderEvtBufferWatchdog(StreamBuffer.WatchdogEventArgs obj);
    private delegate void DelegateOnActivityToolEvtTracePlotAdded(Object sender, ActivityTool.PlotEventArgs e);
    private delegate void DelegateOnActivityToolEvtTracePlotRemove(Object sender, ActivityTool.PlotEventArgs e);
    private delegate void DelegateOnControlEvtTemplateIOState(TemplateIO.StateEventArgs obj);
    private delegate void DelegateShowUpdateAvailable(String newVersion);
    #region Form
    /// <summary>
    /// Starting state: template files, saving defaults and the three calibration buttons stay
    /// disabled until a ChipOn state event, while device selection and application settings start
    /// enabled.
    /// </summary>
    public MainForm()
    {
      InitializeComponent();

      //initialize menu items
      //-----------------------
      menuFileOpenTemplate.Enabled = false;
      menuFileSaveTemplate.Enabled = false;
      menuSettingsDefaultFolders.Enabled = true;

      menuSettingsSaveAsDefaults.Enabled = false;
      menuSetupDevice.Enabled = true;

      //------------------
      //initialize buttons
      //------------------
      toolStripButtonSetupAutomaticSystemCalibration.Enabled = false;
      toolStripButtonSetupSensorOffsetMimimazation.Enabled = false;
      toolStripButtonSetupSensorCalibration.Enabled = false;
      //------------------

      // Set main window to maximized window state
      WindowState = FormWindowState.Maximized;

      //initialize members
      //--------------------
      control = new Control();
      // Subscriptions are made here, before Load calls control.Initialize, so state and log events
      // raised during initialization already reach the form.
      control.EvtState += OnControl_EvtState;
      control.EvtTemplateIOState += OnControlEvtTemplateIOState;
      control.EvtLogMessage += OnControl_EvtLogMessage;
      control.EvtSystemState += OnControl_EvtSystemState;
      control.Recorder.EvtBufferWatchdog += OnControlRecorderEvtBufferWatchdog;
      control.EvtToolQueueWatchdog += OnControl_EvtToolQueueWatchdog;
      control.ActivityTool.EvtTracePlotAdded += OnActivityToolEvtTracePlotAdded;
      control.ActivityTool.EvtTracePlotRemove += OnActivityToolEvtTracePlotRemove;
      control.Device.EvtTaskState += OnDeviceEvtTaskState;

      viewLog = new ViewLog();
      viewLoad = new ViewLoad();
      // The recorder gauge maximum of 5000 matches the scaling in
      // OnControlRecorderEvtBufferWatchdog, which divides the queue difference by 1000; a
      // difference of 5,000,000 fills the gauge.
      viewLoad.SetModulLoadMax(ViewLoad.enModul.Recorder, 5000);

      dockControl = new DockControl();
      // Both docking hosts fill their split panels, so the fractions of Height and Width used in
      // InitializeDocking are fractions of the panel sizes when Load runs.
      dockControl.Dock = DockStyle.Fill;
      splitControlData.Panel1.Controls.Add(dockControl);

      dockData = new DockData();
      dockData.Dock = DockStyle.Fill;
      splitControlData.Panel2.Controls.Add(dockData);
      //------------------
    }
			
    /// <summary>
    /// A docking failure is shown but does not stop startup: control.Initialize runs either way.
    /// The update check is started with Task.Run and not awaited, so the form finishes loading
    /// while the check runs on a pool thread, and CheckForUpdate catches its own exceptions.
    /// </summary>
    void OnMainFormLoad(object sender, EventArgs e)
    {
      //initialize docking
      //--------------------
      try
      {
        InitializeDocking();
      }
      catch (Exception ex)
      {
        MessageBox.Show("Initialize Docking failed: " + ex.Message);
      }
      control.Initialize();

      Task.Run(() => { return CheckForUpdate(); } );
    }

    /// <summary>
    /// This also runs for the Close calls made after an update download, so a powered chip cancels
    /// those closes too.
    /// </summary>
    void OnMainFormClosing(object sender, FormClosingEventArgs e)
    {
      if (control.Device.IsChipPowerOn)
      {
        MessageBox.Show("CMOS chip is still powered. Please power down the chip.", "", MessageBoxButtons.OK);
        e.Cancel = true;
        return;
      }

      // Handlers are detached before PrepareExit so that events raised while Control shuts down no
      // longer reach this form.
      control.EvtState -= OnControl_EvtState;
      control.EvtTemplateIOState -= OnControlEvtTemplateIOState;
      control.EvtLogMessage -= OnControl_EvtLogMessage;
      control.EvtSystemState -= OnControl_EvtSystemState;
      control.EvtToolQueueWatchdog -= OnControl_EvtToolQueueWatchdog;
      control.ActivityTool.EvtTracePlotAdded -= OnActivityToolEvtTracePlotAdded;
      control.ActivityTool.EvtTracePlotRemove -= OnActivityToolEvtTracePlotRemove;
      control.Device.EvtTaskState -= OnDeviceEvtTaskState;
      control.PrepareExit();
    }

    /// <summary>
    /// The split container is hidden while views are registered and arranged and shown again at the
    /// end, so the intermediate layouts are not drawn. Every view gets docking enabled, a tab label
    /// and no close button, so users can move panes but cannot close them.
    /// </summary>
    void InitializeDocking()
    {
      splitControlData.Visible = false;

      //control dock
      //---------------
      dockControl.DockingManager.SetEnableDocking(control.Device.UserInterface, true);
      dockControl.DockingManager.SetDockLabel(control.Device.UserInterface, "Data Source");
      dockControl.DockingManager.SetCloseButtonVisibility(control.Device.UserInterface, false);

      dockControl.DockingManager.SetEnableDocking(control.Recorder.UserInterface, true);
      dockControl.DockingManager.SetDockLabel(control.Recorder.UserInterface, "Recorder");
      dockControl.DockingManager.SetCloseButtonVisibility(control.Recorder.UserInterface, false);

      dockControl.DockingManager.SetEnableDocking(control.ServerTool.UserInterface, true);
      dockControl.DockingManager.SetDockLabel(control.ServerTool.UserInterface, "Spike Server");
      dockControl.DockingManager.SetCloseButtonVisibility(control.ServerTool.UserInterface, false);
      
      dockControl.DockingManager.SetEnableDocking(viewLog, true);
      dockControl.DockingManager.SetDockLabel(viewLog, "Log");
      dockControl.DockingManager.SetCloseButtonVisibility(viewLog, false);

      dockControl.DockingManager.SetEnableDocking(viewLoad, true);
      dockControl.DockingManager.SetDockLabel(viewLoad, "Load");
      dockControl.DockingManager.SetCloseButtonVisibility(viewLoad, false);

      dockControl.DockingManager.SetEnableDocking(control.SensorCurrentView.View, true);
      dockControl.DockingManager.SetDockLabel(control.SensorCurrentView.View, "Sensor Current");
      dockControl.DockingManager.SetCloseButtonVisibility(control.SensorCurrentView.View, false);

      dockControl.DockingManager.SetEnableDocking(control.BathCurrentView.View, true);
      dockControl.DockingManager.SetDockLabel(control.BathCurrentView.View, "Bath Current");
      dockControl.DockingManager.SetCloseButtonVisibility(control.BathCurrentView.View, false);
      // Bath current and temperature are docked into the tab group like the others but start
      // hidden.
      dockControl.DockingManager.SetDockVisibility(control.BathCurrentView.View, false);

      dockControl.DockingManager.SetEnableDocking(control.TemperatureView.View, true);
      dockControl.DockingManager.SetDockLabel(control.TemperatureView.View, "Temperature");
      dockControl.DockingManager.SetCloseButtonVisibility(control.TemperatureView.View, false);
      dockControl.DockingManager.SetDockVisibility(control.TemperatureView.View, false);

      // Arrange main windows: Control
      //-------------------------
      // Arrange the log view in the top part.
      dockControl.DockingManager.DockControl(viewLog, dockControl, Syncfusion.Windows.Forms.Tools.DockingStyle.Top, (int)(dockControl.Height * 0.3));
      // Arrange the temperature view into a tabulator in the lower area.
      dockControl.DockingManager.DockControl(control.TemperatureView.View, viewLog, Syncfusion.Windows.Forms.Tools.DockingStyle.Tabbed, 0);
      // These views are tabbed onto viewLog, which was docked just before at 30% of the host
      // height. For a 600-pixel host that gives a 180-pixel strip. The load view is then brought
      // to the front of that tab group.
      dockControl.DockingManager.DockControl(control.BathCurrentView.View, viewLog, Syncfusion.Windows.Forms.Tools.DockingStyle.Tabbed, 0);
      dockControl.DockingManager.DockControl(control.SensorCurrentView.View, viewLog, Syncfusion.Windows.Forms.Tools.DockingStyle.Tabbed, 0);
      dockControl.DockingManager.DockControl(viewLoad, viewLog, Syncfusion.Windows.Forms.Tools.DockingStyle.Tabbed, 0);
      dockControl.DockingManager.ActivateControl(viewLoad); //activate the viewLoad control in the tabulator

      // Arrange the recorder and spike server in the top part.
      dockControl.DockingManager.DockControl(control.Recorder.UserInterface, dockControl, Syncfusion.Windows.Forms.Tools.DockingStyle.Top, (int)(dockControl.Height * 0.6));
      // Arrange the spike server into a tabulator beside the recorder
      dockControl.DockingManager.DockControl(control.ServerTool.UserInterface, control.Recorder.UserInterface, Syncfusion.Windows.Forms.Tools.DockingStyle.Tabbed, 0);
      // Fixing the tab positions puts Recorder first and Spike Server second, independent of the
      // order in which they were docked.
      dockControl.DockingManager.SetTabPosition(control.Recorder.UserInterface, 0);
      dockControl.DockingManager.SetTabPosition(control.ServerTool.UserInterface, 1);
      dockControl.DockingManager.ActivateControl(control.Recorder.UserInterface); //activate the recorder control in the tabulator

      //Arrange the data source in the top part
      dockControl.DockingManager.DockControl(control.Device.UserInterface, dockControl, Syncfusion.Windows.Forms.Tools.DockingStyle.Top, (int)(dockControl.Height * 0.3));
      

      // Arrange data screen dock
      //-------------------------
      dockData.DockingManager.DockControlActivated += OnDockDataDockingManagerDockControlActivated;

      // The data host uses the same pattern: register each view with a label and no close button,
      // then dock groups of them as tabs around a first docked view.
      dockData.DockingManager.SetEnableDocking(control.SensorArrayTool.View, true);
      dockData.DockingManager.SetDockLabel(control.SensorArrayTool.View, "Sensor Array Tool");
      dockData.DockingManager.SetCloseButtonVisibility(control.SensorArrayTool.View, false);

      dockData.DockingManager.SetEnableDocking(control.DigitalInPortEventTool.View, true);
      dockData.DockingManager.SetDockLabel(control.DigitalInPortEventTool.View, "Digital Port Events");
      dockData.DockingManager.SetCloseButtonVisibility(control.DigitalInPortEventTool.View, false);

      dockData.DockingManager.SetEnableDocking(control.StimulationTool.SelectionView, true);
      dockData.DockingManager.SetDockLabel(control.StimulationTool.SelectionView, "Stimulation");
      dockData.DockingManager.SetCloseButtonVisibility(control.StimulationTool.SelectionView, false);

      dockData.DockingManager.SetEnableDocking(control.AnalogChannelView.View, true);
      dockData.DockingManager.SetDockLabel(control.AnalogChannelView.View, "Analog Channels");
      dockData.DockingManager.SetCloseButtonVisibility(control.AnalogChannelView.View, false);

      dockData.DockingManager.SetEnableDocking(control.ActivityTool.SensorArrayView, true);
      dockData.DockingManager.SetDockLabel(control.ActivityTool.SensorArrayView, "Activity");
      dockData.DockingManager.SetCloseButtonVisibility(control.ActivityTool.SensorArrayView, false);

      dockData.DockingManager.SetEnableDocking(control.SpikeTool.ArrayView, true);
      dockData.DockingManager.SetDockLabel(control.SpikeTool.ArrayView, "Spike Tool");
      dockData.DockingManager.SetCloseButtonVisibility(control.SpikeTool.ArrayView, false);

      dockData.DockingManager.SetEnableDocking(control.SpikeTool.TraceView, true);
      dockData.DockingManager.SetDockLabel(control.SpikeTool.TraceView, "Spike Tool Traces");
      dockData.DockingManager.SetCloseButtonVisibility(control.SpikeTool.TraceView, false);

      dockData.DockingManager.SetEnableDocking(control.SpikeTool.EventUIView, true);
      dockData.DockingManager.SetDockLabel(control.SpikeTool.EventUIView, "Spike Tool Event");
      dockData.DockingManager.SetCloseButtonVisibility(control.SpikeTool.EventUIView, false);

      // Arrange main windows: Data Viewer
      //---------------------------------
      // Arrange the spike tool array in the top area
      dockData.DockingManager.DockControl(control.SpikeTool.ArrayView, dockData, Syncfusion.Windows.Forms.Tools.DockingStyle.Top, (int)(dockData.Height * 0.6));
      // Activity and sensor array views join the tab group hosted by the spike array view, which
      // takes 60% of dockData's height, for example 300 of 500 pixels. Activating the sensor array
      // view brings it to the front at start.
      dockData.DockingManager.DockControl(control.ActivityTool.SensorArrayView, control.SpikeTool.ArrayView, Syncfusion.Windows.Forms.Tools.DockingStyle.Tabbed, 0);
      dockData.DockingManager.DockControl(control.SensorArrayTool.View, control.SpikeTool.ArrayView, Syncfusion.Windows.Forms.Tools.DockingStyle.Tabbed, 0);
      dockData.DockingManager.ActivateControl(control.SensorArrayTool.View);

      // Arrange the spike tool event view in the lower area
      dockData.DockingManager.DockControl(control.DigitalInPortEventTool.View, dockData, Syncfusion.Windows.Forms.Tools.DockingStyle.Bottom, (int)(dockData.Height * 0.4));
      // The bottom group, 40% of dockData's height, is hosted by the digital port event view and
      // holds three more tabs. The spike trace view then takes the right half of the host's width.
      dockData.DockingManager.DockControl(control.SpikeTool.EventUIView, control.DigitalInPortEventTool.View, Syncfusion.Windows.Forms.Tools.DockingStyle.Tabbed, 0);
      dockData.DockingManager.DockControl(control.AnalogChannelView.View, control.DigitalInPortEventTool.View, Syncfusion.Windows.Forms.Tools.DockingStyle.Tabbed, 0);
      dockData.DockingManager.DockControl(control.StimulationTool.SelectionView, control.DigitalInPortEventTool.View, Syncfusion.Windows.Forms.Tools.DockingStyle.Tabbed, 0);

      // Arrange the spike tool trace in the right area
      dockData.DockingManager.DockControl(control.SpikeTool.TraceView, dockData, Syncfusion.Windows.Forms.Tools.DockingStyle.Right, (int)(dockData.Width * 0.5));

      // The split container is shown again only after every view has been placed.
      splitControlData.Visible = true;
    }

    void OnDockDataDockingManagerDockControlActivated(object sender,
            Syncfusion.Windows.Forms.Tools.DockActivationChangedEventArgs arg)
    {
    }

    /// <summary>
    /// Adds the trace view of one ROI as a tab beside the spike trace view, labelled from the id;
    /// id 3 gives "ROI 3". Host form and panel updates are locked around the change and unlocked in
    /// finally, so a failing docking call still leaves the manager unlocked. Failures are only
    /// reported in a message box.
    /// </summary>
    void DockRoiTraceViews(int id, TraceView view)
    {
      try
      {
        dockData.DockingManager.LockHostFormUpdate();
        dockData.DockingManager.LockDockPanelsUpdate();

        dockData.DockingManager.SetEnableDocking(view, true);
        dockData.DockingManager.SetDockLabel(view, "ROI " + id);
        dockData.DockingManager.SetCloseButtonVisibility(view, false);
        dockData.DockingManager.DockControl(view, control.SpikeTool.TraceView, Syncfusion.Windows.Forms.Tools.DockingStyle.Tabbed, 0);
        dockData.DockingManager.ActivateControl(control.ActivityTool.RoiTraceViews[id]);
      }
      catch (Exception e)
      {
        MessageBox.Show("Docking failed: " + e.Message);
      }
      finally
      {
        // Unlocking runs in the reverse order of the locking at the top of the try block.
        dockData.DockingManager.UnlockDockPanelsUpdate();
        dockData.DockingManager.UnlockHostFormUpdate();
      }
    }
    #endregion

    #region Control events
    /// <summary>
    /// A template read is bracketed by ReadStart and then either ReadFinished or ReadError. Docking
    /// updates of dockData stay locked for the whole read and are released once at its end, so
    /// every ReadStart needs one of the two closing states or the data area stays locked. The two
    /// write-progress states change nothing; a write error is shown with the file name.
    /// </summary>
    void OnControlEvtTemplateIOState(TemplateIO.StateEventArgs obj)
    {
      // Invoke blocks the raising thread until this handler has run again on the UI thread, where
      // InvokeRequired is false.
      if (this.InvokeRequired)
      {
        this.Invoke(new DelegateOnControlEvtTemplateIOState(OnControlEvtTemplateIOState), obj);
        return;
      }

      if (obj.State == TemplateIO.enState.ReadStart)
      {
        dockData.DockingManager.LockHostFormUpdate();
        dockData.DockingManager.LockDockPanelsUpdate();
      }
      else if (obj.State == TemplateIO.enState.ReadFinished)
      {
        dockData.DockingManager.UnlockDockPanelsUpdate();
        dockData.DockingManager.UnlockHostFormUpdate();
      }
      else if (obj.State == TemplateIO.enState.ReadError)
      {
        MessageBox.Show("Error reading " + obj.FileName + ".\n\nMessage: " + obj.Message);

        dockData.DockingManager.UnlockDockPanelsUpdate();
        dockData.DockingManager.UnlockHostFormUpdate();
      }
      else if (obj.State == TemplateIO.enState.WriteStart)
      {
      }
      else if (obj.State == TemplateIO.enState.WriteFinished)
      {
      }
      else if (obj.State == TemplateIO.enState.WriteError)
      {
        MessageBox.Show("Error writing " + obj.FileName + ".\n\nMessage: " + obj.Message + ".\n\nPlease check your settings and save the template again.");
      }
    }

    /// <summary>
    /// Turns application state changes into enabled states. ChipOn enables template files, saving
    /// defaults and the calibration buttons and locks device selection and the update check, while
    /// ChipOff reverses each of these. Acquisition start and stop toggle the same items except
    /// device selection and the update check. Recorder on and off separately lock and unlock
    /// filter, CMOS system, application settings and the spike tool toggle.
    /// </summary>
    void OnControl_EvtState(Control.StateEventArgs obj)
    {
      if (this.InvokeRequired)
      {
        this.Invoke(new DelegateOnControl_EvtState(OnControl_EvtState), obj);
        return;
      }

      if (obj.State == Control.enAppStateChange.ChipOn)
      {
        menuFileOpenTemplate.Enabled = true;
        menuFileSaveTemplate.Enabled = true;
        menuSetupDevice.Enabled = false;
        menuSettingsSaveAsDefaults.Enabled = true;
        menuHelpCheckForUpdate.Enabled = false;
        toolStripButtonSetupAutomaticSystemCalibration.Enabled = true;
        toolStripButtonSetupSensorOffsetMimimazation.Enabled = true;
        toolStripButtonSetupSensorCalibration.Enabled = true;
      }
      else if (obj.State == Control.enAppStateChange.ChipOff)
      {
        menuFileOpenTemplate.Enabled = false;
        menuFileSaveTemplate.Enabled = false; 
        menuSetupDevice.Enabled = true;
        menuSettingsSaveAsDefaults.Enabled = false;
        menuHelpCheckForUpdate.Enabled = true;
        toolStripButtonSetupAutomaticSystemCalibration.Enabled = false;
        toolStripButtonSetupSensorOffsetMimimazation.Enabled = false;
        toolStripButtonSetupSensorCalibration.Enabled = false;
      }
      else if (obj.State == Control.enAppStateChange.AcquisitionStart)
      {
        menuFileOpenTemplate.Enabled = false;
        menuFileSaveTemplate.Enabled = false;
        menuSettingsSaveAsDefaults.Enabled = false;
        toolStripButtonSetupAutomaticSystemCalibration.Enabled = false;
        toolStripButtonSetupSensorOffsetMimimazation.Enabled = false;
        toolStripButtonSetupSensorCalibration.Enabled = false;
      }
      else if (obj.State == Control.enAppStateChange.AcquisitionStop)
      {
        menuFileOpenTemplate.Enabled = true;
        menuFileSaveTemplate.Enabled = true;
        menuSettingsSaveAsDefaults.Enabled = true;
        toolStripButtonSetupAutomaticSystemCalibration.Enabled = true;
        toolStripButtonSetupSensorOffsetMimimazation.Enabled = true;
        toolStripButtonSetupSensorCalibration.Enabled = true;

        // When acquisition stops, the queue gauges are reset to zero so they do not keep showing
        // the last reported sizes.
        viewLoad.SetModulLoad(ViewLoad.enModul.DataSource, 0);
        viewLoad.SetModulLoad(ViewLoad.enModul.ActivityTool, 0);
        viewLoad.SetModulLoad(ViewLoad.enModul.SpikeServerTool, 0);
        viewLoad.SetModulLoad(ViewLoad.enModul.SpikeTool, 0);
        viewLoad.SetModulLoad(ViewLoad.enModul.Recorder, 0);
      }
      else if (obj.State == Control.enAppStateChange.RecorderOn)
      {
        menuSetupDeviceFilter.Enabled = false;
        menuSetupCMOSChip.Enabled = false; // changing CMOS system mode during recording seems not to work
        menuSettingsDefaultFolders.Enabled = false;
        menuSettingsToolsSpike.Enabled = false;
      }
      else if (obj.State == Control.enAppStateChange.RecorderOff)
      {
        menuSetupDeviceFilter.Enabled = true;
        menuSetupCMOSChip.Enabled = true;
        menuSettingsDefaultFolders.Enabled = true;
        menuSettingsToolsSpike.Enabled = true;
      }
    }

    /// <summary>
    /// Each calibration or offset task disables all three calibration buttons when it starts and
    /// re-enables them when it finishes, so none of them can be started from the toolbar while one
    /// is running.
    /// </summary>
    void OnDeviceEvtTaskState(Device.TaskStateEventArgs obj)
    {
      if (this.InvokeRequired)
      {
        this.Invoke(new DelegateOnDeviceEvtTaskState(OnDeviceEvtTaskState), obj);
        return;
      }

      if (obj.State == Device.enTaskState.StartAutomaticSystemCalibration)
      {
        toolStripButtonSetupAutomaticSystemCalibration.Enabled = false;
        toolStripButtonSetupSensorOffsetMimimazation.Enabled = false;
        toolStripButtonSetupSensorCalibration.Enabled = false;
      }
      else if (obj.State == Device.enTaskState.FinishedAutomaticSystemCalibration)
      {
        toolStripButtonSetupAutomaticSystemCalibration.Enabled = true;
        toolStripButtonSetupSensorOffsetMimimazation.Enabled = true;
        toolStripButtonSetupSensorCalibration.Enabled = true;
      }
      else if (obj.State == Device.enTaskState.StartSensorOffsetAdjustment)
      {
        toolStripButtonSetupAutomaticSystemCalibration.Enabled = false;
        toolStripButtonSetupSensorOffsetMimimazation.Enabled = false;
        toolStripButtonSetupSensorCalibration.Enabled = false;
      }
      else if (obj.State == Device.enTaskState.FinishedSensorOffsetAdjustment)
      {
        toolStripButtonSetupAutomaticSystemCalibration.Enabled = true;
        toolStripButtonSetupSensorOffsetMimimazation.Enabled = true;
        toolStripButtonSetupSensorCalibration.Enabled = true;
      }
      else if (obj.State == Device.enTaskState.StartCalibrateSensors)
      {
        toolStripButtonSetupAutomaticSystemCalibration.Enabled = false;
        toolStripButtonSetupSensorOffsetMimimazation.Enabled = false;
        toolStripButtonSetupSensorCalibration.Enabled = false;
      }
      else if (obj.State == Device.enTaskState.FinishedCalibrateSensors)
      {
        toolStripButtonSetupAutomaticSystemCalibration.Enabled = true;
        toolStripButtonSetupSensorOffsetMimimazation.Enabled = true;
        toolStripButtonSetupSensorCalibration.Enabled = true;
      }
    }
    /// <summary>
    /// Messages go straight to the log view without a thread check; a log view that is already
    /// disposed is skipped, so messages arriving during shutdown are dropped.
    /// </summary>
    void OnControl_EvtLogMessage(Control.LogMessageEventArgs obj)
    {
      if (viewLog.IsDisposed == false)
        viewLog.Add(obj.Message);
    }

    /// <summary>
    /// System state can still arrive after the form is disposed. Invoke then throws
    /// ObjectDisposedException, which is caught so the event is simply dropped.
    /// </summary>
    void OnControl_EvtSystemState(Control.SystemStateEventArgs obj)
    {
      if (this.InvokeRequired)
      {
        try
        {
          this.Invoke(new DelegateOnControl_EvtSystemState(OnControl_EvtSystemState), obj);
        }
        catch (System.ObjectDisposedException)
        {
          // Discard event if the form is disposed.
        }
        return;
      }

      if (viewLoad.IsDisposed == false)
      {
        // Each event resets the disk gauge maximum to the total space and its value to the free
        // space, both truncated to int; a total of 500 and 120 free shows as 120 of 500.
        viewLoad.SetModulLoad(ViewLoad.enModul.CPU, (int)obj.CPU);
        viewLoad.SetModulLoadMax(ViewLoad.enModul.DiskSpace, (int)obj.TotalDiskSpace);
        viewLoad.SetModulLoad(ViewLoad.enModul.DiskSpace, (int)obj.FreeDiskSpace);
      }
    }

    void OnControlRecorderEvtBufferWatchdog(StreamBuffer.WatchdogEventArgs obj)
    {
      if (this.InvokeRequired)
      {
        this.Invoke(new DelegateOnControlRecorderEvtBufferWatchdog(OnControlRecorderEvtBufferWatchdog), obj);
        return;
      }

      // The recorder load is DataQueueTo minus DataQueueFrom. The long difference is cast to int
      // before the division by 1000: To 3,200,000 and From 1,700,000 give 1,500,000, shown as 1500
      // of the 5000 maximum.
      long dataQueueToFromDiff = obj.DataQueueTo - obj.DataQueueFrom;
      viewLoad.SetModulLoad(ViewLoad.enModul.Recorder, (int)dataQueueToFromDiff / 1000);      
    }

    void OnControl_EvtToolQueueWatchdog(QueueWatchdogEventArgs obj)
    {
      if (this.InvokeRequired)
      {
        this.Invoke(new DelegateControl_EvtToolQueueWatchdog(OnControl_EvtToolQueueWatchdog), obj);
        return;
      }

      // Queue sizes are routed by the exact Name string of the reporting queue. A queue with any
      // other name is ignored.
      if ( obj.Name == "Data Source")
      {
        viewLoad.SetModulLoad(ViewLoad.enModul.DataSource, (int)obj.DataQueueSize);
      }
      else if ( obj.Name == "Activity Tool")
      {
        viewLoad.SetModulLoad(ViewLoad.enModul.ActivityTool, (int)obj.DataQueueSize);
      }
      else if ( obj.Name == "Server Tool")
      {
        viewLoad.SetModulLoad(ViewLoad.enModul.SpikeServerTool, (int)obj.DataQueueSize);
      }
      else if ( obj.Name == "Spike Tool")
      {
        viewLoad.SetModulLoad(ViewLoad.enModul.SpikeTool, (int)obj.DataQueueSize);
      }
    }

    /// <summary>
    /// A new ROI trace plot is docked on the UI thread as a tab beside the spike traces.
    /// </summary>
    void OnActivityToolEvtTracePlotAdded(Object sender, ActivityTool.PlotEventArgs e)
    {
      if (this.InvokeRequired)
      {
        this.Invoke(new DelegateOnActivityToolEvtTracePlotAdded(OnActivityToolEvtTracePlotAdded), sender, e);
        return;
      }

      DockRoiTraceViews(e.ID, e.TraceView);
    }

    void OnActivityToolEvtTracePlotRemove(Object sender, ActivityTool.PlotEventArgs e)
    {
      if (this.InvokeRequired)
      {
        this.Invoke(new DelegateOnActivityToolEvtTracePlotRemove(OnActivityToolEvtTracePlotRemove), sender, e);
        return;
      }

      // Removing a plot only turns off docking for its view; nothing else is done with the view in
      // this handler.
      dockData.DockingManager.SetEnableDocking(e.TraceView, false);
    } 
    #endregion Control Events

    #region Menu Events
    void OnMenuFileExitClick(object sender, EventArgs e)
    {
      Application.Exit();
    }

		/// <summary>
		/// The dialog opens in the stored template folder. The chosen file's folder is stored back
		/// before writing, so the next dialog starts there. DefaultExt makes a name typed without
		/// an extension receive the template extension, and Cancel writes nothing.
		/// </summary>
		void OnMenuFileSaveTemplateClick(object sender, EventArgs e)
		{
			SaveFileDialog dlg = new SaveFileDialog();
			dlg.InitialDirectory = control.SettingsApp.DefaultTemplateFolder;
			dlg.Filter = "Control Template (*." + FileExtensions.ContolTemplate + ")"
				         + "| *." + FileExtensions.ContolTemplate;
			dlg.DefaultExt = FileExtensions.ContolTemplate;
			
			if (dlg.ShowDialog() == DialogResult.OK)
			{
        control.SettingsApp.DefaultTemplateFolder = System.IO.Path.GetDirectoryName(dlg.FileName);
        control.TemplateIO.Write(dlg.FileName);
			}
		}
		
		void OnMenuFileOpenTemplateClick(object sender, EventArgs e)
		{
			OpenFileDialog dlg = new OpenFileDialog();
      dlg.InitialDirectory = control.SettingsApp.DefaultTemplateFolder;
      dlg.Filter = "Control Template (*." + FileExtensions.ContolTemplate + ")"
                       + "| *." + FileExtensions.ContolTemplate;
      dlg.DefaultExt = FileExtensions.ContolTemplate;
			
			if (dlg.ShowDialog() == DialogResult.OK)
			{
        // The folder is stored even when the read then fails. Exceptions from Read are shown here,
        // while errors reported through the ReadError state are shown by
        // OnControlEvtTemplateIOState.
        control.SettingsApp.DefaultTemplateFolder = System.IO.Path.GetDirectoryName(dlg.FileName);
        try
        {
          control.TemplateIO.Read(dlg.FileName);
        }
        catch (Exception ex)
        {
          MessageBox.Show("Exception while reading " + dlg.FileName + "\n\nMessage: " + ex.Message);
        }
      }
		}		

		void OnMenuSettingsToolsActivityClick(object sender, EventArgs e)
		{
			// The check mark is read back from the tool after the toggle, so the menu shows
			// whatever state the tool actually kept.
			control.ActivityTool.On = !control.ActivityTool.On;
			menuSettingsToolsActivity.Checked = control.ActivityTool.On;
		}
		
    void OnMenuSettingsToolsSpikeClick(object sender, EventArgs e)
    {
      control.SpikeTool.On = !control.SpikeTool.On;
      menuSettingsToolsSpike.Checked = control.SpikeTool.On;
    }

		void OnMenuSettingsToolsDropDownOpening(object sender, EventArgs e)
		{
			// Re-reading both tools each time the submenu opens makes the check marks follow the
			// tool objects rather than the last click.
			menuSettingsToolsActivity.Checked = control.ActivityTool.On;
			menuSettingsToolsSpike.Checked = control.SpikeTool.On;
		}
		
    void OnMenuSettingsDefaultFolders(object sender, EventArgs e)
    {
      control.SetDefaultFolders();
    }

    /// <summary>
    /// Stores the current settings as a template in DefaultTemplateFile. The item is enabled only
    /// while the chip is on and no acquisition is running.
    /// </summary>
    void OnMenuSettingsSaveAsDefaults(object sender, EventArgs e)
    {
      control.TemplateIO.Write(control.DefaultTemplateFile);
    }

    void OnMenuSettingsClearDefaults(object sender, EventArgs e)
    {
      // Reset only deletes the defaults file if it exists; settings already loaded in memory are
      // not changed.
      if (System.IO.File.Exists(control.DefaultTemplateFile))
        System.IO.File.Delete(control.DefaultTemplateFile);
    }

    void OnMenuSettingsLabbook(object sender, EventArgs e)
    {
      control.SetLabbookEntries();
    }

    void OnMenuSetupDeviceDropDownOpening(object sender, EventArgs e)
    {
      // Device mode, and in simulation mode the data source's source type, decide which one of the
      // three items is checked. In any other combination the check marks are left as they were.
      if (control.Device.Mode == Branelor.CMOS.DeviceSettings.enDeviceMode.BranelorDevice)
      {
        menuSetupDeviceBranelorDevice.Checked = true;
        menuSetupDeviceSimulator.Checked = false;
        menuSetupDeviceDataFile.Checked = false;
      }
      else if (control.Device.Mode == Branelor.CMOS.DeviceSettings.enDeviceMode.Simulation)
      {
        if (control.Device.DataSource.Settings.SourceType == Branelor.CMOS.DeviceSettings.enSourceType.Simulator)
        {
          menuSetupDeviceBranelorDevice.Checked = false;
          menuSetupDeviceSimulator.Checked = true;
          menuSetupDeviceDataFile.Checked = false;
        }
        else if (control.Device.DataSource.Settings.SourceType == Branelor.CMOS.DeviceSettings.enSourceType.DataFile)
        {
          menuSetupDeviceBranelorDevice.Checked = false;
          menuSetupDeviceSimulator.Checked = false;
          menuSetupDeviceDataFile.Checked = true;
        }
      }
    }

    /// <summary>
    /// The hardware item pairs its device mode with the SensorChip source. The simulator and
    /// data-file items share the Simulation mode and differ only in source type.
    /// </summary>
    void OnMenuSetupDeviceBranelorDeviceClick(object sender, EventArgs e)
    {
      menuSetupDeviceBranelorDevice.Checked = true;
      menuSetupDeviceSimulator.Checked = false;
      menuSetupDeviceDataFile.Checked = false;

      control.Device.Set(Branelor.CMOS.DeviceSettings.enDeviceMode.BranelorDevice, Branelor.CMOS.DeviceSettings.enSourceType.SensorChip);
    }

    void OnMenuSetupDeviceSimulatorClick(object sender, EventArgs e)
    {
      menuSetupDeviceBranelorDevice.Checked = false;
      menuSetupDeviceSimulator.Checked = true;
      menuSetupDeviceDataFile.Checked = false;

      control.Device.Set(Branelor.CMOS.DeviceSettings.enDeviceMode.Simulation, Branelor.CMOS.DeviceSettings.enSourceType.Simulator);
    }

    void OnMenuSetupDeviceDataFileClick(object sender, EventArgs e)
    {
      menuSetupDeviceBranelorDevice.Checked = false;
      menuSetupDeviceSimulator.Checked = false;
      menuSetupDeviceDataFile.Checked = true;

      control.Device.Set(Branelor.CMOS.DeviceSettings.enDeviceMode.Simulation, Branelor.CMOS.DeviceSettings.enSourceType.DataFile);
    }

    void OnMenuSetupDeviceFilter(object sender, EventArgs e)
    {
      control.Device.Filter.OpenDlgSetDeviceFilter();
    }

    void OnMenuSetupCMosSystem(object sender, EventArgs e)
    {
      control.Device.OpenDlgSetupCMosSystem();
    }

    /// <summary>
    /// A manual check shows a modal update dialog. Wiring EvtDownloadFinished makes a completed
    /// download start the installer through OnDownloadUpdateFinished. Any exception from setting up
    /// or checking is shown in a message box.
    /// </summary>
    void OnMenuHelpCheckForUpdate(object sender, EventArgs e)
    {
      try
      {
        WebUpdateSettings s = new WebUpdateSettings(SoftwareName.enSoftwareName.CMOS_MEA_Control);
        s.DialogStyle = WebUpdateSettings.enDialogStyle.ModalDialog;
        WebUpdate wu = new WebUpdate(s, GetVersionString(), true);
        wu.EvtDownloadFinished += OnDownloadUpdateFinished;
        wu.ShowDialogAndCheck();
      }
      catch (Exception ex)
      {
        MessageBox.Show("Error checking for update!\r\n\r\n" + ex.Message, "Error checking for update", MessageBoxButtons.OK);
      }
    }

    String GetVersionString()
    {
      // keep version number strictly conform to the Semver/NuGet convention, without build-nr
      return control.AssemblyVersion;
    }

    void OnDownloadUpdateFinished(object sender, FileDownloadFinishedEventArgs e)
    {
      // Nothing happens unless the downloaded file exists. In that case the handler detaches from
      // the dialog and closes it, starts the file without a window, and closes this form. The
      // form's Close is posted with BeginInvoke when the event arrives off the UI thread.
      if (System.IO.File.Exists(e.FileName))
      {
        //Detach event from sender and close the dialog, before the downloaded file is started
        ((IUpdateCheckDialog)sender).EvtFileDownloadFinished -= OnDownloadUpdateFinished;
        ((IUpdateCheckDialog)sender).Close();

        //Start the downloaded file without blinking console window
        //---
        ProcessStartInfo processStartInfo = new ProcessStartInfo();
        processStartInfo.FileName = e.FileName;
        processStartInfo.WindowStyle = ProcessWindowStyle.Hidden;
        processStartInfo.CreateNoWindow = true;
        Process.Start(processStartInfo);
        //---

        //close the control;
        if (this.InvokeRequired)
          this.BeginInvoke(new MethodInvoker(Close));
        else
          Close();
      }
    }

    /// <summary>
    /// Background check started from Load on a pool thread. If no newer version is found, nothing
    /// is shown. A Force-level update shows a warning and then the dialog, and the application
    /// exits if that dialog returns false. A Standard-level update shows the dialog. Any newer
    /// version also leads to the balloon tip. Exceptions are written only to the console, so a
    /// failed check stays silent.
    /// </summary>
    async Task CheckForUpdate()
    {
      try
      {
        WebUpdateSettings settings = new WebUpdateSettings(SoftwareName.enSoftwareName.CMOS_MEA_Control);
        settings.DialogStyle = WebUpdateSettings.enDialogStyle.ModalDialog;

        String versionString = GetVersionString();

        WebUpdate update = new WebUpdate(settings, versionString, false);

        UpdateInfo info = await update.CheckForUpdate();

        if (info.HasNewerVersion())
        {
          VersionInfo.enUpdateLevel level = info.GetHighestUpdateLevel();

          if (level == VersionInfo.enUpdateLevel.Force)
          {
            // Popup a message if the update is forcing an update.
            MessageBox.Show("A critical update was found for CMos-MEA-Control! Please download and install the update.", "Critical Software Update", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            update.EvtDownloadFinished += OnDownloadUpdateFinished;
            // Here a false result from the dialog triggers the forced shutdown.
            if (update.ShowDialogWithCheckResult(info, true) == false)
            {
              // Critical level updates require the user to download and install the new version.
              ForceShutdown();
            }
          }
          else if (level == VersionInfo.enUpdateLevel.Standard)
          {
            update.EvtDownloadFinished += OnDownloadUpdateFinished;
            // Even when no force updating is needed we still want to popup the dialog if the version is found.
            update.ShowDialogWithCheckResult(info, true);
          }

          // Indicate the available update with a balloon tip popup.
          ShowUpdateAvailable(info.NewestVersion.Version.ToString());
        }
      }
      catch (Exception ex)
      {
        Console.WriteLine("Error checking for update! " + ex.Message);
      }
    }
    void ForceShutdown()
    {
      Application.Exit();
    }

    /// <summary>
    /// BeginInvoke does not wait, so CheckForUpdate's thread goes on without waiting for the
    /// balloon. The empty tooltip is shown first to clear others. The real one stays 10000 ms, ten
    /// seconds, at offset (190, 15) from the menu strip. The Help item keeps its handler but is
    /// relabelled with a download icon.
    /// </summary>
    void ShowUpdateAvailable(String newVersion)
    {
      if (this.InvokeRequired)
      {
        this.BeginInvoke(new DelegateShowUpdateAvailable(ShowUpdateAvailable), newVersion);
        return;
      }

      // This function will popup a ballonTip in the upper right corner if an update is found.
      // It simply tells the user that an update is available. The user can choose to download
      // it later by clicking the help menu item.
      ToolTip tooltip = new ToolTip();
      tooltip.ToolTipIcon = ToolTipIcon.Info;
      tooltip.IsBalloon = true;
      tooltip.ToolTipTitle = "Software Update Available";
      tooltip.Show(String.Empty, menuStripMain, 0); // Show a empty tooltip to get rid of any other tooltip that is shown.
      tooltip.Show("An update to version " + newVersion + " is available.", menuStripMain, new Point(190, 15), 10000);

      menuHelpCheckForUpdate.Text = "Download Update...";
      menuHelpCheckForUpdate.Image = CMOS_MEA_Control.Properties.Resources.DownArrow;
    }

    void OnMenuHelpAbout(object sender, EventArgs e)
    {
      DialogAbout dlg = new DialogAbout(control);
      // The dialog opens at the mouse cursor's screen position.
      dlg.Location = System.Windows.Forms.Control.MousePosition;
      dlg.ShowDialog();
    }

    void OnToolStripButtonSetupAutomaticSystemCalibrationClick(object sender, EventArgs e)
    {
      // The three toolbar buttons only forward to Device; the task state events that follow switch
      // the buttons off and on.
      control.Device.OpenDlgSystemCalibration();
    }

    void OnToolStripButtonSetupSensorOffsetMimimazationClick(object sender, EventArgs e)
    {
      control.Device.AdjustSensorOffset();
    }

    void OnToolStripButtonSetupSensorCalibrationClick(object sender, EventArgs e)
    {
      control.Device.CalibrateSensors();
    }

    /// <summary>
    /// The HEAD request runs on a pool thread and is awaited, so the UI stays responsive. If the
    /// remote manual exists it is opened in the default browser and the method returns. Otherwise,
    /// or if starting the browser throws, the error is shown and the local copy is tried next.
    /// </summary>
    async void OnMenuHelpOnlineHelp(object sender, EventArgs e)
    {
      string helpFileUrl = "http://www.vendex.example/files/documents/manuals/Vendex_CMOS-MEA5000-System_Manual.pdf";

      ResultTuple remoteFileExists = await Task.Run(() => { return CheckRemoteHelpExists(helpFileUrl); });
      String errorMessage = remoteFileExists.Message;

      if (remoteFileExists.IsOK())
      {
        try
        {
          // The weblink gets enclosed in quotes, because else the "#" will be cut off.
          Process.Start(GetDefaultBrowserPath(), "\"" + helpFileUrl + "\"");
          return;
        }
        catch (Exception ex)
        {
          errorMessage = ex.Message;
        }
      }

      // In case we could not open the online manual, we try the local one.
      // As a fallback the local manual will be shown when the online manual could not be opened.
      MessageBox.Show("Error opening online manual! " + Environment.NewLine + errorMessage, "Error showing help", MessageBoxButtons.OK);
      // The local manual is looked for in a Manual folder beside the executable. It is opened as a
      // file URL, and a missing file is reported with its full path.
      string manualLocalUrl = System.IO.Path.GetDirectoryName(Application.ExecutablePath) + @"\Manual\Vendex_CMOS-MEA5000-System_Manual.pdf";
      if (System.IO.File.Exists(manualLocalUrl))
      {
        try
        {
          // The weblink gets enclosed in quotes, because else the "#" will be cut off.
          Process.Start(GetDefaultBrowserPath(), "\"file:///" + manualLocalUrl + "\"");
        }
        catch (Exception)
        {
          MessageBox.Show("Error opening local manual!", "Error showing help", MessageBoxButtons.OK);
        }
      }
      else
      {
        MessageBox.Show("Help file at location " + manualLocalUrl + " not found!", "Error showing help", MessageBoxButtons.OK);
      }
    }

    /// <summary>
    /// A HEAD request asks only for headers, not the document. HttpWebRequest.GetResponse throws
    /// WebException for error status codes and for network failures alike, and both become a fail
    /// tuple carrying the message. The response is closed in finally on every path.
    /// </summary>
    ResultTuple CheckRemoteHelpExists(string url)
    {
      HttpWebResponse response = null;

      var request = (HttpWebRequest)WebRequest.Create(url);
      request.Method = "HEAD";

      try
      {
        response = (HttpWebResponse)request.GetResponse();
        return ResultTuple.CreateOkTuple();
      }
      catch (WebException e)
      {
        Console.WriteLine("Error getting online help: " + e.Message);
        return ResultTuple.CreateFailTuple(e.Message);
      }
      finally
      {
        if (response != null)
          response.Close();
      }
    }

    /// <summary>
    /// First a fallback is read from the HTTP open command under ClassesRoot: the text between its
    /// first pair of quotes. For "C:\B\b.exe" -- "%1", splitting on quotes gives the second element
    /// C:\B\b.exe. Then the user's ProgId under CurrentUser leads to that ProgId's open command. A
    /// missing key on this second path returns the fallback.
    /// </summary>
    static string GetDefaultBrowserPath()
    {
      string defaultBrowserFallback = "";

      // Determine the path to the default browser
      // First (fallback) we get the actual file used when opening a html
      // A shell command (open.command) will be serched in registry
      // Get the keyname under which the default application will be serched for
      string urlAssociation = @"HTTP\shell\open\command";
      using (Microsoft.Win32.RegistryKey defaultExeEntry = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(urlAssociation, false))
      {
        // The Value (null i.e. default) contains the shell open command
        // The value contains the full filename and parameters
        defaultBrowserFallback = (defaultExeEntry.GetValue(null, null) as string).Split('"')[1];
      }

      //Second we convert the file used (e.g. ChromeHTML) into the execuable path
      string userChoice = @"Software\Microsoft\Windows\Shell\Associations\UrlAssociations\http\UserChoice";
      using (Microsoft.Win32.RegistryKey userChoiceKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(userChoice))
      {
        if (userChoiceKey == null)
        {
          return defaultBrowserFallback;
        }

        // UserChoice adds "ProgId" to identify the file to use
        string progId = userChoiceKey.GetValue("Progid").ToString();

        // Constructed a path to the application to open a url in the ClassesRoot registry
        string appOpenCommand = progId + @"\shell\open\command";

        // The in fragment \shell\open\command provided the command to run.
        using (Microsoft.Win32.RegistryKey exeEntry = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(appOpenCommand))
        {
          if (exeEntry == null)
          {
            return defaultBrowserFallback;
          }

          try
          {
            // The command is lowercased and its quotes removed, then cut after the last ".exe".
            // For example, "c:\b\b.exe" --url "%1" becomes c:\b\b.exe --url %1 and then
            // c:\b\b.exe. An exception here returns the fallback.
            appOpenCommand = exeEntry.GetValue(null).ToString().ToLower().Replace("\"", "");

            if (!appOpenCommand.EndsWith(".exe"))
            {
              appOpenCommand = appOpenCommand.Substring(0, appOpenCommand.LastIndexOf(".exe", StringComparison.Ordinal) + 4);
            }

            return appOpenCommand;
          }
          catch
          {
            return defaultBrowserFallback;
          }
        }
      }
    }
    #endregion Menu events
  }
}
