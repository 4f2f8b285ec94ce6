using System;
using System.Xml;

namespace Branelor.DataStream
{
	/// <summary>
	/// Description of a stream: stream properties and its entities.
	/// </summary>
	public abstract class InfoStreamBase
	{
		public class EntitiesEventArgs : EventArgs
		{
			public enStreamType Type { get; private set; }
			public Guid Stream { get; private set; }

			public EntitiesEventArgs(enStreamType type, Guid stream)
			{
				Type = type;
				Stream = stream;
			}
		}

		private const string name = "InfoStream";
		// current version
		private const int writeVersion = 1;

		public enStreamType StreamType { get; set; }
		public Guid Stream { get; set; }
		public Guid SourceStream { get; set; }
		public string Label { get; set; } = "";
		public int Version { get; protected set; } = writeVersion;

		public event Action<EntitiesEventArgs> EvtEntities;
		public event Action EvtTick;
		public event Action EvtConversionFactor;

		public void SendEvtTick()
		{
			EvtTick?.Invoke();
		}

		public void SendEvtConversionFactor()
		{
			EvtConversionFactor?.Invoke();
		}

		/// <summary>
		/// Forwards a change of the entities (StreamItems.EvtState).
		/// </summary>
		private protected void OnEntitiesState()
		{
			EvtEntities?.Invoke(new EntitiesEventArgs(StreamType, Stream));
		}

		private protected abstract string SubTypeText { get; }
		private protected abstract void SetSubType(string text);
		private protected abstract void WriteEntities(XmlWriter writer);
		private protected abstract void ReadEntities(XmlReader reader);

		/// <summary>
		/// Copies the stream properties; the entities are not copied.
		/// </summary>
		private protected void CopyBase(InfoStreamBase source)
		{
			StreamType = source.StreamType;
			Stream = source.Stream;
			SourceStream = source.SourceStream;
			Label = source.Label;
			SetSubType(source.SubTypeText);
		}

		public void Write(XmlWriter writer)
		{
			writer.WriteStartElement(name);
			writer.WriteAttributeString("Version", writeVersion.ToString());
			writer.WriteAttributeString("StreamType", StreamType.ToString());
			writer.WriteAttributeString("DataSubType", SubTypeText);
			writer.WriteAttributeString("Stream", Stream.ToString());
			writer.WriteAttributeString("SourceStream", SourceStream.ToString());
			writer.WriteAttributeString("Label", Label ?? "");
			WriteEntities(writer);
			writer.WriteEndElement();
		}

		public void Read(XmlReader reader)
		{
			// read first element
			reader.Read();

			// move to the content
			reader.IsStartElement();

			if (reader.Name != name)
			{
				throw new FieldAccessException("Cannot read " + name);
			}

			string version = reader.GetAttribute("Version");
			if (version != null)
			{
				Version = int.Parse(version);
			}
			StreamType = (enStreamType)Enum.Parse(typeof(enStreamType), reader.GetAttribute("StreamType"));
			SetSubType(reader.GetAttribute("DataSubType"));
			Stream = new Guid(reader.GetAttribute("Stream"));
			SourceStream = new Guid(reader.GetAttribute("SourceStream"));
			Label = reader.GetAttribute("Label");

			// the entities follow the start element
			ReadEntities(reader);

			while (reader.Read())
			{
				if ((reader.NodeType == XmlNodeType.EndElement) && (reader.Name == name))
				{
					break;
				}
			}
		}
	}

	public abstract class InfoStream<TSubType, TEntity> : InfoStreamBase where TSubType : struct where TEntity : InfoBase, new()
	{
		public TSubType DataSubType { get; set; }
		public StreamItems<TEntity> Entities { get; private set; }

		protected InfoStream()
		{
			Entities = new StreamItems<TEntity>();
			Entities.EvtState += OnEntitiesState;
		}

		private protected override string SubTypeText { get { return DataSubType.ToString(); } }

		private protected override void SetSubType(string text)
		{
			DataSubType = (TSubType)Enum.Parse(typeof(TSubType), text);
		}

		private protected override void WriteEntities(XmlWriter writer)
		{
			Entities.Write(writer);
		}

		private protected override void ReadEntities(XmlReader reader)
		{
			Entities.Read(reader);
		}
	}

	public class InfoStreamAnalog : InfoStream<enAnalogSubType, InfoChannel>
	{
		public void Copy(InfoStreamAnalog source)
		{
			CopyBase(source);
		}
	}

	public class InfoStreamFrame : InfoStream<enFrameSubType, InfoFrame>
	{
		/// <summary>
		/// Raised when the filter entries of the frame entities changed.
		/// </summary>
		public event Action<InfoStreamFrame> EvtFilter;

		public void Copy(InfoStreamFrame source)
		{
			CopyBase(source);
		}

		public void SendEvtFilter()
		{
			EvtFilter?.Invoke(this);
		}
	}

	public class InfoStreamEvent : InfoStream<enEventSubType, InfoEvent>
	{
		public void Copy(InfoStreamEvent source)
		{
			CopyBase(source);
		}
	}

	public class InfoStreamSpike : InfoStream<enSpikeSubType, InfoSpike>
	{
		public void Copy(InfoStreamSpike source)
		{
			CopyBase(source);
		}
	}

	public class InfoStreamSegment : InfoStream<enSegmentSubType, InfoSegment>
	{
		public void Copy(InfoStreamSegment source)
		{
			CopyBase(source);
		}
	}

	public class InfoStreamTimeValue : InfoStream<enTimeValueSubType, InfoTimeValue>
	{
		public void Copy(InfoStreamTimeValue source)
		{
			CopyBase(source);
		}
	}
}
