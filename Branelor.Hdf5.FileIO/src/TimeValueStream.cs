/*
 * Pairs a time-value stream's sub type with the data I/O object that BranelorHdfFile.Close shuts
 * down.
 */
namespace Branelor.Hdf5.FileIO
{
    using Branelor.DataStream;
    public class TimeValueStream
    {

        public enTimeValueSubType SubType { get; private set; }

        /// <summary>
        /// The constructor leaves this unset; only code in this assembly can assign it.
        /// </summary>
        public DataIOTimeValue DataIO { get; internal set; }

        public TimeValueStream(enTimeValueSubType subType)
        {
            SubType = subType;
        }
    }
}
