/*
 * Opens a popup for one of two controls and closes it, optionally as confirmed. The popup type
 * defaults to general popup.
 */
using DrataRa.Enums;

namespace DrataRa.Interfaces.Views
{
    public interface IPopupService
    {
        enum Control
        {
            EHR_MANAGER = 0,
            MORE_PATIENT_INFO = 1
        }

        void ClosePopup(bool isConfirmed = false);
        void ShowNewPopup(Control control, PopupType popupType = PopupType.GENERAL_POPUP);
    }
}
