/*
 * Declares two enumerations: a source kind (simulator, data file or sensor chip) and a chip type.
 */
namespace Branelor.CMOS.DeviceSettings
{
    public enum enSourceType
    {
        Simulator, DataFile, SensorChip
    }
    public enum enChipType
    {
        Unknown, NotSupported, nMos16, nMos32, nMos36, nMos64,
        // chip types the device reports
        CMOS_1EL, CMOS_3EL, Test_CMOS_1EL, MEA2K_10us
    }
}
