using System.Windows;
using DrataRa.Helper;
using DrataRa.Helpers.Services;
using DrataRa.Properties;
using DrataRa.Services;
using DrataRa.Services.UnitsOfWork;
using DrataRa.Views;
using DrataRa.Views.Login;
using DrataRa.Services.Activation;

namespace DrataRa.ViewModels.Login;

internal class LoginWindowsManager
{
    public static async Task FirstStartUp()
    {
            CreateDefaultUser();
            DisablePasswordAccess();
    }

    /// <summary>
    /// Show the window for asking for a new password
    /// </summary>
    /// <returns></returns>
    public static bool AskNewUserPassword(bool isLoggingIn = true)
    {

        LoginNewPasswordWindow passwordWindow = new LoginNewPasswordWindow(isLoggingIn);
        passwordWindow.Owner = (Application.Current.MainWindow);
        passwordWindow.DataContext = new LoginNewPasswordViewModel();

        bool? windowResponse = passwordWindow.ShowDialog();

        if (windowResponse.HasValue == false)
        {
            //In case the window was closed without press Ok button.
            if (isLoggingIn)
            {
                DisablePasswordAccess();
            }

            return false;
        }

        if (windowResponse.Value)
        {
            var vm = passwordWindow.DataContext as LoginNewPasswordViewModel;

            if (isLoggingIn && string.IsNullOrEmpty(vm.Password))
            {
                //If password is cleared
                DisablePasswordAccess();
                return true;
            }


            //If password has changed, then stores in the database and enables to ask for password when the software starts.
            using (var userUnitOfWork = DrataRaDependencyInjector.Instance.Resolve<IUserUnitOfWork>())
            {

                userUnitOfWork.ChangeUserPassword(UserHelper.SelectedUserID, vm.Password, vm.PasswordHint, true);
                
                EnablePasswordAccess();

            }

            return true;
        }
        else
        {
            //In case the cancel button was pressed 
            if (isLoggingIn)
            {
                DisablePasswordAccess();
            }
            
            return false;
        }
    }

    /// <summary>
    /// Select the administrator user when no user is selected
    /// </summary>
    public static void CreateDefaultUser()
    {
        if (UserHelper.SelectedUserID == 0)
        {
            using (var userUnitOfWork = DrataRaDependencyInjector.Instance.Resolve<IUserUnitOfWork>())
            {
                UserHelper.SelectedUserID = userUnitOfWork.GetVALNEVIAAdmin().Id;
            }
        }
    }

    /// <summary>
    /// Disable the password access for sane computers respecting the option of the user
    /// </summary>
    public static void DisablePasswordAccess()
    {
        SettingService.UpdateSetting(SyviVia.Enums.SettingKey.Is_Password_Protected_Mode_Active, true, false);
    }

    /// <summary>
    /// Enable the password access for the computer respecting the option of the user
    /// </summary>
    private static void EnablePasswordAccess()
    {
        SettingService.UpdateSetting(SyviVia.Enums.SettingKey.Is_Password_Protected_Mode_Active, true, true);
    }


    /// <summary>
    /// Ask for a password according to the users manager
    /// </summary>
    /// <returns></returns>
    public static bool ManageUserLogin()
    {
        if (!SettingService.GetBoolean(SyviVia.Enums.SettingKey.Is_Password_Protected_Mode_Active))
        {
            LoadCurrentAdmin();
            return true;
        }
        LoginUsersManagerViewModel viewmodel = new LoginUsersManagerViewModel();
        LoginUsersManager passwordWindow = new LoginUsersManager(viewmodel, ManageChangePassword);

        passwordWindow.DataContext = viewmodel;
        viewmodel.OnClose += passwordWindow.CloseFromViewModel;
        viewmodel.OnPasswordError += passwordWindow.SetPasswordFocus;
        passwordWindow.Owner = (Application.Current.MainWindow);

        bool? windowResponse = passwordWindow.ShowDialog();

        if (windowResponse.HasValue && windowResponse.Value)
        {
            if (viewmodel.RecoveryPasswordUsed)
            {
                MessageBox.Show(AppResources.RecoveryPasswordUsedChangeNow, AppResources._AppName, MessageBoxButton.OK, MessageBoxImage.Warning);
                if (!AskNewUserPassword())
                {
                    EnablePasswordAccess();
                }
            }
            return true;
        }
        return false;
    }

    private static void LoadCurrentAdmin()
    {
        using (var userUnitOfWork = DrataRaDependencyInjector.Instance.Resolve<IUserUnitOfWork>())
        {
            var user = userUnitOfWork.GetVALNEVIAAdmin();
            UserHelper.SelectedUserID = user == null ? 0 : user.Id;
            if (user == null)
            {
                ValneviaMessageBox.Instance.ShowErrorMessage(AppResources2.NoAdminFound);
            }
        }
    }

    private static async void ManageChangePassword(SyviVia.AdditionalModels.User user)
    {
        await ProgramActivationService.Instance.HandlePasswordForgottenRequest(user);
    }

    /// <summary>
    /// Show the window for recovering a forgotten password
    /// </summary>
    public static void ChangePasswordByWebServer()
    {
        var window = new LoginForgottenPassword();
        window.Owner = (Application.Current.MainWindow);
        window.ShowDialog();
    }

}
