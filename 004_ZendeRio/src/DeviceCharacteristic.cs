/*
 * Holds a UIID string next to its matching WinRT GATT characteristic object.
 */
using Windows.Devices.Bluetooth.GenericAttributeProfile;

namespace ZendeRio;

public class DeviceCharacteristic
{
    public string UIID = "";
    public GattCharacteristic GattDeviceCharacteristic;
}
