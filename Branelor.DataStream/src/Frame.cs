/*
 * Defines the axis order used to index a DataBlock's Dims, a sensor Location, and Frame, a
 * rectangle of sensor grid positions with inclusive bounds. Frame compares by its four bounds, and
 * ToString and Parse round-trip it as text.
 */
using System;

namespace Branelor.DataStream
{
	/// <summary>
	/// Axes of a DataBlock: Dims = { frames, cols, rows }.
	/// </summary>
	public enum AxesDimensionOrder
	{
		/// <summary>
		/// DataBlock casts these members to index Dims, so the order Frames, Cols, Rows must match
		/// { frames, cols, rows }.
		/// </summary>
		Frames,
		Cols,
		Rows,
	}

	/// <summary>
	/// Sensor position on the sensor grid (1-based).
	/// </summary>
	public struct Location
	{
		public int X { get; set; }
		public int Y { get; set; }

		public Location(int x, int y)
		{
			X = x;
			Y = y;
		}
	}

	/// <summary>
	/// Rectangle of sensor grid positions, bounds inclusive, 1-based.
	/// </summary>
	public class Frame
	{
		public int Left { get; set; }
		public int Top { get; set; }
		public int Right { get; set; }
		public int Bottom { get; set; }

		/// <summary>
		/// Bounds are inclusive, so Left 3 and Right 5 give a width of 3.
		/// </summary>
		public int Width { get { return Right - Left + 1; } }
		public int Height { get { return Bottom - Top + 1; } }

		public Frame()
		{
		}

		public Frame(int left, int top, int right, int bottom)
		{
			Left = left;
			Top = top;
			Right = right;
			Bottom = bottom;
		}

		public Frame(Frame frame)
		{
			Left = frame.Left;
			Top = frame.Top;
			Right = frame.Right;
			Bottom = frame.Bottom;
		}

		public bool Containes(int x, int y)
		{
			return x >= Left && x <= Right && y >= Top && y <= Bottom;
		}

		/// <summary>
		/// Both corners lying inside is enough, because a rectangle holding both corners holds
		/// everything between them.
		/// </summary>
		public bool Containes(Frame frame)
		{
			return Containes(frame.Left, frame.Top) && Containes(frame.Right, frame.Bottom);
		}

		public override bool Equals(object obj)
		{
			Frame frame = obj as Frame;
			if ((object)frame == null)
			{
				return false;
			}

			return Left == frame.Left && Top == frame.Top && Right == frame.Right && Bottom == frame.Bottom;
		}

		public override int GetHashCode()
		{
			return Left ^ (Top << 8) ^ (Right << 16) ^ (Bottom << 24);
		}

		public override string ToString()
		{
			return Left + "," + Top + "," + Right + "," + Bottom;
		}

		/// <summary>
		/// Reads text in ToString's order; fewer than four comma-separated fields, or a non-numeric
		/// field, throws.
		/// </summary>
		internal static Frame Parse(string text)
		{
			string[] values = text.Split(',');
			return new Frame(int.Parse(values[0]), int.Parse(values[1]), int.Parse(values[2]), int.Parse(values[3]));
		}
	}
}
