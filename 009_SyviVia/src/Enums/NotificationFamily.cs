/*
 * Three notification families with explicit int values 0 to 2.
 */
namespace SyviVia.Enums
{
    public enum NotificationFamily : int
    {
        SoftwareUpdate = 0,
        SecondOpinion = 1,
        ManualsAndFirmwares = 2
    }
}
