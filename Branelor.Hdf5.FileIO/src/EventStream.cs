namespace Branelor.Hdf5.FileIO {
    using DataStream;
    using System;

    /// <summary>
    /// Stores information about the BRANELOR event stream data type.
    /// </summary>
    public class EventStream {

        /// <summary>
        /// Gets the type of data stored by this instance.
        /// </summary>
        /// <value>
        /// The type.
        /// </value>
        public enEventSubType SubType { get; private set; }

        /// <summary>
        /// Gets the data I/O.
        /// </summary>
        /// <value>
        /// The data I/O.
        /// </value>
        public DataIOEvent DataIO { get; internal set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="EventStream"/> class.
        /// </summary>
        /// <param name="subType">Type of the data.</param>
        public EventStream(enEventSubType subType) {
            this.SubType = subType;
        }
    } // class
} // namespace
