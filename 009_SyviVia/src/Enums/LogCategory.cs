/*
 * Top-level log categories for database, device and user entries.
 */
namespace SyviVia.Enums
{
    public enum LogCategory
    {
        DATABASE,
        DEVICE,
        USER
    }
}
