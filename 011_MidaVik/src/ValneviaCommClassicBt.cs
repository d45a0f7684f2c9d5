/*
 * Runs the device protocol over a ClassicBluetoothService. The service's discovery, error and
 * connection events are passed on, and the data it receives is queued byte by byte for Receive.
 * Connect and Disconnect start the service calls without waiting, so the connection state comes
 * back later through ConnectionStateChanged and Connected.
 */
using AlvaRo;
using CalveRix.Events;
using CalveRix.Models;
using CalveRix.Services;
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace MidaVik
{
    /// <summary>
    /// The device protocol over classic Bluetooth (serial port profile): command and payload written to the
    /// stream, answers gathered from the data the service receives.
    /// </summary>
    public class ValneviaCommClassicBt : ValneviaCommBase
    {
        private static ValneviaCommClassicBt _instance;
        private readonly ClassicBluetoothService _service;
        /// <summary>
        /// Filled by the DataReceived handler and emptied by Receive, in arrival order.
        /// </summary>
        private readonly BlockingCollection<byte> _received = new();

        public event EventHandler<BluetoothDeviceInfo> DeviceDiscovered;
        public event EventHandler<DiscoveryCompletedEventArgs> DeviceDiscoveringCompleted;
        public event EventHandler<ConnectionStateChangedEventArgs> ConnectionStateChanged;
        public event EventHandler ErrorOccurred;
        public event EventHandler Connected;

        private ValneviaCommClassicBt(ClassicBluetoothService service)
        {
            _service = service;
            // events keep the service as their sender, which callers test for
            _service.DeviceDiscovered += (s, e) => DeviceDiscovered?.Invoke(s, e);
            _service.DeviceDiscoveringCompleted += (s, e) => DeviceDiscoveringCompleted?.Invoke(s, e);
            _service.ErrorOccurred += (s, e) => ErrorOccurred?.Invoke(s, e);
            _service.ConnectionStateChanged += (s, e) =>
            {
                ConnectionStateChanged?.Invoke(s, e);
                // Connected is raised only for a change to the connected state, after
                // ConnectionStateChanged.
                if (e.IsConnected) Connected?.Invoke(s, EventArgs.Empty);
            };
            _service.DataReceived += (s, e) =>
            {
                foreach (var b in e.Data) _received.Add(b);
            };
        }

        /// <summary>
        /// One shared instance with its own service, created on the first call.
        /// </summary>
        public static ValneviaCommClassicBt GetInstance() => _instance ??= new ValneviaCommClassicBt(new ClassicBluetoothService());

        /// <summary>True when the machine has a Bluetooth radio the classic stack can use.</summary>
        public static bool BtIsSupported()
        {
            try
            {
                // Any exception while reaching the radio counts as no support.
                return InTheHand.Net.Bluetooth.BluetoothRadio.Default != null;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool IsConnected => _service.IsConnected;

        public void StartDiscovery() => _ = _service.StartDiscoveryAsync();

        public void StopDiscovery() => _ = _service.StopDiscoveryAsync();

        public void Connect(string address)
        {
            // Empties bytes left from an earlier link so they are not read as an answer to the
            // next command.
            while (_received.TryTake(out _)) { }
            _service.ActivateAsyncDataReading();
            // Not awaited: the method returns before the link is up.
            _ = _service.ConnectAsync(address);
        }

        public void Disconnect()
        {
            _service.DeactivateAsyncDataReading();
            _ = _service.DisconnectAsync();
        }

        protected override bool Send(byte command, byte[] payload = null)
        {
            // The command goes first as one byte, then each payload byte in its own awaited send;
            // the first failure returns false with the earlier bytes already sent, and a null
            // payload sends only the command.
            if (!_service.IsConnected || !_service.SendDataAsync(command).GetAwaiter().GetResult()) return false;
            foreach (var b in payload ?? Array.Empty<byte>())
                if (!_service.SendDataAsync(b).GetAwaiter().GetResult()) return false;
            return true;
        }

        protected override bool Receive(byte[] buffer, int count, int timeoutMs)
        {
            // As on the BLE transport, one deadline covers all count bytes, and a byte taken
            // before a timeout is lost to later reads.
            var deadline = DateTime.Now.AddMilliseconds(timeoutMs);
            for (int i = 0; i < count; i++)
            {
                var left = deadline - DateTime.Now;
                if (left < TimeSpan.Zero || !_received.TryTake(out buffer[i], left)) return false;
            }
            return true;
        }

        public override int GetNumberOfConnectedDevices() => _service.IsConnected ? 1 : 0;
    }
}
