/*
 * Holds the settings of a tool that derives an event output stream from a raw multichannel input
 * stream, and saves and loads them as XML. The input stream supplies channel IDs; each
 * EventDefinition is kept by EventID and is mirrored by an InfoEvent in
 * OutputStreamEvent.Entities, so definitions must be added and removed through SetEventDefinition
 * and RemoveEventDefinition to keep both in step. Changes are reported through Action events. Read
 * rebuilds everything in order: input channels first, then the output stream's properties, then
 * definitions, then it raises EvtReset.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Linq;
using Branelor.InstrumentBase;
using Branelor.DataStream;
using System.Xml.Schema;

namespace Branelor.DigitalEventTool
{
    public class SettingsDigitalEventTool : Settings
    {
		/// <summary>
		/// Root element name: Write emits it and Read throws when the first element differs.
		/// </summary>
		private const string name = "SettingsDigitalEventTool";
		/// <summary>
		/// Emitted as the Version attribute; Read sets Version from it, or to 1 when the attribute
		/// is missing.
		/// </summary>
		private const int writeVersion = 1;

		public InfoStreamAnalog InputStreamDigital { get; private set; }
		public InfoStreamEvent OutputStreamEvent { get; private set; }
		public int DigitalBits { get; private set; }
		
		/// <summary>
		/// Recomputed on each get, so it follows whichever input stream is current.
		/// </summary>
		public List<int> SelectableChannels { get { return InputStreamDigital.Entities.GetIDs(); } }
		/// <summary>
		/// Only assigning a new list raises EvtSelectedChannels; Clear or Add on the list, as Read
		/// does, raises nothing.
		/// </summary>
		public List<int> SelectedChannels
		{
			get { return selectedChannels; }
			set
			{
				selectedChannels = value;
				EvtSelectedChannels?.Invoke(new ResetEventArgs( this));
			}
		}	
		private List<int> selectedChannels = new List<int>();

		public event Action<EventDefinitionEventArgs>
			EvtAddEventDefinition,
			EvtSetEventDefinition,
			EvtRemoveEventDefinition;

		public event Action<ResetEventArgs>
			EvtReset,
			EvtInputStreamEntities,
			EvtSelectedChannels;

		/// <summary>
		/// Keyed by EventID; the same key is used for the matching InfoEvent in
		/// OutputStreamEvent.Entities.
		/// </summary>
		private Dictionary<int, EventDefinition> eventDefinitions = new Dictionary<int, EventDefinition>();

		/// <summary>
		/// Starts with an empty input stream and an event output stream with a fresh Guid, already
		/// subscribed so input entity changes are forwarded.
		/// </summary>
		public SettingsDigitalEventTool() : base()
		{
			InputStreamDigital								= new InfoStreamAnalog();
			InputStreamDigital.EvtEntities					+= OnInputStreamDigitalEvtEntities;

			OutputStreamEvent								= new InfoStreamEvent();
			OutputStreamEvent.Stream						= Guid.NewGuid();
			OutputStreamEvent.StreamType					= enStreamType.Event;
			OutputStreamEvent.DataSubType					= enEventSubType.DigitalPort;
			OutputStreamEvent.SourceStream					= InputStreamDigital.Stream;
			OutputStreamEvent.Label							= "";
		}

		/// <summary>
		/// Only the dictionary is cleared: no removal events are raised and
		/// OutputStreamEvent.Entities keeps its InfoEvents, unlike ClearEventDefinitions.
		/// </summary>
		public void Initialize(int digitalBits)
		{
			this.eventDefinitions.Clear();
			this.DigitalBits				= digitalBits;
		}

		/// <summary>
		/// Returns false and keeps the current stream unless the stream is analog with digital data.
		/// The handler is detached before the swap so the old stream stops forwarding; for label
		/// "Port A" the output label becomes "Port A Events".
		/// </summary>
		public bool SetInputStream(InfoStreamAnalog stream)
		{
			if (stream.StreamType != enStreamType.Analog || stream.DataSubType != enAnalogSubType.Digital)
				return false;

			InputStreamDigital.EvtEntities			-=			OnInputStreamDigitalEvtEntities;
			InputStreamDigital						=			stream;
			OutputStreamEvent.SourceStream			=			InputStreamDigital.Stream;
			OutputStreamEvent.Label					=			InputStreamDigital.Label + " Events";
			InputStreamDigital.EvtEntities			+=			OnInputStreamDigitalEvtEntities;
			return true;
		}

		public void SetOutputStreamDataSubType(enEventSubType type)
		{
			OutputStreamEvent.DataSubType			=			type;
		}

		public void SetOutputStreamID(Guid stream)
		{
			OutputStreamEvent.Stream				=		stream;
		}

		private void OnInputStreamDigitalEvtEntities(InfoStreamBase.EntitiesEventArgs obj)
		{
			EvtInputStreamEntities?.Invoke(new ResetEventArgs(this));
		}

		/// <summary>
		/// Output source becomes Guid.Empty; existing event definitions and InfoEvents are kept.
		/// </summary>
		public void RemoveInputStream()
		{
			InputStreamDigital.EvtEntities			-=		OnInputStreamDigitalEvtEntities;
			InputStreamDigital						=		new InfoStreamAnalog();
			InputStreamDigital.EvtEntities			+=		OnInputStreamDigitalEvtEntities;
			OutputStreamEvent.SourceStream			=		Guid.Empty;
		}

		/// <summary>
		/// Every enCombineMode value, in the order Enum.GetNames returns the names.
		/// </summary>
		public List<enCombineMode> SelectableCombineModes
		{
			get
			{
				var cMode							=		new List<string>(Enum.GetNames(typeof(enCombineMode)));
				var result							=		new List<enCombineMode>();
				for (int i = 0; i < cMode.Count; i++)
				{
					result.Add((enCombineMode)Enum.Parse(typeof(enCombineMode), cMode[i]));
				}
				return result;
			}
		}

		/// <summary>
		/// A definition whose DigitalChannelID is not a channel of the input stream is dropped
		/// silently. A known EventID replaces the stored definition and raises
		/// EvtSetEventDefinition without touching its InfoEvent; a new one also builds an InfoEvent
		/// in group 1 that takes its raw data type from the source channel.
		/// </summary>
		public void SetEventDefinition(EventDefinition eventDefinition)
		{
			if (InputStreamDigital.Entities.Contains(eventDefinition.DigitalChannelID))
			{
				if (eventDefinitions.ContainsKey(eventDefinition.EventID))
				{
					eventDefinitions[eventDefinition.EventID]					=			eventDefinition;
					EvtSetEventDefinition?.Invoke(new EventDefinitionEventArgs(eventDefinition));
				}
				else
				{
					eventDefinitions.Add(eventDefinition.EventID, eventDefinition);
					var infoEvent											=			new InfoEvent();
					infoEvent.ID											=			eventDefinition.EventID;
					infoEvent.GroupID										=			1;
					infoEvent.Label											=			eventDefinition.Label;				
					infoEvent.RawDataType									=			((InfoBaseAnalog)InputStreamDigital.Entities.GetItem(eventDefinition.DigitalChannelID)).RawDataType;
					infoEvent.SourceChannels.Add(((InfoBase)InputStreamDigital.Entities.GetItem(eventDefinition.DigitalChannelID)).ID, InputStreamDigital.Entities.GetItem(eventDefinition.DigitalChannelID));		
					OutputStreamEvent.Entities.Add(infoEvent);

					EvtAddEventDefinition?.Invoke(new EventDefinitionEventArgs(eventDefinition));
				}
			}
		}

		public void RemoveEventDefinition(EventDefinition eventDefinition)
		{
			RemoveEventDefinition(eventDefinition.EventID);
		}

		/// <summary>
		/// The event fires before removal, so handlers still see the definition; unknown IDs do
		/// nothing.
		/// </summary>
		public void RemoveEventDefinition(int eventID)
		{
			if (eventDefinitions.ContainsKey(eventID))
			{
				EvtRemoveEventDefinition?.Invoke(new EventDefinitionEventArgs(eventDefinitions[eventID]));
				eventDefinitions.Remove(eventID);
				OutputStreamEvent.Entities.Remove(eventID);
			}
		}

		public void ClearEventDefinitions()
		{
			// Keys are copied first because RemoveEventDefinition changes the dictionary, and
			// enumerating Keys directly would throw.
			var keys								=			new List<int>(eventDefinitions.Keys);
			foreach (var key in keys)
			{
				RemoveEventDefinition(key);
			}
		}

		/// <summary>
		/// Returns the live dictionary; editing it bypasses the events and the OutputStreamEvent
		/// mirror.
		/// </summary>
		public Dictionary<int, EventDefinition> GetEventDefinitions()
		{
			return this.eventDefinitions;
		}

		public EventDefinition GetEventDefinition(int eventID)
		{
			if (eventDefinitions.ContainsKey(eventID))
				return eventDefinitions[eventID];
			return null;
		}

		/// <summary>
		/// Templates use exactly the same format as Write and Read.
		/// </summary>
		public void WriteTemplate(XmlWriter writer)
		{
			Write(writer);
		}

		public void ReadTemplate(XmlReader reader)
		{
			Read(reader);
		}

		/// <summary>
		/// Layout: root with Version, DigitalBits, SelectedChannels (Count, ChID children),
		/// InputStream (Count, one element per channel), OutputStream, EventDefinitions (Count).
		/// InputStream precedes EventDefinitions, which Read depends on.
		/// </summary>
		public void Write(XmlWriter writer)
		{
			writer.WriteStartElement(name);
				writer.WriteAttributeString("Version",		writeVersion.ToString());
				
				writer.WriteElementString("DigitalBits",	DigitalBits.ToString());

				writer.WriteStartElement("SelectedChannels");
				writer.WriteAttributeString("Count",		SelectedChannels.Count.ToString());
				for (int i = 0; i < SelectedChannels.Count; i++)
				{
					writer.WriteElementString("ChID",		SelectedChannels[i].ToString());
				}
				writer.WriteEndElement();

				var channelIDs								=			InputStreamDigital.Entities.GetIDs();
				writer.WriteStartElement("InputStream");
				writer.WriteAttributeString("Count",  channelIDs.Count.ToString());
				foreach (var channelID in channelIDs)
				{
					((InfoBase)InputStreamDigital.Entities.GetItem(channelID)).Write(writer);
				}
				writer.WriteEndElement();

				writer.WriteStartElement("OutputStream");
					OutputStreamEvent.Write(writer);
				writer.WriteEndElement();

				writer.WriteStartElement("EventDefinitions");
				writer.WriteAttributeString("Count",  eventDefinitions.Keys.Count().ToString());
				foreach (var key in eventDefinitions.Keys)
				{
					eventDefinitions[key].Write(writer);
				}
				writer.WriteEndElement();
			writer.WriteEndElement();
		}

		/// <summary>
		/// Notify stays false while loading, and the clearing raises one EvtRemoveEventDefinition
		/// per stored definition before any XML is read.
		/// </summary>
		public void Read(XmlReader reader)
		{
			Notify										=			false;

			InputStreamDigital.Entities.Clear();
			OutputStreamEvent.Entities.Clear();

			ClearEventDefinitions();
			reader.Read();

			// The result is discarded; the call moves the reader to the first content node,
			// skipping whitespace and the declaration.
			reader.IsStartElement();
			if(name == reader.Name)
			{
				var version							=			reader.GetAttribute("Version");
				if (version == null)
					Version							=			1;
				else
					Version							=			int.Parse(version);

				while (reader.Read())
				{
					if (reader.NodeType == XmlNodeType.EndElement && reader.Name == name)
						break;

					// Empty elements are skipped, so a self-closing SelectedChannels keeps the
					// previous selection.
					if (reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement)
					{
						if ("DigitalBits" == reader.Name)
						{
							DigitalBits						=		int.Parse(reader.ReadString());
						}
						else if ("SelectedChannels" == reader.Name)
						{
							SelectedChannels.Clear();
							int count = int.Parse(reader.GetAttribute("Count"));
							// The loop runs until the closing SelectedChannels tag rather than
							// counting ChID elements.
							while (reader.Read())
							{
								if (reader.NodeType == XmlNodeType.EndElement && reader.Name == "SelectedChannels")
									break;

								if (reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement)
								{
									if ("ChID" == reader.Name)
										SelectedChannels.Add(int.Parse(reader.ReadString()));
								}
							}
						}
						else if ("InputStream" == reader.Name)
						{
							// Exactly Count channels are read; a missing Count attribute makes
							// int.Parse throw.
							int count = int.Parse(reader.GetAttribute("Count"));
							for (int i = 0; i < count; i++)
							{
								var info					=		new InfoChannel();
								info.Read(reader);
								InputStreamDigital.Entities.Add(info);
							}
						}
						else if ("OutputStream" == reader.Name)
						{
							// Only the stream's own properties (ID, subtype, source, label) are
							// taken; its InfoEvents are rebuilt from the event definitions.
							var stream					=		new InfoStreamEvent();
							stream.Read(reader);
							OutputStreamEvent.Copy(stream);
						}
						else if ("EventDefinitions" == reader.Name)
						{
							int count = int.Parse(reader.GetAttribute("Count"));
							for (int i = 0; i < count; i++)
							{
								var item				=		new EventDefinition();
								item.Read(reader);
								// Going through SetEventDefinition means each definition is kept
								// only if its channel was loaded from InputStream earlier.
								SetEventDefinition(item);
							}
						}
					}
				}
			}
			else
			{
				// On a wrong root, Notify stays false and EvtReset is not raised.
				throw new System.FieldAccessException("Cannot read SettingsDigitalEventTool");
			}

			Notify											=			true;
			EvtReset?.Invoke(new ResetEventArgs(this));
		}

		/// <summary>
		/// Carries the definition that was added, replaced or removed.
		/// </summary>
		public class EventDefinitionEventArgs : EventArgs
		{
			public EventDefinition EventDefinition { get; private set; }

			public EventDefinitionEventArgs(EventDefinition eventDefinition)
			{
				this.EventDefinition = eventDefinition;
			}
		}

		/// <summary>
		/// Carries the settings instance after a reset, a selection change or an input entity
		/// change.
		/// </summary>
		public class ResetEventArgs : EventArgs
		{
			public SettingsDigitalEventTool Settings { get; private set; }

			public ResetEventArgs(SettingsDigitalEventTool settings)
			{
				Settings = settings;
			}
		}
	}
}
