/*
 * Simulates a recording device: a timer raises EvtData once per dispatch interval, and a
 * subscriber then pulls sensor frames, auxiliary samples, digital words and STG sideband words for
 * that interval through the Get methods. Noise frames and auxiliary samples are computed once,
 * when ROIs or channels are set, and the same buffers are handed out on every call. Sinus and
 * spike frames and the digital and sideband packets are built per call. SetSensorROIs must run
 * before GetFrameData, because it also sets the chip geometry and frame count used there.
 * ConversionFactor must be nonzero before ROIs or auxiliary channels are set, since both divide by
 * it in integer arithmetic. The sinus time stamp is shared: Start and SetAuxiliaryChannels reset
 * it, and GetFrameData advances it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Branelor.DataStream;
using Branelor.CMOS.DeviceSettings;
using Timer = System.Threading.Timer;

namespace Branelor.CMOS.Device
{
    class DataSimulator
    {
        /// <summary>
        /// Raised on a thread-pool thread while lockObject is held, so Stop blocks until a running
        /// handler returns.
        /// </summary>
        public event Action EvtData;

        public int Resolution { get; set; }         // IN sensor ADC steps / µV
        public long ConversionFactor { get; set; }  // OUT µV / ADC steps

        public long NoisePeak2Peak { get; set; }        // [µV]
        public long SignalPeak2Peak { get; set; }       // [µV]
        public long SignalPeriode { get; set; }         // [ns]
        public enSimulatorSignalType FrameSignalType { get; set; }

        public long TickDispatch { get; set; }              // [ns]
        public long TickFrames { get; set; }                // [ns]
        public long TickChannels { get; set; }              // [ns]
        
        public enSimulatorSignalType AuxiliarySignalType { get; set; }

        /// <summary>
        /// Spike shape in units of the signal peak; AddSpike scales one entry per frame.
        /// </summary>
        private double[] spikeTemplate = new double[] {
			-0.1, -0.3, -0.7, -0.5, -0.3, -0.1, 0.2, 0.3, 0.2, 0.1
		};

        /// <summary>
        /// Volatile because Stop reads it before taking the lock, and the timer callback reads it
        /// on another thread.
        /// </summary>
        private volatile bool running;
        private object lockObject = new object();
        private Timer timerData;
        private Dictionary<int, InfoFrame> sensorROIs;
        private Dictionary<int, InfoChannel> auxiliaryChannels;
        private Dictionary<int, InfoChannel> digitalChannels;
        private Dictionary<int, InfoChannel> stgSidebandChannels;

        private int chipSensorsX;
        private int chipSensorsY;
        private int xOffset;
        private int yOffset;

        /// <summary>
        /// Frames per dispatch, computed as TickDispatch / TickFrames; the defaults give 100000 /
        /// 50 = 2000.
        /// </summary>
        private int framesPerTimerTick;
        private int auxiliaryChannelSamplesPerTimerTick;

        /// <summary>
        /// Nanosecond time of the next sinus frame. It carries over between calls, so the wave
        /// continues from packet to packet.
        /// </summary>
        private long timeStamp;

        /// <summary>
        /// Per stream, holds one short array per frame and one entry per selected sensor.
        /// </summary>
        private Dictionary<int, short[][]> frameNoiseData = new Dictionary<int, short[][]>();
        private Dictionary<int, int[]> auxiliaryChannelData = new Dictionary<int, int[]>();
        /// <summary>
        /// Count the packets dispatched since Start, and decide which packets carry the periodic
        /// pulses.
        /// </summary>
        private long digitalChannelPacketCounter;
        private long stgSidebandChannelPacketCounter;

        public DataSimulator()
        {
            TickDispatch = 100 * 1000;          // 100µs
            TickFrames = 50;                    // 50ns
            TickChannels = 50;                  // 50ns

            NoisePeak2Peak = 100 * 1000;        // µV
            SignalPeak2Peak = 1000 * 1000;      // µV    abs(1000000) just for calibration
            SignalPeriode = 200 * 1000;         // 5kHz  ns 

            sensorROIs = new Dictionary<int, InfoFrame>();
            auxiliaryChannels = new Dictionary<int, InfoChannel>();
            digitalChannels = new Dictionary<int, InfoChannel>();
            stgSidebandChannels = new Dictionary<int, InfoChannel>();

            FrameSignalType = enSimulatorSignalType.Noise;
            AuxiliarySignalType = enSimulatorSignalType.Noise;
        }

        /// <summary>
        /// ROIs für die Sensorkanäle einstellen
        /// </summary>
        /// <param name="sensorROIs"></param>
        public void SetSensorROIs(Dictionary<int, InfoFrame> sensorROIs)
        {
            // While running, the timer is stopped so that no tick sees the buffers half rebuilt.
            // The restart also resets the packet counters and the time stamp.
            if (running)
            {
                Stop();
                this.sensorROIs = sensorROIs;
                CreateFramePacketNoise();
                Start();
            }
            else
            {
                this.sensorROIs = sensorROIs;
                CreateFramePacketNoise();
            }
        }

        /// <summary>
        /// Auxiliary Channels
        /// </summary>
        /// <param name="channels"></param>
        public void SetAuxiliaryChannels(Dictionary<int, InfoChannel> channels)
        {
            // Rebuilding the auxiliary buffer also resets the shared sinus time stamp to 0.
            auxiliaryChannels = channels;
            CreateAuxiliaryChannelPacket();
        }


        /// <summary>
        /// Digital Channels
        /// </summary>
        /// <param name="channels"></param>
        public void SetDigitalChannel(Dictionary<int, InfoChannel> channels)
        {
            // Read afresh on every GetDigitalData call, so no buffer is prepared here.
            digitalChannels = channels;
        }


        /// <summary>
        /// STG Sideband Channels
        /// </summary>
        /// <param name="channels"></param>
        public void SetStgSidebandChannel(Dictionary<int, InfoChannel> channels)
        {
            stgSidebandChannels = channels;
        }

        #region Sensor
        /// <summary>
        /// Den Sensor-Frame-Buffer abholen
        /// </summary>
        /// <returns></returns>
        public Dictionary<int, short[][]> GetFrameData()
        {
            // Returns the same dictionary on each call, so every dispatch repeats identical noise.
            if (FrameSignalType == enSimulatorSignalType.Noise)
                return this.frameNoiseData;
            
            else if (FrameSignalType == enSimulatorSignalType.Sinus)
            {
                Dictionary<int, short[][]> frameData = new Dictionary<int, short[][]>();
                foreach (int streamID in sensorROIs.Keys)
                {
                    InfoFrame inf = sensorROIs[streamID];
                    List<Branelor.DataStream.Location> selectedSensors = inf.GetSelectedSensors();

                    // Peak in ADC steps. With ConversionFactor 100, the default 1000000 gives
                    // 10000, and AddSinus uses this as the sine's amplitude.
                    double signalMax = ((double)SignalPeak2Peak / (double)ConversionFactor);
                    // Radians per nanosecond. At 200000 ns per period and 50 ns frames, one period
                    // spans 4000 frames, which is two default packets.
                    double sinusFactor = 2.0 * Math.PI * (1.0 / (double)SignalPeriode);

                    frameData.Add(streamID, new short[framesPerTimerTick][]);
                    for (int i = 0; i < framesPerTimerTick; i++)
                    {
                        frameData[streamID][i] = new short[selectedSensors.Count];

                        // One value per frame is written to every sensor of the ROI. The time
                        // stamp advances across all streams in turn, so a second stream continues
                        // where the first stopped.
                        short value = AddSinus(timeStamp, signalMax, sinusFactor);
                        timeStamp += TickFrames;

                        int cntSelData = 0;
                        // Walks the sensor grid column by column, starting at 1 and stepping by
                        // the spacing. It fills, in order, each point inside Frame (bounds
                        // inclusive), and that count must not exceed selectedSensors.Count.
                        for (int x = 1; x <= chipSensorsX; x += xOffset)
                        {
                            for (int y = 1; y <= chipSensorsY; y += yOffset)
                            {
                                if (x >= inf.Frame.Left && x <= inf.Frame.Right && y >= inf.Frame.Top && y <= inf.Frame.Bottom)
                                {
                                    frameData[streamID][i][cntSelData] = value;
                                    cntSelData++;
                                }
                            }
                        }
                    }
                }
                return frameData;
            }
            else if( FrameSignalType == enSimulatorSignalType.Spike )
            {
                Random rnd = new Random();
                // Next(10) yields 0 to 9, so 7 of 10 calls carry a spike. The rest fall through to
                // the plain noise buffer.
                if( rnd.Next(10) > 2)
                {
                    Random rnd2 = new Random();
                    List<bool> n1Data = new List<bool>();
                    List<bool> n2Data = new List<bool>();
                    // 16 on/off flags per group: n1 is on only for 9 (1 in 10), and n2 is on for 6
                    // to 9 (4 in 10).
                    for (int i = 0; i < 16; i++)
                    {
                        n1Data.Add(rnd2.Next(10) > 8);
                        n2Data.Add(rnd2.Next(10) > 5);
                    }
                    Dictionary<int, short[][]> frameData = new Dictionary<int, short[][]>();

                    // The spike starts at a frame from 0 to 99 and spans the template's 10 frames.
                    int spikeStartFrame = rnd.Next(100);
                    int spikeEndFrame = spikeStartFrame + spikeTemplate.Length;

                    foreach (int streamID in sensorROIs.Keys)
                    {
                        InfoFrame inf = sensorROIs[streamID];
                        List<Branelor.DataStream.Location> selectedSensors = inf.GetSelectedSensors();

                        
                        double signalMax = ((double)SignalPeak2Peak / (double)ConversionFactor);
                        

                        frameData.Add(streamID, new short[framesPerTimerTick][]);
                        for (int i = 0; i < framesPerTimerTick; i++)
                        {
                            frameData[streamID][i] = new short[selectedSensors.Count];
                            // Starts from the noise frame, copying 2 bytes per short. For this to
                            // work, frameNoiseData must hold this stream with the same sensor
                            // count.
                            System.Buffer.BlockCopy(frameNoiseData[streamID][i], 0, frameData[streamID][i], 0, selectedSensors.Count * 2);
                            
                            // Per-frame counters that pick the next flag in n1Data and n2Data for
                            // the sensors of each 4×4 block.
                            int nWell = 0;
                            int wells = 0;
                            // The strict bounds select frames start+1 to start+9, so spikeIndex
                            // runs from 1 to 9.
                            if (i > spikeStartFrame && i < spikeEndFrame)
                            {
                                

                                int cntSelData = 0;
                                for (int x = 1; x <= chipSensorsX; x += xOffset)
                                {
                                    for (int y = 1; y <= chipSensorsY; y += yOffset)
                                    {
                                        if (x >= inf.Frame.Left && x <= inf.Frame.Right && y >= inf.Frame.Top && y <= inf.Frame.Bottom)
                                        {
                                            // Since x runs in the outer loop, sensor (1,4) is
                                            // visited before the x=20 block, while nWell is still
                                            // 0. It therefore shares n1Data[0].
                                            if (y == 4 && x == 1)
                                            {
                                                if (n1Data[nWell])
                                                    frameData[streamID][i][cntSelData] += AddSpike(i, signalMax, i - spikeStartFrame);
                                            }

                                            // Block x 20–23, y 10–13. With spacing 1 it holds 16
                                            // grid points, one per n1Data entry.
                                            if (y >= 10 && y < 10 + 4 && x >= 20 && x < 20 + 4)
                                            {
                                                if (n1Data[nWell])
                                                    frameData[streamID][i][cntSelData] += AddSpike(i, signalMax, i - spikeStartFrame);
                                                nWell++;
                                            }
                                            // Second block, x 30–33, y 50–53, driven by n2Data.
                                            if (y >= 50 && y < 50 + 4 && x >= 30 && x < 30 + 4)
                                            {
                                                if (n2Data[wells])
                                                    frameData[streamID][i][cntSelData] += AddSpike(i, signalMax, i - spikeStartFrame);
                                                wells++;
                                            }


                                            cntSelData++;
                                        }
                                    }
                                }
                            }


                        }
                    }
                    return frameData;
                }
                
                
            }
            // Reached for the other signal types, and for spike calls that drew no spike.
            return this.frameNoiseData;
        }

        /// <summary>
        /// Den digitalen Buffer abholen
        /// </summary>
        /// <returns></returns>
        public Dictionary<int, uint[]> GetDigitalData()
        {
            // Built anew on each call, and each call counts as one packet.
            return CreateDigitalChannelPacket();
        }


        /// <summary>
        /// Den STG sideband Buffer abholen
        /// </summary>
        /// <returns></returns>
        public Dictionary<int, uint[]> GetStgSidebandData()
        {
            return CreateStgSidebandChannelPacket();
        }


        /// <summary>
        /// Die Kanäle abholen
        /// </summary>
        /// <returns></returns>
        public Dictionary<int, int[]> GetAuxiliaryData()
        {
            return this.auxiliaryChannelData;
        }


        /// <summary>
        /// Einzelne Datenkanäle erstellen
        /// </summary>
        private Dictionary<int, uint[]> CreateStgSidebandChannelPacket()
        {
            Dictionary<int, uint[]> channelData = new Dictionary<int, uint[]>();
            foreach (int streamID in stgSidebandChannels.Keys)
            {
                InfoChannel inf = stgSidebandChannels[streamID];
                // One word per channel tick within a dispatch interval, for example 100000 / 50 =
                // 2000.
                channelData.Add(streamID, new uint[(int)(this.TickDispatch / inf.Tick)]);
                int i = 0;
                for (long tick = 0; tick < this.TickDispatch; tick += inf.Tick)
                {
                    channelData[streamID][i] = (uint)0;
                    // Every 20th packet (counter 0, 20, 40, …) sets bit 0 for ticks from 1000 up
                    // to 6000 ns. With a 50 ns tick, those are words 20 to 119.
                    if ((this.stgSidebandChannelPacketCounter % 20) == 0 && tick >= 1 * 1000 && tick < 6 * 1000)
                        channelData[streamID][i] += 1;
                    i++;
                }
            }
            this.stgSidebandChannelPacketCounter++;
            return channelData;
        }


        /// <summary>
        /// Einzelne Datenkanäle erstellen
        /// </summary>
        private Dictionary<int, uint[]> CreateDigitalChannelPacket()
        {
            Random rnd = new Random();
            
            Dictionary<int, uint[]> channelData = new Dictionary<int, uint[]>();
            foreach (int streamID in digitalChannels.Keys)
            {
                InfoChannel inf = digitalChannels[streamID];
                // Result keys are the channel keys plus one.
                int id = streamID +1;
                channelData.Add(id, new uint[(int)(this.TickDispatch / inf.Tick)]);
                // Dummydata -> Timer Data
                bool doSig_1 = rnd.Next(1000) <= 50;
                bool doSig_2 = rnd.Next(1000) <= 50;
                bool doSig_3 = rnd.Next(1000) <= 50;
                int i = 0;
                for (long tick = 0; tick < this.TickDispatch; tick += inf.Tick)
                {
                    channelData[id][i] = (uint)0;
                    // Bit 0 pulses on packets 0, 50, 100, … and bit 1 on packets 30, 80, …. For
                    // counters below 30 the remainder is negative and nonzero, so bit 1 stays
                    // clear there.
                    if( (this.digitalChannelPacketCounter % 50 )==0 && tick>=1 * 1000 && tick < 6*1000)
                        channelData[id][i] += 1;
                    if ((this.digitalChannelPacketCounter - 30) % 50 == 0 && tick >= 1 * 1000 && tick < 6 * 1000)
                        channelData[id][i] += 2;
                    if(doSig_1 && tick >= 0 && tick < 5 * 1000)
                        channelData[id][i] += 4;
                    if (doSig_2 && tick >= 0 && tick < 5 * 1000)
                        channelData[id][i] += 8;
                    if (doSig_3 && tick >= 0 && tick < 5 * 1000)
                        channelData[id][i] += 16;

                    i++;
                }
            }
            this.digitalChannelPacketCounter++;
            return channelData;
        }

        /// <summary>
        /// Einzelne Datenkanäle erstellen
        /// </summary>
        private void CreateAuxiliaryChannelPacket()
        {
            Random rnd = new Random();
            this.auxiliaryChannelData = new Dictionary<int, int[]>();
            // Also restarts the sinus time stamp shared with GetFrameData.
            this.timeStamp = 0;

            foreach (int streamID in auxiliaryChannels.Keys)
            {
                this.auxiliaryChannelSamplesPerTimerTick = (int)(this.TickDispatch / this.TickChannels);

                // Uses integer division. Next's upper bound is exclusive, so samples fall between
                // -noise and noise-1. With a signal type other than Noise, the array stays at
                // zero.
                int noise = (int)(NoisePeak2Peak / ConversionFactor);

                this.auxiliaryChannelData.Add(streamID, new int[this.auxiliaryChannelSamplesPerTimerTick]);
                for (int i = 0; i < this.auxiliaryChannelSamplesPerTimerTick; i++)
                {
                    if (this.AuxiliarySignalType == enSimulatorSignalType.Noise)
                        this.auxiliaryChannelData[streamID][i] = rnd.Next(-noise, noise);
                }
            }
        }

        /// <summary>
        /// Einzelne Sensor Frame Kanäle erstellen
        /// </summary>
        private void CreateFramePacketNoise()
        {
            // The geometry fields are overwritten per stream. With several ROIs, the last one's
            // width, height and spacing stay in place for GetFrameData.
            Random rnd = new Random();
            this.frameNoiseData = new Dictionary<int, short[][]>();
            foreach (int streamID in sensorROIs.Keys)
            {
                InfoFrame inf = sensorROIs[streamID];
                this.chipSensorsX = inf.ReferenceFrame.Width;
                this.chipSensorsY = inf.ReferenceFrame.Height;
                this.xOffset = inf.SensorSpacing;
                this.yOffset = inf.SensorSpacing;

                this.framesPerTimerTick = (int)(this.TickDispatch / this.TickFrames);
                
                
                List<Branelor.DataStream.Location> selectedSensors = inf.GetSelectedSensors();

                // The cast to short keeps only the low 16 bits, so quotients above 32767 wrap.
                short noise = (short)(NoisePeak2Peak / ConversionFactor);
                short maxValue = (short)(SignalPeak2Peak / ConversionFactor);


                this.frameNoiseData.Add(streamID, new short[this.framesPerTimerTick][]);
                for (int i = 0; i < this.framesPerTimerTick; i++)
                {
                    this.frameNoiseData[streamID][i] = new short[selectedSensors.Count];

                    int cntSelData = 0;
                    for (int x = 1; x <= this.chipSensorsX; x += this.xOffset)
                    {
                        for (int y = 1; y <= this.chipSensorsY; y += this.yOffset)
                        {
                            if (x >= inf.Frame.Left && x <= inf.Frame.Right && y >= inf.Frame.Top && y <= inf.Frame.Bottom)
                            {
                                // Sensors (1,1), (1,2) and (1,3) hold the fixed levels -max, 0 and
                                // +max in every frame. All other sensors get random noise.
                                if (y == 1 && x == 1)
                                    this.frameNoiseData[streamID][i][cntSelData] = (short)(-maxValue);
                                else if (y == 2 && x == 1)
                                    this.frameNoiseData[streamID][i][cntSelData] = (short)0;
                                else if (y == 3 && x == 1)
                                    this.frameNoiseData[streamID][i][cntSelData] = (short)maxValue;
                                else
                                    this.frameNoiseData[streamID][i][cntSelData] = (short)rnd.Next(-noise, noise);

                                cntSelData++;
                            }
                        }
                    }
                }
            }
        }
        #endregion


        public void Start()
        {
            lock (this.lockObject)
            {
                // Resets the packet counters and the time stamp, so the pulses and the sine
                // restart from their first packet.
                this.digitalChannelPacketCounter = 0;
                this.stgSidebandChannelPacketCounter = 0;
                this.timeStamp = 0;
                timerData = new Timer(OnTimerDataTick);
                // Due time 0 gives a first tick at once. The period argument is TickDispatch /
                // 1000, which Timer.Change reads as milliseconds; this is 100 for the default.
                timerData.Change(0, (int)(this.TickDispatch / 1000));
                // Set under the lock, so a callback that fires at once waits for the lock and then
                // sees running true.
                this.running = true;
            }
        }

        public void Stop()
        {
            if (this.running)
            {
                lock (this.lockObject)
                {
                    if (this.timerData != null)
                    {
                        // Change(-1, …) stops further callbacks. A callback already queued waits
                        // on the lock, then finds running false and returns.
                        this.timerData.Change(-1, Timeout.Infinite);
                        this.timerData.Dispose();
                        this.timerData = null;
                    }

                    this.running = false;
                }
            }
        }


        private void OnTimerDataTick(object o)
        {
            lock (this.lockObject)
            {
                // Guards against a tick that was queued before Stop took the lock.
                if (!this.running)
                    return;
                if (EvtData != null)
                    EvtData();
            }
        }


        private short AddSinus(long timeStamp, double signalMax, double sinusFactor)
        {
            // Casting to short truncates toward zero.
            return (short)( signalMax * Math.Sin(timeStamp * sinusFactor));
        }

        private short AddSpike( int frame ,double factorSignal, int spikeIndex)
        {
            // spikeIndex must lie between 0 and 9 to stay within the template.
            return (short)(factorSignal * spikeTemplate[spikeIndex]);
        }
    }
}
