/*
 * Keeps per-channel sample buffers, spike markers and overlaid waveforms behind one lock, fed by
 * public methods that may run on any thread. Every change sets a dirty flag; a 50 ms UI timer
 * reads and clears it and invalidates the plot panel, whose paint handler splits the panel into a
 * grid of cells and draws each channel either as one min/max stroke per pixel column or as
 * overlaid waveforms, all scaled by the shared YRange. Mouse clicks and tool strip buttons change
 * selection, exclusion, span and mode, and raise events after the lock is released. SetGridLayout
 * clears the channels, so AddChannel calls must follow it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Branelor.MeaTrace
{
    /// <summary>
    /// Multi-trace view: one small plot per channel, laid out on a grid. Shows either the continuous
    /// data of each channel (the last XSpan µs, raw samples × conversion factor) with spike markers,
    /// or the overlaid waveforms (already converted) of the last XSpan µs. All y axes share one range.
    /// Data and layout calls may come from any thread; the plots are redrawn by a UI timer.
    /// </summary>
    public class MeaTraces : UserControl
    {
        public enum enState
        {
            SELECTED,
            DESELECTED
        }

        /// <summary>
        /// Carries the selection state the channel has after the change, not the one it had before.
        /// </summary>
        public class ChannelClickedEventArgs : EventArgs
        {
            public int ChannelID { get; private set; }
            public enState State { get; private set; }
            public ChannelClickedEventArgs(int channelID, enState state)
            {
                ChannelID = channelID;
                State = state;
            }
        }

        public class DisplayModeEventArgs : EventArgs
        {
            public enDisplayMode DisplayMode { get; private set; }
            public DisplayModeEventArgs(enDisplayMode displayMode)
            {
                DisplayMode = displayMode;
            }
        }

        public event EventHandler<DisplayModeEventArgs> EvtDisplayMode;
        public event EventHandler<ChannelClickedEventArgs> EvtChannelClicked;

        /// <summary>
        /// Samples hold raw values oldest first, Markers hold time stamps, and Overlays hold (time
        /// stamp, converted values) pairs in arrival order, which the trimming code relies on by
        /// dropping from the front.
        /// </summary>
        private class Channel
        {
            public string Label;
            public int Column;
            public int Row;
            public bool Selected;
            public bool Excluded;
            public List<short> Samples = new List<short>();
            /// <summary>
            /// long.MinValue means no data yet, so the first block at an ordinary time stamp fails
            /// the continuity test and starts a fresh trace.
            /// </summary>
            public long EndTimeStamp = long.MinValue; // time stamp of the sample after the last one
            public List<long> Markers = new List<long>();
            public List<Tuple<long, double[]>> Overlays = new List<Tuple<long, double[]>>();
        }

        /// <summary>
        /// Double buffering draws off screen before showing the result, and ResizeRedraw repaints
        /// the whole panel on resize so the grid is laid out again.
        /// </summary>
        private class PlotPanel : Panel
        {
            public PlotPanel()
            {
                DoubleBuffered = true;
                ResizeRedraw = true;
            }
        }

        /// <summary>
        /// Combo box items are built from these arrays in the same order, so a selected index maps
        /// straight back to a value; the default settings must appear here for the constructor's
        /// IndexOf lookups to find an item.
        /// </summary>
        private static readonly long[] xSpans = { 100000, 200000, 500000, 1000000, 2000000, 5000000 };
        private static readonly int[] overlayCounts = { 10, 20, 50, 100 };

        /// <summary>
        /// Guards the channel data, the grid size, the tick and conversion tables, Settings and
        /// dirty; C# locks are re-entrant, so locked methods can call GetTick or
        /// GetConversionFactor, which lock again.
        /// </summary>
        private readonly object sync = new object();
        private Dictionary<int, Channel> channels = new Dictionary<int, Channel>();
        /// <summary>
        /// Per-channel sample period in the time-stamp unit; channels not listed fall back to
        /// defaultTick.
        /// </summary>
        private Dictionary<int, long> ticks = new Dictionary<int, long>();
        /// <summary>
        /// Multiplier from raw samples to displayed units; channels not listed use 1.
        /// </summary>
        private Dictionary<int, long> conversionFactors = new Dictionary<int, long>();
        private long defaultTick = 50;
        /// <summary>
        /// Both stay at least 1, so cell sizes and click mapping never divide by zero.
        /// </summary>
        private int columns = 1;
        private int rows = 1;
        /// <summary>
        /// Set by any change that alters the picture; only the redraw timer clears it.
        /// </summary>
        private bool dirty;

        private ToolStrip toolStrip;
        private ToolStripButton toolStripButtonYZoomIn, toolStripButtonYZoomOut, toolStripButtonYAdjust;
        private ToolStripLabel toolStripLabelXSpan, toolStripLabelOverlayCount;
        private ToolStripComboBox toolStripComboBoxXSpan, toolStripComboBoxOverlayCount;
        private ToolStripButton toolStripButtonExclude, toolStripButtonSelectAll, toolStripButtonDeselectAll;
        private ToolStripButton toolStripButtonContinuous, toolStripButtonOverlay, toolStripButtonClearOverlay;
        private ToolStripSeparator toolStripSeparatorYAxis, toolStripSeparatorXSpan, toolStripSeparatorExclude;
        private ToolStripSeparator toolStripSeparatorSelect, toolStripSeparatorDisplayMode;
        private PlotPanel plotPanel;
        private Timer timerRedraw;

        public MeaTraceSettings Settings { get; private set; }

        /// <summary>Time range of an overlaid waveform (µs).</summary>
        public long OverlayInterval { get; set; }

        public MeaTraces()
        {
            Settings = new MeaTraceSettings();
            // The controls must exist before SetDisplayMode and the combo boxes are touched;
            // setting SelectedIndex fires the change handlers, which write the same values back
            // into Settings.
            InitializeComponent();
            Dock = DockStyle.Fill;
            SetDisplayMode(Settings.DisplayMode);
            toolStripComboBoxXSpan.SelectedIndex = Array.IndexOf(xSpans, Settings.XSpan);
            toolStripComboBoxOverlayCount.SelectedIndex = Array.IndexOf(overlayCounts, Settings.OverlayCount);
            // The timer starts last so no repaint is requested before the layout is complete.
            timerRedraw.Start();
        }

        #region Tool strip
        public bool ToolStripVisible
        {
            get { return toolStrip.Visible; }
            set { toolStrip.Visible = value; }
        }

        /// <summary>
        /// Each of these properties switches a group of items together; Available hides an item
        /// from the strip's layout, and the getter reads one item of the group as representative.
        /// </summary>
        public bool ToolStripYAxisControlsVisible
        {
            get { return toolStripButtonYAdjust.Available; }
            set { SetAvailable(value, toolStripButtonYZoomIn, toolStripButtonYZoomOut, toolStripButtonYAdjust, toolStripSeparatorYAxis); }
        }

        public bool ToolStripXSpanControlVisible
        {
            get { return toolStripComboBoxXSpan.Available; }
            set { SetAvailable(value, toolStripLabelXSpan, toolStripComboBoxXSpan, toolStripSeparatorXSpan); }
        }

        public bool ToolStripExcludeControlVisible
        {
            get { return toolStripButtonExclude.Available; }
            set { SetAvailable(value, toolStripButtonExclude, toolStripSeparatorExclude); }
        }

        public bool ToolStripSelectControlVisible
        {
            get { return toolStripButtonSelectAll.Available; }
            set { SetAvailable(value, toolStripButtonSelectAll, toolStripButtonDeselectAll, toolStripSeparatorSelect); }
        }

        public bool ToolStripSelectDisplayModeVisible
        {
            get { return toolStripButtonContinuous.Available; }
            set { SetAvailable(value, toolStripButtonContinuous, toolStripButtonOverlay, toolStripSeparatorDisplayMode); }
        }

        public bool ToolStripOverlayControlsVisible
        {
            get { return toolStripComboBoxOverlayCount.Available; }
            set { SetAvailable(value, toolStripLabelOverlayCount, toolStripComboBoxOverlayCount, toolStripButtonClearOverlay); }
        }

        private static void SetAvailable(bool available, params ToolStripItem[] items)
        {
            foreach (ToolStripItem item in items)
            {
                item.Available = available;
            }
        }
        #endregion

        public void SetDisplayMode(enDisplayMode mode)
        {
            lock (sync)
            {
                Settings.DisplayMode = mode;
                dirty = true;
            }
            // The two mode buttons act as a pair: exactly one is checked, matching the mode just
            // stored.
            toolStripButtonContinuous.Checked = mode == enDisplayMode.ContinuousData;
            toolStripButtonOverlay.Checked = mode == enDisplayMode.OverlayData;
        }

        /// <summary>
        /// Starts a new layout of columns × rows plots (channel positions 0..lastColumn, 0..lastRow);
        /// the channels are then placed with AddChannel.
        /// </summary>
        public void SetGridLayout(int columns, int rows, int lastColumn, int lastRow)
        {
            lock (sync)
            {
                // The grid is made large enough for the highest used position, e.g. columns 8 with
                // lastColumn 9 gives 10 columns.
                this.columns = Math.Max(1, Math.Max(columns, lastColumn + 1));
                this.rows = Math.Max(1, Math.Max(rows, lastRow + 1));
                // Old channels and their buffers are dropped; selection and exclusion start over
                // with the new layout.
                channels.Clear();
                dirty = true;
            }
        }

        public void AddChannel(int id, string label, int column, int row)
        {
            lock (sync)
            {
                // Adding an id that already exists replaces it with an empty channel, losing its
                // samples, markers and overlays.
                channels[id] = new Channel { Label = label, Column = column, Row = row };
                dirty = true;
            }
        }

        public void SetTick(int id, long tick)
        {
            lock (sync)
            {
                ticks[id] = tick;
            }
        }

        public void SetTick(long tick)
        {
            lock (sync)
            {
                defaultTick = tick;
                // The new default applies to every channel, so earlier per-channel ticks are
                // discarded.
                ticks.Clear();
            }
        }

        public void SetConversionFactor(int id, long conversionFactor)
        {
            lock (sync)
            {
                conversionFactors[id] = conversionFactor;
                // The factor scales the drawn amplitude, so the picture has to be redrawn.
                dirty = true;
            }
        }

        public string GetChannelLabel(int id)
        {
            lock (sync)
            {
                return channels.ContainsKey(id) ? channels[id].Label : "";
            }
        }

        public long GetConversionFactor(int id)
        {
            lock (sync)
            {
                return conversionFactors.ContainsKey(id) ? conversionFactors[id] : 1;
            }
        }

        public long GetTick(int id)
        {
            lock (sync)
            {
                return ticks.ContainsKey(id) ? ticks[id] : defaultTick;
            }
        }

        public void SetSelected(int id, bool selected)
        {
            lock (sync)
            {
                if (channels.ContainsKey(id))
                {
                    channels[id].Selected = selected;
                    dirty = true;
                }
            }
        }

        /// <summary>Appends raw samples starting at timeStamp; a gap or a jump back starts the trace anew.</summary>
        public void AddContinuousData(int id, short[] data, long timeStamp)
        {
            lock (sync)
            {
                if (!channels.ContainsKey(id))
                {
                    return;
                }
                Channel channel = channels[id];
                // The tick is read before the continuity check because it sets both the new end
                // time stamp and the buffer capacity.
                long tick = GetTick(id);
                // Continuity test, e.g. with tick 50 a 100-sample block at 0 ends at 5000; a next
                // block at 5000 is appended, one at 6000 or at 0 clears the old samples first.
                if (channel.EndTimeStamp != timeStamp)
                {
                    channel.Samples.Clear();
                }
                channel.Samples.AddRange(data);
                channel.EndTimeStamp = timeStamp + data.Length * tick;
                // Just enough samples to cover XSpan, e.g. 1 000 000 / 50 + 1 = 20 001; the oldest
                // ones beyond that are dropped.
                int capacity = (int)(Settings.XSpan / tick) + 1;
                if (channel.Samples.Count > capacity)
                {
                    channel.Samples.RemoveRange(0, channel.Samples.Count - capacity);
                }
                // Start of the visible window measured from the time of the last sample, e.g. end
                // 5000, tick 50, XSpan 1000 gives 3950; older markers can no longer be drawn.
                long windowStart = channel.EndTimeStamp - tick - Settings.XSpan;
                channel.Markers.RemoveAll(m => m < windowStart);
                dirty = true;
            }
        }

        public void NewMarker(int id, long timeStamp)
        {
            lock (sync)
            {
                if (channels.ContainsKey(id))
                {
                    channels[id].Markers.Add(timeStamp);
                    dirty = true;
                }
            }
        }

        public void AddConvertedOverlayData(int id, double[] data, long timeStamp)
        {
            lock (sync)
            {
                if (channels.ContainsKey(id))
                {
                    // Appending keeps the list ordered by arrival, which the count trim in
                    // RemoveOldOverlays needs to drop the oldest ones.
                    channels[id].Overlays.Add(Tuple.Create(timeStamp, data));
                    RemoveOldOverlays(channels[id], timeStamp);
                }
            }
        }

        /// <summary>Tells a channel the current time, so that its waveforms older than XSpan go.</summary>
        public void SetOverlayBufferTimeStamp(int id, long timeStamp)
        {
            lock (sync)
            {
                if (channels.ContainsKey(id))
                {
                    RemoveOldOverlays(channels[id], timeStamp);
                }
            }
        }

        private void RemoveOldOverlays(Channel channel, long timeStamp)
        {
            // Two trims: first by age against the given time, then by count keeping the newest,
            // e.g. with OverlayCount 50 and 53 waveforms the first 3 go.
            channel.Overlays.RemoveAll(o => o.Item1 < timeStamp - Settings.XSpan);
            if (channel.Overlays.Count > Settings.OverlayCount)
            {
                channel.Overlays.RemoveRange(0, channel.Overlays.Count - Settings.OverlayCount);
            }
            dirty = true;
        }

        public void ClearData()
        {
            lock (sync)
            {
                foreach (Channel channel in channels.Values)
                {
                    channel.Samples.Clear();
                    // Resetting the end time stamp makes the next block start a fresh trace even
                    // when its time stamp continues the old one.
                    channel.EndTimeStamp = long.MinValue;
                    channel.Markers.Clear();
                    channel.Overlays.Clear();
                }
                dirty = true;
            }
        }

        /// <summary>Fits the shared y range to the largest absolute value shown (+5 %).</summary>
        public void YAdjustAxes()
        {
            lock (sync)
            {
                double maxAbs = 0;
                foreach (KeyValuePair<int, Channel> pair in channels)
                {
                    if (pair.Value.Excluded)
                    {
                        continue;
                    }
                    if (Settings.DisplayMode == enDisplayMode.ContinuousData)
                    {
                        // Continuous samples are raw and need the channel's factor, while overlay
                        // values arrive already converted.
                        long factor = GetConversionFactor(pair.Key);
                        foreach (short sample in pair.Value.Samples)
                        {
                            maxAbs = Math.Max(maxAbs, Math.Abs((double)sample * factor));
                        }
                    }
                    else
                    {
                        foreach (Tuple<long, double[]> overlay in pair.Value.Overlays)
                        {
                            maxAbs = Math.Max(maxAbs, overlay.Item2.Max(v => Math.Abs(v)));
                        }
                    }
                }
                // With no nonzero value the range is left as it is, e.g. all-zero data keeps
                // YRange at 0; otherwise a peak of 200 gives a range of 210.
                if (maxAbs > 0)
                {
                    Settings.YRange = maxAbs * 1.05;
                    dirty = true;
                }
            }
        }

        public void YZoomOut()
        {
            lock (sync)
            {
                // Doubling the half range shrinks the traces; a range of 0 stays 0 until an
                // adjustment sets it.
                Settings.YRange *= 2;
                dirty = true;
            }
        }

        private void YZoomIn()
        {
            lock (sync)
            {
                Settings.YRange /= 2;
                dirty = true;
            }
        }

        #region Drawing
        private void OnPlotPanelPaint(object sender, PaintEventArgs e)
        {
            // While YRange is still 0 (the settings default) each paint tries to fit it to the
            // data; this runs before the lock is taken here, and YAdjustAxes takes it on its own.
            if (Settings.YRange <= 0)
            {
                YAdjustAxes();
            }
            e.Graphics.Clear(Color.White);
            lock (sync)
            {
                // Each channel gets one cell, e.g. an 800-pixel panel with 4 columns gives
                // 200-pixel cells, inset by 2 pixels on every side to a 196-pixel plot.
                float cellWidth = (float)plotPanel.ClientSize.Width / columns;
                float cellHeight = (float)plotPanel.ClientSize.Height / rows;
                foreach (KeyValuePair<int, Channel> pair in channels)
                {
                    Channel channel = pair.Value;
                    RectangleF plot = new RectangleF(channel.Column * cellWidth + 2, channel.Row * cellHeight + 2, cellWidth - 4, cellHeight - 4);
                    // Cells too small to hold a trace are skipped entirely, label included.
                    if (plot.Width < 2 || plot.Height < 2)
                    {
                        continue;
                    }
                    if (channel.Selected)
                    {
                        using (SolidBrush brush = new SolidBrush(Color.FromArgb(225, 235, 255)))
                        {
                            e.Graphics.FillRectangle(brush, plot);
                        }
                    }
                    e.Graphics.DrawRectangle(Pens.LightGray, plot.X, plot.Y, plot.Width, plot.Height);
                    e.Graphics.DrawLine(Pens.Gainsboro, plot.Left, plot.Top + plot.Height / 2, plot.Right, plot.Top + plot.Height / 2);
                    e.Graphics.DrawString(channel.Label, Font, channel.Excluded ? Brushes.Gray : Brushes.Black, plot.Location);
                    // Excluded channels keep their frame and grey label but no data, and nothing
                    // is plotted while no y range exists.
                    if (channel.Excluded || Settings.YRange <= 0)
                    {
                        continue;
                    }
                    // Clipping keeps values beyond the y range and markers from spilling into
                    // neighbouring cells.
                    e.Graphics.SetClip(plot);
                    if (Settings.DisplayMode == enDisplayMode.ContinuousData)
                    {
                        DrawContinuous(e.Graphics, channel, plot, GetTick(pair.Key), GetConversionFactor(pair.Key));
                    }
                    else
                    {
                        DrawOverlays(e.Graphics, channel, plot, GetTick(pair.Key));
                    }
                    e.Graphics.ResetClip();
                }
            }
        }

        private float ToY(RectangleF plot, double value)
        {
            // Zero sits on the centre line, +YRange at the top and -YRange at the bottom, e.g. top
            // 0, height 100, YRange 100 and value 50 give y 25.
            return (float)(plot.Top + plot.Height / 2 - value / Settings.YRange * plot.Height / 2);
        }

        // one vertical min/max stroke per pixel column, newest sample at the right edge
        private void DrawContinuous(Graphics g, Channel channel, RectangleF plot, long tick, long factor)
        {
            int n = channel.Samples.Count;
            int width = (int)plot.Width;
            List<PointF> points = new List<PointF>();
            int column = -1;
            double min = 0, max = 0;
            for (int i = 0; i <= n; i++)
            {
                // The pixel column comes from the sample's age, e.g. width 201, tick 50, XSpan 1
                // 000 000 and a sample 10 000 places back (age 500 000) lands in column 100; the
                // newest lands in column width-1, and the extra pass with i equal to n uses -1 to
                // flush the last column.
                int c = i < n ? (int)((1.0 - (double)(n - 1 - i) * tick / Settings.XSpan) * (width - 1)) : -1;
                double v = i < n ? (double)channel.Samples[i] * factor : 0;
                if (c != column)
                {
                    // The starting column of -1 produces no points, so the first real column is
                    // only opened, not drawn.
                    if (column >= 0)
                    {
                        // Maximum then minimum gives each column a vertical stroke, and DrawLines
                        // joins it to the next column's stroke.
                        points.Add(new PointF(plot.Left + column, ToY(plot, max)));
                        points.Add(new PointF(plot.Left + column, ToY(plot, min)));
                    }
                    column = c;
                    min = max = v;
                }
                else
                {
                    min = Math.Min(min, v);
                    max = Math.Max(max, v);
                }
            }
            // DrawLines needs at least two points, so an empty or one-column trace draws nothing.
            if (points.Count >= 2)
            {
                g.DrawLines(Pens.Black, points.ToArray());
            }
            foreach (long marker in channel.Markers)
            {
                // A marker's age counts back from the last sample, matching the sample columns, so
                // it sits above the sample with the same time stamp; markers outside the window
                // are skipped.
                double age = channel.EndTimeStamp - tick - marker;
                if (age >= 0 && age <= Settings.XSpan)
                {
                    float x = (float)(plot.Left + (1.0 - age / Settings.XSpan) * (width - 1));
                    g.FillPolygon(Brushes.Red, new[] { new PointF(x - 3, plot.Top), new PointF(x + 3, plot.Top), new PointF(x, plot.Top + 5) });
                }
            }
        }

        // waveforms over OverlayInterval, older ones light, the newest black
        private void DrawOverlays(Graphics g, Channel channel, RectangleF plot, long tick)
        {
            for (int o = 0; o < channel.Overlays.Count; o++)
            {
                double[] data = channel.Overlays[o].Item2;
                if (data.Length < 2)
                {
                    continue;
                }
                // Without an OverlayInterval the waveform's own duration is used, so it spans
                // almost the whole cell width.
                double interval = OverlayInterval > 0 ? OverlayInterval : (double)data.Length * tick;
                PointF[] points = new PointF[data.Length];
                for (int i = 0; i < data.Length; i++)
                {
                    // Sample i is placed at i·tick/interval of the width, e.g. interval 2000, tick
                    // 50 puts sample 20 at half the width.
                    points[i] = new PointF((float)(plot.Left + i * tick / interval * (plot.Width - 1)), ToY(plot, data[i]));
                }
                // The last waveform in the list is the newest and, drawn last, lies on top in
                // black.
                bool newest = o == channel.Overlays.Count - 1;
                using (Pen pen = new Pen(newest ? Color.Black : Color.FromArgb(60, Color.Blue)))
                {
                    g.DrawLines(pen, points);
                }
            }
        }

        private void OnTimerRedrawTick(object sender, EventArgs e)
        {
            bool redraw;
            lock (sync)
            {
                // Reading and clearing the flag together under the lock merges any number of
                // changes into at most one repaint per tick.
                redraw = dirty;
                dirty = false;
            }
            if (redraw)
            {
                plotPanel.Invalidate();
            }
        }
        #endregion

        #region UI event handlers
        private void OnPlotPanelMouseClick(object sender, MouseEventArgs e)
        {
            // Maps the click to a grid cell, e.g. width 800, 4 columns, X 450 gives 450·4/800 = 2;
            // only the first channel found in that cell is toggled.
            int column = e.X * columns / Math.Max(1, plotPanel.ClientSize.Width);
            int row = e.Y * rows / Math.Max(1, plotPanel.ClientSize.Height);
            ChannelClickedEventArgs clicked = null;
            lock (sync)
            {
                foreach (KeyValuePair<int, Channel> pair in channels)
                {
                    if (pair.Value.Column == column && pair.Value.Row == row)
                    {
                        pair.Value.Selected = !pair.Value.Selected;
                        clicked = new ChannelClickedEventArgs(pair.Key, pair.Value.Selected ? enState.SELECTED : enState.DESELECTED);
                        dirty = true;
                        break;
                    }
                }
            }
            // The event is raised after the lock is released, so subscribers run without it held.
            if (clicked != null)
            {
                EvtChannelClicked?.Invoke(this, clicked);
            }
        }

        private void SelectAll(bool selected)
        {
            List<ChannelClickedEventArgs> changed = new List<ChannelClickedEventArgs>();
            lock (sync)
            {
                // Only channels whose state actually changes get an event, while dirty is set even
                // when none changed.
                foreach (KeyValuePair<int, Channel> pair in channels.Where(p => p.Value.Selected != selected))
                {
                    pair.Value.Selected = selected;
                    changed.Add(new ChannelClickedEventArgs(pair.Key, selected ? enState.SELECTED : enState.DESELECTED));
                }
                dirty = true;
            }
            foreach (ChannelClickedEventArgs args in changed)
            {
                EvtChannelClicked?.Invoke(this, args);
            }
        }

        // excludes the selected channels from display and y adjustment, or shows them again
        private void OnToolStripButtonExcludeClick(object sender, EventArgs e)
        {
            lock (sync)
            {
                // Each selected channel flips on its own, so a selection mixing excluded and shown
                // channels swaps both groups.
                foreach (Channel channel in channels.Values.Where(c => c.Selected))
                {
                    channel.Excluded = !channel.Excluded;
                }
                dirty = true;
            }
        }

        private void OnToolStripButtonDisplayModeClick(object sender, EventArgs e)
        {
            // Both mode buttons share this handler; the sender tells which mode was picked.
            enDisplayMode mode = sender == toolStripButtonOverlay ? enDisplayMode.OverlayData : enDisplayMode.ContinuousData;
            SetDisplayMode(mode);
            EvtDisplayMode?.Invoke(this, new DisplayModeEventArgs(mode));
        }

        private void OnToolStripButtonClearOverlayClick(object sender, EventArgs e)
        {
            lock (sync)
            {
                foreach (Channel channel in channels.Values)
                {
                    channel.Overlays.Clear();
                }
                dirty = true;
            }
        }

        private void OnToolStripComboBoxXSpanSelectedIndexChanged(object sender, EventArgs e)
        {
            lock (sync)
            {
                // The index matches xSpans because the items were built from it; buffers adapt to
                // the new span on the next data block.
                Settings.XSpan = xSpans[toolStripComboBoxXSpan.SelectedIndex];
                dirty = true;
            }
        }

        private void OnToolStripComboBoxOverlayCountSelectedIndexChanged(object sender, EventArgs e)
        {
            lock (sync)
            {
                // No redraw is needed: the new count only takes effect at the next trim of each
                // channel's overlays.
                Settings.OverlayCount = overlayCounts[toolStripComboBoxOverlayCount.SelectedIndex];
            }
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposing the timer stops further ticks from invalidating a panel being torn
                // down.
                timerRedraw.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the tool strip, the plot panel and the redraw timer and wires their handlers; the
        /// plot panel is added before the tool strip so that the panel fills the space the docked
        /// strip leaves, and the timer interval of 50 ms sets the redraw rate.
        /// </summary>
        private void InitializeComponent()
        {
            toolStrip = new ToolStrip();
            toolStripButtonYZoomIn = new ToolStripButton("Y +", null, (s, e) => YZoomIn()) { ToolTipText = "Y zoom in" };
            toolStripButtonYZoomOut = new ToolStripButton("Y -", null, (s, e) => YZoomOut()) { ToolTipText = "Y zoom out" };
            toolStripButtonYAdjust = new ToolStripButton("Fit Y", null, (s, e) => YAdjustAxes()) { ToolTipText = "Adjust y axes to the signals" };
            toolStripSeparatorYAxis = new ToolStripSeparator();
            toolStripLabelXSpan = new ToolStripLabel("Span");
            toolStripComboBoxXSpan = new ToolStripComboBox { DropDownStyle = ComboBoxStyle.DropDownList, AutoSize = false, Width = 70 };
            toolStripComboBoxXSpan.Items.AddRange(xSpans.Select(s => (object)(s / 1000 + " ms")).ToArray());
            toolStripComboBoxXSpan.SelectedIndexChanged += OnToolStripComboBoxXSpanSelectedIndexChanged;
            toolStripSeparatorXSpan = new ToolStripSeparator();
            toolStripButtonExclude = new ToolStripButton("Exclude", null, OnToolStripButtonExcludeClick) { ToolTipText = "Exclude or include the selected channels" };
            toolStripSeparatorExclude = new ToolStripSeparator();
            toolStripButtonSelectAll = new ToolStripButton("Select all", null, (s, e) => SelectAll(true));
            toolStripButtonDeselectAll = new ToolStripButton("Deselect all", null, (s, e) => SelectAll(false));
            toolStripSeparatorSelect = new ToolStripSeparator();
            toolStripButtonContinuous = new ToolStripButton("Continuous", null, OnToolStripButtonDisplayModeClick);
            toolStripButtonOverlay = new ToolStripButton("Overlay", null, OnToolStripButtonDisplayModeClick);
            toolStripSeparatorDisplayMode = new ToolStripSeparator();
            toolStripLabelOverlayCount = new ToolStripLabel("Waveforms");
            toolStripComboBoxOverlayCount = new ToolStripComboBox { DropDownStyle = ComboBoxStyle.DropDownList, AutoSize = false, Width = 50 };
            toolStripComboBoxOverlayCount.Items.AddRange(overlayCounts.Select(c => (object)c.ToString()).ToArray());
            toolStripComboBoxOverlayCount.SelectedIndexChanged += OnToolStripComboBoxOverlayCountSelectedIndexChanged;
            toolStripButtonClearOverlay = new ToolStripButton("Clear", null, OnToolStripButtonClearOverlayClick) { ToolTipText = "Clear the overlaid waveforms" };
            plotPanel = new PlotPanel();
            timerRedraw = new Timer { Interval = 50 };
            SuspendLayout();

            toolStrip.GripStyle = ToolStripGripStyle.Hidden;
            toolStrip.Items.AddRange(new ToolStripItem[] {
                toolStripButtonYZoomIn, toolStripButtonYZoomOut, toolStripButtonYAdjust, toolStripSeparatorYAxis,
                toolStripLabelXSpan, toolStripComboBoxXSpan, toolStripSeparatorXSpan,
                toolStripButtonExclude, toolStripSeparatorExclude,
                toolStripButtonSelectAll, toolStripButtonDeselectAll, toolStripSeparatorSelect,
                toolStripButtonContinuous, toolStripButtonOverlay, toolStripSeparatorDisplayMode,
                toolStripLabelOverlayCount, toolStripComboBoxOverlayCount, toolStripButtonClearOverlay });

            plotPanel.Dock = DockStyle.Fill;
            plotPanel.BackColor = Color.White;
            plotPanel.Paint += OnPlotPanelPaint;
            plotPanel.MouseClick += OnPlotPanelMouseClick;

            timerRedraw.Tick += OnTimerRedrawTick;

            Controls.Add(plotPanel);
            Controls.Add(toolStrip);
            Name = "MeaTraces";
            Size = new Size(400, 300);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
