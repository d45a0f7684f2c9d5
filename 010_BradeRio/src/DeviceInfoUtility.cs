/*
 * Looks up a device in a list by matching its type, serial number and firmware version.
 */
#nullable disable
using System.Collections.Generic;
using System.Linq;

namespace BradeRio;

public static class DeviceInfoUtility
{
    /// <summary>
    /// Returns the first device whose three fields all match, or default when none does. Any other
    /// field of the devices is ignored.
    /// </summary>
    public static DeviceInfo FindSameDevice(IEnumerable<DeviceInfo> devices, DeviceType typeId, string serialNumber, string firmwareVersion)
    {
        return devices.FirstOrDefault(x => x.TypeId == typeId && x.SerialNumber == serialNumber &&
                                           x.FirmwareVersion == firmwareVersion);
    }

    /// <summary>
    /// Pulls the three matching fields from the given device and passes them to the overload above.
    /// </summary>
    public static DeviceInfo FindSameDevice(IEnumerable<DeviceInfo> devices, DeviceInfo deviceInfoToCompare)
    {
        return FindSameDevice(devices, deviceInfoToCompare.TypeId, deviceInfoToCompare.SerialNumber, deviceInfoToCompare.FirmwareVersion);
    }
}
