/*
 * Fans sample blocks out to one ActivityExtractorWorker per region of interest, keyed by the ROI's
 * integer ID in SensorRois, and gathers their outputs back into rounds. Each worker's activity
 * packet is stored in a dictionary. Once every ROI has reported, the whole set is raised through
 * EvtData and collection starts over. Per-row spike sums from the workers are added element by
 * element and raised through EvtSumActivity once every ROI has contributed. Settings must be
 * assigned before SensorRois, because the SensorRois setter builds the workers from the current
 * Settings; Initialize resets the workers and all pending results.
 */
using Branelor.CMOS.Tools;
using Branelor.CMOS.DeviceSettings;
using Branelor.DataStream;
using System;
using System.Collections.Generic;

namespace Branelor.CMOS.Tools
{
    public class ActivityExtractor
    {
        /// <summary>
        /// Carries one completed round: the activity packet of every ROI, keyed by ROI ID.
        /// </summary>
        public class DataEventArgs
        {
            public DataEventArgs(Dictionary<int, RawDataPacket<int>> packets)
            {
                Packets = packets;
            }

            public Dictionary<int, RawDataPacket<int>> Packets { get; private set; }
        }
        /// <summary>
        /// Carries the element-wise sum of all ROIs' per-row spike counts, with the time span
        /// reported by the last ROI to contribute.
        /// </summary>
        public class SumActivityEventArgs
        {
            public SumActivityEventArgs(long from, long to, Int32[] sumActivity)
            {
                From = from;
                To = to;
                SumActivity = sumActivity;
            }

            public long From { get; private set; }
            public long To { get; private set; }
            public Int32[] SumActivity { get; private set; }
        }

        private SettingsActivityExtractor settings = null;

        private Dictionary<int, InfoFrame> sensorRois = new Dictionary<int, InfoFrame>();
        private Dictionary<int, ActivityExtractorWorker> roiActivityExtractors = new Dictionary<int, ActivityExtractorWorker>();
        private Dictionary<int, RawDataPacket<int>> results = new Dictionary<int, RawDataPacket<int>>();

        /// <summary>
        /// Per-ROI flags marking which workers have delivered a packet, or below a spike sum, in
        /// the current round; a round completes when all flags are true.
        /// </summary>
        private Dictionary<int, bool> frameResultExists = new Dictionary<int, bool>();
        private Dictionary<int, bool> sumFrameResultExists = new Dictionary<int, bool>();

        /// <summary>
        /// Running element-wise sum of the current round's spike-count arrays; empty means no ROI
        /// has contributed yet.
        /// </summary>
        private Int32[] sumFrames = new Int32[] { };

        public event Action<DataEventArgs> EvtData;
        public event Action<SumActivityEventArgs> EvtSumActivity;

        public SettingsActivityExtractor Settings
        {
            get { return settings; }
            // Pushes the new settings object to every existing worker, which moves its event
            // subscriptions and flags a full reload for its next Process call.
            set
            {
                settings = value;
                foreach (int id in roiActivityExtractors.Keys)
                {
                    roiActivityExtractors[id].Settings = settings;
                }
            }
        }

        public Dictionary<int, InfoFrame> SensorRois
        {
            get { return sensorRois; }
            // Replacing the ROI map discards every worker and any partial round, then builds a
            // fresh worker per ROI from the current Settings, so all per-ROI history is lost.
            set
            {
                sensorRois = value;

                foreach (int key in roiActivityExtractors.Keys)
                {
                    roiActivityExtractors[key].EvtData -= OnFrameActivityExtractorEvtData;
                }
                roiActivityExtractors.Clear();

                frameResultExists.Clear();
                sumFrameResultExists.Clear();

                results = new Dictionary<int, RawDataPacket<int>>();

                foreach (int id in SensorRois.Keys)
                {
                    ActivityExtractorWorker extractor = new ActivityExtractorWorker(Settings);
                    extractor.InitializeFrame(SensorRois[id]);
                    extractor.EvtData += OnFrameActivityExtractorEvtData;
                    extractor.EvtSumActivity += OnFrameActivityExtractorEvtSumActivity;

                    roiActivityExtractors.Add(id, extractor);
                    frameResultExists.Add(id, false);
                    sumFrameResultExists.Add(id, false);

                }
            }
        }

        public ActivityExtractor()
        {
            // Settings is assigned first because the SensorRois setter below creates its workers
            // from it.
            Settings = new SettingsActivityExtractor("SettingsActivityExtractor");
            SensorRois = new Dictionary<int, InfoFrame>();
            roiActivityExtractors = new Dictionary<int, ActivityExtractorWorker>();
        }

        /// <summary>
        /// Clear comes before Initialize on each worker: Clear reallocates the per-sensor buffers,
        /// and Initialize recomputes the sampling step and the threshold-measurement lists.
        /// </summary>
        public void InitializeWorker()
        {
            foreach (int id in roiActivityExtractors.Keys)
            {
                roiActivityExtractors[id].Clear(); 
                roiActivityExtractors[id].Initialize(); 
            }
        }

        /// <summary>
        /// Starts a new run: drops any partial round, resets the spike-sum buffer and every worker,
        /// and marks all ROIs as not yet reported.
        /// </summary>
        public void Initialize()
        {
            results = new Dictionary<int, RawDataPacket<int>>();
            sumFrames = new Int32[] { };
            InitializeWorker();
            foreach (int id in SensorRois.Keys)
            {
                frameResultExists[id] = false;
                sumFrameResultExists[id] = false;
            }
        }

        public void Process(Dictionary<int, DataBlock<short>> packet)
        {
            // Blocks whose ID has no worker are skipped; results come back later through the
            // workers' events, not as a return value.
            foreach (int id in packet.Keys)
            {
                if (roiActivityExtractors.ContainsKey(id))
                {
                    roiActivityExtractors[id].Process(packet[id]);
                }
            }
        }

        /// <summary>
        /// Collects one ROI's packet. If the same ROI reports twice before the round completes,
        /// Dictionary.Add throws on the duplicate key.
        /// </summary>
        private void OnFrameActivityExtractorEvtData(ActivityExtractorWorker.DataEventArgs obj)
        {
            results.Add(obj.FrameID, obj.Packet);
            frameResultExists[obj.FrameID] = true;

            if (FrameCompleted())
            {
                if (EvtData != null)
                {
                    EvtData(new DataEventArgs(results));
                }

                // A new dictionary is created instead of calling Clear, so the one just handed to
                // subscribers stays unchanged.
                results = new Dictionary<int, RawDataPacket<int>>();
                // Iterates over a copy of the keys so the loop can write values without touching
                // the collection it enumerates.
                foreach (int key in new List<int>(frameResultExists.Keys))
                {
                    frameResultExists[key] = false;
                }
               
            }
        }

        private void OnFrameActivityExtractorEvtSumActivity(ActivityExtractorWorker.SumActivityEventArgs obj)
        {
            // Spike sums are only accumulated while something subscribes to EvtSumActivity.
            if(EvtSumActivity != null)
            {
                // The first array of a round sets the buffer length; later arrays are added
                // element by element over their own length. Example: ROI A sends [2,0,1] and ROI B
                // sends [1,1,0], giving [3,1,1].
                if(sumFrames.Length == 0)
                {
                    sumFrames = new int[obj.SumActivity.Length];
                    for(int i = 0; i<obj.SumActivity.Length; i++)
                    {
                        sumFrames[i] += obj.SumActivity[i];
                    }
                }
                else
                {
                    for (int i = 0; i < obj.SumActivity.Length; i++)
                    {
                        sumFrames[i] += obj.SumActivity[i];
                    }
                }
                sumFrameResultExists[obj.FrameID] = true;
                if (SumCompleted())
                {
                    EvtSumActivity(new SumActivityEventArgs(obj.From, obj.To, sumFrames));

                    // The buffer is replaced rather than zeroed so the array passed to subscribers
                    // keeps its values.
                    sumFrames = new int[] { };
                    foreach (int key in new List<int>(sumFrameResultExists.Keys))
                    {
                        sumFrameResultExists[key] = false;
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when every ROI flag is set, and also when there are no ROIs at all.
        /// </summary>
        private bool FrameCompleted()
        {
            foreach (int key in frameResultExists.Keys)
            {
                if (!frameResultExists[key])
                {
                    return false;
                }
            }
            return true;
        }

        private bool SumCompleted()
        {
            foreach (int key in sumFrameResultExists.Keys)
            {
                if (!sumFrameResultExists[key])
                {
                    return false;
                }
            }
            return true;
        }
    }
}
