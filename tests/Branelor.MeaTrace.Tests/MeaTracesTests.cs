/*
 * Checks where MeaTraces draws traces by rendering a two-channel control into a bitmap and
 * counting black pixels in each grid cell. TwoChannels builds a 400 × 200 control with channel 7
 * in the left cell and channel 9 in the right cell; Draw renders the control's first Panel child.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Branelor.MeaTrace;
using Xunit;

namespace Branelor.MeaTrace.Tests
{
    public class MeaTracesTests
    {
        // black trace pixels inside the cell (column, row) of a 2 × 1 grid
        private static int TracePixels(Bitmap bm, int column)
        {
            int count = 0;
            // At a width of 400, column 0 scans x = 3 to 196 and column 1 scans x = 203 to 396,
            // staying 3 pixels inside each cell edge; rows start at 20.
            for (int x = column * bm.Width / 2 + 3; x < (column + 1) * bm.Width / 2 - 3; x++)
            {
                for (int y = 20; y < bm.Height - 3; y++)
                {
                    // Only exact black counts, compared as ARGB values.
                    if (bm.GetPixel(x, y).ToArgb() == Color.Black.ToArgb()) count++;
                }
            }
            return count;
        }

        private static Bitmap Draw(MeaTraces traces)
        {
            var bm = new Bitmap(traces.Width, traces.Height);
            // Mono's DrawToBitmap leaves out child controls: draw the plot panel itself
            traces.Controls.OfType<Panel>().First().DrawToBitmap(bm, new Rectangle(0, 0, bm.Width, bm.Height));
            return bm;
        }

        private static MeaTraces TwoChannels()
        {
            var traces = new MeaTraces { Dock = DockStyle.None, Size = new Size(400, 200), ToolStripVisible = false };
            traces.SetGridLayout(2, 1, 1, 0);
            traces.AddChannel(7, "7", 0, 0);
            traces.AddChannel(9, "9", 1, 0);
            traces.SetTick(50);
            return traces;
        }

        private static short[] Sine(int n, int amplitude)
        {
            var data = new short[n];
            // A step of 0.0006 radians over 20000 samples covers 12 radians, just under two
            // periods.
            for (int i = 0; i < n; i++) data[i] = (short)(amplitude * System.Math.Sin(i * 0.0006));
            return data;
        }

        [Fact]
        public void ContinuousDataOfTwoChannelsIsHeldAndDrawnInBothCells()
        {
            var traces = TwoChannels();
            traces.AddContinuousData(7, Sine(20000, 100), 0);
            traces.AddContinuousData(9, Sine(20000, 50), 0);
            // YAdjustAxes runs after the data is added and before drawing.
            traces.YAdjustAxes();
            Bitmap bm = Draw(traces);
            Assert.True(TracePixels(bm, 0) > 100);
            Assert.True(TracePixels(bm, 1) > 100);
        }

        [Fact]
        public void NewGridLayoutDropsChannelsNotAddedAgain()
        {
            var traces = TwoChannels();
            traces.AddContinuousData(7, Sine(20000, 100), 0);
            traces.AddContinuousData(9, Sine(20000, 100), 0);
            // The layout is set again with only channel 7 added back, although data for both
            // channels was already added.
            traces.SetGridLayout(2, 1, 1, 0);
            traces.AddChannel(7, "7", 0, 0);
            // A channel that was not added again reports an empty label.
            Assert.Equal("", traces.GetChannelLabel(9));
            traces.AddContinuousData(7, Sine(20000, 100), 0);
            traces.YAdjustAxes();
            Bitmap bm = Draw(traces);
            Assert.True(TracePixels(bm, 0) > 100);
            // The right cell must have no black pixels, so the earlier data of channel 9 is no
            // longer drawn.
            Assert.Equal(0, TracePixels(bm, 1));
        }
    }
}
