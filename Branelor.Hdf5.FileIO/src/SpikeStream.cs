namespace Branelor.Hdf5.FileIO {
    using DataStream;
    using System;

    /// <summary>
    /// Stores information about the BRANELOR spike stream data type.
    /// </summary>
    public class SpikeStream {

        /// <summary>
        /// Gets the type of the data.
        /// </summary>
        /// <value>
        /// The type of the data.
        /// </value>
        public enSpikeSubType SubType { get; private set; }

        /// <summary>
        /// Gets the data I/O.
        /// </summary>
        /// <value>
        /// The data I/O.
        /// </value>
        public DataIOSpikes DataIO { get; internal set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SpikeStream"/> class.
        /// </summary>
        /// <param name="subType">Type of the data.</param>
        public SpikeStream(enSpikeSubType subType) {
            this.SubType = subType;
        }
    } // class
} // namespace
