/*
 * Wraps SetupAPI and device notification calls from NativeMethods. A caller lists the present
 * interfaces of a class GUID with their path and hardware revision, registers a window handle for
 * WM_DEVICECHANGE broadcasts of that class, checks each broadcast against a known path with
 * DeviceNameMatch, and finally releases the registration handle. Unmanaged buffers are allocated
 * and freed inside each call, so nothing native outlives a method except the notification handle
 * the caller keeps.
 */
using System.Runtime.InteropServices;
using System.Text;
using static CyreMex.NativeMethods;

namespace CyreMex
{
    /// <summary>
    /// Finds the device interfaces of a class GUID and handles WM_DEVICECHANGE registrations.
    /// </summary>
    internal class DeviceManager
    {
        /// <summary>
        /// Path name and revision (REV_xxxx of the hardware id, 0 when absent) of every present interface of the class.
        /// </summary>
        internal List<Tuple<string, int>> GetDeviceNamesAndRevisionsFromGuid(Guid classGuid)
        {
            var result = new List<Tuple<string, int>>();
            // DIGCF_PRESENT limits the set to connected devices, and DIGCF_DEVICEINTERFACE makes
            // classGuid an interface class rather than a setup class.
            IntPtr infoSet = SetupDiGetClassDevs(ref classGuid, IntPtr.Zero, IntPtr.Zero, DIGCF_PRESENT | DIGCF_DEVICEINTERFACE);
            // Both zero and -1 (INVALID_HANDLE_VALUE) mean no set, and an empty list is returned.
            if (infoSet == IntPtr.Zero || infoSet == new IntPtr(-1))
                return result;
            try
            {
                var ifData = new SP_DEVICE_INTERFACE_DATA { cbSize = Marshal.SizeOf<SP_DEVICE_INTERFACE_DATA>() };
                // The index grows until enumeration returns false, which ends the list or stops at
                // the first error; cbSize must be set before the call.
                for (int index = 0; SetupDiEnumDeviceInterfaces(infoSet, IntPtr.Zero, ref classGuid, index, ref ifData); index++)
                {
                    var devInfo = new SP_DEVINFO_DATA { cbSize = Marshal.SizeOf<SP_DEVINFO_DATA>() };
                    int size = 0;
                    // The first call passes no buffer and is expected to fail; it only reports the
                    // required size.
                    SetupDiGetDeviceInterfaceDetail(infoSet, ref ifData, IntPtr.Zero, 0, ref size, ref devInfo);
                    if (size == 0) continue;
                    IntPtr detail = Marshal.AllocHGlobal(size);
                    try
                    {
                        // cbSize of SP_DEVICE_INTERFACE_DETAIL_DATA_W: 8 on 64-bit, 6 on 32-bit
                        Marshal.WriteInt32(detail, IntPtr.Size == 8 ? 8 : 6);
                        // The second call fills the buffer; an interface whose details cannot be
                        // read is skipped, and the finally block still frees the buffer.
                        if (!SetupDiGetDeviceInterfaceDetail(infoSet, ref ifData, detail, size, ref size, ref devInfo))
                            continue;
                        // The path string starts after the 4-byte cbSize field, whatever value was
                        // written into cbSize.
                        string path = Marshal.PtrToStringUni(detail + 4);
                        result.Add(Tuple.Create(path, GetRevision(infoSet, ref devInfo)));
                    }
                    finally
                    {
                        Marshal.FreeHGlobal(detail);
                    }
                }
            }
            finally
            {
                // The information set is destroyed even if enumeration throws.
                SetupDiDestroyDeviceInfoList(infoSet);
            }
            return result;
        }

        /// <summary>
        /// Reads the hardware IDs as a multi-string and parses the four hex characters after the
        /// first REV_, so "USB\VID_xxxx&amp;PID_xxxx&amp;REV_0200" gives 0x0200, which is 512. It
        /// returns 0 when the property cannot be read.
        /// </summary>
        private static int GetRevision(IntPtr infoSet, ref SP_DEVINFO_DATA devInfo)
        {
            var buffer = new byte[1024];
            if (!SetupDiGetDeviceRegistryProperty(infoSet, ref devInfo, SPDRP_HARDWAREID, out _, buffer, buffer.Length, out _))
                return 0;
            // The whole 1024-byte buffer is decoded, trailing zeros included; the null separators
            // between IDs do not affect the search.
            string ids = Encoding.Unicode.GetString(buffer).ToUpperInvariant();
            int at = ids.IndexOf("REV_", StringComparison.Ordinal);
            // The +8 check makes sure four characters follow REV_ before Substring reads them.
            if (at < 0 || at + 8 > ids.Length) return 0;
            // Characters that are not hex give 0 rather than an exception.
            return int.TryParse(ids.Substring(at + 4, 4), System.Globalization.NumberStyles.HexNumber, null, out int rev) ? rev : 0;
        }

        /// <summary>
        /// Asks Windows to send the window WM_DEVICECHANGE messages for the interface class.
        /// </summary>
        internal bool RegisterForDeviceNotifications(string devicePathName, IntPtr formHandle, Guid classGuid, ref IntPtr deviceNotificationHandle)
        {
            // The filter asks only for device-interface broadcasts of the given class.
            var filter = new DEV_BROADCAST_DEVICEINTERFACE
            {
                dbcc_size = Marshal.SizeOf<DEV_BROADCAST_DEVICEINTERFACE>(),
                dbcc_devicetype = UsbConstants.DBT_DEVTYP_DEVICEINTERFACE,
                dbcc_classguid = classGuid
            };
            IntPtr buffer = Marshal.AllocHGlobal(filter.dbcc_size);
            try
            {
                Marshal.StructureToPtr(filter, buffer, false);
                // A zero handle means registration failed; otherwise the caller must keep the
                // handle to stop notifications later.
                deviceNotificationHandle = RegisterDeviceNotification(formHandle, buffer, DEVICE_NOTIFY_WINDOW_HANDLE);
                return deviceNotificationHandle != IntPtr.Zero;
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }

        /// <summary>
        /// True when the broadcast in lParam is a device interface whose name is the given path (case ignored).
        /// </summary>
        internal bool DeviceNameMatch(IntPtr lParam, string devicePathName)
        {
            // The header is read first so that a broadcast of another device type is rejected
            // before the interface layout is used.
            if (lParam == IntPtr.Zero || devicePathName == null) return false;
            var header = Marshal.PtrToStructure<DEV_BROADCAST_HDR>(lParam);
            if (header.dbch_devicetype != UsbConstants.DBT_DEVTYP_DEVICEINTERFACE) return false;
            int nameOffset = (int)Marshal.OffsetOf<DEV_BROADCAST_DEVICEINTERFACE>(nameof(DEV_BROADCAST_DEVICEINTERFACE.dbcc_name));
            // The name length in UTF-16 characters is the broadcast size minus the name offset,
            // halved: with a size of 100 and an offset of 28 it reads 36 characters, then trims
            // trailing nulls.
            string name = Marshal.PtrToStringUni(lParam + nameOffset, (header.dbch_size - nameOffset) / 2).TrimEnd('\0');
            return string.Equals(name, devicePathName, StringComparison.OrdinalIgnoreCase);
        }

        internal void StopReceivingDeviceNotifications(IntPtr deviceNotificationHandle)
        {
            // A zero handle has nothing to release, so this can be called even after a failed
            // registration.
            if (deviceNotificationHandle != IntPtr.Zero)
                UnregisterDeviceNotification(deviceNotificationHandle);
        }
    }
}
