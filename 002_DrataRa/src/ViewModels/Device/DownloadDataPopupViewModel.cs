/*
 * Drives a popup that lists the sessions of an incoming archive, splits them into those already in
 * the database and new ones, lets the user pick new ones and saves the picks as a fresh archive.
 * The constructor queues FillList on the WPF dispatcher, which fills the two private lists and
 * then shows the new-session list. The two list commands swap CurrentTrials between those lists
 * and share one expansion flag. Confirm matches each selected row back to its archive session,
 * computes its interpretation, adds 6MWT oximetry phases, stamps the current user as creator and
 * saves, then raises app events and replaces this popup with an outcome popup.
 */
using SymeTro.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SyviVia.Interfaces;
using SyviVia.Interfaces.UnitOfWork;
using BradeRio;
using ValneviaUtilities.ViewModels;
using DrataRa.Enums;
using DrataRa.Extensions;
using DrataRa.Helper.Utilities;
using DrataRa.Helpers.Services;
using DrataRa.Interfaces.UnitsOfWork;
using DrataRa.Models.Device;
using DrataRa.Services;
using DrataRa.Services.Oximetry.Interfaces;
using DrataRa.Services.UnitsOfWork;
using DrataRa.Views;
using AppResources = DrataRa.Properties.AppResources;
using AppResources1 = DrataRa.Properties.AppResources1;
using SessionType = BradeRio.SessionType;

namespace DrataRa.ViewModels.Device
{
    internal class DownloadDataPopupViewModel : BaseViewModel
    {
        /// <summary>
        /// These expression-bodied properties build a new command object on every read, unlike the
        /// two get-only commands below.
        /// </summary>
        public SimpleCommand ConfirmCommand => new SimpleCommand(Confirm);
        public SimpleCommand CancelCommand => new SimpleCommand(Cancel);
        public SimpleCommand CloseCommand => new SimpleCommand(CloseWindow);
        public RelayCommand ChangeSelectionItemCommand => new RelayCommand(ChangeSelectionItem);
        /// <summary>
        /// Assigned only by the archive constructor, so with the parameterless constructor both
        /// commands stay null.
        /// </summary>
        public RelayCommand SetCurrentNewTrialCommand { get; }
        public RelayCommand SetCurrentAlreadySavedListCommand { get; }

        /// <summary>
        /// Holds a reference to one of the two private lists, not a copy. These auto-properties
        /// raise no change notification themselves, so NotifySetCurrent must follow any change to
        /// them.
        /// </summary>
        public List<ArchiveSession> CurrentTrials { get; private set; }
        public bool ExapndTrials { get; private set; }
        public bool ViewSelectAll { get; private set; }
        /// <summary>
        /// The shown code only ever sets the two angles to 0 or 90, following ExapndTrials for
        /// whichever list is current.
        /// </summary>
        public int AngleNewTrials { get; private set; }
        public int AngleAlreadySaved { get; private set; }

        private readonly Archive _archive;

        private readonly List<ArchiveSession> _alreadySavedList = new List<ArchiveSession>();
        private readonly List<ArchiveSession> _newTrials = new List<ArchiveSession>();
        private int? _newTrialsCount = 0;
        private int? _alreadySavedCount = 0;
        /// <summary>
        /// Starts false, so SelectText first reads UnselectAll, which matches FillList preselecting
        /// every new session.
        /// </summary>
        private bool _isNotSelected;
        private bool _isConfirmEnabled;
        private bool _isLoading;
        private bool _newTrialsAreVisible;
        private int _progressBarMaxValue = 100;
        private int _progressBarValue;
        private bool _enableSelectionList = true;
        private string _progressBarText = string.Empty;
        private bool _uploadComplete;

        private string _title = AppResources.DownloadDataFromDevice_Caps;
        public int? NewTrialsCount
        {
            get
            {
                // The count is recomputed from the list on every read, so a value written through
                // the setter only lasts until the next get.
                _newTrialsCount = _newTrials.Count;
                return _newTrialsCount;
            }
            set => ChangeProperty(ref _newTrialsCount, value);
        }

        public int? AlreadySavedCount
        {
            get
            {
                // A null field reads as 0 once and is stored as 0; later reads return the list
                // count again. Example: setting null with 3 saved rows gives 0, then 3.
                _alreadySavedCount = _alreadySavedCount is null ? 0 : _alreadySavedList.Count;
                return _alreadySavedCount;
            }
            set => ChangeProperty(ref _alreadySavedCount, value);
        }
        
        public string SelectText => !_isNotSelected ? AppResources.UnselectAll : AppResources.SelectAll;


        public bool IsConfirmEnabled
        {
            get => _isConfirmEnabled;
            set => ChangeProperty(ref _isConfirmEnabled, value);
        }

        public bool IsLoading
        {
            get => _isLoading;
            set => ChangeProperty(ref _isLoading, value);
        }

        public bool NewTrialsAreVisible
        {
            get => _newTrialsAreVisible;
            set => ChangeProperty(ref _newTrialsAreVisible, value);
        }

        public int ProgressBarMaxValue
        {
            get => _progressBarMaxValue;
            set => ChangeProperty(ref _progressBarMaxValue, value);
        }

        public int ProgressBarValue
        {
            get => _progressBarValue;
            set => ChangeProperty(ref _progressBarValue, value);
        }

        public bool EnableSelectionList
        {
            get => _enableSelectionList;
            set => ChangeProperty(ref _enableSelectionList, value);
        }

        public string ProgressBarText
        {
            get => _progressBarText;
            set => ChangeProperty(ref _progressBarText, value);
        }

        public bool UploadComplete
        {
            get => _uploadComplete;
            set => ChangeProperty(ref _uploadComplete, value);
        }

        public string Title
        {
            get => _title;
            set => ChangeProperty(ref _title, value);
        }

        

        /// <summary>
        /// This overload has no archive, creates neither list command and never loads any rows.
        /// </summary>
        public DownloadDataPopupViewModel()
        {
            IsLoading = false;
            IsConfirmEnabled = true;
        }

        public DownloadDataPopupViewModel(Archive archive, bool isFromDeviceSection = true)
        {
            IsLoading = false;
            IsConfirmEnabled = true;
            SetCurrentNewTrialCommand = new RelayCommand(SetCurrentNewTrial);
            SetCurrentAlreadySavedListCommand = new RelayCommand(SetCurrentAlreadySavedList);
            if (!isFromDeviceSection)
            {
                Title = AppResources.ImportDBFromFile;
            }
            _archive = archive;
            // BeginInvoke defers loading until the constructor has returned, and runs it on the UI
            // dispatcher so the bound properties FillList sets can update the view.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(async () =>
                {
                    await FillList();
                },
                new object[] { });
        }

        /// <summary>
        /// The shared flag is toggled only when the saved list is collapsed. Trace from FillList:
        /// ExapndTrials false becomes true and AngleNewTrials becomes 90.
        /// </summary>
        private void SetCurrentNewTrial(object obj)
        {
            IsLoading = true;
            NewTrialsAreVisible = true;
            if (AngleAlreadySaved == 0)
            {
                ExapndTrials = !ExapndTrials;
            }

            CurrentTrials = _newTrials;
            ViewSelectAll = true;
            AngleNewTrials = ExapndTrials ? 90 : 0;
            AngleAlreadySaved = 0;
            NotifySetCurrent();
            IsLoading = false;
        }

        /// <summary>
        /// Always toggles the shared flag, so opening this list while the new list is expanded sets
        /// it false and both angles end at 0.
        /// </summary>
        private void SetCurrentAlreadySavedList(object obj)
        {
            IsLoading = true;
            NewTrialsAreVisible = false;
            ExapndTrials = !ExapndTrials;
            CurrentTrials = _alreadySavedList;
            ViewSelectAll = false;
            AngleAlreadySaved = ExapndTrials ? 90 : 0;
            AngleNewTrials = 0;
            NotifySetCurrent();
            IsLoading = false;
        }

        private void NotifySetCurrent()
        {
            NotifyPropertyChanged("AngleAlreadySaved");
            NotifyPropertyChanged("AngleNewTrials");
            NotifyPropertyChanged("CurrentTrials");
            NotifyPropertyChanged("ExapndTrials");
            NotifyPropertyChanged("ViewSelectAll");
        }

        /// <summary>
        /// Applies the current flag to every unsaved new row, then flips it. Example: the flag
        /// starts false, so the first call clears every selection, sets the flag true and the label
        /// becomes SelectAll.
        /// </summary>
        private void ChangeSelectionItem(object param)
        {
            _newTrials.Where(x => !x.IsSaved).ForEach(x => x.IsSelected = _isNotSelected);
            _isNotSelected = !_isNotSelected;
            NotifyPropertyChanged("SelectText");
        }

        private void Confirm()
        {
            // Runs on the dispatcher so the progress and enable flags set here reach the view
            // while the awaited work below proceeds.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(async () =>
                {
                    IsConfirmEnabled = false;
                    IsLoading = true;
                    ProgressBarValue = 0;
                    // The bar's maximum is the number of selected rows. Each row increments the
                    // value before it is processed, so the value equals the maximum when the last
                    // row starts.
                    ProgressBarMaxValue = _newTrials.Count(i => i.IsSelected);
                    EnableSelectionList = false;
                    ProgressBarText = AppResources.Processing;
                    // The await lets the dispatcher process pending work, so the view can show the
                    // flags set above before the loop runs.
                    await Task.Delay(1);
                    var archiveToSave = new Archive();
                    foreach (var sessionViewModel in _newTrials.Where(i => i.IsSelected))
                    {
                        ProgressBarValue++;
                        // Single throws when no archive session, or more than one, has the row's
                        // date/time and session type.
                        var selectedSession = _archive.Sessions.Single(s =>
                            s.DateAndTime == sessionViewModel.DateAndTime && s.SessionType == sessionViewModel.SessionType);
                        DeviceAndInterpretationUtility.CalculateSessionInterpretation(selectedSession, true);
                        archiveToSave.AddSession( selectedSession);
                        sessionViewModel.Id = 1;
                    }

                    // Phases are added before the save so they are stored with their trials.
                    await AnalyzeAndCreateTablesForOxy6MwtAsync(archiveToSave);
                    ProgressBarText = AppResources.SavingArchive;
                    // Trials that already carry a SessionId have their Session reference set to
                    // null before saving.
                    archiveToSave.Sessions.SelectMany(s => s.Trials).Where(t => t.SessionId.HasValue).ForEach(t => t.Session = null);


                    await SaveArchiveAsync(archiveToSave, OriginType.DownloadedFromDevice);

                    ProgressBarValue = 0;
                    EnableSelectionList = true;
                    ProgressBarText = string.Empty;
                    // After the save, the unit of work instance is updated and three app events
                    // are raised before the outcome popup is built.
                    SpirometryUnitOfWorkInstanceManager.UpdateInstance();
                    AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.RefrshPatientData, null);
                    AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.NewArchiveAdded, null);
                    AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.SnackBarMessage,
                        true);
                    OutcomeType outcomeType = OutcomeType.SUCCESS;
                    string? resultInformation = AppResources1.ImportDbCompleted + Environment.NewLine + AppResources.NowSearchNewPatientOrTestInTheList;
                    var viewModel = new OutcomePopupViewModel(outcomeType, _title, resultInformation);
                    var view = new OutcomePopup { DataContext = viewModel };
                    // The outcome popup reuses _title, so an import started from a file shows the
                    // ImportDBFromFile title.
                    PopupUtility.ClosePopup();
                    PopupUtility.ShowNewPopup(view);
                },
                new object[] { });
        }

        /// <summary>
        /// Only oximetry sessions whose trial subtype is Oxi6MWT are used. Cast throws if an
        /// oximetry session is not a SessionOxi.
        /// </summary>
        private async Task AnalyzeAndCreateTablesForOxy6MwtAsync(Archive archiveToCheck)
        {
            var phases = await DrataRaDependencyInjector.Instance.Resolve<IOxiPhasesService>().GetAllAsync();
            var trialOxis = archiveToCheck.Sessions
                .Where(s => s.SessionType == SessionType.Oximetry)
                .Cast<SessionOxi>()
                .Where(s => s.TrialOxi.TrialSubType == TrialSubTypeCode.Oxi6MWT)
                .Select(s => s.TrialOxi).ToList();
            foreach(var trial in trialOxis)
            {
                // An empty collection is created when Phases is null so the Add calls below
                // succeed.
                trial.Phases ??= [];
                // Start and end are the first and last Baseline points in list order, not by
                // timestamp. Example: Baseline points at 0, 60 and 120 give a phase from 0 to 120.
                var start = trial.CurvePoints.Cast<CurvePointOxi>().FirstOrDefault(p => p.PhaseType == PhaseType.Baseline);
                var end = trial.CurvePoints.Cast<CurvePointOxi>().LastOrDefault(p => p.PhaseType == PhaseType.Baseline);
                if (start is not null && end is not null)
                {
                    var phase = phases.FirstOrDefault(p => p.PhaseType == PhaseType.Baseline);
                    if (phase is null)
                    {
                        // With no Baseline phase definition, continue also skips the Recovery
                        // check for this trial, whereas a missing Recovery definition below skips
                        // only that phase.
                        continue;
                    }
                    var trialOxiPhase = new TrialOxiPhase
                    {
                        StartTime = start.TimeStamp,
                        EndTime = end.TimeStamp,
                        OxiPhaseId = phase.Id
                    };
                    trial.Phases.Add(trialOxiPhase);
                }
                // Recovery is handled the same way. For example, Recovery points from 480 to 600
                // give a phase from 480 to 600.
                var start2 = trial.CurvePoints.Cast<CurvePointOxi>().FirstOrDefault(p => p.PhaseType == PhaseType.Recovery);
                var end2 = trial.CurvePoints.Cast<CurvePointOxi>().LastOrDefault(p => p.PhaseType == PhaseType.Recovery);
                if (start2 is not null && end2 is not null)
                {
                    var phase = phases.FirstOrDefault(p => p.PhaseType == PhaseType.Recovery);
                    if (phase is not null)
                    {
                        var trialOxiPhase = new TrialOxiPhase
                        {
                            StartTime = start2.TimeStamp,
                            EndTime = end2.TimeStamp,
                            OxiPhaseId = phase.Id
                        };
                        trial.Phases.Add(trialOxiPhase);
                    }
                }                
            }
        }

        private async Task<int> SaveArchiveAsync(Archive archiveToCheck, OriginType originType)
        {
            AddCreatorToArchive(archiveToCheck);
            // The using declaration disposes the unit of work when the method exits, after the
            // awaited save has finished.
            using var archiveUnitOfWork = DrataRaDependencyInjector.Instance.Resolve<IArchiveUnitOfWork>();
            return await archiveUnitOfWork.SaveArchive(archiveToCheck, originType);
        }

        /// <summary>
        /// Stamps sessions, their patients, trials and trial devices. A null patient or device is
        /// passed in and skipped by UpdateCreatorAction, and a patient shared by several sessions
        /// is stamped once per session.
        /// </summary>
        private void AddCreatorToArchive(Archive archiveToCheck)
        {
            archiveToCheck.Sessions.ForEach(UpdateCreatorAction);
            archiveToCheck.Sessions.Select(s => s.Patient).ForEach(UpdateCreatorAction);
            archiveToCheck.Sessions.SelectMany(s => s.Trials).ForEach(UpdateCreatorAction);
            archiveToCheck.Sessions.SelectMany(s => s.Trials).Select(t => t.Device).ForEach(UpdateCreatorAction);
        }

        /// <summary>
        /// The lambda reads the current user's Id each time it runs, not when the view model is
        /// created.
        /// </summary>
        private Action<BaseModel> UpdateCreatorAction => (b) =>
        {
            if (b != null)
            {
                b.CreatorId = UserService.Instance.User.Id;
            }
        };

        private void Cancel()
        {
            PopupUtility.ClosePopup();
        }

        private void CloseWindow()
        {
            PopupUtility.ClosePopup();
        }

        private async Task FillList()
        {
            IsLoading = true;
            IsConfirmEnabled = false;
            // Both units of work are disposed when FillList returns.
            using var patientUnitOfWork = DrataRaDependencyInjector.Instance.Resolve<DrataRa.Interfaces.UnitsOfWork.IPatientUnitOfWork>();
            using var archiveUnitOfWork = DrataRaDependencyInjector.Instance.Resolve<IArchiveUnitOfWork>();
            var existingPatientCodes = await patientUnitOfWork.GetAllPatientCodesAsync();
            int itemNum = 0;
            // An empty archive skips the loop, so the division below never runs with a zero total.
            int totalItem = _archive.Sessions?.Count ?? 0;
            foreach (var session in _archive.Sessions)
            {
                itemNum++;
                ProgressBarText = $"{AppResources.Processing} : {itemNum}/{totalItem}";
                // Integer percentage: item 3 of 8 gives 300 / 8 = 37.
                var percent = (100 * itemNum) / totalItem;
                ProgressBarValue = percent;

                // The archive unit of work is given the existing patient codes. The IsSaved value
                // on the mapped row decides which list the session joins.
                Session sessionAndId = await archiveUnitOfWork.SetIdForSavedSession(session, existingPatientCodes);
                var newSession = MapperUtility.Map<ArchiveSession>(sessionAndId);
                // New sessions start selected, saved ones unselected.
                newSession.IsSelected = !newSession.IsSaved;
                if (newSession.IsSaved)
                {
                    _alreadySavedList.Add(newSession);
                }
                else
                {
                    _newTrials.Add(newSession);
                }
            }
            ProgressBarText = string.Empty;
            ProgressBarValue = 0;
            UploadComplete = true;
            CurrentTrials = _newTrials;
            // Confirm stays disabled when every session is already saved.
            IsConfirmEnabled = _newTrials.Count > 0;
            NewTrialsCount = _newTrials.Count;
            AlreadySavedCount = _alreadySavedList.Count;
            // This opens the new-session list through the same path as its command, expanding it
            // with AngleNewTrials at 90 and raising the notifications the plain properties need.
            SetCurrentNewTrial(null);
            IsLoading = false;
        }
    }
}
