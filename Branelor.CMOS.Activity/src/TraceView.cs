/*
 * Shows a grid of per-channel traces (MeaTraces) in the top pane and a zoom plot of one selected
 * channel in the bottom pane. The zoom plot can also show stimulation series on a second vertical
 * axis. Each public method except SetCursor(bool) may be called from any thread: it re-enters
 * itself on the UI thread before touching a chart, with Invoke for configuration calls and
 * BeginInvoke for data and clearing. AddData feeds every block to the grid and also copies the
 * blocks of the channel whose ID equals Settings.SelectedZoomChID into the single zoom trace.
 * Clicking a grid channel makes it that channel. UpdateROI, SetTick and SetConversionFactor keep
 * both displays consistent, and ClearData restarts a recording.
 */
using Branelor.CMOS.Base;
using Branelor.MeaTrace;
using Branelor.TChart.FastLine;
using static Branelor.TChart.FastLine.CursorTool;
using Steema.TeeChart;
using Steema.TeeChart.Drawing;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Branelor.CMOS.Activity
{
    public class TraceView : UserControl
    {
        /// <summary>
        /// Passes on the zoom plot's cursor change events unchanged.
        /// </summary>
        public event Action<CursorEventArgs> EvtCursorChanged;

        /// <summary>
        /// Delegate types used to re-call the matching public method on the UI thread.
        /// </summary>
        private delegate void DelegateAddCustomAxesData(int id, long timeStamp, int[] data);
        private delegate void DelegateAddCustomAxesSeries(int id, long conversionFactor);
        private delegate void DelegateAddData(int id, long timeStamp, short[] data);
        private delegate void DelegateAddGridPlot(int id, int column, int row, string label);
        private delegate void DelegateClearData();
        private delegate void DelegateEnable(bool enable);
        private delegate void DelegateRemoveAllCustomAxesSeries();
        private delegate void DelegateRemoveCustomAxesSeries(int id);
        private delegate void DelegateSetConversionFactor(int id, long conversionFactor);
        private delegate void DelegateSetCursor(long timeStamp, Color color);
        private delegate void DelegateSetGrid(int cols, int rows);
        private delegate void DelegateSetTick(int id, long tick);
        private delegate void DelegateSetTicks(long tick);
        private delegate void DelegateUpdateRoiDictionary(Dictionary<int, List<InfoSensor>> sensors);
        private delegate void DelegateUpdateRoiList(List<InfoSensor> sensors);

        /// <summary>
        /// Setting this also arms or disarms the one-time Y-axis adjustment of both displays at
        /// once. ClearData re-arms that adjustment only while this is true.
        /// </summary>
        public bool AdjustYAxesWhenStarting
        {
            get
            {
                return adjustYAxesWhenStarting;
            }
            set
            {
                adjustYAxesWhenStarting = value;
                adjustYAxesRoi = value;
                adjustYAxesZoom = value;
            }
        }
        public SettingsTraceView Settings { get; private set; }

        private IContainer components;
        private SplitContainer splitContainer;

        private MeaTraces roiTraces;
        private FastLine zoomPlot;
        /// <summary>
        /// The zoom plot holds only this one trace. Data from whichever channel is selected is
        /// always written to trace 1, not to a trace named after the channel.
        /// </summary>
        private int zoomTraceID = 1;
        /// <summary>
        /// Tells whether the selected zoom channel was found in the last ROI update or was chosen
        /// by a click. AddCustomAxesData drops its input while this is false.
        /// </summary>
        private bool zoomChannelExists;
        private bool adjustYAxesWhenStarting;
        /// <summary>
        /// One-shot flags: AddData adjusts the Y axes on the next block after a flag is set, then
        /// clears it.
        /// </summary>
        private bool adjustYAxesRoi;
        private bool adjustYAxesZoom;
        /// <summary>
        /// Stimulation series in the zoom plot, keyed by stimulator ID. Each key also has an entry
        /// in conversionFactors.
        /// </summary>
        private Dictionary<int, Steema.TeeChart.Styles.FastLine> customAxesSeries = new Dictionary<int, Steema.TeeChart.Styles.FastLine>();
        /// <summary>
        /// Only IDs 1 to 4 have a colour, so AddCustomAxesSeries throws KeyNotFoundException for
        /// any other ID.
        /// </summary>
        private Dictionary<int, Color> stimulatorColor = new Dictionary<int, Color>();
        /// <summary>
        /// Per-stimulator factor that scales the raw integer samples in AddCustomAxesData.
        /// </summary>
        private Dictionary<int, long> conversionFactors = new Dictionary<int, long>();
        /// <summary>
        /// One custom vertical axis shared by all stimulation series. It gets its position and
        /// visibility only when a series is added.
        /// </summary>
        private Axis axisStimulation;

        public TraceView(int id)
        {
            Settings = new SettingsTraceView(id);
            // Settings must exist before the handlers are wired, because OnSettingsEvtReset and
            // the click handler read SelectedZoomChID.
            Settings.EvtReset += OnSettingsEvtReset;

            InitializeComponent();

            roiTraces = new MeaTraces();
            roiTraces.ToolStripVisible = true;
            roiTraces.ToolStripYAxisControlsVisible = true;
            roiTraces.ToolStripXSpanControlVisible = true;
            roiTraces.ToolStripExcludeControlVisible = false;
            roiTraces.ToolStripSelectControlVisible = false;
            roiTraces.ToolStripSelectDisplayModeVisible = false;
            roiTraces.ToolStripOverlayControlsVisible = false;
            roiTraces.SetDisplayMode(enDisplayMode.ContinuousData);
            // A click in the grid is the only place in this class that changes the zoom channel.
            roiTraces.EvtChannelClicked += OnRoiTracesEvtChannelClicked;


            zoomPlot = new FastLine(id, FastLine.enStyle.FastLineTimeSpan);
            zoomPlot.Dock = DockStyle.Fill;
            zoomPlot.LegendVisible = false;
            zoomPlot.Traces.AddTrace(zoomTraceID);
            // Cursor index 0 is the only cursor, and both SetCursor overloads address it.
            zoomPlot.Cursors.AddCursor(0, Branelor.TChart.FastLine.CursorTool.enCursorStyle.Vertical, DashStyle.Dash);
            zoomPlot.Cursors.SetCursorX(0, 0);
            zoomPlot.Cursors.SetCursorColor(0, Color.Red);
            zoomPlot.Cursors.EvtCursorChanged += OnZoomPlotCursorsEvtCursorChanged;

            stimulatorColor.Add(1, Color.Green);
            stimulatorColor.Add(2, Color.Blue);
            stimulatorColor.Add(3, Color.Red);
            stimulatorColor.Add(4, Color.Black);

            axisStimulation = new Axis(false, false, zoomPlot.TChart.Chart);
            zoomPlot.TChart.Axes.Custom.Add(axisStimulation);

            // Replaces the default display settings made by SettingsTraceView's constructor with
            // the settings objects of the two displays.
            Settings.GridDisplay = roiTraces.Settings;
            Settings.ZoomDisplay = zoomPlot.Settings;


            // The split is horizontal, so Panel1 (the grid) is above Panel2 (the zoom plot).
            splitContainer.Panel1.Controls.Add(roiTraces);
            splitContainer.Panel2.Controls.Add(zoomPlot);
        }

        private void OnSettingsEvtReset()
        {
            // After a settings reset, the grid selects the stored zoom channel again.
            roiTraces.SetSelected(Settings.SelectedZoomChID, true);
        }

        /// <summary>
        /// Adds a stimulation series once per ID; a repeated ID changes nothing, including its
        /// stored conversion factor. The zoom plot is split vertically: the signal axis takes 0–75
        /// % of the height and the stimulation axis 80–100 %. Because AutomaticMaximum is set, the
        /// axis maximum follows the data rather than staying at 10.
        /// </summary>
        public void AddCustomAxesSeries(int id, long conversionFactor)
        {
            if (InvokeRequired)
            {
                Invoke(new DelegateAddCustomAxesSeries(AddCustomAxesSeries), id, conversionFactor);
                return;
            }

            if (!customAxesSeries.ContainsKey(id))
            {
                conversionFactors.Add(id, conversionFactor);

                zoomPlot.TChart.Axes.Left.StartPosition = 0;
                zoomPlot.TChart.Axes.Left.EndPosition = 75;
                axisStimulation.StartPosition = 80;
                axisStimulation.EndPosition = 100;
                axisStimulation.Visible = true;
                axisStimulation.Minimum = 0;
                axisStimulation.Maximum = 10;
                axisStimulation.AutomaticMaximum = true;
                axisStimulation.Grid.Visible = true;

                customAxesSeries.Add(id, new Steema.TeeChart.Styles.FastLine());
                customAxesSeries[id].Color = stimulatorColor[id];
                customAxesSeries[id].VertAxis = Steema.TeeChart.Styles.VerticalAxis.Custom;
                customAxesSeries[id].CustomVertAxis = axisStimulation;

                zoomPlot.TChart.Series.Add(customAxesSeries[id]);
            }
        }

        /// <summary>
        /// Removes the series and its conversion factor. After the last one is gone, the signal
        /// axis gets the full height back and the stimulation axis shrinks to zero height. An
        /// unknown ID is ignored.
        /// </summary>
        public void RemoveCustomAxesSeries(int id)
        {
            if (InvokeRequired)
            {
                Invoke(new DelegateRemoveCustomAxesSeries(RemoveCustomAxesSeries), id);
                return;
            }

            if (customAxesSeries.ContainsKey(id))
            {
                conversionFactors.Remove(id);

                zoomPlot.TChart.Series.Remove(customAxesSeries[id]);
                customAxesSeries.Remove(id);

                if (customAxesSeries.Count == 0)
                {
                    zoomPlot.TChart.Axes.Left.StartPosition = 0;
                    zoomPlot.TChart.Axes.Left.EndPosition = 100;
                    axisStimulation.StartPosition = 0;
                    axisStimulation.EndPosition = 0;
                }
            }
        }

        /// <summary>
        /// Loops over a copy of the keys, because each removal changes customAxesSeries. Looping
        /// over the live key collection would throw InvalidOperationException.
        /// </summary>
        public void RemoveCustomAxesSeries()
        {
            if (InvokeRequired)
            {
                Invoke(new DelegateRemoveAllCustomAxesSeries(RemoveCustomAxesSeries));
                return;
            }

            foreach (int id in new List<int>(customAxesSeries.Keys))
            {
                RemoveCustomAxesSeries(id);
            }
        }

        /// <summary>
        /// Uses BeginInvoke, so the calling thread does not wait for the chart. Data is dropped
        /// while the zoom plot is paused, while no zoom channel exists, or for an ID without a
        /// series.
        /// </summary>
        public void AddCustomAxesData(int id, long timeStamp, int[] data)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new DelegateAddCustomAxesData(AddCustomAxesData), id, timeStamp, data);
                return;
            }

            if (zoomPlot.Pause || !zoomChannelExists)
                return;

            if (customAxesSeries.ContainsKey(id))
            {
                int interval = 1;
                // X positions are in zoom-axis units: the block starts at timeStamp ×
                // XAxisUnitFactor, and each sample is one Tick further. The int×long product keeps
                // full range before the division by one million. For example, a sample of 500 with
                // factor 2000 plots at 1.0.
                double x = timeStamp * zoomPlot.Settings.XAxisUnitFactor;
                double dX = (zoomPlot.Settings.Tick * zoomPlot.Settings.XAxisUnitFactor) * interval;
                int iMax;


                for (int i = 0; i < data.Length; i += interval)
                {
                    customAxesSeries[id].Add(x, (data[i] * conversionFactors[id]) / 1000000.0);
                    x += dX;
                }

                // iMax is the number of points that fit in the visible span. For example, an
                // exponent difference of 3, Tick 50 and XAxesSpan × XAxisUnitFactor 2 give 1000 /
                // 50 × 2 = 40.
                iMax = (int)(Math.Pow(10, zoomPlot.Settings.XAxesUnit.Exponent - zoomPlot.Settings.SignalTimeUnit.Exponent) / zoomPlot.Settings.Tick * (zoomPlot.Settings.XAxesSpan * zoomPlot.Settings.XAxisUnitFactor));
                if (customAxesSeries[id].Count >= iMax)
                {
                    // Deletes the oldest points so that exactly iMax remain. When Count equals
                    // iMax, zero points are deleted.
                    customAxesSeries[id].Delete(0, customAxesSeries[id].Count - iMax);
                }
            }
        }

        public void SetCursor(bool visible)
        {
            zoomPlot.Cursors.SetCursorVisible(0, visible);
        }

        public void SetCursor(long timeStamp, Color color)
        {
            if (InvokeRequired)
            {
                Invoke(new DelegateSetCursor(SetCursor), timeStamp, color);
                return;
            }
            // Moves cursor 0 to timeStamp and recolours it. The timestamp is passed on as is,
            // without the XAxisUnitFactor scaling that AddCustomAxesData applies.
            zoomPlot.Cursors.SetCursorX(0, timeStamp);
            zoomPlot.Cursors.SetCursorColor(0, color);
        }

        public void Enable(bool enable)
        {
            if (InvokeRequired)
            {
                Invoke(new DelegateEnable(Enable), enable);
                return;
            }

            // Enables or disables the control itself and both child displays together.
            this.Enabled = enable;
            roiTraces.Enabled = enable;
            zoomPlot.Enabled = enable;
        }

        public void SetGrid(int cols, int rows)
        {
            if (InvokeRequired)
            {
                Invoke(new DelegateSetGrid(SetGrid), cols, rows);
                return;
            }

            // Passes cols and rows, then cols − 1 and rows − 1, to the grid layout.
            roiTraces.SetGridLayout(cols, rows, cols - 1, rows - 1);
        }

        public void AddGridPlot(int id, int column, int row, string label)
        {
            if (InvokeRequired)
            {
                Invoke(new DelegateAddGridPlot(AddGridPlot), id, column, row, label);
                return;
            }

            roiTraces.AddChannel(id, label, column, row);
        }

        /// <summary>
        /// The list overload resets zoomChannelExists on each call, so the flags are OR-ed across
        /// all groups here and written back at the end. Otherwise only the last group would count.
        /// An empty dictionary leaves the flag false.
        /// </summary>
        public void UpdateROI(Dictionary<int, List<InfoSensor>> sensors)
        {
            if (InvokeRequired)
            {
                Invoke(new DelegateUpdateRoiDictionary(UpdateROI), sensors);
                return;
            }

            bool zoomChannelFound = false;
            foreach (int e in sensors.Keys)
            {
                UpdateROI(sensors[e]);
                zoomChannelFound |= zoomChannelExists;
            }
            zoomChannelExists = zoomChannelFound;
        }

        /// <summary>
        /// Pushes each sensor's conversion factor and tick to the grid. If the selected zoom
        /// channel is in the list, the zoom plot takes its tick and factor. An empty list, or one
        /// without that channel, leaves zoomChannelExists false.
        /// </summary>
        public void UpdateROI(List<InfoSensor> sensors)
        {
            if (InvokeRequired)
            {
                Invoke(new DelegateUpdateRoiList(UpdateROI), sensors);
                return;
            }

            zoomChannelExists = false;

            for (int i = 0; i < sensors.Count; i++)
            {
                roiTraces.SetConversionFactor(sensors[i].ID, sensors[i].ConversionFactor);
                roiTraces.SetTick(sensors[i].ID, sensors[i].Tick);

                if (sensors[i].ID == Settings.SelectedZoomChID)
                {
                    zoomChannelExists = true;
                    zoomPlot.Settings.Tick = sensors[i].Tick;
                    zoomPlot.Settings.SettingsTrace[zoomTraceID].ConversionFactor = sensors[i].ConversionFactor;
                }
            }
        }

        public void SetConversionFactor(int id, long conversionFactor)
        {
            if (InvokeRequired)
            {
                Invoke(new DelegateSetConversionFactor(SetConversionFactor), id, conversionFactor);
                return;
            }

            // The grid always takes the new factor; the zoom trace takes it only when id is the
            // selected zoom channel.
            roiTraces.SetConversionFactor(id, conversionFactor);

            if (id == Settings.SelectedZoomChID)
            {
                zoomPlot.Settings.SettingsTrace[zoomTraceID].ConversionFactor = conversionFactor;
            }
        }

        public void SetTick(int id, long tick)
        {
            if (InvokeRequired)
            {
                Invoke(new DelegateSetTick(SetTick), id, tick);
                return;
            }

            // The grid always takes the new tick; the zoom plot takes it only when id is the
            // selected zoom channel.
            roiTraces.SetTick(id, tick);

            if (id == Settings.SelectedZoomChID)
            {
                zoomPlot.Settings.Tick = tick;
            }
        }

        public void SetTicks(long tick)
        {
            if (InvokeRequired)
            {
                Invoke(new DelegateSetTicks(SetTicks), tick);
                return;
            }

            // Sets one tick for all grid channels and for the zoom plot.
            roiTraces.SetTick(tick);
            zoomPlot.Settings.Tick = tick;
        }

        /// <summary>
        /// Queued with BeginInvoke, so blocks are drawn in the order they were posted, without
        /// blocking the producer.
        /// </summary>
        public void AddData(int id, long timeStamp, short[] data)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new DelegateAddData(AddData), id, timeStamp, data);
                return;
            }

            roiTraces.AddContinuousData(id, data, timeStamp);

            // Adjusts the grid's Y axes once, on the first block of any channel after arming.
            if (adjustYAxesRoi)
            {
                roiTraces.YAdjustAxes();
                roiTraces.YZoomOut();
                adjustYAxesRoi = false;
            }

            if (id == Settings.SelectedZoomChID)
            {
                // The zoom plot takes int[], so the shorts are widened without changing their
                // values.
                int[] values = Array.ConvertAll(data, x => (int)x);
                zoomPlot.AddData(zoomTraceID, timeStamp, values);

                // The zoom Y adjustment waits for the first block of the selected channel, not the
                // first block overall.
                if (adjustYAxesZoom)
                {
                    zoomPlot.Zoom.YAdjustSignal();
                    zoomPlot.Zoom.YZoomOut();
                    adjustYAxesZoom = false;
                }
            }
        }

        public void ClearData()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new DelegateClearData(ClearData));
                return;
            }

            // Clears the grid and calls Start on the zoom plot. The stimulation series are emptied
            // but kept, together with their axis layout.
            roiTraces.ClearData();
            zoomPlot.Start();

            foreach (int e in customAxesSeries.Keys)
            {
                customAxesSeries[e].Delete(0, customAxesSeries[e].XValues.Count);
            }

            // Re-arms the one-time Y adjustment only while AdjustYAxesWhenStarting is true, so
            // each new recording rescales once.
            if (AdjustYAxesWhenStarting)
            {
                adjustYAxesRoi = true;
                adjustYAxesZoom = true;
            }
        }

        private void OnZoomPlotCursorsEvtCursorChanged(CursorEventArgs obj)
        {
            if (EvtCursorChanged != null)
                EvtCursorChanged(obj);
        }

        private void OnRoiTracesEvtChannelClicked(object sender, MeaTraces.ChannelClickedEventArgs obj)
        {
            // Only a selection changes the zoom channel; other click states are ignored.
            if (obj.State == MeaTraces.enState.SELECTED)
            {
                Settings.SelectedZoomChID = obj.ChannelID;
                // Removes the previous channel's annotation and data so that the new channel's
                // trace does not continue the old one. Then it copies the label, conversion factor
                // and tick from the grid.
                zoomPlot.Annotations.RemoveAnnotations();
                zoomPlot.Traces.ClearData(zoomTraceID);
                zoomPlot.Annotations.AddAnnotation(zoomTraceID, roiTraces.GetChannelLabel(Settings.SelectedZoomChID), Branelor.TChart.FastLine.AnnotationTool.enAnnotationPosition.LeftTop);
                zoomPlot.Traces.SetTraceConversionFactor(zoomTraceID, roiTraces.GetConversionFactor(Settings.SelectedZoomChID));
                zoomPlot.Settings.Tick = roiTraces.GetTick(Settings.SelectedZoomChID);
                zoomChannelExists = true;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the split container. A splitter at 212 of 334 pixels gives the grid about two
        /// thirds of the height.
        /// </summary>
        private void InitializeComponent()
        {
            splitContainer = new SplitContainer();
            ((ISupportInitialize)splitContainer).BeginInit();
            splitContainer.SuspendLayout();
            this.SuspendLayout();

            splitContainer.BorderStyle = BorderStyle.FixedSingle;
            splitContainer.Dock = DockStyle.Fill;
            splitContainer.Location = new Point(0, 0);
            splitContainer.Name = "splitContainer";
            splitContainer.Orientation = Orientation.Horizontal;
            splitContainer.Size = new Size(343, 334);
            splitContainer.SplitterDistance = 212;
            splitContainer.TabIndex = 0;

            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(splitContainer);
            this.Name = "TraceView";
            this.Size = new Size(343, 334);

            ((ISupportInitialize)splitContainer).EndInit();
            splitContainer.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
