/*
 * Provides the shared base for file readers and writers: a catalogue of name and Guid pairs that
 * tag the file and each stream, meta and data item, closing of the open file, and a helper that
 * turns dataset dimensions into an element count. Each Type string belongs with the TypeID Guid
 * declared beside it, and the pair is handed to Identifier so the tag is stored as attributes on a
 * group or dataset. Close releases the file specification first and the underlying HDF5 file
 * second. GetItemCount multiplies the extents of a one-, two- or three-dimensional shape.
 */
using System;

namespace Branelor.Hdf5.FileIO
{
    /// <summary>
    /// The catalogue entries are public static fields, not readonly, so assigning one anywhere
    /// changes the tag written for every later item of that kind. Each Guid is a fixed literal, so
    /// every file written by this code carries identical type IDs for the same kind of item. The
    /// data blocks here use TypeSensorEntityData with TypeIDSensorEntityData, and
    /// TypeEventEntityData with TypeIDEventEntityData.
    /// </summary>
    public abstract class BaseH5IO
    {
        #region File region definitions
        /// <summary>
        /// Unlike the entries below, this name has no matching Guid field.
        /// </summary>
        public static String StreamSubType = "SubType";
        /// <summary>
        /// File type data recording.
        /// </summary>
        public static String DataFileType = "BranelorData";
        /// <summary>
        ///  File type stream data recording.
        /// </summary>
        public static Guid DataFileTypeID = new Guid("{CABB6CDD-47E0-417A-8E04-5664CBBC449B}");
        /// <summary>
        /// File type settings.
        /// </summary>
        public static String SettingsFileType = "BranelorSettings";
        /// <summary>
        ///  File type settings ID.
        /// </summary>
        public static Guid SettingsFileTypeID = new Guid("{BBDBAB5F-5C91-406C-9632-12CB1CB38D60}");

        /// <summary>
        /// Type acquisition.
        /// </summary>
        public static String TypeAcquisition = "Acquisition";
        /// <summary>
        /// Type acquisition ID.
        /// </summary>
        public static Guid TypeIDAcquisition = new Guid("{650D88CE-9F24-4B20-AC2B-254DEFD12761}");

        /// <summary>
        /// Type for sensor streams.
        /// </summary>
        public static String TypeSensorStream = "SensorStream";
        /// <summary>
        /// Type  ID for sensor streams.
        /// </summary>
        public static Guid TypeIDSensorStream = new Guid("{15E5A1FE-DF2F-421B-8B60-23EEB2213C45}");

        /// <summary>
        /// Type for meta data of sensor entities.
        /// </summary>
        public static String TypeSensorEntityMeta = "SensorMeta";
        /// <summary>
        /// Type ID for meta data of sensor entities.
        /// </summary>
        public static Guid TypeIDSensorEntityMeta = new Guid("{AB2AA189-2E72-4148-A2EF-978119223412}");

        /// <summary>
        /// Type for data of sensor entities.
        /// </summary>
        public static String TypeSensorEntityData = "SensorData";
        /// <summary>
        /// Type ID for data of sensor entities.
        /// </summary>
        public static Guid TypeIDSensorEntityData = new Guid("{49DA47DF-F397-4121-B5DA-35317A93E705}");

        /// <summary>
        /// Type for channel streams.
        /// </summary>
        public static String TypeChannelStream = "ChannelStream";
        /// <summary>
        /// Type for ChannelStream.
        /// </summary>
        public static Guid TypeIDChannelStream = new Guid("{9217AEB4-59A0-4D7F-BDCD-0371C9FD66EB}");

        /// <summary>
        /// Type for meta data of channel entities.
        /// </summary>
        public static String TypeChannelEntityMeta = "ChannelMeta";
        /// <summary>
        /// Type ID for meta data of channel entities.
        /// </summary>
        public static Guid TypeIDChannelEntityMeta = new Guid("{9E8AC9CD-5571-4EE5-BBFA-8E9D9C436DAA}");

        /// <summary>
        /// Type for data of channel entities.
        /// </summary>
        public static String TypeChannelEntityData = "ChannelData";
        /// <summary>
        /// Type ID for data of channel entities.
        /// </summary>
        public static Guid TypeIDChannelEntityData = new Guid("{5EFE7932-DCFE-49FF-BA53-25ACCFF5D622}");

        /// <summary>
        /// Type for event streams.
        /// </summary>
        public static String TypeEventStream = "EventStream";
        /// <summary>
        /// Type ID for event streams.
        /// </summary>
        public static Guid TypeIDEventStream = new Guid("{09F288A5-6286-4BED-A05C-02859BAEA8E3}");

        /// <summary>
        /// Type for meta data of event entities.
        /// </summary>
        public static String TypeEventEntityMeta = "EventMeta";
        /// <summary>
        /// Type ID for meta data of event entities.
        /// </summary>
        public static Guid TypeIDEventEntityMeta = new Guid("{8F58017A-1279-4D0F-80B0-78F2D80402B4}");

        /// <summary>
        /// Type for data of event entities.
        /// </summary>
        public static String TypeEventEntityData = "EventData";
        /// <summary>
        /// Type ID for data of event entities.
        /// </summary>
        public static Guid TypeIDEventEntityData = new Guid("{ABCA7B0C-B6CE-49FA-AD74-A20C352FE4A7}");

        /// <summary>
        /// Type for segment streams.
        /// </summary>
        public static String TypeSegmentStream = "SegmentStream";
        /// <summary>
        /// Type ID for segment streams.
        /// </summary>
        public static Guid TypeIDSegmentStream = new Guid("{DD6D8CBE-71A1-4FD1-8A0D-C58DC8EEA787}");

        /// <summary>
        /// Type for meta data of segment entities.
        /// </summary>
        public static String TypeSegmentEntityMeta = "SegmentMeta";
        /// <summary>
        /// Type ID for meta data of segment entities.
        /// </summary>
        public static Guid TypeIDSegmentEntityMeta = new Guid("{02961D89-A9A2-4B74-9B32-37F828A79973}");

        /// <summary>
        /// Type for data of segment entities.
        /// </summary>
        public static String TypeSegmentEntityData = "SegmentData";
        /// <summary>
        /// Type ID for data of segment entities.
        /// </summary>
        public static Guid TypeIDSegmentEntityData = new Guid("{890197AE-379B-42DD-BEFD-6FE750D9CFA6}");

        /// <summary>
        /// Type for time stamps of segment entities.
        /// </summary>
        public static String TypeSegmentTimestampEntityData = "SegmentTimeStamps";
        /// <summary>
        /// Type ID for time stamps of segment entities.
        /// </summary>
        public static Guid TypeIDSegmentTimestampEntityData = new Guid("{0912EE47-16CA-47FC-893C-F130758ADED7}");

        /// <summary>
        /// Type for spike streams.
        /// </summary>
        public static String TypeSpikeStream = "SpikeStream";
        /// <summary>
        /// Type ID for spike streams.
        /// </summary>
        public static Guid TypeIDSpikeStream = new Guid("{26EFE891-C075-409B-94F8-EB3A7DD68C94}");

        /// <summary>
        /// Type for meta data of spike entities.
        /// </summary>
        public static String TypeSpikeEntityMeta = "SpikeMeta";
        /// <summary>
        /// Type ID for meta data of spike entities.
        /// </summary>
        public static Guid TypeIDSpikeEntityMeta = new Guid("{E1D7616F-621C-4A26-8F60-A7E63A9030B7}");

        /// <summary>
        /// Type for data of spike entities.
        /// </summary>
        public static String TypeSpikeEntityData = "SpikeData";
        /// <summary>
        /// Type ID for data of spike entities.
        /// </summary>
        public static Guid TypeIDSpikeEntityData = new Guid("{3E8AAACC-268B-4057-B0BB-45D7DC9EC73B}");

        /// <summary>
        /// Type for time-value streams.
        /// </summary>
        public static String TypeTimeValueStream = "TimeValueStream";
        /// <summary>
        /// Type ID for time-value streams.
        /// </summary>
        public static Guid TypeIDTimeValueStream = new Guid("{EC258E20-A7D9-48CA-B66C-68355E277D09}");

        /// <summary>
        /// Type for meta data of time - value entities.
        /// </summary>
        public static String TypeTimeValueEntityMeta = "TimeValueMeta";
        /// <summary>
        /// Type ID for meta data of time - value entities.
        /// </summary>
        public static Guid TypeIDTimeValueEntityMeta = new Guid("{47D473F4-3130-4163-A73B-8203D7C21264}");

        /// <summary>
        /// Type for data of time-value entities.
        /// </summary>
        public static String TypeTimeValueEntityData = "TimeValueData";
        /// <summary>
        /// Type ID for data of time-value entities.
        /// </summary>
        public static Guid TypeIDTimeValueEntityData = new Guid("{A6ED1133-E575-431E-9274-28A76BE16AB0}");
        #endregion

        /// <summary>
        /// Underlying HDF5 file, which may stay null; Close checks it before closing, while File
        /// gets no such check.
        /// </summary>
        protected Hdf5File h5File;
        /// <summary>
        /// File specification.
        /// </summary>
        public BranelorHdfFile File { get; internal set; }
        
        /// <summary>
        /// Close file for reading/writing.
        /// </summary>
        public void Close()
        {
            // File is closed first and must already be set, since a null File throws
            // NullReferenceException before the HDF5 file is touched.
            File.Close();
            // When h5File exists, it is closed and then disposed, in that order.
            if (h5File != null)
            {
                h5File.Close();
                h5File.Dispose();
            }
        }
        /// <summary>
        /// Calculate the amount of items based on <paramref name="dims"/>.
        /// </summary>
        /// <param name="dims">Index in data.</param>
        /// <returns>Item count.</returns>
        public static ulong GetItemCount(ulong[] dims)
        {
            // Starts at zero, which is also the result for an empty array or a rank above three,
            // since none of the branches match.
            ulong itemCount = 0;
            // A null dims array throws NullReferenceException on this first check. Rank one is a
            // flat sequence, so {500} gives 500 items.
            if(dims.Length == 1)
            {
                itemCount = dims[0];
            }
            else if(dims.Length == 2)
            {
                // Rank two multiplies both extents, so {100, 4} gives 400 items.
                itemCount = dims[0] * dims[1];
            }
            else if (dims.Length == 3)
            {
                // Rank three fits the frames by columns by rows layout of sensor data, so {1000,
                // 13, 13} gives 1000 × 169 = 169000 items. The product uses unsigned 64-bit
                // arithmetic and wraps without an error on overflow in the default unchecked
                // context.
                itemCount = dims[0] * dims[1] * dims[2];
            }
            // The result is an element count, not a byte count; multiply it by the element size to
            // get bytes, as DataIOBase.Size does for a dataset.
            return itemCount;
        }
    }
}
