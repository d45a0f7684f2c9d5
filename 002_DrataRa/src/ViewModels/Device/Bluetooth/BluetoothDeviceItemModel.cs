/*
 * Holds one discovered Bluetooth device (address, name and communication type) for a list, and
 * when its connect command runs it raises OnDeviceSelected with itself, leaving the connection to
 * the subscriber.
 */
using System;
using BradeRio;

namespace DrataRa.ViewModels.Device.Bluetooth;

public class BluetoothDeviceItemModel(string address, string name, CommunicationType communicationType) : DesertViewModel
{
    public string Name = name;
    public string Address = address;

    public CommunicationType CommunicationType = communicationType;

    public event Action<BluetoothDeviceItemModel>? OnDeviceSelected;

    public string DeviceName
    {
        get => Name;
        set => ChangeProperty(ref Name!, value);
    }

    public SimpleCommand ConnectBluetoothDeviceCommand => new(ConnectBleDevice);
    private void ConnectBleDevice() => OnDeviceSelected?.Invoke(this);
}
