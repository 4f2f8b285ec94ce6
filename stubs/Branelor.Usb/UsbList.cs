// Stand-in for the USB device driver's device list (namespace Branelor.Usb), which can't be had here.
// It presents one device of the vendor and product the device code expects; no device ever arrives
// or leaves, so DeviceArrival and DeviceRemoval are never raised.
namespace Branelor.Usb
{
    public delegate void UsbListEntryHandler(CBranelorUsbListEntryNet entry);

    public class CBranelorUsbListEntryNet
    {
        public class DeviceIdNet
        {
            public VendorIdEnumNet IdVendor { get; internal set; }
            public ProductIdEnumNet IdProduct { get; internal set; }
            public int BcdDevice { get; internal set; }
        }

        internal CBranelorUsbListEntryNet()
        {
            DeviceName = "MEA-USB";
            SerialNumber = "0000.0001";
            Manufacturer = "Stand-in";
            Product = "MEA-USB";
            DeviceId = new DeviceIdNet
            {
                IdVendor = VendorIdEnumNet.BRANELOR080,
                IdProduct = ProductIdEnumNet.CMOSMEA_ADC_8CH,
                BcdDevice = 0x0100
            };
        }

        public string DeviceName { get; private set; }
        public string SerialNumber { get; private set; }
        public string Manufacturer { get; private set; }
        public string Product { get; private set; }
        public DeviceIdNet DeviceId { get; private set; }
    }

    public class CBranelorUsbListNet
    {
        private readonly CBranelorUsbListEntryNet entry = new CBranelorUsbListEntryNet();

#pragma warning disable 67
        public event UsbListEntryHandler DeviceArrival;
        public event UsbListEntryHandler DeviceRemoval;
#pragma warning restore 67

        public CBranelorUsbListNet(DeviceEnumNet deviceType)
        {
        }

        public uint Count { get { return 1; } }

        public CBranelorUsbListEntryNet GetUsbListEntry(uint index)
        {
            return entry;
        }
    }
}
