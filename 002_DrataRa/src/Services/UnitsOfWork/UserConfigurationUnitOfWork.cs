/*
 * Builds one user's complete settings list with exactly one entry per setting key. Stored
 * undeleted settings are loaded and reloaded, and missing keys get an in-memory default. When a
 * key has several rows, only the newest is kept, and the older ids are passed to a resolved
 * global-setting unit of work for permanent deletion.
 */
using SyviVia.Interfaces.Repositories;
using System.Collections.Generic;
using SyviVia;
using System;
using DrataRa.Interfaces.UnitsOfWork;
using DrataRa.Services.UnitsOfWork;
using System.Linq;
using SyviVia.AdditionalModels;
using BradeRio.Utilities;
using SyviVia.Enums;
using static System.Linq.Enumerable;

namespace DrataRa.Services.UnitsOfWork {
    public class UserConfigurationUnitOfWork : BaseDesertUnitOfWork, IUserConfigurationUnitOfWork {
        public UserConfigurationUnitOfWork(ValneviaDbContext dbContext, ILogEntryRepository logEntryRepository) : base(dbContext, logEntryRepository) { }

        public List<UserSetting> GetUserSettings(int userId) {
            // The resolved unit of work is disposed when the using block ends, after any deletions
            // it performed.
            using (var globalSettingUnitOfWork = DrataRaDependencyInjector.Instance.Resolve<IGlobalSettingUnitOfWork>()) {
                List<UserSetting> userSettings = GetUndeleted<UserSetting>().Where(setting => setting.User.Id == userId).ToList();

                userSettings.ForEach(item => {
                    // Reload overwrites each tracked entity with current database values,
                    // discarding pending in-memory changes.
                    dbContext.Entry(item).Reload();
                });

                foreach (SettingKey settingKey in EnumUtility<SettingKey>.GetEnumerable()) {


                    //Remove duplicate settings

                    List<UserSetting> dbSettings = userSettings.Where(s => s.SettingKey == settingKey).ToList();
                    switch (dbSettings.Count) {
                        case 0:
                            // Defaults are never saved here; they exist only in the returned list,
                            // marked IsDefault.
                            userSettings.Add(new UserSetting() {
                                SettingKey = settingKey,
                                Value = settingKey.GetDefaultValue(),
                                IsDefault = true
                            });
                            break;
                        case 1:
                            break;
                        default:
                            // Example: rows for one key created on days 1, 2 and 3 keep the day-3
                            // row, and the other two ids are removed.
                            List<int> settingsIdsToDelete = dbSettings.OrderByDescending(s => s.CreationDate).Skip(1).Select(s => s.Id).ToList();
                            userSettings.RemoveAll(s => settingsIdsToDelete.Contains(s.Id));
                            globalSettingUnitOfWork.PersistentDelete<GlobalSetting>(settingsIdsToDelete, false);

                            break;
                    }
                }

                return userSettings;

            }
        }
    }
}
