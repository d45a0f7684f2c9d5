/*
 * Runs a three-range (slow, medium, fast) syringe calibration or calibration check on the
 * connected device and reflects its progress in bindable properties. StartCalibrationAsync checks
 * the connection, device and settings, asks for confirmation unless this is a check, and then
 * hands off to StartCalibration. StartCalibration resets the volume cells, attaches the device
 * event handlers and sends a configuration built from the turbine type, the syringe volume and the
 * three parsed weights. From then on device events drive the view: flow counts per range fill
 * percentage bars, phase changes mark ranges and record their volumes, range errors show text, and
 * flow samples move the total-volume bar. Completion, abort, disconnect, cancel, view unload or
 * application closing each end the run by clearing IsCalibrationInProgress and detaching the
 * handlers.
 */
using ValneviaUtilities;
using DrataRa.Helpers.Services;
using DrataRa.Services;
using BradeRio;
using System;
using System.Threading.Tasks;
using SyviVia.Enums;
using DrataRa.Enums;
using DrataRa.Views;
using DrataRa.Properties;
using MidaVik;
using AlvaRo;

namespace DrataRa.ViewModels.Calibrations
{
    public class Calibration2RealTimeViewModel : DeviceDependentViewModel
    {
        /// <summary>
        /// Placeholder for the six volume cells until a range finishes; StartCalibration puts it
        /// back in all six at every start.
        /// </summary>
        private const string VolumeEmptyValue = "-";
        private bool _isWeightVisible;
        private double _fastExpiredValue;
        private double _fastInspiredValue;
        private double _mediumExpiredValue;
        private double _mediumInspiredValue;
        private double _slowExpiredValue;
        private double _slowInspiredValue;
        private bool _isSlowPhaseMarked;
        private bool _isMedPhaseMarked;
        private bool _isFastPhaseMarked;
        private bool _calibrationInProgress;
        private bool _isExpiring;
        private string _fastExhaleVolumeValue = VolumeEmptyValue;
        private string _mediumExhaleVolumeValue = VolumeEmptyValue;
        private string _slowExhaleVolumeValue = VolumeEmptyValue;
        private string _fastInspirationVolumeValue = VolumeEmptyValue;
        private string _mediumInspirationVolumeValue = VolumeEmptyValue;
        private string _slowInspirationVolumeValue = VolumeEmptyValue;
        /// <summary>
        /// Read from settings at each start; OnFvcFlowVolume subtracts the measured volume from it
        /// while expiring.
        /// </summary>
        private int _selectedSyringeVolume;
        /// <summary>
        /// Default texts for the three weights; StartCalibration parses each with Single.TryParse
        /// and uses 1 for any text that does not parse.
        /// </summary>
        private string _slowFlowWeight = "23";
        private string _medFlowWeight = "42";
        private string _fastFlowWeight = "35";
        /// <summary>
        /// Set per run by StartCalibrationAsync; OnCalibrationAborted resets the device corrections
        /// only when this is false.
        /// </summary>
        private bool _isCalibrationChecking;
        private string _instructionsText = RealTimeTestResources.PressStartToBeginCalibration;
        private bool _isInstructionsTextVisible = true;

        private string _errorsText = string.Empty;
        private bool _isErrorTextVisible = true;
        /// <summary>
        /// Starts at -1 before any run; StartCalibration sets it to 0 and flow samples overwrite it
        /// from then on.
        /// </summary>
        private double _totalVolumeProgressValue = -1;
        /// <summary>
        /// Set at each start, from the RFID tag on RFID devices or from the Selected_Turbine
        /// setting otherwise.
        /// </summary>
        private TurbineType _turbineType;


        public Calibration2RealTimeViewModel() : base()
        {
            // Lets a running calibration be stopped when the application closes; OnViewUnloaded
            // removes this registration again.
            ApplicationNotificationCenter.AddOnApplicationClosingAsyncTask(StopCalibrationOnAppClosing);
            // The editable weights are shown only under an attached debugger or for an internal
            // account.
            IsWeightVisible = System.Diagnostics.Debugger.IsAttached || SettingService.IsUsingInternalAccount();
        }

        /// <summary> To be notified when calibration is aborted by user(when clicking cancel) </summary>
        public EventHandler OnCalibrationAbortedByUser { get; set; }

        public string FastExhaleVolumeValue
        {
            get => _fastExhaleVolumeValue;
            set => ChangeProperty(ref _fastExhaleVolumeValue, value);
        }

        public string MediumExhaleVolumeValue
        {
            get => _mediumExhaleVolumeValue;
            set => ChangeProperty(ref _mediumExhaleVolumeValue, value);
        }

        public string SlowExhaleVolumeValue
        {
            get => _slowExhaleVolumeValue;
            set => ChangeProperty(ref _slowExhaleVolumeValue, value);
        }

        public string FastInspirationVolumeValue
        {
            get => _fastInspirationVolumeValue;
            set => ChangeProperty(ref _fastInspirationVolumeValue, value);
        }

        public string MediumInspirationVolumeValue
        {
            get => _mediumInspirationVolumeValue;
            set => ChangeProperty(ref _mediumInspirationVolumeValue, value);
        }

        public string SlowInspirationVolumeValue
        {
            get => _slowInspirationVolumeValue;
            set => ChangeProperty(ref _slowInspirationVolumeValue, value);
        }

        /// <summary>Syringe weight when flow is slow</summary>
        public string SlowFlowWeight
        {
            get => _slowFlowWeight;
            set => ChangeProperty(ref _slowFlowWeight, value);
        }

        /// <summary>Syringe weight when flow is medium</summary>
        public string MedFlowWeight
        {
            get => _medFlowWeight;
            set => ChangeProperty(ref _medFlowWeight, value);
        }

        /// <summary>Syringe weight when flow is fast</summary>
        public string FastFlowWeight
        {
            get => _fastFlowWeight;
            set => ChangeProperty(ref _fastFlowWeight, value);
        }

        public bool IsWeightVisible
        {
            get => _isWeightVisible;
            set => ChangeProperty(ref _isWeightVisible, value);
        }

        /// <summary>
        /// The six Expired/Inspired values are percentages of flow samples collected per range and
        /// direction, written by OnCalibrationFlowsPerRangeReceived and zeroed by StopCalibration.
        /// </summary>
        public double FastExpiredValue
        {
            get => _fastExpiredValue;
            set => ChangeProperty(ref _fastExpiredValue, value);
        }

        public double FastInspiredValue
        {
            get => _fastInspiredValue;
            set => ChangeProperty(ref _fastInspiredValue, value);
        }

        public double MediumExpiredValue
        {
            get => _mediumExpiredValue;
            set => ChangeProperty(ref _mediumExpiredValue, value);
        }

        public double MediumInspiredValue
        {
            get => _mediumInspiredValue;
            set => ChangeProperty(ref _mediumInspiredValue, value);
        }

        public double SlowExpiredValue
        {
            get => _slowExpiredValue;
            set => ChangeProperty(ref _slowExpiredValue, value);
        }

        public double SlowInspiredValue
        {
            get => _slowInspiredValue;
            set => ChangeProperty(ref _slowInspiredValue, value);
        }

        public string InstructionsText
        {
            get => _instructionsText;
            set => ChangeProperty(ref _instructionsText, value);
        }

        public bool IsInstructionTextVisible
        {
            get => _isInstructionsTextVisible;
            set => ChangeProperty(ref _isInstructionsTextVisible, value);
        }

        /// <summary>
        /// The three phase marks are cleared and set again by OnCalibrationChangePhase and cleared
        /// by StopCalibration.
        /// </summary>
        public bool IsSlowPhaseMarked
        {
            get => _isSlowPhaseMarked;
            set => ChangeProperty(ref _isSlowPhaseMarked, value);
        }

        public bool IsMedPhaseMarked
        {
            get => _isMedPhaseMarked;
            set => ChangeProperty(ref _isMedPhaseMarked, value);
        }

        public bool IsFastPhaseMarked
        {
            get => _isFastPhaseMarked;
            set => ChangeProperty(ref _isFastPhaseMarked, value);
        }


        public string ErrorsText
        {
            get => _errorsText;
            set => ChangeProperty(ref _errorsText, value);
        }

        public bool IsErrorTextVisible
        {
            get => _isErrorTextVisible;
            set => ChangeProperty(ref _isErrorTextVisible, value);
        }

        public double TotalVolumeProgressValue
        {
            get => _totalVolumeProgressValue;
            set => ChangeProperty(ref _totalVolumeProgressValue, value);
        }


        /// <summary>
        /// On every assignment, changed or not, the setter re-notifies IsStartButtonEnabled and
        /// broadcasts CalibrationInProcess with the value and TestNotInProcess with its inverse.
        /// </summary>
        public bool IsCalibrationInProgress
        {
            get => _calibrationInProgress;
            set
            {
                ChangeProperty(ref _calibrationInProgress, value);
                NotifyPropertyChanged(nameof(IsStartButtonEnabled));
                AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.CalibrationInProcess, value);
                AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.TestNotInProcess, !value);
            }
        }

        public bool IsStartButtonEnabled => !IsCalibrationInProgress;

        /// <summary>
        /// Follows the flow direction reported by OnCalibrationFlowsPerRangeReceived;
        /// OnFvcFlowVolume reads it to choose how the progress is computed.
        /// </summary>
        public bool IsExpiring
        {
            get => _isExpiring;
            set => ChangeProperty(ref _isExpiring, value);
        }

        public int SelectedSyringeVolume
        {
            get => _selectedSyringeVolume;
            set => ChangeProperty(ref _selectedSyringeVolume, value);
        }


        /// <summary>
        /// Checks run in order, and the first one that fails shows a message and returns without
        /// touching any state. A calibration check starts at once, while a full calibration starts
        /// only after the user confirms the dialog.
        /// </summary>
        private void StartCalibrationAsync(bool isCalibrationChecking)
        {
            if (!IsConnected)
            {
                ValneviaMessageBox.Instance.ShowErrorMessage(AppResources.DeviceNotConnected);
                return;
            }

            // USB and InferentialScale connections are rejected here.
            if (ConnectedDevice?.CommunicationType is (CommunicationType.USB or CommunicationType.InferentialScale))
            {
                ValneviaMessageBox.Instance.ShowErrorMessage(AppResources4.DeviceNotSupportedOpsButUsb);
                return;
            }

            if (DeviceType is null or BradeRio.DeviceType.UNKNOWN)
            {
                ValneviaMessageBox.Instance.ShowErrorMessage(UserMessage.DeviceTypeUnknown);
                return;
            }

            // This readiness check uses the main view model's device, not ConnectedDevice.
            if (MainUserControlViewModel.Instance.ConnectedDevice != null &&
                !MainUserControlViewModel.Instance.ConnectedDevice.IsDeviceReady())
            {
                ValneviaMessageBox.Instance.ShowErrorMessage(AppResources4.BleDeviceNotReady);
                return;
            }

            // A setting still at its default means no syringe volume has been chosen yet.
            if (SettingService.HasDefaultValue(SettingKey.Last_Selected_Calibration_Syringe_Volume))
            {
                ValneviaMessageBox.Instance.ShowWarningMessage(RealTimeTestResources.CalibrationSyringeNotSelectedAlert);
                return;
            }

            // RFID devices read the turbine type from the tag, so the Selected_Turbine setting is
            // required only for other devices.
            var isRfidDevice = ConnectedDevice.Info.TypeId.IsRfidDevice();
            if (!isRfidDevice)
            {
                if (SettingService.HasDefaultValue(SettingKey.Selected_Turbine))
                {
                    ValneviaMessageBox.Instance.ShowWarningMessage(RealTimeTestResources.CalibrationTurbineNotSelectedAlert);
                    return;
                }
            }

            // Stored before starting so that OnCalibrationAborted knows later whether this run was
            // a check.
            _isCalibrationChecking = isCalibrationChecking;

            if (ConnectedDevice == null)
            {
                return;
            }

            if (_isCalibrationChecking)
            {
                StartCalibration(isCalibrationChecking, isRfidDevice);
            }
            else if (ValneviaMessageBox.Instance.AskForConfirmationDialog(AppResources4.StartCalibrationMessage, AppResources4.Continue, null))
            {
                StartCalibration(isCalibrationChecking, isRfidDevice);
            }
        }

        /// <summary>
        /// The work is posted to the WPF dispatcher, so device calls and property changes run on
        /// the UI thread and this method returns before the calibration actually starts. A failure
        /// during setup stops the calibration and shows the exception message.
        /// </summary>
        private void StartCalibration(bool isCalibrationCheck, bool isRfidDevice)
        {
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Func<Task>(async () =>
            {
                RfidTurbineInfo turbineInfo = null;

                if (isRfidDevice)
                {
                    turbineInfo = ConnectedDevice.GetRfidData();

                    // A tag reported as not inserted gives its own warning, whereas a null result
                    // falls through to the next test, where "?? true" treats it as a tag error.
                    if (turbineInfo?.IsRfidTurbineInserted == false)
                    {
                        ValneviaMessageBox.Instance.ShowWarningMessage(AppResources4.RFIDTurbineUndetected);
                        return;
                    }

                    if (turbineInfo?.IsReadingTagError ?? true)
                    {
                        ValneviaMessageBox.Instance.ShowWarningMessage(AppResources4.RFIDTurbineError + " - " + turbineInfo?.ErrorMessage);
                        return;
                    }
                }

                try
                {
                    SlowExhaleVolumeValue = VolumeEmptyValue;
                    MediumExhaleVolumeValue = VolumeEmptyValue;
                    FastExhaleVolumeValue = VolumeEmptyValue;

                    SlowInspirationVolumeValue = VolumeEmptyValue;
                    MediumInspirationVolumeValue = VolumeEmptyValue;
                    FastInspirationVolumeValue = VolumeEmptyValue;

                    // On a restart, the device is first told to stop with isPreviousToStart set,
                    // and the code waits 100 ms before starting again.
                    if (IsCalibrationInProgress)
                    {
                        ConnectedDevice.StopCalibration(isPreviousToStart: true);
                        await Task.Delay(100);
                    }

                    IsCalibrationInProgress = true;
                    IsInstructionTextVisible = false;

                    // UnsubscribeFromEvents removes this same set of handlers, so any handler
                    // added here must also be removed there.
                    ConnectedDevice.OnFvcFlowVolume += OnFvcFlowVolume;
                    ConnectedDevice.OnCalibrationFlowsPerRangeReceived += OnCalibrationFlowsPerRangeReceived;
                    ConnectedDevice.OnCalibrationVolumeReceived += OnCalibrationVolumeReceived;
                    ConnectedDevice.OnCalibrationBtpsReceived += OnCalibrationBtpsReceived;
                    ConnectedDevice.OnCalibrationAborted += OnCalibrationAborted;
                    ConnectedDevice.OnCalibrationComplete += OnCalibrationComplete;
                    ConnectedDevice.OnCalibrationChangePhase += OnCalibrationChangePhase;
                    ConnectedDevice.OnCalibrationReachedRangeVolume += OnCalibrationReachedRangeVolume;

                    // Example: the text "abc" fails to parse, so 1 is sent as the slow weight.
                    if (!Single.TryParse(SlowFlowWeight, out float slowFlowWeightValue))
                    {
                        slowFlowWeightValue = 1;
                    }

                    if (!Single.TryParse(MedFlowWeight, out float medFlowWeightValue))
                    {
                        medFlowWeightValue = 1;
                    }

                    if (!Single.TryParse(FastFlowWeight, out float fastFlowWeightValue))
                    {
                        fastFlowWeightValue = 1;
                    }

                    // The null-forgiving operator relies on the RFID checks above, which return
                    // early when turbineInfo is null because "?? true" reports that case as a tag
                    // error.
                    _turbineType = isRfidDevice ? turbineInfo!.TurbineType : SettingService.GetSingle<TurbineType>(SettingKey.Selected_Turbine, false);
                    TotalVolumeProgressValue = 0;

                    SelectedSyringeVolume = SettingService.GetSingleInteger(SettingKey.Last_Selected_Calibration_Syringe_Volume, false);

                    var configuration = new MidaVik.CalibrationConfiguration(_turbineType, SelectedSyringeVolume);
                    // Marks the configuration as the Calibration2 variant before it is sent with
                    // the check flag and the three weights.
                    configuration.SetAsCalibration2();
                    ConnectedDevice.StartCalibration(configuration, isCalibrationCheck,
                        slowFlowWeightValue, medFlowWeightValue, fastFlowWeightValue);
                }
                catch (Exception e)
                {
                    // Uses the overload that also tells the device to stop and raises
                    // OnCalibrationAbortedByUser.
                    StopCalibration();
                    ValneviaMessageBox.Instance.ShowErrorMessage($"{RealTimeTestResources.CalibrationStartError}: {e.Message}");
                }
            }));
        }

        /// <summary>
        /// Clears the run flag and detaches the handlers, but leaves the bars, marks and volume
        /// cells as they are, so the results stay on screen.
        /// </summary>
        private void OnCalibrationComplete(object sender, CalibrationCompleteArgs e)
        {
            IsCalibrationInProgress = false;
            UnsubscribeFromEvents();
            NotifyPropertyChanged(nameof(IsStartButtonEnabled));
        }

        /// <summary>
        /// Maps the two known errors to their messages. Any other non-null error keeps the previous
        /// text but still makes it visible, and no error hides the text.
        /// </summary>
        private void OnCalibrationReachedRangeVolume(object sender, CalibrationOnReachedRangeVolumeArgs e)
        {
            if (e.Error != null)
            {
                if (e.Error == CalibrationReachedVolumeError.NotEnoughPointsInsideTheVolumeThreshold)
                {
                    ErrorsText = AppResources4.KeepTheCurveInsideTheRange;
                }

                if (e.Error == CalibrationReachedVolumeError.NotEnoughReachedVolumeToChangePhase)
                {
                    ErrorsText = AppResources4.CalibrationInsufficientVolume;
                }

                IsErrorTextVisible = true;
            }
            else
            {
                ErrorsText = string.Empty;
                IsErrorTextVisible = false;
            }
        }

        /// <summary>
        /// Clears all three marks, then marks the range to measure next. At the start this is slow;
        /// after slow finishes its volumes are stored and medium is marked; after medium, fast is
        /// marked; after fast, all three are marked. Volumes are formatted with two decimals, so
        /// 2.996 becomes "3.00".
        /// </summary>
        private void OnCalibrationChangePhase(object sender, CalibrationChangePhaseArgs e)
        {
            IsSlowPhaseMarked = false;
            IsMedPhaseMarked = false;
            IsFastPhaseMarked = false;

            if (e.IsCalibrationStarting)
            {
                IsSlowPhaseMarked = true;

                IsInstructionTextVisible = true;
                InstructionsText = AppResources4.KeepTheCurveInsideTheRange;
                return;
            }

            if (e.ComputedRange == CalibrationRange.Slow)
            {
                SlowExhaleVolumeValue = e.ExhalationVolume.ToString("F2");
                SlowInspirationVolumeValue = e.InspirationVolume.ToString("F2");
                IsMedPhaseMarked = true;
            }

            if (e.ComputedRange == CalibrationRange.Medium)
            {
                MediumExhaleVolumeValue = e.ExhalationVolume.ToString("F2");
                MediumInspirationVolumeValue = e.InspirationVolume.ToString("F2");
                IsFastPhaseMarked = true;
            }

            if (e.ComputedRange == CalibrationRange.Fast)
            {
                FastExhaleVolumeValue = e.ExhalationVolume.ToString("F2");
                FastInspirationVolumeValue = e.InspirationVolume.ToString("F2");
                IsSlowPhaseMarked = true;
                IsMedPhaseMarked = true;
                IsFastPhaseMarked = true;
            }
        }

        /// <summary>
        /// Example: with SelectedSyringeVolume 3 and e.Volume -1.2, an expiring sample shows 3 -
        /// 1.2 = 1.8, the volume left in the syringe, while an inspiring sample shows 1.2.
        /// </summary>
        private void OnFvcFlowVolume(object sender, FlowAndVolumeArgs e)
        {
            var volume = Math.Abs(e.Volume);
            if (IsExpiring)
            {
                volume = SelectedSyringeVolume - volume;
            }
            // The outer Math.Abs keeps the bar non-negative when a sample exceeds the syringe
            // volume; for example, 3 - 3.4 gives 0.4.
            TotalVolumeProgressValue = Math.Abs(volume);
        }

        /// <summary>
        /// During a run, a disconnect shows an error that is passed StopCalibration to stop the
        /// run; otherwise a self-closing notice is shown.
        /// </summary>
        protected override void OnDeviceConnectionChanged(bool isConnected)
        {
            base.OnDeviceConnectionChanged(isConnected);
            if (isConnected == false)
            {
                if (IsCalibrationInProgress)
                {
                    ValneviaMessageBox.Instance.ShowErrorMessage(RealTimeTestResources.CalibrationDeviceDisconnectedWarning,
                        StopCalibration);
                }
                else
                {
                    ValneviaMessageBox.Instance.ShowAutoClosingErrorMessage(UserMessage.DeviceNotConnected);
                }
            }
        }

        /// <summary>
        /// Stops with the flag false, so the display is reset and the handlers are detached but no
        /// stop command goes to the device; the app-closing hook is also removed.
        /// </summary>
        public override void OnViewUnloaded()
        {
            base.OnViewUnloaded();
            StopCalibration(false);
            ApplicationNotificationCenter.RemoveOnApplicationClosingAsyncTask(StopCalibrationOnAppClosing);
        }

        /// <summary>
        /// Gives outside callers access to the base class's UnsubscribeDeviceEvents.
        /// </summary>
        public void UnsubscribeBaseClassEvents()
        {
            UnsubscribeDeviceEvents();
        }

        public async Task StopCalibrationOnAppClosing()
        {
            StopCalibration();
        }

        /// <summary>
        /// Each of these command properties creates a new SimpleCommand every time it is read;
        /// Start and Check differ only in the flag passed to StartCalibrationAsync.
        /// </summary>
        public SimpleCommand StartCalibrationCommand => new(() => { StartCalibrationAsync(false); });

        public SimpleCommand StartCalibrationCheckCommand => new(() => { StartCalibrationAsync(true); });

        /// <summary>
        /// Cancel goes through the overload that also sends the stop command to the device.
        /// </summary>
        public SimpleCommand CancelCalibrationCommand => new(StopCalibration);

        private void StopCalibration()
        {
            StopCalibration(true);
        }

        /// <summary>
        /// Resets the bars, progress and phase marks but not the six volume cells, which keep their
        /// values until the next start. OnCalibrationAbortedByUser is raised on every call, which
        /// includes view unload and app closing as well as Cancel.
        /// </summary>
        private void StopCalibration(bool stopCalibration)
        {
            IsCalibrationInProgress = false;
            FastExpiredValue = 0;
            FastInspiredValue = 0;
            MediumExpiredValue = 0;
            MediumInspiredValue = 0;
            SlowExpiredValue = 0;
            SlowInspiredValue = 0;
            TotalVolumeProgressValue = 0;
            IsInstructionTextVisible = true;
            IsSlowPhaseMarked = false;
            IsMedPhaseMarked = false;
            IsFastPhaseMarked = false;
            OnCalibrationAbortedByUser?.Invoke(this, EventArgs.Empty);

            if (ConnectedDevice != null)
            {
                UnsubscribeFromEvents();
                // The stop command is sent only when the flag is true and a device is present.
                if (stopCalibration)
                {
                    ConnectedDevice.StopCalibration(isPreviousToStart: false);
                }
            }
        }

        /// <summary>
        /// Returns at once when there is no device; otherwise it removes the same eight handlers
        /// that StartCalibration attached.
        /// </summary>
        private void UnsubscribeFromEvents()
        {
            if (ConnectedDevice == null)
            {
                return;
            }

            ConnectedDevice.OnFvcFlowVolume -= OnFvcFlowVolume;
            ConnectedDevice.OnCalibrationFlowsPerRangeReceived -= OnCalibrationFlowsPerRangeReceived;
            ConnectedDevice.OnCalibrationVolumeReceived -= OnCalibrationVolumeReceived;
            ConnectedDevice.OnCalibrationBtpsReceived -= OnCalibrationBtpsReceived;
            ConnectedDevice.OnCalibrationAborted -= OnCalibrationAborted;
            ConnectedDevice.OnCalibrationChangePhase -= OnCalibrationChangePhase;
            ConnectedDevice.OnCalibrationReachedRangeVolume -= OnCalibrationReachedRangeVolume;
            ConnectedDevice.OnCalibrationComplete -= OnCalibrationComplete;
        }

        /// <summary>
        /// When a full calibration, not a check, ends with SavedByUser, the device's original
        /// corrections are restored asynchronously on the dispatcher. In every case the error text
        /// is cleared, the run flag is reset and the handlers are detached.
        /// </summary>
        private void OnCalibrationAborted(object sender, TestEndMode e)
        {
            if (!_isCalibrationChecking
                && e == TestEndMode.SavedByUser
                && ConnectedDevice != null)
            {
                System.Windows.Application.Current.Dispatcher.BeginInvoke(new Func<Task>(async () => { await ConnectedDevice.ResetDeviceToOriginalCorrectionsAsync(); }));
            }

            ErrorsText = string.Empty;
            IsErrorTextVisible = false;
            IsCalibrationInProgress = false;
            UnsubscribeFromEvents();
        }

        /// <summary>
        /// The percentage is Total / Max * 100; for example, 12 of 40 gives 30. A zero total skips
        /// the division and leaves 0, and the cast makes the division floating-point.
        /// </summary>
        private void OnCalibrationFlowsPerRangeReceived(object sender, CalibrationFlowArgs e)
        {
            var value = 0.0;
            if (e.TotalNumberOfFlowPerRange != 0)
            {
                value = (double)e.TotalNumberOfFlowPerRange / e.MaxNumberOfFlowPerRange * 100;
            }

            // Each sample also switches IsExpiring to its direction, and any direction other than
            // these two is ignored.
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
        }

        /// <summary>
        /// Formats the BTPS value with two decimals and broadcasts it through the app-wide
        /// BtpsReceived event.
        /// </summary>
        private static void OnCalibrationBtpsReceived(object sender, CalibrationBtpsArgs e)
        {
            AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.BtpsReceived, e.Btps.ToString("0.00"));
        }
    }
}
