/*
 * Pages through undeleted trials and supplies the text and values that go with a trial's audit log
 * entry. The Generate methods only read the model passed in and never touch the database.
 */
using SyviVia.Interfaces;
using SyviVia.Interfaces.Repositories;
using SyviVia.Interfaces.UnitOfWork;
using BradeRio;
using Microsoft.EntityFrameworkCore;
using SyviVia.Enums;

namespace SyviVia.Implementations.UnitOfWork
{
    /// <summary>
    /// The trial unit
    /// </summary>
    public class TrialUnitOfWork : EntityFrameworkUnitOfWork, ITrialUnitOfWork, ILoggingUnitOfWork
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TrialUnitOfWork"/> class.
        /// </summary>
        /// <param name="dbContext">The database context.</param>
        /// <param name="logEntryRepository">The log entry repository.</param>
        public TrialUnitOfWork(ValneviaDbContext dbContext, ILogEntryRepository logEntryRepository) : base(dbContext, logEntryRepository)
        {
        }

        /// <summary>
        /// Gets all trials.
        /// </summary>
        /// <param name="page">The page.</param>
        /// <param name="quantity">The quantity.</param>
        /// <returns></returns>
        public Task<List<Trial>> GetAllTrials(int page, int quantity)
        {
            // Zero-based paging: page 0 with quantity 50 returns the first 50 undeleted trials,
            // and page 1 returns the next 50.
            return GetUndeleted<Trial>().Skip(page * quantity).Take(quantity).ToListAsync();
        }

        /// <summary>
        /// Generates the additional description.
        /// </summary>
        /// <typeparam name="M"></typeparam>
        /// <param name="model">The model.</param>
        /// <returns></returns>
        public string GenerateAdditionalDescription<M>(M model)
        {
            if (model is Trial trial)
            {
                // Combines the trial type as a custom string with the trial date in long date
                // format, each under its log resource label.
                return $"{Properties.LogResources.TrialType}: {trial.TrialType.ToCustomString()} - {Properties.LogResources.TrialDate}: {trial.DateAndTime.ToLongDateString()}";
            }

            // Models that are not trials get an empty description.
            return "";
        }

        /// <summary>
        /// Generates the additional values.
        /// </summary>
        /// <typeparam name="M"></typeparam>
        /// <param name="model">The model.</param>
        /// <returns></returns>
        public int[] GenerateAdditionalValues<M>(M model)
        {
            // Trials add no extra values to log entries, so the array is always empty.
            return [];
        }
    }
}
