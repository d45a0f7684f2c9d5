/*
 * Popup view model whose cancel command closes the popup by passing false; confirm stays enabled
 * because nothing changes it.
 */
using DrataRa.Services;

namespace DrataRa.ViewModels
{
    public class WashableTurbinePopupViewModel : DesertViewModel
    {
        #region Properties
        public SimpleCommand CancelCommand => new SimpleCommand(() =>
        {
            PopupUtility.ClosePopup(false);
        });

        public bool IsConfirmEnabled { get; } = true;
        #endregion
    }
}
