/*
 * Roi describes a rectangle of whole grid positions in which Left, Top, Width and Height are
 * stored, and Right and Bottom are derived as the last positions the rectangle covers. Its tests
 * are for hit-testing: strict interior, inclusive containment, edge bands two positions wide, and
 * overlap with another Roi.
 */
namespace Branelor.CMOS.GuiTools
{
    public class Roi
    {
        public int Left { get; set; }
        public int Top { get; set; }
        /// <summary>
        /// Inclusive last column: Left 10 and Width 5 give Right 14. With Width 0, Right is Left -
        /// 1, so Contains and Overlaps are false for every point.
        /// </summary>
        public int Right => Left + Width - 1;
        public int Bottom => Top + Height - 1;
        public int Width { get; set; }
        public int Height { get; set; }

        /// <summary>
        /// Each border band is two positions wide: for the right and bottom edges the second
        /// position is one past Right or Bottom, outside the rectangle.
        /// </summary>
        public bool LeftBorder(int x, int y)
        {
            return (x == Left || x == Left + 1) && y >= Top && y <= Bottom;
        }

        public bool RightBorder(int x, int y)
        {
            return (x == Right  || x == Right + 1)  && y >= Top && y <= Bottom;
        }

        public bool TopBorder(int x, int y)
        {
            return (y == Top || y == Top + 1)  && x >= Left && x <= Right;
        }

        public bool BottomBorder(int x, int y)
        {
            return (y == Bottom || y == Bottom + 1) && x >= Left && x <= Right;
        }

        /// <summary>
        /// Strict interior: the edge rows and columns are excluded, unlike in Contains.
        /// </summary>
        public bool Inside(int x, int y)
        {
            return x > Left && x < Right && y > Top && y < Bottom;
        }

        public bool Contains(int x, int y)
        {
            return x >= Left && x <= Right && y >= Top && y <= Bottom;
        }

        /// <summary>
        /// Uses inclusive bounds, so rectangles that share only one edge column or row still count
        /// as overlapping.
        /// </summary>
        public bool Overlaps(Roi roi)
        {   
            return Left <= roi.Right && Right >= roi.Left 
                   && Top <= roi.Bottom && Bottom >= roi.Top;
        }

        public override bool Equals(object obj)
        {
            if (obj == null || !GetType().Equals(obj.GetType()))
            {
                return false;
            }
            var roi = (Roi) obj;
            // Comparing Right and Bottom also compares Width and Height, because both are derived
            // from Left and Top.
            return Left == roi.Left && Right == roi.Right && Top == roi.Top && Bottom == roi.Bottom;
        }

        public override int GetHashCode()
        {
            return ((((Left * 397) ^ Top) * 397) ^ Right) * 397 ^ Bottom;
        }

        public Roi(int left, int top, int width, int height)
        {
            Left = left;
            Top = top;
            Width = width;
            Height = height;
        }

        public Roi()
        {
            Left = 0;
            Top = 0;
            Width = 0;
            Height = 0;
        }

        public Roi(Roi source)
        {
            Left = source.Left;
            Top = source.Top;
            Width = source.Width;
            Height = source.Height;
        }
    }
}
