/*
 * Reads, creates and updates users and their per-key settings through an Entity Framework Core
 * context. It builds on a base unit of work that supplies Set, GetUndeleted, SaveDbContext,
 * SaveAndGetResult and AddLogEntry. Most writes change or mark entities on dbContext and then
 * commit them with one save call. Password checks and password changes hash with the same salted
 * SHA-256 call, so a stored hash only matches if both stay in step. Resetting a setting deletes
 * the stored rows for that key and, for certain keys, the rows of related keys.
 */
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using SyviVia.Interfaces;
using SyviVia.AdditionalModels;
using SyviVia.Enums;
using SyviVia.Interfaces.Repositories;
using SyviVia.Interfaces.UnitOfWork;
using SyviVia.Model;
using ValneviaSecurity;

namespace SyviVia.Implementations.UnitOfWork
{
    /// <summary>
    /// Unit of work for users that also acts as a logging unit of work, supplying the description
    /// and values methods below.
    /// </summary>
    public class UserUnitOfWork : EntityFrameworkUnitOfWork, IUserUnitOfWork, ILoggingUnitOfWork
    {
        public UserUnitOfWork(ValneviaDbContext dbContext, ILogEntryRepository logEntryRepository) : base(dbContext, logEntryRepository)
        {
        }

        /// <summary>
        /// Returns null when no user has the id. It throws if more than one row matches, because it
        /// uses SingleOrDefault.
        /// </summary>
        public User? GetUserById(int userId)
        {
            return Set<User>().SingleOrDefault(u => u.Id == userId);
        }

        public List<User> GetAllUsers()
        {
            // Unlike GetUserById, this goes through GetUndeleted, so it leaves out users that are
            // flagged as deleted.
            return GetUndeleted<User>().ToList();
        }

        public SaveActionResult SaveNewUser(User user)
        {
            dbContext.Add(user);

            // The save runs before logging so that user.Id holds the key the database generated.
            // The returned result pairs that id with the number of saved rows.
            var savedCount = SaveDbContext();

            AddLogEntry(user, LogSubCategory.CREATE);

            return new SaveActionResult(user.Id, savedCount);
        }

        /// <summary>
        /// Throws if the user does not exist. Returns the number of rows written by the save.
        /// </summary>
        public int UpdateUser(int userId, IEnumerable<UserSetting> settings)
        {
            var user = Set<User>()
                .Single(u => u.Id == userId);

            // ToList copies only the references, so setting User on each element changes the
            // caller's setting objects and links them to this user before they are merged.
            settings.ToList().ForEach(us => us.User = user);

            UpdateUserSettings(user, settings);

            dbContext.Update(user);

            return SaveDbContext();
        }

        /// <summary>
        /// Merges the incoming settings into user.Settings in place. For each key, the result is
        /// exactly one entry that carries the incoming value.
        /// </summary>
        private void UpdateUserSettings(User user, IEnumerable<UserSetting> settings)
        {
            // Settings flagged IsDefault are dropped first, so they never take part in the merge
            // below.
            user.Settings.RemoveAll(item => item.IsDefault);

            foreach (var setting in settings)
            {
                var specificSettings = user.Settings.Where(userSetting => userSetting.SettingKey == setting.SettingKey)
                    .ToList();

                // Case 0 adds the new setting. Case 1 overwrites the existing value. With two or
                // more rows for one key, the newest by CreationDate is kept and the rest are
                // removed. For example, rows created at t1 and t2 leave only the t2 row.
                switch (specificSettings.Count)
                {
                    case 0:
                        user.Settings.Add(setting);
                        break;
                    case 1:
                        user.Settings.ForEach(userSetting =>
                        {
                            if (userSetting.SettingKey == setting.SettingKey)
                            {
                                userSetting.Value = setting.Value;
                            }
                        });
                        break;
                    default:
                        // The newest row is taken out of the removal list, so that the following
                        // RemoveAll deletes only the older duplicates.
                        specificSettings.Remove(specificSettings.OrderByDescending(s => s.CreationDate).First());

                        user.Settings.RemoveAll(us => specificSettings.Contains(us));

                        break;
                }

                // After the switch at most one entry per key is left, so SingleOrDefault does not
                // throw here. In case 0 it finds the setting that was just added, and the value it
                // writes is the same.
                if (user.Settings.SingleOrDefault(userSetting => userSetting.SettingKey == setting.SettingKey) == null)
                {
                    user.Settings.Add(setting);
                }
                else
                {
                    user.Settings.ForEach(userSetting =>
                    {
                        if (userSetting.SettingKey == setting.SettingKey)
                        {
                            userSetting.Value = setting.Value;
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Deletes the stored rows for the key and any related keys. No default value is written
        /// back.
        /// </summary>
        public void ResetToDefault(int userId, SettingKey settingKey)
        {
            var correlatedSettings = GetCorrelatedUserSettings(userId, settingKey);

            foreach (var setting in correlatedSettings)
            {
                // Skips null results, which occur when the user has no row for a key, and also
                // skips rows with an Id of 0 or less.
                if (setting is { Id: > 0 })
                {
                    dbContext.Remove(setting);
                }

                // The save runs once per yielded item, whether or not something was removed. The
                // iterator is lazy, so each lookup runs only after the previous save.
                SaveDbContext();
            }
        }

        /// <summary>
        /// Yields one lookup per related key, and each lookup may be null. A Print_Selected key
        /// also yields its Print_Order and Configuration keys. The two Parameters Selected keys
        /// also yield their Order, ViewLLN and ViewZScore keys. Any other key yields only itself.
        /// </summary>
        private IEnumerable<UserSetting?> GetCorrelatedUserSettings(int userId, SettingKey settingKey)
        {
            switch (settingKey)
            {
                // Each SingleOrDefault throws if the user has more than one row for the same key.
                case SettingKey.ParametersFVC_Selected:
                    yield return Set<UserSetting>()
                        .SingleOrDefault(x => x.SettingKey == SettingKey.ParametersFVC_Order && x.User.Id == userId);

                    yield return Set<UserSetting>()
                        .SingleOrDefault(x => x.SettingKey == SettingKey.ParametersFVC_Selected && x.User.Id == userId);

                    yield return Set<UserSetting>()
                        .SingleOrDefault(x => x.SettingKey == SettingKey.ParametersFVC_ViewLLN && x.User.Id == userId);

                    yield return Set<UserSetting>()
                        .SingleOrDefault(x => x.SettingKey == SettingKey.ParametersFVC_ViewZScore && x.User.Id == userId);

                    break;

                case SettingKey.ParametersVC_Selected:

                    yield return Set<UserSetting>()
                        .SingleOrDefault(x => x.SettingKey == SettingKey.ParametersVC_Order && x.User.Id == userId);

                    yield return Set<UserSetting>()
                        .SingleOrDefault(x => x.SettingKey == SettingKey.ParametersVC_Selected && x.User.Id == userId);

                    yield return Set<UserSetting>()
                        .SingleOrDefault(x => x.SettingKey == SettingKey.ParametersVC_ViewLLN && x.User.Id == userId);

                    yield return Set<UserSetting>()
                        .SingleOrDefault(x => x.SettingKey == SettingKey.ParametersVC_ViewZScore && x.User.Id == userId);

                    break;

                case SettingKey.FVC_ATS_STANDARD_Print_Selected:

                    yield return Set<UserSetting>()
                        .SingleOrDefault(x => x.SettingKey == SettingKey.FVC_ATS_STANDARD_Print_Order && x.User.Id == userId);


                    yield return Set<UserSetting>()
                        .SingleOrDefault(x => x.SettingKey == SettingKey.FVC_ATS_STANDARD_Print_Selected && x.User.Id == userId);

                    yield return Set<UserSetting>()
                        .SingleOrDefault(x => x.SettingKey == SettingKey.FVC_ATS_STANDARD_Configuration && x.User.Id == userId);

                    break;

                case SettingKey.FVC_NIOSH_OSHA_STAGGERED_Print_Selected:

                    yield return Set<UserSetting>()
                        .SingleOrDefault(x => x.SettingKey == SettingKey.FVC_NIOSH_OSHA_STAGGERED_Print_Order && x.User.Id == userId);

                    yield return Set<UserSetting>()
                        .SingleOrDefault(x => x.SettingKey == SettingKey.FVC_NIOSH_OSHA_STAGGERED_Print_Selected && x.User.Id == userId);

                    yield return Set<UserSetting>()
                        .SingleOrDefault(x => x.SettingKey == SettingKey.FVC_NIOSH_OSHA_Configuration && x.User.Id == userId);

                    break;

                case SettingKey.FVC_WINSPIROPRO_CLASSIC_Print_Selected:

                    yield return Set<UserSetting>()
                        .SingleOrDefault(x => x.SettingKey == SettingKey.FVC_WINSPIROPRO_CLASSIC_Print_Order && x.User.Id == userId);

                    yield return Set<UserSetting>()
                        .SingleOrDefault(x => x.SettingKey == SettingKey.FVC_WINSPIROPRO_CLASSIC_Print_Selected && x.User.Id == userId);

                    yield return Set<UserSetting>()
                        .SingleOrDefault(x => x.SettingKey == SettingKey.FVC_WINSPIROPRO_CLASSIC_Configuration && x.User.Id == userId);

                    break;

                case SettingKey.SA_FVC_WINSPIROPRO_CLASSIC_Print_Selected:

                    yield return Set<UserSetting>()
                        .SingleOrDefault(x => x.SettingKey == SettingKey.SA_FVC_WINSPIROPRO_CLASSIC_Print_Order && x.User.Id == userId);


                    yield return Set<UserSetting>()
                        .SingleOrDefault(x => x.SettingKey == SettingKey.SA_FVC_WINSPIROPRO_CLASSIC_Print_Selected && x.User.Id == userId);

                    yield return Set<UserSetting>()
                        .SingleOrDefault(x => x.SettingKey == SettingKey.SA_FVC_WINSPIROPRO_CLASSIC_Configuration && x.User.Id == userId);

                    break;

                case SettingKey.OXI_GENERIC_Print_Selected:

                    yield return Set<UserSetting>()
                        .SingleOrDefault(x => x.SettingKey == SettingKey.OXI_GENERIC_Print_Order && x.User.Id == userId);

                    yield return Set<UserSetting>()
                        .SingleOrDefault(x => x.SettingKey == SettingKey.OXI_GENERIC_Print_Selected && x.User.Id == userId);

                    yield return Set<UserSetting>()
                        .SingleOrDefault(x => x.SettingKey == SettingKey.OXI_GENERIC_Configuration && x.User.Id == userId);

                    break;

                case SettingKey.OXI_SLEEP_Print_Selected:

                    yield return Set<UserSetting>()
                        .SingleOrDefault(x => x.SettingKey == SettingKey.OXI_SLEEP_Print_Order && x.User.Id == userId);

                    yield return Set<UserSetting>()
                        .SingleOrDefault(x => x.SettingKey == SettingKey.OXI_SLEEP_Print_Selected && x.User.Id == userId);

                    yield return Set<UserSetting>()
                        .SingleOrDefault(x => x.SettingKey == SettingKey.OXI_SLEEP_Configuration && x.User.Id == userId);

                    break;

                case SettingKey.FVC_CHRONOLOGY_Print_Selected:

                    yield return Set<UserSetting>()
                        .SingleOrDefault(x => x.SettingKey == SettingKey.FVC_CHRONOLOGY_Print_Order && x.User.Id == userId);

                    yield return Set<UserSetting>()
                        .SingleOrDefault(x => x.SettingKey == SettingKey.FVC_CHRONOLOGY_Print_Selected && x.User.Id == userId);

                    yield return Set<UserSetting>()
                        .SingleOrDefault(x => x.SettingKey == SettingKey.FVC_CHRONOLOGY_Configuration && x.User.Id == userId);

                    break;

                default:

                    yield return Set<UserSetting>()
                        .SingleOrDefault(x => x.SettingKey == settingKey && x.User.Id == userId);

                    break;
            }
        }

        /// <summary>
        /// The check runs synchronously, and the result is wrapped with Task.FromResult. Each
        /// outcome writes its own log entry before returning.
        /// </summary>
        public Task<UserLoginResult> CheckUserPassword(int userId, string password)
        {
            User? user = Set<User>().SingleOrDefault(u => u.Id == userId);

            if (user == null)
            {
                AddLogEntry(user, LogSubCategory.USER_LOGIN_FAILED, LogAction.USER_LOGIN_FAILED_MISSING_USER);
                return Task.FromResult(UserLoginResult.User_Not_Found);
            }

            // An empty stored password matches only an empty or null input. Otherwise the input is
            // hashed with the same salt that ChangeUserPassword uses and compared to the stored
            // hash.
            var passwordMatches = string.IsNullOrEmpty(user.Password) ? string.IsNullOrEmpty(password) : ValneviaEncrypter.GetSHA256(password, "<PASSWORD_SALT>") == user.Password;

            if (passwordMatches)
            {
                AddLogEntry(user, LogSubCategory.USER_LOGGED_IN);

                return Task.FromResult(UserLoginResult.Ok);
            }

            AddLogEntry(user, LogSubCategory.USER_LOGIN_FAILED, LogAction.USER_LOGIN_FAILED_WRONG_PASSWORD);

            return Task.FromResult(UserLoginResult.Wrong_Password);
        }

        /// <summary>
        /// Describes a User by username and user type. Any other model gets an empty string.
        /// </summary>
        public string GenerateAdditionalDescription<M>(M model)
        {
            if (model is User user)
            {
                return $"Username: {user.Username} - User type: {user.UserType.ToCustomString()}";
            }

            return "";
        }

        /// <summary>
        /// No extra numeric values are recorded for any model.
        /// </summary>
        public int[] GenerateAdditionalValues<M>(M model)
        {
            return new int[0];
        }

        /// <summary>
        /// Throws if the user does not exist. The flag can only clear MustChangePassword. This
        /// method never sets it to true.
        /// </summary>
        public async Task<SaveActionResult> ChangeUserPassword(int userId, string password, string? passwordHint, bool setShouldChangePasswordToFalse)
        {
            var user = Set<User>().Single(u => u.Id == userId);

            // Must hash exactly as CheckUserPassword does, or the user can no longer log in.
            user.Password = ValneviaEncrypter.GetSHA256(password, "<PASSWORD_SALT>");

            user.PasswordHint = passwordHint;

            if (setShouldChangePasswordToFalse)
            {
                user.MustChangePassword = false;
            }

            dbContext.Update(user);

            return await SaveAndGetResult(user);
        }

        public Task<User?> GetSuperUser()
        {
            // Returns null when there is no super user. It throws if more than one user is flagged
            // as a super user.
            return Set<User>().SingleOrDefaultAsync(u => u.IsSuperUser);
        }

        public Task<User?> GetNonSuperUserAsNoTracked()
        {
            // The entity is not tracked, so changes to it are only saved after it is passed to
            // UpdateUser(User). It throws if more than one non-super user exists.
            return Set<User>().AsNoTracking().SingleOrDefaultAsync(u => !u.IsSuperUser);
        }

        public int UpdateUser(User user)
        {
            // Update attaches the entity and marks it as modified, so this also works for
            // untracked instances such as the one from GetNonSuperUserAsNoTracked.
            dbContext.Update(user);

            return SaveDbContext();
        }

        public User GetVALNEVIAAdmin()
        {
            // Matches any username that contains the fixed admin name, not only an exact match,
            // and takes the first such user.
            User? admin = dbContext.Users.Where(u => u.Username.Contains("MIRSPIRO")).FirstOrDefault();

            if (admin == null)
            {
                // When no match exists, an admin super user with that name is created.
                User miradmn = new() { UserType = UserType.Admin, Username = "MIRSPIRO", IsSuperUser = true };

                var adminEntry = dbContext.Users.Add(miradmn);

                // SaveChanges is called directly, which fills in adminEntry.Entity.Id so the new
                // row can be read back by its id.
                dbContext.SaveChanges();

                return dbContext.Users.Where(u => u.Id == adminEntry.Entity.Id).FirstOrDefault()!;
            }

            return admin;
        }

        /// <summary>
        /// Moves every undeleted user created by oldCreatorId to newCreatorId. For example, users 5
        /// and 6 with CreatorId 2 get CreatorId 9 when called with (2, 9).
        /// </summary>
        public async Task UpdateChildrenUserToNewCreator(int oldCreatorId, int newCreatorId)
        {
            var users = await dbContext.Users.Where(u => !u.Deleted && u.CreatorId == oldCreatorId).ToListAsync();
            if (users != null)
            {
                // The list comes from a tracked query, so changing CreatorId is enough for
                // SaveChangesAsync to write the updates.
                users.ForEach(u => u.CreatorId = newCreatorId);
                await dbContext.SaveChangesAsync();
            }
        }
    }
}
