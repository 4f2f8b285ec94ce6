/*
 * Opens a recording file through the HDF5 reader and publishes its contents in four output buffers
 * that other components read. OpenFile checks the file and its extension, closes any file already
 * open, clears the buffers and opens the new file. ReadStreamsFromFile then loads all event
 * streams and prepares the sensor buffer from the first sensor stream, which it records in
 * selectedSensorStream. The sensor load methods and the Frame-based read methods look up ROIs and
 * datasets in that stream, so they need a file opened with readStreams left true. EvtFileState
 * reports each open attempt and each close.
 */
using Branelor.CMOS.Base;
using Branelor.CMOS.DeviceSettings;
using Branelor.DataStream;
using Branelor.Hdf5.FileIO;
using BranelorFilterLib;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Branelor.CMOS.FileIO
{
    public class Reader
    {
        /// <summary>
        /// Raised after each open attempt, with Open false when opening fails, and by CloseFile. An
        /// exception while reading streams ends OpenFile without raising it.
        /// </summary>
        public event Action<EvtFileStateEventArgs> EvtFileState;

        public static string Type = "FileReader";
        public static Guid TypeID = new Guid("17441E8D-E9F7-4827-9E6E-04EDCE5808B7");


        public Hdf5.FileIO.Identifier ID { get; private set; }

        public UIReader UserInterface { get; private set; }
        public SettingsReader Settings { get; set; }

        public bool IsFileOpen
        {
            get
            {
                if (reader == null)
                    return false;
                return reader.File.IsOpen;
            }
        }
        public BranelorHdfFile FileMeta { get { return reader.File; } }
        /// <summary>
        /// Set only after a successful open. Until then the three path properties below return
        /// null, as the Path methods do for a null path.
        /// </summary>
        public string RawDataFile { get; protected set; }
        public string RawDataFileName { get { return Path.GetFileNameWithoutExtension(RawDataFile); } }
        public string RawDataPath { get { return Path.GetDirectoryName(RawDataFile); } }
        public string RawDataFileExtension { get { return Path.GetExtension(RawDataFile); } }

        // the external component, other components can grab events from that buffer component


        public DataBufferSensor<double> OutSensorData { get; private set; }
        public DataBufferEvent<uint> OutEventData { get; private set; }
        public DataBufferChannel<uint> OutDigitalChannelData { get; private set; }
        public DataBufferChannel<int> OutAnalogChannelData { get; private set; }

        private Hdf5.FileIO.Reader reader = new Hdf5.FileIO.Reader(); // creates new reader object
        /// <summary>
        /// Set by ReadStreamsFromFile; it must be set before any sensor load or Frame-based read.
        /// </summary>
        private Guid selectedSensorStream = Guid.Empty;
        private long selectedDataFrom = -1;
        private long selectedDataTo = -1;


        public Reader()
        {
            // Each instance gets a fresh Guid, so the ID of every Reader, and of the buffers
            // tagged with it, differs from other instances.
            ID = new Hdf5.FileIO.Identifier(Reader.Type, Reader.TypeID, Reader.Type, Guid.NewGuid());
            Settings = new SettingsReader();
            UserInterface = new UIReader();

            OutSensorData = new DataBufferSensor<double>(ID, "SensorData");
            OutEventData = new DataBufferEvent<uint>(ID, "EventData");
            OutAnalogChannelData = new DataBufferChannel<int>(ID, "AuxChannelData");
            OutDigitalChannelData = new DataBufferChannel<uint>(ID, "DigitalInChannelData");
        }


        public async Task<bool> OpenFile(string fileName, bool readStreams = true)
        {
            if (!File.Exists(fileName))
            {
                MessageBox.Show(fileName + "\ndoes not exists!");
                return false;
            }

            string ext = System.IO.Path.GetExtension(fileName);

            // Extensions are compared case-sensitively with a dot prepended, so a file ending in
            // an upper-case form of a listed extension is rejected as unknown.
            if (ext == "." + FileExtensions.ControlRawData ||
                ext == "." + FileExtensions.ToolResults ||
                ext == "." + FileExtensions.ToolsTemplate ||
                ext == "." + FileExtensions.ToolsExport)
            {
                // Closing the previous file raises EvtFileState for it before the new reader
                // replaces it.
                if (this.IsFileOpen)
                    this.CloseFile();

                reader = new Hdf5.FileIO.Reader();
            }
            else
            {
                MessageBox.Show(fileName + "\nunknown extension!");
                return false;
            }

            // The buffers are cleared before the open is tried, so they are cleared even when the
            // open below fails.
            OutEventData.Clear();
            OutSensorData.Clear();
            OutAnalogChannelData.Clear();
            OutDigitalChannelData.Clear();

            try
            {
                this.reader.Open(fileName);
                this.RawDataFile = fileName;
            }
            catch (Exception ex)
            {
                MessageBox.Show(fileName + "\ncould not be opened!\n" + ex.Message);
                EvtFileState?.Invoke(new EvtFileStateEventArgs(fileName, false));
                return false;
            }

            // With readStreams false only the file is open, and no sensor stream is selected for
            // the sensor load methods.
            if (readStreams)
                await this.ReadStreamsFromFile();

            EvtFileState?.Invoke(new EvtFileStateEventArgs(fileName, this.IsFileOpen));

            return this.IsFileOpen;
        }


        private async Task ReadStreamsFromFile()
        {
            //
            // SENSOR
            //
            try
            {
                // MeaType must be the exact name of an enChipType member, or Enum.Parse throws.
                // The exception is rethrown and leaves OpenFile, which then raises no EvtFileState
                // even though the file is open.
                enChipType chipType = (enChipType)Enum.Parse(typeof(enChipType), reader.File.LabBook.MeaType);

                OutSensorData.CMosMeaMeta.Reset(chipType, reader.File.LabBook.MeaName, reader.File.LabBook.MeaSN);
                OutSensorData.From = 0;
                OutSensorData.To = reader.File.LabBook.RecordingDuration;
                // Provisional tick. It is replaced below by the tick of the first sensor dataset
                // when the file has a sensor stream.
                OutSensorData.Tick = 50;
            }
            catch (Exception ew)
            {
                string msg = ew.Message;
                throw ew;
            }

            //
            // EVENT
            //
            foreach (var kvp in this.reader.File.Acquisition.EventData)
            {
                var stream = kvp.Value;

                // Each event stream becomes one buffer stream keyed by the file's stream Guid and
                // labelled with its sub type. It holds one entity for each entity ID in the events
                // read.
                var db = new DataBufferEvent<uint>.Stream();
                db.DataSubType = stream.SubType;
                db.Label = stream.SubType.ToString();
                
                db.From = stream.DataIO.From;
                db.To = stream.DataIO.To;
                db.Entities = new Dictionary<int, DataBufferEvent<uint>.Entity>();

                // ConfigureAwait(false) lets the rest of this method continue on a thread-pool
                // thread; the await in OpenFile still returns to its own captured context.
                var spikeEvents = await reader.ReadEventsAsync<uint>(kvp.Key).ConfigureAwait(false);

                foreach (int entityId in spikeEvents.Keys)
                {
                    var e = new DataBufferEvent<uint>.Entity();
                    e.Label = stream.DataIO.Meta[entityId].Label;
                    e.Source = "";
                    e.Data = spikeEvents[entityId];
                    db.Entities.Add(entityId, e);
                }
                OutEventData.Streams.Add(kvp.Key, db);
            }

            //
            // SENSOR DATA      
            //
            OutSensorData.Rois.Clear();
            // Only the first sensor stream is used, because the break ends the loop after it. Its
            // first ROI's first dataset supplies the tick. Each ROI gets an empty DataBlock
            // placeholder and its Frame in Rois, and the loads later replace the block by ROI ID.
            // A stream without ROIs or datasets makes First throw.
            foreach (var stream in this.reader.File.Acquisition.SensorData.Keys)
            {
                selectedSensorStream = stream;
                var ss = this.reader.File.Acquisition.SensorData[stream];

                OutSensorData.Tick = ss.DataIO.First().Value.First().Value.Meta.Tick;

                OutSensorData.BufferedFrom = 0;
                OutSensorData.BufferedTo = 0;

                foreach (int dataID in ss.DataIO.Keys)
                {
                    OutSensorData.Entities.Add(dataID, new DataBlock<double>()); 
                    OutSensorData.Rois.Add(dataID, ss.DataIO[dataID].First().Value.Meta.Frame);
                }
                break;
            }
        }


        /// <summary>
        /// Only the sensor buffer is cleared here; the event and channel buffers keep their data
        /// until the next OpenFile. The event reports IsFileOpen as read after Close.
        /// </summary>
        public void CloseFile()
        {
            if (this.reader != null)
            {
                this.reader.Close();
                OutSensorData.Clear();
                EvtFileState?.Invoke(new EvtFileStateEventArgs(this.RawDataFile, this.IsFileOpen));
            }
        }



        /// <summary>
        /// Loads, for every ROI, each dataset whose stored range encloses from..to, with both ends
        /// inclusive. For example, a dataset covering 0..1000 is loaded for 200..500 but skipped
        /// for 900..1100. Each load replaces Entities[roiID] and the buffered range, so when two
        /// datasets of one ROI qualify, the last one read is kept. NotifyFinished runs at the end
        /// even if a load stopped on cancellation.
        /// </summary>
        public async Task LoadSelectedSensorDataAsync(long from, long to, CancellationToken cancellationToken)
        {
            OutSensorData.Clear();

            this.selectedDataFrom = from;
            this.selectedDataTo = to;

            SensorStream ss = this.reader.File.Acquisition.SensorData[selectedSensorStream];
            List<int> rois = new List<int>(ss.DataIO.Keys);

            foreach (int roiID in rois)
            {
                List<int> datasetIDs = new List<int>(ss.DataIO[roiID].Keys);

                foreach (int datasetID in datasetIDs)
                {
                    if (from >= ss.DataIO[roiID][datasetID].From && to <= ss.DataIO[roiID][datasetID].To)
                    {
                        Frame f = ss.DataIO[roiID][datasetID].Meta.Frame;
                        await LoadRoiData(roiID, f, from, to, datasetID, cancellationToken);
                    }
                }
            }

            OutSensorData.NotifyFinished();
        }
        

        /// <summary>
        /// Finds the ROI that contains roi and a dataset of that ROI that encloses from..to, then
        /// loads only that region. A failed lookup still calls NotifyFinished, but a load stopped
        /// by cancellation returns without it.
        /// </summary>
        public async Task LoadSelectedSensorDataAsync(Frame roi, long from, long to, CancellationToken cancellationToken)
        {
            OutSensorData.Clear();

            if (!TryGetRoiIDForFrame(roi, out int roiID))
            {
                OutSensorData.NotifyFinished();
                return;
            }

            if (!TryGetDatasetID(from, to, roiID, out int datasetID))
            {
                OutSensorData.NotifyFinished();
                return;
            }

            if (await LoadRoiData(roiID, roi, from, to, datasetID, cancellationToken))
                OutSensorData.NotifyFinished();
        }


        /// <summary>
        /// Reads the frame's samples for the range, records the buffered range and fills the sensor
        /// ID map. It then optionally subtracts offsets and finally scales by the block's
        /// ConversionFactor, so the offset correction works on unscaled values. Cancellation is
        /// checked only between these steps. On cancel the method returns false, and
        /// Entities[roiID] keeps the data as far as it was processed.
        /// </summary>
        private async Task<bool> LoadRoiData(int roiID, Frame roi, long from, long to, int datasetID, CancellationToken cancellationToken)
        {
            OutSensorData.Entities[roiID] = await reader.ReadSensorDataAsync<double>(selectedSensorStream, roiID, datasetID, roi, from, to);

            OutSensorData.BufferedFrom = from;
            OutSensorData.BufferedTo = to;

            UpdateSensorIDsInBlock(OutSensorData.Entities[roiID].Meta);

            if (Settings.CorrectSensorOffsets)
            {
                if (cancellationToken.IsCancellationRequested)
                    return false;

                OffsetFilter offsetCorrection = new OffsetFilter(0, true);
                await Task.Run(() => offsetCorrection.Apply(OutSensorData.Entities[roiID]));
            }

            if (cancellationToken.IsCancellationRequested)
                return false;

            var scaling = new ScalingFilter(OutSensorData.Entities[roiID].Meta.ConversionFactor);
            await Task.Run(() => scaling.Apply(OutSensorData.Entities[roiID]));

            return true;
        }


        /// <summary>
        /// SensorID is indexed [x, y] relative to the region, and each cell holds the ID of the
        /// chip sensor at (Region.Left + x, Region.Top + y). For a region at left 10 and top 4,
        /// SensorID[1, 0] is the sensor at (11, 4). This needs CMosMeaMeta reset with the chip
        /// type, which ReadStreamsFromFile does.
        /// </summary>
        private void UpdateSensorIDsInBlock(DataBlockMeta meta)
        {
            meta.SensorID = new int[meta.Region.Width, meta.Region.Height];

            for (int x = 0; x < meta.Region.Width; ++x)
                for (int y = 0; y < meta.Region.Height; ++y)
                    meta.SensorID[x, y] = OutSensorData.CMosMeaMeta.GetSensorInfo(meta.Region.Left + x, meta.Region.Top + y).ID;
        }


        /// <summary>
        /// Picks the first dataset, in the dictionary's enumeration order, whose From..To encloses
        /// the request with both ends inclusive. When none does, FirstOrDefault yields a default
        /// pair with key 0 and a null value, which the Equals test detects.
        /// </summary>
        private bool TryGetDatasetID(long from, long to, int roiID, out int datasetID)
        {
            var ds = reader.File.Acquisition.SensorData[selectedSensorStream].DataIO[roiID].FirstOrDefault(x => x.Value.From <= from && x.Value.To >= to);

            if (ds.Equals(default(KeyValuePair<int, DataIOArray>)))
            {
                datasetID = -1;
                return false;
            }

            datasetID = ds.Key;
            return true;
        }


        /// <summary>
        /// A ROI matches when the frame of its first dataset contains the requested frame; the
        /// first match in enumeration order wins.
        /// </summary>
        private bool TryGetRoiIDForFrame(Frame roi, out int roiID)
        {
            var ds = reader.File.Acquisition.SensorData[selectedSensorStream].DataIO.FirstOrDefault(x => x.Value.First().Value.Meta.Frame.Containes(roi));

            if (ds.Equals(default(KeyValuePair<int, Dictionary<int, DataIOArray>>)))
            {
                roiID = -1;
                return false;
            }

            roiID = ds.Key;
            return true;
        }


        /// <summary>
        /// Loads the full stored range of the first dataset of the ROI that contains roi.
        /// </summary>
        public async Task LoadSelectedSensorDataAsync(Frame roi, CancellationToken cancellationToken)
        {
            OutSensorData.Clear();

            SensorStream ss = this.reader.File.Acquisition.SensorData[selectedSensorStream];

            if (!TryGetRoiIDForFrame(roi, out int roiID))
            {
                OutSensorData.NotifyFinished();
                return;
            }

            int datasetID = ss.DataIO[roiID].Keys.First();

            if (await LoadRoiData(roiID, roi, ss.DataIO[roiID][datasetID].From, ss.DataIO[roiID][datasetID].To, datasetID, cancellationToken))
                OutSensorData.NotifyFinished();
        }


        /// <summary>
        /// Passes the request straight through; unlike the Frame-only overloads, it neither
        /// resolves IDs nor fills the sensor ID map.
        /// </summary>
        public async Task<DataBlock<T>> ReadSensorDataAsync<T>(Guid stream, int entityID, int datasetID, Frame frame)
        {
            return await this.reader.ReadSensorDataAsync<T>(stream, entityID, datasetID, frame);
        }


        public async Task<DataBlock<T>> ReadSensorDataAsync<T>(Guid stream, int entityID, int datasetID, Frame frame, long from, long to)
        {
            return await this.reader.ReadSensorDataAsync<T>(stream, entityID, datasetID, frame, from, to);
        }


        /// <summary>
        /// Resolves the ROI from the frame, reads its whole first dataset and adds the sensor ID
        /// map. Returns null when no ROI contains the frame, and leaves OutSensorData untouched.
        /// </summary>
        public async Task<DataBlock<T>> ReadSensorDataAsync<T>(Frame frame)
        {
            if (TryGetRoiIDForFrame(frame, out int roiID))
            {
                int datasetID = reader.File.Acquisition.SensorData[selectedSensorStream].DataIO[roiID].Keys.First();
               
                DataBlock<T> blk = await this.reader.ReadSensorDataAsync<T>(selectedSensorStream, roiID, datasetID, frame);
               
                UpdateSensorIDsInBlock(blk.Meta);

                return blk;
            }

            return null;
        }

        public async Task<DataBlock<T>> ReadSensorDataAsync<T>(Frame frame, T[] array)
        {
            if (TryGetRoiIDForFrame(frame, out int roiID))
            {
                int datasetID = reader.File.Acquisition.SensorData[selectedSensorStream].DataIO[roiID].Keys.First();

                DataBlock<T> blk = await this.reader.ReadSensorDataAsync<T>(selectedSensorStream, roiID, datasetID, frame, array);

                UpdateSensorIDsInBlock(blk.Meta);

                return blk;
            }

            return null;
        }


        /// <summary>
        /// Returns null when no ROI contains the frame or when no dataset of that ROI encloses
        /// from..to.
        /// </summary>
        public async Task<DataBlock<T>> ReadSensorDataAsync<T>(Frame frame, long from, long to)
        {
            
            if (TryGetRoiIDForFrame(frame, out int roiID) && TryGetDatasetID(from, to, roiID, out int datasetID))
            {
                DataBlock<T> blk = await reader.ReadSensorDataAsync<T>(selectedSensorStream, roiID, datasetID, frame, from, to);

                UpdateSensorIDsInBlock(blk.Meta);

                return blk;
            }

            return null;
        }


        public async Task<DataBlock<T>> ReadSensorDataAsync<T>(Frame frame, long from, long to, T[] array)
        {

            if (TryGetRoiIDForFrame(frame, out int roiID) && TryGetDatasetID(from, to, roiID, out int datasetID))
            {
                DataBlock<T> blk = await reader.ReadSensorDataAsync<T>(selectedSensorStream, roiID, datasetID, frame, from, to, array);

                UpdateSensorIDsInBlock(blk.Meta);

                return blk;
            }

            return null;
        }


        /// <summary>
        /// The channel, event, segment and spike reads below pass straight to the HDF5 reader for
        /// the given stream Guid.
        /// </summary>
        public async Task<Dictionary<int, T[]>> ReadChannelDataAsync<T>(Guid stream, int datasetID)
        {
            return await this.reader.ReadChannelDataAsync<T>(stream, datasetID);
        }


        public async Task<Dictionary<int, T[]>> ReadChannelDataAsync<T>(Guid stream, int datasetID, long from, long to)
        {
            return await this.reader.ReadChannelDataAsync<T>(stream, datasetID, from, to);
        }


        public async Task<Dictionary<int, List<DataEvent<T>>>> ReadEventsAsync<T>(Guid stream) where T : struct
        {
            return await this.reader.ReadEventsAsync<T>(stream);
        }


        public async Task<List<DataSegment<T>>> ReadSegmentsAsync<T>(Guid stream, int entityID) where T : struct
        {
            return await this.reader.ReadSegmentsAsync<T>(stream, entityID);
        }
        

        public async Task<Dictionary<int, List<DataSpike>>> ReadSpikesAsync(Guid stream)
        {
            return await this.reader.ReadSpikesAsync(stream);
        }


        public string GetRawDataLinkLocation()
        {
            return this.reader.GetAcquisitionTargetPath();
        }


        public class EvtFileStateEventArgs : EventArgs
        {
            public string FileName { get; private set; }
            public bool Open { get; private set; }


            public EvtFileStateEventArgs(string fileName, bool open)
            {
                this.FileName = fileName;
                this.Open = open;
            }
        }
    }
}
