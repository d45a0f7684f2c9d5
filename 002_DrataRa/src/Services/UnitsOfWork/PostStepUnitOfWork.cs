/*
 * Reads post-step records: the description of one, and whether any undeleted trial still refers to
 * it.
 */
using Microsoft.EntityFrameworkCore;
using SyviVia;
using SyviVia.Implementations.UnitOfWork;
using SyviVia.Interfaces.Repositories;
using System.Threading.Tasks;
using System.Linq;
using DrataRa.Interfaces.UnitsOfWork;

namespace DrataRa.Services.UnitsOfWork;

public class PostStepUnitOfWork : BaseDesertUnitOfWork, IPostStepUnitOfWork
{
    public PostStepUnitOfWork(ValneviaDbContext dbContext, ILogEntryRepository logEntryRepository)
        : base(dbContext, logEntryRepository) { }

    public async Task<string> GetBronchodilatorDescriptionAsync(int postStepId)
    {
        var entity = await GetById<BradeRio.PostStep>(postStepId);
        // Returns null when no post step has this id.
        return entity?.Description;
    }

    public async Task<bool> IsUsedPostStepByIdAsync(int postStepId)
    {
        // Deleted trials are ignored, so a post step used only by deleted trials counts as unused.
        return await dbContext.TrialsSpiro
            .AnyAsync(t => t.PostStepId == postStepId && !t.Deleted);
    }
}    
