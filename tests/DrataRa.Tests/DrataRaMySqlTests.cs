/*
 * Runs the shared units of work against a MySQL database made fresh for each test. The constructor
 * takes a base connection string, swaps in a uniquely named database and builds it with the
 * context's own migrations. It then starts the services on a factory that opens a new context on
 * those options each time. Dispose stops the services and drops the database. The tests check the
 * migrated schema and its seed rows, a round trip of patients and a spirometry session, and the
 * refusal of a duplicate patient-group link.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BradeRio;
using DrataRaMySql.DbContexts;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using SyviVia;
using SyviVia.AdditionalModels;
using SyviVia.Enums;
using SyviVia.Interfaces.UnitOfWork;
using Xunit;

namespace DrataRa.Tests
{
    /// <summary>
    /// The network version: the MySQL database on the MariaDB server that .ci/run starts, created by
    /// DrataRaMySql's own migrations, used through the same units of work as the local one.
    /// </summary>
    public class DrataRaMySqlTests : IDisposable
    {
        /// <summary>
        /// Shared by the constructor, Dispose and every test, so each context of one test instance
        /// opens the same per-test database.
        /// </summary>
        private readonly DbContextOptions<ValneviaDbContext> options;
        private readonly ServiceProvider services;

        public DrataRaMySqlTests()
        {
            // ??= keeps an error log path that another test class has already set, because the
            // logger's path is static and shared. The temp folder is used only when no path is
            // set.
            SeltaVel.ValneviaLogger.ErrorLogFilePath ??= Path.Combine(Path.GetTempPath(), "drataratests-error.log");
            // The DRATARA_TEST_MYSQL environment variable, when set, replaces the built-in local
            // default server.
            string server = Environment.GetEnvironmentVariable("DRATARA_TEST_MYSQL")
                ?? "Server=127.0.0.1;Port=3306;Database=drataratest;Uid=dratara;Pwd=dratara;";
            // Only the database name changes: a GUID in N format (32 hex digits, no dashes). xUnit
            // builds a new class instance for each test, so each test gets its own database and
            // never sees another test's rows.
            var builder = new MySqlConnector.MySqlConnectionStringBuilder(server) { Database = $"dratara_net_{Guid.NewGuid():N}" };
            // The server version is detected over the base connection string, not the per-test
            // one, whose database only comes into being with the migration below.
            options = new DbContextOptionsBuilder<ValneviaDbContext>()
                .UseMySql(builder.ConnectionString, ServerVersion.AutoDetect(server))
                .Options;
            using (var db = new DrataRaMySqlDbContext(options))
            {
                // Migrate creates the database and applies the context's migrations. The services
                // start only after this, so the first unit of work finds the schema in place.
                db.Database.Migrate();
            }
            // The factory closes over options, so every context the services open points at this
            // test's database.
            services = SyviViaTests.StartServices(() => new DrataRaMySqlDbContext(options));
        }

        public void Dispose()
        {
            services.Dispose();
            using var db = new DrataRaMySqlDbContext(options);
            // EnsureDeleted drops the whole per-test database, leaving the server as it was before
            // the constructor ran.
            db.Database.EnsureDeleted();
        }

        [Fact]
        public void NetworkDatabaseIsCreatedByTheMigrations()
        {
            using var db = new DrataRaMySqlDbContext(options);
            // Equal lists mean no migration is left pending. The counts that follow check rows
            // that the migrations themselves insert.
            Assert.Equal(db.Database.GetMigrations(), db.Database.GetAppliedMigrations());
            Assert.Equal(4, db.Database.GetAppliedMigrations().Count());
            Assert.Equal(6, db.MeasureUnits.Count());
            Assert.Equal(8, db.Set<OxiPhase>().Count());
        }

        [Fact]
        public async Task PatientsAndSpirometrySessionAreSavedAndReadBack()
        {
            // The shared helper returns two patient ids and a group id; the spirometry session
            // below belongs to the first patient.
            var (jane, john, group) = SyviViaTests.SavePatients(services);
            int sessionId = (await services.GetRequiredService<ISessionUnitOfWork>().SaveEntity<Session>(SyviViaTests.NewSpiroSession(jane))).EntityId;

            using (var patients = services.GetRequiredService<IPatientUnitOfWork>())
            {
                // With group descriptions included, the text matches only the first patient. The
                // empty search below matches both, and ordering by surname puts the second patient
                // first.
                Assert.Equal(new[] { jane }, (await patients.SearchPatients("ASTHMA", SearchPatientsIncludingProperties.GroupDescription)).Select(p => p.Id));
                Assert.Equal(new[] { john, jane }, (await patients.SearchPatients("", SearchPatientsIncludingProperties.None, OrderBy.Surname)).Select(p => p.Id));
                Assert.Equal("Cough", patients.LoadPatient(jane).PatientSymptom.Single().Symptom.Description);
            }

            using var sessions = services.GetRequiredService<ISessionUnitOfWork>();
            // GetById asks for the base Session type; IsAssignableFrom checks that the spirometry
            // subtype comes back, with its trials loaded.
            var session = Assert.IsAssignableFrom<SessionSpiro>(await sessions.GetById<Session>(sessionId));
            var post = session.Trials.Single(t => ((TrialSpiro)t).PrePostTrial == PrePostTrialCode.Post);
            // Curve points come back in their stored order, each keeping both its flow and its
            // volume.
            Assert.Equal(new[] { 2.0, 0.1 }, post.CurvePoints.Cast<CurvePointSpiro>().Select(p => p.Flow_Ls));
            Assert.Equal(new[] { 0.5, 3.5 }, post.CurvePoints.Cast<CurvePointSpiro>().Select(p => p.Volume_L));
            // Asks for up to 10 sessions from the start, filtered to pre-FVC sessions of the
            // helper's group. The saved session must be the only one.
            var page = await sessions.GetAllSessions(0, 10, new SyviVia.Model.SearchFilter { IsFVCPre = true, PatientGroupIds = new[] { group } }, null);
            Assert.Equal(sessionId, page.Single().Id);
        }

        [Fact]
        public async Task DuplicateGroupLinkIsRefusedAndLogged()
        {
            var (jane, _, group) = SyviViaTests.SavePatients(services);
            // Saving the same patient-group pair a second time through the generic unit of work
            // must give an unsuccessful result, not an exception.
            var duplicate = await services.GetRequiredService<SyviVia.Interfaces.IUnitOfWork>().SaveEntity(new PatientGroup { PatientId = jane, GroupId = group });
            Assert.False(duplicate.IsSuccessful);

            using var db = new DrataRaMySqlDbContext(options);
            // Group, risk factor, symptom and two patients were created; the refused link wrote nothing.
            Assert.Equal(5, db.LogEntries.Count(l => l.SubCategory == LogSubCategory.CREATE));
            Assert.Single(db.PatientGroup);
        }
    }
}
