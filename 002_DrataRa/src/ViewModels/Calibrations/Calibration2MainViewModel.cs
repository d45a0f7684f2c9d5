/*
 * Backs the calibration main screen. It exposes the connected device's name, image, MAC address
 * and capability flags, tracks whether a calibration is running and the latest BTPS value, and
 * offers commands for the calibration list, RFID info and factory reset. Application events reach
 * OnEventChanged, which reassigns Device or updates the progress and BTPS fields. The Device
 * setter then raises change notices for the dependent properties so bindings re-read them. The
 * factory reset checks readiness, transport and user confirmation in turn, then sends the reset
 * and verifies that the device reports zero errors.
 */
using AlvaRo;
using BradeRio;
using MidaVik;
using System;
using System.Collections.Generic;
using DrataRa.Enums;
using DrataRa.Helper.Utilities;
using DrataRa.Interfaces.Models;
using DrataRa.Models;
using DrataRa.Properties;
using DrataRa.Services;
using DrataRa.Views;
using DrataRa.Views.Calibrations;

namespace DrataRa.ViewModels.Calibrations
{
    public class Calibration2MainViewModel : DesertViewModel
    {
        private readonly IAppConfiguration _appConfiguration;
        private string _macAddress;
        private bool _isCalibrationInProgress;
        private string _btps;

        private CalibrationDeviceGridViewModel _deviceGridViewModel;
        private Calibration2RealTimeViewModel _calibrationRealTimeViewModel;
        /// <summary>
        /// Seeded from the globally connected device at construction, so a screen opened while a
        /// device is already connected shows it without a connection event.
        /// </summary>
        private ValneviaDevice _device = MainUserControlViewModel.Instance.ConnectedDevice;
        private string _deviceTooltip = string.Empty;
        private SimpleCommand _confirmCommand;
        public EventHandler OnCalibrationFactoryReset { get; set; }

        /// <summary>
        /// Computed once here; the getter recomputes and overwrites it on every read.
        /// </summary>
        private bool _environmentConditionButtonEnabled = DeviceCapabilityUtility.CheckCapability(BradeRio.DeviceCapability.PressureTemperatureHumidity);
        private bool _useAutomaticMode = true;

        /// <summary>
        /// The four events handed to the base are exactly the cases OnEventChanged switches on.
        /// </summary>
        public Calibration2MainViewModel(IAppConfiguration appConfiguration)
            : base(DesertEvent.CalibrationDeviceChanged,
                   DesertEvent.CalibrationBtpsChanged,
                   DesertEvent.MesureDevicesDisconnection,
                   DesertEvent.MeasureDevicesConnection)
        {
            _appConfiguration = appConfiguration;

            _btps = string.Empty;
            _deviceGridViewModel = null;
            _calibrationRealTimeViewModel = null;

        }
        public Calibration2MainViewModel()
        {
        }

        public ValneviaDevice Device
        {
            get => _device;
            set
            {
                ChangeProperty(ref _device, value);
                // Clearing the cache makes MacAddress recompute from the new device on its next
                // read. The notices below name the properties derived from Device, so a new
                // derived property needs its own notice here or its binding goes stale.
                _macAddress = null;

                NotifyPropertyChanged("DeviceName");
                NotifyPropertyChanged("IsPlusDevice");
                NotifyPropertyChanged("DeviceNameForImage");
                NotifyPropertyChanged("HasToShowFreeSpace");
                NotifyPropertyChanged("HasToShowBatteryLevel");
                NotifyPropertyChanged("EnvironmentConditionButtonEnabled");
                NotifyPropertyChanged("MacAddress");
                NotifyPropertyChanged("IsCalibrationInProgress");
                NotifyPropertyChanged("CanLaunchCommandOnDevice");
                NotifyPropertyChanged("HasToShowMacAddress");
            }
        }

        public bool CanLaunchCommandOnDevice => Device != null;

        public string MacAddress
        {
            get
            {
                // A cached non-blank value wins; a null or blank cache falls through to recompute.
                if (!string.IsNullOrWhiteSpace(_macAddress))
                {
                    return _macAddress;
                }

                // Buetooth
                if (Device?.CommunicationType == CommunicationType.ClassicBluetooth || Device?.CommunicationType == CommunicationType.BluetoothLowEnergy)
                {
                    if (!string.IsNullOrWhiteSpace(Device.Info.BluetoothAddress))
                    {
                        // Only this exact prefix is removed; an address without it is cached
                        // unchanged.
                        _macAddress = Device.Info.BluetoothAddress.Replace("BluetoothLE#BluetoothLEf4:", string.Empty);
                        return _macAddress;
                    }
                }

                // USB
                if (Device?.CommunicationType == CommunicationType.USB)
                {
                    // USB has no Bluetooth address, so a dash is cached and displayed instead.
                    _macAddress = "-";
                    return _macAddress;
                }

                // Null covers no device and a Bluetooth device with a blank address; null is not
                // cached, so the next read tries again.
                return null;
            }
        }


        public string DeviceNameForImage => Device != null ? Device.GetDeviceImageName() : "QuestionMark";

        public string DeviceTooltip
        {
            get => _deviceTooltip;
            set => ChangeProperty(ref _deviceTooltip, value);
        }

        public bool HasToShowFreeSpace => Device?.IsCapabilitySupported(BradeRio.DeviceCapability.FreeSpaceMeasurement) ?? false;
        /// <summary>
        /// Shown for Bluetooth devices, or for any type id that IsASpirolabDevice matches.
        /// </summary>
        public bool HasToShowBatteryLevel => Device != null && (Device.Info.HasBluetooth || IsASpirolabDevice());

        public bool HasToShowMacAddress
        {
            get
            {
                return Device?.CommunicationType == CommunicationType.ClassicBluetooth || Device?.CommunicationType == CommunicationType.BluetoothLowEnergy;
            }
        }

        public string DeviceName => Device != null ? Device.Info.Name : AppResources4.NoDeviceDetected;

        public bool IsCalibrationInProgress
        {
            get => _isCalibrationInProgress;
            set
            {
                // The early return avoids raising a change notice for
                // EnvironmentConditionButtonEnabled when nothing changed.
                if (value == _isCalibrationInProgress)
                {
                    return;
                }

                ChangeProperty(ref _isCalibrationInProgress, value);
                NotifyPropertyChanged("EnvironmentConditionButtonEnabled");
            }
        }

        public bool EnvironmentConditionButtonEnabled
        {
            get
            {
                // Returns false whenever there is no device or a calibration is running, whatever
                // the setter stored. Otherwise the capability is checked again and written to the
                // field.
                return (Device != null && !IsCalibrationInProgress) ? (_environmentConditionButtonEnabled = DeviceCapabilityUtility.CheckCapability(BradeRio.DeviceCapability.PressureTemperatureHumidity)) : false;
            }
            set => ChangeProperty(ref _environmentConditionButtonEnabled, value);
        }

        public bool UseAutomaticMode
        {
            get => _useAutomaticMode;
            set => ChangeProperty(ref _useAutomaticMode, value);
        }

        public string BTPS
        {
            get => _btps;
            set => ChangeProperty(ref _btps, value);
        }

        public CalibrationEnvironmentInfo CalibrationEnvironmentInfo { get; set; }

        /// <summary>
        /// Created lazily on first access and reused afterwards.
        /// </summary>
        public CalibrationDeviceGridViewModel DeviceGridViewModel => _deviceGridViewModel ?? (_deviceGridViewModel = new CalibrationDeviceGridViewModel());

        public Calibration2RealTimeViewModel CalibrationRealTimeViewModel
        {
            get => _calibrationRealTimeViewModel;

            set => ChangeProperty(ref _calibrationRealTimeViewModel, value);
        }

        /// <summary>
        /// Both this view model's Device and the global connected device must be non-null; the
        /// family is read from the global one, not from Device.
        /// </summary>
        public bool IsPlusDevice => (Device != null && MainUserControlViewModel.Instance.ConnectedDevice?.Info.Family == DeviceFamily.SpiroPalm);

        public bool IsSlaveMode => _appConfiguration.InteroperabilityStandard != null;
        public bool CanSendResultsViaInteroperability => _appConfiguration.CanSendResultsViaInteroperability;

        /// <summary>
        /// Each read of these command properties builds a new command instance.
        /// </summary>
        public SimpleCommand ShowCalibrationListCommand => new SimpleCommand(delegate
        {
            PopupUtility.ShowNewPopup(new CalibrationListUserControl());
        });
        public SimpleCommand ShowRfidInfoCommand => new SimpleCommand(ShowRfidInfo);
        public SimpleCommand FactoryResetCommand => new SimpleCommand(OnFactoryResetCommandExecuted);

        public override void OnEventChanged(DesertEvent appEvent, object parameter)
        {
            base.OnEventChanged(appEvent, parameter);

            switch (appEvent)
            {
                case DesertEvent.CalibrationDeviceChanged:
                    // The parameter must be a boxed bool, or the cast throws.
                    IsCalibrationInProgress = (bool)parameter;
                    break;
                case DesertEvent.CalibrationBtpsChanged:
                    if (!string.IsNullOrEmpty((string)parameter))
                    {
                        // Parsed and formatted with the current culture; under a dot-decimal
                        // culture "1.08" becomes "1.080". A null or empty parameter keeps the
                        // previous BTPS.
                        BTPS = double.Parse((string)parameter).ToString("F3");
                    }
                    break;
                case DesertEvent.MesureDevicesDisconnection:
                    Device = null;

                    // Both disconnection and connection restore automatic mode and drop
                    // environment info gathered for the previous device.
                    ResetEnvironmentalValues();
                    break;
                case DesertEvent.MeasureDevicesConnection:
                    Device = MainUserControlViewModel.Instance.ConnectedDevice;
                    ResetEnvironmentalValues();
                    break;
            }
        }

        private void ResetEnvironmentalValues()
        {
            UseAutomaticMode = true;
            CalibrationEnvironmentInfo = null;
        }

        private void ShowRfidInfo()
        {
            // A null device counts as not ready and gets the error message.
            if (Device?.IsDeviceReady() ?? false)
            {
                PopupUtility.ShowNewPopup(new RfidTurbineInfoUserControl());

                return;
            }

            ValneviaMessageBox.Instance.ShowErrorMessage(AppResources4.BleDeviceNotReady);
        }

        private bool IsASpirolabDevice()
        {
            if (Device == null)
            {
                return false;
            }

            int typeId = (int)Device.Info.TypeId;

            // Each clause relies on unsigned wraparound: (uint)(typeId - 5) <= 2 holds only for 5,
            // 6 and 7, because ids below 5 wrap to huge values. Taken together, the clauses match
            // 5–7, 64–68, 160–162, 164–165, 208, 210–212, 241–242, 246–247 and 250.
            return (uint)(typeId - 5) <= 2u || (uint)(typeId - 64) <= 4u || (uint)(typeId - 160) <= 2u || (uint)(typeId - 164) <= 1u
                || typeId == 208 || (uint)(typeId - 210) <= 2u
                || (uint)(typeId - 241) <= 1u || (uint)(typeId - 246) <= 1u || typeId == 250;
        }

        private void OnFactoryResetCommandExecuted()
        {
            // With no device this check passes. The later ?. calls then yield null, resetSent has
            // no value, and the flow ends in the failure warning.
            if (MainUserControlViewModel.Instance.ConnectedDevice != null && !MainUserControlViewModel.Instance.ConnectedDevice.IsDeviceReady())
            {
                ValneviaMessageBox.Instance.ShowErrorMessage(AppResources4.BleDeviceNotReady);

                return;
            }

            // Only non-Bluetooth transports, such as USB, get past this point.
            if (MainUserControlViewModel.Instance.ConnectedDevice?.CommunicationType == CommunicationType.ClassicBluetooth || MainUserControlViewModel.Instance.ConnectedDevice?.CommunicationType == CommunicationType.BluetoothLowEnergy)
            {

                ValneviaMessageBox.Instance.ShowErrorMessage(AppResources4.DeviceNotSupportedOpsButUsb);
                return;
            }

            if (ValneviaMessageBox.Instance.AskForConfirmationDialog(RealTimeTestResources.CalibrationWantFactoryReset))
            {
                bool resetSucceeded = false;

                if (MainUserControlViewModel.Instance.ConnectedDevice != null && MainUserControlViewModel.Instance.ConnectedDevice.Info.Family == DeviceFamily.SpiroPalm)
                {
                    // Null when the RFID data or device is unavailable; GetValueOrDefault treats
                    // null as not missing, so the reset proceeds.
                    bool? turbineMissing = !MainUserControlViewModel.Instance.ConnectedDevice?.GetRfidData()?.IsRfidTurbineInserted;

                    if (turbineMissing.GetValueOrDefault())
                    {
                        ValneviaMessageBox.Instance.ShowErrorMessage(AppResources4.RFIDTurbineCalibrationNoTurbine);
                        return;
                    }
                }

                bool? resetSent = MainUserControlViewModel.Instance.ConnectedDevice?.SendCalibrationFactoryReset();

                // A null result (no device) and false are both treated as a failed send.
                if (resetSent.HasValue && resetSent.GetValueOrDefault() == true)
                {
                    // The grid's displayed correction is zeroed before the device's actual errors
                    // are read back.
                    DeviceGridViewModel?.SetActualCalibrationCorrectionProp(0f, 0f);

                    (float expError, float insError) = MainUserControlViewModel.Instance.ConnectedDevice.GetSimpleCurrentCalibrationErrors();
                    // The int casts truncate, so any error whose magnitude is below 1, such as 0.7
                    // or -0.4, counts as zero.
                    resetSucceeded = (int)insError == 0 && (int)expError == 0;
                }

                if (resetSucceeded)
                {
                    // Listeners are notified only after a verified reset, and before the info
                    // message is shown.
                    OnCalibrationFactoryReset?.Invoke(this, EventArgs.Empty);

                    ValneviaMessageBox.Instance.ShowInfoMessage(RealTimeTestResources.CalibrationFactoryResetDone);

                    return;
                }

                // Reached when the send failed or when either error truncates to a nonzero value.
                ValneviaMessageBox.Instance.ShowWarningMessage(RealTimeTestResources.CalibrationFactoryResetError);
            }
        }
    }
}
