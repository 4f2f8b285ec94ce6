namespace Branelor.Hdf5.FileIO {
    using Branelor.DataStream;
    using System;

    /// <summary>
    /// Branelor.Hdf5.FileIO.FileMeta class.
    /// </summary>
    public class FileMeta {

        /// <summary>
        /// Gets or sets the version.
        /// </summary>
        /// <value>
        /// The version.
        /// </value>
        public int FileVersion { get; set; }

        /// <summary>
        /// Gets or sets the date ticks in UTC timezone.
        /// </summary>
        /// <value>
        /// The date ticks.
        /// </value>
        public long DateTimeTicks { get; set; }

        /// <summary>
        /// Gets or sets the date.
        /// </summary>
        /// <value>
        /// The date.
        /// </value>
        public DateTime Date {
            get {
                return new System.DateTime(this.DateTimeTicks);
            }
            set {
                this.DateTimeTicks = value.Ticks;
            }
        }

        /// <summary>
        /// Gets or sets the name of the program.
        /// </summary>
        /// <value>
        /// The name of the program.
        /// </value>
        public string ProgramName { get; set; }

        /// <summary>
        /// Gets or sets the program version.
        /// </summary>
        /// <value>
        /// The program version.
        /// </value>
        public string ProgramVersion { get; set; }
        private int Version = 1;

        /// <summary>
        /// Initializes a new instance of the <see cref="FileMeta"/> class.
        /// </summary>
        public FileMeta() {
            this.FileVersion = 2;
            this.ProgramName = "Unknown";
            this.ProgramVersion = "Unknown";
            this.DateTimeTicks = 0;
        }

        /// <summary>
        /// Copies the specified source.
        /// </summary>
        /// <param name="source">The source.</param>
        public void Copy(FileMeta source) {
            this.ProgramName = source.ProgramName;
            this.ProgramVersion = source.ProgramVersion;
            this.DateTimeTicks = source.DateTimeTicks;
        }

        /// <summary>
        /// Writes the specified .file.
        /// </summary>
        /// <param name="file">The .file.</param>
        public void Write(Hdf5File file) {
            file.Attributes.Add<Int32>("Version", this.Version);
            file.Attributes.Add<Int32>("FileVersion", this.FileVersion);
            file.Attributes.Add<string>("ProgramName", this.ProgramName);
            file.Attributes.Add<string>("ProgramVersion", this.ProgramVersion);
            file.Attributes.Add<string>("DateTime", this.Date.ToString());
            file.Attributes.Add<long>("DateTimeTicks", this.DateTimeTicks);
        }

        /// <summary>
        /// Reads the specified .file.
        /// </summary>
        /// <param name="file">The .file.</param>
        /// <exception cref="System.Exception">Error reading file header.</exception>
        public void Read(Hdf5File file) {
            try {
                var version = (Int32)file.Attributes["Version"].Value;
                this.FileVersion = (Int32)file.Attributes["FileVersion"].Value;
                this.ProgramName = (string)file.Attributes["ProgramName"].Value;
                this.ProgramVersion = (string)file.Attributes["ProgramVersion"].Value;
                this.DateTimeTicks = (long)file.Attributes["DateTimeTicks"].Value;
            }
            catch (Exception) {
                throw new Exception("Error reading file header.");
            }
        }
    } // class
} // namespace
