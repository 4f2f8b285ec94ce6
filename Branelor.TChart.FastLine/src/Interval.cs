/*
 * Ties one draggable, resizable band on a TeeChart to an x-axis interval that is kept in axis
 * units in intervalFrom and intervalTo. A ColorBand draws the interval and an invisible
 * RectangleTool on top of it receives the mouse. Drag and resize handlers turn the rectangle's
 * pixel moves into axis deltas, update the band, and raise the changing and changed events. Zoom,
 * scroll, resize and axis-range changes all re-derive the rectangle from the band through
 * AdjustRectangle. The notify flag and the stored previous pixel left and width are state shared
 * by all these paths.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Branelor.DataStream;
using Steema.TeeChart.Tools;

namespace Branelor.TChart.FastLine
{
	public class Interval
	{
		/// <summary>
		/// Payload of both interval events. From and To are already divided back from axis units
		/// and rounded down to the Tick grid.
		/// </summary>
		public class IntervalChangedEventArgs : EventArgs
		{
			public int ID { get; private set; }
			public double From { get; private set; }
			public double To { get; private set; }
			public Unit XUnit { get; private set; }

			public IntervalChangedEventArgs(int id, double from, double to, Unit xUnit)
			{
				ID = id;
				From = from;
				To = to;
				XUnit = xUnit;
			}
		}

		public int ID { get; private set; }

		public event Action<IntervalChangedEventArgs> EvtIntervalChanging;
		public event Action<IntervalChangedEventArgs> EvtIntervalChanged;

		private readonly FastLine fastLine;
		/// <summary>
		/// While false, the drag and resize handlers ignore events. It is cleared while this class
		/// moves the tools itself, so those moves are not treated as user input.
		/// </summary>
		bool notify;

		private ColorBand colorBand;
		private RectangleTool rectangle;

		/// <summary>
		/// Pixel left and width at the last accepted position. Drag and resize deltas are measured
		/// from these, and a rejected move snaps back to them.
		/// </summary>
		private int rectangleLeftPrev;
		private int rectangleWidthPrev;
		/// <summary>
		/// Largest allowed interval length in axis units. A negative value, the constructor's -1,
		/// means no limit.
		/// </summary>
		private double maxDuration;

		private double intervalFrom;
		private double intervalTo;

		/// <summary>
		/// Visibility comes from two flags: one set by callers and one set by whether the band lies
		/// in the current x-axis range.
		/// </summary>
		private bool isVisibleFromPublicDefinition;
		private bool isVisibleFromCurrentXAxisRange;

		public Interval(int id, FastLine fastLine)
		{
			ID = id;
			isVisibleFromPublicDefinition = true;
			isVisibleFromCurrentXAxisRange = true;
			this.fastLine = fastLine;

			fastLine.tChart.SizeChanged += OnTChartSizeChanged;
			fastLine.tChart.Zoomed += OnTChartZoomed;
			fastLine.tChart.UndoneZoom += OnTChartUndoneZoom;
			fastLine.tChart.Scroll += OnTChartScroll;
			fastLine.EvtAxisMinMaxChanged += OnFastLineEvtAxisMinMaxChanged;

			// Handlers are muted until the tools are built and placed, so this setup raises no
			// interval events.
			notify = false;
			colorBand = new ColorBand
			{
				Tag = id,
				Active = true,
				DrawBehind = true,
				Axis = fastLine.tChart.Chart.Axes.Bottom
			};
			colorBand.Brush.Color = Color.LimeGreen;
			colorBand.StartLine.Active = true;
			colorBand.StartLine.AllowDrag = false;
			colorBand.StartLinePen.Visible = true;
			colorBand.StartLinePen.Style = DashStyle.Dash;
			colorBand.StartLinePen.Width = 2;
			colorBand.StartLinePen.Color = Color.Blue;
			colorBand.EndLine.Active = true;
			colorBand.EndLine.AllowDrag = false;
			colorBand.EndLinePen.Visible = true;
			colorBand.EndLinePen.Style = DashStyle.Dash;
			colorBand.EndLinePen.Width = 2;
			colorBand.EndLinePen.Color = Color.Blue;

			// The rectangle has no pen or brush, so it only catches the mouse over the band and
			// the band alone is seen.
			rectangle = new RectangleTool
			{
				Tag = id,
				Active = true,
				Cursor = Cursors.Hand,
				AllowDrag = true,
				AllowResize = true,
			};
			rectangle.Shape.Pen.Visible = false;
			rectangle.Shape.Brush.Visible = false;
			rectangle.Dragging += OnRectangleToolDragging;
			rectangle.Dragged += OnRectangleToolDragged;
			rectangle.Resizing += OnRectangleToolResizing;
			rectangle.Resized += OnRectangleToolResized;

			maxDuration = -1;

			// Both tools must be in the chart before AdjustRectangle, which needs the band's pixel
			// positions.
			fastLine.tChart.Chart.Tools.Add(colorBand);
			fastLine.tChart.Chart.Tools.Add(rectangle);
			intervalFrom = fastLine.tChart.Axes.Bottom.Minimum;
			intervalTo = (fastLine.tChart.Axes.Bottom.Maximum - intervalFrom) / 10;
			colorBand.Start = intervalFrom;
			colorBand.End = intervalTo;
			AdjustRectangle();

			notify = true;
		}

		private void OnTChartUndoneZoom(object sender, EventArgs e)
		{
			AdjustRectangle();
		}

		private void OnTChartZoomed(object sender, EventArgs e)
		{
			AdjustRectangle();
		}

		private void OnTChartSizeChanged(object sender, EventArgs e)
		{
			AdjustRectangle();
		}

		private void OnTChartScroll(object sender, EventArgs e)
		{
			AdjustRectangle();
		}

		private void OnFastLineEvtAxisMinMaxChanged()
		{
			AdjustRectangle();
		}

		private void OnRectangleToolDragging(object sender, EventArgs e)
		{
			if(notify)
			{
				ResetRectangleY();
				if(rectangle.Left != rectangleLeftPrev)
				{
					// CalcPosPoint maps pixels to axis values, so delta is the drag distance in
					// axis units, and the interval keeps its length.
					double delta = fastLine.tChart.Chart.Axes.Bottom.CalcPosPoint(rectangle.Left) - fastLine.tChart.Chart.Axes.Bottom.CalcPosPoint(rectangleLeftPrev);
					// A move is accepted only while the band still overlaps the axis range;
					// otherwise the rectangle returns to its last left edge.
					if(intervalFrom + delta <= fastLine.tChart.Chart.Axes.Bottom.Maximum &&
						intervalTo + delta >= fastLine.tChart.Chart.Axes.Bottom.Minimum)
					{
						notify = false;
						rectangleLeftPrev = rectangle.Left;
						intervalFrom += delta;
						intervalTo += delta;
						colorBand.Start = intervalFrom;
						colorBand.End = intervalTo;
						LaunchEvtBorderChanging();
						notify = true;
					}
					else
					{
						rectangle.Left = rectangleLeftPrev;
					}
				}
			}
		}

		private void OnRectangleToolDragged(object sender, EventArgs e)
		{
			LaunchEvtBorderChanged();
		}

		private void OnRectangleToolResizing(object sender, EventArgs e)
		{
			if(notify)
			{
				// The rectangle is pinned vertically so a drag or resize can only act along x.
				ResetRectangleY();
				notify = false;
				// A changed Left means the left edge was dragged, so only intervalFrom moves.
				// Otherwise a changed Width means the right edge moved, so only intervalTo moves.
				if(rectangle.Left != rectangleLeftPrev)
				{
					double delta = fastLine.tChart.Chart.Axes.Bottom.CalcPosPoint(rectangle.Left) - fastLine.tChart.Chart.Axes.Bottom.CalcPosPoint(rectangleLeftPrev);
					// The new length is checked against maxDuration before anything is stored. For
					// example, with from 0, to 8, a limit of 10 and delta -3, the length is 11, so
					// the edge snaps back.
					if(maxDuration < 0 || intervalTo - (intervalFrom + delta) <= maxDuration)
					{
						intervalFrom += delta;
						rectangleLeftPrev = rectangle.Left;
						rectangleWidthPrev = rectangle.Width;
						colorBand.Start = intervalFrom;
						LaunchEvtBorderChanging();
					}
					else
					{
						rectangle.Left = rectangleLeftPrev;
						rectangle.Width = rectangleWidthPrev;
					}
				}
				else if(rectangle.Width != rectangleWidthPrev)
				{
					// Measures the right-edge move as the axis difference between the new and the
					// old right pixel, both taken from the current left.
					double deltaLeft = fastLine.tChart.Chart.Axes.Bottom.CalcPosPoint(rectangle.Left + rectangle.Width) - fastLine.tChart.Chart.Axes.Bottom.CalcPosPoint(rectangle.Left + rectangleWidthPrev);
					if(maxDuration < 0 || intervalTo + deltaLeft - intervalFrom <= maxDuration)
					{
						intervalTo += deltaLeft;
						rectangleWidthPrev = rectangle.Width;
						colorBand.End = intervalTo;
						LaunchEvtBorderChanging();
					}
					else
					{
						rectangle.Width = rectangleWidthPrev;
					}
				}
				notify = true;
			}
		}

		private void OnRectangleToolResized(object sender, EventArgs e)
		{
			LaunchEvtBorderChanged();
		}

		private void LaunchEvtBorderChanging()
		{
			var action = EvtIntervalChanging;
			if(action != null)
			{
				// Converts axis units back to caller units and rounds toward zero to a multiple of
				// Tick. For example, 2500 with a factor of 1000 and a Tick of 2 gives 1.25, then
				// 1, then 2.
				long from = (long)(intervalFrom / fastLine.Settings.XAxisUnitFactor / fastLine.Settings.Tick) * fastLine.Settings.Tick;
				long to = (long)(intervalTo / fastLine.Settings.XAxisUnitFactor / fastLine.Settings.Tick) * fastLine.Settings.Tick;
				action.Invoke(new IntervalChangedEventArgs(ID, from, to, fastLine.Settings.SignalTimeUnit));
			}
		}

		private void LaunchEvtBorderChanged()
		{
			var action = EvtIntervalChanged;
			if(action != null)
			{
				long from = (long)(intervalFrom / fastLine.Settings.XAxisUnitFactor / fastLine.Settings.Tick) * fastLine.Settings.Tick;
				long to = (long)(intervalTo / fastLine.Settings.XAxisUnitFactor / fastLine.Settings.Tick) * fastLine.Settings.Tick;
				action.Invoke(new IntervalChangedEventArgs(ID, from, to, fastLine.Settings.SignalTimeUnit));
			}
		}

		/// <summary>
		/// Refreshes first so the axis pixel mapping is current. It then hides or shows the tools
		/// by range, but only while the caller wants them visible. Finally it rebuilds the
		/// rectangle from the band's start and end pixels and resets the previous left and width
		/// that later deltas use.
		/// </summary>
		private void AdjustRectangle()
		{
			fastLine.Refresh();
			if(isVisibleFromPublicDefinition)
			{
				if(intervalTo < fastLine.XAxisMinimum || intervalFrom > fastLine.XAxisMaximum)
				{
					SetVisible(false, false);
				}
				else
				{
					SetVisible(isVisibleFromPublicDefinition, false);
				}
			}
			int left = colorBand.Axis.CalcXPosValue(colorBand.StartLine.Value);
			int right = colorBand.Axis.CalcXPosValue(colorBand.EndLine.Value);
			rectangle.Left = left;
			rectangle.Width = right - left;
			rectangleLeftPrev = rectangle.Left;
			rectangleWidthPrev = rectangle.Width;
			ResetRectangleY();
		}

		private void ResetRectangleY()
		{
			// Spans the plot height plus the top margin above and below, with one extra pixel at
			// each side.
			rectangle.Top = -(fastLine.Margin.Top + 1);
			rectangle.Height = 2 * fastLine.Margin.Top + fastLine.Height + 2;
		}

		public void SetPosition(double from, double to)
		{
			notify = false;
			// Caller values are multiplied into axis units; the events divide them back.
			intervalFrom = from * fastLine.Settings.XAxisUnitFactor;
			intervalTo = to * fastLine.Settings.XAxisUnitFactor;
			colorBand.Start = intervalFrom;
			colorBand.End = intervalTo;
			AdjustRectangle();
			notify = true;
		}

		/// <summary>
		/// If the current interval is already longer, it is cut from its right end to the new
		/// limit.
		/// </summary>
		public void SetMaxDuration(double duration)
		{
			maxDuration = duration * fastLine.Settings.XAxisUnitFactor;
			if(intervalTo - intervalFrom > maxDuration)
			{
				notify = false;
				intervalTo = intervalFrom + maxDuration;
				colorBand.End = intervalTo;
				notify = true;
			}
		}

		public void SetLayout(Color borderColor, DashStyle borderStyle, Color fillColor)
		{
			colorBand.StartLinePen.Color = borderColor;
			colorBand.StartLinePen.Style = borderStyle;
			colorBand.EndLinePen.Color = borderColor;
			colorBand.EndLinePen.Style = borderStyle;
			colorBand.Brush.Color = fillColor;
		}

		public void SetVisible(bool visible)
		{
			SetVisible(visible, true);
		}

		/// <summary>
		/// Compares the requested state with the combined state of both flags. It removes or
		/// re-adds both tools only when the two differ, and then records the flag for the caller
		/// that asked.
		/// </summary>
		private void SetVisible(bool visible, bool fromPublic)
		{
			bool isVisible = isVisibleFromPublicDefinition && isVisibleFromCurrentXAxisRange;
			if(visible != isVisible)
			{
				if(isVisible)
				{
					fastLine.tChart.Tools.Remove(colorBand);
					fastLine.tChart.Tools.Remove(rectangle);
				}
				else
				{
					fastLine.tChart.Tools.Add(colorBand);
					fastLine.tChart.Tools.Add(rectangle);
					if(fromPublic)
					{
						AdjustRectangle();
					}
					else
					{
						fastLine.Refresh();
					}
				}
			}

			if(fromPublic)
			{
				isVisibleFromPublicDefinition = visible;
			}
			else
			{
				isVisibleFromCurrentXAxisRange = visible;
			}
		}

		public void Enable(bool enable)
		{
			rectangle.Active = enable;
		}

		/// <summary>
		/// Detaches every chart handler that the constructor attached and takes both tools off the
		/// chart.
		/// </summary>
		internal void RemoveFromChart()
		{
			fastLine.tChart.SizeChanged -= OnTChartSizeChanged;
			fastLine.tChart.Zoomed -= OnTChartZoomed;
			fastLine.tChart.UndoneZoom -= OnTChartUndoneZoom;
			fastLine.tChart.Scroll -= OnTChartScroll;
			fastLine.EvtAxisMinMaxChanged -= OnFastLineEvtAxisMinMaxChanged;
			fastLine.tChart.Tools.Remove(colorBand);
			fastLine.tChart.Tools.Remove(rectangle);
		}
	}
}
