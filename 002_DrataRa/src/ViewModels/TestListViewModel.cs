/*
 * Shows a paged, filterable list of test sessions for the selected patient and keeps the list's
 * selection in step with the session and patient held globally in SelectedPatientUtility. Searches
 * go through _currentSearchConfiguration: ResetPageAndTests clears the list, LoadTests fetches one
 * page and appends it, and EndOfListReached moves to the next page. Application events arriving
 * through OnEventChanged trigger reloads, reselection, note updates and print flags. Selection
 * always passes through AddToSelectedList or RemoveFromSelectedList, which call CheckSelections to
 * set SelectedTest. Print builds preview sessions from the selected rows.
 */
using BradeRio;
using SeltaVel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using DrataRa.Enums;
using DrataRa.Interfaces.UnitsOfWork;
using DrataRa.Models;
using DrataRa.Models.EventArgs;
using DrataRa.Properties;
using DrataRa.Services;
using DrataRa.ViewModels.Prints;
using DrataRa.Views;
using SymeTro.Utility;

namespace DrataRa.ViewModels
{
    public class TestListViewModel : DesertViewModel
    {
        /// <summary>
        /// Page size passed to the unit of work together with the zero-based _currentPage.
        /// </summary>
        private const int ElementsPerPage = 20;

        /// <summary>
        /// Stays true until the first load finishes, so HasTests reports true before any data has
        /// arrived.
        /// </summary>
        private bool _isStartup;

        /// <summary>
        /// Set to true by LoadPatientTests for the whole patient load and 500 ms after it.
        /// </summary>
        internal bool IsDirectPatientLoading;
        private string _patientName;
        private string _patientCode;
        private ObservableCollection<TestListElementViewModel> _tests;
        private ObservableCollection<TestListElementViewModel> _selectedTests;

        private bool _isMultipleSelection;

        private TestListElementViewModel _selectedTest;

        private SelectedPatientFromTestListViewModel selectedPatientInfo;

        private bool _isLoading;
        private int _currentPage;
        /// <summary>
        /// Holds the current sort order, filters, text search and patient id, and is passed
        /// unchanged to each page request.
        /// </summary>
        private TestSearchConfiguration _currentSearchConfiguration;

        private bool _areControlsEnabled;

        /// <summary>
        /// Raised by GlobalSelectedSessionChanged only when the global session is found among the
        /// loaded rows.
        /// </summary>
        public event Action<TestListElementViewModel> OnChangeSelectedItem;

        /// <summary>
        /// Starts with no patient shown, descending order and empty filters, and subscribes to
        /// every event that OnEventChanged handles.
        /// </summary>
        public TestListViewModel()
        {
            _isStartup = true;
            _patientName = AppResources.NoPatientSelectedYet;
            _patientCode = string.Empty;

            _currentSearchConfiguration = new TestSearchConfiguration
            {
                IsAscendingOrder = false,
                Filters = new  (),
            };

            AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.FilterApplied, this);
            AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.TestListTrialApproved, this);
            AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.TestDeleted, this);

            AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.PatientDeletionOngoing, this);
            
            AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.ApplyGlobalPatient, this);
            
            AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.ReleaseVersionUpdated, this);

            AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.MedicalReport, this);
            AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.ConditionsChanged, this);
            
            AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.StartTheSpiro, this); 

        }


        #region Properties

        /// <summary>
        /// Derived from VersionUtility; bindings are refreshed when a ReleaseVersionUpdated event
        /// arrives.
        /// </summary>
        public static bool IsPlatinumVersion => VersionUtility.IsPlatinumVersion;

        public string PatientName
        {
            get { return _patientName; }
            set { ChangeProperty(ref _patientName, value, nameof(PatientName)); }
        }

        public string PatientCode
        {
            get { return _patientCode; }
            set { ChangeProperty(ref _patientCode, value, nameof(PatientCode)); }
        }
        /// <summary>
        /// Created lazily, and only at that first access is the search patient id seeded from
        /// PatientToPreload. PatientToPreload must therefore be set before anything first reads
        /// Tests. A later creation does not happen again, because the collection is cleared, never
        /// replaced.
        /// </summary>
        public ObservableCollection<TestListElementViewModel> Tests
        {
            get
            {
                if (_tests == null)
                {
                    _tests = new ObservableCollection<TestListElementViewModel>();

                    _currentSearchConfiguration.PatientId = PatientToPreload?.Id;
                }
                return _tests;
            }
        }

        public ObservableCollection<TestListElementViewModel> SelectedTests
        {
            get { return _selectedTests ?? (_selectedTests = new ObservableCollection<TestListElementViewModel>()); }
        }

        public bool IsMultipleSelection
        {
            get { return _isMultipleSelection; }
            set { ChangeProperty(ref _isMultipleSelection, value, nameof(IsMultipleSelection)); }
        }

        /// <summary>
        /// Accepts a value only while exactly one test is selected. In every other case the field
        /// and the global session are cleared without a change notification, so callers refresh the
        /// binding themselves, as LoadTests does.
        /// </summary>
        public TestListElementViewModel SelectedTest
        {
            get
            {
                return _selectedTest;
            }
            set
            {
                if (SelectedTests.Count != 1)
                {
                    _selectedTest = null;
                    SelectedPatientUtility.CurrentSelectedSession = null;
                    return;
                }

                if (value == SelectedTest)
                    return;

                // Before the new value is used, the previous patient panel is disposed and a new
                // one is built from the session. OxyMasterActive is then published as true for a
                // session and false for null.
                ChangeProperty(ref _selectedTest, value, nameof(SelectedTest));

                SelectedPatientUtility.CurrentSelectedSession = value?.Model;

                SelectedPatientInfo?.DisposeResources();

                if (value != null)
                {
                    var patientInfoViewModel = DrataRaDependencyInjector.Instance.Resolve<SelectedPatientFromTestListViewModel>();
                    patientInfoViewModel.Initialize(value.Model);
                    SelectedPatientInfo = patientInfoViewModel;
                }
                else
                {
                    SelectedPatientInfo = null;
                }

                if (value != null)
                    AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.OxyMasterActive, true);
                else
                    AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.OxyMasterActive, false);
            }
        }

        public SelectedPatientFromTestListViewModel SelectedPatientInfo
        {
            get { return selectedPatientInfo; }
            set { ChangeProperty(ref selectedPatientInfo, value, nameof(SelectedPatientInfo)); }
        }

        /// <summary>
        /// True while the list has rows or before the first load has completed.
        /// </summary>
        public bool HasTests
        {
            get
            {
                return Tests.Count > 0 || _isStartup;
            }
        }

        public bool IsLoading
        {
            get { return _isLoading; }
            set { ChangeProperty(ref _isLoading, value, nameof(IsLoading)); }
        }

        /// <summary>
        /// Write-only: changing the order restarts at page 0 and reloads. The load task is
        /// discarded, so any error is left to the handler inside LoadTests.
        /// </summary>
        public bool IsAscendingOrder
        {
            set
            {
                _currentSearchConfiguration.IsAscendingOrder = value;
                ResetPageAndTests();
                _ = LoadTests();
            }
        }

        public Patient PatientToPreload { get; set; }

        public bool AreControlsEnabled
        {
            get { return _areControlsEnabled; }
            set { ChangeProperty(ref _areControlsEnabled, value, nameof(AreControlsEnabled)); }
        }

        #endregion

        /// <summary>
        /// Clears the selected rows, the page counter and the loaded rows, and refreshes the header
        /// from the global patient. Controls are enabled only while a patient is selected.
        /// SelectedTest is not recomputed here.
        /// </summary>
        public void ResetPageAndTests()
        {
            SelectedTests.Clear();
            _currentPage = 0;
            _tests?.Clear();

            var patient = SelectedPatientUtility.CurrentSelectedPatient;

            AreControlsEnabled = patient != null;

            if (patient != null)
            {
                PatientName = patient.LastName + " " + patient.FirstName;
                PatientCode = patient.Code.Trim();
            }
            else
            {
                PatientName = AppResources.NoPatientSelectedYet;
                PatientCode = string.Empty;
            }
        }


        /// <summary>
        /// A filter counts as active when the date filter is anything other than OtherDate or any
        /// test-type flag is true. Null configuration or filters count as inactive.
        /// </summary>
        private bool IsFilterActive()
        {
            if (_currentSearchConfiguration == null)
                return false;

            if (_currentSearchConfiguration.Filters == null)
                return false;

            var filter = _currentSearchConfiguration.Filters;

            return filter.DateFilter != DateFilterType.OtherDate
                   || filter.IsFvcPost == true
                   || filter.IsFvcPre == true
                   || filter.IsSvcPost == true
                   || filter.IsSvcPre == true
                   || filter.IsMvv == true
                   || filter.IsOxi == true
                   || filter.IsFvcBronchoChallenge == true;
        }

        /// <summary>
        /// Fetches the page _currentPage and appends it to the rows already loaded. With no active
        /// filter, no search text and a patient id of null or 0, it returns at once without
        /// touching IsLoading.
        /// </summary>
        private async Task LoadTests(bool populateSuggestionList = false)
        {
            if (!IsFilterActive() && string.IsNullOrWhiteSpace(_currentSearchConfiguration.TextSearch) && 
                _currentSearchConfiguration.PatientId is null or 0)
                return;

            IsLoading = true;

            // Raises IsLoading first and waits 100 ms before the query starts.
            await Task.Delay(100);

            try
            {
                using var testListInitOfWork = DrataRaDependencyInjector.Instance.Resolve<ITestListUnitOfWork>();
                // Example: after two EndOfListReached calls this requests page 2 with size 20, and
                // its rows are added after the 40 already shown.
                var list = await testListInitOfWork.GetTestsListAsync(_currentPage, ElementsPerPage, _currentSearchConfiguration);


                // Rows are attached and added only when populateSuggestionList is false.
                if (populateSuggestionList is false)
                {
                    foreach (var session in list)
                    {
                        // Each row reports trial selection, delete requests and deselection back
                        // to this view model.
                        session.OnSessionSelected += OnSessionSelectedByTrial;
                        session.OnDeleteSessionRequest += OnRequestDeleteSessions;
                        session.OnUnselectedItem += RemoveFromSelectedList;
                        _tests.Add(session);
                    }

                    _isStartup = false;

                    // Restores the selection after a reload. A global session that is not among
                    // the loaded rows is cleared globally.
                    if (SelectedPatientUtility.CurrentSelectedSession != null)
                    {
                        
                        var foundSession = Tests.FirstOrDefault(t => t.Model.Id == SelectedPatientUtility.CurrentSelectedSession.Id);

                        if (foundSession != null)
                        {
                            AddToSelectedList(foundSession);
                        }
                        else
                        {
                            SelectedPatientUtility.CurrentSelectedSession = null;
                        }
                    }


                }
            }
            catch (Exception ex)
            {
                // Errors go to the exception handler. The notifications and flag resets below
                // still run, so IsLoading does not stay stuck at true.
                ValneviaExceptionHandler.ManageException(ex, true);
            }

            NotifyPropertyChanged(nameof(Tests));
            NotifyPropertyChanged(nameof(HasTests));
            // Refreshed explicitly because the SelectedTest setter may have cleared its field
            // without raising a notification.
            NotifyPropertyChanged(nameof(SelectedTest));

            IsLoading = false;
            _isStartup = false;
        }

        /// <summary>
        /// Asks twice before deleting. The first question uses the plural wording when more than
        /// one row is selected. DeleteSessions runs only if both answers are yes.
        /// </summary>
        private void OnRequestDeleteSessions()
        {
            if (SelectedTests.Count == 0)
                return;

            var dialogMessage = SelectedTests.Count > 1 ? UserQuestions.Wanna_Delete_Session : UserQuestions.Wanna_Delete_Single_Session;

            var result = ValneviaMessageBox.Instance.AskForConfirmationDialog(dialogMessage);

            if (result)
                ConfirmedDeletion();
        }

        private void ConfirmedDeletion()
        {
            var confirmDeletion = ValneviaMessageBox.Instance.AskForConfirmationDialog(AppResources.ConfirmDeletionQuestion);

            if (confirmDeletion)
                DeleteSessions();
        }

        /// <summary>
        /// Makes the row with the given session id the only selected one, unmarks every other row
        /// and makes that session's patient the global patient.
        /// </summary>
        private void OnSessionSelectedByTrial(int sessionId)
        {
            foreach (var test in Tests)
            {
                if (test.Model.Id == sessionId)
                {
                    test.IsSelected = true;
                    SelectedTests.Clear();
                    AddToSelectedList(test);

                    SelectedPatientUtility.CurrentSelectedPatient = test.Model.Patient;
                }
                else
                    test.IsSelected = false;
            }
        }

        /// <summary>
        /// Async void event handler: awaited reloads run after the publisher has already returned.
        /// </summary>
        public override async void OnEventChanged(DesertEvent appEvent, object parameter)
        {
            
                base.OnEventChanged(appEvent, parameter);

                switch (appEvent)
                {
                    case DesertEvent.TestDeleted:
                        {
                            // Captured before reloading, because LoadTests clears the global
                            // session when that session is no longer among the loaded rows.
                            var trialDeletedCurrentSession = SelectedPatientUtility.CurrentSelectedSession;

                            await Task.Delay(1000);

                            await ForceLoading();

                            // Reselects the captured session only if it is not itself marked
                            // deleted.
                            if (trialDeletedCurrentSession != null && !trialDeletedCurrentSession.Deleted)
                            {
                                SelectedPatientUtility.CurrentSelectedSession = trialDeletedCurrentSession;
                                GlobalSelectedSessionChanged();
                            }

                            break;
                        }
                    case DesertEvent.TestListTrialApproved:
                        {
                            await Task.Delay(1000);

                            await ForceLoading();

                            if (parameter != null)
                            {
                                // Parameter is read as TrialManipulationArgs. A session without
                                // patient details leaves the whole handler through return, without
                                // reselecting.
                                var foundSession = Tests.FirstOrDefault(t => t.Model.Id == (parameter as TrialManipulationArgs).SessionId);

                                if (foundSession != null)
                                {
                                    if (foundSession.Model.PatientDetails == null)
                                        return;

                                    SelectedPatientUtility.CurrentSelectedSession = foundSession.Model;

                                    GlobalSelectedSessionChanged();

                                }
                            }
                            break;
                        }
                    case DesertEvent.FilterApplied:
                        // A null parameter resets to empty filters. A parameter of any other type
                        // leaves the filters unchanged, but the list still reloads.
                        if (parameter == null)
                            _currentSearchConfiguration.Filters = new FiltersConfiguration();
                        else if (parameter is FiltersConfiguration)
                            _currentSearchConfiguration.Filters = (FiltersConfiguration) parameter;

                        await ForceLoading();

                        break;
                    case DesertEvent.PatientDeletionOngoing:
                        {
                            // Clears the rows and the global patient. SelectedTests is left as it
                            // is, so the SelectedTest setter clears selection only when exactly
                            // one test remains selected.
                            Tests.Clear();

                            SelectedTest = null;
                            SelectedPatientUtility.CurrentSelectedPatient = null;

                            break;
                        }
                    case DesertEvent.ApplyGlobalPatient:
                        {
                            GlobalSelectedSessionChanged();
                            break;
                        }
                    case DesertEvent.ReleaseVersionUpdated:
                        {
                            NotifyPropertyChanged(nameof(IsPlatinumVersion));
                            break;
                        }
                    case DesertEvent.MedicalReport:
                        // Applies new notes to the open panel only when the panel shows the same
                        // session id.
                        var eventParameter = (NotesChangedEventArgs)parameter;

                        if (SelectedPatientInfo != null && SelectedPatientInfo.SessionId == eventParameter.SessionId)
                        {
                            SelectedPatientInfo.Notes = eventParameter.Notes;

                            if (SelectedTest?.Model != null)
                            {
                                SelectedTest.Model.MedicalReport = eventParameter.Notes;
                                // The database update is bracketed by SaveGlobalTest true and then
                                // false, and uses a unit of work disposed at the end of the block.
                                AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.SaveGlobalTest, true);
                                using var sessionUnitOfWork = DrataRaDependencyInjector.Instance.Resolve<ISessionUnitOfWork>();
                                sessionUnitOfWork.UpdateMedicalReport(SelectedTest.Model.Id, eventParameter.Notes);
                                AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.SaveGlobalTest, false);
                            }
                        }
                        break;
                    case DesertEvent.ConditionsChanged:
                        // Copies the new conditions to the patient panel only when its session id
                        // matches.
                        var eventParameterConditions = (ConditionsChangedEventArgs)parameter;

                        if (SelectedPatientInfo != null && SelectedPatientInfo.SessionId == eventParameterConditions.SessionId)
                        {
                            SelectedPatientInfo.Conditions = eventParameterConditions.Conditions;
                        }
                        break;
                    case DesertEvent.StartTheSpiro:
                        // Flags the row of the current global session. No row is flagged if that
                        // session is not loaded.
                        var test = Tests.FirstOrDefault(t => t.Model.Id == SelectedPatientUtility.CurrentSelectedSession?.Id);
                        if (test != null)
                        {
                            test.IsSORequested = true;
                        }
                    break;
                }
            
        }

        /// <summary>
        /// Fills the patient panel from a patient alone, without any session.
        /// </summary>
        public void InitializePatientData(Patient patient)
        {
            var patientInfoViewModel = DrataRaDependencyInjector.Instance.Resolve<SelectedPatientFromTestListViewModel>();
            patientInfoViewModel.InitializePatientInfo(patient);
            SelectedPatientInfo = patientInfoViewModel;
        }

        /// <summary>
        /// Makes the list selection follow the global session. With no global session, SelectedTest
        /// is set to null. Otherwise the selection is cleared and the matching row, if loaded,
        /// becomes the only selected one.
        /// </summary>
        private void GlobalSelectedSessionChanged()
        {
            if (SelectedPatientUtility.CurrentSelectedSession == null)
            {
                SelectedTest = null;
                return;
            }

            var foundSession = Tests.FirstOrDefault(t => t.Model.Id == SelectedPatientUtility.CurrentSelectedSession.Id);

            SelectedTests.Clear();

            if (foundSession != null)
            { 
                AddToSelectedList(foundSession);
                OnChangeSelectedItem?.Invoke(foundSession);
            }
        }

        /// <summary>
        /// Ids are copied first, because SelectedTests is cleared after the background work
        /// finishes.
        /// </summary>
        private async void DeleteSessions()
        {
            var iDs = SelectedTests.Select(t => t.Model.Id).ToList();

            IsLoading = true;

            // Deletes one session at a time on a worker thread, each with its own unit of work
            // disposed after its delete.
            await Task.Run(async () =>
            {
                foreach (var deletedItemID in iDs)
                {
                    using var testListInitOfWork = DrataRaDependencyInjector.Instance.Resolve<ISessionUnitOfWork>();
                    await testListInitOfWork.DeleteSessionAndTrials(deletedItemID);
                }
            });

            // Removes the deleted rows from the list after the await, then asks other views to
            // reload through PatientsAppReload.
            foreach (var id in iDs)
            {
                var deletedSession = Tests.FirstOrDefault(t => t.Model.Id == id);
                if (deletedSession != null)
                    Tests.Remove(deletedSession);
            }

            SelectedTests.Clear();
            IsLoading = false;

            NotifyPropertyChanged(nameof(Tests));
            NotifyPropertyChanged(nameof(HasTests));

            AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.PatientsAppReload, true);
        }


        /// <summary>
        /// Ignored while a load is running. Otherwise it advances one page and appends that page's
        /// rows.
        /// </summary>
        public async Task EndOfListReached()
        {
            if (!IsLoading)
            {
                _currentPage++;
                await LoadTests();
            }
        }

        /// <summary>
        /// Precondition: a global patient must be set, because its id, names and code are read
        /// without a null check.
        /// </summary>
        public async Task LoadPatientTests()
        {
            IsDirectPatientLoading = true;

            AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.OxyMasterActive, false);

            ResetPageAndTests();

            // Enables every test-type flag, so IsFilterActive is true and LoadTests does not
            // return early.
            _currentSearchConfiguration.Filters = new FiltersConfiguration
            {
                IsMvv = true,
                IsFvcPost = true,
                IsFvcPre = true,
                IsOxi = true,
                IsSvcPost = true,
                IsSvcPre = true,
                IsFvcBronchoChallenge = true
            };

            var patient = SelectedPatientUtility.CurrentSelectedPatient;
            _currentSearchConfiguration.PatientId = patient.Id;
            PatientName = patient.LastName + " " + patient.FirstName;
            PatientCode = patient.Code.Trim();

            PatientToPreload = SelectedPatientUtility.CurrentSelectedPatient;

            await LoadTests();

            // IsDirectPatientLoading stays true for 500 ms after the load. If no rows were found,
            // SelectedTest is cleared.
            await Task.Delay(500);

            IsDirectPatientLoading = false;
            if (Tests.Count == 0)
                SelectedTest = null;
        }

        /// <summary>
        /// Builds the preview list from selected sessions that have undeleted trials. Sessions
        /// matching none of the three branches are skipped.
        /// </summary>
        public void Print()
        {
            if (SelectedTests.Count == 0)
                return;
            
            var itemsToPrint = new List<BaseModel>();
            bool preCommentEnabled = false;
            foreach (var item in SelectedTests)
            {
                var session = item.Model;
                var trials = session.GetUndeletedTrials();
                if (trials.Any())
                {
                    // && binds tighter than ||, so this is true for any oximetry session, or for a
                    // spirometry session with a pre FVC trial. The full session is then loaded, as
                    // oximetry or spirometry, and added only when the lookup returns a session.
                    if (session.SessionType == SessionType.Oximetry || session.SessionType == SessionType.Spirometry && trials.Any(t => t.TrialType == TrialTypeCode.FVC && ((TrialSpiro)t).PrePostTrial == PrePostTrialCode.Pre))
                    {
                        Session sessionTmp = session.SessionType == SessionType.Oximetry ? GetTemporarySessionOxi(session) : GetTemporarySession(session);

                        if (sessionTmp != null)
                            itemsToPrint.Add(sessionTmp);
                    }
                    else if (trials.Any(t => t.TrialType == TrialTypeCode.VC && ((TrialSpiro)t).PrePostTrial == PrePostTrialCode.Pre))
                    {
                        var sessionTmp = GetTemporarySession(session);
                        
                        sessionTmp.Trials.Where(t => t.TrialType == TrialTypeCode.FVC).ForEach(t =>
                        {
                            t.Deleted = true;
                        });
                        
                        itemsToPrint.Add(sessionTmp);
                        trials = sessionTmp.GetUndeletedTrials();
                    }
                    else if (trials.Any(t => t.TrialType == TrialTypeCode.MVV && ((TrialSpiro)t).PrePostTrial == PrePostTrialCode.Pre))
                    {
                        var sessionTmp = GetTemporarySession(session);

                        sessionTmp.Trials.Where(t => t.TrialType == TrialTypeCode.FVC || t.TrialType == TrialTypeCode.VC).ForEach(t =>
                        {
                            t.Deleted = true;
                        });
                        
                        itemsToPrint.Add(sessionTmp);
                        trials = sessionTmp.GetUndeletedTrials();
                    }

                    // For each session without any post spirometry trial, a pre FVC trial turns on
                    // the print-type choice. The |= keeps it on once any session turns it on.
                    if (!trials.Any(t => t is TrialSpiro spiro && spiro.PrePostTrial == PrePostTrialCode.Post))
                    {
                        preCommentEnabled |= trials.Any(t => t is TrialSpiro spiro && t.TrialType == TrialTypeCode.FVC && spiro.PrePostTrial == PrePostTrialCode.Pre);
                    }

                }
            }

            // Shows a warning and opens no preview when no session qualified.
            if (!itemsToPrint.Any())
            {
                ValneviaMessageBox.Instance.ShowWarningMessage(AppResources1.NoTrialsToPrint);
                return;
            }    

            // The print-type selector is visible only when preCommentEnabled was set.
            var vm = new SessionPrintPreviewViewModel
            {
                ItemsToPrint = itemsToPrint,
                IsPrintTypeVisible = preCommentEnabled
            };

            var wnd = new PrintPreviewPopup
            {
                DataContext = vm
            };

            wnd.Show();
        }


        /// <summary>
        /// Full reload from page 0 with the current search configuration and the header refreshed
        /// from the global patient.
        /// </summary>
        public async Task ForceLoading()
        {
            ResetPageAndTests();
            await LoadTests();
        }

        /// <summary>
        /// Removing the handler before adding it ensures the row's deselection handler is attached
        /// only once. Rows are deduplicated by model id, not by reference.
        /// </summary>
        public void AddToSelectedList(TestListElementViewModel item)
        {
            item.IsSelected = true;
            item.OnUnselectedItem -= RemoveFromSelectedList;
            item.OnUnselectedItem += RemoveFromSelectedList;

            if (SelectedTests.Any(i => i.Model.Id == item.Model.Id) is false)
                SelectedTests.Add(item);

            CheckSelections();
        }

        /// <summary>
        /// Removes the row by reference, unmarks it and recomputes the single or multiple
        /// selection.
        /// </summary>
        public void RemoveFromSelectedList(TestListElementViewModel item)
        {
            SelectedTests.Remove(item);

            item.IsSelected = false;

            CheckSelections();
        }

        /// <summary>
        /// Must run after SelectedTests changes, because the SelectedTest setter checks the count.
        /// With 2 rows selected, IsMultipleSelection is true and SelectedTest becomes null. With 1
        /// row, that row becomes SelectedTest.
        /// </summary>
        private void CheckSelections()
        {
            IsMultipleSelection = SelectedTests.Count > 1;
            if (SelectedTests.Count == 1)
                SelectedTest = SelectedTests[0];
            else
                SelectedTest = null;
        }

        /// <summary>
        /// Loads the complete spirometry session by id, using a unit of work disposed when the
        /// method returns.
        /// </summary>
        private static SessionSpiro GetTemporarySession(Session session)
        {
            using var sessionSpiroUnitOfWork = DrataRaDependencyInjector.Instance.Resolve<ISpirometryUnitOfWork>();
            return sessionSpiroUnitOfWork.GetCompleteSessionSpiroById(session.Id);
        }

        /// <summary>
        /// Loads the oximetry session by id through GetByIdNoTracked, using a unit of work disposed
        /// when the method returns.
        /// </summary>
        private static SessionOxi GetTemporarySessionOxi(Session session)
        {
            using var sessionOximetryUnitOfWork = DrataRaDependencyInjector.Instance.Resolve<IOximetryUnitOfWork>();
            return sessionOximetryUnitOfWork.GetByIdNoTracked(session.Id);
        }

        /// <summary>
        /// A new command is created at each read of the property.
        /// </summary>
        public SimpleCommand PrintCommand => new SimpleCommand(Print);
    }
}
