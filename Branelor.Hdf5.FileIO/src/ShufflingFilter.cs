namespace Branelor.Hdf5.FileIO {
    using System;

    /// <summary>
    /// Branelor.Hdf5.FileIO.ShufflingFilter class.
    /// </summary>
    [System.Serializable()]
    public class ShufflingFilter : Filter {

        /// <summary>
        /// Gets the profile.
        /// </summary>
        /// <value>
        /// The profile.
        /// </value>
        public override ProfileType Profile {
            get {
                return ProfileType.Shuffling;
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
                return TypeId.SHUFFLING;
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
                return "Shuffling";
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
                return "Data is shuffled by its byte position in the data unit to improve compression performance.That means the 1st, 2nd, 3rd, and 4th bytes of integers are stored together respectively.";
            }
        }
    } // class
} // namespace
