/*
 * Protects and restores the application's SQLite database file. BackupCurrentDatabase copies the
 * live file, CompareDatabases summarises the current database against a chosen backup, and
 * RestoreDatabase ties these together: it first saves an automatic backup, then closes the
 * application and hands the chosen file and the live path to the external database utility. The
 * restore never starts unless that automatic backup succeeded.
 */
using System;
using ValneviaUtilities;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using SyviVia;
using SyviVia.Model;
using SyviVia.Services;
using SeltaVel;
using DrataRa.Model.Services;
using DrataRa.Properties;
using DrataRa.Views;

namespace DrataRa.Helper.Utilities;

internal static class DbBackupUtility
{
    private const string DbFilePath = "C:\\\\VALNEVIA\\\\ValneviaSpiro\\\\2x\\\\mirspiro2x.mirdb";

    internal static async Task<DatabaseSummary[]> CompareDatabases(string backupDatabasePath)
    {
        // The context resolved with no path is the live database; passing a path opens the backup
        // file instead.
        var currentDatabase = ValneviaDependencyInjector.Instance.ResolveDbContext();
        var currentDbSummary = await DatabaseSummaryCreator.CreateSummary(currentDatabase);
        currentDbSummary.IsCurrentDatabase = true;

        var backupDatabase = ValneviaDependencyInjector.Instance.ResolveDbContext(backupDatabasePath);
        var backupDbSummary = await DatabaseSummaryCreator.CreateSummary(backupDatabase);
        backupDbSummary.IsCurrentDatabase = false;

        // Callers get the current summary at index 0 and the backup at index 1, each also marked
        // by IsCurrentDatabase.
        return new[] { currentDbSummary, backupDbSummary };
    }

    internal static async Task<bool> BackupCurrentDatabase(string backupPath)
    {
        return await Task.Run(() =>
        {
            try
            {
                // FileShare.ReadWrite lets the copy open the file while other handles still have
                // it open for writing.
                using (FileStream fs = File.Open(DbFilePath, FileMode.Open, FileAccess.Read,
                           FileShare.ReadWrite))
                {
                    // File.Create overwrites any existing file at backupPath.
                    using (FileStream fileStream = File.Create(backupPath))
                    {
                        fs.CopyTo(fileStream);
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure, whether opening the source or creating or writing the target, is
                // reported here and turned into a false result instead of an exception.
                ValneviaExceptionHandler.ManageException(e, false);
                return false;
            }
        });
    }

    internal static async Task RestoreDatabase(FileDialogResult result)
    {
        // Backups go into an auto-backup folder beside the database file; if the path had no
        // directory part, the folder is relative to the working directory.
        string backupDirectory = Path.Combine(Path.GetDirectoryName(DbFilePath) ?? string.Empty,
            "auto-backup");
        if (!Directory.Exists(backupDirectory))
        {
            Directory.CreateDirectory(backupDirectory);
        }

        // The name has only minute resolution, so two restores in the same minute write the same
        // file and the later one overwrites the earlier.
        string fileName = $"valneviaDatabaseBackup-{DateTime.Now:yyyyMMdd-HHmm}.mirdb";
        if (!await BackupCurrentDatabase(
                Path.Combine(backupDirectory, fileName)))
        {
            ValneviaMessageBox.Instance.ShowErrorMessage(AppResources2.BackupErrorMessage, null);
            return;
        }

        // The closing notifications run before Shutdown, and the external utility starts only
        // after all of them, with the selected backup path followed by the live database path.
        await ApplicationNotificationCenter.ApplicationClosingAsync();
        ApplicationNotificationCenter.ApplicationClosing();
        Application.Current.Shutdown();

        DatabaseExternalUtility.StartExternalDbUtility(DatabaseExternalUtility.Command.Restore_Database,
            result.FullPath, DbFilePath);
    }
}
