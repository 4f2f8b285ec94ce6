namespace Branelor.Hdf5.FileIO {

    /// <summary>
    /// Branelor.Hdf5.FileIO.BranelorHdfFile class.
    /// </summary>
    public class BranelorHdfFile {

        /// <summary>
        /// Gets a value indicating whether this instance is open.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is open; otherwise, <c>false</c>.
        /// </value>
        public bool IsOpen { get; internal set; }

        /// <summary>
        /// Gets the meta data.
        /// </summary>
        /// <value>
        /// The meta data.
        /// </value>
        public FileMeta Meta { get; internal set; }

        /// <summary>
        /// Gets the lab book instance, which contains information on the BRANELOR acquisition concerning 
        /// recording device, recording settings, and recording duration.
        /// </summary>
        /// <value>
        /// The lab book.
        /// </value>
        public LabBook LabBook { get; internal set; }

        /// <summary>
        /// Gets the acquisition instance, which contains references to the 
        /// channel and sensor data of all connected stream sources in the BRANELOR hardware manager, as well as
        /// the corresponding meta data.
        /// </summary>
        /// <value>
        /// The acquisition.
        /// </value>
        public Acquisition Acquisition { get; internal set; }

        /// <summary>
        /// Gets the custom  data.
        /// </summary>
        /// <value>
        /// The custom  data.
        /// </value>
        public System.Collections.Generic.Dictionary<System.Guid, Hdf5Group> CustomData { get; internal set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="BranelorHdfFile"/> class.
        /// </summary>
        public BranelorHdfFile() {
            this.IsOpen = false;
            this.Meta = new FileMeta();
            this.LabBook = new LabBook();
            this.Acquisition = new Acquisition();
            this.CustomData = new System.Collections.Generic.Dictionary<System.Guid, Hdf5Group>();
        }

        /// <summary>
        /// Gets the file identifier.
        /// </summary>
        /// <value>
        /// The file identifier.
        /// </value>
        public Identifier FileID { get; internal set; }

        /// <summary>
        /// Closes this instance and frees all underlying resources.
        /// </summary>
        public void Close() {

            this.IsOpen = false;

            // Clear all data I/O instances
            foreach (System.Guid uid in this.Acquisition.SensorData.Keys) {
                foreach (int frameType in this.Acquisition.SensorData[uid].DataIO.Keys) {
                    foreach (int frameSubType in this.Acquisition.SensorData[uid].DataIO[frameType].Keys) {
                        this.Acquisition.SensorData[uid].DataIO[frameType][frameSubType].Close();
                    }
                }
            }
            this.Acquisition.SensorData.Clear();

            foreach (System.Guid uid in this.Acquisition.ChannelData.Keys) {
                foreach (int analogChannelType in this.Acquisition.ChannelData[uid].DataIO.Keys) {
                    this.Acquisition.ChannelData[uid].DataIO[analogChannelType].Close();
                }
            }
            this.Acquisition.ChannelData.Clear();

            foreach (System.Guid uid in this.Acquisition.EventData.Keys) {
                this.Acquisition.EventData[uid].DataIO.Close();
            }
            this.Acquisition.EventData.Clear();

            foreach(System.Guid uid in this.Acquisition.TimeValueData.Keys)
            {
                this.Acquisition.TimeValueData[uid].DataIO.Close();
            }
            this.Acquisition.TimeValueData.Clear();

            foreach (System.Guid uid in this.Acquisition.SpikeData.Keys) {
                this.Acquisition.SpikeData[uid].DataIO.Close();
            }
            this.Acquisition.SpikeData.Clear();

            foreach (System.Guid uid in this.Acquisition.SegmentData.Keys) {
                foreach (DataIOSegment dataIO in this.Acquisition.SegmentData[uid].DataIO.Values) {
                    dataIO.Close();
                }
            }
            this.Acquisition.SegmentData.Clear();

            foreach (System.Guid uid in this.CustomData.Keys) {

            }
            this.CustomData.Clear();
        }
    } // class
} // namespace
