/*
 * Runs the on-screen real time calibration for the connected device. The start command checks in
 * turn that a device is connected, ready and supported, and that a syringe and turbine are
 * available. It then attaches the device's calibration event handlers, requests a calibration
 * factory reset and starts the run. During the run, flow-per-range events fill six percent bars
 * (three speeds times two directions), and live volume events move a progress value. A completion
 * in the combined end mode saves the calibration through a unit of work and restores the device's
 * original corrections. Every stop path ends in StopCalibration, while IsCalibrationInProgress is
 * the shared flag whose setter drives the start button and broadcasts the background and navbar
 * events.
 */
using AlvaRo;
using BradeRio;
using MidaVik;
using System;
using System.Text;
using System.Threading.Tasks;
using DrataRa.Enums;
using DrataRa.Helpers.Services;
using DrataRa.Interfaces.UnitsOfWork;
using DrataRa.Properties;
using DrataRa.Views;
using SyviVia.Enums;

namespace DrataRa.ViewModels.Calibrations
{
    /// <summary>
    /// View model for the real time calibration test when performing a calibration in device
    /// </summary>
    public class CalibrationRealTimeViewModel : DeviceDependentViewModel
    {
        #region Properties
        /// <summary>
        /// Percent of the required fast-range expiratory flows collected so far.
        /// OnCalibrationFlowsPerRangeReceived fills it and StopCalibration puts it back to 0. The
        /// other five range and direction values below work the same way.
        /// </summary>
        private double _fastExpiredValue;
        public double FastExpiredValue
        {
            get => _fastExpiredValue;

            set => ChangeProperty(ref _fastExpiredValue, value);
        }

        private double _fastInspiredValue;
        public double FastInspiredValue
        {
            get => _fastInspiredValue;

            set => ChangeProperty(ref _fastInspiredValue, value);
        }

        private double _mediumExpiredValue;
        public double MediumExpiredValue
        {
            get => _mediumExpiredValue;

            set => ChangeProperty(ref _mediumExpiredValue, value);
        }

        private double _mediumInspiredValue;
        public double MediumInspiredValue
        {
            get => _mediumInspiredValue;

            set => ChangeProperty(ref _mediumInspiredValue, value);
        }

        private double _slowExpiredValue;
        public double SlowExpiredValue
        {
            get => _slowExpiredValue;

            set => ChangeProperty(ref _slowExpiredValue, value);
        }

        private double _slowInspiredValue;
        public double SlowInspiredValue
        {
            get => _slowInspiredValue;

            set => ChangeProperty(ref _slowInspiredValue, value);
        }

        /// <summary>
        /// The start command hides this prompt through IsInstructionTextVisible, and
        /// StopCalibration shows it again.
        /// </summary>
        private string _instructionsText = RealTimeTestResources.PressStartToBeginCalibration;
        public string InstructionsText
        {
            get => _instructionsText;

            set => ChangeProperty(ref _instructionsText, value);
        }

        private bool _isInstructionsTextVisible = true;
        public bool IsInstructionTextVisible
        {
            get => _isInstructionsTextVisible;

            set => ChangeProperty(ref _isInstructionsTextVisible, value);
        }

        /// <summary>
        /// Holds -1 until the start command sets it to 0. After that it carries the volume derived
        /// in OnFvcFlowVolume, and StopCalibration and OnCalibrationComplete reset it to 0.
        /// </summary>
        private double _totalVolumeProgressValue = -1;
        public double TotalVolumeProgressValue
        {
            get => _totalVolumeProgressValue;

            set => ChangeProperty(ref _totalVolumeProgressValue, value);
        }

        private bool _calibrationInProgress;
        public bool IsCalibrationInProgress
        {
            get => _calibrationInProgress;
            // Besides storing the flag, the setter raises a change for IsStartButtonEnabled,
            // because that property is computed from this one. It also broadcasts two app events:
            // the calibration background image follows the flag, and the navbar is shown only
            // while no calibration runs. These three calls run on every set, including the reset
            // to false in StopCalibration.
            set
            {
                ChangeProperty(ref _calibrationInProgress, value);
                NotifyPropertyChanged(nameof(IsStartButtonEnabled));
                AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.CALIBRATION_BACKGROUND_IMAGE, value);
                AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.SHOW_NAVBAR, !value);
            }
        }

        /// <summary>
        /// Example: not in progress and not completed gives true. Once a calibration has completed,
        /// the result stays false even after the in-progress flag is cleared.
        /// </summary>
        public bool IsStartButtonEnabled => !IsCalibrationInProgress && !isCalibrationCompleted;

        /// <summary>
        /// OnCalibrationComplete sets this flag, and StopCalibration does not clear it. It raises
        /// no notification of its own, so the button refreshes through the IsCalibrationInProgress
        /// setter that runs right after it.
        /// </summary>
        private bool isCalibrationCompleted;

        /// <summary>
        /// Follows the direction of the latest flow-per-range event: true for expiring, false for
        /// inspiring. OnFvcFlowVolume reads it to decide whether progress counts down from the
        /// syringe volume.
        /// </summary>
        private bool _isExpiring;
        public bool IsExpiring
        {
            get => _isExpiring;

            set => ChangeProperty(ref _isExpiring, value);
        }

        /// <summary>
        /// Read from settings at start. It goes both into the device configuration and into
        /// OnFvcFlowVolume as the full-scale value.
        /// </summary>
        private int _selectedSyringeVolume;
        public int SelectedSyringeVolume
        {
            get => _selectedSyringeVolume;

            set => ChangeProperty(ref _selectedSyringeVolume, value);
        }

        /// <summary>
        /// Captured at start, either from the RFID tag or from the Selected_Turbine setting.
        /// OnCalibrationComplete stamps it onto the saved calibration, so the record matches the
        /// configuration sent to the device.
        /// </summary>
        private TurbineType turbineType;

        /// <summary>
        /// Each read of this property builds a new command. The checks run in order, and the first
        /// failure shows its message and returns before any state changes. The run is refused if
        /// the device is not connected, the connection is USB or Wifi, or the device type is
        /// missing or unknown. It is also refused if the main view model's device exists but is not
        /// ready, or no syringe volume is set. Last come the turbine checks below.
        /// </summary>
        public SimpleCommand StartCalibrationCommand => new (async () =>
        {
            if (!IsConnected)
            {
                ValneviaMessageBox.Instance.ShowErrorMessage(AppResources.DeviceNotConnected, null);
                return;
            }

            if (ConnectedDevice?.CommunicationType is CommunicationType.USB or CommunicationType.Wifi)
            {
                ValneviaMessageBox.Instance.ShowErrorMessage(AppResources4.DeviceNotSupportedOpsButUsb, null);
                return;
            }

            if (DeviceType is null || DeviceType == BradeRio.DeviceType.UNKNOWN)
            {
                ValneviaMessageBox.Instance.ShowErrorMessage(UserMessage.DeviceRestartRequired);
                return;
            }

            if (MainUserControlViewModel.Instance.ConnectedDevice is not null && !MainUserControlViewModel.Instance.ConnectedDevice.IsDeviceReady())
            {
                ValneviaMessageBox.Instance.ShowErrorMessage(AppResources4.BleDeviceNotReady);
                return;
            }

            if (SettingService.HasDefaultValue(SettingKey.Last_Selected_Calibration_Syringe_Volume))
            {
                ValneviaMessageBox.Instance.ShowWarningMessage(RealTimeTestResources.CalibrationSyringeNotSelectedAlert);
                return;
            }

            // The device type id decides where the turbine comes from: RFID devices report it on a
            // tag, while others need the Selected_Turbine setting.
            bool isRfidDevice = ConnectedDevice.Info.TypeId.IsRfidDevice();

            if (!isRfidDevice && SettingService.HasDefaultValue(SettingKey.Selected_Turbine))
            {
                ValneviaMessageBox.Instance.ShowWarningMessage(RealTimeTestResources.CalibrationTurbineNotSelectedAlert);
                return;
            }

            if (isRfidDevice)
            {
                RfidTurbineInfo rfidData = ConnectedDevice.GetRfidData();

                // Only an explicit false counts as not inserted. A null result falls through to
                // the next check, where ?? true treats it as a reading error, so missing RFID data
                // also blocks the start.
                if (rfidData?.IsRfidTurbineInserted == false)
                {
                    ValneviaMessageBox.Instance.ShowWarningMessage(AppResources4.RFIDTurbineUndetected);
                    return;
                }

                if (rfidData?.IsReadingTagError ?? true)
                {
                    ValneviaMessageBox.Instance.ShowWarningMessage(AppResources4.RFIDTurbineError);
                    return;
                }
            }

            if (ConnectedDevice is not null)
            {
                // Set before the awaited delay, so the start button turns disabled and the navbar
                // hides immediately.
                IsCalibrationInProgress = true;

                //Anticipate StopCalibration logic to avoid having 2 stop messages alerts in case stop message from device is received before message from ViewModel
                ConnectedDevice.StopCalibration(isPreviousToStart: true);
                
                // Leaves a 100 ms gap between the pre-start stop and the new start sequence.
                await Task.Delay(100);
                IsInstructionTextVisible = false;

                // The six handlers are attached before the reset and start requests, so events
                // from the new run reach them. The failure branches below detach them again
                // through StopCalibration.
                ConnectedDevice.OnFvcFlowVolume += OnFvcFlowVolume;
                ConnectedDevice.OnCalibrationFlowsPerRangeReceived += OnCalibrationFlowsPerRangeReceived;
                ConnectedDevice.OnCalibrationVolumeReceived += OnCalibrationVolumeReceived;
                ConnectedDevice.OnCalibrationBtpsReceived += OnCalibrationBtpsReceived;
                ConnectedDevice.OnCalibrationComplete += OnCalibrationComplete;
                ConnectedDevice.OnCalibrationAborted += OnCalibrationAborted;

                try
                {
                    if (isRfidDevice)
                    {
                        RfidTurbineInfo rfidData = ConnectedDevice.GetRfidData();
                        turbineType = rfidData.TurbineType;
                    }
                    else
                    {
                        turbineType = SettingService.GetSingle<TurbineType>(SettingKey.Selected_Turbine);
                    }

                    TotalVolumeProgressValue = 0; //Reset calibration progress bar
                    SelectedSyringeVolume = SettingService.GetSingleInteger(SettingKey.Last_Selected_Calibration_Syringe_Volume);

                    // The syringe volume goes to the device in liters, together with the turbine
                    // type chosen above.
                    var configuration = new CalibrationConfiguration(turbineType: turbineType, syringeVolumeInLiters: SelectedSyringeVolume);

                    // The device must accept the calibration factory reset before StartCalibration
                    // is sent. If it refuses, or anything in this block throws, StopCalibration
                    // first clears the screen, detaches the handlers and sends the stop command.
                    // Only then is the start error shown.
                    if (ConnectedDevice.SendCalibrationFactoryReset())
                    {
                        ConnectedDevice.StartCalibration(configuration, false, 1, 1, 1);
                    }
                    else
                    {
                        StopCalibration();
                        ValneviaMessageBox.Instance.ShowErrorMessage(RealTimeTestResources.CalibrationStartError);
                    }
                }
                catch
                {
                    StopCalibration();
                    ValneviaMessageBox.Instance.ShowErrorMessage(RealTimeTestResources.CalibrationStartError);
                }
            }
        });

        /// <summary>
        /// Turns the live volume reading into the progress value, dropping its sign. While
        /// expiring, progress counts down from the syringe volume. Example with a 3 liter syringe
        /// and a reading of -1.2: inspiring gives 1.2, and expiring gives 3 - 1.2 = 1.8. The final
        /// Math.Abs keeps the value non-negative when the reading exceeds the syringe, so 3 - 3.4
        /// shows 0.4.
        /// </summary>
        private void OnFvcFlowVolume(object sender, FlowAndVolumeArgs e)
        {
            float volumeValue = Math.Abs(e.Volume);
            if (IsExpiring)
            {
                volumeValue = SelectedSyringeVolume - volumeValue;
            }
            
            TotalVolumeProgressValue = Math.Abs(volumeValue);
            
        }

        /// <summary>
        /// Runs the full stop: resets the screen, detaches the handlers and sends the stop command
        /// to the device.
        /// </summary>
        public SimpleCommand CancelCalibrationCommand => new(StopCalibration);

        /// <summary>
        /// On a disconnect, the message depends on whether a calibration was running. Both messages
        /// are given StopCalibration as their callback, rather than calling it here.
        /// </summary>
        protected override void OnDeviceConnectionChanged(bool isConnected)
        {
            base.OnDeviceConnectionChanged(isConnected);

            if (!isConnected)
            {
                if (IsCalibrationInProgress)
                {
                    ValneviaMessageBox.Instance.ShowErrorMessage(RealTimeTestResources.CalibrationDeviceDisconnectedWarning, StopCalibration);
                }
                else
                {
                    ValneviaMessageBox.Instance.ShowAutoClosingErrorMessage(UserMessage.DeviceDisconnectedWarning, StopCalibration);
                }
            }
        }
        
        #endregion Methods

        #region CallBacks

        /// <summary>
        /// Registers a task that runs the full stop, device command included, if the application
        /// closes while this view model is registered. OnViewUnloaded removes it.
        /// </summary>
        public CalibrationRealTimeViewModel() : base()
        {
            ValneviaUtilities.ApplicationNotificationCenter.AddOnApplicationClosingAsyncTask(StopCalibrationOnAppClosing);
        }
        /// <summary>
        /// Unloading resets the screen and detaches the handlers. It passes false, so no stop
        /// command reaches the device, and then drops the app-closing registration made in the
        /// constructor.
        /// </summary>
        public override void OnViewUnloaded()
        {
            base.OnViewUnloaded();

            StopCalibration(false);

            ValneviaUtilities.ApplicationNotificationCenter.RemoveOnApplicationClosingAsyncTask(StopCalibrationOnAppClosing);
        }

        /// <summary>
        /// Calls the full stop with the device command. The work runs synchronously, so the
        /// returned task is complete when the method returns.
        /// </summary>
        public async Task StopCalibrationOnAppClosing()
        {
            StopCalibration();
        }


        private void StopCalibration() => StopCalibration(true);

        /// <summary>
        /// Shared teardown for cancel, start failures, disconnects, unload and app closing. The
        /// screen values reset even with no device. Handlers are detached only while
        /// ConnectedDevice exists, and the stop command is sent only if stopCalibration is also
        /// true.
        /// </summary>
        private void StopCalibration(bool stopCalibration)
        {
            //Restore values to their defaults
            IsCalibrationInProgress = false;
            FastExpiredValue = 0;
            FastInspiredValue = 0;
            MediumExpiredValue = 0;
            MediumInspiredValue = 0;
            SlowExpiredValue = 0;
            SlowInspiredValue = 0;
            TotalVolumeProgressValue = 0;
            IsInstructionTextVisible = true;

            if (ConnectedDevice is not null)
            {
                UnsubscribeFromEvents();

                if (stopCalibration)
                {
                    ConnectedDevice.StopCalibration(false);
                }
            }
        }

        /// <summary>
        /// Mirrors the six subscriptions made in the start command; when an event is added or
        /// removed there, change this list to match.
        /// </summary>
        private void UnsubscribeFromEvents()
        {
            if (ConnectedDevice is null)
            {
                return;
            }
            ConnectedDevice.OnFvcFlowVolume -= OnFvcFlowVolume;
            ConnectedDevice.OnCalibrationFlowsPerRangeReceived -= OnCalibrationFlowsPerRangeReceived;
            ConnectedDevice.OnCalibrationVolumeReceived -= OnCalibrationVolumeReceived;
            ConnectedDevice.OnCalibrationBtpsReceived -= OnCalibrationBtpsReceived;
            ConnectedDevice.OnCalibrationComplete -= OnCalibrationComplete;
            ConnectedDevice.OnCalibrationAborted -= OnCalibrationAborted;
        }

        /// <summary>
        /// Only an abort by the user restores the device's original corrections; other end modes
        /// pass through without action.
        /// </summary>
        private async void OnCalibrationAborted(object sender, TestEndMode e)
        {
            if (e == TestEndMode.AbortedByUser)
            {
                if (ConnectedDevice != null)
                {
                    await ConnectedDevice.ResetDeviceToOriginalCorrectionsAsync();
                }
            }
        }


        /// <summary>
        /// Routes a per-range progress event to one of the six percent bars. Example: 3 of a
        /// maximum of 6 flows gives 3 / 6 * 100 = 50, and the double cast keeps the division
        /// fractional. A total of 0 leaves the value at 0 without dividing. The direction also
        /// updates IsExpiring for OnFvcFlowVolume, and ranges or directions outside the listed
        /// cases change nothing.
        /// </summary>
        private void OnCalibrationFlowsPerRangeReceived(object sender, CalibrationFlowArgs e)
        {
            var value = 0.0;
            if (e.TotalNumberOfFlowPerRange != 0)
            {
                value = (double)e.TotalNumberOfFlowPerRange / e.MaxNumberOfFlowPerRange * 100;
            }
            switch (e.CurrFlowDirection)
            {
                case FlowDirection.Expiring:
                    if (!IsExpiring)
                    {
                        IsExpiring = true;
                    }

                    switch (e.Range)
                    {
                        case CalibrationRange.Slow:
                            SlowExpiredValue = value;
                            break;
                        case CalibrationRange.Medium:
                            MediumExpiredValue = value;
                            break;
                        case CalibrationRange.Fast:
                            FastExpiredValue = value;
                            break;
                    }
                    break;

                case FlowDirection.Inspiring:
                    if (IsExpiring)
                    {
                        IsExpiring = false;
                    }
                    switch (e.Range)
                    {
                        case CalibrationRange.Slow:
                            SlowInspiredValue = value;
                            break;
                        case CalibrationRange.Medium:
                            MediumInspiredValue = value;
                            break;
                        case CalibrationRange.Fast:
                            FastInspiredValue = value;
                            break;
                    }
                    break;
            }
        }

        private void OnCalibrationVolumeReceived(object sender, CalibrationVolumeArgs e)
        {
            //Do nothing
        }

        private void OnCalibrationBtpsReceived(object sender, CalibrationBtpsArgs e)
        {
            AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.UPDATE_BTPS, e.Btps.ToString()); //Notify to footer control for it to update the displayed BTPS value
        }

        /// <summary>
        /// Clears the running state for every end mode. The completed flag is set first, so the
        /// in-progress setter's notification already reports the start button as disabled. Only the
        /// combined end mode goes on to save.
        /// </summary>
        private async void OnCalibrationComplete(object sender, CalibrationCompleteArgs e)
        {
            isCalibrationCompleted = true;
            IsCalibrationInProgress = false;
            TotalVolumeProgressValue = 0;
            
            if (e.EndMode != TestEndMode.Combined)
            {
                return;
            }

            IsLoading = true;
            
            // The device's calibration record is completed with the turbine type captured at start
            // and the default technician from settings.
            var calibration = e.Calibration;
            calibration.TurbineType = turbineType;
            calibration.Technician = SettingService.GetString(SettingKey.Default_Technician);

            var calibrationUnit = DrataRaDependencyInjector.Instance.Resolve<ICalibrationUnitOfWork>();

            try
            {
                // A fixed pressure of 760 overwrites whatever the record held before saving.
                calibration.BarometricPressureMmhg = 760;

                var result = await calibrationUnit.SaveCalibrationAsync(calibration);

                // A failed save shows the storage error and returns without restoring the device
                // corrections. The finally block still clears IsLoading and disposes the unit of
                // work.
                if (!result.IsSuccessful)
                {
                    ValneviaMessageBox.Instance.ShowErrorMessage(UserMessage.CalibrationStorageError);
                    return;
                }

                // The device's original corrections are restored only after a successful save.
                if (ConnectedDevice != null)
                {
                    await ConnectedDevice.ResetDeviceToOriginalCorrectionsAsync();
                }
                
                IsLoading = false;
            }
            catch (Exception)
            {
                ValneviaMessageBox.Instance.ShowErrorMessage(UserMessage.CalibrationStorageError);
            }
            finally
            {
                IsLoading = false;
                // The unit of work is resolved for each completion and disposed here, on success,
                // failure or exception.
                calibrationUnit?.Dispose();
            }
        }
        #endregion
    }
}
