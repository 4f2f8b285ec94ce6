/*
 * Wraps a List<T> and adds lookup of items by their Name. Items keep the order in which they were
 * added, and nothing stops two items from sharing a name.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Branelor.Hdf5.FileIO
{
    /// <summary>
    /// List of HDF5 objects that can also be looked up by name.
    /// </summary>
    /// <typeparam name="T">Named HDF5 object.</typeparam>
    public class NamedItemList<T> : IEnumerable<T> where T : IHasName
    {
        private readonly List<T> items = new List<T>();

        public int Count
        {
            get { return items.Count; }
        }

        public T this[int index]
        {
            get { return items[index]; }
        }

        public T this[string name]
        {
            // Returns the first item with a matching name, so with duplicate names the one added
            // earlier wins. Returns default(T), which is null for reference types, when no item
            // matches.
            get { return items.FirstOrDefault(x => x.Name == name); }
        }

        public void Add(T item)
        {
            items.Add(item);
        }

        public bool Remove(T item)
        {
            return items.Remove(item);
        }

        public bool Contains(string name)
        {
            return items.Any(x => x.Name == name);
        }

        internal void Clear()
        {
            items.Clear();
        }

        public IEnumerator<T> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }
}
