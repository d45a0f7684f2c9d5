/*
 * Shows a choice between switching to version 2 and staying, and both buttons work only after the
 * conditions checkbox is ticked. Declining shows a notice and closes the application. Accepting
 * asks the web service to switch, and restarts on success or shows the returned error and stays
 * open.
 */
using ValneviaUtilities;
using System.Threading.Tasks;
using System.Windows;
using DrataRa.Helpers.Services;
using DrataRa.Properties;
using DrataRa.Services;

namespace DrataRa.ViewModels
{
    class SwitchToV2VersionViewModel : DesertViewModel
    {
        private readonly Interfaces.Views.IValneviaMessageBox _messageBox;
        private bool _isLoading;
        private bool _hasAcceptedConditions;

        public SwitchToV2VersionViewModel()
        {
            // The warning box comes from the dependency injector, while the close and restart
            // notices use the WPF MessageBox directly.
            _messageBox = DrataRaDependencyInjector.Instance.Resolve<Interfaces.Views.IValneviaMessageBox>();
        }

        public SimpleCommand NotUpdateCommand => new(NotUpdateAndSaveChoice);
        public SimpleCommand UpdateCommand => new(UpdateAndShowNextStep);
        public SimpleCommand CloseAppCommand => new(CloseApplication);
        public bool IsLoading { get => _isLoading; set => ChangeProperty(ref _isLoading, value); }

        public bool HasAcceptedConditions { get => _hasAcceptedConditions; set => ChangeProperty(ref _hasAcceptedConditions, value); }

        private void ShowErrorIfUserDidntAcceptConditions()
        {
            _messageBox.ShowWarningMessage(AppResources4.WarningPleaseValidCheckBeforeSwitchToVersion2);
        }

        private void NotUpdateAndSaveChoice()
        {
            // Without the checkbox ticked, the warning is shown and nothing else happens.
            if (!HasAcceptedConditions)
            {
                ShowErrorIfUserDidntAcceptConditions();
            }
            else
            {
                _ = MessageBox.Show(AppResources4.AppWillBeClosedWhileYouDontWant2x, AppResources4.AppWillClose, MessageBoxButton.OK, MessageBoxImage.Warning);
                CloseApplication();
            }
        }

        private async Task UpdateAndShowNextStep()
        {
            if (!HasAcceptedConditions)
            {
                ShowErrorIfUserDidntAcceptConditions();
            }
            else
            {
                // On success IsLoading stays true because the application restarts. It is reset
                // only on the error path.
                IsLoading = true;

                var userSwitchResponse = await DrataRaWebApiService.Instance.SwitchVersion();
                // A blank Errors value means the switch was accepted.
                if (string.IsNullOrWhiteSpace(userSwitchResponse.Errors))
                {
                    _ = MessageBox.Show(AppResources4.AppWillBeRestartToUse2x, AppResources4.AppWillRestart, MessageBoxButton.OK, MessageBoxImage.Information);
                    DrataRa.Helpers.Utilities.ApplicationUtility.Restart();
                }
                else
                {
                    _messageBox.ShowWarningMessage(userSwitchResponse.Errors ?? AppResources.WebApiGenericError);
                    IsLoading = false;
                }
            }
        }

        private async Task CloseApplication()
        {
            // Order: close the popup, await the async closing handlers, run the synchronous
            // closing notification, then shut down WPF.
            PopupUtility.ClosePopup();
            await ApplicationNotificationCenter.ApplicationClosingAsync();
            ApplicationNotificationCenter.ApplicationClosing();
            Application.Current.Shutdown();
        }
    }
}
