/*
 * Removes one patient-risk factor link; the rest of its work goes through the inherited EntityFrameworkUnitOfWork, built on
 * the shared context and log repository.
 */
using SyviVia.Interfaces.Repositories;
using SyviVia.Interfaces.UnitOfWork;

namespace SyviVia.Implementations.UnitOfWork
{
    public class PatientRiskFactorUnitOfWork : EntityFrameworkUnitOfWork, IPatientRiskFactorUnitOfWork
    {
        public PatientRiskFactorUnitOfWork(ValneviaDbContext dbContext, ILogEntryRepository logEntryRepository) : base(dbContext, logEntryRepository) { }

        public int RemovePatientRiskFactor(int IdRiskFactor, int PatientId)
        {
            var links = dbContext.PatientRiskFactor.Where(p => p.RiskFactorId == IdRiskFactor && p.PatientId == PatientId).ToList();
            dbContext.PatientRiskFactor.RemoveRange(links);
            SaveDbContext();
            return links.Count;
        }
    }
}
