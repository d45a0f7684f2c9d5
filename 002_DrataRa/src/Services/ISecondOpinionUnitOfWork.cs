/*
 * Persists second-opinion records and finds them by session id, synchronously or asynchronously,
 * or by request id. It also reads the status-transition time of the last not-treated record.
 * Records can be counted for a set of ids in both synchronous and asynchronous forms.
 */
using SyviVia.AdditionalModels;
using SyviVia.Interfaces;
using System.Collections.Generic;
using System.Threading.Tasks;
using DrataRa.Interfaces.UnitsOfWork;

namespace DrataRa.Services;

public interface ISecondOpinionUnitOfWork : IBaseDesertUnitOfWork
{
    Task SaveSecondOpinion(SyviVia.AdditionalModels.SecondOpinion secondOpinion);
    Task<SyviVia.AdditionalModels.SecondOpinion> GetSecondOpinionBySessionIdAsync(int sessionId);
    SyviVia.AdditionalModels.SecondOpinion GetSecondOpinionBySessionId(int sessionId);
    Task<SyviVia.AdditionalModels.SecondOpinion> GetSecondOpinionByRequestId(int requestId);
    Task<System.DateTime> GetLastNotTreatedSecondOpinionStatusTransitionTime();
    Task<int> CountSecondOpinionAsync(HashSet<int> set);
    int CountSecondOpinion(HashSet<int> set);
}
