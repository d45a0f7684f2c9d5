namespace CalveRix.Models;

/// <summary>
/// A device found by discovery.
/// </summary>
public class BluetoothDeviceInfo
{
    public string Name { get; set; }
    public string Address { get; set; }
    public bool IsPaired { get; set; }
    public bool IsConnected { get; set; }
}
