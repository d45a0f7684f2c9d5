/*
 * Lists, loads, saves and deletes interoperability connections and the configuration rows stored
 * under each connection's id. Stored configurations that are being replaced or deleted are marked
 * for removal on the context first. Then the connection's save or delete runs through the base
 * helpers.
 */
using SyviVia;
using SyviVia.AdditionalModels;
using SyviVia.Enums;
using SyviVia.Interfaces.Repositories;
using SyviVia.Model;
using GaltaTia.Enums;
using DrataRa.Interfaces.UnitsOfWork;

namespace DrataRa.Services.UnitsOfWork;

    public class InteroperabilityUnitOfWork : BaseDesertUnitOfWork, IInteroperabilityUnitOfWork
    {
        public InteroperabilityUnitOfWork(ValneviaDbContext dbContext, ILogEntryRepository logEntryRepository)
        : base(dbContext, logEntryRepository)
        {
        }

        public List<InteroperabilityConnection> GetAllConnections()
        {
            // Only undeleted connections, ordered by Provider.
            return GetUndeleted<InteroperabilityConnection>().OrderBy(i => i.Provider).ToList();
        }

        public async Task<InteroperabilityConnection> GetConnection(int InteroperabilityConnectionId)
        {
            // Looks up by primary key without a deleted filter; yields null when no row has this
            // id.
            return await Set<InteroperabilityConnection>().FindAsync(InteroperabilityConnectionId);
        }

        public Task<SaveActionResult> SaveConnection(InteroperabilityConnection interoperabilityConnection)
        {
            if (interoperabilityConnection.Id != 0)
            {
                // All is true on an empty collection too, so an existing connection saved with no
                // configurations, or only new ones (Id 0), loses all its stored ones. Example:
                // connection 4 with configurations [0, 0] has its stored rows removed and the two
                // new rows added. The collection must not be null.
                if (interoperabilityConnection.InteroperabilityConfigurations.All(c => c.Id == 0))
                {
                    foreach (var interoperabilityConfiguration in
                             Set<InteroperabilityConfiguration>()
                                 .Where(c => c.InteroperabilityConnectionId == interoperabilityConnection.Id)
                                 .ToList())
                    {
                        dbContext.Remove(interoperabilityConfiguration);
                    }
                }
            }

            // New connections (Id 0) are logged with the same UPDATED action.
            return SaveEntity(interoperabilityConnection, true, LogAction.UPDATED_INTEROPERABILITY_CONNECTION);
        }

        public async Task<SaveActionResult> DeleteConnection(InteroperabilityConnection interoperabilityConnection)
        {
            if (interoperabilityConnection.Id != 0)
            {
                // The query is streamed while its rows are marked for removal; the removals only
                // reach the database with the save that follows.
                foreach (var interoperabilityConfiguration in
                         Set<InteroperabilityConfiguration>()
                             .Where(c => c.InteroperabilityConnectionId == interoperabilityConnection.Id)
                             .AsEnumerable())
                {
                    dbContext.Remove(interoperabilityConfiguration);
                }
            }

            return PersistentDelete<InteroperabilityConnection>(interoperabilityConnection.Id, true);
        }
    }
