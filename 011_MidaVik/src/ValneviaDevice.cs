using AlvaRo;

using BradeRio;

using MidaVik.Properties;

using SeltaVel;

using VeldaTia;

using ObreVan;

using SymeTro;
using SymeTro.Models;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using static AlvaRo.ValneviaCommUSB_FirmwareUpdate;

namespace MidaVik
{
    public class ValneviaDevice
    {
        #region Properties

        /// <summary>
        /// Object used for the communication (BLE/Usb).
        /// </summary>
        private IValneviaComm ValneviaComm { get; set; }

        /// <summary>
        /// Object used to parsing the device archive.
        /// </summary>
        private ParserBase Parser { get; set; }

        // Oxy interpretataiton
        /// <summary>
        /// Object containing the necessary interpretation for an Oximetry loaded session.
        /// </summary>
        private VeldaTiaConfiguration InterpretationConfiguration { get; set; }
        /// <summary>
        /// Object used to process the interpretation.
        /// </summary>
        private VeldaTiaService InterpretationService { get; set; }

        /// <summary>
        /// Configuration used to compute the incentive values of the running test.
        /// </summary>
        private IncentiveConfiguration IncentiveConfiguration { get; set; }

        private double? CurrentPef { get; set; }

        /// <summary>
        /// Current device info.
        /// </summary>
        private DeviceInfo _info;

        /// <summary>
        /// Current device info.
        /// </summary>
        public DeviceInfo Info
        {
            get { return _info; }
            set
            {
                _info = value;
                if (value != null) { ValneviaComm.Endianness = value.Endianness; }
            }
        }

        /// <summary>
        /// Device status (Is PIN protected?, how many attempts left?).
        /// </summary>
        public DeviceStatus Status { get; set; }

        /// <summary>
        /// Raw device info.
        /// </summary>
        public byte[] RawInfo { get; set; }

        /// <summary>
        /// Communication type in which ValneviaDevice communicates with the hardware (Usb/Bluetooth).
        /// </summary>
        public CommunicationType CommunicationType { get; }

        /// <summary>
        /// Used to remember which test is being executed.
        /// </summary>
        private TestType RunningTest { get; set; }

        private FwUpdateDeviceStatus deviceStatusFirmware = (FwUpdateDeviceStatus)(-1);

        public bool IsInBoot { get; } = false;

        //  ------------------------------------------------------------------------------------------------
        //  | OXIMETRY
        //  ------------------------------------------------------------------------------------------------
        private DateTime _lastOxyTime = new DateTime(1900, 1, 1, 0, 0, 0);
        private List<byte> _oxiRTpoints;
        private const int OXY_WAITING_TIME_IN_SECS = 5;
        private static bool OnlyRawDataForValneviaXFile;

        /// <summary>
        /// Volatile archive structure containing the download settings: how much milliseconds the consumers will wait for the download progress.
        /// </summary>
        private static ArchiveDownloadSettings currSettings;

        /// <summary>
        /// Context of the caller of GetArchive: the archive is parsed in it.
        /// </summary>
        private SynchronizationContext _archiveContext;

        private BradeRio.TurbineType lastUsedTurbine;

        private BradeRio.TurbineType _initialCalibrationTurbineSelected;

        #endregion
        #region Constructors

        /// <summary>
        /// Creates a device that communicates with the hardware through the given communication type.
        /// </summary>
        /// <param name="communicationType"> Communication type (Usb/Bluetooth/ClassicBt).</param>
        public ValneviaDevice(CommunicationType communicationType)
        {
            CommunicationType = communicationType;
            if (communicationType == CommunicationType.USB)
            {
                ValneviaComm = ValneviaCommUSB.GetInstance();
            }
            else if (communicationType == CommunicationType.BluetoothLowEnergy)
            {
                ValneviaComm = ValneviaCommBLE.GetInstance();
            }
            else if (communicationType == CommunicationType.ClassicBluetooth)
            {
                ValneviaComm = ValneviaCommClassicBt.GetInstance();
            }
            RunningTest = TestType.Undefined;
        }

        /// <summary>
        /// Creates a device that communicates with the hardware through the given communication type.
        /// </summary>
        /// <param name="communicationType"> Communication type (Usb/Bluetooth/ClassicBt).</param>
        /// <param name="isInBoot"> Whether the device is in boot mode.</param>
        public ValneviaDevice(CommunicationType communicationType, bool isInBoot) : this(communicationType)
        {
            IsInBoot = isInBoot;
        }
        #endregion
        #region Events
        /// <summary>
        /// Triggered by the communication layer when the progress download has a change.
        /// </summary>
        public event EventHandler<GetArchiveProgressArgs> OnGetArchiveProgress;
        /// <summary>
        /// Triggered when the raw data has been successfully downloaded.
        /// </summary>
        public event EventHandler<GetArchiveCompleteArgs> OnGetArchiveComplete;
        /// <summary>
        /// Triggered when the download process is ended.
        /// </summary>
        public event EventHandler OnEndDownloading;
        /// <summary>
        /// Triggered when the parsing process is ended.
        /// </summary>
        public event EventHandler OnEndParsing;

        /// <summary>
        /// Triggered by the communication layer when the progress download has a change.
        /// </summary>
        public event EventHandler<GetValneviaXFileProgressArgs> OnGetValneviaXFileProgress;
        /// <summary>
        /// Triggered when the raw data has been successfully downloaded.
        /// </summary>
        public event EventHandler<GetValneviaXFileCompleteArgs> OnGetValneviaXFileComplete;

        /// <summary>
        /// Triggered by the communication layer when a new error is rised.
        /// </summary>
        public event EventHandler<ErrorsArgs> OnError;
        /// <summary>
        /// Triggered by the communication when FVC gets new point with flow and volume data.
        /// </summary>
        public event EventHandler<FlowAndVolumeArgs> OnFvcFlowVolume;
        /// <summary>
        /// Triggered by the communication when VC gets new point with time and volume data.
        /// </summary>
        public event EventHandler<VolumeAndTimeArgs> OnFvcVolumeTime;
        /// <summary>
        /// Triggered by the communication when VC gets new point with time and volume data.
        /// </summary>
        public event EventHandler<VolumeAndTimeArgs> OnVcVolumeTime;
        /// <summary>
        /// Triggered by the communication when MVV gets new point with volume and time data.
        /// </summary>
        public event EventHandler<VolumeAndTimeArgs> OnMvvVolumeTime;
        /// <summary>
        /// Triggered by the communication when incentive meter gets new data.
        /// </summary>
        public event EventHandler<IncentiveArgs> OnIncentiveChanged;
        /// <summary>
        /// Triggered by the communication when the ventilatory profile starts in VC test.
        /// </summary>
        public event EventHandler OnVcVentilatoryProfile;
        /// <summary>
        /// Triggered by the communication when FVC test is over.
        /// </summary>
        public event EventHandler<TrialSpiro> OnFvcComplete;
        /// <summary>
        /// Triggered by the communication when VC test is over.
        /// </summary>
        public event EventHandler<TrialSpiro> OnVcComplete;
        /// <summary>
        /// Triggered by the communication when MVV test is over.
        /// </summary>
        public event EventHandler<TrialSpiro> OnMvvComplete;
        /// <summary>
        /// Triggered by the communication when the test start and stop.
        /// </summary>
        public event EventHandler<TimerAction> OnTimerChanged;
        /// <summary>
        /// Triggered by the communication layer when the Plateau in FVC test or Inspiratory/Expiratory F(E)T15 have been reached.
        /// </summary>
        public event EventHandler<PlateauOrFet15IndicatorArgs> OnPlateauOrFet15Indicator;
        /// <summary>
        /// Triggered by the communication layer when a new Rfid turbine info packet is received.
        /// </summary>
        public event EventHandler<RfidTurbineInfoEventArgs> OnRfidTurbineInfoReceived;
        /// <summary>
        /// Triggered by the communication layer when calibration flows have been received.
        /// </summary>
        public event EventHandler<CalibrationFlowArgs> OnCalibrationFlowsPerRangeReceived;
        /// <summary>
        /// Triggered by the communication layer when calibration volumes have been received.
        /// </summary>
        public event EventHandler<CalibrationVolumeArgs> OnCalibrationVolumeReceived;
        /// <summary>
        /// Triggered   by the communication layer when calibration is completed.
        /// </summary>
        public event EventHandler<CalibrationCompleteArgs> OnCalibrationComplete;
        /// <summary>
        /// Triggered   by the communication layer when light calibration BTPS values have been received.
        /// </summary>
        public event EventHandler<CalibrationBtpsArgs> OnCalibrationBtpsReceived;
        /// <summary>
        /// Triggered   when calibration is aborted due to...
        /// </summary>
        public event EventHandler<TestEndMode> OnCalibrationAborted;
        /// <summary>
        /// Triggered when calibration has completed one stage and has changed to another one.
        /// </summary>
        public event EventHandler<CalibrationChangePhaseArgs> OnCalibrationChangePhase;
        /// <summary>
        /// Triggered   when calibration has completed one range volume.
        /// </summary>
        public event EventHandler<CalibrationOnReachedRangeVolumeArgs> OnCalibrationReachedRangeVolume;
        /// <summary>
        /// Triggered when Oximetry measurements get SpO2 data.
        /// </summary>
        public event EventHandler<OximetrySpO2Args> OnOximetrySpO2;
        /// <summary>
        /// Triggered when Oximetry measurements get HR data.
        /// </summary>
        public event EventHandler<OximetryHeartRateArgs> OnOximetryHeartRate;
        /// <summary>
        /// Triggered when finger is not detected when Oximetry measurement.
        /// </summary>
        public event EventHandler OnOximetryFingerNotInserted;
        /// <summary>
        /// Triggered when cable is disconnected when Oximetry measurement.
        /// </summary>
        public event EventHandler OnOximetryCableDisconnected;
        /// <summary>
        /// Triggered by the communication when oximetry test is over.
        /// </summary>
        public event EventHandler<TrialOxi> OnOximetryComplete;
        /// <summary>
        /// Triggered when the FirmwareUpgrade is progressing.
        /// </summary>
        public event EventHandler<UpgradeFirmwareArgs> OnFirmwareUpgradeProgress;
        #endregion

        #region Firmware

        private void StartCheckFirmwareUpdateOnConnectedDevice(FirmwareUpdateConfiguration updateConfiguration)
        {
            updateConfiguration.TypeId = Info.TypeId;
            var firmwareUpdateInstance = new ValneviaCommUSB_FirmwareUpdate(updateConfiguration);
            var context = SynchronizationContext.Current;
            Task.Run(() =>
            {
                UpdateFirmwareProgressDelegate updateProgressCb = (status, progress, exception, debugInfo) => context.Send((e) => OnFirmwareUpgradeProgress?.Invoke(this, new UpgradeFirmwareArgs(progress, status, exception, debugInfo)), null);

                firmwareUpdateInstance.CheckUpdateFirmware(Info.SerialNumber, deviceStatusFirmware: deviceStatusFirmware, codProt: IsInBoot ? 0 : Info.CodProt, updateConfiguration.UpdateFile, updateProgressCb, updateConfiguration.UserStatus);
            });
        }

        /// <summary>
        /// Checks if the connected device is an STM32 device.
        /// </summary>
        private bool IsAnStm32Device()
        {
            return Info.TypeId.IsRfidDevice();
        }


        public void FirmwareUpdateOnConnectedDevice(FirmwareUpdateConfiguration updateConfiguration)
        {
            FirmwareUpdateOnConnectedDevice(updateConfiguration.UpdateFile, updateConfiguration.UserStatus, updateConfiguration);
        }

        /// <summary>
        /// Used to command the device firmware update.
        /// </summary>
        /// <param name="tskBuffer"> Firmware packet.</param>
        /// <param name="userStatus"> Manual upgrade if user check or user not check when upgrade.</param>
        /// <param name="updateConfiguration"> Firmware update configuration.</param>
        [Obsolete("Use FirmwareUpdateOnConnectedDevice with the configuration parameter of type FirmwareUpdateConfiguration")]
        public void FirmwareUpdateOnConnectedDevice(byte[] tskBuffer, FwUpdateUserStatus userStatus = FwUpdateUserStatus.INITIAL_VALUE, FirmwareUpdateConfiguration updateConfiguration = null)
        {
            if (ValneviaComm.GetNumberOfConnectedDevices() > 1)
            {
                OnFirmwareUpgradeProgress?.Invoke(this, new UpgradeFirmwareArgs(0, UpgradeFirmwareStatus.Error, new DeviceFirmwareUpdateException(DeviceFirmwareUpdateException.TypeException.MultipleConnectedDevices), null));
                return;
            }

            FirmwareUpdateConfiguration _updateConfiguration = updateConfiguration ?? new FirmwareUpdateConfiguration(tskBuffer, userStatus);
            _updateConfiguration.SerialNumber = Info.SerialNumber;

            OnFirmwareUpgradeProgress?.Invoke(this, new UpgradeFirmwareArgs(0, UpgradeFirmwareStatus.Initializing, null, null));

            try
            {
                if (Status.IsPinProtected)
                {
                    deviceStatusFirmware = FwUpdateDeviceStatus.PIN_PROTECTED;
                    StartCheckFirmwareUpdateOnConnectedDevice(_updateConfiguration);
                    return;
                }

            }
            catch
            {
                if (IsInBoot)
                {
                    deviceStatusFirmware = FwUpdateDeviceStatus.IN_BOOT;
                    FwUpdateUserStatus _userStatus = (userStatus == (FwUpdateUserStatus)(-2)) ? (FwUpdateUserStatus)(-1) : userStatus;
                    _updateConfiguration.UserStatus = _userStatus;
                    StartCheckFirmwareUpdateOnConnectedDevice(_updateConfiguration);
                    return;
                }
            }

            try
            {
                //comprobamos que tiene archivos pendientes
                var thereIsArchive = ValneviaComm.DeviceHaveArchive();

                deviceStatusFirmware = thereIsArchive ? FwUpdateDeviceStatus.NOT_EMTPTY_ARCHIVE : FwUpdateDeviceStatus.EMPTY_ARCHIVE;
            }
            catch
            {
                deviceStatusFirmware = FwUpdateDeviceStatus.NO_ARCHIVE_SIZE_RETURNED;
            }

            StartCheckFirmwareUpdateOnConnectedDevice(_updateConfiguration);
        }
        #endregion

        #region Calibration

        /// <summary>
        /// Starts the calibration process.
        /// </summary>
        /// <param name="calibrationConfiguration"> Calibration configuration data.</param>
        public void StartCalibration(CalibrationConfiguration calibrationConfiguration, bool isCalibrationCheck = false, float slowFlowWeight = 1, float medFlowWeight = 1, float fastFlowWeight = 1)
        {
            //solo enviamos el tipo de turbina a calibrar, nada mas
            lastUsedTurbine = calibrationConfiguration.TurbineType;
            _initialCalibrationTurbineSelected = calibrationConfiguration.TurbineType;

            if (Info.TypeId.IsRfidDevice())
            {
                lastUsedTurbine = BradeRio.TurbineType.Disposable;
            }

            switch (CommunicationType)
            {
                case CommunicationType.USB:
                    ValneviaComm.OnFvcCurvePoint += OnFvcCurvePoint;
                    ValneviaComm.OnCalibrationBtps += OnCalibrationBtps;
                    ValneviaComm.OnCalibrationResults += OnCalibrationResults;
                    ValneviaComm.OnCalibrationVolumePacketReceived += OnCalibrationVolumePacketReceived;
                    ValneviaComm.OnUpdateNumberOfFlowsReceivedForRange += OnUpdateNumberOfFlowsReceivedForRange;
                    ValneviaComm.OnError += UsbComm_OnError;
                    ValneviaComm.OnTimerChanged += Comm_OnTimerChanged;
                    ValneviaComm.OnCalibrationAborted += ValneviaComm_OnCalibrationAborted;
                    ValneviaComm.OnCalibrationChangePhase += ValneviaCommCalibrationChangePhase;
                    ValneviaComm.OnCalibrationReachedRangeVolume += ValneviaCommCalibrationReachedRangeVolume;
                    ValneviaComm.StartCalibration(lastUsedTurbine, calibrationConfiguration.SyringeVolumeInLiters, calibrationConfiguration.CalibrationRangeThresholdsLitersPerSecond, calibrationConfiguration.VolumeChgPercentTreshold, calibrationConfiguration.MaxNumOfManeuvers, calibrationConfiguration.CalibrationCheckErrorTreshold, calibrationConfiguration.CalibrationCorrectionErrorTreshold, IsAnStm32Device(), isCalibrationCheck, calibrationConfiguration.IsCalibration2, slowFlowWeight, medFlowWeight, fastFlowWeight);
                    break;
                case CommunicationType.BluetoothLowEnergy:
                    ValneviaComm.OnFvcCurvePoint += OnFvcCurvePoint;
                    ValneviaComm.OnCalibrationBtps += OnCalibrationBtps;
                    ValneviaComm.OnCalibrationResults += OnCalibrationResults;
                    ValneviaComm.OnCalibrationVolumePacketReceived += OnCalibrationVolumePacketReceived;
                    ValneviaComm.OnUpdateNumberOfFlowsReceivedForRange += OnUpdateNumberOfFlowsReceivedForRange;
                    ValneviaComm.OnError += UsbComm_OnError;
                    ValneviaComm.OnTimerChanged += Comm_OnTimerChanged;
                    ValneviaComm.OnCalibrationAborted += ValneviaComm_OnCalibrationAborted;
                    ValneviaComm.StartCalibration(lastUsedTurbine, calibrationConfiguration.SyringeVolumeInLiters, calibrationConfiguration.CalibrationRangeThresholdsLitersPerSecond, calibrationConfiguration.VolumeChgPercentTreshold, calibrationConfiguration.MaxNumOfManeuvers, calibrationConfiguration.CalibrationCheckErrorTreshold, calibrationConfiguration.CalibrationCorrectionErrorTreshold, IsAnStm32Device(), isCalibrationCheck, false, 1f, 1f, 1f);
                    break;
                default:
                    break;
            }
        }

        private void ValneviaCommCalibrationReachedRangeVolume(object sender, CalibrationOnReachedRangeVolumeArgs e)
        {
            OnCalibrationReachedRangeVolume?.Invoke(this, e);
        }

        private void ValneviaCommCalibrationChangePhase(object sender, CalibrationChangePhaseArgs e)
        {
            OnCalibrationChangePhase?.Invoke(sender, e);
        }

        /// <summary>
        /// Gets the turbine info from the selected turbine. Only works with disposable turbines.
        /// </summary>
        /// <returns> RFID turbine information or null if nothing has been found.</returns>
        public RfidTurbineInfo GetRfidData()
        {
            return ValneviaComm.GetRfidData();
        }

        /// <summary>
        /// Writes data to the turbine's RFID chip.
        /// </summary>
        /// <param name="data"> Data used to write the turbine's RFID chip.</param>
        public bool WriteRfidData(byte[] data)
        {
            return ValneviaComm.WriteRfidData(data);
        }

        /// <summary>
        /// Stops the calibration process.
        /// </summary>
        public void StopCalibration(bool isPreviousToStart = false)
        {
            ValneviaComm.StopCalibration(true, !isPreviousToStart, IsAnStm32Device());
            UnsubscribeFromCalibrationCallbacks();
        }

        /// <summary>
        /// Aborts the calibration process while the device is in calibration. If is a calibration check,
        /// it doesn't reset the device-DLL calibration correction.
        /// </summary>
        public void CancelCalibrationWithoutCorrectionReset()
        {
            ValneviaComm.StopCalibration(true, false, IsAnStm32Device());
            UnsubscribeFromCalibrationCallbacks();
        }

        /// <summary>
        /// Aborts the calibration process while the device is in calibration.
        /// </summary>
        public void CancelCalibration()
        {
            ValneviaComm.StopCalibration(true, true, IsAnStm32Device());
            UnsubscribeFromCalibrationCallbacks();
        }

        /// <summary>
        /// Sets the date time that is used bor setting the device's firmware correction table revision. This date will be used by the firmware correction table in the device in order to determine the new correction table to be set.
        /// </summary>
        /// <param name="turbineInUse"> Turbine selected date time has to be appended.</param>
        public void SetCalibrationDateTime(TurbineType turbineInUse)
        {
            ValneviaComm.SendCalibrationDateTime(turbineInUse, IsAnStm32Device());
        }

        /// <summary>
        /// Gets the current calibration environment info without calibration error.
        /// </summary>
        /// <returns> Calibration environment info.</returns>
        public CalibrationEnvironmentInfo GetCurrentCalibrationErrorsAndInfo()
        {
            ValneviaComm.GetCurrentCalibrationErrors(out var calibrationError, IsAnStm32Device());

            return calibrationError.CalibrationEnvironmentInfo;
        }

        /// <summary>
        /// Gets the current calibration error, only inspiratory and expiratory error.
        /// </summary>
        /// <returns> Inspiratory and expiratory error percentages.</returns>
        public (float exp, float ins) GetSimpleCurrentCalibrationErrors()
        {
            if (ValneviaComm.GetCurrentCalibrationErrors(out var calibrationError, IsAnStm32Device()))
            {
                var expiratoryTemp = calibrationError.GetError(FlowDirection.Expiring);
                var inspiratoryTemp = calibrationError.GetError(FlowDirection.Inspiring);
                var expiratoryError = expiratoryTemp == 0 ? 0 : (expiratoryTemp / 100f);
                var inspiratoryError = inspiratoryTemp == 0 ? 0 : (inspiratoryTemp / 100f);
                return (expiratoryError, inspiratoryError);
            }
            return (0, 0);
        }

        /// <summary>
        /// Sends calibration corrections to device and maintenance.
        /// </summary>
        /// <param name="expiredCorrection">Expiratory error (0 if all ok) in percentual number with 2 decimals.</param>
        /// <param name="inspiredCorrection">Inspiratory error (0 if all ok) in percentual number with 2 decimals.</param>
        /// <returns> true if error code back from device is 0. false otherwise. </returns>
        public bool SendCalibrationCorrectionsToDevice(float expiredCorrection, float inspiredCorrection)
        {
            return SendCalibrationErrorsToDevice(-expiredCorrection, -inspiredCorrection);
        }

        /// <summary>
        /// Sends calibration errors by percentage to device and maintenance.
        /// </summary>
        /// <param name="expiredError">Expiratory error in percentual number with 2 decimals.</param>
        /// <param name="inspiredError">Inspiratory error in percentual number with 2 decimals.</param>
        /// <returns> true if error code back from device is 0. false otherwise. </returns>
        public bool SendCalibrationErrorsToDevice(float expiredError, float inspiredError)
        {
            var calibrationError = new CalibrationError(expiredError, inspiredError, Info.Endianness);

            return FinalizeCalibrationErrorToDevice(calibrationError);
        }

        /// <summary>
        /// Sends a factory reset (resets to 0 errors for both directions).
        /// </summary>
        /// <returns> true if error code back from device is 0. false otherwise. </returns>
        public bool SendCalibrationFactoryReset()
        {
            var calibrationError = new CalibrationError(0, 0, Info.Endianness);

            return FinalizeCalibrationErrorToDevice(calibrationError);
        }

        /// <summary>
        /// Sends calibration errors by percentage to device and maintenance.
        /// </summary>
        /// <param name="calibrationEnvironmentInfo">Calibration inspiratory and expiratory error.</param>
        /// <param name="expiredError">Expiratory error in percentual number with 2 decimals.</param>
        /// <param name="inspiredError">Inspiratory error in percentual number with 2 decimals.</param>
        /// <returns> true if error code back from device is 0. false otherwise. </returns>
        public bool SendCalibrationErrorsToDevice(CalibrationEnvironmentInfo calibrationEnvironmentInfo, float expiredError, float inspiredError)
        {
            var calibrationError = new CalibrationError(expiredError, inspiredError, Info.Endianness, calibrationEnvironmentInfo);

            return FinalizeCalibrationErrorToDevice(calibrationError);
        }

        /// <summary>
        /// Calibration end. Send date time and new calibration error to device.
        /// </summary>
        /// <param name="calibrationError">New calibration error.</param>
        /// <returns>true if error code back from device is 0. false otherwise.</returns>
        private bool FinalizeCalibrationErrorToDevice(CalibrationError calibrationError)
        {
            // Send date time
            ValneviaComm.SendCalibrationDateTime(_initialCalibrationTurbineSelected, IsAnStm32Device());

            return ValneviaComm.SendCalibrationCorrectionsToDevice(calibrationError, IsAnStm32Device());

        }

        public Task ResetDeviceToOriginalCorrectionsAsync()
        {
            return ValneviaComm.ResetDeviceToOriginalCorrectionsAsync(IsAnStm32Device());
        }

        private void OnUpdateNumberOfFlowsReceivedForRange(object sender, CalibrationFlowsReceivedArgs e)
        {
            var calibrationFlowArgs = new CalibrationFlowArgs(e);
            OnCalibrationFlowsPerRangeReceived?.Invoke(this, calibrationFlowArgs);
        }

        private void OnCalibrationVolumePacketReceived(object sender, CalibrationVolumePacketArgs e)
        {
            var calibrationVolumeArgs = new CalibrationVolumeArgs(e);
            OnCalibrationVolumeReceived?.Invoke(this, calibrationVolumeArgs);
        }

        private void ValneviaComm_OnCalibrationAborted(object sender, TestEndMode e)
        {
            OnCalibrationAborted?.Invoke(this, e);
        }

        private void OnCalibrationResults(object sender, CalibrationResultsArgs e)
        {
            EventHandler<CalibrationRealTimeCompleteArgs> onAcquisitionComplete = null;
            onAcquisitionComplete = (o, args) =>
            {
                Calibration calibration = null;

                if (CommunicationType == CommunicationType.USB)
                {
                    calibration = new ParserUSB(Info).ParseCalibration(args.Results,
                         args.CurvePoints,
                         args.CalibrationRangeTresholds,
                         e.FormerDeviceCorrection.GetErrorPercentage(FlowDirection.Expiring),
                         e.FormerDeviceCorrection.GetErrorPercentage(FlowDirection.Inspiring),
                         e.ResultingCorrection.GetErrorPercentage(FlowDirection.Expiring),
                         e.ResultingCorrection.GetErrorPercentage(FlowDirection.Inspiring),
                         args.SyringeVolume_cL);
                    calibration.Outcome = e.Outcome;
                    calibration.FastFvc_L = e.ExpirationVolumes[CalibrationRange.Fast];
                    calibration.MediumFvc_L = e.ExpirationVolumes[CalibrationRange.Medium];
                    calibration.SlowFvc_L = e.ExpirationVolumes[CalibrationRange.Slow];
                    calibration.FastFivc_L = e.InspirationVolumes[CalibrationRange.Fast];
                    calibration.MediumFivc_L = e.InspirationVolumes[CalibrationRange.Medium];
                    calibration.SlowFivc_L = e.InspirationVolumes[CalibrationRange.Slow];
                    calibration.TurbineType = _initialCalibrationTurbineSelected;

                    if (Info.TypeId == DeviceType.PC_10_STM32)
                    {
                        calibration.TempCelsius = e.FormerDeviceCorrection.CalibrationEnvironmentInfo.Temperature;
                        calibration.BarometricPressureMmhg = e.FormerDeviceCorrection.CalibrationEnvironmentInfo.Pressure;
                        calibration.Humidity = e.FormerDeviceCorrection.CalibrationEnvironmentInfo.Humidity;
                    }
                }
                if (CommunicationType == CommunicationType.BluetoothLowEnergy)
                {
                    calibration = new ParserBluetooth(Info).ParseCalibration(args.Results,
                             args.CurvePoints,
                             args.CalibrationRangeTresholds,
                             e.FormerDeviceCorrection.GetErrorPercentage(FlowDirection.Expiring),
                             e.FormerDeviceCorrection.GetErrorPercentage(FlowDirection.Inspiring),
                             e.ResultingCorrection.GetErrorPercentage(FlowDirection.Expiring),
                             e.ResultingCorrection.GetErrorPercentage(FlowDirection.Inspiring),
                             args.SyringeVolume_cL);
                    calibration.Outcome = e.Outcome;
                    calibration.FastFvc_L = e.ExpirationVolumes[CalibrationRange.Fast];
                    calibration.MediumFvc_L = e.ExpirationVolumes[CalibrationRange.Medium];
                    calibration.SlowFvc_L = e.ExpirationVolumes[CalibrationRange.Slow];
                    calibration.FastFivc_L = e.InspirationVolumes[CalibrationRange.Fast];
                    calibration.MediumFivc_L = e.InspirationVolumes[CalibrationRange.Medium];
                    calibration.SlowFivc_L = e.InspirationVolumes[CalibrationRange.Slow];
                }
                OnCalibrationComplete?.Invoke(null, new CalibrationCompleteArgs(calibration, args.RealTimeAcquisitionEndMode, e.IsCalibrationCheck));
                ValneviaComm.OnCalibrationRealTimeAcquisitionComplete -= onAcquisitionComplete;
                ValneviaComm.SendCalibrationDateTime(_initialCalibrationTurbineSelected, IsAnStm32Device());
            };
            ValneviaComm.OnCalibrationRealTimeAcquisitionComplete += onAcquisitionComplete;

            ValneviaComm.StopCalibration(false, false, IsAnStm32Device());
            UnsubscribeFromCalibrationCallbacks();
        }

        private void OnCalibrationBtps(object sender, CalibrationBtpsEventArgs e)
        {
            var calibrationBtps = new CalibrationBtpsArgs(e);
            OnCalibrationBtpsReceived?.Invoke(this, calibrationBtps);
        }
        #endregion

        #region Working List

        /// <summary>
        /// Upload a working list to the device.
        /// </summary>
        public bool UploadWorkingList(WorkingListUploadingConfiguration configuration)
        {
            byte[] data = ParserBase.ConvertPatientsToWorkingListArea(configuration);
            return ValneviaComm.UploadWorkList(data);
        }
        #endregion

        #region RealTime tests

        /// <summary>
        /// Because some real time tests needs to send data in order to continue the process, this method is used to know 
        /// if is safety to send another packet or wait until a pending answer is received yet, to avoid losing packets in the middle.
        /// </summary>
        /// <returns> True if device is ready. False otherwise.</returns>
        public bool IsDeviceReady()
        {
            return ValneviaComm.IsDeviceReady();
        }

        /// <summary>
        /// Starts a new Lung test (Fvc or Vc or Mvv).
        /// </summary>
        /// <param name="testType"> Type of the test.</param>
        public void StartTest(TestType testType)
        {
            StartTest(testType, TurbineType.Disposable, null);
        }

        /// <summary>
        /// Starts a new Lung test (Fvc or Vc or Mvv).
        /// </summary>
        /// <param name="testType"> Type of the test.</param>
        /// <param name="turbineType"> Turbine in which the test will be based. Only needed for instruments where S or M turbine types are available.</param>
        public void StartTest(TestType testType, TurbineType turbineType)
        {
            StartTest(testType, turbineType, null);
        }

        /// <summary>
        /// Starts a new Lung test (Fvc or Vc or Mvv).
        /// </summary>
        /// <param name="testType"> Type of the test.</param>
        /// <param name="turbineType"> Turbine in which the test will be based. Only needed for instruments where S or M turbine types are available.</param>
        /// <param name="incentiveConfiguration"> The configuration to be used for measure results incentive values.</param>
        public void StartTest(TestType testType, TurbineType turbineType, IncentiveConfiguration incentiveConfiguration)
        {

            if (ValneviaComm is ValneviaCommUSB)
            {
                ((ValneviaCommUSB)ValneviaComm).RealTimefvcReadingInterval_ms = 30;
            }

            if (this.OnlySupportsDisposableTurbine() && turbineType != TurbineType.Disposable)
            {
                throw new DeviceUnsupportedTurbineException(turbineType, "This device cannot support the specified turbine type");
            }

            if (Info.TypeId.IsRfidDevice())
            {
                turbineType = TurbineType.Disposable;
            }

            RunningTest = testType;

            this.IncentiveConfiguration = incentiveConfiguration;
            this.IncentiveConfiguration?.ResetProperties();

            // Collection point will depend on the communication type used.
            switch (CommunicationType)
            {
                case CommunicationType.USB:
                    switch (testType)
                    {
                        // FVC
                        case TestType.FVC:
                            try
                            {
                                ValneviaComm.OnFvcCurvePoint += OnFvcCurvePoint;
                                ValneviaComm.OnTestComplete += OnTestComplete;
                                ValneviaComm.OnVtCurvePoint += OnVtCurvePoint;
                                ValneviaComm.OnPlateauOrFet15Reached += OnPlateauOrFet15;
                                ValneviaComm.OnRfidTurbineInfoReceived += OnRfidTurbineInfo;
                                ValneviaComm.OnTimerChanged += Comm_OnTimerChanged;

                                ValneviaComm.StartFVCTest(turbineType, IsAnStm32Device());
                            }
                            catch (Exception)
                            {
                                RunningTest = TestType.Undefined;
                                throw;
                            }
                            break;

                        // VC
                        case TestType.VC:
                            try
                            {
                                ValneviaComm.OnVcCurvePoint += OnVcCurvePoint;
                                ValneviaComm.OnStartVentilatoryProfile += OnStartVentilatoryProfile;
                                ValneviaComm.OnTestComplete += OnTestComplete;
                                ValneviaComm.OnPlateauOrFet15Reached += OnPlateauOrFet15;
                                ValneviaComm.OnRfidTurbineInfoReceived += OnRfidTurbineInfo;
                                ValneviaComm.OnTimerChanged += Comm_OnTimerChanged;

                                ValneviaComm.StartVCTest(turbineType, IsAnStm32Device());
                            }
                            catch (Exception)
                            {
                                RunningTest = TestType.Undefined;
                                throw;
                            }
                            break;

                        // MVV
                        case TestType.MVV:
                            try
                            {
                                ValneviaComm.OnMvvCurvePoint += OnMvvCurvePoint;
                                ValneviaComm.OnTestComplete += OnTestComplete;
                                ValneviaComm.OnRfidTurbineInfoReceived += OnRfidTurbineInfo;
                                ValneviaComm.OnTimerChanged += Comm_OnTimerChanged;

                                ValneviaComm.StartMVVTest(turbineType, IsAnStm32Device());
                            }
                            catch (Exception)
                            {
                                RunningTest = TestType.Undefined;
                                throw;
                            }
                            break;

                        // OXYMETRY
                        case TestType.Oximetry:
                            try
                            {
                                _lastOxyTime = new DateTime(1900, 1, 1, 0, 0, 0);
                                _oxiRTpoints = new List<byte>();

                                ValneviaComm.OnOximetryCurvePoint += OnOximetryCurvePoint;
                                ValneviaComm.OnHeartRateCurvePoint += OnHeartRateCurvePoint;
                                ValneviaComm.OnFingerNotInserted += OnFingerNotInserted;
                                ValneviaComm.OnCableDisconnected += OnCableDisconnected;
                                ValneviaComm.OnTestComplete += OnTestComplete;

                                ValneviaComm.StartOximetryTest(false, IsAnStm32Device());
                            }
                            catch (Exception)
                            {
                                throw;
                            }
                            break;

                        default:
                            break;
                    }
                    break;

                case CommunicationType.BluetoothLowEnergy:
                case CommunicationType.ClassicBluetooth:
                    switch (testType)
                    {
                        case TestType.FVC:
                            try
                            {
                                ValneviaComm.OnFvcCurvePoint += OnFvcCurvePoint;
                                ValneviaComm.OnTestComplete += OnTestComplete;
                                ValneviaComm.OnVtCurvePoint += OnVtCurvePoint;
                                ValneviaComm.OnPlateauOrFet15Reached += OnPlateauOrFet15;
                                ValneviaComm.OnRfidTurbineInfoReceived += OnRfidTurbineInfo;
                                ValneviaComm.OnTimerChanged += Comm_OnTimerChanged;

                                ValneviaComm.StartFVCTest(turbineType, IsAnStm32Device());
                            }
                            catch (Exception)
                            {
                                RunningTest = TestType.Undefined;
                                throw;
                            }
                            break;
                        case TestType.VC:
                            try
                            {
                                ValneviaComm.OnVcCurvePoint += OnVcCurvePoint;
                                ValneviaComm.OnStartVentilatoryProfile += OnStartVentilatoryProfile;
                                ValneviaComm.OnTestComplete += OnTestComplete;
                                ValneviaComm.OnPlateauOrFet15Reached += OnPlateauOrFet15;
                                ValneviaComm.OnRfidTurbineInfoReceived += OnRfidTurbineInfo;
                                ValneviaComm.OnTimerChanged += Comm_OnTimerChanged;

                                ValneviaComm.StartVCTest(turbineType, IsAnStm32Device());
                            }
                            catch (Exception)
                            {
                                RunningTest = TestType.Undefined;
                                throw;
                            }
                            break;
                        case TestType.MVV:
                            try
                            {
                                ValneviaComm.OnMvvCurvePoint += OnMvvCurvePoint;
                                ValneviaComm.OnTestComplete += OnTestComplete;
                                ValneviaComm.OnRfidTurbineInfoReceived += OnRfidTurbineInfo;
                                ValneviaComm.OnTimerChanged += Comm_OnTimerChanged;

                                ValneviaComm.StartMVVTest(turbineType, IsAnStm32Device());
                            }
                            catch (Exception)
                            {
                                RunningTest = TestType.Undefined;
                                throw;
                            }
                            break;
                        case TestType.Oximetry:
                            try
                            {

                                _lastOxyTime = new DateTime(1900, 1, 1, 0, 0, 0);
                                _oxiRTpoints = new List<byte>();

                                ValneviaComm.OnOximetryCurvePoint += OnOximetryCurvePoint;
                                ValneviaComm.OnHeartRateCurvePoint += OnHeartRateCurvePoint;
                                ValneviaComm.OnFingerNotInserted += OnFingerNotInserted;
                                ValneviaComm.OnCableDisconnected += OnCableDisconnected;
                                ValneviaComm.OnTestComplete += OnTestComplete;

                                ValneviaComm.StartOximetryTest(false, IsAnStm32Device());
                            }
                            catch (Exception)
                            {
                                throw;
                            }
                            break;

                        default:
                            break;
                    }
                    break;
                default:
                    break;
            }
        }

        private void OnVtCurvePoint(object sender, VT_CurvePointArgs e)
        {
            OnFvcVolumeTime?.Invoke(this, new VolumeAndTimeArgs(e.Time, e.Volume));
        }

        /// <summary>
        /// Stops the current running Lung test (Fvc / Vc / Mvv).
        /// </summary>
        public void StopTest()
        {
            switch (RunningTest)
            {
                case TestType.FVC:
                    ValneviaComm.StopFvcTest(IsAnStm32Device(), false);
                    break;
                case TestType.VC:
                    ValneviaComm.StopVcTest(IsAnStm32Device(), false);
                    break;
                case TestType.MVV:
                    ValneviaComm.StopMvvTest(IsAnStm32Device(), false);
                    break;
                case TestType.Oximetry:
                    ValneviaComm.StopOximetryTest(IsAnStm32Device(), false);
                    break;
                default:
                    break;
            }
        }

        public void ClearTestCallbacks()
        {
            UnsubscribeFromRealTimeTestCallbacks();
            UnsubscribeFromCalibrationCallbacks();
            this.OnFvcFlowVolume = null;
            this.OnFvcVolumeTime = null;
            this.OnVcVolumeTime = null;
            this.OnMvvVolumeTime = null;
            this.OnIncentiveChanged = null;
            this.OnVcVentilatoryProfile = null;
            this.OnFvcComplete = null;
            this.OnVcComplete = null;
            this.OnMvvComplete = null;
            this.OnTimerChanged = null;
            this.OnPlateauOrFet15Indicator = null;
            this.OnCalibrationFlowsPerRangeReceived = null;
            this.OnCalibrationVolumeReceived = null;
            this.OnCalibrationComplete = null;
            this.OnCalibrationBtpsReceived = null;
            this.OnOximetrySpO2 = null;
            this.OnOximetryHeartRate = null;
            this.OnOximetryFingerNotInserted = null;
            this.OnOximetryCableDisconnected = null;
            this.OnOximetryComplete = null;
        }

        public void CancelTest()
        {
            switch (RunningTest)
            {
                case TestType.FVC:
                    ValneviaComm.StopFvcTest(IsAnStm32Device(), true);
                    break;
                case TestType.VC:
                    ValneviaComm.StopVcTest(IsAnStm32Device(), true);
                    break;
                case TestType.MVV:
                    ValneviaComm.StopMvvTest(IsAnStm32Device(), true);
                    break;
                case TestType.Oximetry:
                    ValneviaComm.StopOximetryTest(IsAnStm32Device(), true);
                    break;
                case TestType.Calibration:
                    break;
                case TestType.FIRMWARE_UPDATE:
                    break;
                case TestType.Undefined:
                    break;
                default:
                    break;
            }
            UnsubscribeFromRealTimeTestCallbacks();
        }

        private void OnTestComplete(object sender, TestCompleteArgs e)
        {
            if (e.Exception != null)
            {
                UnsubscribeFromRealTimeTestCallbacks();
                OnError?.Invoke(this, new ErrorsArgs(e.Exception));
                return;
            }
            if (CommunicationType == CommunicationType.USB || CommunicationType == CommunicationType.ClassicBluetooth)
            {
                ParserUSB parserDevice = CommunicationType == CommunicationType.USB ? new ParserUSB(Info) : new ParserStandardBt(Info);

                switch (e.RealTimeTestType)
                {
                    case TestType.Calibration:
                    case TestType.FIRMWARE_UPDATE:
                    case TestType.Undefined:
                        break;
                    case TestType.FVC:
                        var trialFvc = parserDevice.ParseRealTimeSpirometry(e.Results, e.RealTimeCurve, e.RealTimeTestType);
                        OnFvcComplete?.Invoke(this, trialFvc);
                        break;
                    case TestType.VC:
                        var trialVc = parserDevice.ParseRealTimeSpirometry(e.Results, e.RealTimeCurve, e.RealTimeTestType);
                        OnVcComplete?.Invoke(this, trialVc);
                        break;
                    case TestType.MVV:
                        var trialMvv = parserDevice.ParseRealTimeSpirometry(e.Results, e.RealTimeCurve, e.RealTimeTestType);
                        OnMvvComplete?.Invoke(this, trialMvv);
                        break;
                    case TestType.Oximetry:
                        if (_lastOxyTime.Year > 1900)
                        {
                            int missingSecs = (int)Math.Round((DateTime.Now - _lastOxyTime).TotalSeconds);

                            for (int i = OXY_WAITING_TIME_IN_SECS; i < missingSecs; i++)
                            {
                                _oxiRTpoints.AddRange(new byte[] { 0xED, 0x00, 0x00 });    //Last SPO2: 0
                                _oxiRTpoints.AddRange(new byte[] { 0xEE, 0x00, 0x00 });    //Last HR: 0
                                _oxiRTpoints.AddRange(new byte[] { 0xFB, 0x00, 0x00 });    //Signal: NONE
                            }
                        }

                        TrialOxi oxiCurve = parserDevice.ParseOximetryTest(e.Results, _oxiRTpoints.ToArray());

                        if (oxiCurve != null)
                        {
                            ObreVan.GenericOximetry oxiGeneric = new ObreVan.GenericOximetry();

                            oxiCurve.TimeStep_sec = (byte)(1);

                            oxiGeneric.GenericOximetryAnalysis(oxiCurve);
                        }

                        OnOximetryComplete?.Invoke(this, oxiCurve);

                        //resetear para siguientes..
                        _lastOxyTime = new DateTime(1900, 1, 1, 0, 0, 0);
                        _oxiRTpoints = null;
                        break;
                    default:
                        break;
                }
            }
            if (CommunicationType == CommunicationType.BluetoothLowEnergy)
            {
                var parserBluetooth = new ParserBluetooth(Info);

                switch (e.RealTimeTestType)
                {
                    case TestType.Calibration:
                    case TestType.FIRMWARE_UPDATE:
                    case TestType.Undefined:
                        break;
                    case TestType.FVC:
                        var trialFvc = parserBluetooth.ParseRealTimeSpirometry(e.Results, e.RealTimeCurve, e.RealTimeTestType);
                        OnFvcComplete?.Invoke(this, trialFvc);
                        break;
                    case TestType.VC:
                        var trialVc = parserBluetooth.ParseRealTimeSpirometry(e.Results, e.RealTimeCurve, e.RealTimeTestType);
                        OnVcComplete?.Invoke(this, trialVc);
                        break;
                    case TestType.MVV:
                        var trialMvv = parserBluetooth.ParseRealTimeSpirometry(e.Results, e.RealTimeCurve, e.RealTimeTestType);
                        OnMvvComplete?.Invoke(this, trialMvv);
                        break;
                    case TestType.Oximetry:
                        if (_lastOxyTime.Year > 1900)
                        {
                            int missingSecs = (int)Math.Round((DateTime.Now - _lastOxyTime).TotalSeconds);
                            for (int i = OXY_WAITING_TIME_IN_SECS; i < missingSecs; i++)
                            {
                                _oxiRTpoints.AddRange(new byte[] { 0xED, 0x00, 0x00 });    //Last SPO2: 0
                                _oxiRTpoints.AddRange(new byte[] { 0xEE, 0x00, 0x00 });    //Last HR: 0
                                _oxiRTpoints.AddRange(new byte[] { 0xFB, 0x00, 0x00 });    //Signal: NONE
                            }
                        }

                        TrialOxi oxiCurve = parserBluetooth.ParseOximetryTest(e.Results, _oxiRTpoints.ToArray());

                        if (oxiCurve != null)
                        {
                            ObreVan.GenericOximetry oxiGeneric = new ObreVan.GenericOximetry();

                            oxiCurve.TimeStep_sec = (byte)(2);

                            oxiGeneric.GenericOximetryAnalysis(oxiCurve);
                        }

                        OnOximetryComplete?.Invoke(this, oxiCurve);

                        //resetear para siguientes..
                        _lastOxyTime = new DateTime(1900, 1, 1, 0, 0, 0);
                        _oxiRTpoints = null;
                        break;
                    default:
                        break;
                }
            }
            UnsubscribeFromRealTimeTestCallbacks();
            IncentiveConfiguration = null;
        }

        private void OnCableDisconnected(object sender, EventArgs e)
        {
            OnOximetryCableDisconnected?.Invoke(this, null);
        }

        private void OnFingerNotInserted(object sender, EventArgs e)
        {
            OnOximetryFingerNotInserted?.Invoke(this, null);
        }

        private void OnHeartRateCurvePoint(object sender, HeartRateCurvePointArgs e)
        {

            if (_oxiRTpoints == null) { _oxiRTpoints = new List<byte>(); }

            //Instruction to process the HeartRate
            _oxiRTpoints.Add(0xEE);
            _oxiRTpoints.AddRange(ParserUtils.GetBytesForSize(e.HeartRate, 2));

            OnOximetryHeartRate?.Invoke(this, new OximetryHeartRateArgs(e.Time, e.HeartRate, e.Signal));
        }

        private void OnOximetryCurvePoint(object sender, OximetryCurvePointArgs e)
        {
            if (_oxiRTpoints == null) { _oxiRTpoints = new List<byte>(); }

            if (_lastOxyTime.Year > 1900)
            {
                int missingSecs = (int)Math.Round((e.Time - _lastOxyTime).TotalSeconds);//1 mostra per secs (falten 1.9 al final del test)

                for (int i = OXY_WAITING_TIME_IN_SECS; i < missingSecs; i++)
                {
                    _oxiRTpoints.AddRange(new byte[] { 0xED, 0x00, 0x00 });    //Last SPO2: 0
                    _oxiRTpoints.AddRange(new byte[] { 0xEE, 0x00, 0x00 });    //Last HR: 0
                    _oxiRTpoints.AddRange(new byte[] { 0xFB, 0x00, 0x00 });    //Signal: NONE
                }
            }

            _lastOxyTime = e.Time;

            //Instruction to process the SPO2
            _oxiRTpoints.AddRange(new byte[] { 0xED, 0x00, (byte)e.SpO2 });
            //Signal
            _oxiRTpoints.AddRange(new byte[] { 0xFB, (byte)e.Signal, 0x00 });

            OnOximetrySpO2?.Invoke(this, new OximetrySpO2Args(e.Time, e.SpO2, e.Signal));
        }

        private void OnStartVentilatoryProfile(object sender, EventArgs e)
        {
            OnVcVentilatoryProfile?.Invoke(this, null);
        }

        private void OnPlateauOrFet15(object sender, PlateauOrFet15IndicatorArgs e)
        {
            OnPlateauOrFet15Indicator?.Invoke(this, e);
        }

        private void OnRfidTurbineInfo(object sender, RfidTurbineInfoEventArgs e)
        {
            OnRfidTurbineInfoReceived?.Invoke(this, e);
        }

        private void OnVcCurvePoint(object sender, VT_CurvePointArgs e)
        {
            OnVcVolumeTime?.Invoke(this, new VolumeAndTimeArgs(e.Time, e.Volume));
        }

        private void OnMvvCurvePoint(object sender, VT_CurvePointArgs e)
        {
            OnMvvVolumeTime?.Invoke(this, new VolumeAndTimeArgs(e.Time, e.Volume));
        }

        private void OnFvcCurvePoint(object sender, FV_CurvePointArgs e)
        {
            var flowAndVolumeArgs = new FlowAndVolumeArgs(e.Flow, e.Volume);
            OnFvcFlowVolume?.Invoke(this, flowAndVolumeArgs);
            if (IncentiveConfiguration != null)
            {
                IncentiveConfiguration.OnFlowVolumeReceived(e);
                IncentiveArgs incentiveArgs;
                if (e.Flow > 0)
                {
                    var incentive = IncentiveConfiguration.CurrentExpiratoryArea / IncentiveConfiguration.PredictedExpiratoryArea;
                    incentiveArgs = new IncentiveArgs(incentive, true);
                }
                else
                {
                    var incentive = IncentiveConfiguration.CurrentInspiratoryArea / IncentiveConfiguration.PredictedInspiratoryArea;
                    incentiveArgs = new IncentiveArgs(incentive, false);
                }
                OnIncentiveChanged?.Invoke(this, incentiveArgs);
            }
        }

        private void Comm_OnTimerChanged(object sender, SpirometryTimerArgs e)
        {
            OnTimerChanged?.Invoke(this, e.TimerAction);
        }

        private void UsbComm_OnError(object sender, ErrorsArgs e)
        {
            OnError?.Invoke(this, e);
        }
        #endregion

        #region User Management
        /// <summary>
        /// Tries to unlock a device in which temporal access has been denied by a bad PIN given in a previous attempt.
        /// </summary>
        /// <param name="pin"> Pin code.</param>
        /// <param name="attemptsLeft"> Previous attempts left. Set to -1 if no previous attempts are know.</param>
        /// <returns> True if the device has been unlocked. False otherwise.</returns>
        public bool UnlockDevice(string pin, out byte attemptsLeft)
        {
            var buffer = new byte[]
            {
                 byte.Parse(pin[0].ToString()),
                 byte.Parse(pin[1].ToString()),
                 byte.Parse(pin[2].ToString()),
                 byte.Parse(pin[3].ToString()),
                 0x00,
                 0x00,
                 0x00,
                 0x00
            };

            var unlockSucceed = ValneviaComm.UnlockDevice(buffer, out attemptsLeft);

            if (unlockSucceed) { Status.IsPinProtected = false; }
            Status.PinAttemptsLeft = attemptsLeft;

            return unlockSucceed;
        }

        #endregion

        #region Archive

        /// <summary>
        /// Gets the device's archive version based on the instrument's type
        /// </summary>
        /// <returns> The device's archive version</returns>
        public int GetArchiveVersion()
        {
            if (!Info.TypeId.IsRfidDevice())
            {
                return 1;
            }

            return 2;
        }

        /// <summary>
        /// Starts downloading the archive.
        /// </summary>
        public void GetArchive()
        {
            GetArchive(VeldaTiaConfiguration.GenerateDefault(PredictedValuesProvider.GlobalInitiative_Iberian_ERS_1993_EGea));
        }

        ///<summary>
        ///Starts downloading the archive.
        ///</summary>
        /// <param name="interpretationConfiguration"> Interpretation settings. If null, this means no interpretation.</param>
        public void GetArchive(VeldaTiaConfiguration interpretationConfiguration)
        {
            if (Status.IsPinProtected)
            {
                throw new DevicePinLockedException(ExceptionResources.PinLockedException);
            }

            OnlyRawDataForValneviaXFile = false;
            InterpretationConfiguration = interpretationConfiguration;
            _archiveContext = SynchronizationContext.Current;

            switch (CommunicationType)
            {
                case CommunicationType.USB:
                case CommunicationType.ClassicBluetooth:
                    // If an interpretation is going to be performed, the interpretation will be counted as the 25 percent of the whole process.
                    if (interpretationConfiguration == null)
                    {
                        currSettings = new ArchiveDownloadSettings(95, 5, 0);
                    }
                    else
                    {
                        currSettings = new ArchiveDownloadSettings(70, 5, 25);
                    }

                    ValneviaComm.OnArchiveComplete += OnArchiveComplete;
                    ValneviaComm.OnArchiveProgress += OnArchiveProgress;
                    ValneviaComm.GetDeviceArchive();
                    break;

                default:
                    break;
            }
        }

        public async Task<CompleteHrPointsEventArgs> GetHrPoints()
        {
            switch (CommunicationType)
            {
                case CommunicationType.USB:
                    {
                        CompleteHrBytesEventArgs hrByteValues = await ValneviaComm.GetHrPoints(IsAnStm32Device());
                        return GetHrPoints(hrByteValues);
                    }
                case CommunicationType.BluetoothLowEnergy:
                    {
                        CompleteHrBytesEventArgs hrByteValues = await ValneviaComm.GetHrPoints(IsAnStm32Device());
                        return GetHrPoints(hrByteValues);
                    }
            }

            return new CompleteHrPointsEventArgs(new NotImplementedException());
        }

        private static CompleteHrPointsEventArgs GetHrPoints(CompleteHrBytesEventArgs hrBytesValues)
        {
            if (hrBytesValues.Exception != null)
            {
                return new CompleteHrPointsEventArgs(hrBytesValues.Exception);
            }
            List<double> VtValuesSec = new List<double>();
            List<double> FtValuesSec = new List<double>();
            int vtCount = Math.Min(hrBytesValues.VtBytes.Count, hrBytesValues.FtBytes.Count);
            for (int i = 0; i + 1 < vtCount; i += 2)
            {
                VtValuesSec.Add((hrBytesValues.VtBytes[i] * 256 + hrBytesValues.VtBytes[i + 1]) / 100.0);
                FtValuesSec.Add((hrBytesValues.FtBytes[i] * 256 + hrBytesValues.FtBytes[i + 1]) / 100.0);
            }
            var timeOffset = 0.0;
            var hrPoints = new List<HrCurvePointSpiro>();
            vtCount = Math.Max(VtValuesSec.Count, FtValuesSec.Count);
            if (vtCount != 0) { hrPoints.Add(new HrCurvePointSpiro(0, 0, 0)); }
            for (int i = 0; i < vtCount; i++)
            {
                timeOffset += 0.01;
                hrPoints.Add(new HrCurvePointSpiro(FtValuesSec[i], VtValuesSec[i], Math.Round(timeOffset, 2)));
            }
            return new CompleteHrPointsEventArgs(hrPoints);
        }

        public void GetValneviaXFile(VeldaTiaConfiguration interpretationConfiguration)
        {
            OnlyRawDataForValneviaXFile = true;
            InterpretationConfiguration = interpretationConfiguration;

            ValneviaComm.OnArchiveComplete += OnArchiveComplete;
            ValneviaComm.OnArchiveProgress += OnArchiveProgress;


            switch (CommunicationType)
            {
                case CommunicationType.USB:
                case CommunicationType.ClassicBluetooth:
                    try
                    {
                        ValneviaComm.GetDeviceArchive();
                    }
                    catch (Exception ex)
                    {
                        ValneviaExceptionHandler.ManageException(ex, true);
                    }

                    break;
            }
        }

        /// <summary>
        /// Stops the communication in order to avoid getting more information from the device.
        /// </summary>
        public void StopGettingArchive()
        {
            if (ValneviaComm != null)
                ValneviaComm.StopGettingArchive();

            if (InterpretationService != null)
                InterpretationService.StopInterpretation();
        }
        #endregion

        #region Logging
        public int GetHardwareLogsLength()
        {
            return ValneviaComm.GetHardwareLogsLength();
        }
        public string[] GetAllHardwareLogs()
        {
            return ValneviaComm.GetAllHardwareLogs();
        }
        public bool ClearHardwareLogs()
        {
            return ValneviaComm.ClearHardwareLogs();
        }
        # endregion

        #region Archive complete.
        /// <summary>
        /// Triggered by the communication layer when the archive has been downloaded.
        /// </summary>
        /// <param name="sender"> Communication object.</param>
        /// <param name="e"> Download complete info.</param>
        private void OnArchiveComplete(object sender, CompleteArchiveArgs e)
        {
            OnEndDownloading?.Invoke(this, null);

            if (e.Archive != null)
            {
                // If this is the function invocated when the user wants to download the ValneviaX file, there is no need to send ParserDevice class.
                if (OnlyRawDataForValneviaXFile)
                {
                    var ValneviaXFile = ValneviaFiles.createValneviaXfileFromArchive(e.Archive, e.DeviceRawInfo, GetArchiveVersion(), e.DevicePid);

                    OnGetValneviaXFileComplete?.Invoke(this, new GetValneviaXFileCompleteArgs(ValneviaXFile, null));
                }
                else if (CommunicationType == CommunicationType.USB)
                {
                    Parser = new ParserUSB(Info);
                    Parser.OnArchiveParsingComplete += OnArchiveParsingComplete;
                    Parser.OnArchiveParsingProgress += OnArchiveParsingProgress;
                    (_archiveContext ?? new SynchronizationContext()).Send(_ => Parser.ParseArchive(e.Archive), null);
                }
                else if (CommunicationType == CommunicationType.ClassicBluetooth)
                {
                    Parser = new ParserStandardBt(Info);

                    //get archive without the header (3 bytes removed)
                    byte[] archive = new byte[e.Archive.Length - 5];
                    Array.Copy(e.Archive, 3, archive, 0, e.Archive.Length - 5);

                    Parser.OnArchiveParsingComplete += OnArchiveParsingComplete;
                    Parser.OnArchiveParsingProgress += OnArchiveParsingProgress;
                    (_archiveContext ?? new SynchronizationContext()).Send(_ => Parser.ParseArchive(archive), null);
                }
            }
            else if (e.Exception != null)
            {
                if (OnlyRawDataForValneviaXFile) OnGetValneviaXFileComplete?.Invoke(this, new GetValneviaXFileCompleteArgs(null, e.Exception));
                else OnGetArchiveComplete?.Invoke(this, new GetArchiveCompleteArgs(null, 0, e.Exception));
            }
            ValneviaComm.OnArchiveComplete -= OnArchiveComplete;
            ValneviaComm.OnArchiveProgress -= OnArchiveProgress;
        }

        private void OnHrPointsDownloadComplete(object sender, CompleteHrPointsEventArgs e)
        {

        }

        private void OnArchiveParsingProgress(object sender, ArchiveParsingProgressArgs e)
        {
            int completeProgressVal = ArchiveDownloadSettings.GetGlobalProgressVal(e.Value, currSettings.ParsingTimeInPercentage, currSettings.DownloadTimeInPercentage);

            OnGetArchiveProgress?.Invoke(this, new GetArchiveProgressArgs(completeProgressVal));
        }

        private void OnArchiveParsingComplete(object sender, ArchiveParsingCompleteArgs e)
        {
            OnEndParsing?.Invoke(this, null);

            // Error in the parsing process OR the archive is empty (this means there is no data for a specific test archive)
            if ((e.Archive is null) || (e.Archive.Sessions.Count == 0))
            {
                OnGetArchiveProgress?.Invoke(this, new GetArchiveProgressArgs(100));
                OnGetArchiveComplete?.Invoke(this, new GetArchiveCompleteArgs(e.Archive, 0, e.Exception));
            }
            else
            {
                Parser.OnArchiveParsingComplete -= OnArchiveParsingComplete;
                Parser.OnArchiveParsingProgress -= OnArchiveParsingProgress;

                var parsingArgs = new ArchiveParsingCompleteArgs(e.Archive, e.NumOfRecords, e.Exception);
                if (InterpretationConfiguration != null)
                {
                    InterpretationService = new VeldaTiaService(parsingArgs.Archive, OnInterpretationProgress, OnInterpretationComplete, InterpretationConfiguration);
                    InterpretationService.GetSessionsInterpretation(true);
                }
                else
                {
                    OnGetArchiveProgress?.Invoke(this, new GetArchiveProgressArgs(100));
                    OnGetArchiveComplete?.Invoke(this, new GetArchiveCompleteArgs(e.Archive, e.NumOfRecords, e.Exception));
                }
            }
        }

        private void OnInterpretationComplete(object sender, ArchiveInterpretedArgs e)
        {
            OnGetArchiveProgress?.Invoke(this, new GetArchiveProgressArgs(100));
            OnGetArchiveComplete?.Invoke(this, new GetArchiveCompleteArgs(e.Archive, e.NumOfRecords, e.Exception));
        }

        private void OnInterpretationProgress(object sender, int progress)
        {
            var globalProgress = ArchiveDownloadSettings.GetGlobalProgressVal(progress, currSettings.FinalizeParsingTimeInPercentage, currSettings.DownloadTimeInPercentage + currSettings.ParsingTimeInPercentage);

            OnGetArchiveProgress?.Invoke(this, new GetArchiveProgressArgs(globalProgress));
        }

        /// <summary>
        /// Triggered by the communication layer when the progress download has a change.
        /// </summary>
        /// <param name="sender"> Communication object.</param>
        /// <param name="e"> Progress download info.</param>
        public void OnArchiveProgress(object sender, ProgressArchiveArgs e)
        {
            // If this is the function invocated when the user wants to download the ValneviaX file, there is no need to calculate if it has parsed..
            // so it is the whole process because it will not parse.
            if (OnlyRawDataForValneviaXFile) OnGetValneviaXFileProgress?.Invoke(this, new GetValneviaXFileProgressArgs(e.Value));
            else
            {
                int completeProgressVal = ArchiveDownloadSettings.GetGlobalProgressVal(e.Value, currSettings.DownloadTimeInPercentage, 0);

                OnGetArchiveProgress?.Invoke(this, new GetArchiveProgressArgs(completeProgressVal));
            }
        }
        #endregion

        #region Common Unsuscribe
        private void UnsubscribeFromRealTimeTestCallbacks()
        {
            ValneviaComm.OnFvcCurvePoint -= OnFvcCurvePoint;
            ValneviaComm.OnVtCurvePoint -= OnVtCurvePoint;
            ValneviaComm.OnStartVentilatoryProfile -= OnStartVentilatoryProfile;
            ValneviaComm.OnOximetryCurvePoint -= OnOximetryCurvePoint;
            ValneviaComm.OnHeartRateCurvePoint -= OnHeartRateCurvePoint;
            ValneviaComm.OnFingerNotInserted -= OnFingerNotInserted;
            ValneviaComm.OnCableDisconnected -= OnCableDisconnected;
            ValneviaComm.OnTestComplete -= OnTestComplete;
            ValneviaComm.OnTimerChanged -= Comm_OnTimerChanged;
            ValneviaComm.OnPlateauOrFet15Reached -= OnPlateauOrFet15;
            ValneviaComm.OnRfidTurbineInfoReceived -= OnRfidTurbineInfo;
            ValneviaComm.OnVcCurvePoint -= OnVcCurvePoint;
            ValneviaComm.OnMvvCurvePoint -= OnMvvCurvePoint;
        }

        private void UnsubscribeFromCalibrationCallbacks()
        {
            ValneviaComm.OnFvcCurvePoint -= OnFvcCurvePoint;
            ValneviaComm.OnCalibrationBtps -= OnCalibrationBtps;
            ValneviaComm.OnCalibrationResults -= OnCalibrationResults;
            ValneviaComm.OnCalibrationVolumePacketReceived -= OnCalibrationVolumePacketReceived;
            ValneviaComm.OnUpdateNumberOfFlowsReceivedForRange -= OnUpdateNumberOfFlowsReceivedForRange;
            ValneviaComm.OnTimerChanged -= Comm_OnTimerChanged;
            ValneviaComm.OnCalibrationAborted -= ValneviaComm_OnCalibrationAborted;
            ValneviaComm.OnCalibrationChangePhase -= ValneviaCommCalibrationChangePhase;
            ValneviaComm.OnCalibrationReachedRangeVolume -= ValneviaCommCalibrationReachedRangeVolume;
        }

        #endregion

    }

}
