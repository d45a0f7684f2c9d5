/*
 * Reads, writes and resets global settings held in a database, choosing a remote or a local
 * context per key. Writers encode an element array into one string value by element type and save
 * it through a unit of work resolved from the dependency injector. Resetters delete the stored row
 * for a key. LoadAllDefaultSettings returns one entry per SettingKey, adding defaults for missing
 * keys and deleting older duplicates. Each operation opens and disposes its own unit of work or
 * context, so calls share no database state.
 */
using SyviVia;
using SyviVia.AdditionalModels;
using SyviVia.Enums;
using SyviVia.Interfaces;
using BradeRio.Utilities;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using DrataRa.Services.UnitsOfWork;
using PelnoRia.DbContexts;

namespace DrataRa.Helpers.Services
{
    internal class GlobalSettingService : SettingService
    {
        #region Properties

        /// <summary>
        /// Resolved from the injector on every access, so the lifetime registered there decides
        /// whether callers share an instance.
        /// </summary>
        public static GlobalSettingService Instance => DrataRaDependencyInjector.Instance.Resolve<GlobalSettingService>();

        #endregion

        #region Private methods

        private IEnumerable<GlobalSetting> LoadAllDefaultSettings()
        {
            using var uow = DrataRaDependencyInjector.Instance.Resolve<IGlobalSettingUnitOfWork>();

            // The list is changed below with Add and RemoveAll, so these edits shape the returned
            // result.
            var settings = uow.GetAllGlobalSettings();
            foreach (var settingKey in EnumUtility<SettingKey>.GetEnumerable())
            {
                var matchingSettings = settings.Where(s => s.SettingKey == settingKey).ToList();
                switch (matchingSettings.Count)
                {
                    case 0:
                        // A missing key gets a default entry only in the returned list; nothing is
                        // written to the store for it.
                        settings.Add(new GlobalSetting
                        {
                            SettingKey = settingKey,
                            Value = settingKey.GetDefaultValue(),
                            IsDefault = true
                        });
                        break;
                    case 1:
                        break;
                    default: //More than one element and it only makes sense to have one per setting key
                        // Keeps only the newest row by CreationDate; for rows created on days 1, 2
                        // and 3, the ordering gives 3, 2, 1 and Skip(1) marks days 2 and 1 for
                        // deletion.
                        var settingsToDelete = matchingSettings.OrderByDescending(s => s.CreationDate).Skip(1).Select(s => s.Id).ToList();
                        settings.RemoveAll(s => settingsToDelete.Contains(s.Id));
                        // Duplicates are removed both from the list and from the store, so the
                        // result matches what stays persisted.
                        uow.PersistentDelete<GlobalSetting>(settingsToDelete, false);
                        break;
                }
            }
            return settings;
        }

        #endregion

        #region Internal methods

        /// <summary>
        /// The stored value is converted to an int and mapped to a member of T; for example, "2"
        /// yields the T member whose value is 2. forceGetDefault is passed on to GetValue.
        /// </summary>
        internal override T GetSingleSetting<T>(SettingKey settingKey, bool forceGetDefault = false) => EnumUtility<T>.FromInt(Convert.ToInt32(GetValue(settingKey, forceGetDefault))).Value;

        #endregion

        #region Public methods

        internal void UpdateGlobalSetting<T>(SettingKey settingKey, bool writeLog, params T[] elements)
        {
            //Create the setting
            var setting = CreateGlobalSetting(settingKey, elements);

            // The setting is built before the unit of work is opened, and the using declaration
            // disposes it when the method ends.
            void action(IGlobalSettingUnitOfWork uow)
            {
                uow.SaveSetting(setting, writeLog);
            }

            using var uow = DrataRaDependencyInjector.Instance.Resolve<IGlobalSettingUnitOfWork>();
            action(uow);
        }

        /// <summary>
        /// Runs synchronously on the caller's thread; it only forwards to
        /// UpdateGlobalSettingAsyncTask, which does the same work as UpdateGlobalSetting.
        /// </summary>
        internal void UpdateGlobalSettingAsync<T>(SettingKey settingKey, bool writeLog, params T[] elements) => UpdateGlobalSettingAsyncTask(settingKey, writeLog, elements);

        internal void UpdateGlobalSettingAsyncTask<T>(SettingKey settingKey, bool writeLog, params T[] elements)
        {
            //Create the setting
            var setting = CreateGlobalSetting(settingKey, elements);

            void action(IGlobalSettingUnitOfWork uow)
            {
                uow.SaveSetting(setting, writeLog);
            }

            using var uow = DrataRaDependencyInjector.Instance.Resolve<IGlobalSettingUnitOfWork>();
            action(uow);
        }

        /// <summary>
        /// Strings and ints are joined with commas, enums and bools become comma-separated ints
        /// (true becomes 1), bytes become Base64, and dates use ReferenceDateFormat with the
        /// invariant culture. Int elements {3, 7} give "3,7". Any other T leaves Value unset.
        /// </summary>
        private GlobalSetting CreateGlobalSetting<T>(SettingKey settingKey, params T[] elements)
        {
            var setting = new GlobalSetting
            {
                SettingKey = settingKey,
                CreatorId = UserHelper.SelectedUserID,
                IsDefault = false
            };
            if (typeof(T) == typeof(string) || typeof(T) == typeof(int))
            {
                setting.Value = string.Join(",", elements);
            }
            else if (typeof(T).IsEnum || typeof(T) == typeof(bool))
            {
                setting.Value = string.Join(",", elements.ToList().ConvertAll(new Converter<T, int>(e => Convert.ToInt32(e))));
            }
            else if (typeof(T) == typeof(byte))
            {
                // When T is byte, elements is already a byte array, so the cast returns the array
                // itself.
                setting.Value = Convert.ToBase64String(elements as byte[]);
            }
            else if (typeof(T) == typeof(DateTime))
            {
                setting.Value = string.Join(",", elements.Cast<DateTime>().ToList().ConvertAll(new Converter<DateTime, string>(e => e.ToString(ReferenceDateFormat, CultureInfo.InvariantCulture))));
            }
            return setting;
        }

        internal override bool IsSettingDefaultValue(SettingKey settingKey)
        {
            GlobalSetting setting;
            // Remote keys are looked up in the remote context and all other keys in the local one.
            if (settingKey.IsRemoteSetting())
            {
                using var db = GetRemoteDbContext();
                // SingleOrDefault throws if more than one row exists for the key.
                setting = db.GlobalSettings.SingleOrDefault(s => s.SettingKey == settingKey);
            }
            else
            {
                using var db = GetLocalDbContext();
                setting = db.GlobalSettings.SingleOrDefault(s => s.SettingKey == settingKey);
            }
            // A key with no stored row counts as default.
            return setting?.IsDefault ?? true;
        }

        /// <summary>
        /// The row is deleted rather than overwritten, so afterwards IsSettingDefaultValue returns
        /// true for the key.
        /// </summary>
        internal override void ResetSetting(SettingKey settingKey)
        {
            GlobalSetting setting;
            if (settingKey.IsRemoteSetting())
            {
                using var db = GetRemoteDbContext();
                setting = db.GlobalSettings.SingleOrDefault(s => s.SettingKey == settingKey);
                if (setting != null)
                {
                    db.GlobalSettings.Remove(setting);
                    db.SaveChanges();
                }
            }
            else
            {
                using var db = GetLocalDbContext();
                setting = db.GlobalSettings.SingleOrDefault(s => s.SettingKey == settingKey);
                if (setting != null)
                {
                    db.GlobalSettings.Remove(setting);
                    db.SaveChanges();
                }
            }
        }

        /// <summary>
        /// As an async void method, it cannot be awaited and its exceptions do not reach the
        /// caller; ResetSettingAsyncTask returns the awaitable task.
        /// </summary>
        internal override async void ResetSettingAsync(SettingKey settingKey)
        {
            await ResetSettingAsyncTask(settingKey);
        }

        /// <summary>
        /// Same steps as ResetSetting but with asynchronous query and save; the finally blocks
        /// dispose the context even when the query or save throws.
        /// </summary>
        internal override async Task ResetSettingAsyncTask(SettingKey settingKey)
        {
            GlobalSetting setting;
            if (settingKey.IsRemoteSetting())
            {
                var remoteDb = GetRemoteDbContext();
                try
                {
                    setting = await remoteDb.GlobalSettings.SingleOrDefaultAsync(s => s.SettingKey == settingKey);
                    if (setting != null)
                    {
                        remoteDb.GlobalSettings.Remove(setting);
                        await remoteDb.SaveChangesAsync();
                    }
                }
                finally
                {
                    if (remoteDb != null)
                        await remoteDb.DisposeAsync();
                }
            }
            else
            {
                var localDb = GetLocalDbContext();
                try
                {
                    setting = await localDb.GlobalSettings.SingleOrDefaultAsync(s => s.SettingKey == settingKey);
                    if (setting != null)
                    {
                        localDb.GlobalSettings.Remove(setting);
                        await localDb.SaveChangesAsync();
                    }
                }
                finally
                {
                    if (localDb != null)
                        await localDb.DisposeAsync();
                }
            }
        }

        #endregion
    }
}
