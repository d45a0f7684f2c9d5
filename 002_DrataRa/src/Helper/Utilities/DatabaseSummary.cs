// What a database holds (patients, sessions, trials), to compare the current database with a backup before restoring it.
using Microsoft.EntityFrameworkCore;
using SyviVia;

namespace DrataRa.Helper.Utilities;

internal class DatabaseSummary
{
    public bool IsCurrentDatabase { get; set; }
    public int PatientCount { get; init; }
    public int SessionCount { get; init; }
    public int TrialCount { get; init; }
}

internal static class DatabaseSummaryCreator
{
    internal static async Task<DatabaseSummary> CreateSummary(ValneviaDbContext dbContext) => new()
    {
        PatientCount = await dbContext.Patients.CountAsync(p => !p.Deleted),
        SessionCount = await dbContext.Sessions.CountAsync(s => !s.Deleted),
        TrialCount = await dbContext.Trials.CountAsync(t => !t.Deleted)
    };
}
