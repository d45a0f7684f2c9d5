/*
 * Saves spirometry details. For each SpirometryDetails it first reads the two compressed-value
 * properties, so their compressed form exists before the base class persists the entity.
 */
using SyviVia.Enums;
using SyviVia.Implementations.UnitOfWork;
using SyviVia.Interfaces.Repositories;
using SyviVia.Interfaces.UnitOfWork;
using SyviVia.Model;
using BradeRio;


namespace SyviVia.UnitsOfWork.DataTypes;

public class SpirometryDetailsUnitOfWork : EntityFrameworkUnitOfWork, ISpirometryDetailsUnitOfWork
{
    public SpirometryDetailsUnitOfWork(ValneviaDbContext dbContext, ILogEntryRepository logEntryRepository)
        : base(dbContext, logEntryRepository)
    {
    }

    protected override SaveActionResult SaveEntityInternal<T>(T entity, bool writeLog, LogAction? action = null)
    {
        if (entity is SpirometryDetails spirometryDetails)
        {
            //these calls makes the lazy loader run the compression process
            _ = spirometryDetails.BestAndPredictedValuesCompressed;
            _ = spirometryDetails.BestPostValuesCompressed;
        }

        // Entities of any other type go straight to the base save unchanged.
        return base.SaveEntityInternal(entity, writeLog, action);
    }
}
