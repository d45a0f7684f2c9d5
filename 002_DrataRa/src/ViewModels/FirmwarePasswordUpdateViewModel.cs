/*
 * Holds a password typed into a popup. On confirm it closes the popup and broadcasts the trimmed
 * text as FIRMWARE_PASSWORD_INSERTED; cancel only closes the popup.
 */
using ValneviaUtilities.ViewModels;
using DrataRa.Enums;
using DrataRa.Services;

namespace DrataRa.ViewModels
{
    public class FirmwarePasswordUpdateViewModel : BaseViewModel
    {
        private string _password = string.Empty;
        public string PasswordText
        {
            get => _password;
            set
            {
                // Notifies IsConfirmEnabled rather than PasswordText, because the confirm button's
                // state is what depends on this value.
                _password = value;
                NotifyPropertyChanged(nameof(IsConfirmEnabled));
            }
        }

        /// <summary>
        /// Whitespace-only input such as "  " trims to length 0, so confirm stays disabled.
        /// </summary>
        public bool IsConfirmEnabled => PasswordText.Trim().Length > 0;

        public SimpleCommand ConfirmCommand => new SimpleCommand(() =>
        {
            PopupUtility.ClosePopup();
            AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.FIRMWARE_PASSWORD_INSERTED, PasswordText.Trim());
        });

        public static SimpleCommand CancelCommand => new SimpleCommand(() => PopupUtility.ClosePopup());
    }
}
