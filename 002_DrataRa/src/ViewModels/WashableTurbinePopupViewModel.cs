using System.Windows;
using DrataRa.Utility;
using DrataRa.Views;
using DrataRa.Services;
using DrataRa.Utility.Commands;
using DrataRa.Properties.Languages;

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
