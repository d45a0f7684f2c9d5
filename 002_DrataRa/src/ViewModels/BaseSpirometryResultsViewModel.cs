/*
 * Backs a spirometry results screen for one trial type, FVC, VC or MVV. It builds a detail view
 * model and a parameters table view model for the session, and tracks whether the session is in
 * the pre, post or bronchial-challenge phase. Phase changes, table refreshes and safety
 * interruptions arrive as application events subscribed in the constructor; UnsubscribeFromEvents
 * detaches them. Checkbox settings and table events rebuild the table off the UI thread through
 * UpdateResultsTable. The shared IsLoading flag blocks overlapping toggles and commands until that
 * rebuild finishes.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media;
using SyviVia.Enums;
using BradeRio;
using DrataRa.Enums;
using DrataRa.Helpers.Result;
using DrataRa.Helpers.Services;
using DrataRa.Interfaces.Models;
using DrataRa.Services;
using DrataRa.Services.Customization;
using DrataRa.Views;

namespace DrataRa.ViewModels;

public abstract class BaseSpirometryResultsViewModel : DesertViewModel<SessionSpiro>
{
    /// <summary>
    /// Resolved once in the constructor. It gates the three phase-enabled flags on whether
    /// real-time tests are possible.
    /// </summary>
    private readonly IAppConfiguration _appConfiguration;
    /// <summary>
    /// Busy flag shared by the checkbox setters and both commands. It is set before work starts and
    /// cleared at the end of UpdateResultsTable or the command, so input arriving meanwhile is
    /// dropped.
    /// </summary>
    protected bool IsLoading;

    #region Private Bindable properties

    /// <summary>
    /// Starts from the customization setting. The constructor forces it to true for every non-FVC
    /// screen.
    /// </summary>
    private bool _isBronchoChallButtonHidden = CustomizationService.Instance.MustBeHidden(CustomizationItem.BronchoChallengeButton);
    private bool _isPreSession;
    private bool _isPostSession;
    private bool _isBroncoChallSession;
    private bool _showBronchoChallengeChart;
    private bool _startTestButtonEnabled = true;
    private bool _isPostEnabled;
    private bool _isPreEnabled;
    private bool _isBroncoChallEnabled;
    private bool _hasBcTrials;
    private bool _tableButtonsEnabled;

    #endregion

    /// <summary>
    /// The table model comes from GetTableViewModel, which throws ArgumentException for any trial
    /// type other than FVC, VC or MVV.
    /// </summary>
    public BaseSpirometryResultsViewModel(SessionSpiro session, TrialTypeCode trialType) : base(session)
    {
        _appConfiguration = DrataRaDependencyInjector.Instance.Resolve<IAppConfiguration>();
        ResultDetailViewModel = new SpirometryResultDetailViewModel(session, trialType);
        ResultsTableViewModel = GetTableViewModel(trialType);
        _ = MapperUtility.Map(session, ResultsTableViewModel);
        if (ResultsTableViewModel != null && ResultDetailViewModel.TrialType != TrialTypeCode.FVC)
        {
            IsBronchoChallButtonHidden = true; //test for svc mvv. Every session has svc and mvv enabled. Need for only fvc.
        }
        // The phase is derived from enabled, undeleted trials with a fixed priority: any BRCH
        // trial means bronchial challenge, else any Post trial means post, else pre. Example: one
        // Pre and one Post trial give IsPostSession true and IsPreSession false.
        IsBroncoChallSession = session.GetEnabledAndUndeletedTrials().Any(t => t.PrePostTrial == PrePostTrialCode.BRCH);
        IsPostSession = session.GetEnabledAndUndeletedTrials().Any(t => t.PrePostTrial == PrePostTrialCode.Post) && !IsBroncoChallSession;
        IsPreSession = !IsPostSession && !IsBroncoChallSession;
        // An unsaved session (Id 0), or one with no undeleted trial of this type, keeps the table
        // buttons off until a ResultsTableUpdated event turns them on.
        TableButtonsEnabled = session.Id != 0 && session.GetUndeletedTrials().Any(t => t.TrialType == trialType);
        AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.ChangeSpiroSessionToPost, this);
        AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.ChangeSpiroSessionToBroncoChall, this);
        AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.ChangeSpiroSessionToPre, this);
        AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.ResultsTableUpdated, this);
        AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.ResultsTableRefreshed, this);
        AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.SessionInterruptedForPatientSafety, this);
    }

    /// <summary>
    /// Also detaches the detail view model, so one call clears both. Derived classes can extend it
    /// through the override.
    /// </summary>
    internal virtual void UnsubscribeFromEvents()
    {
        ResultDetailViewModel.UnsubscribeFromEvents();
        AppEventsNotificationCenter<DesertEvent>.UnsubscribeToEvent(DesertEvent.ChangeSpiroSessionToPost, this);
        AppEventsNotificationCenter<DesertEvent>.UnsubscribeToEvent(DesertEvent.ChangeSpiroSessionToBroncoChall, this);
        AppEventsNotificationCenter<DesertEvent>.UnsubscribeToEvent(DesertEvent.ChangeSpiroSessionToPre, this);
        AppEventsNotificationCenter<DesertEvent>.UnsubscribeToEvent(DesertEvent.ResultsTableUpdated, this);
        AppEventsNotificationCenter<DesertEvent>.UnsubscribeToEvent(DesertEvent.ResultsTableRefreshed, this);
        AppEventsNotificationCenter<DesertEvent>.UnsubscribeToEvent(DesertEvent.OnChangeTrialAcceptabilityEvent, this);
        AppEventsNotificationCenter<DesertEvent>.UnsubscribeToEvent(DesertEvent.SessionInterruptedForPatientSafety, this);
    }

    #region Bindable Properties

    public SpirometryResultDetailViewModel ResultDetailViewModel { get; set; }
    public ParametersTableViewModel ResultsTableViewModel { get; set; }
    /// <summary>
    /// All three brushes come from GetBrushFromSessionType and are recomputed on every read.
    /// OnEventChanged therefore raises change notifications for them after each event.
    /// </summary>
    public Brush PrePostBrush
    {
        get => GetBrushFromSessionType();
    }
    public Brush BroncoChallMouseOverBrush
    {
        get => GetBrushFromSessionType();
    }
    public Brush PrePostMouseOverBrush
    {
        get => GetBrushFromSessionType();
    }
    
    public bool IsBronchoChallButtonHidden
    {
        get => _isBronchoChallButtonHidden;
        set => ChangeProperty(ref _isBronchoChallButtonHidden, value);
    }
    public bool IsPreSession
    {
        get => _isPreSession;
        private set => ChangeProperty(ref _isPreSession, value);
    }
    public bool IsPostSession
    {
        get => _isPostSession;
        private set => ChangeProperty(ref _isPostSession, value);
    }
    public bool IsBroncoChallSession
    {
        get => _isBroncoChallSession;
        private set => ChangeProperty(ref _isBroncoChallSession, value);
    }
    /// <summary>
    /// The getter ignores the backing field. The chart shows when the session is in the
    /// bronchial-challenge phase, or when the model reports an FVC bronchial challenge.
    /// </summary>
    public bool ShowBronchoChallengeChart
    {
        get => IsBroncoChallSession || (!IsBroncoChallSession && Model.IsBronchoChall(TrialTypeCode.FVC));
        private set => ChangeProperty(ref _showBronchoChallengeChart, value);
    }

    public bool StartTestButtonEnabled
    {
        get => _startTestButtonEnabled;
        set => ChangeProperty(ref _startTestButtonEnabled, value);
    }

    /// <summary>
    /// Each phase-enabled flag reads false whenever real-time tests cannot be performed, whatever
    /// value was stored.
    /// </summary>
    public bool IsPostEnabled
    {
        get => _appConfiguration.CanPerformRealTimeTests && _isPostEnabled;
        set => ChangeProperty(ref _isPostEnabled, value);
    }
    public bool IsPreEnabled
    {
        get => _appConfiguration.CanPerformRealTimeTests && _isPreEnabled;
        set => ChangeProperty(ref _isPreEnabled, value);
    }
    public bool IsBroncoChallEnabled
    {
        get => _appConfiguration.CanPerformRealTimeTests && _isBroncoChallEnabled;
        set => ChangeProperty(ref _isBroncoChallEnabled, value);
    }
    public bool HasBcTrials
    {
        get => _hasBcTrials;
        set => ChangeProperty(ref _hasBcTrials, value);
    }

    public bool TableButtonsEnabled
    {
        get => _tableButtonsEnabled;
        private set => ChangeProperty(ref _tableButtonsEnabled, value);
    }

    private bool? _isBestChecked;

    /// <summary>
    /// Loaded lazily from the user setting on first read, then served from the nullable field.
    /// </summary>
    public bool IsBestChecked
    {
        get
        {
            if (!_isBestChecked.HasValue)
            {
                _isBestChecked = UserService.Instance.GetBooleanSetting(SettingKey.Show_Best_Values);
            }

            return _isBestChecked.Value;
        }
        set
        {
            // Ignored while a load is in progress. Otherwise it shows the spinner, then stores and
            // persists the value. It rebuilds the table without raising the spinner event a second
            // time, and UpdateResultsTable clears IsLoading when done.
            if (IsLoading) return;
            StartLoadingSpinner();
            ChangeProperty(ref _isBestChecked, value);
            SettingService.UpdateSetting(SettingKey.Show_Best_Values, false, value);
            UpdateResultsTable(false);
        }
    }

    private bool? _isAcceptabilityChecked;

    /// <summary>
    /// Uses the same lazy read and guarded, table-rebuilding write as IsBestChecked, here for the
    /// acceptability setting; IsPreTrialsChecked below repeats it for the pre-trials setting.
    /// </summary>
    public bool IsAcceptabilityChecked
    {
        get
        {
            if (!_isAcceptabilityChecked.HasValue)
            {
                _isAcceptabilityChecked = UserService.Instance.GetBooleanSetting(SettingKey.Show_Trial_Acceptability);
            }

            return _isAcceptabilityChecked.Value;
        }
        set
        {
            if (IsLoading) return;
            StartLoadingSpinner();
            ChangeProperty(ref _isAcceptabilityChecked, value);
            SettingService.UpdateSetting(SettingKey.Show_Trial_Acceptability, false, value);
            UpdateResultsTable(false);
        }
    }

    private bool? _isPreTrialsChecked;

    public bool IsPreTrialsChecked
    {
        get
        {
            if (!_isPreTrialsChecked.HasValue)
            {
                _isPreTrialsChecked = UserService.Instance.GetBooleanSetting(SettingKey.Show_Pre_Trials);
            }

            return _isPreTrialsChecked.Value;
        }
        set
        {
            if (IsLoading) return;
            StartLoadingSpinner();
            ChangeProperty(ref _isPreTrialsChecked, value);
            SettingService.UpdateSetting(SettingKey.Show_Pre_Trials, false, value);
            UpdateResultsTable(false);
        }
    }

    private bool _isSessionInterruptedForPatientSafety;

    public bool IsSessionInterruptedForPatientSafety
    {
        get { return _isSessionInterruptedForPatientSafety; }
        set
        {
            if (_isSessionInterruptedForPatientSafety != value)
            {
                _isSessionInterruptedForPatientSafety = value;
                ChangeProperty(ref _isSessionInterruptedForPatientSafety, value);
            }
        }
    }

    #endregion

    #region Events

    /// <summary>
    /// Handles the subscribed events. Any other event delivered here reaches only the base handler
    /// and the four notifications at the end.
    /// </summary>
    public override void OnEventChanged(DesertEvent appEvent, object parameter)
    {
        base.OnEventChanged(appEvent, parameter);
        switch (appEvent)
        {
            // Each of the three phase events sets its own flag and clears the other two, leaving
            // exactly one phase active.
            case DesertEvent.ChangeSpiroSessionToPre:
                IsPreSession = true;
                IsPostSession = false;
                IsBroncoChallSession = false;
                NotifyPropertyChanged(nameof(IsPreSession));
                break;
            case DesertEvent.ChangeSpiroSessionToPost:
                IsPostSession = true;
                IsBroncoChallSession = false;
                IsPreSession = false;
                NotifyPropertyChanged(nameof(IsPostSession));
                break;
            case DesertEvent.ResultsTableUpdated:
                // Picks the first result row whose model is unsaved (Id 0) or is this session. Its
                // flags are then recomputed with bronchial challenge taking priority over post, as
                // in the constructor.
                SpirometryResultDetailListElementViewModel? el = ResultDetailViewModel.Results.Find(el =>
                    el.Model.Id == 0 || el.Model.Id == Model.Id);
                if (el != null)
                {
                    el.IsBronchoChall = Model.IsBronchoChall(ResultsTableViewModel.TrialType);
                    el.IsPost = !Model.IsBronchoChall(ResultsTableViewModel.TrialType) && Model.IsPost(ResultsTableViewModel.TrialType);
                }
                // Enables the table buttons unconditionally, then rebuilds the table with the
                // spinner event raised first.
                TableButtonsEnabled = true;
                UpdateResultsTable();
                break;
            case DesertEvent.ResultsTableRefreshed:
                UpdateResultsTable();
                break;
            case DesertEvent.ChangeSpiroSessionToBroncoChall:
                IsBroncoChallSession = true;
                IsPreSession = false;
                IsPostSession = false;
                NotifyPropertyChanged(nameof(IsBroncoChallSession));
                break;
            // Clears every phase flag and marks the interruption, so GetBrushFromSessionType then
            // returns the primary brush.
            case DesertEvent.SessionInterruptedForPatientSafety:
                IsPreSession = false;
                IsPostSession = false;
                IsSessionInterruptedForPatientSafety = true;
                IsBroncoChallSession = false;
                break;
        }

        // Runs after every event, handled or not, because these four properties are computed
        // rather than stored.
        NotifyPropertyChanged(nameof(PrePostBrush));
        NotifyPropertyChanged(nameof(PrePostMouseOverBrush));
        NotifyPropertyChanged(nameof(BroncoChallMouseOverBrush));
        NotifyPropertyChanged(nameof(ShowBronchoChallengeChart));
    }

    /// <summary>
    /// Skipped while loading. Otherwise it awaits a reload and best-trial recalculation for this
    /// session's table type, then clears IsLoading.
    /// </summary>
    public SimpleCommand ResetBestTrialCommand => new SimpleCommand(async () =>
    {
        if (IsLoading) return;
        IsLoading = true;
        await SpirometryTableHelper.GetInstance(ResultsTableViewModel.TrialType).ReloadAndCalculateBest(Model.Id);
        IsLoading = false;
    });

    /// <summary>
    /// Only raises StartNewTest with true; IsLoading is set and cleared around that synchronous
    /// call.
    /// </summary>
    public SimpleCommand StartCommand => new SimpleCommand(() =>
    {
        if (IsLoading) return;
        IsLoading = true;
        AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.StartNewTest, true);
        IsLoading = false;
    });

    /// <summary>
    /// Declared async void, so callers continue before it finishes and cannot catch its exceptions.
    /// IsLoading stays set until its last line runs.
    /// </summary>
    private async void UpdateResultsTable(bool openLoadingSpinner = true)
    {
        if (openLoadingSpinner)
        {
            AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.IsSpirometryResultTableLoadingChanged, true);
        }
        // The new table model is created and mapped on thread-pool threads. The binding is
        // notified only after mapping has finished.
        ResultsTableViewModel = await Task.Run(() => GetTableViewModel(ResultsTableViewModel.TrialType));
        await Task.Run(() => MapperUtility.Map(Model, ResultsTableViewModel));
        NotifyPropertyChanged(nameof(ResultsTableViewModel));
        AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.ResultsTableUpdatedFinished, null);
        // The finished event goes out first, and the spinner-hide event follows 50 ms later.
        await Task.Delay(50);
        AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.IsSpirometryResultTableLoadingChanged, false);
        IsLoading = false;
    }

    private void StartLoadingSpinner()
    {
        IsLoading = true;
        AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.IsSpirometryResultTableLoadingChanged, true);
    }

    private ParametersTableViewModel GetTableViewModel(TrialTypeCode trialType)
    {
        // Throwing here makes the constructor fail for any trial type outside FVC, VC and MVV.
        return trialType switch
        {
            TrialTypeCode.FVC => new FvcTableViewModel(Model),
            TrialTypeCode.VC => new SvcTableViewModel(Model),
            TrialTypeCode.MVV => new MvvTableViewModel(Model),
            _ => throw new ArgumentException("Only spirometry trial types are allowed")
        };
    }

    private Brush GetBrushFromSessionType()
    {
        // Returns primary when pre or interrupted, secondary when post, and dark green otherwise
        // (bronchial challenge). Example: after SessionInterruptedForPatientSafety all phase flags
        // are false and the interrupted flag is true, giving primary.
        return IsPreSession || (!IsPreSession && IsSessionInterruptedForPatientSafety) ? ResourcesUtility.PrimaryBrush : (IsPostSession ? ResourcesUtility.SecondaryBrush : ResourcesUtility.DarkGreenAcceptabilityBrush);
    }

    #endregion
}
