using Microsoft.Data.Sqlite;
using SyviVia;

namespace PelnoRia.BackupRestoreUtils
{
    public static class BackupRestoreUtility
    {
        /// <summary>
        /// Copies the (encrypted) database file through SQLite's online backup, so that pages still in
        /// the write-ahead log are in the copy too.
        /// </summary>
        public static void SecurityBackup(string sourceDatabaseFile, string backupFile)
        {
            using var source = new SqliteConnection(ValneviaDbContext.GetSqliteConnectionString(sourceDatabaseFile));
            using var destination = new SqliteConnection(ValneviaDbContext.GetSqliteConnectionString(backupFile));
            source.Open();
            destination.Open();
            source.BackupDatabase(destination);
        }
    }
}
