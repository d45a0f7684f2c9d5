/*
 * Runs the activation dialogs in sequence and reports whether the product ended up activated.
 * ActivationWindow is shown modally first, and the flags its ActivationViewModel sets then pick
 * the next step. One step is the code-entry window, whose events are checked by
 * ActivationCodeViewModel. The other is the offline activation window. A failed code entry starts
 * the whole sequence over.
 */
using SyviVia.Enums;
using SeltaVel;
using System.Windows;
using DrataRa.Enums;
using DrataRa.Views.Activation;

namespace DrataRa.ViewModels.Activation
{
    internal class ActivationManager
    {
        /// <summary>
        /// Static, so it spans recursive and later calls; it is cleared on the first call and in
        /// this code is only written to the debug log.
        /// </summary>
        private static bool _firstRequest = true;

        public static bool ShowActivationForms(bool isFirstUser = false, UserLoginType userLoginType = UserLoginType.First_User)
        {
            ValneviaLogger.WriteDebugLog("ACTIVATION MANAGER INIT...");
            ValneviaLogger.WriteDebugLog($"Is first request: {_firstRequest}");

            var isActivated = false;
            var model = new ActivationWindow(isFirstUser, userLoginType);
            var viewModel = new ActivationViewModel(isFirstUser, userLoginType == UserLoginType.Log_Again_User);
            viewModel.OnClosingView += model.CloseWindow;
            model.DataContext = viewModel;

            _firstRequest = false;

            // ShowDialog returns bool?; a null result leaves isActivated false.
            if (model.ShowDialog() is { } result)
            {
                isActivated = result;
            }

            if (viewModel.NeedToInsertCode)
            {
                var modelCode = new ActivationCodeWindow();
                var vmCode = new ActivationCodeViewModel();
                modelCode.DataContext = vmCode;
                modelCode.OnCompleteCode += vmCode.CheckCode;

                modelCode.Owner = Application.Current.MainWindow;
                isActivated = modelCode.ShowDialog() is true;

                if (!isActivated)
                {
                    // Restarts with default arguments (not first user, First_User login type), so
                    // it recurses until the user activates or closes the first window without
                    // asking for code entry.
                    isActivated = ShowActivationForms();
                }
            }

            // Checked after the code branch, so if both flags are set the offline result replaces
            // the code result.
            if (viewModel.NeedToActivateOffline)
            {
                isActivated = GetOfflineActivation();
            }

            return isActivated;
        }

        private static bool GetOfflineActivation()
        {
            var windowWizard = new OfflineActivationWindow
                               {
                                   Owner = Application.Current.MainWindow
                               };

            return windowWizard.ShowDialog() is true;
        }
    }
}
