/*
 * Stores and reads Notification entities through the shared unit-of-work base. Removal goes
 * through the id-based soft delete, so removed rows keep a remover and are filtered out of later
 * listings.
 */
using SyviVia;
using SyviVia.AdditionalModels;
using SyviVia.Interfaces.Repositories;
using Microsoft.EntityFrameworkCore;
using DrataRa.ViewModels;

namespace DrataRa.Services
{
    public class NotificationCenterUnitOfWork : BaseDesertUnitOfWork, INotificationCenterUnitOfWork
    {
        public NotificationCenterUnitOfWork(ValneviaDbContext dbContext, ILogEntryRepository logEntryRepository) : base(dbContext, logEntryRepository)
        {

        }

        public async Task SaveNotification(SyviVia.AdditionalModels.Notification notification)
        {
            await SaveEntity(notification);
        }

        public async Task RemoveNotification(List<int> ids)
        {
            await SoftDelete<SyviVia.AdditionalModels.Notification>(ids);
        }

        public async Task<List<NotificationListItemViewModel>> GetAllUnreadNotification()
        {
            // Sorting by creation date, newest first, runs in the database. The rows are
            // materialized before being wrapped in view models in memory.
            return (await GetUndeleted<SyviVia.AdditionalModels.Notification>().OrderByDescending(n => n.CreationDate).ToListAsync()).Select(n => new NotificationListItemViewModel(n)).ToList();
        }

        public bool HasNotificationToRead()
        {
            // Queries the raw set for any row whose Deleted flag is false.
            return Set<SyviVia.AdditionalModels.Notification>().Any(n => n.Deleted == false);
        }
    }
}
