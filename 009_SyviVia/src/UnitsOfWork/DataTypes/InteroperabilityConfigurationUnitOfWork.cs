/*
 * A unit of work for interoperability configuration with no members of its own; all data access is
 * inherited from the Entity Framework base class.
 */
using SyviVia.Implementations.UnitOfWork;
using SyviVia.Interfaces.Repositories;
using SyviVia.Interfaces.UnitOfWork;

namespace SyviVia.UnitsOfWork.DataTypes;

public class InteroperabilityConfigurationUnitOfWork : EntityFrameworkUnitOfWork,
    IInteroperabilityConfigurationUnitOfWork
{
    public InteroperabilityConfigurationUnitOfWork(ValneviaDbContext dbContext, ILogEntryRepository logEntryRepository)
        : base(dbContext, logEntryRepository)
    {
    }
}
