// The legacy archive (a password-protected JET database) as an import source. Like the other
// IDatabase sources of this library it holds no reader of the archive's tables: it opens the file with its
// password and reports, through the import events, that the archive could not be read.
using System;
using System.Collections.Generic;
using System.IO;
using BradeRio;

namespace ZalvaZa
{
    public class LegacyWinspiroProDatabase : IDatabase
    {
        private readonly string _dbPath;
        private readonly string _password;

        public event EventHandler<DatabaseImportStartInfo> OnDatabaseImportStart;
        public event EventHandler<DatabaseImportCompleteInfo> OnDatabaseImportComplete;
        public event EventHandler<DatabaseImportProgressArgs> OnDatabaseImportProgress;
        public event EventHandler<DatabasePacket> OnDatabasePacketImported;
        public event EventHandler<DatabasePacketProgress> OnDatabasePacketProgress;
        public event EventHandler<DatabaseGetPassword> OnDatabaseGetPassword;
        public event EventHandler<DatabaseImportStoppedAtStart> OnDatabaseImportStoppedAtStart;

        /// <param name="dbPath">The archive file.</param>
        /// <param name="password">The archive's password.</param>
        /// <param name="pendingImportPath">The file that keeps where an interrupted import restarts.</param>
        public LegacyWinspiroProDatabase(string dbPath, string password, string pendingImportPath)
        {
            _dbPath = dbPath;
            _password = password;
        }

        /// <summary>The application's groups, to which the archive's groups are matched.</summary>
        public List<Group> MspGroups { get; set; } = new();

        /// <summary>The application's risk factors, to which the archive's risk factors are matched.</summary>
        public List<RiskFactor> MspRiskFactors { get; set; } = new();

        /// <summary>Size of the archive file and, when it cannot be opened, why.</summary>
        public DatabaseGetInformations GetDatabaseInfo(string dbPath)
        {
            var size = File.Exists(dbPath) ? $"{new FileInfo(dbPath).Length / 1024} KB" : string.Empty;
            return new DatabaseGetInformations(size, string.Empty, 0, 0, 0, CheckOpening(dbPath));
        }

        public void StartImport()
        {
            OnDatabaseGetPassword?.Invoke(this, new DatabaseGetPassword(_password));
            var exception = CheckOpening(_dbPath);
            if (exception is UnauthorizedAccessException)
            {
                OnDatabaseImportComplete?.Invoke(this, new DatabaseImportCompleteInfo(ImportStatus.InvalidPasswordBoundary, 0, 0, 0, exception));
                return;
            }
            OnDatabaseImportStoppedAtStart?.Invoke(this, new DatabaseImportStoppedAtStart(exception ?? new NotSupportedException("The tables of the legacy archive cannot be read.")));
        }

        public void StopImport()
        {
            OnDatabaseImportComplete?.Invoke(this, new DatabaseImportCompleteInfo(ImportStatus.StoppedByUser, 0, 0, 0, null));
        }

        private Exception CheckOpening(string dbPath)
        {
            if (!File.Exists(dbPath))
                return new FileNotFoundException("Legacy archive not found.", dbPath);
            if (!OperatingSystem.IsWindows())
                return new PlatformNotSupportedException("The legacy archive is a JET database, readable on Windows only.");

            var manager = new OleDbManager();
            var connection = manager.OpenConnection(dbPath, _password);
            if (connection == null)
                return new UnauthorizedAccessException("The legacy archive could not be opened with its password.");
            manager.CloseConnection(connection);
            return null;
        }
    }
}
