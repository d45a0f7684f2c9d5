/*
 * Popup that shows a downloaded archive through DownloadDataPopupViewModel and lets the user pick
 * between a new trial and an already saved list. A device disconnection cancels it and shows an
 * error. Unloading raises TEST_DOWNLOADED, which DeviceUserControl answers by returning to its
 * update page.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DrataRa.ViewModels.Device;
using BradeRio;
using DrataRa.Enums;
using DrataRa.ViewModels;
using DrataRa.Services;
using DrataRa.Properties;

namespace DrataRa.Views
{
    /// <summary>
    /// Logica di interazione per DownloadDataPopup.xaml
    /// </summary>
    public partial class DownloadDataPopup : DesertUserControl
    {
        public DownloadDataPopup(Archive archive, bool isFromDevice = true):base(
            DesertEvent.DEVICE_DISCONNECTION)
        {
            InitializeComponent();

            DataContext = new DownloadDataPopupViewModel(archive, isFromDevice);

            Unloaded += (a, b) =>
            {
                // This is raised on every unload, whether the popup was completed or cancelled.
                AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.TEST_DOWNLOADED);
            };
        }

        public override void OnEventChanged(DesertEvent appEvent, object parameter)
        {
            base.OnEventChanged(appEvent, parameter);

            // EXIT
            if (appEvent == DesertEvent.DEVICE_DISCONNECTION){                
                (DataContext as DownloadDataPopupViewModel).CancelCommand.Execute(null);
                // The view model's cancel runs first, and the user is then told the operation was
                // cancelled.
                ValneviaMessageBox.Instance.ShowErrorMessage(UserMessage.OPERATION_CANCELLED);
            }
        }

        private void doubleButton_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The left option runs the new-trial command; otherwise the already-saved-list command
            // runs.
            if (doubleButton.LeftOptionSelected.Value)
            {
                (DataContext as DownloadDataPopupViewModel).SetCurrentNewTrialCommand.Execute(null);
            }
            else
            {
                (DataContext as DownloadDataPopupViewModel).SetCurrentAlreadySavedListCommand.Execute(null);
            }
        }
    }
}
