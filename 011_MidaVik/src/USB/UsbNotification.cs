/*
 * Registers a window for WM_DEVICECHANGE messages about USB device interfaces, and the message codes the
 * USB manager reads.
 */
using System;
using System.Runtime.InteropServices;

namespace MidaVik.USB
{
    /// <summary>
    /// WM_DEVICECHANGE message id and its wParam codes for device arrival and removal.
    /// </summary>
    internal static class Win32
    {
        internal const int WM_DEVICECHANGE = 0x0219;

        internal enum DeviceNotificationEvents
        {
            DBT_DEVICEARRIVAL = 0x8000,
            DBT_DEVICEREMOVECOMPLETE = 0x8004
        }
    }

    internal static class UsbNotification
    {
        private const int DBT_DEVTYP_DEVICEINTERFACE = 5;
        private static readonly Guid GuidDevinterfaceUsbDevice = new("A5DCBF10-6530-11D2-901F-00C04FB951ED");
        /// <summary>
        /// Only RegisterUsbDeviceNotification stores its handle here; handles returned by direct
        /// Register calls, such as the BLE one, are not kept.
        /// </summary>
        private static IntPtr notificationHandle;

        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr RegisterDeviceNotification(IntPtr recipient, IntPtr notificationFilter, int flags);

        [DllImport("user32.dll")]
        private static extern bool UnregisterDeviceNotification(IntPtr handle);

        /// <summary>Asks Windows to send the window the arrivals and removals of USB devices.</summary>
        internal static void RegisterUsbDeviceNotification(IntPtr windowHandle)
        {
            // A second call overwrites the stored handle, so only the latest registration can be
            // undone.
            notificationHandle = Register(windowHandle, GuidDevinterfaceUsbDevice);
        }

        internal static void UnregisterUsbDeviceNotification()
        {
            if (notificationHandle != IntPtr.Zero) UnregisterDeviceNotification(notificationHandle);
            // Reset so a repeated unregister does nothing.
            notificationHandle = IntPtr.Zero;
        }

        internal static IntPtr Register(IntPtr windowHandle, Guid classGuid)
        {
            var filter = new DEV_BROADCAST_DEVICEINTERFACE
            {
                dbcc_size = Marshal.SizeOf<DEV_BROADCAST_DEVICEINTERFACE>(),
                dbcc_devicetype = DBT_DEVTYP_DEVICEINTERFACE,
                dbcc_classguid = classGuid,
                dbcc_name = new char[256]
            };
            // The buffer is sized from dbcc_size, the full marshaled size of the structure, so the
            // field Windows reads as the structure size matches the memory passed.
            IntPtr buffer = Marshal.AllocHGlobal(filter.dbcc_size);
            try
            {
                Marshal.StructureToPtr(filter, buffer, false);
                // Flags 0 means the recipient is a window handle. On failure the call returns
                // IntPtr.Zero and the error code is kept for Marshal.GetLastWin32Error.
                return RegisterDeviceNotification(windowHandle, buffer, 0);
            }
            finally
            {
                // Freed in finally, so the memory is released even when marshaling or registration
                // throws.
                Marshal.FreeHGlobal(buffer);
            }
        }
    }
}
