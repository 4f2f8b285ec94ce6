/*
 * Base for the typed data buffers: it holds an owner identifier, the buffer's own identifier, a
 * From/To range that starts at -1 until set, and a lock object that subclasses take around changes
 * to their collections. Listeners learn of state changes through EvtState, which subclasses raise
 * through Notify.
 */
using Branelor.DataStream;
using Branelor.Hdf5.FileIO;
using System;
using System.Collections.Concurrent;
using BranelorFilterLib;

namespace Branelor.CMOS.Base
{
    public abstract class DataBufferBase
    {
        public class StateEventArgs : EventArgs
        {
            public enState State { get; private set; }
            public StateEventArgs(enState state) { State = state; }
        }
        public enum enState
        {
            Modified,
            Cleared,
            Finished,
        }

        public Identifier OwnerID { get; private set; }
        public Identifier ID { get; private set; }
        public Int64 From { get; set; }
        public Int64 To { get; set; }
        public event Action<StateEventArgs> EvtState;

        /// <summary>
        /// Subclasses lock on this object around reads and writes of their collections.
        /// </summary>
        protected volatile object update = new object();

        public DataBufferBase(Identifier ownerID, Identifier id)
        {
            OwnerID = ownerID;
            ID = id;
            From = -1;
            To = -1;
        }

        protected void Notify(enState state)
        {
            EvtState?.Invoke(new StateEventArgs(state));
        }

        public void NotifyFinished()
        {
            EvtState?.Invoke(new StateEventArgs(enState.Finished));
        }
        public abstract void Clear();
    }
}
