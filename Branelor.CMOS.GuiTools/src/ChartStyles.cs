/*
 * Extension methods that restyle Steema TeeChart objects in place. ApplyBaseStyle maps a template
 * value to fixed theme, axis, panel and layout settings on a TChart. ApplyRasterPlotStyle turns a
 * Points series into thin vertical marks. No state is kept, so each call overwrites the target's
 * current settings.
 */
using Steema.TeeChart;
using Steema.TeeChart.Drawing;
using Steema.TeeChart.Styles;
using Steema.TeeChart.Themes;
using System.Drawing;
using System.Windows.Forms;

namespace Branelor.CMOS.GuiTools
{
    public static class ChartStyles
    {
        public enum Templates { BranelorLight }

        public static void ApplyBaseStyle(this Steema.TeeChart.TChart chart, Templates template)
        {
            // Only BranelorLight has a case; any other enum value falls through and leaves the
            // chart unchanged.
            switch (template)
            {
                case Templates.BranelorLight:
                    ApplyBaseStyleBranelorLight(chart);
                    break;
            }
        }


        /// <summary>
        /// The flat theme is applied first, so the explicit font, axis and panel values that follow
        /// take precedence over anything the theme sets.
        /// </summary>
        private static void ApplyBaseStyleBranelorLight(Steema.TeeChart.TChart tChart)
        {
            // Set theme
            Theme.ApplyChartTheme(typeof(FlatTheme), tChart.Chart);
            // Axes text size
            tChart.Axes.Left.Labels.Font.Size = 12;
            tChart.Axes.Bottom.Labels.Font.Size = 12;
            tChart.Axes.Bottom.Grid.Visible = true;
            tChart.Axes.Bottom.Title.Font.Size = 12;
            tChart.Axes.Left.Title.Font.Size = 12;
            // Set design properties
            tChart.Aspect.View3D = false;
            tChart.BackColor = Color.White;
            ColorPalettes.ApplyPalette(tChart.Chart, new Color[] { Color.FromArgb(64, 0, 0, 0) }); // initializes all series with the first color of this palette (black)
            tChart.Zoom.Animated = true;
            tChart.Axes.Left.Title.Visible = false;
            tChart.Axes.Bottom.Title.Visible = false;
            tChart.Axes.Right.Visible = false;
            tChart.Axes.Top.Visible = false;
            tChart.Header.Visible = true;
            tChart.Header.Font.Size = 12;
            tChart.Legend.Visible = false;
            tChart.Walls.Visible = false;
            tChart.Text = "";
            tChart.Panel.Brush.Color = Color.White;
            tChart.Panel.Transparent = true;
            // Fill docking makes the chart cover the whole client area of its parent.
            tChart.Dock = DockStyle.Fill;
        }

        public static void ApplyRasterPlotStyle(this Points points)
        {
            // A 1 px wide, 10 px tall pointer with no outline draws each point as a short
            // translucent black bar (alpha 192).
            points.Pointer.HorizSize = 1;
            points.Pointer.VertSize = 10;
            points.Pointer.Pen.Visible = false;
            points.Pointer.Brush.Color = Color.FromArgb(192, 0, 0, 0);
        }

    }
}
