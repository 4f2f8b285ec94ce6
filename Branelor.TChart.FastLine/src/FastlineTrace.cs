using System.Collections.Generic;
using System.Threading;

using Steema.TeeChart.Styles;

namespace Branelor.TChart.FastLine
{
    /// <summary>
    /// Trace tool of the fast line styles: one line series per trace, fed with sample blocks that are
    /// spread one tick apart from the block's start time.
    /// </summary>
    public class FastlineTrace : TraceTool
    {
        public FastlineTrace(FastLine fast, Colors colors, Mutex paintMutex) : base(fast, colors, paintMutex)
        {
        }

        /// <summary>
        /// Add single data trace to the control. A trace without settings gets new settings with the
        /// next automatic color.
        /// </summary>
        /// <param name="traceID">ID of the trace to be added.</param>
        public override void AddTrace(int traceID)
        {
            paintRemoveMutex.WaitOne();
            AddTraceInternal(traceID);
            paintRemoveMutex.ReleaseMutex();
            control.tChart.Invalidate();
        }

        /// <summary>
        /// Add data traces to the control.
        /// </summary>
        /// <param name="traceIDs">List of trace IDs to be added.</param>
        public override void AddTraces(List<int> traceIDs)
        {
            paintRemoveMutex.WaitOne();
            foreach (int traceID in traceIDs)
            {
                AddTraceInternal(traceID);
            }
            paintRemoveMutex.ReleaseMutex();
            control.tChart.Invalidate();
        }

        private void AddTraceInternal(int traceID)
        {
            if (traces.ContainsKey(traceID))
            {
                return;
            }
            if (!control.Settings.SettingsTrace.ContainsKey(traceID))
            {
                SettingsTrace settings = new SettingsTrace();
                settings.ID = traceID;
                settings.Color = automaticColors.GetNextColor();
                control.Settings.SettingsTrace.Add(traceID, settings);
            }

            Steema.TeeChart.Styles.FastLine line = new Steema.TeeChart.Styles.FastLine();
            line.Title = control.Settings.SettingsTrace[traceID].Label;
            line.Color = control.Settings.SettingsTrace[traceID].Color;
            line.LinePen.Width = control.Settings.SettingsTrace[traceID].Width;
            traces.Add(traceID, line);
            control.tChart.Series.Add(line);
        }

        /// <summary>
        /// Appends the samples, the first at timeStamp and each next one tick later (in x axis units).
        /// While the x axis follows the data, points older than the span are dropped.
        /// </summary>
        internal override void AddData(int traceID, double[] data, double timeStamp)
        {
            paintRemoveMutex.WaitOne();
            BaseLine trace = traces[traceID];
            double step = control.Settings.Tick * control.Settings.XAxisUnitFactor;
            for (int i = 0; i < data.Length; i++)
            {
                trace.Add(timeStamp + i * step, data[i]);
            }
            if (control.Settings.UpdateXAxes)
            {
                double oldest = timeStamp + data.Length * step - control.Settings.XAxesSpan * control.Settings.XAxisUnitFactor;
                int count = 0;
                while (count < trace.XValues.Count && trace.XValues[count] < oldest)
                {
                    count++;
                }
                if (count > 0)
                {
                    trace.Delete(0, count);
                }
            }
            paintRemoveMutex.ReleaseMutex();
        }
    }
}
