/*
 * A chart that overlays the device-unrolled stimuli of several stimulators, one line per
 * stimulator ID in that stimulator's colour. Times and values are drawn scaled by 1e-3, as in the
 * stimulus definition view.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Steema.TeeChart;
using Steema.TeeChart.Styles;

namespace Branelor.StimulationTool
{
    public class StimulusOverlayView : UserControl
    {
        private TChart tChartOverlay;
        /// <summary>
        /// One line per stimulus ID; an ID not in this map is skipped by DrawUnrolledStimulus.
        /// </summary>
        private readonly Dictionary<int, FastLine> traces = new Dictionary<int, FastLine>();
        /// <summary>
        /// Copied from the caller's dictionary, so later changes to the caller's dictionary don't
        /// affect this view.
        /// </summary>
        private Dictionary<int, Color> traceColors = new Dictionary<int, Color>();
        private int lineWidth = 1;

        public StimulusOverlayView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Stored for lines added later and applied to every current line.
        /// </summary>
        public int LineWidth
        {
            get { return lineWidth; }
            set
            {
                lineWidth = value;
                foreach (var trace in traces.Values)
                {
                    trace.LinePen.Width = value;
                }
            }
        }

        /// <summary>
        /// Recolours only lines whose ID is in the new map; other lines keep their colour.
        /// </summary>
        public void SetTraceColors(Dictionary<int, Color> colors)
        {
            traceColors = new Dictionary<int, Color>(colors);
            foreach (var pair in traces)
            {
                if (traceColors.ContainsKey(pair.Key))
                {
                    pair.Value.Color = traceColors[pair.Key];
                }
            }
        }

        /// <summary>
        /// Empties both the chart and the ID map, so AddTraces must be called before anything can
        /// be drawn again.
        /// </summary>
        public void RemoveTraces()
        {
            tChartOverlay.Series.Clear(true);
            traces.Clear();
        }

        /// <summary>
        /// IDs without a colour get blue. An ID added twice maps to the newer line.
        /// </summary>
        public void AddTraces(List<int> stimulusIDs)
        {
            foreach (var id in stimulusIDs)
            {
                FastLine trace = new FastLine();
                trace.Color = traceColors.ContainsKey(id) ? traceColors[id] : Color.Blue;
                trace.LinePen.Width = lineWidth;
                tChartOverlay.Series.Add(trace);
                traces[id] = trace;
            }
        }

        /// <summary>
        /// Grid visibility is applied to each axis in the chart's axis collection, not just the
        /// left and bottom axes.
        /// </summary>
        public void SetColorScheme(Color backColorDisplay, Color foreColorDisplay, bool gridVisible)
        {
            tChartOverlay.Panel.Color = backColorDisplay;
            tChartOverlay.Axes.Left.Labels.Font.Color = foreColorDisplay;
            tChartOverlay.Axes.Bottom.Labels.Font.Color = foreColorDisplay;
            for (int i = 0; i < tChartOverlay.Axes.Count; i++)
            {
                tChartOverlay.Axes[i].Grid.Visible = gridVisible;
            }
        }

        /// <summary>
        /// Redraws the stimulator's line from (duration, value) segments: under the Step protocol
        /// each value is held for its duration, under the Ramp protocol the values are corners
        /// reached at the end of each duration. A stimulator without a line is not drawn.
        /// </summary>
        public void DrawUnrolledStimulus(List<DataPoint> stimulus, SettingsStimulator settings)
        {
            if (!traces.ContainsKey(settings.StimulusID))
            {
                return;
            }
            FastLine trace = traces[settings.StimulusID];
            trace.Clear();

            // For Step with segments (100, 500) and (200, -500), the points are (0,0), (0,0.5),
            // (0.1,0.5), (0.1,-0.5), (0.3,-0.5), (0.3,0).
            long t = 0;
            trace.Add(0, 0);
            for (int i = 0; i < stimulus.Count; i++)
            {
                if (settings.StimulatorProtocol == enStimulatorProtocol.Step)
                {
                    trace.Add(t * 0.001, stimulus[i].Value * 0.001);
                }
                t += stimulus[i].Time;
                trace.Add(t * 0.001, stimulus[i].Value * 0.001);
            }
            trace.Add(t * 0.001, 0);
        }

        private void InitializeComponent()
        {
            this.tChartOverlay = new Steema.TeeChart.TChart();
            this.SuspendLayout();
            // 
            // tChartOverlay
            // 
            this.tChartOverlay.Aspect.View3D = false;
            this.tChartOverlay.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tChartOverlay.Header.Visible = false;
            this.tChartOverlay.Legend.Visible = false;
            this.tChartOverlay.Location = new System.Drawing.Point(0, 0);
            this.tChartOverlay.Name = "tChartOverlay";
            this.tChartOverlay.Size = new System.Drawing.Size(400, 250);
            this.tChartOverlay.TabIndex = 0;
            // 
            // StimulusOverlayView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tChartOverlay);
            this.Name = "StimulusOverlayView";
            this.Size = new System.Drawing.Size(400, 250);
            this.ResumeLayout(false);
        }
    }
}
