namespace SyviVia.Enums
{
    public enum NotificationType : int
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
}
