/*
 * Stores notifications and removes them by id, lists unread ones as view models, and reports
 * synchronously whether any remain unread. It extends IBaseUnitOfWork, not IBaseDesertUnitOfWork.
 */
using SyviVia.AdditionalModels;
using SyviVia.Interfaces;
using System.Collections.Generic;
using System.Threading.Tasks;
using DrataRa.ViewModels;

namespace DrataRa.Services
{
    public interface INotificationCenterUnitOfWork : IBaseUnitOfWork
    {
        Task SaveNotification(SyviVia.AdditionalModels.Notification notification);
        Task RemoveNotification(List<int> ids);
        Task<List<NotificationListItemViewModel>> GetAllUnreadNotification();
        bool HasNotificationToRead();
    }
}
