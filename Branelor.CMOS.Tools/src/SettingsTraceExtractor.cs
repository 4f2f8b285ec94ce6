/*
 * Keeps a map from ROI id to its sensor list, guarded by the UpdateSettings lock. Each successful
 * single-ROI change raises an added, changed or removed event, and handlers run while that lock is
 * held. Every serialization and copy override throws NotSupportedException, so the settings exist
 * only in memory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Branelor.CMOS.Base;
using Branelor.DataStream;
using Branelor.Hdf5.FileIO;

namespace Branelor.CMOS.Tools
{
	public class SettingsTraceExtractor : SettingsBase
	{
		#region Fields
		public static string Type = "SettingsTraceExtractor";
		public static Guid TypeID = new Guid("ECB8841E-AE1E-4B23-BAFB-FBA57D6BF6B6");

		/// <summary>
		/// Stores the caller's list references as given, so later changes to a passed list show
		/// through here. Other code in the assembly that touches Rois should take UpdateSettings
		/// first.
		/// </summary>
		internal Dictionary<int, List<InfoSensor>> Rois = new Dictionary<int, List<InfoSensor>>();
		internal object UpdateSettings = new object();

		#endregion // Fields

		#region Events

		public event Action<PlotEventArgs> EvtRoiAdded;
		public event Action<PlotEventArgs> EvtRoiChanged;
		public event Action<PlotEventArgs> EvtRoiRemoved;
		#endregion // Events

		public class PlotEventArgs
		{
			public int ID { get; private set; }
			public List<InfoSensor> Sensors { get; private set; }

			public PlotEventArgs(int id, List<InfoSensor> sensors)
			{
				ID = id;
				Sensors = sensors;
			}
		}

		/// <summary>
		/// Unlike the other settings types, no Identifier is assigned here.
		/// </summary>
		public SettingsTraceExtractor()
		{
			Version = 1;
			Notify = true; // Used by others. Not here
		}

		/// <summary>
		/// Clears every entry without raising EvtRoiRemoved for any of them.
		/// </summary>
		public void RemoveRois()
		{
			lock(UpdateSettings)
			{
				Rois.Clear();
			}
		}

		public bool HasRoi(int id)
		{
			lock(UpdateSettings)
			{
				return Rois.ContainsKey(id);
			}
		}
		public void AddRoi(int id, List<InfoSensor> sensors)
		{
			lock(UpdateSettings)
			{
				// A duplicate id is ignored silently: the old list is kept and no event fires.
				if(!Rois.ContainsKey(id))
				{
					Rois.Add(id, sensors);
					EvtRoiAdded?.Invoke(new PlotEventArgs(id, sensors));
				}
			}
		}
		public void SetRoi(int id, List<InfoSensor> sensors)
		{
			lock(UpdateSettings)
			{
				// An unknown id is ignored; SetRoi never adds an entry.
				if(Rois.ContainsKey(id))
				{
					Rois[id] = sensors;
					EvtRoiChanged?.Invoke(new PlotEventArgs(id, sensors));
				}
			}
		}
		public void RemoveRoi(int id)
		{
			lock(UpdateSettings)
			{
				if(Rois.ContainsKey(id))
				{
					// The event fires before removal, so handlers still find the entry in Rois and
					// receive its sensor list. Because the lock is reentrant on the same thread, a
					// handler may call HasRoi.
					EvtRoiRemoved?.Invoke(new PlotEventArgs(id, Rois[id]));
					Rois.Remove(id);
				}
			}
		}

		#region Copy/to/from/H5

		public override void Copy(SettingsBase copyFrom)
		{
			throw new NotSupportedException();
		}

		public override byte[] ToArray()
		{
			throw new NotSupportedException();
		}

		public override void ToObject(byte[] buffer, int version)
		{
			throw new NotSupportedException();
		}

		public override List<Tuple<string, enRawDataType>> GetH5DataType()
		{
			throw new NotSupportedException();
		}

		#endregion

	}
}
