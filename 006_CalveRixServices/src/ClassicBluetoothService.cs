/*
 * Wraps a classic Bluetooth serial link behind IBluetoothService and reports progress through
 * events. Discovery caches every device it finds under its address string, and ConnectAsync looks
 * devices up in that cache, so StartDiscoveryAsync must run before a connection can succeed. Once
 * connected, one NetworkStream is shared by single-byte sends, a blocking request/response read
 * and a background listener that raises DataReceived only while async reading is switched on. Send
 * and receive failures go through HandleDisconnection, which on an IOException tears down the
 * client and stream through Dispose.
 */
namespace CalveRix.Services;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using InTheHand.Net;
using InTheHand.Net.Bluetooth;
using InTheHand.Net.Sockets;
using CalveRix.Interfaces;
using CalveRix.Events;
using CalveRix.Models;


/// <summary>
/// Holds one BluetoothClient and at most one open stream at a time; connection state lives in the
/// private flags, which are changed from caller threads and from the listener task without locking.
/// </summary>
public class ClassicBluetoothService : IBluetoothService, IDisposable
{
    private BluetoothClient _client;
    private NetworkStream? _stream;
    private bool _isConnected;
    /// <summary>
    /// Gates the listener loop: while false, ListenForDataAsync issues no reads, so incoming bytes
    /// stay in the stream for SendDataAndWaitResponse.
    /// </summary>
    private bool _isReadingAsyncData;
    private bool _isDiscovering;

    public event EventHandler<Models.BluetoothDeviceInfo> DeviceDiscovered;
    public event EventHandler<DiscoveryCompletedEventArgs> DeviceDiscoveringCompleted;
    public event EventHandler<ConnectionStateChangedEventArgs> ConnectionStateChanged;
    public event EventHandler<DataReceivedEventArgs>? DataReceived;
    public event EventHandler ErrorOccurred;

    public bool IsConnected => _isConnected;

    /// <summary>
    /// Keyed by DeviceAddress.ToString(), so ConnectAsync must be given that exact string form; a
    /// device seen again overwrites its earlier entry.
    /// </summary>
    private readonly Dictionary<string, InTheHand.Net.Sockets.BluetoothDeviceInfo> _discoveredDevices = [];

    public ClassicBluetoothService()
    {
        _client = new BluetoothClient();
    }

    #region Device Discovery and management

    public async Task<bool> StartDiscoveryAsync()
    {
        if (_client == null)
            _client = new BluetoothClient();

        // Clearing means a device from an earlier scan that is not seen again can no longer be
        // connected.
        _discoveredDevices.Clear();
        _isDiscovering = true;
        try
        {
            DateTime startTime = DateTime.Now;
            var count = 0;

            await Task.Run(() =>
            {
                try
                {
                    // Runs up to three DiscoverDevices passes; _isDiscovering is checked only
                    // between passes, so a stop request never interrupts a pass already running,
                    // and a device seen in several passes raises DeviceDiscovered each time.
                    for (int i = 0; i < 3; i++)
                    {
                        if (!_isDiscovering)
                            return Task.CompletedTask;
                        var discoveredDevices = _client.DiscoverDevices();
                        // Overwritten on every pass, so DevicesFound reports the last pass only;
                        // passes finding 4, 5 and 3 devices report 3.
                        count = discoveredDevices.Count;
                        foreach (var device in discoveredDevices)
                        {
                            var deviceInfo = new Models.BluetoothDeviceInfo
                            {
                                Name = device.DeviceName,
                                Address = device.DeviceAddress.ToString(),
                                IsPaired = device.Authenticated,
                                IsConnected = device.Connected,
                            };
                            _discoveredDevices[device.DeviceAddress.ToString()] = device;
                            DeviceDiscovered?.Invoke(this, deviceInfo);

                        }
                        Console.WriteLine($"Discovered {count} devices");
                    }
                }
                catch
                {
                    // The rethrown exception surfaces through the awaited Task.Run into the outer
                    // catch, which reports the failure.
                    throw;
                }
                Console.WriteLine("Scanning done...");
                return Task.CompletedTask;
            });

            TimeSpan duration = DateTime.Now - startTime;
            DeviceDiscoveringCompleted?.Invoke(this, new DiscoveryCompletedEventArgs
            {
                DevicesFound = count,
                Duration = duration,
                Success = true
            });
            return true;
        }
        catch
        {
            // A failed scan still raises the completion event, with Success false and zero count
            // and duration, before ErrorOccurred.
            DeviceDiscoveringCompleted?.Invoke(this, new DiscoveryCompletedEventArgs
            {
                DevicesFound = 0,
                Duration = TimeSpan.Zero,
                Success = false
            });
            ErrorOccurred?.Invoke(this, null);
            return false;
        }
    }

    /// <summary>
    /// Returns at once; the running scan ends at its next pass boundary and still reports Success
    /// true.
    /// </summary>
    public Task StopDiscoveryAsync()
    {
        _isDiscovering = false;
        return Task.CompletedTask;
    }

    public async Task<bool> ConnectAsync(string deviceAddress)
    {
        try
        {
            // Throwing here lands in the catch below, so the caller gets false and an
            // ErrorOccurred event rather than an exception.
            if (!_discoveredDevices.TryGetValue(deviceAddress, out InTheHand.Net.Sockets.BluetoothDeviceInfo? deviceInfo))
            {
                throw new Exception("Device not found in cache. Run discovery first.");
            }

            // Extract pairing code from MAC address (last 4 hex digits converted to integer)
            var pairingCode = Convert.ToInt32(deviceAddress.Substring(deviceAddress.Length - 4), 16);

            if (!deviceInfo.Authenticated)
            {
                // Pairing is attempted only for unauthenticated devices; an address ending in 12AB
                // gives 0x12AB = 4779, sent as "04779" because D5 pads to five digits.
                BluetoothSecurity.PairRequest(deviceInfo.DeviceAddress, pairingCode.ToString("D5"));
            }

            // Targets the Serial Port Profile service class on the device.
            var endpoint = new BluetoothEndPoint(deviceInfo.DeviceAddress, BluetoothService.SerialPort, 0);

            // Connect using the device info from discovery

            if (_client == null)
                _client = new BluetoothClient();

            // Connect blocks, so it runs on the thread pool to keep the caller's thread free.
            await Task.Run(() => _client.Connect(endpoint));


            // Get the network stream
            _stream = _client.GetStream();
            _isConnected = true;

            ConnectionStateChanged?.Invoke(this, new ConnectionStateChangedEventArgs
            {
                IsConnected = true,
                DeviceAddress = deviceAddress,
                Message = "Connected successfully"
            });

            // Started without awaiting; it reads nothing until ActivateAsyncDataReading is called
            // and stops once _stream becomes null.
            _ = Task.Run(ListenForDataAsync);

            return true;
        }
        catch (Exception ex)
        {
            _isConnected = false;
            ErrorOccurred?.Invoke(this, new ErrorsEventArgs
            {
                Message = "Connection failed",
                Exception = ex
            });
            return false;
        }
    }

    public async Task DisconnectAsync()
    {
        try
        {
            // Cleared first so a listener read that fails because the stream is being closed no
            // longer matches its catch filter and does not re-enter HandleDisconnection.
            _isConnected = false;


            _stream?.Close();
            _client?.Close();

            // Nulling the client makes the next discovery or connect create a fresh
            // BluetoothClient, and nulling the stream ends the listener's loop.
            _client = null;
            _stream = null;

            ConnectionStateChanged?.Invoke(this, new ConnectionStateChangedEventArgs
            {
                IsConnected = false,
                Message = "Disconnected"
            });

            await Task.CompletedTask;
        }
        catch (Exception ex)
        {
            ErrorOccurred?.Invoke(this, new ErrorsEventArgs
            {
                Message = "Disconnect error",
                Exception = ex
            });
        }
    }

    #endregion

    #region Data send/receive

    /// <summary>
    /// Sends data to the connected Bluetooth device.
    /// </summary>
    /// <param name="data">
    /// The single byte to be sent.
    /// </param>
    /// <returns>
    /// A Task that returns true if the data was sent successfully, false otherwise.
    /// </returns>
    public async Task<bool> SendDataAsync(byte data)
    {
        try
        {
            if (!_isConnected || _stream == null)
                return false;


            // Writes exactly one byte; returns false without writing when not connected.
            await _stream.WriteAsync([data], 0, 1);



            return true;
        }
        catch (Exception ex)
        {
            // An IOException tears the connection down; any other exception only raises
            // ErrorOccurred.
            HandleDisconnection(ex);
            return false;
        }
    }

    public async Task<bool> SendDataAsync(string data)
    {
        // Only the first byte of the UTF-8 encoding is sent: "AB" sends 0x41, and "é" sends 0xC3,
        // the first of its two bytes; an empty string returns false without touching the stream.
        byte[] bytes = Encoding.UTF8.GetBytes(data);
        if (bytes.Length == 0)
            return false;
        return await SendDataAsync(bytes[0]);

    }



    /// <summary>
    /// Blocks the calling thread. With expectedBytes it returns as soon as that many bytes have
    /// arrived, dropping any extra; without it, it returns after one second with no new data. The
    /// timeout counts from the last chunk received, so the total wait can exceed timeoutMs: with
    /// 5000 and expectedBytes 4, a 2-byte chunk at 300 ms restarts the window, and a later 3-byte
    /// chunk returns the first 4 bytes.
    /// </summary>
    public byte[]? SendDataAndWaitResponse(byte data, int? expectedBytes = null, int timeoutMs = 5000, int waitBeforeAnswer = 0)
    {
        try
        {
            if (!_isConnected || _stream == null)
                return null;

            _stream.Write([data], 0, 1);
            _stream.Flush();

            if (waitBeforeAnswer > 0)
                Thread.Sleep(waitBeforeAnswer);


            List<byte> allResponseBytes = [];
            byte[] readBuffer = new byte[1024];
            DateTime startTime = DateTime.Now;

            while ((DateTime.Now - startTime).TotalMilliseconds < timeoutMs)
            {
                // DataAvailable is checked first so Read never blocks and the loop keeps control
                // of its timeout.
                int bytesRead = _stream.DataAvailable ? _stream.Read(readBuffer, 0, readBuffer.Length) : 0;
                if (bytesRead > 0)
                {
                    Console.WriteLine($"Received {bytesRead} bytes");
                    allResponseBytes.AddRange([.. readBuffer.Take(bytesRead)]);
                    startTime = DateTime.Now; // Reset timeout window after each read

                    if (expectedBytes.HasValue && allResponseBytes.Count >= expectedBytes.Value)
                    {
                        return [.. allResponseBytes.Take(expectedBytes.Value)];
                    }
                }
                else if (!expectedBytes.HasValue && (DateTime.Now - startTime).TotalMilliseconds > 1000)
                {
                    break; // If no expected bytes, return after 1s of no new data
                }

                // Polls every 50 ms, so a reply is picked up at most about 50 ms after it arrives.
                Thread.Sleep(50);
            }

            // If expectedBytes was not reached before the timeout, the partial bytes are returned;
            // null means nothing arrived.
            return allResponseBytes.Count > 0 ? allResponseBytes.ToArray() : null;
        }
        catch (Exception ex)
        {
            HandleDisconnection(ex);
            return null;
        }
    }

    /// <summary>
    /// Continuously listens for incoming data from the connected device.
    /// This method runs in a background task and triggers DataReceived event when data arrives.
    /// </summary>
    private async Task ListenForDataAsync()
    {
        byte[] readBuffer = new byte[1024];

        while (_stream != null)
        {
            if (_isReadingAsyncData)
            {
                try
                {
                    // Awaits until data arrives; a zero-byte result raises no event and the loop
                    // continues.
                    int bytesRead = await _stream.ReadAsync(readBuffer, 0, readBuffer.Length);

                    if (bytesRead > 0)
                    {
                        // Copied because readBuffer is reused on the next read, so handlers keep
                        // their own array.
                        byte[] receivedData = new byte[bytesRead];
                        Array.Copy(readBuffer, receivedData, bytesRead);


                        DataReceived?.Invoke(this, new DataReceivedEventArgs
                        {
                            Data = receivedData,
                        });


                    }
                }
                catch (Exception ex) when (_isConnected)
                {
                    // Only failures while still connected are handled, and the loop exits so the
                    // stream is not read again.
                    HandleDisconnection(ex);
                    break;
                }

            }
        }
    }


    #endregion

    #region External methods

    public void Dispose()
    {
        try
        {
            DisconnectAsync().Wait();
        }
        catch
        {
            // ignore
        }
        // Stops the listener from starting further reads.
        DeactivateAsyncDataReading();
        // DisconnectAsync normally leaves both fields null, so these matter only when it failed
        // before clearing them.
        _stream?.Dispose();
        _client?.Dispose();
    }

    public void ActivateAsyncDataReading()
    {
        _isReadingAsyncData = true;
    }

    public void DeactivateAsyncDataReading()
    {
        _isReadingAsyncData = false;
    }

    #endregion

    private void HandleDisconnection(Exception ex)
    {
        // Returns early when already disconnected, so a second failure after teardown is not
        // reported again.
        if (!_isConnected)
            return;

        if (ex is System.IO.IOException)
        {
            // Connection is truly dead — mark as disconnected
            _isConnected = false;
            ConnectionStateChanged?.Invoke(this, new ConnectionStateChangedEventArgs
            {
                IsConnected = false,
                Message = "Disconnected"
            });
            // Dispose closes and clears the client and stream, which also ends the listener's
            // loop.
            Dispose();
        }
        else
        {
            // Timeout or other issue — connection may still be alive
            ErrorOccurred?.Invoke(this, new ErrorsEventArgs
            {
                Message = "Data receive error",
                Exception = ex
            });
        }
    }

}
