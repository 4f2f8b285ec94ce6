/*
 * Subtracts stored per-pixel offsets from raw sensor data. Set copies an offset grid for a chip
 * region. Get looks up one offset, either by grid column and row or by sensor ID, which is mapped
 * to a grid position through SettingsCMosMea. CorrectFrame, CorrectTrace and CorrectSpikes build
 * new outputs from those lookups. CorrectFrame and CorrectSpikes also scale each offset by the
 * conversion factor of the matching region in SensorRois. So Set, SensorRois and SettingsCMosMea
 * need to be assigned before correcting. While Resetting is true, CorrectFrame and both
 * CorrectTrace overloads hand their input back untouched.
 */
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;

using Branelor.CMOS.DeviceSettings;
using Branelor.DataStream;
using Branelor.Hdf5.FileIO;
using MathNet.Numerics.Statistics;

namespace Branelor.CMOS.Tools
{
    public class OffsetCorrection
    {
        /// <summary>
        /// Region that Get tests positions against; Set replaces it together with the offset grid.
        /// </summary>
        private Frame chipRegion = new Frame(1,1,1,1);

        /// <summary>
        /// Offsets indexed [x, y] relative to chipRegion's Left and Top, not absolute chip
        /// coordinates.
        /// </summary>
        private short[,] data { get; set; }
        public SettingsCMOSMea SettingsCMosMea { get; set; }
        private Dictionary<int, InfoFrame> sensorRois;

        public Dictionary<int, InfoFrame> SensorRois
        {
            get { return sensorRois; }
            set { sensorRois = value; }
        }

        public bool Resetting { get; set; }
        /// <summary>
        /// Copies element by element into a fresh array, so later edits to the caller's array do
        /// not reach the stored offsets; offsets must hold at least Width by Height values, e.g. a
        /// 3 by 2 region copies six entries.
        /// </summary>
        public void Set(Frame chipRegion, short[,] offsets)
        {
            this.chipRegion = chipRegion;
            data = new short[chipRegion.Width, chipRegion.Height];
            for (int x = 0; x < chipRegion.Width; x++)
            {
                for (int y = 0; y < chipRegion.Height; y++)
                {
                    this.data[x,y] = offsets[x,y];
                }
            }
        }

        public OffsetCorrection()
        {
            Resetting = false;
        }

        /// <summary>
        /// Only packets whose key is in SensorRois appear in the result; other packets are dropped,
        /// not passed through. Each chunk's samples are taken to follow the region column by
        /// column, x outer and y inner, matching counter c.
        /// </summary>
        public Dictionary<int, RawDataPacket<int>> CorrectFrame(Dictionary<int, RawDataPacket<int>> dataPackets)
        {
            if (Resetting)
            {
                return dataPackets;
            }

            Dictionary<int, RawDataPacket<int>> corrected = new Dictionary<int, RawDataPacket<int>>();

            foreach (int id in dataPackets.Keys)
            {
                if (SensorRois.ContainsKey(id))
                {
                    InfoFrame roi = SensorRois[id];
                    Dictionary<int, DataChunk<int>> chunk = new Dictionary<int, DataChunk<int>>();
                    for (int i = 0; i < dataPackets[id].Data.Count; i++)
                    {
                        DataChunk<int> dataChunk = dataPackets[id].Data[i];
                        int[] data = new int[roi.Frame.Width * roi.Frame.Height];
                        int c=0;
                        for (int x = roi.Frame.Left; x <= roi.Frame.Right; x++)
                        {
                            for (int y = roi.Frame.Top; y <= roi.Frame.Bottom; y++)
                            {
                                // The scaled offset is truncated toward zero by the int cast:
                                // offset 10 with factor 1.25 gives 12.5, subtracted as 12.
                                int offset = (int)(Get(x,y)*roi.GetSensorConversionFactor(x, y));
                                data[c] = dataChunk.Data[c] - offset;
                                c++;
                            }

                        }
                        // ID, timestamp and Last flag carry over; only the sample array is
                        // replaced.
                        DataChunk<int> c_dataChunk = new DataChunk<int>(dataChunk.ID, dataChunk.TimeStamp, dataChunk.Last, data);
                        chunk.Add(i, c_dataChunk);
                    }
                    corrected.Add(id, new RawDataPacket<int>(dataPackets[id].From,dataPackets[id].To,chunk));
                }
            }
            return corrected;
        }
        /// <summary>
        /// The subtraction is done in int, so out-of-range results are clamped instead of wrapping:
        /// sample -32000 with offset 1000 gives -33000, stored as -32768.
        /// </summary>
        public DataChunk<short> CorrectTrace(DataChunk<short> trace)
        {
            if (Resetting)
            {
                return trace;
            }
            short offset = Get(trace.ID);
            short[] data = new short[trace.Data.Length];
            for (int i = 0; i < trace.Data.Length; i++)
            {
                if(trace.Data[i]-offset>short.MaxValue)
                {
                    data[i] = short.MaxValue;
                }
                    else if(trace.Data[i]-offset<short.MinValue)
                {
                    data[i] = short.MinValue;
                }
                else
                data[i] = (short)(trace.Data[i] - offset);
            }
            return new DataChunk<short>(trace.ID, trace.TimeStamp, trace.Last, data);
        }

        /// <summary>
        /// Same clamping as the DataChunk overload, expressed with Min and Max; while Resetting,
        /// the caller's own array instance comes back, otherwise a new one.
        /// </summary>
        public short[] CorrectTrace(int sensorID, short[] trace)
        {
            if (Resetting)
            {
                return trace;
            }
            short[] correctedTrace = new short[trace.Length];
            short offset = Get(sensorID);
            for (int i = 0; i < trace.Length; i++)
            {
                correctedTrace[i] = (short)System.Math.Max(short.MinValue, System.Math.Min(short.MaxValue, trace[i] - offset));
            }
            return correctedTrace;
        }

        /// <summary>
        /// Each sensor takes the first region, in dictionary enumeration order, whose frame
        /// contains its grid position. Sensors outside every region keep their original spike list
        /// instance. Resetting is not consulted here.
        /// </summary>
        public Dictionary<int, List<DataSpike>> CorrectSpikes(Dictionary<int, List<DataSpike>> spikes)
        {
            Dictionary<int, List<DataSpike>> correctedSpikes = new Dictionary<int, List<DataSpike>>();
            foreach(var sensorID in spikes.Keys)
            {
                var x = SettingsCMosMea.GetSensorInfo(sensorID).GridX;
                var y = SettingsCMosMea.GetSensorInfo(sensorID).GridY;
                int roiID = 0;
                bool roiFound = false;
                List<DataSpike> correctedTrace = new List<DataSpike>();
                foreach (var id in sensorRois.Keys)
                {
                    if (sensorRois[id].Frame.Containes(x,y))
                    {
                        roiID = id;
                        roiFound = true;
                        break;
                    }
                }
                if (!roiFound)
                {
                    correctedSpikes.Add(sensorID, spikes[sensorID]);
                    continue;
                }
                // Unlike CorrectFrame, the scaled offset stays a double, so offset 10 with factor
                // 1.25 subtracts the full 12.5.
                double offset = Get(x, y)*sensorRois[roiID].GetSensorConversionFactor(x,y);
                foreach(var spike in spikes[sensorID])
                {
                    double[] waveform = new double[spike.Waveform.Length];
                    for(int i=0; i<spike.Waveform.Length; i++)
                    {
                        waveform[i] = spike.Waveform[i] - offset;
                    }
                    correctedTrace.Add(new DataSpike(spike.SensorID, spike.TimeStamp, waveform));
                }
                correctedSpikes.Add(sensorID, correctedTrace);
            }
            return correctedSpikes;
        }
        public short Get(int sensorID)
        {
            int x = this.SettingsCMosMea.GetSensorInfo(sensorID).GridX;
            int y = this.SettingsCMosMea.GetSensorInfo(sensorID).GridY;
            return Get(x,y);
        }
        /// <summary>
        /// Positions outside chipRegion get 0, meaning no correction; inside, e.g. Left 10 and Top
        /// 5, column 12 row 7 reads data[2, 2].
        /// </summary>
        public short Get(int column, int row)
        {
            if (!chipRegion.Containes(column, row))
            {
                return 0;
            }
            else
            {
                int x = column - this.chipRegion.Left;
                int y = row - this.chipRegion.Top;
                return this.data[x, y];
            }
        }
    }
}
