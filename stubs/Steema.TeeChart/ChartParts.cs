// Stand-in for Steema TeeChart for .NET (WinForms), a licensed charting library that can't be had here.
// The chart's parts: titles, legend, panel, walls, aspect, zoom and panning settings.
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;
using Steema.TeeChart.Drawing;

namespace Steema.TeeChart
{
    /// <summary>
    /// Horizontal-only zooming cannot be chosen in this stub, unlike TeeChart, whose ZoomDirections
    /// also has Horizontal.
    /// </summary>
    public enum ZoomDirections { Both, None, Vertical }

    /// <summary>
    /// Only Both and None exist here, while TeeChart's ScrollModes also offers Horizontal and
    /// Vertical panning.
    /// </summary>
    public enum ScrollModes { Both, None }

    public enum LegendAlignments { Right }

    public enum LegendStyles { Auto }

    public enum ThemeType { Blue }

    /// <summary>A framed text or area: header, legend, panel, walls, axis titles and labels, tool shapes.</summary>
    public class TextShape
    {
        public bool Visible { get; set; } = true;
        public string Text { get; set; } = "";
        public ChartFont Font { get; set; } = new ChartFont();
        public ChartPen Pen { get; } = new ChartPen();
        public ChartBrush Brush { get; } = new ChartBrush();
        public Shadow Shadow { get; } = new Shadow();
        public Bevel Bevel { get; } = new Bevel();
        public ImageBevel ImageBevel { get; } = new ImageBevel();
        public bool Transparent { get; set; }
        public bool ImageTransparent { get; set; }
        public Color Color { get { return Brush.Color; } set { Brush.Color = value; } }
    }

    public class Title : TextShape
    {
    }

    public class AxisTitle : Title
    {
        public int Angle { get; set; }
    }

    public class ChartPanel : TextShape
    {
        internal ChartPanel()
        {
            Brush.Color = SystemColors.Control;
        }
    }

    public class Wall : TextShape
    {
    }

    public class Walls
    {
        public bool Visible { get; set; } = true;
        public Wall Back { get; } = new Wall();
        public Wall Bottom { get; } = new Wall();
        public Wall Left { get; } = new Wall();
        public Wall Right { get; } = new Wall();
    }

    public class LegendSymbol
    {
        public Shadow Shadow { get; } = new Shadow();
    }

    public class Legend : TextShape
    {
        private readonly Chart chart;

        internal Legend(Chart chart)
        {
            this.chart = chart;
        }

        public int FirstValue { get; set; }
        public bool ResizeChart { get; set; } = true;
        public LegendAlignments Alignment { get; set; }
        public LegendStyles LegendStyle { get; set; }
        public bool CheckBoxes { get; set; }
        public LegendSymbol Symbol { get; } = new LegendSymbol();
        public Title Title { get; } = new Title();

        /// <summary>Index of the series whose legend row holds the point, or -1.</summary>
        public int Clicked(int x, int y)
        {
            foreach (KeyValuePair<Rectangle, int> row in chart.LegendRows)
            {
                if (row.Key.Contains(x, y))
                {
                    return row.Value;
                }
            }
            return -1;
        }
    }

    public class Aspect
    {
        private readonly Chart chart;

        internal Aspect(Chart chart)
        {
            this.chart = chart;
        }

        /// <summary>
        /// Defaults to false in this stub, whereas a TeeChart chart starts with View3D set to true.
        /// </summary>
        public bool View3D { get; set; }
        public bool ClipPoints { get; set; } = true;
        public bool Orthogonal { get; set; }
        public SmoothingMode SmoothingMode { get { return chart.Graphics3D.SmoothingMode; } set { chart.Graphics3D.SmoothingMode = value; } }
        public TextRenderingHint TextRenderingHint { get; set; }
        public int ColorPaletteIndex { get; set; }
    }

    public class Zoom
    {
        private readonly Chart chart;

        internal Zoom(Chart chart)
        {
            this.chart = chart;
        }

        /// <summary>True while the user may zoom with the mouse.</summary>
        public bool Active { get { return Direction != ZoomDirections.None; } }
        public ZoomDirections Direction { get; set; } = ZoomDirections.Both;
        /// <summary>Keep every zoom step (true) or only the unzoomed view (false) for Undo.</summary>
        public bool History { get; set; } = true;
        /// <summary>Saved axis states, the oldest first.</summary>
        public ArrayList HistorySteps { get; } = new ArrayList();
        public bool Animated { get; set; }
        public ChartBrush Brush { get; } = new ChartBrush { Color = Color.LightBlue };

        /// <summary>Restores the axes as they were before the last zoom and raises UndoneZoom.</summary>
        public void Undo()
        {
            if (HistorySteps.Count > 0)
            {
                int index = History ? HistorySteps.Count - 1 : 0;
                chart.RestoreAxes((Dictionary<Axis, double[]>)HistorySteps[index]);
                if (History)
                {
                    HistorySteps.RemoveAt(index);
                }
                else
                {
                    HistorySteps.Clear();
                }
            }
            chart.Invalidate();
            chart.Parent?.RaiseUndoneZoom();
        }

        internal void Push()
        {
            if (History || HistorySteps.Count == 0)
            {
                HistorySteps.Add(chart.SaveAxes());
            }
        }
    }

    public class Panning
    {
        public ScrollModes Allow { get; set; } = ScrollModes.Both;
        public MouseButtons MouseButton { get; set; } = MouseButtons.Right;
    }
}
