/*
 * Reads measurement units without change tracking: one unit by id, and the ids of the default
 * ConcentrationPercentage and MilligramsKilogram units. The results are detached, so edits made to
 * them are not saved by this context.
 */
using Microsoft.EntityFrameworkCore;
using SyviVia.Implementations.UnitOfWork;
using SyviVia.Interfaces.Repositories;
using SyviVia.Interfaces.UnitOfWork;
using BradeRio;


namespace SyviVia.UnitsOfWork.DataTypes;

public class MeasureUnitUnitOfWork : EntityFrameworkUnitOfWork, IMeasureUnitUnitOfWork
{
    public MeasureUnitUnitOfWork(ValneviaDbContext dbContext, ILogEntryRepository logEntryRepository)
        : base(dbContext, logEntryRepository)
    {
    }

    #region Implementation of IMeasureUnitUnitOfWork

    public async Task<MeasureUnit> GetByIdNoTrackAsync(int id)
    {
        return await this.dbContext.MeasureUnits.AsNoTracking().SingleOrDefaultAsync(m => m.Id == id);
    }

    public async Task<int?> GetConcentrationDefaultId()
    {
        // Returns null when no unit of this type is flagged as default; SingleOrDefault throws if
        // two are.
        return (await this.dbContext.MeasureUnits.AsNoTracking()
            .SingleOrDefaultAsync(u => u.IsDefault && u.MeasureUnitType == MeasureUnitType.Concentration))
            ?.Id;
    }

    public async Task<int?> GetDosageDefaultId()
    {
        return (await this.dbContext.MeasureUnits.AsNoTracking()
            .SingleOrDefaultAsync(u => u.IsDefault && u.MeasureUnitType == MeasureUnitType.Dosage))?.Id;
    }

    #endregion
}
