/*
 * Reads the bronchodilator description for a post step and checks whether that step is in use.
 */
using SyviVia.Interfaces;
using System.Threading.Tasks;

namespace DrataRa.Services.UnitsOfWork
{
    public interface IPostStepUnitOfWork : IUnitOfWork
    {
        Task<string> GetBronchodilatorDescriptionAsync(int postStepId);

        Task<bool> IsUsedPostStepByIdAsync(int postStepId);
    }
}
