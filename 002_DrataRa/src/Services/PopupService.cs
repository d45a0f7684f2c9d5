/*
 * Turns popup requests into calls on PopupUtility. It builds the view for the requested control
 * and hands it over with the popup type.
 */
using System;
using System.Windows;
using DrataRa.Enums;
using DrataRa.Interfaces.Views;
using DrataRa.Views;
using DrataRa.Views.Interoperability;

namespace DrataRa.Services;

public class PopupService : IPopupService
{
    public void ClosePopup (Boolean isConfirmed = false)
    {
        PopupUtility.ClosePopup (isConfirmed);
    }

    public void ShowNewPopup (IPopupService.Control control,
        PopupType popupType = PopupType.GENERAL_POPUP)
    {
        // A control value with no arm here makes the switch expression throw
        // SwitchExpressionException.
        var popup = control switch
        {
            IPopupService.Control.EHR_MANAGER => new EHRManagerUserControl () as FrameworkElement,
            IPopupService.Control.MORE_PATIENT_INFO => new MorePatientInfoPopup () as FrameworkElement
        };

        PopupUtility.ShowNewPopup (popup, popupType);
    }
}
