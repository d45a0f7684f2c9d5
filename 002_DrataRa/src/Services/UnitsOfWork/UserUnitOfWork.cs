/*
 * Manages user accounts and their settings through the shared context, with saves and log entries
 * going through base-class helpers. Setting updates merge incoming values into a user's collection
 * through one shared static method. In the net version, remote-key settings are saved to the
 * shared context and local-key settings to a separately created local context. Passwords are
 * stored and checked as salted SHA-256 hashes. An admin super user is looked up by username or
 * created on demand.
 */
using Microsoft.EntityFrameworkCore;
using SyviVia;
using SyviVia.AdditionalModels;
using SyviVia.Enums;
using SyviVia.Interfaces.Repositories;
using SyviVia.Model;
using BradeRio;
using ValneviaSecurity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DrataRa.Interfaces.UnitsOfWork;
using PelnoRia.DbContexts;

namespace DrataRa.Services.UnitsOfWork {
    public class UserUnitOfWork : BaseDesertUnitOfWork, IUserUnitOfWork {

        private const string PASSWORD_SALT = "<PASSWORD_SALT>";

        public UserUnitOfWork(ValneviaDbContext dbContext, ILogEntryRepository logEntryRepository) : base(dbContext, logEntryRepository) { }

        public User GetUserById(int userId) {
            // Reads the full set, so deleted users are returned too; null when no id matches.
            return Set<User>().SingleOrDefault(u => u.Id == userId);
        }

        public List<User> GetAllUsers() {
            return GetUndeleted<User>().ToList();
        }

        public SaveActionResult SaveNewUser(User user) {
            dbContext.Add(user);
            int result = SaveDbContext();
            // Logging follows the save so the log entry and the result carry the
            // database-generated id.
            AddLogEntry(user, LogSubCategory.CREATE);
            return new SaveActionResult(user.Id, result);
        }

        public int UpdateUser(int userId, IEnumerable<UserSetting> settings) {

            // The net version splits settings between the remote and a local database; otherwise
            // all settings go to this context.
            if (VersionUtility.IsNetVersion)
                return UpdateUserForNetVersion(userId, settings);

            // Clearing the tracker drops every cached entity, so the user and its settings below
            // are read fresh from the database.
            dbContext.ChangeTracker.Clear();
            User user = Set<User>()
                .Include(u => u.Settings)
                .Single(u => u.Id == userId);

            // New instances copy only key, value, default flag and creator, so incoming ids and
            // user links are not carried over. Each gets the current time, which the duplicate
            // cleanup compares.
            List<UserSetting> newSettings = settings.Select(s => new UserSetting() {
                SettingKey = s.SettingKey,
                Value = s.Value,
                IsDefault = s.IsDefault,

                CreatorId = s.CreatorId,
                CreationDate = DateTime.Now
            }).ToList();

            //remove old settings
            UpdateUserSettings(user, newSettings);

            return SaveDbContext();
        }

        private int UpdateUserForNetVersion(int userId, IEnumerable<UserSetting> settings) {
            User remoteUser = Set<User>()
                .Include(u => u.Settings)
                .Single(u => u.Id == userId);

            // Materialising once avoids enumerating the input twice, for the remote and the local
            // filter.
            UserSetting[] settingArray = settings as UserSetting[] ?? settings.ToArray();
            List<UserSetting> remoteSettings = settingArray.Where(s => s.SettingKey.IsRemoteSetting()).ToList();

            remoteSettings.ForEach(us => us.User = remoteUser);

            UpdateUserSettings(remoteUser, remoteSettings);

            dbContext.Update(remoteUser);

            int remoteResult = SaveDbContext();

            int localResult = 0;
            // Local-key settings go to the undeleted super user of a separate local context. If
            // there is no such user, that part is skipped and localResult stays zero.
            using (var localDbContext = new PelnoRiaDbContext()) {
                User localSuperUser =
                    localDbContext.Users
                    .Include(u => u.Settings)
                    .FirstOrDefault(u => u.IsSuperUser && !u.Deleted);


                if (localSuperUser != null) {


                    List<UserSetting> localSettings = settingArray.Where(s => s.SettingKey.IsLocalSetting()).ToList();

                    localSettings.ForEach(us => us.User = localSuperUser);

                    UpdateUserSettings(localSuperUser, localSettings);

                    localDbContext.Update(localSuperUser);
                    localResult = localDbContext.SaveChanges();

                }
                // Total rows written across both databases.
                return remoteResult + localResult;
            }
        }
        /// <summary>
        /// Merges settings in memory without saving. Stored defaults are dropped first, then each
        /// incoming key is added, overwritten or replaces duplicates. Example: stored {A default,
        /// B=1} with incoming {B=2, C=5} yields B=2 and C=5.
        /// </summary>
        static void UpdateUserSettings(User user, IEnumerable<UserSetting> settings) {
            //Removes all default settings; they will be recalculated in the BL later
            user.Settings.RemoveAll(item => item.IsDefault);

            foreach (var setting in settings) {
                //remove duplicate settings
                var specificSettings = user.Settings.Where(userSetting => userSetting.SettingKey == setting.SettingKey).ToList();
                switch (specificSettings.Count) {
                    case 0:
                        user.Settings.Add(setting);
                        break;
                    case 1:
                        // With exactly one stored row, only its value changes, so its id and
                        // creation date are kept.
                        user.Settings.Single(userSetting => userSetting.SettingKey == setting.SettingKey).Value = setting.Value;
                        break;
                    default:
                        specificSettings.Remove(specificSettings.OrderByDescending(s => s.CreationDate).First());
                        // With several rows for the key, all are removed, and the incoming setting
                        // takes their place.
                        user.Settings.RemoveAll(us => us.SettingKey == setting.SettingKey);
                        user.Settings.Add(setting);
                        break;
                }

            }
        }

        public void ResetToDefault(int userId, SettingKey settingKey) {
            // The local context is disposed when the block ends.
            using (PelnoRiaDbContext dbContext = GetLocalDbContext()) {
                List<SettingKey> resetSettings = settingKey.GetRelatedSettingKeys();
                // Only related keys that are local settings are deleted, and only from the local
                // database.
                List<SettingKey> localSettingToReset = resetSettings.Where(s => s.IsLocalSetting()).ToList();
                List<UserSetting> toDelete = dbContext.UserSettings.Where(s => localSettingToReset.Contains(s.SettingKey)).ToList();
                dbContext.RemoveRange(toDelete);
                dbContext.SaveChanges();
            }
        }

        public async Task<UserLoginResult> CheckUserPassword(int userId, string password) {
            User user = await Set<User>().SingleOrDefaultAsync(u => u.Id == userId);

            if (user == null) {
                AddLogEntry(user, LogSubCategory.USER_LOGIN_FAILED, LogAction.USER_LOGIN_FAILED_MISSING_USER);
                return UserLoginResult.User_Not_Found;
            }

            // With no stored password, only a null or empty input succeeds; otherwise the input is
            // hashed with the salt and compared to the stored hash.
            bool isCorrect = string.IsNullOrEmpty(user.Password) ? string.IsNullOrEmpty(password) : ValneviaEncrypter.GetSHA256(password, PASSWORD_SALT) == user.Password;

            if (isCorrect) {

                AddLogEntry(user, LogSubCategory.USER_LOGGED_IN);

                return UserLoginResult.Ok;
            }

            AddLogEntry(user, LogSubCategory.USER_LOGIN_FAILED, LogAction.USER_LOGIN_FAILED_WRONG_PASSWORD);

            return UserLoginResult.Wrong_Password;
        }

        public string GenerateAdditionalDescription<M>(M model) {

            // Only User models get a description; any other type yields an empty string.
            if (model is User user)
                return $"Username: {user.Username} - User type: {user.UserType.ToCustomString()}";

            return "";
        }

        public int[] GenerateAdditionalValues<M>(M model) {
            return new int[] { };
        }

        public async Task<SaveActionResult> ChangeUserPassword(int userId, string password, string passwordHint, bool setShouldChangePasswordToFalse) {
            // SingleAsync throws when no user has this id.
            User user = await Set<User>().SingleAsync(u => u.Id == userId);
            user.Password = ValneviaEncrypter.GetSHA256(password, PASSWORD_SALT);
            user.PasswordHint = passwordHint;
            if (setShouldChangePasswordToFalse)
                user.MustChangePassword = false;

            dbContext.Update(user);

            return await SaveAndGetResult(user);
        }

        public Task<User> GetSuperUser() {
            // Deleted users are included; the result is null when none is flagged, and the call
            // throws if more than one is.
            return Set<User>().SingleOrDefaultAsync(u => u.IsSuperUser);
        }

        public Task<User> GetNonSuperUserAsNoTracked() {
            // Throws when more than one non-super user exists, deleted ones included.
            return Set<User>().AsNoTracking().SingleOrDefaultAsync(u => !u.IsSuperUser);
        }

        public Task<List<User>> GetUsersAsNoTracked() {
            return Set<User>().AsNoTracking().ToListAsync();
        }

        public int UpdateUser(User user) {
            dbContext.Update(user);
            return SaveDbContext();
        }

        /// <summary>
        /// Gets the first VALNEVIA 'super admin' user or creates one if none exist.
        /// </summary>
        /// <returns></returns>
        public User GetVALNEVIAAdmin() {
            // Contains matches any username holding the literal, deleted users included; only when
            // none matches is a new admin super user created and saved.
            User user = dbContext.Users.FirstOrDefault(u => u.Username.Contains("MIRSPIRO"));

            if (user != null)
                return user;

            User newUser = new User() {
                UserType = UserType.Admin,
                Username = "MIRSPIRO",
                IsSuperUser = true,
            };

            var entry = Set<User>().Add(newUser);
            dbContext.SaveChanges();

            // Re-reads the saved user by its database-generated id.
            return Set<User>().FirstOrDefault(u => u.Id == entry.Entity.Id);
        }

        public async Task UpdateChildrenUserToNewCreator(int oldCreatorId, int newCreatorId) {
            // Only undeleted users are reassigned; with none, the save has nothing to write.
            var children = await GetUndeleted<User>().Where(u => u.CreatorId == oldCreatorId).ToListAsync();

            if (children != null) {
                children.ForEach(u => u.CreatorId = newCreatorId);
                await dbContext.SaveChangesAsync();
            }

        }

        private PelnoRiaDbContext GetLocalDbContext() {
            return new PelnoRiaDbContext();
        }
    }
}
