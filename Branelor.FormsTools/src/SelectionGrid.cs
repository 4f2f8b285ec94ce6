/*
 * An electrode grid control. CreateGrid places the named elements at their grid positions; the
 * grid spans up to the largest column and row used. Elements are drawn in UnselectedElementColor
 * unless SetElement gave them a colour, as squares (Labeled) or hexagons (Hexagon), optionally
 * labelled with their names, over the control's background image. With AutoSizeElements the cells
 * fill the control; otherwise they keep the element size given to CreateGrid and the control
 * takes the grid's size. Hovering reports the element, or with InteractiveBorder the row or column
 * whose border strip is under the mouse; dragging a rectangle (or, with DisableMouseDrag, a click)
 * reports the covered cells through EvtSelect while EnableSelection is set.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Branelor.FormsTools
{
    /// <summary>
    /// Element positions are cell coordinates (column, row) counted from the top-left cell at
    /// (0,0). Row and column border strips of width InteractiveBorderGap lie to the left of and
    /// above the cells.
    /// </summary>
    public class SelectionGrid : UserControl
    {
        /// <summary>
        /// Row and Column mean the left or the top border strip. Their hit Position carries -1 for
        /// the axis that does not apply.
        /// </summary>
        public enum enType
        {
            Element,
            Row,
            Column
        }

        public enum enStyle
        {
            Labeled,
            Hexagon
        }

        public class MousePositionEventArgs : EventArgs
        {
            public enType Type { get; private set; }
            public Point Position { get; private set; }

            public MousePositionEventArgs(enType type, Point position)
            {
                Type = type;
                Position = position;
            }
        }

        /// <summary>
        /// Inclusive cell bounds of a selection.
        /// </summary>
        public class SelectEventArgs : EventArgs
        {
            public int Left { get; private set; }
            public int Right { get; private set; }
            public int Top { get; private set; }
            public int Bottom { get; private set; }

            public SelectEventArgs(int left, int right, int top, int bottom)
            {
                Left = left;
                Right = right;
                Top = top;
                Bottom = bottom;
            }
        }

        public event Action<MousePositionEventArgs> EvtMouseEnterGridElement;
        public event Action<EventArgs> EvtMouseLeaveGridElement;
        public event Action<SelectEventArgs> EvtSelect;

        /// <summary>
        /// Each entry is a cell position and an optional label. Several entries may share a
        /// position, and each is then drawn into the same cell.
        /// </summary>
        private readonly List<Tuple<Point, string>> elements = new List<Tuple<Point, string>>();
        /// <summary>
        /// Keyed by cell position. A cell without an entry is drawn in UnselectedElementColor.
        /// </summary>
        private readonly Dictionary<Point, Color> elementColors = new Dictionary<Point, Color>();
        /// <summary>
        /// Pixel size of one cell when AutoSizeElements is off.
        /// </summary>
        private Size elementSize = new Size(6, 6);
        private enStyle style = enStyle.Labeled;
        /// <summary>
        /// The last hit that was reported, kept so that enter and leave events fire only when the
        /// hit changes.
        /// </summary>
        private MousePositionEventArgs hovered;
        /// <summary>
        /// Non-null exactly while a left-button selection is in progress. It holds the clamped
        /// start cell.
        /// </summary>
        private Point? dragStart;
        private Point dragEnd;
        /// <summary>
        /// Type of the hit where the drag began. It decides whether whole rows or whole columns are
        /// selected.
        /// </summary>
        private enType dragType;

        public bool EnableSelection { get; set; }
        public bool AutoSizeElements { get; set; }
        public bool GridVisible { get; set; }
        public bool GridBorder { get; set; }
        public bool InteractiveBorder { get; set; }
        public int InteractiveBorderGap { get; set; }
        public Color UnselectedElementColor { get; set; }
        public Color DragRectangleColor { get; set; }
        public bool LabelsOnElectrodeVisible { get; set; }
        public int ElectrodelabelFontSize { get; set; }
        public bool DisableMouseDrag { get; set; }

        /// <summary>
        /// At least 1, also for an empty grid.
        /// </summary>
        public int Columns { get; private set; }
        public int Rows { get; private set; }

        public SelectionGrid()
        {
            DoubleBuffered = true;
            Columns = 1;
            Rows = 1;
            GridVisible = true;
            UnselectedElementColor = Color.LightGray;
            DragRectangleColor = Color.LightGray;
        }

        /// <summary>
        /// The given list is copied, and all colours set earlier are dropped. Example: elements at
        /// (0,0) and (3,2) give 4 columns and 3 rows.
        /// </summary>
        public void CreateGrid(List<Tuple<Point, string>> gridElements, Size size, enStyle gridStyle)
        {
            elements.Clear();
            elements.AddRange(gridElements);
            elementColors.Clear();
            elementSize = size;
            style = gridStyle;
            Columns = 1;
            Rows = 1;
            foreach (var element in elements)
            {
                // The start value of 1 keeps Columns and Rows at least 1, also for an empty list
                // or negative positions.
                Columns = Math.Max(Columns, element.Item1.X + 1);
                Rows = Math.Max(Rows, element.Item1.Y + 1);
            }
            if (!AutoSizeElements)
            {
                // Fixed-size mode sizes the control to the grid. For example, a gap of 10 and 4
                // columns of 6 px give a width of 34.
                Size = GetGridSize();
            }
            Invalidate();
        }

        /// <summary>
        /// Resets the grid to a single empty cell without repainting.
        /// </summary>
        public void ClearGrid()
        {
            elements.Clear();
            elementColors.Clear();
            Columns = 1;
            Rows = 1;
        }

        public void ClearElements()
        {
            elementColors.Clear();
            Invalidate();
        }

        public void SetElement(Point position, Color color, string name)
        {
            // Only the colour is stored against the position. The label drawn for a cell comes
            // from the list given to CreateGrid.
            elementColors[position] = color;
            Invalidate();
        }

        public override Size GetPreferredSize(Size proposedSize)
        {
            return AutoSizeElements ? base.GetPreferredSize(proposedSize) : GetGridSize();
        }

        private int Gap
        {
            // The border strips take up space only while InteractiveBorder is set. Otherwise the
            // cells start at the control's edge.
            get { return InteractiveBorder ? InteractiveBorderGap : 0; }
        }

        private Size GetGridSize()
        {
            return new Size(Gap + Columns * elementSize.Width, Gap + Rows * elementSize.Height);
        }

        private SizeF GetCellSize()
        {
            if (AutoSizeElements)
            {
                // The client area minus the gap is shared equally. Example: a width of 210, a gap
                // of 10 and 4 columns give cells 50 px wide. A client area no larger than the gap
                // gives sizes of 0 or less.
                return new SizeF((float)(ClientSize.Width - Gap) / Columns, (float)(ClientSize.Height - Gap) / Rows);
            }
            return elementSize;
        }

        private RectangleF GetCellRectangle(int column, int row)
        {
            SizeF cell = GetCellSize();
            return new RectangleF(Gap + column * cell.Width, Gap + row * cell.Height, cell.Width, cell.Height);
        }

        /// <summary>
        /// The cell, row or column under a point, or null outside the grid.
        /// </summary>
        private MousePositionEventArgs HitTest(Point p)
        {
            SizeF cell = GetCellSize();
            // A cell size of 0 or less can occur in auto mode on a tiny control. Returning null
            // here avoids dividing by it.
            if (cell.Width <= 0 || cell.Height <= 0)
            {
                return null;
            }
            // Math.Floor makes points inside the gap give negative indices instead of truncating
            // to 0. This lets the checks below tell the strips apart from the first cell.
            int column = (int)Math.Floor((p.X - Gap) / cell.Width);
            int row = (int)Math.Floor((p.Y - Gap) / cell.Height);
            // A point in the left strip beside a real row is a Row hit. Example with a gap of 10
            // and a cell height of 50: (5, 70) gives row 1, reported as (-1, 1). The corner where
            // both strips meet matches neither case and returns null.
            if (p.X < Gap && p.Y >= Gap && row < Rows)
            {
                return new MousePositionEventArgs(enType.Row, new Point(-1, row));
            }
            if (p.Y < Gap && p.X >= Gap && column < Columns)
            {
                return new MousePositionEventArgs(enType.Column, new Point(column, -1));
            }
            if (p.X < Gap || p.Y < Gap || column >= Columns || row >= Rows)
            {
                return null;
            }
            return new MousePositionEventArgs(enType.Element, new Point(column, row));
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            MousePositionEventArgs hit = HitTest(e.Location);
            if (hit == null)
            {
                if (hovered != null)
                {
                    hovered = null;
                    EvtMouseLeaveGridElement?.Invoke(EventArgs.Empty);
                }
            }
            else if (hovered == null || hovered.Type != hit.Type || hovered.Position != hit.Position)
            {
                hovered = hit;
                EvtMouseEnterGridElement?.Invoke(hit);
            }

            // The drag end changes only over the grid, so leaving the control keeps the last cell.
            // Row and column hits are clamped so that their -1 becomes 0. Under DisableMouseDrag
            // the end is still updated, but GetDragCells does not use it.
            if (dragStart.HasValue && !DisableMouseDrag && hit != null)
            {
                dragEnd = ClampToGrid(hit.Position);
                Invalidate();
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            if (hovered != null)
            {
                hovered = null;
                EvtMouseLeaveGridElement?.Invoke(EventArgs.Empty);
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            MousePositionEventArgs hit = HitTest(e.Location);
            // A drag starts only with the left button, with EnableSelection set, and on a hit. A
            // press that starts a drag also starts the click selection used under
            // DisableMouseDrag.
            if (e.Button == MouseButtons.Left && EnableSelection && hit != null)
            {
                dragType = hit.Type;
                dragStart = ClampToGrid(hit.Position);
                dragEnd = dragStart.Value;
                Invalidate();
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (!dragStart.HasValue)
            {
                return;
            }
            // The cells are read before dragStart is cleared, because GetDragCells dereferences
            // dragStart.
            Rectangle cells = GetDragCells();
            dragStart = null;
            Invalidate();
            // EnableSelection is checked again here because it may have been turned off during the
            // drag. If so, the drag ends without reporting.
            if (EnableSelection)
            {
                // Subtracting 1 turns the exclusive right and bottom edges back into inclusive
                // bounds. Example: a drag from (1,2) to (3,0) reports left 1, right 3, top 0,
                // bottom 2.
                EvtSelect?.Invoke(new SelectEventArgs(cells.Left, cells.Right - 1, cells.Top, cells.Bottom - 1));
            }
        }

        private Point ClampToGrid(Point p)
        {
            return new Point(Math.Max(0, Math.Min(Columns - 1, p.X)), Math.Max(0, Math.Min(Rows - 1, p.Y)));
        }

        /// <summary>
        /// The dragged cells; a drag started on a row or column border covers whole rows or
        /// columns.
        /// </summary>
        private Rectangle GetDragCells()
        {
            // With DisableMouseDrag the selection is only the cell that was pressed, or its whole
            // row or column.
            Point end = DisableMouseDrag ? dragStart.Value : dragEnd;
            int left = Math.Min(dragStart.Value.X, end.X);
            int right = Math.Max(dragStart.Value.X, end.X);
            int top = Math.Min(dragStart.Value.Y, end.Y);
            int bottom = Math.Max(dragStart.Value.Y, end.Y);
            // A row drag keeps its rows but spans all columns. Example: with 4 columns, a drag
            // from row 1 to row 3 in the left strip covers columns 0 to 3 of rows 1 to 3.
            if (dragType == enType.Row)
            {
                left = 0;
                right = Columns - 1;
            }
            else if (dragType == enType.Column)
            {
                top = 0;
                bottom = Rows - 1;
            }
            // The right and bottom edges are made exclusive, so Width and Height count cells.
            return Rectangle.FromLTRB(left, top, right + 1, bottom + 1);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            SizeF cell = GetCellSize();

            Font labelFont = null;
            // The label font is created for each paint and disposed after the element loop.
            // Without a positive size, no labels are drawn.
            if (LabelsOnElectrodeVisible && ElectrodelabelFontSize > 0)
            {
                labelFont = new Font(Font.FontFamily, ElectrodelabelFontSize);
            }
            using (StringFormat format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
            {
                foreach (var element in elements)
                {
                    RectangleF r = GetCellRectangle(element.Item1.X, element.Item1.Y);
                    Color color;
                    if (!elementColors.TryGetValue(element.Item1, out color))
                    {
                        color = UnselectedElementColor;
                    }
                    using (Brush brush = new SolidBrush(color))
                    {
                        if (style == enStyle.Hexagon)
                        {
                            g.FillPolygon(brush, GetHexagon(r));
                        }
                        else
                        {
                            // Squares are inset by 1 px on each side, which leaves a visible seam
                            // between cells. The Math.Max calls keep the size at least 1 px when a
                            // cell is 2 px or less.
                            g.FillRectangle(brush, r.X + 1, r.Y + 1, Math.Max(1, r.Width - 2), Math.Max(1, r.Height - 2));
                        }
                    }
                    if (labelFont != null && element.Item2 != null)
                    {
                        g.DrawString(element.Item2, labelFont, Brushes.Black, r, format);
                    }
                }
            }
            if (labelFont != null)
            {
                labelFont.Dispose();
            }

            if (GridVisible)
            {
                // The grid lines are semi-transparent (alpha 60) and are drawn over the elements.
                using (Pen pen = new Pen(Color.FromArgb(60, Color.Gray)))
                {
                    for (int x = 0; x <= Columns; x++)
                    {
                        g.DrawLine(pen, Gap + x * cell.Width, Gap, Gap + x * cell.Width, Gap + Rows * cell.Height);
                    }
                    for (int y = 0; y <= Rows; y++)
                    {
                        g.DrawLine(pen, Gap, Gap + y * cell.Height, Gap + Columns * cell.Width, Gap + y * cell.Height);
                    }
                }
            }
            if (GridBorder)
            {
                // The -1 keeps the right and bottom edges inside the grid area.
                g.DrawRectangle(Pens.Gray, Gap, Gap, Columns * cell.Width - 1, Rows * cell.Height - 1);
            }

            if (dragStart.HasValue)
            {
                Rectangle cells = GetDragCells();
                RectangleF first = GetCellRectangle(cells.Left, cells.Top);
                // The overlay size is the cell count times the cell size. A row drag across 4
                // columns of 50 px is 200 px wide.
                RectangleF drag = new RectangleF(first.X, first.Y, cells.Width * cell.Width, cells.Height * cell.Height);
                // A translucent fill (alpha 80) with an opaque 2 px outline in the same colour.
                using (Brush brush = new SolidBrush(Color.FromArgb(80, DragRectangleColor)))
                using (Pen pen = new Pen(Color.FromArgb(255, DragRectangleColor), 2))
                {
                    g.FillRectangle(brush, drag);
                    g.DrawRectangle(pen, drag.X, drag.Y, drag.Width, drag.Height);
                }
            }
        }

        /// <summary>
        /// Flat-topped hexagon: the top and bottom edges are inset by a quarter of the width, and
        /// the side points sit at mid-height. A 40×40 cell at (0,0) gives the points (10,0),
        /// (30,0), (40,20), (30,40), (10,40) and (0,20).
        /// </summary>
        private static PointF[] GetHexagon(RectangleF r)
        {
            float quarter = r.Width / 4;
            float middle = r.Y + r.Height / 2;
            return new[]
            {
                new PointF(r.Left + quarter, r.Top), new PointF(r.Right - quarter, r.Top), new PointF(r.Right, middle),
                new PointF(r.Right - quarter, r.Bottom), new PointF(r.Left + quarter, r.Bottom), new PointF(r.Left, middle)
            };
        }
    }
}
