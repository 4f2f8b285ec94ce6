// Stand-in for the USB device driver's firmware updater (namespace Branelor.UsbUpdateNetDll), which can't
// be had here. The stand-in device always runs the current firmware, so no update is ever needed.
using System;
using Branelor.Usb;

namespace Branelor.UsbUpdateNetDll
{
    public class CheckForFirmwareUpdate : IDisposable
    {
        public CheckForFirmwareUpdate(CCMOSMeaDeviceNet device)
        {
        }

        public void SetFirmwarePath(string path)
        {
        }

        public void GetNewFirmwareFromIniFile()
        {
        }

        public bool CheckFirmwareUpdateNeeded()
        {
            return false;
        }

        public void DoFirmwareUpdate(bool force)
        {
        }

        public void Dispose()
        {
        }
    }
}
