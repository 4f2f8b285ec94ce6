/*
 * Finds threshold-crossing spikes in sensor traces and estimates each sensor's noise level.
 * EstimateNoise returns one noise value per sensor, and DetectSpikes takes those values as input.
 * The first Process overload computes noise from each trace itself or uses an absolute threshold.
 * The short-sample Process overload keeps a baseline noise per sensor across calls in the noise
 * and noiseData fields; StartNoiseMeasure or the settings' reset event restarts that baseline.
 * Each detector walks a trace, tests samples by polarity, aligns the spike, records its timestamp
 * and optional waveform, then skips the dead time. Sensors without spikes are left out of the
 * results.
 */
using System;
        using System.Collections.Generic;
using System.Linq;
        using System.Threading;
        using Branelor.DataStream;
        using BranelorFilterLib;
using Branelor.CMOS.Base;

namespace Branelor.CMOS.Tools
{
    public class SpikeDetector
    {
        /// <summary>
        /// The reset event is subscribed only on the settings object created in the constructor;
        /// assigning another object here does not hook that object's EvtResetNoiseMeasure.
        /// </summary>
        public SettingsSpikeDetector Settings { get; set; }
        
        /// <summary>
        /// Serializes the writes to the shared result dictionary in the short-sample Process
        /// overload, whose per-trace callbacks all add to it.
        /// </summary>
        private object spikeContainerAccess = new object();
          
        /// <summary>
        /// Held by the private EstimateNoise while it reads or updates the noise and noiseData
        /// dictionaries, which persist between Process calls.
        /// </summary>
        private object noiseContainerAccess = new object();
          
        /// <summary>
        /// Packet start time at which the current baseline window began; the private EstimateNoise
        /// keeps accumulating samples while a packet's From is at most NoiseMeasureDuration after
        /// this value.
        /// </summary>
        private long startNoiseMeasureTimeStamp;
          
        /// <summary>
        /// Starts true so that the first SingleInterval call of the short-sample Process clears the
        /// baseline and takes that packet's From as the window start; that call then sets the flag
        /// back to false.
        /// </summary>
        private bool startNoiseMeasure = true;
          
        /// <summary>
        /// Current baseline noise level per sensor ID for the non-continuous timing modes; once the
        /// window has passed, the stored value is reused unchanged for later packets.
        /// </summary>
        private Dictionary<int, double> noise = new Dictionary<int, double>();
          
        /// <summary>
        /// All raw samples gathered for each sensor during the baseline window; the noise is
        /// recomputed over the whole list each time a packet is appended, so the work grows with
        /// the window length.
        /// </summary>
        private Dictionary<int, List<short>> noiseData = new Dictionary<int, List<short>>();

          public SpikeDetector()
        {
              Settings = new SettingsSpikeDetector("SettingsSpikeDetector");
              // Routes the settings' reset request to StartNoiseMeasure, so a settings change
              // restarts the baseline on the next packet.
              Settings.EvtResetNoiseMeasure += new Action(OnSettingsEvtResetNoiseMeasure);
          }

        #region public methods

        private void OnSettingsEvtResetNoiseMeasure()
        {
              StartNoiseMeasure();
          }

          /// <summary>
          /// Only raises the flag; the dictionaries are cleared by the next short-sample Process
          /// call, and only when the timing mode is SingleInterval.
          /// </summary>
          public void StartNoiseMeasure()
        {
              startNoiseMeasure = true;
          }

          public Dictionary<int, double> EstimateNoise(Dictionary<int, DataBlock<double>> sensorData, enNoiseMeasure noiseMeasure, CancellationToken cancellationToken)
        {
              // A new Progress<int> with no handler is passed, so the per-trace reports have no
              // receiver.
              return EstimateNoise(sensorData, noiseMeasure, cancellationToken, new Progress<int>());
          }

          /// <summary>
          /// Walks every trace of every block and stores one noise value per sensor ID, taken from
          /// the block's SensorID map. A noise measure other than the two handled values leaves the
          /// result empty. Because Add is used, a sensor ID that appears in two traces throws
          /// ArgumentException.
          /// </summary>
          public Dictionary<int, double> EstimateNoise(Dictionary<int, DataBlock<double>> sensorData, enNoiseMeasure noiseMeasure, CancellationToken cancellationToken, IProgress<int> progress)
        {
              Dictionary<int, double> estimatedNoise = new Dictionary<int, double>();

              int traceCounter = 0;
              int traces       = 0;

              foreach (var roiID in sensorData.Keys)
              {
                  // Total trace count across all blocks, used as the denominator of the progress
                  // percentage; for blocks of 4×5 and 2×5 traces it is 30, so the 15th trace
                  // reports 50.
                  traces += sensorData[roiID].Dims[(int)AxesDimensionOrder.Rows]*
                            sensorData[roiID].Dims[(int)AxesDimensionOrder.Cols];
              }

              if (noiseMeasure == enNoiseMeasure.StandardDeviation)
              {
                  foreach (var roiID in sensorData.Keys)
                  {
                      sensorData[roiID].ApplyAlongAxis((double[] trace, int col, int row) =>
                                                       {
                                                           traceCounter++;
                                                           // Integer division floors the percentage, and the
                                                           // counter runs across all blocks rather than
                                                           // restarting per block.
                                                           progress?.Report(100*traceCounter/traces);

                                                           // Calculate the trace's noise level (standard deviation)
                                                           int sensorID = sensorData[roiID].Meta.SensorID[col, row];

                                                           // The shared dictionary is written under a lock on
                                                           // itself because every trace callback adds to it.
                                                           lock (estimatedNoise)
                                                           {
                                                               estimatedNoise.Add(sensorID, trace.Std());
                                                           }
                                                       });
                  }
              }
              else if (noiseMeasure == enNoiseMeasure.MedianAbsoluteDeviation)
              {
                  foreach (var roiID in sensorData.Keys)
                  {
                      sensorData[roiID].ApplyAlongAxis((double[] trace, int col, int row) =>
                                                       {
                                                           traceCounter++;
                                                           progress?.Report(100*traceCounter/traces);

                                                           // Calculate the trace's noise level (scaled median absolute deviation)
                                                           int sensorID = sensorData[roiID].Meta.SensorID[col, row];

                                                           lock (estimatedNoise)
                                                           {
                                                               // 1.4826 is the standard factor that makes the
                                                               // median absolute deviation estimate the standard
                                                               // deviation of Gaussian noise, so both measures
                                                               // yield comparable thresholds.
                                                               estimatedNoise.Add(sensorID, trace.MedianAbsoluteDeviation() * 1.4826);
                                                           }
                                                       });
                  }
              }

              return estimatedNoise;
          }

          /// <summary>
          /// The noise per sensor comes from noiseEstimates; a trace whose sensor ID has no
          /// estimate is skipped entirely and yields no spikes. The crossing level in sample units
          /// is Settings.Threshold times that noise. Polarity, alignment, threshold and the
          /// waveform flag are read once per call, outside the per-trace loop.
          /// </summary>
          public Dictionary<int, List<DataSpike>> DetectSpikes(Dictionary<int, DataBlock<double>> sensorData, Dictionary<int, double> noiseEstimates, CancellationToken cancellationToken, IProgress<int> progress = null)
        {
              Dictionary<int, List<DataSpike>> detectedEvents = new Dictionary<int, List<DataSpike>> ();

              bool                extractWaveform = Settings.ExtractWaveform;
              double              threshold       = Settings.Threshold;
              enSpikePolarity     pol             = Settings.Polarity;
              enSpikeAlignment    align           = Settings.SpikeAlignment;

            // Avoid the settings in the inner loop by taking out lots of dependencies here.
            foreach (int roiID in sensorData.Keys)
                  {
                  // From and Tick are taken per block, so the time-based settings below are
                  // converted to frames with each block's own sampling interval.
                  long from = sensorData[roiID].Meta.From;
                  long tick = sensorData[roiID].Meta.Tick;

                      // Dead time in frames, clamped to at least 1 so the scan always advances
                      // after a detection; DeadTime 1000 with tick 50 gives 20, while DeadTime 30
                      // with tick 50 truncates to 0 and becomes 1.
                      int deadTimeTicks   = Math.Max(1, (int)(Settings.DeadTime        / tick));
                      // Waveform lengths before and after the spike in frames, truncated by the
                      // integer cast.
                      int extractWfPre    = (int)(Settings.PreDetectionInterval     / tick);
                      int extractWfPost   = (int)(Settings.PostDetectionInterval    / tick);

                      // Progress reporting
                      int traces       = sensorData[roiID].Dims[(int)AxesDimensionOrder.Rows]*
                                         sensorData[roiID].Dims[(int)AxesDimensionOrder.Cols];
                      int traceCounter = 0;

                sensorData[roiID].ApplyAlongAxis((double[] trace, int col, int row) =>
                                                 {
                        // Set only by GlobalAbsoluteMax alignment, to end this trace's scan after
                        // its first detection, so that mode yields at most one spike per trace.
                        bool loopCancelled = false;

                        int sensorID = sensorData[roiID].Meta.SensorID[col, row];

                        if ( noiseEstimates.ContainsKey(sensorID) )
                                   {
                            double noise = noiseEstimates[sensorID];

                            traceCounter++;
                            progress?.Report(100*traceCounter/traces);

                            bool aboveThreshold = false;

                            var frames = new List<DataSpike>();

                            for (int frame = 0; frame < trace.Length && !loopCancelled; )
                                       {
                                switch (pol)
                                           {
                                    case enSpikePolarity.Positive:
                                        // With Settings.Threshold 5 and noise 2, Positive fires
                                        // above 10, Negative below -10, and Absolute when the
                                        // magnitude exceeds 10.
                                        aboveThreshold = trace[frame] > threshold * noise;
                                               break;
                                    case enSpikePolarity.Negative:
                                        aboveThreshold = trace[frame] < -threshold * noise;
                                               break;
                                    case enSpikePolarity.Absolute:
                                                        aboveThreshold = Math.Abs(trace[frame]) > threshold * noise;
                                               break;
                                    default:
                                        aboveThreshold = false;
                                               break;
                                           }

                                if (aboveThreshold)
                                           {
                                    int spikingFrame;

                                               switch (align)
                                               {
                                            case enSpikeAlignment.Crossing:
                                            spikingFrame = frame;
                                                break;

                                            case enSpikeAlignment.AbsoluteMax:
                                            // Moves the spike to the largest magnitude in the
                                            // window that starts at the crossing and spans
                                            // deadTimeTicks frames, clipped at the trace end.
                                            spikingFrame = FilterMath.ArgMax(FilterMath.Abs(trace), frame, Math.Min(frame + deadTimeTicks, trace.Length));
                                                break;

                                            case enSpikeAlignment.GlobalAbsoluteMax:
                                            // Searches only the range where a full waveform fits,
                                            // from extractWfPre up to trace.Length -
                                            // extractWfPost, regardless of where the crossing was.
                                            spikingFrame = FilterMath.ArgMax(FilterMath.Abs(trace), extractWfPre, trace.Length-extractWfPost);
                                                loopCancelled = true;
                                                break;

                                            case enSpikeAlignment.Max:
                                            spikingFrame = FilterMath.ArgMax(trace, frame, Math.Min(frame + deadTimeTicks, trace.Length));
                                                break;

                                            case enSpikeAlignment.Min:
                                            spikingFrame = FilterMath.ArgMin(trace, frame, Math.Min(frame + deadTimeTicks, trace.Length));
                                                break;

                                            case enSpikeAlignment.MaxSlope:
                                            // The slope modes search the sample-to-sample
                                            // differences of the trace over the same window.
                                            spikingFrame = FilterMath.ArgMax(trace.Differences(), frame, Math.Min(frame + deadTimeTicks, trace.Length));
                                                break;

                                            case enSpikeAlignment.MinSlope:
                                            spikingFrame = FilterMath.ArgMin(trace.Differences(), frame, Math.Min(frame+ deadTimeTicks, trace.Length));
                                                break;

                                            default:
                                            spikingFrame = frame;
                                            break;
                                                   }

                                    // A spike is kept only when its full waveform window lies
                                    // inside the trace, even when no waveform is extracted. With
                                    // pre 10, post 20 and 1000 samples, spikingFrame must lie
                                    // between 10 and 979. Dropped spikes still consume the dead
                                    // time.
                                    if (spikingFrame - extractWfPre >= 0 &&
                                                       spikingFrame + extractWfPost < trace.Length)
                                               {
                                            // With From 1,000,000, tick 50 and spikingFrame 200,
                                            // the timestamp is 1,010,000.
                                            long eventTimestamp = from + (spikingFrame * tick);

                                            if (extractWaveform)
                                            {
                                                double[] eventWf = new double[extractWfPost + extractWfPre];

                                                // (eventTimestamp - from) / tick recovers
                                                // spikingFrame, so the copy covers frames from
                                                // spikingFrame - extractWfPre up to but excluding
                                                // spikingFrame + extractWfPost.
                                                Array.Copy(trace, ((eventTimestamp - from) / tick) - extractWfPre, eventWf, 0, extractWfPre + extractWfPost);
                                                frames.Add(new DataSpike(sensorID, eventTimestamp, eventWf));
                                            }
                                            else
                                            {
                                                frames.Add(new DataSpike(sensorID, eventTimestamp));
                                            }
                                               }

                                    // The dead time is counted from the crossing frame, not from
                                    // the aligned frame, so a spike aligned late in its window
                                    // leaves less than the dead time before the next test.
                                    frame += deadTimeTicks;
                                               }
                                else
                                           {
                                    frame++;
                                           }
                                       }
                            // sync concurrent threads
                            lock (detectedEvents)
                                       {
                                // Only sensors with at least one spike are added; a sensor ID seen
                                // twice in one call throws on Add.
                                if (frames.Count > 0)
                                {
                                    detectedEvents.Add(sensorID, frames);
                                    }
                                   }
                                }
                       }
                    );
                }

            return detectedEvents;
        }

          /// <summary>
          /// Detect spikes. Depending on the detection method, the threshold is either scaled by the trace's noise level or used as an absolute value.
          /// </summary>
          public Dictionary<int, List<DataSpike>> Process(Dictionary<int, DataBlock<double>> sensorData, CancellationToken cancellationToken, IProgress<int> progress)
        {
              // With Settings.Threshold 5 and a trace whose standard deviation is 3, Positive
              // fires above 15 under the Threshold method and above 5 under any other method.
              // Timing values are converted per block, and all other settings are read once per
              // block before its traces are scanned.
              Dictionary<int, List<DataSpike>> detectedEvents = new Dictionary<int, List<DataSpike>> ();

            // Avoid the settings in the inner loop by taking out lots of dependencies here.
            foreach (int roiID in sensorData.Keys)
                  {
                  long from = sensorData[roiID].Meta.From;
                  long tick = sensorData[roiID].Meta.Tick;

                      int deadTimeTicks   = Math.Max(1, (int)(Settings.DeadTime        / tick));
                      int extractWfPre    = (int)(Settings.PreDetectionInterval     / tick);
                      int extractWfPost   = (int)(Settings.PostDetectionInterval    / tick);

                      bool                extractWaveform     = Settings.ExtractWaveform;
                      enSpikeDetectionMethod detectionMethod  = Settings.SpikeDetectionMethod;
                      double              threshold           = Settings.Threshold;
                      enSpikePolarity     pol                 = Settings.Polarity;
                      enSpikeAlignment    align               = Settings.SpikeAlignment;
                      enNoiseMeasure      noiseMeasure        = Settings.NoiseMeasure;

                      // A new lock object per block; it serializes the Adds that this block's
                      // trace callbacks make to the shared result dictionary.
                      object peakListLock = new object();

                // Passed to AnalyzeAlongAxis without a handler, so the caller's progress receives
                // only the per-trace reports made in the callback.
                Progress<int> progressInternal = new Progress<int>();

                      // Progress reporting
                      int traces       = sensorData[roiID].Dims[(int)AxesDimensionOrder.Rows]*
                                         sensorData[roiID].Dims[(int)AxesDimensionOrder.Cols];
                      int traceCounter = 0;

                sensorData[roiID].AnalyzeAlongAxis((double[] trace, int col, int row) =>
                                                 {
                      int sensorID = sensorData[roiID].Meta.SensorID[col, row];

                      traceCounter++;
                      progress?.Report(100*traceCounter/traces);

                      // Calculate the trace's noise level
                      double noise = 0.0;

                                                     if (detectionMethod == enSpikeDetectionMethod.Threshold)
                                                     {
                                                         switch (noiseMeasure)
                                                         {
                                                             case enNoiseMeasure.StandardDeviation:
                                                                 noise = trace.Std();
                                                                 break;
                                                             case enNoiseMeasure.MedianAbsoluteDeviation:
                                                                 noise = trace.MedianAbsoluteDeviation() * 1.4826;
                                                                 break;
                                                             // An unhandled noise measure gives noise 0, so the
                                                             // level becomes 0 and, for Positive, every sample
                                                             // above zero counts as a crossing.
                                                             default:
                                                                 noise = 0.0;
                                                                 break;
                                                         }
                                                     }
                                                     else
                                                     {
                            noise = 1.0;
                                                     }

                      // now find the spikes
                      bool   aboveThreshold = false;

                      List<DataSpike> frames = new List<DataSpike>();

                                                     // This scan has no GlobalAbsoluteMax case; that
                                                     // setting falls to the default and aligns on the
                                                     // crossing frame.
                                                     for (int frame = 0; frame < trace.Length; )
                                                     {
                                                         switch (pol)
                                                         {
                              case enSpikePolarity.Positive:
                                  aboveThreshold = trace[frame] > threshold * noise;
                                                                 break;
                              case enSpikePolarity.Negative:
                                  aboveThreshold = trace[frame] < -threshold * noise;
                                                                 break;
                              case enSpikePolarity.Absolute:
                                  aboveThreshold = Math.Abs(trace[frame]) > threshold * noise;
                                                                 break;
                              default:
                                  aboveThreshold = false;
                                                                 break; 
                                                         }

                                                         if (aboveThreshold)
                                                         {
                                  int spikingFrame;

                                                             switch (align)
                                                             {
                                      case enSpikeAlignment.Crossing:
                                          spikingFrame = frame;
                                                                     break;
                                      case enSpikeAlignment.AbsoluteMax:
                                          spikingFrame = FilterMath.ArgMax(FilterMath.Abs(trace), frame, Math.Min(frame + deadTimeTicks, trace.Length));
                                                                     break;
                                      case enSpikeAlignment.Max:
                                          spikingFrame = FilterMath.ArgMax(trace, frame, Math.Min(frame + deadTimeTicks, trace.Length));
                                                                     break;
                                      case enSpikeAlignment.Min:
                                          spikingFrame = FilterMath.ArgMin(trace, frame, Math.Min(frame + deadTimeTicks, trace.Length));
                                                                     break;
                                      case enSpikeAlignment.MaxSlope:
                                          spikingFrame = FilterMath.ArgMax(trace.Differences(), frame, Math.Min(frame + deadTimeTicks, trace.Length));
                                                                     break;
                                      case enSpikeAlignment.MinSlope:
                                          spikingFrame = FilterMath.ArgMin(trace.Differences(), frame, Math.Min(frame+ deadTimeTicks, trace.Length));
                                                                     break;
                                      default:
                                          spikingFrame = frame;
                                          break;
                                                             }

                                  // Spikes whose waveform window would leave the trace are dropped
                                  // here too, whether or not a waveform is extracted.
                                  if (spikingFrame - extractWfPre >= 0 &&
                                                                 spikingFrame + extractWfPost < trace.Length)
                                                             {
                                      long spikeTimestamp = from + (spikingFrame * tick);

                                      if (extractWaveform)
                                                                 {
                                                                     double[] spikeWf = new double[extractWfPost + extractWfPre];

                                          Array.Copy(trace, ((spikeTimestamp - from) / tick) - extractWfPre, spikeWf, 0, extractWfPre + extractWfPost);

                                        frames.Add(new DataSpike(sensorID, spikeTimestamp, spikeWf));
                                      }
                                                                 else
                                                                 {
                                          frames.Add(new DataSpike(sensorID, spikeTimestamp));
                                      }
                                  }

                                  // Skips the dead time from the crossing frame whether or not the
                                  // spike was kept.
                                  frame += deadTimeTicks;
                              }
                                                         else
                                                         {
                                  frame++;
                              }
                          }

                          // sync concurrent threads
                          lock (peakListLock)
                          {
                              if (frames.Count > 0)
                              {
                                  detectedEvents.Add(sensorID, frames);
                                                         }
                                                     }
                                                 }, 0, progressInternal);
            }

            return detectedEvents;
        }

          /// <summary>
          /// Spike detecting with baseline monitoring. Using this detector, thresholds are monitored during MEA settle in some defined time slots.
          /// The thresholds are used from there on.
          /// </summary>
          public Dictionary<int, List<DataSpike>> Process(Dictionary<int, DataBlock<short>> packets, CancellationToken cancellationToken, IProgress<int> progress = null)
        {
            // From and Tick come from the first packet only; they drive the frame conversions and
            // the baseline resets for all packets. An empty dictionary throws on the index.
            int     id         = packets.Keys.ToList()[0];
            long    from       = packets[id].Meta.From;
            long    tick       = packets[id].Meta.Tick;

            // parameters
            bool                extractWaveform         = Settings.ExtractWaveform;
            enSpikeAlignment    align                   = Settings.SpikeAlignment;
            int                 extractWfPre            = (int)(Settings.PreDetectionInterval / tick);
            int                 extractWfPost           = (int)(Settings.PostDetectionInterval / tick);
            enSpikeDetectionMethod detectionMethod      = Settings.SpikeDetectionMethod;
            double              thresh                  = Settings.Threshold;
            int                 deadTicks               = Math.Max(1, (int)(Settings.DeadTime / tick));
            enSpikePolarity     pol                     = Settings.Polarity;
            enNoiseMeasure      noiseMeasure            = Settings.NoiseMeasure;
            enNoiseMeasureTiming noiseMeasureTiming     = Settings.NoiseMeasureTiming;
            long                noiseMeasureDuration    = Settings.NoiseMeasureDuration;
            long                noiseMeasureRepeat      = Settings.NoiseMeasureRepeatInterval;

            // reset the baseline noise measurements
            if (noiseMeasureTiming == enNoiseMeasureTiming.SingleInterval)
            {
                // SingleInterval restarts the baseline only after StartNoiseMeasure has raised the
                // flag, and uses this packet's From as the window start.
                if (startNoiseMeasure)
                {
                    noiseData.Clear();
                    noise.Clear();

                    startNoiseMeasureTimeStamp  = from;
                    startNoiseMeasure           = false;
                }
            }
            else if (noiseMeasureTiming == enNoiseMeasureTiming.RepeatInterval)
            {
                // RepeatInterval restarts the baseline when From is an exact multiple of the
                // repeat interval. With an interval of 10,000,000, a packet at 20,000,000 restarts
                // it and one at 20,000,050 does not. An interval of 0 throws
                // DivideByZeroException.
                if (from % noiseMeasureRepeat == 0)
                {
                    noiseData.Clear();
                    noise.Clear();

                    startNoiseMeasureTimeStamp = from;
                }
            }

            Dictionary<int, List<DataSpike>> detectedEvents = new Dictionary<int, List<DataSpike>> ();

            foreach (DataBlock<short> data in packets.Values)
            {
                data.AnalyzeAlongAxis((short[] trace, int col, int row) =>
                                      {
                          int sensorID = data.Meta.SensorID[col, row];

                          // compute noise threshold: mean + thresh * SD
                          double mean     = trace.Mean();
                          // The noise comes from this trace alone in Continuous timing, and
                          // otherwise from the accumulated baseline of this sensor.
                          double noise    = EstimateNoise(noiseMeasure, noiseMeasureTiming, noiseMeasureDuration, sensorID, data.Meta.From, trace);

                        // The thresholds form a band around the trace mean, and the short cast
                        // truncates toward zero: mean 2.4, threshold 5 and noise 3.1 give 17 and
                        // -13.
                        short slowThresholdPos = (short)(mean + thresh * noise);
                        short slowThresholdNeg = (short)(mean - thresh * noise);

                        // initialize algorithm's state variables
                        bool   aboveThreshold = false;

                        List<DataSpike> peakList = new List<DataSpike> ();

                        for (int frame = 0; frame < trace.Length; )
                        {
                            switch (pol)
                            {
                              case enSpikePolarity.Positive:
                                  aboveThreshold = trace[frame] > slowThresholdPos;
                                  break;
                              case enSpikePolarity.Negative:
                                  aboveThreshold = trace[frame] < slowThresholdNeg;
                                  break;
                              case enSpikePolarity.Absolute:
                                  // Absolute fires outside the band on either side.
                                  aboveThreshold = trace[frame] > slowThresholdPos || trace[frame] < slowThresholdNeg;
                                  break;
                              default:
                                  aboveThreshold = false;
                                  break; 
                            }

                          if (aboveThreshold)
                          {
                              // Alignment is delegated to AlignSpike, which has no
                              // GlobalAbsoluteMax case.
                              int spikeFrame = AlignSpike(align, frame, deadTicks, trace);

                              // The timestamp uses this packet's own From and Tick, not the first
                              // packet's.
                              long peakTimestamp = data.Meta.From + (spikeFrame * data.Meta.Tick);

                              if (extractWaveform)
                              {
                                  // Only waveform extraction checks that the window fits; without
                                  // extraction, spikes near the trace edges are kept.
                                  if (spikeFrame - extractWfPre >= 0 && spikeFrame + extractWfPost < trace.Length)
                                  {
                                    double[] spikeWf = new double[extractWfPost + extractWfPre];

                                    // Array.Copy widens the short samples to double while copying
                                    // them into spikeWf.
                                    Array.Copy(trace, spikeFrame - extractWfPre, spikeWf, 0, (extractWfPre+extractWfPost));

                                    // Copy/multiply data, since putting it into DataSpike needs to get multiplied.
                                    spikeWf = spikeWf.Multiply(data.Meta.ConversionFactor[col, row]);

                                    peakList.Add(new DataSpike(sensorID, peakTimestamp, spikeWf));
                                  }
                              }
                              else
                              {
                                  peakList.Add(new DataSpike(sensorID, peakTimestamp));
                              }

                              frame += deadTicks;
                          }
                          else
                          {
                              frame++;
                          }
                      }

                      // sync concurrent threads
                      lock (spikeContainerAccess)
                      {
                        if (peakList.Count > 0)
                        {
                            // Adds under spikeContainerAccess; a sensor ID repeated across packets
                            // throws on Add.
                            detectedEvents.Add(sensorID, peakList);
                        }
                      }
                  }
                  , 0, progress
                  );
            }

            return detectedEvents;
        }

        #endregion

          /// <summary>
          /// Continuous timing measures only the current trace. The other modes work under the
          /// lock: while the packet starts at most noiseMeasureDuration after the window start, or
          /// while the sensor has no value yet, they append the trace to the sensor's stored
          /// samples and recompute the noise over all of them. Later packets reuse the stored
          /// value. With a window start of 0 and a duration of 1,000,000, packets at 0, 500,000 and
          /// 1,000,000 update the baseline and one at 1,000,050 does not.
          /// </summary>
          private double EstimateNoise(enNoiseMeasure noiseMeasure, enNoiseMeasureTiming noiseMeasureTiming, long noiseMeasureDuration, int sensorID, long dataFrom, short[] trace)
        {
              double noiseLevel = 0.0;

              if (noiseMeasureTiming == enNoiseMeasureTiming.Continuous)
              {
                  switch (noiseMeasure)
                  {
                      case enNoiseMeasure.StandardDeviation:
                          noiseLevel = trace.Std();
                          break;

                      case enNoiseMeasure.MedianAbsoluteDeviation:
                          noiseLevel = trace.MedianAbsoluteDeviation()*1.4826;
                          break;

                      default:
                          noiseLevel = 0.0;
                          break;
                  }
              }
              else
              {
                  lock (noiseContainerAccess)
                  {
                      if (dataFrom - startNoiseMeasureTimeStamp <= noiseMeasureDuration || !noise.ContainsKey(sensorID))
                      {
                          if (!noiseData.ContainsKey(sensorID))
                          {
                              noiseData.Add(sensorID, new List<short> ());
                              // The placeholder 0 is replaced by the switch below within the same
                              // locked block.
                              noise.Add(sensorID, 0);
                          }

                          noiseData[sensorID].AddRange(trace);

                          switch (noiseMeasure)
                          {
                              case enNoiseMeasure.StandardDeviation:
                                  noise[sensorID] = noiseData[sensorID].ToArray().Std();
                                  break;

                              case enNoiseMeasure.MedianAbsoluteDeviation:
                                  noise[sensorID] = noiseData[sensorID].ToArray().MedianAbsoluteDeviation()*1.4826;
                                  break;

                              default:
                                  noise[sensorID] = 0.0;
                                  break;
                          }
                      }

                      noiseLevel = noise[sensorID];
                  }
              }

              return noiseLevel;
        }

          /// <summary>
          /// Uses the same alignment as the inline switches of the other overloads: the search
          /// window starts at the crossing frame and spans deadTicks frames, clipped at the trace
          /// end. Unknown modes return the crossing frame.
          /// </summary>
          private int AlignSpike(enSpikeAlignment align, int frame, int deadTicks, short[] trace)
        {
              int spikeFrame;

              switch (align)
              {
                  case enSpikeAlignment.Crossing:
                      spikeFrame = frame;
                      break;
                  case enSpikeAlignment.AbsoluteMax:
                      spikeFrame = FilterMath.ArgMax(FilterMath.Abs(trace), frame, Math.Min(frame + deadTicks, trace.Length));
                      break;
                  case enSpikeAlignment.Max:
                      spikeFrame = FilterMath.ArgMax(trace, frame, Math.Min(frame + deadTicks, trace.Length));
                      break;
                  case enSpikeAlignment.Min:
                      spikeFrame = FilterMath.ArgMin(trace, frame, Math.Min(frame + deadTicks, trace.Length));
                      break;
                  case enSpikeAlignment.MaxSlope:
                      spikeFrame = FilterMath.ArgMax(trace.Differences(), frame, Math.Min(frame + deadTicks, trace.Length));
                      break;
                  case enSpikeAlignment.MinSlope:
                      spikeFrame = FilterMath.ArgMin(trace.Differences(), frame, Math.Min(frame+ deadTicks, trace.Length));
                      break;
                  default:
                      spikeFrame = frame;
                      break;
              }

              return spikeFrame;
        }
    }
}
