using BradeRio;

using System.Threading.Tasks;

namespace SyviVia.Interfaces.UnitOfWork;

public interface IBcAgentUnitOfWork : IUnitOfWork
{
    /// <summary>
    /// Returns the last inserted ID of type bc. Useful for import routines where the bc must have an ID.
    /// </summary>
    /// <returns>A integer containing the ID, or null when no bc exists.</returns>
    Task<int?> GetLastUsedBcAgentIdAsync();

    Task<BcAgent> GetByIdNoTrackAsync(int id);

    Task<int?> GetMethacolineIdAsync();

    Task<BcAgent> GetByDescriptionAsync(string description);

    Task<bool> IsUsedBcAgentByIdAsync(int id);
}
