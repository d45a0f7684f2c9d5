/*
 * Reads setting values and checks whether a setting has been stored. GlobalSetting lookups return
 * the stored Value, or an empty string when there is none. IsSettingIsSavedInDb chooses between
 * two sources: the UserSetting table of this unit of work's context, or a separate
 * StartupDbContext opened for the one query.
 */
using Microsoft.EntityFrameworkCore;
using DrataRa.Interfaces.UnitsOfWork;
using SyviVia;
using SyviVia.AdditionalModels;
using SyviVia.Enums;
using SyviVia.Interfaces.Repositories;
using DrataRa.Services.UnitsOfWork;
using PelnoRia.DbContexts;

namespace DrataRa.Services.UnitsOfWork
{
    internal class CheckSettingsUnitOfWork : BaseDesertUnitOfWork, ICheckSettingsUnitOfWork
    {
        public CheckSettingsUnitOfWork(ValneviaDbContext dbContext, ILogEntryRepository logEntryRepository) : base(dbContext, logEntryRepository)
        {
        }

        /// <summary>
        /// If no row matches, or the first matching row has a null Value, the result is an empty
        /// string, never null. AsNoTracking keeps the row out of the shared change tracker.
        /// </summary>
        public string GetStringSetting(SettingKey settingKey)
            => this.Set<GlobalSetting>()
                .AsNoTracking()
                .FirstOrDefault(s => s.SettingKey == settingKey)
                ?.Value ?? string.Empty;

        /// <summary>
        /// Rows whose UserId is 1 are skipped, so that row's value is never returned even if it is
        /// the only one.
        /// </summary>
        public string GetArtiQLanguageStringSetting()
            => this.Set<GlobalSetting>()
                .Where(s => s.SettingKey == SettingKey.ArtiQLanguage && s.UserId != 1)
                .AsNoTracking()
                .FirstOrDefault()
                ?.Value ?? string.Empty;

        public bool IsSettingIsSavedInDb(SettingKey settingKey, int userId = 0)
        {
            // The UserSetting table is used only when both conditions hold. In that case a userId
            // of 0 means a row for any user counts; any other id needs a row whose User.Id matches
            // it. In every other case the answer comes from the startup database.
            return VersionUtility.IsNetVersion && settingKey.IsRemoteSetting()
                ? userId == 0
                    ? this.Set<UserSetting>()
                        .Where(s => s.SettingKey == settingKey)
                        .AsNoTracking()
                        .Any()
                    : this.Set<UserSetting>()
                        .Where(s => s.SettingKey == settingKey)
                        .AsNoTracking()
                        .Any(s => s.User.Id == userId)
                : IsSettingSavedInStartupDb(settingKey);
        }

        private static bool IsSettingSavedInStartupDb(SettingKey settingKey)
        {
            // The context is created and disposed on each call and is separate from this unit of
            // work's context.
            using (var startupDbContext = new StartupDbContext())
            {
                return startupDbContext.GlobalSettings
                    .AsNoTracking()
                    .Any(s => s.SettingKey == settingKey);
            }
        }
    }
}
