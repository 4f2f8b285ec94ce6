namespace Branelor.Hdf5.FileIO {
    using Branelor.DataStream;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Contains information and meta data about the acquired data streams.
    /// </summary>
    public class Acquisition {

        /// <summary>
        /// Gets the meta information about the acquired data from what kind of input device (target) data was requested from.
        /// </summary>
        /// <value>
        /// The meta information.
        /// </value>
        public DataSourceMeta Meta { get; internal set; }

        /// <summary>
        /// Gets the sensor data.
        /// </summary>
        /// <value>
        /// The sensor data.
        /// </value>
        public Dictionary<Guid, SensorStream> SensorData { get; internal set; }

        /// <summary>
        /// Gets the channel data.
        /// </summary>
        /// <value>
        /// The channel data.
        /// </value>
        public Dictionary<Guid, ChannelStream> ChannelData { get; internal set; }

        /// <summary>
        /// Gets the event data.
        /// </summary>
        /// <value>
        /// The event data.
        /// </value>
        public Dictionary<Guid, EventStream> EventData { get; internal set; }

        /// <summary>
        /// Gets the spike data.
        /// </summary>
        /// <value>
        /// The spike data.
        /// </value>
        public Dictionary<Guid, SpikeStream> SpikeData { get; internal set; }

        public Dictionary<Guid, TimeValueStream> TimeValueData { get; internal set; }
        /// <summary>
        /// Gets the segment data.
        /// </summary>
        /// <value>
        /// The segment data.
        /// </value>
        public Dictionary<Guid, SegmentStream> SegmentData { get; internal set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="Acquisition"/> class.
        /// </summary>
        public Acquisition() {
            this.Meta = new DataSourceMeta();
            this.SensorData = new Dictionary<Guid, SensorStream>();
            this.ChannelData = new Dictionary<Guid, ChannelStream>();
            this.EventData = new Dictionary<Guid, EventStream>();
            this.SpikeData = new Dictionary<Guid, SpikeStream>();
            this.TimeValueData = new Dictionary<Guid, TimeValueStream>();
            this.SegmentData = new Dictionary<Guid, SegmentStream>();
        }
    } // class
} // namespace
