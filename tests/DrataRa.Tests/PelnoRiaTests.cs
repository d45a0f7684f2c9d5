/*
 * Tests the local database file used by two EF Core contexts. The start-up context holds the
 * settings read first, the main context holds the rest, and each keeps its own migrations. Each
 * test gets fresh temporary paths for the database and its backup, and Dispose removes both. The
 * tests cover the order in which the two contexts migrate at start, stepping the initial migration
 * up and back down, and a security backup that opens through the context but cannot be read as
 * plain SQLite.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using PelnoRia.BackupRestoreUtils;
using PelnoRia.DbContexts;
using PelnoRia.Models;
using SyviVia;
using SyviVia.AdditionalModels;
using SyviVia.Enums;
using Xunit;

namespace DrataRa.Tests
{
    /// <summary>
    /// The local database file: the start-up settings read before the main database is chosen, the
    /// SQLite migrations, and the security backup taken before migrating.
    /// </summary>
    public class PelnoRiaTests : IDisposable
    {
        private readonly string dbPath = Path.Combine(Path.GetTempPath(), $"pelnoria-{Guid.NewGuid():N}.mirdb");
        private readonly string backupPath = Path.Combine(Path.GetTempPath(), $"pelnoria-{Guid.NewGuid():N}-backup.mirdb");

        public void Dispose()
        {
            // Pooled connections can keep a file open, which could make the deletes below fail.
            // File.Delete does nothing when a test never created the file.
            SqliteConnection.ClearAllPools();
            File.Delete(dbPath);
            File.Delete(backupPath);
        }

        private List<string> Tables(string path)
        {
            using var connection = new SqliteConnection(ValneviaDbContext.GetSqliteConnectionString(path));
            connection.Open();
            using var command = connection.CreateCommand();
            // Lists only user tables. It skips SQLite's internal tables and EF's own tables whose
            // names start with __EF, such as the migrations history, so an empty result means no
            // schema is left.
            command.CommandText = "SELECT name FROM sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite%' AND substr(name, 1, 4) <> '__EF' ORDER BY name";
            using var reader = command.ExecuteReader();
            var names = new List<string>();
            while (reader.Read()) names.Add(reader.GetString(0));
            return names;
        }

        [Fact]
        public void StartupSettingsAndMainDatabaseShareTheFileWithTheirOwnMigrations()
        {
            // As at start: the start-up context first, then the main migrations.
            using (var startup = new StartupDbContext(dbPath))
            {
                startup.Database.Migrate();
                startup.StartupSettings.Add(new StartupSetting { IsNetVersion = true, Host = "127.0.0.1", Port = "3306", DataBaseName = "valnevia", UserName = "net" });
                Assert.Equal(1, startup.SaveChanges());
            }
            using (var main = new PelnoRiaDbContext(dbPath))
            {
                // The main context still has all four of its migrations pending after the start-up
                // context migrated the same file, so the start-up context's migrations do not
                // count as the main context's.
                Assert.Equal(4, main.Database.GetPendingMigrations().Count());
                main.Database.Migrate();
                main.GlobalSettings.Add(new GlobalSetting { SettingKey = SettingKey.ValneviaSpiroVersionAndFeatures, Value = "platinum;2" });
                main.SaveChanges();
                Assert.False(main.IsAtFutureMigration());
            }

            using var reopened = new StartupDbContext(dbPath);
            Assert.Empty(reopened.Database.GetPendingMigrations());
            // Reopened after both migrations ran, the start-up context reports only its one
            // migration. The main context's four do not appear in its history.
            Assert.Single(reopened.Database.GetAppliedMigrations());
            StartupSetting setting = reopened.StartupSettings.Single();
            Assert.True(setting.IsNetVersion);
            Assert.Equal("3306", setting.Port);
            // The start-up context can also read the GlobalSettings row that the main context
            // wrote. Splitting "platinum;2" on ';' gives "platinum".
            Assert.Equal("platinum", reopened.GlobalSettings.Single(s => s.SettingKey == SettingKey.ValneviaSpiroVersionAndFeatures).Value.Split(';')[0]);
        }

        [Fact]
        public void InitialMigrationCreatesTheFirstTablesAndItsDownDropsThem()
        {
            using var db = new PelnoRiaDbContext(dbPath);
            var migrator = db.GetService<IMigrator>();
            // Applies migrations only up to the named initial one, so later tables such as
            // Signatures and OxiPhases are absent at this step.
            migrator.Migrate("20211129080728_InitialMigration");
            List<string> tables = Tables(dbPath);
            Assert.Equal(20, tables.Count); // the 20 tables its Down drops
            Assert.Contains("PatientGroup", tables);
            Assert.DoesNotContain("Signatures", tables);
            Assert.DoesNotContain("OxiPhases", tables);

            // Target "0" reverts every applied migration by running its Down, which leaves no user
            // tables.
            migrator.Migrate("0");
            Assert.Empty(Tables(dbPath));
        }

        [Fact]
        public void SecurityBackupCopiesTheEncryptedDatabase()
        {
            string currentDbFile;
            using (var db = new PelnoRiaDbContext(dbPath))
            {
                db.Database.Migrate();
                db.Groups.Add(new BradeRio.Group { Description = "Clinic" });
                db.SaveChanges();
                // As the start does before migrating: the backup source is the connection's data source.
                currentDbFile = db.Database.GetDbConnection().DataSource;
            }

            BackupRestoreUtility.SecurityBackup(currentDbFile, backupPath);

            using var backup = new PelnoRiaDbContext(backupPath);
            // No pending migrations in the copy shows that the backup carries the migration
            // history as well as the data.
            Assert.Empty(backup.Database.GetPendingMigrations());
            Assert.Equal("Clinic", backup.Groups.Single().Description);
            // Pooling=False keeps this connection out of the pool. Opening it does not yet read
            // the file.
            using var plain = new SqliteConnection($"Data Source={backupPath};Mode=ReadOnly;Pooling=False");
            plain.Open();
            using var command = plain.CreateCommand();
            command.CommandText = "SELECT count(*) FROM sqlite_master";
            // The first query fails because the copied file is not readable as plain SQLite
            // through a connection that names only the file, while the context above opened it.
            Assert.Throws<SqliteException>(() => command.ExecuteScalar());
        }
    }
}
