/*
 * Builds a packet of per-sensor sample arrays for each region of interest in the settings, taking
 * the samples from whichever incoming data block covers each sensor. Process holds a lock on
 * Settings.UpdateSettings for the whole pass. It then walks every sensor of every ROI against
 * every block and returns one RawDataPacket per ROI key.
 */
using Branelor.CMOS.Base;
using Branelor.CMOS.DeviceSettings;
using Branelor.DataStream;
using Branelor.MathTools;
using MathNet.Numerics.LinearAlgebra.Double;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Branelor.CMOS.Tools
{
    public class TraceExtractor
    {
        public SettingsTraceExtractor Settings { get; private set; }

        public TraceExtractor()
        {
            Settings = new SettingsTraceExtractor();
        }

        public Dictionary<int, RawDataPacket<T>> Process<T>(Dictionary<int, DataBlock<T>> packet, CancellationToken cancellationToken, IProgress<int> progress = null) where T:struct
        {
            Dictionary<int, RawDataPacket<T>> data = new Dictionary<int, RawDataPacket<T>>();

            lock (Settings.UpdateSettings)
            {
                // These are overwritten by every block visited, so each ROI packet gets the range
                // of the last block checked; they stay -1 only until a block is first visited.
                long from = -1;
                long to = -1;

                foreach (int roi in Settings.Rois.Keys)
                {
                    Dictionary<int, DataChunk<T>> chunk = new Dictionary<int, DataChunk<T>>(); 

                    foreach (InfoSensor sensor in Settings.Rois[roi])
                    {
                        foreach(DataBlock<T> block in packet.Values)
                        {
                            from = block.Meta.From;
                            to = block.Meta.To;

                            // Only a block whose region holds the sensor's grid position gives
                            // samples.
                            if(block.Meta.Region.Containes(sensor.GridX, sensor.GridY))
                            {
                                // This maps grid coordinates to block-local ones: a sensor at
                                // GridX 12 in a block whose Left is 10 reads column 2.
                                int x = sensor.GridX - block.Meta.Region.Left;
                                int y = sensor.GridY - block.Meta.Region.Top;

                                T[] samples = block.Get(x, y);
                                DataChunk<T> cc = new DataChunk<T>(sensor.ID, from, false, samples);
                                // This throws if the same sensor ID arrives twice, for example
                                // when two blocks both contain the sensor.
                                chunk.Add(sensor.ID, cc);
                            }
                        }
                        
                    }
                    data.Add(roi, new RawDataPacket<T>(from, to, chunk));
                }
            }

            return data;
        }
    }
}
