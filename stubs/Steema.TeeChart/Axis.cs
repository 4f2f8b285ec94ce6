// Stand-in for Steema TeeChart for .NET (WinForms), a licensed charting library that can't be had here.
// Axes: value range (fixed or automatic from the series data) and the mapping between values and pixels.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using Steema.TeeChart.Drawing;
using Steema.TeeChart.Styles;

namespace Steema.TeeChart
{
    public class AxisTicks : ChartPen
    {
        public int Length { get; set; } = 4;
    }

    public class AxisLabelItem
    {
        internal AxisLabelItem(double value, string text)
        {
            Value = value;
            Text = text;
        }

        public double Value { get; set; }
        public string Text { get; set; }
        public object Tag { get; set; }
        public ChartFont Font { get; } = new ChartFont();
    }

    public class AxisLabelsItems : IEnumerable<AxisLabelItem>
    {
        private readonly List<AxisLabelItem> items = new List<AxisLabelItem>();

        public int Count { get { return items.Count; } }
        public AxisLabelItem this[int index] { get { return items[index]; } }

        public AxisLabelItem Add(double value, string text)
        {
            var item = new AxisLabelItem(value, text);
            items.Add(item);
            return item;
        }

        public void Clear()
        {
            items.Clear();
        }

        public IEnumerator<AxisLabelItem> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class AxisLabels : TextShape
    {
        /// <summary>Where each label was drawn last, in drawing order.</summary>
        internal readonly List<Rectangle> Drawn = new List<Rectangle>();

        /// <summary>Custom labels; when any exist they replace the automatic ones.</summary>
        public AxisLabelsItems Items { get; } = new AxisLabelsItems();

        /// <summary>
        /// Index of the drawn label at the point, or -1. Custom labels are drawn from the last item to
        /// the first, skipping those outside the axis range.
        /// </summary>
        public int Clicked(int x, int y)
        {
            for (int i = 0; i < Drawn.Count; i++)
            {
                if (Drawn[i].Contains(x, y))
                {
                    return i;
                }
            }
            return -1;
        }
    }

    public class Axis
    {
        internal readonly Chart chart;
        internal readonly bool Horizontal;
        internal readonly bool OtherSide;
        private double minimum;
        private double maximum;
        private bool cached;
        private double cachedMin;
        private double cachedMax;

        public Axis(bool horizontal, bool otherSide, Chart chart)
        {
            Horizontal = horizontal;
            OtherSide = otherSide;
            this.chart = chart;
            Grid.Color = Color.Gray;
            Grid.Style = System.Drawing.Drawing2D.DashStyle.Dot;
        }

        public bool Visible { get; set; } = true;
        public bool AutomaticMinimum { get; set; } = true;
        public bool AutomaticMaximum { get; set; } = true;
        public bool Automatic
        {
            get { return AutomaticMinimum && AutomaticMaximum; }
            set { AutomaticMinimum = value; AutomaticMaximum = value; chart.Invalidate(); }
        }
        public double Increment { get; set; }
        /// <summary>Start of the axis in percent of the chart rectangle.</summary>
        public double StartPosition { get; set; }
        /// <summary>End of the axis in percent of the chart rectangle.</summary>
        public double EndPosition { get; set; } = 100;
        public AxisTitle Title { get; } = new AxisTitle();
        public AxisLabels Labels { get; } = new AxisLabels();
        public ChartPen AxisPen { get; } = new ChartPen();
        public ChartPen Grid { get; } = new ChartPen();
        public AxisTicks Ticks { get; } = new AxisTicks();
        public AxisTicks TicksInner { get; } = new AxisTicks();
        public AxisTicks MinorTicks { get; } = new AxisTicks();

        public double Minimum
        {
            get { double min, max; GetMinMax(out min, out max); return min; }
            set { minimum = value; AutomaticMinimum = false; cached = false; chart.Invalidate(); }
        }

        public double Maximum
        {
            get { double min, max; GetMinMax(out min, out max); return max; }
            set { maximum = value; AutomaticMaximum = false; cached = false; chart.Invalidate(); }
        }

        public void SetMinMax(double min, double max)
        {
            minimum = min;
            maximum = max;
            AutomaticMinimum = false;
            AutomaticMaximum = false;
            cached = false;
            chart.Invalidate();
        }

        /// <summary>First pixel of the axis (left for horizontal, top for vertical axes).</summary>
        public int IStartPos
        {
            get
            {
                Rectangle r = chart.ChartRect;
                return Horizontal ? r.Left + (int)(r.Width * StartPosition / 100) : r.Top + (int)(r.Height * StartPosition / 100);
            }
        }

        /// <summary>Last pixel of the axis (right for horizontal, bottom for vertical axes).</summary>
        public int IEndPos
        {
            get
            {
                Rectangle r = chart.ChartRect;
                return Horizontal ? r.Left + (int)(r.Width * EndPosition / 100) : r.Top + (int)(r.Height * EndPosition / 100);
            }
        }

        public int CalcXPosValue(double value)
        {
            return CalcPosValue(value);
        }

        public int CalcYPosValue(double value)
        {
            return CalcPosValue(value);
        }

        /// <summary>The axis value at the given pixel.</summary>
        public double CalcPosPoint(int pixel)
        {
            double min, max;
            GetMinMax(out min, out max);
            int start = IStartPos;
            int end = IEndPos;
            if (end == start)
            {
                return min;
            }
            double fraction = Horizontal ? (double)(pixel - start) / (end - start) : (double)(end - pixel) / (end - start);
            return min + fraction * (max - min);
        }

        public double InternalCalcPosPoint(int pixel)
        {
            return CalcPosPoint(pixel);
        }

        internal int CalcPosValue(double value)
        {
            double min, max;
            GetMinMax(out min, out max);
            return (int)Math.Round(Map(value, min, max, IStartPos, IEndPos));
        }

        /// <summary>Pixel of a value for the given range and pixel extent, kept inside a drawable range.</summary>
        internal double Map(double value, double min, double max, int start, int end)
        {
            double range = max - min;
            if (range == 0 || double.IsNaN(range) || double.IsInfinity(range))
            {
                range = 1;
            }
            double fraction = (value - min) / range;
            double pixel = Horizontal ? start + fraction * (end - start) : end - fraction * (end - start);
            if (double.IsNaN(pixel))
            {
                pixel = start;
            }
            return Math.Max(-100000, Math.Min(100000, pixel));
        }

        internal void GetMinMax(out double min, out double max)
        {
            if (cached)
            {
                min = cachedMin;
                max = cachedMax;
                return;
            }
            min = minimum;
            max = maximum;
            if (AutomaticMinimum || AutomaticMaximum)
            {
                double dataMin, dataMax;
                if (chart.DataRange(this, out dataMin, out dataMax))
                {
                    if (AutomaticMinimum)
                    {
                        min = dataMin;
                    }
                    if (AutomaticMaximum)
                    {
                        max = dataMax;
                    }
                }
            }
        }

        /// <summary>Fixes the range for the time of one drawing, so the data is scanned once.</summary>
        internal void BeginDraw()
        {
            cached = false;
            GetMinMax(out cachedMin, out cachedMax);
            cached = true;
        }

        internal void EndDraw()
        {
            cached = false;
        }

        internal void GetRaw(out double min, out double max, out bool autoMin, out bool autoMax)
        {
            min = minimum;
            max = maximum;
            autoMin = AutomaticMinimum;
            autoMax = AutomaticMaximum;
        }

        internal void SetRaw(double min, double max, bool autoMin, bool autoMax)
        {
            minimum = min;
            maximum = max;
            AutomaticMinimum = autoMin;
            AutomaticMaximum = autoMax;
            cached = false;
        }
    }

    public class CustomAxes : IEnumerable<Axis>
    {
        private readonly List<Axis> axes = new List<Axis>();

        public int Count { get { return axes.Count; } }
        public Axis this[int index] { get { return axes[index]; } }

        public void Add(Axis axis)
        {
            axes.Add(axis);
        }

        public IEnumerator<Axis> GetEnumerator()
        {
            return axes.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class Axes
    {
        internal Axes(Chart chart)
        {
            Left = new Axis(false, false, chart);
            Right = new Axis(false, true, chart);
            Top = new Axis(true, true, chart);
            Bottom = new Axis(true, false, chart);
            Depth = new Axis(false, false, chart);
            DepthTop = new Axis(false, true, chart);
        }

        public Axis Left { get; }
        public Axis Right { get; }
        public Axis Top { get; }
        public Axis Bottom { get; }
        public Axis Depth { get; }
        public Axis DepthTop { get; }
        public CustomAxes Custom { get; } = new CustomAxes();
        public bool Automatic { get; set; } = true;

        /// <summary>Left, Top, Right, Bottom, Depth, DepthTop, then the custom axes.</summary>
        public int Count { get { return 6 + Custom.Count; } }

        public Axis this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return Left;
                    case 1: return Top;
                    case 2: return Right;
                    case 3: return Bottom;
                    case 4: return Depth;
                    case 5: return DepthTop;
                    default: return Custom[index - 6];
                }
            }
        }
    }
}
