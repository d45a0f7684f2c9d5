/*
 * Records log entries for single models, batches of models and archived sessions. It works against
 * a DatabasePath and a ValneviaDbContext that are supplied from outside through SetDbContext.
 * CheckLogSize is a separate asynchronous step.
 */
using SyviVia.Enums;
using BradeRio;

using System.Collections.Generic;
using System.Threading.Tasks;

namespace SyviVia.Interfaces.Repositories;

public interface ILogEntryRepository
{
    string DatabasePath { get; set; }

    void AddModelLogEntry<TEntity>(TEntity entity, LogSubCategory subCategory, LogAction? action, string additionalDescription, int[] additionalValues) where TEntity : BaseModel;

    /// <summary>
    /// Same as the overload above, but the caller also picks the LogCategory.
    /// </summary>
    void AddModelLogEntry<TEntity>(TEntity entity, LogCategory category, LogSubCategory subCategory, LogAction? action, string additionalDescription, int[] additionalValues) where TEntity : BaseModel;

    /// <summary>
    /// additionalValues is params here, so callers may leave it out entirely.
    /// </summary>
    void AddMultipleLogEntry<TEntity>(IEnumerable<TEntity> entities, LogSubCategory subCategory, LogAction? action, string additionalDescription, params int[] additionalValues) where TEntity : BaseModel;

    void AddArchiveLogEntry(int userId, params int[] sessionIds);

    Task CheckLogSize();

    void SetDbContext(ValneviaDbContext dbContext);
}
