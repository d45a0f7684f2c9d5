/*
 * Links a catalogue phase to an oximetry trial for a time range and removes such links, with each
 * call using its own context from the factory resolved at construction. Neither method reports
 * whether anything changed.
 */
using Microsoft.EntityFrameworkCore;
using BradeRio;
using DrataRa.Services.DbAppContextFactory.Interface;
using DrataRa.Services.Oximetry.Interfaces;

namespace DrataRa.Services.Oximetry
{
    public class TrialOxiPhasesService: ITrialOxiPhasesService
    {
        private readonly IAppContextFactory _dbContextFactory;

        public TrialOxiPhasesService()
        {
            _dbContextFactory = DrataRaDependencyInjector.Instance.Resolve<IAppContextFactory>();
        }

        public async Task AddPhaseAsync(int trialOxiId, int phaseId, DateTime startDate, DateTime endDate)
        {
            await using var context = _dbContextFactory.GetAppContext();
            // Each call inserts a new link, so one phase may appear on a trial several times with
            // different ranges.
            context.Set<TrialOxiPhase>().Add(new TrialOxiPhase { TrialId = trialOxiId, OxiPhaseId = phaseId, StartTime = startDate, EndTime = endDate });
            await context.SaveChangesAsync();
        }

        public async Task RemovePhaseAsync(int trialOxiId, int phaseId)
        {
            await using var context = _dbContextFactory.GetAppContext();
            // Matches on trial and phase together, so every range of that phase on the trial is
            // removed, not just one, and no match saves nothing.
            var phases = await context.Set<TrialOxiPhase>().Where(p => p.TrialId == trialOxiId && p.OxiPhaseId == phaseId).ToListAsync();
            context.Set<TrialOxiPhase>().RemoveRange(phases);
            await context.SaveChangesAsync();
        }
    }
}
