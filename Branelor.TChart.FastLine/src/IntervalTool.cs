/*
 * Manages a set of Interval bands on one FastLine, keyed by caller-chosen integer ids. It creates,
 * positions, styles, limits, shows, enables and removes them, and re-raises every interval's
 * changing and changed events as its own. Calls with an id that is not present do nothing, and
 * adding an id that already exists is ignored.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;

namespace Branelor.TChart.FastLine
{
	public class IntervalTool
	{
		public event Action<Interval.IntervalChangedEventArgs> EvtIntervalChanging;
		public event Action<Interval.IntervalChangedEventArgs> EvtIntervalChanged;

		private readonly FastLine fastLine;
		private readonly Dictionary<int, Interval> intervals = new Dictionary<int, Interval>();

		public IntervalTool(FastLine fastLine)
		{
			this.fastLine = fastLine;
		}

		public void AddInterval(int id)
		{
			// Starts at the bottom axis minimum and spans one axis unit, cut back to the axis
			// maximum. For example, a minimum of 0 and a maximum of 0.5 give the range 0 to 0.5.
			double from = GetDefaultFromTo().Item1;
			double to = GetDefaultFromTo().Item2;
			AddInterval(id, from, to);
		}

		private Tuple<double, double> GetDefaultFromTo()
		{
			double from = fastLine.tChart.Chart.Axes.Bottom.Minimum;
			double to = from + 1;
			if(fastLine.tChart.Chart.Axes.Bottom.Maximum < to)
			{
				to = fastLine.tChart.Chart.Axes.Bottom.Maximum;
			}
			return new Tuple<double, double>(from, to);
		}

		public void AddInterval(int id, double from, double to)
		{
			if(!intervals.ContainsKey(id))
			{
				// The new Interval places itself by default, and SetPosition then moves it to the
				// given range. The events are hooked after this, so the initial placement raises
				// nothing.
				intervals.Add(id, new Interval(id, fastLine));
				intervals[id].SetPosition(from, to);
				intervals[id].EvtIntervalChanging += OnIntervalChanging;
				intervals[id].EvtIntervalChanged += OnIntervalChanged;
			}
		}

		public void RemoveInterval(int id)
		{
			if(intervals.ContainsKey(id))
			{
				// The handlers are unhooked before the chart tools are removed, so that this tool
				// no longer forwards events from an interval it has dropped.
				intervals[id].EvtIntervalChanging -= OnIntervalChanging;
				intervals[id].EvtIntervalChanged -= OnIntervalChanged;
				intervals[id].RemoveFromChart();
				intervals.Remove(id);
			}
		}

		private void OnIntervalChanging(Interval.IntervalChangedEventArgs obj)
		{
			EvtIntervalChanging?.Invoke(obj);
		}

		private void OnIntervalChanged(Interval.IntervalChangedEventArgs obj)
		{
			EvtIntervalChanged?.Invoke(obj);
		}

		public void Clear()
		{
			// The keys are copied first, because RemoveInterval changes the dictionary, and
			// enumerating it directly would throw.
			foreach(int eventID in intervals.Keys.ToArray())
			{
				RemoveInterval(eventID);
			}
		}

		public void SetLayout(int id, Color borderColor, DashStyle borderStyle, Color fillColor)
		{
			if(intervals.ContainsKey(id))
			{
				intervals[id].SetLayout(borderColor, borderStyle, fillColor);
			}
		}
		
		public void SetMaxDuration(int id, double duration)
		{
			if(intervals.ContainsKey(id))
			{
				intervals[id].SetMaxDuration(duration);
			}
		}

		public void SetPosition(int id, double from, double to)
		{
			if(intervals.ContainsKey(id))
			{
				intervals[id].SetPosition(from, to);
			}
		}

		public void SetVisible(int id, bool visible)
		{
			if(intervals.ContainsKey(id))
			{
				intervals[id].SetVisible(visible);
			}
		}

		public void Enable(int id, bool enable)
		{
			if(intervals.ContainsKey(id))
			{
				intervals[id].Enable(enable);
			}
		}
	}
}
