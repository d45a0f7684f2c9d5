/*
 * Adds no members; all of its work goes through the inherited EntityFrameworkUnitOfWork, built on
 * the shared context and log repository.
 */
using SyviVia.Interfaces.Repositories;
using SyviVia.Interfaces.UnitOfWork;

namespace SyviVia.Implementations.UnitOfWork
{
    public class PatientRiskFactorUnitOfWork : EntityFrameworkUnitOfWork, IPatientRiskFactorUnitOfWork
    {
        public PatientRiskFactorUnitOfWork(ValneviaDbContext dbContext, ILogEntryRepository logEntryRepository) : base(dbContext, logEntryRepository) { }
    }
}
