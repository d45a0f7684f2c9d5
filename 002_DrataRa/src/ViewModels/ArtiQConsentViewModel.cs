/*
 * Confirms a consent popup and then signals that the session can be sent. The owner sets
 * SessionType and calls CheckIfHasToShowThePopup. If the stored do-not-show-again setting is true,
 * the popup is skipped at once. Otherwise the user toggles the checkbox and sends. Both paths
 * raise the same accepted event, carrying SessionType, and then close the popup.
 */
using System;
using DrataRa.Services;
using DrataRa.Enums;
using DrataRa.Helpers.Services;
using SyviVia.Enums;

namespace DrataRa.ViewModels;

public class ArtiQConsentViewModel : DesertViewModel
{
    private bool _isChecked;
    public bool IsChecked
    {
        get => _isChecked;
        set => ChangeProperty(ref _isChecked, value);
    }

    public ArtiQSendingSessionType SessionType { get; set; }
    public SimpleCommand SendSessionCommand => new(SendSession);
    public SimpleCommand OnChangeCheckBoxCommand => new(() => IsChecked = !IsChecked);
    public static SimpleCommand CloseCommand => new(() => PopupUtility.ClosePopup());

    /// <summary>
    /// Persists the do-not-show-again choice only when the box is checked. An unchecked box leaves
    /// any earlier stored value as it is.
    /// </summary>
    private void SendSession()
    {
        if (IsChecked)
        {
            SettingService.UpdateSetting(SettingKey.ArtiQDoNotShowAgainInfo, true, true);
        }
        
        SendMessageToContinueWithSendingSession();
    }

    /// <summary>
    /// Throws NotImplementedException while SessionType is still NotDefined, so SessionType must be
    /// set before this call.
    /// </summary>
    public void CheckIfHasToShowThePopup()
    {
        if (SessionType == ArtiQSendingSessionType.NotDefined)
        {
            throw new NotImplementedException("Session type is not defined");
        }
        
        var checkBoxChecked = SettingService.GetBoolean(SettingKey.ArtiQDoNotShowAgainInfo);
        if (checkBoxChecked)
        {
            SendMessageToContinueWithSendingSession();
        }
    }
    
    private void SendMessageToContinueWithSendingSession()
    {
        AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.ArtiQConsentPopupAccepted, SessionType);
        PopupUtility.ClosePopup();
    }
}
