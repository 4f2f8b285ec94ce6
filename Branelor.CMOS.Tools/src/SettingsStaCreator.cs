/*
 * Holds three settings: a minimum event count and the intervals before and after a spike. Each
 * setter raises its own change event while Notify is true. The constructor, Copy and ToObject
 * clear Notify while assigning, and only Copy calls NotifyReset afterwards. ToArray and ToObject
 * use a plain 20-byte numeric layout, and GetH5DataType names those fields in the same order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Branelor.CMOS.Base;
using Branelor.DataStream;
using Branelor.Hdf5.FileIO;

namespace Branelor.CMOS.Tools
{
	public class SettingsStaCreator : SettingsBase
	{
		#region Fields
		public static string Type = "SettingsStaCreator";
		public static Guid TypeID = new Guid("935A1AA6-4082-482E-9D4D-1AD60D1B1680");

		private int minimumEventCount;
		private long preSpikeInterval;
		private long postSpikeInterval;
		#endregion

		#region Events

		public event Action EvtMinimumEventCount;
		public event Action EvtPreSpikeInterval;
		public event Action EvtPostSpikeInterval;

		#endregion

		#region Properties
		public int MinimumEventCount
		{
			get { return minimumEventCount; }
			set
			{
				minimumEventCount = value;
				if(Notify)
				{
					Action transposeEvent = EvtMinimumEventCount;
					transposeEvent?.Invoke();
				}
			}
		}

		public long PreSpikeInterval
		{
			get { return preSpikeInterval; }
			set
			{
				preSpikeInterval = value;
				if(Notify)
				{
					Action preSpike = EvtPreSpikeInterval;
					preSpike?.Invoke();
				}
			}
		}

		public long PostSpikeInterval
		{
			get { return postSpikeInterval; }
			set
			{
				postSpikeInterval = value;
				if(Notify)
				{
					Action postSpike = EvtPostSpikeInterval;
					postSpike?.Invoke();
				}
			}
		}
		#endregion // Properties

		public SettingsStaCreator(string name)
		{
			ID = new Identifier(Type, TypeID, name, Guid.NewGuid());
			Version = 1;

			// Initialize and preload settings
			Notify = false;
			// Defaults are assigned with events muted, so construction raises nothing.
			MinimumEventCount = 1;
			PreSpikeInterval = 2000;
			PostSpikeInterval = 2000;
			Notify = true;
		}

		/// <summary>
		/// Does nothing when copyFrom is another settings type. The order of the three assignments
		/// does not matter here, since no setter touches another field.
		/// </summary>
		public override void Copy(SettingsBase copyFrom)
		{
			if(copyFrom is SettingsStaCreator)
			{
				SettingsStaCreator settings = copyFrom as SettingsStaCreator;
				Notify = false;
				MinimumEventCount = settings.MinimumEventCount;
				PostSpikeInterval = settings.PostSpikeInterval;
				PreSpikeInterval = settings.PreSpikeInterval;
				Notify = true;
				NotifyReset();
			}
		}
		#region Byte Manipulation will be removed soon

		/// <summary>
		/// Layout is a 4-byte int followed by two 8-byte longs, little-endian. The defaults 1,
		/// 2000, 2000 give 01 00 00 00, then D0 07 00 00 00 00 00 00 twice.
		/// </summary>
		public override byte[] ToArray()
		{
			MemoryStream stream = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(stream);
			writer.Write(MinimumEventCount);
			writer.Write(PreSpikeInterval);
			writer.Write(PostSpikeInterval);

			return stream.ToArray();
		}

		/// <summary>
		/// Reads the three fields in write order without consulting version, and raises no event
		/// afterwards.
		/// </summary>
		public override void ToObject(byte[] buffer, int version)
		{
			BinaryReader reader = new BinaryReader(new MemoryStream(buffer));
			Notify = false;
			MinimumEventCount = reader.ReadInt32();
			PreSpikeInterval = reader.ReadInt64();
			PostSpikeInterval = reader.ReadInt64();
			Notify = true;
		}

		public override List<Tuple<String, enRawDataType>> GetH5DataType()
		{
			List<Tuple<string, enRawDataType>> list = new List<Tuple<string, enRawDataType>>()
			{
				new Tuple<string, enRawDataType>("MinimumEventCount",enRawDataType.Int),
				new Tuple<string, enRawDataType>("PreSpikeInterval", enRawDataType.ULong),
				new Tuple<string, enRawDataType>("PostSpikeInterval", enRawDataType.ULong),
			};
			return list;
		}

		public override bool Equals(object obj)
		{
			if(ReferenceEquals(null, obj)) return false;
			if(ReferenceEquals(this, obj)) return true;
			// Requires an exact type match, so subclass instances never compare equal.
			if(obj.GetType() != typeof(SettingsStaCreator)) return false;
			return Equals((SettingsStaCreator)obj);
		}

		private bool Equals(SettingsStaCreator other)
		{
			return MinimumEventCount == other.MinimumEventCount && PreSpikeInterval == other.PreSpikeInterval && PostSpikeInterval == other.PostSpikeInterval;
		}

		/// <summary>
		/// Worked with the defaults: start at 1, then 1*397=397 XOR 2000 gives 1629, then
		/// 1629*397=646713 XOR 2000 gives 645609.
		/// </summary>
		public override int GetHashCode()
		{	
			unchecked
			{
				var hashCode = MinimumEventCount;
				hashCode = (hashCode * 397) ^ PreSpikeInterval.GetHashCode();
				hashCode = (hashCode * 397) ^ PostSpikeInterval.GetHashCode();
				return hashCode;
			}
		}
		#endregion
	}
}
