/*
 * Buffers data packets per stream, keyed by Guid, and on its own thread forwards those inside a
 * dispatch window through EvtData. Start clears the buffers and launches DoWork plus a self
 * re-arming watchdog timer. Add enqueues from producer threads, while the Set*TimeStamp calls
 * change the window under the timing lock; DoWork takes a copy of the window on each pass. While
 * Running, stream adds and removals are staged and applied by DoWork. A stream is marked completed
 * once its data reach the window end, and EvtDispatchCompleted fires when all streams are
 * completed. Break ends the loop.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Branelor.CMOS.Base
{
    public class StreamBuffer
    {
        /// <summary>
        /// EvtData handlers run on the dequeue thread, inside DoWork's loop.
        /// </summary>
        public delegate void DataEventHandler(DataPacket dataPacket);
        public event       DataEventHandler EvtData;
        public event       Action<WatchdogEventArgs> EvtWatchdog;
        public event       Action EvtDispatchCompleted;

        public string                 Name        { get; private set; }
        public int                    ID          { get; private set; }
        public enState                State       { get; private set; }
        /// <summary>
        /// Watchdog period in units where 1000 make one timer millisecond. The timer is armed with
        /// WatchdogTick / 1000 ms, so the default 100000 gives 100 ms, and each tick advances the
        /// reported time stamp by WatchdogTick.
        /// </summary>
        public long                   WatchdogTick { get; set; }
        /// <summary>
        /// Span of time stamps, not a packet count. When a stream is not dispatching or is
        /// completed, DoWork drops its oldest packets while To minus From exceeds this value.
        /// </summary>
        public long                   BufferSize   { get; set; }

        /// <summary>
        /// Live per-stream buffers that DoWork walks on each pass; while Running they change only
        /// when DoWork applies the staged add and remove lists.
        /// </summary>
        private readonly Dictionary<Guid, Buffer> streamBuffer = new Dictionary<Guid, Buffer>();
        /// <summary>
        /// Per-stream completed flag; every add and remove updates it together with streamBuffer,
        /// so both keep the same keys.
        /// </summary>
        private readonly Dictionary<Guid, bool> streamBufferCompleted = new Dictionary<Guid, bool>();

        /// <summary>
        /// long.MaxValue marks that no start is set. Dispatching returns false for it, so DoWork
        /// only trims buffers until one of the start setters supplies a value.
        /// </summary>
        private long                  dispatchFrom = Int64.MaxValue;
        private long                  dispatchTo   = Int64.MaxValue;
        private readonly object       timing       = new object();
        /// <summary>
        /// Set by the start setters so that DoWork clears every completed flag before it takes up
        /// the new window.
        /// </summary>
        private bool                  resetCompletedPending;

        // Dyna only in Running state
        private readonly object                      streamBufferAccess = new object(); // access to dictionaries below        
        /// <summary>
        /// Starts true so the first DoWork pass applies any staged changes; AddStream and
        /// RemoveStream set it again whenever they stage a change while Running.
        /// </summary>
        private bool                                 updateStreamBuffer = true;
        private readonly Dictionary<Guid, Buffer>    addStreamBuffer    = new Dictionary<Guid, Buffer>();
        private readonly List<Guid>                  removeStreamBuffer = new List<Guid>();

        /// <summary>
        /// Tells DoWork to copy dispatchFrom and dispatchTo into its locals. Start and every window
        /// setter set it, and DoWork clears it once it has copied them.
        /// </summary>
        private bool                  updateTimingStartStop = true;
        public enum                   enState { Idle, Running };

        private Thread                dequeueThread;
        /// <summary>
        /// DoWork polls this at the top of each outer loop, so after Break the thread finishes its
        /// current pass before cleaning up.
        /// </summary>
        private bool                  halt;
        /// <summary>
        /// Packets whose To is at or above this value are held in their queue. It starts at 0, so
        /// packets with non-negative To stay queued until SetSyncQueuesTimeStamp raises it.
        /// </summary>
        private long                  syncQueuesTo;
        /// <summary>
        /// Receives packets that are dequeued only to be discarded.
        /// </summary>
        private DataPacket            trashDataPacket;
        private Timer                 watchdogTimer;
        /// <summary>
        /// Time stamp for the next watchdog event; Start sets it to WatchdogTick and each tick adds
        /// WatchdogTick.
        /// </summary>
        private long                  watchdogTimeStamp;
        public  event                 Action<StateEventArgs> EvtState;

        public StreamBuffer(int id, string name)
        {
            ID     = id;
            Name   = name;

            // Initialize with default values
            BufferSize   = 1100000;
            WatchdogTick = 100 * 1000;  // 0.1s

            State  = enState.Idle;
        }

        /// <summary>
        /// In Idle, the buffer and its completed flag are added at once. In Running, the buffer is
        /// staged and joins only when DoWork next applies the staged lists. A Guid already present,
        /// or already staged, is ignored.
        /// </summary>
        public void AddStream(Guid stream, Branelor.DataStream.enStreamType type, string label)
        {
            switch(State)
            {
                case enState.Idle:
                    {
                        if (!streamBuffer.ContainsKey(stream))
                        {
                            streamBuffer.Add(stream, new Buffer(type, label));
                            streamBufferCompleted.Add(stream, false);
                        }
                        break;
                    }
                case enState.Running:
                    {
                        lock(streamBufferAccess)
                        {
                            if (!addStreamBuffer.ContainsKey(stream)) 
                            {
                                addStreamBuffer.Add(stream, new Buffer(type, label));
                                updateStreamBuffer = true;
                            }
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Mirrors AddStream: Idle removes directly, while Running stages the Guid for DoWork. An
        /// unknown Guid has no effect in either state.
        /// </summary>
        public void RemoveStream(Guid stream)
        {
            switch (State)
            {
                case enState.Idle:
                    {
                        if (streamBuffer.ContainsKey(stream))
                        {
                            streamBuffer.Remove(stream);
                            streamBufferCompleted.Remove(stream);
                        }
                        break;
                    }
                case enState.Running:
                    {
                        lock (streamBufferAccess)
                        {
                            removeStreamBuffer.Add(stream);
                            updateStreamBuffer = true;
                        }
                        break;
                    }
            }
        }

        public void Start()
        {
            // Acts only from Idle, so a second call while Running is ignored. Buffers are cleared
            // before the thread starts so that packets left from an earlier run are never
            // dispatched. halt is reset here because Break leaves it set.
            if(State == enState.Idle)
            {
                ClearBuffer();

                halt                  = false;
                updateTimingStartStop = true;
                State                 = enState.Running;

                dequeueThread = new Thread(new ThreadStart(DoWork)) { Name = Name };
                dequeueThread.Start();

                // Start watchdog
                watchdogTimeStamp = WatchdogTick;
                // The timer is one-shot (period Infinite); OnWatchdogTimerTick re-arms it after
                // each tick.
                watchdogTimer = new Timer(OnWatchdogTimerTick);
                watchdogTimer.Change(WatchdogTick / 1000, Timeout.Infinite);
            }
        }

        public void Break()
        {
            // Only requests the stop; State turns Idle later, once DoWork has left its loop and
            // cleaned up.
            halt = true;
        }

        /// <summary>
        /// Empties each queue and resets its From and To to 0; dictionary entries and completed
        /// flags stay as they are.
        /// </summary>
        public void ClearBuffer()
        {
            foreach(var stream in streamBuffer.Keys)
            {
                streamBuffer[stream].Clear();
            }
        }

        public void Add(DataPacket data)
        {
            lock(streamBufferAccess)
            {
                // Packets for a Guid not in streamBuffer are dropped silently, including a stream
                // that is still only staged in addStreamBuffer.
                if (streamBuffer.ContainsKey(data.Stream)) 
                {
                    streamBuffer[data.Stream].Enqueue(data);
                }
            }
        }

        public void SetDispatchStartTimeStamp(long from)
        {
            lock (timing)
            {
                // A new start also schedules the completed flags to be reset, so every stream
                // dispatches again for the new window; setting only the stop leaves the flags
                // alone.
                resetCompletedPending = true;
                dispatchFrom = from;
                updateTimingStartStop = true;
            }
        }

        public void SetDispatchStopTimeStamp(long timeStamp)
        {
            lock (timing)
            {
                dispatchTo = timeStamp;
                updateTimingStartStop = true;
            }
        }

        public void SetDispatchStartStopTimeStamps(long from, long to)
        {
            lock (timing)
            {
                resetCompletedPending = true;
                dispatchFrom = from;
                dispatchTo   = to;
                updateTimingStartStop = true;
            }
        }

        public void SetSyncQueuesTimeStamp(long timeStamp)
        {
            lock (timing)
            {
                // Raising this lets DoWork dispatch packets that were held because their To had
                // reached the previous value.
                syncQueuesTo = timeStamp;
            }
        }
        
        private void DoWork()
        {
            State = enState.Running;

            // Local copies of the timing values, so each pass works on one consistent snapshot
            // without holding the timing lock.
            long localDispatchFrom = -1;
            long localDispatchTo   = -1;
            long localSyncQueuesTo = -1;
            while (!halt)
            {
                lock (timing)
                {
                    localSyncQueuesTo = syncQueuesTo;
                    if (updateTimingStartStop)
                    {
                        if (resetCompletedPending)
                        {
                            // Flags are reset here on the dequeue thread, so they change only
                            // between passes and never in the middle of one.
                            ResetBufferCompleted();
                            resetCompletedPending = false;
                        }
                        localDispatchFrom     = dispatchFrom;
                        localDispatchTo       = dispatchTo;
                        updateTimingStartStop = false;
                    }
                }

                lock (streamBufferAccess)
                {
                    // Update stream buffer only when set so by application thread
                    if (updateStreamBuffer)
                    {
                        // Staged streams enter with completed = false. If a Guid is already
                        // present, it keeps its existing buffer, and the Clear below drops the
                        // staged buffer.
                        foreach (var stream in addStreamBuffer.Keys)
                        {
                            if (!streamBuffer.ContainsKey(stream))
                            {
                                streamBuffer.Add(stream, addStreamBuffer[stream]);
                                streamBufferCompleted.Add(stream, false);
                            }
                        }

                        foreach (var stream in removeStreamBuffer)
                        {
                            if (streamBuffer.ContainsKey(stream))
                            {
                                streamBuffer.Remove(stream);
                                streamBufferCompleted.Remove(stream);
                            }
                        }
                        addStreamBuffer.Clear();
                        removeStreamBuffer.Clear();

                        updateStreamBuffer = false;
                    }
                }
                
                // Each pass looks only at the head packet of every stream, so a stream dispatches
                // at most one packet per pass, though trimming can drop several.
                foreach (var keyPair in streamBuffer)
                {
                    var q = keyPair.Value;

                    // An empty queue costs a 10 ms sleep per stream per pass, which paces the loop
                    // while no data arrive.
                    if (q.IsEmpty) Thread.Sleep(10);
                    else
                    {
                        
                        if (q.TryPeek(out DataPacket d))
                        {
                            // 1. No dispatching at timing start
                            // 2. Stream completed (for start, stop and start-stop)                        
                            if (!Dispatching(localDispatchFrom) || streamBufferCompleted[keyPair.Key])
                            {
                                // The stream is only trimmed here: head packets are discarded
                                // until the span fits BufferSize. Example: with BufferSize
                                // 1100000, From 0 and To 1500000, packets go until To - From <=
                                // 1100000.
                                while (q.To - q.From > BufferSize)
                                {
                                    q.TryDequeue(out trashDataPacket);
                                }
                                continue;
                            }
                            // Sync queues
                            else if (d.To >= localSyncQueuesTo)
                            {                                
                                // The head stays queued and is tried again on the next pass, so no
                                // packet ending at or after syncQueuesTo is dispatched.
                                continue;
                            }
                            // Events
                            else if (q.StreamType == DataStream.enStreamType.Event)
                            {    
                                // Event within start - stop
                                if(d.From >= localDispatchFrom && d.To <= localDispatchTo)
                                {
                                    // Packets with EventID -1 are consumed without being
                                    // dispatched; one ending exactly at the stop time still
                                    // completes the stream.
                                    if (d.Event.EventID == -1)
                                    {
                                        q.TryDequeue(out DataPacket g);
                                        if(d.To >= localDispatchTo)
                                        {
                                            streamBufferCompleted[keyPair.Key] = true;
                                        }
                                    }
                                    else
                                    {
                                        // Send event between start - stop
                                        if (d.To < localDispatchTo)
                                        {
                                            if(q.TryDequeue(out d))
                                            {
                                                EvtData?.Invoke(d);
                                            }
                                        }
                                        // Send event at stop time and indicate completed
                                        else if(d.To == localDispatchTo)
                                        {
                                            // The event at exactly the stop time is dispatched but
                                            // left in the queue, and the stream is marked
                                            // completed, so later passes only trim it.
                                            EvtData?.Invoke(d);
                                            streamBufferCompleted[keyPair.Key] = true;
                                        }
                                    }
                                }
                                // Event outside start - stop
                                else
                                {
                                    // An event that does not fit the window and ends after the
                                    // stop completes the stream and stays queued; one ending at or
                                    // before the stop started before the window and is discarded.
                                    if(d.To > localDispatchTo)
                                    {
                                        streamBufferCompleted[keyPair.Key] = true;
                                    }
                                    else
                                    {
                                        q.TryDequeue(out trashDataPacket);
                                    }
                                }
                            }
                            // Other than Events
                            else
                            {
                                // A data packet is dispatched when its To lies in (from, to].
                                // Example: for window 100..200, packets with To 150 and To 200 go
                                // out, and the one with To 200 also completes the stream.
                                if (d.To > localDispatchFrom && d.To <= localDispatchTo)
                                {
                                    if(q.TryDequeue(out d))
                                    {
                                        EvtData?.Invoke(d);
                                    }

                                    if (d.To == localDispatchTo)
                                    {
                                        streamBufferCompleted[keyPair.Key] = true;
                                    }
                                }
                                // Last packet crossing "To"
                                else if(d.From < localDispatchTo && d.To > localDispatchTo)
                                {
                                    // The packet spanning the stop time is dispatched without
                                    // being dequeued and the stream is completed, so it goes out
                                    // once and afterwards is only trimmed.
                                    EvtData?.Invoke(d);
                                    streamBufferCompleted[keyPair.Key] = true;
                                }
                                // Drop all packets after "To"
                                else if(d.From > localDispatchTo)
                                {
                                    streamBufferCompleted[keyPair.Key] = true;
                                }
                                // Drop old packets 
                                else if (d.To <= localDispatchFrom)
                                {
                                    q.TryDequeue(out trashDataPacket);
                                }
                            }

                            // Fires once per window. Completed streams take the trimming branch,
                            // which continues past this check, so the check is not reached again
                            // for them until a new start resets the flags. break only ends this
                            // foreach, not the outer loop.
                            if (AllBufferCompleted())
                            {
                                EvtDispatchCompleted?.Invoke();
                                break;
                            }
                        }
                    }
                }
            }

            // Reached only after Break: buffers are emptied and the watchdog is stopped and
            // disposed before State returns to Idle.
            ClearBuffer();

            watchdogTimer?.Change(-1, -1);
            watchdogTimer?.Dispose();
            watchdogTimer = null;

            State = enState.Idle;
        }

        private bool Dispatching(long timestamp)
        {
            // long.MaxValue means no start has been set.
            return timestamp == long.MaxValue ? false : true;
        }

        private bool AllBufferCompleted()
        {
            // An empty set of flags counts as completed.
            bool allCompleted = true;
            foreach (var stream in streamBufferCompleted.Values)
            {
                allCompleted &= stream;
            }
            return allCompleted;
        }
        
        private void ResetBufferCompleted()
        {
            foreach (var stream in new List<Guid>(streamBufferCompleted.Keys))
            {
                streamBufferCompleted[stream] = false;
            }
        }

        /// <summary>
        /// Runs on a thread-pool timer thread. It reports the earliest From and latest To over all
        /// non-empty buffers, or 0 and 0 when all are empty. It then advances the stamp and re-arms
        /// the one-shot timer. If DoWork has already disposed the timer, the
        /// ObjectDisposedException is swallowed.
        /// </summary>
        private void OnWatchdogTimerTick(object o)
        {
            if (EvtWatchdog != null)
            {
                List<long> times = new List<long>();
                lock (streamBufferAccess)
                {
                    foreach(var buffer in streamBuffer.Values)
                    {
                        if(buffer.Count > 0)
                        {
                            times.Add(buffer.From);
                            times.Add(buffer.To);
                        }
                    }
                }

                if (times.Count > 0)
                {
                    // Example: buffers spanning 10..40 and 25..90 report 10 and 90.
                    EvtWatchdog(new WatchdogEventArgs(watchdogTimeStamp, ID, Name, times.Min(), times.Max()));
                }
                else
                {
                    EvtWatchdog(new WatchdogEventArgs(watchdogTimeStamp, ID, Name, 0, 0));
                }
            }
            watchdogTimeStamp += WatchdogTick;
            try
            {
                watchdogTimer?.Change(WatchdogTick / 1000, Timeout.Infinite);
            }
            catch (ObjectDisposedException)
            {
            }
        }

        public class StateEventArgs : EventArgs
        {
            public long TimeStamp { get; private set; }
            public int ID { get; private set; }
            public string Name { get; private set; }
            public enState State { get; private set; }

            public StateEventArgs(long timeStamp, int id, string name, enState state)
            {
                TimeStamp = timeStamp;
                ID = id;
                Name = name;
                State = state;
            }
        }

        /// <summary>
        /// Watchdog payload: the tick's time stamp, this buffer's ID and name, and the combined
        /// From/To span of queued data.
        /// </summary>
        public class WatchdogEventArgs : EventArgs
        {
            public long TimeStamp { get; private set; }
            public int ID { get; private set; }
            public string Name { get; private set; }
            public long DataQueueFrom { get; private set; }
            public long DataQueueTo { get; private set; }

            public WatchdogEventArgs(long timeStamp, int id, string name, long dataQueueFrom, long dataQueueTo)
            {
                TimeStamp = timeStamp;
                ID = id;
                Name = name;
                DataQueueFrom = dataQueueFrom;
                DataQueueTo = dataQueueTo;
            }
        }

        /// <summary>
        /// Wraps a ConcurrentQueue of packets and tracks its bounds under its own lock, so the
        /// watchdog thread and DoWork read From and To consistently. From is the start of the
        /// oldest queued packet and To the end of the latest enqueued one.
        /// </summary>
        private class Buffer
        {
            public string                 Label           { get; private set; }
            public DataStream.enStreamType StreamType      { get; set; }

            public int                     Count           { get { return buffer.Count;   } }
            public bool                    IsEmpty         { get { return buffer.IsEmpty; } }

            private long                  from;
            public  long                  From            { get { lock (timing) { return from; } } private set { from = value; } }

            private long                  to;
            public  long                  To              { get { lock (timing) { return to;   } } private set { to = value;   } }

            private ConcurrentQueue<DataPacket> buffer = new ConcurrentQueue<DataPacket>();
            private object                timing     = new object();
                        
            public Buffer(DataStream.enStreamType _streamType, string _label)
            {
                StreamType = _streamType;
                Label      = _label;
            }
            
            public void Enqueue(DataPacket data)
            {
                lock (timing)
                {
                    // From is taken only when the queue is empty, so it stays at the oldest
                    // packet's start, while To always follows the newest packet. The lock covers
                    // only the bounds, not the enqueue itself.
                    if (buffer.IsEmpty)
                    {
                        From = data.From;
                    }
                    To = data.To;
                }
                buffer.Enqueue(data);
            }

            public bool TryDequeue(out DataPacket data)
            {
                // After a successful dequeue, From moves to the next packet's start. If the queue
                // is now empty, From moves to the removed packet's end instead. Example: removing
                // a last packet 300..400 leaves From = To = 400, a span of 0.
                bool b = buffer.TryDequeue(out data);
                if (b)
                {
                    lock (timing)
                    {
                        if (!buffer.IsEmpty)
                        {
                            if(buffer.TryPeek(out DataPacket d))
                            {
                                From = d.From;
                            }
                        }
                        else
                        {
                            From = data.To;
                        }
                    }
                }

                return b;
            }

            public bool TryPeek(out DataPacket data)
            {
                return buffer.TryPeek(out data);
            }

            public void Clear()
            {
                // Drains the queue one item at a time, then sets both bounds to 0.
                while(!buffer.IsEmpty)
                {
                    buffer.TryDequeue(out DataPacket d);
                }
                lock (timing)
                {
                    From = 0;
                    To   = 0;
                }
            }
        }
    }
}
