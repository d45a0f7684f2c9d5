/*
 * Result of database initialization, where OTHER_ERROR takes byte.MaxValue, which is 255.
 */
namespace SyviVia.Enums
{
    public enum DatabaseInitializationResult : byte
    {
        OK = 0,

        SQLCIPHER_VERSION_OLD = 1,

        OTHER_ERROR = byte.MaxValue

    }
}
