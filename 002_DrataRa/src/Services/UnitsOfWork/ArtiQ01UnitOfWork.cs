/*
 * Stores and reads ArtiQ01Request rows. A save first looks up a stored request with the same Pid
 * and Type; when one exists, the new Report and RequestDate are copied onto it and that row is
 * saved, so no second row is inserted.
 */
using SyviVia;
using SyviVia.AdditionalModels;
using SyviVia.Enums;
using SyviVia.Interfaces.Repositories;
using Microsoft.EntityFrameworkCore;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DrataRa.Services.UnitsOfWork
{
    public class ArtiQ01UnitOfWork : BaseDesertUnitOfWork, IArtiQ01UnitOfWork
    {
        public ArtiQ01UnitOfWork(ValneviaDbContext dbContext, ILogEntryRepository logEntryRepository) : base(dbContext, logEntryRepository)
        {
        }

        public async Task SaveOrUpdateArtiQ01Request(ArtiQ01Request artiq01Request)
        {
            var artiq01RequestBd = await GetArtiQ01Request(artiq01Request.Pid, artiq01Request.Type);
            
            var requestToSave = artiq01Request;
            if (artiq01RequestBd != null)
            {
                artiq01RequestBd.Report = artiq01Request.Report;
                artiq01RequestBd.RequestDate = artiq01Request.RequestDate;

                requestToSave = artiq01RequestBd;
            }

            await SaveEntity(requestToSave);
        }

        public async Task<List<ArtiQ01Request>> GetRequestsFromSessionId(int sessionId)
        {
            return await Set<ArtiQ01Request>().Where(r => r.SessionId == sessionId).ToListAsync();
        }

        private async Task<ArtiQ01Request> GetArtiQ01Request(string artiq01Pid, ArtiQ01RequestType requestType)
        {
            // Null when nothing matches; SingleOrDefaultAsync throws if more than one row has this
            // Pid and Type.
            return await Set<ArtiQ01Request>().SingleOrDefaultAsync(r => r.Pid.Equals(artiq01Pid) && r.Type == requestType);
        }
    }
}
