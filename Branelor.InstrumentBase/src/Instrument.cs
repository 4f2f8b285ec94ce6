/*
 * Base class for instruments that process batches of raw data packets keyed by int. In synchronous
 * mode, Work calls the subclass's DoWork directly. In asynchronous mode, Work adds the batch to a
 * DataQueue whose EvtData handler later calls DoWork. Queue state and watchdog reports are passed
 * on through EvtState and EvtWatchdog, tagged with the instrument's ID and Name, and an optional
 * size limit clears the queue when a watchdog report exceeds it. Start runs Initialize and then,
 * when asynchronous, starts the queue; Finish and Break are forwarded to the queue.
 */
using Branelor.DataStream;
using System;
using System.Collections.Generic;

namespace Branelor.InstrumentBase
{
    /// <summary>
    /// Subclasses supply Initialize and DoWork; this class only routes the packet batches and the
    /// queue events.
    /// </summary>
    public abstract class Instrument<T> where T : struct
    {
        public delegate void StateEventHandler(object sender, StateEventArgs e);

        public enum enState
        {
            DataQueueStarted,
            DataQueueFinished,
            DataQueueCleared,
            UpdateSettings,
            UpdateSettingsFinished
        }

        protected readonly object updateSettings = new object();
        /// <summary>
        /// Created only when the instrument is asynchronous. Every member that uses it is guarded
        /// by Asynchron or is a handler subscribed only when it exists.
        /// </summary>
        private DataQueue<Dictionary<int, RawDataPacket<T>>> dataQueue;
        /// <summary>
        /// These stay false and 0 until SetDataQueueLimit is called, so by default the queue is
        /// never cleared.
        /// </summary>
        private bool _dataQueueLimit;
        private long _maxDataQueueSize;

        //Konstruktor
        public Instrument(int id, string name, bool asynchron)
        {
            ID = id;
            Name = name;
            Asynchron = asynchron;

            if (Asynchron == true)
            {
                dataQueue = new DataQueue<Dictionary<int, RawDataPacket<T>>>();
                dataQueue.Name = Name;
                dataQueue.EvtData += OnDataQueueEvtData;
                dataQueue.EvtState += OnDataQueueEvtState;
                dataQueue.EvtWatchdog += OnDataQueueEvtWatchdog;
            }
        }

        /// <summary>
        /// Fixed at construction, which keeps the presence of dataQueue consistent with the mode
        /// for the object's whole life.
        /// </summary>
        public bool Asynchron { get; }

        public int ID { get; }

        public string Name { get; set; }

        public bool Watchdog { get; set; }

        public long WatchdogTick { get; set; }

        public event StateEventHandler EvtState;

        public event Action<WatchdogEventArgs> EvtWatchdog;

        public event Action<QueueLimitEventArgs> EvtQueueLimit;

        /// <summary>
        /// Both values are read again at each watchdog report. They are announced through
        /// EvtQueueLimit only when Start runs, so calling this before Start keeps that announcement
        /// accurate.
        /// </summary>
        public void SetDataQueueLimit(bool enable, long maxItems)
        {
            _dataQueueLimit = enable;
            _maxDataQueueSize = maxItems;
        }

        private void OnDataQueueEvtState(object sender, DataQueueState e)
        {
            if (EvtState != null)
            {
                // Only the Started and Finished queue states are forwarded; any other state is
                // dropped.
                if (e.State == enDataQueueState.Started)
                {
                    EvtState.Invoke(this, new StateEventArgs(e.TimeStamp, ID, Name, enState.DataQueueStarted));
                }

                if (e.State == enDataQueueState.Finished)
                {
                    EvtState.Invoke(this, new StateEventArgs(e.TimeStamp, ID, Name, enState.DataQueueFinished));
                }
            }
        }

        private void OnDataQueueEvtWatchdog(object sender, DataQueueWatchdog e)
        {
            if (EvtWatchdog != null)
            {
                // The watchdog report is forwarded before the limit is checked, so listeners see
                // the size that caused a clear.
                EvtWatchdog.Invoke(new WatchdogEventArgs(e.TimeStamp, ID, Name, e.DataQueueSize));
            }

            // The test is strictly greater than: with a limit of 100, a size of 100 keeps the
            // queue, while a size of 150 clears it and raises DataQueueCleared.
            if (_dataQueueLimit && e.DataQueueSize > _maxDataQueueSize)
            {
                dataQueue.Clear();

                if (EvtState != null)
                {
                    EvtState.Invoke(this, new StateEventArgs(e.TimeStamp, ID, Name, enState.DataQueueCleared));
                }
            }
        }

        private void OnDataQueueEvtData(object sender, Dictionary<int, RawDataPacket<T>> e)
        {
            DoWork(e);
        }

        public void Work(Dictionary<int, RawDataPacket<T>> packets)
        {
            // Synchronous mode runs DoWork inside this call, and asynchronous mode only enqueues
            // the batch.
            if (Asynchron == false)
            {
                DoWork(packets);
            }
            else
            {
                dataQueue.Add(packets);
            }
        }

        public void Start()
        {
            // Initialize runs first in both modes, before the queue is started.
            Initialize();
            if (Asynchron == true)
            {
                // Reports the current limit settings once per Start call.
                EvtQueueLimit?.Invoke(new QueueLimitEventArgs(ID, Name, _dataQueueLimit, _maxDataQueueSize));
                dataQueue.Start();
            }
        }

        public void Finish()
        {
            // In synchronous mode, Finish does nothing.
            if (Asynchron == true)
            {
                dataQueue.Finish();
            }
        }

        public void Break()
        {
            // In synchronous mode, Break does nothing.
            if (Asynchron == true)
            {
                dataQueue.Break();
            }
        }

        #region Abstracts

        public abstract void DoWork(Dictionary<int, RawDataPacket<T>> packets);

        public abstract void Initialize();

        #endregion

        #region Helper classes

        /// <summary>
        /// Carries the queue event's timestamp together with this instrument's ID and Name, so
        /// listeners can tell which instrument changed state.
        /// </summary>
        public class StateEventArgs : EventArgs
        {
            public StateEventArgs(long timeStamp, int id, string name, enState state)
            {
                TimeStamp = timeStamp;
                ID = id;
                Name = name;
                State = state;
            }

            public long TimeStamp { get; }

            public int ID { get; }

            public string Name { get; }

            public enState State { get; }
        }

        /// <summary>
        /// Describes the limit settings in force when Start is called.
        /// </summary>
        public class QueueLimitEventArgs : EventArgs
        {
            public QueueLimitEventArgs(int id, string name, bool dataQueueLimited, long dataQueueMaxSize)
            {
                ID = id;
                Name = name;
                DataQueueLimited = dataQueueLimited;
                DataQueueMaxSize = dataQueueMaxSize;
            }

            public int ID { get; }

            public string Name { get; }

            public bool DataQueueLimited { get; }

            public long DataQueueMaxSize { get; }
        }

        #endregion
    }
}
