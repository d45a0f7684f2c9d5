/*
 * Reads and maintains the catalogue of oximetry phases, and every phase created here is
 * non-default and of the Custom type. Each call opens and disposes its own context from the
 * factory resolved at construction. Reads use AsNoTracking because the results leave the context.
 * Update and delete refuse default phases, and IsPhaseInUseAsync reports whether any trial phase
 * links to a given phase, which callers can check before deleting.
 */
using Microsoft.EntityFrameworkCore;
using SyviVia;
using BradeRio;
using DrataRa.Services.DbAppContextFactory.Interface;
using DrataRa.Services.Oximetry.Interfaces;

namespace DrataRa.Services.Oximetry
{
    public class OxiPhasesService : IOxiPhasesService
    {
        private readonly IAppContextFactory _dbContextFactory;

        public OxiPhasesService()
        {
            _dbContextFactory = DrataRaDependencyInjector.Instance.Resolve<IAppContextFactory>();
        }

        /// <summary>
        /// Returns every phase, default and custom, with no ordering applied.
        /// </summary>
        public async Task<List<OxiPhase>> GetAllAsync()
        {
            await using var context = _dbContextFactory.GetAppContext();
            return await context.Set<OxiPhase>()
                .AsNoTracking()
                .ToListAsync();
        }

        public async Task<List<OxiPhase>> GetCustomPhasesAsync()
        {
            await using var context = _dbContextFactory.GetAppContext();
            // Sorting on the lower-cased description makes the order case-insensitive, so "apnea"
            // comes before "Baseline".
            return await context.Set<OxiPhase>()
                .AsNoTracking()
                .Where(p => !p.IsDefault && p.PhaseType == PhaseType.Custom)
                .OrderBy(p => p.Description.ToLower())
                .ToListAsync();
        }


        public async Task<int> CreateCustomPhaseAsync(string description, string color)
        {
            await using var context = _dbContextFactory.GetAppContext();
            // Starts with an empty TrialPhases list so the navigation is not null on the new
            // entity.
            var newPhase = new OxiPhase
            {
                Description = description,
                Color = color,
                IsDefault = false,
                PhaseType = PhaseType.Custom,
                TrialPhases = new List<TrialOxiPhase>()
            };
            context.Set<OxiPhase>().Add(newPhase);
            await context.SaveChangesAsync();
            // SaveChangesAsync fills the generated key into the entity, so reading Id after the
            // save gives the new row's id.
            return newPhase.Id;
        }

        public async Task<bool> UpdateCustomPhaseAsync(int id, string description, string color)
        {
            await using var context = _dbContextFactory.GetAppContext();
            var phase = await context.Set<OxiPhase>().FindAsync(id);
            // A missing or default phase is left untouched and gives false.
            if (phase == null || phase.IsDefault) return false;
            phase.Description = description;
            phase.Color = color;
            // Update marks every property as modified, so the save writes the row even when
            // description and color are unchanged, and the method returns true.
            context.Set<OxiPhase>().Update(phase);
            await context.SaveChangesAsync();
            return true;
        }

        public async Task<bool> DeleteCustomPhaseAsync(int id)
        {
            await using var context = _dbContextFactory.GetAppContext();
            // Loading TrialPhases with the phase puts the linked trial rows under tracking when
            // the phase is removed, and what happens to them follows the model's delete
            // configuration.
            var phase = await context.Set<OxiPhase>()
                .Include(p => p.TrialPhases)
                .FirstOrDefaultAsync(p => p.Id == id);
            if (phase == null || phase.IsDefault) return false;
            context.Set<OxiPhase>().Remove(phase);
            await context.SaveChangesAsync();
            return true;
        }

        public async Task<bool> IsPhaseInUseAsync(int id)
        {
            await using var context = _dbContextFactory.GetAppContext();
            var phase = await context.Set<OxiPhase>()
                .Include(p => p.TrialPhases)
                .FirstOrDefaultAsync(p => p.Id == id);
            // A missing phase counts as not in use.
            return phase != null && phase.TrialPhases != null && phase.TrialPhases.Any();
        }
    }
}
