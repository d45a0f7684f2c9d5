/*
 * Shows outcome and firmware-update popups in the centre of the window and keeps no state between
 * calls. Each Show* overload passes its caption, message and optional sub-message to one of the
 * two Show methods, with a fixed OutcomeType. That method builds an OutcomePopup bound to an
 * OutcomePopupViewModel and hands it to PopupUtility. The firmware path wraps the raw file bytes
 * in a FirmwareUpdatePopup and shows it the same way.
 */
using DrataRa.ViewModels;
using DrataRa.Views;

namespace DrataRa.Interfaces.Services
{
    public class OutcomeService : IOutcomeService
    {
        public void ShowSuccess(string _caption, string _message)
        {
            Show(_caption, _message, OutcomeType.SUCCESS);
        }

        public void ShowSuccess(string _caption, string _message, string _subMessage)
        {
            Show(_caption, _message, _subMessage, OutcomeType.SUCCESS);
        }

        public void ShowAttention(string _caption, string _message)
        {
            Show(_caption, _message, OutcomeType.ATTENTION);
        }

        public void ShowAttention(string _caption, string _message, string _subMessage)
        {
            Show(_caption, _message, _subMessage, OutcomeType.ATTENTION);
        }

        public void ShowFailure(string _caption, string _message)
        {
            Show(_caption, _message, OutcomeType.FAILURE);
        }

        public void ShowFailure(string _caption, string _message, string _subMessage)
        {
            Show(_caption, _message, _subMessage, OutcomeType.FAILURE);
        }

        public void ShowCancelled(string _caption, string _message)
        {
            Show(_caption, _message, OutcomeType.CANCELLED);
        }

        public void ShowCancelled(string _caption, string _message, string _subMessage)
        {
            Show(_caption, _message, _subMessage, OutcomeType.CANCELLED);
        }

        public void ShowFirmwareUpdate(byte[] file)
        {
            ShowFirmwareUpdatePopup(file);
        }

        /// <summary>
        /// Passes secondaryText as null, so the view model gets no sub-message. The four-argument
        /// overload below is the one that fills it.
        /// </summary>
        public void Show(string _caption, string _message, OutcomeType _type)
        {
            var popup = new OutcomePopup
            {
                DataContext = new OutcomePopupViewModel(_type, _caption, _message, secondaryText: null)
            };

            DrataRa.Services.PopupUtility.ShowNewPopup(popup, Enums.PopupType.CENTER_WINDOW);
        }

        /// <summary>
        /// Same as the two-message overload, except that the sub-message goes to the view model as
        /// its last argument.
        /// </summary>
        public void Show(string _caption, string _message, string _submessage, OutcomeType _type)
        {
            var popup = new OutcomePopup
            {
                DataContext = new OutcomePopupViewModel(_type, _caption, _message, _submessage)
            };

            DrataRa.Services.PopupUtility.ShowNewPopup(popup, Enums.PopupType.CENTER_WINDOW);
        }

        private void ShowFirmwareUpdatePopup(byte[] file)
        {
            // The second and third constructor arguments get empty strings, so only the file bytes
            // come from the caller.
            var popup = new FirmwareUpdatePopup(file, string.Empty, string.Empty);

            DrataRa.Services.PopupUtility.ShowNewPopup(popup, Enums.PopupType.CENTER_WINDOW);
        }
    }
}
