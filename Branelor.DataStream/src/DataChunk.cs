using System;
using System.Collections.Generic;

namespace Branelor.DataStream
{
	/// <summary>
	/// Samples of one channel inside a RawDataPacket.
	/// </summary>
	public class DataChunk<T>
	{
		public int ID { get; private set; }
		public long TimeStamp { get; private set; }
		public bool Last { get; private set; }
		public T[] Data { get; private set; }

		public DataChunk(int id, long timeStamp, bool last, T[] data)
		{
			ID = id;
			TimeStamp = timeStamp;
			Last = last;
			Data = data;
		}
	}

	/// <summary>
	/// One event occurrence. EventID -1 marks the end of a packet.
	/// </summary>
	public class DataEvent<T>
	{
		public int EventID { get; private set; }
		public long TimeStamp { get; private set; }
		public long Duration { get; private set; }
		public bool Last { get; private set; }
		public T[] Info { get; private set; }

		public DataEvent(int eventID, long timeStamp, long duration, bool last, T[] info)
		{
			EventID = eventID;
			TimeStamp = timeStamp;
			Duration = duration;
			Last = last;
			Info = info;
		}
	}

	/// <summary>
	/// Segments cut out around one event, one per source channel.
	/// </summary>
	public class DataSegment<T>
	{
		public int ID { get; private set; }
		public long TimeStamp { get; private set; }
		public bool Last { get; private set; }
		public Dictionary<int, T[]> Segments { get; private set; }
		public int SourceID { get; private set; }

		public DataSegment(int id, long timeStamp, bool last, Dictionary<int, T[]> segments, int sourceID)
		{
			ID = id;
			TimeStamp = timeStamp;
			Last = last;
			Segments = segments;
			SourceID = sourceID;
		}
	}

	/// <summary>
	/// One time/value pair.
	/// </summary>
	public class DataTimeValue
	{
		public int ID { get; private set; }
		public long TimeStamp { get; private set; }
		public double Value { get; private set; }

		public DataTimeValue(int id, long timeStamp, double value)
		{
			ID = id;
			TimeStamp = timeStamp;
			Value = value;
		}

		/// <summary>
		/// Record: Int32 ID, Int64 TimeStamp, Double Value.
		/// </summary>
		public DataTimeValue(byte[] record)
		{
			ID = BitConverter.ToInt32(record, 0);
			TimeStamp = BitConverter.ToInt64(record, 4);
			Value = BitConverter.ToDouble(record, 12);
		}
	}
}
