/*
 * Measure-unit lookups; the default-id getters return int?, so callers must handle null.
 */
using BradeRio;

using System.Threading.Tasks;

namespace SyviVia.Interfaces.UnitOfWork;
public interface IMeasureUnitUnitOfWork : IUnitOfWork
{
    Task<MeasureUnit> GetByIdNoTrackAsync(int id);

    Task<int?> GetConcentrationDefaultId();

    Task<int?> GetDosageDefaultId();
}
