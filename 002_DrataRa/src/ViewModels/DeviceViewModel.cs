/*
 * Backs the Bluetooth device screen. It searches for nearby BLE and classic Bluetooth devices,
 * lists them, connects the one the user picks and disconnects it on request. The actual radio work
 * goes through MainUserControlViewModel.Instance, and its results come back as DesertEvent
 * notifications that OnEventChanged routes to private handlers, which update bindable flags and
 * AvailableDevices. The usual sequence is SearchBluetooth, then discovery events, then a device
 * selection leading to ConnectBluetoothDevice, then a connected or connection-error event.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using AlvaRo;
using BradeRio;
using MidaVik;
using DrataRa.Enums;
using DrataRa.Interfaces.Services;
using DrataRa.Properties;
using DrataRa.Services;
using DrataRa.ViewModels.Device.Bluetooth;
using DrataRa.Views;
using C = CalveRix.Models;

namespace DrataRa.ViewModels;

internal class DeviceViewModel : DesertViewModel
{
    /// <summary>
    /// Shows the failure message when a Bluetooth connection attempt reports an error.
    /// </summary>
    private readonly IOutcomeService _outcomeService;

    private string _titleSelectBleDevices;
    private bool _isBluetoothPermitted;
    private bool _isDeviceConnected;
    private bool _isDeviceBTConnected;
    private string _deviceName;
    private int _bTDeviceNumber;
    /// <summary>
    /// Holds one entry per discovered address; each entry's OnDeviceSelected is wired to
    /// ConnectBluetoothDevice until UnregisterAvailableDevicesHandlers runs.
    /// </summary>
    private ObservableCollection<BluetoothDeviceItemModel> _availableDevices;
    private bool _isLoading;
    private bool _isConnecting;
    private bool _isEnabled;
    private bool _canSearchBluetoothDevice;

    /// <summary>
    /// The twelve events passed to the base constructor are the same twelve that UnSubscribeEvents
    /// removes, so both lists must be edited together.
    /// </summary>
    public DeviceViewModel(IOutcomeService outcomeService) : base(DesertEvent.BLE_BOARD_CONNECTED, DesertEvent.BLE_BOARD_DISCONNECTED,
        DesertEvent.BLE_INIT_OK, DesertEvent.BleDeviceDiscovered, DesertEvent.BLE_DISCOVER_COMPLETE, DesertEvent.BLE_INIT_ERROR,
        DesertEvent.BLE_BOARD_CONNECTION_ERROR, DesertEvent.ClassicBtDeviceDiscovered, DesertEvent.BT_DEVICE_DISCOVER_COMPLETE,
        DesertEvent.BT_ADAPTER_SEARCH_COMPLETE, DesertEvent.BT_BOARD_CONNECTION_ERROR, DesertEvent.DEVICE_LOCKED)
    {
        _outcomeService = outcomeService;
        _availableDevices = new ObservableCollection<BluetoothDeviceItemModel>();
    }

    /// <summary>
    /// Removes this instance from every event it registered for, so a discarded view model stops
    /// reacting to Bluetooth traffic.
    /// </summary>
    internal void UnSubscribeEvents()
    {
        AppEventsNotificationCenter<DesertEvent>.UnsubscribeToEvent(DesertEvent.BLE_BOARD_CONNECTED, this);
        AppEventsNotificationCenter<DesertEvent>.UnsubscribeToEvent(DesertEvent.BLE_BOARD_DISCONNECTED, this);
        AppEventsNotificationCenter<DesertEvent>.UnsubscribeToEvent(DesertEvent.BLE_INIT_OK, this);
        AppEventsNotificationCenter<DesertEvent>.UnsubscribeToEvent(DesertEvent.BleDeviceDiscovered, this);
        AppEventsNotificationCenter<DesertEvent>.UnsubscribeToEvent(DesertEvent.BLE_DISCOVER_COMPLETE, this);
        AppEventsNotificationCenter<DesertEvent>.UnsubscribeToEvent(DesertEvent.BLE_INIT_ERROR, this);
        AppEventsNotificationCenter<DesertEvent>.UnsubscribeToEvent(DesertEvent.BLE_BOARD_CONNECTION_ERROR, this);
        AppEventsNotificationCenter<DesertEvent>.UnsubscribeToEvent(DesertEvent.ClassicBtDeviceDiscovered, this);
        AppEventsNotificationCenter<DesertEvent>.UnsubscribeToEvent(DesertEvent.BT_DEVICE_DISCOVER_COMPLETE, this);
        AppEventsNotificationCenter<DesertEvent>.UnsubscribeToEvent(DesertEvent.BT_ADAPTER_SEARCH_COMPLETE, this);
        AppEventsNotificationCenter<DesertEvent>.UnsubscribeToEvent(DesertEvent.BT_BOARD_CONNECTION_ERROR, this);
        AppEventsNotificationCenter<DesertEvent>.UnsubscribeToEvent(DesertEvent.DEVICE_LOCKED, this);
    }

    public string TitleSelectBleDevices
    {
        get => _titleSelectBleDevices;
        set { ChangeProperty(ref _titleSelectBleDevices, value); }
    }

    public bool IsBluetoothPermitted
    {
        get => _isBluetoothPermitted;
        set { ChangeProperty(ref _isBluetoothPermitted, value); }
    }

    public bool IsDeviceConnected
    {
        get => _isDeviceConnected;
        set { ChangeProperty(ref _isDeviceConnected, value); }
    }

    public bool IsDeviceBTConnected
    {
        get => _isDeviceBTConnected;
        set { ChangeProperty(ref _isDeviceBTConnected, value); }
    }

    public string DeviceName
    {
        get => _deviceName;
        set { ChangeProperty(ref _deviceName, value); }
    }

    public int BTDeviceNumber
    {
        get => _bTDeviceNumber;
        set { ChangeProperty(ref _bTDeviceNumber, value); }
    }

    /// <summary>
    /// Exposed without a setter so the view stays bound to one collection instance; contents are
    /// only cleared and refilled.
    /// </summary>
    public ObservableCollection<BluetoothDeviceItemModel> AvailableDevices => _availableDevices;

    public bool IsLoading
    {
        get => _isLoading;
        set { ChangeProperty(ref _isLoading, value); }
    }

    public bool IsConnecting
    {
        get => _isConnecting;
        set { ChangeProperty(ref _isConnecting, value); }
    }

    public bool IsEnabled
    {
        get => _isEnabled;
        set { ChangeProperty(ref _isEnabled, value); }
    }

    public bool CanSearchBluetoothDevice
    {
        get => _canSearchBluetoothDevice;
        set { ChangeProperty(ref _canSearchBluetoothDevice, value); }
    }

    /// <summary>
    /// Each of these getters builds a new SimpleCommand on every read, so the view gets a fresh
    /// instance per binding evaluation.
    /// </summary>
    public SimpleCommand SearchBluetoothCommand => new(SearchBluetooth);
    public SimpleCommand StopBTSearchingCommand => new(StopBTSearching);
    public SimpleCommand CancelCommand => new(Cancel);
    public SimpleCommand DisconnectDeviceCommand => new(DisconnectDevice);

    public override void OnEventChanged(DesertEvent appEvent, object parameter)
    {
        base.OnEventChanged(appEvent, parameter);

        switch (appEvent)
        {
            case DesertEvent.BLE_INIT_OK:
                IsDeviceConnected = false;
                break;
            case DesertEvent.BLE_BOARD_CONNECTED:
                // IsDeviceBTConnected is computed before OnDeviceConnected runs, and
                // IsDeviceConnected is raised last, after the name and search flag are set.
                IsDeviceBTConnected = IsBluetoothDevice();
                OnDeviceConnected();
                IsDeviceConnected = true;
                break;
            case DesertEvent.BleDeviceDiscovered:
                // Both discovery events feed the same list; BLE entries are keyed by advertisement
                // Id and classic entries by device Address.
                DeviceDiscovered((parameter as BLEDeviceAdvertisement).Id,
                    (parameter as BLEDeviceAdvertisement).Name, CommunicationType.BluetoothLowEnergy);
                break;
            case DesertEvent.ClassicBtDeviceDiscovered:
                DeviceDiscovered((parameter as C.BluetoothDeviceInfo).Address,
                    (parameter as C.BluetoothDeviceInfo).Name, CommunicationType.ClassicBluetooth);
                break;
            case DesertEvent.BLE_DISCOVER_COMPLETE:
            case DesertEvent.BT_DEVICE_DISCOVER_COMPLETE:
                DiscoverComplete();
                break;
            case DesertEvent.BLE_INIT_ERROR:
            case DesertEvent.BT_ADAPTER_SEARCH_COMPLETE:
                // The parameter is cast to bool: true re-checks BLE support, while false closes
                // the popup and clears the permitted, connecting and loading flags.
                if ((bool)parameter)
                {
                    OnBluetoothStateOn();
                }
                else
                {
                    OnBluetoothStateOff();
                }
                break;
            case DesertEvent.BLE_BOARD_CONNECTION_ERROR:
            case DesertEvent.BT_BOARD_CONNECTION_ERROR:
                BluetoothConnectionError();
                break;
            case DesertEvent.DEVICE_LOCKED:
                // A null parameter leaves IsEnabled unchanged; a locked device (true) disables the
                // view.
                if (parameter != null)
                    IsEnabled = !(bool)parameter;
                break;
        }
    }

    /// <summary>
    /// Clears the previous results before the USB check, so even a rejected search leaves an empty
    /// list; otherwise it resets the counter, shows the searching title and opens the popup bound
    /// to this instance.
    /// </summary>
    private void SearchBluetooth()
    {
        AvailableDevices.Clear();
        if (MainUserControlViewModel.Instance.ConnectedDevice?.CommunicationType == CommunicationType.USB)
        {
            ValneviaMessageBox.Instance.ShowWarningMessage(AppResources4.DeviceAlreadyConnectedUSB);
            return;
        }
        BTDeviceNumber = 0;
        IsLoading = true;
        TitleSelectBleDevices = AppResources2.SearchForDevice;
        MainUserControlViewModel.Instance.StartBluetoothDiscovery();
        PopupUtility.ShowNewPopup(new SearchBTUserControl { DataContext = this },
            PopupType.CENTER_WINDOW);
    }

    /// <summary>
    /// Stops discovery and swaps in a new popup bound to this same instance, so the devices found
    /// so far stay listed with the loading indicator off.
    /// </summary>
    private void StopBTSearching()
    {
        MainUserControlViewModel.Instance.StopBluetoothDiscovery();
        IsLoading = false;
        PopupUtility.ClosePopup();
        PopupUtility.ShowNewPopup(new SearchBTUserControl { DataContext = this },
            PopupType.CENTER_WINDOW);
    }

    /// <summary>
    /// Unlike StopBTSearching, this leaves the popup closed; the found devices stay in
    /// AvailableDevices until the next search clears them.
    /// </summary>
    private void Cancel()
    {
        MainUserControlViewModel.Instance.StopBluetoothDiscovery();
        PopupUtility.ClosePopup();
        IsLoading = false;
    }

    /// <summary>
    /// True only when a device is connected and its link is BLE or classic Bluetooth; a USB device
    /// or no device yields false.
    /// </summary>
    private static bool IsBluetoothDevice()
    {
        return MainUserControlViewModel.Instance.ConnectedDevice != null && (MainUserControlViewModel.Instance.ConnectedDevice.CommunicationType == CommunicationType.BluetoothLowEnergy
                                                    || MainUserControlViewModel.Instance.ConnectedDevice.CommunicationType ==
                                                    CommunicationType.ClassicBluetooth);
    }

    /// <summary>
    /// Runs when a list entry raises OnDeviceSelected. IsConnecting stays true until
    /// OnDeviceConnected, BluetoothConnectionError or OnBluetoothStateOff resets it.
    /// </summary>
    private void ConnectBluetoothDevice(BluetoothDeviceItemModel device)
    {
        IsConnecting = true;
        MainUserControlViewModel.Instance.ConnectBluetoothDevice(device);
    }

    private void OnDeviceConnected()
    {
        IsConnecting = false;
        // With no connected device the popup stays open and DeviceName keeps its old value; only
        // IsConnecting is reset.
        if (MainUserControlViewModel.Instance.ConnectedDevice == null)
        {
            return;
        }

        DeviceName = MainUserControlViewModel.Instance.ConnectedDevice.Info.Name;
        // Searching is allowed only when the connection is not Bluetooth, so a device linked over
        // BLE or classic Bluetooth disables further searches.
        CanSearchBluetoothDevice = MainUserControlViewModel.Instance.ConnectedDevice?.CommunicationType is not (CommunicationType.ClassicBluetooth or CommunicationType.BluetoothLowEnergy);
        PopupUtility.ClosePopup();
    }

    private void OnBluetoothStateOff()
    {
        PopupUtility.ClosePopup();
        IsBluetoothPermitted = false;
        IsConnecting = false;
        IsLoading = false;
    }

    private void OnBluetoothStateOn()
    {
        // Used for classic adapter events too, so permission always follows the BLE support check.
        IsBluetoothPermitted = ValneviaCommBLE.BLEisSupported();
    }

    private void DiscoverComplete()
    {
        TitleSelectBleDevices = AppResources.ProcessingComplete;
        IsLoading = false;
    }

    /// <summary>
    /// Ignores repeat reports: if two advertisements with Id "X" arrive, only the first adds an
    /// entry. The add runs synchronously on the UI thread because the bound collection must change
    /// there, and BTDeviceNumber then mirrors the new count.
    /// </summary>
    private void DeviceDiscovered(string address, string name, CommunicationType communicationType)
    {
        if (AvailableDevices.Any(d => d.Address == address))
        {
            return;
        }

        Application.Current.Dispatcher.Invoke(delegate
        {
            var device = new BluetoothDeviceItemModel(address, name, communicationType);
            device.OnDeviceSelected += ConnectBluetoothDevice;
            AvailableDevices.Add(device);
            BTDeviceNumber = AvailableDevices.Count;
        });
    }

    /// <summary>
    /// Empties the device list, so after a failed connection the user must search again.
    /// </summary>
    private void BluetoothConnectionError()
    {
        UnregisterAvailableDevicesHandlers();
        IsConnecting = false;
        _outcomeService.ShowFailure(AppResources.Device, AppResources2.BleDeviceConnectionError);
    }

    private void DisconnectDevice()
    {
        // Nothing is detached or disconnected unless the user confirms.
        if (ValneviaMessageBox.Instance.AskForConfirmationDialog(AppResources4.AreYouSureToDisconnectBtDevice))
        {
            UnregisterAvailableDevicesHandlers();
            MainUserControlViewModel.Instance.DisconnectConnectedDevice();
        }
    }

    /// <summary>
    /// Detaches each entry's selection handler before clearing, so removed entries no longer hold a
    /// reference to this view model.
    /// </summary>
    private void UnregisterAvailableDevicesHandlers()
    {
        foreach (BluetoothDeviceItemModel device in AvailableDevices)
        {
            device.OnDeviceSelected -= ConnectBluetoothDevice;
        }
        AvailableDevices.Clear();
    }
}
