/*
 * Lists the firmware images available for the currently connected device, imports local firmware
 * files and opens the update popup. The device is never stored: every access reads the main view
 * model's connected device, so values can change between two reads. DeviceConnected and
 * DeviceDisconnected refresh the cached display strings, the RFID turbine state, the firmware list
 * and the hardware-log prompt. GetListTask fetches server firmwares for USB devices with retries.
 * Both the start command and the RFID test event go through UpdateDevice, which downloads the
 * selected image when needed. _tskBytes carries the last imported or downloaded image between
 * import and update.
 */
using DrataRa.Enums;
using DrataRa.Models.Device;
using DrataRa.Properties;
using DrataRa.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using DrataRa.Views;
using ResourcesUtility = DrataRa.Views.ResourcesUtility;
using BradeRio;
using System.Threading.Tasks;
using ValneviaUtilities;
using SyviVia.Enums;
using MidaVik;
using QRCoder;
using IxvaNia.V1;
using DrataRa.Helper.Utilities;
using DrataRa.Helpers.Services;
using DrataRa.Interfaces.Services;
using DrataRa.Model.Services;
using SyviVia;
using Microsoft.Extensions.Logging;
using AlvaRo;

namespace DrataRa.ViewModels.Device
{
    public class FirmwareSelectionViewModel : AsyncCollectionViewModel<FirmwareData>
    {
        /// <summary>
        /// Holds the last image handed to the update popup. Local import and remote download both
        /// set it, and UpdateDevice reuses it when the selection is local or empty.
        /// </summary>
        private byte[] _tskBytes;
        private readonly bool _isInDebug;
        private string _actualCalibrationCorrections;
        private string _usaDevice;
        private bool _isRfidDevice;
        /// <summary>
        /// True only while a device is connected over USB (set in DeviceConnected). It gates the
        /// hardware-log prompt.
        /// </summary>
        private bool _canDownloadFirmware;

        /// <summary>
        /// Returns at once in the offline version or when the device is not on USB. Otherwise, when
        /// the device type supports hardware logs and some are stored, it asks the user whether to
        /// send them. Yes queues an upload that clears the logs on success. No leads to a second
        /// prompt where declining clears the logs. Any exception is logged and swallowed.
        /// </summary>
        private void SendFirmwareLogs()
        {
            if (VersionUtility.IsOfflineVersion())
            {
                return;
            }

            if (!CanDownloadFirmware)
            {
                return;
            }

            try
            {
                if (Device?.Info != null && Device.Info.TypeId.CanProvideHardwareLogs() && Device.GetHardwareLogsLength() > 0)
                {
                    var shouldSendOutsideInitialFlow = ValneviaMessageBox.Instance.AskForConfirmationDialog(AppResources4.DeviceHadIssuesDoYouWantToSendLogs, AppResources.Yes, AppResources.No);

                    if (shouldSendOutsideInitialFlow)
                    {
                        // Device is re-read from the main view model after the dialog closes, so
                        // it is checked again in case it was disconnected or replaced while the
                        // user was answering.
                        if (Device?.Info == null || !Device.Info.TypeId.CanProvideHardwareLogs())
                        {
                            return;
                        }

                        // Logs and device details are copied into locals before the queued upload
                        // runs, so the request carries the values read now. ClearHardwareLogs
                        // below reads Device again once the upload has finished.
                        var logs = Device!.GetAllHardwareLogs();
                        var deviceType = Device.Info.Name;
                        var firmwareVersion = Device.Info.FirmwareVersion;
                        var hardwareVersion = Device.Info.HwVersion;

                        // BeginInvoke only queues the async lambda, so this method returns before
                        // the upload completes.
                        Application.Current.Dispatcher.BeginInvoke(async () =>
                        {
                            if (await DrataRaWebApiService.Instance.SendHardwareLogs(logs, deviceType, firmwareVersion, hardwareVersion))
                            {
                                Device.ClearHardwareLogs();
                            }
                            else
                            {
                                ValneviaMessageBox.Instance.ShowErrorMessage(AppResources.WebApiGenericError + ". " + AppResources2.PlatinumRetry);
                            }
                        });
                    }
                    else
                    {
                        // Answering yes here keeps the stored logs, so the check above finds them
                        // again the next time DeviceConnected runs. Answering no clears them.
                        var responseToClear = ValneviaMessageBox.Instance.AskForConfirmationDialog(AppResources4.DeviceHasIssuesSendAgainNextTime, AppResources.Yes, AppResources.No);

                        if (!responseToClear)
                        {
                            Device.ClearHardwareLogs();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Writes a marker line first so the exception entry that follows can be traced to
                // this method.
                SeltaVel.ValneviaLogger.WriteErrorLog("-- SendFirmwareLogs");
                SeltaVel.ValneviaLogger.WriteErrorLog(e);
            }
        }

        /// <summary>
        /// Subscribing on load and unsubscribing on unload means OnEventChanged only receives RFID
        /// test increments while the view is shown. The two calls must stay paired.
        /// </summary>
        public override void OnViewLoaded()
        {
            base.OnViewLoaded();
            AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.RFID_SENSOR_TEST_INCREMENTED, this);
        }

        public override void OnViewUnloaded()
        {
            base.OnViewUnloaded();
            AppEventsNotificationCenter<DesertEvent>.UnsubscribeToEvent(DesertEvent.RFID_SENSOR_TEST_INCREMENTED, this);
        }

        /// <summary>
        /// The event parameter is cast to string and passed to UpdateDevice as the password,
        /// whereas the start command passes an empty string. A non-string parameter makes the cast
        /// throw.
        /// </summary>
        public override async void OnEventChanged(DesertEvent appEvent, object parameter)
        {
            base.OnEventChanged(appEvent, parameter);

            if (appEvent == DesertEvent.RFID_SENSOR_TEST_INCREMENTED)
            {
                await UpdateDevice((string)parameter);
            }
        }

        /// <summary>
        /// Not cached. Each read goes through MainUserControlViewModel.Instance, which is why most
        /// members here use null-conditional access.
        /// </summary>
        private static ValneviaDevice Device => MainUserControlViewModel.Instance.ConnectedDevice;

        public string ActualCalibrationCorrections
        {
            get => _actualCalibrationCorrections;
            set => ChangeProperty(ref _actualCalibrationCorrections, value);
        }

        public string UsaDevice
        {
            get => _usaDevice;
            set => ChangeProperty(ref _usaDevice, value);
        }

        public bool IsRfidDevice
        {
            get => _isRfidDevice;
            set => ChangeProperty(ref _isRfidDevice, value);
        }

        public bool CanDownloadFirmware
        {
            get => _canDownloadFirmware;
            set => ChangeProperty(ref _canDownloadFirmware, value);
        }

        public bool IsRFIDTurbineInserted { get; set; }

        public TurbineType TurbineType { get; set; }

        public string TurbineRFIDmessage { get; set; }

        private string deviceConnectionMessage;

        /// <summary>
        /// Lazy fallback: while the field is null or empty, the getter derives the text from
        /// whether a device is connected and caches it. After that, only explicit sets from the
        /// connect and disconnect handlers change it.
        /// </summary>
        public string DeviceConnectionMessage
        {
            get
            {
                if (string.IsNullOrEmpty(deviceConnectionMessage))
                {
                    deviceConnectionMessage = Device == null ? AppResources.DeviceNotConnected : AppResources.DeviceConnected;
                }

                return deviceConnectionMessage;
            }
            set => ChangeProperty(ref deviceConnectionMessage, value);
        }

        private string deviceName;

        /// <summary>
        /// Caches the device name on the first read that finds one. Setting it to empty makes the
        /// next read fetch it from the device again.
        /// </summary>
        public string DeviceName
        {
            get
            {
                if (string.IsNullOrEmpty(deviceName))
                {
                    deviceName = Device?.Info.Name;
                }

                return deviceName;
            }
            set => ChangeProperty(ref deviceName, value);
        }

        public string DeviceNameForImage => Device == null ? string.Empty : Device.GetDeviceImageName();

        private string deviceTooltip;

        /// <summary>
        /// Recomputed on every read, so a value assigned through the setter is replaced the next
        /// time the binding reads it.
        /// </summary>
        public string DeviceTooltip
        {
            get
            {
                if (Device?.Info.TypeId == DeviceType.UNKNOWN)
                {
                    deviceTooltip = ToolTipResources.DEVICEUnknown;
                }
                else
                {
                    deviceTooltip = Device?.Info?.Name;
                }

                return deviceTooltip;
            }
            set
                => ChangeProperty(ref deviceTooltip, value);
        }

        private bool _showRfidInfoButton = false;

        public bool ShowRfidInfoButton
        {
            get => _showRfidInfoButton;
            set => ChangeProperty(ref _showRfidInfoButton, value);
        }

        private bool isUnknownDevice;

        /// <summary>
        /// When the device type is UNKNOWN, the getter assigns true through the setter, raising a
        /// change notification from inside the getter. Nothing in this class sets it back to false.
        /// </summary>
        public bool IsUnknowDevice
        {
            get
            {
                if (Device?.Info.TypeId == DeviceType.UNKNOWN)
                {
                    IsUnknowDevice = true;
                }

                return isUnknownDevice;
            }
            set => ChangeProperty(ref isUnknownDevice, value);
        }

        /// <summary>
        /// Reports true when no device is connected, not only when a device is in boot mode.
        /// </summary>
        public bool IsDeviceInBoot => Device?.IsInBoot ?? true;

        private string deviceSN;

        public string DeviceSN
        {
            get
            {
                if (string.IsNullOrEmpty(deviceSN))
                {
                    deviceSN = Device?.Info.SerialNumber;
                }

                return deviceSN;
            }
            set => ChangeProperty(ref deviceSN, value);
        }

        private string _deviceBleVersion;
        /// <summary>
        /// Besides caching the version, every read recomputes IsBleVersionVisible. An empty or
        /// whitespace-only version therefore hides the label.
        /// </summary>
        public string DeviceBleVersion
        {
            get
            {
                if (string.IsNullOrEmpty(_deviceBleVersion))
                {
                    _deviceBleVersion = Device?.Info?.BluetoothModuleVersion ?? string.Empty;
                }

                IsBleVersionVisible = string.IsNullOrWhiteSpace(_deviceBleVersion) == false;
                return _deviceBleVersion;
            }
            set => ChangeProperty(ref _deviceBleVersion, value);
        }

        private bool _isBleVersionVisible;
        public bool IsBleVersionVisible
        {
            get => _isBleVersionVisible;
            set => ChangeProperty(ref _isBleVersionVisible, value);
        }

        private string _deviceFirmwareVer;

        /// <summary>
        /// While device info is available, every read overwrites the field with the device's
        /// firmware version. A set value only survives when no info is available, as after
        /// DeviceDisconnected.
        /// </summary>
        public string DeviceFirmwareVer
        {
            get
            {
                if (Device?.Info != null)
                {
                    _deviceFirmwareVer = Device.Info.FirmwareVersion;
                }

                return _deviceFirmwareVer;
            }
            set => ChangeProperty(ref _deviceFirmwareVer, value);
        }

        private bool _areFirmwaresAvailable;
        public bool AreFirmwaresAvailable
        {
            get => _areFirmwaresAvailable;
            set => ChangeProperty(ref _areFirmwaresAvailable, value);
        }

        /// <summary>
        /// A new command instance is created on each property read.
        /// </summary>
        public SimpleCommand ShowRfidInfoCommand => new(ShowRfidInfo);

        private void ShowRfidInfo()
        {
            PopupUtility.ShowNewPopup(new RfidTurbineInfoUserControl(), PopupType.GENERAL_POPUP);
        }

        /// <summary>
        /// The connection badge brushes depend only on whether a device is currently connected.
        /// </summary>
        public Brush BackgroundConnectionColor => Device != null
            ? ResourcesUtility.FirstStatusBrush
            : ResourcesUtility.SecondStatusBrush;

        public Brush ForegroundConnectionColor => Device != null
            ? ResourcesUtility.SixthStatusBrush
            : ResourcesUtility.FourthStatusBrush;

        /// <summary>
        /// Order matters here. CanDownloadFirmware must be set before SendFirmwareLogs runs,
        /// because that method reads it. The computed properties are notified after the backing
        /// values change. RFID data is initialised synchronously on the UI thread, then the
        /// readiness error and the list refresh are queued. The hardware-log prompt runs last.
        /// </summary>
        public void DeviceConnected(object sender, EventArgs e)
        {
            DeviceConnectionMessage = AppResources.DeviceConnected;
            // False for Bluetooth devices and when no device is connected. This blocks both the
            // log upload and the firmware download list.
            CanDownloadFirmware = Device?.CommunicationType == CommunicationType.USB;
            DeviceName = Device?.Info?.Name ?? string.Empty;
            DeviceSN = Device?.Info?.SerialNumber ?? string.Empty;
            DeviceFirmwareVer = Device?.Info?.FirmwareVersion ?? string.Empty;
            DeviceBleVersion = Device?.Info?.BluetoothModuleVersion ?? string.Empty;
            IsBleVersionVisible = string.IsNullOrWhiteSpace(DeviceBleVersion) == false;
            // Clears any turbine message left over from the previous device; the RFID
            // initialisation below may set a new one.
            TurbineRFIDmessage = string.Empty; //clear from previous device connectio message
            
            NotifyPropertyChanged(nameof(DeviceNameForImage));
            NotifyPropertyChanged(nameof(ForegroundConnectionColor));
            NotifyPropertyChanged(nameof(BackgroundConnectionColor));
            NotifyPropertyChanged(nameof(IsDeviceInBoot));
            NotifyPropertyChanged(nameof(TurbineRFIDmessage));
            
            // The tag-management capability picks which of the two RFID initialisers fills the
            // turbine and calibration fields.
            if (Device.IsAllowedToManageTheTag())
            {
                Application.Current.Dispatcher.Invoke(InitRfidDataForDeviceCanManageTag);
            }
            else
            {
                Application.Current.Dispatcher.Invoke(InitRfidDataForDeviceCanNotManageTag);
            }

            // Blocks the calling thread for about 100 ms before the readiness check below.
            Task.Delay(100).Wait();

            if (Device?.IsDeviceReady() == false)
            {
                Application.Current.Dispatcher.BeginInvoke(() =>
                {
                    ValneviaMessageBox.Instance.ShowErrorMessage(AppResources4.BleDeviceNotReady);
                });
            }

            // FillList is only queued and not awaited, so the list loads after this handler
            // finishes.
            _ = Application.Current.Dispatcher.BeginInvoke(FillList);

            NotifyPropertyChanged(nameof(IsRfidDevice));
            Application.Current.Dispatcher.Invoke(SendFirmwareLogs);
        }

        /// <summary>
        /// While the main view model reports an update in progress, the connection message is left
        /// as it is. All other device fields, the firmware list and the unlock window are reset.
        /// </summary>
        public void DeviceDisconnected(object sender, EventArgs e)
        {
            if (!MainUserControlViewModel.Instance.UpdateDeviceInProgress)
            {
                DeviceConnectionMessage = AppResources.DeviceNotConnected;
            }

            // Empty strings make the lazy getters read from the device again on the next access,
            // since they treat empty as unset.
            DeviceName = string.Empty;
            DeviceSN = string.Empty;
            DeviceFirmwareVer = string.Empty;
            DeviceBleVersion = string.Empty;
            TurbineRFIDmessage = string.Empty;
            
            NotifyPropertyChanged(nameof(DeviceNameForImage));
            NotifyPropertyChanged(nameof(ForegroundConnectionColor));
            NotifyPropertyChanged(nameof(BackgroundConnectionColor));
            NotifyPropertyChanged(nameof(TurbineRFIDmessage));

            Items = new ObservableCollection<FirmwareData>();
            UnlockDevice.Instance.Close();
        }

        /// <summary>
        /// Non-USB devices get an empty list and AreFirmwaresAvailable false, without touching
        /// IsLoading. Otherwise the server is queried up to five times, stopping at the first
        /// non-empty reply. A 500 ms delay follows every failed attempt, including the fifth, so up
        /// to 2.5 s is spent waiting. The finally block updates availability and checks
        /// connectivity when nothing was found.
        /// </summary>
        protected override async Task<List<FirmwareData>> GetListTask()
        {
            var list = new List<FirmwareData>();

            if (Device?.CommunicationType != CommunicationType.USB)
            {
                AreFirmwaresAvailable = false;
                return list;
            }

            try
            {
                IsLoading = true;

                if (Device == null || Device.Info == null)
                {
                    return list;
                }

                // The protocol code is sent only when the device is not in boot mode; in boot mode
                // null is passed.
                int? codProt = null;
                if (!Device.IsInBoot)
                {
                    codProt = Device.Info.CodProt;
                }

                IEnumerable<FirmwareResponse> firmwares = null;

                for (var i = 0; i < 5; i++)
                {
                    // Ids are sent as unpadded uppercase hex: a Pid of 6699 becomes "1A2B", and a
                    // type id of 10 (cast to byte) becomes "A".
                    firmwares = await DrataRaWebApiService.Instance.GetFirmwares(Device.Info.Pid.ToString("X"), codProt, ((byte)Device.Info.TypeId).ToString("X"), Device.Info.SerialNumber);
                    // A null reply and an empty reply both count as a miss and lead to another
                    // attempt.
                    if (firmwares != null && firmwares.ToArray().Length != 0)
                    {
                        break;
                    }

                    await Task.Delay(500);
                }

                // After five misses, the last reply is used, which may be empty.
                if (firmwares != null)
                {
                    foreach (var firmware in firmwares.ToArray())
                    {
                        list.Add(TransformFirmwareResponse(firmware, false));
                    }
                }
            }
            finally
            {
                // The finally block also runs on the early return above and when the web call
                // throws. In every case IsLoading is reset and availability follows the list. An
                // empty list triggers a health check that shows the no-internet message if it
                // fails.
                IsLoading = false;
                AreFirmwaresAvailable = list.Any();

                if (!AreFirmwaresAvailable && !await DrataRaWebApiService.Instance.GetHealthCheckAsync())
                {
                    ValneviaMessageBox.Instance.ShowErrorMessage(AppResources3.NoInternetConnection);
                }
            }

            return list;
        }

        /// <summary>
        /// Bluetooth LE devices are rejected. For others, the file dialog opens in the last used
        /// firmware folder, filtered to tsk files. The chosen file is copied to the backup folder,
        /// its metadata is parsed from the file name, and its content is written to the firmwares
        /// folder and read back. The popup then receives those bytes and the copied path.
        /// </summary>
        public SimpleCommand AddLocalFirmwareCommand =>
            new(async () =>
            {
                if (Device.CommunicationType != CommunicationType.BluetoothLowEnergy)
                {
                    var direction = SettingService.GetString(SettingKey.Firmware_Last_Folder, false);
                    var fileDialogService = DrataRaDependencyInjector.Instance.Resolve<IFileDialogService>();
                    var fileResult =
                        fileDialogService.OpenFile(direction, new FileDialogFilter("TSK files", ["tsk"]),
                            DeviceResources.ChooseYourFirmwareUpdateFile, false);

                    if (fileResult != null)
                    {
                        // The dialog result's path is replaced with the copy's path, and that copy
                        // is what the popup receives. Null means the copy failed.
                        fileResult.FullPath = CopyFwFileInTmpFolder(fileResult.FullPath);

                        if (fileResult.FullPath == null)
                        {
                            ValneviaMessageBox.Instance.ShowErrorMessage(AppResources4.FirmwareFileImportError);

                            return;
                        }

                        // Firmware metadata comes from the file name alone, not from the file
                        // content.
                        var firmwareResponse = FirmwareClientUtility.GetFirmwareResponse(fileResult.FileName);
                        var firmwareViewModel = TransformFirmwareResponse(firmwareResponse, true);
                        firmwareViewModel.File = await fileResult.GetFileContentAsync();
                        var tsk = SaveInFirmwaresDirectoryAndReturnBytes(firmwareViewModel);

                        if (tsk == null)
                        {
                            ValneviaMessageBox.Instance.ShowErrorMessage(AppResources4.FirmwareFileImportError);

                            return;
                        }

                        PopupUtility.ShowNewPopup(new FirmwareUpdatePopup(tsk, fileResult.FullPath),
                            PopupType.GENERAL_POPUP);
                        // The bytes are stored so that a later UpdateDevice with a local or empty
                        // selection reuses this image.
                        _tskBytes = tsk;
                    }
                }
                else
                {
                    var message = AppResources4.DeviceNotSupportedOpsButUsb;
                    ValneviaMessageBox.Instance.ShowErrorMessage(message);
                }
            });

        /// <summary>
        /// Copies the file under its own name into the backup folder, replacing any earlier copy.
        /// It returns the new path, or logs the error and returns null. The folder is created
        /// outside the try block, so a failure there propagates to the caller.
        /// </summary>
        private string CopyFwFileInTmpFolder(string fileName)
        {
            var fileInTmp = Path.Combine(ValneviaFilePaths.ValneviaSpiroBackupFolder, Path.GetFileName(fileName));

            if (!Path.Exists(ValneviaFilePaths.ValneviaSpiroBackupFolder))
            {
                Directory.CreateDirectory(ValneviaFilePaths.ValneviaSpiroBackupFolder);
            }

            try
            {
                if (File.Exists(fileInTmp))
                {
                    File.Delete(fileInTmp);
                }

                File.Copy(fileName, fileInTmp);
                return fileInTmp;
            }
            catch (Exception ex)
            {
                SeltaVel.ValneviaLogger.WriteErrorLog(ex);
            }

            return null;
        }

        /// <summary>
        /// Example: DeviceName "A", Version "1.2", Brand "B" and VersionSoftware "3" give the title
        /// "A - 1.2 B 3". A null brand becomes an empty segment, leaving a double space. The
        /// subtitle joins each localization with ", ".
        /// </summary>
        private static FirmwareData TransformFirmwareResponse(FirmwareResponse response, bool isLocal)
        {
            return new FirmwareData()
            {
                Title = string.Join(" ", $"{response.DeviceName} - {response.Version}", response.Brand, response.VersionSoftware),
                Subtitle = string.Join(", ", response.Localization.ConvertAll(l => l.ToString())),
                FileName = response.FileName,
                IsLocal = isLocal
            };
        }

        /// <summary>
        /// Overwrites any file of the same name in the firmwares folder, then returns the bytes
        /// read back from disk. Any exception, including a null file name or content, yields null,
        /// which the caller reports as an import error.
        /// </summary>
        private byte[] SaveInFirmwaresDirectoryAndReturnBytes(FirmwareData firmwareViewModel)
        {
            try
            {
                var directory = ValneviaFilePaths.ValneviaSpiroFirmwaresFolder;
                var fileName = firmwareViewModel.FileName;
                var bytes = firmwareViewModel.File;
                var fileLocation = Path.Combine(directory, fileName);

                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }

                if (File.Exists(fileLocation))
                {
                    File.Delete(fileLocation);
                }
                
                File.WriteAllBytes(fileLocation, bytes);
                return File.ReadAllBytes(fileLocation);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// The start command always updates with an empty password.
        /// </summary>
        public SimpleCommand StartUpdateCommand => new(UpdateWithoutPassword);

        public bool CanSeeTestsRfidInfo { get; }

        /// <summary>
        /// The task from UpdateDevice is not awaited, so the command returns before any download
        /// finishes.
        /// </summary>
        private void UpdateWithoutPassword()
        {
            UpdateDevice(string.Empty);
        }

        /// <summary>
        /// Bluetooth LE devices are rejected. For a server item, the image is downloaded and stored
        /// on the item and in _tskBytes; a null download shows an error and stops. For a local item
        /// or no selection, the bytes from the last import or download are reused. The popup
        /// receives the bytes, the password and the file name, or an empty name when nothing is
        /// selected.
        /// </summary>
        private async Task UpdateDevice(string password)
        {
            if (Device?.CommunicationType != CommunicationType.BluetoothLowEnergy)
            {
                if (SelectedItem != null && !SelectedItem.IsLocal)
                {
                    var firmwareBytes = await DrataRaWebApiService.Instance.DownloadFirmware(SelectedItem.FileName);

                    SelectedItem.File = firmwareBytes;

                    if (SelectedItem.File == null)
                    {
                        ValneviaMessageBox.Instance.ShowErrorMessage(DeviceResources.FirmwareDownloadError);

                        return;
                    }

                    _tskBytes = SelectedItem.File;
                }

                PopupUtility.ShowNewPopup(new FirmwareUpdatePopup(_tskBytes, password, SelectedItem?.FileName ?? ""),
                    PopupType.GENERAL_POPUP);
            }
            else
            {
                ValneviaMessageBox.Instance.ShowErrorMessage(UserMessage.DeviceNotSupported);
            }
        }

        /// <summary>
        /// Used for devices that cannot manage the tag. It exits early for non-RFID devices, when
        /// the device is not ready (info button hidden, corrections not available) and on a tag
        /// read error (turbine undetected). Otherwise it records the turbine state, sets the
        /// turbine message, and formats the two calibration error values into the label.
        /// </summary>
        private async Task InitRfidDataForDeviceCanNotManageTag()
        {
            IsRfidDevice = Device?.Info.TypeId.IsRfidDevice() ?? false;

            UsaDevice = "";

            if (!IsRfidDevice)
            {
                return;
            }

            // IsRfidDevice being true means Device was non-null when it was read above, hence the
            // null-forgiving operator.
            var rfidData = Device!.GetRfidData();

            if (!rfidData.IsDeviceReady)
            {
                ShowRfidInfoButton = false;
                ActualCalibrationCorrections = AppResources4.NotAvailable;

                return;
            }

            if (rfidData.IsReadingTagError)
            {
                ActualCalibrationCorrections = AppResources4.RFIDTurbineUndetected;

                return;
            }

            TurbineType = rfidData.TurbineType;
            IsRFIDTurbineInserted = rfidData.IsRfidTurbineInserted;

            await ManageRfidDataForDeviceCanNotManageTag(rfidData);

            var result = Device.GetSimpleCurrentCalibrationErrors();
            ActualCalibrationCorrections = string.Format(AppResources4.CalibrationErrorsLabel, result.Item1, result.Item2);

            ShowRfidInfoButton = false;
        }

        /// <summary>
        /// Adds the " USA" suffix when the debug flag or the internal-account setting is on. It
        /// sets the undetected message when the tag serial is blank or no turbine is inserted;
        /// otherwise it leaves the message as DeviceConnected cleared it. The method runs
        /// synchronously.
        /// </summary>
        private async Task ManageRfidDataForDeviceCanNotManageTag(RfidTurbineInfo rfidData)
        {
            var inDebug = _isInDebug || SettingService.IsUsingInternalAccount();
            UsaDevice = inDebug ? " USA" : "";

            if (string.IsNullOrWhiteSpace(rfidData.SerialNumber) || !rfidData.IsRfidTurbineInserted)
            {
                TurbineRFIDmessage = AppResources4.RFIDTurbineUndetected;
            }
        }

        /// <summary>
        /// Used for devices that can manage the tag. A missing result, an unready device, no
        /// inserted turbine or a read error sets the turbine undetected and not-available texts and
        /// stops. Otherwise the message depends on the turbine type and the test count, the
        /// calibration label is filled, and the info button is shown.
        /// </summary>
        private void InitRfidDataForDeviceCanManageTag()
        {
            IsRfidDevice = true;

            var rfidInfo = Device?.GetRfidData();

            if (rfidInfo == null || rfidInfo.IsDeviceReady == false || rfidInfo.IsRfidTurbineInserted == false || rfidInfo.IsReadingTagError)
            {
                ActualCalibrationCorrections = AppResources4.RFIDTurbineUndetected;
                TurbineRFIDmessage = AppResources4.NotAvailable;

                return;
            }

            var canSendCommand = rfidInfo.IsDeviceReady;
            IsRFIDTurbineInserted = rfidInfo.IsRfidTurbineInserted;

            if (!canSendCommand || !IsRFIDTurbineInserted)
            {
                ShowRfidInfoButton = false;
                TurbineRFIDmessage = AppResources4.NotAvailable;
                ActualCalibrationCorrections = AppResources4.NotAvailable;


                return;
            }

            var testDoneNumber = rfidInfo.TestNumber;
            TurbineType = rfidInfo.TurbineType;
            
            // For disposable turbines, TestNumber is shown as remaining tests: 0 gives the
            // limit-exceeded text, and 12 gives the remaining-tests text with 12. Other turbine
            // types show it as the number of tests done.
            if (IsRFIDTurbineInserted && rfidInfo.TurbineType == TurbineType.Disposable)
            {
                TurbineRFIDmessage = testDoneNumber == 0
                    ? AppResources4.RFIDTurbineTestLimitExceeded
                    : string.Format(AppResources4.RFIDTurbineRemainingTests, testDoneNumber);
            }
            else
            {
                TurbineRFIDmessage = string.Format(AppResources4.RFIDTurbineDoneTests, testDoneNumber);
            }

            var result = Device.GetSimpleCurrentCalibrationErrors();
            ActualCalibrationCorrections = string.Format(AppResources4.CalibrationErrorsLabel, result.Item1, result.Item2);

            // This is the only path in the class that shows the RFID info button.
            ShowRfidInfoButton = true;
        }
    }
}
