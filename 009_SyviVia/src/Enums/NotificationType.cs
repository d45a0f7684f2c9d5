using System;

namespace SyviVia.Enums
{
    /// <summary>
    /// Represents the kind of linked item a notification implies
    /// </summary>
    public enum LinkedObjectType
    {
        Unknown = 0,

        SecondOpinion = 1
    }

    /// <summary>
    /// Represents the type of notification
    /// </summary>
    public enum NotificationType
    {
        SoftwareUpdateAlreadyDownloaded = 0,
        SoftwareUpdateReadyToBeDownloaded = 1,
        SoftwareUpdateNoDiskSpaceAvailable = 2,
        SoftwareUpdateDownloadFailed = 3,

        SecondOpinionStateTransition = 4,
        SecondOpinionAvailable = 5,

        ManualAvailableForDownload = 6,
        FirmwareAvailableForDownload = 7
    }

    /// <summary>
    /// Represents the family category of the notifications
    /// </summary>
    public enum NotificationFamily
    {
        SoftwareUpdate = 0,
        SecondOpinion = 1,
        ManualsAndFirmwares = 2
    }

    /// <summary>
    /// Extension methods over the notification type
    /// </summary>
    public static class NotificationTypeExtensions
    {
        /// <summary>
        /// Gets the linked object type for the specified notification type
        /// </summary>
        /// <param name="notificationType"></param>
        /// <returns></returns>
        public static LinkedObjectType GetLinkedObjectType(this NotificationType notificationType)
        {
            switch (notificationType)
            {

                case NotificationType.SecondOpinionStateTransition: // Fall through
                case NotificationType.SecondOpinionAvailable:
                    return LinkedObjectType.SecondOpinion;

                default:
                    return LinkedObjectType.Unknown;
            }
        }

        /// <summary>
        /// Gets the notification family for the specified notification type
        /// </summary>
        /// <param name="notificationType"></param>
        /// <returns></returns>
        /// <exception cref="NotImplementedException"></exception>
        public static NotificationFamily GetNotificationFamily(this NotificationType notificationType)
        {
            switch (notificationType)
            {
                case NotificationType.SoftwareUpdateAlreadyDownloaded:
                case NotificationType.SoftwareUpdateReadyToBeDownloaded:
                case NotificationType.SoftwareUpdateNoDiskSpaceAvailable:
                case NotificationType.SoftwareUpdateDownloadFailed:
                    return NotificationFamily.SoftwareUpdate;

                case NotificationType.SecondOpinionStateTransition:
                case NotificationType.SecondOpinionAvailable:
                    return NotificationFamily.SecondOpinion;

                case NotificationType.ManualAvailableForDownload:
                case NotificationType.FirmwareAvailableForDownload:
                    return NotificationFamily.ManualsAndFirmwares;

                default:
                    throw new NotImplementedException();
            }
        }
    }
}
