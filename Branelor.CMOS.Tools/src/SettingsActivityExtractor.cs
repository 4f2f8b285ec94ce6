/*
 * Holds the parameters of an activity extractor. Each setter raises an event while Notify is on.
 * ActivityThresholdFactor raises EvtThresholdFactor, and every other setter raises EvtSettings.
 * Write and Read store the values as child elements of an XML element named by Type. Read and Copy
 * switch Notify off while they assign values in bulk. Binary and HDF5 forms are not supported, and
 * those overrides throw.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Branelor.CMOS.Base;
using Branelor.DataStream;
using Branelor.Hdf5.FileIO;

using System.Xml;
using Tuple = System.Tuple;


namespace Branelor.CMOS.Tools
{
	public class SettingsActivityExtractor : SettingsBase
	{
		/// <summary>
		/// Serves as both the XML element name and the type part of the Identifier.
		/// </summary>
		public static string Type = "SettingsActivityExtractor";
		public static Guid TypeID = new Guid("5ED094D4-4F31-4F9F-B0FC-5002AEE1BF04");

		private long updateWindow;
		private long accumulateWindow;
		private long measureVarianceWindow;
		private decimal activityThresholdFactor;
		private enActivityType activityType;
		private long measureStdDevWindowOffset;
		private long maxSamplingTick;
		private long spikeDetectionDeadTime;



		public event Action EvtSettings;

		public event Action EvtThresholdFactor;

		public SettingsActivityExtractor(string instance)
		{
			// Every instance gets a new random Guid, so two instances never share an ID.
			ID = new Identifier(Type, TypeID, instance, Guid.NewGuid());
			Version = 1;
			// Notify stays off while defaults are assigned so construction fires no events; it is
			// switched on once all defaults are set.
			Notify = false;
			MaxSamplingTick = 200;
			ActivityType = enActivityType.SpikeCount;
			UpdateWindow = 200 * 1000;
			AccumulateWindow = 5 * 1000 * 1000;
			MeasureStdDevWindow = 100 * 1000;
			MeasureStdDevWindowOffset = 0;
			ActivityThresholdFactor = 0.0m;
			SpikeDetectionDeadTime = 1000;

			Notify = true;
		}

		/// <summary>
		/// Setters raise their event on every assignment, even when the value is unchanged.
		/// </summary>
		public enActivityType ActivityType
		{
			get { return activityType; }
			set {
					activityType = value;
					if (Notify)
					{
						EvtSettings?.Invoke();
					}
				}
		}

		public long UpdateWindow
		{
			get { return updateWindow; }
			set {
					updateWindow = value;
					if (Notify)
					{
						EvtSettings?.Invoke();
					}
				}
		}

		public long AccumulateWindow
		{
			get { return accumulateWindow; }
			set {
					accumulateWindow = value;
					if (Notify)
					{
						EvtSettings?.Invoke();
					}
				}
		}

		public long MeasureStdDevWindowOffset
		{
			get { return measureStdDevWindowOffset; }
			set 
			{
				measureStdDevWindowOffset = value;
				if (Notify)
				{
					EvtSettings?.Invoke();
				}
			}
		}

		public long MeasureStdDevWindow
		{
			get { return measureVarianceWindow; }
			set
			{
				measureVarianceWindow = value;
				if (Notify)
				{
					EvtSettings?.Invoke();
				}
			}
		}

		/// <summary>
		/// The only setter raising EvtThresholdFactor, so listeners can react to threshold changes
		/// apart from window changes.
		/// </summary>
		public decimal ActivityThresholdFactor
		{
			get { return activityThresholdFactor; }
			set {
					activityThresholdFactor = value;
					if (Notify)
					{
						EvtThresholdFactor?.Invoke();
					}
				}
		}

		public long MaxSamplingTick
		{
			get { return maxSamplingTick; }
			set {
					maxSamplingTick = value;
					if (Notify)
					{
						EvtSettings?.Invoke();
					}
				}
		}

		public long SpikeDetectionDeadTime
		{
			get { return spikeDetectionDeadTime; }
			set {
					spikeDetectionDeadTime = value;
					if (Notify)
					{
						EvtSettings?.Invoke();
					}
				}
		}

		/// <summary>
		/// Values go out through ToString with the current culture, and Read parses with the same
		/// culture-dependent parsers, so a decimal written under one culture may not parse under
		/// another.
		/// </summary>
		public void Write(XmlWriter writer)
		{
			writer.WriteStartElement(Type);
			writer.WriteAttributeString("Version", Version.ToString());

			writer.WriteElementString("ActivityType", ActivityType.ToString());
			writer.WriteElementString("UpdateWindow", UpdateWindow.ToString());
			writer.WriteElementString("AccumulateWindow", AccumulateWindow.ToString());
			writer.WriteElementString("MeasureStdDevWindow", MeasureStdDevWindow.ToString());
			writer.WriteElementString("MeasureStdDevWindowOffset", MeasureStdDevWindowOffset.ToString());
			writer.WriteElementString("ActivityThresholdFactor", ActivityThresholdFactor.ToString());
			writer.WriteElementString("SpikeDetectionDeadTime", SpikeDetectionDeadTime.ToString());

			writer.WriteEndElement();
		}

		/// <summary>
		/// Advances one node and requires an element named Type, otherwise throws
		/// FieldAccessException. The Version attribute is parsed, throwing FormatException on
		/// non-numeric text, but the value is not kept.
		/// </summary>
		public void Read(XmlReader reader)
		{
			Notify = false;

			reader.Read();
			reader.IsStartElement();
			if (Type == reader.Name)
			{
				string v = reader.GetAttribute("Version");
				if (v != null)
					Int32.Parse(v);
			}
			else
				throw new System.FieldAccessException("Cannot read " + Type);

			// Reads until the closing element named Type. Unknown elements are skipped. Empty
			// elements are skipped too, so their properties keep their current values.
			while (reader.Read())
			{
				if (reader.NodeType == System.Xml.XmlNodeType.EndElement)
				{
					if (reader.Name == Type)
					{
						break;
					}
				}
				else if ((reader.NodeType == System.Xml.XmlNodeType.Element) && !reader.IsEmptyElement)
				{
					if ("ActivityType" == reader.Name)
					{
						ActivityType = (enActivityType)Enum.Parse(typeof(enActivityType), reader.ReadString());
					}
					else if ("UpdateWindow" == reader.Name)
					{
						UpdateWindow = Int64.Parse(reader.ReadString());
					}
					else if ("AccumulateWindow" == reader.Name)
					{
						AccumulateWindow = Int64.Parse(reader.ReadString());
					}
					else if ("MeasureStdDevWindow" == reader.Name)
					{
						MeasureStdDevWindow = Int64.Parse(reader.ReadString());
					}
					else if ("MeasureStdDevWindowOffset" == reader.Name)
					{
						MeasureStdDevWindowOffset = Int64.Parse(reader.ReadString());
					}
					else if ("ActivityThresholdFactor" == reader.Name)
					{
						ActivityThresholdFactor = decimal.Parse(reader.ReadString());
					}
					else if ("SpikeDetectionDeadTime" == reader.Name)
					{
						SpikeDetectionDeadTime = Int64.Parse(reader.ReadString());
					}
				}
			}
			// The setters fired nothing while Notify was off; NotifyReset is called once after
			// Notify is re-enabled.
			Notify = true;
			NotifyReset();
		}

		/// <summary>
		/// An argument of any other type is ignored without error. ID is not copied, and no event
		/// or NotifyReset follows, so listeners learn of the change only through their own means.
		/// </summary>
		public override void Copy(SettingsBase copyFrom)
		{
			if (copyFrom is SettingsActivityExtractor other)
			{
				Notify = false;

				ActivityType = other.ActivityType;
				UpdateWindow = other.UpdateWindow;
				AccumulateWindow = other.AccumulateWindow;
				MeasureStdDevWindow = other.MeasureStdDevWindow;
				MeasureStdDevWindowOffset = other.MeasureStdDevWindowOffset;
				ActivityThresholdFactor = other.ActivityThresholdFactor;
				SpikeDetectionDeadTime = other.SpikeDetectionDeadTime;

				Notify = true;
			}
		}

		/// <summary>
		/// Binary serialization is unsupported; callers receive NotSupportedException.
		/// </summary>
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
	}
}
