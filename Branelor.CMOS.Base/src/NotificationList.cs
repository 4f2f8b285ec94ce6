/*
 * Wraps a List and raises an event after each change made through Add, Remove, Set or Clear, so
 * listeners can mirror the contents. Changes made through the indexer setter or the list returned
 * by GetList raise no event.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Branelor.CMOS.Base
{
    public class NotificationList<T> 
    {
        public class ValuesEventArgs: EventArgs
        {
            public List<T> Values { get; private set; }
            public ValuesEventArgs(List<T> values)
            { Values = values; }
        }

        public class ValueEventArgs : EventArgs
        {
            public T Value { get; private set; }
            public ValueEventArgs(T value)
            { Value = value; }
        }

        private List<T> list = new List<T>();
        
        public NotificationList() 
        {}

        public event Action<ValuesEventArgs>    EvtSetItems;
        public event Action<ValueEventArgs>     EvtAddedItem;
        public event Action<ValueEventArgs>     EvtRemovedItem;
        public event Action                     EvtCleared;

        public int Count 
        { 
            get 
            { 
                return list.Count(); 
            } 
        }
                
        public void Add(T value) 
        { 
            list.Add(value);
            EvtAddedItem?.Invoke(new ValueEventArgs(value));
        }
        
        public void Remove(T value) 
        { 
            // Only the first equal item is removed, and the event fires only when something was
            // actually removed.
            if (list.Remove(value))
                EvtRemovedItem?.Invoke(new ValueEventArgs(value));
        }

        public void Set(List<T> values) 
        {
            list.Clear(); 
            list.AddRange(values); 
            // The event carries the caller's list, not the internal copy, so later changes to one
            // do not show in the other.
            EvtSetItems?.Invoke(new ValuesEventArgs(values));
        }

        public void Clear()             
        { 
            list.Clear(); 
            EvtCleared?.Invoke();
        }

        public List<T>.Enumerator GetEnumerator()   
        { 
            return list.GetEnumerator(); 
        }

        public bool Contains(T item)                 
        { 
            return list.Contains(item); 
        }

        /// <summary>
        /// This returns the internal list itself, so changes made through it bypass every event.
        /// </summary>
        public List<T> GetList()                        
        {   
            return list;  
        }
        
        public T this[int i]
        {
            get { return list[i]; }
            // Replacing an item here raises no event.
            set { list[i] = value; }
        }


    }
}
