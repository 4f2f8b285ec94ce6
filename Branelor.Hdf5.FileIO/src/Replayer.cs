/*
 * Replays recorded sensor data from an opened file by reading one chunk per entity at a time and
 * raising an event for each stream. Open must succeed before Replay or DispatchAsync, since both
 * go through the reader's file. Replay takes every sensor and channel stream key, rewinds the
 * streams, and starts a one-shot timer. Each tick dispatches the next set of packets, then rearms
 * the timer for that packet's duration minus the time the dispatch took. DispatchAsync instead
 * drains the chosen streams without pacing on a worker task. Packets are read only from sensor
 * streams; channel streams are rewound but not read.
 */
using Branelor.DataStream;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace Branelor.Hdf5.FileIO
{
    public class Replayer
    {
        private Stopwatch stopWatch = new Stopwatch();
        private List<Guid> selectedStreams = new List<Guid>();
        private Reader reader = new Reader();
        /// <summary>
        /// One-shot timer whose period is always Infinite and which is rearmed at the end of each
        /// tick, so ticks never overlap.
        /// </summary>
        private Timer replayTimer;
        private CancellationToken cancellationToken;
        /// <summary>
        /// The dataset within each sensor entity that is rewound and read.
        /// </summary>
        private int defaultDatasetID = 1;
        private bool replayLoop;

        public BranelorHdfFile File { get { return reader.File; } }
        public Replayer()
        {
        }
        public bool Open(string fileName)
        {
            return reader.Open(fileName);
        }
        public void Close()
        {
            reader.Close();
        }

        public void Replay(CancellationToken cancellationToken, bool loop = true)
        {
            selectedStreams.Clear();
            selectedStreams.AddRange(reader.File.Acquisition.SensorData.Keys);
            selectedStreams.AddRange(reader.File.Acquisition.ChannelData.Keys);
            
            replayLoop = loop;
            this.cancellationToken = cancellationToken;
            // set the current data file position to first chunk for all sensor data sets
            ResetFilePositions(selectedStreams);

            replayTimer = new Timer(new TimerCallback(OnTimerElapsed));
            // Due time 0 with an infinite period fires once at once; OnTimerElapsed schedules
            // every later tick itself.
            replayTimer.Change(0, Timeout.Infinite);
        }

        private void OnTimerElapsed(object o)
        {
            // Cancellation is only seen at the start of a tick, so the timer stops on the first
            // tick after cancellation is requested.
            if (cancellationToken.IsCancellationRequested)
            {
                replayTimer.Dispose();
                return;
            }

            stopWatch.Reset();
            stopWatch.Start();
            // Dispatch time is measured so that it can be subtracted from the wait before the next
            // packet.
            long duration = DispatchNextPacket(selectedStreams);
            stopWatch.Stop();

            // return value -1 signifies that end of file was reached
            if (duration == -1)
            {
                if (replayLoop)
                {
                    ResetFilePositions(selectedStreams);
                    // When looping, the streams are rewound and replay restarts after a 90 ms
                    // pause.
                    replayTimer.Change(90, Timeout.Infinite);
                }
                else
                {
                    replayTimer.Dispose();
                }
                return;
            }

            long elapsed = stopWatch.ElapsedMilliseconds;
            // The packet span is divided by 1000 before it is compared with milliseconds. For
            // example, a span of 20000 becomes 20. If the dispatch took 3 ms, the next tick comes
            // in 17 ms. If it took 25 ms, the next tick fires at once.
            duration = (duration / 1000);
            if (elapsed < duration)
            {
                replayTimer.Change(duration - elapsed, Timeout.Infinite);
            }
            else
            {
                replayTimer.Change(0, Timeout.Infinite);
            }
        }

        public async Task DispatchAsync(List<Guid> streams, CancellationToken cancellationToken, IProgress<int> progressHandler)
        {
            // The token given to Task.Run only stops the task from starting if it is already
            // cancelled; after that, Dispatch checks it between packets.
            await Task.Run(() => { Dispatch(streams, cancellationToken, progressHandler); }, cancellationToken);
        }

        private void Dispatch(List<Guid> streams, CancellationToken cancellationToken, IProgress<int> progressHandler)
        {
            ResetFilePositions(streams);

            long duration = -1;

            // Reads packets back to back until cancellation or until DispatchNextPacket reports
            // the end of the data; progressHandler is not reported to.
            do
            {
                duration = DispatchNextPacket(streams);
            }
            while (!cancellationToken.IsCancellationRequested && duration != -1);
        }
        private void ResetFilePositions(List<Guid> streams)
        {
            foreach (Guid selected in streams)
            {
                // reset all streams to start from zero
                if (reader.File.Acquisition.SensorData.ContainsKey(selected))
                {
                    foreach (int entityID in reader.File.Acquisition.SensorData[selected].DataIO.Keys)
                    {
                        reader.File.Acquisition.SensorData[selected].DataIO[entityID][defaultDatasetID].SetFilePosToFirstChunk();
                    }
                }

                if (reader.File.Acquisition.ChannelData.ContainsKey(selected))
                {
                    foreach (int datasetID in reader.File.Acquisition.ChannelData[selected].DataIO.Keys)
                    {
                        reader.File.Acquisition.ChannelData[selected].DataIO[datasetID].SetFilePosToFirstChunk();
                    }
                }
            }
        }
        /// <summary>
        /// Returns the span (To minus From) of the last packet read in the round. It returns -1 if
        /// any entity has no next chunk, or if none of the streams is a sensor stream.
        /// </summary>
        private long DispatchNextPacket(List<Guid> streams)
        {
            long duration = -1;
            long currentTimestamp = -1;
            foreach (Guid selected in streams)
            {
                if (reader.File.Acquisition.SensorData.ContainsKey(selected))
                {
                    Dictionary<int, DataBlock<short>> dataPackets = new Dictionary<int, DataBlock<short>>();
                    foreach (int entityID in reader.File.Acquisition.SensorData[selected].DataIO.Keys)
                    {
                        DataBlock<short> dataPacket = reader.File.Acquisition.SensorData[selected].DataIO[entityID][defaultDatasetID].ReadNextChunk<short>();
                        if (dataPacket == null)
                        {
                            // One exhausted entity ends the whole round. Packets already read in
                            // this round for earlier entities or streams are dropped without an
                            // event.
                            return -1;
                        }
                        // The timestamp and span are overwritten by each entity and stream, so the
                        // event and the return value reflect the last one read.
                        currentTimestamp = dataPacket.Meta.From;
                        duration = (dataPacket.Meta.To - dataPacket.Meta.From);
                        dataPackets.Add(entityID, dataPacket);
                    }
                    // One event per sensor stream, with that stream's packets keyed by entity ID.
                    EvtFrameData?.Invoke(new FrameDataEventArgs(selected, currentTimestamp, dataPackets));
                }
            }
            return duration;
        }

        /// <summary>
        /// Event payload, set only through its constructor.
        /// </summary>
        public class FrameDataEventArgs
        {
            public FrameDataEventArgs(Guid stream, long timeStamp, Dictionary<int, DataBlock<short>> dataPacket)
            {
                Stream = stream;
                TimeStamp = timeStamp;
                DataPacket = dataPacket;
            }

            public Guid Stream { get; private set; }
            public Int64 TimeStamp { get; private set; }
            public Dictionary<int, DataBlock<short>> DataPacket { get; private set; }
        }
        public event Action<FrameDataEventArgs> EvtFrameData;
        public class ChannelDataEventArgs<T> where T : struct
        {
            public ChannelDataEventArgs(Guid stream, long timeStamp, RawDataPacket<T> dataPacket)
            {
                Stream = stream;
                TimeStamp = timeStamp;
                DataPacket = dataPacket;
            }

            public Guid Stream { get; private set; }
            public Int64 TimeStamp { get; private set; }
            public RawDataPacket<T> DataPacket { get; private set; }
        }
        public event Action<ChannelDataEventArgs<int>> EvtChannelData;
    }
}
