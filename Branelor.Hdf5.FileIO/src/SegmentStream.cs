namespace Branelor.Hdf5.FileIO {
    using DataStream;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Stores information about the BRANELOR segment stream data type.
    /// </summary>
    public class SegmentStream {

        /// <summary>
        /// Gets the type of data stored by this instance.
        /// </summary>
        /// <value>
        /// The type.
        /// </value>
        public enSegmentSubType SubType { get; private set; }

        /// <summary>
        /// Gets the data I/O.
        /// </summary>
        /// <value>
        /// The data I/O.
        /// </value>
        public Dictionary<int, DataIOSegment> DataIO { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SegmentStream"/> class.
        /// </summary>
        /// <param name="subType">Type of the data.</param>
        public SegmentStream(enSegmentSubType subType) {
            this.SubType = subType;
            this.DataIO = new Dictionary<int, DataIOSegment>();
        }
    } // class
} // namespace
