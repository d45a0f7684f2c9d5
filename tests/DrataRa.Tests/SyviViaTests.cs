using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BradeRio;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using PelnoRia.DbContexts;
using SyviVia;
using SyviVia.AdditionalModels;
using SyviVia.Enums;
using SyviVia.Implementations.UnitOfWork;
using SyviVia.Interfaces;
using SyviVia.Interfaces.Repositories;
using SyviVia.Interfaces.UnitOfWork;
using SyviVia.Model;
using SyviVia.Services;
using Xunit;

namespace DrataRa.Tests
{
    /// <summary>
    /// The units of work of SyviVia, registered as DrataRa's start does, on a new SQLite database
    /// created by the program's own migrations.
    /// </summary>
    public class SyviViaTests : IDisposable
    {
        private readonly string dbPath = Path.Combine(Path.GetTempPath(), $"syvivia-{Guid.NewGuid():N}.mirdb");
        private readonly ServiceProvider services;

        public SyviViaTests()
        {
            SeltaVel.ValneviaLogger.ErrorLogFilePath ??= Path.Combine(Path.GetTempPath(), "drataratests-error.log");
            using (var db = new PelnoRiaDbContext(dbPath))
            {
                db.Database.Migrate();
            }
            services = StartServices(() => new PelnoRiaDbContext(dbPath));
        }

        public void Dispose()
        {
            services.Dispose();
            Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
            File.Delete(dbPath);
        }

        /// <summary>AddValneviaDbContexts, AddValneviaRepositories and AddValneviaUnitOfWorks (SyviVia's).</summary>
        internal static ServiceProvider StartServices(Func<ValneviaDbContext> appContext)
        {
            var services = new ServiceCollection();
            services.AddTransient(_ => appContext());
            services.AddSingleton<ILogEntryRepository, LogEntryRepository>();
            services.AddTransient<IUserUnitOfWork, UserUnitOfWork>();
            services.AddTransient<IUnitOfWork, EntityFrameworkUnitOfWork>();
            services.AddTransient<IPatientUnitOfWork, PatientUnitOfWork>();
            services.AddTransient<IGroupUnitOfWork, GroupUnitOfWork>();
            services.AddTransient<IRiskFactorsUnitOfWork, RiskFactorsUnitOfWork>();
            services.AddTransient<ISymptomUnitOfWork, SymptomUnitOfWork>();
            services.AddTransient<ISessionUnitOfWork, SessionUnitOfWork>();
            return services.BuildServiceProvider();
        }

        private T Resolve<T>() => services.GetRequiredService<T>();

        /// <summary>Raw spirometry curve (header 0xFF): flow and volume in hundredths, time in ms.</summary>
        internal static byte[] RawCurve(params (int flow, int volume, int millis)[] points)
        {
            var bytes = new List<byte> { 0xFF, 0x00 };
            foreach (var (flow, volume, millis) in points)
            {
                bytes.AddRange(new[] { (byte)(flow >> 8), (byte)flow, (byte)(volume >> 8), (byte)volume, (byte)(millis >> 8), (byte)millis });
            }
            return bytes.ToArray();
        }

        /// <summary>Two patients, Jane Smith in group "Asthma clinic" with a risk factor and a symptom, and John Doe.</summary>
        internal static (int jane, int john, int group) SavePatients(IServiceProvider services)
        {
            int groupId = services.GetRequiredService<IGroupUnitOfWork>().NewGroup("Asthma clinic").EntityId;
            int riskId = services.GetRequiredService<IRiskFactorsUnitOfWork>().NewRiskFactor("Smoker").EntityId;
            int symptomId = services.GetRequiredService<ISymptomUnitOfWork>().NewSymptom("Cough").EntityId;

            var jane = new Patient { FirstName = "Jane", LastName = "Smith", Code = "P-001", DateOfBirth = new DateTime(1970, 5, 1) };
            jane.PatientGroup.Add(new PatientGroup { GroupId = groupId });
            jane.PatientRiskFactor.Add(new PatientRiskFactor { RiskFactorId = riskId });
            jane.PatientSymptom.Add(new PatientSymptom { SymptomId = symptomId });
            var john = new Patient { FirstName = "John", LastName = "Doe", Code = "P-002", DateOfBirth = new DateTime(1980, 2, 3) };

            using var patients = services.GetRequiredService<IPatientUnitOfWork>();
            SaveActionResult savedJane = patients.SavePatient(jane);
            SaveActionResult savedJohn = patients.SavePatient(john);
            Assert.True(savedJane.IsSuccessful && savedJohn.IsSuccessful);
            return (savedJane.EntityId, savedJohn.EntityId, groupId);
        }

        /// <summary>A spirometry session with a pre and a post FVC trial, each with its curve.</summary>
        internal static SessionSpiro NewSpiroSession(int patientId)
        {
            var when = new DateTime(2024, 3, 4, 10, 0, 0);
            var session = new SessionSpiro { PatientId = patientId, DateAndTime = when, SessionType = SessionType.Spirometry, Doctor = "Dr. Rossi" };
            session.AddTrial(new TrialSpiro { TrialType = TrialTypeCode.FVC, PrePostTrial = PrePostTrialCode.Pre, DateAndTime = when, CurvePointsCompressed = RawCurve((150, 25, 10), (420, 110, 20), (80, 300, 30)) });
            session.AddTrial(new TrialSpiro { TrialType = TrialTypeCode.FVC, PrePostTrial = PrePostTrialCode.Post, DateAndTime = when.AddMinutes(15), CurvePointsCompressed = RawCurve((200, 50, 10), (10, 350, 40)) });
            return session;
        }

        [Fact]
        public void NewDatabaseIsCreatedByTheMigrations()
        {
            using var db = new PelnoRiaDbContext(dbPath);
            Assert.Equal(db.Database.GetMigrations(), db.Database.GetAppliedMigrations());
            Assert.False(db.IsAtFutureMigration());
            Assert.False(db.Database.HasPendingModelChanges());
            // Seeds: six measure units, eight oxi phases, the bronchial agent dated by the last migration.
            Assert.Equal(6, db.MeasureUnits.Count());
            Assert.Equal(8, db.Set<OxiPhase>().Count());
            Assert.Equal(new DateTime(2025, 1, 1), db.BcAgents.Single().CreationDate);
            // The file is encrypted: it does not start with SQLite's plain header.
            var header = new byte[15];
            using (var file = new FileStream(dbPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) file.ReadExactly(header);
            Assert.NotEqual("SQLite format 3", System.Text.Encoding.ASCII.GetString(header));
        }

        [Fact]
        public async Task UserAndPatientsWithGroupRiskFactorsAndSymptomsAreSavedAndSearched()
        {
            var user = new User { Username = "doctor", UserType = UserType.Admin };
            Assert.True(Resolve<IUserUnitOfWork>().SaveNewUser(user).IsSuccessful);
            var (jane, john, _) = SavePatients(services);

            using var patients = Resolve<IPatientUnitOfWork>();
            Assert.Equal(new[] { jane }, (await patients.SearchPatients("smith j", SearchPatientsIncludingProperties.None)).Select(p => p.Id));
            Assert.Equal(new[] { jane }, (await patients.SearchPatients("ASTHMA", SearchPatientsIncludingProperties.GroupDescription)).Select(p => p.Id));
            Assert.Empty(await patients.SearchPatients("ASTHMA", SearchPatientsIncludingProperties.None));
            Assert.Equal(new[] { john }, (await patients.SearchPatients("P-002", SearchPatientsIncludingProperties.PatientCode)).Select(p => p.Id));
            Assert.Equal(new[] { john, jane }, (await patients.SearchPatients("", SearchPatientsIncludingProperties.None, OrderBy.Surname)).Select(p => p.Id));

            Patient loaded = patients.LoadPatient(jane);
            Assert.Equal("Asthma clinic", loaded.PatientGroup.Single().Group.Description);
            Assert.Equal("Smoker", loaded.PatientRiskFactor.Single().RiskFactor.Description);
            Assert.Equal("Cough", loaded.PatientSymptom.Single().Symptom.Description);
            Assert.Equal("doctor", Resolve<IUserUnitOfWork>().GetAllUsers().Single().Username);
        }

        [Fact]
        public async Task SpirometrySessionWithTrialsIsReadBackWithItsCurve()
        {
            var (jane, _, group) = SavePatients(services);
            SaveActionResult saved = await Resolve<ISessionUnitOfWork>().SaveEntity<Session>(NewSpiroSession(jane));
            Assert.True(saved.IsSuccessful);

            using var sessions = Resolve<ISessionUnitOfWork>();
            var session = Assert.IsAssignableFrom<SessionSpiro>(await sessions.GetById<Session>(saved.EntityId));
            Assert.Equal(2, session.Trials.Count);
            var curve = session.Trials.Single(t => ((TrialSpiro)t).PrePostTrial == PrePostTrialCode.Pre).CurvePoints.Cast<CurvePointSpiro>().ToList();
            Assert.Equal(new[] { 1.5, 4.2, 0.8 }, curve.Select(p => p.Flow_Ls));
            Assert.Equal(new[] { 0.25, 1.1, 3.0 }, curve.Select(p => p.Volume_L));
            Assert.Equal(new DateTime(2024, 3, 4, 10, 0, 0).AddMilliseconds(20), curve[1].TimeStamp);

            // The session search filters by test kind and by the patient's group.
            var page = await sessions.GetAllSessions(0, 10, new SearchFilter { IsFVCPost = true, PatientGroupIds = new[] { group } }, null);
            Assert.Equal(saved.EntityId, page.Single().Id);
            Assert.Empty(await sessions.GetAllSessions(0, 10, new SearchFilter { IsVCPre = true }, null));
            Assert.Equal("Dr. Rossi", (await sessions.GetDoctorAndTechnician()).Single());
        }

        [Fact]
        public async Task DeletedPatientTakesItsSessionsAlongAndIsRecovered()
        {
            var (jane, _, _) = SavePatients(services);
            int sessionId = (await Resolve<ISessionUnitOfWork>().SaveEntity<Session>(NewSpiroSession(jane))).EntityId;

            using (var patients = Resolve<IPatientUnitOfWork>())
            {
                Patient patient = await patients.GetById<Patient>(jane);
                Assert.True((await patients.SoftDelete(patient, true)).IsSuccessful);
                Assert.Empty(await patients.SearchPatients("Jane", SearchPatientsIncludingProperties.None));
            }
            using (var db = new PelnoRiaDbContext(dbPath))
            {
                Assert.True(db.Sessions.Single(s => s.Id == sessionId).Deleted);
                Assert.All(db.Trials.Where(t => t.SessionId == sessionId), t => Assert.True(t.Deleted));
            }

            using (var patients = Resolve<IPatientUnitOfWork>())
            {
                Patient deleted = await patients.GetById<Patient>(jane);
                deleted.Deleted = false;
                Assert.True((await patients.SaveEntity(deleted)).IsSuccessful);
                Assert.Equal(jane, (await patients.SearchPatients("Jane", SearchPatientsIncludingProperties.None)).Single().Id);
            }
        }

        [Fact]
        public void NamelessGroupRiskFactorOrSymptomIsRefused()
        {
            Assert.False(Resolve<IGroupUnitOfWork>().NewGroup("").IsSuccessful);
            Assert.False(Resolve<IRiskFactorsUnitOfWork>().NewRiskFactor("").IsSuccessful);
            Assert.False(Resolve<ISymptomUnitOfWork>().NewSymptom("").IsSuccessful);
            using var db = new PelnoRiaDbContext(dbPath);
            Assert.Equal(0, db.Groups.Count() + db.RiskFactor.Count() + db.Symptom.Count());
        }

        [Fact]
        public async Task PatientPutTwiceInTheSameGroupIsRefused()
        {
            var (jane, _, group) = SavePatients(services);
            SaveActionResult duplicate = await Resolve<IUnitOfWork>().SaveEntity(new PatientGroup { PatientId = jane, GroupId = group });
            Assert.False(duplicate.IsSuccessful);
            Assert.Single(Resolve<IGroupUnitOfWork>().GetGroupsByPatient(jane));
        }

        [Fact]
        public async Task UserPasswordIsHashedAndEveryLoginIsLogged()
        {
            var users = Resolve<IUserUnitOfWork>();
            int userId = users.SaveNewUser(new User { Username = "nurse", UserType = UserType.User }).EntityId;
            Assert.True((await users.ChangeUserPassword(userId, "s3cret", "hint", true)).IsSuccessful);

            using (var db = new PelnoRiaDbContext(dbPath))
            {
                string stored = db.Users.Single(u => u.Id == userId).Password;
                Assert.Equal(64, stored.Length);
                Assert.DoesNotContain("s3cret", stored);
            }
            Assert.Equal(UserLoginResult.Ok, await users.CheckUserPassword(userId, "s3cret"));
            Assert.Equal(UserLoginResult.Wrong_Password, await users.CheckUserPassword(userId, "S3cret"));
            Assert.Equal(UserLoginResult.User_Not_Found, await users.CheckUserPassword(userId + 100, "s3cret"));

            using var check = new PelnoRiaDbContext(dbPath);
            Assert.Equal("Username: nurse - User type: User", check.LogEntries.First(l => l.SubCategory == LogSubCategory.CREATE).Description);
            var logins = check.LogEntries.Where(l => l.Category == LogCategory.DATABASE && l.SubCategory >= LogSubCategory.USER_LOGGED_IN).ToList();
            Assert.Equal(new LogSubCategory?[] { LogSubCategory.USER_LOGGED_IN, LogSubCategory.USER_LOGIN_FAILED, LogSubCategory.USER_LOGIN_FAILED }, logins.Select(l => (LogSubCategory?)l.SubCategory));
            Assert.Equal(new LogAction?[] { null, LogAction.USER_LOGIN_FAILED_WRONG_PASSWORD, LogAction.USER_LOGIN_FAILED_MISSING_USER }, logins.Select(l => l.LogAction));
        }

        [Fact]
        public async Task SavesAndDeletesWriteLogEntries()
        {
            var (jane, _, group) = SavePatients(services);
            int sessionId = (await Resolve<ISessionUnitOfWork>().SaveEntity<Session>(NewSpiroSession(jane))).EntityId;
            using (var patients = Resolve<IPatientUnitOfWork>())
            {
                await patients.SoftDelete(await patients.GetById<Patient>(jane), true);
            }

            using var db = new PelnoRiaDbContext(dbPath);
            var entries = db.LogEntries.OrderBy(l => l.Id).ToList();
            Assert.Contains(entries, l => l.SubCategory == LogSubCategory.CREATE && l.Values.Contains("\"Entity\":\"Group\"") && l.Values.Contains($"\"EntityIds\":[{group}]"));
            Assert.Contains(entries, l => l.SubCategory == LogSubCategory.CREATE && l.Values.Contains("\"Entity\":\"SessionSpiro\"") && l.Values.Contains($"[{sessionId}]"));
            // The patient's deletion first logs its session, then the patient (as an update to Deleted).
            var last = entries.TakeLast(2).ToList();
            Assert.Equal(LogSubCategory.DELETE, last[0].SubCategory);
            Assert.Contains($"[{sessionId}]", last[0].Values);
            Assert.Equal(LogSubCategory.UPDATE, last[1].SubCategory);
            Assert.Contains($"[{jane}]", last[1].Values);
            // The session unit of work describes the session by its date and patient.
            Assert.Equal($"SessionDate: {new DateTime(2024, 3, 4).ToShortDateString()} - SessionPatient: {jane}",
                entries.Single(l => l.SubCategory == LogSubCategory.CREATE && l.Values.Contains("SessionSpiro")).Description);
        }
    }
}
