using BradeRio;

using System.Threading.Tasks;

namespace SyviVia.Interfaces.UnitOfWork;
public interface IPostStepUnitOfWork : IUnitOfWork
{
    /// <summary>
    /// Returns the last inserted ID of type PostStep. Useful for import routines where the PostStep must have an ID.
    /// </summary>
    /// <returns>A integer containing the ID, or null when no PostStep exists.</returns>
    Task<int?> GetLastUsedPostStepId();
}
