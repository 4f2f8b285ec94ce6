namespace Branelor.Hdf5.FileIO {
    using System;

    /// <summary>
    /// Branelor.Hdf5.FileIO.GzipFilter class.
    /// </summary>
    [System.Serializable()]
    public class GzipFilter : Filter {

        private uint compressionLevel;

        /// <summary>
        /// Gets the profile.
        /// </summary>
        /// <value>
        /// The profile.
        /// </value>
        public override ProfileType Profile {
            get {
                return ProfileType.Compression;
            }
        }

        /// <summary>
        /// Gets the type identifier.
        /// </summary>
        /// <value>
        /// The type identifier.
        /// </value>
        public override TypeId Type {
            get {
                return TypeId.GZIP;
            }
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public override string Name {
            get {
                return "Gzip Compression";
            }
        }

        /// <summary>
        /// Gets the description.
        /// </summary>
        /// <value>
        /// The description.
        /// </value>
        public override string Description {
            get {
                return "Data compression using the zlib library (part of the HDF5 defintion and thus provided by every HDF5 installation).";
            }
        }

        /// <summary>
        /// Gets the compression level. [Ranges from 0 = no compression to 9 = high compression, but slow]
        /// </summary>
        /// <value>
        /// The compression level.
        /// </value>
        public uint CompressionLevel {
            get {
                return this.compressionLevel;
            }
            set {
                if (value < 10) {
                    this.compressionLevel = value;
                }
            }
        }

        /// <summary>
        /// Gets the range of compression level.
        /// </summary>
        /// <value>
        /// The range of compression level.
        /// </value>
        public Tuple<int, int> RangeOfCompressionLevel {
            get {
                return new Tuple<int, int>(0, 9);
            }
        }
    } // class
} // namespace
