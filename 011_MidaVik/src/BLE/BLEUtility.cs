/*
 * Decides whether a device-change broadcast names a device with one fixed vendor id, by parsing
 * the device path.
 */
using System;
using System.Runtime.InteropServices;

namespace MidaVik.BLE
{
    internal static class BLEUtility
    {
        /// <summary>
        /// Test whether the device interface in the message has the Intel Bluetooth vendor id.
        /// </summary>
        /// <param name="lParam">The Win32 message's lParam.</param>
        /// <returns>True when the device's vendor id is 8087, otherwise false.</returns>
        internal static bool IsBleInterface(IntPtr lParam)
        {
            // dbcc_devicetype is encoded as an integer starting at the
            // fifth byte, so we get this:
            Int32 devicetype = Marshal.ReadInt32(lParam, 4);
            // Only DBT_DEVTYP_DEVICEINTERFACE (5) carries the device interface layout.
            if (devicetype != 5)
            {
                return false;
            }
            // We could jump by five bytes to find out the full name
            // of the device, but instead of adding five bytes to the
            // pointer and then trying to figure out what the string really is,
            // just trust that if I read it as a DEV_BROADCAST_DEVICEINTERFACE
            // that all the members will be in the places that they really are,
            // and the conversion to what we have declared as a string wil need
            // less voodoo.
            string deviceName = new string(Marshal.PtrToStructure<DEV_BROADCAST_DEVICEINTERFACE>(lParam).dbcc_name);
            
            // Marshalling and upper-casing run outside the try, so their exceptions reach the
            // caller instead of producing false. Upper-casing makes the VID_ search independent of
            // letter case.
            deviceName = deviceName.ToUpper();

            try
            {
                // Cutting at the first brace drops the class guid and the padding nulls, and then
                // the four characters after VID_ are compared. A missing brace or VID_ lands in
                // the catch and gives false.
                deviceName = deviceName.Substring(0, deviceName.IndexOf('{'));
                if (deviceName.Substring(deviceName.IndexOf("VID_"), 8).Substring(4, 4) == "8087")
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch(Exception e)
            {
                return false;
            }
        }
    }
}
