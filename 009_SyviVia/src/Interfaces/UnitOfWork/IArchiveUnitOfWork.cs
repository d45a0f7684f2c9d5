using BradeRio;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SyviVia.Interfaces.UnitOfWork
{
    // It is intentionally public!
    public interface IArchiveUnitOfWork : IBaseUnitOfWork, IDisposable
    {
        /// <summary>
        /// Receives archive data and stores in the correct tables
        /// </summary>
        /// <param name="archive">Archive ready for save</param>
        /// <param name="originType">The origin type of the archive (where it comes from)</param>
        /// <returns>Returns the Id of the saved archive</returns>
        Task<int> SaveArchive(Archive archive, OriginType originType);

        /// <summary>
        /// Defines the patent Id for the current session
        /// </summary>
        /// <param name="session">The session being saved</param>
        /// <param name="existingPatientCodes">All patient codes of the current database</param>
        /// <returns>The updated session being saved</returns>
        Task<Session> SetIdForSavedSession(Session session, List<string> existingPatientCodes);
    }
}
