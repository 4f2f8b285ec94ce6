/*
 * Hosts a set of FastLine charts keyed by integer plot ID, stacked vertically in one panel, with a
 * shared tool strip for Y zoom, signal adjust, X span and pause. Public methods may be called from
 * any thread: each marshalled one re-posts itself to the UI thread with BeginInvoke and returns at
 * once, so the work runs later and in call order. The plots dictionary is the shared state;
 * AddPlot must run before AddPlotTrace, AddData or AddDataDict for that ID, and settings held here
 * (Pause, tool strip and legend visibility, XSpan) are copied into each new plot.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Branelor.TChart.FastLine;
using Branelor.DataStream;
using Branelor.FormsTools;

namespace Branelor.TraceView
{
    public class Plots : UserControl
    {
        #region Properties
        /// <summary>
        /// Plain flag: setting it from code changes only plots added later; the Start/Stop button
        /// is what pushes a new value to existing plots and swaps the icon.
        /// </summary>
        public bool Pause { get; set; }
        public bool PlotToolStripVisible { get; set; }
        /// <summary>
        /// The setter writes through to every existing plot's legend, and AddPlot copies the stored
        /// value into new ones.
        /// </summary>
        public bool PlotChannelLabelVisible
        {
            get { return plotChannelLabelVisible; }
            set
            {
                plotChannelLabelVisible = value;
                foreach (int key in plots.Keys)
                    plots[key].LegendVisible = value;
            }
        } bool plotChannelLabelVisible;
        /// <summary>
        /// Proxies the visibility of the button that toggles the per-plot tool strips; the
        /// constructor starts it hidden.
        /// </summary>
        public bool ButtonPlotToolStripVisible 
        { 
            get { return toolStripButtonShowPlotsToolStrip.Visible; }
            set { toolStripButtonShowPlotsToolStrip.Visible = value; }
        }
        /// <summary>
        /// Span of the X axis as the shown seconds times 1,000,000, so the default 5000000 shows as
        /// 5 in the tool strip box labelled s.
        /// </summary>
        public long XSpan { get; set; }
        #endregion

        /// <summary>
        /// Owns every chart shown; keys are plot IDs, and enumeration order sets the top-to-bottom
        /// stacking in SizePlots.
        /// </summary>
        private Dictionary<int, FastLine> plots = new Dictionary<int, FastLine>();

        #region Construction
        public Plots()
        {
            InitializeComponent();

            Pause = false;
            PlotToolStripVisible = false;
            toolStripButtonShowPlotsToolStrip.Visible = false;
            XSpan = 5000000;
            // Shows the default span in seconds: 5000000 / 1E6 = 5.
            toolStripNumericUpDownXSpan.NumericUpDownControl.Value = (decimal)(XSpan / 1E6);
        }
        #endregion

        #region Delegates
        /// <summary>
        /// One delegate type per marshalled method, used to re-post the call to the UI thread.
        /// </summary>
        private delegate void DelegateEnable(bool enable);
        private delegate void DelegateAddPlot(int plotID, FastLine.enStyle style);
        private delegate void DelegateAddPlotTrace(int plotID, int traceID);
        private delegate void DelegateRemovePlot(int id);
        private delegate void DelegateRemovePlots();
        private delegate void DelegateClearPlots();
        private delegate void DelegateSetTick(long tick);
        private delegate void DelegateSetTimeStamp(long timeStamp);
        private delegate void DelegateStart();
        private delegate void DelegateAddData(int plotID, int traceID, long timeStamp, int[] data);
        private delegate void DelegateAddDataDict(int plotID, Dictionary<int, RawDataPacket<int>> packets);
        #endregion

        #region Methods
        public void Enable(bool enable)
        {
            // Off the UI thread the call is queued with BeginInvoke and this returns without
            // waiting; the queued call then takes the else branch on the UI thread. The other
            // marshalled methods follow the same pattern.
            if (InvokeRequired)
            {
                BeginInvoke(new DelegateEnable(Enable), new object[] { enable });
            }
            else
            {
                Enabled = enable;
            }
        }
        public void AddPlot(int plotID, FastLine.enStyle style)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new DelegateAddPlot(AddPlot), new object[] { plotID, style });
            }
            else
            {
                // A duplicate plotID is ignored, leaving the existing plot and its settings
                // unchanged.
                if (!plots.ContainsKey(plotID))
                {
                    FastLine fastLine = new FastLine(plotID, style);
                    // Copy the control-wide settings so a new plot matches those already shown.
                    fastLine.Pause = Pause;
                    fastLine.ToolStripVisible = PlotToolStripVisible;
                    fastLine.LegendVisible = PlotChannelLabelVisible;
                    fastLine.XSpan(XSpan);
                    plots.Add(plotID, fastLine);
                    panelPlots.Controls.Add(fastLine);
                    // Re-stack all plots now that the count changed, since adding a control alone
                    // does not resize the others.
                    SizePlots(panelPlots.Size);
                }
            }
        }
        public void AddPlotTrace(int plotID, int traceID)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new DelegateAddPlotTrace(AddPlotTrace), new object[] { plotID, traceID });
            }
            else
            {
                // Unknown plot IDs are ignored silently.
                if (plots.ContainsKey(plotID))
                    plots[plotID].Traces.AddTrace(traceID);
            }
        }
        /// <summary>
        /// Not marshalled: reads the dictionary on the calling thread and returns null for an
        /// unknown ID.
        /// </summary>
        public FastLine GetPlot(int id)
        {
            if (plots.ContainsKey(id))
                return plots[id];
            return null;
        }
        public void RemovePlot(int id)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new DelegateRemovePlot(RemovePlot), new object[] { id });
            }
        }
        public void RemovePlots()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new DelegateRemovePlots(RemovePlots));
            }
            else
            {
                // Detach the charts from the panel before disposing them, then empty the
                // dictionary so no later call reaches a disposed plot.
                panelPlots.Controls.Clear();
                foreach (int key in plots.Keys)
                    plots[key].Dispose();
                plots.Clear();
            }
        }
        public void ClearPlots()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new DelegateClearPlots(ClearPlots));
            }
            else
            {
                // Clears data only; plots, traces and settings stay.
                foreach (int key in plots.Keys)
                    plots[key].Traces.ClearData();
            }
        }
        public void Start()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new DelegateStart(Start));
            }
            else
            {
                foreach (int key in plots.Keys)
                    plots[key].Start();
            }
        }
        public void SetTick(long tick)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new DelegateSetTick(SetTick), new object[] { tick });
            }
            else
            {
                // Applied to existing plots only; plots added later do not receive this tick.
                foreach (int key in plots.Keys)
                    plots[key].Settings.Tick = tick;
            }
        }
        public void SetTimeStamp(long timeStamp)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new DelegateSetTimeStamp(SetTimeStamp), new object[] { timeStamp });
            }
        }
        public void AddData(int plotID, int traceID, long timeStamp, int[] data)
        {
            if (InvokeRequired)
            {
                // The data array is handed over by reference and read later on the UI thread, so
                // the caller must not change it until then.
                BeginInvoke(new DelegateAddData(AddData), new object[] { plotID, traceID, timeStamp, data });
            }
            else
            {
                if (plots.ContainsKey(plotID))
                    plots[plotID].AddData(traceID, timeStamp, data);
            }
        }
        public void AddDataDict(int plotID, Dictionary<int, RawDataPacket<int>> packets)
        {
            if (InvokeRequired)
            {
                // The packets dictionary and its arrays are read later on the UI thread, so the
                // caller must not change them after this call.
                BeginInvoke(new DelegateAddDataDict(AddDataDict), new object[] { plotID, packets });
            }
            else
            {
                foreach (int key in packets.Keys)
                {
                    // For each packet, build a trace ID to samples map and pass the packet's From
                    // value as its time stamp; e.g. a packet with traces 1 and 2 yields one
                    // AddDataDict call carrying both arrays.
                    Dictionary<int, int[]> data = new Dictionary<int, int[]>();
                    RawDataPacket<int> packet = packets[key];
                    foreach (int trace in new List<int>(packet.Data.Keys))
                        data.Add(trace, packet.Data[trace].Data);
                    // plotID must already exist: the dictionary indexer throws
                    // KeyNotFoundException otherwise, unlike the checked lookup in AddData.
                    plots[plotID].AddDataDict(packet.From, data);
                }
            }
        }
        /// <summary>
        /// Splits the given height equally among the plots with integer division and stacks them
        /// from the top at full width; e.g. height 268 with 3 plots gives 89 each at y = 0, 89,
        /// 178, leaving 1 pixel unused. The count check avoids dividing by zero when empty.
        /// </summary>
        private void SizePlots(Size size)
        {
            int height = size.Height;
            if (plots.Count > 0)
                height /= plots.Count;
            int y = 0;
            foreach (int key in plots.Keys)
            {
                plots[key].Location = new Point(0, y);
                plots[key].Size = new Size(size.Width, height);
                y += height;
            }
        }
        #endregion

        #region Events
        private void OnPanelPlotsSizeChanged(object sender, EventArgs e)
        {
            // Fires whenever the docked panel is resized, keeping the plots filling it.
            SizePlots((sender as Panel).Size);
        }
        /// <summary>
        /// Each of these tool strip buttons applies its action to every plot at once.
        /// </summary>
        private void OnToolStripButtonAdjustSignalClick(object sender, EventArgs e)
        {
            foreach (int key in plots.Keys)
                plots[key].Zoom.YAdjustSignal();
        }
        private void OnToolStripButtonYZoomInclick(object sender, EventArgs e)
        {
            foreach (int key in plots.Keys)
                plots[key].Zoom.YZoomIn();
        }
        private void OnToolStripButtonYZoomOutClick(object sender, EventArgs e)
        {
            foreach (int key in plots.Keys)
                plots[key].Zoom.YZoomOut();
        }
        private void OnToolStripNumericUpDownXAxesValueChanged(object sender, EventArgs e)
        {
            // A zero span is refused by resetting the box to 1; XSpan is recomputed only for
            // non-zero values, e.g. 2.5 becomes 2500000.
            if (toolStripNumericUpDownXSpan.NumericUpDownControl.Value == 0)
                toolStripNumericUpDownXSpan.NumericUpDownControl.Value = 1;
            else
            {
                XSpan = (long)(toolStripNumericUpDownXSpan.NumericUpDownControl.Value * 1000000);
                foreach (int key in plots.Keys)
                    plots[key].XSpan(XSpan);
            }
        }
        private void OnToolStripButtonStartStopClick(object sender, EventArgs e)
        {
            Pause = !Pause;
            foreach (int key in plots.Keys)
                plots[key].Pause = Pause;
            // The icon shows the action the next click performs: Start while paused, Stop while
            // running.
            if (Pause)
                toolStripButtonStartStop.Image = Properties.Resources.Start;
            else 
                toolStripButtonStartStop.Image = Properties.Resources.Stop;
        }
        private void OnToolStripButtonShowPlotsToolStripClick(object sender, EventArgs e)
        {
            // Toggles the stored flag and pushes it to every existing plot; AddPlot applies it to
            // new ones.
            PlotToolStripVisible = !PlotToolStripVisible;
            foreach (int key in plots.Keys)
                plots[key].ToolStripVisible = PlotToolStripVisible;
        }
        #endregion

        #region Component Designer
        private System.ComponentModel.IContainer components = null;
        private ToolStrip toolStrip;
        private Panel panelPlots;
        private ToolStripButton toolStripButtonAdjustSignal;
        private ToolStripButton toolStripButtonYZoomIn;
        private ToolStripButton toolStripButtonYZoomOut;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripNumericUpDown toolStripNumericUpDownXSpan;
        private ToolStripLabel toolStripLabel1;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripButton toolStripButtonStartStop;
        private ToolStripButton toolStripButtonShowPlotsToolStrip;

        /// <summary>
        /// Disposes the designer container when disposing; child controls, including the plots
        /// inside panelPlots, are disposed by the base UserControl.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the tool strip docked at the bottom and the plot panel filling the rest; the
        /// panel's SizeChanged event drives SizePlots.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Plots));
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.toolStripButtonAdjustSignal = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonYZoomIn = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonYZoomOut = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripNumericUpDownXSpan = new Branelor.FormsTools.ToolStripNumericUpDown();
            this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButtonStartStop = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonShowPlotsToolStrip = new System.Windows.Forms.ToolStripButton();
            this.panelPlots = new System.Windows.Forms.Panel();
            this.toolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip
            // 
            this.toolStrip.BackColor = System.Drawing.SystemColors.Control;
            this.toolStrip.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonAdjustSignal,
            this.toolStripButtonYZoomIn,
            this.toolStripButtonYZoomOut,
            this.toolStripSeparator1,
            this.toolStripNumericUpDownXSpan,
            this.toolStripLabel1,
            this.toolStripSeparator2,
            this.toolStripButtonStartStop,
            this.toolStripButtonShowPlotsToolStrip});
            this.toolStrip.Location = new System.Drawing.Point(0, 268);
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.Size = new System.Drawing.Size(331, 31);
            this.toolStrip.TabIndex = 0;
            // 
            // toolStripButtonAdjustSignal
            // 
            this.toolStripButtonAdjustSignal.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonAdjustSignal.Image = global::Branelor.TraceView.Properties.Resources.AdjustSignal;
            this.toolStripButtonAdjustSignal.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.toolStripButtonAdjustSignal.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonAdjustSignal.Name = "toolStripButtonAdjustSignal";
            this.toolStripButtonAdjustSignal.Size = new System.Drawing.Size(28, 28);
            this.toolStripButtonAdjustSignal.Text = "toolStripButton1";
            this.toolStripButtonAdjustSignal.ToolTipText = "Adjust Signal";
            this.toolStripButtonAdjustSignal.Click += new System.EventHandler(this.OnToolStripButtonAdjustSignalClick);
            // 
            // toolStripButtonYZoomIn
            // 
            this.toolStripButtonYZoomIn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonYZoomIn.Image = global::Branelor.TraceView.Properties.Resources.ZoomIn;
            this.toolStripButtonYZoomIn.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.toolStripButtonYZoomIn.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonYZoomIn.Name = "toolStripButtonYZoomIn";
            this.toolStripButtonYZoomIn.Size = new System.Drawing.Size(28, 28);
            this.toolStripButtonYZoomIn.Text = "toolStripButton2";
            this.toolStripButtonYZoomIn.ToolTipText = "Zoom In";
            this.toolStripButtonYZoomIn.Click += new System.EventHandler(this.OnToolStripButtonYZoomInclick);
            // 
            // toolStripButtonYZoomOut
            // 
            this.toolStripButtonYZoomOut.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonYZoomOut.Image = global::Branelor.TraceView.Properties.Resources.ZoomOut;
            this.toolStripButtonYZoomOut.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.toolStripButtonYZoomOut.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonYZoomOut.Name = "toolStripButtonYZoomOut";
            this.toolStripButtonYZoomOut.Size = new System.Drawing.Size(28, 28);
            this.toolStripButtonYZoomOut.Text = "toolStripButton3";
            this.toolStripButtonYZoomOut.ToolTipText = "Zoom Out";
            this.toolStripButtonYZoomOut.Click += new System.EventHandler(this.OnToolStripButtonYZoomOutClick);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 31);
            // 
            // toolStripNumericUpDownXSpan
            // 
            this.toolStripNumericUpDownXSpan.Name = "toolStripNumericUpDownXSpan";
            this.toolStripNumericUpDownXSpan.Size = new System.Drawing.Size(41, 28);
            this.toolStripNumericUpDownXSpan.Text = "1";
            this.toolStripNumericUpDownXSpan.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.toolStripNumericUpDownXSpan.ValueChanged += new System.EventHandler(this.OnToolStripNumericUpDownXAxesValueChanged);
            // 
            // toolStripLabel1
            // 
            this.toolStripLabel1.Name = "toolStripLabel1";
            this.toolStripLabel1.Size = new System.Drawing.Size(12, 28);
            this.toolStripLabel1.Text = "s";
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 31);
            // 
            // toolStripButtonStartStop
            // 
            this.toolStripButtonStartStop.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonStartStop.Image = global::Branelor.TraceView.Properties.Resources.Stop;
            this.toolStripButtonStartStop.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.toolStripButtonStartStop.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonStartStop.Name = "toolStripButtonStartStop";
            this.toolStripButtonStartStop.Size = new System.Drawing.Size(28, 28);
            this.toolStripButtonStartStop.Text = "toolStripButton1";
            this.toolStripButtonStartStop.ToolTipText = "Start/Stop";
            this.toolStripButtonStartStop.Click += new System.EventHandler(this.OnToolStripButtonStartStopClick);
            // 
            // toolStripButtonShowPlotsToolStrip
            // 
            this.toolStripButtonShowPlotsToolStrip.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonShowPlotsToolStrip.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonShowPlotsToolStrip.Image")));
            this.toolStripButtonShowPlotsToolStrip.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonShowPlotsToolStrip.Name = "toolStripButtonShowPlotsToolStrip";
            this.toolStripButtonShowPlotsToolStrip.Size = new System.Drawing.Size(23, 28);
            this.toolStripButtonShowPlotsToolStrip.Text = "toolStripButton1";
            this.toolStripButtonShowPlotsToolStrip.ToolTipText = "Show Plots Tool Strip";
            this.toolStripButtonShowPlotsToolStrip.Visible = false;
            this.toolStripButtonShowPlotsToolStrip.Click += new System.EventHandler(this.OnToolStripButtonShowPlotsToolStripClick);
            // 
            // panelPlots
            // 
            this.panelPlots.BackColor = System.Drawing.SystemColors.Control;
            this.panelPlots.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelPlots.Location = new System.Drawing.Point(0, 0);
            this.panelPlots.Name = "panelPlots";
            this.panelPlots.Size = new System.Drawing.Size(331, 268);
            this.panelPlots.TabIndex = 1;
            this.panelPlots.SizeChanged += new System.EventHandler(this.OnPanelPlotsSizeChanged);
            // 
            // Plots
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelPlots);
            this.Controls.Add(this.toolStrip);
            this.Name = "Plots";
            this.Size = new System.Drawing.Size(331, 299);
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
