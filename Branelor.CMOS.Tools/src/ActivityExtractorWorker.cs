/*
 * Turns a stream of sample blocks from one region of interest into per-sensor activity values over
 * fixed time windows. Each row of a block holds one sample per sensor. Rows are taken every
 * sampleStep, and each taken row advances a window counter by sampleTick; when the counter reaches
 * UpdateWindow, a packet is raised through EvtData. The activity type chooses between peak
 * absolute amplitude, mean amplitude, or a spike count against per-sensor thresholds measured from
 * the signal's mean and standard deviation. Settings events only raise flags under a lock, and
 * Process copies the setting values into fields at the start of its next call.
 */
using Branelor.CMOS.Tools;
using Branelor.CMOS.DeviceSettings;
using Branelor.DataStream;
using Branelor.MathTools;
using System;
using System.Collections.Generic;

namespace Branelor.CMOS.Tools
{
    internal class ActivityExtractorWorker
    {
        public class DataEventArgs
        {
            public DataEventArgs(int frameID, RawDataPacket<int> packet)
            {
                FrameID = frameID;
                Packet = packet;
            }

            public int FrameID { get; private set; }
            public RawDataPacket<int> Packet { get; private set; }
        }
        /// <summary>
        /// Carries one window's per-row spike totals, with the ROI ID and the timestamps of the
        /// window's first and last taken rows.
        /// </summary>
        public class SumActivityEventArgs
        {
            public SumActivityEventArgs(int frameID, long from, long to, Int32[] sumActivity)
            {
                FrameID = frameID;
                From = from;
                To = to;
                SumActivity = sumActivity;
            }

            public int FrameID { get; private set; }
            public long From { get; private set; }
            public long To { get; private set; }
            public Int32[] SumActivity { get; private set; }
        }

        private const int outlier = 5;

        private SettingsActivityExtractor settings = null;

        private InfoFrame infoFrame = new InfoFrame();
        
        private long frameCounter = 0;
        /// <summary>
        /// Rows taken from a block are 0, sampleStep, 2*sampleStep and so on; sampleTick is the
        /// time one taken row stands for.
        /// </summary>
        private int sampleStep = 1;
        private volatile bool updateAll = false;
        private enActivityType activityType = enActivityType.MaxAmplitude;

        private long updateWindow = 0;
        private long accumulateWindow = 0;
        private long measureStdDevWindow = 0;
        private long measureStdDevWindowOffset = 0;
        private bool updateStdDev = false;
        private decimal activityThresholdFactor = 0;

        private long maxSamplingTick = 0;
        private long spikeDetectionDeadTime = 0;

        /// <summary>
        /// updateInterval and stdDevInterval carry over between blocks, so a window can span
        /// several Process calls.
        /// </summary>
        private long sampleTick = 0;
        private long updateInterval = 0;
        private long stdDevInterval = 0;

        /// <summary>
        /// Per-sensor result of the current window, indexed in block-row order; it is handed to the
        /// emitted packet and replaced with a new array afterwards.
        /// </summary>
        private Int32[] activityData;
        private List<List<double>> dataForThreshold = new List<List<double>>();
        private Int64[] sumForMean;
        private Int64 sampleCount = 0;
        private int sensors = 0;
        private AveResult[] signalSTD;
        /// <summary>
        /// Per-sensor timestamps of counted spikes, oldest at the front, plus the last counted
        /// spike's timestamp, which is used for the dead time.
        /// </summary>
        private Dictionary<int, Queue<Int64>> spikeTimeStamps = new Dictionary<int, Queue<long>>();
        private Dictionary<int, long> lastSpikeTimeStamp = new Dictionary<int, long>();
        private Int16[] minThresholds;
        private Int16[] maxThresholds;
        /// <summary>
        /// Lock guarding the flags set by settings events and the copying of setting values in
        /// Process and Initialize.
        /// </summary>
        private volatile object updateSettings = new object();
        private bool updateActivityThresholdFactor = false;
        /// <summary>
        /// Number of new spikes across all sensors for each taken row of the current window.
        /// </summary>
        private List<Int32> framesSumActivity = new List<int>();

        private long from = 0;
        private long to = 0;

        public event Action<DataEventArgs> EvtData;
        public event Action<SumActivityEventArgs> EvtSumActivity;

        public int FrameID { get { return infoFrame.ID; } }

        public SettingsActivityExtractor Settings
        {
            get { return settings; }
            // Moves the event subscriptions from the old settings object to the new one and flags
            // a full reload for the next Process call.
            set
            {
                lock (updateSettings)
                {
                    settings.EvtSettings -= OnSettingsEvtSettings;
                    settings.EvtThresholdFactor -= OnSettingsEvtThresholdFactor;
                    settings = value;
                    settings.EvtSettings += OnSettingsEvtSettings;
                    settings.EvtThresholdFactor += OnSettingsEvtThresholdFactor;
                    updateAll = true;
                }
            }
        }

        public ActivityExtractorWorker(SettingsActivityExtractor settings)
        {
            this.settings = settings;
            this.settings.EvtSettings += OnSettingsEvtSettings;
            this.settings.EvtThresholdFactor += OnSettingsEvtThresholdFactor;

            // Copies the settings into fields. activityThresholdFactor starts at zero, so any
            // nonzero factor also flags the thresholds for recalculation.
            accumulateWindow = settings.AccumulateWindow;
            if (activityThresholdFactor != settings.ActivityThresholdFactor)
            {
                activityThresholdFactor = settings.ActivityThresholdFactor;
                updateActivityThresholdFactor = true;
            }
            activityType = settings.ActivityType;
            maxSamplingTick = settings.MaxSamplingTick;
            measureStdDevWindow = settings.MeasureStdDevWindow;
            measureStdDevWindowOffset = settings.MeasureStdDevWindowOffset;
            spikeDetectionDeadTime = settings.SpikeDetectionDeadTime;
            updateWindow = settings.UpdateWindow;

        }

        /// <summary>
        /// Settings events only set flags, and the values are read in Process, so cached values are
        /// picked up at the start of a block rather than partway through one.
        /// </summary>
        private void OnSettingsEvtSettings()
        {
            lock (updateSettings)
            {
                updateAll = true;
            }
        }

        private void OnSettingsEvtThresholdFactor()
        {
            lock (updateSettings)
            {
                updateActivityThresholdFactor = true;
            }
        }

        /// <summary>
        /// Adopts a frame and sizes every per-sensor buffer to Width * Height, then recomputes
        /// sampling and resets spike history. It must run before Process and Clear, which index
        /// these buffers.
        /// </summary>
        public void InitializeFrame(InfoFrame infoFrame)
        {
            this.infoFrame = infoFrame;

            sensors = infoFrame.Frame.Width * infoFrame.Frame.Height;
            activityData = new Int32[sensors];
            sumForMean = new Int64[sensors];
            minThresholds = new Int16[sensors];
            maxThresholds = new Int16[sensors];
            signalSTD = new AveResult[sensors];

            Initialize();

            spikeTimeStamps.Clear();
            lastSpikeTimeStamp.Clear();
            for (int i = 0; i < sensors; i++)
            {
                signalSTD[i] = new AveResult();
                spikeTimeStamps.Add(i, new Queue<Int64>());
                lastSpikeTimeStamp.Add(i, 0);
            }
        }

        /// <summary>
        /// Uses the cached maxSamplingTick, so a MaxSamplingTick change that Process reads only
        /// affects sampling after the next Initialize.
        /// </summary>
        public void Initialize()
        {
            lock (updateSettings)
            {
                // Setting updateStdDev restarts threshold measurement for SpikeCount mode.
                updateStdDev = true;
                frameCounter = 0;

                // If the frame tick is already at least MaxSamplingTick, every row is used.
                // Otherwise the step is the ratio rounded away from zero. Example: tick 50 and
                // MaxSamplingTick 120 give 2.4, so step 2 and sampleTick 100; MaxSamplingTick 125
                // gives 2.5, so step 3 and sampleTick 150.
                if (infoFrame.Tick >= maxSamplingTick)
                {
                    sampleStep = 1;
                    sampleTick = infoFrame.Tick;
                }
                else
                {
                    sampleStep = (int)Math.Round((decimal)((decimal)maxSamplingTick / (decimal)infoFrame.Tick), MidpointRounding.AwayFromZero);
                    sampleTick = infoFrame.Tick * sampleStep;
                }

                dataForThreshold = new List<List<double>>();
                for (int i = 0; i < sensors; i++)
                {
                    dataForThreshold.Add(new List<double>());
                }
            }
        }

        /// <summary>
        /// Reallocates the per-sensor buffers and empties the threshold samples and spike history.
        /// It indexes dataForThreshold and the spike dictionaries per sensor, so the sensor count
        /// must match the last InitializeFrame.
        /// </summary>
        public void Clear()
        {
            if (infoFrame != null)
            {
                sensors = infoFrame.Frame.Width * infoFrame.Frame.Height;
                activityData = new Int32[sensors];
                sumForMean = new Int64[sensors];
                minThresholds = new Int16[sensors];
                maxThresholds = new Int16[sensors];
                signalSTD = new AveResult[sensors];

                for (int i = 0; i < sensors; i++)
                {
                    dataForThreshold[i] = new List<double>();
                    signalSTD[i] = new AveResult();
                    spikeTimeStamps[i] = new Queue<Int64>();
                    lastSpikeTimeStamp[i] = 0;
                }
            }
        }


        public void Process(DataBlock<short> data)
        {
            lock (updateSettings)
            {
                // Copies every setting at once under the lock, so each block is processed with one
                // consistent set of values.
                if (updateAll)
                {
                    accumulateWindow = settings.AccumulateWindow;
                    if (activityThresholdFactor != settings.ActivityThresholdFactor)
                    {
                        activityThresholdFactor = settings.ActivityThresholdFactor;
                        updateActivityThresholdFactor = true;
                    }
                    activityType = settings.ActivityType;
                    maxSamplingTick = settings.MaxSamplingTick;
                    measureStdDevWindow = settings.MeasureStdDevWindow;
                    measureStdDevWindowOffset = settings.MeasureStdDevWindowOffset;
                    spikeDetectionDeadTime = settings.SpikeDetectionDeadTime;
                    updateWindow = settings.UpdateWindow;
                    updateAll = false;
                }
            }

            // Exactly one mode runs per block; an activity type other than these three produces no
            // output.
            if (activityType == enActivityType.MaxAmplitude)
            {
                MaxAmplitude(data);
                return;
            }

            if (activityType == enActivityType.MeanAmplitude)
            {
                MeanAmplitude(data);
                return;
            }

            if (activityType == enActivityType.SpikeCount)
            {
                // While updateStdDev is true, each block first feeds the threshold measurement,
                // and forcing the factor flag then rebuilds the bounds from the latest statistics.
                if (updateStdDev == true)
                {
                    updateStdDev = CalculateThreshold(data);
                    updateActivityThresholdFactor = true;
                }

                if (updateActivityThresholdFactor)
                {
                    // Reads the factor straight from settings, then sets each sensor's bounds at
                    // mean ± factor × stdDev. Example: mean 100, stdDev 10 and factor 5 give
                    // bounds 50 and 150.
                    activityThresholdFactor = settings.ActivityThresholdFactor;
                    for (int i = 0; i < dataForThreshold.Count; i++)
                    {
                        minThresholds[i] = (Int16)(signalSTD[i].mean - ((double)activityThresholdFactor * signalSTD[i].stdDev));
                        maxThresholds[i] = (Int16)(signalSTD[i].mean + ((double)activityThresholdFactor * signalSTD[i].stdDev));
                    }
                    updateActivityThresholdFactor = false;
                }

                // SpikeCount runs on every block, including while thresholds are still being
                // measured, using the bounds from the latest pass.
                SpikeCount(data);
            }
        }

        /// <summary>
        /// Returns whether measurement should continue. Blocks starting before
        /// MeasureStdDevWindowOffset are ignored and keep it going. After that, taken rows are
        /// collected until the measured time reaches MeasureStdDevWindow, which resets the counters
        /// and returns false.
        /// </summary>
        private bool CalculateThreshold(DataBlock<short> data)
        {
            bool result = false;

            if (data.Meta.From >= measureStdDevWindowOffset)
            {
                result = true;

                int dataRows = data.Dims[0];
                for (int rowID = 0; rowID < dataRows; rowID += sampleStep)
                {
                    short[] rowData = data.Get(rowID);
                    // Example: with sampleTick 100 and MeasureStdDevWindow 1000, the interval
                    // reaches 100 through 900 for nine collected rows, and the tenth row ends
                    // measurement.
                    stdDevInterval += sampleTick;

                    if (stdDevInterval < measureStdDevWindow)
                    {
                        for (int row = 0; row < rowData.Length; row++)
                        {
                            dataForThreshold[row].Add(rowData[row]);
                        }
                        frameCounter++;
                    }
                    else
                    {
                        result = false;
                        stdDevInterval = 0;
                        frameCounter = 0;
                        break;
                    }
                }

                // Statistics are recomputed from all samples collected so far on every call,
                // including the last, so the final bounds cover the whole measurement.
                for (int i = 0; i < dataForThreshold.Count; i++)
                {
                    signalSTD[i] = TBUtil.Ave(dataForThreshold[i].ToArray(), outlier);
                    minThresholds[i] = (Int16)(signalSTD[i].mean - ((double)activityThresholdFactor * signalSTD[i].stdDev));
                    maxThresholds[i] = (Int16)(signalSTD[i].mean + ((double)activityThresholdFactor * signalSTD[i].stdDev));
                }
            }
            else
            {
                result = true;
            }

            return result;
        }

        private void MaxAmplitude(DataBlock<short> data)
        {
            int dataRows = data.Dims[0];
            for (int rowID = 0; rowID < dataRows; rowID += sampleStep)
            {
                short[] rowData = data.Get(rowID);
                for (int row = 0; row < rowData.Length; row++)
                {
                    short value = rowData[row];
                    // Math.Abs throws OverflowException for short.MinValue, so that value is moved
                    // to -32767 first.
                    if (value == short.MinValue)
                    {
                        value++;
                    }

                    // Keeps the signed sample with the largest magnitude; on a tie, the earlier
                    // sample stays.
                    if (Math.Abs(activityData[row]) < Math.Abs(value))
                    {
                        activityData[row] = value;
                    }
                }

                // from is the timestamp of a window's first taken row: the block start plus rowID
                // times the frame tick.
                if (updateInterval == 0)
                {
                    from = data.Meta.From + (rowID * infoFrame.Tick);
                }

                // Example: sampleTick 100 and UpdateWindow 1000 emit after every tenth taken row,
                // with to set to that row's timestamp.
                updateInterval += sampleTick;
                if (updateInterval >= updateWindow)
                {
                    to = data.Meta.From + (rowID * infoFrame.Tick);

                    // The counter walks columns in the outer loop and rows in the inner loop, so
                    // sensor values are taken as ordered column by column. Each value is
                    // multiplied by its sensor's conversion factor after the factor is cast to
                    // int.
                    int counter = 0;
                    for (int col = 0; col < infoFrame.Frame.Width; col++)
                    {
                        for (int row = 0; row < infoFrame.Frame.Height; row++)
                        {
                            activityData[counter] *= (int)infoFrame.GetSensorConversionFactor(infoFrame.Frame.Left + col, infoFrame.Frame.Top + row);
                            counter++;
                        }
                    }

                    DataChunk<Int32> dataBlock = new DataChunk<Int32>(0, to, false, activityData);
                    Dictionary<int, DataChunk<Int32>> dataList = new Dictionary<int, DataChunk<int>>();
                    dataList.Add(0, dataBlock);

                    RawDataPacket<Int32> packet = new RawDataPacket<int>((long)from, (long)to, dataList);

                    if (EvtData != null)
                    {
                        EvtData(new DataEventArgs(FrameID, packet));
                    }

                    // A fresh array stops the next window from overwriting the emitted packet's
                    // data.
                    activityData = new Int32[sensors];
                    updateInterval = 0;
                }
            }
        }

        private void MeanAmplitude(DataBlock<short> data)
        {
            int dataRows = data.Dims[0];
            for (int rowID = 0; rowID < dataRows; rowID += sampleStep)
            {
                short[] rowData = data.Get(rowID);
                for (int row = 0; row < rowData.Length; row++)
                {
                    sumForMean[row] += rowData[row];
                }

                sampleCount++;

                if (updateInterval == 0)
                {
                    from = data.Meta.From + (rowID * infoFrame.Tick);
                }

                updateInterval += sampleTick;
                if (updateInterval >= updateWindow)
                {
                    to = data.Meta.From + (rowID * infoFrame.Tick);

                    for (int row = 0; row < sumForMean.Length; row++)
                    {
                        // Integer division truncates toward zero: sums of 10 and -7 over 3 samples
                        // give 3 and -2. Each sum is then reset for the next window.
                        activityData[row] = (Int32)(sumForMean[row] / sampleCount);
                        sumForMean[row] = 0;
                    }

                    int counter = 0;
                    for (int col = 0; col < infoFrame.Frame.Width; col++)
                    {
                        for (int row = 0; row < infoFrame.Frame.Height; row++)
                        {
                            activityData[counter] *= (int)infoFrame.GetSensorConversionFactor(infoFrame.Frame.Left + col, infoFrame.Frame.Top + row);
                            counter++;
                        }
                    }

                    DataChunk<Int32> dataBlock = new DataChunk<Int32>(0, to, false, activityData);
                    Dictionary<int, DataChunk<Int32>> dataList = new Dictionary<int, DataChunk<int>>();
                    dataList.Add(0, dataBlock);

                    RawDataPacket<Int32> packet = new RawDataPacket<int>((long)from, (long)to, dataList);

                    if (EvtData != null)
                    {
                        EvtData(new DataEventArgs(FrameID, packet));
                    }
                    activityData = new Int32[sensors];
                    updateInterval = 0;
                    sampleCount = 0;
                }
            }
        }

        private void SpikeCount(DataBlock<short> data)
        {
            long globalSum = 0;
            int dataRows = data.Dims[0];
            for (int rowID = 0; rowID < dataRows; rowID += sampleStep)
            {
                short[] rowData = data.Get(rowID);
                // This row's timestamp, used for spike times, the dead time and the window bounds.
                long dataBlock = data.Meta.From + (rowID * infoFrame.Tick);

                for (int row = 0; row < rowData.Length; row++)
                {
                    // A sample outside its sensor's bounds counts as a spike only if it falls more
                    // than SpikeDetectionDeadTime after the last counted spike. Example: last
                    // spike 1000 and dead time 200, so a crossing at 1200 is ignored and one at
                    // 1201 counts.
                    if (rowData[row] < minThresholds[row] || rowData[row] > maxThresholds[row])
                    {
                        if (lastSpikeTimeStamp[row] + spikeDetectionDeadTime < dataBlock)
                        {
                            lastSpikeTimeStamp[row] = dataBlock;
                            spikeTimeStamps[row].Enqueue(dataBlock);
                            globalSum++;
                        }
                    }
                }

                // Adds one entry per taken row: the number of new spikes across all sensors in
                // that row.
                framesSumActivity.Add((int)globalSum);
                globalSum = 0;

                if (updateInterval == 0)
                {
                    from = dataBlock;
                }

                updateInterval += sampleTick;

                if (updateInterval >= updateWindow)
                {
                    to = dataBlock;
                    long accumulateFrom = 0;
                    // Spikes are counted over the last AccumulateWindow before the window end,
                    // clamped at time zero; this span can differ from UpdateWindow.
                    if (dataBlock > accumulateWindow)
                    {
                        accumulateFrom = dataBlock - accumulateWindow;
                    }

                    if (EvtSumActivity != null)
                    {
                        EvtSumActivity(new SumActivityEventArgs(FrameID, from, to, framesSumActivity.ToArray()));
                    }

                    framesSumActivity.Clear();

                    // Each queue receives timestamps in the order rows are processed, so pruning
                    // from the front stops at the first stamp inside the span. The remaining
                    // count, cast to Int16, becomes the sensor's activity.
                    foreach (int sensorID in spikeTimeStamps.Keys)
                    {
                        while (spikeTimeStamps[sensorID].Count > 0)
                        {
                            if (spikeTimeStamps[sensorID].Peek() >= accumulateFrom)
                            {
                                break;
                            }
                            else
                            {
                                spikeTimeStamps[sensorID].Dequeue();
                            }
                        }
                        activityData[sensorID] = (Int16)spikeTimeStamps[sensorID].Count;
                    }

                    DataChunk<Int32> chunk = new DataChunk<Int32>(0, to, false, activityData);
                    Dictionary<int, DataChunk<Int32>> dataList = new Dictionary<int, DataChunk<int>>();
                    dataList.Add(0, chunk);

                    RawDataPacket<Int32> packet = new RawDataPacket<int>((long)from, (long)to, dataList);

                    if (EvtData != null)
                    {
                        EvtData(new DataEventArgs(FrameID, packet));
                    }

                    activityData = new Int32[sensors];
                    updateInterval = 0;
                }
            }
        }
    }
}
