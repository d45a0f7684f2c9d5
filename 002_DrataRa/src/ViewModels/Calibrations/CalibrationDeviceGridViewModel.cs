/*
 * Presents calibration settings for the connected device: a fixed list of syringe volumes, the
 * selected turbine type, and text describing the RFID turbine status and the current calibration
 * corrections. The constructor, device connection changes and technician role events all lead to
 * UpdateViewModelProperties. That method resets everything when no device is connected, restores
 * the remembered turbine for non-RFID or disconnected devices, and otherwise reads the device's
 * RFID data. For RFID data it first updates the tag status synchronously. It then queues on the UI
 * dispatcher the turbine update and the correction text, which depend on the _isDeviceReady and
 * IsReadingTagOk values set in that first step.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using AlvaRo;
using SyviVia.Enums;
using BradeRio;
using MidaVik;
using DrataRa.Enums;
using DrataRa.Helpers.Enums;
using DrataRa.Helpers.Services;
using DrataRa.Services;
using DrataRa.ViewModels;
using DrataRa.Views;
using DrataRa.Properties;

namespace DrataRa.ViewModels.Calibrations
{
    public class CalibrationDeviceGridViewModel : DeviceDependentViewModel
    {
        /// <summary>
        /// These are choices from 1 to 10 litres, and SelectedSyringeVolume matches the remembered
        /// setting against them by VolumeInLiters.
        /// </summary>
        public ObservableCollection<SyringeVolumeViewModel> SyringeVolumes { get; } = new ObservableCollection<SyringeVolumeViewModel>
        {
            new SyringeVolumeViewModel(1),
            new SyringeVolumeViewModel(2),
            new SyringeVolumeViewModel(3),
            new SyringeVolumeViewModel(4),
            new SyringeVolumeViewModel(5),
            new SyringeVolumeViewModel(6),
            new SyringeVolumeViewModel(7),
            new SyringeVolumeViewModel(8),
            new SyringeVolumeViewModel(9),
            new SyringeVolumeViewModel(10),
        };

        private EnumObject<TurbineType> _selectedTurbine;

        private SyringeVolumeViewModel _selectedSyringeVolume;

        private string _actualCalibrationCorrections = string.Empty;

        private bool _showRfidInfoButton;

        private bool _canSelectTurbineType = false;

        private bool _isReadingTagOk;

        private bool _isRFIDTurbine;

        private bool _isRFIDDevice;

        /// <summary>
        /// This starts as true so that correction text can show before any RFID data is read, and
        /// only UpdateRfidStatus changes it.
        /// </summary>
        private bool _isDeviceReady = true;

        private string _turbineRFIDCalibrationInfo = string.Empty;

        private string _turbineRFIDmessage = string.Empty;

        private bool _limitExceeded;

        /// <summary>
        /// The constructor subscribes to the device info and technician role events, then fills the
        /// properties at once from whatever device is connected.
        /// </summary>
        public CalibrationDeviceGridViewModel() : base(DesertEvent.SelectedDeviceInfoChanged, DesertEvent.TechnicianRoleChanged)
        {
            UpdateViewModelProperties();
        }

        public SyringeVolumeViewModel SelectedSyringeVolume
        {
            get
            {
                // The selection loads lazily on read. While the setting still has its default
                // value, it stays null and is checked again on every read. Otherwise the stored
                // volume is looked up; for example, a stored 12 matches nothing and falls back to
                // the 3 L entry.
                if (_selectedSyringeVolume == null)
                {
                    if (SettingService.HasDefaultValue(SettingKey.Last_Selected_Calibration_Syringe_Volume))
                    {
                        _selectedSyringeVolume = null;
                    }
                    else
                    {
                        int lastVolume = SettingService.GetSingleInteger(SettingKey.Last_Selected_Calibration_Syringe_Volume);

                        _selectedSyringeVolume = SyringeVolumes.SingleOrDefault(sv => sv.VolumeInLiters == lastVolume) ?? SyringeVolumes.Single(sv => sv.VolumeInLiters == 3);
                    }
                }

                return _selectedSyringeVolume;
            }
            set
            {
                ChangeProperty(ref _selectedSyringeVolume, value);

                // Persisting the choice happens after notification and is not awaited, and setting
                // null leaves the stored volume unchanged.
                if (value != null)
                {
                    SettingService.UpdateSettingAsync(SettingKey.Last_Selected_Calibration_Syringe_Volume, false, value.VolumeInLiters);
                }
            }
        }

        public EnumObject<TurbineType> SelectedTurbine
        {
            get => _selectedTurbine;
            set
            {
                ChangeProperty(ref _selectedTurbine, value);

                // TurbineTypeForImage is derived from SelectedTurbine, so its change must be
                // raised here for the view to refresh it.
                NotifyPropertyChanged(nameof(TurbineTypeForImage));

                if (value != null)
                {
                    SettingService.UpdateSettingAsync(SettingKey.Selected_Turbine, false, value.EnumElement);
                }
            }
        }

        public TurbineType? TurbineTypeForImage => SelectedTurbine?.EnumElement;

        public string ActualCalibrationCorrections
        {
            get => _actualCalibrationCorrections;
            set
            {
                ChangeProperty(ref _actualCalibrationCorrections, value);
            }
        }

        public bool ShowRfidInfoButton
        {
            get => _showRfidInfoButton;
            set
            {
                ChangeProperty(ref _showRfidInfoButton, value);
            }
        }

        public bool CanSelectTurbineType
        {
            get => _canSelectTurbineType;
            set { ChangeProperty(ref _canSelectTurbineType, value); }
        }


        public bool IsReadingTagOk
        {
            get { return _isReadingTagOk; }
            set { _isReadingTagOk = value; }
        }

        public bool IsRFIDTurbine
        {
            get { return _isRFIDTurbine; }
            set { ChangeProperty(ref _isRFIDTurbine, value); }
        }

        public bool IsRFIDDevice
        {
            get { return _isRFIDDevice; }
            set { ChangeProperty(ref _isRFIDDevice, value); }
        }

        public bool LimitExceeded
        {
            get { return _limitExceeded; }
            set { ChangeProperty(ref _limitExceeded, value); }
        }

        public string TurbineRFIDCalibrationInfo
        {
            get { return _turbineRFIDCalibrationInfo; }
            set
            {
                ChangeProperty(ref _turbineRFIDCalibrationInfo, value);
            }
        }

        public string TurbineRFIDmessage
        {
            get { return _turbineRFIDmessage; }
            set { ChangeProperty(ref _turbineRFIDmessage, value); }
        }

        public override void OnEventChanged(DesertEvent appEvent, object parameter)
        {
            base.OnEventChanged(appEvent, parameter);

            switch (appEvent)
            {
                case DesertEvent.SelectedDeviceInfoChanged:
                    // With a device connected, the parameter must be a boxed bool: true disables
                    // turbine selection and false enables it.
                    if (MainUserControlViewModel.Instance.ConnectedDevice == null)
                    {
                        CanSelectTurbineType = false;
                    }
                    else
                    {
                        CanSelectTurbineType = !(bool)parameter;
                    }
                    break;
                case DesertEvent.TechnicianRoleChanged:
                    UpdateViewModelProperties();
                    break;
            }
        }

        protected override void OnDeviceConnectionChanged(bool isConnected)
        {
            // Every connect or disconnect derives all the properties again from the current device
            // state.
            base.OnDeviceConnectionChanged(isConnected);

            UpdateViewModelProperties();
        }

        private void ResetViewModelProperties()
        {
            IsRFIDDevice = false;
            // Clearing SelectedTurbine does not write to the stored setting, so
            // HandleNonRfidDevice can restore the turbine after a device reconnects.
            SelectedTurbine = null;
            CanSelectTurbineType = false;
            TurbineRFIDmessage = string.Empty;
        }

        public void SetActualCalibrationCorrectionProp(float expiratoryCorrection, float inspiratoryCorrection)
        {
            // Corrections are shown only when the device is ready and the tag was read; a failed
            // tag read shows the undetected message and an unready device shows not available.
            if (_isDeviceReady)
            {
                ActualCalibrationCorrections = IsReadingTagOk ? string.Format(AppResources4.CalibrationErrorsLabel, expiratoryCorrection, inspiratoryCorrection) : AppResources4.RFIDTurbineUndetected;
            }
            else
            {
                ActualCalibrationCorrections = AppResources4.NotAvailable;
            }
        }

        private void UpdateViewModelProperties()
        {
            if (MainUserControlViewModel.Instance.ConnectedDevice == null)
            {
                ResetViewModelProperties();
                return;
            }
            CanSelectTurbineType = true;

            IsRFIDDevice = DeviceType.IsRfidDevice();
            // Devices without RFID, and RFID devices that are not connected, fall back to the
            // turbine remembered in settings.
            if (!IsRFIDDevice || !IsConnected)
            {
                HandleNonRfidDevice();
                return;
            }

            var rfidData = ConnectedDevice?.GetRfidData();
            // When no RFID data is available, the earlier tag status and turbine values are left
            // unchanged.
            if (rfidData == null)
            {
                return;
            }

            UpdateRfidStatus(rfidData);

            // The turbine update and the correction text are deferred until after
            // UpdateRfidStatus, so the correction text reads fresh _isDeviceReady and
            // IsReadingTagOk values.
            Application.Current.Dispatcher.BeginInvoke(async () =>
            {
                await UpdateTurbineInfo(rfidData);
                var calibrationErrors = MainUserControlViewModel.Instance.ConnectedDevice.GetSimpleCurrentCalibrationErrors();
                SetActualCalibrationCorrectionProp(calibrationErrors.Item1, calibrationErrors.Item2);
            });
        }

        private void HandleNonRfidDevice()
        {
            IsRFIDTurbine = false;
            TurbineRFIDmessage = string.Empty;
            TurbineRFIDCalibrationInfo = string.Empty;
            // A non-RFID device has no tag to read, so the tag is treated as read and corrections
            // are shown.
            IsReadingTagOk = true;
            // The remembered turbine is used only if the setting differs from its default, and
            // SingleOrDefault gives null when the stored type is not in the list.
            SelectedTurbine = SettingService.HasDefaultValue(SettingKey.Selected_Turbine)
                ? null
                : EnumsLists.TurbineTypeList.SingleOrDefault(e => e.EnumElement == SettingService.GetSingle<TurbineType>(SettingKey.Selected_Turbine));
        }

        private void UpdateRfidStatus(RfidTurbineInfo rfidData)
        {
            _isDeviceReady = rfidData.IsDeviceReady;

            IsReadingTagOk = !rfidData.IsReadingTagError;

            // A turbine counts as RFID only when the tag was read without error and a turbine is
            // inserted; otherwise the selection is cleared.
            IsRFIDTurbine = IsReadingTagOk && rfidData.IsRfidTurbineInserted;
            if (!IsRFIDTurbine)
            {
                SelectedTurbine = null;
            }

            if (!_isDeviceReady)
            {
                ValneviaMessageBox.Instance.ShowErrorMessage(AppResources4.BleDeviceNotReady, null);
            }
        }

        /// <summary>
        /// This runs synchronously and returns a completed task so it can be awaited in the
        /// dispatcher callback. The selection follows the type read from the tag. The test count
        /// and the info button appear only when the device may manage the tag, and a blank serial
        /// number is reported as an undetected turbine.
        /// </summary>
        private Task UpdateTurbineInfo(RfidTurbineInfo rfidData)
        {
            ShowRfidInfoButton = false;

            if (IsRFIDTurbine && _isDeviceReady)
            {
                SelectedTurbine = EnumsLists.TurbineTypeList.SingleOrDefault(e => e.EnumElement == rfidData.TurbineType);

                if (ConnectedDevice.IsAllowedToManageTheTag())
                {
                    if (string.IsNullOrWhiteSpace(rfidData.SerialNumber))
                    {
                        TurbineRFIDmessage = AppResources4.RFIDTurbineUndetected;
                    }
                    else
                    {
                        UpdateTurbineMessage(rfidData.TurbineType, rfidData.TestNumber);
                    }

                    ShowRfidInfoButton = true;
                }
                else
                {
                    if (string.IsNullOrWhiteSpace(rfidData.SerialNumber))
                    {
                        TurbineRFIDmessage = AppResources4.RFIDTurbineUndetected;
                    }
                }
            }

            return Task.CompletedTask;
        }

        private void UpdateTurbineMessage(TurbineType turbineType, int testNumber)
        {
            if (ConnectedDevice.IsAllowedToManageTheTag())
            {
                // For example, a disposable turbine with testNumber 0 exceeds the limit. A
                // disposable turbine with 5 shows 5 remaining tests, and a reusable one with 5
                // shows 5 done tests.
                LimitExceeded = turbineType == (TurbineType.Disposable) && testNumber == 0;
                if (LimitExceeded)
                {
                    TurbineRFIDmessage = AppResources4.RFIDTurbineTestLimitExceeded;
                }
                else
                {
                    TurbineRFIDmessage = turbineType == TurbineType.Disposable
                        ? string.Format(AppResources4.RFIDTurbineRemainingTests, testNumber)
                        : string.Format(AppResources4.RFIDTurbineDoneTests, testNumber);
                }

                // A reusable turbine brings up the washing popup at every 30th test, such as 30 or
                // 60, but not at 0 or 31.
                if (turbineType == TurbineType.Reusable && testNumber > 0 && (testNumber % 30 == 0))
                {
                    PopupUtility.ShowNewPopup(new WashableTurbinePopup(), PopupType.GENERAL_POPUP);
                }
            }
            else
            {
                // Without permission to manage the tag, the limit flag is cleared and the count is
                // always shown as done tests.
                LimitExceeded = false;
                TurbineRFIDmessage = string.Format(AppResources4.RFIDTurbineDoneTests, testNumber);
            }
        }
    }
}
