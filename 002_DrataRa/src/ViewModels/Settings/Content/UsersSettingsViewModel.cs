/*
 * Backs the user management and password-protection page. One long-lived IUserUnitOfWork, resolved
 * at construction, serves user-list loading and every UsersSettingsManager instance. Add, modify
 * and delete each resolve a short-lived unit of work: a network login unit of work in the Net
 * version, and the local user unit of work otherwise. After each of these operations
 * LoadUsersAsync reloads the list, raises OnUsersChanged and recomputes ViewEnabled. IsLoading is
 * the shared busy flag, and OnViewUnloaded waits for it to clear before disposing the shared unit
 * of work.
 */
using SyviVia.AdditionalModels;
using SyviVia.Enums;
using BradeRio;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using DrataRa.Interfaces.UnitsOfWork.Net;
using DrataRa.Interfaces.UnitsOfWork.Net.Enum;
using DrataRa.Properties;
using DrataRa.Services;
using DrataRa.ViewModels.Login;
using DrataRa.ViewModels.Settings.Content.UsersManager;
using DrataRa.Views;
using DrataRa.Services.UnitsOfWork;

namespace DrataRa.ViewModels.Settings.Content
{
    internal class UsersSettingsViewModel : DesertViewModel
    {
        /// <summary>
        /// Chosen once at construction from the version; the setter raises no change notification.
        /// </summary>
        private string _titleText = VersionUtility.IsNetVersion ? AppResources.Users : AppResources.PasswordProtection;
        private bool _isLoading;
        private bool _viewEnabled;
        /// <summary>
        /// The stored protection flag and the admin flag are read once when the view model is
        /// created.
        /// </summary>
        private bool _isPasswordProtected = DrataRa.Helpers.Services.SettingService.GetBoolean(SettingKey.Is_Password_Protected_Mode_Active);
        private bool _isAdmin = DrataRa.Helpers.Services.UserService.Instance.User.IsSuperUser;
        private List<SyviVia.AdditionalModels.User> _users;
        /// <summary>
        /// Shared by LoadUsers and UserManager for the view model's lifetime, and disposed in
        /// OnViewUnloaded.
        /// </summary>
        private IUserUnitOfWork _unitOfWork = DrataRa.DrataRaDependencyInjector.Instance.Resolve<IUserUnitOfWork>();
        /// <summary>
        /// Raised after every completed LoadUsersAsync, once Users holds the fresh list.
        /// </summary>
        public event Action OnUsersChanged;

        public RelayCommand ModifyUserCommand => new(ModifyUser);

        public RelayCommand DeleteUserCommand => new(DeleteUser);

        public SimpleCommand AddUserCommand => new(AddUser);

        public bool IsValneviaSpiroNetVersion => VersionUtility.IsNetVersion;

        public bool IsLoading
        {
            get => _isLoading;
            set => ChangeProperty(ref _isLoading, value);
        }

        public bool ViewEnabled
        {
            get => _viewEnabled;
            set => ChangeProperty(ref _viewEnabled, value);
        }

        public string TitleText
        {
            get => _titleText;
            set { _titleText = value; }
        }

        /// <summary>
        /// In the Net version IsPasswordProtected is always true, so this always shows the active
        /// text there.
        /// </summary>
        public string ActivatedText => IsPasswordProtected ? AppResources.Activate : AppResources.NotActive;

        public bool IsPasswordProtected
        {
            // The Net version always reports protection as on, whatever the stored flag says.
            get => VersionUtility.IsNetVersion || _isPasswordProtected;
            set
            {
                if (value == _isPasswordProtected) return;
                // Turning protection off requires the current user's password. A cancelled prompt
                // leaves everything unchanged, and a wrong password shows an error and returns
                // before anything is saved.
                if (_isPasswordProtected)
                {
                    string message = ConfigResources.InsertUserPassword;
                    if (UserManager.EnablePasswordRequest(message, out var password))
                    {
                        // Sets the backing field directly, so no change notification is raised for
                        // the start of the check.
                        _isLoading = true;
                        using var unitOfWork = DrataRaDependencyInjector.Instance.Resolve<IUserUnitOfWork>();
                        // .Result blocks the calling thread until the password check completes.
                        if (unitOfWork.CheckUserPassword(UserHelper.SelectedUserID, password).Result == UserLoginResult.Wrong_Password)
                        {
                            ValneviaMessageBox.Instance.ShowErrorMessage(ConfigResources.WrongPasswordRetryPlease);
                            IsLoading = false;
                            return;
                        }
                        IsLoading = false;
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    // Turning protection on first asks for a new password; cancelling returns
                    // before the setting is saved, and success reloads the user list
                    // synchronously.
                    if (!LoginWindowsManager.AskNewUserPassword(false)) return;
                    Users = LoadUsers();
                }

                // Reached only after the checks above pass: the setting is persisted, then both
                // the flag and ActivatedText are notified.
                DrataRa.Helpers.Services.SettingService.UpdateSetting(SettingKey.Is_Password_Protected_Mode_Active, true, value);
                ChangeProperty(ref _isPasswordProtected, value);
                NotifyPropertyChanged(nameof(this.ActivatedText));
            }
        }

        public bool IsAdmin
        {
            get => _isAdmin;
            set => ChangeProperty(ref _isAdmin, value);
        }

        public override async void OnViewUnloaded()
        {
            base.OnViewUnloaded();
            // async void, so the caller continues after the first await; polling every 50 ms keeps
            // the shared unit of work alive until no operation reports loading.
            while (this.IsLoading)
            {
                // we wait that possible things are operated before exiting
                await Task.Delay(50);
            }
            _unitOfWork?.Dispose();
        }

        /// <summary>
        /// Each access creates a new manager around the shared unit of work.
        /// </summary>
        private UsersSettingsManager UserManager => new(this._unitOfWork);

        private void DeleteUser(object obj)
        {
            var user = obj as SyviVia.AdditionalModels.User;

            var message = string.Format(ConfigResources.DeleteUserQuestion, user.Username);
            // The confirmation and the delete run inside a delegate queued on the dispatcher, so
            // DeleteUser itself returns immediately.
            var action = new Func<Task>(async () =>
            {
                if (ValneviaMessageBox.Instance.AskForConfirmationDialog(message) == true)
                {
                    this.IsLoading = true;
                    // Invoke returns the Task produced by the inner delegate, and awaiting it
                    // makes the reload below wait until the delete finishes.
                    await Application.Current.Dispatcher.Invoke(new Func<Task>(async () =>
                    {
                        if (VersionUtility.IsNetVersion)
                        {
                            var result = await DrataRaDependencyInjector.Instance.Resolve<INetLoginUserUnitOfWork>().DeleteUserAsync(user.Username);
                            ManageDeleteUserResult(result);
                        }
                        else
                        {
                            // Locally, deletion marks the user as deleted and updates it rather
                            // than removing it. For an admin, its Id and CreatorId are then passed
                            // to UpdateChildrenUserToNewCreator.
                            user.Deleted = true;
                            var unitOfWork = DrataRaDependencyInjector.Instance.Resolve<IUserUnitOfWork>();
                            try
                            {
                                unitOfWork.UpdateUser(user);
                                if (user.UserType == UserType.Admin) await unitOfWork.UpdateChildrenUserToNewCreator(user.Id, user.CreatorId);
                            }
                            finally
                            {
                                unitOfWork?.Dispose();
                            }
                        }
                    }));
                    await LoadUsersAsync();
                    IsLoading = false;
                }
            });
            Application.Current.Dispatcher.BeginInvoke(action);
        }

        private async void AddUser()
        {
            // A cancelled dialog returns before IsLoading is set, so nothing is saved or reloaded.
            if (!this.UserManager.NewUser(out var user)) return;

            this.IsLoading = true;
            // Task.Run with a Func<Task> waits for the inner async work itself, so LoadUsersAsync
            // runs only after the save completes.
            await Task.Run(VersionUtility.IsNetVersion ? 
                new Func<Task>(async () =>
                {
                    var result = await DrataRaDependencyInjector.Instance.Resolve<INetLoginUserUnitOfWork>().AddNewUserAsync(user.Username, user.Password, user.PasswordHint, false);
                    ManageAddNewUserResult(result);
                }) 
                : 
                new Func<Task>(async () =>
                {
                    var unitOfWork = DrataRaDependencyInjector.Instance.Resolve<IUserUnitOfWork>();
                    try
                    {
                        // The user is saved first, then its password and hint are set through
                        // ChangeUserPassword with user.Id.
                        unitOfWork.SaveNewUser(user);
                        await unitOfWork.ChangeUserPassword(user.Id, user.Password, user.PasswordHint, true);
                    }
                    finally
                    {
                        unitOfWork?.Dispose();
                    }
                }));
            await LoadUsersAsync();
            this.IsLoading = false;
        }

        private async void ModifyUser(object obj)
        {
            var user = obj as SyviVia.AdditionalModels.User;

            // An empty string means the password was not changed; the hint starts as the current
            // one so an unchanged hint is resent as is.
            string newPassword = "";
            string newPasswordHint = user.PasswordHint;

            if (this.UserManager.EditUser(user, ref newPassword, ref newPasswordHint))
            {
                this.IsLoading = true;
                await Task.Run(VersionUtility.IsNetVersion ? 
                    new Func<Task>(async () =>
                    {
                        // In the Net version only the password is sent, so with no new password
                        // nothing is sent and no message is shown.
                        if (string.IsNullOrEmpty(newPassword)) return;
                        var result = await DrataRaDependencyInjector.Instance.Resolve<INetLoginUserUnitOfWork>().ChangeUserPasswordAsync(user.Username, null, newPassword, newPasswordHint, false);
                        ManageChangePasswordResult(result);
                    }) 
                    : 
                    new Func<Task>(async () =>
                    {
                        var userUnitOfWork = DrataRaDependencyInjector.Instance.Resolve<IUserUnitOfWork>();
                        try
                        {
                            // Locally the edited user is always updated, and the password only
                            // when a new one was entered.
                            userUnitOfWork.UpdateUser(user);
                            if (!string.IsNullOrEmpty(newPassword))
                                await userUnitOfWork.ChangeUserPassword(user.Id, newPassword, newPasswordHint, true);
                        }
                        finally
                        {
                            userUnitOfWork?.Dispose();
                        }
                    }));
                await LoadUsersAsync();
                this.IsLoading = false;
            }
        }

        #region Users and permissions

        public List<SyviVia.AdditionalModels.User> Users
        {
            get
            {
                // The first read loads synchronously on the calling thread; the setter raises no
                // change notification, so listeners rely on OnUsersChanged.
                if (_users == null)
                {
                    _users = LoadUsers();
                }
                return _users;
            }
            set => _users = value;
        }

        private List<SyviVia.AdditionalModels.User> LoadUsers()
        {
            // When called from LoadUsersAsync, this clears IsLoading as soon as the fetch returns,
            // before the outer method clears it again.
            this.IsLoading = true;
            var users = _unitOfWork.GetAllUsers();
            this.IsLoading = false;

            return users;
        }

        public async Task LoadUsersAsync()
        {
            this.IsLoading = true;
            // The fetch runs off the UI thread. The event is raised and the admin check runs
            // afterwards, in that order, against the new list.
            await Task.Run(() =>
            {
                Users = LoadUsers();
            });
            IsLoading = false;
            OnUsersChanged?.Invoke();
            // The return value is ignored here; the call is made to recompute ViewEnabled.
            IsCurrentUserAdmin();
        }

        public bool IsCurrentUserAdmin()
        {
            if (this.Users == null) return false;
            // SingleOrDefault throws if more than one user has the selected id. If no user
            // matches, the method returns false and leaves ViewEnabled unchanged.
            var user = Users.SingleOrDefault(u => u.Id == UserHelper.SelectedUserID);
            if (user == null) return false;

            // In the Net version any found user enables the view; locally only an admin or super
            // user does. The return value uses the admin-or-super-user rule in both versions.
            if (VersionUtility.IsNetVersion)
            {
                ViewEnabled = true;
            }
            else
            {
                ViewEnabled = (user.UserType == UserType.Admin || user.IsSuperUser);
            }

            return (user.UserType == UserType.Admin || user.IsSuperUser);
        }
        #endregion

        private void ManageAddNewUserResult(AddNewUserResult addUserResult)
        {
            string errorMessage = null;
            // Success shows an info message and returns. Each listed failure selects its text for
            // the auto-closing error, and any value not listed reaches the error box with a null
            // message.
            switch (addUserResult)
            {
                case AddNewUserResult.UserAdded:
                    ValneviaMessageBox.Instance.ShowInfoMessage(AppResources4.ValneviaSpiroNetUserAdded);
                    return;
                case AddNewUserResult.AlreadyExistingUser:
                    errorMessage = AppResources4.ValneviaSpiroNetUserAlreadyExisting;
                    break;
                case AddNewUserResult.AlreadyExistingUserButDeleted:
                    errorMessage = AppResources4.ValneviaSpiroNetUserAlreadyExistingButDeleted;
                    break;
                case AddNewUserResult.DbSavingErrors:
                    errorMessage = AppResources4.DbSavingErrorAccessDenied;
                    break;
            }
            ValneviaMessageBox.Instance.ShowAutoClosingErrorMessage(errorMessage);
        }

        private void ManageChangePasswordResult(NetUserChangePasswordResult changePasswordResult)
        {
            string errorMessage = null;
            // Same pattern as the add result: only PasswordChanged shows an info message, and
            // every other path ends in the auto-closing error.
            switch (changePasswordResult)
            {
                case NetUserChangePasswordResult.PasswordChanged:
                    ValneviaMessageBox.Instance.ShowInfoMessage(AppResources4.ValneviaSpiroNetUserPasswordChanged);
                    return;
                case NetUserChangePasswordResult.UserNotFound:
                    errorMessage = AppResources4.ValneviaSpiroNetUserNotFound;
                    break;
                case NetUserChangePasswordResult.PasswordMismatch:
                    errorMessage = AppResources4.ValneviaSpiroNetUserWrongPassword;
                    break;
                case NetUserChangePasswordResult.DbSavingErrors:
                    errorMessage = AppResources4.DbSavingErrorAccessDenied;
                    break;
            }
            ValneviaMessageBox.Instance.ShowAutoClosingErrorMessage(errorMessage);
        }

        private void ManageDeleteUserResult(DeleteUserResult deleteUserResult)
        {
            string errorMessage = null;
            // Same pattern again: UserDeleted shows an info message, and the other listed results
            // map to their own error texts.
            switch (deleteUserResult)
            {
                case DeleteUserResult.UserDeleted:
                    ValneviaMessageBox.Instance.ShowInfoMessage(AppResources4.ValneviaSpiroNetUserDeleted);
                    return;
                case DeleteUserResult.UserAlreadyDeleted:
                    errorMessage = AppResources4.ValneviaSpiroNetUserAlreadyDeleted;
                    break;
                case DeleteUserResult.UserNotFound:
                    errorMessage = AppResources4.ValneviaSpiroNetUserNotFound;
                    break;
                case DeleteUserResult.DbSavingErrors:
                    errorMessage = AppResources4.DbSavingErrorAccessDenied;
                    break;
            }
            ValneviaMessageBox.Instance.ShowAutoClosingErrorMessage(errorMessage);
        }
    }
}
