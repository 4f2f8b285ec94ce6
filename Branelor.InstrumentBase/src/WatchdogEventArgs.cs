/*
 * Read-only event data pairing a timestamp and an instrument's ID and name with the data queue
 * size reported by a watchdog check.
 */
using System;

namespace Branelor.InstrumentBase
{
    public class WatchdogEventArgs : EventArgs
    {
        public WatchdogEventArgs(long timeStamp, int id, string name, long dataQueueSize)
        {
            TimeStamp = timeStamp;
            ID = id;
            Name = name;
            DataQueueSize = dataQueueSize;
        }

        public long TimeStamp { get; }

        public int ID { get; }

        public string Name { get; }

        public long DataQueueSize { get; }
    }
}
