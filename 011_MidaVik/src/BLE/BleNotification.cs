/*
 * Registers a window for WM_DEVICECHANGE messages about the USB interface of the Bluetooth radio, and the
 * message codes the BLE manager reads.
 */
using System;

namespace MidaVik.BLE
{
    internal static class BleNotification
    {
        internal const int WmDevicechange = 0x0219;
        internal const int DBT_DEVICEARRIVAL = 0x8000;
        internal const int DBT_DEVICEREMOVECOMPLETE = 0x8004;

        private static readonly Guid GuidDevinterfaceUsbDevice = new("A5DCBF10-6530-11D2-901F-00C04FB951ED");

        internal static void RegisterBleDeviceNotification(IntPtr windowHandle)
        {
            USB.UsbNotification.Register(windowHandle, GuidDevinterfaceUsbDevice);
        }
    }
}
