/*
 * Builds spike-triggered averages. For each selected unit with enough event timestamps, it makes
 * sure an average block exists for that unit and region, then adds the data window around every
 * timestamp into it. Units run as Parallel.ForEach iterations that share progressCounter, which is
 * incremented atomically once per finished unit. Both Process overloads reset that counter and
 * call ProcessBlock. Cancellation is checked between timestamps.
 */
using Branelor.DataStream;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Branelor.CMOS.Base;

namespace Branelor.CMOS.Tools
{
    public class StaCreator
    {
        public SettingsStaCreator Settings { get; set; }

        private int progressCounter;

        public StaCreator()
        {
            Settings = new SettingsStaCreator("SettingsStaCreator");
        }

        #region public methods

        public void Process(DataBufferTimestamp timeStampBuffer, DataBufferSensor<double> sensorData, DataBufferSta stas, CancellationToken cancellationToken, IProgress<int> progress=null)
        {
            progressCounter = 0;

            foreach (int roiID in sensorData.Entities.Keys)
            {
                ProcessBlock(timeStampBuffer, roiID, sensorData.Entities[roiID], stas, cancellationToken, progress);
            }
        }

        public void Process(DataBufferTimestamp timeStampBuffer, int roiID, DataBlock<double> block, DataBufferSta stas, CancellationToken cancellationToken, IProgress<int> progress = null)
        {
            progressCounter = 0;

            ProcessBlock(timeStampBuffer, roiID, block, stas, cancellationToken, progress);
        }
        #endregion

        private void ProcessBlock(DataBufferTimestamp timeStampBuffer, int roiID, DataBlock<double> block, DataBufferSta stas, CancellationToken cancellationToken, IProgress<int> progress)
        {
            // Remove UnitInfos from list, if Settings have changed or no spike timestamps exist (#20150)
            List<UnitInfo> ids = new List<UnitInfo>();

            foreach (UnitInfo unitInfo in timeStampBuffer.SelectedUnits)
            {
                // Units with fewer timestamps than MinimumEventCount are skipped and get no
                // average.
                if (timeStampBuffer.Get(unitInfo.ID).TimeStamps.Count >= Settings.MinimumEventCount)
                {
                    ids.Add(timeStampBuffer.Get(unitInfo.ID).UnitInfo.Copy());
                }
            }

            Parallel.ForEach(ids, (sourceInfo, loopstate) =>
                                  {
                 List<long> sourceTimeStamps = timeStampBuffer.Get(sourceInfo);

                 #region create new entity, if unitID or roiID don't exist

                 if (!stas.Exist(sourceInfo.ID))
                 {
                     // The frame count is the pre plus post interval in ticks, followed by the
                     // block's columns and rows; pre 1000, post 2000 and tick 50 give 60 frames.
                     int[] frames =
                     {
                         (int)((Settings.PreSpikeInterval + Settings.PostSpikeInterval) / block.Meta.Tick), block.Dims[(int)AxesDimensionOrder.Cols], block.Dims[(int)AxesDimensionOrder.Rows]
                     };

                     // The new average's time axis is relative to the spike, running from
                     // -PreSpikeInterval to PostSpikeInterval.
                     DataBlockMeta meta = new DataBlockMeta(block.Meta);
                     meta.From = -Settings.PreSpikeInterval;
                     meta.To = Settings.PostSpikeInterval;

                     stas.Create(sourceInfo.ID, sourceInfo, roiID, meta, frames);
                 }
                 else if (!stas.Exist(sourceInfo.ID, roiID))
                 {
                     // The unit already has an average but not for this region, so the same layout
                     // is created for roiID.
                     int[] frames =
                     {
                         (int)((Settings.PreSpikeInterval + Settings.PostSpikeInterval) / block.Meta.Tick), block.Dims[(int)AxesDimensionOrder.Cols], block.Dims[(int)AxesDimensionOrder.Rows]
                     };

                     DataBlockMeta meta = new DataBlockMeta(block.Meta);
                     meta.From = -Settings.PreSpikeInterval;
                     meta.To = Settings.PostSpikeInterval;

                     stas.Create(sourceInfo.ID, sourceInfo, roiID, meta, frames);
                 }

                 #endregion

                 foreach (long timeStamp in sourceTimeStamps)
                 {
                     stas.Sum(sourceInfo.ID, roiID, block, timeStamp, -Settings.PreSpikeInterval, Settings.PostSpikeInterval);

                     // Checked after each timestamp; Stop keeps new units from starting, while
                     // units already running end at their own next check.
                     if (cancellationToken.IsCancellationRequested)
                     {
                         loopstate.Stop();
                         return;
                     }
                 }

                 int processedUnits = Interlocked.Increment(ref progressCounter);
                 // Percentage of selected units done: the 3rd of 12 reports 25.
                 progress?.Report(processedUnits * 100 / ids.Count);
             });
        }
    }
}
