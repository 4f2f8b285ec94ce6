/*
 * A user control that plots one time-stamped spike-rate trace (Spikes/s) on a FastLine chart, with
 * one red horizontal cursor and any number of marker entities. The constructor builds, configures
 * and starts the chart with fixed ids and axis settings. Callers then feed it through AddData,
 * AddMarker(int, long), SetCursor, Clear and Start, each of which moves onto the UI thread with
 * Invoke. Cursor-change events from the chart are passed on unchanged through EvtCursorChanged.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Branelor.DataStream;
using Branelor.TChart.FastLine;
using static Branelor.TChart.FastLine.CursorTool;
using static Branelor.TChart.FastLine.MarkerTool;
using Branelor.CMOS.Tools;


namespace Branelor.CMOS.SpikeTool
{
    public partial class SpikeToolEventUIView : UserControl
    {
        private FastLine plot;
        /// <summary>
        /// These ids are the keys for the plot, its single trace and its single cursor inside the
        /// chart's collections.
        /// </summary>
        private int plotID = 1;
        private int traceID = 1;
        private int cursorID = 1;
        private int markerID1 = 1;
        private int markerID2 = 2;

        public event Action<CursorEventArgs> EvtCursorChanged;

        public SpikeToolEventUIView()
        {
            InitializeComponent();

            plot = new FastLine(plotID, FastLine.enStyle.FastLineTimeSpan);
            plot.ToolStripVisible = true;
            plot.Dock = DockStyle.Fill;
            // The chart starts disabled, and only Enable(true) turns it on.
            plot.Enabled = false;
            plot.LegendVisible = false;
            plot.Traces.AddTrace(traceID);
            plot.Settings.Tick = 1;
            plot.Settings.SettingsTrace[traceID].ConversionFactor = 1;
            plot.Settings.EnforceYAxesLabel = "Spikes/s"; // Not localized, because this is a Unit symbol
            plot.Settings.SignalUnit = new Unit(enUnit.NoUnit);
            plot.Settings.YAxesUnit = new Unit(enUnit.NoUnit);
            // Sample time stamps are in microseconds (seconds with exponent -6), while the X axis
            // is labeled in seconds.
            plot.Settings.SignalTimeUnit = new Unit(enUnit.s, -6);
            plot.Settings.XAxesUnit = new Unit(enUnit.s);

            plot.Cursors.AddCursor(cursorID, CursorTool.enCursorStyle.Horizontal, System.Drawing.Drawing2D.DashStyle.Solid);
            plot.Cursors.SetCursorColor(cursorID, Color.Red);
            plot.Cursors.EvtCursorChanged += OnCursorsEvtCursorChanged;
            
            // In the same microsecond units, 3.6E9 is one hour, and the XSpan of 10,000,000 set
            // below is 10 seconds.
            plot.ToolStripXSpanMaximum = 3.6E9M; // 1 hour
            plot.SetXAxisMinimum(0);
            plot.XSpan(10000000L);
            // The Y range is fixed at 0 to 1000 spikes per second.
            plot.SetYAxisMinMax(0.0, 1000.0); // Not localized, bacause calculation is not
            plot.YAxisLabel = "Spikes/s";

            plot.Start();

            panel.Controls.Add(plot);
        }

        /// <summary>
        /// Adds a marker entity with the given color and pointer style
        /// </summary>
        /// <param name="id"></param>
        /// <param name="color"></param>
        /// <param name="style"></param>
        public void AddMarker(int id, Color color, MarkerTool.enPointerStyle style)
        {
            // Creates an entity with no points; timestamps are added later through AddMarker(int,
            // long) under the same id. Unlike the other public methods, this overload does not
            // marshal to the UI thread.
            plot.Markers.AddNewMarkerEntity(id, new List<int>());
            plot.Markers.SetMarkerEntityColor(id, color);
            plot.Markers.SetMarkerEntityPointer(id, style, new Size(4, 4));
            plot.Markers.SetMarkerEntityPosition(id, MarkerTool.enMarkerPos.Center);
        }

        //+
        public void SetCursor(int threshold)
        {
            if (this.InvokeRequired)
            {
                Invoke(new DelegateSetCursor(SetCursor), new object[] { threshold });
            }
            else
            {
                // The threshold is placed in Y-axis units, which are spikes per second.
                plot.Cursors.SetCursorY(cursorID, threshold);
            }
        }
        private delegate void DelegateSetCursor(int threshold);

        private void OnCursorsEvtCursorChanged(CursorEventArgs obj)
        {
            // With no subscribers the event is dropped.
            if (EvtCursorChanged != null)
                EvtCursorChanged(obj);
        }

        //+
        public void AddMarker(int markerID, long timeStamp)
        {
            if (this.InvokeRequired)
            {
                Invoke(new DelegateAddMarker(AddMarker), new object[] { markerID, timeStamp });
            }
            else
            {
                // The timestamp uses the same microsecond units as AddData.
                plot.Markers.AddMarker(markerID, timeStamp);
            }
        }
        private delegate void DelegateAddMarker(int markerID, long timeStamp);

        //+
        public void AddData(long timeStamp, int value)
        {
            if (this.InvokeRequired)
            {
                Invoke(new DelegateAddData(AddData), new object[] { timeStamp, value });
            }
            else
            {
                // Each call adds a single sample, wrapped in a one-element array, to the only
                // trace.
                plot.AddData(traceID, timeStamp, new int[] { value });
            }
        }
        private delegate void DelegateAddData(long timeStamp, int value);

        //+
        public void Clear()
        {
            if (this.InvokeRequired)
            {
                Invoke(new DelegateClearPlot(Clear));
            }
            else
            {
                // Clear removes both the trace data and all markers, while Start keeps the
                // markers.
                plot.Traces.ClearData();
                plot.Markers.ClearMarkers();
            }
        }
        private delegate void DelegateClearPlot();

        //+
        public void Start()
        {
            if (this.InvokeRequired)
            {
                Invoke(new DelegateStart(Start));
            }
            else
            {
                // Old samples are cleared before the chart is restarted, so the new run begins
                // empty.
                plot.Traces.ClearData();
                plot.Start();
            }
        }
        private delegate void DelegateStart();

        //+
        public void Enable(bool enable)
        {
            if (this.InvokeRequired)
            {
                Invoke(new DelegateEnable(Enable), new object[] { enable });
            }
            else
            {
                Enabled = enable;
                // The control and the chart are switched together.
                plot.Enabled = enable;
            }
        }
        private delegate void DelegateEnable(bool enable);


    }
}
