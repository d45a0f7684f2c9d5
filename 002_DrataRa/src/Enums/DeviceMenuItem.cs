/*
 * Device menu entries; UNKNOWN is first, so it is the default value.
 */
namespace DrataRa.Enums
{
    public enum DeviceMenuItem
    {
        UNKNOWN,
        UPDATE,
        IMPORT_ARCHIVE,
        EXPORT_ARCHIVE,
        HOME_CARE,
        MANUAL_DOWNLOAD
    }
}
