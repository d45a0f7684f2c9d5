/*
 * Drives DrataRa's units of work and services as the program registers them, on a migrated SQLite
 * file that each test instance creates and deletes. One class fixture starts the interoperability
 * server process once per class, and another serves the web API. Tests point services at these
 * servers through environment variables. The constructor stores its provider in the global
 * DrataRaDependencyInjector, which Resolve reads, so all tests share static state and run in one
 * collection. Tests that swap that provider rely on the next constructor to restore it. The
 * network tests use per-test MySQL databases, and a test message box throws errors so tests can
 * assert on them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using BradeRio;
using DrataRa.Extensions;
using DrataRa.Interfaces;
using DrataRa.Interfaces.Models;
using DrataRa.Interfaces.UnitsOfWork;
using DrataRa.Interfaces.Views;
using DrataRa.Models;
using DrataRa.Models.Startup;
using DrataRa.Services;
using DrataRa.Services.DbAppContextFactory.Interface;
using DrataRa.Services.DDS.Utilities;
using DrataRa.Services.Oximetry;
using DrataRa.Services.UnitsOfWork;
using DrataRa.ViewModels;
using IxvaNia.Models.V5;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using PelnoRia.DbContexts;
using SyviVia;
using SyviVia.Enums;
using Xunit;

namespace DrataRa.Tests
{
    /// <summary>Starts the interoperability stand-in (stubs/InteropServers) on a free port of 127.0.0.1.</summary>
    public sealed class InteropServersFixture : IDisposable
    {
        /// <summary>
        /// The server process, which Dispose kills together with its children.
        /// </summary>
        private readonly Process _process;

        /// <summary>
        /// The port is chosen before the start, so the server's command line and the tests' Host
        /// name the same one. The constructor returns only once the server answers.
        /// </summary>
        public InteropServersFixture()
        {
            Host = $"http://127.0.0.1:{ValneviaWebApiServer.FreePort()}";
            // Output and error are redirected, so the server's console does not mix with the test
            // runner's.
            _process = Process.Start(new ProcessStartInfo("dotnet")
            {
                ArgumentList = { Path.Combine(AppContext.BaseDirectory, "InteropServers.dll"), "--Port", new Uri(Host).Port.ToString() },
                RedirectStandardOutput = true,
                RedirectStandardError = true
            })!;
            using var http = new HttpClient();
            // Polling gives up after 30 seconds of wall-clock time.
            var deadline = DateTime.Now.AddSeconds(30);
            while (true)
            {
                // While the deadline has not passed and the process is alive, a refused connection
                // is caught and retried every 200 ms. After either condition fails, the filter is
                // false and the exception escapes, failing the fixture instead of waiting forever.
                try
                {
                    // .Result wraps a connection failure in an AggregateException. Any HTTP
                    // status, even an error, ends the wait.
                    _ = http.GetAsync(Host + "/dds/patients").Result; // any answer: the server is up
                    break;
                }
                catch (AggregateException) when (DateTime.Now < deadline && !_process.HasExited)
                {
                    Thread.Sleep(200);
                }
            }
        }

        /// <summary>
        /// Scheme, loopback address and port; tests append /dds, /hl7 or /secondopinion to it.
        /// </summary>
        public string Host { get; }

        public void Dispose()
        {
            // Kill(true) ends the whole process tree started by the dotnet host, not only its top
            // process.
            _process.Kill(true);
            _process.Dispose();
        }
    }

    /// <summary>
    /// DrataRa's units of work and services as the start registers them (AddValneviaRepositories,
    /// AddValneviaUnitOfWorks, AddValneviaServices) on a migrated SQLite database; the interoperability servers are the
    /// stand-in of stubs/InteropServers.
    /// </summary>
    [Collection("DrataRa dependency injector")]
    public class DrataRaServicesTests : IDisposable, IClassFixture<InteropServersFixture>, IClassFixture<ValneviaWebApiServer>
    {
        /// <summary>
        /// A new file for each test instance, because xUnit builds the class anew for every test.
        /// </summary>
        private readonly string dbPath = Path.Combine(Path.GetTempPath(), $"drsvc-{Guid.NewGuid():N}.mirdb");
        private readonly InteropServersFixture servers;
        private readonly ValneviaWebApiServer webApi;

        /// <summary>The program's context factory, on the test database instead of the program's own file.</summary>
        private sealed class TestDbFactory(string path) : IAppContextFactory
        {
            /// <summary>
            /// Both context methods open the test file, so code that asks the factory for the app
            /// context or the local one reaches the same database.
            /// </summary>
            public ValneviaDbContext GetAppContext() => new PelnoRiaDbContext(path);
            /// <summary>
            /// Always reports the MySQL connection string as failing.
            /// </summary>
            public bool TestMySqlConnectionString(StartupConfiguration startupConfiguration = null) => false;
            public ValneviaDbContext GetLocalDbContext() => new PelnoRiaDbContext(path);
        }

        /// <summary>
        /// Registration follows the program's start: contexts on the test file, the configuration,
        /// the three Add extension sets, and a silent message box in place of the WPF one. The
        /// environment variable and the injector are global, so this runs for each test and
        /// overwrites whatever the previous test left.
        /// </summary>
        public DrataRaServicesTests(InteropServersFixture servers, ValneviaWebApiServer webApi)
        {
            this.servers = servers;
            this.webApi = webApi;
            Environment.SetEnvironmentVariable("DRATARA_WEBAPI_URL", webApi.Host);
            SeltaVel.ValneviaLogger.ErrorLogFilePath ??= Path.Combine(Path.GetTempPath(), "drataratests-error.log");
            // The file is migrated before any service is built, so the first resolved unit of work
            // finds the schema.
            using (var db = new PelnoRiaDbContext(dbPath)) db.Database.Migrate();
            var services = new ServiceCollection();
            // Transient, so each resolution gets its own context on the same file.
            services.AddTransient<ValneviaDbContext>(_ => new PelnoRiaDbContext(dbPath));
            services.AddSingleton<IAppContextFactory>(new TestDbFactory(dbPath));
            services.AddSingleton<IAppConfiguration>(new AppConfiguration());
            services.AddValneviaRepositories().AddValneviaUnitOfWorks().AddValneviaServices();
            // Registered last. Microsoft's container resolves the last registration of a service
            // type, so this one is used over any earlier registration.
            services.AddSingleton<IValneviaMessageBox, SilentMessageBox>(); // the program's is a WPF control
            // The injector keeps both the collection and the provider built from it; Resolve reads
            // from this provider.
            DrataRaDependencyInjector.Instance.SetServiceCollection(services);
            DrataRaDependencyInjector.Instance.SetServiceProvider(services.BuildServiceProvider());
        }

        public void Dispose()
        {
            // Pooled SQLite connections keep the file open. Clearing the pools closes them, so
            // File.Delete can remove the file.
            SqliteConnection.ClearAllPools();
            File.Delete(dbPath);
        }

        /// <summary>
        /// Reads the global injector: the constructor's provider, or whichever provider a test has
        /// set since.
        /// </summary>
        private static T Resolve<T>() where T : class => DrataRaDependencyInjector.Instance.Resolve<T>();

        /// <summary>
        /// The fixed birth date and male gender are what the export test expects to find in its PID
        /// segment.
        /// </summary>
        private static Patient NewPatient(string code, string first, string last) => new()
        {
            Code = code, FirstName = first, LastName = last, Company = "", DateOfBirth = new DateTime(1970, 5, 1),
            Gender = GenderCode.Male, Ethnicity = EthnicCode.Caucasian, Height = 175, Weight = 70, CreationDate = DateTime.Now
        };

        /// <summary>
        /// Each save uses and disposes its own unit of work, asserts success and returns the stored
        /// id.
        /// </summary>
        private static async Task<int> SavePatient(Patient patient)
        {
            using var patients = Resolve<IPatientUnitOfWork>();
            var saved = await patients.SavePatient(patient);
            Assert.True(saved.IsSuccessful);
            return saved.EntityId;
        }

        [Fact]
        public async Task PatientIsCreatedEditedListedSearchedAndRecovered()
        {
            int smith = await SavePatient(NewPatient("P-1", "Jane", "Smith"));
            await SavePatient(NewPatient("P-2", "John", "Doe"));

            using (var patients = Resolve<IPatientUnitOfWork>())
            {
                // The patient is loaded, edited and saved again on the same unit of work.
                Patient jane = patients.LoadPatient(smith);
                jane.LastName = "Smithson";
                Assert.True((await patients.SavePatient(jane)).IsSuccessful);
            }

            using (var list = Resolve<IPatientListUnitOfWork>())
            {
                // BY_NAME sorts by last name ascending, so the renamed surname comes after the
                // other patient's.
                var all = list.GetPatientsList(0, 10, new PatientSearchConfiguration { TextSearch = "", OrderBy = PatientSearchConfiguration.OrderType.BY_NAME });
                Assert.Equal(new[] { "Doe", "Smithson" }, all.Select(p => p.Model.LastName));
                var byCode = list.GetPatientsList(0, 10, new PatientSearchConfiguration { TextSearch = "", OrderBy = PatientSearchConfiguration.OrderType.Code, IsAscendingOrder = false });
                Assert.Equal(new[] { "P-2", "P-1" }, byCode.Select(p => p.Model.Code));
                // A lower-case fragment matches only the renamed patient, so the search ignores
                // case and matches part of a name.
                var found = list.GetPatientsList(0, 10, new PatientSearchConfiguration { TextSearch = "smiths" });
                Assert.Equal(smith, Assert.Single(found).Model.Id);
            }

            using (var db = new PelnoRiaDbContext(dbPath))
            {
                // Deleted is set straight in the database; this soft-deleted row is what the
                // recovery unit of work lists.
                db.Patients.Single(p => p.Id == smith).Deleted = true;
                db.SaveChanges();
            }
            using (var recovery = Resolve<IRecoveryPatientsUnitOfWork>())
            {
                Assert.Equal(smith, Assert.Single(await recovery.GetDeletedPatients("")).Id);
                // RestoreDeletedPatientsById returns how many patients it restored, here one; the
                // database check below confirms the flag was cleared.
                Assert.Equal(1, recovery.RestoreDeletedPatientsById(new[] { smith }));
            }
            using (var db = new PelnoRiaDbContext(dbPath)) Assert.False(db.Patients.Single(p => p.Id == smith).Deleted);
        }

        [Fact]
        public async Task SpirometrySessionIsSavedWithItsTrialsAndRecalculated()
        {
            Patient jane = NewPatient("P-1", "Jane", "Smith");
            int patientId = await SavePatient(jane);
            // The helper's session holds a pre and a post trial, as the trial count of 2 checked
            // below shows.
            SessionSpiro session = SyviViaTests.NewSpiroSession(patientId);
            session.PatientDetails = new PatientDetails(jane); // as the program's new sessions have
            // the device gives each trial its parameters
            session.SpiroTrials.First(t => t.PrePostTrial == PrePostTrialCode.Pre).Parameters =
                [new ParameterSpiro(ParameterCode.FVC, 3.0), new ParameterSpiro(ParameterCode.FEV1, 2.4)];
            // Saved and disposed first, so the unit of work below starts from the stored rows and
            // not from this object.
            using (var saving = Resolve<ISpirometryUnitOfWork>()) Assert.True((await saving.SaveEntity(session)).IsSuccessful);
            using var spirometry = Resolve<ISpirometryUnitOfWork>(); // as the program does: recalculated from the stored session

            // RecalculateSessionInterpretation returns the base session type, cast back to the
            // spirometry one to read its details.
            var recalculated = (SessionSpiro)await spirometry.RecalculateSessionInterpretation(session.Id, overrideSessionPredicted: true);

            Assert.Equal(2, spirometry.GetCompleteSessionSpiroById(session.Id).Trials.Count);
            // the best pre FVC is the only pre trial's, with its predicted value for the patient
            ParameterSpiro fvc = recalculated.SpirometryDetails.BestAndPredictedValues.Single(p => p.Code == ParameterCode.FVC);
            // Compared to 2 decimal places, the measured FVC is the 3.0 given to the pre trial;
            // the predicted value only has to be positive.
            Assert.Equal(3.0, fvc.MeasuredValue, 2);
            Assert.True(fvc.PredictedValue > 0);
        }

        [Fact]
        public async Task OximetryTestIsSavedWithPhasesAndOxygenSteps()
        {
            int patientId = await SavePatient(NewPatient("P-1", "Jane", "Smith"));
            // Every time is an offset from this start: a one-hour phase, a 30-minute oxygen step,
            // and an artifact from minute 5 to minute 6.
            var start = new DateTime(2024, 3, 4, 22, 0, 0);
            // Only the id is set on the patient navigation.
            var session = new SessionOxi { Patient = new Patient { Id = patientId }, DateAndTime = start, SessionType = SessionType.Oximetry };
            session.Trials.Add(new TrialOxi { TrialType = TrialTypeCode.Oximetry, DateAndTime = start });
            int trialId;
            using (var oximetry = Resolve<IOximetryUnitOfWork>())
            {
                var saved = await oximetry.SaveNewSession(session, true, null);
                Assert.True(saved.IsSuccessful);
                // The trial id is read back from an untracked load, because the services below
                // take only ids.
                trialId = oximetry.GetByIdNoTracked(saved.EntityId).Trials.Single().Id;
            }

            int phaseId;
            // The phase comes from the table the migrations fill; the first row is used.
            using (var db = new PelnoRiaDbContext(dbPath)) phaseId = db.Set<OxiPhase>().First().Id;
            // These services are created with new rather than resolved, and each call takes the
            // trial id and times.
            await new TrialOxiPhasesService().AddPhaseAsync(trialId, phaseId, start, start.AddHours(1));
            // A continuous step with an amount of 2, read back below as 2f.
            Assert.True(await new TrialOxiO2StepService().AddPhaseAsync(trialId, "O2 2 l/min", start, start.AddMinutes(30), OxygenPhaseType.Continuos, 2f));
            Assert.True(await new OxiArtifactsService().AddAsync(trialId, "probe off", start.AddMinutes(5), start.AddMinutes(6)));

            using (var oximetry = Resolve<IOximetryUnitOfWork>())
            {
                TrialOxi trial = await oximetry.GetOxiTrialByIdNoTrackAsync(trialId);
                Assert.Equal(phaseId, Assert.Single(trial.Phases).OxiPhaseId);
                Assert.Equal(2f, Assert.Single(trial.O2Steps).Amount);
                Assert.Equal("probe off", Assert.Single(trial.Artifacts).Description);
            }

            // Removing the phase and clearing the oxygen steps must leave no row for the trial in
            // either table; the artifact is not cleared.
            await new TrialOxiPhasesService().RemovePhaseAsync(trialId, phaseId);
            Assert.True(await new TrialOxiO2StepService().ClearAsync(trialId));
            using (var db = new PelnoRiaDbContext(dbPath))
            {
                Assert.Empty(db.Set<TrialOxiPhase>().Where(p => p.TrialId == trialId));
                Assert.Empty(db.Set<TrialOxiO2Step>().Where(p => p.TrialId == trialId));
            }
        }

        [Fact]
        public async Task HL7PatientMessageIsParsedAndPatientListedByTheHL7Server()
        {
            // Segments are separated by \r, as HL7 v2 requires. PID-3 carries the id in its fifth
            // component, PID-5 is surname^given name, PID-7 is the birth date as yyyyMMdd, PID-8
            // is the sex, and later fields hold the weight, ethnicity and height checked below.
            const string message = "MSH|^~\\&|HIS|WARD|||20240304||ADT^A04|1|P|2.5\r" +
                "PID|1||^^^^H-77||Rossi^Mario||19600215|M|||||||||||82.5|||1|171";
            // The message is posted to the interoperability server, which hands it back to
            // GetHL7Patient below.
            using (var http = new HttpClient())
                Assert.True((await http.PostAsync(servers.Host + "/hl7/patient", new StringContent(message))).IsSuccessStatusCode);

            var webApi = new HL7WebApiService(new DefaultHttpClientFactory());
            var answer = await webApi.GetHL7Patient(servers.Host + "/hl7");
            // The answer is split back into segments on \r before it is parsed.
            Patient patient = new HL7PatientParser().ParsePatientFromHl7String(answer.Patient.Split('\r'));

            Assert.Equal(("H-77", "Rossi", "Mario"), (patient.InteroperabilityId, patient.LastName, patient.FirstName));
            Assert.Equal((new DateTime(1960, 2, 15), GenderCode.Male, 82.5, 171.0, EthnicCode.Caucasian),
                (patient.DateOfBirth, patient.Gender, patient.Weight, patient.Height, patient.Ethnicity));

            // on a computer whose culture writes a decimal comma, the message's 82.5 kg stays 82.5 kg
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            // The Italian culture writes a decimal comma, so a culture-dependent double.Parse
            // would read "82.5" as 825. The finally restores the culture for the tests that
            // follow.
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("it-IT");
            try { Assert.Equal(82.5, new HL7PatientParser().ParsePatientFromHl7String(answer.Patient.Split('\r')).Weight); }
            finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
        }

        /// <summary>
        /// Each line breaks one rule: the id outside the fifth component, a name with no ^, a
        /// seven-digit birth date, a sex of X, a PID that ends after the birth date, and no PID at
        /// all. Every case must throw HL7ParsingException.
        /// </summary>
        [Theory]
        [InlineData("PID|1||H-77||Rossi^Mario||19600215|M|||||||||||82|||1|171")]
        [InlineData("PID|1||^^^^H-77||Rossi Mario||19600215|M|||||||||||82|||1|171")]
        [InlineData("PID|1||^^^^H-77||Rossi^Mario||1960021|M|||||||||||82|||1|171")]
        [InlineData("PID|1||^^^^H-77||Rossi^Mario||19600215|X|||||||||||82|||1|171")]
        [InlineData("PID|1||^^^^H-77||Rossi^Mario||19600215")]
        [InlineData("MSH|^~\\&|HIS")]
        public void MalformedHL7PatientIsRefused(string line)
        {
            Assert.Throws<DrataRa.Exceptions.HL7ParsingException>(() => new HL7PatientParser().ParsePatientFromHl7String(new[] { line }));
        }

        [Fact]
        public async Task DdsUnitOfWorkListsTheServersPatientsAndSendsResults()
        {
            // Points the DDS service at the server's /dds path.
            Environment.SetEnvironmentVariable("DRATARA_DDS_URL", servers.Host + "/dds");
            // Adds a JSON patient to the server's list; the listing below is matched on its
            // InteroperabilityId.
            using (var http = new HttpClient())
                await http.PostAsync(servers.Host + "/dds/patients", new StringContent("""{"Code":"D-7","InteroperabilityId":"D-7","FirstName":"Luca","LastName":"Neri"}""", Encoding.UTF8, "application/json"));
            using var db = new PelnoRiaDbContext(dbPath);
            // Built directly from the DDS service, an endpoint configuration, DDS settings, the
            // test context and the log repository.
            using var dds = new DrataRa.Services.UnitsOfWork.SinglePatient.DDSPatientUnitOfWork(new DDSService(), // as SetConfigurationFromAppArgs builds it
                new SyviVia.AdditionalModels.ValneviaSupportedProviderInteroperabilityConfiguration { EndpointUsername = "user", EndpointPassword = "pwd", EndpointUrl = "token" },
                new DrataRa.Models.Services.DDS.DDSConfiguration(), db, Resolve<SyviVia.Interfaces.Repositories.ILogEntryRepository>());

            // The server may list other patients as well; Single with a predicate checks that
            // exactly one carries the posted id.
            var listed = Assert.Single(dds.GetPatientsList(0, 10, new PatientSearchConfiguration { TextSearch = "" }), p => p.Model.InteroperabilityId == "D-7");
            Assert.Equal("Neri", listed.Model.LastName);
            // The session is saved for the Id the listed model carries.
            SessionSpiro session = SyviViaTests.NewSpiroSession(listed.Model.Id);
            using (var spirometry = Resolve<ISpirometryUnitOfWork>()) Assert.True((await spirometry.SaveEntity(session)).IsSuccessful);
            Assert.True(await dds.SaveResults(session.Id));

            using var client = new HttpClient();
            // The server's results endpoint returns what was sent, and that must name the patient
            // by the interoperability id.
            Assert.Contains("\"patientId\":\"D-7\"", await client.GetStringAsync(servers.Host + "/dds/results"));
        }

        [Fact]
        public async Task ArtiQRequestIsBuiltFromASessionAndItsAnswerStored()
        {
            var patient = NewPatient("P-1", "Jane", "Smith");
            // Height below the clamp range and weight above it, with the FVC of 12.5 below above
            // its cap, so each clamp shows in the request.
            patient.Height = 40;
            patient.Weight = 320;
            int patientId = await SavePatient(patient);
            var session = new SessionSpiro { PatientId = patientId, Patient = patient, PatientDetails = new PatientDetails(patient), DateAndTime = new DateTime(2024, 3, 4), SessionType = SessionType.Spirometry };
            session.SpirometryDetails.BestAndPredictedValues = new List<ParameterSpiro>
            {
                new() { Code = ParameterCode.FVC, MeasuredValue = 12.5 },
                new() { Code = ParameterCode.FEV1, MeasuredValue = 0 },
                new() { Code = ParameterCode.PEF, MeasuredValue = 7.25 },
                new() { Code = ParameterCode.FEV1FVC, MeasuredValue = 80 }
            };

            var request = MapperUtility.Map<ArtiQ01InterpretationRequest>(session);
            // height and weight clamped to 50-230 cm and 10-300 kg, FVC to 10 l; a zero value is "NA"
            Assert.Equal((50.0, 300.0, "M"), (request.Data.Height, request.Data.Weight, request.Data.Gender));
            Assert.Equal((10, "NA", 7.25), (request.Data.PreFvc, request.Data.PreFev1, request.Data.PrePef));
            Assert.Equal("04/03/24", request.Data.Date); // the session's date, from which the age is taken

            // sent by the program's web API client, at the DRATARA_WEBAPI_URL setting, to the stand-in (its token-refresh
            // wrapper names WPF's Application, which cannot load here); FEV1/FVC 80 % is 0.80, not below 0.70
            DrataRa.Helpers.CultureConfiguration.CurrentChosenLanguage = DrataRa.Helpers.CultureConfiguration.SupportedLanguages.First(l => l.Name == "en-US"); // as chosen in the settings
            // Resolved through the interface and cast to the program's class, whose HttpClientV5
            // sends the request. Signing in comes first, and the test checks that a bearer token
            // came back.
            var desert = (DrataRa.Helpers.Services.DrataRaWebApiService)Resolve<IDesertWebApiService>();
            Assert.NotNull((await desert.GetLoginResponse(ValneviaWebApiServer.User, ValneviaWebApiServer.Password)).BearerToken);
            var answer = await desert.HttpClientV5.SendArtiqInterpretationRequestAsync(webApi.ApiUrl + "artiq/pft-report", request);
            Assert.EndsWith("\nPRE: FEV1/FVC 0.80 not below 0.70 (FVC grade NA, FEV1 grade NA)", answer.Report);

            // The navigation is cleared before saving, so only PatientId links the session to the
            // stored patient.
            session.Patient = null;
            using var sessions = Resolve<ISessionUnitOfWork>();
            Assert.True((await sessions.SaveEntity(session)).IsSuccessful);
            // The post JSON is passed as null and must be stored as null, beside the pre JSON and
            // the report.
            Assert.True((await sessions.UpdateArtiQInfoAsync(session.Id, "{\"pre\":1}", null, answer.Report)).IsSuccessful);
            using var db = new PelnoRiaDbContext(dbPath);
            var stored = db.SessionsSpiro.Single(s => s.Id == session.Id);
            Assert.Equal(("{\"pre\":1}", null, answer.Report), (stored.ArtiQPreQcgJson, stored.ArtiQPostQcgJson, stored.ArtiQInterpretationReport));
        }

        [Fact]
        public async Task SuperAdminPasswordSavedAgainChangesTheOneNetworkAdmin()
        {
            // the network version's database on the MariaDB server; the PC id is read from the program's own database file
            string server = Environment.GetEnvironmentVariable("DRATARA_TEST_MYSQL") ?? "Server=127.0.0.1;Port=3306;Database=drataratest;Uid=dratara;Pwd=dratara;";
            // The same per-test database naming as the network tests: only the database name
            // changes, to a fresh GUID.
            var net = new MySqlConnector.MySqlConnectionStringBuilder(server) { Database = $"dratara_net_{Guid.NewGuid():N}" };
            var options = new DbContextOptionsBuilder<ValneviaDbContext>().UseMySql(net.ConnectionString, ServerVersion.AutoDetect(server)).Options;
            // The program's database path uses backslashes. Replacing them lets Path.Combine build
            // it under the current directory on any OS.
            string localPath = Path.Combine(Environment.CurrentDirectory, ValneviaDbContext.DbFileNameAndPath.Replace('\\', '/'));
            // SQLite cannot create a file in a folder that does not exist, so the folder is made
            // first.
            Directory.CreateDirectory(Path.GetDirectoryName(localPath));
            using (var startup = new StartupDbContext(localPath)) startup.Database.Migrate();
            using (var db = new DrataRaMySql.DbContexts.DrataRaMySqlDbContext(options)) db.Database.Migrate();
            // The injector now gives only MySQL contexts; the next test's constructor restores the
            // full provider.
            DrataRaDependencyInjector.Instance.SetServiceProvider(new ServiceCollection().AddTransient(_ => new DrataRaMySql.DbContexts.DrataRaMySqlDbContext(options)).BuildServiceProvider());
            try
            {
                var login = new DrataRa.Services.UnitsOfWork.Net.NetLoginUserUnitOfWork();
                int adminId = await login.SaveSuperAdminPasswordAsync("first", "hint");
                // Saving again returns the same id, so the second save changed the existing super
                // admin instead of adding one. The new password keeps its trailing space, and the
                // login below must match it exactly.
                Assert.Equal(adminId, await login.SaveSuperAdminPasswordAsync("second ", "new hint"));
                Assert.Equal((DrataRa.Interfaces.UnitsOfWork.Net.Enum.NetUserLoginResult.AccessGranted, adminId), await login.UserLoginAsync("MIRSPIRO", "second "));
            }
            finally
            {
                // Cleanup drops the network database, closes pooled SQLite connections and deletes
                // the local file, even when an assertion has failed.
                using (var db = new DrataRaMySql.DbContexts.DrataRaMySqlDbContext(options)) db.Database.EnsureDeleted();
                SqliteConnection.ClearAllPools();
                File.Delete(localPath);
            }
        }

        [Fact]
        public async Task NetworkPasswordChangeStoresTheNewHint()
        {
            string server = Environment.GetEnvironmentVariable("DRATARA_TEST_MYSQL") ?? "Server=127.0.0.1;Port=3306;Database=drataratest;Uid=dratara;Pwd=dratara;";
            var net = new MySqlConnector.MySqlConnectionStringBuilder(server) { Database = $"dratara_net_{Guid.NewGuid():N}" };
            var options = new DbContextOptionsBuilder<ValneviaDbContext>().UseMySql(net.ConnectionString, ServerVersion.AutoDetect(server)).Options;
            using (var db = new DrataRaMySql.DbContexts.DrataRaMySqlDbContext(options)) db.Database.Migrate();
            DrataRaDependencyInjector.Instance.SetServiceProvider(new ServiceCollection().AddTransient(_ => new DrataRaMySql.DbContexts.DrataRaMySqlDbContext(options)).BuildServiceProvider());
            try
            {
                var login = new DrataRa.Services.UnitsOfWork.Net.NetLoginUserUnitOfWork();
                await login.AddNewUserAsync("nurse", "first", "old hint");
                // With no old password and false as the last argument, the change must answer Ok;
                // reading the hint back proves the new one was stored.
                Assert.Equal(DrataRa.Interfaces.UnitsOfWork.Net.Enum.NetUserChangePasswordResult.Ok, await login.ChangeUserPasswordAsync("nurse", null, "second", "new hint", false));
                Assert.Equal("new hint", await login.GetPasswordHintByUserName("nurse"));
            }
            finally
            {
                using (var db = new DrataRaMySql.DbContexts.DrataRaMySqlDbContext(options)) db.Database.EnsureDeleted();
            }
        }

        [Fact]
        public async Task TestListIsFilteredByTrialKindAndPaged()
        {
            int patientId = await SavePatient(NewPatient("P-1", "Jane", "Smith"));
            using (var spirometry = Resolve<ISpirometryUnitOfWork>())
                Assert.True((await spirometry.SaveEntity(SyviViaTests.NewSpiroSession(patientId))).IsSuccessful);

            using var tests = Resolve<ITestListUnitOfWork>();
            // The only saved session is a spirometry one, so an oximetry-only filter finds nothing
            // while the FVC post filter finds it once.
            var onlyOxi = new TestSearchConfiguration { PatientId = patientId, Filters = new FiltersConfiguration { IsOxi = true } };
            Assert.Empty(await tests.GetTestsListAsync(0, 10, onlyOxi));
            var fvcPost = new TestSearchConfiguration { PatientId = patientId, Filters = new FiltersConfiguration { IsFvcPost = true } };
            Assert.Single(await tests.GetTestsListAsync(0, 10, fvcPost));
            // A start of 1 skips past the single match and returns an empty page.
            Assert.Empty(await tests.GetTestsListAsync(1, 10, fvcPost));
        }

        [Fact]
        public async Task ExportRunsAsHL7()
        {
            int patientId = await SavePatient(NewPatient("P-1", "Jane", "Smith"));
            using (var spirometry = Resolve<ISpirometryUnitOfWork>())
                Assert.True((await spirometry.SaveEntity(SyviViaTests.NewSpiroSession(patientId))).IsSuccessful);

            // ExportInfoViewModel.Instance is shared, so the format set here stays on it for any
            // later user.
            var info = ExportInfoViewModel.Instance;
            info.SelectedFileFormat = new ExportFileType { ExportFileFormat = ExportFileFormats.HL7 };
            using var exportSessions = Resolve<ExportUnitOfWork>();
            using var export = Resolve<ExecuteExportUnitOfWork>();
            // LoadSessions supplies the stored sessions, which Export writes in the chosen format.
            string hl7 = export.Export(info, exportSessions.LoadSessions());

            // The PID segment carries the patient code as MRN, surname^given name, NewPatient's
            // birth date and sex M. Splitting on \n shows a single MSH header for the whole
            // export.
            Assert.Contains("PID|1||MRN^P-1||Smith^Jane||19700501|M|", hl7);
            Assert.Single(hl7.Split('\n'), l => l.StartsWith("MSH|"));
        }

        [Fact]
        public async Task SaveOfArtiQAnswerOnAMissingSessionIsRefused()
        {
            using var sessions = Resolve<ISessionUnitOfWork>();
            // No session has this id in the fresh test database, so the update must be
            // unsuccessful with no rows changed.
            var result = await sessions.UpdateArtiQInfoAsync(4242, "{}", "{}", "report");
            Assert.False(result.IsSuccessful);
            Assert.Equal(0, result.RowsAffected);
        }

        /// <summary>
        /// CheckDriverInstallation returns nonzero when the installation fails.
        /// </summary>
        [Fact]
        public void DriverInstallationWithoutItsInstallerIsReportedAsFailed()
        {
            // no driver installer lies beside the program here
            Assert.NotEqual(0, VersionUtility.CheckDriverInstallation());
        }

        [Fact]
        public async Task CalibrationIsSavedUpdatedAndListed()
        {
            // A new calibration is saved as SaveCalibrationAsync saves one made with no RFID turbine: its new-calibration
            // branch reads the device of the main view, a WPF view model that cannot be built here.
            var device = new DeviceInfo { Name = "Spirolab", SerialNumber = "A23-0001", FirmwareVersion = "5.2" };
            var first = new DateTime(2024, 3, 1, 9, 0, 0);
            using (var calibrations = Resolve<ICalibrationUnitOfWork>())
            {
                // Two calibrations a day apart for one device, the first a fail, saved without
                // RFID and logged as a calibration check.
                Assert.True((await calibrations.SaveEntity(new Calibration { Device = device, DateAndTime = first, Outcome = CalibrationOutcome.Fail, Technician = "Ann" }, false, LogAction.CALIBRATION_CHECK_DONE)).IsSuccessful);
                Assert.True((await calibrations.SaveEntity(new Calibration { Device = device, DateAndTime = first.AddDays(1), Outcome = CalibrationOutcome.Pass, Technician = "Ann" }, false, LogAction.CALIBRATION_CHECK_DONE)).IsSuccessful);
            }
            // a calibration of the same time is the one saved before, updated
            using (var calibrations = Resolve<ICalibrationUnitOfWork>())
                Assert.True((await calibrations.SaveCalibrationAsync(new Calibration { Device = device, DateAndTime = first, Outcome = CalibrationOutcome.Corrected, Technician = "Bob" })).IsSuccessful);

            using var list = Resolve<ICalibrationUnitOfWork>();
            // Listed newest first: the later calibration, then the first one, now Corrected by the
            // second technician.
            var listed = (await list.GetCalibrationsPaged(0, 10, false, null)).ToList();
            Assert.Equal(new[] { (first.AddDays(1), "A23-0001"), (first, "A23-0001") }, listed.Select(c => (c.DateAndTime, c.DeviceSerialNumber)));
            Assert.Equal((CalibrationOutcome.Corrected, "Bob"), (listed[1].Model.Outcome, listed[1].Model.Technician));
            // A page size of 1 keeps only the newest calibration.
            Assert.Equal(first.AddDays(1), Assert.Single(await list.GetCalibrationsPaged(0, 1, false, null)).DateAndTime);
            Assert.Empty(await list.GetCalibrationsPaged(0, 10, true, null)); // none was made with an RFID turbine
            // The fail became Corrected, so both calibrations count as pass or corrected.
            Assert.Equal(2, (await list.GetPassOrCorrectedCalibrationsByDeviceSerialNumber("A23-0001")).Count);
        }

        [Fact]
        public async Task SecondOpinionStatusesSinceADateAfterTheLastAnswerAreNone()
        {
            // Points the second-opinion service at the server's /secondopinion path.
            Environment.SetEnvironmentVariable("DRATARA_SECONDOPINION_URL", servers.Host + "/secondopinion");
            int patientId = await SavePatient(NewPatient("P-1", "Jane", "Smith"));
            SessionSpiro session = SyviViaTests.NewSpiroSession(patientId);
            using (var spirometry = Resolve<ISpirometryUnitOfWork>()) Assert.True((await spirometry.SaveEntity(session)).IsSuccessful);
            var secondOpinion = Resolve<DrataRa.Services.SecondOpinion.ISecondOpinionService>();
            // The request id returned by SendSessionById ties the status list below to this
            // session.
            string requestId = (await secondOpinion.SendSessionById(session.Id)).requestId;

            Assert.Contains((await secondOpinion.GetAllSessionStatus(DateTime.Today.AddDays(-1))).secondOpinionStatusResponse, s => s.Id == requestId);
            // Two days ahead is after every answer, so the list is empty, yet the status is
            // ConnectionOK: having nothing new is not reported as a connection failure.
            var (later, status) = await secondOpinion.GetAllSessionStatus(DateTime.Today.AddDays(2));
            Assert.Equal(SecondOpinionConnectionStatus.ConnectionOK, status);
            Assert.Empty(later);
        }

        [Fact]
        public void DdsServerErrorReachesTheUnitOfWorkAsItsDdsError()
        {
            // Points the DDS service at the server's /dds path, as in the listing test.
            Environment.SetEnvironmentVariable("DRATARA_DDS_URL", servers.Host + "/dds");
            using var db = new PelnoRiaDbContext(dbPath);
            using var dds = new DrataRa.Services.UnitsOfWork.SinglePatient.DDSPatientUnitOfWork(new DDSService(), // the stand-in refuses a sign-in without a user name (401)
                new SyviVia.AdditionalModels.ValneviaSupportedProviderInteroperabilityConfiguration { EndpointUsername = "", EndpointPassword = "pwd", EndpointUrl = "token" },
                new DrataRa.Models.Services.DDS.DDSConfiguration(), db, Resolve<SyviVia.Interfaces.Repositories.ILogEntryRepository>());

            // the message box of the test throws what it is given to show
            var shown = Assert.Throws<InvalidOperationException>(() => dds.GetPatientsList(0, 10, new PatientSearchConfiguration { TextSearch = "" }));
            // The error shown must begin with the unauthorized-DDS resource text.
            Assert.StartsWith(DrataRa.Properties.AppResources4.EHRDDSUnauthorized, shown.Message);
        }

        [Fact]
        public async Task HL7WorklistPatientsResultFileCarriesItsId()
        {
            // Each run gets its own temp subfolder, which holds the incoming patient file and
            // receives the result file.
            string folder = Directory.CreateTempSubdirectory("hl7folder").FullName;
            // An ORM message of version 2.5.1 with lines ending in \r\n, the id in PID-2 and an
            // empty PID-3.
            File.WriteAllText(Path.Combine(folder, "Patient.HL7"), "MSH|^~\\&|HIS|WARD|||20240304||ORM^O01|1|P|2.5.1\r\nPID|1|H-77||^^^^|Rossi^Mario||19600215|M\r\n");
            using var db = new PelnoRiaDbContext(dbPath);
            using var hl7 = new DrataRa.Services.UnitsOfWork.SinglePatient.ValneviaHl7FileSystemPatientUnitOfWork(folder, // as SetConfigurationFromAppArgs builds it
                GaltaTia.Enums.HL7Standard.Hl7Version251, Resolve<IHL7FileService>(), db, Resolve<SyviVia.Interfaces.Repositories.ILogEntryRepository>());

            var listed = Assert.Single(hl7.GetPatientsList(0, 10, new PatientSearchConfiguration { TextSearch = "" }));
            SessionSpiro session = SyviViaTests.NewSpiroSession(listed.Model.Id);
            using (var spirometry = Resolve<ISpirometryUnitOfWork>()) Assert.True((await spirometry.SaveEntity(session)).IsSuccessful);
            // SaveResults writes SPIRO_ plus the patient id, with the .HL7 extension, into the
            // same folder; its PID carries that id as MRN.
            Assert.True(await hl7.SaveResults(session.Id));

            Assert.Contains("PID|1||MRN^H-77||Rossi^Mario||19600215|M|", File.ReadAllText(Path.Combine(folder, "SPIRO_H-77.HL7")));
        }

        [Fact]
        public void HL7Version251FileSystemPatientKeepsItsHeightAndWeightOnADecimalCommaComputer()
        {
            string folder = Directory.CreateTempSubdirectory("hl7folder").FullName;
            // The OBX segments give the height in cm and the weight in kg, with a decimal point.
            File.WriteAllText(Path.Combine(folder, "Patient.HL7"), "MSH|^~\\&|HIS|WARD|||20240304||ORM^O01|1|P|2.5.1\r\nPID|1|H-78||^^^^|Bianchi^Anna||19650310|F\r\n" +
                "OBX|1|NM|8302-2^Body height^LN||162.5|cm\r\nOBX|2|NM|29463-7^Body weight^LN||58.4|kg\r\n");
            using var db = new PelnoRiaDbContext(dbPath);
            using var hl7 = new DrataRa.Services.UnitsOfWork.SinglePatient.ValneviaHl7FileSystemPatientUnitOfWork(folder, // as SetConfigurationFromAppArgs builds it
                GaltaTia.Enums.HL7Standard.Hl7Version251, Resolve<IHL7FileService>(), db, Resolve<SyviVia.Interfaces.Repositories.ILogEntryRepository>());

            var culture = System.Globalization.CultureInfo.CurrentCulture;
            // Listing runs under the Italian decimal-comma culture, and the finally restores the
            // previous culture.
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("it-IT");
            try
            {
                var listed = Assert.Single(hl7.GetPatientsList(0, 10, new PatientSearchConfiguration { TextSearch = "" }));
                Assert.Equal((162.5, 58.4), (listed.Model.Height, listed.Model.Weight));
            }
            finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
        }

        /// <summary>Keeps the patient blocks the HL7 socket link hands to its parser (adding a patient needs the WPF dispatcher).</summary>
        private sealed class RecordingHl7Parser : DrataRa.Services.HL7.IStandardHl7Parser
        {
            /// <summary>
            /// Every block passed to ParsePatients, in order.
            /// </summary>
            public readonly List<string> Blocks = new();
            public Patient ParsePatient(string hl7Message) => null;
            /// <summary>
            /// Returns an empty list, so no patient reaches the step that adds one.
            /// </summary>
            public List<Patient> ParsePatients(string[] patientsBlocks) { Blocks.AddRange(patientsBlocks); return new List<Patient>(); }
            public List<Patient> ParsePatientsFromHl7String(string[] hl7Lines) => new();
        }

        [Fact]
        public async Task HL7SocketPatientSentInTwoReadsIsParsedWhole()
        {
            var parser = new RecordingHl7Parser();
            // Resolved before the provider swap below, which leaves only the parser registered.
            var logs = Resolve<SyviVia.Interfaces.Repositories.ILogEntryRepository>();
            // Only the recording parser is registered now; the next test's constructor restores
            // the full provider.
            DrataRaDependencyInjector.Instance.SetServiceProvider(new ServiceCollection().AddSingleton<DrataRa.Services.HL7.IStandardHl7Parser>(parser).BuildServiceProvider());
            using var db = new PelnoRiaDbContext(dbPath);
            using var hl7 = new DrataRa.Services.UnitsOfWork.SinglePatient.ValneviaHL7WebSocketPatientUnitOfWork(new DrataRa.Services.HL7.HL7WebSocketService(),
                GaltaTia.Enums.HL7Standard.Hl7Version251, db, logs, "127.0.0.1", ValneviaWebApiServer.FreePort());
            // the link's own accept shows a WPF message first, so its reading loop is handed a connection accepted here
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            using var hospital = new System.Net.Sockets.TcpClient();
            await hospital.ConnectAsync(System.Net.IPAddress.Loopback, ((System.Net.IPEndPoint)listener.LocalEndpoint).Port);
            // The private HandleTcpConnection is reached by reflection and given the accepted
            // client; the Task it returns is the reading loop.
            var reading = (Task)hl7.GetType().GetMethod("HandleTcpConnection", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(hl7, new object[] { await listener.AcceptTcpClientAsync() });
            // Stopping the listener closes only the listening socket; the accepted connection
            // stays open.
            listener.Stop();

            // The message is cut inside the surname. The 300 ms pauses let the first part be read
            // before the second is sent.
            await hospital.GetStream().WriteAsync(Encoding.UTF8.GetBytes("MSH|^~\\&|HIS|WARD|||20240304||ADT^A04|1|P|2.5.1\rPID|1|H-79||^^^^|Ro"));
            await Task.Delay(300);
            await hospital.GetStream().WriteAsync(Encoding.UTF8.GetBytes("ssi^Mario||19600215|M\r"));
            await Task.Delay(300);
            // Closing the client ends the stream, so the reading loop returns and awaiting it
            // completes.
            hospital.Close();
            await reading;

            // The parser gets the PID segment alone, rejoined across both reads and ending in \r;
            // the MSH segment is not among the blocks.
            Assert.Equal("PID|1|H-79||^^^^|Rossi^Mario||19600215|M\r", Assert.Single(parser.Blocks));
        }

        [Fact]
        public async Task WorklistPatientAddedAfterARemovalTakesTheNextPlace()
        {
            int[] patients = { await SavePatient(NewPatient("P-1", "Jane", "Smith")), await SavePatient(NewPatient("P-2", "John", "Doe")),
                await SavePatient(NewPatient("P-3", "Ann", "Rossi")), await SavePatient(NewPatient("P-4", "Luca", "Neri")) };
            // The worklist is inserted directly; the unit of work then finds it as the only
            // undeleted one.
            using (var db = new PelnoRiaDbContext(dbPath))
            {
                db.Worklists.Add(new Worklist { Name = "Monday", Origin = WorklistOrigin.CREATED_BY_USER });
                db.SaveChanges();
            }
            using var worklists = Resolve<IWorkListUnitOfWork>();
            int worklistId = (await worklists.GetAllUndeleteAsync()).Single().Id;
            // The first three patients are added in order.
            foreach (int patient in patients.Take(3))
                Assert.True(await worklists.AddPatientToWorkListAsync(worklistId, patient));

            // Removing the first patient and then adding the fourth must renumber the rest from 0
            // and give the new patient place 2, not 3.
            await worklists.RemovePatientFromWorkListAsync(worklistId, patients[0]);
            Assert.True(await worklists.AddPatientToWorkListAsync(worklistId, patients[3]));

            var listed = (await worklists.GetByIdAsync(worklistId)).PatientList;
            Assert.Equal(new[] { (patients[1], 0), (patients[2], 1), (patients[3], 2) }, listed.Select(p => (p.Patient.Id, p.Order)));
        }

        /// <summary>
        /// Info, warning and close do nothing, and ShowModal returns the default result. The two
        /// error methods throw InvalidOperationException carrying the message, so a test can assert
        /// on what the program would show.
        /// </summary>
        private sealed class SilentMessageBox : IValneviaMessageBox
        {
            public void ShowInfoMessage(string message) { }
            public void ShowWarningMessage(string text) { }
            public DrataRa.Enums.ValneviaMessageBoxResult ShowModal(string text, string leftButtonText = null, string rightButtonText = null) => default;
            public void ShowErrorMessage(string message, Action onClose = null) => throw new InvalidOperationException(message);
            public void ShowAutoClosingErrorMessage(string message, Action onClose = null) => throw new InvalidOperationException(message);
            public bool IsShown() => false;
            public void Close() { }
        }

        private sealed class DefaultHttpClientFactory : IHttpClientFactory
        {
            /// <summary>
            /// Ignores the name and returns a new HttpClient on every call.
            /// </summary>
            public HttpClient CreateClient(string name) => new();
        }
    }
}
