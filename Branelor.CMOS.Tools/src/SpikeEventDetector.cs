/*
 * Tracks a spike rate over successive time windows and flags when it crosses a threshold.
 * DetectEvents counts the spikes of the chosen sensors and converts the count to a rate. It
 * compares that rate with the one kept from the previous call and records an upward or downward
 * crossing under the window start. Because the previous rate lives in the instance, calls must
 * come in window order for one stream. The settings class cannot be serialized or copied, because
 * all its SettingsBase overrides throw NotSupportedException.
 */
using Branelor.CMOS.Base;
using Branelor.DataStream;
using System;
using System.Collections.Generic;

namespace Branelor.CMOS.Tools
{
    public class SettingsSpikeEventDetector : SettingsBase
    {
          public enum enThresholdCrossing
          {
              Positive,
              Negative
          }
        
          public int Threshold { get; set; }
        
          public enThresholdCrossing ThresholdCrossing { get; set; }
        
          public long BinSize { get; set; }
        
          /// <summary>
          /// Values stored in Results.Crossings to mark an upward crossing (1) or a downward
          /// crossing (2).
          /// </summary>
          public const int EventIDposThresholdCrossing = 1;

          public const int EventIDnegThresholdCrossing = 2;

          public SettingsSpikeEventDetector()
        {
              Threshold         = 0;
              ThresholdCrossing = enThresholdCrossing.Positive;
              BinSize           = -1;
          }

        public override byte[] ToArray()
        {
            throw new NotSupportedException();
        }

        public override void ToObject(byte[] buffer, int version)
        {
            throw new NotSupportedException();
        }

        public override List<Tuple<string, enRawDataType>> GetH5DataType()
        {
            throw new NotSupportedException();
        }

        public override void Copy(SettingsBase copyFrom)
        {
            throw new NotSupportedException();
        }
    }

    public class SpikeEventDetector
    {
          public SettingsSpikeEventDetector Settings { get; set; }

          public SpikeEventDetector()
        {
              Settings = new SettingsSpikeEventDetector();
        }

        #region internal storages
        
          /// <summary>
          /// Both dictionaries are keyed by the window start passed to DetectEvents and receive at
          /// most one entry each per call.
          /// </summary>
          public class Results
        {
              public Dictionary<long, int> SpikeRates { get; private set; }

              public Dictionary<long, int> Crossings { get; private set; }
              
              public Results()
        {
                    SpikeRates = new Dictionary<long, int>();
                    Crossings  = new Dictionary<long, int>();
        }
        }
        #endregion

          /// <summary>
          /// Starts at 0, so with a non-negative Threshold the first window above it reports an
          /// upward crossing.
          /// </summary>
          private int previousSpikeRate;

        #region public methods

        /// <summary>
        /// Rate = frequency
        /// </summary>
        public Results DetectEvents(long from, long to, Dictionary<int, List<DataSpike>> spikes, List<int> selectedSensors = null)
        {
              int spikeCount = 0;

              // Selected sensors without spikes are ignored, and a null list counts every sensor.
              if (selectedSensors != null)
              {
                  foreach (int sensorID in selectedSensors)
                  {
                      if (spikes.ContainsKey(sensorID))
                      {
                          spikeCount += spikes[sensorID].Count;
                      }
                  }
              }
              else
              {
                  foreach (int sensorID in spikes.Keys)
                  {
                      spikeCount += spikes[sensorID].Count;
                  }
              }

              // Scales the count to spikes per 1,000,000 time units of the window: 50 spikes from
              // 0 to 500,000 give 100.
              int spikeRate = (int) (spikeCount*(1e6/(to - from)));

              Results results = new Results();

              results.SpikeRates.Add(from, spikeRate);

              // detect departure
              if (previousSpikeRate <= Settings.Threshold && spikeRate > Settings.Threshold)
              {
                  // With Threshold 40, a previous rate of 30 and a new rate of 100, an upward
                  // crossing is recorded; the reverse sequence records a downward one. The two
                  // conditions exclude each other, so at most one crossing is recorded per call.
                  results.Crossings.Add(from, SettingsSpikeEventDetector.EventIDposThresholdCrossing);
            }

              // detect falling
              if (previousSpikeRate > Settings.Threshold && spikeRate <= Settings.Threshold)
              {
                  results.Crossings.Add(from, SettingsSpikeEventDetector.EventIDnegThresholdCrossing);
              }

              previousSpikeRate = spikeRate;

              return results;
        }

        #endregion
    }
}
