/*
 * Manages the chart series of a FastLine control by keeping a map from trace ID to TeeChart
 * BaseLine series alongside the per-trace entries in the control's settings. The setters for
 * colour, width and label write both the setting and the series. Removal also returns the colour
 * to the shared automatic palette and hides the legend once no traces or markers remain.
 * Operations that remove, clear or rescale points hold the mutex passed in by the caller, which
 * serialises them with any other holder of that mutex.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using Steema.TeeChart;
using Steema.TeeChart.Drawing;
using Steema.TeeChart.Styles;

using Branelor.FormsTools;
using MColor = System.Drawing.Color;

namespace Branelor.TChart.FastLine
{
	public class TraceTool
	{
    protected FastLine control;
    /// <summary>
    /// Series by trace ID. The setters below check the settings dictionary first and then index
    /// this map directly.
    /// </summary>
    protected Dictionary<int, BaseLine> traces = new Dictionary<int, BaseLine>();
    protected Colors automaticColors;
    /// <summary>
    /// Held around removal, clearing and rescaling of points; the min/max scans only read and do
    /// not take it.
    /// </summary>
    protected Mutex paintRemoveMutex;

		public TraceTool(FastLine fast, Colors colors, Mutex paintMutex)
    {
      control = fast;
      automaticColors = colors;
      paintRemoveMutex = paintMutex;
    }

    /// <summary>
    /// Passes the duration straight to the control's toolbar setting.
    /// </summary>
    public void SetXSpanMaximum(long duration)
    {
      control.ToolStripXSpanMaximum = duration;
    }

    public virtual void AddTrace(int traceID)
    {
      if (!traces.ContainsKey(traceID))
      {
        control.Markers.ContainsKey(traceID);
      }

    }

    public virtual void AddTraces(List<int> traceIDs)
    {
      foreach(int id in traceIDs)
      {
        if (!traces.ContainsKey(id))
        {
          control.Markers.ContainsKey(id);
        }
      }
    }

    /// <summary>
    /// The ID must exist both in the settings and in the series map: the check covers only the
    /// settings, and the series indexer throws KeyNotFoundException if the series is missing. The
    /// same holds for width and label.
    /// </summary>
    public void SetTraceColor(int traceID, System.Drawing.Color color)
    {
      if (control.Settings.SettingsTrace.ContainsKey(traceID))
      {
        control.Settings.SettingsTrace[traceID].Color = color;
        traces[traceID].Color = color;
      }
    }

    /// <summary>
    /// Only the stored setting changes; the points already in the series are left as they are.
    /// </summary>
    public void SetTraceConversionFactor(int traceID, long conversionFactor)
    {
      if (control.Settings.SettingsTrace.ContainsKey(traceID))
      {
        control.Settings.SettingsTrace[traceID].ConversionFactor = conversionFactor;
      }
    }

    public void SetTraceWidth(int traceID, int width)
    {
      if (control.Settings.SettingsTrace.ContainsKey(traceID))
      {
        control.Settings.SettingsTrace[traceID].Width = width;
        traces[traceID].LinePen.Width = width;
      }
    }

    public void SetTraceLabel(int traceID, string label)
    {
      if (control.Settings.SettingsTrace.ContainsKey(traceID))
      {
        control.Settings.SettingsTrace[traceID].Label = label;
        traces[traceID].Title = label;
      }
    }

    internal virtual void MakeYAxisLabels()
    {

    }


    public bool ContainsTrace(int traceID)
    {
      return traces.ContainsKey(traceID);
    }

    /// <summary>
    /// Frees the trace's colour in the automatic palette before its setting is dropped, then
    /// removes the series from the chart. An ID unknown to either map is ignored there, and the
    /// legend is hidden once neither traces nor markers remain.
    /// </summary>
    public virtual void RemoveTrace(int traceID)
    {
      paintRemoveMutex.WaitOne();
      if (control.Settings.SettingsTrace.ContainsKey(traceID))
      {
        automaticColors.ResetUsedColor(control.Settings.SettingsTrace[traceID].Color);
        control.Settings.SettingsTrace.Remove(traceID);
      }
      if (traces.ContainsKey(traceID))
      {
        control.tChart.Series.Remove(traces[traceID]);
        traces.Remove(traceID);
      }
      if (traces.Count() + control.Markers.Count() == 0) { control.tChart.Legend.Visible = false; }
      paintRemoveMutex.ReleaseMutex();
    }

    /// <summary>
    /// Drops the settings only for IDs that have a series, then resets the whole palette so every
    /// automatic colour becomes available again.
    /// </summary>
    public virtual void RemoveTraces()
    {
      paintRemoveMutex.WaitOne();
      foreach (int id in traces.Keys)
      {
        control.Settings.SettingsTrace.Remove(id);
        control.tChart.Series.Remove(traces[id]);
      }
      automaticColors.Reset();
      traces.Clear();
      if (control.Markers.Count() == 0) { control.tChart.Legend.Visible = false; }
      paintRemoveMutex.ReleaseMutex();
    }


    public void ClearData(int traceID)
    {
      paintRemoveMutex.WaitOne();
      if (traces.ContainsKey(traceID))
      {
        traces[traceID].Clear();
      }
      paintRemoveMutex.ReleaseMutex();
    }

    public void ClearData()
    {
      paintRemoveMutex.WaitOne();
      foreach (BaseLine trace in traces.Values)
      {
        trace.Delete(0, trace.XValues.Count);
      }
      paintRemoveMutex.ReleaseMutex();
    }

    internal bool ContainsKey(int key)
    {
      return traces.ContainsKey(key);
    }

    internal int Count()
    {
      return traces.Count;
    }

    /// <summary>
    /// Multiplies every stored Y value by 1000, so 0.25 becomes 250. ScaleDown divides by 1000, so
    /// the two undo each other up to floating-point rounding.
    /// </summary>
    internal void ScaleUp()
    {
      paintRemoveMutex.WaitOne();
      foreach (BaseLine trace in traces.Values)
      {
        for(int i=0; i<trace.YValues.Count; i++)
        {
          trace.YValues[i] = trace.YValues[i] * 1000;
        }
      }
      paintRemoveMutex.ReleaseMutex();
    }

    internal void ScaleDown()
    {
      paintRemoveMutex.WaitOne();
      foreach (BaseLine trace in traces.Values)
      {
        for (int i = 0; i < trace.YValues.Count; i++)
        {
          trace.YValues[i] = trace.YValues[i] / 1000;
        }
      }
      paintRemoveMutex.ReleaseMutex();
    }

    /// <summary>
    /// Scans only points whose X lies within the bottom axis range, bounds included. If no point is
    /// in range, min stays at positive infinity and max at negative infinity, so callers must check
    /// before using them.
    /// </summary>
    internal void YMinMax(out double min, out double max)
    {
      min = Double.PositiveInfinity;
      max = Double.NegativeInfinity;
      foreach (BaseLine trace in traces.Values)
      {
        for (int i = 0; i < trace.YValues.Count; i++)
        {
          //only compute minMax with points in the visible x range
          if(trace.XValues[i] >= control.tChart.Axes.Bottom.Minimum && trace.XValues[i] <= control.tChart.Axes.Bottom.Maximum)
          {
            double y = trace.YValues[i];
            if (y < min) { min = y; }
            if (y > max) { max = y; }
          }
        }
      }
    }

    /// <summary>
    /// Uses each series' own X extremes across all its points, regardless of the visible range;
    /// with no traces the results stay at positive and negative infinity.
    /// </summary>
    internal void XMinMax(out double min, out double max)
    {
      min = Double.PositiveInfinity;
      max = Double.NegativeInfinity;
      foreach (BaseLine trace in traces.Values)
      {
        min = Math.Min(min, trace.MinXValue());
        max = Math.Max(max, trace.MaxXValue());
      }
    }

    internal virtual void AddData(int traceID, double[] data, double timeStamp)
    {
    }

    public void SetVisibilityInLegend(int traceID, bool visible)
    {
      if (traces.ContainsKey(traceID))
      {
        traces[traceID].Legend.Visible = visible;
      }
    }

    public void SetTraceVisibility(int traceID, bool visible)
    {
      if (traces.ContainsKey(traceID))
      {
        traces[traceID].Visible = visible;
      }
    }

    /// <summary>
    /// Clamps the value to 0..100 before use, so 150 becomes 100 and -5 becomes 0.
    /// </summary>
    public void SetTraceTransparency(int id, int transparency)
    {
      transparency = Math.Max(0, transparency);
      transparency = Math.Min(100, transparency);
      if (traces.ContainsKey(id))
      {
        traces[id].LinePen.Transparency = transparency;
      }
    }

    /// <summary>
    /// Returns the live key collection, so it reflects later additions and removals, and
    /// enumerating it while the traces change throws InvalidOperationException.
    /// </summary>
    public IEnumerable<int> GetTraceIDs()
    {
      return traces.Keys;
    }
  }
}
