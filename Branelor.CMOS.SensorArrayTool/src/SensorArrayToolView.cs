/*
 * Hosts a SensorArrayView under a toolbar and switches that toolbar between three tools
 * (calibration, sensor selection and sensor reset), showing one group of toolbar items per tool
 * and reconfiguring the array view to match. The Set and Enable methods can be called from any
 * thread: each one re-invokes itself on the UI thread through a synchronous Invoke before it
 * touches a control. User input flows the other way, because the handlers turn clicks into
 * enCommand values, or edits into integer values scaled from the displayed units, and raise them
 * through the Evt events for listeners to act on. Choosing a tool in the dropdown only raises a
 * switch command, and the checkmarks and toolbar groups change only when SetTool is called. The
 * last data source picked with a fetch button is kept in a field and reused whenever sensor
 * selection is set up again.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Branelor.CMOS.GuiTools;
using Branelor.CMOS.SensorArrayTool.Properties;

namespace Branelor.CMOS.SensorArrayTool
{
    public partial class SensorArrayToolView : UserControl
    {
        #region Fields

        /// <summary>
        /// Re-entrancy guard for the repeat-interval handler. While it is true, the nested
        /// ValueChanged caused by the handler's own write to Value returns at once, so only one
        /// interval event is raised per user edit.
        /// </summary>
        private bool correctingResetIntervalDecimals;
        /// <summary>
        /// Interval value that the handler saw last time. It starts at the decimal default of 0, so
        /// the first ValueChanged at 0.1 takes the branch that switches the control to one decimal
        /// place and a 0.1 step.
        /// </summary>
        private decimal previousResetIntercval;
        /// <summary>
        /// Source that sensor selection fetches from whenever SetTool enters selection mode. It is
        /// changed only by the two fetch buttons and also decides which selection button
        /// UpdateUI4HighSampleRates shows.
        /// </summary>
        private SensorArrayTool.enSensorDataSource lastSensorSelectionDataSource = SensorArrayTool.enSensorDataSource.ActivityTool;

        #endregion
        #region Constructors

        /// <summary>
        /// The array view is created in code rather than by the designer and added to the panel,
        /// which the designer docks to Fill below the toolbar.
        /// </summary>
        public SensorArrayToolView()
        {
            InitializeComponent();
            SensorArray = new SensorArrayView();
            SensorArray.ToolStripVisible = true;
            SensorArray.SettingsRois.DefaultRoiCursor.ShowCrossHairLines = false;
            // The per-ROI sensor cap is set to int.MaxValue here, while the column cap is changed
            // later through SetMaxColumnsPerRoi, which in turn decides whether column selection is
            // restricted.
            SensorArray.SettingsRois.DefaultRoiCursor.MaxSensorsPerRoi = int.MaxValue;
            panel.Controls.Add(SensorArray);
        }

        #endregion
        #region Properties
        
        public SensorArrayView SensorArray { get; private set; }

        /// <summary>
        /// The getter reads only the calibrate button, while the setter also toggles the separator
        /// placed before it.
        /// </summary>
        public bool ToolStripCalibrateSensorsVisible
        {
            get { return toolStripButtonCalibrateSensors.Visible; }
            set
            {
                toolStripButtonCalibrateSensors.Visible = value;
                toolStripSeparatorCalibration.Visible = value;
            }
        }

        /// <summary>
        /// The getter reads only the download button, while the setter toggles both fetch buttons,
        /// the download button and their separator together.
        /// </summary>
        public bool ToolStripSensorSelectionVisible
        {
            get { return toolStripButtonDownloadSelectedSensors.Visible; }
            set
            {
                toolStripButtonFetchFieldPotential.Visible = value;
                toolStripButtonFetchSpikeCount.Visible = value;
                toolStripButtonDownloadSelectedSensors.Visible = value;
                toolStripSeparatorSensorSelection.Visible = value;
            }
        }

        /// <summary>
        /// Toggles all eight sensor-reset items, including the duration and interval inputs with
        /// their unit labels, as one group. The getter reads only the start/stop button.
        /// </summary>
        public bool ToolStripSensorResetVisible
        {
            get { return toolStripButtonSensorReset.Visible; }
            set
            {
                toolStripButtonSensorReset.Visible = value;
                toolStripNumericUpDownSensorResetDuration.Visible = value;
                toolStripLabelResetDuration.Visible = value;
                toolStripCheckBoxRepeatSensorReset.Visible = value;
                toolStripNumericUpDownRepeatSensorResetInterval.Visible = value;
                toolStripLabelResetIntervalUnit.Visible = value;
                toolStripSeparatorSensorReset.Visible = value;
                toolStripCheckBoxResetFilterOff.Visible = value;
            }
        }

        #endregion
        #region Methods

        /// <summary>
        /// Invoke blocks until the UI thread has run the call, so when this returns the dropdown
        /// state is already applied. The same pattern is used in every Set and Enable method below.
        /// </summary>
        public void EnableToolSelection(bool enable)
        {
            if (InvokeRequired)
            {
                Invoke(new DelegateEnableToolSelection(EnableToolSelection), enable);
                return;
            }

            toolStripDropDownButtonTools.Enabled = enable;
        }

        /// <summary>
        /// Covers the calibrate and download buttons and the array view only. The fetch buttons and
        /// the sensor-reset items keep their state.
        /// </summary>
        public void EnableToolsUI(bool enable)
        {
            if (InvokeRequired)
            {
                Invoke(new DelegateEnable(EnableToolsUI), enable);
                return;
            }

            toolStripButtonCalibrateSensors.Enabled = enable;
            toolStripButtonDownloadSelectedSensors.Enabled = enable;
            SensorArray.Enable(enable);
        }

        /// <summary>
        /// Appends to the dropdown without clearing it, so a second call adds duplicate entries.
        /// Each string must be an exact enTool name, because the click handler parses the item text
        /// with Enum.Parse, which throws for any text that is not a name.
        /// </summary>
        public void SetSelectableTools(List<string> selectableTools)
        {
            if (InvokeRequired)
            {
                Invoke(new DelegateSetSelectableTools(SetSelectableTools), selectableTools);
                return;
            }

            for (int i = 0; i < selectableTools.Count; i++)
            {
                toolStripDropDownButtonTools.DropDownItems.Add(selectableTools[i]);
            }
        }

        /// <summary>
        /// Updates checkmarks, the dropdown icon and tooltip, the visible toolbar group and the
        /// array view settings for the given tool. For calibration and sensor selection it then
        /// raises a fetch command so listeners can supply map data.
        /// </summary>
        public void SetTool(SettingsSensorArrayTool.enTool tool)
        {
            if (InvokeRequired)
            {
                Invoke(new DelegateSetTool(SetTool), tool);
                return;
            }

            //update gui state
            foreach (ToolStripMenuItem child in toolStripDropDownButtonTools.DropDownItems)
            {
                // The foreach casts every dropdown entry to ToolStripMenuItem, so the dropdown
                // must hold only menu items (Add(string) creates them). A menu item's ToString
                // gives its text, which is compared with the enum name.
                child.Checked = false;

                if (child.ToString() == tool.ToString())
                {
                    child.Checked = true;
                }
            }

            if (tool == SettingsSensorArrayTool.enTool.Calibration)
            {
                toolStripDropDownButtonTools.ToolTipText = "Calibrate Sensors";
                toolStripDropDownButtonTools.Image = Resources.CMOS_MEA_Control_calibrate;
                ToolStripCalibrateSensorsVisible = true;
                ToolStripSensorSelectionVisible = false;
                ToolStripSensorResetVisible = false;
                SensorArray.Enable(false);
                SensorArray.SensorSelection = MeaField.enSensorSelection.Single;
                SensorArray.BitMapInterpolationMode = InterpolationMode.NearestNeighbor;
                SensorArray.ToolStripSelectSensorsSpikesVisible = false;
                SensorArray.ToolStripSelectSensorsFPVisible = false;
                // The map and every ROI are cleared before the fetch command is raised. Because
                // the event runs synchronously, any handler that redraws the array does so after
                // this clear.
                SensorArray.ClearMap();
                SensorArray.RemoveRois(true);

                EvtControl?.Invoke(new ControlEventArgs(enCommand.SensorSelectionFetchFromCalibration));
            }
            else if (tool == SettingsSensorArrayTool.enTool.SensorSelection)
            {
                toolStripDropDownButtonTools.ToolTipText = "Select Sensor Regions";
                toolStripDropDownButtonTools.Image = Resources.CMOS_MEA_Control_sensor_select_24;
                ToolStripSensorSelectionVisible = true;
                ToolStripCalibrateSensorsVisible = false;
                ToolStripSensorResetVisible = false;
                SensorArray.Enable(true);
                SensorArray.SensorSelection = MeaField.enSensorSelection.Multiple;
                // Whether column selection is restricted and which selection button appears is
                // decided by the same comparison that SetMaxColumnsPerRoi and
                // UpdateUI4HighSampleRates use, together with the last chosen data source.
                SensorArray.BitMapInterpolationMode = InterpolationMode.NearestNeighbor;

                //init GUI
                UpdateUI4HighSampleRates(
                    SensorArray.SettingsRois.DefaultRoiCursor.MaxColumnsPerRoi < SensorArray.ChipRegion.Width,
                    lastSensorSelectionDataSource);

                SensorArray.EnableRoiResize = true;
                SensorArray.ClearMap();

                // Fetches again from whichever source was used last, ActivityTool on first entry.
                // Unlike the calibration branch, ROIs are kept here, so an existing selection
                // survives a tool switch.
                if (lastSensorSelectionDataSource == SensorArrayTool.enSensorDataSource.ActivityTool)
                {
                    EvtControl?.Invoke(new ControlEventArgs(enCommand.SensorSelectionFetchFromActivityTool));
                }
                else if (lastSensorSelectionDataSource == SensorArrayTool.enSensorDataSource.SpikeTool)
                {
                    EvtControl?.Invoke(new ControlEventArgs(enCommand.SensorSelectionFetchFromSpikeTool));
                }
            }
            else if (tool == SettingsSensorArrayTool.enTool.SensorReset)
            {
                // The sensor-reset branch raises no command. Its inputs stay in whatever state
                // SetDataAcquisitionTick and SetSensorResetRunning last left them.
                toolStripDropDownButtonTools.ToolTipText = "Reset Sensor Operating Point";
                toolStripDropDownButtonTools.Image = Resources.CMOS_MEA_Control_operating_point;
                ToolStripCalibrateSensorsVisible = false;
                ToolStripSensorSelectionVisible = false;
                ToolStripSensorResetVisible = true;
                SensorArray.Enable(false);
                SensorArray.SensorSelection = MeaField.enSensorSelection.Single;
                SensorArray.ToolStripSelectSensorsSpikesVisible = false;
                SensorArray.ToolStripSelectSensorsFPVisible = false;
                SensorArray.ClearMap();
                SensorArray.RemoveRois(true);
            }
        }

        /// <summary>
        /// This public overload does not marshal to the UI thread, so callers must already be on
        /// it.
        /// </summary>
        public void UpdateUI4HighSampleRates()
        {
            UpdateUI4HighSampleRates(
                SensorArray.SettingsRois.DefaultRoiCursor.MaxColumnsPerRoi < SensorArray.ChipRegion.Width,
                lastSensorSelectionDataSource);
        }
        /// <summary>
        /// Restricted means the ROI column cap is narrower than the chip region. For example, a cap
        /// of 8 on a region 64 wide gives true, which forces single-site selection and hides both
        /// selection buttons. Otherwise multi-site selection is allowed and only the button that
        /// matches the given source is shown. Update then repaints any invalidated area at once.
        /// </summary>
        private void UpdateUI4HighSampleRates(bool restrictColumns, SensorArrayTool.enSensorDataSource sensorSelectionSource)
        {
            if (restrictColumns)
            {
                SensorArray.SiteSelection = MeaField.enSiteSelection.Single;
                SensorArray.ToolStripSelectSensorsSpikesVisible = false;
                SensorArray.ToolStripSelectSensorsFPVisible = false;
            }
            else
            {
                SensorArray.SiteSelection = MeaField.enSiteSelection.Multiple;
                if (sensorSelectionSource == SensorArrayTool.enSensorDataSource.SpikeTool)
                {
                    SensorArray.ToolStripSelectSensorsSpikesVisible = true;
                    SensorArray.ToolStripSelectSensorsFPVisible = false;
                }
                else if (sensorSelectionSource == SensorArrayTool.enSensorDataSource.ActivityTool)
                {
                    SensorArray.ToolStripSelectSensorsFPVisible = true;
                    SensorArray.ToolStripSelectSensorsSpikesVisible = false;
                }
            }
            Update();
        }

        /// <summary>
        /// Old ROIs are removed before the cap changes, and the initial ROI is added only
        /// afterwards, so no ROI sized for the previous cap stays on the array. The toolbar is then
        /// refreshed for the new cap.
        /// </summary>
        public void SetMaxColumnsPerRoi(int columns, Roi initalRoi)
        {
            if (InvokeRequired)
            {
                Invoke(new DelegateSetMaxColumnsPerRoi(SetMaxColumnsPerRoi), columns, initalRoi);
                return;
            }

            //update GUI state
            SensorArray.RemoveRois(true);
            SensorArray.SettingsRois.DefaultRoiCursor.MaxColumnsPerRoi = columns;
            List<Roi> rois = new List<Roi>() { initalRoi };
            SensorArray.SetRois(rois);

            //init GUI
            UpdateUI4HighSampleRates(
                SensorArray.SettingsRois.DefaultRoiCursor.MaxColumnsPerRoi < SensorArray.ChipRegion.Width,
                lastSensorSelectionDataSource);
        }

        /// <summary>
        /// Swaps the start/stop icon and locks the four parameter inputs while a reset runs. The
        /// start/stop button itself stays enabled so that the running reset can be stopped.
        /// </summary>
        public void SetSensorResetRunning(bool running)
        {
            if (InvokeRequired)
            {
                Invoke(new DelegateSetSensorResetRunning(SetSensorResetRunning), running);
                return;
            }

            if (running)
            {
                toolStripButtonSensorReset.Image = Resources.CMOS_MEA_Control_stop_24;
            }
            else
            {
                toolStripButtonSensorReset.Image = Resources.CMOS_MEA_Control_play_24;
            }
            toolStripNumericUpDownSensorResetDuration.Enabled = !running;
            toolStripCheckBoxRepeatSensorReset.Enabled = !running;
            toolStripNumericUpDownRepeatSensorResetInterval.Enabled = !running;
            toolStripCheckBoxResetFilterOff.Enabled = !running;
        }

        /// <summary>
        /// The input shows milliseconds, so duration arrives in microseconds: 200 becomes 0.200.
        /// The ValueChanged handler multiplies by 1000 again when it reports a change.
        /// </summary>
        public void SetSensorResetDuration(long duration)
        {
            if (InvokeRequired)
            {
                Invoke(new DelegateSetSensorResetDuration(SetSensorResetDuration), duration);
                return;
            }
            toolStripNumericUpDownSensorResetDuration.Value = duration / 1000m;
        }

        public void SetSensorResetRepeat(bool repeat)
        {
            if (InvokeRequired)
            {
                Invoke(new DelegateSetSensorResetRepeat(SetSensorResetRepeat), repeat);
                return;
            }
            toolStripCheckBoxRepeatSensorReset.Checked = repeat;
        }

        /// <summary>
        /// The input shows seconds, so interval arrives in microseconds: 100000 becomes 0.1. The
        /// handler multiplies by 1000000 when it reports a change.
        /// </summary>
        public void SetSensorResetRepeatInterval(long interval)
        {
            if (InvokeRequired)
            {
                Invoke(new DelegateSetSensorResetRepeatInterval(SetSensorResetRepeatInterval), interval);
                return;
            }
            toolStripNumericUpDownRepeatSensorResetInterval.Value = interval / 1000000m;
        }

        public void SetSensorResetFilterOff(bool off)
        {
            if (InvokeRequired)
            {
                Invoke(new DelegateSetSensorResetFilterOff(SetSensorResetFilterOff), off);
                return;
            }
            toolStripCheckBoxResetFilterOff.Checked = off;
        }
        
        /// <summary>
        /// Sets the reset inputs from the tick, which the existing comments treat as a period in
        /// microseconds (1000000 / 40 = 25000 Hz). Everything is enabled first and disabled again
        /// for unknown ticks. This also clears any lock left by SetSensorResetRunning(true).
        /// </summary>
        public void SetDataAcquisitionTick(long tick)
        {
            if (InvokeRequired)
            {
                Invoke(new DelegateSetDataAcquisitionTick(SetDataAcquisitionTick), tick);
                return;
            }

            toolStripButtonSensorReset.Enabled = true;
            toolStripNumericUpDownSensorResetDuration.Enabled = true;
            toolStripCheckBoxRepeatSensorReset.Enabled = true;
            toolStripNumericUpDownRepeatSensorResetInterval.Enabled = true;
            toolStripCheckBoxResetFilterOff.Enabled = true;

            // Each minimum here is a whole number of ticks: 0.12 ms is 3 ticks of 40 µs with a
            // 1-tick step of 0.04 ms. At 50 and 100 µs, 0.2 ms is 4 and 2 ticks, and at 200 µs,
            // 0.4 ms is 2 ticks with a 1-tick step. Value is reset to the minimum on every call,
            // discarding the user's duration.
            if (tick == 40) // 25kHz
            {
                toolStripNumericUpDownSensorResetDuration.NumericUpDownControl.Minimum = 0.12m;
                toolStripNumericUpDownSensorResetDuration.NumericUpDownControl.Increment = 0.04m;
                toolStripNumericUpDownSensorResetDuration.NumericUpDownControl.Value = 0.12m;
            }
            else if (tick == 50 || tick == 100) // 20kHz or 10kHz
            {
                toolStripNumericUpDownSensorResetDuration.NumericUpDownControl.Minimum = 0.2m;
                toolStripNumericUpDownSensorResetDuration.NumericUpDownControl.Increment = 0.2m;
                toolStripNumericUpDownSensorResetDuration.NumericUpDownControl.Value = 0.2m;
            }
            else if (tick == 200) // 5kHz
            {
                toolStripNumericUpDownSensorResetDuration.NumericUpDownControl.Minimum = 0.4m;
                toolStripNumericUpDownSensorResetDuration.NumericUpDownControl.Increment = 0.2m;
                toolStripNumericUpDownSensorResetDuration.NumericUpDownControl.Value = 0.4m;
            }
            else
            {
                // Any tick other than 40, 50, 100 or 200 disables the whole reset group, the
                // start/stop button included.
                toolStripButtonSensorReset.Enabled = false;
                toolStripNumericUpDownSensorResetDuration.Enabled = false;
                toolStripCheckBoxRepeatSensorReset.Enabled = false;
                toolStripNumericUpDownRepeatSensorResetInterval.Enabled = false;
                toolStripCheckBoxResetFilterOff.Enabled = false;
            }
        }
        #endregion
        #region Event Handler

        /// <summary>
        /// Parses the clicked item's text back into an enTool and raises only the matching switch
        /// command. Checkmarks and toolbar groups are left to SetTool, and an enTool value without
        /// its own branch falls back to SwitchToCalibrationTool.
        /// </summary>
        private void OnToolStripDropDownButtonToolsClick(object sender, ToolStripItemClickedEventArgs e)
        {
            SettingsSensorArrayTool.enTool tool = (SettingsSensorArrayTool.enTool) Enum.Parse(typeof(SettingsSensorArrayTool.enTool), e.ClickedItem.ToString());

            enCommand command = enCommand.SwitchToCalibrationTool;

            if (tool == SettingsSensorArrayTool.enTool.Calibration)
            {
                command = enCommand.SwitchToCalibrationTool;
            }
            else if (tool == SettingsSensorArrayTool.enTool.SensorSelection)
            {
                command = enCommand.SwitchToSensorSelectionTool;
            }
            else if (tool == SettingsSensorArrayTool.enTool.SensorReset)
            {
                command = enCommand.SwitchToSensorResetTool;
            }

            EvtControl?.Invoke(new ControlEventArgs(command));
        }

        private void OnToolStripButtonCalibrateSensorsClick(object sender, EventArgs e)
        {
            EvtControl?.Invoke(new ControlEventArgs(enCommand.CalibrateSensors));
        }

        /// <summary>
        /// The fetch command is raised first. Only when the source actually changes is the stored
        /// source updated and the selection buttons refreshed, so pressing the same button again
        /// just fetches again.
        /// </summary>
        private void OnToolStripButtonFetchSpikeCountClick(object sender, EventArgs e)
        {
            EvtControl?.Invoke(new ControlEventArgs(enCommand.SensorSelectionFetchFromSpikeTool));

            if (lastSensorSelectionDataSource != SensorArrayTool.enSensorDataSource.SpikeTool)
            {
                lastSensorSelectionDataSource = SensorArrayTool.enSensorDataSource.SpikeTool;
                UpdateUI4HighSampleRates(SensorArray.SettingsRois.DefaultRoiCursor.MaxColumnsPerRoi < SensorArray.ChipRegion.Width, SensorArrayTool.enSensorDataSource.SpikeTool);
            }
        }

        private void OnToolStripButtonFetchFieldPotentialClick(object sender, EventArgs e)
        {
            EvtControl?.Invoke(new ControlEventArgs(enCommand.SensorSelectionFetchFromActivityTool));

            if (lastSensorSelectionDataSource != SensorArrayTool.enSensorDataSource.ActivityTool)
            {
                lastSensorSelectionDataSource = SensorArrayTool.enSensorDataSource.ActivityTool;
                UpdateUI4HighSampleRates(SensorArray.SettingsRois.DefaultRoiCursor.MaxColumnsPerRoi < SensorArray.ChipRegion.Width, SensorArrayTool.enSensorDataSource.ActivityTool);
            }
        }

        private void OnToolStripButtonDownloadSelectedSensorsClick(object sender, EventArgs e)
        {
            EvtControl?.Invoke(new ControlEventArgs(enCommand.SensorSelectionDownload));
        }

        private void OnToolStripButtonSensorResetClick(object sender, EventArgs e)
        {
            EvtControl?.Invoke(new ControlEventArgs(enCommand.SensorResetStartStop));
        }
        
        /// <summary>
        /// Converts milliseconds to microseconds, and the cast drops any fraction: 0.12 becomes
        /// 120.
        /// </summary>
        private void OnToolStripNumericUpDownSensorResetDurationValueChanged(object sender, EventArgs e)
        {
            long dur = (long) (toolStripNumericUpDownSensorResetDuration.Value * 1000);
            EvtSensorResetDuration?.Invoke(new SensorResetDurationEventArgs(dur));
        }

        private void OnToolStripCheckBoxRepeatSensorResetCheckedChanged(object sender, EventArgs e)
        {
            bool repeat = toolStripCheckBoxRepeatSensorReset.Checked;
            EvtSensorResetRepeat?.Invoke(new SensorResetRepeatEventArgs(repeat));
        }

        /// <summary>
        /// Switches the interval input between a 0.01 step with two decimals below 0.1 s and a 0.1
        /// step with one decimal from 0.1 s up. Stepping down from exactly 0.1 lands on 0.09. A
        /// value typed below 0.1 from above it is rounded to two places, so 0.057 becomes 0.06, and
        /// a value reaching 0.1 or more from below is rounded to one place away from zero, so 0.15
        /// becomes 0.2.
        /// </summary>
        private void OnToolStripNumericUpDownRepeatSensorResetIntervalValueChanged(object sender, EventArgs e)
        {
            if (correctingResetIntervalDecimals)
            {
                return;
            }

            if (previousResetIntercval == 0.1m
                && toolStripNumericUpDownRepeatSensorResetInterval.NumericUpDownControl.Value < 0.1m)
            {
                toolStripNumericUpDownRepeatSensorResetInterval.NumericUpDownControl.Increment = 0.01m;
                toolStripNumericUpDownRepeatSensorResetInterval.NumericUpDownControl.DecimalPlaces = 2;
                correctingResetIntervalDecimals = true;
                toolStripNumericUpDownRepeatSensorResetInterval.NumericUpDownControl.Value = 0.09m;
            }
            else if (previousResetIntercval > 0.1m
                     && toolStripNumericUpDownRepeatSensorResetInterval.NumericUpDownControl.Value < 0.1m)
            {
                toolStripNumericUpDownRepeatSensorResetInterval.NumericUpDownControl.Increment = 0.01m;
                toolStripNumericUpDownRepeatSensorResetInterval.NumericUpDownControl.DecimalPlaces = 2;
                correctingResetIntervalDecimals = true;
                toolStripNumericUpDownRepeatSensorResetInterval.NumericUpDownControl.Value
                    = Math.Round(toolStripNumericUpDownRepeatSensorResetInterval.NumericUpDownControl.Value, 2,
                        MidpointRounding.AwayFromZero);
            }
            else if (previousResetIntercval < 0.1m
                     && toolStripNumericUpDownRepeatSensorResetInterval.NumericUpDownControl.Value >= 0.1m)
            {
                toolStripNumericUpDownRepeatSensorResetInterval.NumericUpDownControl.Increment = 0.1m;
                toolStripNumericUpDownRepeatSensorResetInterval.NumericUpDownControl.DecimalPlaces = 1;
                correctingResetIntervalDecimals = true;
                toolStripNumericUpDownRepeatSensorResetInterval.NumericUpDownControl.Value
                   = Math.Round(toolStripNumericUpDownRepeatSensorResetInterval.NumericUpDownControl.Value, 1,
                       MidpointRounding.AwayFromZero);
            }
            // The corrected value is saved before the guard is cleared, so the next edit is judged
            // against what the control really shows.
            previousResetIntercval = toolStripNumericUpDownRepeatSensorResetInterval.NumericUpDownControl.Value;
            correctingResetIntervalDecimals = false;

            // Seconds to microseconds, so 0.09 becomes 90000. This runs once per edit, after any
            // correction has been made.
            long interval = (long)(toolStripNumericUpDownRepeatSensorResetInterval.Value * 1000000);
            EvtSensorResetRepeatInterval?.Invoke(new SensorResetRepeatIntervalEventArgs(interval));
        }

        /// <summary>
        /// The checked state of the box labelled Artefact Suppression is passed on as FilterOff,
        /// unchanged.
        /// </summary>
        private void OnToolStripCheckBoxResetfilterOffCheckedChanged(object sender, EventArgs e)
        {
            bool off = toolStripCheckBoxResetFilterOff.Checked;
            EvtSensorResetFilterOff?.Invoke(new SensorResetFilterOffEventArgs(off));
        }
        #endregion
        #region Subclasses

        /// <summary>
        /// Commands that this view raises through EvtControl. SensorSelectionFetchFromCalibration
        /// comes only from SetTool, and the switch commands only from the tools dropdown.
        /// </summary>
        public enum enCommand
        {
            SwitchToCalibrationTool,
            CalibrateSensors,
            SwitchToSensorSelectionTool,
            SensorSelectionFetchFromCalibration,
            SensorSelectionFetchFromActivityTool,
            SensorSelectionFetchFromSpikeTool,
            SensorSelectionDownload,
            SwitchToSensorResetTool,
            SensorResetStartStop
        }

        public class ControlEventArgs : EventArgs
        {
            public enCommand Command { get; private set; }

            public ControlEventArgs(enCommand command)
            {
                Command = command;
            }
        }

        /// <summary>
        /// ResetDuration is in microseconds, converted from the millisecond input.
        /// </summary>
        public class SensorResetDurationEventArgs : EventArgs
        {
            public long ResetDuration { get; private set; }

            public SensorResetDurationEventArgs(long resetDuration)
            {
                ResetDuration = resetDuration;
            }
        }

        public class SensorResetRepeatEventArgs : EventArgs
        {
            public bool ResetRepeat { get; private set; }

            public SensorResetRepeatEventArgs(bool repeat)
            {
                ResetRepeat = repeat;
            }
        }

        /// <summary>
        /// RepeatInterval is in microseconds, converted from the input shown in seconds.
        /// </summary>
        public class SensorResetRepeatIntervalEventArgs : EventArgs
        {
            public long RepeatInterval { get; private set; }

            public SensorResetRepeatIntervalEventArgs(long repeatInterval)
            {
                RepeatInterval = repeatInterval;
            }
        }

        public class SensorResetFilterOffEventArgs : EventArgs
        {
            public bool FilterOff { get; private set; }

            public SensorResetFilterOffEventArgs(bool filterOff)
            {
                FilterOff = filterOff;
            }
        }
        #endregion
        #region Events

        /// <summary>
        /// Every raise happens on the UI thread, either from a control handler or from SetTool
        /// after marshaling, and it runs synchronously with the null-conditional guard, so nothing
        /// is raised when there are no subscribers.
        /// </summary>
        public event Action<ControlEventArgs> EvtControl;
        public event Action<SensorResetDurationEventArgs> EvtSensorResetDuration;
        public event Action<SensorResetRepeatEventArgs> EvtSensorResetRepeat;
        public event Action<SensorResetRepeatIntervalEventArgs> EvtSensorResetRepeatInterval;
        public event Action<SensorResetFilterOffEventArgs> EvtSensorResetFilterOff;

        #endregion
        #region Delegate Declarations
        
        /// <summary>
        /// Signatures through which the Set and Enable methods re-invoke themselves via
        /// Control.Invoke, each matching the method that uses it.
        /// </summary>
        private delegate void DelegateSetMaxColumnsPerRoi(int columns, Roi initalRoi);
        private delegate void DelegateEnable(bool enable);
        private delegate void DelegateEnableToolSelection(bool enable);
        private delegate void DelegateSetSelectableTools(List<string> selectableTools);
        private delegate void DelegateSetTool(SettingsSensorArrayTool.enTool tool);
        private delegate void DelegateSetSensorResetRunning(bool running);
        private delegate void DelegateSetDataAcquisitionTick(long tick);
        public delegate void DelegateSetSensorResetDuration(long duration);
        public delegate void DelegateSetSensorResetRepeat(bool repeat);
        public delegate void DelegateSetSensorResetRepeatInterval(long interval);
        public delegate void DelegateSetSensorResetFilterOff(bool off);

        #endregion
    }
}
