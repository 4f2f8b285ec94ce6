/*
 * A spike is a sensor ID, a time stamp and an optional waveform of doubles, and it can be turned
 * into a flat byte array and back. SpikePacket groups lists of spikes under int keys for one
 * stream and time range.
 */
using System;
using System.Collections.Generic;

namespace Branelor.DataStream
{
	public class DataSpike
	{
		public int SensorID { get; set; }
		public long TimeStamp { get; set; }
		public double[] Waveform { get; set; }

		public DataSpike(int sensorID, long timeStamp)
		{
			SensorID = sensorID;
			TimeStamp = timeStamp;
		}

		public DataSpike(int sensorID, long timeStamp, double[] waveform)
		{
			SensorID = sensorID;
			TimeStamp = timeStamp;
			Waveform = waveform;
		}

		/// <summary>
		/// Copies the fields, but the waveform array itself is shared with the source, not
		/// duplicated.
		/// </summary>
		public DataSpike(DataSpike spike)
		{
			SensorID = spike.SensorID;
			TimeStamp = spike.TimeStamp;			
			Waveform = spike.Waveform;
		}

		/// <summary>
		/// Reads the layout written by ToArray: 4 bytes of sensor ID, 8 bytes of time stamp, then 8
		/// bytes per sample, all in BitConverter's platform byte order. A 28-byte array gives two
		/// samples, while exactly 12 bytes leaves Waveform null.
		/// </summary>
		public DataSpike(byte[] array)
		{
			int index = 0;
			SensorID = BitConverter.ToInt32(array, index);
			TimeStamp = BitConverter.ToInt64(array, index += 4);

			if (array.Length > (index += 8))
			{
				Waveform = new double[(array.Length - index) / 8];
				Buffer.BlockCopy(array, index, Waveform, 0, array.Length - index);
			}
		}

		public byte[] ToArray()
		{
			var list = new List<byte>();

			list.AddRange(BitConverter.GetBytes(SensorID));
			list.AddRange(BitConverter.GetBytes(TimeStamp));

			if (Waveform != null)
			{
				var bytes = new byte[Waveform.Length * 8];
				Buffer.BlockCopy(Waveform, 0, bytes, 0, bytes.Length);
				list.AddRange(bytes);
			}

			return list.ToArray();
		}

		/// <summary>
		/// Uses the same layout as ToArray, but writes the given time stamp in place of TimeStamp,
		/// which itself stays unchanged.
		/// </summary>
		public byte[] ToArray(long newTimeStamp)
		{
			var list = new List<byte>();

			list.AddRange(BitConverter.GetBytes(SensorID));
			list.AddRange(BitConverter.GetBytes(newTimeStamp));

			if (Waveform != null)
			{
				var bytes = new byte[Waveform.Length * 8];
				Buffer.BlockCopy(Waveform, 0, bytes, 0, bytes.Length);
				list.AddRange(bytes);
			}

			return list.ToArray();
		}
	}

	public class SpikePacket
	{
		public Guid Stream { get; private set; }
		public long From { get; private set; }
		public long To { get; private set; }
		public Dictionary<int, List<DataSpike>> Spikes { get; private set; }

		public SpikePacket(Guid stream, long from, long to, Dictionary<int, List<DataSpike>> spikes)
		{
			Stream = stream;
			From = from;
			To = to;
			Spikes = spikes;
		}
	}
}
