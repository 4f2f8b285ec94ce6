/*
 * Holds the raster-specific options layered on SettingsFastLine: lane spacing, tick height,
 * stacking order, axis scrolling, labels and selection styling. Setting YAxisScrollPosition raises
 * EvtYAxisScrollPosition on every assignment, even when the value is unchanged. Copy takes the
 * raster fields only when the source is itself raster settings.
 */
using System;
using System.Drawing;
namespace Branelor.TChart.FastLine
{
    public class SettingsRasterTrace : SettingsFastLine
    {
        public enum enStackDirection { BottomToTop, TopToBottom, TraceIDsBottomToTop, TraceIDsTopToBottom }
        public enum enYAxisAdjustMode { Automatic, Manual }


        /// <summary>
        /// Tick height in Y units as a fraction of one unit, not of TraceDistance; with the default
        /// distance of 1, ticks cover half a lane.
        /// </summary>
        private double lineHeightRatio = 0.5;
        private double traceDistance = 1;
        private double yAxisScrollPosition;
        public event Action<double> EvtYAxisScrollPosition;
        public double TraceDistance
        {
            get
            {
                return traceDistance;
            }
            set
            {
                traceDistance = value;
            }
        }
        public double LineHeightRatio
        {
            get
            {
                return lineHeightRatio;
            }
            set
            {
                lineHeightRatio = value;
            }
        }
        /// <summary>
        /// Fixed pixel height per tick, which determines how many lanes fit in the chart before
        /// scrolling starts.
        /// </summary>
        public int MinimumLineHeight => 3;
        public enStackDirection StackDirection { get; set; }
        public enYAxisAdjustMode YAxisAdjustMode { get; set; }
        /// <summary>
        /// The value is not range-checked; it is multiplied by the number of hidden lanes, so
        /// values outside 0 to 1 move the window past the lanes.
        /// </summary>
        public double YAxisScrollPosition
        {
            get
            {
                return yAxisScrollPosition;
            }
            set
            {
                yAxisScrollPosition = value;
                EvtYAxisScrollPosition?.Invoke(value);
            }
        }
        public bool ShowTraceLabels { get; set; }
        public int MaximumLinesPerTrace { get; set; }
        public bool SelectOnLabelClick { get; set; }
        public Color SelectedTraceLabelColor { get; set; }
        public Color SelectedTraceBackColor { get; set; }
        public double SelectedTraceColorBandRatio { get; set; }

        public SettingsRasterTrace()
        {
            StackDirection = enStackDirection.BottomToTop;
            YAxisAdjustMode = enYAxisAdjustMode.Automatic;
            MaximumLinesPerTrace = 10000;
            SelectOnLabelClick = false;
            SelectedTraceLabelColor = Color.Green;
            SelectedTraceBackColor = Color.LightGreen;
            SelectedTraceColorBandRatio = 0.8;
        }

        /// <summary>
        /// A non-raster source only updates the base fields. The scroll position and event
        /// subscribers are not copied, and the backing fields are written directly.
        /// </summary>
        public override void Copy(SettingsFastLine source)
        {
            base.Copy(source);
            SettingsRasterTrace src = source as SettingsRasterTrace;
            if (src == null)
                return;
            traceDistance = src.traceDistance;
            lineHeightRatio = src.lineHeightRatio;
            StackDirection = src.StackDirection;
            YAxisAdjustMode = src.YAxisAdjustMode;
            ShowTraceLabels = src.ShowTraceLabels;
            MaximumLinesPerTrace = src.MaximumLinesPerTrace;
            SelectOnLabelClick = src.SelectOnLabelClick;
            SelectedTraceLabelColor = src.SelectedTraceLabelColor;
            SelectedTraceBackColor = src.SelectedTraceBackColor;
            SelectedTraceColorBandRatio = src.SelectedTraceColorBandRatio;
        }
    }
}
