namespace Branelor.Hdf5.FileIO {
    using System;
    using System.Globalization;

    /// <summary>
    /// Branelor.Hdf5.FileIO.DataSourceMeta class.
    /// </summary>
    public class DataSourceMeta {

        /// <summary>
        /// Gets or sets the version.
        /// </summary>
        /// <value>
        /// The version.
        /// </value>
        public int Version { get; set; }

        /// <summary>
        /// Gets or sets the date ticks in UTC timezone.
        /// </summary>
        /// <value>
        /// The date ticks.
        /// </value>
        public long DateTicks { get; set; }

        /// <summary>
        /// Gets or sets the date.
        /// </summary>
        /// <value>
        /// The date.
        /// </value>
        public DateTime Date {
            get {
                return new System.DateTime(this.DateTicks);
            }
            set {
                this.DateTicks = value.Ticks;
            }
        }

        /// <summary>
        /// Gets or sets ticks since the acquisition was started.
        /// </summary>
        /// <value>
        /// From.
        /// </value>
        public long From { get; set; }

        /// <summary>
        /// Gets or sets ticks since the acquisition was stopped.
        /// </summary>
        /// <value>
        /// To.
        /// </value>
        public long To { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataSourceMeta"/> class.
        /// </summary>
        public DataSourceMeta() {
            this.DateTicks = 0;
            this.From = -1;
            this.To = -1;
        }

        /// <summary>
        /// Writes the specified group.
        /// </summary>
        /// <param name="group">The group.</param>
        public void Write(Hdf5Group group) {
            group.Attributes.Add<int>("Version", this.Version);
            group.Attributes.Add<string>("Date", Date.ToString(CultureInfo.InvariantCulture));
            group.Attributes.Add<long>("DateTicks", this.DateTicks);
            group.Attributes.Add<long>("From", this.From);
            group.Attributes.Add<long>("To", this.To);
        }

        /// <summary>
        /// Reads the specified group.
        /// </summary>
        /// <param name="group">The group.</param>
        public void Read(Hdf5Group group) {
            this.Version = (int)group.Attributes["Version"].Value;
            this.DateTicks = (long)group.Attributes["DateTicks"].Value;
            this.From = (long)group.Attributes["From"].Value;
            this.To = (long)group.Attributes["To"].Value;
        }
    } // class
} // namespace
