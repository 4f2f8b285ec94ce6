// Stand-in for Steema TeeChart for .NET (WinForms), a licensed charting library that can't be had here.
// Steema.TeeChart.Themes: themes are not drawn here; a palette sets the series colours.
using System;
using System.Drawing;
using Steema.TeeChart.Styles;

namespace Steema.TeeChart.Themes
{
    public class FlatTheme
    {
    }

    public static class Theme
    {
        /// <summary>Themes change only the look, which this stand-in does not imitate.</summary>
        public static void ApplyChartTheme(Type themeType, Chart chart)
        {
        }
    }

    public static class ColorPalettes
    {
        /// <summary>Gives every series, present and later added, its colour from the palette.</summary>
        public static void ApplyPalette(Chart chart, Color[] palette)
        {
            chart.Palette = palette;
            int i = 0;
            foreach (Series s in chart.Series)
            {
                s.Color = palette[i++ % palette.Length];
            }
        }
    }
}
