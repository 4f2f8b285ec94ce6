/*
 * Holds one time span of samples for several channels keyed by int, and cuts out a sub-span whose
 * bounds fall on sample boundaries.
 */
using System;
using System.Collections.Generic;

namespace Branelor.DataStream
{
	public class RawDataPacket<T> where T : struct
	{
		public Dictionary<int, DataChunk<T>> Data { get; private set; }
		public long From { get; private set; }
		public long To { get; private set; }

		public RawDataPacket(long from, long to, Dictionary<int, DataChunk<T>> adData)
		{
			From = from;
			To = to;
			Data = adData;
		}

		/// <summary>
		/// Both times are mapped onto sample indices at tick spacing: the start is rounded up, and
		/// only samples whose whole tick ends by lastTs are kept. With From 1000, tick 100, firstTs
		/// 1050 and lastTs 1500, this gives indices 1 to 4 and a packet from 1100 to 1500. A lastTs
		/// of 1100 gives a last index of 0, which is below 1, so the result is null.
		/// </summary>
		public RawDataPacket<T> GetCopyFromTo(long firstTs, long lastTs, int tick)
		{			
			int firstIndex = (int) Math.Ceiling((double) (firstTs - From) / tick);
			int lastIndex = (int) Math.Ceiling((double) (lastTs - From - tick) / tick);

			RawDataPacket<T> packet = null;

			if (firstIndex <= lastIndex)
			{
				Dictionary<int, DataChunk<T>> dataCopy = GetDataCopyFromTo(firstIndex, lastIndex);
				packet = new RawDataPacket<T>((From + firstIndex * tick), From + ((lastIndex + 1) * tick), dataCopy);
			}

			return packet;
		}
		
		/// <summary>
		/// Copies indices firstIndex to lastIndex of every channel into new arrays, keeping each
		/// chunk's ID, TimeStamp and Last and the dictionary keys.
		/// </summary>
		private Dictionary<int, DataChunk<T>> GetDataCopyFromTo(int firstIndex, int lastIndex)
		{
			var dividedData = new Dictionary<int, DataChunk<T>>();

			foreach (var item in this.Data)
			{
				var dat = new T[lastIndex - firstIndex + 1];
				var divided = new DataChunk<T>(item.Value.ID, item.Value.TimeStamp, item.Value.Last, dat);

				int j = 0;
				for (int i = firstIndex; i <= lastIndex; i++)
				{
					dat[j] = item.Value.Data[i];
					j++;
				}

				dividedData.Add(item.Key, divided);
			}

			return dividedData;
		}
	}
}
