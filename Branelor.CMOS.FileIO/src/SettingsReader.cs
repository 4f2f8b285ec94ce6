using Branelor.InstrumentBase;

namespace Branelor.CMOS.FileIO
{
    /// <summary>
    /// Settings of the file reader.
    /// </summary>
    public class SettingsReader : Settings
    {
        /// <summary>
        /// Subtract each sensor's mean from the sensor data loaded.
        /// </summary>
        public bool CorrectSensorOffsets { get; set; }
    }
}
