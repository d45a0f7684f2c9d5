/*
 * Tracks which device is connected over USB, Bluetooth Low Energy or classic Bluetooth, and
 * republishes connection changes as application events and Windows notifications. The three
 * manager singletons raise connect, disconnect, adapter-state and discovery callbacks, which this
 * view model subscribes to after the view loads. It also subscribes to the ViewLoading and
 * AppConfigurationUpdated events through its base class. OnDeviceConnected records the transport
 * in CommunicationType and then asks GetDefaultDevice for the device. GetDefaultDevice queries
 * only the manager for that transport and caches the result in ConnectedDevice. Saved settings
 * hold the last BLE address so a later start or adapter-on event can reconnect to it.
 */
using AlvaRo;
using BradeRio;
using MidaVik;
using System;
using System.Threading.Tasks;
using System.Windows;
using DrataRa.Enums;
using DrataRa.Interfaces.Models;
using DrataRa.Properties;
using DrataRa.Services.Customization;
using DrataRa.ViewModels.Device.Bluetooth;
using DrataRa.Views;

namespace DrataRa.ViewModels
{
    public class MainUserControlViewModel : DesertViewModel
    {
        /// <summary>
        /// Set by the constructor, so it refers to the most recently constructed instance.
        /// </summary>
        public static MainUserControlViewModel Instance { get; private set; }

        /// <summary>
        /// While true, OnDeviceConnected neither shows the unsupported-firmware error nor raises
        /// DeviceConnected, but it still updates state and shows the notification.
        /// </summary>
        public bool UpdateDeviceInProgress = false;
        private IAppConfiguration _appConfiguration;

        /// <summary>
        /// Computed from the configuration, so OnEventChanged must raise a change for it whenever
        /// the configuration object is replaced.
        /// </summary>
        public double BorderThickness => _appConfiguration.InteroperabilityStandard != null ? 3 : 0;
        public DeviceErrorType? DeviceConnectionErrorType { get; set; }

        /// <summary>
        /// Suppresses the "not connected" notification for the first disconnect handling only,
        /// which is the initial state check made after the view loads.
        /// </summary>
        private bool _isAppStarting = true;
        private readonly NotificationCenterViewModel _notificationCenterViewModel = DrataRaDependencyInjector.Instance.Resolve<NotificationCenterViewModel>();

        private UsbManager UsbManager { get; } = UsbManager.GetInstance();
        private BluetoothLowEnergyManager BleManager { get; } = BluetoothLowEnergyManager.GetInstance();
        public ClassicBluetoothManager ClassicBtManager { get; set; } = ClassicBluetoothManager.GetInstance();

        private bool _isClassicBtScanning;
        private bool _isBleScanning;
        /// <summary>
        /// Incremented on every load and unload so a delayed load task can tell that it is stale;
        /// volatile because the task reads it from a thread-pool thread.
        /// </summary>
        private volatile int _viewLoadVersion;
        /// <summary>
        /// Starts as USB, so the constructor's first GetDefaultDevice call only checks for a USB
        /// device.
        /// </summary>
        private CommunicationType CommunicationType { get; set; } = CommunicationType.USB;
        private readonly Properties.Settings _settings = Properties.Settings.Default;
        /// <summary>
        /// Registers for ViewLoading and AppConfigurationUpdated, which are handled in
        /// OnEventChanged.
        /// </summary>
        public MainUserControlViewModel(IAppConfiguration appConfiguration) : base(DesertEvent.ViewLoading, DesertEvent.AppConfigurationUpdated)
        {
            Instance = this;
            _appConfiguration = appConfiguration;
            // Only a USB device can be found here because CommunicationType is still USB; if none
            // is found, a saved BLE device is tried instead.
            GetDefaultDevice();
            if (ConnectedDevice == null)
            {
                TryToAutoConnectBleDevice();
                return;
            }
            ShowDeviceConnectedNotification(ConnectedDevice);
        }

        public ValneviaDevice ConnectedDevice { get; private set; }

        private bool _isDeviceConnected;
        public bool IsDeviceConnected
        {
            get => _isDeviceConnected;
            set => ChangeProperty(ref _isDeviceConnected, value);
        }

        private bool _isLoading;
        public bool IsLoading
        {
            get => _isLoading;
            set => ChangeProperty(ref _isLoading, value);
        }

        #region Device / Connection

        /// <summary>
        /// Returns the cached device when one is set, so callers that want a fresh query must clear
        /// ConnectedDevice first. Otherwise it asks the manager for the current CommunicationType;
        /// UNKNOWN yields null. Any error leaves the result null and records a DeviceErrorType, and
        /// a successful query clears that error. In every case the result is stored in
        /// ConnectedDevice.
        /// </summary>
        private ValneviaDevice? GetDefaultDevice()
        {
            if (ConnectedDevice != null)
            {
                return ConnectedDevice;
            }

            ValneviaDevice? device = null;

            try
            {
                device = CommunicationType switch
                {
                    CommunicationType.BluetoothLowEnergy => BleManager.GetDeviceConnected(),
                    CommunicationType.ClassicBluetooth => ClassicBtManager.GetDeviceConnected(),
                    CommunicationType.USB => UsbManager.GetInstance().GetDeviceConnected(),
                    _ => null
                };

                DeviceConnectionErrorType = null;
            }
            catch (DeviceFirmwareVersionNotSatisfiedException e)
            {
                // The message box and forced disconnect happen only for classic Bluetooth; other
                // transports just record the error type.
                if (CommunicationType is CommunicationType.ClassicBluetooth)
                {
                    ValneviaMessageBox.Instance.ShowErrorMessage(string.Format(AppResources4.BluetoothFirmwareVersionMinNotSatisfied, e.Version));
                    ClassicBtManager.Disconnect();
                }

                DeviceConnectionErrorType = DeviceErrorType.FirmwareNotSupported;
                device = null;
            }
            catch (DeviceNotSupportedException)
            {
                if (CommunicationType is CommunicationType.ClassicBluetooth)
                {
                    ValneviaMessageBox.Instance.ShowErrorMessage(AppResources4.BluetoothClassicDeviceNotSupported);
                    ClassicBtManager.Disconnect();
                }

                device = null;
                DeviceConnectionErrorType = DeviceErrorType.CommunicationError;
            }
            catch (DeviceNotRecognizedException e)
            {
                // device was never assigned because the query threw, so it stays null here as
                // well.
                ValneviaMessageBox.Instance.ShowErrorMessage(string.Format(AppResources4.DeviceIsVALNEVIAButPidNotRecognized, e.Pid, e.Revision));
                DeviceConnectionErrorType = DeviceErrorType.NotRecognized;
            }
            catch (Exception e)
            {
                // Any other failure is treated as "not plugged" and only logged to the console.
                DeviceConnectionErrorType = DeviceErrorType.NotPlugged;
                Console.WriteLine(e.Message);
            }
            finally
            {
                // Runs after a successful query and after every catch, but device is non-null only
                // on success, so only a read device is checked against the allowed serial numbers.
                // A rejected device becomes null while DeviceConnectionErrorType stays null.
                if (device != null && !CustomizationService.Instance.IsDeviceSerialNumberAllowed((int)device.Info.Pid, device.Info.SerialNumber))
                {
                    ValneviaMessageBox.Instance.ShowErrorMessage(AppResources4.DeviceNotAllowedWithCurrentVersion);
                    device = null;
                }
            }

            ConnectedDevice = device;
            return ConnectedDevice;
        }

        /// <summary>
        /// Only Bluetooth transports get an explicit disconnect; a USB device or no device does
        /// nothing.
        /// </summary>
        public void DisconnectConnectedDevice()
        {
            switch (ConnectedDevice?.CommunicationType)
            {
                case CommunicationType.ClassicBluetooth:
                    ClassicBtManager.Disconnect();
                    break;
                case CommunicationType.BluetoothLowEnergy:
                    BleManager.Disconnect();
                    break;
            }
        }

        /// <summary>
        /// Called by a manager with itself as sender, or with no sender from OnViewLoaded and
        /// ReloadDevice. With no sender, CommunicationType is unchanged and GetDefaultDevice
        /// returns the cached device.
        /// </summary>
        private void OnDeviceConnected(object? sender = null, EventArgs? args = null)
        {
            #region Usb Device
            if (sender is UsbManager)
            {
                CommunicationType = CommunicationType.USB;

                if (ConnectedDevice != null)
                {
                    switch (ConnectedDevice.CommunicationType)
                    {
                        // If a Bluetooth device is already connected, it is disconnected and the Usb device is connected again after a delay
                        case CommunicationType.ClassicBluetooth:
                        case CommunicationType.BluetoothLowEnergy:
                            DisconnectConnectedDevice();
                            ValneviaMessageBox.Instance.ShowInfoMessage(AppResources4.UsbDeviceConnectedBtHasBeenDisconnected);
                            // The retry runs on a thread-pool thread, sleeps for 2 seconds, then
                            // calls back on the UI dispatcher with the same sender so the message
                            // boxes and bound properties are touched on the UI thread. Returning
                            // here prevents connecting USB while the Bluetooth device is still
                            // set.
                            Task.Run(() =>
                            {
                                System.Threading.Thread.Sleep(2000);
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    OnDeviceConnected(sender);
                                });
                            });
                            return;
                        // If a Usb device is already connected, we switch to the new one and display a warning message
                        case CommunicationType.USB:
                            ValneviaMessageBox.Instance.ShowWarningMessage(AppResources4.UsbDeviceConnectedAndSwitchedToNewOne);
                            // Clearing the cache forces GetDefaultDevice below to query the
                            // manager again; otherwise it would return the previous USB device.
                            ConnectedDevice = null;
                            break;
                    }
                }
            }
            #endregion Usb Device
            #region Bluetooth Low Energy Device
            else if (sender is ValneviaCommBLE valneviaCommBle)
            {
                CommunicationType = CommunicationType.BluetoothLowEnergy;
                // Persisting the address with the BLE default lets TryToAutoConnectBleDevice
                // reconnect on the next start or when the adapter turns back on.
                _settings.BluetoothDeviceAddress = valneviaCommBle.Address;
                _settings.CommunicationTypeDefault = "BLE";
                _settings.Save();
            }
            #endregion Bluetooth Low Energy Device
            #region Bluetooth Classic Device
            else if (sender is CalveRix.Services.ClassicBluetoothService)
            {
                // Classic Bluetooth connections are not persisted, so they are never reconnected
                // automatically.
                CommunicationType = CommunicationType.ClassicBluetooth;
            }
            #endregion Bluetooth Classic Device

            var device = GetDefaultDevice();
            var isMachineAllowedToBeControlled = true;

            // If device is not in Boot Mode and TypeId Property is "Machine"
            if (device?.IsInBoot == false && device.Info.TypeId == DeviceType.UNKNOWN)
            {
                // A running device whose type is UNKNOWN is still reported as connected, but the
                // DeviceConnected event carries false so subscribers can refuse to control it.
                isMachineAllowedToBeControlled = false;

                // Display error message only during normal use, not during firmware update.
                if (!UpdateDeviceInProgress)
                {
                    ValneviaMessageBox.Instance.ShowErrorMessage(UserMessage.FirmwareNotSupported);
                }
            }

            // Set after the type check whatever its result, and also when GetDefaultDevice
            // returned null.
            IsDeviceConnected = true;
            if (!UpdateDeviceInProgress)
            {
                AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.DeviceConnected, isMachineAllowedToBeControlled);
            }
            ShowDeviceConnectedNotification(device);
        }

        /// <summary>
        /// Resets all connection state and clears the saved BLE settings, so no automatic reconnect
        /// happens after an explicit disconnect.
        /// </summary>
        private void OnDeviceDisconnected(object? sender = null, EventArgs? args = null)
        {
            ConnectedDevice = null;
            IsDeviceConnected = false;
            CommunicationType = CommunicationType.UNKNOWN;
            DeviceConnectionErrorType = null;
            _settings.BluetoothDeviceAddress = null;
            _settings.CommunicationTypeDefault = null;
            _settings.Save();

            AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.DeviceDisconnected, null);
            if (!_isAppStarting)
            {
                _notificationCenterViewModel.CreateWindowsNotifications(AppResources.DeviceNotConnected, false);
            }

            _isAppStarting = false;
        }

        private void TryToAutoConnectBleDevice()
        {
            if (!ValneviaCommBLE.BLEisSupported()) return;

            // Requires no current device and a saved address whose default transport was recorded
            // as BLE by OnDeviceConnected.
            if (ConnectedDevice == null && _settings.BluetoothDeviceAddress != "" && _settings.CommunicationTypeDefault == "BLE")
            {
                BleManager.Connect(_settings.BluetoothDeviceAddress);
            }
        }
        #endregion Device / Connection

        #region Bluetooth Events

        /// <summary>
        /// When the adapter comes back on, the saved BLE device is retried before subscribers learn
        /// the state change.
        /// </summary>
        private void onBluetoothStateOn(object? sender = null, EventArgs? args = null)
        {
            TryToAutoConnectBleDevice();
            AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.BluetoothStateOnOff, true);
        }

        private static void OnBluetoothStateOff(object? sender = null, EventArgs? args = null)
        {
            AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.BluetoothStateOnOff, false);
        }

        /// <summary>
        /// Both flags are set so that each discovery-completed handler can wait for the other scan
        /// to finish before reporting completion.
        /// </summary>
        public void StartBluetoothDiscovery()
        {
            BleManager.StartDiscovery();
            ClassicBtManager.StartDiscovery();
            _isBleScanning = true;
            _isClassicBtScanning = true;
        }

        public void StopBluetoothDiscovery()
        {
            BleManager?.StopDiscovery();
            ClassicBtManager?.StopDiscovery();
            _isBleScanning = false;
            _isClassicBtScanning = false;
        }

        public void ConnectBluetoothDevice(BluetoothDeviceItemModel device)
        {
            // Discovery is stopped first, and anything that is not classic Bluetooth goes to the
            // BLE manager.
            StopBluetoothDiscovery();
            if (device.CommunicationType == CommunicationType.ClassicBluetooth)
            {
                ClassicBtManager.Connect(device.Address);
            }
            else
            {
                BleManager.Connect(device.Address);
            }
        }

        private static void OnBleDeviceConnectionError(object? sender = null, EventArgs? args = null)
        {
            AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.BleDeviceConnectionError);
        }

        private static void OnBleDeviceDiscovered(object? sender, BLEDeviceAdvertisement e)
        {
            AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.BleDeviceDiscovered, e);
        }

        /// <summary>
        /// Raises AllDevicesDiscovered only if the classic scan has already finished; otherwise
        /// that scan's completion handler reports instead.
        /// </summary>
        private void OnBleDeviceDiscoveringCompleted(object? sender, EventArgs e)
        {
            _isBleScanning = false;
            if (!_isClassicBtScanning)
                AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.AllDevicesDiscovered);
        }

        /// <summary>
        /// Mirrors the BLE handler: raises the completion event only once the BLE scan has
        /// finished.
        /// </summary>
        private void OnClassicBtDeviceDiscoveringCompleted(object? sender, EventArgs e)
        {
            _isClassicBtScanning = false;
            if (!_isBleScanning)
                AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.ClassicBtDeviceDiscoveringCompleted);
        }

        private static void OnClassicBtDeviceDiscovered(object? sender, CalveRix.Models.BluetoothDeviceInfo bluetoothDeviceInfo)
        {
            // Only devices whose address starts with this prefix and whose name contains the given
            // text are forwarded to subscribers.
            if (bluetoothDeviceInfo.Address.StartsWith("002633") && bluetoothDeviceInfo.Name.Contains("VALNEVIA"))
            {
                AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.ClassicBtDeviceDiscovered, bluetoothDeviceInfo);
            }
        }

        private static void OnClassicBtDeviceConnectionError(object? sender, EventArgs e)
        {
            AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.BluetoothDeviceConnectionError);
        }
        #endregion Bluetooth Events

        #region UserControl initializations
        /// <summary>
        /// Registration is delayed by 1 second on a background task. If the view is unloaded or
        /// loaded again within that time, _viewLoadVersion no longer matches and the task exits.
        /// For example, a load captures 1 and an unload raises the counter to 2, so the check sees
        /// 1 != 2 and nothing is registered.
        /// </summary>
        public override void OnViewLoaded()
        {
            base.OnViewLoaded();
            var loadVersion = ++_viewLoadVersion;
            Task.Run(async () =>
            {
                await Task.Delay(1000);
                if (loadVersion != _viewLoadVersion) return;
                #region USB Manager
                // The same method references are passed to the matching unregister calls in
                // OnViewUnloaded, so the handlers can be detached.
                UsbManager.RegisterToUsbEvents(OnDeviceConnected, OnDeviceDisconnected);
                #endregion USB Manager
                #region Bluetooth Low Energy Manager
                if (ValneviaCommBLE.BLEisSupported())
                {
                    BleManager.RegisterToBleEvents(OnDeviceConnected, OnDeviceDisconnected,
                                                   onBluetoothStateOn, OnBluetoothStateOff, OnBleDeviceConnectionError);
                    BleManager.DeviceDiscovered += OnBleDeviceDiscovered;
                    BleManager.DiscoverComplete += OnBleDeviceDiscoveringCompleted;
                    BleManager.InitBluetoothState();
                }
                #endregion Bluetooth Low Energy Manager

                #region Bluetooth Classic Manager
                if (ValneviaCommClassicBt.BtIsSupported())
                {
                    ClassicBtManager.RegisterToClassicBtEvents(OnDeviceConnected, OnDeviceDisconnected,
                                                               onBluetoothStateOn, OnBluetoothStateOff, OnClassicBtDeviceConnectionError);
                    ClassicBtManager.DeviceDiscovered += OnClassicBtDeviceDiscovered;
                    ClassicBtManager.DeviceDiscoveringCompleted += OnClassicBtDeviceDiscoveringCompleted;
                }
                #endregion Bluetooth Classic Manager

                #region Init device connection
                // Replays the current state so subscribers receive DeviceConnected or
                // DeviceDisconnected once, even though nothing changed after registration.
                if (ConnectedDevice != null)
                {
                    OnDeviceConnected();
                }
                else
                {
                    OnDeviceDisconnected();
                }
                #endregion Init device connection
            });
        }

        public override void OnViewUnloaded()
        {
            base.OnViewUnloaded();
            // Invalidates any load task still waiting in its delay.
            _viewLoadVersion++;

            #region USB Manager
            UsbManager.UnregisterToUsbEvents(OnDeviceConnected, OnDeviceDisconnected);
            #endregion USB Manager
            #region Bluetooth Low Energy Manager
            if (ValneviaCommBLE.BLEisSupported())
            {
                BleManager.UnregisterToBleEvents(OnDeviceConnected, OnDeviceDisconnected,
                                                 onBluetoothStateOn, OnBluetoothStateOff, OnBleDeviceConnectionError);
                BleManager.DeviceDiscovered -= OnBleDeviceDiscovered;
                BleManager.DiscoverComplete -= OnBleDeviceDiscoveringCompleted;
                BleManager.InitBluetoothState();
            }
            #endregion Bluetooth Low Energy Manager
            #region Bluetooth Classic Manager
            if (ValneviaCommClassicBt.BtIsSupported())
            {
                ClassicBtManager.UnRegisterToClassicBtEvents(OnDeviceConnected, OnDeviceDisconnected,
                                                             onBluetoothStateOn, OnBluetoothStateOff, OnClassicBtDeviceConnectionError);
                ClassicBtManager.DeviceDiscovered -= OnClassicBtDeviceDiscovered;
                ClassicBtManager.DeviceDiscoveringCompleted -= OnClassicBtDeviceDiscoveringCompleted;
            }
            #endregion Bluetooth Classic Manager
        }
        #endregion UserControl initializations
        #region Generic Events
        /// <summary>
        /// ViewLoading must carry a bool and AppConfigurationUpdated an IAppConfiguration; any
        /// other parameter type throws on the cast.
        /// </summary>
        public override void OnEventChanged(DesertEvent appEvent, object parameter)
        {
            base.OnEventChanged(appEvent, parameter);
            switch (appEvent)
            {
                case DesertEvent.ViewLoading:
                    IsLoading = (bool)parameter;
                    break;
                case DesertEvent.AppConfigurationUpdated:
                    _appConfiguration = (IAppConfiguration)parameter;
                    NotifyPropertyChanged(nameof(BorderThickness));
                    break;
            }
        }
        #endregion Generic Events

        /// <summary>
        /// Builds the notification text from the device name followed by the localized "connected"
        /// text; the image name comes from an extension method on the device.
        /// </summary>
        private void ShowDeviceConnectedNotification(ValneviaDevice? device)
        {
            var deviceImageName = device.GetDeviceImageName();

            _notificationCenterViewModel.CreateWindowsNotifications(device?.Info.Name + " - " + AppResources.DeviceConnected, false, deviceImageName);
        }

        /// <summary>
        /// Reruns the connected or disconnected path for the current cached state without querying
        /// any manager again.
        /// </summary>
        internal void ReloadDevice()
        {
            if(ConnectedDevice != null)
            {
                OnDeviceConnected();
                return;
            }
            OnDeviceDisconnected();
        }
    }
}
