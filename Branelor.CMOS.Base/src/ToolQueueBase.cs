/*
 * Base for a tool that processes items of type T. It runs them either directly on the caller's
 * thread or, when built asynchronous, through a DataQueue whose data, state and watchdog events it
 * turns into its own events. In both modes the derived HandleData runs under one lock, so calls
 * never overlap, and it receives a token that CancelProcessing cancels and then replaces.
 * Initialize starts the queue and then calls DoInitialize; Exit breaks the queue and then calls
 * DoExit. An optional limit clears the queue when a watchdog report shows it too large.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Branelor.DataStream;

namespace Branelor.CMOS.Base
{
    public abstract class ToolQueueBase<T>
    {
        #region Properties

        public int ID { get; private set; }
        public string Name { get; set; }
        public Guid Guid { get; private set; }
        public bool Asynchron { get; private set; }

        public bool Watchdog { get; set; }
        public long WatchdogTick { get; set; }
        
        #endregion

        #region Accessor

        /// <summary>
        /// Serialises HandleData across Work, the queue's data handler and CancelProcessing, and
        /// guards the replacement of cancellationTokenSource.
        /// </summary>
        private readonly object processData = new object();

        #endregion

        /// <summary>
        /// Created only when Asynchron is true. Every use is guarded by Asynchron or sits in a
        /// handler attached only in that case.
        /// </summary>
        protected DataQueue<T>          dataQueue;

        // Set up to limit memory consumption
        private bool                    dataQueueLimit;
        private long                    maxDataQueueSize;

        // Cancellation Token
        private CancellationTokenSource cancellationTokenSource;

        protected enToolState toolState;
        
        #region Events

        public event Action<ToolStateEventArgs>     EvtToolState;
        public event Action<QueueStateEventArgs>     EvtQueueState;
        public event Action<QueueWatchdogEventArgs>  EvtQueueWatchdog;
        public event Action<QueueLimitEventArgs>     EvtQueueLimit;
        public event Action<ProgressEventArgs>       EvtProgress;

        #endregion

        #region Ctor

        public ToolQueueBase(int id, string name, Guid guid, bool asynchron)
        {
            ID = id;
            Guid = guid;
            Name = name;
            Asynchron = asynchron;

            // Create and enqueue StreamQueue
            if (Asynchron)
            {
                dataQueue = new DataQueue<T>();
                // The queue takes the tool's name once; later changes to Name do not reach it.
                dataQueue.Name = this.Name;

                dataQueue.EvtData += OnDataQueueEvtData;
                dataQueue.EvtState += OnDataQueueEvtState;
                dataQueue.EvtWatchdog += OnDataQueueEvtWatchdog;
            }

            cancellationTokenSource = new CancellationTokenSource();
        }

        #endregion

        #region Public Functions

        public void SetToolState(enToolState state)
        {
            this.toolState = state; ;
            // Raised on the caller's thread with the state just stored.
            EvtToolState?.Invoke(new ToolStateEventArgs(ID, Name, this.toolState));
        }

        public void SetDataQueueLimit(bool enable, long maxItems)
        {
            dataQueueLimit = enable;
            // maxItems is compared with the size the queue reports at watchdog ticks, so the limit
            // is enforced only then, not on each Add.
            maxDataQueueSize = maxItems;
        }

        /// <summary>
        /// Push data into stream queue and call data processing event independently for data queue event
        /// </summary>
        /// <param name="packets"></param>
        public void Work(T packets)
        {
            if (Asynchron)
            {
                // Asynchronous tools only enqueue here and return; the item reaches HandleData
                // later through OnDataQueueEvtData.
                this.dataQueue.Add(packets);
            }
            else
            {
                // The synchronous path processes on the caller's thread under the same lock as
                // queued data, so concurrent callers wait for each other.
                lock (processData)
                {
                    HandleData(packets, cancellationTokenSource.Token);
                }
            }
        }
        
        #endregion

        #region DataQueue Event Handler 

        #region Data available
        /// <summary>
        /// Called by the DataQueue for each item. After HandleData, a token cancelled in the
        /// meantime is swapped for a new one, so the next item does not start out cancelled.
        /// </summary>
        private void OnDataQueueEvtData(object sender, T data)
        {
            lock (processData)
            {
                HandleData(data, cancellationTokenSource.Token);

                // Renew cancellation token if command has completed
                if (cancellationTokenSource.Token.IsCancellationRequested)
                {
                    cancellationTokenSource.Dispose();
                    cancellationTokenSource   = new CancellationTokenSource();
                }
            }
        }
        #endregion

        #region Progress changed
        protected void NotifyProgress(int toolID, DataStream.enStreamType streamType, Guid stream, long timeStamp)
        {
            EvtProgress?.Invoke(new ProgressEventArgs(toolID, streamType, stream, timeStamp));
        }
        #endregion

        #region State change
        private void OnDataQueueEvtState(object sender, DataQueueState e)
        {
            // Only Started and Finished are translated; any other queue state is not forwarded.
            if (e.State == enDataQueueState.Started)
            {
                EvtQueueState?.Invoke(new QueueStateEventArgs(e.TimeStamp, this.ID, this.Name, enQueueState.DataQueueStarted));
            }

            if (e.State == enDataQueueState.Finished)
            {
                EvtQueueState?.Invoke(new QueueStateEventArgs(e.TimeStamp, this.ID, this.Name, enQueueState.DataQueueFinished));
            }            
        }
        #endregion

        #region Watchdog Events
        /// <summary>
        /// Forwards every watchdog report. With the limit enabled, it then clears the whole queue
        /// when its size is above maxDataQueueSize and reports DataQueueCleared. Example: with
        /// limit 1000, size 1001 clears the queue and size 1000 does not.
        /// </summary>
        private void OnDataQueueEvtWatchdog(object sender, DataQueueWatchdog e)
        {
            EvtQueueWatchdog?.Invoke(new QueueWatchdogEventArgs(e.TimeStamp, ID, this.Name, e.DataQueueSize));

            if (dataQueueLimit)
            {
                if (e.DataQueueSize > maxDataQueueSize)
                {
                    dataQueue.Clear();
                    EvtQueueState?.Invoke(new QueueStateEventArgs(e.TimeStamp, ID, Name, enQueueState.DataQueueCleared));
                }
            }
        }

        #endregion
        #endregion

        #region Virtual Methods

        /// <summary>
        /// Called from implementing class to do initialization of the derived tool class and to signal child classes init-state
        /// </summary>
        protected abstract void DoInitialize();

        public void Initialize()
        {
            if (Asynchron)
            {
                // For asynchronous tools the limit settings are published before the queue starts;
                // DoInitialize runs last in both modes.
                EvtQueueLimit?.Invoke(new QueueLimitEventArgs(ID, Name, dataQueueLimit, maxDataQueueSize));

                dataQueue.Start();
            }
            DoInitialize();
        }

        #region Clearing Data and Queue

        /// <summary>
        /// Queue Clear
        /// </summary>
        public void ClearQueue()
        {
            if (Asynchron)
                dataQueue.Clear();
        }

        /// <summary>
        /// Data Clear
        /// </summary>
        public abstract void ClearToolData();

        /// <summary>
        /// Cancels the current token first so a running HandleData can see it. It then waits on a
        /// pool thread for the lock, and so for that call to end, before clearing the queue and
        /// renewing the token. If the source was disposed in the meantime, the exception from
        /// Cancel is ignored.
        /// </summary>
        public async Task CancelProcessing()
        {
            try
            {
                cancellationTokenSource.Cancel();
            }
            catch (ObjectDisposedException)
            {
            }

            await Task.Run(() =>
            {
                lock (processData)
                {
                    ClearQueue();

                    // Renew cancellation token for following data
                    if (cancellationTokenSource.IsCancellationRequested)
                    {
                        cancellationTokenSource.Dispose();
                        cancellationTokenSource   = new CancellationTokenSource();
                    }
                }
            });
        }

        #endregion

        /// <summary>
        /// Called by implemented class to signal break to child classes 
        /// </summary>
        protected abstract void DoExit();

        
        public void Exit()
        {
            // Asynchronous tools stop their queue before DoExit runs.
            if(Asynchron)
                dataQueue.Break();
            
            DoExit();
        }

        /// <summary>
        /// Implemented by derived class to process data
        /// </summary>
        /// <param name="packet"></param>
        /// <param name="cancellationToken"></param>
        protected abstract void HandleData(T packet, CancellationToken cancellationToken);

        #endregion
    }
}
