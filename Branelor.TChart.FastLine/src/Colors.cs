using System.Collections.Generic;
using System.Drawing;

namespace Branelor.TChart.FastLine
{
    /// <summary>
    /// Hands out the automatic colors of traces and markers. A color is given to one trace or marker
    /// entity at a time until it is handed back; when all are in use they are handed out again in order.
    /// </summary>
    public class Colors
    {
        private static readonly Color[] palette =
        {
            Color.Blue, Color.Red, Color.Green, Color.DarkOrange, Color.Purple,
            Color.Teal, Color.Brown, Color.Magenta, Color.Olive, Color.Navy,
        };

        // ARGB values, so a color read back from settings matches the named one.
        private readonly List<int> usedColors = new List<int>();

        public Color GetNextColor()
        {
            Color color = palette[usedColors.Count % palette.Length];
            foreach (Color candidate in palette)
            {
                if (!usedColors.Contains(candidate.ToArgb()))
                {
                    color = candidate;
                    break;
                }
            }
            usedColors.Add(color.ToArgb());
            return color;
        }

        public void ResetUsedColor(Color color)
        {
            usedColors.Remove(color.ToArgb());
        }

        public void Reset()
        {
            usedColors.Clear();
        }
    }
}
