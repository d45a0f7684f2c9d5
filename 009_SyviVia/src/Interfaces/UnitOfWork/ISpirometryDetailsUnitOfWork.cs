/*
 * Empty interface that extends IUnitOfWork without new members.
 */
namespace SyviVia.Interfaces.UnitOfWork
{
    public interface ISpirometryDetailsUnitOfWork : IUnitOfWork
    {
    }
}
