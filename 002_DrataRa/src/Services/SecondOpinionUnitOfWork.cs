using SyviVia;
using SyviVia.AdditionalModels;
using SyviVia.Interfaces.Repositories;
using DrataRa.Interfaces.UnitsOfWork;
using ValneviaWpfUtilities.Misc;
using Microsoft.EntityFrameworkCore;

namespace DrataRa.Services
{

	public class SecondOpinionUnitOfWork : BaseDesertUnitOfWork, ISecondOpinionUnitOfWork
	{
		public SecondOpinionUnitOfWork(ValneviaDbContext dbContext, ILogEntryRepository logEntryRepository) : base(dbContext, logEntryRepository)
		{
		}

		public async Task<DateTime> GetLastNotTreatedSecondOpinionStatusTransitionTime()
		{
            if (!await Set<SecondOpinion>().AsNoTracking().AnyAsync(so => so.Status != SecondOpinionStatus.FromExternalSource))
                return DateTime.Now;

            return await Set<SecondOpinion>().AsNoTracking().Where(so => so.Status != SecondOpinionStatus.FromExternalSource).MinAsync(so => so.LastStateTransitionDate);
        }

        public SecondOpinion GetSecondOpinionBySessionId(int sessionId)
        {
            return Set<SecondOpinion>().SingleOrDefault(so => so.SessionId == sessionId);
        }

        public Task<SecondOpinion> GetSecondOpinionBySessionIdAsync(int sessionId)
        {
            return Set<SecondOpinion>().SingleOrDefaultAsync(so => so.SessionId == sessionId);
		}

		public Task<SecondOpinion> GetSecondOpinionByRequestId(int requestId)
		{ 
            return Set<SecondOpinion>().SingleOrDefaultAsync(so => so.RequestId == requestId);
        }

        public async Task SaveSecondOpinion(SecondOpinion secondOpinion)
		{
			await SaveEntity(secondOpinion);
		}

		public Task<int> CountSecondOpinionAsync(HashSet<int> set)
		{
			return Set<SecondOpinion>().CountAsync(so => set.Contains(so.SessionId));
		}

        public int CountSecondOpinion(HashSet<int> set)
        {
            return Set<SecondOpinion>().Count(so => set.Contains(so.SessionId));
        }
	}
}
