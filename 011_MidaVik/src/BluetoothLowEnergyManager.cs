/*
 * Wraps the shared ValneviaCommBLE instance for one Bluetooth Low Energy device. It forwards
 * discovery and connection events to subscribers, caches the device built from a 25-byte info
 * read, and raises radio on and off events from window device-change messages. Connect,
 * InitBluetoothState and StartDiscovery subscribe whatever handlers the events hold at that
 * moment, so callers must register handlers first or those handlers are never forwarded. The cache
 * in _connectedDevice is cleared on disconnect or on a failed read.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows.Interop;
using ZendeRio;
using AlvaRo;
using BradeRio;
using MidaVik.BLE;
using SymeTro;

namespace MidaVik
{
    public class BluetoothLowEnergyManager
    {
        /// <summary>
        /// Passed to ParserBluetooth.GetDeviceInfo as the address id for every device read,
        /// whichever device is connected.
        /// </summary>
        const string BleAddressId = "BluetoothLE#BluetoothLEf4:06:69:7d:fa:27-00:26:33:80:00:19";

        /// <summary>
        /// Cached result of GetDeviceConnected. It stays null until a read succeeds and is reset by
        /// SetConnectionToNull.
        /// </summary>
        private ValneviaDevice _connectedDevice;
        private static BluetoothLowEnergyManager _instance;
        /// <summary>
        /// Static, so every call goes through one communication object. StopDiscovery and
        /// ConnectionError reassign it from ValneviaCommBLE.GetInstance().
        /// </summary>
        private static ValneviaCommBLE bleComm = ValneviaCommBLE.GetInstance();
        private HwndSource _source;
        private readonly object _hookLock = new object();

        public static BluetoothLowEnergyManager GetInstance()
        {
            return _instance ?? (_instance = new BluetoothLowEnergyManager());
        }

        /// <summary>
        /// On first read it registers the process main window for BLE device notifications and
        /// wraps that window so hooks can be added. Later reads return the cached wrapper, so the
        /// main window must exist when this is first read.
        /// </summary>
        private HwndSource Source
        {
            get
            {
                if (_source != null) return _source;

                var proc = Process.GetCurrentProcess();
                var windowHandle = proc.MainWindowHandle;
                BleNotification.RegisterBleDeviceNotification(windowHandle);
                _source = HwndSource.FromHwnd(windowHandle);

                return _source;
            }
            set { _source = value; }
        }

		/// <summary>
		/// Subscribes the current state handlers to bleComm's power events before bleComm
		/// initialises, so the first power notification can already reach them. Handlers registered
		/// after this call are raised only by HwndHandler.
		/// </summary>
		public void InitBluetoothState()
		{
			bleComm.bluetoothPowerOn += ValneviaBluetoothStateOn;
			bleComm.bluetoothPowerOff += ValneviaBluetoothStateOff;
			bleComm.InitBluetoothState();
		}
		public event EventHandler<BLEDeviceAdvertisement> DeviceDiscovered;
        public event EventHandler DiscoverComplete;

        private event EventHandler OnValneviaDeviceConnected;
        private event EventHandler OnValneviaDeviceConnectionError;
        private event EventHandler OnValneviaDeviceDisconnected;
		private event EventHandler ValneviaBluetoothStateOn;
		private event EventHandler ValneviaBluetoothStateOff;

		/// <summary>
		/// Each call adds the three handlers again, and Disconnected or ConnectionError removes
		/// them. Calling it once per connection attempt therefore keeps each handler subscribed
		/// only once. The connected handlers forwarded are the ones registered at this moment; if
		/// none are registered, nothing is added.
		/// </summary>
		public void Connect(string id)
        {
			bleComm.connectionError += new EventHandler(ConnectionError);
			bleComm.connected += OnValneviaDeviceConnected;
			bleComm.disconnected += new EventHandler(Disconnected);

			bleComm.Connect(id);
        }

        /// <summary>
        /// Clears the cache before raising the event, so a handler that calls GetDeviceConnected
        /// does not get the old device. It then removes the handlers Connect added; delegates built
        /// from the same instance method compare equal, so the new EventHandler instances match the
        /// ones that were added.
        /// </summary>
        private void Disconnected(object o, EventArgs e)
        {
            SetConnectionToNull();
            OnValneviaDeviceDisconnected?.Invoke(this, EventArgs.Empty);
            bleComm.connectionError -= new EventHandler(ConnectionError);
            bleComm.connected -= OnValneviaDeviceConnected;
            bleComm.disconnected -= new EventHandler(Disconnected);
        }

        public void Disconnect()
        {
            bleComm.Disconnect();
        }

        /// <summary>
        /// Forwards the handlers that DeviceDiscovered and DiscoverComplete hold now. Handlers
        /// added after this call are not forwarded until the next start.
        /// </summary>
        public void StartDiscovery()
        {
            bleComm.DeviceManager_DeviceDiscovered += DeviceDiscovered;
            bleComm.DeviceManager_DiscoverComplete += DiscoverComplete;
            bleComm.StartDiscovery();
        }

        public void StopDiscovery()
        {
            bleComm = ValneviaCommBLE.GetInstance();
            bleComm.DeviceManager_DeviceDiscovered -= DeviceDiscovered;
            bleComm.DeviceManager_DiscoverComplete -= DiscoverComplete;
            bleComm.StopDiscovery();
        }

        /// <summary>
        /// Adds only the non-null handlers. It then starts a new thread that hooks the main window,
        /// so that WM_DEVICECHANGE messages reach HwndHandler; every call starts another such
        /// thread.
        /// </summary>
        public void RegisterToBleEvents(EventHandler onDeviceConnected = null,
                                        EventHandler onDeviceDisconnected = null,
                                        EventHandler bluetoothStateOn = null,
                                        EventHandler bluetoothStateOff = null,
                                        EventHandler connectionError = null)
        {
            if (onDeviceConnected != null) OnValneviaDeviceConnected += onDeviceConnected;
            if (onDeviceDisconnected != null) OnValneviaDeviceDisconnected += onDeviceDisconnected;
            if (bluetoothStateOn != null) ValneviaBluetoothStateOn += bluetoothStateOn;
            if (bluetoothStateOff != null) ValneviaBluetoothStateOff += bluetoothStateOff;
            if (connectionError != null) OnValneviaDeviceConnectionError += connectionError;

            var setAndGetHwndHandler = new Thread(SetAndGetHwndHandler);

            try
            {
                setAndGetHwndHandler.Start();
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Removes only the handlers that are given. For connected and state handlers it also
        /// removes the given handler from bleComm; for disconnected handlers it removes the
        /// event's remaining delegate from bleComm.
        /// </summary>
        public void UnregisterToBleEvents(EventHandler onDeviceConnected = null,
                                          EventHandler onDeviceDisconnected = null,
                                          EventHandler bluetoothStateOn = null,
                                          EventHandler bluetoothStateOff = null,
                                          EventHandler connectionError = null)
        {
            if (onDeviceConnected != null)
            {
                OnValneviaDeviceConnected -= onDeviceConnected;
                bleComm.connected -= onDeviceConnected;
            }

            if (bluetoothStateOn != null)
            {
                ValneviaBluetoothStateOn -= bluetoothStateOn;
                bleComm.bluetoothPowerOn -= bluetoothStateOn;
            }

            if (bluetoothStateOff != null)
            {
                ValneviaBluetoothStateOff -= bluetoothStateOff;
                bleComm.bluetoothPowerOff -= bluetoothStateOff;
            }

            if (onDeviceDisconnected != null)
            {
                OnValneviaDeviceDisconnected -= onDeviceDisconnected;
                bleComm.disconnected -= OnValneviaDeviceDisconnected;
            }

            if (connectionError != null) OnValneviaDeviceConnectionError -= connectionError;
        }

        /// <summary>
        /// Returns the cached device if there is one. Otherwise, only while bleComm reports a
        /// connection, it reads 25 bytes and parses both info and status from that same buffer. For
        /// names matched by ShouldGetFirmwareByCod_On it also reads the firmware version. When
        /// there is no connection it returns null.
        /// </summary>
        public ValneviaDevice GetDeviceConnected()
        {
            if (_connectedDevice != null) return _connectedDevice;

            if (bleComm.deviceConnected)
            {
                try
                {
                    var rawInfo = new byte[25];

                    //Device Info
                    bleComm.GetDeviceInfo(ref rawInfo);
                    var info = ParserBluetooth.GetDeviceInfo(rawInfo, BleAddressId, bleComm.GetDeviceName());

                    if (info != null && ShouldGetFirmwareByCod_On())
                    {
                        info.FirmwareVersion = bleComm.GetFirmwareVersion();
                    }

                    //Device Status
                    var status = ParserBluetooth.GetDeviceStatus(rawInfo, bleComm.GetDeviceName());

                    _connectedDevice = new ValneviaDevice(CommunicationType.BluetoothLowEnergy)
                                           {
                                               Info = info,
                                               Status = status,
                                               RawInfo = rawInfo
                                           };

                    // The device is cached first and then dropped if either parse returned null.
                    // The method then returns null, and the next call reads again.
                    if (info == null || status == null) SetConnectionToNull();
                }
                catch (DeviceNotFoundException)
                {
                    SetConnectionToNull();
                    throw;
                }
                catch (DeviceComunicationException)
                {
                    SetConnectionToNull();
                    throw;
                }
            }

            return _connectedDevice;
        }

        /// <summary>
        /// Removes the handlers Connect added, then passes the original sender and args to
        /// connection-error subscribers. The cached device is left in place.
        /// </summary>
        private void ConnectionError(object sender, EventArgs e)
        {
            bleComm = ValneviaCommBLE.GetInstance();
            bleComm.connectionError -= new EventHandler(ConnectionError);
            bleComm.connected -= OnValneviaDeviceConnected;
            bleComm.disconnected -= new EventHandler(Disconnected);
            OnValneviaDeviceConnectionError?.Invoke(sender, e);
        }

        private void SetConnectionToNull()
        {
            // Clears the device's test callbacks before dropping the reference.
            _connectedDevice?.ClearTestCallbacks();
            _connectedDevice = null;
        }

        private void SetAndGetHwndHandler()
        {
            lock (_hookLock)
            {
                Source.RemoveHook(HwndHandler);
                Source.AddHook(HwndHandler);
            }
        }

        /// <summary>
        /// Acts only on WM_DEVICECHANGE messages whose lParam is positive and which BLEUtility
        /// identifies as a BLE interface. On arrival it raises the on event and marks the radio on;
        /// on removal it does the opposite. Subscribers are notified before bleComm's radio state
        /// changes. It returns zero and leaves handled false, so the window still processes the
        /// message.
        /// </summary>
        private IntPtr HwndHandler(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == BleNotification.WmDevicechange &&
                lParam.ToInt64() > 0 &&
                BLEUtility.IsBleInterface(lParam))
            {
                var eventType = (int)wParam;

                switch (eventType)
                {
                    case BleNotification.DBT_DEVICEARRIVAL:
                        ValneviaBluetoothStateOn?.Invoke(this, new EventArgs());
                        bleComm.SetRadioState(true);
                        break;
                    case BleNotification.DBT_DEVICEREMOVECOMPLETE:
                        ValneviaBluetoothStateOff?.Invoke(this, new EventArgs());
                        bleComm.SetRadioState(false);
                        break;
                }
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// True when the connected device's name contains any entry of
        /// BleConstants.FirmwareByCodOnDevicesNames. The name is fetched again for each entry, and
        /// an empty list gives false.
        /// </summary>
        private bool ShouldGetFirmwareByCod_On()
        {
            return BleConstants.FirmwareByCodOnDevicesNames.Any(deviceName => bleComm.GetDeviceName().Contains(deviceName));
        }
    }
}
