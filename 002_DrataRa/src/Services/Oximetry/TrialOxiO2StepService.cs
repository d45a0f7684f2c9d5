/*
 * Adds, removes and clears oxygen steps belonging to an oximetry trial, each step having a type,
 * an amount and a time range. Every method works in a short-lived context from the factory
 * resolved in the constructor, and nothing is cached between calls.
 */
using Microsoft.EntityFrameworkCore;
using BradeRio;
using DrataRa.Services.DbAppContextFactory.Interface;
using DrataRa.Services.Oximetry.Interfaces;

namespace DrataRa.Services.Oximetry
{
    public class TrialOxiO2StepService : ITrialOxiO2StepService
    {
        private readonly IAppContextFactory _dbContextFactory;

        public TrialOxiO2StepService()
        {
            _dbContextFactory = DrataRaDependencyInjector.Instance.Resolve<IAppContextFactory>();
        }

        public async Task<bool> AddPhaseAsync(int trialOxiId, string description, DateTime startDate, DateTime endDate, OxygenPhaseType phaseType, float amount)
        {
            await using var context = _dbContextFactory.GetAppContext();
            context.Set<TrialOxiO2Step>().Add(new TrialOxiO2Step
            {
                TrialId = trialOxiId, Description = description, StartTime = startDate, EndTime = endDate, OxygenPhaseType = phaseType, Amount = amount
            });
            // True only if at least one row was saved.
            return await context.SaveChangesAsync() > 0;
        }

        public async Task<bool> RemovePhaseAsync(int trialOxiO2PhaseId)
        {
            await using var context = _dbContextFactory.GetAppContext();
            // Looks up by the step's primary key, and an unknown id returns false without saving.
            var step = await context.Set<TrialOxiO2Step>().FindAsync(trialOxiO2PhaseId);
            if (step == null)
                return false;
            context.Set<TrialOxiO2Step>().Remove(step);
            return await context.SaveChangesAsync() > 0;
        }

        public async Task<bool> ClearAsync(int trialOxiId)
        {
            await using var context = _dbContextFactory.GetAppContext();
            // Removes all steps of the trial in one save and returns true even when the trial had
            // none.
            context.Set<TrialOxiO2Step>().RemoveRange(await context.Set<TrialOxiO2Step>().Where(s => s.TrialId == trialOxiId).ToListAsync());
            await context.SaveChangesAsync();
            return true;
        }
    }
}
