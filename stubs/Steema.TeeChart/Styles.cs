// Stand-in for Steema TeeChart for .NET (WinForms), a licensed charting library that can't be had here.
// Steema.TeeChart.Styles: series that keep x/y values (and per point colours) and draw themselves as
// lines or points.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Steema.TeeChart.Drawing;

namespace Steema.TeeChart.Styles
{
    public enum VerticalAxis { Left, Custom }

    /// <summary>
    /// Only three shapes exist in this stub, while TeeChart's PointerStyles also has Triangle,
    /// Cross, Star and others.
    /// </summary>
    public enum PointerStyles { Rectangle, Circle, Diamond }

    public class ValueList
    {
        internal readonly List<double> Values = new List<double>();

        public int Count { get { return Values.Count; } }
        public double this[int index] { get { return Values[index]; } set { Values[index] = value; } }
        public double Minimum { get { return Values.Count == 0 ? 0 : Values.Min(); } }
        public double Maximum { get { return Values.Count == 0 ? 0 : Values.Max(); } }
    }

    public class SeriesLegend
    {
        public bool Visible { get; set; } = true;
    }

    public abstract class Series
    {
        internal Chart chart;
        private bool visible = true;
        /// <summary>Colour of each point; Color.Empty takes the series colour.</summary>
        internal readonly List<Color> Colors = new List<Color>();

        public string Title { get; set; } = "";
        public Color Color { get; set; } = Color.Empty;
        public bool Visible { get { return visible; } set { visible = value; chart?.Invalidate(); } }
        public ValueList XValues { get; } = new ValueList();
        public ValueList YValues { get; } = new ValueList();
        public SeriesLegend Legend { get; } = new SeriesLegend();
        public int Count { get { return XValues.Count; } }
        public VerticalAxis VertAxis { get; set; }
        public Axis CustomVertAxis { get; set; }
        public Axis GetHorizAxis { get { return chart?.Axes.Bottom; } }

        internal Axis VerticalAxisUsed
        {
            get { return VertAxis == VerticalAxis.Custom && CustomVertAxis != null ? CustomVertAxis : chart.Axes.Left; }
        }

        public int Add(double x, double y)
        {
            return Add(x, y, Color.Empty);
        }

        /// <summary>Color.Transparent hides the line that ends at this point.</summary>
        public int Add(double x, double y, Color color)
        {
            XValues.Values.Add(x);
            YValues.Values.Add(y);
            Colors.Add(color);
            chart?.Invalidate();
            return XValues.Count - 1;
        }

        public void Delete(int start, int count)
        {
            XValues.Values.RemoveRange(start, count);
            YValues.Values.RemoveRange(start, count);
            Colors.RemoveRange(start, count);
            chart?.Invalidate();
        }

        public void Clear()
        {
            XValues.Values.Clear();
            YValues.Values.Clear();
            Colors.Clear();
            chart?.Invalidate();
        }

        public double MinXValue()
        {
            return XValues.Minimum;
        }

        public double MaxXValue()
        {
            return XValues.Maximum;
        }

        public double MinYValue()
        {
            return YValues.Minimum;
        }

        public double MaxYValue()
        {
            return YValues.Maximum;
        }

        /// <summary>Pixel positions of all points for the given axis ranges.</summary>
        internal PointF[] Pixels(Axis h, double hMin, double hMax, Axis v, double vMin, double vMax)
        {
            int hs = h.IStartPos, he = h.IEndPos, vs = v.IStartPos, ve = v.IEndPos;
            var points = new PointF[XValues.Count];
            for (int i = 0; i < points.Length; i++)
            {
                points[i] = new PointF((float)h.Map(XValues.Values[i], hMin, hMax, hs, he), (float)v.Map(YValues.Values[i], vMin, vMax, vs, ve));
            }
            return points;
        }

        internal PointF[] Pixels()
        {
            double hMin, hMax, vMin, vMax;
            GetHorizAxis.GetMinMax(out hMin, out hMax);
            VerticalAxisUsed.GetMinMax(out vMin, out vMax);
            return Pixels(GetHorizAxis, hMin, hMax, VerticalAxisUsed, vMin, vMax);
        }

        internal abstract void Draw(Graphics g, Color color);

        /// <summary>Index of the point at (or line next to) the pixel, or -1.</summary>
        internal abstract int Clicked(int x, int y);
    }

    public abstract class BaseLine : Series
    {
        public ChartPen LinePen { get; } = new ChartPen();

        internal override void Draw(Graphics g, Color color)
        {
            PointF[] points = Pixels();
            if (points.Length < 2)
            {
                return;
            }
            using (System.Drawing.Pen pen = LinePen.CreatePen(color))
            {
                if (Colors.All(c => c.IsEmpty))
                {
                    g.DrawLines(pen, points);
                    return;
                }
                for (int i = 1; i < points.Length; i++)
                {
                    Color pointColor = Colors[i];
                    if (pointColor.IsEmpty)
                    {
                        g.DrawLine(pen, points[i - 1], points[i]);
                    }
                    else if (pointColor.A != 0)
                    {
                        using (System.Drawing.Pen own = LinePen.CreatePen(pointColor))
                        {
                            g.DrawLine(own, points[i - 1], points[i]);
                        }
                    }
                }
            }
        }

        internal override int Clicked(int x, int y)
        {
            PointF[] points = Pixels();
            for (int i = 0; i < points.Length; i++)
            {
                PointF a = points[i];
                PointF b = i + 1 < points.Length ? points[i + 1] : a;
                if (Distance(x, y, a, b) <= 3)
                {
                    return Math.Abs(x - a.X) + Math.Abs(y - a.Y) <= Math.Abs(x - b.X) + Math.Abs(y - b.Y) ? i : i + 1;
                }
            }
            return -1;
        }

        private static double Distance(int x, int y, PointF a, PointF b)
        {
            double dx = b.X - a.X, dy = b.Y - a.Y;
            double length = dx * dx + dy * dy;
            double t = length == 0 ? 0 : Math.Max(0, Math.Min(1, ((x - a.X) * dx + (y - a.Y) * dy) / length));
            double px = a.X + t * dx - x, py = a.Y + t * dy - y;
            return Math.Sqrt(px * px + py * py);
        }
    }

    public class Line : BaseLine
    {
    }

    public class FastLine : BaseLine
    {
    }

    public class SeriesPointer
    {
        public PointerStyles Style { get; set; }
        public int HorizSize { get; set; } = 4;
        public int VertSize { get; set; } = 4;
        public ChartPen Pen { get; } = new ChartPen();
        public ChartBrush Brush { get; } = new ChartBrush { Color = Color.Empty };
    }

    public class Points : Series
    {
        public SeriesPointer Pointer { get; } = new SeriesPointer();

        internal override void Draw(Graphics g, Color color)
        {
            PointF[] points = Pixels();
            for (int i = 0; i < points.Length; i++)
            {
                Color fill = !Colors[i].IsEmpty ? Colors[i] : !Pointer.Brush.Color.IsEmpty ? Pointer.Brush.Color : color;
                RectangleF r = new RectangleF(points[i].X - Pointer.HorizSize, points[i].Y - Pointer.VertSize, 2 * Pointer.HorizSize, 2 * Pointer.VertSize);
                var path = new System.Drawing.Drawing2D.GraphicsPath();
                if (Pointer.Style == PointerStyles.Circle)
                {
                    path.AddEllipse(r);
                }
                else if (Pointer.Style == PointerStyles.Diamond)
                {
                    path.AddPolygon(new[] { new PointF(points[i].X, r.Top), new PointF(r.Right, points[i].Y), new PointF(points[i].X, r.Bottom), new PointF(r.Left, points[i].Y) });
                }
                else
                {
                    path.AddRectangle(r);
                }
                using (path)
                using (var brush = new SolidBrush(fill))
                {
                    g.FillPath(brush, path);
                    if (Pointer.Pen.Visible)
                    {
                        using (System.Drawing.Pen pen = Pointer.Pen.CreatePen())
                        {
                            g.DrawPath(pen, path);
                        }
                    }
                }
            }
        }

        internal override int Clicked(int x, int y)
        {
            PointF[] points = Pixels();
            for (int i = points.Length - 1; i >= 0; i--)
            {
                if (Math.Abs(points[i].X - x) <= Pointer.HorizSize && Math.Abs(points[i].Y - y) <= Pointer.VertSize)
                {
                    return i;
                }
            }
            return -1;
        }
    }

    public class SeriesCollection : IEnumerable<Series>
    {
        private readonly Chart chart;
        private readonly List<Series> series = new List<Series>();

        internal SeriesCollection(Chart chart)
        {
            this.chart = chart;
        }

        public int Count { get { return series.Count; } }
        public Series this[int index] { get { return series[index]; } }

        /// <summary>A series without a colour takes the next colour of the chart's palette.</summary>
        public Series Add(Series s)
        {
            s.chart = chart;
            if (s.Color.IsEmpty)
            {
                s.Color = chart.Palette[series.Count % chart.Palette.Length];
            }
            series.Add(s);
            chart.Invalidate();
            return s;
        }

        public void Remove(Series s)
        {
            if (series.Remove(s))
            {
                s.chart = null;
                chart.Invalidate();
            }
        }

        /// <summary>
        /// The dispose argument is ignored in this stub, and the series are only detached from the
        /// chart, whereas TeeChart's Clear(true) also disposes them.
        /// </summary>
        public void Clear(bool dispose)
        {
            foreach (Series s in series)
            {
                s.chart = null;
            }
            series.Clear();
            chart.Invalidate();
        }

        internal Series[] ToArray()
        {
            return series.ToArray();
        }

        public IEnumerator<Series> GetEnumerator()
        {
            return series.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
