/*
 * Backs a login form for the network account. The constructor pre-fills the username from the
 * stored StartupSettings row. The check command validates both fields, then logs in through
 * INetLoginUserUnitOfWork. On access granted it records the user id in UserHelper, stores the
 * username unless it is the super admin's, and raises OnClosingView. Other login outcomes are
 * turned into a message box. The hint command fetches the stored password hint for the typed
 * username and shows it under the form. FormActive and IsLoading are lowered while work runs and
 * restored in finally blocks.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using DrataRa.Interfaces.UnitsOfWork.Net;
using DrataRa.Interfaces.UnitsOfWork.Net.Enum;
using DrataRa.Properties;
using PelnoRia.DbContexts;
using PelnoRia.Models;

namespace DrataRa.ViewModels.UserManagement
{
    internal class ValneviaSpiroNetCredentialsViewModel : DesertViewModel
    {
        private bool _isLoading;
        private bool _isButtonEnabled;
        private bool _isHintVisible;
        private bool _formActive = true;
        private string _netPassword = string.Empty;
        private string _passwordHint = string.Empty;
        private string _netUsername = string.Empty;

        /// <summary>
        /// Raised only with true, after a successful login.
        /// </summary>
        public event Action<bool> OnClosingView;

        public AsyncCommand CheckValneviaSpiroNetCredentialsCommand => new AsyncCommand(CheckValneviaSpiroNetCredentials, null);

        public SimpleCommand PasswordLostCommand => new SimpleCommand(new Action(PasswordLost));

        /// <summary>
        /// Wraps an async method, unlike PasswordLostCommand, which wraps a plain Action.
        /// </summary>
        public SimpleCommand HintCommand => new SimpleCommand(new Func<Task>(ShowHint));

        public bool FormActive
        {
            get => _formActive;
            set => this.ChangeProperty(ref _formActive, value, "FormActive");
        }

        public bool IsLoading
        {
            get => _isLoading;
            set => this.ChangeProperty(ref _isLoading, value, "IsLoading");
        }

        public bool IsButtonEnabled
        {
            get => _isButtonEnabled;
            set => this.ChangeProperty(ref _isButtonEnabled, value, "IsButtonEnabled");
        }

        public bool IsHintVisible
        {
            get => _isHintVisible;
            set => this.ChangeProperty(ref _isHintVisible, value, "IsHintVisible");
        }

        public string NetPassword
        {
            get => _netPassword;
            set
            {
                if (value != _netPassword)
                {
                    this.ChangeProperty(ref _netPassword, value, "NetPassword");
                    // The button needs both fields filled. Each setter tests its own new value
                    // against the other field.
                    IsButtonEnabled = !string.IsNullOrEmpty(value) && !string.IsNullOrEmpty(NetUsername);
                }
            }
        }

        public string PasswordHint
        {
            get => _passwordHint;
            set
            {
                if (value != _passwordHint)
                {
                    this.ChangeProperty(ref _passwordHint, value, "PasswordHint");
                    IsHintVisible = !string.IsNullOrWhiteSpace(value);
                }
            }
        }

        public string NetUsername
        {
            get => _netUsername;
            set
            {
                if (value != _netUsername)
                {
                    this.ChangeProperty(ref _netUsername, value, "NetUsername");
                    IsButtonEnabled = !string.IsNullOrEmpty(value) && !string.IsNullOrEmpty(NetPassword);
                    // Changing the username clears any shown hint, and through the PasswordHint
                    // setter this also hides it.
                    PasswordHint = string.Empty;
                }
            }
        }

        /// <summary>
        /// With no stored row or a null name the field stays empty. The setter then ignores the
        /// unchanged value and the button stays disabled.
        /// </summary>
        public ValneviaSpiroNetCredentialsViewModel()
        {
            using (var startupDbContext = new StartupDbContext())
            {
                StartupSetting setting = startupDbContext.StartupSettings.FirstOrDefault();
                NetUsername = setting?.ValneviaSpiroUserName ?? string.Empty;
            }
        }

        private void PasswordLost()
        {
            IsLoading = true;
            MessageBox.Show(AppResources4.ValneviaSpiroNetAskAdministrator, "ValneviaSpiro Net");
            IsLoading = false;
        }

        private async Task CheckValneviaSpiroNetCredentials()
        {
            FormActive = false;
            // A second call while a check is running returns at once.
            if (IsLoading)
            {
                return;
            }
            IsLoading = true;
            try
            {
                if (AllFieldsValid())
                {
                    if (await UserLoginAsync())
                    {
                        var loginUnitOfWork = DrataRaDependencyInjector.Instance.Resolve<INetLoginUserUnitOfWork>();
                        // The super admin name is never written to the settings. The view still
                        // closes for that account.
                        if (!NetUsername.Equals(loginUnitOfWork.GetSuperAdminUserName()))
                        {
                            await using (var startupDbContext = new StartupDbContext())
                            {
                                StartupSetting setting = startupDbContext.StartupSettings.FirstOrDefault();
                                // With no settings row nothing is stored, but the view still
                                // closes.
                                if (setting != null)
                                {
                                    setting.ValneviaSpiroUserName = NetUsername;
                                    startupDbContext.StartupSettings.Update(setting);
                                    await startupDbContext.SaveChangesAsync();
                                }
                            }
                        }
                        OnClosingView?.Invoke(true);
                    }
                }
            }
            finally
            {
                IsLoading = false;
                FormActive = true;
            }
        }

        private bool AllFieldsValid()
        {
            // An empty username shows the email prompt from AppResources, not AppResources4,
            // before the password is checked.
            if (string.IsNullOrEmpty(NetUsername))
            {
                MessageBox.Show(AppResources.TypeValidEmail, "ValneviaSpiro Net");
                return false;
            }
            if (string.IsNullOrEmpty(NetPassword))
            {
                MessageBox.Show(AppResources4.ValneviaSpiroNetPleaseGivePassword, "ValneviaSpiro Net");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Item1 of the result is the outcome and Item2 is the user id. The id is stored only when
        /// access is granted, and every other outcome goes to ManageLoginResultMessage.
        /// </summary>
        private async Task<bool> UserLoginAsync()
        {
            var loginResult = await DrataRaDependencyInjector.Instance.Resolve<INetLoginUserUnitOfWork>().UserLoginAsync(NetUsername, NetPassword);
            if (loginResult.Item1 == NetUserLoginResult.AccessGranted)
            {
                UserHelper.SelectedUserID = loginResult.Item2;
            }
            ManageLoginResultMessage(loginResult.Item1);
            return loginResult.Item1 == NetUserLoginResult.AccessGranted;
        }

        private async Task<string> GetUserPasswordHint()
        {
            return await DrataRaDependencyInjector.Instance.Resolve<INetLoginUserUnitOfWork>().GetPasswordHintByUserName(NetUsername);
        }

        /// <summary>
        /// AccessGranted returns silently. Any outcome not listed leaves message null, so nothing
        /// is shown.
        /// </summary>
        private void ManageLoginResultMessage(NetUserLoginResult loginResult)
        {
            string message = null;
            switch (loginResult)
            {
                case NetUserLoginResult.AccessGranted:
                    return;
                case NetUserLoginResult.PasswordMismatch:
                    message = AppResources4.UserFoundButWrongPassword;
                    break;
                case NetUserLoginResult.TooManyInstallations:
                    message = AppResources4.UserFoundButTooManyInstallations;
                    break;
                case NetUserLoginResult.PcInBlackList:
                    message = AppResources4.PcNotAllowdBecauseOfBlacklist;
                    break;
                case NetUserLoginResult.UserNotFoundAccessDenied:
                    message = AppResources4.UserNotFoundAccessDenied;
                    break;
                case NetUserLoginResult.ExpiredLicenceAccessDenied:
                    message = AppResources4.ExpiredLicenceAccessDenied;
                    break;
                case NetUserLoginResult.DbSavingErrorAccessDenied:
                    message = AppResources4.DbSavingErrorAccessDenied;
                    break;
            }
            if (message != null)
            {
                MessageBox.Show(message, "ValneviaSpiro Net");
            }
        }

        /// <summary>
        /// Waits 500 ms before the lookup. If the lookup throws, the finally block restores the
        /// form and the exception propagates without any message.
        /// </summary>
        private async Task ShowHint()
        {
            FormActive = false;
            IsLoading = true;
            string hint;
            try
            {
                await Task.Delay(500);
                hint = await GetUserPasswordHint();
            }
            finally
            {
                IsLoading = false;
                FormActive = true;
            }
            if (string.IsNullOrWhiteSpace(hint))
            {
                MessageBox.Show(AppResources4.NoPasswordHint, "ValneviaSpiro Net");
            }
            else
            {
                // For example, a stored hint of blue becomes the UserPasswordHint text followed by
                // 'blue' in quotes, and setting it makes the hint visible.
                PasswordHint = AppResources4.UserPasswordHint + " '" + hint + "'";
            }
        }
    }
}
