/*
 * Finer log classification covering generic events, record changes, archive downloads and login
 * outcomes.
 */
namespace SyviVia.Enums
{
    public enum LogSubCategory
    {
        GENERIC,
        CREATE,
        UPDATE,
        DELETE,
        PERSISTENT_DELETE,
        ARCHIVE_DOWNLOAD,
        USER_LOGGED_IN,
        USER_LOGGED_OUT,
        USER_LOGIN_FAILED
    }
}
