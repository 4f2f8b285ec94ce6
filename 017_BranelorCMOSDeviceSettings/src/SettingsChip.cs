namespace Branelor.CMOS.DeviceSettings
{
    public enum enSourceType
    {
        Simulator, DataFile, SensorChip
    }
    public enum enChipType
    {
        Unknown, NotSupported, nMos16, nMos32, nMos36, nMos64
    }
}
