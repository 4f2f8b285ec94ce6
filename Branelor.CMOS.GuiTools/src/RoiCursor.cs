/*
 * RoiCursor draws a Roi in pixel coordinates as a labelled, optionally filled rectangle and can
 * extend crosshair lines from its edges to the edges of the parent area. Paint is the single
 * drawing step: when Visible is set, it draws the outline, the fill, the ID label and then, if
 * requested, the crosshair lines, which Set recomputes from the current PixelRegion and ParentSize
 * on every call. The hit-test methods pass the point straight to the Roi tests, so clicks are
 * judged against the same rectangle that is drawn.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Branelor.CMOS.GuiTools
{
    /// <summary>
    /// Visible and RectFillColorAlpha are never set by either constructor, so nothing is drawn
    /// until Visible is set, and the fill stays fully transparent until a nonzero alpha is given.
    /// </summary>
    internal class RoiCursor
    {
        /// <summary>
        /// Text drawn next to the rectangle; it is the ID as a string, so the parameterless
        /// constructor gives "-1".
        /// </summary>
        private string label;
        private CrossHairLine topLine = new CrossHairLine();
        private CrossHairLine bottomLine = new CrossHairLine();
        private CrossHairLine leftLine = new CrossHairLine();
        private CrossHairLine rightLine = new CrossHairLine();
        public Roi PixelRegion { get; set; } 
        public Size ParentSize { get; set; }
        public int ID { get; private set; }
        public Color Color { get; set; }
        public int PenWidth { get; set; }
        public DashStyle DashStyle { get; set; }
        public Color RectFillColor { get; set; }
        public int RectFillColorAlpha { get; set; }
        public bool Visible { get; set; }
        public bool ShowCrossHairLines { get; set; }

        /// <summary>
        /// Endpoints of one crosshair segment, overwritten by Set before each draw.
        /// </summary>
        private class CrossHairLine
        {
            public int X1;
            public int X2;
            public int Y1;
            public int Y2;
        }
        /// <summary>
        /// DashStyle and RectFillColor are left at their default values here, unlike in the
        /// parameterless constructor.
        /// </summary>
        public RoiCursor(int id, Roi region, Size parentSize)
        {
            ID = id;
            label = id.ToString();
            PixelRegion = region;
            ParentSize = parentSize;
            Color = Color.Black;
            PenWidth = 2;
        }

        public RoiCursor()
        {
            ID = -1;
            label = ID.ToString();
            PixelRegion = new Roi();
            ParentSize = new Size();
            Color = Color.Black;
            PenWidth = 2;
            DashStyle = DashStyle.Solid;
            RectFillColor = Color.Transparent;
        }

        public void Paint(Graphics gr)
        {
            if (Visible)
            { 
                Pen pen = new Pen(Color, PenWidth);
                pen.DashStyle = DashStyle;
                Rectangle rect = new Rectangle(PixelRegion.Left, PixelRegion.Top, PixelRegion.Width, PixelRegion.Height);
                gr.DrawRectangle(pen, rect);
                using (SolidBrush fillBrush = new SolidBrush(Color.FromArgb(RectFillColorAlpha, RectFillColor)))
                    gr.FillRectangle(fillBrush, rect);
                // The label is placed just right of the Right column and about one font height
                // above Top, so it sits outside the top-right corner.
                Font font = new Font(FontFamily.GenericSansSerif, 10);
                using (SolidBrush textBrush = new SolidBrush(Color))
                    gr.DrawString(label, font, textBrush, PixelRegion.Right + 1, PixelRegion.Top - font.SizeInPoints);
                if (ShowCrossHairLines)
                {
                    // The crosshair lines use the same pen as the outline, so they share its
                    // color, width and dash style.
                    Set(PixelRegion);
                    gr.DrawLine(pen, topLine.X1, topLine.Y1, topLine.X2, topLine.Y2);
                    gr.DrawLine(pen, bottomLine.X1, bottomLine.Y1, bottomLine.X2, bottomLine.Y2);
                    gr.DrawLine(pen, leftLine.X1, leftLine.Y1, leftLine.X2, leftLine.Y2);
                    gr.DrawLine(pen, rightLine.X1, rightLine.Y1, rightLine.X2, rightLine.Y2);
                }
                pen.Dispose();
                font.Dispose();
            }
        }

        public bool Inside(int x, int y)
        {   
            return PixelRegion.Inside(x, y);
        }

        public bool ContainesWithBorder(int x, int y)
        {   
            // The border bands add only the column at Right + 1 and the row at Bottom + 1 to
            // Contains, since the other band positions already lie inside the rectangle.
            return PixelRegion.Contains(x, y) || LeftBorder(x, y) || TopBorder(x, y) || RightBorder(x, y) || BottomBorder(x, y);
        }

        public bool LeftBorder(int x, int y)
        {
            return PixelRegion.LeftBorder(x, y);
        }

        public bool TopBorder(int x, int y)
        {
            return PixelRegion.TopBorder(x, y);
        }

        public bool RightBorder(int x, int y)
        {
            return PixelRegion.RightBorder(x, y);
        }

        public bool BottomBorder(int x, int y)
        {
            return PixelRegion.BottomBorder(x, y);
        }

        /// <summary>
        /// Each line runs from an edge of the rectangle to the matching edge of the parent area,
        /// through the center column or row. The top line ends at Top + Height/2 - Height/2, which
        /// is always Top. The bottom line starts at Top + 2·(Height/2): with Top 20 and Height 11
        /// that is 30, which is Bottom, but with Height 10 it is also 30, which is Bottom + 1.
        /// Width behaves the same way for the left and right lines.
        /// </summary>
        private void Set(Roi pixelRegion)
        {
            Point center = new Point(pixelRegion.Left + pixelRegion.Width / 2, pixelRegion.Top + pixelRegion.Height / 2);
            topLine.X1 = center.X;
            topLine.Y1 = 0;
            topLine.X2 = center.X;
            topLine.Y2 = center.Y - pixelRegion.Height / 2;
            bottomLine.X1 = center.X;
            bottomLine.Y1 = center.Y + pixelRegion.Height / 2;
            bottomLine.X2 = center.X;
            bottomLine.Y2 = ParentSize.Height;
            leftLine.X1 = 0;
            leftLine.Y1 = center.Y;
            leftLine.X2 = center.X - pixelRegion.Width / 2;
            leftLine.Y2 = center.Y;
            rightLine.X1 = center.X + pixelRegion.Width / 2;
            rightLine.Y1 = center.Y;
            rightLine.X2 = ParentSize.Width;
            rightLine.Y2 = center.Y;
        }
    }
}
