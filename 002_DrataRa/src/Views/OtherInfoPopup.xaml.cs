/*
 * Popup for extra session details, backed by a view model built from the session; its close button
 * keeps the popup open while the barometric pressure field has a validation error.
 */
using BradeRio;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DrataRa.Enums;
using DrataRa.ViewModels;

namespace DrataRa.Views
{
    /// <summary>
    /// Interaction logic for OtherInfoPopup.xaml
    /// </summary>
    public partial class OtherInfoPopup : DesertUserControl
    {
        /// <summary>
        /// OtherInfoPopup popup c-tor.
        /// </summary>
        public OtherInfoPopup(SessionSpiro session)
        {
            InitializeComponent();
            DataContext = new OtherInfoPopupViewModel(session);
        }

        private void CloseMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The check reads the WPF validation state of the barometricPressure control itself,
            // not a value from the view model.
            if (Validation.GetHasError(barometricPressure))
            {
                ValneviaMessageBox.Instance.ShowErrorMessage(UserMessage.ATM_INVALID);
                return;
            }

            (DataContext as OtherInfoPopupViewModel).PerformClosing();
        }
    }
}
