namespace Branelor.Hdf5.FileIO {

    /// <summary>
    /// Branelor.Hdf5.FileIO.Filter class.
    /// </summary>
    [System.Serializable()]
    public abstract class Filter {

        /// <summary>
        /// The kind of processing a filter performs.
        /// </summary>
        public enum ProfileType {

            /// <summary>
            /// The compression
            /// </summary>
            Compression,

            /// <summary>
            /// The shuffling
            /// </summary>
            Shuffling,

            /// <summary>
            /// The error checking
            /// </summary>
            ErrorChecking
        }

        /// <summary>
        /// The filter type identifiers.
        /// </summary>
        public enum TypeId
        {
            GZIP,
            SHUFFLING
        }

        /// <summary>
        /// Gets the profile.
        /// </summary>
        /// <value>
        /// The profile.
        /// </value>
        public abstract ProfileType Profile { get; }

        /// <summary>
        /// Gets the type identifier.
        /// </summary>
        /// <value>
        /// The type identifier.
        /// </value>
        public abstract TypeId Type { get; }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public abstract string Name { get; }


        /// <summary>
        /// Gets the description.
        /// </summary>
        /// <value>
        /// The description.
        /// </value>
        public abstract string Description { get; }


        /// <summary>
        /// Gets the name of the profile.
        /// </summary>
        /// <value>
        /// The name of the profile.
        /// </value>
        public string ProfileName {
            get {
                switch (this.Profile) {
                    case ProfileType.Compression:
                        return "Compression";
                    case ProfileType.Shuffling:
                        return "Shuffling";
                    case ProfileType.ErrorChecking:
                        return "Error checking";
                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Filter"/> class.
        /// </summary>
        protected Filter() {
        }
    } // class
} // namespace
