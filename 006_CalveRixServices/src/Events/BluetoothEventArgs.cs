/*
 * Argument types for the Bluetooth events: a discovery summary, a connection change with device
 * address and message, a block of received bytes, and an error with message and exception.
 */
namespace CalveRix.Events;

using System;

public class DiscoveryCompletedEventArgs : EventArgs
{
    public int DevicesFound { get; set; }
    public TimeSpan Duration { get; set; }
    public bool Success { get; set; }
}

public class ConnectionStateChangedEventArgs : EventArgs
{
    public bool IsConnected { get; set; }
    public string DeviceAddress { get; set; }
    public string Message { get; set; }
}

public class DataReceivedEventArgs : EventArgs
{
    public byte[] Data { get; set; }
}

public class ErrorsEventArgs : EventArgs
{
    public string Message { get; set; }
    public Exception Exception { get; set; }
}
