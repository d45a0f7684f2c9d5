/*
 * How far a session and its trials are synced to the database.
 */
namespace SyviVia.Enums
{
    public enum SessionSyncStatus
    {
        Session_Doesnt_Exist_In_Database,
        Session_Exists_With_Unsynced_Trials,
        Session_And_Trials_Synced
    }
}
