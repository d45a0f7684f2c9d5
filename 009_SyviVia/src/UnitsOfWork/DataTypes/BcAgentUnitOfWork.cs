/*
 * Looks up challenge agents for spirometry trials: the agent of the most recent pre-comparison
 * trial, one agent by id or case-insensitive description, the agent flagged IsMethacoline, and
 * whether any trial uses a given agent. All queries run on the database context inherited from the
 * unit-of-work base.
 */
using Microsoft.EntityFrameworkCore;
using SyviVia.Implementations.UnitOfWork;
using SyviVia.Interfaces.Repositories;
using SyviVia.Interfaces.UnitOfWork;
using BradeRio;


namespace SyviVia.UnitsOfWork.DataTypes;

public class BcAgentUnitOfWork : EntityFrameworkUnitOfWork, IBcAgentUnitOfWork
{
    public BcAgentUnitOfWork(ValneviaDbContext dbContext, ILogEntryRepository logEntryRepository)
        : base(dbContext, logEntryRepository)
    {
    }

    public async Task<int?> GetLastUsedBcAgentIdAsync()
    {
        // Sorting ascending by DateAndTime and taking the last match gives the newest
        // bronchial challenge trial, or null when there is none.
        var trial = await this.Set<TrialSpiro>().OrderBy(t => t.DateAndTime)
            .LastOrDefaultAsync(ts => ts.PrePostTrial == PrePostTrialCode.BRCH);

        return trial?.BcAgent?.Id;
    }

    public async Task<BcAgent> GetByIdNoTrackAsync(int id)
    {
        return await this.Set<BcAgent>().AsNoTracking().SingleOrDefaultAsync(d => d.Id == id);
    }

    public async Task<int?> GetMethacolineIdAsync()
    {
        return (await this.Set<BcAgent>().SingleOrDefaultAsync(d => d.IsMethacoline))?.Id;
    }

    public async Task<BcAgent> GetByDescriptionAsync(string description)
    {
        return await this.Set<BcAgent>().SingleOrDefaultAsync(d => d.Description.ToLower() == description.ToLower());
    }

    public async Task<bool> IsUsedBcAgentByIdAsync(int id)
    {
        return await dbContext.TrialsSpiro.AnyAsync(d => d.BcAgent.Id == id);
    }
}
