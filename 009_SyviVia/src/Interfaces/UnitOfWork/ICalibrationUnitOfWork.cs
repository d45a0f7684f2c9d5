/*
 * Empty interface; it adds no members to IUnitOfWork.
 */
namespace SyviVia.Interfaces.UnitOfWork
{
    public interface ICalibrationUnitOfWork : IUnitOfWork
    {
    }
}
