/*
 * Holds three peak-finding parameters (extract method, minimum spike count and spatial filter
 * smoothing), each with its own change event. A setter stores its value and raises its event only
 * while the inherited Notify flag is true, so the constructor, Copy and ToObject clear Notify
 * around bulk assignment. ToArray packs the three values, ToObject unpacks them, and GetH5DataType
 * describes them field by field in the same order. Equality and hashing compare the three values
 * only, not the Identifier.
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
	public class SettingsPeakFinder : SettingsBase
	{
		#region Fields
		/// <summary>
		/// Type and TypeID go into the Identifier built in the constructor, and each instance also
		/// gets its own new Guid there.
		/// </summary>
		public static string Type = "SettingsSpikePeakActivity";
		public static Guid TypeID = new Guid("F5DC873B-4AED-4A54-8C19-5743908684BB");

		private decimal spatialFilterSmoothing = 1M;
		private int minimumSpikes = 10;
		private enExtractMethod extractMethod;
		#endregion

		#region SpecialEvents
		public event Action EvtExtractMethod;
		public event Action EvtSpatialFilterSmoothing;
		public event Action EvtMinimumSpikes;
		#endregion

		#region Selectables
		/// <summary>
		/// A new list is built on every read. The names are the same strings ExtractMethod.ToString
		/// produces and Enum.Parse accepts in ToObject.
		/// </summary>
		public List<String> SelectableExtractMethod => new List<String>(Enum.GetNames(typeof(enExtractMethod)));
		#endregion

		#region Properties

		public enExtractMethod ExtractMethod
		{
			get { return extractMethod; }
			set
			{
				extractMethod = value;
				if(Notify)
				{
					// The delegate is read once into a local, so a handler removed on another
					// thread between the check and the call cannot cause a null invoke. The same
					// pattern appears in every setter below.
					Action extract = EvtExtractMethod;
					extract?.Invoke();
				}
			}
		}

		public decimal SpatialFilterSmoothing
		{
			get { return spatialFilterSmoothing; }
			set
			{
				spatialFilterSmoothing = value;
				if(Notify)
				{
					Action spatialFilter = EvtSpatialFilterSmoothing;
					spatialFilter?.Invoke();
				}
			}
		}

		public int MinimumSpikes
		{
			get { return minimumSpikes; }
			set
			{
				minimumSpikes = value;
				if(Notify)
				{
					Action minSpikes = EvtMinimumSpikes;
					minSpikes?.Invoke();
				}
			}
		}
		#endregion // Properties

		public SettingsPeakFinder(string name)
		{
			ID = new Identifier(Type, TypeID, name, Guid.NewGuid());
			Version = 1;

			// Initialize and preload settings
			Notify = false;
			ExtractMethod = enExtractMethod.SpatialFilter;
			MinimumSpikes = 10;
			SpatialFilterSmoothing = 1.0M;
			Notify = true;
		}

		/// <summary>
		/// Does nothing when copyFrom is null or another settings type. Otherwise it copies all
		/// three values with events muted and then calls NotifyReset once instead of raising three
		/// per-property events.
		/// </summary>
		public override void Copy(SettingsBase copyFrom)
		{
			if(copyFrom is SettingsPeakFinder)
			{
				SettingsPeakFinder settings = copyFrom as SettingsPeakFinder;
				Notify = false;
				ExtractMethod = settings.ExtractMethod;
				MinimumSpikes = settings.MinimumSpikes;
				SpatialFilterSmoothing = settings.SpatialFilterSmoothing;
				Notify = true;
				NotifyReset();
			}
		}

		#region Byte Manipulation will be removed soon

		/// <summary>
		/// Layout is 20 bytes, little-endian: an 8-byte address, a 4-byte int and an 8-byte double.
		/// </summary>
		public override byte[] ToArray()
		{
			MemoryStream stream = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(stream);

			// Writes not the text but the 64-bit address of an unmanaged ANSI copy of the enum
			// name. ToObject reads that address back through PtrToStringAnsi, so reading a buffer
			// depends on that address still pointing at the string.
			writer.Write(Marshal.StringToHGlobalAnsi(ExtractMethod.ToString().Trim()).ToInt64());
			writer.Write(MinimumSpikes);
			// The decimal goes out as a double, so ToObject gets back the decimal nearest that
			// double; for example, 1.0M comes back as 1.
			writer.Write((double)SpatialFilterSmoothing);
			return stream.ToArray();
		}

		/// <summary>
		/// The version argument is not consulted, and fields are read in the order ToArray wrote
		/// them. No NotifyReset follows, so listeners hear nothing of this load.
		/// </summary>
		public override void ToObject(byte[] buffer, int version)
		{
			BinaryReader reader = new BinaryReader(new MemoryStream(buffer));
			Notify = false;
			ExtractMethod = (enExtractMethod)Enum.Parse(typeof(enExtractMethod), Marshal.PtrToStringAnsi(new IntPtr(reader.ReadInt64())));
			MinimumSpikes = reader.ReadInt32();
			SpatialFilterSmoothing = (decimal)reader.ReadDouble();
			Notify = true;
		}

		/// <summary>
		/// Names and raw types line up one-to-one with the write order in ToArray; the address slot
		/// for ExtractMethod is described as String.
		/// </summary>
		public override List<Tuple<String, enRawDataType>> GetH5DataType()
		{
			List<Tuple<string, enRawDataType>> list = new List<Tuple<string, enRawDataType>>()
			{
				new Tuple<string, enRawDataType>("ExtractMethod", enRawDataType.String),
				new Tuple<string, enRawDataType>("MinimumSpikes", enRawDataType.Int),
				new Tuple<string, enRawDataType>("SpatialFilterSmoothing", enRawDataType.Double),
			};
			return list;
		}

		public override bool Equals(object obj)
		{
			if(ReferenceEquals(null, obj)) return false;
			if(ReferenceEquals(this, obj)) return true;
			// Requires an exact type match, so a subclass instance never equals a
			// SettingsPeakFinder even when the values match.
			if(obj.GetType() != typeof(SettingsPeakFinder)) return false;
			return Equals((SettingsPeakFinder)obj);
		}

		private bool Equals(SettingsPeakFinder other)
		{
			return ExtractMethod == other.ExtractMethod && SpatialFilterSmoothing == other.SpatialFilterSmoothing && MinimumSpikes == other.MinimumSpikes;
		}

		public override int GetHashCode()
		{
			unchecked
			{
				var hashCode = (int)ExtractMethod;
				// Each step multiplies by 397 and XORs in the next value. Inside unchecked,
				// overflow wraps instead of throwing. The decimal's own hash is used because 1.0M
				// and 1M compare equal and therefore hash alike.
				hashCode = (hashCode * 397) ^ SpatialFilterSmoothing.GetHashCode();
				hashCode = (hashCode * 397) ^ MinimumSpikes;
				return hashCode;
			}
		}
		#endregion		
	}
}
