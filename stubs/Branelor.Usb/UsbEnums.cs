// Stand-in for the USB device driver's .NET library (namespace Branelor.Usb), which can't be had here:
// the enums and small data types the device code passes to and gets from the driver.
using System;

namespace Branelor.Usb
{
    public enum VendorIdEnumNet { BRANELOR080 }
    public enum ProductIdEnumNet { CMOSMEA_ADC_8CH }
    public enum DeviceEnumNet { BRANELOR_MEAUsbDevice }
    public enum BranelorUsbSpeedEnumNet { BranelorUsbSpeed3_super }
    public enum UsbVendorIdEnumNet { VendorIntel = 0x8086 }

    public enum enCMosMeaChipType { CHIP_Unknown, CHIP_CMOS_1EL, CHIP_CMOS_3EL, CHIP_TestCMOS_1EL, CHIP_MEA2K_10US }
    public enum CMOSMeaBathModeEnumNet { BathModeOn, BathModeStimulusCompensation }

    public enum DacqGroupChannelEnumNet
    {
        Frame, Digital, Analog, AcquisitionInfo, StimulationStatus, StimulationChannel,
        HeadstageNC_1_Col_2, HeadstageNC_1_Bath, HeadstageNC_1_MiscOut, Frame_Context,
        DACQ_GROUP_CHANNEL_INVERTING_AMPLIFIER
    }

    public enum SampleSizeNet { bps16, bps16_le, bps32, bps32_le }
    public enum CMOSMeaValueUnitEnumNet { Volt, Celsius, Ampere, NA }
    public enum CMOSMeaIFDigChannelEnumNet { IF_DIG_IN_3 }
    public enum CMOSMeaHeadstage1NCCol2CurrentEnumNet { COL_HS_1_NC_SENSE_CURRENT }
    public enum CMOSMeaHeadstage1NCBathCurrentEnumNet { BATH_HS_1_NC_BATH_CURRENT }
    public enum CMOSMeaHeadstage1NChipTempEnumNet { MISC_HS_1_NC_CHIP_TEMP }
    public enum CMOSMeaPacketFrameContextGroupEnumNet { CMOS_PACKET_FRAME_CTX_PACKET_ID }

    public enum DigitalTargetEnumNet { DigitalOutPad }
    public enum DigitalSourceEnumNet { DigitalOff, DigitalStim1, DigitalStim2, DigitalStim3 }
    public enum STG_DestinationEnumNet { STG_DESTINATION_NO_DEST, STG_DESTINATION_STIMULUS_SYNC }

    public enum FilterFamilyEnumNet { FILTER_FAMILY_UNKNOWN, FILTER_FAMILY_BESSEL, FILTER_FAMILY_BUTTERWORTH, FilterFamilyNoneNet }
    public enum FilterTypeEnumNet { FILTER_TYPE_DSP }
    public enum FilterBandEnumNet { FILTER_BAND_HIGH_PASS, FILTER_BAND_LOW_PASS }

    public class CUsbExceptionNet : Exception
    {
        public CUsbExceptionNet(string message) : base(message) { }
    }

    public class DigitalSource<T>
    {
        public DigitalSource(T source) { Source = source; }
        public T Source { get; private set; }
    }

    public class StgStatusNet
    {
    }

    /// <summary>
    /// In this stub every entry reports version 1.0, and the three destination names are fixed,
    /// whatever driver is installed; the driver library reports the versions it actually finds.
    /// </summary>
    public class DriverVersionNet
    {
        private readonly string[] destinations = { "USB", "Altera", "FPGA2" };

        public uint GetNumEntries() { return (uint)destinations.Length; }
        public string GetDestinationName(uint index) { return destinations[index]; }
        public uint GetMajor(uint index) { return 1; }
        public uint GetMinor(uint index) { return 0; }
        public string GetVersionString(uint index) { return GetMajor(index) + "." + GetMinor(index); }
    }
}

// The driver's other namespaces, which UIDevice imports and uses nothing of.
namespace BranelorUsbDotNet
{
    internal static class NamespaceMarker { }
}

namespace Branelor.UsbDevice
{
    internal static class NamespaceMarker { }
}
