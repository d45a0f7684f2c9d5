/*
 * Backs a popup that offers to remove an earlier installed product by its installer product code
 * and, when needed, to install drivers afterwards. The uninstall runs the Windows Installer
 * command line, waits for it to exit and reports the result. This popup is replaced by the driver
 * question only when drivers are missing. The don't-ask-again choice is stored as the inverse of
 * the property and negated again on read.
 */
using System.Diagnostics;
using SyviVia.Enums;
using DrataRa.Helpers.Services;
using DrataRa.Interfaces.Views;
using DrataRa.Properties;
using DrataRa.Services;
using DrataRa.Views;
using static ValneviaUtilities.InstalledProgramUtility;
using DrataRa.Enums;

namespace DrataRa.ViewModels
{
    public class UninstalValneviaSpiro1xQuestionViewModel : DesertViewModel
    {
        private readonly IValneviaMessageBox _valneviaMessageBox;

        private readonly string _productCode;

        private bool _doNotAskAgain = !SettingService.GetBoolean(SettingKey.Ask_For_MIRSPIRO_DELETION);

        /// <summary>
        ///     Initializes a new instance of the UninstalValneviaSpiro1xQuestionViewModel class.
        /// </summary>
        public UninstalValneviaSpiro1xQuestionViewModel(string productCode)
        {
            _productCode = productCode;
            // The message box is resolved from the container here instead of being passed in.
            _valneviaMessageBox = DrataRaDependencyInjector.Instance.Resolve<IValneviaMessageBox>();
        }

        public bool DoNotAskAgain
        {
            get => _doNotAskAgain;
            set
            {
                ChangeProperty(ref _doNotAskAgain, value);
                SettingService.UpdateSettingAsync(SettingKey.Ask_For_MIRSPIRO_DELETION, true,
                    !value);
            }
        }

        /// <summary>
        ///     Gets the check command.
        /// </summary>
        public SimpleCommand CheckCommand => new SimpleCommand(() =>
        {
            DoNotAskAgain = !DoNotAskAgain;
        });

        public static SimpleCommand ExitCommand => new SimpleCommand(() =>
        {
            PopupUtility.ClosePopup(false);
        });

        /// <summary>
        ///     Gets the start uninstall command.
        /// </summary>
        /// <value>
        ///     The get start uninstall command.
        /// </value>
        public SimpleCommand StartUninstallCommand => new SimpleCommand(() =>
            {
                using Process process = new Process
                {
                    StartInfo = new ProcessStartInfo
                    { 
                        FileName = "MsiExec.exe",
                        ArgumentList = { "/x", _productCode ?? string.Empty, "/passive" },
                    }
                };
                // ArgumentList passes each item as a separate argument: /x removes the product and
                // /passive shows progress without prompts. A null product code is passed as an
                // empty argument.
                process.Start();
                // WaitForExit blocks the calling thread until the installer finishes, so the exit
                // code read below is final.
                process.WaitForExit();
                // Only exit code 0 counts as success; any other code is reported as an error.
                if (process.ExitCode == 0)
                    _valneviaMessageBox.ShowInfoMessage(AppResources4.ValneviaSpiroSuccesfullyRemoved);
                else
                    _valneviaMessageBox.ShowErrorMessage(AppResources4.ErrorDuringValneviaSpiroDeletion, null);
                // When drivers are already installed, the popup stays open after the message.
                if (AreValneviaDriversInstalled(out _) == false)
                {
                    PopupUtility.ClosePopup(false);
                    PopupUtility.ShowNewPopup(
                        new InstallDriversQuestionUserControl(), PopupType.GENERAL_POPUP);
                }
            });
    }
}
