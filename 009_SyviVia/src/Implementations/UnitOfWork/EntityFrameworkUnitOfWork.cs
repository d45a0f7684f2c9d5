/*
 * Wraps an Entity Framework Core context, held in the base class as dbContext, in a generic unit
 * of work for any BaseModel type. Most public methods pass their arguments to a protected virtual
 * ...Internal method through Task.Run, so the query or save runs synchronously on a thread-pool
 * thread. The two PersistentDelete methods call theirs directly. Every read starts from Set<T>(),
 * and every write ends in a single SaveDbContext call. Audit entries are written through
 * AddLogEntry only after that call reports affected rows. dbContext and the log repository's
 * database path are shared state that ChangeDatabasePath replaces together.
 */
using Microsoft.EntityFrameworkCore;

using SyviVia.Enums;
using SyviVia.Interfaces;
using SyviVia.Interfaces.Repositories;
using SyviVia.Model;

using BradeRio;
using BradeRio.Models.Base;

using System.Linq.Expressions;

namespace SyviVia.Implementations.UnitOfWork
{
    /// <summary>
    /// Subclasses can override any ...Internal method to change a query or a save while keeping the
    /// same Task-returning public surface.
    /// </summary>
    public class EntityFrameworkUnitOfWork : BaseEFUnitOfWork,
                                             IUnitOfWork
    {

        public EntityFrameworkUnitOfWork(ValneviaDbContext dbContext,
                                         ILogEntryRepository logEntryRepository)
            : base(dbContext, logEntryRepository)
        {
        }


        #region Single Retrieve
        /// <summary>
        /// Resolves to null when no row has the given id.
        /// </summary>
        public Task<T> GetById<T>(int id)
            where T : BaseModel
        {
            return Task.Run(() => GetByIdInternal<T>(id));
        }


        /// <summary>
        /// Finds the interoperable model (patient, session, ...) that an outside system knows by this
        /// id; a model with no such id resolves to null.
        /// </summary>
        public Task<T> GetById<T>(string interoperabilityId)
            where T : BaseModel
        {
            if (!typeof(BaseInteroperableModel).IsAssignableFrom(typeof(T)))
            {
                return Task.FromResult<T>(null);
            }
            return Set<T>().FirstOrDefaultAsync(x => EF.Property<string>(x, nameof(BaseInteroperableModel.InteroperabilityId)) == interoperabilityId);
        }


        public Task<T> FirstOrDefault<T, TKey>(Expression<Func<T, TKey>> orderBySelector, Func<T, bool> predicate = null)
            where T : BaseModel
        {
            return Task.Run(() => FirstOrDefaultInternal(orderBySelector, predicate));
        }


        public Task<T> LastOrDefault<T, TKey>(Expression<Func<T, TKey>> orderBySelector, Func<T, bool> predicate = null)
            where T : BaseModel
        {
            return Task.Run(() => LastOrDefaultInternal(orderBySelector, predicate));
        }
        #endregion Single Retrieve


        #region Multiple Retrieve
        /// <summary>
        /// Results come back in the order of ids, not in database order; see
        /// GetMultipleByIdInternal.
        /// </summary>
        public Task<List<T>> GetMultipleById<T>(params int[] ids)
            where T : BaseModel
        {
            return Task.Run(() => GetMultipleByIdInternal<T>(ids));
        }


        public Task<int> CountAll<T>()
            where T : BaseModel
        {
            return Task.Run(() => CountAllInternal<T>());
        }


        public Task<int> CountAll<T>(Expression<Func<T, bool>> selector)
            where T : BaseModel
        {
            return Task.Run(() => CountAllInternal(selector));
        }


        public Task<bool> ExistsAny<T>(Expression<Func<T, bool>> searchExpression)
            where T : BaseModel
        {
            return Task.Run(() => ExistsAnyInternal(searchExpression));
        }


        public Task<List<T>> GetAll<T>()
            where T : BaseModel
        {
            return Task.Run(() => GetAllInternal<T>());
        }


        public Task<List<T>> GetAll<T>(int page, int quantity)
            where T : BaseModel
        {
            return Task.Run(() => GetAllInternal<T>(page, quantity));
        }


        public Task<List<T>> GetAll<T, TKey>(Expression<Func<T, TKey>> orderBySelector, bool orderByDescending = false)
            where T : BaseModel
        {
            return Task.Run(() => GetAllInternal(orderBySelector, orderByDescending));
        }
        #endregion Multiple Retrieve


        #region Save
        /// <summary>
        /// An Id of 0 decides between insert and update; action is only forwarded to the audit
        /// entry and may be null.
        /// </summary>
        public Task<SaveActionResult> SaveEntity<T>(T entity, bool writeLog = true, LogAction? action = null)
            where T : BaseModel
        {
            return Task.Run(() => SaveEntityInternal(entity, writeLog, action));
        }


        public Task<SaveActionResult> SaveMultipleEntities<T>(IEnumerable<T> models, bool writeLog = true, LogAction? action = null)
            where T : BaseModel
        {
            return Task.Run(() => SaveMultipleEntitiesInternal(models, writeLog, action));
        }
        #endregion Save


        #region Search
        public Task<List<T>> Search<T>(Expression<Func<T, bool>> searchExpression)
            where T : BaseModel
        {
            return Task.Run(() => SearchInternal(searchExpression));
        }
        #endregion Search


        #region Delete
        public Task<SaveActionResult> SoftDelete<T>(T entity, bool writeLog)
            where T : BaseModel
        {
            return Task.Run(() => SoftDeleteInternal(entity, writeLog));
        }


        public Task<SaveActionResult> SoftDelete<T>(IEnumerable<T> entities, bool writeLog)
            where T : BaseModel
        {
            return Task.Run(() => SoftDeleteInternal(entities, writeLog));
        }


        /// <summary>
        /// Unlike the retrieve and save methods, this runs synchronously on the caller's thread.
        /// </summary>
        public SaveActionResult PersistentDelete<T>(int entityId, bool writeLog)
            where T : BaseModel
        {
            return PersistentDeleteInternal<T>(entityId, writeLog);
        }


        public SaveActionResult PersistentDelete<T>(IEnumerable<int> entityIds, bool writeLog)
            where T : BaseModel
        {
            return PersistentDeleteInternal<T>(entityIds, writeLog);
        }
        #endregion Delete

        /// <summary>
        /// Entities loaded through the previous context are not tracked by the newly resolved one.
        /// Setting the log repository's path as well makes audit entries land in the same file as
        /// the data.
        /// </summary>
        public void ChangeDatabasePath(string newPath)
        {
            dbContext = ValneviaDependencyInjector.Instance.ResolveDbContext(newPath);
            logEntryRepository.DatabasePath = newPath;
        }


        #region Implementation
        #region Single Retrieve
        /// <summary>
        /// Called by PersistentDeleteInternal, so an override here also changes which entity a
        /// permanent delete removes.
        /// </summary>
        protected virtual T GetByIdInternal<T>(int id)
            where T : BaseModel
        {
            return Set<T>().SingleOrDefault(x => x.Id == id);
        }


        /// <summary>
        /// predicate is a Func, not an Expression, so FirstOrDefault(predicate) binds to the
        /// in-memory LINQ overload. The ordered rows are enumerated and the filter runs on the
        /// client, stopping at the first match.
        /// </summary>
        protected virtual T FirstOrDefaultInternal<T, TKey>(Expression<Func<T, TKey>> orderBySelector, Func<T, bool> predicate = null)
            where T : BaseModel
        {
            var query = Set<T>()
                            .OrderBy(orderBySelector);

            if (predicate == null)
            {
                return query.FirstOrDefault();
            }
            else
            {
                return query.FirstOrDefault(predicate);
            }
        }


        /// <summary>
        /// Uses the same ascending order as FirstOrDefaultInternal and takes the last element. With
        /// a predicate, the ordered rows are filtered in memory because the predicate is a Func.
        /// </summary>
        protected virtual T LastOrDefaultInternal<T, TKey>(Expression<Func<T, TKey>> orderBySelector, Func<T, bool> predicate = null)
            where T : BaseModel
        {
            var query = Set<T>()
                            .OrderBy(orderBySelector);

            if (predicate == null)
            {
                return query.LastOrDefault();
            }
            else
            {
                return query.LastOrDefault(predicate);
            }
        }
        #endregion Single Retrieve


        #region Multiple Retrieve
        protected virtual List<T> GetMultipleByIdInternal<T>(params int[] ids)
            where T : BaseModel
        {
            // ids.Contains inside the expression lets the provider filter by the whole id list in
            // one query; ids with no matching row are simply absent from the result.
            var searchResult = Set<T>()
                .Where(x => ids.Contains(x.Id))
                .ToList();

            var idsList = ids.ToList();

            // Restores the caller's order in memory. For example, ids [7, 3, 9] returned as 3, 7,
            // 9 are sorted by their index in idsList (1, 0, 2) into 7, 3, 9.
            return searchResult.OrderBy(x => idsList.IndexOf(x.Id))
                               .ToList();
        }




        protected virtual List<T> GetAllInternal<T>()
            where T : BaseModel
        {
            // Returns every row of the set, including those marked Deleted.
            return Set<T>().ToList();
        }




        /// <summary>
        /// page is zero-based: page 2 with quantity 10 skips 20 rows and returns rows 21 to 30. No
        /// ordering is applied here, and Deleted rows are not filtered out.
        /// </summary>
        protected virtual List<T> GetAllInternal<T>(int page, int quantity)
             where T : BaseModel
        {
            return Set<T>()
                    .Skip(page * quantity)
                    .Take(quantity)
                    .ToList();
        }


        protected virtual List<T> GetAllInternal<T, TKey>(Expression<Func<T, TKey>> orderBySelector, bool orderByDescending = false)
            where T : BaseModel
        {
            // Of the retrieve methods, only this overload excludes soft-deleted rows before
            // ordering.
            var query = Set<T>()
                .Where(x=>!x.Deleted);

            return (orderByDescending ? query.OrderByDescending(orderBySelector) : query.OrderBy(orderBySelector))
                .ToList();
        }

        /// <summary>
        /// The expression is applied to Set&lt;T&gt;() as given, so soft-deleted rows are returned
        /// unless the expression itself excludes them.
        /// </summary>
        protected virtual List<T> SearchInternal<T>(Expression<Func<T, bool>> searchExpression)
            where T : BaseModel
        {
            var set = Set<T>();

            return set.Where(searchExpression)
                .ToList();
        }


        protected virtual bool ExistsAnyInternal<T>(Expression<Func<T, bool>> searchExpression)
            where T : BaseModel
        {
            // Materializes every matching row through SearchInternal and then checks the list's
            // Count, rather than asking the database for a single row.
            return SearchInternal(searchExpression).Count > 0;
        }


        protected virtual int CountAllInternal<T>()
            where T : BaseModel
        {
            return Set<T>().Count();
        }


        protected virtual int CountAllInternal<T>(Expression<Func<T, bool>> selector)
            where T : BaseModel
        {
            // The selector is an Expression, so the count is computed by the provider instead of
            // in memory.
            return Set<T>().Count(selector);
        }
        #endregion Multiple Retrieve


        #region Save
        protected virtual SaveActionResult SaveEntityInternal<T>(T entity, bool writeLog, LogAction? action)
            where T : BaseModel
        {
            // isNew is captured before saving so the log category reflects the state the entity
            // had when the method was called.
            bool isNew = true;
            if (entity.Id == 0)
            {
                dbContext.Add(entity);
            }
            else
            {
                isNew = false;
                dbContext.Update(entity);
            }


            // A single SaveDbContext call commits the add or update. Its row count decides whether
            // a log entry is written and is returned to the caller.
            int affectedRows = SaveDbContext();

            if (writeLog && affectedRows > 0)
            {
                // Audit entries are skipped when nothing was saved, even if writeLog is true.
                AddLogEntry(entity, isNew ? LogSubCategory.CREATE : LogSubCategory.UPDATE, action);
            }

            // entity.Id is read after saving, so for an insert it carries whatever key the entity
            // holds once the save completes.
            return new SaveActionResult(entity.Id, affectedRows);
        }


        protected virtual SaveActionResult SaveMultipleEntitiesInternal<T>(IEnumerable<T> entities, bool writeLog, LogAction? action)
            where T : BaseModel
        {
            // Maps each entity to true when it was added and false when it was updated, so the log
            // categories can be chosen after the shared save.
            Dictionary<T, bool> entitiesSaved = new();

            foreach (var entity in entities)
            {
                if (entity.Id == 0)
                {
                    if (entitiesSaved.ContainsKey(entity))
                    {
                        continue;
                    }

                    dbContext.Add(entity);
                    entitiesSaved.Add(entity, true);
                }
                else
                {
                    dbContext.Update(entity);
                    entitiesSaved.Add(entity, false);
                }
            }


            // All adds and updates in the batch are committed together by one SaveDbContext call.
            int affectedRows = SaveDbContext();

            if (writeLog && affectedRows > 0)
            {
                // Once the batch has saved at least one row, every entity in the batch gets its
                // own CREATE or UPDATE entry.
                foreach (var item in entitiesSaved)
                {
                    if (item.Value)
                    {
                        AddLogEntry(item.Key, LogSubCategory.CREATE, action);
                    }
                    else
                    {
                        AddLogEntry(item.Key, LogSubCategory.UPDATE, action);
                    }
                }
            }

            // The id slot is 0 because a batch has no single id; only the total affected-row count
            // is meaningful.
            return new SaveActionResult(0, affectedRows);
        }
        #endregion Save


        #region Delete
        protected virtual SaveActionResult SoftDeleteInternal<T>(T entity, bool writeLog)
            where T : BaseModel
        {
            // The flag is set before saving, so the save path sees an existing entity as an
            // update. An entity with Id 0 would be inserted already marked Deleted.
            entity.Deleted = true;

            return SaveEntityInternal(entity, writeLog, null);
        }



        protected virtual SaveActionResult SoftDeleteInternal<T>(IEnumerable<T> entities, bool writeLog)
            where T : BaseModel
        {
            // All entities are flagged first so the whole batch goes through one
            // SaveMultipleEntitiesInternal call and one save. The null action means log entries
            // carry no LogAction.
            foreach (var entity in entities)
            {
                entity.Deleted = true;
            }

            return SaveMultipleEntitiesInternal(entities, writeLog, null);
        }


        protected virtual SaveActionResult PersistentDeleteInternal<T>(int entityId, bool writeLog)
            where T : BaseModel
        {
            // Loads the entity by id first because Remove needs a tracked instance.
            var entity = GetByIdInternal<T>(entityId);

            if (entity != null)
            {
                dbContext.Remove(entity);
                var saveResult = SaveDbContext();

                return new SaveActionResult(entity.Id, saveResult);
            }

            // When no row has the id, the database is not touched and both the id and the row
            // count are returned as 0.
            return new SaveActionResult(0, 0);
        }

        protected virtual SaveActionResult PersistentDeleteInternal<T>(IEnumerable<int> entityIds, bool writeLog)
            where T : BaseModel
        {
            // Ids with no matching row are skipped, so the removal covers only entities that were
            // found.
            var entities = GetMultipleByIdInternal<T>(entityIds.ToArray());

            foreach (var entity in entities)
            {
                dbContext.Remove(entity);
            }

            // One save commits every removal. The returned count is the number of rows affected,
            // and the id slot is 0.
            var saveResult = SaveDbContext();

            return new SaveActionResult(0, saveResult);
        }
        #endregion Delete
        #endregion Implementation
    }
}
