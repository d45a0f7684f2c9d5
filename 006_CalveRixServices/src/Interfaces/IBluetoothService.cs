/*
 * Declares what a Bluetooth link offers: discovery that reports each device and then a summary,
 * connection to one device by address, sending a byte or a string, and a blocking send that
 * returns the answer bytes. Other incoming bytes are delivered through DataReceived.
 */
namespace CalveRix.Interfaces;

using System;
using System.Threading.Tasks;
using CalveRix.Events;

/// <summary>
/// A Bluetooth link: discovery, connection and byte exchange with one device.
/// </summary>
public interface IBluetoothService
{
    event EventHandler<Models.BluetoothDeviceInfo> DeviceDiscovered;
    event EventHandler<DiscoveryCompletedEventArgs> DeviceDiscoveringCompleted;
    event EventHandler<ConnectionStateChangedEventArgs> ConnectionStateChanged;
    event EventHandler<DataReceivedEventArgs> DataReceived;
    /// <summary>
    /// Unlike the other events, this one carries plain EventArgs rather than one of the argument
    /// types from the Events namespace.
    /// </summary>
    event EventHandler ErrorOccurred;

    bool IsConnected { get; }

    Task<bool> StartDiscoveryAsync();
    Task StopDiscoveryAsync();
    Task<bool> ConnectAsync(string deviceAddress);
    Task DisconnectAsync();
    Task<bool> SendDataAsync(byte data);
    Task<bool> SendDataAsync(string data);
    /// <summary>
    /// This is the one synchronous exchange here. The time-out defaults to 5000 ms and the
    /// pre-answer wait defaults to 0, and expectedBytes may be left null.
    /// </summary>
    byte[] SendDataAndWaitResponse(byte data, int? expectedBytes = null, int timeoutMs = 5000, int waitBeforeAnswer = 0);
    void ActivateAsyncDataReading();
    void DeactivateAsyncDataReading();
}
