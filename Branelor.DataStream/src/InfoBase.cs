using System;
using System.Globalization;
using System.Xml;

namespace Branelor.DataStream
{
	/// <summary>
	/// Root of all entity descriptors of a stream.
	/// </summary>
	public class InfoBase
	{
		// current version
		private const int writeVersion = 1;

		public int ID { get; set; }
		public int GroupID { get; set; }
		public string Label { get; set; } = "";
		public int Version { get; protected set; } = writeVersion;

		public virtual void Copy(InfoBase source)
		{
			ID = source.ID;
			GroupID = source.GroupID;
			Label = source.Label;
			Version = source.Version;
		}

		public virtual void Write(XmlWriter writer)
		{
			writer.WriteStartElement(GetType().Name);
			writer.WriteAttributeString("Version", writeVersion.ToString());
			WriteElements(writer);
			writer.WriteEndElement();
		}

		public virtual void Read(XmlReader reader)
		{
			string name = GetType().Name;

			// read first element
			reader.Read();

			// move to the content
			reader.IsStartElement();

			// the current node must be an element with given name
			if (reader.Name != name)
			{
				throw new FieldAccessException("Cannot read " + name);
			}

			string version = reader.GetAttribute("Version");
			if (version != null)
			{
				Version = int.Parse(version);
			}

			if (reader.IsEmptyElement)
			{
				return;
			}

			while (reader.Read())
			{
				// if the current node is an end element with name
				if ((reader.NodeType == XmlNodeType.EndElement) && (reader.Name == name))
				{
					break;
				}

				if ((reader.NodeType == XmlNodeType.Element) && (reader.IsEmptyElement == false))
				{
					ReadElement(reader);
				}
			}
		}

		private protected virtual void WriteElements(XmlWriter writer)
		{
			writer.WriteElementString("ID", ID.ToString());
			writer.WriteElementString("GroupID", GroupID.ToString());
			writer.WriteElementString("Label", Label);
		}

		/// <summary>
		/// Reads the element the reader is on; the reader ends on its end element.
		/// </summary>
		private protected virtual void ReadElement(XmlReader reader)
		{
			if ("ID" == reader.Name)
			{
				ID = int.Parse(reader.ReadString());
			}
			else if ("GroupID" == reader.Name)
			{
				GroupID = int.Parse(reader.ReadString());
			}
			else if ("Label" == reader.Name)
			{
				Label = reader.ReadString();
			}
		}

		private protected static void WriteUnit(XmlWriter writer, Unit unit)
		{
			writer.WriteStartElement("Unit");
			writer.WriteAttributeString("Exponent", unit.Exponent.ToString());
			writer.WriteString(unit.Type.ToString());
			writer.WriteEndElement();
		}

		private protected static Unit ReadUnit(XmlReader reader)
		{
			int exponent = int.Parse(reader.GetAttribute("Exponent"));
			enUnit type = (enUnit)Enum.Parse(typeof(enUnit), reader.ReadString());
			return new Unit(type, exponent);
		}

		private protected static void WriteChannels(XmlWriter writer, System.Collections.Generic.Dictionary<int, InfoChannel> channels)
		{
			writer.WriteStartElement("SourceChannels");
			writer.WriteAttributeString("Count", channels.Count.ToString());
			foreach (var channel in channels)
			{
				writer.WriteStartElement("SourceChannel");
				writer.WriteAttributeString("Key", channel.Key.ToString());
				channel.Value.Write(writer);
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
		}

		/// <summary>
		/// Reads the SourceChannels element the reader is on; the reader ends on its end element.
		/// </summary>
		private protected static void ReadChannels(XmlReader reader, System.Collections.Generic.Dictionary<int, InfoChannel> channels)
		{
			channels.Clear();
			while (reader.Read())
			{
				if ((reader.NodeType == XmlNodeType.EndElement) && (reader.Name == "SourceChannels"))
				{
					break;
				}

				if ((reader.NodeType == XmlNodeType.Element) && (reader.Name == "SourceChannel"))
				{
					int key = int.Parse(reader.GetAttribute("Key"));
					InfoChannel channel = new InfoChannel();
					channel.Read(reader);
					channels.Add(key, channel);
				}
			}
		}

		/// <summary>
		/// Bytes of one element of the given raw data type.
		/// </summary>
		private protected static int GetRawDataBytes(enRawDataType type)
		{
			switch (type)
			{
				case enRawDataType.SByte:
				case enRawDataType.Byte:
					return 1;
				case enRawDataType.Short:
				case enRawDataType.UShort:
					return 2;
				case enRawDataType.Int:
				case enRawDataType.UInt:
				case enRawDataType.Single:
					return 4;
				case enRawDataType.Long:
				case enRawDataType.ULong:
				case enRawDataType.Double:
				case enRawDataType.String:
					return 8;
				default:
					return 0;
			}
		}

		private protected static string ToText(decimal value)
		{
			return value.ToString(CultureInfo.InvariantCulture);
		}

		private protected static decimal ToDecimal(string text)
		{
			return decimal.Parse(text, CultureInfo.InvariantCulture);
		}
	}

	/// <summary>
	/// Common part of sampled channels and frames.
	/// </summary>
	public class InfoBaseAnalog : InfoBase
	{
		public enRawDataType RawDataType { get; set; }
		public int RawDataBytes { get { return GetRawDataBytes(RawDataType); } }
		public Unit Unit { get; set; } = new Unit();
		public int ADCBits { get; set; }
		public int ADZero { get; set; }
		public long Tick { get; set; }
		public string HighPassFilterType { get; set; } = "";
		public decimal HighPassFilterCutOffFrequency { get; set; } = -1m;
		public int HighPassFilterOrder { get; set; } = -1;
		public string LowPassFilterType { get; set; } = "";
		public decimal LowPassFilterCutOffFrequency { get; set; } = -1m;
		public int LowPassFilterOrder { get; set; } = -1;

		public override void Copy(InfoBase source)
		{
			base.Copy(source);

			InfoBaseAnalog analog = source as InfoBaseAnalog;
			if (analog != null)
			{
				RawDataType = analog.RawDataType;
				Unit = new Unit(analog.Unit);
				ADCBits = analog.ADCBits;
				ADZero = analog.ADZero;
				Tick = analog.Tick;
				HighPassFilterType = analog.HighPassFilterType;
				HighPassFilterCutOffFrequency = analog.HighPassFilterCutOffFrequency;
				HighPassFilterOrder = analog.HighPassFilterOrder;
				LowPassFilterType = analog.LowPassFilterType;
				LowPassFilterCutOffFrequency = analog.LowPassFilterCutOffFrequency;
				LowPassFilterOrder = analog.LowPassFilterOrder;
			}
		}

		private protected override void WriteElements(XmlWriter writer)
		{
			base.WriteElements(writer);
			writer.WriteElementString("RawDataType", RawDataType.ToString());
			WriteUnit(writer, Unit);
			writer.WriteElementString("ADCBits", ADCBits.ToString());
			writer.WriteElementString("ADZero", ADZero.ToString());
			writer.WriteElementString("Tick", Tick.ToString());
			writer.WriteElementString("HighPassFilterType", HighPassFilterType);
			writer.WriteElementString("HighPassFilterCutOffFrequency", ToText(HighPassFilterCutOffFrequency));
			writer.WriteElementString("HighPassFilterOrder", HighPassFilterOrder.ToString());
			writer.WriteElementString("LowPassFilterType", LowPassFilterType);
			writer.WriteElementString("LowPassFilterCutOffFrequency", ToText(LowPassFilterCutOffFrequency));
			writer.WriteElementString("LowPassFilterOrder", LowPassFilterOrder.ToString());
		}

		private protected override void ReadElement(XmlReader reader)
		{
			switch (reader.Name)
			{
				case "RawDataType":
					RawDataType = (enRawDataType)Enum.Parse(typeof(enRawDataType), reader.ReadString());
					break;
				case "Unit":
					Unit = ReadUnit(reader);
					break;
				case "ADCBits":
					ADCBits = int.Parse(reader.ReadString());
					break;
				case "ADZero":
					ADZero = int.Parse(reader.ReadString());
					break;
				case "Tick":
					Tick = long.Parse(reader.ReadString());
					break;
				case "HighPassFilterType":
					HighPassFilterType = reader.ReadString();
					break;
				case "HighPassFilterCutOffFrequency":
					HighPassFilterCutOffFrequency = ToDecimal(reader.ReadString());
					break;
				case "HighPassFilterOrder":
					HighPassFilterOrder = int.Parse(reader.ReadString());
					break;
				case "LowPassFilterType":
					LowPassFilterType = reader.ReadString();
					break;
				case "LowPassFilterCutOffFrequency":
					LowPassFilterCutOffFrequency = ToDecimal(reader.ReadString());
					break;
				case "LowPassFilterOrder":
					LowPassFilterOrder = int.Parse(reader.ReadString());
					break;
				default:
					base.ReadElement(reader);
					break;
			}
		}
	}
}
