/*
 * Holds the spike detection configuration: detection method and threshold, polarity and spike
 * alignment, noise-measure settings, dead time, and the cutout window around each detection.
 * Setters raise one of three shared reset events while Notify is true, and DeadTime and
 * SpikeAlignment raise nothing. Because the Polarity setter rewrites SpikeAlignment, the
 * constructor, Copy and ToObject assign SpikeAlignment after Polarity, and WriteTemplate emits it
 * after Polarity, so a stored alignment survives loading. Values travel in two formats: an XML
 * template through WriteTemplate and ReadTemplate, and a 96-byte buffer through ToArray and
 * ToObject whose column layout GetH5DataType describes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Branelor.CMOS.Base;
using Branelor.DataStream;
using Branelor.Hdf5.FileIO;
using System.Xml;

namespace Branelor.CMOS.Tools
{
	public class SettingsSpikeDetector : SettingsBase
	{
		#region Fields
		public static string Type = "SettingsSpikeDetector";
		public static Guid TypeID = new Guid("58C92502-516E-46F6-AC50-44E6DD17A3FF");

		private enSpikeDetectionMethod spikeDetectionMethod;
		private double threshold;
		private enSpikePolarity polarity;
		private enNoiseMeasure noiseMeasure;
		private enNoiseMeasureTiming noiseMeasureTiming;
		private long noiseMeasureDuration;
		private long noiseMeasureRepeatInterval;
		private bool extractWaveform;
		private long preDetectionInterval;
		private long postDetectionInterval;
		#endregion

		#region SpecialEvents
		/// <summary>
		/// Each event is shared by a group of setters. SpikeDetectionMethod, Threshold and Polarity
		/// raise EvtResetSpikeDetection; the four noise-measure properties raise
		/// EvtResetNoiseMeasure; ExtractWaveform and the two detection intervals raise
		/// EvtResetSpikeCutout.
		/// </summary>
		public event Action EvtResetNoiseMeasure;
		public event Action EvtResetSpikeDetection;
		public event Action EvtResetSpikeCutout;
		#endregion

		#region Properties

		public enSpikeDetectionMethod SpikeDetectionMethod
		{
			get { return spikeDetectionMethod; }
			set
			{
				spikeDetectionMethod = value;
				if(Notify)
				{
					Action resetSpikeDetection = EvtResetSpikeDetection;
					resetSpikeDetection?.Invoke();
				}
			}
		}

		public double Threshold
		{
			get { return threshold; }
			set
			{
				threshold = value;
				if(Notify)
				{
					Action resetSpikeDetection = EvtResetSpikeDetection;
					resetSpikeDetection?.Invoke();
				}
			}
		}

		public enSpikePolarity Polarity
		{
			get { return polarity; }
			set
			{
				polarity = value;
				// Keeps alignment consistent with polarity. Positive with Min becomes Max,
				// Negative with Max becomes Min, and any other pairing is left alone. This runs
				// even while Notify is false, and the resulting SpikeAlignment change raises no
				// event.
				if((polarity == enSpikePolarity.Positive) && (SpikeAlignment == enSpikeAlignment.Min))
				{
					SpikeAlignment = enSpikeAlignment.Max;
				}
				else if((polarity == enSpikePolarity.Negative) && (SpikeAlignment == enSpikeAlignment.Max))
				{
					SpikeAlignment = enSpikeAlignment.Min;
				}

				if(Notify)
				{
					Action resetSpikeDetection = EvtResetSpikeDetection;
					resetSpikeDetection?.Invoke();
				}
			}
		}

		/// <summary>
		/// Auto-property: changing DeadTime raises no reset event, unlike the other numeric
		/// settings.
		/// </summary>
		public long DeadTime { get; set; }

		public bool ExtractWaveform
		{
			get { return extractWaveform; }
			set
			{
				extractWaveform = value;
				if(Notify)
				{
					Action resetSpikeCutout = EvtResetSpikeCutout;
					resetSpikeCutout?.Invoke(); 
				}
			}
		}

		public long PreDetectionInterval
		{
			get { return preDetectionInterval; }
			set
			{
				preDetectionInterval = value;
				if(Notify)
				{
					Action resetSpikeCutput = EvtResetSpikeCutout;
					resetSpikeCutput?.Invoke();
				}
			}
		}

		public long PostDetectionInterval
		{
			get { return postDetectionInterval; }
			set
			{
				postDetectionInterval = value;
				if(Notify)
				{
					Action resetSpikeCutput = EvtResetSpikeCutout;
					resetSpikeCutput?.Invoke();
				}
			}
		}

		/// <summary>
		/// Auto-property with no event; the Polarity setter also changes it indirectly.
		/// </summary>
		public enSpikeAlignment SpikeAlignment { get; set; }

		public enNoiseMeasure NoiseMeasure
		{
			get { return noiseMeasure; }
			set
			{
				noiseMeasure = value;
				if(Notify)
				{
					Action resetNoiseMeasure = EvtResetNoiseMeasure;
					resetNoiseMeasure?.Invoke();
				}
			}
		}

		public enNoiseMeasureTiming NoiseMeasureTiming
		{
			get { return noiseMeasureTiming; }
			set
			{
				noiseMeasureTiming = value;
				if(Notify)
				{
					Action resetNoiseMeasure = EvtResetNoiseMeasure;
					resetNoiseMeasure?.Invoke();
				}
			}
		}

		public long NoiseMeasureDuration
		{
			get { return noiseMeasureDuration; }
			set
			{
				noiseMeasureDuration = value;
				if(Notify)
				{
					Action resetNoiseMeasure = EvtResetNoiseMeasure;
					resetNoiseMeasure?.Invoke();
				}
			}
		}

		public long NoiseMeasureRepeatInterval
		{
			get { return noiseMeasureRepeatInterval; }
			set
			{
				noiseMeasureRepeatInterval = value;
				if(Notify)
				{
					Action resetNoiseMeasure = EvtResetNoiseMeasure;
					resetNoiseMeasure?.Invoke();
				}
			}
		}
		#endregion // Properties

		#region Selectables

		/// <summary>
		/// Each Selectable list is rebuilt on every read from the enum's names. These are the
		/// strings ToString writes and Enum.Parse reads back in ReadTemplate and ToObject.
		/// </summary>
		public List<String> SelectableSpikeDetectionMethod => new List<String>(Enum.GetNames(typeof(enSpikeDetectionMethod)));

		public List<String> SelectableSpikePolarities => new List<String>(Enum.GetNames(typeof(enSpikePolarity)));

		public List<String> SelectableSpikeAlignments => new List<String>(Enum.GetNames(typeof(enSpikeAlignment)));

		public List<String> SelectableNoiseMeasures => new List<String>(Enum.GetNames(typeof(enNoiseMeasure)));

		public List<String> SelectableNoiseMeasureTimings => new List<String>(Enum.GetNames(typeof(enNoiseMeasureTiming)));

		#endregion


		public SettingsSpikeDetector(string name)
		{
			ID = new Identifier(Type, TypeID, name, Guid.NewGuid());
			// This number is what WriteTemplate puts into the Version attribute.
			Version = 2;

			// Initialize and preload settings
			Notify = false;
			ExtractWaveform = true;
			SpikeDetectionMethod = enSpikeDetectionMethod.Threshold;
			Threshold = 5;
			// SpikeAlignment still holds its default here. The explicit assignment below then
			// fixes it to Min, whatever the Polarity setter did.
			Polarity = enSpikePolarity.Negative;
			DeadTime = 3000;
			PreDetectionInterval = 1000;
			PostDetectionInterval = 2000;
			SpikeAlignment = enSpikeAlignment.Min;
			NoiseMeasure = enNoiseMeasure.StandardDeviation;
			NoiseMeasureTiming = enNoiseMeasureTiming.SingleInterval;
			NoiseMeasureDuration = 300000; //300ms;
			NoiseMeasureRepeatInterval = 10000000; // 10s;
			Notify = true;
		}

		/// <summary>
		/// Writes one element named after ID.Type with a Version attribute, then one child element
		/// per property in alphabetical order, each holding its ToString text. For example,
		/// Polarity Negative becomes &lt;Polarity&gt;Negative&lt;/Polarity&gt; and ExtractWaveform
		/// true becomes &lt;ExtractWaveform&gt;True&lt;/ExtractWaveform&gt;.
		/// </summary>
		public void WriteTemplate(XmlWriter writer)
		{
			writer.WriteStartElement(ID.Type);
			writer.WriteAttributeString("Version", Version.ToString());
			// All data
			writer.WriteElementString("DeadTime", DeadTime.ToString());
			writer.WriteElementString("ExtractWaveform", ExtractWaveform.ToString());
			writer.WriteElementString("NoiseMeasure", NoiseMeasure.ToString());
			writer.WriteElementString("NoiseMeasureDuration", NoiseMeasureDuration.ToString());
			writer.WriteElementString("NoiseMeasureRepeatInterval", NoiseMeasureRepeatInterval.ToString());
			writer.WriteElementString("NoiseMeasureTiming", NoiseMeasureTiming.ToString());
			// Polarity is written before SpikeAlignment, so ReadTemplate applies the stored
			// alignment last and the Polarity setter's adjustment does not overwrite it.
			writer.WriteElementString("Polarity", Polarity.ToString());
			writer.WriteElementString("PostDetectionInterval", PostDetectionInterval.ToString());
			writer.WriteElementString("PreDetectionInterval", PreDetectionInterval.ToString());
			writer.WriteElementString("SpikeAlignment", SpikeAlignment.ToString());
			writer.WriteElementString("SpikeDetectionMethod", SpikeDetectionMethod.ToString());
			writer.WriteElementString("Threshold", Threshold.ToString());
			// Close <SettingsSpikeDetector>
			writer.WriteEndElement();
		}

		/// <summary>
		/// Mutes events and expects the node reached by one Read to be the ID.Type start element.
		/// It then walks forward until the matching end tag, setting each property whose element
		/// name it recognises. Properties with no element keep their current value, and unknown
		/// names are passed over. A child whose text fails to parse throws out of the loop.
		/// </summary>
		public void ReadTemplate(XmlReader reader)
		{
			Notify = false;

			// Move on to the first element <SettingsSpikeDetector>
			reader.Read();
			reader.IsStartElement();

			// Read <SettingsSpikeDetector Version=...>
			if(ID.Type == reader.Name)
			{
				// A Version attribute that is present must be an integer, or int.Parse throws.
				string versionText = reader.GetAttribute("Version");
				if(versionText != null)
				{
					int version = int.Parse(versionText);
				}
			}
			else
			{
				// This is the wrong element to use!
				Notify = true;
				// Notify is restored before throwing, so the instance does not stay muted after a
				// rejected template.
				throw new FieldAccessException("Cannot read " + ID.Type);
			}

			// Loop over all entries:
			while(reader.Read())
			{
				// End tags of child elements carry other names and are passed over; only the
				// closing tag named ID.Type ends the loop, before reading runs on into whatever
				// follows.
				if(reader.NodeType == XmlNodeType.EndElement && reader.Name == ID.Type)
				{
					// Found end of this element </SettingsSpikeDetector> -> stop reading
					break;
				}
				// Self-closing elements such as <Threshold/> carry no text, so they are skipped
				// rather than handed to a Parse call that would throw on an empty string.
				if(reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement)
				{
					// Read stored data
					if("DeadTime" == reader.Name)
					{
						// ReadString returns the element's text and leaves the reader on its end
						// tag, so the next Read moves on to the following sibling.
						DeadTime = long.Parse(reader.ReadString());
					}
					else if("ExtractWaveform" == reader.Name)
					{
						ExtractWaveform = bool.Parse(reader.ReadString());
					}
					else if("NoiseMeasure" == reader.Name)
					{
						NoiseMeasure = (enNoiseMeasure)Enum.Parse(typeof(enNoiseMeasure), reader.ReadString());
					}
					else if("NoiseMeasureDuration" == reader.Name)
					{
						NoiseMeasureDuration = long.Parse(reader.ReadString());
					}
					else if("NoiseMeasureRepeatInterval" == reader.Name)
					{
						NoiseMeasureRepeatInterval = long.Parse(reader.ReadString());
					}
					else if("NoiseMeasureTiming" == reader.Name)
					{
						NoiseMeasureTiming = (enNoiseMeasureTiming)Enum.Parse(typeof(enNoiseMeasureTiming), reader.ReadString());
					}
					else if("Polarity" == reader.Name)
					{
						// The Polarity setter may flip SpikeAlignment here. For example, Positive
						// while the alignment is Min gives Max, and a later
						// <SpikeAlignment>Min</SpikeAlignment> sets it back to Min.
						Polarity = (enSpikePolarity)Enum.Parse(typeof(enSpikePolarity), reader.ReadString());
					}
					else if("PostDetectionInterval" == reader.Name)
					{
						PostDetectionInterval = long.Parse(reader.ReadString());
					}
					else if("PreDetectionInterval" == reader.Name)
					{
						PreDetectionInterval = long.Parse(reader.ReadString());
					}
					else if("SpikeAlignment" == reader.Name)
					{
						SpikeAlignment = (enSpikeAlignment)Enum.Parse(typeof(enSpikeAlignment), reader.ReadString());
					}
					else if("SpikeDetectionMethod" == reader.Name)
					{
						SpikeDetectionMethod = (enSpikeDetectionMethod)Enum.Parse(typeof(enSpikeDetectionMethod), reader.ReadString());
					}
					else if("Threshold" == reader.Name)
					{
						Threshold = double.Parse(reader.ReadString());
					}
				}
			}

			// Finished reading
			Notify = true;
			// NotifyReset is called once after all fields are applied, instead of one event per
			// changed property.
			NotifyReset();
		}


		/// <summary>
		/// Does nothing when copyFrom is not a SettingsSpikeDetector. Otherwise it copies all
		/// twelve values with events muted and then calls NotifyReset once.
		/// </summary>
		public override void Copy(SettingsBase copyFrom)
		{
			if(copyFrom is SettingsSpikeDetector)
			{
				SettingsSpikeDetector settings = copyFrom as SettingsSpikeDetector;
				Notify = false;
				DeadTime = settings.DeadTime;
				ExtractWaveform = settings.ExtractWaveform;
				NoiseMeasure = settings.NoiseMeasure;
				NoiseMeasureDuration = settings.NoiseMeasureDuration;
				NoiseMeasureRepeatInterval = settings.NoiseMeasureRepeatInterval;
				NoiseMeasureTiming = settings.NoiseMeasureTiming;
				Polarity = settings.Polarity;
				PostDetectionInterval = settings.PostDetectionInterval;
				PreDetectionInterval = settings.PreDetectionInterval;
				// Assigned after Polarity, so the source's alignment replaces any adjustment the
				// Polarity setter made on this line's predecessor.
				SpikeAlignment = settings.SpikeAlignment;
				SpikeDetectionMethod = settings.SpikeDetectionMethod;
				Threshold = settings.Threshold;
				Notify = true;
				NotifyReset();
			}
		}
		#region Byte Manipulation will be removed soon

		/// <summary>
		/// Produces twelve 8-byte slots, 96 bytes in all. Six are string addresses (five enum names
		/// and the ExtractWaveform text) and six are numbers (Threshold as a double and five
		/// longs), all little-endian.
		/// </summary>
		public override byte[] ToArray()
		{
			MemoryStream stream = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(stream);

			// Each string slot holds the 64-bit address returned by StringToHGlobalAnsi, which
			// ToObject turns back into text with PtrToStringAnsi. The buffer itself carries no
			// characters.
			writer.Write(Marshal.StringToHGlobalAnsi(SpikeDetectionMethod.ToString().Trim()).ToInt64());
			writer.Write(Marshal.StringToHGlobalAnsi(NoiseMeasure.ToString().Trim()).ToInt64());
			writer.Write(Marshal.StringToHGlobalAnsi(Polarity.ToString().Trim()).ToInt64());
			writer.Write(Marshal.StringToHGlobalAnsi(SpikeAlignment.ToString().Trim()).ToInt64());
			writer.Write(Threshold);
			writer.Write(DeadTime);
			// The bool text is "True" or "False", which bool.Parse in ToObject accepts.
			writer.Write(Marshal.StringToHGlobalAnsi(ExtractWaveform.ToString()).ToInt64());
			writer.Write(PreDetectionInterval);
			writer.Write(PostDetectionInterval);
			writer.Write(Marshal.StringToHGlobalAnsi(NoiseMeasureTiming.ToString()).ToInt64());
			writer.Write(NoiseMeasureDuration);
			writer.Write(NoiseMeasureRepeatInterval);
			return stream.ToArray();
		}

		/// <summary>
		/// Reads the twelve slots in write order. The version argument is not consulted, and no
		/// NotifyReset follows this load.
		/// </summary>
		public override void ToObject(byte[] buffer, int version)
		{
			BinaryReader reader = new BinaryReader(new MemoryStream(buffer));
			Notify = false;
			SpikeDetectionMethod = (enSpikeDetectionMethod)Enum.Parse(typeof(enSpikeDetectionMethod), Marshal.PtrToStringAnsi(new IntPtr(reader.ReadInt64())));
			NoiseMeasure = (enNoiseMeasure)Enum.Parse(typeof(enNoiseMeasure), Marshal.PtrToStringAnsi(new IntPtr(reader.ReadInt64())));
			Polarity = (enSpikePolarity)Enum.Parse(typeof(enSpikePolarity), Marshal.PtrToStringAnsi(new IntPtr(reader.ReadInt64())));
			// Read after Polarity, so the stored alignment wins over the Polarity setter's
			// adjustment.
			SpikeAlignment = (enSpikeAlignment)Enum.Parse(typeof(enSpikeAlignment), Marshal.PtrToStringAnsi(new IntPtr(reader.ReadInt64())));
			Threshold = reader.ReadDouble();
			DeadTime = reader.ReadInt64();
			ExtractWaveform = bool.Parse(Marshal.PtrToStringAnsi(new IntPtr(reader.ReadInt64())));
			PreDetectionInterval = reader.ReadInt64();
			PostDetectionInterval = reader.ReadInt64();
			NoiseMeasureTiming = (enNoiseMeasureTiming)Enum.Parse(typeof(enNoiseMeasureTiming), Marshal.PtrToStringAnsi(new IntPtr(reader.ReadInt64())));
			NoiseMeasureDuration = reader.ReadInt64();
			NoiseMeasureRepeatInterval = reader.ReadInt64();
			Notify = true;
		}

		/// <summary>
		/// Gives one entry per ToArray slot in the same order. Address slots are typed String and
		/// long slots are typed ULong.
		/// </summary>
		public override List<Tuple<String, enRawDataType>> GetH5DataType()
		{
			List<Tuple<String, enRawDataType>> list = new List<Tuple<string, enRawDataType>>()
			{
				new Tuple<string, enRawDataType>("SpikeDetectionMethod", enRawDataType.String),
				new Tuple<string, enRawDataType>("NoiseMeasure", enRawDataType.String),
				new Tuple<string, enRawDataType>("Polarity", enRawDataType.String),
				new Tuple<string, enRawDataType>("SpikeAlignment", enRawDataType.String),
				new Tuple<string, enRawDataType>("Threshold", enRawDataType.Double),
				new Tuple<string, enRawDataType>("DeadTime", enRawDataType.ULong),
				new Tuple<string, enRawDataType>("ExtractWaveform", enRawDataType.String),
				new Tuple<string, enRawDataType>("PreDetectionInterval", enRawDataType.ULong),
				new Tuple<string, enRawDataType>("PostDetectionInterval", enRawDataType.ULong),
				new Tuple<string, enRawDataType>("NoiseMeasureTiming", enRawDataType.String),
				new Tuple<string, enRawDataType>("NoiseMeasureDuration", enRawDataType.ULong),
				new Tuple<string, enRawDataType>("NoiseMeasureRepeatInterval", enRawDataType.ULong)
			};
			return list;
		}

		public override bool Equals(object obj)
		{
			if(ReferenceEquals(null, obj)) return false;
			if(ReferenceEquals(this, obj)) return true;
			// Requires an exact type match, so subclass instances never compare equal.
			if(obj.GetType() != typeof(SettingsSpikeDetector)) return false;
			return Equals((SettingsSpikeDetector)obj);
		}

		private bool Equals(SettingsSpikeDetector other)
		{
			// Threshold is compared with double.Equals, so two NaN thresholds count as equal,
			// which == would not.
			return SpikeDetectionMethod == other.SpikeDetectionMethod &&
				Threshold.Equals(other.Threshold) &&
				Polarity == other.Polarity &&
				NoiseMeasure == other.NoiseMeasure &&
				NoiseMeasureTiming == other.NoiseMeasureTiming &&
				NoiseMeasureDuration == other.NoiseMeasureDuration &&
				NoiseMeasureRepeatInterval == other.NoiseMeasureRepeatInterval &&
				ExtractWaveform == other.ExtractWaveform &&
				PreDetectionInterval == other.PreDetectionInterval &&
				PostDetectionInterval == other.PostDetectionInterval &&
				DeadTime == other.DeadTime &&
				SpikeAlignment == other.SpikeAlignment;
		}

		public override int GetHashCode()
		{
			unchecked
			{
				var hashCode = (int)SpikeDetectionMethod;
				// Long values hash by XOR of their low and high 32 bits, and enums enter as their
				// int value. Each step multiplies by 397 and XORs, wrapping on overflow.
				hashCode = (hashCode * 397) ^ Threshold.GetHashCode();
				hashCode = (hashCode * 397) ^ (int)Polarity;
				hashCode = (hashCode * 397) ^ (int)NoiseMeasure;
				hashCode = (hashCode * 397) ^ (int)NoiseMeasureTiming;
				hashCode = (hashCode * 397) ^ NoiseMeasureDuration.GetHashCode();
				hashCode = (hashCode * 397) ^ NoiseMeasureRepeatInterval.GetHashCode();
				hashCode = (hashCode * 397) ^ ExtractWaveform.GetHashCode();
				hashCode = (hashCode * 397) ^ PreDetectionInterval.GetHashCode();
				hashCode = (hashCode * 397) ^ PostDetectionInterval.GetHashCode();
				hashCode = (hashCode * 397) ^ DeadTime.GetHashCode();
				hashCode = (hashCode * 397) ^ (int)SpikeAlignment;
				return hashCode;
			}
		}
		#endregion

	}
}
