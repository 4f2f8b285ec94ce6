namespace Branelor.Hdf5.FileIO {
    using DataStream;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Stores information about the BRANELOR sensor stream data type.
    /// </summary>
    public class SensorStream {

        /// <summary>
        /// Gets the type of data stored by this instance.
        /// </summary>
        /// <value>
        /// The type.
        /// </value>
        public enFrameSubType SubType { get; private set; }

        /// <summary>
        /// Gets the type of the data.
        /// </summary>
        /// <value>
        /// The type of the data.
        /// </value>
        public Dictionary<int, Dictionary<int, DataIOArray>> DataIO { get; internal set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SensorStream"/> class.
        /// </summary>
        /// <param name="subType">Type of the data.</param>
        public SensorStream(enFrameSubType subType) {
            this.SubType = subType;
            this.DataIO = new Dictionary<int, Dictionary<int, DataIOArray>>();
        }
    } // class
} // namespace
