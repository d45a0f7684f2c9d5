/*
 * Drives a firmware update on the currently connected device and turns its progress events into
 * progress-bar values, status text, confirmation dialogs, PIN and password prompts and a final
 * outcome popup. StartOperation builds the update configuration and starts the update. The device
 * then reports back through OnFirmwareProgress, which updates Info, asks the user and calls
 * StartOperation again with the chosen FwUpdateUserStatus, or ends through EndOperation. The
 * ending paths go through FinalizePopupClosing, which reloads the device, drops the event
 * subscription and clears the shared UpdateDeviceInProgress flag that StartOperation set.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;
using DrataRa.Enums;
using DrataRa.Helpers;
using DrataRa.Helpers.Services;
using DrataRa.Properties;
using DrataRa.Services;
using DrataRa.Services.Device.Json;
using DrataRa.Services.UnitsOfWork;
using DrataRa.Views;
using AlvaRo;
using SyviVia.Enums;
using MidaVik;
using ValneviaUtilities;
using ValneviaUtilities.ViewModels;
using OutcomePopup = DrataRa.Views.OutcomePopup;

namespace DrataRa.ViewModels.Device;

public class FirmwareUpdateViewModel : BaseViewModel
{
 private string _info;

 private int _progressBarValue;

 /// <summary>
 /// Reset on every StartOperation call, including restarts after a user answer, so the elapsed time
 /// shown to staff counts from the latest restart.
 /// </summary>
 internal DateTime DateTimeUpdateStarted;

 /// <summary>
 /// Not cached: each access reads the connected device from the shared main view model, so it can
 /// become null between two steps of the same update.
 /// </summary>
 private static MidaVik.ValneviaDevice? Device => MainUserControlViewModel.Instance.ConnectedDevice;

 internal byte[]? UpdateFile { get; set; }

 internal string? Password { get; set; }

 
 public string Info
 {
  get => _info;
  private set
  {
   _info = value;
   NotifyPropertyChanged("Info");
  }
 }

 
 public int ProgressBarValue
 {
  get => _progressBarValue;
  private set
  {
   _progressBarValue = value;
   NotifyPropertyChanged("ProgressBarValue");
  }
 }

 public string? FileName { get; set; }

 /// <summary>
 /// Called first with UNDEFINED, then again with the user's decision (START, START_ATS,
 /// START_ARCHIVE) whenever the device asks for one; UpdateFile is passed with the null-forgiving
 /// operator, so it is expected to be set before the first call.
 /// </summary>
 public async Task StartOperation(FwUpdateUserStatus userStatus = FwUpdateUserStatus.INITIAL_VALUE)
 {
  if (Device != null)
  {
   await Task.Delay(100);

   // Only the first call subscribes; restarts reuse the existing subscription so each progress
   // event is handled once.
   if (userStatus == FwUpdateUserStatus.INITIAL_VALUE)
   {
    Device.OnFirmwareUpgradeProgress += OnFirmwareProgress;
   }

   DateTimeUpdateStarted = DateTime.Now;
   var fwUpdateConfiguration = new FirmwareUpdateConfiguration(UpdateFile!, userStatus, Password);

   var productionConfigurationFile = Path.Combine(ValneviaFilePaths.ValneviaSpiroInteroperabilityMainAppDataFolder2x, "production.config");

   // A missing file, unreadable JSON or a thrown exception leaves MustVerifyFlash as the
   // configuration created it; a parsed file without a VerifyFlash value sets it to true.
   if (File.Exists(productionConfigurationFile))
   {
    try
    {
     var config = JsonConvert.DeserializeObject<ProductionConfiguration>(await File.ReadAllTextAsync(productionConfigurationFile));
     fwUpdateConfiguration.Stm32UpdateOptions.MustVerifyFlash = config?.firmwareUpdate?.VerifyFlash ?? true;
    }
    catch (Exception)
    {
    }
   }

   // This only starts the update; every result, question and error comes back later through
   // OnFirmwareUpgradeProgress.
   Device.FirmwareUpdateOnConnectedDevice(fwUpdateConfiguration);

   MainUserControlViewModel.Instance.UpdateDeviceInProgress = true;
  }
  else
  {
   ManageOutcome(OutcomeType.ATTENTION, DeviceResources.DeviceNotLinked);
  }
 }

 /// <summary>
 /// Progress is applied before the status is examined, so the bar moves on error and question
 /// events too; being async void, it runs once per raised event.
 /// </summary>
 private async void OnFirmwareProgress(object? sender, UpgradeFirmwareArgs e)
 {
  ProgressBarValue = e.Progress;

  // On finish the handler unsubscribes first, shows the success outcome, then deletes the file
  // named by FileName; a failed delete is ignored because the update itself already succeeded.
  if (e.Status == UpgradeFirmwareStatus.Complete)
  {
   if (Device != null)
   {
    Device.OnFirmwareUpgradeProgress -= OnFirmwareProgress;
   }

   await EndOperation("", true);

   // Delete file if update succeeded
   if (!string.IsNullOrWhiteSpace(FileName) && File.Exists(FileName))
   {
    try
    {
     File.Delete(FileName);
    }
    catch (Exception)
    {
    }
   }
  }
  else
  {
   // Stays empty when an error type has no case below, which makes EndOperation show an attention
   // outcome instead of an error.
   var msgOutcome = string.Empty;

   switch (e.Status)
   {
    case UpgradeFirmwareStatus.InfoDevice:
     Info = DeviceResources.InfoDevice;
     break;

    case UpgradeFirmwareStatus.VerifyDevice:
     Info = DeviceResources.VerifyDevice;
     break;

    case UpgradeFirmwareStatus.VerifyFirmware:
     Info = DeviceResources.VerifyFirmware;
     break;

    case UpgradeFirmwareStatus.Initializing:
     Info = DeviceResources.FirmwareInitializing;
     break;

    case UpgradeFirmwareStatus.Parsing:
     Info = DeviceResources.FirmwareParsing;
     break;

    case UpgradeFirmwareStatus.Write:
     Info = DeviceResources.FirmwareWrite;
     break;

    case UpgradeFirmwareStatus.Verify:
     Info = DeviceResources.FirmwareVerify;
     break;

    case UpgradeFirmwareStatus.Error:
     switch (e.Exception.Type)
     {
      case DeviceFirmwareUpdateException.TypeException.GenericException:
       msgOutcome = DeviceResources.FirmwareError;
       break;

      case DeviceFirmwareUpdateException.TypeException.PidDeviceNotDetected:
       msgOutcome = DeviceResources.PidDeviceNotDetected;
       break;

      case DeviceFirmwareUpdateException.TypeException.UpdateNotSupported:
       msgOutcome = DeviceResources.UpdateNotSupported;
       break;

      case DeviceFirmwareUpdateException.TypeException.TskFileCorrupted:
       msgOutcome = DeviceResources.TskFileCorrupted;
       break;

      case DeviceFirmwareUpdateException.TypeException.TskFileNotCompatible:
       msgOutcome = DeviceResources.TskFileNotCompatible;
       break;

      case DeviceFirmwareUpdateException.TypeException.DeviceNotDetected:
        msgOutcome = DeviceResources.PidDeviceNotDetected;
        break;

      case DeviceFirmwareUpdateException.TypeException.DeviceNotDetectedAfterCodLoad:
        msgOutcome = AppResources2.DeviceNotDetectedAfterCodLoad1;
        break;

      case DeviceFirmwareUpdateException.TypeException.ArchiveLengthUnavailable:
       msgOutcome = DeviceResources.ArchiveLengthUnavailable;
       break;

      case DeviceFirmwareUpdateException.TypeException.ArchiveNotEmpty:
       msgOutcome = DeviceResources.ArchiveNotEmpty;
       break;

      case DeviceFirmwareUpdateException.TypeException.FW_EraseFlashError:
       msgOutcome = DeviceResources.FW_EraseFlashError;
       break;

      case DeviceFirmwareUpdateException.TypeException.FW_GetStatusError:
       msgOutcome = DeviceResources.FW_GetStatusError;
       break;

      case DeviceFirmwareUpdateException.TypeException.FW_WriteError:
       msgOutcome = DeviceResources.FW_WriteError;
       break;

      case DeviceFirmwareUpdateException.TypeException.FW_ReadError:
       // The message is either a complete text or semicolon-separated fields; for example
       // "4;AB;08001000" gives index 4, data AB and address 08001000 for the FW_ReadError format.
       var readError = e.Exception.Message.Split(";");
       if (readError.Length == 1)
        msgOutcome = readError[0];
       else
       {
        var index = readError[0];
        var data = readError[1];
        var address = readError[2];
        msgOutcome = string.Format(DeviceResources.FW_ReadError, index, data, address);
       }
       break;

      case DeviceFirmwareUpdateException.TypeException.FW_VerifyError:
       // Same pattern with five fields in order: index, data, expected value, value read, address.
       var verifyError = e.Exception.Message.Split(";");
       if (verifyError.Length == 1)
        msgOutcome = verifyError[0];
       else
       {
        var index = verifyError[0];
        var data = verifyError[1];
        var expected = verifyError[2];
        var valueRead = verifyError[3];
        var address = verifyError[4];
        msgOutcome = string.Format(DeviceResources.FW_VerifyError, index, data, expected, valueRead, address);
       }
       break;

      case DeviceFirmwareUpdateException.TypeException.FW_StartAppError:
       msgOutcome = DeviceResources.FW_StartAppError;
       break;

      case DeviceFirmwareUpdateException.TypeException.PinProtected:
        // Returns early so neither EndOperation nor the debug text runs; CheckPIN either restarts
        // the update or ends it on its own.
        CheckPIN();
        return;

      case DeviceFirmwareUpdateException.TypeException.MultipleConnectedDevices:
       msgOutcome = AppResources2.MultipleUsbDeviceConnected;
       break;

      case DeviceFirmwareUpdateException.TypeException.Wrong_Password:
       // The wrong-password text depends on whether the device is currently in its boot mode.
       msgOutcome = Device!.IsInBoot ? AppResources4.FwUpdateWrongPasswordInBoot : ConfigResources.WrongPassword;
       break;
     }

     await EndOperation(msgOutcome);

     break;

    // Confirming restarts the update with START; declining ends it with an empty message, which
    // gives an attention outcome rather than an error.
    case UpgradeFirmwareStatus.Warning:

     switch (e.Exception.Type)
     {
      case DeviceFirmwareUpdateException.TypeException.Warning_UpdateBT_NoStorage:
       msgOutcome = DeviceResources.WarningPrintBluetooth;
       break;

      case DeviceFirmwareUpdateException.TypeException.Warning_UpdateNS_NoStorage:
       msgOutcome = DeviceResources.WarningPrintUSB;
       break;
     }

     if(ValneviaMessageBox.Instance.AskForConfirmationDialog(msgOutcome))
        await StartOperation(FwUpdateUserStatus.FREE_TO_PROCEED);
     else
         await EndOperation();

     break;

    case UpgradeFirmwareStatus.WarningBoot:

     // A yes answer leads to the Bluetooth print warning, a no to the USB one; the chosen warning
     // must also be confirmed to restart with START, and the one-second pause separates the two
     // dialogs.
     msgOutcome = DeviceResources.CheckSerialNumber;

     if(ValneviaMessageBox.Instance.AskForConfirmationDialog(msgOutcome))
     {
      await Task.Delay(1000);
      if (ValneviaMessageBox.Instance.AskForConfirmationDialog(DeviceResources.WarningPrintBluetooth))
      {
       await StartOperation(FwUpdateUserStatus.FREE_TO_PROCEED);
      }
      else
      {
       await EndOperation();
      }
     }
     else
     {
      await Task.Delay(1000);
      if (ValneviaMessageBox.Instance.AskForConfirmationDialog(DeviceResources.WarningPrintUSB))
      {
       await StartOperation(FwUpdateUserStatus.FREE_TO_PROCEED);
      }
      else
      {
       await EndOperation();
      }
     }

     break;

    case UpgradeFirmwareStatus.WarningNewAts:

     msgOutcome = DeviceResources.WarningNewAts;

     if (ValneviaMessageBox.Instance.AskForConfirmationDialog(msgOutcome))
     {
      await StartOperation(FwUpdateUserStatus.INCOMPATIBILITY_WITH_WINSPIROPRO);
     }
     else
      await EndOperation();
     break;

    case UpgradeFirmwareStatus.WarningArchiveBoot:

     msgOutcome = DeviceResources.WarningArchiveBoot;

     if (ValneviaMessageBox.Instance.AskForConfirmationDialog(msgOutcome))
     {
      await StartOperation(FwUpdateUserStatus.DEVICE_IN_BOOT_DOWNLOAD_ARCHIVE);
     }
     else
      await EndOperation();
     break;

    case UpgradeFirmwareStatus.Password_Request:
     // Shows the password popup and then finalizes as an ending does: the device is reloaded, the
     // handler is unsubscribed and the in-progress flag is cleared.
     await ManagePasswordRequest();
     break;


   }

   // Runs after the switch and overwrites the Info set there: for a logged-in user whose
   // lower-cased email contains the staff domain text, the device's debug info and the time since
   // DateTimeUpdateStarted are shown instead, e.g. 125 seconds appears as "(Elapsed: 2:05)".
   if (SettingService.GetString(SettingKey.Spirometry_User_Email, false).ToLower().Contains("@staff.example"))
   {
    Info = e.DebugInfo + "...";
    var elapsed = (DateTime.Now - DateTimeUpdateStarted);
    Info += $" (Elapsed: {(int)elapsed.TotalMinutes}:{elapsed.Seconds:D2})";
   }
  }
 }

 /// <summary>
 /// Callback from the unlock popup. On success it can store the PIN for this device and restarts
 /// with START_ARCHIVE; on failure it ends when no attempts remain, or shows the popup again with
 /// itself as callback, so retries repeat until unlock, cancel or lockout.
 /// </summary>
 private async void ConfirmPIN(string pinText, bool remember)
 {
  if (Device == null)
  {
   ValneviaMessageBox.Instance.ShowErrorMessage(DeviceResources.DeviceNotLinked);
   return;
  }

  if (Device!.UnlockDevice(pinText, out _))
  {
   if (Device != null)
   {
    if (remember)
    {
     using IDeviceInfoUnitOfWork deviceUnitOfWork = DrataRaDependencyInjector.Instance.Resolve<IDeviceInfoUnitOfWork>();
     await deviceUnitOfWork.SaveLastPinUsed(Device.Info, pinText);
    }

    await StartOperation(FwUpdateUserStatus.DEVICE_IN_BOOT_DOWNLOAD_ARCHIVE);
   }
   else
   {
    ValneviaMessageBox.Instance.ShowErrorMessage(DeviceResources.DeviceNotLinked);
   }
  }
  else
  {
   if (Device.Status.PinAttemptsLeft < 1)
   {
    await EndOperation(DeviceResources.NoAttempsLeft);
   }
   else
   {
    UnlockDevice.Instance.Show((byte)Device.Status.PinAttemptsLeft!, ConfirmPIN, async () => await EndOperation());
   }
  }
 }

 /// <summary>
 /// Tries the PIN last stored for this serial number before asking the user. A stored PIN that
 /// fails is cleared by saving null so it is not tried again, and the user is then prompted unless
 /// no attempts are left.
 /// </summary>
 private async void CheckPIN()
 {
  string? pass;
  using (IDeviceInfoUnitOfWork deviceUnitOfWork = DrataRaDependencyInjector.Instance.Resolve<IDeviceInfoUnitOfWork>())
  {
   pass = await deviceUnitOfWork.GetLastUsedPin(Device!.Info.SerialNumber);
  }

  if (pass != null)
  {
   if (Device!.UnlockDevice(pass, out _))
   {
    await StartOperation(FwUpdateUserStatus.DEVICE_IN_BOOT_DOWNLOAD_ARCHIVE);
    return;
   }
   else
   {
    using IDeviceInfoUnitOfWork deviceUnitOfWork2 = DrataRaDependencyInjector.Instance.Resolve<IDeviceInfoUnitOfWork>();
    await deviceUnitOfWork2.SaveLastPinUsed(Device.Info, null);
   }
  }

  if (Device!.Status.PinAttemptsLeft < 1)
  {
   await EndOperation(DeviceResources.NoAttempsLeft);
  }
  else
  {
   UnlockDevice.Instance.Show((byte)Device.Status.PinAttemptsLeft!, ConfirmPIN, async () => await EndOperation());
  }
 }

 /// <summary>
 /// The outcome follows from the arguments: success shows FirmwareComplete, an empty message (the
 /// user declined) shows ATTENTION, and any other message is shown as an ERROR.
 /// </summary>
 internal Task EndOperation(string message = "", bool success = false)
 {
  var text = success ? DeviceResources.FirmwareComplete : message;
  ManageOutcome(success ? OutcomeType.SUCCESS : (string.IsNullOrEmpty(message) ? OutcomeType.ATTENTION : OutcomeType.FAILURE), text);

  return FinalizePopupClosing();
 }

 private Task ManagePasswordRequest()
 {
  PopupUtility.ShowNewPopup(new FirmwareUpdatePasswordPopup(), PopupType.GENERAL_POPUP);

  return FinalizePopupClosing();
 }
 
 /// <summary>
 /// Unsubscribing comes after the reload and the short delay; since Device is read fresh, it acts
 /// on whichever device is connected at that moment before the in-progress flag is cleared.
 /// </summary>
 private async Task FinalizePopupClosing()
 {
  MainUserControlViewModel.Instance.ReloadDevice();
  await Task.Delay(100);
  UnsubscribeToEvents();
  MainUserControlViewModel.Instance.UpdateDeviceInProgress = false;
 }

 internal void UnsubscribeToEvents()
 {
  if (Device != null)
  {
   Device.OnFirmwareUpgradeProgress -= OnFirmwareProgress;
  }
 }

 /// <summary>
 /// The current popup is closed first, so the outcome replaces any open update popup instead of
 /// stacking on it.
 /// </summary>
 private static void ManageOutcome(OutcomeType outcome, string text)
 {
  var vm = new OutcomePopupViewModel(outcome, DeviceResources.FirmwareUpdate, text);
  var popup = new OutcomePopup { DataContext = vm };
  PopupUtility.ClosePopup();
  PopupUtility.ShowNewPopup(popup);
 }
}
