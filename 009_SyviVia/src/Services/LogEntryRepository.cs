/*
 * Each public add method builds one LogEntry and passes it to Write. Its Values field is JSON
 * holding the entity name, the entity ids and the additional values, and its Description joins the
 * action message with the extra text. Write saves under writeLock, then detaches the entry so the
 * context stops tracking it. Before each save, GetDbContext switches to a new context whenever
 * DatabasePath is set and differs from the current context's path. CheckLogSize keeps the table at
 * MaxLogEntries by deleting the lowest ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using BradeRio;
using Microsoft.EntityFrameworkCore;
using SyviVia.AdditionalModels;
using SyviVia.Enums;
using SyviVia.Interfaces.Repositories;

namespace SyviVia.Services
{
    /// <summary>
    /// Writes the log entries of the units of work into the LogEntries table of the database they work on.
    /// </summary>
    public class LogEntryRepository : ILogEntryRepository
    {
        /// <summary>
        /// Row limit enforced by CheckLogSize.
        /// </summary>
        private const int MaxLogEntries = 100000;
        private readonly object writeLock = new();
        private ValneviaDbContext dbContext;

        public LogEntryRepository(ValneviaDbContext dbContext)
        {
            this.dbContext = dbContext;
        }

        /// <summary>
        /// When non-blank and different from the current context's path, the next GetDbContext
        /// opens a new context on it; a blank value keeps the current context.
        /// </summary>
        public string DatabasePath { get; set; }

        public void SetDbContext(ValneviaDbContext dbContext)
        {
            lock (writeLock)
            {
                this.dbContext = dbContext;
            }
        }

        /// <summary>
        /// Shorthand that files the entry under LogCategory.DATABASE.
        /// </summary>
        public void AddModelLogEntry<TEntity>(TEntity entity, LogSubCategory subCategory, LogAction? action, string additionalDescription, int[] additionalValues) where TEntity : BaseModel
        {
            AddModelLogEntry(entity, LogCategory.DATABASE, subCategory, action, additionalDescription, additionalValues);
        }

        public void AddModelLogEntry<TEntity>(TEntity entity, LogCategory category, LogSubCategory subCategory, LogAction? action, string additionalDescription, int[] additionalValues) where TEntity : BaseModel
        {
            // A null entity still logs: its name falls back to TEntity's name and EntityIds is
            // empty.
            Write(new LogEntry
            {
                Category = category,
                SubCategory = subCategory,
                LogAction = action,
                Values = JsonSerializer.Serialize(new { Entity = entity == null ? typeof(TEntity).Name : EntityName(entity), EntityIds = entity == null ? Array.Empty<int>() : new[] { entity.Id }, AdditionalValues = additionalValues }),
                Description = Describe(action, additionalDescription)
            });
        }

        public void AddMultipleLogEntry<TEntity>(IEnumerable<TEntity> entities, LogSubCategory subCategory, LogAction? action, string additionalDescription, params int[] additionalValues) where TEntity : BaseModel
        {
            var list = entities.ToList();
            // An empty sequence writes nothing; otherwise one entry lists every id and takes its
            // entity name from the first element.
            if (list.Count == 0)
            {
                return;
            }

            Write(new LogEntry
            {
                Category = LogCategory.DATABASE,
                SubCategory = subCategory,
                LogAction = action,
                Values = JsonSerializer.Serialize(new { Entity = EntityName(list[0]), EntityIds = list.Select(e => e.Id).ToArray(), AdditionalValues = additionalValues }),
                Description = Describe(action, additionalDescription)
            });
        }

        public void AddArchiveLogEntry(int userId, params int[] sessionIds)
        {
            // Only this method sets CreatorId, and it leaves LogAction and Description unset.
            Write(new LogEntry
            {
                Category = LogCategory.DATABASE,
                SubCategory = LogSubCategory.ARCHIVE_DOWNLOAD,
                CreatorId = userId,
                Values = JsonSerializer.Serialize(new { Entity = nameof(Session), EntityIds = sessionIds })
            });
        }

        /// <summary>
        /// Keeps the newest entries only: past the limit, the oldest ones are deleted.
        /// </summary>
        public async Task CheckLogSize()
        {
            var context = GetDbContext();
            int count = await context.LogEntries.CountAsync();
            if (count <= MaxLogEntries)
            {
                return;
            }

            // With 100005 rows, Skip(100005 - 100000 - 1) = Skip(4) reads the 5th lowest id, and
            // deleting ids up to it removes 5 rows, leaving 100000.
            int lastIdToDelete = await context.LogEntries.OrderBy(l => l.Id).Skip(count - MaxLogEntries - 1).Select(l => l.Id).FirstAsync();
            await context.LogEntries.Where(l => l.Id <= lastIdToDelete).ExecuteDeleteAsync();
        }

        private void Write(LogEntry entry)
        {
            lock (writeLock)
            {
                var context = GetDbContext();
                context.LogEntries.Add(entry);
                try
                {
                    context.SaveChanges();
                }
                finally
                {
                    // Detaching in finally also runs when SaveChanges throws; otherwise the failed
                    // entry would stay Added and be saved again by the next SaveChanges on this
                    // context.
                    context.Entry(entry).State = EntityState.Detached;
                }
            }
        }

        private ValneviaDbContext GetDbContext()
        {
            if (!string.IsNullOrWhiteSpace(DatabasePath) && DatabasePath != dbContext?.DatabasePath)
            {
                dbContext = new ValneviaDbContext(DatabasePath);
            }
            return dbContext;
        }

        private static string EntityName(BaseModel entity)
        {
            var type = entity.GetType();
            // Lazy-loading proxies are generated subclasses in the Castle.Proxies namespace, so
            // the base type gives the model's own name.
            return type.Namespace == "Castle.Proxies" ? type.BaseType.Name : type.Name;
        }

        private static string Describe(LogAction? action, string additionalDescription)
        {
            // Null or empty parts are dropped: action message "A" with extra text "B" gives "A -
            // B", and if both parts are empty the result is "".
            return string.Join(" - ", new[] { action.GetLogMessage(), additionalDescription }.Where(s => !string.IsNullOrEmpty(s)));
        }
    }
}
