/*
 * Adds no members; the whole contract comes from IUnitOfWork.
 */
namespace SyviVia.Interfaces.UnitOfWork
{
    public interface IInteroperabilityConnectionUnitOfWork : IUnitOfWork
    {
    }
}
