/*
 * A collection of info objects keyed by their ID, with group queries and XML persistence. Every
 * mutating call raises EvtState when Notify is set, which is the default. GetItems returns the
 * live dictionary, so changes made through it raise nothing. Write emits a StreamItems element
 * with Version 1 that holds an Items element, whose Count attribute tells Read how many times to
 * call T.Read.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Branelor.DataStream
{
	public class StreamItems<T> : IEnumerable<T> where T : InfoBase, new()
	{
		private const string name = "StreamItems";
		private const int writeVersion = 1;

		private Dictionary<int, T> items {get; set;} 

		public event Action EvtState;
		public bool Notify { get; set; }
		public int Count
		{
			get { return items.Count; }
			private set { }
		}

		#region 1) append, remove or clear

		public bool Contains(int id)
		{
			return items.ContainsKey(id);
		}

		/// <summary>
		/// An item whose ID is already present is ignored silently, with no event.
		/// </summary>
		public void Add(T info)
		{
			if (!items.ContainsKey(info.ID))
			{
				items.Add(info.ID, info);

				if (Notify && EvtState != null)
				{
					EvtState();
				}
			}
		}

		/// <summary>
		/// Skips IDs already present, and raises EvtState once after the loop, even when nothing
		/// was added or the list is empty.
		/// </summary>
		public void AddRange(List<T> infos)
		{			
			foreach (var item in infos)
			{
				if (!items.ContainsKey(item.ID))
				{
					items.Add(item.ID, item);
				}
			}

			if (Notify && EvtState != null)
			{
				EvtState();
			}
		}

		/// <summary>
		/// Raises EvtState even when the collection was already empty.
		/// </summary>
		public void Clear()
		{
			var ids = new List<int>(items.Keys);

			foreach (var id in ids)
			{
				items.Remove(id);
			}

			if (Notify && EvtState != null)
			{
				EvtState();
			}
		}

		/// <summary>
		/// Raises EvtState only when something was actually removed; the overload taking T matches
		/// by its ID alone.
		/// </summary>
		public void Remove(int id)
		{			
			if (items.ContainsKey(id))
			{
				items.Remove(id);				

				if (Notify && EvtState != null)
				{
					EvtState();
				}
			}
		}

		public void Remove(T info)
		{
			if (items.ContainsKey(info.ID))
			{
				items.Remove(info.ID);

				if (Notify && EvtState != null)
				{
					EvtState();
				}
			}
		}

		#endregion

		#region 2) Get

		/// <summary>
		/// Returns null when the ID is missing, since T derives from InfoBase, whereas the
		/// indexer's getter throws KeyNotFoundException.
		/// </summary>
		public T GetItem(int id)
		{
			if (items.ContainsKey(id))
				return items[id];

			return default(T);
		}

		/// <summary>
		/// The setter stores the value under the given id, not value.ID, adding or replacing it,
		/// and raises EvtState in both cases when Notify is set.
		/// </summary>
		public T this[int id]
		{
			get { return items[id]; }
			set 
			{ 
				if (!items.ContainsKey(id))
				{
					items.Add(id, value);
				}
				else
				{
					items[id] = value;
				}

				if (Notify && EvtState != null)
				{
					EvtState();
				}
			}
		}

		public IEnumerator<T> GetEnumerator()
		{
			return items.Values.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
		#endregion

		/// <summary>
		/// Returns a new T filled through Copy from the stored item, or null when the ID is
		/// missing.
		/// </summary>
		public T CopyItem(int id)
		{
			if (items.ContainsKey(id))
			{
				T newItem = new T();
				newItem.Copy(items[id]);
				return newItem;
			}

			return default(T);
		}

		public Dictionary<int, T> GetItems()
		{
			return items;
		}

		public List<int> GetIDs()
		{
			return new List<int>(items.Keys);
		}

		/// <summary>
		/// Returns the distinct group IDs in the order they first appear among the items.
		/// </summary>
		public List<int> GetGroupIDs()
		{
			List<int> ids = new List<int>();

			foreach (var item in items.Values)
			{
				InfoBase infoBase = (InfoBase)item;

				if (!ids.Contains(infoBase.GroupID))
				{
					ids.Add(infoBase.GroupID);
				}
			}

			return ids;
		}

		public List<T> GetItems(int groupID)
		{
			List<T> ts = new List<T>();

			foreach (var item in items.Values)
			{
				if (item.GroupID == groupID)
				{
					ts.Add(item);
				}
			}

			return ts;
		}

		public List<int> GetIDs(int groupID)
		{
			var ids = new List<int>();

			foreach (var item in items.Values)
			{
				if (item.GroupID == groupID)
				{
					ids.Add(item.ID);
				}
			}

			return ids;
		}

		#region 3) Write, Read

		public StreamItems()
		{
			Notify = true;
			items = new Dictionary<int, T>();
		}

		public void Write(XmlWriter writer)
		{
			writer.WriteStartElement(name);
			writer.WriteAttributeString("Version", writeVersion.ToString());

			writer.WriteStartElement("Items");
			writer.WriteAttributeString("Count", items.Count.ToString());

			foreach (var item in items.Values)
			{
				item.Write(writer);
			}

			writer.WriteEndElement();

			writer.WriteEndElement();//name
		}

		/// <summary>
		/// Advances one node and requires it to be the StreamItems element, otherwise throws
		/// FieldAccessException. The stored items are then replaced without raising EvtState.
		/// </summary>
		public void Read(XmlReader reader)
		{
			reader.Read();

			reader.IsStartElement();

			if (name == reader.Name)
			{
				string version = reader.GetAttribute("Version");

				if (version != null)
				{
					int.Parse(version);
				}
			}
			else
			{
				throw new FieldAccessException("Cannot read " + name);
			}

			items.Clear();

			while (reader.Read())
			{
				if ((reader.NodeType == XmlNodeType.EndElement) && (reader.Name == name))
				{
					break; //stop reading into this element
				}

				// An Items element written with Count 0 has no children and comes out as an empty
				// element, so this check skips it.
				if (reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement)
				{
					if ("Items" == reader.Name)
					{
						int count = int.Parse(reader.GetAttribute("Count"));

						for (int i = 0; i < count; i++)
						{
							T t = new T();
							t.Read(reader);
							// Dictionary.Add throws if two items read from the XML share an ID.
							items.Add(t.ID, t);
						}
					}
				}
			}
		}
		#endregion
	}
}
