/*
 * A unit of work for interoperability connections that adds nothing to the Entity Framework base
 * and only passes its context and log repository through.
 */
using SyviVia.Implementations.UnitOfWork;
using SyviVia.Interfaces.Repositories;
using SyviVia.Interfaces.UnitOfWork;

namespace SyviVia.UnitsOfWork.DataTypes;

public class InteroperabilityConnectionUnitOfWork : EntityFrameworkUnitOfWork, IInteroperabilityConnectionUnitOfWork
{
    public InteroperabilityConnectionUnitOfWork(ValneviaDbContext dbContext, ILogEntryRepository logEntryRepository)
        : base(dbContext, logEntryRepository)
    {
    }
}
