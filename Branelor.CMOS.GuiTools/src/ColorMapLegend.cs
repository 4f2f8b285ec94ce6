/*
 * Draws a vertical color-scale legend on a panel. Create renders a color list into a bitmap strip,
 * places the Min and Max labels below and above it, and requests a repaint. The last list is kept,
 * so each resize rebuilds the strip at the new size. OnPaint only draws the stored bitmap with a
 * black outline.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Branelor.CMOS.GuiTools
{
    public class ColorMapLegend : Panel
    {
        private List<Color> colorPalette = new List<Color>();
        private Label labelMin = new Label();
        private Label labelMax = new Label();
        private Bitmap colorBar = new Bitmap(1, 1);
        /// <summary>
        /// Fractions of the panel size: the strip starts 40% across and 40% down, is 30% of the
        /// width (capped at 20 px) and is 40% of the height.
        /// </summary>
        private double colorBarX = 0.4, colorBarY = 0.4, colorBarWidth = 0.3, colorBarHeight = 0.4;

        public string LabelMin
        {
            get { return labelMin.Text; }
            set { labelMin.Text = value; }
        }

        public string LabelMax
        {
            get { return labelMax.Text; }
            set { labelMax.Text = value; }
        }

        public ColorMapLegend() : base()
        {
            DoubleBuffered = true;
            MinimumSize = new Size(10, 50);

            labelMin.Text = "Min";
            labelMin.ForeColor = Color.Black;
            labelMin.TextAlign = ContentAlignment.MiddleCenter;
            labelMax.Text = "Max";
            labelMax.ForeColor = Color.Black;
            labelMax.TextAlign = ContentAlignment.MiddleCenter;

            Controls.Add(labelMin);
            Controls.Add(labelMax);
        }

        void Initialize()
        {
        }

        /// <summary>
        /// Maps pixel row v to a palette index, inverted so that the top row gets maxIndex. For
        /// example, with maxIndex 9 and a 100 px strip, row 50 gives 9 - (int)4.5 = 5, and row 99
        /// gives 1.
        /// </summary>
        int ValueToIndex(int maxIndex, int v)
        {
            int index = maxIndex - (int)(((double)v / (double)colorBar.Height) * maxIndex);
            if (index > maxIndex)
                index = maxIndex;
            if (index < 0)
                index = 0;
            return index;
        }

        public void Create(List<System.Drawing.Color> colorPalette)
        {

            // An empty list is ignored, including the resize that runs before any palette has been
            // supplied.
            if (colorPalette.Count > 0)
            {
                this.colorPalette = colorPalette;
                // For a 200 px tall panel, the strip spans y 80 to 160, so the Min label sits at
                // 165 and the Max label ends at 80.
                labelMin.Location = new Point(0, (int)(Height * (colorBarY + colorBarHeight)) + 5);
                labelMax.Location = new Point(0, (int)(Height * colorBarY) - labelMax.Height);
                labelMin.Size = new Size(Width, labelMin.Height);
                labelMax.Size = new Size(Width, labelMin.Height);
                int w = (int)(colorBarWidth * Width);
                if (w > 20)
                    w = 20;
                colorBar = new Bitmap(w, (int)(colorBarHeight * Height));

                int maxIndex = colorPalette.Count - 1;
                for (int y = 0; y < colorBar.Height; y++)
                {
                    for (int x = 0; x < colorBar.Width; x++)
                    {
                        colorBar.SetPixel(x, y, colorPalette[ValueToIndex(maxIndex, y)]);
                    }
                }

                Invalidate();
            }


        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            Create(colorPalette);
        }


        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;

            int x = (int)(colorBarX * Width);
            int y = (int)(colorBarY * Height);

            g.DrawImage(colorBar, new Point(x, y));
            g.DrawRectangle(Pens.Black, x, y, colorBar.Width, colorBar.Height);
        }
    }
}
