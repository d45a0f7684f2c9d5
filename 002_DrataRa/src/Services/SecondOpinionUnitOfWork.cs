using SyviVia.Enums;
using SyviVia;
using SyviVia.AdditionalModels;
using SyviVia.Interfaces.Repositories;
using DrataRa.Interfaces.UnitsOfWork;
using Microsoft.EntityFrameworkCore;

namespace DrataRa.Services
{

	/// <summary>
	/// Reads and writes SecondOpinion entities, each linked to a session and to a request id.
	/// Lookups by session or request use SingleOrDefault, so they return null when nothing matches
	/// and throw when more than one row matches. The count methods take a set of session ids, have
	/// the database count matching rows, and return zero for an empty set.
	/// </summary>
	public class SecondOpinionUnitOfWork : BaseDesertUnitOfWork, ISecondOpinionUnitOfWork
	{
		public SecondOpinionUnitOfWork(ValneviaDbContext dbContext, ILogEntryRepository logEntryRepository) : base(dbContext, logEntryRepository)
		{
		}

		public async Task<DateTime> GetLastNotTreatedSecondOpinionStatusTransitionTime()
		{
            // MinAsync on a non-nullable date throws on an empty sequence, so the emptiness check
            // comes first, and the current time is returned when no qualifying row exists.
            if (!await Set<SyviVia.AdditionalModels.SecondOpinion>().AsNoTracking().AnyAsync(so => so.Status != SecondOpinionRequestStatus.FromExternalSource))
                return DateTime.Now;

            // Returns the earliest transition date among rows not marked FromExternalSource. For
            // example, rows dated 3 May and 1 May give 1 May. Both queries are untracked, because
            // they only read values.
            return await Set<SyviVia.AdditionalModels.SecondOpinion>().AsNoTracking().Where(so => so.Status != SecondOpinionRequestStatus.FromExternalSource).MinAsync(so => so.LastStateTransitionDate);
        }

        public SyviVia.AdditionalModels.SecondOpinion GetSecondOpinionBySessionId(int sessionId)
        {
            return Set<SyviVia.AdditionalModels.SecondOpinion>().SingleOrDefault(so => so.SessionId == sessionId);
        }

        public Task<SyviVia.AdditionalModels.SecondOpinion> GetSecondOpinionBySessionIdAsync(int sessionId)
        {
            return Set<SyviVia.AdditionalModels.SecondOpinion>().SingleOrDefaultAsync(so => so.SessionId == sessionId);
		}

		public Task<SyviVia.AdditionalModels.SecondOpinion> GetSecondOpinionByRequestId(int requestId)
		{ 
            return Set<SyviVia.AdditionalModels.SecondOpinion>().SingleOrDefaultAsync(so => so.RequestId == requestId);
        }

        public async Task SaveSecondOpinion(SyviVia.AdditionalModels.SecondOpinion secondOpinion)
		{
			await SaveEntity(secondOpinion);
		}

		public Task<int> CountSecondOpinionAsync(HashSet<int> set)
		{
			return Set<SyviVia.AdditionalModels.SecondOpinion>().CountAsync(so => set.Contains(so.SessionId));
		}

        public int CountSecondOpinion(HashSet<int> set)
        {
            return Set<SyviVia.AdditionalModels.SecondOpinion>().Count(so => set.Contains(so.SessionId));
        }
	}
}
