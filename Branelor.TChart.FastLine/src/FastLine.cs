/*
 * Wraps a TeeChart chart in a user control that plots sampled signals against time, with a bottom
 * toolstrip for Y zoom, the span or pre/post window, start/stop and export. The style passed to
 * the constructor picks the settings and trace classes, and through the private Style setter it
 * decides which toolstrip controls show and whether incoming data scrolls the bottom axis. Public
 * methods first marshal to the UI thread. Data then flows from the AddData variants through
 * AddDataInternal, which scales each sample and hands it to the trace tool. One mutex is held from
 * BeforeDraw to AfterDraw and by every axis range change, so callers, tools and painting never
 * interleave, and settings events and toolstrip edits feed back into the axis ranges and raise
 * EvtAxisMinMaxChanged.
 */
namespace Branelor.TChart.FastLine
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Drawing.Text;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Windows.Forms;

    using Branelor.DataStream;
    using Branelor.FormsTools;
    using Branelor.TChart.FastLine.Properties;

    using Steema.TeeChart;
    using Steema.TeeChart.Drawing;
    using Steema.TeeChart.Export;
    using Steema.TeeChart.Styles;
    using Steema.TeeChart.Tools;

    /// <summary>
    /// A TeeChart based signal scope, fast line shareware library version
    /// </summary>
    public partial class FastLine : UserControl
    {
        /// <summary>
        /// Fixed once in the constructor. The Style setter maps each value to toolstrip visibility,
        /// a base template and whether AddDataInternal moves the bottom axis. Raster also selects
        /// SettingsRasterTrace and RasterTrace instead of the fast line classes.
        /// </summary>
        public enum enStyle
        {
            None,               // Default / Unknown
            FastLineTimeSpan,   // FastLine based
            FastLineFixedTimeSpan,
            FastLinePrePost,
            Raster,             // Raster trace
        }

        /// <summary>
        /// Selects which TeeChart exporter ExportToStream writes through. The toolbar save dialog
        /// offers only bmp, jpg and png besides csv, so pdf is reached only by calling
        /// ExportToStream or GetImage directly.
        /// </summary>
        public enum enImageFormat
        {
            bmp,    // Windows bitmap: <form>.bmp
            jpg,    // JPEG image format: <form>.jpg
            png,    // Portable network graphics: <form>.png
            pdf,    // Portable document format: <form>.pdf
        }

        /// <summary>
        /// Wrapper around internal TeeChart to enable mutex usage in all functions.
        /// Please note that whenever this UserControl draws, the paint mutex must be held.
        /// </summary>
        internal TChartWithMutex tChart;

        /// <summary>
        /// Annotation tool providing functionality adding and removing annotations
        /// </summary>
        public AnnotationTool Annotations { get; private set; }
        /// <summary>
        /// Marker tool providing functionality adding and removing markers
        /// </summary>
        public MarkerTool Markers { get; private set; }
        /// <summary>
        /// Trace tool providing functionality adding and removing traces
        /// </summary>
        public TraceTool Traces { get; private set; }
        /// <summary>
        /// Cursor tool providing functionality adding and removing cursors
        /// </summary>
        public CursorTool Cursors { get; private set; }
        /// <summary>
        /// Interval tool providing functionality adding and removing intervals
        /// </summary>
        public IntervalTool Intervals { get; private set; }
        /// <summary>
        /// Zoom tool providing functionality adding and removing zoom ranges
        /// </summary>
        public ZoomTool Zoom { get; private set; }
        /// <summary>
        /// ColorLines tool providing functionality adding and removing ColorLines
        /// </summary>
        public ColorLineTool ColorLines { get; private set; }
        /// <summary>
        /// Settings of fast line scope.
        /// </summary>
        public SettingsFastLine Settings { get; private set; }

        /// <summary>
        /// One instance is passed to both the marker tool and the trace tool, so both draw their
        /// automatic colors from the same shared source.
        /// </summary>
        private Colors automaticColors = new Colors();

        /// <summary>
        /// Guards every paint: BeforeDraw waits on it and AfterDraw releases it, the axis setters
        /// and SuspendPaint take it, and the same object is handed to the chart wrapper and the
        /// marker, trace and color line tools. A Mutex belongs to the thread that acquired it, so
        /// each release must happen on that thread, and the owner may re-acquire it without
        /// blocking.
        /// </summary>
        private System.Threading.Mutex paintRemoveMutex = new System.Threading.Mutex();

        /// <summary>
        /// internal TeeChart of fast line scope.
        /// </summary>
        public Steema.TeeChart.TChart TChart
        {
            get
            {
                // Hands out the same wrapper instance, typed as the library chart, for callers
                // that need chart features this control does not expose.
                return this.tChart;
            }
        }

        /// <summary>
        /// Pause the scope.
        /// </summary>
        public bool Pause { get; set; }

        /// <summary>
        /// Get or set if the y axes automatically adjust to the values.
        /// If true, the y axes will be adjusted to fit the values.
        /// If false, the y axes will be set to the values of the YAxesMin/Max as defined in the configuration .csv.
        /// </summary>
        public bool AutoAdjustYAxes
        {
            get
            {
                // Only the left axis is switched, which is the axis SetYAxisMinMax and the
                // settings callbacks drive.
                return this.tChart.Axes.Left.Automatic;
            }
            set
            {
                this.tChart.Axes.Left.Automatic = value;
            }
        }

        /// <summary>
        /// Dis- or allows zooming and panning of the scope.
        /// </summary>
        public bool ZoomAllowed
        {
            get
            {
                return this.tChart.Zoom.Active;
            }
            set
            {
                // Enabling allows box zoom in both directions and panning with the right mouse
                // button, which keeps the left button free for zooming.
                if (value)
                {
                    this.tChart.Zoom.Direction = ZoomDirections.Both;
                    this.tChart.Panning.Allow = ScrollModes.Both;
                    this.tChart.Panning.MouseButton = MouseButtons.Right;
                }
                else
                {
                    this.tChart.Zoom.Direction = ZoomDirections.None;
                    // Undoing the zoom on disable returns the chart to its unzoomed view, so the
                    // user is not left in a zoomed state they can no longer leave.
                    this.tChart.Zoom.Undo();
                    this.tChart.Panning.Allow = ScrollModes.None;
                }
            }
        }

        /// <summary>
        /// Visibility of the toolstrip
        /// </summary>
        public bool ToolStripVisible
        {
            get
            {
                return this.toolStripFastLine.Visible;
            }
            set
            {
                this.toolStripFastLine.Visible = value;
            }
        }

        /// <summary>
        /// Visibility of the toolstrip start and stop button
        /// </summary>
        public bool ToolStripStartStopControlsVisible
        {
            get
            {
                return this.toolStripButtonStartStop.Visible;
            }
            set
            {
                this.toolStripButtonStartStop.Visible = value;
                this.toolStripSeparatorStartStop.Visible = value;
            }
        }

        /// <summary>
        /// Visibility of the toolstrip export button
        /// </summary>
        public bool ToolStripExportVisible
        {
            get
            {
                return toolStripButtonExport.Visible;
            }
            set
            {
                toolStripButtonExport.Visible = value;
            }
        }

        /// <summary>
        /// Maximum of the toolstrip numeric up & down (NUD) control
        /// </summary>
        public decimal ToolStripXSpanMaximum
        {
            set
            {
                // Value in setting is defined without unit (s,ms,us)
                // adjust the value to selected unit
                this.toolStripNumericUpDownXSpan.NumericUpDownControl.Maximum = value * (decimal)Math.Pow(10, this.Settings.SignalTimeUnit.Exponent - this.Settings.XAxesUnit.Exponent);
            }
        }

        /// <summary>
        /// Show the x axes.
        /// </summary>
        public bool XAxisVisible
        {
            set
            {
                this.tChart.Axes.Bottom.Visible = value;
            }
        }

        /// <summary>
        /// Show the y axes
        /// </summary>
        public bool YAxisVisible
        {
            set
            {
                this.tChart.Axes.Left.Visible = value;
            }
        }

        /// <summary>
        /// Show the legend
        /// </summary>
        public bool LegendVisible
        {
            get
            {
                return this.tChart.Legend.Visible;
            }
            set
            {
                this.tChart.Legend.Visible = value;
            }
        }

        /// <summary>
        /// Title of the x axes.
        /// </summary>
        public string XAxisLabel
        {
            set
            {
                this.tChart.Axes.Bottom.Labels.Text = value;
            }
        }

        /// <summary>
        /// Title of the y axes
        /// </summary>
        public string YAxisLabel
        {
            set
            {
                this.tChart.Axes.Left.Labels.Text = value;
            }
        }

        /// <summary>
        /// Size of the chart area.
        /// </summary>
        public Rectangle ChartRectangle
        {
            get
            {
                return this.tChart.Chart.ChartRect;
            }
            set
            {
                // CustomChartRect is set first so the chart keeps the supplied rectangle instead
                // of computing its own layout around legend and axes.
                this.tChart.Chart.CustomChartRect = true;
                this.tChart.Chart.ChartRect = value;
            }
        }

        /// <summary>
        /// Panel color of the chart. By default set to <see cref="SystemColors.Control"/>.
        /// </summary>
        public Color BackgroundPanelColor
        {
            get
            {
                return this.tChart.Chart.Panel.Color;
            }
            set
            {
                this.tChart.Chart.Panel.Color = value;
            }
        }

        /// <summary>
        /// Minimum of the x axis.
        /// </summary>
        public double XAxisMinimum
        {
            get
            {
                return this.tChart.Axes.Bottom.Minimum;
            }
        }

        /// <summary>
        /// Maximum of the x axis.
        /// </summary>
        public double XAxisMaximum
        {
            get
            {
                return this.tChart.Axes.Bottom.Maximum;
            }
        }

        /// <summary>
        /// Holds the current style. The constructor always assigns Style as its last step, so the
        /// setter's side effects run once for every instance.
        /// </summary>
        private enStyle style = enStyle.FastLineTimeSpan;
        /// <summary>
        /// Style of the fast line scope. Will adjust the display to the selected style.
        /// See enum <see cref="enStyle"/> for further information.
        /// </summary>
        public enStyle Style
        {
            get
            {
                return style;
            }

            // Private, so it runs only from the constructor. Each branch sets toolstrip
            // visibility, Settings.UpdateXAxes, which decides whether AddDataInternal scrolls the
            // bottom axis with new data, and the base chart template.
            private set
            {
                style = value;
                if (value == enStyle.FastLineTimeSpan)
                {
                    this.toolStripSeparatorXSpan.Visible = true;
                    this.toolStripNumericUpDownXSpan.Visible = true;
                    this.toolStripLabelXSpanUnit.Visible = true;

                    // The span control shows the span in x axis units, so the raw XAxesSpan is
                    // multiplied by XAxisUnitFactor. Assigning a changed value raises
                    // ValueChanged, and OnToolStripNumericUpDownXAxesValueChanged then writes the
                    // span back to the settings.
                    SetNuDValueAdjustMinMax(this.toolStripNumericUpDownXSpan.NumericUpDownControl, (decimal)(Settings.XAxesSpan * Settings.XAxisUnitFactor));

                    this.toolStripSeparatorPrePost.Visible = false;
                    this.toolStripLabelPre.Visible = false;
                    this.toolStripNumericUpDownPre.Visible = false;
                    this.toolStripLabelPreUnit.Visible = false;
                    this.toolStripLabelPost.Visible = false;
                    this.toolStripNumericUpDownPost.Visible = false;
                    this.toolStripLabelPostUnit.Visible = false;

                    // The bottom axis follows the newest samples in this style.
                    this.Settings.UpdateXAxes = true;
                    ChartStyles.ApplyBaseStyle(this.tChart, ChartStyles.Templates.Empty);
                }
                else if (value == enStyle.FastLineFixedTimeSpan)
                {
                    this.toolStripSeparatorXSpan.Visible = false;
                    this.toolStripNumericUpDownXSpan.Visible = false;
                    this.toolStripLabelXSpanUnit.Visible = false;

                    // The fixed span style hides every window control, so the span changes only
                    // through the settings or XSpan while the axis still scrolls with the data.
                    this.toolStripSeparatorPrePost.Visible = false;
                    this.toolStripLabelPre.Visible = false;
                    this.toolStripNumericUpDownPre.Visible = false;
                    this.toolStripLabelPreUnit.Visible = false;
                    this.toolStripLabelPost.Visible = false;
                    this.toolStripNumericUpDownPost.Visible = false;
                    this.toolStripLabelPostUnit.Visible = false;

                    this.Settings.UpdateXAxes = true;
                    ChartStyles.ApplyBaseStyle(this.tChart, ChartStyles.Templates.Empty);
                }
                else if (value == enStyle.FastLinePrePost)
                {
                    this.toolStripSeparatorXSpan.Visible = false;
                    this.toolStripNumericUpDownXSpan.Visible = false;
                    this.toolStripLabelXSpanUnit.Visible = false;

                    this.toolStripSeparatorPrePost.Visible = true;
                    this.toolStripLabelPre.Visible = true;
                    this.toolStripNumericUpDownPre.Visible = true;
                    this.toolStripLabelPreUnit.Visible = true;
                    this.toolStripLabelPost.Visible = true;
                    this.toolStripNumericUpDownPost.Visible = true;
                    this.toolStripLabelPostUnit.Visible = true;

                    // Pre/post windows are kept in milli units: exponent -3. Setting Pre and Post
                    // each raises ValueChanged, which moves the bottom axis and calls
                    // Zoom.ModifyLastXAxis. This is why Zoom must exist before Style is assigned.
                    // Tracing it: Pre = 10 first sets the axis to -10..1, using the designer's
                    // Post value of 1, and Post = 500 then sets it to -10..500.
                    this.Settings.XAxesUnit = new Unit(enUnit.s, -3);
                    this.toolStripNumericUpDownPre.NumericUpDownControl.Value = 10;
                    this.toolStripNumericUpDownPost.NumericUpDownControl.Value = 500;

                    // The window is relative to a trigger point here, so incoming data never
                    // scrolls the bottom axis. Only the pre/post controls, SetXAxisMinimum and the
                    // settings callbacks move it.
                    this.Settings.UpdateXAxes = false;
                    ChartStyles.ApplyBaseStyle(this.tChart, ChartStyles.Templates.Empty);
                }
                else if (value == enStyle.Raster)
                {
                    this.toolStripSeparatorXSpan.Visible = false;
                    this.toolStripNumericUpDownXSpan.Visible = false;
                    this.toolStripLabelXSpanUnit.Visible = false;
                    this.toolStripSeparatorPrePost.Visible = false;
                    this.toolStripLabelPre.Visible = false;
                    this.toolStripNumericUpDownPre.Visible = false;
                    this.toolStripLabelPreUnit.Visible = false;
                    this.toolStripLabelPost.Visible = false;
                    this.toolStripNumericUpDownPost.Visible = false;
                    this.toolStripLabelPostUnit.Visible = false;

                    // Raster uses base time units with exponent 0 and no Y unit, hides the left
                    // axis title, and applies the Raster template instead of the empty one.
                    this.Settings.XAxesUnit = new Unit(enUnit.s, 0);
                    this.Settings.UpdateXAxes = true;
                    this.Settings.YAxesUnit = new Unit(enUnit.NoUnit, 0);
                    this.tChart.Axes.Left.Title.Visible = false;
                    ChartStyles.ApplyBaseStyle(this.tChart, ChartStyles.Templates.Raster);
                }
            }
        }

        /// <summary>
        /// Style of the scope. Must be set before entering data. Please see <seealso cref="ChartStyles"/>
        /// </summary>
        public ChartStyles.Templates Template
        {
            set
            {
                // Applies the template immediately. Because Style also applies a template during
                // construction, a Template set afterwards replaces the one the style chose.
                ChartStyles.ApplyBaseStyle(this.tChart, value);
            }
        }

        /// <summary>
        /// Whether or not to use smoothing mode 'anti aliasing'
        /// TRUE: smoothing mode 'anti aliasing' is used. FALSE: smoothing mode 'high speed' is used.
        /// </summary>
        public bool AntiAliasing
        {
            get
            {
                // Reports true for either AntiAlias or HighQuality, but the setter only ever
                // writes AntiAlias or HighSpeed, so HighQuality can come only from elsewhere.
                return this.tChart.Chart.Graphics3D.SmoothingMode == SmoothingMode.AntiAlias || this.tChart.Chart.Graphics3D.SmoothingMode == SmoothingMode.HighQuality;
            }
            set
            {
                this.tChart.Chart.Graphics3D.SmoothingMode = value ? SmoothingMode.AntiAlias : SmoothingMode.HighSpeed;
            }
        }

        /// <summary>
        /// Event notifying about the toggling of a trace.
        /// </summary>
        public event Action<object, LegendClickedEventArgs> EvtLegendClicked;
        /// <summary>
        /// Payload of EvtLegendClicked. Checked carries the series' Visible value when the handler
        /// reads it. Points is tested before BaseLine, so a series matching both checks reports
        /// "Points".
        /// </summary>
        public class LegendClickedEventArgs : EventArgs
        {
            public int SeriesID { get; private set; }
            public string SeriesTitle { get; private set; }
            public bool Checked { get; private set; }
            public string Type { get; private set; } // "Points", "Line" or "Unknown"

            public LegendClickedEventArgs(int seriesID, string seriesTitle, bool @checked, string type)
            {
                this.SeriesID = seriesID;
                this.SeriesTitle = seriesTitle;
                this.Checked = @checked;
                this.Type = type;
            }
        }

        /// <summary>
        /// Event notifying about the Min/Max changes of the axes.
        /// </summary>
        public event Action EvtAxisMinMaxChanged;


        /// <summary>
        /// Constructor for the scope.
        /// </summary>
        /// <param name="id">id of the scope as defined in the csv settings.</param>
        /// <param name="style">Style of the scope as described in <see cref="enStyle"/></param>
        public FastLine(int id, enStyle style)
        {
            // The settings type must match the trace class chosen further down: raster settings go
            // with RasterTrace, all other styles with FastlineTrace.
            if (style == enStyle.Raster)
            {
                Settings = new SettingsRasterTrace();
            }
            else
            {
                Settings = new SettingsFastLine();
            }
            Settings.ID = id;
            // The handlers are attached before InitializeComponent creates the chart, and every
            // one of them touches tChart. Settings events are therefore only safe once
            // construction has passed InitializeComponent.
            Settings.EvtReset += this.OnSettingsEvtReset;
            Settings.EvtSignalUnit += this.OnSettingsEvtSignalUnit;
            Settings.EvtYAxesUnit += this.OnSettingsEvtYAxesUnit;
            Settings.EvtXAxesUnit += this.OnSettingsEvtXAxesUnit;
            Settings.EvtXAxesSpan += this.OnSettingsEvtXAxesSpan;
            Settings.EvtYAxesMinMax += this.OnSettingsEvtYAxesMinMax;
            this.Pause = false;

            this.InitializeComponent();
            // The designer code assigns null to PaintRemoveMutex, so the shared mutex can only be
            // handed over after InitializeComponent has run.
            this.tChart.PaintRemoveMutex = this.paintRemoveMutex;

            // These limits replace the designer's 0..100. A span minimum of 1 keeps the user from
            // picking 0 through the arrows, and SetNuDValueAdjustMinMax can still widen any of
            // these limits later.
            toolStripNumericUpDownXSpan.NumericUpDownControl.Minimum = 1;
            toolStripNumericUpDownXSpan.NumericUpDownControl.Maximum = 30;
            toolStripNumericUpDownPre.NumericUpDownControl.Minimum = 0;
            toolStripNumericUpDownPre.NumericUpDownControl.Maximum = 1000;
            toolStripNumericUpDownPost.NumericUpDownControl.Minimum = 0;
            toolStripNumericUpDownPost.NumericUpDownControl.Maximum = 3000;

            // Y zoom and adjust stay disabled until AddDataInternal sees the first data while
            // noData is set, then calls EnableZoom.
            toolStripButtonAdjustSignal.Enabled = false;
            toolStripButtonYZoomIn.Enabled = false;
            toolStripButtonYZoomOut.Enabled = false;

            // Needs Settings and the chart to exist. It sets the initial axis ranges from the
            // settings and attaches the BeforeDraw and AfterDraw handlers that hold the paint
            // mutex.
            this.InitializeChart();

            // Tools
            this.Annotations = new AnnotationTool(this);
            this.Markers     = new MarkerTool(this, automaticColors, paintRemoveMutex);
            // Raster style draws through RasterTrace and every other style through FastlineTrace.
            // Both get the shared colors and the paint mutex.
            switch (style)
            {
                case enStyle.Raster:
                    this.Traces = new RasterTrace(this, automaticColors, paintRemoveMutex);
                    break;
                default:
                    this.Traces = new FastlineTrace(this, automaticColors, paintRemoveMutex);
                    break;
            }

            this.Cursors     = new CursorTool(this);
            this.Intervals   = new IntervalTool(this);

            this.Zoom = new ZoomTool(this);
            // The view present at construction becomes the first zoom entry, which ModifyLastXAxis
            // later overwrites when the x window changes.
            this.Zoom.AddCurrentView();
            this.tChart.Zoomed += this.Zoom.OnZoom;
            this.tChart.UndoneZoom += this.Zoom.OnZoomUndo;

            // LegendClicked Event
            tChart.ClickLegend += this.OnLegendClicked;

            this.ColorLines  = new ColorLineTool(this, paintRemoveMutex);

            // The legend scroll bar appears only when the entries do not fit. RemoveAll and
            // ResetLegend scroll it back to the first entry.
            this.tChart.Tools.Add(new LegendScrollBar { DrawStyle = ScrollBarDrawStyle.WhenNeeded });

            // completing constructor with correct order of call back setting
            this.Style = style;
        }

        #region Event Handler

        /// <summary>
        /// Called when the toggle of a trace is called. Gathers information and calls respective handler.
        /// </summary>
        private void OnLegendClicked(object sender, MouseEventArgs e)
        {
            // The legend hit test turns the mouse position into a series index, which is then used
            // directly to index the chart's series collection.
            int seriesID = this.tChart.Legend.Clicked(e.X, e.Y);
            if (seriesID < 0)
            {
                return;
            }
            Series series = this.tChart.Series[seriesID];
            String type;
            if (series is Points)
            {
                type = "Points";
            }
            else if (series is BaseLine)
            {
                type = "Line";
            }
            else
            {
                type = "Unknown";
            }
            this.EvtLegendClicked?.Invoke(this, new LegendClickedEventArgs(seriesID, series.Title, series.Visible, type));
        }

        #endregion

        #region Interface

        /// <summary>
        /// Sets the horizontal span. I.e. the part of the x axis shown.
        /// </summary>
        /// <param name="span"></param>
        public void XSpan(long span)
        {
            // Every public entry point re-posts itself to the UI thread with BeginInvoke. The
            // caller returns before the work is done, and calls from one thread run in posting
            // order.
            if (this.InvokeRequired)
            {
                BeginInvoke(new DelegateXSpan(XSpan), new object[] { span });
                return;
            }

            if (Style == enStyle.FastLinePrePost)
            {
                // In pre/post style the span is split: post = span in axis units minus the current
                // pre. For example, with exponents -6 and -3, a raw span of 600000 becomes 600,
                // and with pre 10 the post is set to 590.
                SetNuDValueAdjustMinMax(toolStripNumericUpDownPost.NumericUpDownControl, (decimal)(span * Math.Pow(10, this.Settings.SignalTimeUnit.Exponent - this.Settings.XAxesUnit.Exponent)) - toolStripNumericUpDownPre.NumericUpDownControl.Value);
            }
            else
            {
                SetNuDValueAdjustMinMax(toolStripNumericUpDownXSpan.NumericUpDownControl, (decimal)(span * Math.Pow(10, this.Settings.SignalTimeUnit.Exponent - this.Settings.XAxesUnit.Exponent)));

            }
            NotifyAxisMinMaxChanged();
        }

        public void Start()
        {
            // Start discards all trace data and markers, then places the window at 0..span in axis
            // units. For example, an XAxesSpan of 5000 with a factor of 0.001 gives 0..5.
            if (this.InvokeRequired)
            {
                BeginInvoke(new DelegateStart(Start), new object[] { });
                return;

            }
            Traces.ClearData();
            Markers.ClearMarkers();
            // Modify x axes: min = 0, max = span
            this.SetBottomAxesMinMax(0, this.Settings.XAxesSpan * Settings.XAxisUnitFactor);
            NotifyAxisMinMaxChanged();
        }

        public override void Refresh()
        {
            if (this.InvokeRequired)
            {
                BeginInvoke(new DelegateRefresh(Refresh), new object[] { });
                return;
            }
            // Only the chart is refreshed. The call is deferred like the others when it comes from
            // another thread.
            tChart.Refresh();
        }

        /// <summary>
        /// Set both y axes maximum and minimum manually.
        /// </summary>
        /// <param name="min">minimum of y axes.</param>
        /// <param name="max">maximum of y axes</param>
        public void SetYAxisMinMax(double min, double max)
        {
            if (this.InvokeRequired)
            {
                BeginInvoke(new DelegateSetYAxisMinMax(SetYAxisMinMax), new object[] { min, max });
                return;
            }
            SetLeftAxesMinMax(min, max);
            NotifyAxisMinMaxChanged();
        }

        /// <summary>
        /// Set left x axis minimum manually. Must be called after EnterData().
        /// </summary>
        /// <param name="timeStamp">minimum of left x axis</param>
        public void SetXAxisMinimum(long timeStamp)
        {
            if (this.InvokeRequired)
            {
                BeginInvoke(new DelegateSetXAxisMinimum(SetXAxisMinimum), new object[] { timeStamp });
                return;
            }

            // The raw timestamp is scaled into axis units, and the window is set to min..min+span.
            // The last zoom entry gets the same range, so undoing a zoom returns to this window.
            double min = timeStamp * Settings.XAxisUnitFactor;
            this.SetBottomAxesMinMax(min, min + this.Settings.XAxesSpan * Settings.XAxisUnitFactor);
            Zoom.ModifyLastXAxis(min, min + this.Settings.XAxesSpan * Settings.XAxisUnitFactor);

            if (Style == enStyle.FastLinePrePost)
            {
                // The pre value is set to -timestamp in axis units when pre may already be
                // negative or the timestamp is not positive. For example, with exponents -6 and
                // -3, a timestamp of -10000 gives pre 10. Changing pre raises ValueChanged, and
                // that handler then resets the axis to -pre..post.
                if ((toolStripNumericUpDownPre.Minimum < 0) || (timeStamp <= 0)) // keep your pre...
                {
                    SetNuDValueAdjustMinMax(toolStripNumericUpDownPre.NumericUpDownControl, -(decimal)(timeStamp * Math.Pow(10, this.Settings.SignalTimeUnit.Exponent - this.Settings.XAxesUnit.Exponent)));
                }
            }
            NotifyAxisMinMaxChanged();
        }



        /// <summary>
        /// Add data to scope.
        /// </summary>
        /// <param name="traceID">ID of the trace to which the data shall be added.</param>
        /// <param name="timeStamp">Timestamp as raw data. Please use settings to convert this to time.</param>
        /// <param name="data">Data points which will be plotted.</param>
        public void AddData(int traceID, long timeStamp, int[] data)
        {
            if (this.InvokeRequired)
            {
                BeginInvoke(new DelegateAddData(AddData), new object[] { traceID, timeStamp, data });
                return;
            }

            // A single trace is wrapped in a one-entry dictionary so all variants share
            // AddDataInternal. The int variants use ScaleAndConvertData, which also applies the
            // per-trace conversion factor. Any exception drops the batch silently.
            try {
                this.AddDataInternal(timeStamp,
                        new Dictionary<int, int[]>() { { traceID, data } },
                        this.ScaleAndConvertData);
            }
            catch (Exception)
            {
                // Exceptions may occur during opening/closing programs using the FastLine.
            }
        }

        /// <summary>
        /// Add multiple data sets - for all possible traces - to scope.
        /// This can be used to call AddData() multiple times only once if many lines (i.e. traces) are displayed in a chart simultaneously.
        /// </summary>
        /// <param name="timeStamp">Timestamp as raw data. Please use settings to convert this to time.</param>
        /// <param name="data">Data points (value) and ids (key) which will be plotted.</param>
        public void AddDataDict(long timeStamp, Dictionary<int, int[]> data)
        {
            if (this.InvokeRequired)
            {
                BeginInvoke(new DelegateAddDataDict(AddDataDict), new object[] { timeStamp, data });
                return;
            }

            try{
                this.AddDataInternal(timeStamp,
                data,
                this.ScaleAndConvertData);
            }
            catch (Exception)
            {
                // Exceptions may occur during opening/closing programs using the FastLine.
            }
        }

        /// <summary>
        /// Just like AddData, but uses a long instead of a int. Data is inserted directly without conversion by settings.
        /// </summary>
        /// <param name="timeStamp">Timestamp of data as raw value. Please use settings to convert this to time.</param>
        /// <param name="data">Data points which will be plotted.</param>
        public void AddDataConverted(int traceID, long timeStamp, long[] data)
        {
            if (this.InvokeRequired)
            {
                BeginInvoke(new DelegateAddDataConverted(AddDataConverted), new object[] { traceID, timeStamp, data });
                return;
            }

            try{
                // The Converted variants scale with ScaleData, so only the Y unit factor is
                // applied and no per-trace conversion factor.
                this.AddDataInternal(timeStamp,
                        new Dictionary<int, long[]>() { { traceID, data } },
                        this.ScaleData);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Just like AddData, but uses a double, i.e. float64, instead of a int. Data is inserted directly without conversion by settings.
        /// </summary>
        /// <param name="timeStamp">Timestamp of data as raw value. Please use settings to convert this to time.</param>
        /// <param name="data">Data points which will be plotted.</param>
        public void AddDataConverted(int traceID, long timeStamp, double[] data)
        {
            if (this.InvokeRequired)
            {
                BeginInvoke(new DelegateAddDataConvertedDouble(AddDataConverted), new object[] { traceID, timeStamp, data });
                return;
            }

            try{
                this.AddDataInternal(timeStamp,
                        new Dictionary<int, double[]>() { { traceID, data } },
                        this.ScaleData);
            }
            catch (Exception) {
                // Exceptions may occur during opening/closing programs using the FastLine.
            }
        }

        /// <summary>
        /// Just like AddDataDict, but uses a long instead of a int. Data is inserted directly without conversion by settings.
        /// </summary>
        /// <param name="timeStamp">Timestamp of data as raw value. Please use settings to convert this to time.</param>
        /// <param name="data">Data points which will be plotted.</param>
        public void AddDataDictConverted(long timeStamp, Dictionary<int, long[]> data)
        {
            if (this.InvokeRequired)
            {
                BeginInvoke(new DelegateAddDataDictConverted(AddDataDictConverted), new object[] { timeStamp, data });
                return;
            }

            try{
                this.AddDataInternal(timeStamp,
                        data,
                        this.ScaleData);
            }
            catch (Exception) {
                // Exceptions may occur during opening/closing programs using the FastLine.
            }
        }

        /// <summary>
        /// Shared path for every AddData variant. Each sample is turned into a double by the given
        /// scale function, and the batch for each known trace is passed to the trace tool with its
        /// start time in axis units.
        /// </summary>
        private void AddDataInternal<T>(long timeStamp,
                                        Dictionary<int, T[]> data,
                                        DelegateScaleData<T> ScaleFunction) where T : IConvertible
        {
            // While paused, incoming batches are discarded, not buffered, so data from the paused
            // period never appears.
            if (Pause)
            {
                return;
            }

            // Repainting is switched off for the whole batch so each trace addition does not
            // trigger its own paint. One Invalidate follows at the end.
            tChart.AutoRepaint = false;
            try
            {
            foreach (int traceID in data.Keys)
            {
                // Dictionary keys with no matching trace are skipped without error.
                if (Traces.ContainsKey(traceID))
                {
                    //update scope depending on been time & span
                    long stamp_max = timeStamp + data[traceID].Length * this.Settings.Tick;
                    long stamp_min = stamp_max - this.Settings.XAxesSpan;
                    if (this.Settings.UpdateXAxes && (stamp_max > this.tChart.Axes.Bottom.Maximum / this.Settings.XAxisUnitFactor))
                    {
                        this.SetBottomAxesMinMax(stamp_min * this.Settings.XAxisUnitFactor, (stamp_min + this.Settings.XAxesSpan) * this.Settings.XAxisUnitFactor);
                        NotifyAxisMinMaxChanged();
                    }

                    // The start of the batch is passed in axis units. The trace tool spreads the
                    // samples from there.
                    double startPoint = timeStamp * this.Settings.XAxisUnitFactor;
                    double[] dataDouble = Array.ConvertAll(data[traceID], x => ScaleFunction(traceID, x));
                    this.Traces.AddData(traceID, dataDouble, startPoint);
                }
            }
            }
            finally
            {
                tChart.AutoRepaint = true;
            }
            tChart.Invalidate();
            // Runs once, on the first batch that passes the pause check, and enables the Y zoom
            // buttons.
            if (this.noData)
            {
                EnableZoom();
                this.noData = false;
            }
        }

        /// <summary>
        /// Result = sample * YAxisUnitFactor. ScaleAndConvertData also multiplies by the trace's
        /// ConversionFactor. For example, a raw value of 512 with conversion 0.01 and a Y factor of
        /// 1000 gives 5120. The trace id is looked up in SettingsTrace, so the id must have a
        /// settings entry there.
        /// </summary>
        private double ScaleData<T>(int id, T data) where T : IConvertible
        {
            return data.ToDouble(CultureInfo.InvariantCulture) * Settings.YAxisUnitFactor;
        }
        private double ScaleAndConvertData<T>(int id, T data) where T : IConvertible
        {
            return data.ToDouble(CultureInfo.InvariantCulture) * Settings.SettingsTrace[id].ConversionFactor * Settings.YAxisUnitFactor;
        }

        /// <summary>
        /// Removes all traces, markers, cursors, ColorLines and annotations from the scope.
        /// </summary>
        public void RemoveAll()
        {
            if (this.InvokeRequired)
            {
                BeginInvoke(new DelegateRemoveAll(RemoveAll), new object[] { });
                return;
            }
            // Traces, markers, annotations and color lines are cleared. Cursors and intervals are
            // not cleared by this method. The legend is hidden and scrolled back to its first
            // entry.
            this.Traces.RemoveTraces();
            this.Markers.RemoveMarkerEntities();
            this.Annotations.RemoveAnnotations();
            this.ColorLines.RemoveLines();

            this.tChart.Legend.Visible = false;
            this.tChart.Legend.FirstValue = 0;
        }



        #endregion

        #region Event Handlers

        /// <summary>
        /// Called after the control is loaded.
        /// </summary>
        private void OnFormLoad(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Enables the zoom tool strip buttons. Called when data is entered the first time.
        /// </summary>
        private void EnableZoom()
        {
           this.toolStripButtonAdjustSignal.Enabled = true;
           this.toolStripButtonYZoomIn.Enabled      = true;
           this.toolStripButtonYZoomOut.Enabled     = true;
        }

        /// <summary>
        /// Configure TeeChart
        /// </summary>
        private void InitializeChart()
        {
            // Verdana 8 is applied through SetFont and replaces the Arial fonts set in the
            // designer code for axes, header and legend.
            Font font = new Font(new FontFamily("Verdana"),8);
            this.SetFont(font);
            this.tChart.Graphics3D.BufferStyle = BufferStyle.DoubleBuffer;
            this.tChart.Aspect.View3D = false;
            this.tChart.Aspect.ClipPoints = true;
            // The chart's own zoom history is off. Zoom states are kept by the ZoomTool, which is
            // fed from the Zoomed and UndoneZoom events.
            this.tChart.Zoom.History = false;

            // Panel
            this.tChart.Panel.Color = SystemColors.Control;
            this.tChart.Panel.Pen.UseStyling = false;
            this.tChart.Panel.Bevel.Inner = BevelStyles.None;
            this.tChart.Panel.Bevel.Outer = BevelStyles.None;

            // Back Wall
            this.tChart.Walls.Visible = true;
            this.tChart.Walls.Back.Visible = true;
            this.tChart.Walls.Back.Color = Color.White;
            this.tChart.Walls.Back.Transparent = false;
            this.tChart.Chart.Walls.Back.Pen.Visible = true;
            this.tChart.Chart.Walls.Back.Pen.Color = Color.Black;
            this.tChart.Chart.Walls.Back.Pen.Width = 1;

            // Header
            this.tChart.Header.Visible = false;

            // Legend
            this.LegendVisible = false;
            this.tChart.Legend.ResizeChart = true;
            this.tChart.Legend.Alignment = LegendAlignments.Right;
            this.tChart.Legend.LegendStyle = LegendStyles.Auto;
            // Legend checkboxes let the user toggle series visibility. OnLegendClicked reports
            // each toggle through EvtLegendClicked.
            this.tChart.Legend.CheckBoxes = true;

            // Panning
            this.tChart.Panning.Allow = ScrollModes.Both;
            this.tChart.Panning.MouseButton = MouseButtons.Right;

            // Left Axes
            this.tChart.Axes.Left.Title.Visible = true;
            this.tChart.Axes.Left.Title.Text = Settings.LabelYAxes;
            this.tChart.Axes.Left.AxisPen.UseStyling = false;
            this.tChart.Axes.Left.Grid.UseStyling = false;


            // Force calling SetMinMax of Axes.Left to initialize min/max correctly.
            this.SetLeftAxesMinMax(Settings.YAxesMin * Settings.YAxisUnitFactor, Settings.YAxesMax * Settings.YAxisUnitFactor);
            NotifyAxisMinMaxChanged();

            // Bottom Axes
            this.tChart.Axes.Bottom.Title.Visible = true;
            this.tChart.Axes.Bottom.Title.Text = Settings.LabelXAxes;
            this.tChart.Axes.Bottom.AxisPen.UseStyling = false;
            this.tChart.Axes.Bottom.Grid.UseStyling = false;

            // Force calling SetMinMax of Axes.Bottom to initialize min/max correctly
            this.SetBottomAxesMinMax(0, this.Settings.XAxesSpan * Settings.XAxisUnitFactor);
            NotifyAxisMinMaxChanged();

            // Every paint runs between these two handlers, which hold the paint mutex for the
            // duration of the draw.
            this.tChart.BeforeDraw += this.BeforeDraw;
            this.tChart.AfterDraw  += this.AfterDraw;
        }

        /// <summary>
        /// Picks a label step of 1, 2 or 5 times a power of ten. It aims for one label per 145
        /// pixels of control width, using the current bottom range. Example: range 10 and width 580
        /// give 2.5; log10 floors to 0, so the magnitude is 1, and 2.5 &gt; 2 yields 2. A zero
        /// range yields an increment of 0.
        /// </summary>
        internal double ComputeXAxesIncrement()
        {
            double incr = (this.tChart.Axes.Bottom.Maximum - this.tChart.Axes.Bottom.Minimum) / (this.Width / 145.0);
            double magnitude = Math.Pow(10.0, -Math.Floor(Math.Log10(incr)));
            double leadingdigit = 1.0f;

            if (incr * magnitude > 5.0f)
            {
                leadingdigit = 5.0f;
            }
            else if (incr * magnitude > 2.0f)
            {
                leadingdigit = 2.0f;
            }
            return leadingdigit / magnitude;
        }

        /// <summary>
        /// Call if toolstrip button to zoom out is called.
        /// </summary>
        private void OnToolStripButtonYZoomOut(object sender, EventArgs e)
        {
            Zoom.YZoomOut();
        }

        /// <summary>
        /// Call if toolstrip button to zoom in is called.
        /// </summary>
        private void OnToolStripButtonYZoomIn(object sender, EventArgs e)
        {
            Zoom.YZoomIn();
        }

        /// <summary>
        /// Call if toolstrip value of toolstrip x axes selection (NUD) control was changed. Adjust signal.
        /// </summary>
        private void OnToolStripNumericUpDownXAxesValueChanged(object sender, EventArgs e)
        {
            // In pre/post style the bottom axis runs from -pre to post, and the last zoom entry is
            // overwritten to match. In span style a value of 0 is pushed back to 1, which
            // re-enters this handler. Any other value is stored as the raw span.
            if (Style == enStyle.FastLinePrePost)
            {
                //Set Min/Max of Bottom x axes
                this.SetBottomAxesMinMax(-(double)toolStripNumericUpDownPre.NumericUpDownControl.Value, (double)toolStripNumericUpDownPost.NumericUpDownControl.Value);
                NotifyAxisMinMaxChanged();

                //Modify zoom info (overwrite last currrent view with new one).
                Zoom.ModifyLastXAxis(-(double)toolStripNumericUpDownPre.NumericUpDownControl.Value, (double)toolStripNumericUpDownPost.NumericUpDownControl.Value);
            }
            else
            {
                if (toolStripNumericUpDownXSpan.NumericUpDownControl.Value == 0)
                {
                    SetNuDValueAdjustMinMax(toolStripNumericUpDownXSpan.NumericUpDownControl, 1);
                }
                else
                {
                    // Axis units are converted back to raw ticks, and the cast truncates. For
                    // example, a value of 5 with a factor of 0.001 stores 5000.
                    Settings.XAxesSpan = (long)((double)this.toolStripNumericUpDownXSpan.NumericUpDownControl.Value / Settings.XAxisUnitFactor);
                }
            }

            // The span or window has just changed, so the label step is recomputed for the new
            // range before the chart is repainted.
            this.tChart.Axes.Bottom.Increment = this.ComputeXAxesIncrement();
            tChart.Invalidate();
        }

        /// <summary>
        /// Call if toolstrip button to adjust signal is called.
        /// </summary>
        private void OnToolStripButtonAdjustSignalClick(object sender, EventArgs e)
        {
           Zoom.YAdjustSignal();
        }

        /// <summary>
        /// Call if toolstrip button to start or stop the scope is called. Adjust scope.
        /// </summary>
        private void OnToolStripButtonStartStopClick(object sender, EventArgs e)
        {
            // Only toggles the flag that AddDataInternal checks. The icon shows the action the
            // next click performs: Start while paused, Stop while running.
            this.Pause = !this.Pause;
            if (this.Pause)
            {
                toolStripButtonStartStop.Image = Resources.Start;
            }
            else
            {
                toolStripButtonStartStop.Image = Resources.Stop;
            }
        }

        /// <summary>
        /// Sizes the chosen TeeChart exporter and writes the image into the caller's stream at the
        /// stream's current position. A value outside the four enum members throws
        /// ArgumentException.
        /// </summary>
        public void ExportToStream(Stream stream, enImageFormat format, int width, int height)
        {
            switch (format)
            {
                case enImageFormat.bmp:
                    ((ImageExportFormat)this.tChart.Export.Image.Bitmap).Width = width;
                    ((ImageExportFormat)this.tChart.Export.Image.Bitmap).Height = height;
                    ((ImageExportFormat)this.tChart.Export.Image.Bitmap).Save(stream);
                    break;
                case enImageFormat.jpg:
                    ((ImageExportFormat)this.tChart.Export.Image.JPEG).Width = width;
                    ((ImageExportFormat)this.tChart.Export.Image.JPEG).Height = height;
                    ((ImageExportFormat)this.tChart.Export.Image.JPEG).Save(stream);
                    break;
                case enImageFormat.pdf:
                    ((ImageExportFormat)this.tChart.Export.Image.PDF).Width = width;
                    ((ImageExportFormat)this.tChart.Export.Image.PDF).Height = height;
                    ((ImageExportFormat)this.tChart.Export.Image.PDF).Save(stream);
                    break;
                case enImageFormat.png:
                    ((ImageExportFormat)this.tChart.Export.Image.PNG).Width = width;
                    ((ImageExportFormat)this.tChart.Export.Image.PNG).Height = height;
                    ((ImageExportFormat)this.tChart.Export.Image.PNG).Save(stream);
                    break;
                default:
                    throw new ArgumentException("Unknown format");
            }
        }

        public Image GetImage(enImageFormat format)
        {
            // Exports at the chart's current size. A GDI+ image from Image.FromStream needs its
            // stream kept open for the image's lifetime, which is why the memory stream is not
            // disposed here.
            MemoryStream ms = new MemoryStream();

            ExportToStream(ms, format, this.tChart.Width, this.tChart.Height);
            ms.Position = 0;
            return Image.FromStream(ms);
        }

        /// <summary>
        /// Builds the CSV in memory. The header has two columns, x then y, for each visible series.
        /// Rows run up to the longest visible series, and a series with fewer points leaves empty
        /// cells. Values are rounded to picounit resolution for the axis exponent and written with
        /// invariant culture.
        /// </summary>
        public string GetData()
        {
            // a memory stream to keep file content
            Stream ms = new MemoryStream();

            // a writer to write the stream
            var writer = new StreamWriter(ms);

            // create the header line
            string header = "";
            int seriesMaxLength = 0;
            foreach (Series series in this.tChart.Chart.Series)
            {
                if(series.Visible){
                    // A comma separates the column pairs of successive series. Each pair is the
                    // series title followed by the x or y axis label.
                    if (header != "")header += ",";
                    header += series.Title + " " + Settings.LabelXAxes + "," + series.Title + " " + Settings.LabelYAxes;

                    if(series.XValues.Count > seriesMaxLength){
                        seriesMaxLength = series.XValues.Count;
                    }
                }
            }

            writer.Write(header);

            // create the data
            for (int i = 0; i < seriesMaxLength; i++)
            {
                // create next line
                writer.Write("\n");

                bool bFirstDone = true;
                foreach (Series series in this.tChart.Chart.Series)
                {
                    if (!series.Visible) continue;

                    // write delimiter
                    if (!bFirstDone) writer.Write(",");

                    // write x value
                    if (series.XValues.Count > i)
                    {
                        double value = series.XValues[i];
                        // round value to s picos if float is used and value is not zero.
                        if (Settings.XAxesUnit.Exponent > -12)
                        {
                            int exponent = 12 + Settings.XAxesUnit.Exponent;
                            value = value * Math.Pow(10, exponent);
                            value = Math.Round(value, MidpointRounding.AwayFromZero);
                            value = value / Math.Pow(10, exponent);
                        }
                        else
                        {
                            value = Math.Round(value, MidpointRounding.AwayFromZero);
                        }
                        writer.Write(value.ToString(CultureInfo.InvariantCulture));
                    }

                    // write delimiter
                    writer.Write(",");

                    // write y value
                    if (series.YValues.Count > i)
                    {
                        double value = series.YValues[i];
                        // round value to s picos if float is used and value is not zero.
                        if (Settings.YAxesUnit.Exponent > -12)
                        {
                            int exponent = 12 + Settings.YAxesUnit.Exponent;
                            value = value * Math.Pow(10, exponent);
                            value = Math.Round(value, MidpointRounding.AwayFromZero);
                            value = value / Math.Pow(10, exponent);
                        }
                        else
                        {
                            value = Math.Round(value, MidpointRounding.AwayFromZero);
                        }
                        writer.Write(value.ToString(CultureInfo.InvariantCulture));
                    }
                    bFirstDone = false;
                }
            }
            // push to the stream
            writer.Flush();

            // string to return
            var reader = new StreamReader(ms);
            // you might need to reset the position of the stream to 0
            ms.Position = 0;
            // test the output
            string content = reader.ReadToEnd();
            // Closing the writer also closes the memory stream underneath it, so both are closed
            // only after the content has been read.
            writer.Close();
            reader.Close();
            return content;
        }

        private void OnToolStripButtonExportClick(object sender, EventArgs e)
        {
            // FilterIndex is 1-based and follows the filter order: 1 csv, 2 bmp, 3 jpg, 4 png. A
            // failure while writing is shown to the user.
            var dialog = new SaveFileDialog();
            string filter = "Data (*.csv)|*.csv";
            filter += "|Image (*.bmp)|*.bmp";
            filter += "|Image (*.jpg)|*.jpg";
            filter += "|Image (*.png)|*.png";
            dialog.Filter = filter;

            if (dialog.ShowDialog() == DialogResult.OK)
            {
                if (dialog.FileName != "")
                {
                    try
                    {
                        switch (dialog.FilterIndex)
                        {
                            case (2):
                                {
                                    using (Image image = GetImage(enImageFormat.bmp)) image.Save(dialog.FileName);
                                    break;
                                }
                            case (3):
                                {
                                    using (Image image = GetImage(enImageFormat.jpg)) image.Save(dialog.FileName);
                                    break;
                                }
                            case (4):
                                {
                                    using (Image image = GetImage(enImageFormat.png)) image.Save(dialog.FileName);
                                    break;
                                }
                            case (1):
                                {
                                    // The CSV is written as UTF-8 and overwrites any existing
                                    // file, and with Encoding.UTF8 the StreamWriter puts a byte
                                    // order mark at the start.
                                    StreamWriter streamWriter = new StreamWriter(dialog.FileName, false, Encoding.UTF8);
                                    streamWriter.Write(GetData());
                                    streamWriter.Flush();
                                    streamWriter.Close();
                                    break;
                                }
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Could not export " + dialog.FileName + ": " + ex.Message);
                    }
                }
            }
        }

        #endregion

        #region Callback Functions

        /// <summary>
        /// When the settings range changes, the left axis is set to the settings minimum and
        /// maximum scaled by the Y unit factor.
        /// </summary>
        private void OnSettingsEvtYAxesMinMax(SettingsFastLine.ResetEventArgs obj)
        {
            SetLeftAxesMinMax(Settings.YAxesMin * Settings.YAxisUnitFactor, Settings.YAxesMax * Settings.YAxisUnitFactor);
            NotifyAxisMinMaxChanged();
        }

        private void OnSettingsEvtXAxesSpan(SettingsFastLine.ResetEventArgs obj)
        {
            // Keeps the current left edge and extends the window to the new span, then recomputes
            // the label step for the new range.
            var xmin = this.tChart.Axes.Bottom.Minimum;
            this.SetBottomAxesMinMax(xmin, xmin + Settings.XAxesSpan * Settings.XAxisUnitFactor);
            NotifyAxisMinMaxChanged();
            this.tChart.Axes.Bottom.Increment = this.ComputeXAxesIncrement();
            this.tChart.Invalidate();
        }

        private void OnSettingsEvtXAxesUnit(SettingsFastLine.ResetEventArgs obj)
        {
            this.tChart.Axes.Bottom.Title.Text = obj.Settings.LabelXAxes;
        }

        private void OnSettingsEvtYAxesUnit(SettingsFastLine.ResetEventArgs obj)
        {
            this.tChart.Axes.Left.Title.Text = obj.Settings.LabelYAxes;
        }

        /// <summary>
        /// A signal unit change alters the Y label text, so the left axis title is refreshed from
        /// the settings.
        /// </summary>
        private void OnSettingsEvtSignalUnit(SettingsFastLine.ResetEventArgs obj)
        {
            this.tChart.Axes.Left.Title.Text = obj.Settings.LabelYAxes;
        }
        private void OnSettingsEvtReset(SettingsFastLine.ResetEventArgs obj)
        {
            // Reset keeps the current x minimum, rebuilds the bottom window from the settings span
            // and re-syncs the toolstrip controls of the current style, then restores the Y range
            // from the settings.
            var xmin = this.tChart.Axes.Bottom.Minimum;
            this.SetBottomAxesMinMax(xmin, xmin + Settings.XAxesSpan * Settings.XAxisUnitFactor);
            this.tChart.Axes.Left.Title.Text = obj.Settings.LabelYAxes;

            if (this.Style == enStyle.FastLineTimeSpan)
            {
                decimal NuDValue = (decimal)(obj.Settings.XAxesSpan * Settings.XAxisUnitFactor);

                SetNuDValueAdjustMinMax(toolStripNumericUpDownXSpan.NumericUpDownControl, NuDValue);
            }
            else if (this.Style == enStyle.FastLinePrePost)
            {
                // xmin = timestamp of first dataset received
                SetNuDValueAdjustMinMax(toolStripNumericUpDownPre.NumericUpDownControl, (decimal)-xmin);
                SetNuDValueAdjustMinMax(toolStripNumericUpDownPost.NumericUpDownControl, (decimal)(xmin + Settings.XAxesSpan * Settings.XAxisUnitFactor));
            }

            SetLeftAxesMinMax(Settings.YAxesMin * Settings.YAxisUnitFactor, Settings.YAxesMax * Settings.YAxisUnitFactor);
            NotifyAxisMinMaxChanged();
        }

        /// <summary>
        /// Assigning a NumericUpDown value outside its limits throws ArgumentOutOfRangeException,
        /// so the limits are widened first. For example, with limits 1..30 a value of 45 raises the
        /// maximum to 45. The limits are never narrowed here.
        /// </summary>
        private void SetNuDValueAdjustMinMax(NumericUpDown nud, decimal value)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new DelegateSetNuDValue(SetNuDValueAdjustMinMax), new object[] { nud, value });
                return;
            }

            if (value < nud.Minimum)
            {
                nud.Minimum = value;
            }

            if (value > nud.Maximum)
            {
                nud.Maximum = value;
            }

            nud.Value = value;
        }

        private void OnSizeChanged(object sender, EventArgs e)
        {
            // Resizing changes the pixel width the label step is based on, so the increment is
            // recomputed.
            this.tChart.Axes.Bottom.Increment = this.ComputeXAxesIncrement();
        }

        private void BeforeDraw(object sender, Graphics3D g)
        {
            // The mutex is taken before annotations and Y labels are laid out, and it stays held
            // through the whole draw until AfterDraw releases it on the same thread.
            this.paintRemoveMutex.WaitOne();
            // update annotations / labels:
            Annotations.PositionAnnotations();
            Annotations.CompressAnnotations();
            Traces.MakeYAxisLabels();
        }

        /// <summary>
        /// firstDraw triggers one extra repaint after the first draw. noData stays true until the
        /// first batch of data arrives.
        /// </summary>
        private bool firstDraw = true;
        private bool noData = true;
        private void AfterDraw(object sender, Graphics3D g)
        {
            // Releases the mutex taken in BeforeDraw. The two handlers must stay paired, or the
            // next wait blocks forever.
            this.paintRemoveMutex.ReleaseMutex();

            if (this.firstDraw)
            {
                // WORKAROUND:
                // For unknown reasons, the axis titles are only shown in the export from TeeChart.
                // Therefore, we simply invalidate the form after the first draw, and make
                // the channel name / label / unit visible again.
                this.firstDraw = false;
                tChart.Invalidate();
            }
        }

        private delegate void AddControlDelegate(ToolStripItem c);
        /// <summary>
        /// Invoke is used here rather than BeginInvoke, so the item is already in the strip when
        /// the call returns.
        /// </summary>
        public void AddControlToToolStrip(ToolStripItem c)
        {
            if (this.InvokeRequired)
            {
                Invoke(new AddControlDelegate(AddControlToToolStrip), new object[] { c });
                return;
            }
            toolStripFastLine.Items.Add(c);
        }

        private delegate void RemoveControlDelegate(ToolStripItem c);
        public void RemoveControlFromToolStrip(ToolStripItem c)
        {
            if (this.InvokeRequired)
            {
                Invoke(new RemoveControlDelegate(RemoveControlFromToolStrip), new object[] { c });
                return;
            }
            toolStripFastLine.Items.Remove(c);
        }

        /// <summary>
        /// If the scope is supposed to be resized, suspend painting untill everything is resized.
        /// </summary>
        public void SuspendPaint()
        {
            // Blocks until any paint in progress finishes, then holds off further painting.
            // ResumePaint must be called once, from the same thread, for each SuspendPaint.
            this.paintRemoveMutex.WaitOne();
        }

        /// <summary>
        /// If the scope is supposed to be resized, resume painting after everything has been resized.
        /// </summary>
        public void ResumePaint()
        {
            this.paintRemoveMutex.ReleaseMutex();
        }

        private delegate void DelegateResetLegend();
        public void ResetLegend()
        {
            if (this.InvokeRequired)
            {
                Invoke(new DelegateResetLegend(ResetLegend));
                return;
            }
            // Only scrolls the legend back to its first entry. Visibility and entries are
            // unchanged.
            tChart.Legend.FirstValue = 0;
        }

        private void NotifyAxisMinMaxChanged()
        {
            // only notify if there is a receiver
            this.EvtAxisMinMaxChanged?.Invoke();
        }

        public void SetFont(Font font)
        {
            // Each chart element gets its own ChartFont built from the same Font, for axis labels
            // and titles, header and legend.
            this.tChart.Axes.Bottom.Labels.Font = new ChartFont(this.tChart.Chart, font);
            this.tChart.Axes.Bottom.Title.Font = new ChartFont(this.tChart.Chart, font);
            this.tChart.Axes.Left.Labels.Font = new ChartFont(this.tChart.Chart, font);
            this.tChart.Axes.Left.Title.Font = new ChartFont(this.tChart.Chart, font);
            this.tChart.Header.Font = new ChartFont(this.tChart.Chart, font);
            this.tChart.Legend.Font = new ChartFont(this.tChart.Chart, font);
        }

        private delegate void DelegateSetNudLimits(ToolStripNumericUpDown nud, decimal minimum, decimal maximum);
        /// <summary>
        /// Moves the limits in an order that never leaves the minimum above the maximum. For
        /// example, with current limits 0..100 and new limits 200..300, the maximum is first raised
        /// to 200, then the minimum becomes 200 and the maximum 300. Equal limits are allowed; a
        /// minimum above the maximum throws ArgumentException.
        /// </summary>
        void SetNumericUpDownLimits(ToolStripNumericUpDown nud, decimal minimum, decimal maximum)
        {
            if (this.InvokeRequired)
            {
                Invoke(new DelegateSetNudLimits(SetNumericUpDownLimits), new object[] { nud, minimum, maximum });
                return;
            }

            if (minimum > maximum)
            {
                throw new ArgumentException("Minimum needs to be smaller than maximum!");
            }
            // adjust max value if it is smaller than new minimum
            if (nud.Maximum < minimum)
            {
                nud.Maximum = minimum;
            }
            // adjust min value if it is bigger than new maximum
            if (nud.Minimum > maximum)
            {
                nud.Minimum = maximum;
            }
            // set min and max
            nud.Minimum = minimum;
            nud.Maximum = maximum;
        }
        /// <summary>
        /// Set limiting values of NUD control to select the visible duration on x axis.
        /// </summary>
        public void SetNumericUpDownDurationLimits(decimal minimum, decimal maximum)
        {
            // Limits for the span control, in x axis units as that control displays them.
            SetNumericUpDownLimits(this.toolStripNumericUpDownXSpan, minimum, maximum);
        }

        /// <summary>
        /// Set limiting values of NUD control to select the pre duration.
        /// </summary>
        public void SetNumericUpDownPreLimits(decimal minimum, decimal maximum)
        {
            SetNumericUpDownLimits(this.toolStripNumericUpDownPre, minimum, maximum);
        }

        /// <summary>
        /// Set limiting values of NUD control to select the post duration.
        /// </summary>
        public void SetNumericUpDownPostLimits(decimal minimum, decimal maximum)
        {
            SetNumericUpDownLimits(this.toolStripNumericUpDownPost, minimum, maximum);
        }

        internal void SetBottomAxesMinMax(double min, double max)
        {
            // The range change waits for any paint in progress, so a draw never sees half-updated
            // axes. A draw handler on the owning thread can call this without blocking, because
            // the mutex lets its owner re-acquire it.
            this.paintRemoveMutex.WaitOne();
            this.tChart.Axes.Bottom.SetMinMax(min, max);
            this.paintRemoveMutex.ReleaseMutex();
        }

        internal void SetLeftAxesMinMax(double min, double max)
        {
            this.paintRemoveMutex.WaitOne();
            // Same locking as the bottom axis, used by SetYAxisMinMax, InitializeChart and the
            // settings callbacks.
            this.tChart.Axes.Left.SetMinMax(min, max);
            this.paintRemoveMutex.ReleaseMutex();
        }

        #endregion
    }
}
