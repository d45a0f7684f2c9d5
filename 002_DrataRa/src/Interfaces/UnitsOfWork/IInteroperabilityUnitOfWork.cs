/*
 * Contract for interoperability connections: synchronous listing, and async loading, saving and
 * deleting.
 */
using SyviVia.AdditionalModels;
using SyviVia.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DrataRa.Interfaces.UnitsOfWork;

public interface IInteroperabilityUnitOfWork : IBaseDesertUnitOfWork
{
    List<InteroperabilityConnection> GetAllConnections();

    Task<InteroperabilityConnection> GetConnection(int InteroperabilityConnectionId);

    /// <summary>
    /// Save and delete report their outcome as a SaveActionResult.
    /// </summary>
    Task<SaveActionResult> SaveConnection(InteroperabilityConnection interoperabilityConnection);

    Task<SaveActionResult> DeleteConnection(InteroperabilityConnection interoperabilityConnection);
}
