/*
 * Drives the spirometry session screen for one trial type (FVC, VC or MVV) and keeps a result
 * panel, a real-time test panel and a test menu in step with the session's trials. Initialize must
 * run first: it stores the session, builds the child view models, derives the pre, post and
 * broncho-challenge mode and the button states, and seeds the trial counters and post-step and
 * challenge-agent details. After that, OnEventChanged reacts to application events: it switches
 * the mode, updates counters incrementally, persists post-step or trial deletions, and opens
 * popups. Edits that change the session can be queued for HL7 file export, and
 * SendResultsViaInteroperability exports results on demand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media;
using BradeRio;
using BradeRio.Extension;
using MileLix;
using ValneviaWpfUtilities;
using DrataRa.Enums;
using DrataRa.Interfaces.UnitsOfWork;
using DrataRa.Interfaces.Views;
using DrataRa.Models.Services.DDS;
using DrataRa.Properties;
using DrataRa.Services;
using DrataRa.Services.UnitsOfWork;
using DrataRa.Services.UnitsOfWork.SinglePatient;
using DrataRa.ViewModels.Elements;
using DrataRa.ViewModels.Prints;
using DrataRa.ViewModels.SpirometryExams.Results.Elements.Parameters;
using SyviVia.Interfaces.UnitOfWork;
using GaltaTia.Enums;
using DrataRa.Interfaces.Models;
using DrataRa.Views;
using SymeTro.Utility;
using SyviVia.Model;
using IPostStepUnitOfWork = DrataRa.Services.UnitsOfWork.IPostStepUnitOfWork;
using IPatientUnitOfWork = DrataRa.Interfaces.UnitsOfWork.IPatientUnitOfWork;

namespace DrataRa.ViewModels
{
    public class SpirometryViewModel : DesertViewModel
    {
        #region Fields

        /// <summary>
        /// Minimum count of acceptable trials before CheckIfNeedToStopSession compares the first
        /// and last trial's PEF.
        /// </summary>
        private const int AcceptableTrialThreshold = 8;

        /// <summary>
        /// Set once by Initialize; every later trial filter, print choice and deletion in this
        /// class is limited to this trial type.
        /// </summary>
        private TrialTypeCode _trialTypeCode;
        private readonly IAppConfiguration _appConfiguration;
        private readonly IValneviaMessageBox _valneviaMessageBox;
        private readonly ISinglePatientUnitOfWork _singlePatientUnitOfWork;
        private readonly IPatientListUnitOfWork _patientUnitOfWork;
        /// <summary>
        /// Assigned by Initialize; members that read it, including the event handler and
        /// CanSendResultsViaInteroperability, assume Initialize has already run.
        /// </summary>
        public SessionSpiro Model;
        private bool _isTestMenuVisible = true;
        #endregion

        #region Constructors

        /// <summary>
        /// This overload leaves both unit-of-work fields null; Initialize skips their session
        /// assignment, and SendResultsViaInteroperability returns at once.
        /// </summary>
        public SpirometryViewModel(IAppConfiguration appConfiguration, IValneviaMessageBox valneviaMessageBox)
        {
            _appConfiguration = appConfiguration;
            _valneviaMessageBox = valneviaMessageBox;
        }

        public SpirometryViewModel(IAppConfiguration appConfiguration, IValneviaMessageBox valneviaMessageBox, ISinglePatientUnitOfWork singlePatientUnitOfWork = null, IPatientListUnitOfWork patientUnitOfWork = null)
        {
            _appConfiguration = appConfiguration;
            _valneviaMessageBox = valneviaMessageBox;
            
            _singlePatientUnitOfWork = singlePatientUnitOfWork;
            _patientUnitOfWork = patientUnitOfWork;
        }

        #endregion

        #region Methods

        /// <summary>
        /// The order of steps matters. ResultsViewModel and RealTimeViewModel must exist before the
        /// mode flags and trial counters are set, because those property setters write straight
        /// into both child view models. EnableOrDisableTrialTypeButtons also writes to
        /// ResultsViewModel. Events are subscribed last, so no handler runs against a half-built
        /// state.
        /// </summary>
        public async Task Initialize(SessionSpiro session, TrialTypeCode trialType)
        {
           Model = session;
            _trialTypeCode = trialType;

            if (_singlePatientUnitOfWork != null)
            {
                _singlePatientUnitOfWork.Session = session;
            }

            if (_patientUnitOfWork != null)
            {
                _patientUnitOfWork.Session = session;
            }

            // Enabled, undeleted trials of the chosen type only; these drive the button states and
            // print availability.
            var enabledAndUndeletedTrials = session.GetEnabledAndUndeletedTrials(trialType);

            bool anyTrialOfType = enabledAndUndeletedTrials.Any();

            bool hasPostTrials = enabledAndUndeletedTrials.Any(trial => trial.PrePostTrial == PrePostTrialCode.Post);
            bool hasPreTrials = enabledAndUndeletedTrials.Any(trial => trial.PrePostTrial == PrePostTrialCode.Pre);
            bool hasBronchoChallTrials = enabledAndUndeletedTrials.Any(trial => trial.PrePostTrial == PrePostTrialCode.BRCH);

            // A session with Id 0 has no stored patient details or date yet, so only the patient
            // is passed.
            Info = Model.Id == 0 ? new PatientInfoViewModel(Model.Patient) : new PatientInfoViewModel(Model.Patient, Model.PatientDetails, Model.DateAndTime);

            TestMenuViewModel = new TestMenuViewModel(trialType);

            // Any type other than FVC, VC or MVV throws here, before any panel is assigned.
            var resultsViewModel = trialType switch
            {
                TrialTypeCode.FVC => new FvcResultsViewModel(session),
                TrialTypeCode.VC => new SvcResultsViewModel(session) as BaseSpirometryResultsViewModel,
                TrialTypeCode.MVV => new MvvResultsViewModel(session),
                _ => throw new ArgumentException("Only spirometry trial types are allowed")
            };
            ResultsViewModel = resultsViewModel;

            var realTimeViewModel = trialType switch
            {
                TrialTypeCode.FVC => new FvcRealTimeTestViewModel(),
                TrialTypeCode.VC => new SvcRealTimeTestViewModel() as SpirometryRealTimeTestViewModel,
                TrialTypeCode.MVV => new MvvRealTimeTestViewModel(),
                _ => throw new ArgumentException("Only spirometry trial types are allowed")
            };
            RealTimeViewModel = realTimeViewModel;

            // The challenge check looks at trials of every type, not only the chosen one.
            // Challenge mode wins over pre and post. Otherwise, any post trial makes this a post
            // session, and pre is the remaining case.
            IsBroncoChallSession = session.GetEnabledAndUndeletedTrials().Any(t => t.PrePostTrial == PrePostTrialCode.BRCH);

            if (IsBroncoChallSession)
            {
                IsPreSession = false;
                IsPostSession = false;
            }
            else
            {
                IsPostSession = session.GetEnabledAndUndeletedTrials().Any(t => t.PrePostTrial == PrePostTrialCode.Post);
                IsPreSession = !IsPostSession && !IsBroncoChallSession;
            }
            ResultsViewModel.HasBcTrials = hasBronchoChallTrials;

            // True only when the session started in the past and at most 3 hours ago. For example,
            // a 09:00 session gives true at 11:30 (2.5 h) but false at 12:30 (3.5 h), and a
            // session dated in the future always gives false. This value is passed on as the
            // openedSession flag.
            var sameDay = session.DateAndTime < DateTime.Now && (DateTime.Now - session.DateAndTime).TotalHours <= 3;
            EnableOrDisableTrialTypeButtons(anyTrialOfType, hasBronchoChallTrials, sameDay, hasPostTrials, session);
            // Print needs at least one trial of this type, plus either a pre trial or a session
            // that IsPost does not report as post for this type. For example, a session with only
            // post trials, reported as post, cannot print.
            IsPrintEnabled = anyTrialOfType && (hasPreTrials || !session.IsPost(trialType));

            // Deleted trials are dropped, but disabled ones are kept, so these counters can differ
            // from the enabled-only lists above. The full list of every type is also what the
            // post-step and agent lookups below search.
            var trials = session.GetUndeletedTrials<TrialSpiro>();
            var trialsOfType = trials.Where(t => t.TrialType == trialType).ToList();
            
            // Trials that are neither Pre nor Post, such as broncho-challenge trials, are not
            // counted in either pair.
            AcceptableTrialsCountPre = trialsOfType.Count(t => t.TrialAcceptability == AcceptabilityStatus.Acceptable && t.PrePostTrial == PrePostTrialCode.Pre);
            TotalTrialsCountPre = trialsOfType.Count(t => t.PrePostTrial == PrePostTrialCode.Pre);
            AcceptableTrialsCountPost = trialsOfType.Count(t => t.TrialAcceptability == AcceptabilityStatus.Acceptable && t.PrePostTrial == PrePostTrialCode.Post);
            TotalTrialsCountPost = trialsOfType.Count(t => t.PrePostTrial == PrePostTrialCode.Post);

            // Post-step details come from the first post trial that carries a post-step id, and
            // challenge-agent details from the first broncho-challenge trial.
            await SetBronchoDilatorInfo(trials);
            SetBcAgentInfo(trials);
            SubscribeToEvents();
        }

        /// <summary>
        /// Needs Initialize to have run, since the three child view models are dereferenced. Every
        /// event subscribed in SubscribeToEvents is unsubscribed here, so the same list must be
        /// edited in both places.
        /// </summary>
        public override void OnViewUnloaded()
        {
            base.OnViewUnloaded();
            ResultsViewModel.UnsubscribeFromEvents();
            RealTimeViewModel.UnsubscribeFromEvents();
            TestMenuViewModel.UnsubscribeFromEvents();
            AppEventsNotificationCenter<DesertEvent>.UnsubscribeToEvent(DesertEvent.SESSION_MANAGEMENT_OPEN_SESSIONSPIRO_BUTTON, this);
            AppEventsNotificationCenter<DesertEvent>.UnsubscribeToEvent(DesertEvent.SESSION_MANAGEMENT_SHOW_BRONCOCHALL_SESSION, this);
            AppEventsNotificationCenter<DesertEvent>.UnsubscribeToEvent(DesertEvent.SESSION_MANAGEMENT_NEW_SESSIONSPIRO_BUTTON, this);
            AppEventsNotificationCenter<DesertEvent>.UnsubscribeToEvent(DesertEvent.TRIAL_LIST_HAS_BEEN_UPDATED, this);
            AppEventsNotificationCenter<DesertEvent>.UnsubscribeToEvent(DesertEvent.SELECTED_POST_STEP_CHANGED, this);
            AppEventsNotificationCenter<DesertEvent>.UnsubscribeToEvent(DesertEvent.SELECTED_BC_AGENT_CHANGED, this);
            AppEventsNotificationCenter<DesertEvent>.UnsubscribeToEvent(DesertEvent.RESULT_HAS_BEEN_REMOVED, this);
            AppEventsNotificationCenter<DesertEvent>.UnsubscribeToEvent(DesertEvent.TRIAL_HAS_BEEN_REMOVED, this);
            AppEventsNotificationCenter<DesertEvent>.UnsubscribeToEvent(DesertEvent.SPIROMETRY_TRIAL_HAS_BEEN_UPDATED, this);
            AppEventsNotificationCenter<DesertEvent>.UnsubscribeToEvent(DesertEvent.REALTIME_EXAM_MOVEMENT_STARTED, this);
            AppEventsNotificationCenter<DesertEvent>.UnsubscribeToEvent(DesertEvent.OPEN_PRINT_PREVIEW, this);
            AppEventsNotificationCenter<DesertEvent>.UnsubscribeToEvent(DesertEvent.BACK_BUTTON_CLICK, this);
            AppEventsNotificationCenter<DesertEvent>.UnsubscribeToEvent(DesertEvent.SPIROMETRY_DATA_TRANSFORM_CHANGED, this);
            AppEventsNotificationCenter<DesertEvent>.UnsubscribeToEvent(DesertEvent.SELECTED_BC_AGENT_DOSE_HAS_BEEN_UPDATED, this);
            AppEventsNotificationCenter<DesertEvent>.UnsubscribeToEvent(DesertEvent.PATIENT_HAS_BEEN_UPDATED, this);
        }

        #endregion

        #region Properties

        /// <summary>
        /// All three brush properties share one lookup, so which of them changes depends only on
        /// the mode flags.
        /// </summary>
        public Brush PrePostBrush => GetBrushFromSessionType();

        public Brush BroncoChallBrush => GetBrushFromSessionType();
        public Brush PrePostMouseOverBrush => GetBrushFromSessionType();

        /// <summary>
        /// True whenever an interoperability standard is configured, whatever its value.
        /// </summary>
        public bool IsSlaveMode => _appConfiguration.InteroperabilityStandard.HasValue;

        public PatientInfoViewModel Info { get; set; }

        public BaseSpirometryResultsViewModel ResultsViewModel { get; set; }

        public SpirometryRealTimeTestViewModel RealTimeViewModel { get; set; }

        public TestMenuViewModel TestMenuViewModel { get; private set; }

        public bool IsTestMenuVisible { get => _isTestMenuVisible; set => ChangeProperty(ref _isTestMenuVisible, value); }

        /// <summary>
        /// Needs both the configuration switch and at least one trial in the session, counting
        /// every type.
        /// </summary>
        public bool CanSendResultsViaInteroperability => _appConfiguration.CanSendResultsViaInteroperability && Model.Trials.Count != 0;

        private bool _isPostSession;   
        /// <summary>
        /// Setting this also pushes the value into the real-time panel and refreshes PrePostBrush,
        /// so the setter needs RealTimeViewModel to be non-null.
        /// </summary>
        public bool IsPostSession
        {
            get => _isPostSession;
            private set
            {
                ChangeProperty(ref _isPostSession, value);
                RealTimeViewModel.IsPostSession = value;
                NotifyPropertyChanged("PrePostBrush");
            }
        }

        private bool _isPreSession;
        public bool IsPreSession
        {
            get => _isPreSession;
            set
            {
                ChangeProperty(ref _isPreSession, value);
                RealTimeViewModel.IsPreSession = value;
                NotifyPropertyChanged("PrePostBrush");
            }
        }

        private bool _isBroncoChallSession;
        public bool IsBroncoChallSession
        {
            get => _isBroncoChallSession;
            private set
            {
                ChangeProperty(ref _isBroncoChallSession, value);
                RealTimeViewModel.IsBroncoChallSession = value;
                NotifyPropertyChanged("BroncoChallBrush");
            }
        }

        private bool _showBronchoChallengeChart;
        public bool ShowBronchoChallengeChart
        {
            get => _showBronchoChallengeChart;
            private set => ChangeProperty(ref _showBronchoChallengeChart, value);
        }

        private bool _isPrintEnabled;
        public bool IsPrintEnabled
        {
            get => _isPrintEnabled;
            private set
            {
                ChangeProperty(ref _isPrintEnabled, value);
                AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.IS_SPIROMETRY_PRINT_AVAILABLE, value);
            }
        }

        /// <summary>
        /// Set when a session is stopped after the PEF check in EnableOrDisableTrialTypeButtons;
        /// this class never clears it.
        /// </summary>
        private bool _isSessionInterruptedForPatientSafety;
        public bool IsSessionInterruptedForPatientSafety
        {
            get => _isSessionInterruptedForPatientSafety;
            set
            {
                if (_isSessionInterruptedForPatientSafety != value)
                {
                    _isSessionInterruptedForPatientSafety = value;
                    ChangeProperty(ref _isSessionInterruptedForPatientSafety, value);
                }
            }
        }

        private int _acceptableTrialsCountPre;
        /// <summary>
        /// These four counters update a plain field and then copy the value into both the result
        /// detail and the real-time panel; the class raises no change notification for them.
        /// </summary>
        public int AcceptableTrialsCountPre
        {
            get => _acceptableTrialsCountPre;
            private set
            {
                _acceptableTrialsCountPre = value;
                ResultsViewModel.ResultDetailViewModel.AcceptableTrialsCountPre = value;
                RealTimeViewModel.AcceptableTrialsCountPre = value;
            }
        }

        private int _acceptableTrialsCountPost;
        public int AcceptableTrialsCountPost
        {
            get => _acceptableTrialsCountPost;
            private set
            {
                _acceptableTrialsCountPost = value;
                ResultsViewModel.ResultDetailViewModel.AcceptableTrialsCountPost = value;
                RealTimeViewModel.AcceptableTrialsCountPost = value;
            }
        }

        private int _totalTrialsCountPre;
        public int TotalTrialsCountPre
        {
            get => _totalTrialsCountPre;
            private set
            {
                _totalTrialsCountPre = value;
                ResultsViewModel.ResultDetailViewModel.TotalTrialsCountPre = value;
                RealTimeViewModel.TotalTrialsCountPre = value;
            }
        }

        private int _totalTrialsCountPost;
        public int TotalTrialsCountPost
        {
            get => _totalTrialsCountPost;
            private set
            {
                _totalTrialsCountPost = value;
                ResultsViewModel.ResultDetailViewModel.TotalTrialsCountPost = value;
                RealTimeViewModel.TotalTrialsCountPost = value;
            }
        }

        /// <summary>
        /// Null means no bronchodilator step is chosen. It is cleared when the last post trial of
        /// this type is removed.
        /// </summary>
        private int? _postStepId;
        public int? PostStepId
        {
            get => _postStepId;
            private set
            {
                _postStepId = value;
                ResultsViewModel.ResultDetailViewModel.PostStepId = value;
            }
        }

        private string _bronchodilatorDescription;
        public string BronchodilatorDescription
        {
            get => _bronchodilatorDescription;
            private set
            {
                _bronchodilatorDescription = value;
                ResultsViewModel.ResultDetailViewModel.BronchodilatorDescription = value;
                RealTimeViewModel.BronchodilatorDescription = value;
            }
        }

        /// <summary>
        /// Filled from the first broncho-challenge trial on Initialize, or from a dosage popup
        /// result. Concentration values come only from the popup path.
        /// </summary>
        public BcAgent BroncoChallengeBcAgent { get; private set; }

        /// <summary>
        /// Each read builds a new command that wraps SendResultsViaInteroperability.
        /// </summary>
        public SimpleCommand SendResultsViaInteroperabilityCommand => new SimpleCommand(SendResultsViaInteroperability);

        public float? BcAgentQuantity { get; private set; }

        public MeasureUnit BcAgentMeasureUnit { get; private set; }

        public float? BcAgentConcentration { get; private set; }

        public MeasureUnit BcAgentConcentrationMeasureUnit { get; private set; }
        #endregion

        #region Commands


        #endregion

        #region Event Handler
        /// <summary>
        /// Shows a warning and stops when there is no enabled, undeleted trial of the current type.
        /// Otherwise it opens a preview of the whole session.
        /// </summary>
        private void Print()
        {
            IEnumerable<TrialSpiro> trials = Model.GetEnabledAndUndeletedTrials(_trialTypeCode);
            if (!trials.Any())
            {
                _valneviaMessageBox.ShowWarningMessage(AppResources1.NoTrialsToPrint);
                return;
            }

            var printPreview = new PrintPreviewPopup();
            var session = new SessionPrintPreviewViewModel
            {
                ItemsToPrint = new List<BaseModel>
                {
                    Model
                },
                IsPrintTypeVisible = true
            };

            // VC and MVV previews hide the print-type choice and fix it to their standard layout.
            // A broncho-challenge session also hides the choice but sets no configuration. An FVC
            // pre or post session keeps the choice visible.
            if (_trialTypeCode is TrialTypeCode.VC or TrialTypeCode.MVV || IsBroncoChallSession)
            {
                session.IsPrintTypeVisible = false;
                if (IsBroncoChallSession == false)
                    session.PrintConfiguration = new PrintConfiguration()
                        {PrintType = _trialTypeCode == TrialTypeCode.VC ? PrintType.VC_STANDARD : PrintType.MVV_STANDARD};

            }

            printPreview.DataContext = session;
            printPreview.Show();
        }

        /// <summary>
        /// Runs as async void, so awaited calls in the agent-change and trial-removal cases finish
        /// before the brush notifications and export queueing at the end. Exceptions from it are
        /// not returned to the event sender.
        /// </summary>
        public override async void OnEventChanged(DesertEvent appEvent, object parameter)
        {
            base.OnEventChanged(appEvent, parameter);
            bool isSessionHasBeenModified = false;

            // Same 3-hour rule as in Initialize, recomputed at each event because the current time
            // keeps moving.
            var sameDay = Model.DateAndTime < DateTime.Now &&
                          (DateTime.Now - Model.DateAndTime).TotalHours <= 3;

            switch (appEvent)
            {
                // The three session-button events only switch the mode flags. Each setter also
                // refreshes its brush and the real-time panel.
                case DesertEvent.SESSION_MANAGEMENT_NEW_SESSIONSPIRO_BUTTON:
                    IsPreSession = true;
                    IsPostSession = false;
                    IsBroncoChallSession = false;
                    break;
                case DesertEvent.SESSION_MANAGEMENT_OPEN_SESSIONSPIRO_BUTTON:
                    IsPostSession = true;
                    IsBroncoChallSession = false;
                    IsPreSession = false;
                    break;
                case DesertEvent.SESSION_MANAGEMENT_SHOW_BRONCOCHALL_SESSION:
                    IsBroncoChallSession = true;
                    IsPreSession = false;
                    IsPostSession = false;
                    break;
                case DesertEvent.TRIAL_LIST_HAS_BEEN_UPDATED:
                    // Rebuilds the button states and print flag from the current trial list, then
                    // applies the inserted trial to the counters without recounting.
                    var enabledAndUndeletedTrials = Model.GetEnabledAndUndeletedTrials(_trialTypeCode).ToArray();
                    var anyTrialOfType = enabledAndUndeletedTrials.Any();

                    var anyPreTrial = enabledAndUndeletedTrials.Any(trial => trial.PrePostTrial == PrePostTrialCode.Pre);
                    var anyPostTrial = enabledAndUndeletedTrials.Any(trial => trial.PrePostTrial == PrePostTrialCode.Post);
                    var anyBChallTrial = enabledAndUndeletedTrials.Any(trial => trial.PrePostTrial == PrePostTrialCode.BRCH);

                    EnableOrDisableTrialTypeButtons(anyTrialOfType, anyBChallTrial, sameDay, anyPostTrial, Model);

                    IsPrintEnabled = anyTrialOfType && (anyPreTrial || !Model.IsPost(_trialTypeCode));
                    
                    // The parameter must be a TrialManipulationArgs; a different type throws on
                    // this cast.
                    TrialManipulationArgs trialManipulationArgsInsert = (TrialManipulationArgs) parameter;
                    UpdateTrialsCount(trialManipulationArgsInsert, isDecrement: false);

                    isSessionHasBeenModified = true;

                    break;

                case DesertEvent.SELECTED_POST_STEP_CHANGED:
                    // Stores the chosen step and its description, then writes the step id onto
                    // every undeleted post trial and saves them.
                    PostStep postStep = parameter as PostStep;
                    PostStepId = postStep.Id;
                    BronchodilatorDescription = postStep.Description;

                    UpdateTrialsPostStep();
                    isSessionHasBeenModified = true;
                    break;
                
                // stepCount is the number of challenge steps already done, across all trial types.
                // When none exist, default dosage and concentration units are loaded instead of
                // the ones carried by the event, and the unit of work is disposed when this block
                // ends.
                case DesertEvent.SELECTED_BC_AGENT_CHANGED:
                    SelectedBcAgentParam bcAgentParams = parameter as SelectedBcAgentParam;
                    if(bcAgentParams != null)
                    {
                        int stepCount = Model.GetEnabledAndUndeletedTrials().Count(t => t.PrePostTrial == PrePostTrialCode.BRCH);

                        int? concentrationMeasureUnitId = bcAgentParams.AlreadyConcentrationMeasureUnitId;
                        int? dosageMeasureUnitId = bcAgentParams.AlreadyDosageMeasureUnitId;

                        if (stepCount == 0)
                        {
                            using IMeasureUnitUnitOfWork unitOfMeasureUnitOfWork = DrataRaDependencyInjector.Instance
                                .Resolve<IMeasureUnitUnitOfWork>();
                            
                            concentrationMeasureUnitId = await unitOfMeasureUnitOfWork.GetConcentrationDefaultId();
                            dosageMeasureUnitId = await unitOfMeasureUnitOfWork.GetDosageDefaultId();
                        }

                        PopupUtility.ShowNewPopup(new DosageManagementPopup(bcAgentParams.BcAgent, stepCount, dosageMeasureUnitId, concentrationMeasureUnitId), PopupType.MEDICINE_MANAGEMENT_POPUP);
                    }
                    break;
                
                // Copies the agent, dose and units from the popup, then rebuilds the real-time
                // test title from them.
                case DesertEvent.SELECTED_BC_AGENT_DOSE_HAS_BEEN_UPDATED:
                    SelectedDosageParam dosageParameter = parameter as SelectedDosageParam;
                    if(dosageParameter != null)
                    {
                        SetBcAgentParam(dosageParameter);
                        SetRealTimeTextName();
                    }
                    break;

                case DesertEvent.RESULT_HAS_BEEN_REMOVED:
                    // The boolean parameter must be false, and no undeleted post trial of this
                    // type may remain, before the bronchodilator selection is cleared.
                    if(!((bool)parameter) && Model.GetUndeletedTrials().Cast<TrialSpiro>().Count(t => t.TrialType == _trialTypeCode && t.PrePostTrial == PrePostTrialCode.Post) == 0)
                    {
                        PostStepId = null;
                        BronchodilatorDescription = string.Empty;
                    }

                    break;

                case DesertEvent.TRIAL_HAS_BEEN_REMOVED:
                    // Soft-deletes every undeleted trial of the current type, not one trial.
                    IBaseDesertUnitOfWork unitOfWork = SpirometryUnitOfWorkInstanceManager.Instance;
                    
                    IEnumerable<int> trialIdsToRemove = Model.GetUndeletedTrials()
                        .Where(t => t.TrialType == _trialTypeCode)
                        .Select(t => t.Id)
                        .ToList();

                    SaveActionResult resultUpdate =
                        await unitOfWork.SoftDelete<TrialSpiro>(trialIdsToRemove, true);


                    // The session is soft-deleted only when the model reports no undeleted trial
                    // of any type left. The screen then returns to the patient view and flags a
                    // new measurement as selected. On failure, nothing is navigated.
                    if (resultUpdate.IsSuccessful)
                    {
                        if (!Model.GetUndeletedTrials().Any())
                        {
                            await unitOfWork.SoftDelete<SessionSpiro>(Model.Id, true);
                        }

                        AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(
                            DesertEvent.SHOW_MAIN_PATIENT_INFO_VIEW, null);

                        AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(
                            DesertEvent.IS_NEW_MEASUREMENT_SELECTED, true);
                    }

                    break;

                case DesertEvent.SPIROMETRY_TRIAL_HAS_BEEN_UPDATED:
                    // An update is applied as a decrement of the counters described by the args. A
                    // null parameter skips the counter change, but the session is still marked as
                    // modified.
                    if (parameter != null)
                        UpdateTrialsCount((TrialManipulationArgs)parameter, true);

                    isSessionHasBeenModified = true;
                    break;

                case DesertEvent.REALTIME_EXAM_MOVEMENT_STARTED:
                    RealTimeTestStatusArgs realTimeTestStatusArgs = (RealTimeTestStatusArgs)parameter;
                    // Hides the test menu while a real-time test is running and shows it again
                    // when it stops.
                    IsTestMenuVisible = !realTimeTestStatusArgs.IsInExecution;
                    break;

                case DesertEvent.OPEN_PRINT_PREVIEW:
                    Print();
                    break;

                case DesertEvent.BACK_BUTTON_CLICK:
                    AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(
                        DesertEvent.MAIN_MENU_CLICK_CONTENT, MainMenuItem.ARCHIVE);
                    break;

                case DesertEvent.SPIROMETRY_DATA_TRANSFORM_CHANGED:
                    var isEnabledAndUndeletedTrials =
                        Model.GetEnabledAndUndeletedTrials(_trialTypeCode).Any();

                    // Post is enabled when trials exist within the 3-hour window or the screen is
                    // already in post mode, but never in challenge mode. For example, no trials,
                    // IsPostSession true and not challenge gives true. Challenge is enabled by the
                    // window rule or by already being in challenge mode.
                    ResultsViewModel.IsPostEnabled = (isEnabledAndUndeletedTrials && sameDay 
                        || IsPostSession) && !IsBroncoChallSession;
                    ResultsViewModel.IsBroncoChallEnabled = isEnabledAndUndeletedTrials && sameDay 
                                                                  || IsBroncoChallSession;
                    break;

                case DesertEvent.PATIENT_HAS_BEEN_UPDATED:
                    // The parameter must be an int patient id. An update for another patient, or a
                    // session without a patient, returns here and skips the brush refresh and
                    // export below.
                    int patientId = (int)parameter;
                    
                    if (patientId != Model.Patient?.Id)
                    {
                        return;
                    }
                    
                    Patient patientUpdated = DrataRaDependencyInjector.Instance
                        .Resolve<IPatientUnitOfWork>().LoadPatient(patientId);

                    // Only height and weight are copied into the session's patient details; the
                    // info panel is then rebuilt from the reloaded patient.
                    Model.PatientDetails.Height = patientUpdated.Height;
                    Model.PatientDetails.Weight = patientUpdated.Weight;
                    Info = new PatientInfoViewModel(patientUpdated, Model.PatientDetails, Model.DateAndTime);

                    NotifyPropertyChanged("Info");
                    isSessionHasBeenModified = true;
                    break;
            }

            // Raised after every event except an ignored patient update, because the mode flags
            // may have changed.
            NotifyPropertyChanged("PrePostBrush");
            NotifyPropertyChanged("PrePostMouseOverBrush");

            // Only a file-system HL7 unit of work queues the session, and only after a trial list
            // change, post-step change, trial update or patient update.
            if (isSessionHasBeenModified
                && _patientUnitOfWork is ValneviaHl7FileSystemPatientUnitOfWork patientUnitOfWork)
            {
                patientUnitOfWork.AddSessionToExport(Model.Id);
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// openedSession receives the 3-hour window flag. Checks run in order: no trials; the PEF
        /// safety stop, only when there are no post trials; challenge trials; post trials; then pre
        /// only. The first match sets the states and returns. The start button is enabled first and
        /// turned off only by the safety stop or a finished challenge.
        /// </summary>
        private void EnableOrDisableTrialTypeButtons(bool anyTrialOfType, bool hasBronchoChallTrials, bool openedSession, bool hasPostTrials, SessionSpiro session)
        {
            ResultsViewModel.StartTestButtonEnabled = true;

            // With no trials yet, only pre testing is possible.
            if (!anyTrialOfType)
            {
                SetButtonStates(pre: true, broncho: false, post: false);
                return;
            }

            // A stopped session leaves only the pre button on and disables test start. It also
            // broadcasts the interruption.
            if (!hasPostTrials && CheckIfNeedToStopSession(session))
            {
                IsPreSession = false;
                IsSessionInterruptedForPatientSafety = true;

                AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.SPIROMETRY_TEST_INTERRUPTED_FOR_PATIENT_SAFETY, null);

                // The error popup appears only inside the 3-hour window, so reopening an older
                // stopped session stays silent.
                if (openedSession)
                {
                    ValneviaMessageBox.Instance.ShowErrorMessage(AppResources4.SpirometrySessionInterrupted);
                }
                SetButtonStates(pre: true, broncho: false, post: false, startTest: false);
                return;
            }

            if (hasBronchoChallTrials)
            {
                // A finished challenge allows no new test; an unfinished one keeps challenge and
                // post open inside the 3-hour window.
                if (session.IsBronchoChallengeSessionComplete())
                {
                    SetButtonStates(pre: true, broncho: false, post: false, startTest: false);
                    return;
                }

                SetButtonStates(pre: true, broncho: openedSession, post: openedSession);
                return;
            }

            // Once post trials exist, challenge stays off and post depends on the 3-hour window.
            if (hasPostTrials)
            {
                SetButtonStates(pre: true, broncho: false, post: openedSession);
                return;
            }

            SetButtonStates(pre: true, broncho: openedSession, post: openedSession);
        }


        /// <summary>
        /// Pre, post and challenge buttons are set together so no earlier state survives; the start
        /// button defaults to enabled.
        /// </summary>
        private void SetButtonStates(bool pre, bool broncho, bool post, bool startTest = true)
        {
            ResultsViewModel.IsPreEnabled = pre;
            ResultsViewModel.IsPostEnabled = post;
            ResultsViewModel.IsBroncoChallEnabled = broncho;
            ResultsViewModel.StartTestButtonEnabled = startTest;
        }

        /// <summary>
        /// Only runs when the session has an FVC trial. Acceptable trials are then counted across
        /// all types in the session.
        /// </summary>
        private bool CheckIfNeedToStopSession(SessionSpiro session)
        {
            if (session.Trials.Any(trial => trial.TrialType == TrialTypeCode.FVC))
            {
                var numberOfAcceptableTrial = session.Trials.Count(trial => trial is TrialSpiro { TrialAcceptability: AcceptabilityStatus.Acceptable });

                if (numberOfAcceptableTrial >= AcceptableTrialThreshold)
                {
                    // Compares the first and last entries of the session's trial list in their
                    // stored order.
                    var firstTrial = session.Trials.First();
                    var lastTrial = session.Trials.Last();

                    var pefValueFirstTrial = firstTrial.GetParamaterMeasuredValue(ParameterCode.PEF);
                    var pefValueLastTrial = lastTrial.GetParamaterMeasuredValue(ParameterCode.PEF);

                    // Percentage fall from the first PEF to the last PEF. For example, 500 then
                    // 380 gives (500 − 380) / 500 × 100 = 24, which is above 20 and stops the
                    // session. 500 then 420 gives 16, and the session continues.
                    var pefDerivation = (pefValueFirstTrial - pefValueLastTrial) / pefValueFirstTrial * 100;

                    if (pefDerivation > 20)
                    {
                        return true;
                    }

                }
            }
            return false;
        }

        /// <summary>
        /// Adjusts one counter pair by a single trial. An acceptable post insert adds 1 to both
        /// post counters. A decrement of an unacceptable pre trial subtracts 1 from the pre total
        /// and 0 from the pre acceptable count.
        /// </summary>
        private void UpdateTrialsCount(TrialManipulationArgs trialParam, bool isDecrement)
        {
            int isTrialAcceptable = trialParam.IsAcceptable ? 1 : 0;
            int isTrialPostOrPre = 1;

            if (isDecrement)
            {
                // Negating turns the same deltas into a decrement; a 0 acceptable delta stays 0.
                isTrialAcceptable *= -1;
                isTrialPostOrPre *= -1;
            }

            if (trialParam.IsPost)
            {
                TotalTrialsCountPost += isTrialPostOrPre;
                AcceptableTrialsCountPost += isTrialAcceptable;
            }
            else
            {
                TotalTrialsCountPre += isTrialPostOrPre;
                AcceptableTrialsCountPre += isTrialAcceptable;
            }
            
        }

        /// <summary>
        /// Runs as async void, so callers do not wait for the saves. Every undeleted post trial of
        /// any type gets the current PostStepId, which may be null.
        /// </summary>
        private async void UpdateTrialsPostStep()
        {
            IBaseDesertUnitOfWork unitOfWork = SpirometryUnitOfWorkInstanceManager.Instance;

            IEnumerable<TrialSpiro> trials = Model.GetUndeletedTrials()
                .Cast<TrialSpiro>()
                .Where(t => t.PrePostTrial == PrePostTrialCode.Post);

            // Reuses the sequence when it is already an array; otherwise it is materialized once
            // so the assignment and the save loop see the same trials.
            TrialSpiro[] trialsArray = trials as TrialSpiro[] ?? trials.ToArray();
            trialsArray.ForEach(t => t.PostStepId = PostStepId);

            // Trials are saved one at a time, each awaited before the next.
            foreach (TrialSpiro trial in trialsArray)
            {
                await unitOfWork.SaveEntity(trial, false);
            }
        }

        private void SetBcAgentParam(SelectedDosageParam dosageParameter)
        {
            BroncoChallengeBcAgent = dosageParameter.BcAgent;
            BcAgentMeasureUnit = dosageParameter.DosageMeasureUnit;
            BcAgentQuantity = dosageParameter.BcAgentDosage;
            BcAgentConcentrationMeasureUnit = dosageParameter.ConcentrationMeasureUnit;
            BcAgentConcentration = dosageParameter.BcAgentConcentration;
        }

        /// <summary>
        /// Produces a title such as "&lt;challenge label&gt; - AgentName | 0.1250 unit". The
        /// quantity has four decimals formatted for the current culture. A null agent, quantity or
        /// unit leaves its part empty.
        /// </summary>
        private void SetRealTimeTextName()
        {
             RealTimeViewModel.RealTimeTestName = AppResources4.FVCBronchoChallenge + " - " + BroncoChallengeBcAgent?.Description + " | " + BcAgentQuantity?.ToString("N4") + " " + BcAgentMeasureUnit?.Description;
        }

        /// <summary>
        /// Registers this instance for the 15 events handled in OnEventChanged.
        /// </summary>
        private void SubscribeToEvents()
        {
            AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.SESSION_MANAGEMENT_NEW_SESSIONSPIRO_BUTTON, this);
            AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.SESSION_MANAGEMENT_OPEN_SESSIONSPIRO_BUTTON, this);
            AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.SESSION_MANAGEMENT_SHOW_BRONCOCHALL_SESSION, this);
            AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.TRIAL_LIST_HAS_BEEN_UPDATED, this);
            AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.SELECTED_POST_STEP_CHANGED, this);
            AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.SELECTED_BC_AGENT_CHANGED, this);
            AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.RESULT_HAS_BEEN_REMOVED, this);
            AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.TRIAL_HAS_BEEN_REMOVED, this);
            AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.SPIROMETRY_TRIAL_HAS_BEEN_UPDATED, this);
            AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.REALTIME_EXAM_MOVEMENT_STARTED, this);
            AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.OPEN_PRINT_PREVIEW, this);
            AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.BACK_BUTTON_CLICK, this);
            AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.SPIROMETRY_DATA_TRANSFORM_CHANGED, this);
            AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.SELECTED_BC_AGENT_DOSE_HAS_BEEN_UPDATED, this);
            AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.PATIENT_HAS_BEEN_UPDATED, this);
        }

        /// <summary>
        /// Leaves PostStepId and the description untouched when no post trial carries a step id.
        /// Otherwise it loads the description for that id through a resolved unit of work.
        /// </summary>
        private async Task SetBronchoDilatorInfo(IEnumerable<TrialSpiro> trials)
        {
            TrialSpiro? trialWithPostStepId = trials.FirstOrDefault(t => t.PrePostTrial == PrePostTrialCode.Post && t.PostStepId.HasValue);

            if (trialWithPostStepId?.PostStepId is null)
            {
                return;
            }

            PostStepId = trialWithPostStepId.PostStepId;

            string bronchodilatorDescription = await DrataRaDependencyInjector.Instance
                .Resolve<IPostStepUnitOfWork>()
                .GetBronchodilatorDescriptionAsync(PostStepId.Value);

            BronchodilatorDescription = bronchodilatorDescription;
        }

        /// <summary>
        /// Takes the agent, dose and dose unit from the first broncho-challenge trial found.
        /// Concentration fields are not set here.
        /// </summary>
        private void SetBcAgentInfo(IEnumerable<TrialSpiro> trials)
        {
            TrialSpiro bcChallTrial = trials.FirstOrDefault(t => t.PrePostTrial == PrePostTrialCode.BRCH);

            if (bcChallTrial is null)
            {
                return;
            }

            BroncoChallengeBcAgent = bcChallTrial.BcAgent;
            BcAgentQuantity = bcChallTrial.BcAgentDosage;
            BcAgentMeasureUnit = bcChallTrial.DosageMeasureUnit;
        }

        /// <summary>
        /// Pre mode takes priority over post. Challenge mode, or no mode at all, falls through to
        /// the green brush.
        /// </summary>
        private Brush GetBrushFromSessionType()
        {
            if (IsPreSession)
            {
                return ResourcesUtility.PrimaryBrush;
            }

            if (IsPostSession)
            {
                return ResourcesUtility.SecondaryBrush;
            }
            
            return ResourcesUtility.DarkGreenAcceptabilityBrush;

        }
        #endregion

        /// <summary>
        /// Exits silently when sending is not allowed or no patient unit of work was injected.
        /// </summary>
        private async Task SendResultsViaInteroperability()
        {
            if (!CanSendResultsViaInteroperability || _patientUnitOfWork == null)
            {
                return;
            }

            // The WebSocket variant needs a connected client. Other unit-of-work types skip this
            // check.
            if(_patientUnitOfWork is ValneviaHL7WebSocketPatientUnitOfWork valneviaHl7WebSocketPatientUnitOfWork
               && !_patientUnitOfWork.IsClientConnected())
            {
                _valneviaMessageBox.ShowErrorMessage("No client connected via HL7 to send the session.");
                return;

            }

            ValneviaSupportedProvider? interoperabilityProvider = _appConfiguration.InteroperabilityProvider;

            // Platinum is required only for the DDS provider. It is required when the
            // configuration is not a DDSConfiguration, or when the configuration itself asks for
            // it.
            bool isPlatinumRequired =
                interoperabilityProvider == ValneviaSupportedProvider.DDS
                && (_appConfiguration.InteroperabilityConfiguration is not DDSConfiguration
                    || _appConfiguration.InteroperabilityConfiguration.IsPlatinumRequired);

            if (isPlatinumRequired && !VersionUtility.IsPlatinumVersion)
            {
                AdvertisementService.ShowPopupToBuyPlatinum();
                return;
            }

            // Reports success or failure from the boolean result of saving this session's results.
            if (await _patientUnitOfWork.SaveResults(Model.Id))
            {
                _valneviaMessageBox.ShowInfoMessage(
                    "The results of the session have been exported."
                );
                
            }

            else
            {
                _valneviaMessageBox.ShowErrorMessage(
                    "The session has not been exported. Please try again or contact your center."
                );
                
            }
        }
    }
}
