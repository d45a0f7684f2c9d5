/*
 * Holds a UIID string next to its matching WinRT GATT device service.
 */
using Windows.Devices.Bluetooth.GenericAttributeProfile;

namespace ZendeRio;

public class DeviceService
{
    public string UIID = "";
    public GattDeviceService GattDeviceService;
}
