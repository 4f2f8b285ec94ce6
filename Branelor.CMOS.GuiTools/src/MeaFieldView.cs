using System;
using System.Drawing;
using System.Windows.Forms;

namespace Branelor.CMOS.GuiTools
{
    /// <summary>
    /// Panel that holds a <see cref="MeaField"/> panel.
    /// The panel is stretched to place on the outer area of the <see cref="MeaField"/> in order to display axis labels.
    /// </summary>
    public class MeaFieldView : Panel
    {
        // Axis labels
        public Label XLeft { get; set; }
        public Label XRight { get; set; }
        public Label YBottom { get; set; }
        public Label YTop { get; set; }

        // Main view to display a MEA topology
        public MeaField MeaField { get; private set; }
        // Legend displaying the grayscale map interval mapped to the associated value range 
        private ColorMapLegend legend = new ColorMapLegend();  

        /// <summary>
        /// Sets the MEA topology for the view's panel
        /// </summary>
        public MeaFieldView()
        {
            this.DoubleBuffered = true;
            this.BackColor = SystemColors.Control;
            this.Padding = new System.Windows.Forms.Padding(30, 30, 100, 30);
            this.XLeft = new Label();
            this.XRight = new Label();
            this.YBottom = new Label();
            this.YTop = new Label();
            this.XLeft.BackColor = Color.Transparent;
            this.XRight.BackColor = Color.Transparent;
            this.YBottom.BackColor = Color.Transparent;
            this.YTop.BackColor = Color.Transparent;
            this.XLeft.TextAlign = ContentAlignment.MiddleCenter;
            this.XRight.TextAlign = ContentAlignment.MiddleCenter;
            this.YBottom.TextAlign = ContentAlignment.MiddleCenter;
            this.YTop.TextAlign = ContentAlignment.MiddleCenter;
            this.XLeft.AutoSize = true;
            this.XRight.AutoSize = true;
            this.YBottom.AutoSize = true;
            this.YTop.AutoSize = true;
            this.MeaField = new MeaField();
            Controls.Add(legend);
            Controls.Add(this.MeaField);
            Controls.Add(this.XLeft);
            Controls.Add(this.XRight);
            Controls.Add(this.YBottom);
            Controls.Add(this.YTop);
        }

        /// <summary>
        /// Sets the valid recording region for the MEA
        /// </summary>
        public Roi ChipRegion
        {
            get
            {
                return this.MeaField.ChipRegion;
            }
            set
            {
                XLeft.Text = value.Left.ToString();
                XRight.Text = value.Right.ToString();
                YTop.Text = value.Top.ToString();
                YBottom.Text = value.Bottom.ToString();
                this.MeaField.ChipRegion = value;
                SizePlot();
            }
        }

        /// <summary>
        /// Sets the palette of the grayscale map
        /// </summary>
        /// <param name="labelMin">Label of the left side value under the legend box</param>
        /// <param name="labelMax">Label of the right side value under the legend box</param>
        /// <param name="colorPalette">Color palette of the grayscale map</param>
        public void SetLegend(string labelMin, string labelMax, System.Collections.Generic.List<Color> colorPalette)
        {
            legend.Create(colorPalette);
            legend.LabelMin = labelMin;
            legend.LabelMax = labelMax;
        }

        /// <summary>
        /// Sets the legend visibility (the grayscale map in a heatmap application)
        /// </summary>
        /// <param name="visible">Is the grayscale map visible?</param>
        public void SetLegendVisible(bool visible)
        {
            legend.Visible = visible;
        }

        /// <summary>
        /// Sizes the MEA topology to match the valid recording region aspect ratio and to place it at the parent panel's center
        /// </summary>
        private void SizePlot()
        {
            int w = (Width - Padding.Horizontal) / (2 * ChipRegion.Width) * 2 * ChipRegion.Width;
            int h = (Height - Padding.Vertical) / (2 * ChipRegion.Height) * 2 * ChipRegion.Height;
            if (w < 2 * ChipRegion.Width)
            {
                w = 2 * ChipRegion.Width;
            }
            if (h < 2 * ChipRegion.Height)
            {
                h = 2 * ChipRegion.Height;
            }
            int scale_x = (w) / (ChipRegion.Width);
            int scale_y = (h) / (ChipRegion.Height);
            if (scale_x > scale_y)
            {
                w = w / scale_x * scale_y;
            }
            if (scale_y > scale_x)
            {
                h = h / scale_y * scale_x;
            }

            if (h != MeaField.Size.Height || w != MeaField.Size.Width)
            {
                MeaField.Size = new Size(w, h);
            }
            MeaField.Left = (Width - MeaField.Width) / 2;
            MeaField.Top = (Height - MeaField.Height) / 2;
            int pad = 5;
            XLeft.Left = MeaField.Left - XLeft.Width / 2;
            XLeft.Top = MeaField.Top - XLeft.Height - pad;
            XRight.Left = MeaField.Left + MeaField.Width - XRight.Width / 2;
            XRight.Top = MeaField.Top - XRight.Height - pad;
            YBottom.Left = MeaField.Left - YBottom.Width - pad;
            YBottom.Top = MeaField.Top + MeaField.Height - YBottom.Height / 2;
            YTop.Left = MeaField.Left - YTop.Width - pad;
            YTop.Top = MeaField.Top - YTop.Height / 2;
            legend.Left = MeaField.Right + 10;
            legend.Top = MeaField.Top;
            legend.Width = 60;
            legend.Height = MeaField.Height;
        }

        /// <summary>
        /// Listens to the size changes
        /// </summary>
        /// <param name="e"><see cref="EventArgs"/></param>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            SizePlot();
        }
    }
}
