/*
 * Extension method that gives a TeeChart TChart one of two preset looks, or leaves it unchanged
 * for Empty or any other value. ApplyBaseStyle only dispatches to a private method per template.
 * Both presets switch to 2D, animate zooming, and hide the right and top axes, the legend and the
 * walls. Both also make the panel transparent and dock the chart to fill its parent. The light
 * preset applies the Flat theme first, then sets fonts, the grid and a palette; the Raster preset
 * uses a transparent background and hides the header.
 */
using Branelor.TChart.FastLine;
using Steema.TeeChart;
using Steema.TeeChart.Drawing;
using Steema.TeeChart.Themes;
using System.Drawing;
using System.Windows.Forms;

namespace Branelor.TChart.FastLine
{
    /// <summary>
    /// ChartStyles for TChart.
    /// </summary>
    public static class ChartStyles
    {
        /// <summary>
        /// Availaible templates for the base TChart style.
        /// </summary>
        public enum Templates
        {
            /// <summary>
            /// No base style.
            /// </summary>
            Empty,
            /// <summary>
            /// Branelor light theme.
            /// </summary>
            BranelorLight,
            /// <summary>
            /// Raster base style
            /// </summary>
            Raster
        }

        /// <summary>
        /// Applies a base style to the base style.
        /// </summary>
        /// <param name="chart">The <see cref="Steema.TeeChart.TChart"/>.</param>
        /// <param name="template">The <see cref="Templates"/>.</param>
        public static void ApplyBaseStyle(this Steema.TeeChart.TChart chart, Templates template)
        {
            // Empty and unlisted values fall through without touching the chart.
            switch (template)
            {
                case Templates.BranelorLight:
                    ApplyBaseStyleBranelorLight(chart);
                    break;
                case Templates.Raster:
                    ApplyBaseStyleRaster(chart);
                    break;
                case Templates.Empty:
                    break;
                default:
                    break;
            }
        }

        private static void ApplyBaseStyleBranelorLight(Steema.TeeChart.TChart tChart)
        {
            // The theme is applied first so that every setting below takes effect over whatever
            // the theme sets.
            Theme.ApplyChartTheme(typeof(FlatTheme), tChart.Chart);
            tChart.Axes.Left.Labels.Font.Size = 12;
            tChart.Axes.Bottom.Labels.Font.Size = 12;
            tChart.Axes.Bottom.Grid.Visible = true;
            tChart.Axes.Bottom.Title.Font.Size = 12;
            tChart.Axes.Left.Title.Font.Size = 12;
            tChart.Aspect.View3D = false;
            tChart.BackColor = Color.White;
            // Uses a single-colour palette of black with alpha 64 out of 255, which is a
            // translucent grey-black.
            ColorPalettes.ApplyPalette(tChart.Chart, new Color[] { Color.FromArgb(64, 0, 0, 0) });

            tChart.Zoom.Animated = true;
            tChart.Axes.Left.Title.Visible = false;
            tChart.Axes.Bottom.Title.Visible = false;
            tChart.Axes.Right.Visible = false;
            tChart.Axes.Top.Visible = false;
            tChart.Header.Visible = true;
            tChart.Header.Font.Size = 12;
            tChart.Legend.Visible = false;
            tChart.Walls.Visible = false;
            tChart.Panel.Brush.Color = Color.White;
            // The panel brush is set to white, but the panel itself is drawn transparent.
            tChart.Panel.Transparent = true;
            tChart.Dock = DockStyle.Fill;
        }

        private static void ApplyBaseStyleRaster(Steema.TeeChart.TChart tChart)
        {
            // Raster turns the bottom grid off, whereas the light preset turns it on.
            tChart.Axes.Bottom.Grid.Visible = false;
            tChart.Aspect.View3D = false;
            tChart.BackColor = Color.Transparent;

            tChart.Zoom.Animated = true;
            tChart.Axes.Left.Title.Visible = false;
            tChart.Axes.Right.Visible = false;
            tChart.Axes.Top.Visible = false;
            tChart.Header.Visible = true;
            tChart.Legend.Visible = false;
            tChart.Walls.Visible = false;
            tChart.Panel.Brush.Color = Color.Transparent;
            tChart.Panel.Transparent = true;
            // This later assignment wins over the earlier Header.Visible = true, so Raster charts
            // show no header.
            tChart.Header.Visible = false;
            tChart.Dock = DockStyle.Fill;
        }

    }
}
