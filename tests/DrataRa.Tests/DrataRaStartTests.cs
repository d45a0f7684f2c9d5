/*
 * Runs the program's start against a fresh temporary working folder for each test and checks what
 * it leaves behind: the SQLite database file, the static start-up configuration, the service
 * registrations or the stored settings. The constructor points the current directory, the start-up
 * file path and the cached configuration at that folder and clears the migration flag; Dispose
 * puts them back and deletes the folder. StartedServices builds the start's chain as App does and
 * blocks until the background migrations report completion. PublishStartedServices then hands the
 * services to the program-wide injector, which the static helpers read. The MariaDB test does
 * nothing unless the DRATARA_TEST_MYSQL environment variable holds a connection string.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BradeRio;
using DrataRa.Extensions;
using DrataRa.Helper.Utilities;
using DrataRa.Helpers.Services;
using DrataRa.Interfaces.Models;
using DrataRa.Interfaces.UnitsOfWork;
using DrataRa.Models;
using DrataRa.Models.Services.DDS;
using DrataRa.Models.Startup;
using DrataRa.Services.Startup;
using DrataRa.Services.UnitsOfWork;
using GaltaTia.Enums;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using MySqlConnector;
using Newtonsoft.Json;
using PelnoRia.DbContexts;
using PelnoRia.Models;
using SyviVia;
using SyviVia.Enums;
using ValneviaSecurity;
using Xunit;

namespace DrataRa.Tests
{
    // The start chooses its database through process-wide state (the working folder holds the default database file,
    // the start-up configuration is static): these tests run alone.
    [CollectionDefinition(nameof(DrataRaStartTests), DisableParallelization = true)]
    public class DrataRaStartCollection { }

    /// <summary>The start of the main program: database selection, migrations, command-line configuration, oximetry upgrade.</summary>
    [Collection(nameof(DrataRaStartTests))]
    public class DrataRaStartTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own GUID-named folder
        /// and database file; the N format gives 32 hex digits with no dashes.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), $"drstart-{Guid.NewGuid():N}");
        /// <summary>
        /// Captured before the constructor changes them, so Dispose can restore the state other
        /// test classes expect.
        /// </summary>
        private readonly string previousFolder = Environment.CurrentDirectory;
        /// <summary>
        /// Read from the static property before the constructor overwrites it with the temporary
        /// path.
        /// </summary>
        private readonly string previousFilePath = StartupConfigurationService.FilePath;

        public DrataRaStartTests()
        {
            // off Windows the default database file (ValneviaDbContext.DbFileNameAndPath) lies under the working folder
            Directory.CreateDirectory(Path.GetDirectoryName(DbPath));
            // The default database file is resolved against the working folder, so this makes the
            // start create its database inside the test folder.
            Environment.CurrentDirectory = folder;
            // Any start-up file a test writes, and any file the start reads, stays inside the
            // temporary folder.
            StartupConfigurationService.FilePath = Path.Combine(folder, "StartupConfiguration.json");
            // Clears the configuration cached by a previous test, so the start decides again from
            // this folder's files.
            StartupConfigurationService.SetStartupConfiguration(null);
            // Without this reset a flag left true by an earlier test would let StartedServices
            // return before this test's migrations ran.
            MigrationUtility.SetMigrationCompletion(false);
        }

        public void Dispose()
        {
            // Cleared again on the way out, so no later test sees a configuration chosen from a
            // file that no longer exists.
            StartupConfigurationService.SetStartupConfiguration(null);
            StartupConfigurationService.FilePath = previousFilePath;
            Environment.CurrentDirectory = previousFolder;
            // Pooled SQLite connections keep the database file open; clearing the pools first lets
            // the recursive delete succeed on Windows, where open files cannot be removed.
            SqliteConnection.ClearAllPools();
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// The default file path is written with backslashes; turning them into forward slashes
        /// lets Path.Combine build a path that also works off Windows.
        /// </summary>
        private string DbPath => Path.Combine(folder, ValneviaDbContext.DbFileNameAndPath.Replace('\\', '/'));

        // the start as App builds it, up to the migrations it runs in the background
        private static IServiceCollection StartedServices()
        {
            // Chain order as App builds it: provider selection first, because the context factory
            // and contexts depend on the provider it picks; ManageMigrations comes last and starts
            // the migrations in the background.
            var services = new ServiceCollection().SelectDbProviderServices().AddDbContextFactory().AddValneviaDbContexts().AddValneviaRepositories().ManageMigrations();
            // Polls the completion flag for up to 60 seconds; on timeout the test fails with the
            // message instead of inspecting a half-migrated database.
            Assert.True(SpinWait.SpinUntil(MigrationUtility.IsMigrationCompleted, TimeSpan.FromSeconds(60)), "migrations did not complete");
            return services;
        }

        [Fact]
        public void NewSqliteDatabaseIsMigratedAndTheSinglePcVersionChosen()
        {
            // No start-up file and no database exist yet, so the start has to create and migrate
            // the local file itself.
            StartedServices();

            // Without a start-up file the static configuration reports the single-PC version.
            Assert.False(StartupConfigurationService.IsNetVersion());
            using (var startup = new StartupDbContext(DbPath))
            {
                // Single() also proves the start wrote exactly one start-up row.
                Assert.False(startup.StartupSettings.Single().IsNetVersion);
                Assert.Empty(startup.Database.GetPendingMigrations());
            }
            using var main = new PelnoRiaDbContext(DbPath);
            Assert.Empty(main.Database.GetPendingMigrations());
            // A fresh database holds exactly one user, and the test expects that user to be a
            // super user.
            Assert.True(main.Users.Single().IsSuperUser);
            // A new database is marked as already in the new oximetry format ("1"), so the upgrade
            // that converts old points has nothing to do on it.
            Assert.Equal("1", main.GlobalSettings.Single(s => s.SettingKey == SettingKey.OximetryTestUpdated).Value);
            Assert.True(main.GlobalSettings.Any(s => s.SettingKey == SettingKey.WebApi_Config));
        }

        [Fact]
        public void StartupFileOnMariaDbChoosesTheNetworkVersionThenRefusesItWithoutPlatinum()
        {
            // Returning early makes the test pass without running when no MariaDB server is
            // configured.
            var connectionString = Environment.GetEnvironmentVariable("DRATARA_TEST_MYSQL");
            if (string.IsNullOrEmpty(connectionString)) return;
            // The builder splits the connection string into host, port, database and credentials,
            // which the start-up file below needs as separate fields.
            var mysql = new MySqlConnectionStringBuilder(connectionString);
            // a PC that already ran the single-PC version: its database and program id are there
            using (var main = new PelnoRiaDbContext(DbPath)) main.Database.Migrate();
            using (var startup = new StartupDbContext(DbPath))
            {
                startup.Database.Migrate();
                // An existing single-PC row with a program id; the start has to convert this row
                // rather than add a second one, and keep the id.
                startup.StartupSettings.Add(new StartupSetting { IsNetVersion = false, Pid = "A1B2C3D4E" });
                startup.SaveChanges();
            }
            var file = new StartupConfiguration { Host = mysql.Server, Port = mysql.Port.ToString(), DataBaseName = mysql.Database, UserName = mysql.UserID, Password = mysql.Password };
            // Written where the constructor pointed the start-up file path, inside the test
            // folder.
            File.WriteAllText(StartupConfigurationService.FilePath, JsonConvert.SerializeObject(file));
            // Checks that the validity check accepts the file's values before the start reads
            // them.
            Assert.True(StartupConfigurationService.IsMySqlConnectionStringValid(file));

            // Only the side effects on the start-up database and the file are checked, so the
            // returned collection is discarded.
            new ServiceCollection().SelectDbProviderServices();

            using (var startup = new StartupDbContext(DbPath))
            {
                // Single() shows that the existing row was updated in place and no new row was
                // added.
                var setting = startup.StartupSettings.Single();
                Assert.True(setting.IsNetVersion);
                Assert.Equal(mysql.Server, setting.Host);
                Assert.Equal(mysql.Database, setting.DataBaseName);
                // The program id of the single-PC installation survives the switch.
                Assert.Equal("A1B2C3D4E", setting.Pid);
            }
            // The start removes the start-up file once its values are stored in the start-up
            // database.
            Assert.False(File.Exists(StartupConfigurationService.FilePath));
            // no platinum edition stored: the network version is refused, the program stays on this PC's database
            Assert.False(StartupConfigurationService.IsNetVersion());
        }

        [Fact]
        public void GdtArgumentStartsTheSinglePatientGdtExchange()
        {
            var services = StartedServices();

            // The first element is the program name, as in the process's command-line arguments;
            // the switch that follows selects GDT.
            var provider = services.SetConfigurationFromAppArgs(["DrataRa.exe", "/GDT"]).BuildServiceProvider();

            var configuration = provider.GetRequiredService<IAppConfiguration>();
            Assert.Equal(InteroperabilityStandard.GDT, configuration.InteroperabilityStandard);
            Assert.True(configuration.IsSinglePatientMode);
            // GDT mode turns on single-patient mode and real-time tests together.
            Assert.True(configuration.CanPerformRealTimeTests);
            // the GDT exchange replaces the single-patient unit of work (built on first use, once the injector is set)
            Assert.Equal(ServiceLifetime.Singleton, Assert.Single(services, d => d.ServiceType == typeof(ISinglePatientUnitOfWork)).Lifetime);
        }

        [Fact]
        public void UrlLinkOfAnUnconfiguredDdsProviderKeepsTheDefaultConfiguration()
        {
            var services = StartedServices();

            // The link names a DDS provider that has no configuration file entry, so the start
            // leaves the default configuration in place.
            var provider = services.AddValneviaServices().SetConfigurationFromAppArgs(["DrataRa.exe", "mirspiro://open?interoperability=dds&provider=unknown&username=u"]).BuildServiceProvider();

            var configuration = provider.GetRequiredService<IAppConfiguration>();
            Assert.Null(configuration.InteroperabilityStandard);
            Assert.False(configuration.IsSinglePatientMode);
            // No single-patient unit of work is registered for an unconfigured provider.
            Assert.DoesNotContain(services, d => d.ServiceType == typeof(ISinglePatientUnitOfWork));
        }

        [Fact]
        public void UrlLinkOfAConfiguredDdsProviderOpensItsPatientList()
        {
            // AddValneviaServices registers the DDS configuration service that the assertions
            // resolve below.
            var services = StartedServices().AddValneviaServices();
            // the DDS configuration file of the program's data folder, encrypted as the program reads it
            var ddsFile = ValneviaUtilities.ValneviaFilePaths.DDSConfigFilePath;
            // The DDS file lies in the program's data folder, outside the test folder, so its
            // earlier content is saved and restored in finally.
            var previous = File.Exists(ddsFile) ? File.ReadAllText(ddsFile) : null;
            var items = new DDSConfigurationsList
            {
                new DDSConfigurationsItem
                {
                    Name = "Acme",
                    AppConfigurationItem = new AppConfiguration { IsSinglePatientMode = true, CanNavigateMainMenu = false },
                    DDSConfigurationItem = new DDSConfiguration { ProviderName = "Acme", InteroperabilityId = 40 }
                }
            };
            Directory.CreateDirectory(Path.GetDirectoryName(ddsFile));
            // Serialized to JSON, then encrypted the same way the program decrypts the file when
            // it reads it.
            File.WriteAllText(ddsFile, ValneviaEncrypter.Encrypt(JsonConvert.SerializeObject(items), "<json-password>"));
            try
            {
                // The link spells the provider name in a different case than the stored item, and
                // the test expects it to match anyway.
                var provider = services.SetConfigurationFromAppArgs(["DrataRa.exe", "mirspiro://open?interoperability=dds&provider=ACME&accessToken=t0k&username=u"]).BuildServiceProvider();

                var configuration = provider.GetRequiredService<IAppConfiguration>();
                Assert.Equal(InteroperabilityStandard.DDS_VALNEVIA, configuration.InteroperabilityStandard);
                Assert.True(configuration.IsSinglePatientMode);
                Assert.False(configuration.CanNavigateMainMenu);
                Assert.Equal("Acme", Assert.Single(provider.GetRequiredService<IDDSConfigurations>().Configurations).Name);
                // With several registrations for the same service, the container resolves the last
                // one, so the test looks at the last descriptor.
                Assert.Equal(ServiceLifetime.Singleton, services.Last(d => d.ServiceType == typeof(IPatientListUnitOfWork)).Lifetime);
            }
            finally
            {
                // Either deletes the file the test created or puts back the content that was there
                // before.
                if (previous == null) File.Delete(ddsFile); else File.WriteAllText(ddsFile, previous);
            }
        }

        [Fact]
        public async Task OldOximetryPointsBecomePhasesArtefactsAndOxygenSteps()
        {
            // Each old point i is stored at t0 + i seconds, so the offsets in the assertions equal
            // the point indexes.
            var t0 = new DateTime(2024, 3, 1, 9, 0, 0);
            using (var main = new PelnoRiaDbContext(DbPath))
            {
                main.Database.Migrate();
                main.AddRange(new OxiPhase { Description = "Rest", PhaseType = PhaseType.Baseline, Color = "#00FF00" },
                              new OxiPhase { Description = "Exercise", PhaseType = PhaseType.Exercise, Color = "#FF0000" },
                              new OxiPhase { Description = "Generic", Color = "#0000FF" });
                // phase, artefact and oxygen (tenths of l/min, above 150: pulsed) as old versions stored them on each point
                (PhaseType phase, byte artefact, byte oxygen)[] old =
                [
                    (PhaseType.Baseline, 0, 0), (PhaseType.Baseline, 1, 0), (PhaseType.Baseline, 1, 25), (PhaseType.Exercise, 0, 25),
                    (PhaseType.Exercise, 0, 0), (PhaseType.Exercise, 0, 153), (PhaseType.Noone, 1, 153), (PhaseType.Recovery, 0, 0),
                    (PhaseType.Noone, 0, 175)
                ];
                // A one-second time step matches the one-second spacing of the points.
                var trial = new TrialOxi { TrialType = TrialTypeCode.Oximetry, TrialSubType = TrialSubTypeCode.OxiMonitor, TimeStep_sec = 1, DateAndTime = t0 };
                // SpO2 96 and pulse 70 stay constant; only the phase, artefact and oxygen fields
                // differ from point to point, so those fields alone drive the upgrade.
                trial.CurvePoints = old.Select((p, i) => (CurvePoint)new CurvePointOxi(t0.AddSeconds(i), 96, 70) { PhaseType = p.phase, ArtefactPoint = p.artefact, Oxygen = p.oxygen }).ToList();
                var patient = new Patient(new DateTime(1970, 1, 1), GenderCode.Male, 175, 80, EthnicCode.Caucasian, "Mario", "Bianchi") { Code = "OXI1" };
                var session = new SessionOxi(patient, t0);
                session.AddTrial(trial);
                main.Add(session);
                // Saved from its own context, so the upgrade below has to read the data back from
                // the file.
                main.SaveChanges();
            }

            using (var main = new PelnoRiaDbContext(DbPath))
            {
                // Runs the upgrade on its own context, separate from the one that reads the
                // results, so the checks see only what was saved to the file.
                await StartupExtensions.UpgradeOximetryTestToNewVersion(main);
            }

            using var check = new PelnoRiaDbContext(DbPath);
            var upgraded = check.TrialsOxi.Single();
            // a phase closes at the last point before another phase starts; the point that starts it is skipped
            Assert.Equal([("Rest", 0, 2), ("Exercise", 4, 5)], upgraded.Phases.OrderBy(p => p.StartTime).Select(p => (p.OxiPhase.Description, (p.StartTime - t0).Seconds, (p.EndTime - t0).Seconds)));
            // Artefact flags of 1 at points 1 and 2, then at point 6, give two artefact intervals:
            // 1–2 and the single point 6–6.
            Assert.Equal([(1, 2), (6, 6)], upgraded.Artifacts.OrderBy(a => a.StartTime).Select(a => ((a.StartTime - t0).Seconds, (a.EndTime - t0).Seconds)));
            // Runs of the same nonzero oxygen value become steps: 25 at points 2–3, 153 at points
            // 5–6 and 175 at point 8; a zero value ends a step.
            Assert.Equal([(2, 3, 2.5f, OxygenPhaseType.Continuos), (5, 6, 3f, OxygenPhaseType.Pulse), (8, 8, 2.5f, OxygenPhaseType.Pulse)],
                upgraded.O2Steps.OrderBy(s => s.StartTime).Select(s => ((s.StartTime - t0).Seconds, (s.EndTime - t0).Seconds, s.Amount, s.OxygenPhaseType)));
            // Once the intervals exist, every point's old phase, artefact and oxygen fields are
            // cleared.
            Assert.All(upgraded.CurvePoints.Cast<CurvePointOxi>(), p => Assert.Equal((PhaseType.Noone, 0, 0), (p.PhaseType, (int)p.ArtefactPoint, (int)p.Oxygen)));
            // The flag is set, so a later start does not convert these points again.
            Assert.Equal("1", check.GlobalSettings.Single(s => s.SettingKey == SettingKey.OximetryTestUpdated).Value);
        }

        // the start's services with its units of work and services, published to the program as App does
        private static void PublishStartedServices()
        {
            var services = StartedServices().AddValneviaUnitOfWorks().AddValneviaServices();
            // The collection is set before the provider, as App does; static helpers such as
            // SettingService resolve through this injector.
            DrataRaDependencyInjector.Instance.SetServiceCollection(services);
            DrataRaDependencyInjector.Instance.SetServiceProvider(services.BuildServiceProvider());
        }

        [Fact]
        public async Task RegistrationCheckOfTheStartRefusesANewDatabaseWithoutActivation()
        {
            PublishStartedServices();

            // A freshly created database holds no activation, so the start's registration check
            // answers false.
            Assert.False(await StartupCheckUtility.CheckRegistrationAsync());
        }

        [Fact]
        public void NewSettingIsSavedThenUpdated()
        {
            PublishStartedServices();

            // The setting does not exist in a new database, so the first call creates it and the
            // second call changes the same key.
            SettingService.UpdateSetting(SettingKey.Is_Password_Protected_Mode_Active, true, true);
            Assert.True(SettingService.GetBoolean(SettingKey.Is_Password_Protected_Mode_Active));
            SettingService.UpdateSetting(SettingKey.Is_Password_Protected_Mode_Active, true, false);
            Assert.False(SettingService.GetBoolean(SettingKey.Is_Password_Protected_Mode_Active));
        }

        [Fact]
        public void NetworkStationWithoutLocalDatabaseFallsBackToTheLocalOne()
        {
            // a PC set up directly as a network station: the start-up file and no local database yet, only the program id
            // the start-up settings keep (generated from this PC's hardware, which Windows alone gives)
            using (var startup = new StartupDbContext(DbPath))
            {
                // Only the start-up database is migrated here; the main database does not exist
                // yet.
                startup.Database.Migrate();
                startup.StartupSettings.Add(new StartupSetting { IsNetVersion = false, Pid = "A1B2C3D4E" });
                startup.SaveChanges();
            }
            // The file names only a host and a database name, with no port or credentials.
            File.WriteAllText(StartupConfigurationService.FilePath, JsonConvert.SerializeObject(new StartupConfiguration { Host = "localhost", DataBaseName = "dratara" }));

            // The test expects the start to fall back to the local SQLite file, create it and run
            // its migrations.
            StartedServices();

            Assert.False(StartupConfigurationService.IsNetVersion());
            using var main = new PelnoRiaDbContext(DbPath);
            // The fallback database gets the same super user that a new single-PC installation
            // gets.
            Assert.True(main.Users.Single().IsSuperUser);
        }

        [Fact]
        public void DefaultStateOfAUserSettingIsReadFromTheSelectedUser()
        {
            PublishStartedServices();
            // three users have each chosen their turbine
            int[] ids;
            // Users are added after publishing, on the same file that the published services read.
            using (var db = new PelnoRiaDbContext(DbPath))
            {
                var users = new[] { "ANN", "BOB", "CARL" }.Select(name => new SyviVia.AdditionalModels.User
                {
                    Username = name, Password = "", CreationDate = DateTime.Now,
                    Settings = new() { new SyviVia.AdditionalModels.UserSetting { SettingKey = SettingKey.Selected_Turbine, Value = "1", CreationDate = DateTime.Now } }
                }).ToList();
                db.Users.AddRange(users);
                db.SaveChanges();
                // The ids are read after SaveChanges, which fills them in from the database.
                ids = users.Select(u => u.Id).ToArray();
            }

            // SelectedUserID is static, so the finally block resets it to 0 and no later test
            // inherits this user.
            UserHelper.SelectedUserID = ids[0];
            try
            {
                // The selected user has a stored Selected_Turbine value, so the setting is not at
                // its default.
                Assert.False(SettingService.HasDefaultValue(SettingKey.Selected_Turbine));
            }
            finally
            {
                UserHelper.SelectedUserID = 0;
            }
        }
    }
}
