/*
 * Shows per-channel sensor values as a colour map of the chip, picks acquisition regions around
 * activity peaks, and turns the user's view commands into events for the host: calibration, data
 * requests, region download and sensor resets. The constructor wires settings, map creator and
 * view events together. SetSensorValues stores the values, lays them out over the sensor frame,
 * picks a colour range from median and MAD, and hands a packet to the map creator. The map
 * creator's EvtData handler pushes the map and legend back to the view. Automatic selection runs a
 * peak finder over the stored values. DoInitialize subscribes to SettingsCMosMea, so that property
 * must be assigned before initialization.
 */
using Branelor.CMOS.Base;
using Branelor.CMOS.DeviceSettings;
using Branelor.CMOS.GuiTools;
using Branelor.CMOS.Tools;
using Branelor.DataStream;
using Branelor.InstrumentBase;
using BranelorFilterLib;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Branelor.CMOS.SensorArrayTool
{
	/// <summary>
	/// Values reach this tool through SetSensorValues rather than through queued packets, because
	/// HandleData has an empty body.
	/// </summary>
	public class SensorArrayTool : ToolQueueBase<Dictionary<int, DataBlock<short>>>
	{
		public static string Type = "SensorArrayTool";

		public static Guid TypeID = new Guid("F4A08E0E-2ECF-4FBF-BD54-5635389B1A77");

		public event Action<WatchdogEventArgs> EvtWatchdog;
		public event Action<CalibrateSensorsEventArgs> EvtCalibrateSensors;
		public event Action<SetAquisitionRoisEventArgs> EvtSetAcquisitionRois;
		public event Action<SensorResetEventArgs> EvtSensorReset;
		public event Action<NeedDataEventArgs> EvtNeedData;

		public SettingsSensorArrayTool Settings { get; private set; }
		public SensorArrayToolView View { get; private set; }
		/// <summary>
		/// Set only through SetSensorResetSate, which the host calls. It decides whether the
		/// start/stop command starts or stops a reset.
		/// </summary>
		private bool isSensorResetRunning = false;
		/// <summary>
		/// Remembered so that OnMapCreatorEvtData formats the legend for the kind of values behind
		/// the current map.
		/// </summary>
		enSensorValueType currentValueType;
		public SettingsCMOSMea SettingsCMosMea { get; set; }

		/// <summary>
		/// Last values keyed by channel ID. SetSensorValues replaces the whole reference, and
		/// ExtractActivityPeaks reads it again whenever selection reruns.
		/// </summary>
		private Dictionary<int, int> currentSensorValues = new Dictionary<int, int>();
		PeakFinder sensorSelectionPeakFinder = new PeakFinder();
		MapCreator mapCreator;
		/// <summary>
		/// True only while the constructor runs. Handlers reached then skip peak extraction and the
		/// loading of regions from the input stream.
		/// </summary>
		bool initialize;


		public enum enSensorDataSource
		{
			Calibration,
			ActivityTool,
			SpikeTool
		}

		public enum enSensorValueType
		{
			FieldPotential,
			SpikeCount,
			ConversionFactor
		}

		public SensorArrayTool(int id, string name, bool asynchron)
			: base(id, name, TypeID, asynchron)
		{
			// Set before any subscription, so that handlers triggered by the default assignments
			// below can see it.
			initialize = true;

			Settings = new SettingsSensorArrayTool("SettingsSensorArrayTool", Guid.NewGuid());
			Settings.EvtReset += OnSettingsEvtReset;
			Settings.EvtActiveTool += OnSettingsEvtActiveTool;
			Settings.EvtSensorAutoSelectionRoiSize += OnSettingsEvtSensorAutoSelectionRoiSize;
			Settings.EvtSetInputStream += OnSettingsEvtSetInputStream;
			Settings.EvtInputStreamEntities += OnSettingsEvtInputStreamEntities;
			Settings.EvtTick += OnSettingsEvtTick;

			mapCreator = new MapCreator(name + " MapCreator");
			mapCreator.EvtData += OnMapCreatorEvtData;

			View = new SensorArrayToolView();
			View.SetSelectableTools(Settings.SelecatbleTools);
			View.SetSensorResetRunning(false);
			View.SetSensorResetDuration(Settings.ResetDuration);
			View.SetSensorResetRepeat(Settings.ResetRepeat);
			View.SetSensorResetRepeatInterval(Settings.ResetRepeatInterval);
			View.SetSensorResetFilterOff(Settings.ResetFilterOff);
			View.EvtControl += OnViewEvtControl;
			View.EvtSensorResetDuration += OnViewEvtSensorResetDuration;
			View.EvtSensorResetRepeat += OnViewEvtSensorResetRepeat;
			View.EvtSensorResetRepeatInterval += OnViewEvtSensorResetRepeatInterval;
			View.EvtSensorResetFilterOff += OnViewEvtSensorResetFilterOff;

			View.SensorArray.SetSelectableSensorAutoSelectionRoiSizes(Settings.SelecatbleSensorAutoSelectionRoiSizes);
			View.SensorArray.SetSensorSelectionThreshold(sensorSelectionPeakFinder.Settings.MinimumSpikes);
			View.SensorArray.EvtControl += OnViewSensorArrayEvtControl;
			View.SensorArray.EvtSensorAutoSelectionRoiSize += OnViewSensorArrayEvtSensorAutoSelectionRoiSize;
			View.SensorArray.EvtSensorSelectionThreshold += OnViewSensorArrayEvtSensorSelectionThreshold;

			// Defaults are assigned only after every handler is attached, so the view is brought
			// in line with them.
			Settings.ActiveTool = SettingsSensorArrayTool.enTool.Calibration;
			Settings.SensorAutoSelectionRoiSize = SettingsSensorArrayTool.enSensorAutoSelectionRoiSize.Size3x3;

			// Subscribed after the defaults. From then on, changes to minimum spikes or smoothing
			// rerun automatic selection.
			sensorSelectionPeakFinder.Settings.EvtMinimumSpikes += OnSensorSelectionPeakFinderSettingsEvtMinimumSpikes;
			sensorSelectionPeakFinder.Settings.EvtSpatialFilterSmoothing += OnSensorSelectionPeakFinderSettingsEvtSpatialFilterSmoothing;

			initialize = false;
		}


		/// <summary>
		/// Locks tool selection and the tools UI, clears the array view, and starts tracking chip
		/// resets.
		/// </summary>
		protected override void DoInitialize()
		{
			View.EnableToolSelection(false);
			View.EnableToolsUI(false);
			View.SensorArray.Reset();
			SettingsCMosMea.EvtResetChip += OnSettingsCMosMeaEvtResetChip;
		}

		protected override void DoExit()
		{
		}

		protected override void HandleData(Dictionary<int, DataBlock<short>> packet, CancellationToken cancellationToken)
		{
		}

		/// <summary>
		/// Drops the stored values and the displayed map. The legend and the selected regions stay
		/// as they are.
		/// </summary>
		public override void ClearToolData()
		{
			currentSensorValues.Clear();
			View.SensorArray.ClearMap();
		}

		public void ClearSensorSelection()
		{
			View.SensorArray.RemoveRois(true);
		}

		/// <summary>
		/// The stop request is only sent while a reset is marked running. The flag itself changes
		/// only when the host calls SetSensorResetSate.
		/// </summary>
		public void StopSensorResetRepeat()
		{
			if (isSensorResetRunning)
			{
				EvtSensorReset?.Invoke(new SensorResetEventArgs(SensorResetEventArgs.enCommand.RepeatResetStop, Settings.ResetDuration, Settings.ResetRepeatInterval, Settings.ResetFilterOff));
			}
		}


		public void SetSensorValues(enSensorValueType valueType, Dictionary<int, int> values)
		{
			currentValueType = valueType;
			currentSensorValues = values;

			// The inclusive loops below walk the whole visible frame, one array slot per sensor.
			Frame visibleMap = SettingsCMosMea.SensorFrame;

			int[] data = new int[visibleMap.Width * visibleMap.Height];
			int dataIndex = 0;
			// x is the outer loop and y the inner one, so the index runs down each column first.
			// Channel ID is index+1. In a frame 3 wide and 2 high, (1,1) is channel 1, (1,2) is
			// channel 2 and (2,1) is channel 3. Channels missing from values stay 0.
			for (int sensorx = visibleMap.Left; sensorx <= visibleMap.Right; sensorx++)
			{
				for (int sensory = visibleMap.Top; sensory <= visibleMap.Bottom; sensory++)
				{
					int channelID = dataIndex + 1;
					if (values.ContainsKey(channelID))
					{
						data[dataIndex] = values[channelID];
					}
					dataIndex++;
				}
			}

			// One chunk of data goes into a packet stored under key 1. That key matches the single
			// sensor region OnSettingsEvtSetInputStream gives the map creator.
			DataChunk<int> chunk = new DataChunk<int>(0, 0, false, data);
			Dictionary<int, DataChunk<int>> chunks = new Dictionary<int, DataChunk<int>>();
			chunks.Add(0, chunk);
			RawDataPacket<int> rawDataPacket = new RawDataPacket<int>(0, 0, chunks);

			Dictionary<int, RawDataPacket<int>> packets = new Dictionary<int, RawDataPacket<int>>();
			packets.Add(1, rawDataPacket);

			// With no values, the colour settings from the previous call stay in place and a map
			// of zeros is still built.
			if (values.Count > 0)
			{
				// Zeros are left out of the statistics and the array is cut down to the i nonzero
				// entries. If every value is zero, i stays 0 and the full-length array of zeros is
				// used.
				double[] valArray = new double[values.Values.Count];
				int i = 0;
				foreach (int val in values.Values)
				{
					if (val != 0)
					{
						valArray[i] = val;
						i++;
					}
				}
				if (i > 0)
					Array.Resize(ref valArray, i);


				// The range is median ± 7·MAD, with the minimum raised to at least 1 and the
				// maximum capped at the largest value. With median 100 and MAD 5 this gives
				// 65..135, and if the largest value is 120 the maximum becomes 120.
				if (valueType == enSensorValueType.ConversionFactor)
				{
					mapCreator.Settings.ColorMap = enColorMap.Parula;

					double median = FilterMath.Median(new List<double>(valArray));
					double mad = FilterMath.MedianAbsoluteDeviation(valArray);
					mapCreator.Settings.Min = (long)(median - (7.0 * mad));
					mapCreator.Settings.Max = (long)(median + (7.0 * mad));
					if (mapCreator.Settings.Min < 1)
					{
						mapCreator.Settings.Min = 1;
					}

					if (mapCreator.Settings.Max > values.Values.Max())
					{
						mapCreator.Settings.Max = (long)values.Values.Max();
					}
				}
				else if (valueType == enSensorValueType.FieldPotential)
				{
					mapCreator.Settings.ColorMap = enColorMap.BlackWhite;

					double median = FilterMath.Median(new List<double>(valArray));
					double mad = FilterMath.MedianAbsoluteDeviation(valArray);
					// The range is symmetric, ±7·MAD truncated to a multiple of 10000. MAD 3000
					// gives 21000, which becomes 20000, so the range is -20000..20000. When 7·MAD
					// is below 10000, both bounds are 0.
					mapCreator.Settings.Min = -(long)(7.0 * mad) / 10000 * 10000;
					mapCreator.Settings.Max = (long)(7.0 * mad) / 10000 * 10000;
				}
				else if (valueType == enSensorValueType.SpikeCount)
				{
					mapCreator.Settings.ColorMap = enColorMap.Parula;

					double median = FilterMath.Median(new List<double>(valArray));
					double mad = FilterMath.MedianAbsoluteDeviation(valArray);
					// The range runs from 0 up to median + 7·MAD. Median 4 and MAD 2 give a
					// maximum of 18.
					mapCreator.Settings.Min = 0;
					mapCreator.Settings.Max = (long)(median + (7.0 * mad));
				}
			}

			// The finished map comes back through OnMapCreatorEvtData, which was subscribed in the
			// constructor.
			mapCreator.Work(packets);
		}


		/// <summary>
		/// Process returns the channel IDs of peaks found in the stored values. Each peak gets a
		/// square region centred on its grid position, shifted to fit the frame, and it is dropped
		/// if it overlaps a region already kept. Peaks earlier in Process's order therefore win.
		/// The result replaces the view's regions.
		/// </summary>
		private void ExtractActivityPeaks()
		{
			sensorSelectionPeakFinder.SettingsCMosMea = SettingsCMosMea;
			List<int> peaks = new List<int>(sensorSelectionPeakFinder.Process(currentSensorValues));

			List<Roi> rois = new List<Roi>();
			foreach (int channelID in peaks)
			{
				Branelor.InstrumentBase.InfoSite sensorInfo = SettingsCMosMea.GetSensorInfo(channelID);

				Roi roi = new Roi();
				if (Settings.SensorAutoSelectionRoiSize == SettingsSensorArrayTool.enSensorAutoSelectionRoiSize.Size3x3)
				{
					roi = new Roi() { Top = sensorInfo.GridY - 1, Left = sensorInfo.GridX - 1, Width = 3, Height = 3 };
				}
				else if (Settings.SensorAutoSelectionRoiSize == SettingsSensorArrayTool.enSensorAutoSelectionRoiSize.Size5x5)
				{
					roi = new Roi() { Top = sensorInfo.GridY - 2, Left = sensorInfo.GridX - 2, Width = 5, Height = 5 };
				}

				// Left and top are raised to at least 1. A region whose Right or Bottom passes the
				// frame is moved back by the overshoot, so it keeps its size. A 3x3 region around
				// GridX 1 starts at Left 0, and this moves it to 1.
				if (roi.Left < 1)
				{
					roi.Left = 1;
				}
				if (roi.Top < 1)
				{
					roi.Top = 1;
				}
				if (roi.Right > SettingsCMosMea.SensorFrame.Right)
				{
					roi.Left -= roi.Right - SettingsCMosMea.SensorFrame.Right;
				}
				if (roi.Bottom > SettingsCMosMea.SensorFrame.Bottom)
				{
					roi.Top -= roi.Bottom - SettingsCMosMea.SensorFrame.Bottom;
				}

				// Each candidate is compared only against regions already accepted in this pass.
				bool overlaps = false;
				foreach (Roi existingRoi in rois)
				{
					if (existingRoi.Overlaps(roi))
					{
						overlaps = true;
					}
				}
				if (!overlaps)
				{
					rois.Add(roi);
				}
			}

			View.SensorArray.SetRois(rois);
		}




		#region UI Event handler


		/// <summary>
		/// Switch commands only change Settings.ActiveTool, and its settings event updates the
		/// view. The other commands raise events for the host to act on. Calibration is requested
		/// with zero amplitude, frequency and duration.
		/// </summary>
		private void OnViewEvtControl(SensorArrayToolView.ControlEventArgs obj)
		{
			if (obj.Command == SensorArrayToolView.enCommand.SwitchToCalibrationTool)
			{
				Settings.ActiveTool = SettingsSensorArrayTool.enTool.Calibration;
			}
			else if (obj.Command == SensorArrayToolView.enCommand.CalibrateSensors)
			{
				EvtCalibrateSensors?.Invoke(new CalibrateSensorsEventArgs(0, 0, 0));
			}
			else if (obj.Command == SensorArrayToolView.enCommand.SwitchToSensorSelectionTool)
			{
				Settings.ActiveTool = SettingsSensorArrayTool.enTool.SensorSelection;
			}
			else if (obj.Command == SensorArrayToolView.enCommand.SensorSelectionFetchFromCalibration)
			{
				EvtNeedData?.Invoke(new NeedDataEventArgs(enSensorDataSource.Calibration));
			}
			else if (obj.Command == SensorArrayToolView.enCommand.SensorSelectionFetchFromSpikeTool)
			{
				EvtNeedData?.Invoke(new NeedDataEventArgs(enSensorDataSource.SpikeTool));
			}
			else if (obj.Command == SensorArrayToolView.enCommand.SensorSelectionFetchFromActivityTool)
			{
				EvtNeedData?.Invoke(new NeedDataEventArgs(enSensorDataSource.ActivityTool));
			}
			else if (obj.Command == SensorArrayToolView.enCommand.SensorSelectionDownload)
			{
				EvtSetAcquisitionRois?.Invoke(new SetAquisitionRoisEventArgs(View.SensorArray.RoisDict));
			}
			else if (obj.Command == SensorArrayToolView.enCommand.SwitchToSensorResetTool)
			{
				Settings.ActiveTool = SettingsSensorArrayTool.enTool.SensorReset;
			}
			else if (obj.Command == SensorArrayToolView.enCommand.SensorResetStartStop)
			{
				// Acts as a toggle based on the reported running state. When not running, the
				// repeat setting chooses between a repeating and a single reset. Each request
				// carries the current duration, interval and filter flag.
				if (isSensorResetRunning == true)
				{
					StopSensorResetRepeat();
				}
				else
				{
					if(Settings.ResetRepeat)
					{
						EvtSensorReset?.Invoke(new SensorResetEventArgs(SensorResetEventArgs.enCommand.RepeatResetStart, Settings.ResetDuration, Settings.ResetRepeatInterval, Settings.ResetFilterOff));
					}
					else
					{
						EvtSensorReset?.Invoke(new SensorResetEventArgs(SensorResetEventArgs.enCommand.SingleReset, Settings.ResetDuration, Settings.ResetRepeatInterval, Settings.ResetFilterOff));
					}
				}
			}
		}

		/// <summary>
		/// Changing the minimum spike count reruns selection over the stored values.
		/// </summary>
		private void OnSensorSelectionPeakFinderSettingsEvtMinimumSpikes()
		{
			ExtractActivityPeaks();
		}

		private void OnSensorSelectionPeakFinderSettingsEvtSpatialFilterSmoothing()
		{
			ExtractActivityPeaks();
		}

		/// <summary>
		/// The host reports the reset state here, which keeps the toggle logic and the view's
		/// button in step.
		/// </summary>
		public void SetSensorResetSate(bool running)
		{
			isSensorResetRunning = running;
			View.SetSensorResetRunning(running);
		}

		/// <summary>
		/// Each of the next four handlers writes one reset parameter edited in the view back into
		/// Settings.
		/// </summary>
		private void OnViewEvtSensorResetFilterOff(SensorArrayToolView.SensorResetFilterOffEventArgs obj)
		{
			Settings.ResetFilterOff = obj.FilterOff;
		}

		private void OnViewEvtSensorResetRepeatInterval(SensorArrayToolView.SensorResetRepeatIntervalEventArgs obj)
		{
			Settings.ResetRepeatInterval = obj.RepeatInterval;
		}

		private void OnViewEvtSensorResetRepeat(SensorArrayToolView.SensorResetRepeatEventArgs obj)
		{
			Settings.ResetRepeat = obj.ResetRepeat;
		}

		private void OnViewEvtSensorResetDuration(SensorArrayToolView.SensorResetDurationEventArgs obj)
		{
			Settings.ResetDuration = obj.ResetDuration;
		}

		private void OnViewSensorArrayEvtControl(SensorArrayView.ControlEventArgs obj)
		{
			if (obj.Command == SensorArrayView.enCommand.SensorSelectionAutomatic)
			{
				ExtractActivityPeaks();
			}
			else if (obj.Command == SensorArrayView.enCommand.SensorSelectionSettings)
			{
				// The modal dialog, opened at the cursor, edits the peak finder settings directly.
				// The threshold shown in the view is refreshed afterwards because the dialog may
				// have changed MinimumSpikes.
				using (DlgSettingsSensorSelection dialog = new DlgSettingsSensorSelection(sensorSelectionPeakFinder.Settings))
				{
					dialog.Location = System.Windows.Forms.Control.MousePosition;
					dialog.ShowDialog();
				}
				View.SensorArray.SetSensorSelectionThreshold(sensorSelectionPeakFinder.Settings.MinimumSpikes);
			}
		}

		private void OnViewSensorArrayEvtSensorAutoSelectionRoiSize(SensorArrayView.SensorAutoSelectionRoiSizeEventArgs obj)
		{
			// The view sends the enum name it received through ToString. Enum.Parse throws if the
			// string does not match a member name.
			Settings.SensorAutoSelectionRoiSize = (SettingsSensorArrayTool.enSensorAutoSelectionRoiSize)Enum.Parse(typeof(SettingsSensorArrayTool.enSensorAutoSelectionRoiSize), obj.Selection);
			if (!initialize)
			{
				ExtractActivityPeaks();
			}
		}

		private void OnViewSensorArrayEvtSensorSelectionThreshold(SensorArrayView.SensorSelectionThresholdEventArgs obj)
		{
			sensorSelectionPeakFinder.Settings.MinimumSpikes = obj.Threshold;
		}

		#endregion




		#region Settings handler



		/// <summary>
		/// The whole chip frame becomes both the map creator's region and the region the view
		/// shows.
		/// </summary>
		private void OnSettingsCMosMeaEvtResetChip(SettingsCMOSMea.ResetEventArgs obj)
		{
			Frame wholeChip = obj.Settings.SensorFrame;
			mapCreator.ChipRegion = wholeChip;
			View.SensorArray.SetChipRegion(new Roi(wholeChip.Left, wholeChip.Top, wholeChip.Width, wholeChip.Height));
		}

		/// <summary>
		/// The view always follows the active tool. Once construction is done, switching to sensor
		/// selection replaces the view's regions with the frames of the input stream entities.
		/// </summary>
		private void OnSettingsEvtActiveTool(SettingsSensorArrayTool.ResetEventArgs obj)
		{
			View.SetTool(Settings.ActiveTool);


			if (initialize == true)
			{
				return;
			}

			if (Settings.ActiveTool == SettingsSensorArrayTool.enTool.SensorSelection)
			{
				List<Roi> rois = new List<Roi>();
				foreach (int id in Settings.InputStream.Entities.GetIDs())
				{
					InfoFrame info = Settings.InputStream.Entities.GetItem(id);
					rois.Add(new Roi(info.Frame.Left, info.Frame.Top, info.Frame.Width, info.Frame.Height));
				}
				View.SensorArray.SetRois(rois);
			}
		}

		private void OnSettingsEvtSensorAutoSelectionRoiSize(SettingsSensorArrayTool.ResetEventArgs obj)
		{
			View.SensorArray.SetSensorAutoSelectionRoiSize(obj.Settings.SensorAutoSelectionRoiSize.ToString());
		}

		/// <summary>
		/// Builds a region starting at column 1, row 1, columnCount wide and as high as the first
		/// entity's reference frame. Nothing happens when the stream has no entities.
		/// </summary>
		public void SetMaxChipReadoutColumns(int columnCount)
		{
			if (Settings.InputStream.Entities.Count > 0)
			{
				InfoFrame info = Settings.InputStream.Entities.First().Copy();
				List<Roi> rois = new List<Roi>();
				Roi roi = new Roi(1, 1, columnCount, info.ReferenceFrame.Height);

				View.SetMaxColumnsPerRoi(columnCount, roi);
			}
		}

		/// <summary>
		/// The map creator gets a single region under key 1, made from a copy of the first entity
		/// with its frame replaced by the reference frame. With no entities, the previous regions
		/// are kept.
		/// </summary>
		private void OnSettingsEvtSetInputStream(SettingsSensorArrayTool.ResetEventArgs obj)
		{
			if (Settings.InputStream.Entities.Count > 0)
			{
				InfoFrame info = Settings.InputStream.Entities.First().Copy();
				info.Frame = info.ReferenceFrame;
				Dictionary<int, InfoFrame> rois = new Dictionary<int, InfoFrame>();
				rois.Add(1, info);
				mapCreator.SensorRois = rois;
			}
		}

		/// <summary>
		/// A change to the entities is handled the same way as a new input stream.
		/// </summary>
		private void OnSettingsEvtInputStreamEntities(SettingsSensorArrayTool.ResetEventArgs obj)
		{
			OnSettingsEvtSetInputStream(obj);
		}

		/// <summary>
		/// Pushes every reset and selection setting back into the view after the settings are
		/// reset.
		/// </summary>
		private void OnSettingsEvtReset()
		{
			View.SetSensorResetDuration(Settings.ResetDuration);
			View.SetSensorResetRepeat(Settings.ResetRepeat);
			View.SetSensorResetRepeatInterval(Settings.ResetRepeatInterval);
			View.SetSensorResetFilterOff(Settings.ResetFilterOff);
			View.SensorArray.SetSensorAutoSelectionRoiSize(Settings.SensorAutoSelectionRoiSize.ToString());
		}

		private void OnSettingsEvtTick(SettingsSensorArrayTool.TickEventArgs obj)
		{
			View.SetDataAcquisitionTick(obj.Tick);
		}

		private void OnExtractor_EvtWatchdog(WatchdogEventArgs obj)
		{
			EvtWatchdog?.Invoke(obj);
		}

		/// <summary>
		/// The map is always shown, but the legend is rebuilt only when UpdateColors is set.
		/// </summary>
		private void OnMapCreatorEvtData(MapCreator.DataEventArgs obj)
		{
			View.SensorArray.SetMap(obj.Map, true);

			if (obj.UpdateColors)
			{
				string min = "";
				string max = "";
				if (currentValueType == enSensorValueType.FieldPotential)
				{
					// Field potential bounds are divided by 1000 using integer division, so a
					// bound of 20000 shows as "20 µV".
					min = (obj.MapMin / 1000L).ToString() + " µV";
					max = (obj.MapMax / 1000L).ToString() + " µV";
				}
				else if (currentValueType == enSensorValueType.ConversionFactor)
				{
					min = obj.MapMin.ToString();
					max = obj.MapMax.ToString();
				}
				else if (currentValueType == enSensorValueType.SpikeCount)
				{
					min = obj.MapMin.ToString();
					max = obj.MapMax.ToString();
				}

				View.SensorArray.SetLegend(min, max, obj.Colors);
			}
		}

		#endregion

		/// <summary>
		/// Carries calibration parameters. The view command handler currently sends all three as
		/// zero.
		/// </summary>
		public class CalibrateSensorsEventArgs : EventArgs
		{
			public int PPAmplitude { get; private set; }
			public int Frequency { get; private set; }
			public long Duration { get; private set; }

			public CalibrateSensorsEventArgs(int ppAmplitude, int frequency, long duration)
			{
				PPAmplitude = ppAmplitude;
				Frequency = frequency;
				Duration = duration;
			}
		}

		public class SetAquisitionRoisEventArgs : EventArgs
		{
			public Dictionary<int, Roi> Rois { get; private set; }

			public SetAquisitionRoisEventArgs(Dictionary<int, Roi> rois)
			{
				Rois = rois;
			}
		}

		/// <summary>
		/// Duration, interval and filter flag are copied from Settings at the moment the request is
		/// raised.
		/// </summary>
		public class SensorResetEventArgs : EventArgs
		{
			public enum enCommand
			{
				SingleReset,
				RepeatResetStart,
				RepeatResetStop
			}

			public enCommand Command { get; private set; }
			public long ResetDuration { get; private set; }
			public long RepeatInterval { get; private set; }
			public bool FilterOff { get; private set; }

			public SensorResetEventArgs(enCommand command, long resetDuration, long repeatInterval, bool filterOff)
			{
				Command = command;
				ResetDuration = resetDuration;
				RepeatInterval = repeatInterval;
				FilterOff = filterOff;
			}
		}

		/// <summary>
		/// Names the tool whose values the host is asked to provide for sensor selection.
		/// </summary>
		public class NeedDataEventArgs : EventArgs
		{
			public enSensorDataSource Source { get; set; }

			public NeedDataEventArgs(enSensorDataSource source)
			{
				Source = source;
			}
		}
	}
}
