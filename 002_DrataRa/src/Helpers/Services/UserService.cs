using SyviVia;
using SyviVia.AdditionalModels;
using SyviVia.Enums;
using SyviVia.Extensions;
using BradeRio;
using SeltaVel;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using DrataRa.Interfaces.UnitsOfWork;
using DrataRa.Services.UnitsOfWork;
using DrataRa.ViewModels.User;
using PelnoRia.DbContexts;

namespace DrataRa.Helpers.Services
{
    internal class UserService : SettingService
    {
        public const string SuperAdminUserName = "MIRSPIRO";

        readonly IUserUnitOfWork _userUnitOfWork;
        UserViewModel _user;
        int _selectedUserId;
        private static UserService _instance;

        public UserService(IUserUnitOfWork userUnitOfWork)
        {
            _userUnitOfWork = userUnitOfWork;
        }

        internal static UserService Instance => _instance ?? (_instance = DrataRaDependencyInjector.Instance.Resolve<UserService>());

        /// <summary>
        /// Get the selected user
        /// </summary>
        internal UserViewModel User
        {
            get
            {
                if (_user == null || _selectedUserId != UserHelper.SelectedUserID)
                {
                    _selectedUserId = UserHelper.SelectedUserID;
                    var user = GetLoggedInUser();

                    var userViewModel = new UserViewModel
                    {
                        Password = user.Password,
                        PasswordHint = user.PasswordHint,
                        MustChangePassword = user.MustChangePassword,
                        Username = user.Username,
                        IsSuperUser = user.IsSuperUser,
                        UserType = user.UserType,
                        CreationDate = user.CreationDate
                    };

                    using (var unitOfWork = DrataRaDependencyInjector.Instance.Resolve<IUserConfigurationUnitOfWork>())
                        userViewModel.Settings = unitOfWork.GetUserSettings(_selectedUserId);

                    userViewModel.Id = user.Id;
                    _user = userViewModel;
                }

                return _user;
            }
            set => _user = value;
        }

        /// <summary>
        /// Gets user logged directly from context without timestamp saving.
        /// </summary>
        /// <returns>Returns <see cref="User"/> logged in user, creating the super administrator if none is found.</returns>
        SyviVia.AdditionalModels.User GetLoggedInUser()
        {
            SyviVia.AdditionalModels.User user;

            if (UserHelper.SelectedUserID != 0)
                user = _userUnitOfWork.GetUserById(_selectedUserId);
            else
                using (var unitOfWork = DrataRaDependencyInjector.Instance.Resolve<IUserUnitOfWork>())
                    user = unitOfWork.GetVALNEVIAAdmin();

            if (user == null)
            {
                user = new()
                {
                    Username = SuperAdminUserName,
                    Password = string.Empty,
                    UserType = UserType.User,
                    IsSuperUser = true,
                    CreationDate = DateTime.Now,
                    Settings = new List<UserSetting>()
                };

                SyviVia.Model.SaveActionResult result;

                using (var unitOfWork = DrataRaDependencyInjector.Instance.Resolve<IUserUnitOfWork>())
                    result = unitOfWork.SaveNewUser(user);

                user.Id = result.EntityId;

                UserHelper.SelectedUserID = user.Id;
            }

            _selectedUserId = user.Id;

            return user;
        }

        internal override void ResetSetting(SettingKey settingKey)
        {
            _userUnitOfWork.ResetToDefault(_selectedUserId, settingKey);
            User = null;
        }

        internal override async void ResetSettingAsync(SettingKey settingKey)
        {
            await ResetSettingAsyncTask(settingKey);
        }

        internal override async Task ResetSettingAsyncTask(SettingKey settingKey)
        {
            _userUnitOfWork.ResetToDefault(_selectedUserId, settingKey);
            User = null;
        }

        /// <summary>
        /// Checks whether a general setting value is set to default or not.
        /// </summary>
        /// <param name="settingKey">The general setting key.</param>
        internal override bool IsSettingDefaultValue(SettingKey settingKey)
        {
            GlobalSetting? setting;

            if (settingKey.IsRemoteSetting())
                using (var dbContext = GetRemoteDbContext())
                    setting = dbContext.GlobalSettings.SingleOrDefault(s => s.SettingKey == settingKey && s.UserId == UserHelper.SelectedUserID);
            else
                using (var dbContext = GetLocalDbContext())
                    setting = dbContext.GlobalSettings.SingleOrDefault(s => s.SettingKey == settingKey && s.UserId == UserHelper.SelectedUserID);

            return setting?.IsDefault ?? false;
        }

        /// <summary>
        /// Updates setting class property by the key passed as a parameter and with a generic class T.
        /// </summary>
        /// <param name="settingKey">The general setting key.</param>
        /// <param name="writeLog">If a log must be written</param>
        /// <param name="elements">One value with type T to correspond to the setting key passed as a parameter.</param>
        internal void UpdateUserSetting<T>(SettingKey settingKey, bool writeLog, params T[] elements)
        {
            var setting = CreateUserSetting(settingKey, elements);
            UpdateUserSettings(setting, writeLog);
        }
        /// <summary>
        /// Updates setting class property by the key passed as a parameter and with a generic class T.
        /// </summary>
        /// <param name="settingKey">The general setting key.</param>
        /// <param name="writeLog">If a log must be written</param>
        /// <param name="elements">One value with type T to correspond to the setting key passed as a parameter.</param>
        internal void UpdateUserSettingAsync<T>(SettingKey settingKey, bool writeLog, params T[] elements)
        {
            var setting = CreateUserSetting(settingKey, elements);
            UpdateUserSettingsAsync(setting, writeLog);
        }

        /// <summary>
        /// Updates the user
        /// </summary>
        /// <param name="setting">The <see cref="SyviVia.AdditionalModels.GlobalSetting"/> and <see cref="SyviVia.AdditionalModels.UserSetting"/> to save.</param>
        private void UpdateUserSettings(UserSetting setting, bool writeLog)
        {
            if (setting.SettingKey.IsGlobalSettingKey())
            {
                GlobalSettingService.Instance.UpdateGlobalSetting(setting.SettingKey, writeLog, setting.Value);
                return;
            }

            if (_selectedUserId == 0)
                _ = User;

            _userUnitOfWork.UpdateUser(_selectedUserId, new[] { setting });
            User = null;

        }
        /// <summary>
        /// Updates the user
        /// </summary>
        /// <param name="setting">The <see cref="SyviVia.AdditionalModels.GlobalSetting"/> and <see cref="SyviVia.AdditionalModels.UserSetting"/> to save.</param>
        private void UpdateUserSettingsAsync(UserSetting setting, bool writeLog)
        {
            if (setting.SettingKey.IsGlobalSettingKey())
            {
                GlobalSettingService.Instance.UpdateGlobalSettingAsyncTask(setting.SettingKey, writeLog, setting.Value);
                return;
            }

            if (_selectedUserId == 0)
                _ = User;

            _userUnitOfWork.UpdateUser(_selectedUserId, new[] { setting });
            User = null;
        }
        private UserSetting CreateUserSetting<T>(SettingKey settingKey, params T[] elements)
        {
            var setting = new UserSetting
            {
                Id = 0,
                SettingKey = settingKey,
                CreatorId = _selectedUserId,
                IsDefault = false,
                CreationDate = DateTime.Now
            };

            if (typeof(T) == typeof(string))
                setting.Value = string.Join(",", elements);
            else if (typeof(T) == typeof(byte))
                setting.Value = Convert.ToBase64String(elements as byte[]);
            else if (typeof(T) == typeof(DateTime))
                setting.Value = string.Join(",", elements.Cast<DateTime>().ToList().ConvertAll(e => e.ToString(ReferenceDateFormat, CultureInfo.InvariantCulture)));
            else
                setting.Value = string.Join(",", elements.ToList().ConvertAll(e => Convert.ToInt32(e))); //parametercodes and numeric setting
            return setting;
        }

        /// <summary>
        /// Retrieves user settings directly from the database without using pre-loaded user settings.
        /// </summary>
        /// <param name="settingKeys">Setting keys to retrieve from database</param>
        /// <returns>Dictionary mapping setting keys to their parameter codes</returns>
        internal Dictionary<SettingKey, List<ParameterCode>> GetUserSettingsFromDb(SettingKey[] settingKeys)
        {
            var result = new Dictionary<SettingKey, List<ParameterCode>>();

            if (settingKeys == null || settingKeys.Length == 0)
                return result;

            try
            {
                // Query settings directly from local database
                Dictionary<SettingKey, string?> settingValues;
                using (var localContext = GetLocalDbContext())
                {
                    settingValues = localContext.GlobalSettings
                        .Where(s => settingKeys.Contains(s.SettingKey) && s.UserId == UserHelper.SelectedUserID)
                        .ToDictionary(s => s.SettingKey, s => s.Value);
                }

                // Parse each setting
                foreach (var key in settingKeys)
                {
                    try
                    {
                        string? value;
                        if (settingValues.TryGetValue(key, out var dbValue))
                            value = dbValue ?? key.GetDefaultValue();
                        else
                            value = key.GetDefaultValue();

                        result[key] = ParseParameterCodes(value);
                    }
                    catch (Exception ex)
                    {
                        ValneviaExceptionHandler.ManageException(new Exception($"Error parsing setting {key}.", ex), false, false);
                        result[key] = new List<ParameterCode>();
                    }
                }
            }
            catch (Exception ex)
            {
                ValneviaExceptionHandler.ManageException(new Exception("Error retrieving user settings from database.", ex), false);
            }

            return result;
        }

        /// <summary>
        /// Batch updates multiple user settings in a single database operation.
        /// </summary>
        /// <param name="settings">Dictionary of setting keys to parameter code arrays</param>
        internal void UpdateMultipleUserSettings(Dictionary<SettingKey, ParameterCode[]> settings)
        {
            if (settings == null || settings.Count == 0)
                return;

            try
            {
                // Ensure user is initialized
                if (_selectedUserId == 0)
                {
                    try
                    {
                        _ = User; // Initialize user
                    }
                    catch (Exception ex)
                    {
                        ValneviaExceptionHandler.ManageException(new Exception("Error initializing user for settings update.", ex), false);
                        return;
                    }

                    if (_selectedUserId == 0)
                    {
                        ValneviaExceptionHandler.ManageException(new InvalidOperationException("Cannot update user settings without a selected user."), false);
                        return;
                    }
                }

                // Create user setting objects for all settings
                var userSettings = new List<UserSetting>();

                foreach (var kvp in settings)
                {
                    try
                    {
                        var key = kvp.Key;
                        var values = kvp.Value;

                        if (values == null || values.Length == 0)
                            continue;

                        var setting = new UserSetting
                        {
                            Id = 0,
                            SettingKey = key,
                            CreatorId = _selectedUserId,
                            IsDefault = false,
                            CreationDate = DateTime.Now,
                            Value = string.Join(",", values.Select(p => (int)p))
                        };

                        userSettings.Add(setting);
                    }
                    catch (Exception ex)
                    {
                        ValneviaExceptionHandler.ManageException(new Exception($"Error processing user setting {kvp.Key}.", ex), false);
                        // Continue with other settings
                    }
                }

                if (userSettings.Count == 0)
                    return; // No valid settings to update

                // Single database operation
                try
                {
                    _userUnitOfWork.UpdateUser(_selectedUserId, userSettings);
                    User = null; // Clear cache
                }
                catch (Exception ex)
                {
                    ValneviaExceptionHandler.ManageException(new Exception($"Error saving {userSettings.Count} user settings to database for user {_selectedUserId}.", ex), false);
                    throw; // Re-throw since saving settings is critical
                }
            }
            catch (Exception ex)
            {
                ValneviaExceptionHandler.ManageException(new Exception("Unexpected error in UpdateMultipleUserSettings.", ex), false);
                throw; // Re-throw since updating all settings is critical
            }
        }
    }
}
