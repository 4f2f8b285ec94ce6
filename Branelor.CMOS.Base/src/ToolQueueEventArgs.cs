/*
 * Event payloads raised by ToolQueueBase for tool state, queue state, queue watchdog size, queue
 * limit settings and progress. Each type sets all its properties once in its constructor, and
 * their setters are private.
 */
using System;

namespace Branelor.CMOS.Base
{
    /// <summary>
    /// Sent by SetToolState with the tool's ID, name and newly stored state.
    /// </summary>
    public class ToolStateEventArgs : EventArgs
    {
        public int          ID    { get; private set; }
        public string       Name  { get; private set; }
        public enToolState  State { get; private set; }

        public ToolStateEventArgs(int id, string name, enToolState state)
        {
            ID    = id;
            Name  = name;
            State = state;
        }
    }

    /// <summary>
    /// Carries DataQueueStarted or DataQueueFinished translated from the DataQueue, or
    /// DataQueueCleared after the size limit was exceeded; TimeStamp comes from the queue's own
    /// event.
    /// </summary>
    public class QueueStateEventArgs : EventArgs
    {
        public long         TimeStamp { get; private set; }
        public int          ID        { get; private set; }
        public string       Name      { get; private set; }
        public enQueueState State     { get; private set; }

        public QueueStateEventArgs(long timeStamp, int id, string name, enQueueState state)
        {
            TimeStamp = timeStamp;
            ID        = id;
            Name      = name;
            State     = state;
        }
    }

    /// <summary>
    /// DataQueueSize is the size the DataQueue reported at a watchdog tick, the same value
    /// ToolQueueBase compares with its limit.
    /// </summary>
    public class QueueWatchdogEventArgs : EventArgs
    {
        public long         TimeStamp     { get; private set; }
        public int          ID            { get; private set; }
        public string       Name          { get; private set; }
        public long         DataQueueSize { get; private set; }

        public QueueWatchdogEventArgs(long timeStamp, int id, string name, long dataQueueSize)
        {
            TimeStamp     = timeStamp;
            ID            = id;
            Name          = name;
            DataQueueSize = dataQueueSize;
        }
    }

    /// <summary>
    /// Raised in Initialize for asynchronous tools, telling whether the limit is on and its maximum
    /// item count.
    /// </summary>
    public class QueueLimitEventArgs : EventArgs
    {
        public int          ID               { get; private set; }
        public string       Name             { get; private set; }
        public bool         DataQueueLimited { get; private set; }
        public long         DataQueueMaxSize { get; private set; }

        public QueueLimitEventArgs(int id, string name, bool dataQueueLimited, long dataQueueMaxSize)
        {
            ID               = id;
            Name             = name;
            DataQueueLimited = dataQueueLimited;
            DataQueueMaxSize = dataQueueMaxSize;
        }
    }

    /// <summary>
    /// Sent through NotifyProgress with the tool ID, stream type, stream Guid and time stamp that
    /// the derived tool passes in.
    /// </summary>
    public class ProgressEventArgs : EventArgs
    {
        public int                          ToolID     { get; private set; }
        public DataStream.enStreamType      StreamType { get; private set; }
        public Guid                         Stream     { get; private set; }
        public long                         TimeStamp  { get; private set; }

        public ProgressEventArgs(int toolID, DataStream.enStreamType streamType, Guid stream, long timeStamp)
        {
            ToolID     = toolID;
            StreamType = streamType;
            Stream     = stream;
            TimeStamp  = timeStamp;
        }
    }
}
