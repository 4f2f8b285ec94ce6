/*
 * Manages the vertical zoom of the chart and an undo stack of views. YZoomIn, YZoomOut,
 * YAdjustSignal and OnZoom each set a new y range; OnZoom runs after the chart's own mouse zoom.
 * When the y axis has a unit, they also shift that unit by factors of 1000 to bring axis values
 * toward the band 1 to 1000, and rescale traces, markers and color lines to match. Each of these,
 * when it runs, pushes a ZoomHistory entry holding the ranges before and after and the net number
 * of rescalings. OnZoomUndo pops that entry, restores the earlier range and reverses the
 * rescaling. The two flags and the matching toolbar buttons block further zooming once the unit
 * can move no further.
 */
using System.Collections.Generic;
using System.Linq;
using Branelor.DataStream;
using Steema.TeeChart;
using Steema.TeeChart.Tools;
using Steema.TeeChart.Styles;
using System;
using System.Windows.Forms;

namespace Branelor.TChart.FastLine
{
    public class ZoomTool
    {
        private FastLine fastLine;

        /// <summary>
        /// Each zoom in moves both ends inward by a quarter of the range, which halves it: -10..10
        /// becomes -5..5.
        /// </summary>
        private const double zoomInFactor = 0.25;
        /// <summary>
        /// Each zoom out moves both ends outward by half the range, which doubles it: -5..5 becomes
        /// -10..10.
        /// </summary>
        private const double zoomOutFactor = 0.5;
        /// <summary>
        /// Each flag is cleared when the y unit can go no finer or coarser, and mirrors the Enabled
        /// state of its toolbar button. It is set again by the opposite zoom or by YAdjustSignal.
        /// </summary>
        private bool zoomInAllowed = true;
        private bool zoomOutAllowed = true;

        /// <summary>
        /// Axis range of one step: the range before it and the range it produced. The properties
        /// are settable so that ModifyLastXAxis can change the top entry in place.
        /// </summary>
        class AxesInfo
        {
            public double MinBefore { get; set; }
            public double MaxBefore { get; set; }
            public double MinAfter { get; set; }
            public double MaxAfter { get; set; }

            public AxesInfo(double minBefore, double maxBefore, double minAfter, double maxAfter)
            {
                this.MinBefore = minBefore;
                this.MaxBefore = maxBefore;
                this.MinAfter = minAfter;
                this.MaxAfter = maxAfter;
            }
        }

        /// <summary>
        /// One undo step. AdjustSteps is the net count of ×1000 rescalings done in the step,
        /// positive for ScaleValuesUp and negative for ScaleValuesDown; PopZoomHistory counts it
        /// back to zero while undoing them.
        /// </summary>
        class ZoomHistory
        {
            public AxesInfo X { get; set; }
            public AxesInfo Y { get; set; }

            public int AdjustSteps { get; set; }

            public ZoomHistory(AxesInfo x, AxesInfo y, int steps)
            {
                this.X = x;
                this.Y = y;
                AdjustSteps = steps;
            }
        }
        /// <summary>
        /// The top entry is the latest view. PopZoomHistory never removes the last entry, so after
        /// ResetZoomHistory there is always a base view to return to. OnZoom's Peek needs at least
        /// one entry, otherwise Stack.Peek throws InvalidOperationException.
        /// </summary>
        private Stack<ZoomHistory> zoomHistory = new Stack<ZoomHistory>();

        public ZoomTool(FastLine fast)
        {
            this.fastLine = fast;
        }

        /// <summary>
        /// Halves the y range around its center, one step only. With a unit, if the new range lies
        /// wholly inside -1..1, the unit becomes 1000 times finer and the values are multiplied by
        /// 1000: -0.8..0.8 becomes -800..800 and the exponent drops by 3. If the unit is already as
        /// fine as the signal unit, the zoom is undone and zoom in is disabled.
        /// </summary>
        public void YZoomIn()
        {
            if (zoomInAllowed)
            {
                double xMinBefore = fastLine.tChart.Axes.Bottom.Minimum;
                double xMaxBefore = fastLine.tChart.Axes.Bottom.Maximum;
                double yMinBefore = fastLine.tChart.Axes.Left.Minimum;
                double yMaxBefore = fastLine.tChart.Axes.Left.Maximum;

                zoomOutAllowed = true;
                fastLine.toolStripButtonYZoomOut.Enabled = true;

                // Direction is held at Vertical while the range is set and put back to Both at the
                // end of the unit branch; without a unit it stays Vertical.
                fastLine.tChart.Zoom.Direction = Steema.TeeChart.ZoomDirections.Vertical;

                double val = yMaxBefore - yMinBefore;
                double top = yMaxBefore - val * ZoomTool.zoomInFactor;
                double bottom = yMinBefore + val * ZoomTool.zoomInFactor;
                SetYAxisMinMax(bottom, top);
                int scaleSteps = 0;

                // Signal unit zoom
                if (fastLine.Settings.YAxesUnit.Type != enUnit.NoUnit)
                {
                    // Reads the left axis as it stands after the SetYAxisMinMax call above, not
                    // the local values.
                    if (Math.Abs(fastLine.tChart.Axes.Left.Maximum) < 1 && Math.Abs(fastLine.tChart.Axes.Left.Minimum) < 1)
                    {
                        if (fastLine.Settings.YAxesUnit.Exponent > fastLine.Settings.SignalUnit.Exponent)
                        {
                            top *= 1000;
                            bottom *= 1000;
                            ScaleValuesUp();
                            scaleSteps++;
                            SetYAxisMinMax(bottom, top);
                        }
                        else
                        {
                            // Restores the earlier range; history still gets an entry, and its
                            // before and after ranges are the same.
                            top = yMaxBefore;
                            bottom = yMinBefore;
                            zoomInAllowed = false;
                            fastLine.toolStripButtonYZoomIn.Enabled = false;
                        }
                    }
                    fastLine.tChart.Zoom.Direction = Steema.TeeChart.ZoomDirections.Both;
                    SetYAxisMinMax(bottom, top);
                }
                // Push history
                ZoomTool.AxesInfo X = new AxesInfo(xMinBefore, xMaxBefore, fastLine.tChart.Axes.Bottom.Minimum, fastLine.tChart.Axes.Bottom.Maximum);
                ZoomTool.AxesInfo Y = new AxesInfo(yMinBefore, yMaxBefore, fastLine.tChart.Axes.Left.Minimum, fastLine.tChart.Axes.Left.Maximum);
                PushZoomHistory(X, Y, scaleSteps);

            }
        }
        /// <summary>
        /// Doubles the y range around its center. With a unit, if either end passes ±1000 and the
        /// exponent is negative, the unit becomes 1000 times coarser and the values are divided by
        /// 1000. Otherwise the widening is cut to a quarter range on each side and zoom out is
        /// disabled: with exponent 0, -800..800 ends at -1200..1200 instead of -1600..1600.
        /// </summary>
        public void YZoomOut()
        {
            if (zoomOutAllowed)
            {
                double xMinBefore = fastLine.tChart.Axes.Bottom.Minimum;
                double xMaxBefore = fastLine.tChart.Axes.Bottom.Maximum;
                double yMinBefore = fastLine.tChart.Axes.Left.Minimum;
                double yMaxBefore = fastLine.tChart.Axes.Left.Maximum;

                zoomInAllowed = true;
                fastLine.toolStripButtonYZoomIn.Enabled = true;

                fastLine.tChart.Zoom.Direction = Steema.TeeChart.ZoomDirections.Vertical;

                double val = yMaxBefore - yMinBefore;
                double top = yMaxBefore + val * ZoomTool.zoomOutFactor;
                double bottom = yMinBefore - val * ZoomTool.zoomOutFactor;
                SetYAxisMinMax(bottom, top);

                int scaleSteps = 0;
                // Signal unit zoom
                if (fastLine.Settings.YAxesUnit.Type != enUnit.NoUnit)
                {
                    if (Math.Abs(fastLine.tChart.Axes.Left.Maximum) > 1000 || Math.Abs(fastLine.tChart.Axes.Left.Minimum) > 1000)
                    {
                        if (fastLine.Settings.YAxesUnit.Exponent < 0)
                        {
                            // The axis is set only once, at the end of the unit branch, using the
                            // divided values.
                            top /= 1000;
                            bottom /= 1000;
                            ScaleValuesDown();
                            scaleSteps--;
                        }
                        else
                        {
                            top = yMaxBefore + val * zoomInFactor;
                            bottom = yMinBefore - val * zoomInFactor;
                            zoomOutAllowed = false;
                            fastLine.toolStripButtonYZoomOut.Enabled = false;
                        }
                    }
                    fastLine.tChart.Zoom.Direction = Steema.TeeChart.ZoomDirections.Both;
                    SetYAxisMinMax(bottom, top);
                }
                // Push history
                ZoomTool.AxesInfo X = new AxesInfo(xMinBefore, xMaxBefore, fastLine.tChart.Axes.Bottom.Minimum, fastLine.tChart.Axes.Bottom.Maximum);
                ZoomTool.AxesInfo Y = new AxesInfo(yMinBefore, yMaxBefore, fastLine.tChart.Axes.Left.Minimum, fastLine.tChart.Axes.Left.Maximum);
                PushZoomHistory(X, Y, scaleSteps);
            }
        }
        
        /// <summary>
        /// Fits the y axis to the data plus a margin, then moves the unit until the range fits the
        /// 1 to 1000 band or hits the unit limit, disabling the matching button there. Example with
        /// exponent -3: data -2..2000 gives a margin of 100.1, so -102.1..2100.1. One division
        /// gives -0.1021..2.1001 with exponent 0, and the second loop stops because 2.1 is not
        /// below 1.
        /// </summary>
        public void YAdjustSignal()
        {
            double yMin, yMax;
            fastLine.Traces.YMinMax(out yMin, out yMax);

            if (Double.IsPositiveInfinity(yMin) || Double.IsNegativeInfinity(yMax))
            {
                return; // No traces to adjust
            }

            double hangAway = Math.Abs(yMax - yMin) / 20; // Keep 5% of range above and below the range for channels
            yMin = yMin - hangAway;
            yMax = yMax + hangAway;

            // Both limits are lifted first, since a new fit can move the unit either way.
            int scaleSteps = 0;
            zoomInAllowed = true;
            zoomOutAllowed = true;
            fastLine.toolStripButtonYZoomIn.Enabled = true;
            fastLine.toolStripButtonYZoomOut.Enabled = true;
            if (fastLine.Settings.YAxesUnit.Type != enUnit.NoUnit)
            {
                while (Math.Abs(yMin) > 1000 || Math.Abs(yMax) > 1000)
                {
                    if (fastLine.Settings.YAxesUnit.Exponent < 0)
                    {
                        yMin /= 1000;
                        yMax /= 1000;
                        ScaleValuesDown();
                        scaleSteps--;
                    }
                    else
                    {
                        zoomOutAllowed = false;
                        fastLine.toolStripButtonYZoomOut.Enabled = false;
                        break;
                    }
                }
                while (Math.Abs(yMin) < 1 && Math.Abs(yMax) < 1)
                {
                    if (fastLine.Settings.YAxesUnit.Exponent > fastLine.Settings.SignalUnit.Exponent)
                    {
                        yMin *= 1000;
                        yMax *= 1000;
                        ScaleValuesUp();
                        scaleSteps++;
                    }
                    else
                    {
                        zoomInAllowed = false;
                        fastLine.toolStripButtonYZoomIn.Enabled = false;
                        break;
                    }
                }
            }
            
            // History is pushed before the axis changes, so its before values are the current
            // axes; the x range is recorded unchanged.
            ZoomTool.AxesInfo X = new AxesInfo(fastLine.tChart.Axes.Bottom.Minimum, fastLine.tChart.Axes.Bottom.Maximum,
                fastLine.tChart.Axes.Bottom.Minimum, fastLine.tChart.Axes.Bottom.Maximum);
            ZoomTool.AxesInfo Y = new AxesInfo(fastLine.tChart.Axes.Left.Minimum, fastLine.tChart.Axes.Left.Maximum, yMin, yMax);
            PushZoomHistory(X, Y, scaleSteps);

            SetYAxisMinMax(yMin, yMax);
        }
        /// <summary>
        /// Applies the range to the chart and stores it in the settings as whole numbers in raw
        /// units, then refreshes. Each value is divided by YAxisUnitFactor and truncated toward
        /// zero, e.g. -7.9 with factor 1 becomes -7. Notify is switched off only around the two
        /// writes.
        /// </summary>
        private void SetYAxisMinMax(double min, double max)
        {
            fastLine.SetYAxisMinMax(min, max);
            fastLine.Settings.Notify = false;
            fastLine.Settings.YAxesMin = (long)(min / fastLine.Settings.YAxisUnitFactor);
            fastLine.Settings.YAxesMax = (long)(max / fastLine.Settings.YAxisUnitFactor);
            fastLine.Settings.Notify = true;
            fastLine.Refresh();
        }
        /// <summary>
        /// Clears both this stack and the chart's own zoom history, then pushes one base entry
        /// whose before and after ranges are equal. With setToCurrentXAxis the base is the current
        /// view. Otherwise its x range comes from the toolbar: -Pre..Post for the pre/post style,
        /// or the current left edge plus the span field for any other style. The axes are not
        /// moved; the base is only what undo returns to.
        /// </summary>
        public void ResetZoomHistory(bool setToCurrentXAxis = true)
        {
            zoomHistory.Clear();
            fastLine.tChart.Zoom.HistorySteps.Clear();
            AxesInfo X, Y;
            if (setToCurrentXAxis)
            {
                X = new AxesInfo(fastLine.tChart.Axes.Bottom.Minimum, fastLine.tChart.Axes.Bottom.Maximum,
                    fastLine.tChart.Axes.Bottom.Minimum, fastLine.tChart.Axes.Bottom.Maximum);
                Y = new AxesInfo(fastLine.tChart.Axes.Left.Minimum, fastLine.tChart.Axes.Left.Maximum,
                    fastLine.tChart.Axes.Left.Minimum, fastLine.tChart.Axes.Left.Maximum);
            }
            else
            {
                switch (fastLine.Style)
                {
                    case FastLine.enStyle.FastLinePrePost:
                        {
                            double pre = -(double)(double)fastLine.toolStripNumericUpDownPre.Value;
                            double post = (double)(double)fastLine.toolStripNumericUpDownPost.Value;
                            X = new AxesInfo(pre, post, pre, post);
                            Y = new AxesInfo(fastLine.tChart.Axes.Left.Minimum, fastLine.tChart.Axes.Left.Maximum,
                                fastLine.tChart.Axes.Left.Minimum, fastLine.tChart.Axes.Left.Maximum);

                        }
                        break;
                    default:
                        {
                            double left = fastLine.tChart.Axes.Bottom.Minimum;
                            double right = left + (double)(double)fastLine.toolStripNumericUpDownXSpan.Value;
                            X = new AxesInfo(left, right, left, right);
                            Y = new AxesInfo(fastLine.tChart.Axes.Left.Minimum, fastLine.tChart.Axes.Left.Maximum,
                                fastLine.tChart.Axes.Left.Minimum, fastLine.tChart.Axes.Left.Maximum);

                        }
                        break;
                }
            }
            PushZoomHistory(X, Y);
          }

        /// <summary>
        /// Same as above but with an explicit base; the parameters put top before bottom, while
        /// AxesInfo takes the minimum first.
        /// </summary>
        internal void ResetZoomHistory(double left, double right, double top, double bottom)
        {
            zoomHistory.Clear();
            fastLine.tChart.Zoom.HistorySteps.Clear();
            AxesInfo X = new AxesInfo(left, right, left, right);
            AxesInfo Y = new AxesInfo(bottom, top, bottom, top);
            PushZoomHistory(X, Y);
        }

        private void PushZoomHistory(ZoomTool.AxesInfo X, ZoomTool.AxesInfo Y, int steps = 0)
        {
            ZoomTool.ZoomHistory zh = new ZoomHistory(X, Y, steps);
            zoomHistory.Push(zh);
        }
        /// <summary>
        /// Pushes the current view as a step with no rescaling, so that a later undo returns here.
        /// </summary>
        internal void AddCurrentView()
        {
            ZoomTool.AxesInfo X = new AxesInfo(fastLine.tChart.Axes.Bottom.Minimum, fastLine.tChart.Axes.Bottom.Maximum, fastLine.tChart.Axes.Bottom.Minimum, fastLine.tChart.Axes.Bottom.Maximum);
            ZoomTool.AxesInfo Y = new AxesInfo(fastLine.tChart.Axes.Left.Minimum, fastLine.tChart.Axes.Left.Maximum, fastLine.tChart.Axes.Left.Minimum, fastLine.tChart.Axes.Left.Maximum);
            PushZoomHistory(X, Y);
        }
        /// <summary>
        /// Restores the view from before the latest step. With one entry left, that entry is read
        /// but kept. AdjustSteps is counted down to zero on the entry itself, so undoing the base
        /// again does not rescale a second time. The left axis is set before rescaling because the
        /// recorded range is in the pre-step units, which the rescaling restores.
        /// </summary>
        private void PopZoomHistory(bool adjustXAxis = true)
        {
            ZoomTool.ZoomHistory zh;
            if (zoomHistory.Count > 1)
            {
                zh = zoomHistory.Pop();
            }
            else
            {
                zh = zoomHistory.Peek();
            }
            fastLine.SetLeftAxesMinMax(zh.Y.MinBefore, zh.Y.MaxBefore);
            for (; zh.AdjustSteps < 0; zh.AdjustSteps++)
            {
                ScaleValuesUp();
            }
            for (; zh.AdjustSteps > 0; zh.AdjustSteps--)
            {
                ScaleValuesDown();
            }
            if (adjustXAxis)
            {
                // Enable limited zoom if there's no data
                double left = zh.X.MinBefore;
                double right = zh.X.MaxBefore;
                // While paused, the restored x range is clamped to the data's x range. With data
                // 0..10 and a saved 12..20, both ends clamp to 10, and the zero width is then
                // widened to one span to the right.
                if (fastLine.Pause)
                {

                    double xMin, xMax;
                    fastLine.Traces.XMinMax(out xMin, out xMax);

                    left = Math.Min(xMax, Math.Max(left, xMin));
                    right = Math.Min(xMax, Math.Max(right, xMin));

                    if (Math.Abs(left - right) < 0.0001)
                    {
                        right = left + ((double)fastLine.Settings.XAxesSpan * fastLine.Settings.XAxisUnitFactor);
                    }
                }
                fastLine.SetBottomAxesMinMax(left, right);
            }
        }

        /// <summary>
        /// Lowers the unit exponent by 3 and rescales all three series groups together, so the unit
        /// label and every group stay in step; MarkerTool.ScaleUp multiplies every marker y by
        /// 1000.
        /// </summary>
        private void ScaleValuesUp()
        {
            fastLine.Settings.YAxesUnit = new Unit(fastLine.Settings.YAxesUnit.Type, fastLine.Settings.YAxesUnit.Exponent - 3);
            fastLine.Traces.ScaleUp();
            fastLine.Markers.ScaleUp();
            fastLine.ColorLines.ScaleUp();
        }
        private void ScaleValuesDown()
        {
            fastLine.Settings.YAxesUnit = new Unit(fastLine.Settings.YAxesUnit.Type, fastLine.Settings.YAxesUnit.Exponent + 3);
            fastLine.Traces.ScaleDown();
            fastLine.Markers.ScaleDown();
            fastLine.ColorLines.ScaleDown();
        }

        /// <summary>
        /// Runs after the chart's own zoom has already changed the axes. The range before that zoom
        /// is therefore taken from the after values of the top history entry. The unit is then
        /// moved as in YAdjustSignal, but the zoom flags are left alone: a drag to 0.002..0.009
        /// with exponent 0 and a finer signal unit becomes 2..9 with exponent -3.
        /// </summary>
        internal void OnZoom(object sender, System.EventArgs e)
        {
            // Check units
            double ymin = fastLine.tChart.Axes.Left.Minimum;
            double ymax = fastLine.tChart.Axes.Left.Maximum;
            ZoomTool.ZoomHistory zh = zoomHistory.Peek();
            
            double xmin = zh.X.MinAfter;
            double xmax = zh.X.MaxAfter;
            double smin = zh.Y.MinAfter;
            double smax = zh.Y.MaxAfter;
                
            int scaleSteps = 0;
            if (fastLine.Settings.YAxesUnit.Type != enUnit.NoUnit)
            {
            while (Math.Abs(ymin) > 1000 || Math.Abs(ymax) > 1000)
            {
                if (fastLine.Settings.YAxesUnit.Exponent < 0)
                {
                    ymin /= 1000;
                    ymax /= 1000;
                    ScaleValuesDown();
                    scaleSteps--;
                }
                else
                {
                    break;
                }
            }
            while (Math.Abs(ymin) < 1 && Math.Abs(ymax) < 1)
            {
                if (fastLine.Settings.YAxesUnit.Exponent > fastLine.Settings.SignalUnit.Exponent)
                {
                    ymin *= 1000;
                    ymax *= 1000;
                    ScaleValuesUp();
                    scaleSteps++;
                }
                else
                {
                    break;
                }
            }
           
            }
            SetYAxisMinMax(ymin, ymax);
            ZoomTool.AxesInfo X = new AxesInfo(xmin, xmax, fastLine.tChart.Axes.Bottom.Minimum, fastLine.tChart.Axes.Bottom.Maximum);
            ZoomTool.AxesInfo Y = new AxesInfo(smin, smax, ymin, ymax); 
            PushZoomHistory(X, Y, scaleSteps);
            // The x range may have changed too, so the bottom axis step is recomputed.
            fastLine.tChart.Axes.Bottom.Increment = fastLine.ComputeXAxesIncrement();
        }

        internal void OnZoomUndo(object sender, System.EventArgs e)
        {
            PopZoomHistory();
        }

        /// <summary>
        /// Overwrites the after x range of the top entry in place, since Peek returns that same
        /// object, so the next OnZoom records it as its before range. Does nothing when the stack
        /// is empty.
        /// </summary>
        internal void ModifyLastXAxis(double min, double max)
        {
            if (zoomHistory.Count > 0)
            {
                zoomHistory.Peek().X.MinAfter = min;
                zoomHistory.Peek().X.MaxAfter = max;
            }
        }
    }
}
