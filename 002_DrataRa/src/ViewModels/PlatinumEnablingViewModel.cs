/*
 * Runs the dialog where a Platinum licence code is entered and activated online. The code's format
 * is checked locally to enable the confirm button. Confirming saves the code, applies a local
 * attempt throttle based on timestamps kept in a comma-separated setting, and then calls the web
 * API with the stored program id. Success switches the version to Platinum, stores the expiry
 * date, refreshes the banner and shows a success outcome; any other result is reported through
 * OnErrors and the attempt list is saved. IsLoading blocks re-entry and disables the button while
 * a request is pending.
 */
using System.Globalization;
using SyviVia.Enums;
using IxvaNia;
using IxvaNia.V5;
using System;
using System.Collections.Generic;
using System.Linq;
using DrataRa.Helpers.GlobalVariables;
using DrataRa.Helpers.Services;
using DrataRa.Interfaces.Services;
using DrataRa.Interfaces.Views;
using DrataRa.Properties;
using DrataRa.Services;
using DrataRa.Enums;
using SeltaVel;
using System.Threading.Tasks;

namespace DrataRa.ViewModels;

internal class PlatinumEnablingViewModel : DesertViewModel
{
    private readonly ISettingService _settingService;
    private readonly IOutcomeService _outcomeService;
    private readonly IValneviaMessageBox _valneviaMessageBoxService;

    /// <summary>
    /// Raised with a text to display for a rejected format and for every activation result except
    /// success.
    /// </summary>
    public event Action<string> OnErrors;

    private string _platinumLicenseNumber = "";
    private string programId;
    private bool _isLoading;

    public PlatinumEnablingViewModel(ISettingService settingService, IOutcomeService outcomeService, IValneviaMessageBox valneviaMessageBoxService)
    {
        _outcomeService = outcomeService;
        _settingService = settingService;
        _valneviaMessageBoxService = valneviaMessageBoxService;
    }

    public string PlatinumLicenseNumber
    {
        get => _platinumLicenseNumber;
        set
        {
            ChangeProperty(ref _platinumLicenseNumber, value);
            // The enabled state depends on this text, so its change is announced as well.
            NotifyPropertyChanged(nameof(IsConfirmButtonEnabled));
        }
    }
    
    /// <summary>
    /// Recomputed on every read by running the format validator; the setters of
    /// PlatinumLicenseNumber and IsLoading raise its notification.
    /// </summary>
    public bool IsConfirmButtonEnabled => IsValidLicence() && !IsLoading;

    public bool IsLoading
    {
        get => _isLoading;
        set
        {
            ChangeProperty(ref _isLoading, value);
            NotifyPropertyChanged(nameof(IsConfirmButtonEnabled));
        }
    }

    public SimpleCommand CloseCommand => new(() => PopupUtility.ClosePopup(false));

    public SimpleCommand ConfirmLicenseCommand => new(async () =>
    {
        if (IsLoading || IsConfirmButtonEnabled == false)
        {
            return;
        }

        IsLoading = true;

        // A well-formed code is saved to settings here, before the throttle check or server call,
        // even if activation later fails.
        if (!await ValidatePlatinumLicenceCode())
        {
            IsLoading = false;
            return;
        }

        var platinumInputAttempts = _settingService.GetString(SettingKey.PlatinumEditionLicenseInputAttemptsDateTime);
        var platinumInputAttemptsToSave = new List<DateTime>();

        if (!string.IsNullOrWhiteSpace(platinumInputAttempts))
        {
            // Each comma-separated part is parsed with DateTime.Parse in the current culture.
            var platinumDateTimeInputList = new List<DateTime>(platinumInputAttempts
                .Split(',').Select(attempt => DateTime.Parse(attempt)).ToArray());

            // If the current time is earlier than the first stored attempt, the process stops with
            // a warning, and nothing is sent or saved.
            if (DateTime.Now < platinumDateTimeInputList.First())
            {
                _valneviaMessageBoxService.ShowWarningMessage(AppResources3.PlatinumInputTimeInThePast);
                IsLoading = false;
                return;
            }

            // Below the retry threshold, only attempts younger than the window are kept, so older
            // ones drop out of the count. For example, with a window of 30 minutes, attempts 3 and
            // 50 minutes old keep only the 3-minute one.
            if (platinumDateTimeInputList.Count < MiscellaneousVariables.PlatinumInputRetryNumberBeforeDelay)
            {
                platinumDateTimeInputList.ForEach(attempt =>
                {
                    if ((DateTime.Now - attempt).TotalMinutes < MiscellaneousVariables.PlatinumInputMinutesWindow)
                    {
                        platinumInputAttemptsToSave.Add(attempt);
                    }
                });
            }
            else
            {
                // At or above the threshold, only the last stored attempt is checked. Once the
                // delay has passed, the list to save starts empty, so the count restarts.
                var timeElapsedInMinutes = (DateTime.Now - platinumDateTimeInputList.Last()).TotalMinutes;

                if (timeElapsedInMinutes < MiscellaneousVariables.PlatinumInputMinutesDelay)
                {
                    var timeMissingToTheInputAllowed = MiscellaneousVariables.PlatinumInputMinutesDelay - timeElapsedInMinutes;

                    // The shown wait is never below 2 minutes and is truncated by the int cast:
                    // 1.4 minutes left shows 2, and 7.9 shows 7.
                    if (timeMissingToTheInputAllowed < 2)
                    {
                        timeMissingToTheInputAllowed = 2;
                    }

                    _valneviaMessageBoxService.ShowInfoMessage(string.Format(AppResources3.PlatinumInputTooManyAttempts, (int)timeMissingToTheInputAllowed));
                    IsLoading = false;
                    return;
                }
            }
        }

        // Read on each confirm, and also logged in the default error branch.
        programId = SettingService.GetString(SettingKey.Program_Id_For_Activation);

        ValneviaLogger.WriteDebugLog("-------------------------------");
        ValneviaLogger.WriteDebugLog("PLATINUM ACTIVATION PROCESS");
        ValneviaLogger.WriteDebugLog("Connection available...");
        
        var result = await DrataRaWebApiService.Instance.ActivatePlatinum(PlatinumLicenseNumber, programId);
        // The attempt is recorded whatever the server answered, but the list is saved only when
        // activation did not succeed.
        platinumInputAttemptsToSave.Add(DateTime.Now);

        // Analyze the outputCode and show a message on the result of the process
        switch (result.PlatinumResult)
        {
            case PlatinumResult.PlatinumActivated:
                ValneviaLogger.WriteDebugLog("Valid Code!!!!");
                // The popup closes before the success message is shown.
                PopupUtility.ClosePopup(false);
                ShowActivationMessage(result);
                break;

            case PlatinumResult.TooManyAtempts:
                ValneviaLogger.WriteDebugLog("Too many attempts");
                // These three cases show the server's own message; the next two use local resource
                // texts.
                OnErrors?.Invoke(result.Message);
                break;

            case PlatinumResult.NotMatchingMacAddress:
                ValneviaLogger.WriteDebugLog("Platinum License Assigned To Other User");
                OnErrors?.Invoke(result.Message);
                break;

            case PlatinumResult.PlatinumLicenceNotPresentInDb:
                ValneviaLogger.WriteDebugLog("Platinum License Not Present In Db");
                OnErrors?.Invoke(result.Message);
                break;

            case PlatinumResult.PlatinumMaxNumberOfActivationsExceded:
                ValneviaLogger.WriteDebugLog("Too many activations");
                var messageTooManyActivation = AppResources2.PlatinumTooManyActivation;
                OnErrors?.Invoke(messageTooManyActivation);
                break;
            case PlatinumResult.InternalError:
                ValneviaLogger.WriteDebugLog("Platinum Internal Error");
                var messageInternalError = AppResources2.PlatinumInternalError;
                OnErrors?.Invoke(messageInternalError);
                break;
            default:
                // Falls back to a fixed text when the server sent no message.
                var message = result.Message ?? "Generic Error: default error. Contact VALNEVIA Support, please.";
                ValneviaLogger.WriteDebugLog($"Default error: programId: {programId}, Message of the server: {message}");
                OnErrors?.Invoke(message);
                break;
        }

        if (result.PlatinumResult != PlatinumResult.PlatinumActivated)
        {
            // The kept timestamps plus this attempt replace the stored list, which the next
            // confirm reads back.
            await _settingService.UpdateSettingAsyncTask(SettingKey.PlatinumEditionLicenseInputAttemptsDateTime, true,
                platinumInputAttemptsToSave.ToArray());
        }

        IsLoading = false;
        ValneviaLogger.WriteDebugLog("-------------------------------");
    });

    private async Task<bool> ValidatePlatinumLicenceCode()
    {
        // When the format is rejected, the validator's message is passed to the view.
        if (!VersionUtility.ValidatePlatinumLicenceCode(PlatinumLicenseNumber, out var message))
        {
            OnErrors?.Invoke(message);
            return false;
        }

        await _settingService.UpdateSettingAsyncTask(SettingKey.PlatinumEditionLicenseCode, true, PlatinumLicenseNumber);
        return true;
    }

    private bool IsValidLicence()
    {
        // Runs the same format check with the message discarded; it is used only for the button
        // state.
        return VersionUtility.ValidatePlatinumLicenceCode(PlatinumLicenseNumber, out _);
    }

    private void ShowActivationMessage(PlatinumResponse response)
    {
        // The version, expiry date and banner are updated before the outcome message is built.
        VersionUtility.SetVersion(ValneviaSpiroVersionType.Platinum, true);
        SettingService.UpdateSetting(SettingKey.PlatinumExpirationDate, true, response.ExpiresAt);
        // Skipped when no banner instance exists.
        BannerViewModel.CurrentInstance?.UpdateBanner(true);

        string extraMessage;
        if (response.IsRenewed)
        {
            extraMessage = string.Format(AppResources4.PlatinumLicenseRenewed,
                response.ExpiresAt.ToString("dd MMMM yyyy", CultureInfo.CurrentCulture));
        }
        else
        {
            // A renewal shows the new expiry date as dd MMMM yyyy in the current culture.
            // Otherwise, zero or fewer remaining activations give the no-more-computers text, and
            // 3 remaining, for example, puts 3 into the still-activate text.
            extraMessage = response.Remaining <= 0
                ? AppResources4.YouCannotActivateMoreComputersWithSubscriptionCode
                : string.Format(AppResources4.YouCanStillActiveXComputersWithSubscriptionCode, response.Remaining);
        }

        _outcomeService.ShowSuccess(AppResources2.PlatinumThanksForActivation, AppResources2.PlatinumNowYouHaveAccess, extraMessage);
    }
}
