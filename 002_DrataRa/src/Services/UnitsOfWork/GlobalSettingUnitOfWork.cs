/*
 * Reads and saves global settings, routing each save by setting key. Keys for which
 * IsRemoteSetting is true go to the main context through the base save. Before that save, the
 * value is merged into an existing row that has the same key and user. Other keys are upserted by
 * key alone into a StartupDbContext, which is created and disposed on each save.
 * GetAllGlobalSettings returns only rows with no UserId. The Generate methods give the key name
 * for a GlobalSetting, or else an empty string, and always an empty value array.
 */
using SyviVia;
using SyviVia.AdditionalModels;
using SyviVia.Enums;
using SyviVia.Model;
using SyviVia.Interfaces.Repositories;
using PelnoRia.DbContexts;
using Microsoft.EntityFrameworkCore;

namespace DrataRa.Services.UnitsOfWork;

public class GlobalSettingUnitOfWork : BaseDesertUnitOfWork, IGlobalSettingUnitOfWork
    {
        public GlobalSettingUnitOfWork(ValneviaDbContext dbContext, ILogEntryRepository logEntryRepository)
       : base(dbContext, logEntryRepository)
        {
        }

        public List<GlobalSetting> GetAllGlobalSettings()
        {
            // Rows with a UserId are per-user entries and are left out here.
            return GetAllInternal<GlobalSetting>().Where(s => !s.UserId.HasValue).ToList();
        }

        /// <summary>
        /// Passes no log action; the overridden SaveEntityInternal below picks the store.
        /// </summary>
        public SaveActionResult SaveSetting(GlobalSetting globalSetting, bool writeLog)
        {
            return SaveEntityInternal(globalSetting, writeLog, null);
        }

        public string GenerateAdditionalDescription<M>(M model)
        {
            if (model is GlobalSetting setting)
            {
                return setting.SettingKey.ToString();
            }
            return string.Empty;
        }

        public int[] GenerateAdditionalValues<T>(T model)
        {
            return [];
        }

      /// <summary>
      /// Entities other than GlobalSetting go straight to the base save, unchanged.
      /// </summary>
      protected override SaveActionResult SaveEntityInternal<T>(T entity, bool writeLog, LogAction? action)
      {
          if (entity is GlobalSetting globalSetting)
          {
              if (globalSetting.SettingKey.IsRemoteSetting())
              {
                  // Se almacenan en la base de datos remota
                     var entityToUpdate = GetCorrectSetting(globalSetting);
                  // entityToUpdate is either the tracked stored row carrying the new value or, if
                  // no row matched, the incoming instance, so the base save updates in place
                  // instead of adding a duplicate key/user pair.
                  return base.SaveEntityInternal(entityToUpdate, writeLog, action);

              }
              else
              {
                  return SaveEntityInternalLocalDb(globalSetting, writeLog, action);
              }
          }

          return base.SaveEntityInternal(entity, writeLog, action);
      }
      
      /// <summary>
      /// Matches on SettingKey only, not UserId. If the key is new, the passed instance itself is
      /// added. Otherwise only Value is copied onto the stored row.
      /// </summary>
      private SaveActionResult SaveEntityInternalLocalDb<T>(T entity, bool writeLog, LogAction? action)
      {

          GlobalSetting gs = entity as GlobalSetting;
          bool isAdded = false;

          using (var sqliteDb = new StartupDbContext())
          {
              GlobalSetting existentEntity = sqliteDb.GlobalSettings.FirstOrDefault(s => s.SettingKey == gs.SettingKey);

              if (existentEntity == null)
              {
                  existentEntity = gs;
                  sqliteDb.Add(existentEntity);
                  isAdded = true;
              }
              else
              {
                  existentEntity.Value = gs.Value;
                  sqliteDb.Update(existentEntity);
              }

              // A log entry is written only when writeLog is set and at least one row changed. It
              // is marked CREATE or UPDATE by isAdded. The id comes from the stored or newly
              // inserted row.
              var changeCount = sqliteDb.SaveChanges();

              if (writeLog && changeCount > 0)
              {
                  AddLogEntry(existentEntity, isAdded ? LogSubCategory.CREATE : LogSubCategory.UPDATE, action);
              }

              return new SaveActionResult(existentEntity.Id, changeCount);
          }

      }

      private GlobalSetting GetCorrectSetting(GlobalSetting entityToUpdate)
      {
          // SingleOrDefault throws if more than one row has this key and UserId. A null UserId
          // matches only rows whose UserId is also null.
          var updateSetting = Set<GlobalSetting>().SingleOrDefault(e => e.SettingKey == entityToUpdate.SettingKey && e.UserId == entityToUpdate.UserId);

          if (updateSetting is null)
              return entityToUpdate;

          updateSetting.Value = entityToUpdate.Value;

          return updateSetting;

      }
    }
