using System;
using System.Linq;
using Branelor.DataStream;
using BranelorFilterLib;
using BranelorFilterLib.SpaceFilter;
using Xunit;

namespace BranelorFilterLib.Tests
{
    public class FilterLibTests
    {
        [Fact]
        public void GaussianAndFindLocalMaxFindThePeakOfABump()
        {
            // a broad bump at x 6, y 4 on a 12 x 9 map, and a one-sensor spike at 2,2 on its slope
            var map = new DataBlock<double>(new[] { 1, 12, 9 }, new DataBlockMeta());
            for (int x = 0; x < 12; x++)
                for (int y = 0; y < 9; y++)
                    map.Set(0, x, y, 100 * Math.Exp(-((x - 6) * (x - 6) + (y - 4) * (y - 4)) / 18.0) + (x == 2 && y == 2 ? 60 : 0));
            Assert.Equal(2, map.Get2D(0).FindLocalMax().Count());

            Gaussian.ApplyStatic(map, 1.5, BorderHandlingMethod.Mirror);

            var peak = Assert.Single(map.Get2D(0).FindLocalMax());
            Assert.Equal(Tuple.Create(6, 4), peak);
        }
    }
}
