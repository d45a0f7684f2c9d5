/*
 * Saves or updates an ArtiQ01 request record and lists the requests stored for a session id.
 */
using SyviVia.AdditionalModels;
using SyviVia.Interfaces;
using System.Collections.Generic;
using System.Threading.Tasks;
using DrataRa.Interfaces.UnitsOfWork;

namespace DrataRa.Services.UnitsOfWork
{
    public interface IArtiQ01UnitOfWork : IBaseDesertUnitOfWork
    {
        Task SaveOrUpdateArtiQ01Request(ArtiQ01Request artiq01Request);
        Task<List<ArtiQ01Request>> GetRequestsFromSessionId(int sessionId);
    }
}
