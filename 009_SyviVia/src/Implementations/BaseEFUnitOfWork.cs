/*
 * Base unit of work over an Entity Framework Core context that derived units of work use to query
 * entity sets, save changes and write log entries. The constructor points the log repository at
 * the context's database path. Both save wrappers pass any exception to the exception handler and
 * report 0 rows instead of throwing. Dispose optionally clears the change tracker and then raises
 * a static event carrying the context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using SyviVia.Enums;
using SyviVia.Interfaces;
using SyviVia.Interfaces.Repositories;
using SyviVia.Model;
using BradeRio;
using SeltaVel;
using Microsoft.EntityFrameworkCore;

namespace SyviVia.Implementations
{
	public abstract class BaseEFUnitOfWork : IBaseUnitOfWork
	{
		protected ValneviaDbContext dbContext;
		protected readonly ILogEntryRepository logEntryRepository;

		protected bool ShouldClearChangeTrackerWhenDisposed { get; set; } = true;
		protected bool ShouldInvokeDbContextEventWhenDisposed { get; set; } = true;

		public BaseEFUnitOfWork(ValneviaDbContext dbContext, ILogEntryRepository logEntryRepository)
		{
			this.dbContext = dbContext;
			this.logEntryRepository = logEntryRepository;
			// Gives the log repository the context's database path, so every log entry written
			// later goes to the same database.
			this.logEntryRepository.DatabasePath = this.dbContext.DatabasePath;
		}

		protected DbSet<T> Set<T>() where T : BaseModel
		{
			return dbContext.Set<T>();
		}

		/// <summary>
		/// Soft-delete filter: rows with Deleted set stay in the table but are left out; the query
		/// runs only when enumerated.
		/// </summary>
		protected IQueryable<T> GetUndeleted<T>() where T : BaseModel
		{
			return Set<T>().Where(e => !e.Deleted);
		}

		protected async Task<int> SaveDbContextAsync()
		{
			try
			{
				return await dbContext.SaveChangesAsync();
			}
			catch (Exception ex)
			{
				// The exception is handed to the handler and not rethrown, so callers see 0 rows
				// affected rather than an error.
				ValneviaExceptionHandler.ManageException(ex, true, true);
				return 0;
			}
		}

		protected int SaveDbContext()
		{
			try
			{
				return dbContext.SaveChanges();
			}
			catch (Exception ex)
			{
				ValneviaExceptionHandler.ManageException(ex, true, true);
                return 0;
            }
		}

		protected async Task<SaveActionResult> SaveAndGetResult(BaseModel entity)
		{
			// A failed save still yields a result, with 0 rows and whatever Id the entity holds.
			int rowsAffected = await SaveDbContextAsync();

			return new SaveActionResult(entity.Id, rowsAffected);
		}

		protected void AddLogEntry<TEntity>(TEntity entity, LogSubCategory subCategory, LogAction? action = null) where TEntity : BaseModel
		{
			AddLogEntry<TEntity>(entity, LogCategory.DATABASE, subCategory, action);
		}

		protected void AddLogEntry<TEntity>(TEntity entity, LogCategory category, LogSubCategory subCategory, LogAction? action) where TEntity : BaseModel
		{
			try
			{
				string additionalDescription = "";
				int[]? additionalValues = null;

				// Only subclasses that implement ILoggingUnitOfWork add a description and values;
				// others log an empty description and null values.
				if (this is ILoggingUnitOfWork loggingUnitOfWork)
				{
					additionalDescription = loggingUnitOfWork.GenerateAdditionalDescription(entity);
					additionalValues = loggingUnitOfWork.GenerateAdditionalValues(entity);
                }

				logEntryRepository.AddModelLogEntry(entity, category, subCategory, action, additionalDescription, additionalValues);
            }
			catch (Exception ex)
			{
				// Logging errors go to the handler and are swallowed, so a failed log write does
				// not abort the caller's work.
				ValneviaExceptionHandler.ManageException(ex, false);
			}
		}

		protected void AddLogEntry<TEntity>(IEnumerable<TEntity> entities, LogSubCategory subCategory, LogAction? action = null) where TEntity : BaseModel
		{
			try
			{
				logEntryRepository.AddMultipleLogEntry(entities, subCategory, action, string.Empty);
            }
			catch (Exception ex)
			{
				ValneviaExceptionHandler.ManageException(ex, false);
			}
		}

		public virtual void Dispose()
		{
			// The tracker is cleared before the event is raised, so with both flags true,
			// subscribers receive a context that tracks no entities.
			if (ShouldClearChangeTrackerWhenDisposed)
			{
                dbContext.ChangeTracker.Clear();
			}

			if (ShouldInvokeDbContextEventWhenDisposed)
			{
				OnUnitOfWorkDisposed?.Invoke(dbContext);
			}
		}

		/// <summary>
		/// The event is static, so one subscription is notified by the disposal of every unit of
		/// work of any subclass.
		/// </summary>
		public static event Action<ValneviaDbContext>? OnUnitOfWorkDisposed;

	}
}
