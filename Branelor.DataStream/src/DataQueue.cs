/*
 * A single-consumer queue: any thread calls Add, and a dedicated thread created by Start hands
 * each item, in order, to the EvtData handlers, which therefore run on that thread. One lock on
 * the internal queue guards every enqueue, dequeue and clear, while handlers are called outside
 * it. Finish lets the dispatch thread drain what is queued and then waits for it; Break stops it
 * at its next loop check and drops the rest. While dispatch runs, a timer reports the queue size
 * through EvtWatchdog, and EvtState brackets the run with Started and Finished.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Branelor.DataStream
{
	public enum enDataQueueState
	{
		Started,
		Finished,
	}

	public delegate void DataQueueStateEventHandler(object sender, DataQueueState e);	
	public delegate void DataQueueWatchdogEventHandler(object sender, DataQueueWatchdog e);

	public class DataQueue<T>
	{		
		private Queue<T> dataQueue = new Queue<T>();
		private volatile bool finish;
		private volatile bool halt;

		private Thread dispatchThread;
		private Timer watchdogTimer;
		/// <summary>
		/// This is the timer's due time before the first watchdog report and the start value of
		/// watchdogTimeStamp. It is divided by 1000 for the timer, so 10000 gives 10 ms.
		/// </summary>
		private long watchdogTimerOffset = 10000;
		private long watchdogTimeStamp;

		public string Name { get; set; }
		public long WatchdogTick { get; set; }
		public bool Running { get; private set; }

		public delegate void DataEventHandler(object sender, T e);

		public event DataEventHandler EvtData;
		public event DataQueueWatchdogEventHandler EvtWatchdog;
		public event DataQueueStateEventHandler EvtState;

		public DataQueue()
		{
			Name = "Branelor.DataQueue";
			// The watchdog period is divided by 1000 into timer milliseconds, so this default
			// gives a report every 1000 ms, and each report advances the reported time stamp by
			// the full 1000000.
			WatchdogTick = 1000000;
		}

		public void Start()
		{
			// a queue broken off ends its dispatch before it starts again
			if (halt && dispatchThread != null)
			{
				dispatchThread.Join();
			}
			// A call while already running does nothing; otherwise the queue is emptied first, so
			// items added before Start are dropped.
			if (!Running)
			{				
				finish = false;
				halt = false;
				Running = true;

				dataQueue.Clear();

				watchdogTimeStamp = watchdogTimerOffset;
				watchdogTimer = new Timer(OnWatchdogTimerTick);
				watchdogTimer.Change(watchdogTimerOffset / 1000, WatchdogTick / 1000);

				dispatchThread = new Thread(new ThreadStart(Dispatch));
				dispatchThread.Name = Name;
				dispatchThread.Start();
			}
		}

		/// <summary>
		/// Only sets the flag; the dispatch thread sees it at its next loop check, hands out
		/// nothing more and clears what is still queued.
		/// </summary>
		public void Break()
		{
			halt = true;
		}

		public void Clear()
		{
			lock (dataQueue)
			{
				dataQueue.Clear();
			}
		}

		/// <summary>
		/// Blocks the caller until the dispatch thread has handed out everything still queued and
		/// ended.
		/// </summary>
		public void Finish()
		{
			finish = true;

			if (dispatchThread != null)
			{
				dispatchThread.Join();
				dispatchThread = null;
			}
		}

		public void Add(T data)
		{
			lock (dataQueue)
			{
				dataQueue.Enqueue(data);
			}
		}

		private void Dispatch()
		{
			if (EvtState != null)
			{
				EvtState(this, new DataQueueState(0, enDataQueueState.Started));
			}

			int count = 0;

			while (!halt)
			{
				lock (dataQueue)
				{
					count = dataQueue.Count;
				}

				if (count > 0)
				{
					T data;

					lock (dataQueue)
					{
						// a Clear since the count leaves nothing to hand out
						if (dataQueue.Count == 0)
							continue;
						data = dataQueue.Dequeue();
					}

					if (EvtData != null)
					{
						EvtData(this, data);
					}
				}
				else
				{
					// An empty queue is polled every 25 ms rather than waited on, so a new item
					// can sit up to that long before dispatch.
					Thread.Sleep(25);

					if (finish)
					{
						// items added before Finish are still handed out
						lock (dataQueue)
						{
							halt = dataQueue.Count == 0;
						}
					}
				}
			}

			lock (dataQueue)
			{
				dataQueue.Clear();
			}

			watchdogTimer.Change(-1, -1);
			watchdogTimer.Dispose();
			watchdogTimer = null;

			if (EvtState != null)
			{
				EvtState(this, new DataQueueState(0, enDataQueueState.Finished));
			}

			// Running turns false only after the Finished event, so handlers of that event still
			// see the queue as running.
			Running = false;
		}

		private void OnWatchdogTimerTick(object o)
		{
			if (EvtWatchdog != null)
			{
				EvtWatchdog(this, new DataQueueWatchdog(Name, watchdogTimeStamp, dataQueue.Count));
				// The reported time stamp only advances on ticks that have a subscriber.
				watchdogTimeStamp += WatchdogTick;
			}
		}
	}

	public class DataQueueState : EventArgs
	{
		public long TimeStamp { get; private set; }
		public enDataQueueState State { get; private set; }

		public DataQueueState(long timeStamp, enDataQueueState state)
		{
			TimeStamp = timeStamp;
			State = state;
		}
	}

	public class DataQueueWatchdog : EventArgs
	{
		public string DataQueueName { get; private set; }
		public long TimeStamp { get; private set; }
		public long DataQueueSize { get; private set; }

		public DataQueueWatchdog(string dataQueueName, long timeStamp, long dataQueueSize)
		{
			DataQueueName = dataQueueName;
			TimeStamp = timeStamp;
			DataQueueSize = dataQueueSize;
		}
	}
}
