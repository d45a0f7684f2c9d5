/*
 * Reads the device path from a device-change broadcast and returns its hexadecimal product id when
 * the vendor id matches the constant, otherwise null.
 */
using System;
using System.Runtime.InteropServices;

namespace MidaVik.USB
{
    internal static class UsbUtility
    {
        private const string ValneviaVendorId = "152B";
        private const int DbtDevtypDeviceInterface = 0x00000005;

        internal static int? GetValneviaDevicePid(IntPtr ptrToData)
        {
            try
            {
                // dbch_devicetype sits at offset 4 of every broadcast header.
                if (Marshal.ReadInt32(ptrToData, 4) != DbtDevtypDeviceInterface)
                {
                    return null;
                }
                string deviceName = new string(Marshal.PtrToStructure<DEV_BROADCAST_DEVICEINTERFACE>(ptrToData).dbcc_name);
                deviceName = deviceName.ToUpper();
                // Cutting at the first brace drops the class guid and the array's null padding.
                // Any missing marker throws and ends in null; a PID_00A1 segment gives 161.
                deviceName = deviceName.Substring(0, deviceName.IndexOf('{'));

                if (deviceName.Substring(deviceName.IndexOf("VID_"), 8).Substring(4, 4) == ValneviaVendorId)
                {
                    return Convert.ToInt32(deviceName.Substring(deviceName.IndexOf("PID_"), 8).Substring(4, 4), 16);
                }
                else
                {
                    return null;
                }
            }
            catch (Exception e)
            {
                return null;
            }       
        }
    }
}
