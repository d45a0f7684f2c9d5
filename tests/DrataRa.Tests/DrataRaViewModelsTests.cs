/*
 * Tests DrataRa view models and units of work against a SQLite file in the working folder: the
 * constructor migrates the file and publishes to the program-wide injector the units of work,
 * repositories and services that the start registers, and Dispose deletes the file. Helpers store
 * data through a fresh context per call and read results back through another one. Where a public
 * path ends in a WPF window, the test either calls the private step by reflection or lets the WPF
 * call fail after the work is done. View models that subscribe to the static event centre are
 * unsubscribed in finally blocks. Background work is awaited with bounded polling loops.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using BradeRio;
using DrataRa.Enums;
using DrataRa.Extensions;
using DrataRa.Interfaces.Models;
using DrataRa.Interfaces.UnitsOfWork;
using DrataRa.Interfaces.Views;
using DrataRa.Models;
using DrataRa.Properties;
using DrataRa.Services;
using DrataRa.Services.UnitsOfWork;
using DrataRa.ViewModels;
using DrataRa.ViewModels.Calibrations;
using DrataRa.ViewModels.PatientList;
using DrataRa.ViewModels.OximetryExam;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using PelnoRia.DbContexts;
using SyviVia;
using Xunit;

namespace DrataRa.Tests
{
    /// <summary>
    /// DrataRa's view models on a migrated SQLite database, with the units of work the start registers: the paths that
    /// touch no WPF type (patient list, new patient, FVC table, calibration list, export).
    /// </summary>
    [Collection("DrataRa dependency injector")]
    public class DrataRaViewModelsTests : IDisposable
    {
        // the program's own database file, where its local settings are read too; off Windows it lies under the working folder
        private readonly string dbPath = Path.Combine(Environment.CurrentDirectory, ValneviaDbContext.DbFileNameAndPath.Replace('\\', '/'));

        /// <summary>
        /// Each test instance rebuilds the migrated file and the injector, so no test sees data
        /// stored by another.
        /// </summary>
        public DrataRaViewModelsTests() => StartServices(dbPath);

        // the start's units of work, repositories and services on a migrated database file
        internal static void StartServices(string dbPath)
        {
            // ??= keeps a log path that is already set and only supplies a temporary one when none
            // is set.
            SeltaVel.ValneviaLogger.ErrorLogFilePath ??= Path.Combine(Path.GetTempPath(), "drvm-logs");
            Directory.CreateDirectory(Path.GetDirectoryName(dbPath));
            // Both the start-up and the main database are migrated before any service touches the
            // file.
            using (var startup = new StartupDbContext(dbPath)) startup.Database.Migrate();
            using (var db = new PelnoRiaDbContext(dbPath)) db.Database.Migrate();
            var services = new ServiceCollection();
            // Transient: each resolution gets a new context on the same file, so units of work
            // never share tracked entities.
            services.AddTransient<ValneviaDbContext>(_ => new PelnoRiaDbContext(dbPath));
            services.AddValneviaUnitOfWorks().AddValneviaRepositories().AddValneviaServices().AddDbContextFactory();
            DrataRaDependencyInjector.Instance.SetServiceCollection(services);
            // The collection is set before the provider, as the start does; view models that
            // resolve their units of work themselves go through this injector.
            DrataRaDependencyInjector.Instance.SetServiceProvider(services.BuildServiceProvider());
        }

        public void Dispose()
        {
            // Releases the pooled connections that keep the file open; otherwise the delete can
            // fail on Windows.
            SqliteConnection.ClearAllPools();
            // Removing the file makes the next test's constructor migrate a new, empty database.
            File.Delete(dbPath);
        }

        private T Resolve<T>() where T : class => DrataRaDependencyInjector.Instance.Resolve<T>();

        /// <summary>
        /// The optional deleted flag lets a test store a patient that the list is expected to leave
        /// out.
        /// </summary>
        private static Patient NewPatient(string code, string first, string last, bool deleted = false) => new Patient
        {
            Code = code, FirstName = first, LastName = last, Company = "", DateOfBirth = new DateTime(1970, 5, 1),
            Gender = GenderCode.Male, Ethnicity = EthnicCode.Caucasian, Height = 175, Weight = 70, Deleted = deleted,
            CreationDate = DateTime.Now
        };

        private void Store(params BaseModel[] models)
        {
            // One short-lived context per call, so stored entities are not tracked by the contexts
            // that read them later.
            using var db = new PelnoRiaDbContext(dbPath);
            db.AddRange(models);
            // SaveChanges fills in the generated ids, which tests read from the stored objects.
            db.SaveChanges();
        }

        /// <summary>
        /// The minute sets each trial's time on the same morning, which decides the column order in
        /// the FVC table.
        /// </summary>
        private static TrialSpiro FvcTrial(PrePostTrialCode prePost, int minute, double fev1) => new TrialSpiro
        {
            TrialType = TrialTypeCode.FVC, PrePostTrial = prePost, DateAndTime = new DateTime(2025, 3, 4, 10, minute, 0),
            Parameters = new List<Parameter> { new ParameterSpiro(ParameterCode.FEV1, fev1) }
        };

        /// <summary>
        /// Stores one session with two pre-test trials (FEV1 3.1 and 3.456) and one post-test trial
        /// (3.7), plus the best values that the table and the export show.
        /// </summary>
        private SessionSpiro StoreFvcSession()
        {
            var session = new SessionSpiro { Patient = NewPatient("P9", "Anna", "Verdi"), DateAndTime = new DateTime(2025, 3, 4, 10, 0, 0) };
            session.AddTrial(FvcTrial(PrePostTrialCode.Pre, 1, 3.1));
            session.AddTrial(FvcTrial(PrePostTrialCode.Pre, 2, 3.456));
            session.AddTrial(FvcTrial(PrePostTrialCode.Post, 30, 3.7));
            session.SpirometryDetails.BestAndPredictedValues = new List<ParameterSpiro>
            {
                new(ParameterCode.FEV1, 3.456) { PredictedValue = 3.2, LlnValue = 2.5, zScoreValue = 0.61 },
                new(ParameterCode.FVC, 4.0) { PredictedValue = 0, LlnValue = 0 }
            };
            // The whole graph (patient, session, trials, parameters) is saved in one call.
            Store(session);
            // The returned session carries its generated Id once it is saved.
            return session;
        }

        private List<string> LastNames(string text, bool ascending = true)
        {
            // Resolved per call and disposed at the end, so each search runs on a fresh context.
            using var unitOfWork = Resolve<IPatientListUnitOfWork>();
            var search = new PatientSearchConfiguration { TextSearch = text, OrderBy = PatientSearchConfiguration.OrderType.BY_NAME, IsAscendingOrder = ascending };
            // Page 0 with a page size of 20 covers every patient these tests store; only last
            // names are returned, in the order the unit of work gives.
            return unitOfWork.GetPatientsList(0, 20, search).Select(p => p.Model.LastName).ToList();
        }

        [Fact]
        public void PatientListLoadsAndFiltersTheStoredPatients()
        {
            Store(NewPatient("A1", "Mario", "Rossini"), NewPatient("A2", "Luca", "Rossi"), NewPatient("B1", "Rosa", "Bianchi"),
                NewPatient("C1", "Mario", "Rossetti", deleted: true));

            // The patient marked deleted is missing, and the others are sorted by last name.
            Assert.Equal(new[] { "Bianchi", "Rossi", "Rossini" }, LastNames(""));
            // Descending order reverses the same three names, and the deleted patient is still
            // left out.
            Assert.Equal(new[] { "Rossini", "Rossi", "Bianchi" }, LastNames("", ascending: false));
        }

        [Theory]
        [InlineData("ross", "Rossi,Rossini")]   // last name
        [InlineData("ROSA", "Bianchi")]         // first name, any case
        [InlineData("b1", "Bianchi")]           // code
        [InlineData("Mario Rossini", "Rossini")] // first and last name together
        [InlineData("Rossini Mario", "Rossini")]
        public void PatientListSearchMatchesNameCodeOrBoth(string text, string expected)
        {
            // No deleted patient here, so each search only has to pick out the matching names or
            // codes.
            Store(NewPatient("A1", "Mario", "Rossini"), NewPatient("A2", "Luca", "Rossi"), NewPatient("B1", "Rosa", "Bianchi"));

            // Joined with commas so each InlineData case can state the expected names as one
            // string.
            Assert.Equal(expected, string.Join(",", LastNames(text)));
        }

        /// <summary>
        /// Replaces the program's message box and records the error and info texts, so tests can
        /// assert on them.
        /// </summary>
        private sealed class RecordingMessageBox : IValneviaMessageBox
        {
            public readonly List<string> Errors = new(), Infos = new();
            public void ShowInfoMessage(string message) => Infos.Add(message);
            public void ShowWarningMessage(string text) { }
            /// <summary>
            /// Returns the default result without showing anything, so no modal window is opened.
            /// </summary>
            public ValneviaMessageBoxResult ShowModal(string text, string leftButtonText = null, string rightButtonText = null) => default;
            public void ShowErrorMessage(string message, Action onClose = null) => Errors.Add(message);
            public void ShowAutoClosingErrorMessage(string message, Action onClose = null) => Errors.Add(message);
            /// <summary>
            /// Reports that no message box is open.
            /// </summary>
            public bool IsShown() => false;
            public void Close() { }
        }

        /// <summary>
        /// Every field except the code and the last name gets a valid value, so only those two
        /// decide whether the save passes.
        /// </summary>
        private (NewPatientUpsertViewModel, RecordingMessageBox) NewPatientForm(string code, string lastName)
        {
            var messages = new RecordingMessageBox();
            // Built with the units of work from the injector and the recording message box, so
            // refusals end up in the recorded error list.
            var form = new NewPatientUpsertViewModel(Resolve<IPatientUnitOfWork>(), Resolve<IGroupUnitOfWork>(), Resolve<ISymptomUnitOfWork>(),
                Resolve<IRiskFactorsUnitOfWork>(), messages)
            {
                Code = code, FirstName = "Giulia", LastName = lastName, HealthCareProvider = "ASL 3", Height = 164, Weight = 58.25,
                DayOfBirth = "07", MonthOfBirth = "09", YearOfBirth = 1985,
                Gender = GenderItem(GenderCode.Female), Ethnicity = EthnicItem(EthnicCode.Caucasian)
            };
            return (form, messages);
        }

        /// <summary>
        /// Taken from the program's own enum lists, so the form receives the same items it offers.
        /// </summary>
        private static EnumObject<GenderCode> GenderItem(GenderCode code) => Helpers.Enums.EnumsLists.GenderCodeList.First(g => g.EnumElement == code);
        /// <summary>
        /// Same lookup for ethnicity, from the program's ethnicity list.
        /// </summary>
        private static EnumObject<EthnicCode> EthnicItem(EthnicCode code) => Helpers.Enums.EnumsLists.EthnicCodeObjectList.First(e => e.EnumElement == code);

        // ConfirmCommand runs SavePatient, then closes the popup (WPF); the save is called as Confirm calls it.
        private static Task<bool> Save(NewPatientUpsertViewModel form) =>
            (Task<bool>)typeof(NewPatientUpsertViewModel).GetMethod("SavePatient", BindingFlags.Instance | BindingFlags.NonPublic)!.Invoke(form, null);

        [Fact]
        public async Task NewPatientIsSavedWithTheFormValues()
        {
            // The code has spaces around it, and the check below expects it stored without them.
            var (form, messages) = NewPatientForm(" G-7 ", "Neri");

            // True means the form passed validation and the patient was saved.
            Assert.True(await Save(form));

            Assert.Empty(messages.Errors);
            using var db = new PelnoRiaDbContext(dbPath);
            Patient saved = db.Patients.Single();
            // After the save the form holds the new patient's database id.
            Assert.Equal(form.ID, saved.Id);
            // Day "07" and month "09" with year 1985 become 7 September 1985.
            Assert.Equal(("G-7", "Neri", "ASL 3", new DateTime(1985, 9, 7), GenderCode.Female), (saved.Code, saved.LastName, saved.HealthCareProvider, saved.DateOfBirth, saved.Gender));
            Assert.Equal(58.2, saved.Weight); // the form keeps one decimal, cut down
        }

        [Theory]
        [InlineData("")]
        [InlineData("A1")] // a code another patient holds
        public async Task NewPatientWithoutAFreeCodeIsRefused(string code)
        {
            // The existing patient holds code A1, so the second InlineData case collides with it.
            Store(NewPatient("A1", "Mario", "Rossini"));
            var (form, messages) = NewPatientForm(code, "Neri");

            // Refused in both cases, with exactly one error message.
            Assert.False(await Save(form));

            // An empty code gives the missing-code text; a taken code gives the already-inserted
            // text followed by the code.
            string expected = code == "" ? AppResources.PatientCodeMissing : AppResources.PatientCodeAlreadyInserted + ": A1";
            Assert.Contains(expected, Assert.Single(messages.Errors));
            using var db = new PelnoRiaDbContext(dbPath);
            // The refused patient was not added, so only the stored patient is in the table.
            Assert.Equal(1, db.Patients.Count());
        }

        [Fact]
        public void FvcTableOfAStoredSessionIsFilledByTheMappingProfiles()
        {
            // Only the id is kept, so the table is built from what was stored and read back.
            int id = StoreFvcSession().Id;
            using var db = new PelnoRiaDbContext(dbPath);
            // Loaded on a fresh context, as the results view gets its session.
            var session = db.Set<SessionSpiro>().Single(s => s.Id == id);

            // as BaseSpirometryResultsViewModel.UpdateResultsTable builds its table
            var table = new FvcTableViewModel(session);
            // The mapping profiles fill in the counts and columns that the constructor leaves
            // empty.
            MapperUtility.Map(session, table);

            // Two pre-test trials, one post-test trial and no broncho-challenge trials.
            Assert.Equal((2, 1, 0), (table.PreTrialCount, table.PostTrialCount, table.BronchoChallTrialCount));
            // A post-test trial exists, so the table shows post-test columns, and a session read
            // from the database is not new.
            Assert.True(table.IsPost);
            Assert.False(table.IsNewSession);
            // trials ordered pre first, then by time; each column keeps its trial's parameters
            Assert.Equal(new[] { "3.10", "3.46", "3.70" }, table.TrialModels.Select(t => t.Parameters.Single(p => p.Code == ParameterCode.FEV1).Value));
            // The best column shows FEV1 3.456 rounded to 3.46 and FVC 4.0 as 4.00.
            Assert.Equal(new[] { "3.46", "4.00" }, table.BestTrial.ParameterBest.Select(p => p.Value));
            // predicted and LLN columns only for the parameters that have them
            Assert.Equal("3.20", table.PredictedTrial.ParameterPredicted.Single().Value);
            // FVC has a predicted value and an LLN of 0, and only FEV1 appears in these columns.
            Assert.Equal("2.50", table.LlnTrial.ParameterSLL.Single().Value);
            // values are stored with two decimals: 3.46 / 3.2 = 108.125 %, shown in the two-decimal format of FEV1's unit (L), rounded half to even
            Assert.Equal("108.12", table.PercentPredictedTrial.ParameterPercentPredicted.Single().Value);
        }

        [Fact]
        public async Task CalibrationListShowsTheStoredCalibrationsNewestFirst()
        {
            // One device shared by three calibrations, one a month, each with a different outcome.
            var device = new DeviceInfo { Name = "Spirometer", SerialNumber = "SN-1" };
            Store(new Calibration { Device = device, DateAndTime = new DateTime(2025, 1, 1), Outcome = CalibrationOutcome.Pass },
                new Calibration { Device = device, DateAndTime = new DateTime(2025, 2, 1), Outcome = CalibrationOutcome.Corrected },
                new Calibration { Device = device, DateAndTime = new DateTime(2025, 3, 1), Outcome = CalibrationOutcome.Fail });

            using var unitOfWork = Resolve<ICalibrationUnitOfWork>();
            // Page 0 with a size of 50 holds all three; the false flag and null argument are
            // passed as the calibration list's first load passes them.
            var items = (await unitOfWork.GetCalibrationsPaged(0, 50, false, null)).ToList();

            // Newest first: March, February, January.
            Assert.Equal(new[] { 3, 2, 1 }, items.Select(i => i.DateAndTime.Month));
            Assert.All(items, i => Assert.Equal(("Spirometer", "SN-1"), (i.DeviceName, i.DeviceSerialNumber)));
            // Each outcome gets its letter: fail for March, corrected for February, pass for
            // January.
            Assert.Equal(new[] { RealTimeTestResources.CalibrationFailLetter, RealTimeTestResources.CalibrationCorrectedLetter, RealTimeTestResources.CalibrationPassLetter },
                items.Select(i => i.CircleLetter));
            // The background brush follows the outcome in the same order.
            Assert.Equal(new[] { "SecondStatusBrush10", "ThirdStatusBrush10", "FirstStatusBrush10" }, items.Select(i => i.CircleBackground));
            // Page 1 with a page size of 1 skips the newest calibration and returns the February
            // one, so the month is 2.
            Assert.Equal(2, (await unitOfWork.GetCalibrationsPaged(1, 1, false, null)).Single().DateAndTime.Month);
        }

        [Fact]
        public async Task ExportProducesTheCsvFileOfTheChosenSessions()
        {
            // The exported session: two pre-test trials and one post-test FVC trial, with FEV1
            // predicted at 3.2.
            StoreFvcSession();
            // the choices the export wizard leaves in its shared info (its own steps open message boxes: WPF)
            var info = ExportInfoViewModel.Instance;
            info.SelectedFileFormat = new ExportFileType { ExportFileFormat = ExportFileFormats.CSV };
            (info.IsFvcChecked, info.IsSvcChecked, info.IsMvvChecked, info.IsOxiExporting) = (true, false, false, false);
            // Only FEV1 is selected, so it is the single parameter column, along with its
            // predicted value.
            info.FvcParameterList = new ObservableCollection<ExportParameter> { new() { Code = ParameterCode.FEV1, IsSelected = true } };
            // the wizard keeps its unit of work, and the sessions it loaded, open until it closes
            using var unitOfWork = Resolve<ExportUnitOfWork>();
            // The loaded sessions stay attached to this unit of work, which is disposed only at
            // the end of the test.
            List<Session> sessions = unitOfWork.LoadSessions();

            // as ExecutingExportStep runs it
            var execute = new ExecuteExportViewModel();
            var done = new TaskCompletionSource<RunWorkerCompletedEventArgs>();
            // Completes the task from the worker's completed event, so the test can await the
            // background export.
            execute.ExportingBackgroundWorker.RunWorkerCompleted += (s, e) => done.SetResult(e);
            // Export starts the background worker and returns; the file content is ready only
            // after the completed event fires.
            execute.Export(info, sessions);
            // Waits at most 30 seconds; a null Error means the worker finished without an
            // exception.
            Assert.Null((await done.Task.WaitAsync(TimeSpan.FromSeconds(30))).Error);

            // a header, then one line a trial with the patient, the trial and the chosen parameter with its predicted value
            string[] lines = execute.FileContent.Replace(',', '.').Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            // Four lines: the header and one line for each of the three trials. Commas were turned
            // into dots above, so decimals compare the same under any culture.
            Assert.Equal(4, lines.Length);
            // Only the end of the header is checked; the patient columns before it are checked in
            // the lines that follow.
            Assert.EndsWith(";TrialType;Accettability;PrePost;BestTrial;FEV1;FEV1_PRED;Medical Report", lines[0]);
            // Each trial line starts with the patient's code, last name and first name.
            Assert.All(lines.Skip(1), l => Assert.StartsWith("P9;Verdi;Anna;", l));
            // The last five fields are pre/post, best-trial mark, FEV1, predicted FEV1 and an
            // empty report field; the post-test trial with 3.7 carries the best-trial mark X.
            Assert.Equal(new[] { "Pre;;3.1;3.2;", "Pre;;3.46;3.2;", "Post;X;3.7;3.2;" }, lines.Skip(1).Select(l => string.Join(";", l.Split(';')[^5..])));
        }

        // The results view loads a chosen session from its CurrentSession setter (SessionChange, then its WPF brushes);
        // the load is called as the setter calls it.
        [Fact]
        public void SleepResultsShowOdiAndTimeBelowNinety()
        {
            // one hour at 96 %, three dips to 88 % and one stretch of 400 s at 85 %
            var spo2 = Enumerable.Repeat((byte)96, 3600).ToList();
            // Each dip starting at 300, 1100 and 1900 falls one point a second from 96 to 88 over
            // k = 0..8, stays at 88 up to k = 18, then rises back to 96 by k = 26.
            foreach (var s in new[] { 300, 1100, 1900 })
            {
                // At k = 8 the value reaches 96 − 8 = 88; at k = 26 it is 88 + (26 − 18) = 96.
                for (int k = 0; k <= 26; k++) spo2[s + k] = (byte)(k <= 8 ? 96 - k : k <= 18 ? 88 : 88 + (k - 18));
            }
            // From 2400 the value falls to 85 at k = 11 and stays there for k = 12..411 (400
            // points), then rises; below 90 the stretch holds 5 falling points (89..85), 400 flat
            // points and 4 rising points (86..89), 409 in all.
            for (int k = 0; k <= 422; k++) spo2[2400 + k] = (byte)(k <= 11 ? 96 - k : k <= 411 ? 85 : 85 + (k - 411));
            // One sample per second for 3600 seconds, so the recording lasts exactly one hour.
            var start = new DateTime(2026, 3, 1, 22, 0, 0);
            var trial = new TrialOxi
            {
                TrialType = TrialTypeCode.Oximetry, TrialSubType = TrialSubTypeCode.OxiSleep, TimeStep_sec = 1, DateAndTime = start,
                CurvePoints = spo2.Select((v, i) => (CurvePoint)new CurvePointOxi(start.AddSeconds(i), v, 70)).ToList()
            };
            // A session in memory only; SessionChange reads it without touching the database.
            var session = new SessionOxi { Patient = NewPatient("S1", "Carla", "Neri"), DateAndTime = start, SessionType = SessionType.Oximetry };
            session.Trials.Add(trial);
            // Built with a null argument; only the load path below is exercised.
            var results = new DrataRa.ViewModels.OximetryExam.Results.OxiResultsViewModel(null);

            // Called by reflection with the session wrapped in its session view model, as the
            // CurrentSession setter passes it.
            typeof(DrataRa.ViewModels.OximetryExam.Results.OxiResultsViewModel).GetMethod("SessionChange", BindingFlags.Instance | BindingFlags.NonPublic)!
                .Invoke(results, new object[] { new DrataRa.ViewModels.OximetryExam.Results.OxiSessionViewModel(session) });

            Assert.Equal("3", results.SleepOxiParameters.ODIValue);            // the three dips in one hour
            Assert.Equal("00:06:48", results.SleepOxiParameters.NOD90Value);   // 409 points below 90 %, (409 - 1) s
        }

        [Fact]
        public void DeviceScreen_AnswersTheBluetoothEvents()
        {
            // as the start registers it, built by the container
            var provider = new ServiceCollection().AddSingleton<DrataRa.Interfaces.Services.IOutcomeService, DrataRa.Interfaces.Services.OutcomeService>()
                .AddTransient<DeviceViewModel>().BuildServiceProvider();
            // Resolved from the container so it gets the outcome service, as in the program.
            var device = provider.GetRequiredService<DeviceViewModel>();
            // Set before the event, so the reset done by the event's handler can be seen.
            device.IsLoading = true;
            try
            {
                // The assertions run right after this call, so the test relies on the subscribed
                // handler running before NotifyEventChanged returns.
                AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.BLE_DISCOVER_COMPLETE);

                Assert.False(device.IsLoading);
                Assert.Equal(AppResources.ProcessingComplete, device.TitleSelectBleDevices);
                // No device was found in this run, so the list is empty.
                Assert.Empty(device.AvailableDevices);
            }
            finally { device.UnSubscribeEvents(); }
        }

        // the notification center's unit of work, its unread notifications given when the test completes the task
        private sealed class PendingNotifications(Task<List<NotificationListItemViewModel>> unread) : INotificationCenterUnitOfWork
        {
            /// <summary>
            /// Saving and removing do nothing here; only the loading of unread notifications
            /// matters to the test.
            /// </summary>
            public Task SaveNotification(SyviVia.AdditionalModels.Notification notification) => Task.CompletedTask;
            public Task RemoveNotification(List<int> ids) => Task.CompletedTask;
            /// <summary>
            /// Returns the task the test controls, so the view model's load stays pending until the
            /// test sets its result.
            /// </summary>
            public Task<List<NotificationListItemViewModel>> GetAllUnreadNotification() => unread;
            /// <summary>
            /// Reports nothing to read.
            /// </summary>
            public bool HasNotificationToRead() => false;
            public void Dispose() { }
        }

        [Fact]
        public async Task NotificationCenterLoadsIntoTheListItShowsAndKeepsOneAddedMeanwhile()
        {
            // Builds a software-update notification whose description tells the two items apart.
            static NotificationListItemViewModel Item(string description) =>
                new(new SyviVia.AdditionalModels.Notification("Update", description, SyviVia.Enums.NotificationType.SoftwareUpdateReadyToBeDownloaded));
            var unread = new TaskCompletionSource<List<NotificationListItemViewModel>>();
            // The second constructor argument is null.
            var center = new NotificationCenterViewModel(new PendingNotifications(unread.Task), null);
            // The reference is taken before the load completes; the assertion reads this same
            // instance, so the test fails if the load replaces the list instead of filling it.
            var shown = center.Notifications; // the list its view binds at once
            try
            {
                // a notification arrives while the stored ones load
                typeof(NotificationCenterViewModel).GetMethod("AddNotification", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(center, new object[] { Item("added") });
                // The stored notifications arrive only after the added one, which is the order the
                // assertion expects.
                unread.SetResult(new List<NotificationListItemViewModel> { Item("stored") });

                // Waits up to 50 × 100 ms for both items.
                for (int i = 0; i < 50 && shown.Count < 2; i++) await Task.Delay(100);
                // The notification added during the load stays, and the stored one follows it.
                Assert.Equal(new[] { "added", "stored" }, shown.Select(n => n.Description));
            }
            finally
            {
                // Setting the private flag ends the view model's daemon, so it does not outlive
                // the test.
                typeof(NotificationCenterViewModel).GetField("_stopped", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(center, true); // ends its daemon
                // The view model subscribed to these nine events on the static centre;
                // unsubscribing keeps later tests' events from reaching it.
                foreach (var appEvent in new[] { DesertEvent.NOTIFICATION_CENTER_ON_OFF, DesertEvent.APPLICATION_KEYDOWN, DesertEvent.REMOVE_NOTIFICATION,
                    DesertEvent.SOFTWARE_UPDATES_DOWNLOADED, DesertEvent.NEW_SOFTWARE_UPDATES, DesertEvent.SOFTWARE_UPDATES_NOT_ENOUGH_SPACE,
                    DesertEvent.SOFTWARE_UPDATE_DOWNLOADING_ERROR, DesertEvent.NEW_FTP_MANUAL_AVAILABLE, DesertEvent.NEW_FTP_FIRMWARE_AVAILABLE })
                    AppEventsNotificationCenter<DesertEvent>.UnsubscribeToEvent(appEvent, center);
            }
        }

        [Fact]
        public async Task PatientSavedWithoutACodeReportsTheTextOfTheMessage()
        {
            // An empty code, with every other field valid.
            var (form, messages) = NewPatientForm("", "Neri");

            Assert.False(await Save(form));

            // The message is a header, a blank line and the missing-code text, joined with "\n\r".
            Assert.Equal("Errors found\n\r \n\rPatient code missing", Assert.Single(messages.Errors));

            // the code given, but a birth date that does not exist: refused too, not saved with the date of the first try
            (form.Code, form.DayOfBirth, form.MonthOfBirth) = ("G-8", "31", "02");
            // 31 February is not a real date, so the second save is refused too.
            Assert.False(await Save(form));

            // The second recorded error carries the invalid-birth-date text.
            Assert.Equal("Errors found\n\r \n\r" + AppResources.BirthDateValid, messages.Errors[1]);
            using var db = new PelnoRiaDbContext(dbPath);
            // Neither attempt stored a patient.
            Assert.Empty(db.Patients);
        }

        [Fact]
        public async Task ConfirmedTestFilterReachesTheTestList()
        {
            // The FVC session holds pre-test and post-test trials; it is the one the FVC pre-test
            // filter should list.
            int fvcSession = StoreFvcSession().Id;
            var svcSession = new SessionSpiro { Patient = NewPatient("S1", "Ugo", "Bassi"), DateAndTime = new DateTime(2025, 3, 5, 9, 0, 0) };
            // A session whose only trial is a VC trial, which the FVC filter should leave out.
            svcSession.AddTrial(new TrialSpiro { TrialType = TrialTypeCode.VC, PrePostTrial = PrePostTrialCode.Pre, DateAndTime = svcSession.DateAndTime });
            Store(svcSession);
            // Created before the filters are confirmed, so its FilterApplied subscription is in
            // place when the filters are sent.
            var testList = new TestListViewModel();
            try
            {
                // the filters popup, as the test list opens it with no filter yet: FVC PRE chosen, then confirmed
                var filters = new FiltersViewModel(null);
                // Chooses the FVC pre-test filter, as a click on that button would.
                filters.TestFilterCommand.Execute(TestFilterType.FvcPre);
                // Confirming sends the chosen filters to the test list before the popup tries to
                // close.
                try { filters.ConfirmCommand.Execute(null); }
                catch (TypeInitializationException) { } // closing the popup needs the WPF main window, after the filters are sent

                // The test list reloads in the background; waits up to 100 × 100 ms for the first
                // result.
                for (int i = 0; i < 100 && testList.Tests.Count == 0; i++) await Task.Delay(100);
                // Only the FVC session is listed.
                Assert.Equal(new[] { fvcSession }, testList.Tests.Select(t => t.Model.Id));
            }
            finally
            {
                // The list subscribed to these nine static events; removing it keeps it from
                // reacting in later tests.
                foreach (var appEvent in new[] { DesertEvent.FilterApplied, DesertEvent.TestListTrialApproved, DesertEvent.TestDeleted, DesertEvent.PatientDeletionOngoing,
                    DesertEvent.ApplyGlobalPatient, DesertEvent.ReleaseVersionUpdated, DesertEvent.MedicalReport, DesertEvent.ConditionsChanged, DesertEvent.StartTheSpiro })
                    AppEventsNotificationCenter<DesertEvent>.UnsubscribeToEvent(appEvent, testList);
            }
        }

        // the start's services with the configuration it reads from its arguments, and the oximetry screen's view model
        private IServiceCollection ScreenServices(IAppConfiguration configuration)
        {
            // Registers the same services as the constructor, plus the configuration and the
            // oximetry view model.
            var services = new ServiceCollection();
            services.AddTransient<ValneviaDbContext>(_ => new PelnoRiaDbContext(dbPath));
            services.AddValneviaUnitOfWorks().AddValneviaRepositories().AddValneviaServices().AddDbContextFactory();
            // The configuration is a singleton instance, so every view model reads the same object
            // the test built.
            return services.AddSingleton(configuration).AddTransient<OximetryViewModel>();
        }

        // The print button of the oximetry screen's right menu (its TestMenuViewModel) opens the screen's print preview: a WPF
        // window, which cannot load here, so the preview is seen as its load fails in this test's flow.
        [Fact]
        public async Task TestMenuPrintOpensThePrintPreviewOfTheOximetryScreen()
        {
            // Only the provider is replaced; the collection set by the constructor stays.
            DrataRaDependencyInjector.Instance.SetServiceProvider(ScreenServices(new AppConfiguration()).BuildServiceProvider());
            var oximetry = new OximetryViewModel(new AppConfiguration());
            // AsyncLocal flows into the work this test starts, so exceptions raised in other
            // tests' threads are ignored.
            var thisTest = new AsyncLocal<bool> { Value = true };
            FileNotFoundException preview = null;
            EventHandler<FirstChanceExceptionEventArgs> seen = (_, e) =>
            {
                // Keeps the first failed load of PresentationFramework, the WPF assembly the
                // preview window needs.
                if (thisTest.Value && e.Exception is FileNotFoundException { FileName: var name } f && name.StartsWith("PresentationFramework")) preview ??= f;
            };
            // Subscribed before the command runs, so a failure raised right away is also seen.
            AppDomain.CurrentDomain.FirstChanceException += seen;
            try
            {
                // The print command opens the preview; reaching it is shown by the failed WPF
                // assembly load.
                oximetry.TestMenuViewModel.PrintCommand.Execute(null);

                // Waits up to 5 seconds for the load failure, which may come from background work.
                for (int i = 0; i < 50 && preview == null; i++) await Task.Delay(100);
                Assert.NotNull(preview);
            }
            finally
            {
                // The handler is process-wide and would keep firing in later tests if it stayed
                // attached.
                AppDomain.CurrentDomain.FirstChanceException -= seen;
                // Releases what the oximetry screen took when its view loaded.
                oximetry.OnViewUnloaded();
            }
        }

        // the VC layout stored as the user's default (the last choice in the preview, or an RFI run, leaves it), and a session of
        // slow vital capacity trials: the preview selects that layout among those it offers
        [Fact]
        public void PrintPreviewOffersTheStoredVcLayoutItSelects()
        {
            // The stored default layout is the VC standard one, saved as its enum number.
            Store(new SyviVia.AdditionalModels.User { Username = "ANN", Password = "", CreationDate = DateTime.Now, Settings = new() { new SyviVia.AdditionalModels.UserSetting
                { SettingKey = SyviVia.Enums.SettingKey.Default_Spirometry_Print_Type, Value = ((int)PrintType.VC_STANDARD).ToString(), CreationDate = DateTime.Now } } });
            var session = new SessionSpiro { Patient = NewPatient("V1", "Ugo", "Bassi"), DateAndTime = new DateTime(2025, 3, 5, 9, 0, 0) };
            // A session with only slow vital capacity trials, so the preview offers the VC
            // layouts.
            session.AddTrial(new TrialSpiro { TrialType = TrialTypeCode.VC, PrePostTrial = PrePostTrialCode.Pre, DateAndTime = session.DateAndTime });
            // Nothing is stored; the preview works on the session in memory.
            var preview = new DrataRa.ViewModels.Prints.SessionPrintPreviewViewModel { ItemsToPrint = new List<BaseModel> { session } };

            // Reading the property makes the preview choose its layout.
            var selected = preview.SelectedSpirometryPrintType;

            // The chosen layout is the one stored as the default.
            Assert.Equal(PrintType.VC_STANDARD, selected.PrintType.EnumElement);
            // The chosen item is one of the items the preview offers.
            Assert.Contains(selected, preview.SpirometryPrintTypes);
        }

        [Fact]
        public async Task OximetryScreenSendsItsSessionToTheEhr()
        {
            // A new temporary folder, which the HL7 exchange writes its file into.
            string folder = Directory.CreateTempSubdirectory("hl7folder").FullName;
            // Records the result message that the send shows.
            var messages = new RecordingMessageBox();
            // as the start registers the HL7 file-system exchange
            var configuration = new AppConfiguration { InteroperabilityStandard = GaltaTia.Enums.InteroperabilityStandard.VALNEVIA_HL7_FileSystem, CanSendResultsViaInteroperability = true };
            // Registers the message box and the HL7 file-system patient unit of work on the
            // temporary folder, with HL7 2.5.1, as the start does for this exchange.
            DrataRaDependencyInjector.Instance.SetServiceProvider(ScreenServices(configuration).AddSingleton<IValneviaMessageBox>(messages)
                .AddSingleton<IPatientListUnitOfWork>(p => new DrataRa.Services.UnitsOfWork.SinglePatient.ValneviaHl7FileSystemPatientUnitOfWork(folder,
                    GaltaTia.Enums.HL7Standard.Hl7Version251, p.GetRequiredService<IHL7FileService>(), p.GetRequiredService<ValneviaDbContext>(),
                    p.GetRequiredService<SyviVia.Interfaces.Repositories.ILogEntryRepository>())).BuildServiceProvider());
            var start = new DateTime(2026, 3, 1, 9, 0, 0);
            var patient = NewPatient("O1", "Carla", "Neri");
            // The interoperability id gives the name of the written file.
            patient.InteroperabilityId = "H-5";
            var session = new SessionOxi { Patient = patient, DateAndTime = start, SessionType = SessionType.Oximetry };
            session.Trials.Add(new TrialOxi { TrialType = TrialTypeCode.Oximetry, TimeStep_sec = 1, DateAndTime = start,
                CurvePoints = Enumerable.Range(0, 60).Select(i => (CurvePoint)new CurvePointOxi(start.AddSeconds(i), 96, 70)).ToList() });
            // Stored, so the send finds the session in the database.
            Store(session);
            (SelectedPatientUtility.CurrentSelectedPatient, SelectedPatientUtility.CurrentSelectedSession) = (patient, session);
            // as the oximetry screen takes its view model
            var oximetry = DrataRaDependencyInjector.Instance.Resolve<OximetryViewModel>();
            // The view model is resolved from the injector, as the oximetry screen gets it.
            try
            {
                // The send runs in the background and ends with an info or error message.
                oximetry.SendResultsViaInteroperabilityCommand.Execute(null);

                // Stops waiting as soon as any message arrives, after at most 10 seconds.
                for (int i = 0; i < 100 && messages.Infos.Count == 0 && messages.Errors.Count == 0; i++) await Task.Delay(100);
                // A single info message with the export text means the send succeeded.
                Assert.Equal("The results of the session have been exported.", Assert.Single(messages.Infos));
                // The file is named OXI_ plus the interoperability id; its PID segment holds the
                // patient code as MRN, the last and first names, the birth date 1970-05-01 and the
                // male gender.
                Assert.Contains("PID|1||MRN^O1||Neri^Carla||19700501|M|", File.ReadAllText(Path.Combine(folder, "OXI_H-5.HL7")));
            }
            finally
            {
                // Releases what the screen took, so nothing keeps running after the test.
                oximetry.OnViewUnloaded();
                // The selected patient is static and is cleared so later tests do not see it.
                SelectedPatientUtility.CurrentSelectedPatient = null;
            }
        }

        /// <summary>
        /// Ignores popup requests, so the interoperability view models never need a WPF window.
        /// </summary>
        private sealed class NoPopups : DrataRa.Interfaces.Views.IPopupService
        {
            public void ClosePopup(bool isConfirmed = false) { }
            public void ShowNewPopup(DrataRa.Interfaces.Views.IPopupService.Control control, PopupType popupType = PopupType.GENERAL_POPUP) { }
        }

        [Fact]
        public async Task NewHl7WebSocketConnectionIsSavedWithItsHostAndVersion()
        {
            // The recording message box receives the confirmation message.
            var messages = new RecordingMessageBox();
            var setup = new DrataRa.ViewModels.Interoperability.CustomInteroperabilityViewModel(Resolve<IInteroperabilityUnitOfWork>(), messages,
                new NoPopups(), Resolve<DrataRa.Interfaces.Services.ISettingService>());
            // Load(0) prepares a new connection instead of loading a stored one.
            await setup.Load(0);
            setup.Name = "Ward 3";
            setup.SelectedStandard = setup.Standards.First(s => s.EnumElement == GaltaTia.Enums.InteroperabilityStandard.WebSocketHl7);
            // Choosing the HL7 version is what enables confirmation, along with the default host.
            setup.SelectedHL7Standard = setup.HL7Standards.First(s => s.EnumElement == GaltaTia.Enums.HL7Standard.Hl7Version251);

            // the host field shows 0.0.0.0:1024 and the version is chosen: the connection can be confirmed
            Assert.True(setup.IsConfirmEnabled);
            // Saves in the background; the wait below ends when a message appears.
            setup.ConfirmCommand.Execute(null);
            // Waits up to 100 × 100 ms for the outcome.
            for (int i = 0; i < 100 && messages.Infos.Count == 0 && messages.Errors.Count == 0; i++) await Task.Delay(100);
            // Exactly one info message, which marks a saved connection.
            Assert.Single(messages.Infos);

            using var db = new PelnoRiaDbContext(dbPath);
            var configuration = Assert.IsType<SyviVia.AdditionalModels.ValneviaSupportedProviderInteroperabilityConfiguration>(
                db.Set<SyviVia.AdditionalModels.InteroperabilityConnection>().Single(c => c.Name == "Ward 3").InteroperabilityConfigurations.Single(), exactMatch: false);
            // The default host is stored as the endpoint, and the HL7 version is stored as JSON
            // with its name in lower case.
            Assert.Equal(("0.0.0.0:1024", "{\"HL7Standard\":\"hl7version251\"}"), (configuration.EndpointUrl, configuration.InteroperabilitySettings));
        }

        [Fact]
        public async Task DdsStandardChosenAfterTheCredentialsKeepsThemAndCanBeConfirmed()
        {
            // Built with no stored connection, so the credentials are typed into a new
            // configuration.
            var setup = new DrataRa.ViewModels.Interoperability.DDSConnectionViewModel(Resolve<IInteroperabilityUnitOfWork>(), new RecordingMessageBox(),
                new NoPopups(), Resolve<DrataRa.Interfaces.Services.ISettingService>());
            await setup.Load(0);
            setup.ServerUsername = "doc";
            setup.ServerPassword = "secret";
            // The standard is chosen after the credentials, built straight from its byte value.
            setup.SelectedStandard = new EnumObject<byte>((byte)GaltaTia.Enums.InteroperabilityStandard.DDS_MANDY);

            var configuration = Assert.IsType<SyviVia.AdditionalModels.ValneviaSupportedProviderInteroperabilityConfiguration>(
                setup.InteroperabilityConnection.InteroperabilityConfigurations.Single());
            // The credentials typed before the change survive it, and the connection can be
            // confirmed.
            Assert.Equal(("doc", "secret", true), (configuration.EndpointUsername, configuration.EndpointPassword, setup.IsConfirmEnabled));
        }

        [Fact]
        public async Task BronchoChallengeFilterOfAChosenDayReachesTheTestList()
        {
            // This session's date is in 2025, not today, so the date filter leaves it out.
            StoreFvcSession(); // FVC pre and post, another day
            var bcSession = new SessionSpiro { Patient = NewPatient("B2", "Ada", "Conti"), DateAndTime = DateTime.Now };
            // A broncho-challenge trial dated now, the only trial that matches both filters.
            bcSession.AddTrial(new TrialSpiro { TrialType = TrialTypeCode.FVC, PrePostTrial = PrePostTrialCode.BRCH, DateAndTime = bcSession.DateAndTime });
            Store(bcSession);
            // Created first, so it is subscribed when the filters are confirmed.
            var testList = new TestListViewModel();
            try
            {
                // the filters popup: today chosen as the date, then the broncho-challenge tests, confirmed
                var filters = new FiltersViewModel(null);
                // With no date given, the selected-date filter starts from today.
                filters.DateFilterCommand.Execute(DateFilterType.SelectDate);
                // Adds the broncho-challenge test filter to the chosen date.
                filters.TestFilterCommand.Execute(TestFilterType.FvcBronchoChallenge);
                try { filters.ConfirmCommand.Execute(null); }
                catch (TypeInitializationException) { } // closing the popup needs the WPF main window, after the filters are sent

                // Waits up to 10 seconds for the background reload.
                for (int i = 0; i < 100 && testList.Tests.Count == 0; i++) await Task.Delay(100);
                // Only today's broncho-challenge session is listed.
                Assert.Equal(new[] { bcSession.Id }, testList.Tests.Select(t => t.Model.Id));
            }
            finally
            {
                // Unsubscribes the same nine events as the other test-list test, so this list does
                // not react in later tests.
                foreach (var appEvent in new[] { DesertEvent.FilterApplied, DesertEvent.TestListTrialApproved, DesertEvent.TestDeleted, DesertEvent.PatientDeletionOngoing,
                    DesertEvent.ApplyGlobalPatient, DesertEvent.ReleaseVersionUpdated, DesertEvent.MedicalReport, DesertEvent.ConditionsChanged, DesertEvent.StartTheSpiro })
                    AppEventsNotificationCenter<DesertEvent>.UnsubscribeToEvent(appEvent, testList);
            }
        }
    }
}
