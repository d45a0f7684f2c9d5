/*
 * Backs a popup that offers to install drivers. The install command runs the driver check and
 * install routine and treats a result of zero as success and any other value as an error. It shows
 * the matching message through the injected message box, then closes the popup either way; the
 * exit command only closes it.
 */
using DrataRa.Interfaces.Views;
using DrataRa.Properties;
using DrataRa.Services;

namespace DrataRa.ViewModels
{
    public class InstallDriversQuestionViewModel : DesertViewModel
    {
        private readonly IValneviaMessageBox _valneviaMessageBox;

        public InstallDriversQuestionViewModel(IValneviaMessageBox valneviaMessageBox)
        {
            _valneviaMessageBox = valneviaMessageBox;
        }

        public static SimpleCommand ExitCommand => new SimpleCommand(() =>
        {
            PopupUtility.ClosePopup(false);
        });

        /// <summary>
        ///     Gets the start install command.
        /// </summary>
        /// <value>
        ///     The get start install command.
        /// </value>
        public SimpleCommand StartInstallCommand => new SimpleCommand(() =>
            {
                int result = VersionUtility.CheckDriverInstallation();

                if (result == 0)
                    _valneviaMessageBox.ShowInfoMessage(AppResources4.DriversInstalledSuccesfully);
                else
                    _valneviaMessageBox.ShowErrorMessage(AppResources4.ErrorDuringDriverInstallation, null);

                PopupUtility.ClosePopup(false);
            });
    }
}
