/*
 * Finds the post step id of the newest post (bronchodilator) trial, or null when there is none.
 */
using Microsoft.EntityFrameworkCore;
using SyviVia.Implementations.UnitOfWork;
using SyviVia.Interfaces.Repositories;
using SyviVia.Interfaces.UnitOfWork;
using BradeRio;

namespace SyviVia.UnitsOfWork.DataTypes;

public class PostStepUnitOfWork : EntityFrameworkUnitOfWork, IPostStepUnitOfWork
{
    public PostStepUnitOfWork(ValneviaDbContext dbContext, ILogEntryRepository logEntryRepository)
        : base(dbContext, logEntryRepository)
    {
    }

    public Task<int?> GetLastUsedPostStepId()
    {
        // Task.Run moves the synchronous query onto a thread-pool thread; sorting ascending by
        // DateAndTime makes the last match the newest.
        return Task.Run(() => this.Set<TrialSpiro>().OrderBy(t => t.DateAndTime)
            .LastOrDefault(ts => ts.PrePostTrial == PrePostTrialCode.Post)?.PostStepId);
    }
}
