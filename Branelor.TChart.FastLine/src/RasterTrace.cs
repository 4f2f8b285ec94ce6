/*
 * Draws each trace as a lane of short vertical tick marks, one per timestamp, with lanes stacked
 * at a fixed spacing on the left axis. traceSequence holds the lane order: a trace at index i is
 * centred at (i + 0.5) * TraceDistance, and this same formula places tick points, axis labels and
 * selection bands. Whenever a trace is inserted or removed in the middle, the stored Y values of
 * the traces above it are shifted by one TraceDistance so their points stay in their lanes.
 * Methods that change series take the shared paint mutex, and the chart's mouse handlers wait on
 * that mutex, so those handlers never run against half-updated data. The left axis range is
 * recomputed after adds and removes, on resize and on scroll changes; clicking an axis label
 * toggles a trace's selection, draws a color band and raises EvtTraceSelectionChanged.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Steema.TeeChart.Tools;
using Branelor.FormsTools;
using System;
using Steema.TeeChart.Styles;
using System.Threading;

namespace Branelor.TChart.FastLine
{
    public class RasterTrace : TraceTool
    {
        /// <summary>
        /// Carries the selection state of every trace, keyed by trace ID, to
        /// EvtTraceSelectionChanged subscribers.
        /// </summary>
        public class TraceSelectionChangedEventArgs : EventArgs
        {
            public IReadOnlyDictionary<int, bool> TraceSelection { get; private set; }
            public TraceSelectionChangedEventArgs(Dictionary<int, bool> traceSelection)
            {
                // The dictionary reference is stored as is, so later toggles also show through
                // args that were raised earlier.
                TraceSelection = traceSelection;
            }
        }

        /// <summary>
        /// Maps trace ID to the label item that MakeYAxisLabels created for it; it is cleared and
        /// refilled on each rebuild.
        /// </summary>
        private Dictionary<int, Steema.TeeChart.AxisLabelItem> labelsInYAxisRange = new Dictionary<int, Steema.TeeChart.AxisLabelItem>();
        /// <summary>
        /// Holds one band per currently selected trace, keyed by trace ID; UpdateColorBands
        /// re-centres them whenever lanes move.
        /// </summary>
        private Dictionary<int, ColorBand> colorBands = new Dictionary<int, ColorBand>();
        /// <summary>
        /// Every added trace has an entry here, false until its label is clicked.
        /// </summary>
        private Dictionary<int, bool> selectedTraces = new Dictionary<int, bool>();
        internal IReadOnlyList<int> TraceSequence => traceSequence.AsReadOnly();
        /// <summary>
        /// Lane order: index 0 is the lane with the lowest Y values, and the last index is the
        /// highest.
        /// </summary>
        private List<int> traceSequence = new List<int>();
        /// <summary>
        /// The cursor seen on the first hover over a label, restored once the pointer leaves the
        /// labels.
        /// </summary>
        private Cursor defaultCursor;
        public event Action<TraceSelectionChangedEventArgs> EvtTraceSelectionChanged;
        /// <summary>
        /// True while the lanes do not all fit in the chart height, so the left axis shows a
        /// scrolled window; only then do scroll-position changes re-adjust the axis.
        /// </summary>
        private bool moreTracesThanRepresentable = false;

        /// <summary>
        /// The left axis is set to manual scaling because AdjustYAxis sets its range from the lane
        /// count, and its labels stay hidden until MakeYAxisLabels shows them.
        /// </summary>
        public RasterTrace(FastLine fast, Colors colors, Mutex paintMutex) : base(fast, colors, paintMutex)
        {
            control.tChart.Axes.Left.Automatic = false;
            control.tChart.Axes.Left.Labels.Visible = false;

            control.tChart.SizeChanged += OnTChartSizeChanged;
            control.tChart.MouseUp += OnTChartMouseUp;
            control.tChart.MouseMove += OnTChartMouseMove;
            ((SettingsRasterTrace)control.Settings).EvtYAxisScrollPosition += OnYAxisScrollPositionChanged;

        }
        /// <summary>
        /// Add single data trace to the control.
        /// </summary>
        /// <param name="traceID">ID of the trace to be added.</param>
        public override void AddTrace(int traceID)
        {
            // An ID that is already present is ignored, so adding the same trace twice causes no
            // error.
            if (!traces.ContainsKey(traceID))
            {
                control.tChart.SuspendLayout();
                // The mutex is held only while series and lanes change, and it is released before
                // the markers and the repaint run.
                paintRemoveMutex.WaitOne();
                AddTraceInternal(traceID);
                AdjustYAxis();
                UpdateZoomHistory();
                control.tChart.ResumeLayout();
                paintRemoveMutex.ReleaseMutex();
                control.Markers.HandleRasterTraceAddOrRemove();
                control.tChart.Invalidate();
            }
        }
        /// <summary>
        /// Add data traces to the control.
        /// </summary>
        /// <param name="traceIDs">List of trace IDs to be added.</param>
        public override void AddTraces(List<int> traceIDs)
        {
            // The whole batch runs under one lock, and the axis and zoom history are recomputed
            // once at the end rather than once per trace.
            control.tChart.SuspendLayout();
            paintRemoveMutex.WaitOne();

            foreach (int traceID in traceIDs)
            {
                // IDs that are already present, including duplicates within the list, are skipped.
                if (!traces.ContainsKey(traceID))
                {
                    AddTraceInternal(traceID);
                }
            }

            AdjustYAxis();
            UpdateZoomHistory();

            control.tChart.ResumeLayout();
            paintRemoveMutex.ReleaseMutex();
            control.Markers.HandleRasterTraceAddOrRemove();
            control.tChart.Invalidate();
        }
        /// <summary>
        /// Creates default settings for an unknown ID and a line series for the trace. It then
        /// places the ID in traceSequence according to StackDirection, shifting the points of every
        /// trace that moves up one lane. Callers must hold the paint mutex and must have checked
        /// that the ID is new.
        /// </summary>
        private void AddTraceInternal(int traceID)
        {
            if (!control.Settings.SettingsTrace.ContainsKey(traceID))
            {
                SettingsTrace settings = new SettingsTrace();

                settings.ID = traceID;
                settings.ConversionFactor = 1;
                settings.Color = Color.Black;

                control.Settings.SettingsTrace.Add(traceID, settings);
            }

            // Dictionary.Add throws on a duplicate key, which is why both public add methods check
            // ContainsKey first.
            traces.Add(traceID, new Steema.TeeChart.Styles.Line());
            traces[traceID].Title = control.Settings.SettingsTrace[traceID].Label;
            traces[traceID].Color = control.Settings.SettingsTrace[traceID].Color;
            traces[traceID].LinePen.Width = 1;
            control.tChart.Series.Add(traces[traceID]);

            // Appending makes the new trace the top lane, so no existing lane moves.
            if (((SettingsRasterTrace)control.Settings).StackDirection == SettingsRasterTrace.enStackDirection.BottomToTop)
            {
                traceSequence.Add(traceID);
            }
            else if (((SettingsRasterTrace)control.Settings).StackDirection == SettingsRasterTrace.enStackDirection.TopToBottom)
            {
                // The new trace takes lane 0, so every existing trace moves up one lane. For
                // example, with TraceDistance 1, points centred at 0.5 move to 1.5.
                for (int i = 0; i < traceSequence.Count; i++)
                {
                    for (int j = 0; j < traces[traceSequence[i]].YValues.Count; j++)
                    {
                        traces[traceSequence[i]].YValues[j] += ((SettingsRasterTrace)control.Settings).TraceDistance;
                    }
                }
                traceSequence.Insert(0, traceID);
            }
            else if (((SettingsRasterTrace)control.Settings).StackDirection == SettingsRasterTrace.enStackDirection.TraceIDsBottomToTop)
            {
                // This mode keeps the lanes in ascending ID order from the bottom up.
                if (traceSequence.Count == 0)
                {
                    traceSequence.Add(traceID);
                }
                else if (traceSequence.Max() < traceID)
                {
                    // Since new traceID has the highest ID us just add it to the list.
                    traceSequence.Add(traceID);
                }
                else
                {
                    // Find where we have a traceID greater than us. The id before that is where we belong.
                    int insertPosition = traceSequence.FindIndex(x => x > traceID);
                    // In this branch at least one ID is greater, so insertPosition is at least 0.
                    // For example, with [2,5,9] and new ID 7, FindIndex returns 2, only trace 9
                    // shifts up, and the sequence becomes [2,5,7,9].
                    for (int i = insertPosition; i < traceSequence.Count; i++)
                    {
                        for (int j = 0; j < traces[traceSequence[i]].YValues.Count; j++)
                        {
                            traces[traceSequence[i]].YValues[j] += ((SettingsRasterTrace)control.Settings).TraceDistance;
                        }
                    }
                    traceSequence.Insert(insertPosition, traceID);
                }
            }
            else if (((SettingsRasterTrace)control.Settings).StackDirection == SettingsRasterTrace.enStackDirection.TraceIDsTopToBottom)
            {
                // This mode keeps the lanes in descending ID order from the bottom up.
                if (traceSequence.Count == 0)
                {
                    traceSequence.Add(traceID);
                }
                else if (traceSequence.Min() > traceID)
                {
                    // Since new traceID has the smallest ID us just add it to the list.
                    traceSequence.Add(traceID);
                }
                else
                {
                    // Find where we have a traceID smaller than us. The id before that is where we belong.
                    int insertPosition = traceSequence.FindIndex(x => x < traceID);
                    // For example, with [9,5,2] and new ID 7, FindIndex returns 1, so traces 5 and
                    // 2 shift up and the sequence becomes [9,7,5,2].
                    for (int i = insertPosition; i < traceSequence.Count; i++)
                    {
                        for (int j = 0; j < traces[traceSequence[i]].YValues.Count; j++)
                        {
                            traces[traceSequence[i]].YValues[j] += ((SettingsRasterTrace)control.Settings).TraceDistance;
                        }
                    }
                    traceSequence.Insert(insertPosition, traceID);
                }
            }
            // Dictionary.Add throws if the ID already has a selection entry.
            selectedTraces.Add(traceID, false);
            UpdateColorBands();
        }
        /// <summary>
        /// Re-centres each selection band on its trace's current lane, giving it a height of
        /// SelectedTraceColorBandRatio of a lane. For example, with distance 1, ratio 0.8 and index
        /// 2, the centre is 2.5, so the band runs from 2.9 to 2.1.
        /// </summary>
        private void UpdateColorBands()
        {
            SettingsRasterTrace settings = (SettingsRasterTrace)control.Settings;
            foreach (KeyValuePair<int, ColorBand> band in colorBands)
            {
                double yValue = (traceSequence.IndexOf(band.Key) + 0.5) * settings.TraceDistance;
                band.Value.Start = yValue + settings.TraceDistance * settings.SelectedTraceColorBandRatio / 2;
                band.Value.End = yValue - settings.TraceDistance * settings.SelectedTraceColorBandRatio / 2;
            }
        }
        /// <summary>
        /// Add a vector of data values to the trace with the specified time stamp.
        /// </summary>
        /// <param name="traceID">ID of the trace the data vector should be added to.</param>
        /// <param name="data">Vector containing the data.</param>
        /// <param name="timeStamp">Time stamp of the first value in <paramref name="data"/>.</param>
        internal override void AddData(int traceID, double[] data, double timeStamp)
        {
            // Adds one tick at timeStamp under the paint mutex, then trims the series.
            paintRemoveMutex.WaitOne();
            AddSingleTimeStamp(traceID, timeStamp);
            // Each tick is three points, so the cap is 3 * MaximumLinesPerTrace points, and the
            // oldest points are deleted from index 0. For example, with a maximum of 10000 and a
            // count of 30003, 3 points are removed.
            if (traces[traceID].Count >= 3*((SettingsRasterTrace)control.Settings).MaximumLinesPerTrace)
            {
                traces[traceID].Delete(0, (traces[traceID].Count - 3*((SettingsRasterTrace)control.Settings).MaximumLinesPerTrace));
            }
            paintRemoveMutex.ReleaseMutex();
        }
        /// <summary>
        /// Appends the three points that form one tick. The first is at the lane centre, one
        /// XAxisUnitFactor before the stamp, and is colored Color.Transparent. The other two, at
        /// the stamp itself, are the top and bottom of the tick.
        /// </summary>
        private void AddSingleTimeStamp(int traceID, double timeStamp)
        {
            double yValue = (traceSequence.IndexOf(traceID) + 0.5) * ((SettingsRasterTrace)control.Settings).TraceDistance;
            double lowerPoint = yValue;
            // The tick reaches LineHeightRatio / 2 above and below the centre, in Y units rather
            // than as a fraction of TraceDistance. For example, with ratio 0.5 and centre 2.5, the
            // tick spans 2.75 to 2.25.
            double upperPoint = yValue + ((SettingsRasterTrace)control.Settings).LineHeightRatio / 2;
            traces[traceID].Add(timeStamp - control.Settings.XAxisUnitFactor, lowerPoint, Color.Transparent);
            traces[traceID].Add(timeStamp, upperPoint);
            traces[traceID].Add(timeStamp, yValue - ((SettingsRasterTrace)control.Settings).LineHeightRatio / 2);
        }
        /// <summary>
        /// Remove a single data trace from the control.
        /// </summary>
        /// <param name="traceID">ID of the trace to be removed.</param>
        public override void RemoveTrace(int traceID)
        {
            // The base removal runs before the lane bookkeeping, outside this method's own lock.
            base.RemoveTrace(traceID);

            control.tChart.SuspendLayout();
            paintRemoveMutex.WaitOne();

            int tracesYIndex = traceSequence.IndexOf(traceID);
            // Every lane above the removed one drops by one TraceDistance, so the remaining lanes
            // stay contiguous from 0.
            for (int i = tracesYIndex + 1; i < traceSequence.Count; i++)
            {
                for (int j = 0; j < traces[traceSequence[i]].YValues.Count; j++)
                {
                    traces[traceSequence[i]].YValues[j] -= ((SettingsRasterTrace)control.Settings).TraceDistance;
                }
            }
            traceSequence.RemoveAt(tracesYIndex);

            selectedTraces.Remove(traceID);
            // A selected trace's band is removed from the chart tools and disposed before its
            // entry is dropped.
            if (colorBands.ContainsKey(traceID))
            {
                control.tChart.Chart.Tools.Remove(colorBands[traceID]);
                colorBands[traceID].Dispose();
                colorBands.Remove(traceID);
            }
            UpdateColorBands();

            AdjustYAxis();
            UpdateZoomHistory();

            control.tChart.ResumeLayout();
            paintRemoveMutex.ReleaseMutex();
            control.Markers.HandleRasterTraceAddOrRemove();
            control.tChart.Invalidate();
        }
        /// <summary>
        /// Resets the zoom history to the full data extent: X from the smallest to the largest X
        /// value over all series, and Y from 0 to the top of the last lane. With no traces left, it
        /// falls back to the parameterless reset.
        /// </summary>
        private void UpdateZoomHistory()
        {
            if (traces.Count > 0)
            {
                double minX = double.MaxValue;
                double maxX = double.MinValue;
                foreach (BaseLine series in traces.Values)
                {
                    minX = Math.Min(minX, series.XValues.Minimum);
                    maxX = Math.Max(maxX, series.XValues.Maximum);
                }
                double minY = 0;
                double maxY = (traceSequence.Count) * ((SettingsRasterTrace)control.Settings).TraceDistance;
                control.Zoom.ResetZoomHistory(minX, maxX, maxY, minY);
            }
            else
            {
                control.Zoom.ResetZoomHistory(true);
            }
        }
        /// <summary>
        /// Remove all traces from the control.
        /// </summary>
        public override void RemoveTraces()
        {
            // Beyond the base clearing, this drops all selection bands, the lane order and the
            // selection state, so traces added later start from lane 0 and unselected.
            base.RemoveTraces();
            foreach (ColorBand tool in colorBands.Values)
            {
                control.tChart.Tools.Remove(tool);
                tool.Dispose();
            }
            
            colorBands.Clear();
            traceSequence.Clear();
            selectedTraces.Clear();

            control.Zoom.ResetZoomHistory(true);
        }
        private void OnYAxisScrollPositionChanged(double obj)
        {
            // When every lane fits, the axis already spans all of them, so a scroll change has
            // nothing to move.
            if (moreTracesThanRepresentable)
            {
                AdjustYAxis();
            }
        }
        /// <summary>
        /// Only in Automatic mode does this set the left axis range; Manual mode leaves the axis
        /// untouched.
        /// </summary>
        private void AdjustYAxis()
        {
            if (((SettingsRasterTrace)control.Settings).YAxisAdjustMode == SettingsRasterTrace.enYAxisAdjustMode.Automatic)
            {
                int maxNumberOfTraces = MaxVisibleNumberOfTraces();
                if (maxNumberOfTraces < traceSequence.Count)
                {
                    // YAxisScrollPosition scales the number of hidden lanes: 0 shows the lowest
                    // lanes and 1 the highest. For example, with 20 traces, 8 visible, distance 1
                    // and position 0.5, 12 lanes can be scrolled, so the axis runs from 6 to 14.
                    int rasterTracesToScroll = traceSequence.Count - maxNumberOfTraces;
                    // The int casts truncate, so with a fractional TraceDistance the window edges
                    // snap down to whole Y units.
                    int yMinimum = (int)(((SettingsRasterTrace)control.Settings).YAxisScrollPosition * rasterTracesToScroll * ((SettingsRasterTrace)control.Settings).TraceDistance);
                    int yMaximum = yMinimum + (int)(maxNumberOfTraces * ((SettingsRasterTrace)control.Settings).TraceDistance);
                    control.tChart.Axes.Left.Minimum = yMinimum;
                    control.tChart.Axes.Left.Maximum = yMaximum;
                    if (!moreTracesThanRepresentable)
                    {
                        moreTracesThanRepresentable = true;
                    }
                }
                else
                {
                    // When everything fits, the axis spans exactly all lanes, from 0 to count *
                    // TraceDistance.
                    control.tChart.Axes.Left.Minimum = 0;
                    control.tChart.Axes.Left.Maximum = traceSequence.Count * ((SettingsRasterTrace)control.Settings).TraceDistance;
                    if (moreTracesThanRepresentable)
                    {
                        moreTracesThanRepresentable = false;
                    }
                }
            }
        }
        public bool HasMoreTracesThanRepresentable()
        {
            return moreTracesThanRepresentable;
        }
        /// <summary>
        /// Each lane needs MinimumLineHeight / LineHeightRatio pixels of control height. For
        /// example, 3 / 0.5 gives 6 pixels, so a 300-pixel-high chart fits 50 lanes. The whole
        /// control height is used, not just the plot area.
        /// </summary>
        public int MaxVisibleNumberOfTraces()
        {
            double LineHeightWithSpace = ((SettingsRasterTrace)control.Settings).MinimumLineHeight / ((SettingsRasterTrace)control.Settings).LineHeightRatio;
            return (int)Math.Floor(control.tChart.Height / LineHeightWithSpace);
        }
        private void OnTChartSizeChanged(object sender, EventArgs e)
        {
            AdjustYAxis();
        }
        /// <summary>
        /// Toggles the selection of the trace whose axis label was left-clicked, rebuilds the
        /// labels, adds or removes its color band and raises EvtTraceSelectionChanged.
        /// </summary>
        private void OnTChartMouseUp(object sender, MouseEventArgs e)
        {
            if (((SettingsRasterTrace)control.Settings).SelectOnLabelClick)
            {
                int clicked = control.tChart.Axes.Left.Labels.Clicked(e.X, e.Y);
                if (clicked >= 0 && e.Button == MouseButtons.Left)
                {
                    // -1: nothing found.
                    int traceIDClicked = -1;
                    // Labels outside the axis range (above the maximum for BottomToTop, below the
                    // minimum for TopToBottom) are counted here to turn the returned index into a
                    // position among all items. For the two TraceIDs modes, nothing is added.
                    foreach (Steema.TeeChart.AxisLabelItem y in control.tChart.Axes.Left.Labels.Items)
                    {
                        if (((SettingsRasterTrace)control.Settings).StackDirection == SettingsRasterTrace.enStackDirection.BottomToTop && y.Value > control.tChart.Axes.Left.Maximum || ((SettingsRasterTrace)control.Settings).StackDirection == SettingsRasterTrace.enStackDirection.TopToBottom && y.Value < control.tChart.Axes.Left.Minimum)
                        {
                            // -1 means the label is not displayed. It is not returned from the list. So we need to adjust the returned ID for each label not displayed.
                            clicked++;
                        }
                    }
                    // The corrected index is counted from the end of Items. For example, with 5
                    // items and a corrected index of 2, item 2 is used.
                    int itemClicked = control.tChart.Axes.Left.Labels.Items.Count - 1 - clicked;
                    if (itemClicked < control.tChart.Axes.Left.Labels.Items.Count)
                    {
                        // The Tag holds the trace ID, set in MakeYAxisLabels.
                        traceIDClicked = (int)control.tChart.Axes.Left.Labels.Items[itemClicked].Tag;
                    }
                    if (traceIDClicked >= 0)
                    {
                        selectedTraces[traceIDClicked] = !selectedTraces[traceIDClicked];
                        // The labels are rebuilt so that the bold font and selection color follow
                        // the new state; a deselected label comes back with the default font.
                        MakeYAxisLabels();
                        if (selectedTraces[traceIDClicked])
                        {
                            // The new band gets the same lane-centred extent that UpdateColorBands
                            // computes, drawn behind the series without an outline.
                            ColorBand colorBand = new ColorBand();
                            colorBand.DrawBehind = true;
                            colorBand.Axis = control.tChart.Axes.Left;
                            double yValue = (traceSequence.IndexOf(traceIDClicked) + 0.5) * ((SettingsRasterTrace)control.Settings).TraceDistance;
                            colorBand.Start = yValue + ((SettingsRasterTrace)control.Settings).TraceDistance * ((SettingsRasterTrace)control.Settings).SelectedTraceColorBandRatio / 2;
                            colorBand.End = yValue - ((SettingsRasterTrace)control.Settings).TraceDistance * ((SettingsRasterTrace)control.Settings).SelectedTraceColorBandRatio / 2;
                            colorBand.Color = ((SettingsRasterTrace)control.Settings).SelectedTraceBackColor;
                            colorBand.Pen.Visible = false;
                            control.tChart.Tools.Add(colorBand);
                            colorBands.Add(traceIDClicked, colorBand);
                        }
                        else
                        {
                            control.tChart.Tools.Remove(colorBands[traceIDClicked]);
                            colorBands[traceIDClicked].Dispose();
                            colorBands.Remove(traceIDClicked);
                        }
                        // Subscribers receive the live selection dictionary itself, not a
                        // snapshot.
                        EvtTraceSelectionChanged?.Invoke(new TraceSelectionChangedEventArgs(selectedTraces));
                    }
                }
            }
        }

        /// <summary>
        /// Shows a hand cursor over a clickable axis label and restores the cursor remembered on
        /// the first hover once the pointer moves off the labels.
        /// </summary>
        private void OnTChartMouseMove(object sender, MouseEventArgs e)
        {
            if (((SettingsRasterTrace)control.Settings).SelectOnLabelClick)
            {
                if (control.tChart.Axes.Left.Labels.Clicked(e.X, e.Y) >= 0)
                {
                    if (defaultCursor == null)
                    {
                        defaultCursor = control.tChart.Cursor;
                    }
                    control.tChart.Cursor = Cursors.Hand;
                }
                else if (defaultCursor != null)
                {
                    control.tChart.Cursor = defaultCursor;
                }
            }
        }

        /// <summary>
        /// Replaces all left-axis labels with one custom label per trace at its lane centre, tagged
        /// with the trace ID and styled if selected. Call it again after lanes move, because the
        /// labels are positioned only when they are built.
        /// </summary>
        internal override void MakeYAxisLabels()
        {
            if (((SettingsRasterTrace)control.Settings).ShowTraceLabels)
            {
                control.tChart.Axes.Left.Labels.Items.Clear();
                control.tChart.Axes.Left.Labels.Visible = true;
                labelsInYAxisRange.Clear();

                foreach (int traceID in traces.Keys)
                {
                    double yValue = (traceSequence.IndexOf(traceID) + 0.5) * ((SettingsRasterTrace)control.Settings).TraceDistance;
                    control.tChart.Axes.Left.Labels.Items.Add(yValue, control.Settings.SettingsTrace[traceID].Label);
                    labelsInYAxisRange.Add(traceID, control.tChart.Axes.Left.Labels.Items[control.tChart.Axes.Left.Labels.Items.Count - 1]);
                    labelsInYAxisRange[traceID].Tag = traceID;
                    if (selectedTraces[traceID])
                    {
                        labelsInYAxisRange[traceID].Font.Bold = true;
                        labelsInYAxisRange[traceID].Font.Color = ((SettingsRasterTrace)control.Settings).SelectedTraceLabelColor;
                    }
                }
            }
            else
            {
                control.tChart.Axes.Left.Labels.Visible = false;
            }
        }
        /// <summary>
        /// While paused, the whole batch is dropped, not queued. Repainting is switched off while
        /// the points are added on a thread-pool task. When called from the UI thread, the code
        /// after the await resumes there to re-enable painting and invalidate.
        /// </summary>
        public async void AddRasterTimeStamps(Dictionary<int, List<long>> timeStamps)
        {
            if (control.Pause)
            {
                return;
            }
            control.tChart.AutoRepaint = false;
            await Task.Factory.StartNew(() =>
            {
                AddRasterTimeStampsInternal(timeStamps);
            });
            control.tChart.AutoRepaint = true;

            control.tChart.Invalidate();
        }
        /// <summary>
        /// First finds the newest timestamp among known traces that have stamps, then adds one tick
        /// per stamp under the paint mutex, scaling each stamp by XAxisUnitFactor. IDs that are not
        /// present as traces are skipped.
        /// </summary>
        private void AddRasterTimeStampsInternal(Dictionary<int, List<long>> timeStamps)
        {
            long xAxisMax = long.MinValue;
            if (timeStamps.Count > 0)
            {
                foreach (KeyValuePair<int, List<long>> traceIDTimestamp in timeStamps)
                {
                    if (ContainsTrace(traceIDTimestamp.Key) && traceIDTimestamp.Value.Count > 0)
                    {
                        xAxisMax = Math.Max(xAxisMax, traceIDTimestamp.Value.Max());
                    }
                }
            }

            paintRemoveMutex.WaitOne();
            foreach (int traceID in timeStamps.Keys)
            {
                if (ContainsTrace(traceID))
                {
                    foreach (long timeStamp in timeStamps[traceID])
                    {
                        AddSingleTimeStamp(traceID, timeStamp * control.Settings.XAxisUnitFactor);
                    }
                }
            }

            // This compares in raw timestamp units and, when the new data passes the right edge,
            // moves the bottom axis to an XAxesSpan-wide window ending at the newest stamp. For
            // example, with factor 0.001, span 5000 and newest stamp 12000, against a current
            // maximum of 10, the axis becomes 7 to 12.
            if (xAxisMax > long.MinValue && control.Settings.UpdateXAxes && xAxisMax > control.tChart.Axes.Bottom.Maximum / control.Settings.XAxisUnitFactor)
            {
                // Set the minimum and maximum to adjust for a bigger timestamp.
                control.tChart.Axes.Bottom.SetMinMax((xAxisMax - control.Settings.XAxesSpan) * control.Settings.XAxisUnitFactor, xAxisMax * control.Settings.XAxisUnitFactor);
            }

            paintRemoveMutex.ReleaseMutex();
        }
    }
}
