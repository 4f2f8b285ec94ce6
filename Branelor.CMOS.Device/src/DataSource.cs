/*
 * Gathers data from one of three sources (a USB CMOS MEA device, a DataSimulator, or an HDF5 file
 * played back by a Replayer) and republishes it as one event per data stream. Each source's
 * callback packs its samples into a private Data object and adds it to a DataQueue. The queue's
 * data handler calls Dispatch, which stamps the packet with the window from timeStamp to timeStamp
 * + dispatchTick, raises an event for each non-empty stream, and then advances timeStamp.
 * Initialize must run for the chosen SourceType before StartAcq, because it fills the input
 * streams, channel-ID maps and hardware IDs that StartAcq and Dispatch read. Per-stream frame
 * metadata is cached in frameDataBlockMeta and rebuilt when the output frame entities or
 * conversion factors change. GetRawDataPacket and UpdateSensorOffsets listen in on the dispatched
 * stream, one to capture a number of frames and the other to compute mean offsets per sensor.
 */
using Branelor.CMOS.DeviceSettings;
using Branelor.DataStream;
using Branelor.Hdf5.FileIO;
using Branelor.Usb;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Branelor.CMOS.Device
{
    /// <summary>
    /// One instance owns the device handle, simulator, replayer and data queue, and it serves
    /// whichever source Settings.SourceType names. StartAcq and StopAcq are expected to be called
    /// in pairs, and IsRunning records which of the two ran last.
    /// </summary>
    public class DataSource
    {
        /// <summary>
        /// Wires every producer (device callback, simulator, replayer) into the single dataQueue,
        /// so all three sources reach consumers through the same Dispatch path. The settings
        /// handlers are attached first so that later changes to output frames keep the metadata
        /// cache current.
        /// </summary>
        public DataSource(CCMOSMeaDeviceNet device)
        {
            AllowRoiSelection = false;
            Settings = new SettingsDataSource();
            // A change to the selected output frame entities rebuilds frameDataBlockMeta, because
            // Dispatch looks up metadata by output stream ID.
            Settings.OutputStreamFrame.EvtEntities += new Action<InfoStreamBase.EntitiesEventArgs>(OnOutputStreamFrameEvtEntities);
            // A new conversion factor also forces a full rebuild, since each cached DataBlockMeta
            // stores a conversion factor for every sensor position.
            Settings.EvtConversionFactor += new Action<SettingsDataSource.ResetEventArgs>(OnSettingsEvtConversionFactor);
            // A tick change only rewrites Tick on the cached entries and does not rebuild them;
            // see OnSettingsEvtTick.
            Settings.EvtTick += new Action<SettingsDataSource.ResetEventArgs>(OnSettingsEvtTick);
            IsRunning = false;
            this.device = device;
            this.device.ChannelDataEvent += OnDeviceDataEvent;
            simulator = new DataSimulator();
            // The simulator produces packets that each span dispatchTick, which matches the window
            // Dispatch stamps on every packet, so simulated and device data advance timeStamp in
            // the same way.
            simulator.TickDispatch = dispatchTick;
            simulator.EvtData += new Action(OnSimulatorEvtData);
            fileReplayer = new Replayer();
            fileReplayer.EvtFrameData += new Action<Replayer.FrameDataEventArgs>(OnFileReplayerEvtFrameData);
            // The queue decouples the producers' threads and callbacks from Dispatch. Every item
            // passes through OnDataQueueEvtData in the order it was added.
            dataQueue = new DataQueue<Data>();
            dataQueue.EvtData += new DataQueue<Data>.DataEventHandler(OnDataQueueEvtData);
            dataQueue.EvtState += new DataQueueStateEventHandler(OnDataQueueEvtState);
            dataQueue.EvtWatchdog += new DataQueueWatchdogEventHandler(OnDataQueueEvtWatchdog);
            // The class subscribes to its own frame event so that a pending UpdateSensorOffsets
            // request is served by the next frame block that gets dispatched.
            EvtFrameDataBlock += OnEvtFrameDataBlock;
        }

        /// <summary>
        /// Holds stream selections, the tick and sample rates, and the hardware-to-channel ID maps.
        /// Initialize, StartAcq and Dispatch all read it, so it must be filled by Initialize before
        /// acquisition starts.
        /// </summary>
        public SettingsDataSource Settings { get; private set; }

        public bool IsRunning { get; private set; }

        /// <summary>
        /// Is true only when the last file opened by OpenDataFile records the chip's full sensor
        /// frame. Every call to OpenDataFile clears it first.
        /// </summary>
        internal bool AllowRoiSelection { get; private set; }

        /// <summary>
        /// Asks the user for a .cmcr file, opens it in the replayer and returns the chip type named
        /// in the file's lab book. Returns enChipType.Unknown when the dialog is cancelled or any
        /// step throws. Opening a file does not load its streams; DataFileUpdate (reached through
        /// Initialize) does that afterwards.
        /// </summary>
        public enChipType OpenDataFile()
        {
            AllowRoiSelection = false;
            var fileDialog = new OpenFileDialog
            {
                Filter = "BRANELOR Hdf5 Data files (*.cmcr)|*.cmcr"
            };

            if (fileDialog.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    // Opens the file in the replayer before any metadata is read, because every
                    // following line reads through fileReplayer.File.
                    fileReplayer.Open(fileDialog.FileName);

                    // Takes the frame from the meta of the first entry of the first data stream of
                    // the first sensor ROI. An empty collection makes First throw, which the catch
                    // below handles.
                    var frame = fileReplayer.File.Acquisition.SensorData.First().Value.DataIO.First().Value.First().Value.Meta.Frame;
                    // The lab book stores the chip type as text. Enum.Parse throws when the text
                    // does not match an enChipType member, which also ends in the error dialog and
                    // a return of Unknown.
                    enChipType chipType = (enChipType)Enum.Parse(typeof(enChipType), fileReplayer.File.LabBook.MeaType);
                    var settings = new SettingsCMOSMea();
                    // A fresh SettingsCMOSMea reset for this chip type supplies that chip's full
                    // sensor frame for the comparison below.
                    settings.Reset(chipType, "", "");
                    // A recording that covers the whole sensor can be cut into sub-regions during
                    // playback, so ROI selection is enabled. A recording of a sub-region keeps ROI
                    // selection disabled.
                    if (settings.SensorFrame.Equals(frame))
                    {
                        AllowRoiSelection = true;
                    }
                    return chipType;
                }
                catch (Exception e)
                {
                    // Reports any failure during open or parse to the user and then falls through
                    // to return Unknown. The replayer may already hold the file open at this
                    // point.
                    MessageBox.Show("Error: Could not read file from disk. Original error: " + e.Message);
                }
            }
            return enChipType.Unknown;
        }

        /// <summary>
        /// Closes the replayer's file only when one is open, so calling this with no file loaded
        /// does nothing.
        /// </summary>
        public void CloseDataFile()
        {
            if (fileReplayer.File.IsOpen)
            {
                fileReplayer.Close();
            }
        }

        /// <summary>
        /// Public entry point for acquisition. It resets timeStamp to 0, so the first dispatched
        /// window is 0 to dispatchTick, and it passes the current output frame entities as the ROIs
        /// to acquire or to cut from a replayed file.
        /// </summary>
        public void StartAcq()
        {
            IsRunning = true;
            startDateTimeTick = DateTime.Now.Ticks;
            timeStamp = 0;
            StartAcq(enState.Start, timeStamp, Settings.OutputStreamFrame.Entities.GetItems());
        }

        /// <summary>
        /// Breaks the queue first so that no further packets are dispatched, then stops the active
        /// source, then reports Finished. The Finished state is raised even when the device stop
        /// failed and a DeviceError has already been raised.
        /// </summary>
        public void StopAcq()
        {
            dataQueue.Break();

            if (Settings.SourceType == enSourceType.SensorChip)
            {
                try
                {
                    if (device.IsConnected())
                    {
                        device.StopDacq();
                    }
                }
                catch (CUsbExceptionNet e)
                {
                    // A USB failure while stopping is reported as a DeviceError event, not thrown,
                    // so StopAcq always goes on to raise Finished and clear IsRunning.
                    EvtState?.Invoke(new StateEventArgs(timeStamp, enState.DeviceError, e.Message));
                }
            }
            else if(Settings.SourceType == enSourceType.Simulator)
            {
                simulator.Stop();
            }
            else if (Settings.SourceType == enSourceType.DataFile && fileReplayer.File.IsOpen)
            {
                // Cancels the token given to fileReplayer.Replay in StartAcq. The file itself
                // stays open until CloseDataFile is called.
                ctsReplay.Cancel();
            }
            EvtState?.Invoke(new StateEventArgs(timeStamp,enState.Finished, ""));
            IsRunning = false;
        }

        /// <summary>
        /// Blocks the caller until the dispatch path has collected duration / Settings.Tick frames
        /// for each selected output frame stream, then returns the collected packets keyed by
        /// stream ID. Acquisition must already be running, otherwise collecting is never cleared
        /// and the loop never ends. Example: duration 1000000 with Tick 50 asks for 20000 frames.
        /// </summary>
        public Dictionary<int, RawDataPacket<short>> GetRawDataPacket(long duration)
        {
            // Integer division truncates the count. A duration shorter than one tick gives 0, and
            // CollectFrames then stops after the first frame, because 1 >= 0.
            grapFramesCount = duration / Settings.Tick;
            // Each call reuses and clears the same dictionary, so a dictionary returned by an
            // earlier call is emptied by the next call.
            packets4Get.Clear();
            // Setting collecting makes OnDataQueueEvtData feed each dispatched packet to
            // CollectFrames until the target count is reached.
            collecting = true;

            // Polls every 100 ms. CollectFrames clears the volatile flag on the queue's dispatch
            // path once any stream reaches grapFramesCount.
            while (collecting)
            {
                Thread.Sleep(100);
            }
            return packets4Get;
        }

        /// <summary>
        /// Copies a filter setting into every frame entity of both the input and output frame
        /// streams, so both views report the same filter. Only the Frame group is handled. Other
        /// groups change nothing and raise no event.
        /// </summary>
        public void UpdateFilterConfiguration(DacqGroupChannelEnumNet group, CFilterPropertyNet configuration)
        {
            if (group == DacqGroupChannelEnumNet.Frame)
            {
                if (configuration.FilterBand == FilterBandEnumNet.FILTER_BAND_HIGH_PASS)
                {
                    // Each entity gets the filter family name, its order as int and its corner
                    // frequency as decimal when the filter is active.
                    foreach(var entry in Settings.InputStreamFrame.Entities)
                    {
                        if(configuration.FilterActive)
                        {
                            entry.HighPassFilterType = configuration.FilterFamily.ToString();
                            entry.HighPassFilterOrder = (int)configuration.Order;
                            entry.HighPassFilterCutOffFrequency = (decimal)configuration.CornerFrequency;
                            
                        }
                        else
                        {
                            // An inactive filter is recorded with the same sentinels the simulator
                            // uses for unfiltered channels: an empty type and -1 for both order
                            // and cut-off frequency.
                            entry.HighPassFilterType = "";
                            entry.HighPassFilterOrder = -1;
                            entry.HighPassFilterCutOffFrequency = -1;
                        }
                    }
                    foreach(var entry in Settings.OutputStreamFrame.Entities)
                    {
                        if(configuration.FilterActive)
                        {
                            entry.HighPassFilterType = configuration.FilterFamily.ToString();
                            entry.HighPassFilterOrder = (int) configuration.Order;
                            entry.HighPassFilterCutOffFrequency = (decimal) configuration.CornerFrequency;
                        } else
                        {
                            entry.HighPassFilterType = "";
                            entry.HighPassFilterOrder = -1;
                            entry.HighPassFilterCutOffFrequency = -1;
                        }
                    }
                }
                else if(configuration.FilterBand == FilterBandEnumNet.FILTER_BAND_LOW_PASS)
                {
                    foreach (var entry in Settings.InputStreamFrame.Entities)
                    {
                        if (configuration.FilterActive)
                        {
                            entry.LowPassFilterType = configuration.FilterFamily.ToString();
                            entry.LowPassFilterOrder = (int)configuration.Order;
                            entry.LowPassFilterCutOffFrequency = (decimal)configuration.CornerFrequency;

                        }
                        else
                        {
                            entry.LowPassFilterType = "";
                            entry.LowPassFilterOrder = -1;
                            entry.LowPassFilterCutOffFrequency = -1;
                        }
                    }
                    foreach (var entry in Settings.OutputStreamFrame.Entities)
                    {
                        if (configuration.FilterActive)
                        {
                            entry.LowPassFilterType = configuration.FilterFamily.ToString();
                            entry.LowPassFilterOrder = (int)configuration.Order;
                            entry.LowPassFilterCutOffFrequency = (decimal)configuration.CornerFrequency;
                        }
                        else
                        {
                            entry.LowPassFilterType = "";
                            entry.LowPassFilterOrder = -1;
                            entry.LowPassFilterCutOffFrequency = -1;
                        }
                    }
                }
                // Raised once for any Frame-group update, even when the band is neither high- nor
                // low-pass and no entity changed, so listeners can re-read the filter fields.
                Settings.OutputStreamFrame.SendEvtFilter();
            }
        }

        /// <summary>
        /// Only sets a request flag. The offsets are computed from the next frame block dispatched
        /// and are delivered through EvtSensorOffsets.
        /// </summary>
        public void UpdateSensorOffsets()
        {
            updateSensorOffsets = true;
        }
        public event Action<SensorOffsetsEventArgs> EvtSensorOffsets;

        /// <summary>
        /// Runs for every frame block Dispatch raises. It handles a pending offset request once and
        /// then clears the flag, so one request produces one EvtSensorOffsets event.
        /// </summary>
        private void OnEvtFrameDataBlock(FrameDataBlockEventArgs obj)
        {
            if(updateSensorOffsets)
            {
                UpdateSensorOffsets(obj.DataPackets);
                updateSensorOffsets = false;
            }
        }

        /// <summary>
        /// Averages each sensor's samples in one frame block into a per-sensor offset over the full
        /// chip frame. Sensors that are not in the block keep an offset of 0. SettingsCMOSMea must
        /// be set before this runs, because it supplies the sensor frame size and the grid position
        /// of each sensor ID.
        /// </summary>
        private void UpdateSensorOffsets(Dictionary<int, DataBlock<short>> packet)
        {
            int width = SettingsCMOSMea.SensorFrame.Width;
            int height = SettingsCMOSMea.SensorFrame.Height;
            double[,] sums = new double[width, height];
            short[,] offsets = new short[width, height];

            for(int i=0; i<width * height;i++)
            {
                // Walks the width × height grid in row order: i maps to column i % width and row i
                // / width. For example, with width 65, i = 70 maps to column 5, row 1.
                sums[i % width, i / width] = 0;
            }

            // The sample count is taken from the first block's first dimension, and every block's
            // sums are divided by it, so all blocks are assumed to hold the same number of
            // samples.
            int numSamples = packet.Values.First().Dims[0];

            foreach (var entry in packet.Values)
            {
                // Meta.SensorID holds a sensor ID for every position of the block's region. Its
                // bounds are read from the array, so a region of any size can be walked.
                var sensorIDs = entry.Meta.SensorID;
                int ubX = sensorIDs.GetUpperBound(0);
                int ubY = sensorIDs.GetUpperBound(1);
                for (int x = sensorIDs.GetLowerBound(0); x <= ubX; x++)
                {
                    for (int y = sensorIDs.GetLowerBound(1); y <= ubY; y++)
                    {
                        int sensorID = sensorIDs[x, y];
                        var info = SettingsCMOSMea.GetSensorInfo(sensorID);
                        // Converts the sensor's absolute grid position into an index relative to
                        // the block's region. Example: GridX 12 in a region with Left 10 gives
                        // column index 2.
                        int xIndex = info.GridX - entry.Meta.Region.Left;
                        int yIndex = info.GridY - entry.Meta.Region.Top;
                        var samples = entry.Get(xIndex, yIndex);

                        // Grid coordinates start at 1, while the sums array starts at 0, so 1 is
                        // subtracted. GridX 1 lands in column 0 of the chip-wide array.
                        int x0 = info.GridX - 1;
                        int y0 = info.GridY - 1;
                        foreach (var value in samples)
                        {
                            // Sums are kept as double so that adding many short samples cannot
                            // overflow before the division.
                            sums[x0, y0] += value;
                        }
                    }
                }
            }

            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    // The mean is truncated toward zero when cast to short. Example: a sum of 1003
                    // over 4 samples gives 250.75, which is stored as 250, and -1003 gives -250.
                    offsets[x, y] = (short)(sums[x, y] / numSamples);
                }
            }
            // Delivers the offsets with the frame they cover, so receivers can map array index [x,
            // y] back to grid position (x + 1, y + 1).
            EvtSensorOffsets?.Invoke(new SensorOffsetsEventArgs(SettingsCMOSMea.SensorFrame, offsets));
        }

        /// <summary>
        /// Pushes the new tick into the cached metadata without rebuilding it. The sensor IDs and
        /// conversion factors stay valid, because a tick change does not change the regions.
        /// </summary>
        private void OnSettingsEvtTick(SettingsDataSource.ResetEventArgs obj)
        {
            foreach (var dataBlockMeta in frameDataBlockMeta.Values)
            {
                dataBlockMeta.Tick = obj.Settings.Tick;
            }
        }
        private void OnSettingsEvtConversionFactor(SettingsDataSource.ResetEventArgs obj)
        {
            UpdateFrameDataBlockMeta();
        }
        private void OnOutputStreamFrameEvtEntities(InfoStreamBase.EntitiesEventArgs obj)
        {
            UpdateFrameDataBlockMeta();
        }
        /// <summary>
        /// Rebuilds the per-stream metadata template that Dispatch copies onto every frame block.
        /// There is one entry per selected output frame entity, keyed by entity ID. The old entries
        /// are dropped first, so deselected streams disappear from the cache.
        /// </summary>
        private void UpdateFrameDataBlockMeta()
        {
            frameDataBlockMeta.Clear();

            foreach (var entry in Settings.OutputStreamFrame.Entities.GetItems())
            {
                var dataBlockMeta = new DataBlockMeta();
                dataBlockMeta.Tick = entry.Value.Tick;
                // The region is a copy of the entity's frame, so later edits to the entity do not
                // alter blocks that have already been built.
                dataBlockMeta.Region = new Frame(entry.Value.Frame);
                dataBlockMeta.SensorID = new int[entry.Value.Frame.Width, entry.Value.Frame.Height];
                dataBlockMeta.ConversionFactor = new long[entry.Value.Frame.Width, entry.Value.Frame.Height];
                for (int x = 0; x < entry.Value.Frame.Width; x++)
                {
                    for (int y = 0; y < entry.Value.Frame.Height; y++)
                    {
                        // The arrays are indexed relative to the region, but the lookups use
                        // absolute chip coordinates. Example: for a region with Left 10 and Top
                        // 20, index [0, 0] holds the sensor at (10, 20).
                        dataBlockMeta.SensorID[x, y] = SettingsCMOSMea.GetSensorInfo(entry.Value.Frame.Left + x, entry.Value.Frame.Top + y).ID;
                        dataBlockMeta.ConversionFactor[x, y] = entry.Value.GetSensorConversionFactor(entry.Value.Frame.Left + x, entry.Value.Frame.Top + y);
                    }
                }
                frameDataBlockMeta.Add(entry.Value.ID, dataBlockMeta);
            }
        }
        /// <summary>
        /// Device callback that drains samplesPerPacket samples from every channel group into one
        /// Data item and queues it. The numFrames argument is not used. Reading always takes the
        /// packet size set in StartAcq.
        /// </summary>
        private void OnDeviceDataEvent(CBranelorUsbDacqNet dacq, int CbHandle, int numFrames)
        {
            try
            {
                int lastRetCode;
                // lastRetCode is first filled by the frame read and is then passed by ref through
                // every later read, so it holds whatever the last call left in it.
                Data data = new Data
                {
                    Frames = device.GetCMOSDataDictionary(samplesPerPacket, out lastRetCode),
                    Auxiliary = device.GetChannelDataI32(DacqGroupChannelEnumNet.Analog, samplesPerPacket, ref lastRetCode),
                    Digital = device.GetChannelDataUI32(DacqGroupChannelEnumNet.Digital, samplesPerPacket, ref lastRetCode),
                    AcquisitionInfo = device.GetChannelDataUI32(DacqGroupChannelEnumNet.AcquisitionInfo, samplesPerPacket, ref lastRetCode),
                    StgSideband = device.GetChannelDataUI32(DacqGroupChannelEnumNet.StimulationStatus, samplesPerPacket, ref lastRetCode),
                    StgWaveform = device.GetChannelDataI32(DacqGroupChannelEnumNet.StimulationChannel, samplesPerPacket, ref lastRetCode),
                    SensorCurrent = device.GetChannelDataI32(DacqGroupChannelEnumNet.HeadstageNC_1_Col_2, samplesPerPacket, ref lastRetCode),
                    BathCurrent = device.GetChannelDataI32(DacqGroupChannelEnumNet.HeadstageNC_1_Bath, samplesPerPacket, ref lastRetCode),
                    Temperature = device.GetChannelDataI32(DacqGroupChannelEnumNet.HeadstageNC_1_MiscOut, samplesPerPacket, ref lastRetCode)
                };

                // Queued items are dispatched in arrival order, and each one advances timeStamp by
                // dispatchTick whatever its real duration.
                dataQueue.Add(data);
            }
            catch (CUsbExceptionNet e)
            {
                // A USB failure while reading is reported as a DeviceError event and acquisition
                // is stopped on the device. IsRunning stays true until StopAcq is called.
                EvtState?.Invoke(new StateEventArgs(timeStamp, enState.DeviceError, e.Message));
                device.StopDacq();
            }
        }
        /// <summary>
        /// The simulator fills only frame, auxiliary, digital and sideband data. The other Data
        /// collections stay empty, so Dispatch skips their events, and the sideband still appears
        /// only when the output sideband stream has entities.
        /// </summary>
        private void OnSimulatorEvtData()
        {
            Data data = new Data
            {
                Frames = simulator.GetFrameData(),
                Auxiliary = simulator.GetAuxiliaryData(),
                Digital = simulator.GetDigitalData(),
                StgSideband = simulator.GetStgSidebandData(),
            };
            dataQueue.Add(data);
        }
        /// <summary>
        /// Turns a replayed frame packet into frame blocks that match the ROIs selected at
        /// StartAcq. A packet holding one ROI is cut down to each selected frame. A packet holding
        /// several ROIs, or none, is queued unchanged.
        /// </summary>
        private void OnFileReplayerEvtFrameData(Replayer.FrameDataEventArgs obj)
        {
            stopWatch.Reset();
            stopWatch.Start();
            Data data = new Data();
            if (obj.DataPacket.Count == 1)
            {
                // The packet has exactly one key here, and that key is the ROI ID used in the
                // file.
                int dataRoiID = new List<int>(obj.DataPacket.Keys)[0];
                // FirstOrDefault gives 0 when nothing is selected. That value is used only in the
                // single-selection branch, where a key exists.
                int selectedSensorFramesID = selectedSensorFrames.Keys.FirstOrDefault();

                // With one selected frame, the packet is passed through as-is when its region
                // already equals that frame. This keeps the file's ROI ID and avoids a copy.
                if (selectedSensorFrames.Count == 1)
                {
                    if (obj.DataPacket[dataRoiID].Meta.Region.Equals(selectedSensorFrames[selectedSensorFramesID].Frame))
                    {
                        data.FramesBlock = obj.DataPacket;
                    }
                    else
                    {
                        // Otherwise the sub-region is cut out with Get and stored under the
                        // selected frame's ID, so Dispatch can match it to the cached metadata for
                        // that output stream.
                        data.FramesBlock = new Dictionary<int, DataBlock<short>> { { selectedSensorFramesID, obj.DataPacket[dataRoiID].Get(selectedSensorFrames[selectedSensorFramesID].Frame) } };
                    }
                }
                else
                {
                    var selectedSensorFramesIDs = new List<int>(selectedSensorFrames.Keys);
                    // Several selections are cut concurrently, so the results are collected in a
                    // ConcurrentDictionary. With no selection at all the list is empty,
                    // FramesBlock ends up empty and Dispatch emits no frame event.
                    var roiBlocks = new ConcurrentDictionary<int, DataBlock<short>>();

                    Parallel.ForEach(selectedSensorFramesIDs, (id) =>
                    {
                        roiBlocks.TryAdd(id, obj.DataPacket[dataRoiID].Get(selectedSensorFrames[id].Frame));
                    });

                    // Copied into a plain Dictionary because Data.FramesBlock has that type. Key
                    // order is not tied to the order of the selections.
                    data.FramesBlock = new Dictionary<int, DataBlock<short>>(roiBlocks);
                }
            }
            else
            {
                data.FramesBlock = obj.DataPacket;
            }
            dataQueue.Add(data);
            stopWatch.Stop();
        }

        /// <summary>
        /// Queue handler for every item, whatever its source. It dispatches first, so the blocks
        /// given to CollectFrames already carry the metadata and time window Dispatch assigned.
        /// </summary>
        private void OnDataQueueEvtData(object sender, Data e)
        {
            Dispatch(e);
            if (collecting)
            {
                CollectFrames(e.Frames);
                // Replayed data arrives as blocks, not raw arrays. Each block is rewritten as one
                // array per sample index, from 0 to Dims[0] − 1, using Get(i), so CollectFrames
                // treats both forms the same way. Device data fills only Frames and replayed data
                // only FramesBlock, so one of the two calls always receives an empty dictionary.
                CollectFrames(e.FramesBlock.ToDictionary(b => b.Key, b => Enumerable.Range(0, b.Value.Dims[0]).Select(i => b.Value.Get(i)).ToArray()));
            }
        }

        private void OnDataQueueEvtWatchdog(object sender, DataQueueWatchdog e)
        {
            // Passes the queue's watchdog data on with the source label "Data Source", so
            // listeners can watch the queue size grow while dispatch falls behind.
            EvtWatchdog?.Invoke(new InstrumentBase.WatchdogEventArgs(e.TimeStamp, 0, "Data Source", e.DataQueueSize));
        }
        private void OnDataQueueEvtState(object sender, DataQueueState e)
        {
        }
        /// <summary>
        /// Publishes one queued Data item as per-stream events that all share the window from
        /// timeStamp to timeStampTo, then advances timeStamp by dispatchTick. Each section raises
        /// its event only when its data or its selected output entities are non-empty.
        /// </summary>
        private void Dispatch(Data data)
        {
            // Every packet covers a fixed dispatchTick, which is 100000 in the same units as
            // Settings.Tick. Packets therefore start at 0, 100000, 200000 and so on after
            // StartAcq.
            long timeStampTo = timeStamp + dispatchTick;
            // Raised before any data event, so listeners know the window that the following
            // packets of this call belong to.
            EvtTimeStamp?.Invoke(new TimeStampEventArgs(timeStamp, timeStampTo));

            // Stg sideband
            if (Settings.OutputStreamStgSideband.Entities.Count > 0)
            {
                var packet = new Dictionary<int, DataChunk<uint>>();
                // Iterates over the selected output sideband IDs, not over the data keys. The data
                // therefore has to contain an array for every selected ID, or the indexer throws.
                foreach (var id in Settings.OutputStreamStgSideband.Entities.GetIDs())
                {
                    packet.Add(id, new DataChunk<uint>(id, timeStamp, false, data.StgSideband[id]));
                }
                var dataPacket = new RawDataPacket<uint>(timeStamp, timeStampTo, packet);
                EvtStgSidebandData?.Invoke(new ChannelDataEventArgs<uint>(Settings.OutputStreamStgSideband.Stream, timeStamp, dataPacket));
            }

            // Digital In
            if (data.Digital.Count > 0)
            {
                var packet = new Dictionary<int, DataChunk<uint>>();
                foreach (var hwID in data.Digital.Keys)
                {
                    // The packet key is the data key minus one, and the channel ID comes from
                    // MapHWIDs2DigitalInChIDs at that same index. Example: data key 2 gives packet
                    // key 1 and the ID mapped from hardware index 1, which is ID 1 in the
                    // simulator.
                    packet.Add(hwID-1, new DataChunk<uint>(Settings.MapHWIDs2DigitalInChIDs[hwID - 1], timeStamp, false, data.Digital[hwID]));
                }
                var dataPacket = new RawDataPacket<uint>(timeStamp, timeStampTo, packet);
                EvtDigitalInData?.Invoke(new ChannelDataEventArgs<uint>(Settings.OutputStreamDigital.Stream, timeStamp, dataPacket));
            }

            // Frame Data
            if (data.FramesBlock.Count > 0)
            {
                // Blocks for output streams get fresh metadata and the current window. Blocks
                // whose ID is not an output entity keep the metadata they arrived with but are
                // still published.
                foreach (var sourceStreamID in data.FramesBlock.Keys)
                {
                    if (Settings.OutputStreamFrame.Entities.Contains(sourceStreamID))
                    {
                        // A copy of the cached template is taken so that setting From and To on
                        // this block cannot change the cache or earlier blocks.
                        data.FramesBlock[sourceStreamID].Meta = new DataBlockMeta(frameDataBlockMeta[sourceStreamID]);
                        data.FramesBlock[sourceStreamID].Meta.From = timeStamp;
                        data.FramesBlock[sourceStreamID].Meta.To = timeStampTo;
                    }
                }
                // Raised once per packet with all its blocks. Besides outside listeners,
                // OnEvtFrameDataBlock receives it to serve offset requests.
                EvtFrameDataBlock?.Invoke(new FrameDataBlockEventArgs(Settings.OutputStreamFrame.Stream, timeStamp, data.FramesBlock));
            }

            // Raw device frames, one short[] per sample and stream, are packed into DataBlocks
            // here. Only streams selected for output are included.
            if (data.Frames.Count > 0)
            {
                var dataBlocks = new Dictionary<int, DataBlock<short>>();
                foreach (var sourceStreamID in data.Frames.Keys)
                {
                    if (Settings.OutputStreamFrame.Entities.Contains(sourceStreamID))
                    {
                        DataBlockMeta frameDataBlockMeta = new DataBlockMeta(this.frameDataBlockMeta[sourceStreamID])
                        {
                            From = timeStamp,
                            To = timeStampTo
                        };
                        // The number of samples is the window length divided by the stream's tick.
                        // Example: window 100000 with Tick 50 gives 2000 samples, which matches
                        // samplesPerPacket from StartAcq.
                        int samples = (int)((timeStampTo - timeStamp) / frameDataBlockMeta.Tick);
                        DataBlock<short> dataBlock = new DataBlock<short>(new int[] { samples, frameDataBlockMeta.Region.Width, frameDataBlockMeta.Region.Height }, frameDataBlockMeta);
                        // Copies row i of the raw array into sample i of the block. A raw array
                        // shorter than the block leaves the remaining samples at their initial
                        // values.
                        for (int i = 0; i < data.Frames[sourceStreamID].Length; i++)
                        {
                            dataBlock.Set(i, data.Frames[sourceStreamID][i]);
                        }
                        dataBlocks.Add(sourceStreamID, dataBlock);
                    }
                }
                EvtFrameDataBlock?.Invoke(new FrameDataBlockEventArgs(Settings.OutputStreamFrame.Stream, timeStamp, dataBlocks));
            }

            // Analog In
            if (data.Auxiliary.Count > 0)
            {
                // Analog channels are keyed and labelled with the device's own data keys, which
                // match the 1-based analog IDs created in InitializeBranelorDevice.
                var packet = new Dictionary<int, DataChunk<int>>();
                foreach (var id in data.Auxiliary.Keys)
                {
                    packet.Add(id, new DataChunk<int>(id, timeStamp, false, data.Auxiliary[id]));
                }
                var dataPacket = new RawDataPacket<int>(timeStamp, timeStampTo, packet);
                EvtAnalogData?.Invoke(new ChannelDataEventArgs<int>(Settings.OutputStreamAnalog.Stream, timeStamp, dataPacket));
            }

            // Acquisition Info data
            if (data.AcquisitionInfo.Count > 0)
            {
                var packet = new Dictionary<int, DataChunk<uint>>();
                // Like the sideband section, this iterates over the selected output IDs. It runs
                // whenever the device returned any acquisition-info data, and every selected ID
                // must be present in that data.
                foreach (var id in Settings.OutputStreamAcquisitionInfo.Entities.GetIDs())
                {
                    packet.Add(id, new DataChunk<uint>(id, timeStamp, false, data.AcquisitionInfo[id]));
                }
                var dataPacket = new RawDataPacket<uint>(timeStamp, timeStampTo, packet);
                EvtAcquisitionInfoData?.Invoke(new ChannelDataEventArgs<uint>(Settings.OutputStreamAcquisitionInfo.Stream, timeStamp, dataPacket));
            }

            // Stimulator waveform source
            if (Settings.OutputStreamStgWaveform.Entities.Count > 0)
            {
                var packet = new Dictionary<int, DataChunk<int>>();
                // Waveform packets are built for every selected output ID. The section depends on
                // the selection, so the data must hold an array for each of those IDs.
                foreach (var id in Settings.OutputStreamStgWaveform.Entities.GetIDs())
                {
                    packet.Add(id, new DataChunk<int>(id, timeStamp, false, data.StgWaveform[id]));
                }
                var dataPacket = new RawDataPacket<int>(timeStamp, timeStampTo, packet);
                EvtStgWaveformData?.Invoke(new ChannelDataEventArgs<int>(Settings.OutputStreamStgWaveform.Stream, timeStamp, dataPacket));
            }

            // Current measurements
            if (data.SensorCurrent.Count > 0 || data.BathCurrent.Count > 0)
            {
                var packet = new Dictionary<int, DataChunk<int>>();
                // The hardware IDs found during initialization are 1-based. While they stay at -1
                // (no matching channel found), ContainsKey fails and the channel is left out.
                if (data.SensorCurrent.ContainsKey(sensorCurrentHWID))
                {
                    // Adds the group's DC offset read at initialization to every raw sample.
                    // Example: offset 100 and raw value -20 give 80. Sensor and bath currents go
                    // out in one packet under their fixed channel IDs 1 and 2.
                    int[] sensorChannelData = Array.ConvertAll(data.SensorCurrent[sensorCurrentHWID], x => x + sensorCurrentDCOffset);
                    packet.Add(Settings.SensorCurrentChannelID, new DataChunk<int>(Settings.SensorCurrentChannelID, timeStamp, false, sensorChannelData));
                }
                if (data.BathCurrent.ContainsKey(bathCurrentHWID))
                {
                    int[] bathChannelData = Array.ConvertAll(data.BathCurrent[bathCurrentHWID], x => x + bathCurrentDCOffset);
                    packet.Add(Settings.BathCurrentChannelID, new DataChunk<int>(Settings.BathCurrentChannelID, timeStamp, false, bathChannelData));
                }
                var dataPacket = new RawDataPacket<int>(timeStamp, timeStampTo, packet);
                EvtSensorCurrentData?.Invoke(new ChannelDataEventArgs<int>(Settings.OutputStreamCurrent.Stream, timeStamp, dataPacket));
            }

            // Temperature
            if (data.Temperature.Count > 0)
            {
                var packet = new Dictionary<int, DataChunk<int>>();
                foreach (var id in data.Temperature.Keys)
                {
                    packet.Add(id, new DataChunk<int>(id, timeStamp, false, data.Temperature[id]));
                }
                var dataPacket = new RawDataPacket<int>(timeStamp, timeStampTo, packet);
                EvtTemperatureData?.Invoke(new ChannelDataEventArgs<int>(Settings.OutputStreamTemperature.Stream, timeStamp, dataPacket));
            }
            // Advanced only after every event has been raised, so all packets from one call share
            // the same From value.
            timeStamp = timeStampTo;
        }
        /// <summary>
        /// Appends raw frames to packets4Get for each selected output frame stream, numbering them
        /// on from what earlier calls collected. It clears collecting once any stream reaches
        /// grapFramesCount.
        /// </summary>
        private void CollectFrames(Dictionary<int, short[][]> e)
        {
            bool next = false;
            foreach (var sourceStreamID in e.Keys)
            {
                if (Settings.OutputStreamFrame.Entities.Contains(sourceStreamID))
                {
                    long f = 0;
                    var data = new Dictionary<int, DataChunk<short>>();
                    // A stream seen before continues its own chunk dictionary. Its count becomes
                    // the next frame index, so indices stay contiguous across dispatched packets.
                    if(packets4Get.ContainsKey(sourceStreamID))
                    {
                        data = packets4Get[sourceStreamID].Data;
                        f = data.Count;
                    }
                   
                    for (int i = 0; i < e[sourceStreamID].Length; i++)
                    {
                        // Each chunk is keyed by its frame index and stamped with time f × Tick,
                        // counted from the start of the capture, not from the acquisition time
                        // stamp.
                        data.Add((int)f, new DataChunk<short>(sourceStreamID, f * Settings.Tick, false, e[sourceStreamID][i]));
                        f++;
                        // Stops copying exactly at the target count. Example: target 5, 3 frames
                        // already held, 4 arriving: frames 3 and 4 are added, f reaches 5 and the
                        // rest are dropped.
                        if (f >= grapFramesCount)
                        {
                            next = true;
                            break;
                        }
                    }
                    // The stored packet spans from 0 to the time of the frame after the last one
                    // collected. It replaces the previous packet for this stream each time.
                    var raw = new RawDataPacket<short>(0, f * Settings.Tick, data);
                    packets4Get[sourceStreamID] = raw;
                }
            }

            // Once any stream reaches the target the whole capture ends. Other streams in the same
            // call still finish their loop, so they may hold fewer frames.
            if (next)
            {
                collecting = false;
            }
        }
        /// <summary>
        /// Rebuilds the input streams for the current SourceType. It must be called again after
        /// SourceType changes and before StartAcq, because StartAcq relies on the maps and IDs set
        /// here.
        /// </summary>
        public void Initialize()
        {
            if (Settings.SourceType == enSourceType.SensorChip)
            {
                InitializeBranelorDevice();
            }
            else if (Settings.SourceType == enSourceType.Simulator)
            {
                InitializeSimulator();
            }
            else if (Settings.SourceType == enSourceType.DataFile)
            {
                DataFileUpdate();
            }
        }

        /// <summary>
        /// Queries the connected device group by group and creates the matching input channel
        /// entities, channel-ID maps, current-channel hardware IDs and DC offsets, then the sample
        /// rates it supports. USB errors are reported as DeviceError and leave the settings partly
        /// built.
        /// </summary>
        private void InitializeBranelorDevice()
        {
            try
            {
                if (IsConnected())
                {
                    // Old streams and maps are cleared first, so a second call does not add
                    // duplicate IDs.
                    Settings.ClearInputStreams();
                    Settings.MapHWIDs2DigitalInChIDs.Clear();
                    Settings.MapHWIDs2StgIDs.Clear();

                    int numGroups = (int)device.CMosMea.GetNumberOfSupportedGroups();
                    for (int nGroup = 0; nGroup < numGroups; nGroup++)
                    {
                        DacqGroupChannelEnumNet hwGroup = device.CMosMea.GetGroupID((UInt32)nGroup);
                        if (hwGroup == DacqGroupChannelEnumNet.Frame)
                        {
                            // The frame group always becomes one full-chip frame, 65 × 65 sensors
                            // starting at (1, 1), under ChipFrameID. Its bit depth, sample type
                            // and unit come from the group queries below.
                            var frame = new InfoFrame
                            {
                                ID = Settings.ChipFrameID,
                                GroupID = 1,
                                ADZero = 0,
                                ADCBits = GetADCBits(hwGroup),
                                Frame = new Frame(1, 1, 65, 65),
                                ReferenceFrame = new Frame(1, 1, 65, 65),
                                Label = "Chip Frame " + Settings.ChipFrameID,
                                RawDataType = GetRawDataType(hwGroup),
                                Tick = Settings.Tick,
                                Unit = GetUnit(hwGroup)
                            };
                            Settings.InputStreamFrame.Entities.Add(frame);
                        }
                        else if (hwGroup == DacqGroupChannelEnumNet.Digital)
                        {
                            // Only channels whose bitmask is IF_DIG_IN_3 become entities, numbered
                            // from 1. The hardware index is kept in MapHWIDs2DigitalInChIDs for
                            // Dispatch and StartAcq.
                            int digitalInID = 1;
                            int channels = (int)device.CMosMea.GetGroupNumberOfChannels(hwGroup);
                            List<InfoChannel> digitalInChannels = new List<InfoChannel>();
                            for (int i = 0; i < channels; i++)
                            {
                                if (device.CMosMea.GetGroupChannelBitmaskIFDigChannels((uint)i) == CMOSMeaIFDigChannelEnumNet.IF_DIG_IN_3)
                                {
                                    // Overwritten for each match, so it ends up holding the ID of
                                    // the last matching channel.
                                    Settings.DigitalInChannelID = digitalInID;
                                    Settings.MapHWIDs2DigitalInChIDs.Add(i, digitalInID);
                                    var channel = new InfoChannel
                                    {
                                        ID = digitalInID,
                                        GroupID = 1,
                                        ADZero = 0,
                                        ADCBits = GetADCBits(hwGroup),
                                        ConversionFactor = 1,
                                        Label = "" + device.CMosMea.GetGroupChannelBitmaskIFDigChannels((uint)i),
                                        RawDataType = GetRawDataType(hwGroup),
                                        Tick = Settings.Tick,
                                        Unit = GetUnit(hwGroup),
                                    };
                                    digitalInChannels.Add(channel);
                                    digitalInID++;
                                }
                            }
                            Settings.InputStreamDigital.Entities.AddRange(digitalInChannels);
                            // All digital inputs found start out selected.
                            Settings.SelectDigitalChannels(Settings.InputStreamDigital.Entities.GetIDs());
                        }
                        else if (hwGroup == DacqGroupChannelEnumNet.AcquisitionInfo)
                        {
                            int acqInfoID = 1;
                            int channels = (int)device.CMosMea.GetGroupNumberOfChannels(hwGroup);
                            List<InfoChannel> acqInfoChannels = new List<InfoChannel>();
                            // Always set to 1, the first acquisition-info ID, even when the group
                            // has no channels.
                            Settings.AcquisitionInfoChannelID = acqInfoID;
                            for (int i = 0; i < channels; i++)
                            {
                                var channel = new InfoChannel
                                {
                                    ID = acqInfoID,
                                    GroupID = 1,
                                    ADZero = 0,
                                    ADCBits = GetADCBits(hwGroup),
                                    ConversionFactor = 1,
                                    Label = "Acquisition Info " + acqInfoID,
                                    RawDataType = GetRawDataType(hwGroup),
                                    Tick = Settings.Tick,
                                    Unit = GetUnit(hwGroup),
                                };
                                acqInfoChannels.Add(channel);
                                acqInfoID++;
                            }
                            Settings.InputStreamAcquisitionInfo.Entities.AddRange(acqInfoChannels);
                        }
                        else if (hwGroup == DacqGroupChannelEnumNet.StimulationStatus)
                        {
                            int stimulatorSidebandID = 1;
                            int channels = (int)device.CMosMea.GetGroupNumberOfChannels(hwGroup);
                            List<InfoChannel> stimulatorSidebandChannels = new List<InfoChannel>();
                            for (int i = 0; i < channels; i++)
                            {
                                // Hardware index i maps to sideband ID i + 1. StartAcq uses the
                                // same map to enable both sideband and waveform channels, so both
                                // groups are numbered the same way.
                                Settings.MapHWIDs2StgIDs.Add(i, stimulatorSidebandID);
                                var channel = new InfoChannel
                                {
                                    ID = stimulatorSidebandID,
                                    GroupID = 1,
                                    ADZero = 0,
                                    ADCBits = GetADCBits(hwGroup),
                                    ConversionFactor = 1,
                                    Label = "Stimulator " + stimulatorSidebandID,
                                    RawDataType = GetRawDataType(hwGroup),
                                    Tick = Settings.Tick,
                                    Unit = GetUnit(hwGroup),
                                };
                                stimulatorSidebandChannels.Add(channel);
                                stimulatorSidebandID++;
                            }
                            Settings.InputStreamStgSideband.Entities.AddRange(stimulatorSidebandChannels);
                        }
                        else if (hwGroup == DacqGroupChannelEnumNet.StimulationChannel)
                        {
                            int stimulationChannelID = 1;
                            int channels = (int)device.CMosMea.GetGroupNumberOfChannels(hwGroup);
                            List<InfoChannel> stimulatorWaveformChannels = new List<InfoChannel>();
                            for (int i = 0; i < channels; i++)
                            {
                                var channel = new InfoChannel
                                {
                                    ID = stimulationChannelID,
                                    GroupID = 1,
                                    ADZero = 0,
                                    ADCBits = GetADCBits(hwGroup),
                                    ConversionFactor = GetConversioFactor(hwGroup),
                                    Label = "Stimulator " + stimulationChannelID,
                                    RawDataType = GetRawDataType(hwGroup),
                                    Tick = Settings.Tick,
                                    Unit = GetUnit(hwGroup),
                                };
                                stimulatorWaveformChannels.Add(channel);
                                stimulationChannelID++;
                            }
                            Settings.InputStreamStgWaveform.Entities.AddRange(stimulatorWaveformChannels);
                        }
                        else if (hwGroup == DacqGroupChannelEnumNet.Analog)
                        {
                            int channels = (int)device.CMosMea.GetGroupNumberOfChannels(hwGroup);
                            List<InfoChannel> analogChannels = new List<InfoChannel>();
                            // Analog IDs run from 1 to the channel count. StartAcq relies on this,
                            // enabling hardware channel i when ID i + 1 is selected.
                            for (int i = 1; i <= channels; i++)
                            {
                                var channel = new InfoChannel
                                {
                                    ID = i,
                                    GroupID = 1,
                                    ADZero = 0,
                                    ADCBits = GetADCBits(hwGroup),
                                    ConversionFactor = GetConversioFactor(hwGroup),
                                    Label = "Analog Channel " + i,
                                    RawDataType = GetRawDataType(hwGroup),
                                    Tick = Settings.Tick,
                                    Unit = GetUnit(hwGroup),
                                };
                                analogChannels.Add(channel);
                            }
                            Settings.InputStreamAnalog.Entities.AddRange(analogChannels);
                            Settings.SelectAnalogChannels(Settings.InputStreamAnalog.Entities.GetIDs());
                        }
                        else if (hwGroup == DacqGroupChannelEnumNet.HeadstageNC_1_Col_2)
                        {
                            int channels = (int)device.CMosMea.GetGroupNumberOfChannels(hwGroup);
                            List<InfoChannel> currentChannels = new List<InfoChannel>();
                            for (int i = 0; i < channels; i++)
                            {
                                if (device.CMosMea.GetGroupChannelBitmaskHS1NCCol2Current((uint)i) == CMOSMeaHeadstage1NCCol2CurrentEnumNet.COL_HS_1_NC_SENSE_CURRENT)
                                {
                                    // Stored as a 1-based hardware index to match the keys
                                    // Dispatch expects in the sensor-current data. The entity
                                    // always gets channel ID 1.
                                    sensorCurrentHWID = (i + 1);
                                    Settings.SensorCurrentChannelID = 1;
                                    // Read once per matching channel and added to every sample of
                                    // this channel in Dispatch.
                                    sensorCurrentDCOffset = device.CMosMea.GetGroupDCOffset(hwGroup);
                                    var channel = new InfoChannel
                                    {
                                        ID = Settings.SensorCurrentChannelID,
                                        GroupID = 1,
                                        ADZero = 0,
                                        ADCBits = GetADCBits(hwGroup),
                                        ConversionFactor = GetConversioFactor(hwGroup),
                                        Label = "Sensor Current " + Settings.SensorCurrentChannelID,
                                        RawDataType = enRawDataType.Int,
                                        Tick = Settings.Tick,
                                        Unit = GetUnit(hwGroup),
                                    };
                                    currentChannels.Add(channel);
                                }
                            }
                            Settings.InputStreamCurrent.Entities.AddRange(currentChannels);
                        }
                        else if (hwGroup == DacqGroupChannelEnumNet.HeadstageNC_1_Bath)
                        {
                            int channels = (int)device.CMosMea.GetGroupNumberOfChannels(hwGroup);
                            List<InfoChannel> currentChannels = new List<InfoChannel>();
                            for (int i = 0; i < channels; i++)
                            {
                                if (device.CMosMea.GetGroupChannelBitmaskHS1NCBathCurrent((uint)i) == CMOSMeaHeadstage1NCBathCurrentEnumNet.BATH_HS_1_NC_BATH_CURRENT)
                                {
                                    // Same scheme as the sensor current. The bath current entity
                                    // always gets channel ID 2, so both currents fit in one output
                                    // current stream.
                                    bathCurrentHWID = (i + 1);
                                    Settings.BathCurrentChannelID = 2;
                                    bathCurrentDCOffset = device.CMosMea.GetGroupDCOffset(hwGroup);
                                    var channel = new InfoChannel
                                    {
                                        ID = Settings.BathCurrentChannelID,
                                        GroupID = 1,
                                        ADZero = 0,
                                        ADCBits = GetADCBits(hwGroup),
                                        ConversionFactor = GetConversioFactor(hwGroup),
                                        Label = "Bath Current " + Settings.BathCurrentChannelID,
                                        RawDataType = enRawDataType.Int,
                                        Tick = Settings.Tick,
                                        Unit = GetUnit(hwGroup),
                                    };
                                    currentChannels.Add(channel);
                                }
                            }
                            Settings.InputStreamCurrent.Entities.AddRange(currentChannels);
                        }
                        else if (hwGroup == DacqGroupChannelEnumNet.HeadstageNC_1_MiscOut)
                        {
                            // Every temperature channel becomes an entity numbered from 1.
                            // ChipTemperatureChannelID records which of them carries the chip
                            // temperature bitmask.
                            int tempID = 1;
                            int channels = (int)device.CMosMea.GetGroupNumberOfChannels(hwGroup);
                            List<InfoChannel> temperatureChannels = new List<InfoChannel>();
                            for (int i = 0; i < channels; i++)
                            {
                                if (device.CMosMea.GetGroupChannelBitmaskHS1NChipTemp((uint)i) == CMOSMeaHeadstage1NChipTempEnumNet.MISC_HS_1_NC_CHIP_TEMP)
                                {
                                    Settings.ChipTemperatureChannelID = tempID;
                                }
                                device.CMosMea.GetGroupDCOffset(hwGroup);
                                var channel = new InfoChannel
                                {
                                    ID = tempID,
                                    GroupID = 1,
                                    ADZero = 0,
                                    ADCBits = GetADCBits(hwGroup),
                                    ConversionFactor = GetConversioFactor(hwGroup),
                                    Label = "Temperature Channel " + tempID,
                                    RawDataType = GetRawDataType(hwGroup),
                                    Tick = Settings.Tick,
                                    Unit = GetUnit(hwGroup)
                                };
                                temperatureChannels.Add(channel);
                                tempID++;
                            }
                            Settings.InputStreamTemperature.Entities.AddRange(temperatureChannels);
                            Settings.SelectTemperatureChannels(Settings.InputStreamTemperature.Entities.GetIDs());
                        }
                    }
                    // Maps each base sample rate the device reports to the largest number of
                    // columns one ROI may have at that rate. Settings uses the map to limit the
                    // ROI choices.
                    var availableSRates = new Dictionary<int, int>(); // <sample rate(int ticks), max columns per ROI> 
                    var sampleRates = new List<int>(device.GetAvailableBaseSamplerates());
                    foreach (var sampleRate in sampleRates)
                    {
                        availableSRates.Add(sampleRate, (int)device.CMosMea.GetMaxNumOfColumns((uint)sampleRate));
                    }
                    Settings.InitSampleRates(sampleRates, availableSRates);
                }
            }
            catch (CUsbExceptionNet e)
            {
                EvtState?.Invoke(new StateEventArgs(timeStamp, enState.DeviceError, e.Message));
            }
        }

        /// <summary>
        /// Builds a fixed simulated layout: one chip frame, one digital input, four stimulator
        /// sideband channels and eight analog channels. It also sets the simulator's signal
        /// scaling. Only the digital and sideband channels start out selected.
        /// </summary>
        private void InitializeSimulator()
        {
            // The existing chip frame is fetched before ClearInputStreams removes it, so a frame
            // configured earlier (for example with filter settings) survives re-initialization.
            InfoFrame chipFrame = Settings.InputStreamFrame.Entities.GetItem(Settings.ChipFrameID);
            Settings.ClearInputStreams();
            // The analog entities below copy this value as their ConversionFactor, so it must be
            // set before they are created.
            simulator.ConversionFactor = 1000;
            simulator.NoisePeak2Peak = 100000;
            simulator.SignalPeak2Peak = 1000000;
            simulator.TickChannels = Settings.Tick;
            simulator.TickFrames = Settings.Tick;

            var frames = new List<InfoFrame>();
            for (int i = 0; i < 1; i++)
            {
                var frame = new InfoFrame
                {
                    ID = Settings.ChipFrameID,
                    GroupID = 1,
                    ADZero = 0,
                    ADCBits = 16,
                    Frame = new Frame(1, 1, 65, 65),
                    ReferenceFrame = new Frame(1, 1, 65, 65),
                    Label = "Chip Frame " + Settings.ChipFrameID,
                    RawDataType = enRawDataType.Short,
                    Tick = Settings.Tick,
                    Unit = new Unit(enUnit.V, -9),
                    HighPassFilterType = "",
                    HighPassFilterOrder = -1,
                    HighPassFilterCutOffFrequency = -1,
                    LowPassFilterType = "",
                    LowPassFilterOrder = -1,
                    LowPassFilterCutOffFrequency = -1
                };
                // The default 65 × 65 frame is used only when no chip frame existed before. The
                // loop runs once.
                frames.Add(chipFrame ?? frame);
            }
            Settings.InputStreamFrame.Entities.AddRange(frames);

            int digitalInID = 1;
            Settings.MapHWIDs2DigitalInChIDs.Clear();
            var digitals = new List<InfoChannel>();
            for (int i = 0; i < 6; i++)
            {
                // Only hardware index 1 of the six becomes a digital input, with ID 1. This
                // matches the map lookup Dispatch performs.
                if (i == 1)
                {
                    Settings.MapHWIDs2DigitalInChIDs.Add(i, digitalInID);
                    var channel = new InfoChannel
                    {
                        ID = digitalInID,
                        GroupID = 1,
                        ADZero = 0,
                        ADCBits = 32,
                        ConversionFactor = 1,
                        Label = "DigitalIn " + digitalInID,
                        RawDataType = enRawDataType.Int,
                        Tick = Settings.Tick,
                        Unit = new Unit(enUnit.NoUnit, 0),
                        HighPassFilterType = "",
                        HighPassFilterOrder = -1,
                        HighPassFilterCutOffFrequency = -1,
                        LowPassFilterType = "",
                        LowPassFilterOrder = -1,
                        LowPassFilterCutOffFrequency = -1
                    };
                    digitals.Add(channel);
                    digitalInID++;
                }
            }
            Settings.InputStreamDigital.Entities.AddRange(digitals);
            Settings.DigitalInChannelID = 1;
            Settings.SelectDigitalChannels(Settings.InputStreamDigital.Entities.GetIDs());

            // stimulator
            int stgID = 1;
            Settings.MapHWIDs2StgIDs.Clear();
            digitals.Clear();
            // Hardware indices 0 to 3 map to stimulator IDs 1 to 4. The same list object is
            // cleared and reused for each channel type after its contents were handed to AddRange.
            for (int i = 0; i < 4; i++)
            {
                Settings.MapHWIDs2StgIDs.Add(i, stgID);
                var channel = new InfoChannel
                {
                    ID = stgID,
                    GroupID = 1,
                    ADZero = 0,
                    ADCBits = 32,
                    ConversionFactor = 1,
                    Label = "Stimulator " + stgID,
                    RawDataType = enRawDataType.Int,
                    Tick = Settings.Tick,
                    Unit = new Unit(enUnit.NoUnit, 0),
                    HighPassFilterType = "",
                    HighPassFilterOrder = -1,
                    HighPassFilterCutOffFrequency = -1,
                    LowPassFilterType = "",
                    LowPassFilterOrder = -1,
                    LowPassFilterCutOffFrequency = -1

                };
                digitals.Add(channel);
                stgID++;
            }
            Settings.InputStreamStgSideband.Entities.AddRange(digitals);
            Settings.SelectStgSidebandChannels(Settings.InputStreamStgSideband.Entities.GetIDs());

            //auxiliary
            digitals.Clear();
            // The eight analog channels get IDs 1 to 8, use 24 bits and are not selected here.
            // StartAcq configures the simulator's auxiliary output only for analog IDs that are
            // selected.
            for (int i = 1; i <= 8; i++)
            {
                var auxiliaries = new InfoChannel
                {
                    ID = i,
                    GroupID = 1,
                    ADZero = 0,
                    ADCBits = 24,
                    ConversionFactor = simulator.ConversionFactor,
                    Label = "Analog Channel " + i,
                    RawDataType = enRawDataType.Int,
                    Tick = Settings.Tick,
                    Unit = new Unit(enUnit.V, -9),
                    HighPassFilterType = "",
                    HighPassFilterOrder = -1,
                    HighPassFilterCutOffFrequency = -1,
                    LowPassFilterType = "",
                    LowPassFilterOrder = -1,
                    LowPassFilterCutOffFrequency = -1
                };
                digitals.Add(auxiliaries);
            }
            Settings.InputStreamAnalog.Entities.AddRange(digitals);
        }

        /// <summary>
        /// Empties the input streams and every non-frame output stream, so replaying a file
        /// publishes frame data only. The output frame stream is left as it is.
        /// </summary>
        private void InitializeDataFile()
        {
            Settings.ClearInputStreams();
            Settings.OutputStreamAnalog.Entities.Clear();
            Settings.OutputStreamDigital.Entities.Clear();
            Settings.OutputStreamCurrent.Entities.Clear();
            Settings.OutputStreamTemperature.Entities.Clear();
            Settings.OutputStreamStgSideband.Entities.Clear();
            Settings.OutputStreamStgWaveform.Entities.Clear();
            Settings.OutputStreamAcquisitionInfo.Entities.Clear();
        }
        /// <summary>
        /// Takes the device's resolution per digit for the group as the channel's conversion
        /// factor. A device must be connected.
        /// </summary>
        private long GetConversioFactor(DacqGroupChannelEnumNet groupType)
        {
            return device.CMosMea.GetGroupResolutionPerDigit(groupType);
        }
        /// <summary>
        /// Analog uses 24 bits. Every other listed group uses 16, and any group not listed returns
        /// -1.
        /// </summary>
        private int GetADCBits(DacqGroupChannelEnumNet groupType)
        {
            int adcBits = -1;
            if (groupType == DacqGroupChannelEnumNet.Frame)
            {
                adcBits = 16;
            }
            else if (groupType == DacqGroupChannelEnumNet.HeadstageNC_1_Bath)
            {
                adcBits = 16;
            }
            else if (groupType == DacqGroupChannelEnumNet.HeadstageNC_1_Col_2)
            {
                adcBits = 16;
            }
            else if (groupType == DacqGroupChannelEnumNet.HeadstageNC_1_MiscOut)
            {
                adcBits = 16;
            }
            else if (groupType == DacqGroupChannelEnumNet.AcquisitionInfo)
            {
                adcBits = 16;
            }
            else if (groupType == DacqGroupChannelEnumNet.StimulationStatus)
            {
                adcBits = 16;
            }
            else if (groupType == DacqGroupChannelEnumNet.StimulationChannel)
            {
                adcBits = 16;
            }
            else if (groupType == DacqGroupChannelEnumNet.Digital)
            {
                adcBits = 16;
            }
            else if (groupType == DacqGroupChannelEnumNet.Analog)
            {
                adcBits = 24;
            }
            return adcBits;
        }

        /// <summary>
        /// Maps the device's sample size to a raw data type: both 16-bit variants (plain and _le)
        /// give Short, both 32-bit variants give Int, and anything else stays Undefined.
        /// </summary>
        private enRawDataType GetRawDataType(DacqGroupChannelEnumNet groupType)
        {
            SampleSizeNet sampleSize = device.CMosMea.GetGroupSampleSize(groupType);
            enRawDataType dataType = enRawDataType.Undefined;
            if (sampleSize == SampleSizeNet.bps16)
            {
                dataType = enRawDataType.Short;
            }
            else if (sampleSize == SampleSizeNet.bps16_le)
            {
                dataType = enRawDataType.Short;
            }
            else if (sampleSize == SampleSizeNet.bps32)
            {
                dataType = enRawDataType.Int;
            }
            else if (sampleSize == SampleSizeNet.bps32_le)
            {
                dataType = enRawDataType.Int;
            }
            return dataType;
        }

        /// <summary>
        /// Converts the device unit to a unit with a fixed exponent: volts at -9, degrees Celsius
        /// at -3, amperes at -12. NA becomes NoUnit, and an unmatched value keeps the default Unit.
        /// </summary>
        private Unit GetUnit(DacqGroupChannelEnumNet groupType)
        {
            CMOSMeaValueUnitEnumNet unit = device.CMosMea.GetGroupUnit(groupType);
            Unit branelorUnit = new Unit();
            if (unit == CMOSMeaValueUnitEnumNet.Volt)
            {
                branelorUnit = new Unit(enUnit.V, -9);
            }
            else if (unit == CMOSMeaValueUnitEnumNet.Celsius)
            {
                branelorUnit = new Unit(enUnit.DegreeCelsius, -3);
            }
            else if (unit == CMOSMeaValueUnitEnumNet.Ampere)
            {
                branelorUnit = new Unit(enUnit.A, -12);
            }
            else if (unit == CMOSMeaValueUnitEnumNet.NA)
            {
                branelorUnit = new Unit(enUnit.NoUnit, 0);
            }
            return branelorUnit;
        }

        /// <summary>
        /// Loads the open file's frame streams as input entities, sets the sample rate from the
        /// first stream's tick, and selects all loaded ROIs. With no file open it only clears the
        /// streams.
        /// </summary>
        public void DataFileUpdate()
        {
            InitializeDataFile();
            if (fileReplayer.File.IsOpen)
            {
                var availableSensorData = new Dictionary<int, Frame>();
                // Only the first sensor ROI group is read, because the loop breaks after one pass.
                // Its stream IDs are numbered from 1 in the order the file returns them.
                var availableSensorRois = new List<Guid>(fileReplayer.File.Acquisition.SensorData.Keys);
                InfoFrame info = null;
                int id = 1;
                foreach (var availableSensorRoi in availableSensorRois)
                {
                    var infoFrames = new List<InfoFrame>();
                    foreach (var sensorStreamID in fileReplayer.File.Acquisition.SensorData[availableSensorRoi].DataIO.Keys)
                    {
                        // Takes the meta of the entry keyed 1 for each stream. The entity stored
                        // is a copy, so edits to settings do not write back into the file object.
                        info = fileReplayer.File.Acquisition.SensorData[availableSensorRoi].DataIO[sensorStreamID][1].Meta;
                        availableSensorData.Add(id, info.Frame);
                        infoFrames.Add(info.Copy());
                        id++;
                    }
                    Settings.InputStreamFrame.Entities.AddRange(infoFrames);
                    break;
                }
                // The sample rate is 1000000 divided by the first entity's tick, using integer
                // division. Example: tick 50 gives 20000, and tick 3 gives 333333.
                Settings.SampleRate = 1000000 / (int)Settings.InputStreamFrame.Entities.First().Tick;
                Settings.SelectRois(availableSensorData);
                // Conversion factors come from the last stream read in the loop. If no stream was
                // read, info is still null at this point.
                Settings.SetConversionFactors(info.SensorConversionFactors);
            }
        }

        /// <summary>
        /// Shared start routine: it reports the state, resets and starts the queue, then configures
        /// and starts the source chosen by SourceType. The queue runs before the source starts, so
        /// the first packets are not lost.
        /// </summary>
        private void StartAcq(enState state, long timeStamp, Dictionary<int, InfoFrame> selectedSensorFrames)
        {
            EvtState?.Invoke(new StateEventArgs(timeStamp, state, ""));
            // Clearing drops items left over from a previous run before the queue restarts, so old
            // data is never stamped with the new time stamps.
            dataQueue.Clear();
            dataQueue.Start();
            if (Settings.SourceType == enSourceType.SensorChip)
            {
                try
                {
                    if (IsConnected())
                    {
                        // The base rate is set before the ROIs and the sample rate, which may be
                        // limited by the columns available at that base rate.
                        device.SetBaseSamplerate(Settings.BaseSampleRate);
                        Dictionary<int, CCMOSMeaDeviceNet.CRegionOfInterestRect> rois = new Dictionary<int, CCMOSMeaDeviceNet.CRegionOfInterestRect>();
                        foreach (var entry in selectedSensorFrames.Values)
                        {
                            // Each selected frame becomes a device ROI rectangle keyed by entity
                            // ID. Dispatch later finds metadata for device frames under the same
                            // IDs.
                            rois.Add(entry.ID, new CCMOSMeaDeviceNet.CRegionOfInterestRect(entry.Frame.Left, entry.Frame.Top, entry.Frame.Right, entry.Frame.Bottom));
                        }
                        device.SetRegionOfInterests(rois);
                        device.SetSamplerate(Settings.SampleRate, 1, 0);
                        
                        List<bool> enableChannels = new List<bool>();
                        int channels = (int)device.CMosMea.GetGroupNumberOfChannels(DacqGroupChannelEnumNet.Analog);
                        for (int i = 0; i < channels; i++)
                        {
                            // Hardware analog channel i is enabled when output ID i + 1 is
                            // selected, following the 1-based IDs set at initialization.
                            if (Settings.OutputStreamAnalog.Entities.Contains(i + 1))
                            {
                                enableChannels.Add(true);
                            }
                            else
                            {
                                enableChannels.Add(false);
                            }
                        }
                        device.CMosMea.EnableChannelsInGroup(DacqGroupChannelEnumNet.Analog, enableChannels);

                        enableChannels = new List<bool>();
                        channels = (int)device.CMosMea.GetGroupNumberOfChannels(DacqGroupChannelEnumNet.Digital);
                        for (int i = 0; i < channels; i++)
                        {
                            // Digital hardware channels without a mapped ID are always disabled.
                            // Mapped ones are enabled only when their ID is in the output digital
                            // stream.
                            if (Settings.MapHWIDs2DigitalInChIDs.ContainsKey(i))
                            {
                                if (Settings.OutputStreamDigital.Entities.Contains(Settings.MapHWIDs2DigitalInChIDs[i]))
                                {
                                    enableChannels.Add(true);
                                }
                                else
                                {
                                    enableChannels.Add(false);
                                }
                            }
                            else
                            {
                                enableChannels.Add(false);
                            }
                        }
                        device.CMosMea.EnableChannelsInGroup(DacqGroupChannelEnumNet.Digital, enableChannels);

                        enableChannels = new List<bool>();
                        channels = (int)device.CMosMea.GetGroupNumberOfChannels(DacqGroupChannelEnumNet.StimulationStatus);
                        for (int i = 0; i < channels; i++)
                        {
                            if (Settings.MapHWIDs2StgIDs.ContainsKey(i))
                            {
                                // Sideband channels are enabled when their mapped ID is present in
                                // the input sideband stream.
                                if (Settings.InputStreamStgSideband.Entities.Contains(Settings.MapHWIDs2StgIDs[i]))
                                {
                                    enableChannels.Add(true);
                                }
                                else
                                {
                                    enableChannels.Add(false);
                                }
                            }
                            else
                            {
                                enableChannels.Add(false);
                            }
                        }
                        device.CMosMea.EnableChannelsInGroup(DacqGroupChannelEnumNet.StimulationStatus, enableChannels);

                        enableChannels = new List<bool>();
                        channels = (int)device.CMosMea.GetGroupNumberOfChannels(DacqGroupChannelEnumNet.StimulationChannel);
                        for (int i = 0; i < channels; i++)
                        {
                            if (Settings.MapHWIDs2StgIDs.ContainsKey(i))
                            {
                                // Waveform channels reuse the sideband ID map and are enabled when
                                // that ID is present in the input waveform stream.
                                if (Settings.InputStreamStgWaveform.Entities.Contains(Settings.MapHWIDs2StgIDs[i]))
                                {
                                    enableChannels.Add(true);
                                }
                                else
                                {
                                    enableChannels.Add(false);
                                }
                            }
                            else
                            {
                                enableChannels.Add(false);
                            }
                        }
                        device.CMosMea.EnableChannelsInGroup(DacqGroupChannelEnumNet.StimulationChannel, enableChannels);

                        enableChannels = new List<bool>();
                        channels = (int)device.CMosMea.GetGroupNumberOfChannels(DacqGroupChannelEnumNet.AcquisitionInfo);
                        for (int i = 0; i < channels; i++)
                        {
                            // Acquisition-info channel i is enabled when output ID i + 1 is
                            // selected.
                            if (Settings.OutputStreamAcquisitionInfo.Entities.Contains(i + 1))
                            {
                                enableChannels.Add(true);
                            }
                            else
                            {
                                enableChannels.Add(false);
                            }
                        }
                        device.CMosMea.EnableChannelsInGroup(DacqGroupChannelEnumNet.AcquisitionInfo, enableChannels);

                        enableChannels = new List<bool>();
                        channels = (int)device.CMosMea.GetGroupNumberOfChannels(DacqGroupChannelEnumNet.HeadstageNC_1_Col_2);
                        for (int i = 0; i < channels; i++)
                        {
                            // Only the channel carrying the sense current can be enabled, and only
                            // while sensor current ID 1 is selected in the output current stream.
                            if (device.CMosMea.GetGroupChannelBitmaskHS1NCCol2Current((uint)i) == CMOSMeaHeadstage1NCCol2CurrentEnumNet.COL_HS_1_NC_SENSE_CURRENT)
                            {
                                enableChannels.Add(Settings.OutputStreamCurrent.Entities.Contains(Settings.SensorCurrentChannelID));
                            }
                            else
                            {
                                enableChannels.Add(false);
                            }
                        }
                        device.CMosMea.EnableChannelsInGroup(DacqGroupChannelEnumNet.HeadstageNC_1_Col_2, enableChannels);

                        enableChannels = new List<bool>();
                        channels = (int)device.CMosMea.GetGroupNumberOfChannels(DacqGroupChannelEnumNet.HeadstageNC_1_Bath);
                        for (int i = 0; i < channels; i++)
                        {
                            if (device.CMosMea.GetGroupChannelBitmaskHS1NCBathCurrent((uint)i) == CMOSMeaHeadstage1NCBathCurrentEnumNet.BATH_HS_1_NC_BATH_CURRENT)
                            {
                                enableChannels.Add(Settings.OutputStreamCurrent.Entities.Contains(Settings.BathCurrentChannelID));
                            }
                            else
                            {
                                enableChannels.Add(false);
                            }
                        }
                        device.CMosMea.EnableChannelsInGroup(DacqGroupChannelEnumNet.HeadstageNC_1_Bath, enableChannels);

                        enableChannels = new List<bool>();
                        channels = (int)device.CMosMea.GetGroupNumberOfChannels(DacqGroupChannelEnumNet.HeadstageNC_1_MiscOut);
                        for (int i = 0; i < channels; i++)
                        {
                            if (device.CMosMea.GetGroupChannelBitmaskHS1NChipTemp((uint)i) == CMOSMeaHeadstage1NChipTempEnumNet.MISC_HS_1_NC_CHIP_TEMP)
                            {
                                enableChannels.Add(false);
                            }
                            else
                            {
                                enableChannels.Add(false);
                            }
                        }
                        device.CMosMea.EnableChannelsInGroup(DacqGroupChannelEnumNet.HeadstageNC_1_MiscOut, enableChannels);

                        enableChannels = new List<bool>();
                        channels = (int)device.CMosMea.GetGroupNumberOfChannels(DacqGroupChannelEnumNet.Frame_Context);
                        for (int i = 0; i < channels; i++)
                        {
                            // Of the frame-context channels, only the packet-ID channel is turned
                            // on.
                            if (device.CMosMea.GetGroupChannelBitmaskPacketFrameContext((uint)i) == CMOSMeaPacketFrameContextGroupEnumNet.CMOS_PACKET_FRAME_CTX_PACKET_ID)
                            {
                                enableChannels.Add(true);
                            }
                            else
                            {
                                enableChannels.Add(false);
                            }
                        }
                        device.CMosMea.EnableChannelsInGroup(DacqGroupChannelEnumNet.Frame_Context, enableChannels);

                        // Reads the channel layout after all groups are enabled, because the
                        // checksums and digital size depend on which channels are on.
                        device.GetChannelLayout(out int sampleRate, out int analogChSize, out int analogChChecksum, out int digitalSize, out int digitalChChecksum, 0);
                        // One device callback delivers one dispatch window. Example: dispatchTick
                        // 100000 with Tick 50 gives 2000 samples per packet, and 40000 is passed
                        // below as 20 × 2000.
                        samplesPerPacket = (int)(dispatchTick / Settings.Tick);
                        // The block sizes depend on samplesPerPacket, so this call must follow its
                        // calculation. OnDeviceDataEvent reads the same count on each callback.
                        device.UpdateChannelBlock(20 * samplesPerPacket, samplesPerPacket, digitalChChecksum);
                        device.ChannelBlock_SetCheckChecksum((uint)analogChChecksum, (uint)digitalSize);
                        // Starting acquisition comes last, after ROIs, rates, enabled channels and
                        // block layout are all set.
                        device.StartDacq();
                    }
                }
                catch (CUsbExceptionNet e)
                {
                    EvtState?.Invoke(new StateEventArgs(timeStamp, enState.DeviceError, e.Message));
                }
            }
            else if (Settings.SourceType == enSourceType.Simulator)
            {
                // The simulator gets the current tick and the selected ROIs at each start, so
                // changes made since Initialize take effect.
                simulator.TickChannels = Settings.Tick;
                simulator.TickFrames = Settings.Tick;
                simulator.SetSensorROIs(Settings.OutputStreamFrame.Entities.GetItems());
                simulator.FrameSignalType = Settings.SimulatorSignalType;
                if (Settings.OutputStreamStgSideband.Entities.Count > 0)
                {
                    var channels = new Dictionary<int, InfoChannel>();
                    foreach (int id in Settings.OutputStreamStgSideband.Entities.GetIDs())
                    {
                        channels.Add(id, Settings.OutputStreamStgSideband.Entities[id]);
                    }
                    simulator.SetStgSidebandChannel(channels);
                }
                if (Settings.OutputStreamDigital.Entities.Count > 0)
                {
                    var channels = new Dictionary<int, InfoChannel>();
                    foreach (int id in Settings.OutputStreamDigital.Entities.GetIDs())
                    {
                        // Only digital IDs that come from the hardware map are passed on, so
                        // selected IDs without a hardware channel are not simulated.
                        if (Settings.MapHWIDs2DigitalInChIDs.ContainsValue(id))
                        {
                            channels.Add(id, Settings.OutputStreamDigital.Entities[id]);
                        }
                    }
                    simulator.SetDigitalChannel(channels);
                }
                if (Settings.OutputStreamAnalog.Entities.Count > 0)
                {
                    var channels = new Dictionary<int, InfoChannel>();
                    foreach (int id in Settings.OutputStreamAnalog.Entities.GetIDs())
                    {
                        channels.Add(id, Settings.OutputStreamAnalog.Entities[id]);
                    }
                    simulator.SetAuxiliaryChannels(channels);
                    // Selected analog channels are simulated as all-zero signals.
                    simulator.AuxiliarySignalType = enSimulatorSignalType.Zeros;
                }

                simulator.Start();
            }
            else if (Settings.SourceType == enSourceType.DataFile && fileReplayer.File.IsOpen)
            {
                // The frames are stored for OnFileReplayerEvtFrameData, which cuts every replayed
                // packet down to these ROIs.
                this.selectedSensorFrames = selectedSensorFrames;
                // A fresh token source for each replay, so a cancelled earlier run does not stop
                // the new one at once. StopAcq cancels this one.
                ctsReplay = new CancellationTokenSource();
                fileReplayer.Replay(ctsReplay.Token, true);
            }
        }

        /// <summary>
        /// Asks the device on each call. A disconnected device makes initialization and start skip
        /// all device configuration without raising an error.
        /// </summary>
        private bool IsConnected()
        {
            return device.IsConnected();
        }

        #region Data
        /// <summary>
        /// One queued unit of data from any source. The source fills only the collections it has,
        /// so which events Dispatch raises depends on which collections are non-empty.
        /// </summary>
        private class Data
        {
            public Dictionary<int, short[][]> Frames { get; set; }
            public Dictionary<int, DataBlock<short>> FramesBlock { get; set; }
            public Dictionary<int, uint[]> Digital { get; set; }
            public Dictionary<int, uint[]> AcquisitionInfo { get; set; }
            public Dictionary<int, uint[]> StgSideband { get; set; }
            public Dictionary<int, int[]> StgWaveform { get; set; }
            public Dictionary<int, int[]> Auxiliary { get; set; }
            public Dictionary<int, int[]> SensorCurrent { get; set; }
            public Dictionary<int, int[]> BathCurrent { get; set; }
            public Dictionary<int, int[]> Temperature { get; set; }

            /// <summary>
            /// Every collection starts out empty, never null, so Dispatch can check Count on each
            /// one even when the simulator or replayer left it unset.
            /// </summary>
            public Data()
            {
                FramesBlock = new Dictionary<int, DataBlock<short>>();
                Frames = new Dictionary<int, short[][]>();
                Digital = new Dictionary<int, uint[]>();
                AcquisitionInfo = new Dictionary<int, uint[]>();
                StgSideband = new Dictionary<int, uint[]>();
                StgWaveform = new Dictionary<int, int[]>();
                Auxiliary = new Dictionary<int, int[]>();
                SensorCurrent = new Dictionary<int, int[]>();
                BathCurrent = new Dictionary<int, int[]>();
                Temperature = new Dictionary<int, int[]>();
            }
        }
        #endregion

        /// <summary>
        /// Carries the averaged offsets, indexed [x, y] from 0, together with the full sensor frame
        /// they cover.
        /// </summary>
        public class SensorOffsetsEventArgs
        {
            public SensorOffsetsEventArgs(Frame chipFrame, short[,] offsets)
            {
                ChipFrame = chipFrame;
                Offsets = offsets;
            }
            public Frame ChipFrame { get; private set; }
            public short[,] Offsets { get; private set; }
        }
        /// <summary>
        /// Carries one dispatch window's frame blocks keyed by stream ID, together with the output
        /// frame stream's ID and the window start.
        /// </summary>
        public class FrameDataBlockEventArgs
        {
            public FrameDataBlockEventArgs(Guid stream, long timeStamp, Dictionary<int, DataBlock<short>> dataPackets)
            {
                Stream = stream;
                TimeStamp = timeStamp;
                DataPackets = dataPackets;
            }
            public Guid Stream { get; private set; }
            public long TimeStamp { get; private set; }
            public Dictionary<int, DataBlock<short>> DataPackets { get; private set; }
        }
        /// <summary>
        /// Generic packet event for channel streams. T is uint for digital, sideband and
        /// acquisition info, and int for analog, waveform, current and temperature.
        /// </summary>
        public class ChannelDataEventArgs<T> where T : struct
        {
            public ChannelDataEventArgs(Guid stream, long timeStamp, RawDataPacket<T> dataPacket)
            {
                Stream = stream;
                TimeStamp = timeStamp;
                DataPacket = dataPacket;
            }
            public Guid Stream { get; private set; }
            public long TimeStamp { get; private set; }
            public RawDataPacket<T> DataPacket { get; private set; }
        }
        /// <summary>
        /// The window of the packets about to be dispatched. To always equals From plus
        /// dispatchTick.
        /// </summary>
        public class TimeStampEventArgs
        {
            public TimeStampEventArgs(long from, long to)
            {
                From = from;
                To = to;
            }
            public long From { get; private set; }
            public long To { get; private set; }
        }
        public class StateEventArgs : EventArgs
        {
            public StateEventArgs(long timeStamp, enState state, string message)
            {
                TimeStamp = timeStamp;
                State = state;
                Message = message;
            }
            public long TimeStamp { get; private set; }
            public enState State { get; private set; }
            public string Message { get; private set; }
        }

        /// <summary>
        /// Start is raised by StartAcq, Finished by StopAcq, and DeviceError on any USB exception
        /// while starting, reading, stopping or initializing.
        /// </summary>
        public enum enState
        {
            Start = 0,
            Finished,
            DeviceError,
        }

        /// <summary>
        /// All data events are raised from Dispatch, on whatever thread the queue calls its data
        /// handler on.
        /// </summary>
        public event Action<FrameDataBlockEventArgs> EvtFrameDataBlock;
        public event Action<ChannelDataEventArgs<int>> EvtAnalogData;
        public event Action<ChannelDataEventArgs<int>> EvtSensorCurrentData;
        public event Action<ChannelDataEventArgs<int>> EvtTemperatureData;
        public event Action<ChannelDataEventArgs<uint>> EvtDigitalInData;
        public event Action<ChannelDataEventArgs<uint>> EvtStgSidebandData;
        public event Action<ChannelDataEventArgs<int>> EvtStgWaveformData;
        public event Action<ChannelDataEventArgs<uint>> EvtAcquisitionInfoData;
        public event Action<TimeStampEventArgs> EvtTimeStamp;
        public event Action<StateEventArgs> EvtState;
        public event Action<InstrumentBase.WatchdogEventArgs> EvtWatchdog;

        #region Data Replayer
        /// <summary>
        /// Replaced by StartAcq for every file replay. The initial instance lets StopAcq cancel
        /// safely before any replay has started.
        /// </summary>
        private CancellationTokenSource ctsReplay = new CancellationTokenSource();
        #endregion

        #region private members

        private Stopwatch stopWatch = new Stopwatch();
        private CCMOSMeaDeviceNet device;
        private object SyncLock = new object();
        private DataSimulator simulator;
        private Replayer fileReplayer;

        /// <summary>
        /// The fixed length of each dispatch window. It also sets the simulator packet span and the
        /// device packet size, so changing it changes all three together.
        /// </summary>
        private long dispatchTick = 100000;
        /// <summary>
        /// Set in StartAcq for device acquisition as dispatchTick / Tick, and used by every read in
        /// OnDeviceDataEvent.
        /// </summary>
        private int samplesPerPacket;
        private long startDateTimeTick;
        /// <summary>
        /// Start of the next dispatch window. StartAcq resets it to 0 and Dispatch advances it by
        /// dispatchTick per packet. State events report its current value.
        /// </summary>
        private long timeStamp;
        private DataQueue<Data> dataQueue;

        /// <summary>
        /// Filled by CollectFrames and returned by GetRawDataPacket. Keyed by output frame stream
        /// ID, with one chunk per frame keyed by frame index.
        /// </summary>
        private Dictionary<int, RawDataPacket<short>> packets4Get = new Dictionary<int, RawDataPacket<short>>();
        /// <summary>
        /// Target frame count per stream for the current capture, set by GetRawDataPacket as
        /// duration / Tick.
        /// </summary>
        private long grapFramesCount;
        /// <summary>
        /// Written on the dispatch path and polled by GetRawDataPacket's sleep loop. Being
        /// volatile, each poll reads the current value.
        /// </summary>
        private volatile bool collecting;

        /// <summary>
        /// These stay -1 until InitializeBranelorDevice finds the sense or bath current channel.
        /// Dispatch uses them as the keys for the current data.
        /// </summary>
        private int sensorCurrentHWID = -1;
        private int bathCurrentHWID = -1;
        /// <summary>
        /// The DC offsets of the current groups, read at initialization and added to every current
        /// sample in Dispatch.
        /// </summary>
        private int sensorCurrentDCOffset = -1;
        private int bathCurrentDCOffset = -1;

        /// <summary>
        /// Metadata template per output frame stream ID, rebuilt by UpdateFrameDataBlockMeta.
        /// Dispatch copies an entry onto every frame block it publishes for that ID.
        /// </summary>
        private Dictionary<int, DataBlockMeta> frameDataBlockMeta = new Dictionary<int, DataBlockMeta>();

        /// <summary>
        /// Set from outside this class but read only here. It must be assigned before the frame
        /// metadata is rebuilt or offsets are computed, because both look up sensor IDs and grid
        /// positions through it.
        /// </summary>
        internal SettingsCMOSMea SettingsCMOSMea
        {
            private get; set;
        }

        /// <summary>
        /// Set by the public UpdateSensorOffsets and cleared after the next frame block has been
        /// used to compute offsets.
        /// </summary>
        private bool updateSensorOffsets;

        /// <summary>
        /// The ROIs chosen for the current file replay, keyed by output frame entity ID. Replayed
        /// packets are cut to these frames.
        /// </summary>
        private Dictionary<int, InfoFrame> selectedSensorFrames = new Dictionary<int, InfoFrame>();
        #endregion
    }
}
