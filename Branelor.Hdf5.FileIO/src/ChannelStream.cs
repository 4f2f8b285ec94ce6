namespace Branelor.Hdf5.FileIO {
    using DataStream;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Stores information about the BRANELOR channel stream data type.
    /// </summary>
    public class ChannelStream {

        /// <summary>
        /// Gets the type of the data.
        /// </summary>
        /// <value>
        /// The type of the data.
        /// </value>
        public enAnalogSubType SubType { get; private set;}

        /// <summary>
        /// Gets the type of the data.
        /// </summary>
        /// <value>
        /// The type of the data.
        /// </value>
        public Dictionary<int, DataIOChannels> DataIO { get; internal set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ChannelStream"/> class.
        /// </summary>
        /// <param name="subType">Type of the data.</param>
        public ChannelStream(enAnalogSubType subType) {
            this.SubType = subType;
            this.DataIO = new Dictionary<int, DataIOChannels>();
        }
    } // class
} // namespace
