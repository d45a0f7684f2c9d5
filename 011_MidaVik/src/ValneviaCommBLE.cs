/*
 * Drives the device protocol over Bluetooth LE. StartDiscovery turns advertisements into
 * DeviceDiscovered events, and Connect opens a ZendeRioDevice on a background task, then reports
 * through connected or connectionError. The base class's exchanges go through Send and Receive:
 * outgoing payloads are cut into packets of at most 12 bytes, and incoming packet data is pushed
 * byte by byte into one shared queue that Receive drains against a deadline.
 */
using AlvaRo;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using Windows.Devices.Bluetooth;
using Windows.Devices.Bluetooth.Advertisement;
using Windows.Devices.Radios;
using ZendeRio;

namespace MidaVik
{
    /// <summary>
    /// The device protocol over Bluetooth Low Energy: each command goes out as an 18-byte ZendeRio packet, the data
    /// of the notified packets is gathered as the answer stream. Discovery listens to advertisements.
    /// </summary>
    public class ValneviaCommBLE : ValneviaCommBase
    {
        private static ValneviaCommBLE _instance;
        /// <summary>
        /// Filled by the PacketReceived handler set up in Connect and emptied by Receive; bytes
        /// keep their arrival order across packets.
        /// </summary>
        private readonly BlockingCollection<byte> _received = new();
        private ZendeRioDevice _device;
        private BluetoothLEAdvertisementWatcher _watcher;
        private Radio _radio;

        public event EventHandler bluetoothPowerOn;
        public event EventHandler bluetoothPowerOff;
        public event EventHandler connectionError;
        public event EventHandler connected;
        public event EventHandler disconnected;
        public event EventHandler<BLEDeviceAdvertisement> DeviceManager_DeviceDiscovered;
        public event EventHandler DeviceManager_DiscoverComplete;

        public bool deviceConnected { get; private set; }

        /// <summary>The id or address last given to Connect.</summary>
        public string Address { get; private set; }

        /// <summary>
        /// One shared instance, created on the first call and returned by every later one.
        /// </summary>
        public static ValneviaCommBLE GetInstance() => _instance ??= new ValneviaCommBLE();

        /// <summary>True when the machine has a Bluetooth LE capable radio.</summary>
        public static bool BLEisSupported()
        {
            try
            {
                // Blocks on the asynchronous query; a machine without an adapter, or any failure
                // while asking, gives false.
                var adapter = BluetoothAdapter.GetDefaultAsync().AsTask().GetAwaiter().GetResult();
                return adapter != null && adapter.IsLowEnergySupported;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>Reads the radio state now and follows its changes (bluetoothPowerOn / bluetoothPowerOff).</summary>
        public void InitBluetoothState()
        {
            Task.Run(async () =>
            {
                try
                {
                    var adapter = await BluetoothAdapter.GetDefaultAsync();
                    _radio = adapter == null ? null : await adapter.GetRadioAsync();
                    // With no adapter or radio, neither power event is raised and changes are not
                    // followed.
                    if (_radio == null) return;
                    _radio.StateChanged += (r, _) => SetRadioState(r.State == RadioState.On);
                    SetRadioState(_radio.State == RadioState.On);
                }
                catch (Exception)
                {
                    SetRadioState(false);
                }
            });
        }

        public void SetRadioState(bool on)
        {
            if (on) bluetoothPowerOn?.Invoke(this, EventArgs.Empty);
            else bluetoothPowerOff?.Invoke(this, EventArgs.Empty);
        }

        public void StartDiscovery()
        {
            // Each call makes a new watcher and replaces the field, so StopDiscovery stops only
            // the latest one; active scanning asks for scan responses, which may carry the local
            // name.
            _watcher = new BluetoothLEAdvertisementWatcher { ScanningMode = BluetoothLEScanningMode.Active };
            // The address is written as 12 uppercase hexadecimal digits, e.g. 0x1A2B3C4D5E6F gives
            // "1A2B3C4D5E6F", which Connect parses back into the number.
            _watcher.Received += (w, e) => DeviceManager_DeviceDiscovered?.Invoke(this, new BLEDeviceAdvertisement(
                e.BluetoothAddress.ToString("X12"), e.BluetoothAddress, true, false, e.Advertisement.LocalName,
                false, false, "BluetoothLE", new Dictionary<string, object>(), e.RawSignalStrengthInDBm));
            _watcher.Stopped += (w, e) => DeviceManager_DiscoverComplete?.Invoke(this, EventArgs.Empty);
            _watcher.Start();
        }

        public void StopDiscovery() => _watcher?.Stop();

        /// <summary>Connects to the device id (or Bluetooth address in hexadecimal) found by discovery.</summary>
        public void Connect(string id)
        {
            Address = id;
            // Returns at once; the outcome arrives later as connected or connectionError, raised
            // on a thread-pool thread.
            Task.Run(async () =>
            {
                try
                {
                    // Drops unread bytes left from an earlier connection, so the first answer read
                    // after connecting belongs to this one.
                    while (_received.TryTake(out _)) { }
                    _device?.Dispose();
                    _device = new ZendeRioDevice();
                    _device.PacketReceived += (s, packet) =>
                    {
                        foreach (var b in ZendeRioDevice.PacketData(packet)) _received.Add(b);
                    };
                    _device.ConnectionStatusChanged += (s, e) =>
                    {
                        deviceConnected = e.Connected;
                        if (e.Disconnected) disconnected?.Invoke(this, EventArgs.Empty);
                    };
                    string deviceId = id;
                    // A hexadecimal id, as discovery produces, is turned into a device id; when no
                    // device is found for that address, the id is used as given.
                    if (ulong.TryParse(id, System.Globalization.NumberStyles.HexNumber, null, out var address))
                        deviceId = (await BluetoothLEDevice.FromBluetoothAddressAsync(address))?.DeviceId ?? id;
                    deviceConnected = await _device.ConnectAsync(deviceId);
                    if (deviceConnected) connected?.Invoke(this, EventArgs.Empty);
                    else connectionError?.Invoke(this, EventArgs.Empty);
                }
                catch (Exception)
                {
                    deviceConnected = false;
                    connectionError?.Invoke(this, EventArgs.Empty);
                }
            });
        }

        public void Disconnect()
        {
            _device?.Dispose();
            _device = null;
            deviceConnected = false;
            disconnected?.Invoke(this, EventArgs.Empty);
        }

        public string GetDeviceName() => _device?.Name ?? string.Empty;

        public string GetFirmwareVersion() => _device?.FirmwareVersion ?? string.Empty;

        protected override bool Send(byte command, byte[] payload = null)
        {
            if (_device == null || !deviceConnected) return false;
            payload ??= Array.Empty<byte>();
            int at = 0;
            // The do-while sends at least one packet, so a command without payload still goes out;
            // 30 payload bytes go as three packets of 12, 12 and 6 bytes, each with the same
            // command.
            do
            {
                var part = payload.AsSpan(at, Math.Min(12, payload.Length - at)).ToArray();
                // Each write is awaited synchronously; the first failed write returns false, and
                // the packets already written stay sent.
                if (!_device.WriteAsync(ZendeRioDevice.BuildPacket(command, part)).GetAwaiter().GetResult()) return false;
                at += part.Length;
            } while (at < payload.Length);
            return true;
        }

        protected override bool Receive(byte[] buffer, int count, int timeoutMs)
        {
            // One deadline covers all count bytes, not one per byte: with timeoutMs 500 and count
            // 4, all four must arrive within 500 ms of the call.
            var deadline = DateTime.Now.AddMilliseconds(timeoutMs);
            for (int i = 0; i < count; i++)
            {
                var left = deadline - DateTime.Now;
                // Checking left first keeps a negative wait out of TryTake, which rejects negative
                // timeouts other than the infinite one; bytes taken before a timeout are consumed
                // even though false is returned.
                if (left < TimeSpan.Zero || !_received.TryTake(out buffer[i], left)) return false;
            }
            return true;
        }

        public override int GetNumberOfConnectedDevices() => deviceConnected ? 1 : 0;
    }
}
