/*
 * Declares nothing of its own beyond the inherited IUnitOfWork.
 */
namespace SyviVia.Interfaces.UnitOfWork
{
    public interface IInteroperabilityConfigurationUnitOfWork : IUnitOfWork
    {
    }
}
