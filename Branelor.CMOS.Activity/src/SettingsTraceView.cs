/*
 * Holds the display settings of one trace view: the region-of-interest ID fixed at construction,
 * the channel shown in the zoom plot, the grid and zoom display settings, and a list of selected
 * waveform channel IDs. The byte-array and HDF5 conversions are not supported and throw
 * NotSupportedException.
 */
using Branelor.CMOS.Base;
using Branelor.DataStream;
using Branelor.Hdf5.FileIO;
using Branelor.MeaTrace;
using Branelor.TChart.FastLine;
using System;
using System.Collections.Generic;

namespace Branelor.CMOS.Activity
{
	public class SettingsTraceView : SettingsBase
	{
		public static string Type = "SettingsTraceView";
		public static Guid TypeID = new Guid("C5CAD854-365F-4B16-98D4-032638721EBE");

		public int RoiID { get; private set; }

		public int SelectedZoomChID { get; set; }

		public MeaTraceSettings GridDisplay { get; set; }

		public SettingsFastLine ZoomDisplay { get; set; }

		public List<int> SelectedStgWaveformChIDs { get; set; }


		public SettingsTraceView(int roiID)
		{
			// Each instance gets a new Guid, so two views built with the same roiID still carry
			// distinct identifiers.
			ID = new Identifier(Type, TypeID, Type, Guid.NewGuid());
			Version = 1;
			Notify = true;

			RoiID = roiID;

			GridDisplay = new MeaTraceSettings();

			ZoomDisplay = new SettingsFastLine();
		}

		public void Copy(SettingsTraceView source)
		{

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

		public override void Copy(SettingsBase copyFrom)
		{
			
		}
	}
}
