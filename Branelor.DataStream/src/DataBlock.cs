using System;
using System.Linq.Expressions;

namespace Branelor.DataStream
{
	/// <summary>
	/// Describes one DataBlock: time span [From, To), tick, region and per-sensor tables [col, row] of the region.
	/// </summary>
	public class DataBlockMeta
	{
		public long From { get; set; }
		public long To { get; set; }
		public long Tick { get; set; }
		public Frame Region { get; set; }
		public int[,] SensorID { get; set; }
		public long[,] ConversionFactor { get; set; }

		public DataBlockMeta()
		{
			Region = new Frame();
		}

		public DataBlockMeta(DataBlockMeta meta)
		{
			From = meta.From;
			To = meta.To;
			Tick = meta.Tick;
			Region = meta.Region == null ? null : new Frame(meta.Region);
			SensorID = meta.SensorID == null ? null : (int[,])meta.SensorID.Clone();
			ConversionFactor = meta.ConversionFactor == null ? null : (long[,])meta.ConversionFactor.Clone();
		}
	}

	/// <summary>
	/// Block of frames: Dims = { frames, cols, rows }, Data[t * cols * rows + x * rows + y].
	/// Column x and row y are relative to Meta.Region.
	/// </summary>
	public class DataBlock<T>
	{
		// element-wise addition of T
		private static readonly Func<T, T, T> add = CreateAdd();

		public T[] Data { get; private set; }
		public int[] Dims { get; private set; }
		public DataBlockMeta Meta { get; set; }

		private int FrameSize { get { return Dims[(int)AxesDimensionOrder.Cols] * Dims[(int)AxesDimensionOrder.Rows]; } }
		private int Rows { get { return Dims[(int)AxesDimensionOrder.Rows]; } }

		public DataBlock()
		{
			Data = new T[0];
			Dims = new int[] { 0, 0, 0 };
			Meta = new DataBlockMeta();
		}

		public DataBlock(int[] dims, DataBlockMeta meta)
		{
			Dims = (int[])dims.Clone();
			Data = new T[dims[0] * dims[1] * dims[2]];
			Meta = meta;
		}

		public DataBlock(ref T[] data, int[] dims, DataBlockMeta meta)
		{
			Data = data;
			Dims = (int[])dims.Clone();
			Meta = meta;
		}

		public DataBlock(T[] data, int[] dims, DataBlockMeta meta)
			: this(ref data, dims, meta)
		{
		}

		public DataBlock(DataBlock<T> block)
		{
			Data = (T[])block.Data.Clone();
			Dims = (int[])block.Dims.Clone();
			Meta = new DataBlockMeta(block.Meta);
		}

		/// <summary>
		/// All sensors of one frame, x outer, y inner.
		/// </summary>
		public T[] Get(int frame)
		{
			var values = new T[FrameSize];
			Array.Copy(Data, frame * FrameSize, values, 0, FrameSize);
			return values;
		}

		/// <summary>
		/// Trace over all frames of the sensor at column x, row y.
		/// </summary>
		public T[] Get(int x, int y)
		{
			var trace = new T[Dims[0]];
			int offset = x * Rows + y;
			for (int t = 0; t < trace.Length; t++)
			{
				trace[t] = Data[t * FrameSize + offset];
			}
			return trace;
		}

		public T Get(int frame, int x, int y)
		{
			return Data[frame * FrameSize + x * Rows + y];
		}

		/// <summary>
		/// Sub-block of all frames for a region given in sensor grid coordinates.
		/// </summary>
		public DataBlock<T> Get(Frame region)
		{
			var meta = new DataBlockMeta(Meta);
			meta.Region = new Frame(region);
			int left = region.Left - Meta.Region.Left;
			int top = region.Top - Meta.Region.Top;
			if (Meta.SensorID != null)
			{
				meta.SensorID = SubMatrix(Meta.SensorID, left, top, region.Width, region.Height);
			}
			if (Meta.ConversionFactor != null)
			{
				meta.ConversionFactor = SubMatrix(Meta.ConversionFactor, left, top, region.Width, region.Height);
			}

			var block = new DataBlock<T>(new int[] { Dims[0], region.Width, region.Height }, meta);
			for (int t = 0; t < Dims[0]; t++)
			{
				for (int x = 0; x < region.Width; x++)
				{
					Array.Copy(Data, t * FrameSize + (x + left) * Rows + top, block.Data, (t * region.Width + x) * region.Height, region.Height);
				}
			}
			return block;
		}

		public T[,] Get2D(int frame)
		{
			var values = new T[Dims[1], Dims[2]];
			for (int x = 0; x < Dims[1]; x++)
			{
				for (int y = 0; y < Dims[2]; y++)
				{
					values[x, y] = Get(frame, x, y);
				}
			}
			return values;
		}

		public void Set(int frame, T[] frameData)
		{
			Array.Copy(frameData, 0, Data, frame * FrameSize, FrameSize);
		}

		public void Set(int frame, int x, int y, T value)
		{
			Data[frame * FrameSize + x * Rows + y] = value;
		}

		/// <summary>
		/// Calls action(trace, col, row) for the trace of every sensor.
		/// </summary>
		public void ApplyAlongAxis(Action<T[], int, int> action)
		{
			for (int x = 0; x < Dims[1]; x++)
			{
				for (int y = 0; y < Dims[2]; y++)
				{
					action(Get(x, y), x, y);
				}
			}
		}

		/// <summary>
		/// Calls action(values, col, row) for every sensor along the given axis (0: time) and reports the progress in percent.
		/// </summary>
		public void AnalyzeAlongAxis(Action<T[], int, int> action, int axis, IProgress<int> progress)
		{
			int traces = Dims[1] * Dims[2];
			int count = 0;
			for (int x = 0; x < Dims[1]; x++)
			{
				for (int y = 0; y < Dims[2]; y++)
				{
					action(Get(x, y), x, y);
					count++;
					progress?.Report(100 * count / traces);
				}
			}
		}

		public void ApplyToAll(Func<T, T> function)
		{
			for (int i = 0; i < Data.Length; i++)
			{
				Data[i] = function(Data[i]);
			}
		}

		/// <summary>
		/// Adds frameCount frames of source, starting at sourceFrameOffset, onto this block starting at destFrameOffset.
		/// </summary>
		public void SumFrames(int destFrameOffset, DataBlock<T> source, int sourceFrameOffset, int frameCount)
		{
			for (int i = 0; i < frameCount * FrameSize; i++)
			{
				Data[destFrameOffset * FrameSize + i] = add(Data[destFrameOffset * FrameSize + i], source.Data[sourceFrameOffset * FrameSize + i]);
			}
		}

		private static Func<T, T, T> CreateAdd()
		{
			var a = Expression.Parameter(typeof(T));
			var b = Expression.Parameter(typeof(T));
			try
			{
				return Expression.Lambda<Func<T, T, T>>(Expression.Add(a, b), a, b).Compile();
			}
			catch (InvalidOperationException)
			{
				// T has no addition
				return (x, y) => throw new InvalidOperationException("Cannot add " + typeof(T).Name);
			}
		}

		private static TValue[,] SubMatrix<TValue>(TValue[,] matrix, int left, int top, int width, int height)
		{
			var sub = new TValue[width, height];
			for (int x = 0; x < width; x++)
			{
				for (int y = 0; y < height; y++)
				{
					sub[x, y] = matrix[x + left, y + top];
				}
			}
			return sub;
		}
	}
}
