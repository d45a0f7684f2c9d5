/*
 * A calibration unit of work with no members of its own; every operation comes from the Entity
 * Framework base.
 */
using SyviVia.Implementations.UnitOfWork;
using SyviVia.Interfaces.Repositories;
using SyviVia.Interfaces.UnitOfWork;

namespace SyviVia.UnitsOfWork.DataTypes;

public class CalibrationUnitOfWork : EntityFrameworkUnitOfWork, ICalibrationUnitOfWork
{
    public CalibrationUnitOfWork(ValneviaDbContext dbContext, ILogEntryRepository logEntryRepository)
        : base(dbContext, logEntryRepository)
    {
    }
}
