/*
 * Backs the calibration main screen. It tracks the connected device and exposes its name, image,
 * MAC address and capability flags, along with calibration-in-progress state, BTPS text and
 * environment settings. The base constructor subscribes it to four app events, and OnEventChanged
 * routes them: connection events replace Device and reset environment values, while the
 * calibration and BTPS events update their properties. The Device setter raises notifications for
 * each device-derived getter, and those getters compute on demand. Commands open the list and RFID
 * info popups and run a confirmed factory reset.
 */
using AlvaRo;
using BradeRio;
using MidaVik;
using DrataRa.Enums;
using DrataRa.Properties;
using DrataRa.Helper.Utilities;
using DrataRa.Interfaces.Models;
using DrataRa.Services;
using DrataRa.Views;
using DrataRa.Views.Calibrations;

namespace DrataRa.ViewModels.Calibrations
{
    public class CalibrationMainViewModel : DesertViewModel
    {
        private readonly IAppConfiguration _appConfiguration;
        /// <summary>
        /// Starts as the device connected at construction. Later changes arrive only through the
        /// DEVICE_CONNECTED and DEVICE_DISCONNECTED events.
        /// </summary>
        private ValneviaDevice _device = MainUserControlViewModel.Instance.ConnectedDevice;
        /// <summary>
        /// Cache for MacAddress, cleared whenever Device is set.
        /// </summary>
        private string _macAddress;
        private bool _isCalibrationInProgress = false;
        private bool _environmentConditionButtonEnabled = DeviceCapabilityUtility.CheckCapability(DeviceCapability.CalibrationWithPressureTemperatureHumidity);
        private string _BTPS;
        private CalibrationDeviceGridViewModel _deviceGridViewModel;
        private CalibrationRealTimeViewModel _calibrationRealTimeViewModel;
        private bool _useAutomaticMode = true;

        /// <summary>
        /// Public field without change notification; set to null on every connect and disconnect.
        /// </summary>
        public CalibrationEnvironmentInfo CalibrationEnvironmentInfo;

        private SimpleCommand _confirmCommand;

        public CalibrationMainViewModel(IAppConfiguration appConfiguration) : base(DesertEvent.CALIBRATION_FLOW_ACTIVITY_RESULT,
        DesertEvent.CU_TESTER_BTPS_RESULT, DesertEvent.DEVICE_DISCONNECTED, DesertEvent.DEVICE_CONNECTED)
        {
            _appConfiguration = appConfiguration;
        }

        public ValneviaDevice Device
        {
            get => _device;
            set
            {
                // The cache is cleared before the new device is stored, so MacAddress recomputes
                // for it. Each notification below names a getter that reads Device.
                _macAddress = null;
                ChangeProperty(ref _device, value);
                NotifyPropertyChanged(nameof(DeviceName));
                NotifyPropertyChanged(nameof(IsPlusDevice));
                NotifyPropertyChanged(nameof(DeviceNameForImage));
                NotifyPropertyChanged(nameof(HasToShowFreeSpace));
                NotifyPropertyChanged(nameof(HasToShowBatteryLevel));
                NotifyPropertyChanged(nameof(EnvironmentConditionButtonEnabled));
                NotifyPropertyChanged(nameof(MacAddress));
                NotifyPropertyChanged(nameof(IsCalibrationInProgress));
                NotifyPropertyChanged(nameof(CanLaunchCommandOnDevice));
            }
        }

        public bool CanLaunchCommandOnDevice => Device != null;

        public string MacAddress
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(_macAddress))
                {
                    return _macAddress;
                }

                // For both Bluetooth types, the known prefix is removed and the result is cached.
                // An address without that prefix is cached unchanged.
                if ((Device?.CommunicationType == CommunicationType.ClassicBluetooth || Device?.CommunicationType == CommunicationType.BluetoothLowEnergy) && !string.IsNullOrWhiteSpace(Device.Info.BluetoothAddress))
                {
                    _macAddress = Device.Info.BluetoothAddress.Replace("BluetoothLE#BluetoothLEf4:", string.Empty);
                    return _macAddress;
                }

                if (Device?.CommunicationType == CommunicationType.Wifi)
                {
                    // Wi-Fi devices show a dash. In any other case, including no device or an
                    // empty Bluetooth address, null is returned without caching, so it is
                    // recomputed on each read.
                    _macAddress = "-";
                    return _macAddress;
                }

                return null;
            }
        }

        public string DeviceNameForImage
        {
            get
            {
                if (Device != null)
                {
                    return Device.GetDeviceImageName();
                }
                // Image name used when no device is present.
                return "QuestionMark";
            }        
        }

        public bool HasToShowFreeSpace
        {
            get
            {
                var valneviaDevice = Device;
                // A null device gives false through GetValueOrDefault.
                return (valneviaDevice?.IsCapabilitySupported(DeviceCapability.FreeSpaceMeasurement)).GetValueOrDefault();
            }
        }

        public bool HasToShowBatteryLevel
        {
            get
            {
                // Shown for devices with Bluetooth and for the types listed in IsASpirolabDevice,
                // even without Bluetooth.
                return Device != null && (Device.Info.HasBluetooth || IsASpirolabDevice());
            }
        }

        public string DeviceName
        {
            get
            {
                if (Device != null)
                {
                    return Device.Info.Name;
                }

                return AppResources4.NoDeviceDetected;
            }
        }   
        public bool IsCalibrationInProgress 
        {
            get => _isCalibrationInProgress;
            set
            {
                ChangeProperty(ref _isCalibrationInProgress, value);
                NotifyPropertyChanged(nameof(EnvironmentConditionButtonEnabled));
            }
        }

        public bool EnvironmentConditionButtonEnabled
        {
            // Enabled only with a device, no calibration running, and the pressure, temperature
            // and humidity capability. IsCalibrationInProgress and Device both notify it when they
            // change.
            get => Device != null && !IsCalibrationInProgress && DeviceCapabilityUtility.CheckCapability(DeviceCapability.CalibrationWithPressureTemperatureHumidity); set => ChangeProperty(ref _environmentConditionButtonEnabled, value);
        }

        public bool UseAutomaticMode
        {
            get => _useAutomaticMode;
            set => ChangeProperty(ref _useAutomaticMode, value); 
        }


        public string BTPS
        {
            get => _BTPS;
            set => ChangeProperty(ref _BTPS, value);
        }


        public CalibrationDeviceGridViewModel DeviceGridViewModel
        {
            // Created on first read and kept for this view model's lifetime; the factory reset
            // command writes to it.
            get => _deviceGridViewModel ??= new CalibrationDeviceGridViewModel();
        }

        public CalibrationRealTimeViewModel CalibrationRealTimeViewModel
        {
            get => _calibrationRealTimeViewModel;
            set => ChangeProperty(ref _calibrationRealTimeViewModel, value);
        }

        public bool IsPlusDevice
        {
            get
            {
                if (Device != null)
                {
                    // Requires Device to be set, but tests the family of the globally connected
                    // device, which the DEVICE_CONNECTED handler also assigns to Device.
                    return MainUserControlViewModel.Instance.ConnectedDevice?.Info.Family == DeviceFamily.MIRSPIRO_FAMILY;
                }
                return false;
            }
        }

        /// <summary>
        /// Slave mode means any interoperability standard is configured, whatever its value.
        /// </summary>
        public bool IsSlaveMode => _appConfiguration.InteroperabilityStandard.HasValue;

        public bool CanSendResultsViaInteroperability => _appConfiguration.CanSendResultsViaInteroperability;

        #region Command        

        public SimpleCommand ShowCalibrationListCommand
        {
            get
            {
                return new SimpleCommand(() =>
                {
                    // Opens a new list control on each execution.
                    PopupUtility.ShowNewPopup(new CalibrationListUserControl(), PopupType.GENERAL_POPUP);
                });
            }
        }

        public SimpleCommand ShowRfidInfoCommand
        {
            get
            {
                return new SimpleCommand(ShowRfidInfo);
            }
        }

        public SimpleCommand FactoryResetCommand
        {
            get
            {
                return new SimpleCommand(() =>
                {
                    // The readiness check runs first. Then, for MIRSPIRO family devices, the RFID
                    // tag is checked, and missing RFID data counts as a reading error through the
                    // ?? true.
                    if (MainUserControlViewModel.Instance.ConnectedDevice != null && !MainUserControlViewModel.Instance.ConnectedDevice.IsDeviceReady())
                    {
                        ValneviaMessageBox.Instance.ShowErrorMessage(AppResources4.BleDeviceNotReady);
                        return;
                    }

                    if (MainUserControlViewModel.Instance.ConnectedDevice != null && MainUserControlViewModel.Instance.ConnectedDevice.Info.Family == DeviceFamily.MIRSPIRO_FAMILY &&
                        (MainUserControlViewModel.Instance.ConnectedDevice.GetRfidData()?.IsReadingTagError ?? true))
                    {
                        ValneviaMessageBox.Instance.ShowErrorMessage(RealTimeTestResources.CalibrationTagReadingError);
                        return;
                    }


                    string message = RealTimeTestResources.CalibrationWantFactoryReset;
                    // With no connected device both checks are skipped and the confirmation is
                    // still asked. The null-conditional call below then yields null, so the
                    // warning is shown.
                    if (ValneviaMessageBox.Instance.AskForConfirmationDialog(message))
                    {
                        if (MainUserControlViewModel.Instance.ConnectedDevice?.SendCalibrationFactoryReset() == true)
                        {
                            // After a successful reset, both of the grid's current correction
                            // values are set to 0.
                            DeviceGridViewModel.SetActualCalibrationCorrectionProp(0, 0);
                            ValneviaMessageBox.Instance.ShowInfoMessage(RealTimeTestResources.CalibrationFactoryResetDone);
                        }
                        else
                        {
                            ValneviaMessageBox.Instance.ShowWarningMessage(RealTimeTestResources.CalibrationFactoryResetError);
                        }
                    }
                });
            }
        }
        #endregion
        #region Override

        public override void OnEventChanged(DesertEvent appEvent, object parameter)
        {
            base.OnEventChanged(appEvent, parameter);
            switch (appEvent)
            {
                case DesertEvent.CALIBRATION_FLOW_ACTIVITY_RESULT:
                    // The parameter must be a boxed bool, or the cast throws.
                    IsCalibrationInProgress = (bool)parameter;
                    break;
                case DesertEvent.CU_TESTER_BTPS_RESULT:
                    if (!string.IsNullOrEmpty((string)parameter))
                    {
                        // A null or empty parameter leaves BTPS unchanged. Otherwise the text is
                        // parsed with the current culture and shown with three decimals; with a
                        // dot separator, "1.23456" becomes "1.235".
                        BTPS = double.Parse((string)parameter).ToString("F3");
                    }
                    break;
                case DesertEvent.DEVICE_DISCONNECTED:
                    // Both connection events end with automatic mode on and no environment info.
                    Device = null;                    
                    ResetEnvironmentalValues();
                    break;
                case DesertEvent.DEVICE_CONNECTED:
                    Device = MainUserControlViewModel.Instance.ConnectedDevice;
                    ResetEnvironmentalValues();
                    break;
            }
        }

        #endregion

        private void ResetEnvironmentalValues()
        {
            UseAutomaticMode = true;
            CalibrationEnvironmentInfo = null;
        }

        /// <summary>
        /// Opens the RFID popup only for a present, ready device. Otherwise, including when no
        /// device is connected, the not-ready error is shown.
        /// </summary>
        private void ShowRfidInfo()
        {
            if (Device?.IsDeviceReady() == true)
            {
                PopupUtility.ShowNewPopup(new RfidTurbineInfoUserControl(), PopupType.GENERAL_POPUP);
            }
            else
            {
                ValneviaMessageBox.Instance.ShowErrorMessage(AppResources4.BleDeviceNotReady);
            }
        }

        private bool IsASpirolabDevice()
        {
            if (Device == null)
            {
                return false;
            }

            // Matches on Info.TypeId; any type not listed returns false.
            return Device switch
            {
                { Info.TypeId: DeviceType.MIRSPIRO } or
                { Info.TypeId: DeviceType.SPIROTOUCH } or
                { Info.TypeId: DeviceType.SPIROTECH } or
                { Info.TypeId: DeviceType.SPIROTECH_RFID } or
                { Info.TypeId: DeviceType.EASYONE_RFID } or
                { Info.TypeId: DeviceType.VALNEVIA_SPIROTOUCH_WIRELESS } or
                { Info.TypeId: DeviceType.SPIROTECH_WIRELESS } or
                { Info.TypeId: DeviceType.VALNEVIA_SPIROMODUS } or
                { Info.TypeId: DeviceType.VALNEVIA_SPIROPRO } or
                { Info.TypeId: DeviceType.VALNEVIA_SPIROPRO_USB } or
                { Info.TypeId: DeviceType.VALNEVIA_SPIROTOUCH_WIRELESS_GREEN } or
                { Info.TypeId: DeviceType.VALNEVIA_SPIROMODUS_TRIO } or
                { Info.TypeId: DeviceType.VALNEVIA_SPIROMODUS_RFID } or
                { Info.TypeId: DeviceType.VALNEVIA_SPIROTEST_WIRELESS_XS } or
                { Info.TypeId: DeviceType.VALNEVIA_SPIROTOUCH_WIRELESS_GREEN_XS } or
                { Info.TypeId: DeviceType.VALNEVIA_SPIROPRO_ADAPTED_PNEUMOTACH_XS } => true,
                _ => false
            };
        }
    }
}
