/*
 * Adds, edits, deletes and clears artifact intervals recorded against an oximetry trial. Each
 * method opens its own context from the factory resolved in the constructor and disposes it when
 * done, so no tracked entities carry over between calls. The bool results report whether a row was
 * written, except for ClearAsync, which returns true in every case where it completes.
 */
using Microsoft.EntityFrameworkCore;
using BradeRio;
using DrataRa.Services.DbAppContextFactory.Interface;
using DrataRa.Services.Oximetry.Interfaces;

namespace DrataRa.Services.Oximetry
{
    public class OxiArtifactsService : IOxiArtifactsService
    {
        /// <summary>
        /// Resolved once at construction, and each call asks it for a fresh context.
        /// </summary>
        private readonly IAppContextFactory _dbContextFactory;

        public OxiArtifactsService()
        {
            _dbContextFactory = DrataRaDependencyInjector.Instance.Resolve<IAppContextFactory>();
        }

        public async Task<bool> AddAsync(int trialOxiId, string description, DateTime startDate, DateTime endDate)
        {
            await using var context = _dbContextFactory.GetAppContext();
            context.Set<TrialOxiArtifact>().Add(new TrialOxiArtifact { TrialId = trialOxiId, Description = description, StartTime = startDate, EndTime = endDate });
            // True only when SaveChangesAsync reports at least one affected row.
            return await context.SaveChangesAsync() > 0;
        }

        public async Task<bool> UpdateAsync(int trialArtifactId, string description, DateTime startDate, DateTime endDate)
        {
            await using var context = _dbContextFactory.GetAppContext();
            // FindAsync looks up by primary key, so this takes the artifact's own id, not the
            // trial id.
            var artifact = await context.Set<TrialOxiArtifact>().FindAsync(trialArtifactId);
            if (artifact == null)
                return false;
            artifact.Description = description;
            artifact.StartTime = startDate;
            artifact.EndTime = endDate;
            // If the new values equal the stored ones, change tracking finds nothing to save, and
            // the method returns false even though the artifact exists.
            return await context.SaveChangesAsync() > 0;
        }

        public async Task<bool> DeleteAsync(int trialArtifactId)
        {
            await using var context = _dbContextFactory.GetAppContext();
            var artifact = await context.Set<TrialOxiArtifact>().FindAsync(trialArtifactId);
            if (artifact == null)
                return false;
            context.Set<TrialOxiArtifact>().Remove(artifact);
            return await context.SaveChangesAsync() > 0;
        }

        public async Task<bool> ClearAsync(int trialOxiId)
        {
            await using var context = _dbContextFactory.GetAppContext();
            // Loads every artifact of the trial and removes them in one save, so a trial with no
            // artifacts still returns true.
            context.Set<TrialOxiArtifact>().RemoveRange(await context.Set<TrialOxiArtifact>().Where(a => a.TrialId == trialOxiId).ToListAsync());
            await context.SaveChangesAsync();
            return true;
        }
    }
}
