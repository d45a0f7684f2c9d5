/*
 * Reads and saves application-wide settings, which are those with no UserId. Every save of a
 * GlobalSetting goes through SaveEntityInternal, which looks up the stored row with the same
 * SettingKey and copies the new Value onto it. As a result, a setting is updated in place instead
 * of being added as a second row with the same key.
 */
using SyviVia.AdditionalModels;
using SyviVia.Enums;
using SyviVia.Implementations.UnitOfWork;
using SyviVia.Interfaces;
using SyviVia.Interfaces.Repositories;
using SyviVia.Interfaces.UnitOfWork;
using SyviVia.Model;

namespace SyviVia.UnitsOfWork.DataTypes;

public class GlobalSettingUnitOfWork : EntityFrameworkUnitOfWork, IGlobalSettingUnitOfWork
{
    public GlobalSettingUnitOfWork(ValneviaDbContext dbContext, ILogEntryRepository logEntryRepository)
        : base(dbContext, logEntryRepository)
    {
    }

    #region Implementation of IGlobalSettingUnitOfWork

    public List<GlobalSetting> GetAllGlobalSettings()
    {
        return this.GetAllInternal<GlobalSetting>().Where(s => s.UserId == null).ToList();
    }

    public SaveActionResult SaveSetting(GlobalSetting globalSetting, bool writeLog)
    {
        return this.SaveEntityInternal(globalSetting, writeLog);
    }

    public string GenerateAdditionalDescription<M>(M model)
    {
        // Supplies the extra log description: the setting's key as text, or empty for anything
        // that is not a GlobalSetting.
        return (model as GlobalSetting)?.SettingKey.ToString() ?? string.Empty;
    }

    public int[] GenerateAdditionalValues<T>(T model)
    {
        return Array.Empty<int>();
    }

    protected override SaveActionResult SaveEntityInternal<T>(T entity, bool writeLog, LogAction? action = null)
    {
        if (entity is GlobalSetting globalSetting)
        {
            var setting = GetCorrectSetting(globalSetting);
            return base.SaveEntityInternal(setting, writeLog, action);
        }

        return base.SaveEntityInternal(entity, writeLog, action);
    }

    private GlobalSetting GetCorrectSetting(GlobalSetting newEntity)
    {
        var dbEntity = this.Set<GlobalSetting>().SingleOrDefault(e => e.SettingKey == newEntity.SettingKey && e.UserId == newEntity.UserId);

        if (dbEntity != null)
        {
            // Only Value is copied; when a row with this key exists, the other fields of the
            // passed entity are ignored.
            dbEntity.Value = newEntity.Value;

            return dbEntity;
        }

        return newEntity;
    }

    #endregion
}
