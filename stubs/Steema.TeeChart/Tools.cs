// Stand-in for Steema TeeChart for .NET (WinForms), a licensed charting library that can't be had here.
// Steema.TeeChart.Tools: cursors, annotations, colour lines and bands, and a draggable rectangle, each
// drawing itself and taking the mouse while it is dragged.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Steema.TeeChart.Drawing;

namespace Steema.TeeChart.Tools
{
    public enum CursorToolStyles { Vertical, Horizontal, Both }

    public enum AnnotationPositions { LeftTop, LeftBottom, RightTop, RightBottom }

    public enum ScrollBarDrawStyle { WhenNeeded }

    public delegate void CursorChangeEventHandler(object sender, CursorChangeEventArgs e);

    public delegate void EndDragLineEventHandler(object sender);

    public class CursorChangeEventArgs : EventArgs
    {
        public double XValue { get; set; }
        public double YValue { get; set; }
    }

    public abstract class Tool
    {
        internal Chart chart;
        private bool active = true;

        public bool Active { get { return active; } set { active = value; chart?.Invalidate(); } }
        public object Tag { get; set; }

        internal virtual bool DrawsBehind { get { return false; } }

        internal virtual void Draw(Graphics g, Chart c)
        {
        }

        /// <summary>True when the tool takes the mouse until the button is released.</summary>
        internal virtual bool MouseDown(MouseEventArgs e)
        {
            return false;
        }

        internal virtual void MouseMove(MouseEventArgs e)
        {
        }

        internal virtual void MouseUp(MouseEventArgs e)
        {
        }
    }

    public class ToolsCollection : IEnumerable<Tool>
    {
        private readonly Chart chart;
        private readonly List<Tool> tools = new List<Tool>();

        internal ToolsCollection(Chart chart)
        {
            this.chart = chart;
        }

        public void Add(Tool tool)
        {
            if (!tools.Contains(tool))
            {
                tool.chart = chart;
                tools.Add(tool);
                chart.Invalidate();
            }
        }

        public void Remove(Tool tool)
        {
            if (tools.Remove(tool))
            {
                chart.Invalidate();
                tool.chart = null;
            }
        }

        internal Tool[] ToArray()
        {
            return tools.ToArray();
        }

        public IEnumerator<Tool> GetEnumerator()
        {
            return tools.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>A vertical and/or horizontal line the user drags; Change reports its position.</summary>
    public class CursorTool : Tool
    {
        private double xValue;
        private double yValue;
        private bool dragX;
        private bool dragY;

        public CursorToolStyles Style { get; set; } = CursorToolStyles.Both;
        public ChartPen Pen { get; } = new ChartPen();
        public event CursorChangeEventHandler Change;

        public double XValue { get { return xValue; } set { xValue = value; OnChange(); } }
        public double YValue { get { return yValue; } set { yValue = value; OnChange(); } }

        private void OnChange()
        {
            chart?.Invalidate();
            Change?.Invoke(this, new CursorChangeEventArgs { XValue = xValue, YValue = yValue });
        }

        internal override void Draw(Graphics g, Chart c)
        {
            Rectangle r = c.ChartRect;
            using (System.Drawing.Pen pen = Pen.CreatePen())
            {
                if (Style != CursorToolStyles.Horizontal)
                {
                    int x = c.Axes.Bottom.CalcXPosValue(xValue);
                    g.DrawLine(pen, x, r.Top, x, r.Bottom);
                }
                if (Style != CursorToolStyles.Vertical)
                {
                    int y = c.Axes.Left.CalcYPosValue(yValue);
                    g.DrawLine(pen, r.Left, y, r.Right, y);
                }
            }
        }

        internal override bool MouseDown(MouseEventArgs e)
        {
            dragX = Style != CursorToolStyles.Horizontal && Math.Abs(e.X - chart.Axes.Bottom.CalcXPosValue(xValue)) <= 3;
            dragY = Style != CursorToolStyles.Vertical && Math.Abs(e.Y - chart.Axes.Left.CalcYPosValue(yValue)) <= 3;
            return dragX || dragY;
        }

        internal override void MouseMove(MouseEventArgs e)
        {
            if (dragX)
            {
                xValue = chart.Axes.Bottom.CalcPosPoint(e.X);
            }
            if (dragY)
            {
                yValue = chart.Axes.Left.CalcPosPoint(e.Y);
            }
            OnChange();
        }

        internal override void MouseUp(MouseEventArgs e)
        {
            dragX = false;
            dragY = false;
        }
    }

    /// <summary>A framed text at a pixel position. Constructed with a chart, it adds itself to its tools.</summary>
    public class Annotation : Tool
    {
        private int width;
        private int height;

        public Annotation(Chart chart)
        {
            chart.Tools.Add(this);
        }

        public string Text { get; set; } = "";
        /// <summary>
        /// Position is stored but not used: Draw always places the text at Left and Top, whereas a
        /// TeeChart annotation is placed at the chosen corner of the chart unless it is given a
        /// custom position.
        /// </summary>
        public AnnotationPositions Position { get; set; }
        public int Left { get; set; }
        public int Top { get; set; }
        public int Width { get { return width > 0 ? width : Measure().Width; } set { width = value; } }
        public int Height { get { return height > 0 ? height : Measure().Height; } set { height = value; } }
        public TextShape Shape { get; } = new TextShape();

        private Size Measure()
        {
            using (var bitmap = new Bitmap(1, 1))
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                SizeF size = g.MeasureString(Text ?? "", Shape.Font.DrawingFont);
                return new Size((int)Math.Ceiling(size.Width) + 6, (int)Math.Ceiling(size.Height) + 4);
            }
        }

        internal override void Draw(Graphics g, Chart c)
        {
            var r = new Rectangle(Left, Top, Width, Height);
            if (!Shape.Transparent)
            {
                using (var brush = new SolidBrush(Shape.Color))
                {
                    g.FillRectangle(brush, r);
                }
            }
            if (Shape.Pen.Visible && Shape.Pen.Color.A != 0)
            {
                using (System.Drawing.Pen pen = Shape.Pen.CreatePen())
                {
                    g.DrawRectangle(pen, r);
                }
            }
            using (var brush = new SolidBrush(Shape.Font.Color))
            {
                g.DrawString(Text ?? "", Shape.Font.DrawingFont, brush, r.Left + 3, r.Top + 2);
            }
        }
    }

    /// <summary>A line at a value of an axis, which the user may drag. Constructed with a chart, it adds itself to its tools.</summary>
    public class ColorLine : Tool
    {
        private double value;
        private bool dragging;

        internal ColorLine()
        {
        }

        public ColorLine(Chart chart)
        {
            chart.Tools.Add(this);
        }

        public bool AllowDrag { get; set; } = true;
        public bool DrawBehind { get; set; }
        public bool NoLimitDrag { get; set; }
        public Axis Axis { get; set; }
        public ChartPen Pen { get; } = new ChartPen();
        public double Value { get { return value; } set { this.value = value; chart?.Invalidate(); } }
        public event EventHandler DragLine;
        public event EndDragLineEventHandler EndDragLine;

        internal override bool DrawsBehind { get { return DrawBehind; } }

        internal override void Draw(Graphics g, Chart c)
        {
            if (Axis == null)
            {
                return;
            }
            Rectangle r = c.ChartRect;
            int p = Axis.CalcPosValue(value);
            using (System.Drawing.Pen pen = Pen.CreatePen())
            {
                if (Axis.Horizontal)
                {
                    g.DrawLine(pen, p, r.Top, p, r.Bottom);
                }
                else
                {
                    g.DrawLine(pen, r.Left, p, r.Right, p);
                }
            }
        }

        internal override bool MouseDown(MouseEventArgs e)
        {
            dragging = AllowDrag && Axis != null && Math.Abs((Axis.Horizontal ? e.X : e.Y) - Axis.CalcPosValue(value)) <= 3;
            return dragging;
        }

        internal override void MouseMove(MouseEventArgs e)
        {
            double v = Axis.CalcPosPoint(Axis.Horizontal ? e.X : e.Y);
            if (!NoLimitDrag)
            {
                v = Math.Max(Axis.Minimum, Math.Min(Axis.Maximum, v));
            }
            Value = v;
            DragLine?.Invoke(this, EventArgs.Empty);
        }

        internal override void MouseUp(MouseEventArgs e)
        {
            if (dragging)
            {
                dragging = false;
                EndDragLine?.Invoke(this);
            }
        }
    }

    /// <summary>A filled band between two values of an axis.</summary>
    public class ColorBand : Tool
    {
        private ColorLine dragged;

        public ColorBand()
        {
            StartLine.Active = false;
            StartLine.AllowDrag = false;
            EndLine.Active = false;
            EndLine.AllowDrag = false;
            Brush.Color = Color.LightGray;
        }

        public bool DrawBehind { get; set; } = true;
        public Axis Axis { get { return StartLine.Axis; } set { StartLine.Axis = value; EndLine.Axis = value; } }
        public double Start { get { return StartLine.Value; } set { StartLine.Value = value; chart?.Invalidate(); } }
        public double End { get { return EndLine.Value; } set { EndLine.Value = value; chart?.Invalidate(); } }
        public ChartBrush Brush { get; } = new ChartBrush();
        public Color Color { get { return Brush.Color; } set { Brush.Color = value; } }
        public ChartPen Pen { get; } = new ChartPen();
        public ColorLine StartLine { get; } = new ColorLine();
        public ColorLine EndLine { get; } = new ColorLine();
        public ChartPen StartLinePen { get { return StartLine.Pen; } }
        public ChartPen EndLinePen { get { return EndLine.Pen; } }
        public bool ResizeStart { get { return StartLine.AllowDrag; } set { StartLine.AllowDrag = value; } }
        public bool ResizeEnd { get { return EndLine.AllowDrag; } set { EndLine.AllowDrag = value; } }

        internal override bool DrawsBehind { get { return DrawBehind; } }

        public void Dispose()
        {
            chart?.Tools.Remove(this);
        }

        internal override void Draw(Graphics g, Chart c)
        {
            if (Axis == null)
            {
                return;
            }
            Rectangle r = c.ChartRect;
            int a = Axis.CalcPosValue(Start);
            int b = Axis.CalcPosValue(End);
            Rectangle band = Axis.Horizontal
                ? Rectangle.FromLTRB(Math.Min(a, b), r.Top, Math.Max(a, b), r.Bottom)
                : Rectangle.FromLTRB(r.Left, Math.Min(a, b), r.Right, Math.Max(a, b));
            band.Intersect(r);
            if (Brush.Visible)
            {
                int alpha = Brush.Color.A * (100 - Brush.Gradient.Transparency) / 100;
                using (var brush = new SolidBrush(Color.FromArgb(alpha, Brush.Color)))
                {
                    g.FillRectangle(brush, band);
                }
            }
            if (Pen.Visible)
            {
                using (System.Drawing.Pen pen = Pen.CreatePen())
                {
                    g.DrawRectangle(pen, band);
                }
            }
            foreach (ColorLine line in new[] { StartLine, EndLine })
            {
                if (line.Active && line.Pen.Visible)
                {
                    line.Draw(g, c);
                }
            }
        }

        internal override bool MouseDown(MouseEventArgs e)
        {
            foreach (ColorLine line in new[] { StartLine, EndLine })
            {
                line.chart = chart;
                if (line.Active && line.MouseDown(e))
                {
                    dragged = line;
                    return true;
                }
            }
            return false;
        }

        internal override void MouseMove(MouseEventArgs e)
        {
            dragged?.MouseMove(e);
        }

        internal override void MouseUp(MouseEventArgs e)
        {
            dragged?.MouseUp(e);
            dragged = null;
        }
    }

    /// <summary>A rectangle in pixels that the user moves or resizes at its left and right edges.</summary>
    public class RectangleTool : Tool
    {
        private enum Drag { None, Move, LeftEdge, RightEdge }

        private Drag drag;
        private int startX;
        private int startLeft;
        private int startWidth;

        public Cursor Cursor { get; set; }
        public bool AllowDrag { get; set; } = true;
        public bool AllowResize { get; set; } = true;
        public int Left { get; set; }
        public int Top { get; set; }
        public int Width { get; set; } = 50;
        public int Height { get; set; } = 50;
        public TextShape Shape { get; } = new TextShape();
        public event EventHandler Dragging;
        public event EventHandler Dragged;
        public event EventHandler Resizing;
        public event EventHandler Resized;

        internal override void Draw(Graphics g, Chart c)
        {
            var r = new Rectangle(Left, Top, Width, Height);
            if (Shape.Brush.Visible)
            {
                using (var brush = new SolidBrush(Shape.Color))
                {
                    g.FillRectangle(brush, r);
                }
            }
            if (Shape.Pen.Visible)
            {
                using (System.Drawing.Pen pen = Shape.Pen.CreatePen())
                {
                    g.DrawRectangle(pen, r);
                }
            }
        }

        internal override bool MouseDown(MouseEventArgs e)
        {
            drag = Drag.None;
            if (e.Y < Top || e.Y > Top + Height || e.X < Left - 3 || e.X > Left + Width + 3)
            {
                return false;
            }
            if (AllowResize && Math.Abs(e.X - Left) <= 3)
            {
                drag = Drag.LeftEdge;
            }
            else if (AllowResize && Math.Abs(e.X - (Left + Width)) <= 3)
            {
                drag = Drag.RightEdge;
            }
            else if (AllowDrag && e.X >= Left && e.X <= Left + Width)
            {
                drag = Drag.Move;
            }
            startX = e.X;
            startLeft = Left;
            startWidth = Width;
            return drag != Drag.None;
        }

        internal override void MouseMove(MouseEventArgs e)
        {
            int dx = e.X - startX;
            switch (drag)
            {
                case Drag.Move:
                    Left = startLeft + dx;
                    Dragging?.Invoke(this, EventArgs.Empty);
                    break;
                case Drag.LeftEdge:
                    Left = startLeft + dx;
                    Width = startWidth - dx;
                    Resizing?.Invoke(this, EventArgs.Empty);
                    break;
                case Drag.RightEdge:
                    Width = startWidth + dx;
                    Resizing?.Invoke(this, EventArgs.Empty);
                    break;
            }
            chart?.Invalidate();
        }

        internal override void MouseUp(MouseEventArgs e)
        {
            if (drag == Drag.Move)
            {
                Dragged?.Invoke(this, EventArgs.Empty);
            }
            else if (drag != Drag.None)
            {
                Resized?.Invoke(this, EventArgs.Empty);
            }
            drag = Drag.None;
        }
    }

    /// <summary>Scroll bar for a long legend; the legend here is drawn without one.</summary>
    public class LegendScrollBar : Tool
    {
        public ScrollBarDrawStyle DrawStyle { get; set; }
    }

    /// <summary>Scrolling an axis by dragging it; kept as a setting only.</summary>
    public class AxisScroll : Tool
    {
        public Cursor Cursor { get; set; }
    }
}
