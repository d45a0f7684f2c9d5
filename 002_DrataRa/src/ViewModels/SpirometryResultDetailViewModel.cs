using SyviVia.AdditionalModels;
using SyviVia.Enums;
using BradeRio;
using BradeRio.Extension;
using VeldaTia.Spirometry.Extensions;
using MileLix;
using IxvaNia.Models.V5;
using IxvaNia.V5;
using DrataRa.Enums;
using DrataRa.Helper.GlobalVariables;
using DrataRa.Helper.Utilities;
using DrataRa.Helpers;
using DrataRa.Helpers.Services;
using DrataRa.Interfaces.Models;
using DrataRa.Interfaces.Services;
using DrataRa.Interfaces.UnitsOfWork;
using DrataRa.Interfaces.Views;
using DrataRa.Properties;
using DrataRa.Services;
using DrataRa.Services.Activation;
using DrataRa.Services.ArtiQ01.Interfaces;
using DrataRa.Services.ArtiQ01.Responses;
using DrataRa.Services.Omnidoc.Interfaces;
using DrataRa.ViewModels.Prints;
using DrataRa.Views;
using DrataRa.Views.SpirometryExams.Results.Elements;
using System.Collections.ObjectModel;
using System.IO;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using System.Windows.Media;

namespace DrataRa.ViewModels
{
    /// <summary>
    /// Holds a `SessionSpiro` as its `Model` through the generic base, and uses both `Model` and
    /// `ResultSession`, which the queued constructor work sets to the same session.
    /// </summary>
    public class SpirometryResultDetailViewModel : DesertViewModel<SessionSpiro>
    {
        /// <summary>
        /// Used in `IsFirstLimitVariationReached` as `100 + FIRST_BC_TEST_MAX_VARIATION`, which
        /// gives a threshold of 60: the zero-dose challenge FEV1 must be below 60 % of the
        /// predicted value to trigger the step-1 warning.
        /// </summary>
        private const double FIRST_BC_TEST_MAX_VARIATION = -40;
        /// <summary>
        /// Signed limit passed to `IsFev1VariationGreaterThanLimit`: a computed variation of -25 is
        /// below -20 and counts as a positive fall, while -15 does not.
        /// </summary>
        private const double BC_TEST_MAX_FEV1_VARIATION = -20;
        /// <summary>
        /// Narrower limit used only once the agent dose limit is reached: a variation of -12 is
        /// below -10 and marks the last test positive, while -8 leads to the negative-session
        /// message.
        /// </summary>
        private const double BC_LAST_TEST_MAX_FEV1_VARIATION = -10;

        private readonly IAppConfiguration _appConfiguration;
        private readonly IValneviaMessageBox _valneviaMessageBox;
        private readonly ISecondOpinionUnitOfWork _secondOpinionUnitOfWork;
        private readonly IOutcomeService _outcomeService;
        private readonly IArtiQ01Service _artiQ01Service;
        private readonly IOmnidocService _omnidocService;

        private bool _isUserArtiQAuthenticated;
        /// <summary>
        /// One-shot flag set by the `SecondOpinionSending` event;
        /// `LoadSpirometryResultsFromDatabaseAsync` reads it to skip hiding the spinner once, then
        /// clears it.
        /// </summary>
        private bool _dontRemoveTheSpinner;
        private Brush _bcPanelBackgroundColor = ResourcesUtility.DarkGreenAcceptabilityBrush;
        private string _pc20AlertDescription = string.Empty;
        private string _pd20AlertDescription = string.Empty;
        private TrialTypeCode _trialType;
        private string _variationFromPreDescription = string.Empty;
        private string _variationFromLastBronchoDescription = string.Empty;
        private bool _isBcProvocationAlarm;
        private string _nbStepAndBcAgentDataText;
        private int _nbStep;
        private int _acceptableTrialsCountPre;
        private int _acceptableTrialsCountPost;
        private int _totalTrialsCountPre;
        /// <summary>
        /// Cache for `ArtiQQualityGrade`; null means "rebuild from the stored JSON on the next
        /// read", and `SaveJsonArtiQInfoResponses` resets it to null.
        /// </summary>
        private string _artiQQualityGrade;
        private int _totalTrialsCountPost;
        private string _bronchodilatorDescription = string.Empty;
        private string _soButtonText = AppResources3.SORequestTitle;
        private bool _isSOExpiring;
        private bool _isBronchoChallengeInfoVisible;
        private bool _soBadgeVisibility;
        private string _soStatusBadge = string.Empty;
        private bool _isArtiQClosedSession;
        private bool _isOmnidocClosedSession;

        /// <summary>
        /// Time of the last FVC trial, captured by `ObtainManeuverErrors` and shown by
        /// `OpenTrialTutorCommand`; it keeps its old value when no FVC trial exists.
        /// </summary>
        private DateTime _dateTime;

        /// <summary>
        /// Filled from a thread-pool task in `ObtainManeuverErrors`, so it can still be null when
        /// the tutor popup reads it.
        /// </summary>
        private List<FvcManeuverError> _errors;
        private int _maneuverErrorsCount;
        private bool isManeuverErrorsVisible;
        private int? postStepId;
        private List<SpirometryResultDetailListElementViewModel> _results;
        private SpirometryResultDetailListElementViewModel _currentResult;

        /// <summary>
        /// <c>Boolean</c> property to know if the current configuration allow to user to use ArtiQ
        /// </summary>
        public bool IsArtiQAvailableButNotEnabled { get; set; } = true;

        /// <summary>
        /// <c>Boolean</c> property to know if the current configuration allow to user to use ArtiQ
        /// </summary>
        public bool IsArtiQEnabled { get; set; } = true;

        /// <summary>
        /// Setup is split into two phases: the synchronous part resolves services, reads the
        /// version flags and subscribes to events, while the dispatcher-queued lambda does the
        /// model-dependent work. Until that lambda runs, `ResultSession` and
        /// `SelectedSessionDetails` are null, and members that read them depend on this order.
        /// </summary>
        public SpirometryResultDetailViewModel(SessionSpiro session, TrialTypeCode trialType) : base(session)
        {
            // Every service comes from the global injector rather than the constructor arguments,
            // so the caller only supplies the session and trial type.
            _appConfiguration = DrataRaDependencyInjector.Instance.Resolve<IAppConfiguration>();
            _valneviaMessageBox = DrataRaDependencyInjector.Instance.Resolve<IValneviaMessageBox>();
            _secondOpinionUnitOfWork = DrataRaDependencyInjector.Instance.Resolve<ISecondOpinionUnitOfWork>();
            _outcomeService = DrataRaDependencyInjector.Instance.Resolve<IOutcomeService>();
            _artiQ01Service = DrataRaDependencyInjector.Instance.Resolve<IArtiQ01Service>();
            _omnidocService = DrataRaDependencyInjector.Instance.Resolve<IOmnidocService>();

            // These assignments overwrite the `true` initial values of the two ArtiQ flags, so the
            // initializers only matter before the constructor body runs.
            IsArtiQAvailableButNotEnabled = VersionUtility.IsArtiQAvailable && !VersionUtility.IsArtiqEnabled;
            IsArtiQEnabled = VersionUtility.IsArtiqEnabled;
            IsOmnidocEnabled = VersionUtility.IsOmnidocEnabled;

            // `BeginInvoke` only queues the lambda, so `SubscribeToEvents` at the end of the
            // constructor runs first, and events can arrive before the fields below are assigned.
            Application.Current.Dispatcher.BeginInvoke(async () =>
            {
                if (IsArtiQEnabled)
                {
                    // The closed-session flag is read from the ArtiQ service by session id, so a
                    // session that was closed earlier reopens in the closed state. The two
                    // notifications then refresh bindings that may have read the grade and report
                    // before the service was queried.
                    IsArtiQClosedSession = _artiQ01Service.IsClosedSession(session.Id);

                    CreateArtiQFolderIfNotExist();

                    NotifyPropertyChanged(nameof(ArtiQQualityGrade));
                    NotifyPropertyChanged(nameof(ArtiQInterpretation));
                }

                if (IsOmnidocEnabled)
                {
                    IsOmnidocClosedSession = _omnidocService.IsClosedSession(session.Id);
                }

                // The second-opinion badge is only built for FVC sessions with at least one
                // undeleted trial, and only when `CultureConfiguration.IsInFrance()` is true.
                if (CultureConfiguration.IsInFrance() && (_trialType == TrialTypeCode.FVC) && Model.GetUndeletedTrials().Any())
                {
                    SecondOpinion so = _secondOpinionUnitOfWork.GetSecondOpinionBySessionId(this.Model.Id);

                    if (so != null)
                    {
                        SOBadgeVisibility = true;
                        SOButtonText = AppResources3.SOViewReport;
                        // Maps the request status to a badge text: `Stale` shares the pending
                        // text, and two pairs of statuses share a text each. Any status not listed
                        // throws `SwitchExpressionException`, which aborts the rest of the queued
                        // setup.
                        SOStatusBadge = so.Status switch
                        {
                            SecondOpinionRequestStatus.Pending => AppResources3.SOPendingBadge,
                            SecondOpinionRequestStatus.Listed or SecondOpinionRequestStatus.Assigned => AppResources3.SOReceivedBadge,
                            SecondOpinionRequestStatus.Treated => AppResources3.SOCompletedBadge,
                            SecondOpinionRequestStatus.Refused or SecondOpinionRequestStatus.Canceled => AppResources3.SOCanceledBadge,
                            SecondOpinionRequestStatus.Stale => AppResources3.SOPendingBadge,
                            _ => throw new SwitchExpressionException(so.Status)
                        };
                    }

                    // The returned task is not awaited, so the setup below continues while the
                    // account check runs; `IsSOExpiring` is set whenever that check completes.
                    SecondOpinionCheck();
                }

                // From here on `_trialType` and `ResultSession` hold the constructor arguments,
                // which `ObtainManeuverErrors` and the bronchial-challenge code rely on.
                _trialType = trialType;
                ResultSession = session;
                SelectedSessionDetails = new SelectedSpirometryResultDetailsViewModel(session, trialType);
                NotifyPropertyChanged(nameof(SelectedSessionDetails));
                ObtainManeuverErrors();
                Pc20AlertDescription = string.Empty;
                Pd20AlertDescription = string.Empty;
                VariationFromPreDescription = string.Empty;
                VariationFromLastBronchoDescription = string.Empty;
                // Passing `false` refreshes the challenge panel on open without showing any modal
                // message; later calls from `TrialSelectionChanged` use the default `true`.
                BronchoChallengeChecking(session, false);
            });
            SubscribeToEvents();
        }

        /// <summary>
        /// Mirrors `SubscribeToEvents` event for event and also releases the selected-details
        /// subscriptions. It disposes the second-opinion unit of work that
        /// `ManageSecondOpinionRequest` also uses, so call it only at teardown.
        /// </summary>
        internal void UnsubscribeFromEvents()
        {
            SelectedSessionDetails?.UnsubscribeFromEvents();
            AppEventsNotificationCenter<DesertEvent>.UnsubscribeToEvent(DesertEvent.TrialSelectionChanged, this);
            AppEventsNotificationCenter<DesertEvent>.UnsubscribeToEvent(DesertEvent.SessionDisableStatusChanged, this);
            AppEventsNotificationCenter<DesertEvent>.UnsubscribeToEvent(DesertEvent.TrialDisableStatusChanged, this);
            AppEventsNotificationCenter<DesertEvent>.UnsubscribeToEvent(DesertEvent.SecondOpinionSending, this);
            AppEventsNotificationCenter<DesertEvent>.UnsubscribeToEvent(DesertEvent.ComponentStatusChanged, this);
            AppEventsNotificationCenter<DesertEvent>.UnsubscribeToEvent(DesertEvent.SecondOpinionError, this);
            AppEventsNotificationCenter<DesertEvent>.UnsubscribeToEvent(DesertEvent.OmnidocHasToSendARequest, this);
            AppEventsNotificationCenter<DesertEvent>.UnsubscribeToEvent(DesertEvent.PatientSaved, this);
            AppEventsNotificationCenter<DesertEvent>.UnsubscribeToEvent(DesertEvent.ArtiQHasToSendARequest, this);
            _secondOpinionUnitOfWork?.Dispose();
        }

        #region Properties and Commands

        #region Properties

        /// <summary>
        /// Gets or sets the session to view in the current screen
        /// </summary>
        public SessionSpiro ResultSession { get; set; }

        /// <summary>
        /// Gets <c>Boolean</c> value that determines if the selected session is a Bronco Challenge session.
        /// </summary>
        public bool IsBroncoChallSession => ResultSession.GetEnabledAndUndeletedTrials().Any(t => t.PrePostTrial == PrePostTrialCode.BRCH);

        /// <summary>
        /// Gets <c>Boolean</c> value that determines if the ComboBox to select another session must be able to be manipulated by the user.
        /// </summary>
        public bool IsResultComboBoxEnabled => _appConfiguration.CanNavigateToAnotherSession;

        /// <summary>
        /// Gets the <c>SelectedSpirometryResultDetailsViewModel</c> instance to help to show in the View the selected espirometry results.
        /// </summary>
        public SelectedSpirometryResultDetailsViewModel SelectedSessionDetails { get; set; }

        /// <summary>
        /// Gets or sets the background color of the floating panel where the broncho challenge results are to be displayed.
        /// </summary>
        public Brush BcPanelBackgroundColor
        {
            get => _bcPanelBackgroundColor;
            private set => ChangeProperty(ref _bcPanelBackgroundColor, value);
        }

        /// <summary>
        /// Gets or sets <c>Boolean</c> value that determines if the current broncho challenge session has a provocation alarm.
        /// </summary>
        public bool IsBcProvocationAlarm
        {
            get => _isBcProvocationAlarm;
            private set => ChangeProperty(ref _isBcProvocationAlarm, value);
        }

        /// <summary>
        /// Get the <c>TrialTypeCode</c> associated to the current <c>Model</c>
        /// </summary>
        public TrialTypeCode TrialType => _trialType;


        /// <summary>
        /// Gets or sets the PC20 value description of the current session.
        /// </summary>
        public string Pc20AlertDescription
        {
            get => _pc20AlertDescription;
            set => ChangeProperty(ref _pc20AlertDescription, value);
        }

        /// <summary>
        /// Gets or sets the PD20 value description of the current session.
        /// </summary>
        public string Pd20AlertDescription
        {
            get => _pd20AlertDescription;
            set => ChangeProperty(ref _pd20AlertDescription, value);
        }

        /// <summary>
        /// Gets or sets the <c>String</c> value with the value of the variation from BC's pre FEV1 to current test FEV1.
        /// </summary>
        public string VariationFromPreDescription
        {
            get => _variationFromPreDescription;
            set => ChangeProperty(ref _variationFromPreDescription, value);
        }

        /// <summary>
        /// Gets or sets the <c>String</c> value with the value of the variation of the current BC test and the previous one.
        /// </summary>
        public string VariationFromLastBronchoDescription
        {
            get => _variationFromLastBronchoDescription;
            set => ChangeProperty(ref _variationFromLastBronchoDescription, value);
        }

        /// <summary>
        /// Gets or sets the <c>String</c> value with the description of the step and BC agent.
        /// </summary>
        public string NbStepAndBcAgentDataText
        {
            get => _nbStepAndBcAgentDataText;
            set => ChangeProperty(ref _nbStepAndBcAgentDataText, value);
        }

        /// <summary>
        /// Gets or sets <c>Int</c> with the steps performed in the session.
        /// </summary>
        public int NbStep
        {
            get => _nbStep;
            set => ChangeProperty(ref _nbStep, value);
        }

        /// <summary>
        /// Gets or sets <c>Int</c> with the acceptable PRE trials count.
        /// </summary>
        public int AcceptableTrialsCountPre
        {
            get => _acceptableTrialsCountPre;
            set => ChangeProperty(ref _acceptableTrialsCountPre, value);
        }

        /// <summary>
        /// Gets or sets <c>Int</c> with the acceptable POST trials count.
        /// </summary>
        public int AcceptableTrialsCountPost
        {
            get => _acceptableTrialsCountPost;
            set => ChangeProperty(ref _acceptableTrialsCountPost, value);
        }

        /// <summary>
        /// Gets or sets <c>Int</c> with the all PRE trials count.
        /// </summary>
        public int TotalTrialsCountPre
        {
            get => _totalTrialsCountPre;
            set
            {
                // Setting the count also notifies the three computed visibility properties that
                // depend on it, because they have no backing fields of their own to raise changes.
                ChangeProperty(ref _totalTrialsCountPre, value);
                NotifyPropertyChanged(nameof(AcceptableCountsVisiblePre));
                NotifyPropertyChanged(nameof(AcceptableCountsVisible));
                NotifyPropertyChanged(nameof(LastPartOfDetailsVisible));
            }
        }

        /// <summary>
        /// Gets the ArtiQ quality grades (FVC and FEV1) of the PRE and POST trials.
        /// </summary>
        public string ArtiQQualityGrade
        {
            get
            {
                // The string is built once from the stored pre and post QCG JSON. The order is pre
                // FVC, pre FEV1, post FVC, post FEV1, each grade missing becomes "-", so with only
                // a pre reply graded A and B the text is "A / B / - / -".
                if (_artiQQualityGrade == null)
                {
                    var sb = new StringBuilder();
                    var pre = HttpClientUtility.DeserializeResponse<ArtiQ01QCGResponse>(Model.ArtiQPreQcgJson);
                    sb.Append(pre?.SessionResult?.FvcGrade ?? "-");
                    sb.Append(" / ");
                    sb.Append(pre?.SessionResult?.Fev1Grade ?? "-");
                    sb.Append(" / ");
                    var ost = HttpClientUtility.DeserializeResponse<ArtiQ01QCGResponse>(Model.ArtiQPostQcgJson);
                    sb.Append(ost?.SessionResult?.FvcGrade ?? "-");
                    sb.Append(" / ");
                    sb.Append(ost?.SessionResult?.Fev1Grade ?? "-");
                    _artiQQualityGrade = sb.ToString();
                }
                return _artiQQualityGrade ?? "- / - / - / -";
            }
        }
        /// <summary>
        /// Passes the stored report text through unchanged; `SaveJsonArtiQInfoResponses` notifies
        /// this property after it updates the model.
        /// </summary>
        public string ArtiQInterpretation => Model.ArtiQInterpretationReport;

        /// <summary>
        /// Gets or sets <c>Int</c> with the all POST trials count.
        /// </summary>
        public int TotalTrialsCountPost
        {
            get => _totalTrialsCountPost;
            set
            {
                ChangeProperty(ref _totalTrialsCountPost, value);
                NotifyPropertyChanged(nameof(AcceptableCountsVisiblePost));
                NotifyPropertyChanged(nameof(AcceptableCountsVisible));
                NotifyPropertyChanged(nameof(LastPartOfDetailsVisible));
            }
        }

        /// <summary>
        /// Gets or sets <c>Boolean</c> value that determines if the panel with acceptable and otal counts for PRE trials is visible.
        /// </summary>
        public bool AcceptableCountsVisiblePre => TotalTrialsCountPre != 0 && TrialType != TrialTypeCode.Oximetry;

        /// <summary>
        /// Gets or sets <c>Boolean</c> value that determines if the panel with acceptable and otal counts for POST trials is visible.
        /// </summary>
        public bool AcceptableCountsVisiblePost => TotalTrialsCountPost != 0 && TrialType != TrialTypeCode.Oximetry;

        /// <summary>
        /// Get or sets <c>Boolean</c> value that determines if the panel with PRE or POST counts for acceptable and total trials is visible.
        /// </summary>
        public bool AcceptableCountsVisible => AcceptableCountsVisiblePre || AcceptableCountsVisiblePost;

        /// <summary>
        /// Gets or sets <c>Boolean</c> value that determines if the tutor description button is visible
        /// </summary>
        public bool IsTutorVisible => !IsAnAts2021SessionInterpretation() && _trialType == TrialTypeCode.FVC && Model.PhysiopatologicalCondition != FVCPhysiopatologicalCondition.Unavaiable;

        /// <summary>
        /// Gets or sets <c>Boolean</c> value that determines if the aplication is running in PLATINUM version
        /// </summary>
        public static bool IsPlatinumVersion => VersionUtility.IsPlatinumVersion;

        /// <summary>
        /// Gets or sets <c>Boolean</c> value that determines if the panel for last part of details is visible
        /// </summary>
        public bool LastPartOfDetailsVisible => TotalTrialsCountPre + TotalTrialsCountPost > 0;

        /// <summary>
        /// Gets or sets <c>Boolean</c> value that determines if the other infomation button is visible
        /// </summary>
        public bool IsOtherInfoVisible => Model.GetUndeletedTrials().Any();

        /// <summary>
        /// Gets or sets <c>Boolean</c> value that determines if the second opinion buttom is visible
        /// </summary>
        public bool SecondOpinionVisible => Model.GetUndeletedTrials().Any() && CultureConfiguration.IsInFrance();

        /// <summary>
        /// Set by `SecondOpinionCheck` from the shared second-opinion account state rather than
        /// from this session.
        /// </summary>
        public bool IsSOExpiring
        {
            get => _isSOExpiring;
            set => ChangeProperty(ref _isSOExpiring, value);
        }

        public bool IsBronchoChallengeInfoVisible
        {
            get => _isBronchoChallengeInfoVisible;
            set => ChangeProperty(ref _isBronchoChallengeInfoVisible, value);
        }

        public bool SOBadgeVisibility
        {
            get => _soBadgeVisibility;
            set => ChangeProperty(ref _soBadgeVisibility, value);
        }
        public string SOButtonText
        {
            get => _soButtonText;
            set => ChangeProperty(ref _soButtonText, value);
        }
        public string SOStatusBadge
        {
            get => _soStatusBadge;
            set => ChangeProperty(ref _soStatusBadge, value);
        }

        public bool IsPlatinumEnabled => VersionUtility.IsPlatinumVersion;

        public bool IsArtiQClosedSession
        {
            get => _isArtiQClosedSession;
            set => ChangeProperty(ref _isArtiQClosedSession, value);
        }

        public bool IsOmnidocEnabled { get; set; }

        public bool IsOmnidocClosedSession
        {
            get => _isOmnidocClosedSession;
            set => ChangeProperty(ref _isOmnidocClosedSession, value);
        }

        /// <summary>
        /// The setter chains into `ManeuverErrorsCount`, which in turn sets
        /// `IsManeuverErrorsVisible`, so assigning null resets the count to 0.
        /// </summary>
        private List<FvcManeuverError> Errors
        {
            get => _errors;
            set
            {
                _errors = value;
                ManeuverErrorsCount = value?.Count ?? 0;
            }
        }

        /// <summary>
        /// Any non-zero count sets the visibility flag to true and zero sets it to false. Because
        /// `Errors` is assigned from a background task, this notification is raised from that task.
        /// </summary>
        public int ManeuverErrorsCount
        {
            get => _maneuverErrorsCount;
            set
            {
                ChangeProperty(ref _maneuverErrorsCount, value);
                IsManeuverErrorsVisible = (value != 0);
            }
        }

        public bool IsManeuverErrorsVisible
        {
            get => false;
            set => ChangeProperty(ref isManeuverErrorsVisible, value);
        }

        /// <summary>
        /// Passed to `MedicineManagementPopup` by `ChangeBronchodilatorCommand`; null is allowed by
        /// its type.
        /// </summary>
        public int? PostStepId
        {
            get => postStepId;
            set => ChangeProperty(ref postStepId, value);
        }

        #region delete
        /// <summary>
        /// Null, empty or whitespace values are ignored, so once the description has been set it
        /// can never be cleared through this setter.
        /// </summary>
        public string BronchodilatorDescription
        {
            get => _bronchodilatorDescription;
            set
            {
                if (!string.IsNullOrWhiteSpace(value))
                    ChangeProperty(ref _bronchodilatorDescription, value);
            }
        }

        public List<SpirometryResultDetailListElementViewModel> Results
        {
            // The first read returns an empty list at once and queues
            // `LoadSpirometryResultsFromDatabaseAsync` on the dispatcher, which fills the same
            // list instance and raises the change notification afterwards.
            get
            {
                if (_results == null)
                {
                    _results = new List<SpirometryResultDetailListElementViewModel>();
                    Application.Current.Dispatcher.InvokeAsync(LoadSpirometryResultsFromDatabaseAsync);
                }
                return _results;
            }
            set => ChangeProperty(ref _results, value);
        }
        #endregion delete
        public SpirometryResultDetailListElementViewModel CurrentResult
        {
            get
            {
                // The lazy lookup matches by reference to `Model`, whereas the load method matches
                // by `Id`; when the load completes it assigns `_currentResult` itself.
                if (_currentResult == null && _results.Count > 0)
                    _currentResult = _results.SingleOrDefault(r => ReferenceEquals(r.Model, Model));
                return _currentResult;
            }
            set
            {
                // The setter never stores the value. Choosing a different session publishes it
                // through `SelectedPatientUtility` and two events, while choosing the current
                // session or null does nothing.
                if ((value != null) && value.Model.Id != Model.Id)
                {
                    SelectedPatientUtility.CurrentSelectedSession = value.Model;
                    AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.SelectedSessionChanged, value.Model.Id);
                    AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.RefreshPatientAndSessionsInformation);
                }
            }
        }
        #endregion Properties

        #region Commands

        /// <summary>
        /// Each command property is expression-bodied, so every read creates a new `SimpleCommand`
        /// instance.
        /// </summary>
        public SimpleCommand OtherInfoCommand => new(() =>
        {
            PopupUtility.ShowNewPopup(new OtherInfoPopup(Model), PopupType.OTHER_INFO_POPUP);
        });

        public SimpleCommand OpenSOInfoPopup => new(() =>
        {
            PopupUtility.ShowNewPopup(new SecondOpinionInfoPopup(), PopupType.GENERAL_POPUP);
        });
        public SimpleCommand OpenSOExpiringPopup => new(() =>
        {
            PopupUtility.ShowNewPopup(new SecondOpinionExpiringPopup(), PopupType.GENERAL_POPUP);
        });

        /// <summary>
        /// The spinner event is sent before the work and again afterwards. Since the catch only
        /// logs the exception, the closing `false` event is sent even when the request fails.
        /// </summary>
        public SimpleCommand SecondOpinionRequest => new(async () =>
        {
            AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.SpirometryProcessStarted, true);
            try
            {
                await ManageSecondOpinionRequest().ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                SeltaVel.ValneviaLogger.WriteErrorLog(ex);
            }
            AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.SpirometryProcessStarted, false);
        });

        /// <summary>
        /// Non-platinum builds get the purchase popup and stop. Otherwise the tutor popup receives
        /// the pathology condition and whether the FVC session is a post session.
        /// </summary>
        public SimpleCommand TutorCommand => new(() =>
        {
            if (!VersionUtility.IsPlatinumVersion)
            {
                AdvertisementService.ShowPopupToBuyPlatinum();
                return;
            }

            var selectedSessionIsPost = Model.IsPost(TrialTypeCode.FVC);
            PopupUtility.ShowNewPopup(new SessionTutorDetailPopup(Model.PhysiopatologicalCondition, selectedSessionIsPost), PopupType.TUTOR_POPUP);
        });

        /// <summary>
        /// Uses whatever `ObtainManeuverErrors` last produced; if its background task has not
        /// finished, the popup receives null errors. The time is formatted with the UI culture's
        /// long time pattern.
        /// </summary>
        public SimpleCommand OpenTrialTutorCommand => new(() =>
        {
            ManeuverErrorListViewModel viewModel = new()
            {
                Errors = Errors,
                TrialTime = _dateTime.ToString(
                    CultureInfo.CurrentUICulture.DateTimeFormat.LongTimePattern)
            };

            PopupUtility.ShowNewPopup(new TrialTutorPopup() { DataContext = viewModel }, PopupType.NEW_PATIENT_POPUP);
        });

        public SimpleCommand ChangeBronchodilatorCommand => new(() =>
        {
            PopupUtility.ShowNewPopup(new MedicineManagementPopup(PostStepId, false), PopupType.MEDICINE_MANAGEMENT_POPUP);
        });
        #endregion Commands

        #region ArtiQ commands

        /// <summary>
        /// These three commands only open the consent popup. The requests themselves start when
        /// `ArtiQHasToSendARequest` arrives in `OnEventChanged` carrying the matching
        /// `ArtiQSendingSessionType`.
        /// </summary>
        public SimpleCommand ArtiQQualityCommand => new(() =>
        {
            ArtiQAskForConsent(ArtiQSendingSessionType.Qcg);
        });
        public SimpleCommand ArtiQInterpretationCommand => new(() =>
        {
            ArtiQAskForConsent(ArtiQSendingSessionType.Interpretation);
        });

        public SimpleCommand ArtiQEndSessionCommand => new(() =>
        {
            ArtiQAskForConsent(ArtiQSendingSessionType.CompleteSession);
        });

        public SimpleCommand ViewArtiQQualityGradeCommand => new(ViewQualityGrade);

        #endregion ArtiQ commands

        #region ArtiQ anccessory commands

        public SimpleCommand ShowArtiQInfoCommand => new(() =>
        {
            PopupUtility.ShowNewPopup(new ArtiQDisclaimerUserControl(), PopupType.GENERAL_POPUP);
        });

        /// <summary>
        /// Pushes the grade control for `Model`, where the other previews use `ShowNewPopup`.
        /// </summary>
        private void ViewQualityGrade()
            => PopupUtility.PushPopup(new QualityGradeUserControl(Model, true), PopupType.CENTER_WINDOW);

        /// <summary>
        /// A null argument leaves the matching model field unchanged, so callers can update one
        /// slot at a time. An unsuccessful result is rethrown into the local catch and shown as an
        /// error, and in that case the model and cache stay untouched.
        /// </summary>
        private async Task SaveJsonArtiQInfoResponses(string preJsonResponse, string postJsonResponse, string interpretationReport)
        {
            try
            {
                using var unitOfWork = DrataRaDependencyInjector.Instance.Resolve<ISessionUnitOfWork>();
                var result = await unitOfWork.UpdateArtiQInfoAsync(ResultSession.Id, preJsonResponse, postJsonResponse, interpretationReport);
                if (!result.IsSuccessful)
                    throw result.Exception;
                if (preJsonResponse != null) Model.ArtiQPreQcgJson = preJsonResponse;
                if (postJsonResponse != null) Model.ArtiQPostQcgJson = postJsonResponse;
                if (interpretationReport != null) Model.ArtiQInterpretationReport = interpretationReport;
                // Clearing the cache before the notification makes the next read of
                // `ArtiQQualityGrade` rebuild the text from the updated JSON.
                _artiQQualityGrade = null;
                NotifyPropertyChanged(nameof(ArtiQQualityGrade));
                NotifyPropertyChanged(nameof(ArtiQInterpretation));
            }
            catch (Exception exc)
            {
                ValneviaMessageBox.Instance.ShowErrorMessage(exc.Message);
            }
        }

        /// <summary>
        /// Previews only the pre-bronchodilator quality PDF. If the file is absent, the message
        /// points the user to the end-session action, which regenerates every ArtiQ file.
        /// </summary>
        public SimpleCommand ArtiQQualityPdfCommand => new(() =>
        {
            string fileName = _artiQ01Service.GetArtiQFileNameByFileType(ResultSession.Id, ArtiQ01RequestType.QualityPre);
            if (File.Exists(fileName))
                ShowPdfFile(fileName);
            else
                ValneviaMessageBox.Instance.ShowErrorMessage($"{AppResources4.FileNotFoundToRicreateClickOn} '{AppResources4.ArtiQEndSession}'");
        });

        /// <summary>
        /// Opens the file for reading and hands the stream to the preview view model as its direct
        /// file; the stream is not closed here. `File.OpenRead` throws if the file is missing or
        /// locked, so callers check `File.Exists` first.
        /// </summary>
        private void ShowPdfFile(string fileName)
        {
            var filestream = File.OpenRead(fileName);

            var previewer = new PrintPreviewPopup
            {
                DataContext = new SessionPrintPreviewViewModel
                {
                    ItemsToPrint = [],
                    IsCustomizationPanelVisible = false,
                    IsDicomExportVisible = false,
                    DirectFileToPrint = filestream,
                    IsExportTypesVisible = false
                }
            };
            previewer.Show();
        }

        public SimpleCommand ArtiQInterpretationPdfCommand => new(() =>
        {
            string fileName = _artiQ01Service.GetArtiQFileNameByFileType(ResultSession.Id, ArtiQ01RequestType.Interpretation);
            if (File.Exists(fileName))
                ShowPdfFile(fileName);
            else
                ValneviaMessageBox.Instance.ShowErrorMessage($"{AppResources4.FileNotFoundToRicreateClickOn} '{AppResources4.ArtiQEndSession}'");
        });

        /// <summary>
        /// Reuses the end-session command, so the complete-PDF button goes through the same consent
        /// step and full regeneration.
        /// </summary>
        public SimpleCommand ArtiQCompletePdfCommand => ArtiQEndSessionCommand;

        public SimpleCommand ArtiQSubscribeCommand => new(ArtiQSubscribeService);
        public SimpleCommand SendOmnidocRequestCommand => new(SendSessionToOmnidocAsync);
        public SimpleCommand OpenOmnidocSessionCommand => new(OpenOmnidocSession);

        #endregion ArtiQ anccessory commands

        #endregion Commands

        #region Methods

        /// <summary>
        /// The base handler runs first, then one branch per subscribed event. Trial selection
        /// re-runs the challenge check with warnings enabled, refreshes four computed properties,
        /// recomputes maneuver errors and may show the grade-A message.
        /// </summary>
        public override void OnEventChanged(DesertEvent appEvent, object parameter)
        {
            base.OnEventChanged(appEvent, parameter);
            switch (appEvent)
            {
                case DesertEvent.TrialSelectionChanged:
                    BronchoChallengeChecking(ResultSession);
                    NotifyPropertyChanged(nameof(IsTutorVisible));
                    NotifyPropertyChanged(nameof(IsOtherInfoVisible));
                    NotifyPropertyChanged(nameof(SecondOpinionVisible));
                    NotifyPropertyChanged(nameof(IsBroncoChallSession));
                    ObtainManeuverErrors();
                    ShowEndOfSessionIfQualityGradesAreA();
                    break;
                // A disable-status change may have removed the last post trial, so the stale post
                // quality PDF is deleted before the errors are recomputed.
                case DesertEvent.TrialDisableStatusChanged:
                    DeleteArtiQPostPdf();
                    ObtainManeuverErrors();
                    break;
                case DesertEvent.SessionDisableStatusChanged:
                    ObtainManeuverErrors();
                    break;
                case DesertEvent.ComponentStatusChanged:
                    NotifyPropertyChanged(nameof(IsPlatinumVersion));
                    break;
                case DesertEvent.SecondOpinionError:
                    SOStatusBadge = AppResources3.SOPendingBadge;
                    SOBadgeVisibility = true;
                    SOButtonText = AppResources3.SOViewReport;
                    break;
                case DesertEvent.SecondOpinionSending:
                    // Only sets the one-shot flag; the spinner stays up through the next results
                    // load.
                    _dontRemoveTheSpinner = true;
                    break;
                case DesertEvent.OmnidocHasToSendARequest:
                    // The parameter must be an `OmnidocCreateSessionResponse`; any other non-null
                    // type throws `InvalidCastException` here.
                    OmnidocRequestSent((OmnidocCreateSessionResponse)parameter);
                    break;
                case DesertEvent.PatientSaved:
                    // Copies height and weight from the globally selected patient into this
                    // session's patient details, so later ArtiQ requests built from
                    // `ResultSession` use the saved values.
                    ResultSession.PatientDetails.Height = SelectedPatientUtility.CurrentSelectedPatient.Height;
                    ResultSession.PatientDetails.Weight = SelectedPatientUtility.CurrentSelectedPatient.Weight;
                    break;
                case DesertEvent.ArtiQHasToSendARequest:
                    // The parameter is unboxed to `ArtiQSendingSessionType`. Each request is
                    // queued on the dispatcher rather than awaited, so this handler returns before
                    // the request starts; other values are ignored.
                    switch ((ArtiQSendingSessionType)parameter)
                    {
                        case ArtiQSendingSessionType.Qcg:
                            Application.Current.Dispatcher.BeginInvoke(ArtiQSendQcgCheck);
                            break;
                        case ArtiQSendingSessionType.Interpretation:
                            Application.Current.Dispatcher.BeginInvoke(ArtiQSendInterpretationCheck);
                            break;
                        case ArtiQSendingSessionType.CompleteSession:
                            Application.Current.Dispatcher.BeginInvoke(ArtiQSendCompleteSession);
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// The remote account status is refreshed at most once per calendar day: only when no check
        /// date is stored or the stored date is before today. Afterwards the expiry flag is always
        /// re-read from the shared state.
        /// </summary>
        public async Task SecondOpinionCheck()
        {
            if (SecondOpinionVariables.SecondOpinionCheckDate == null || SecondOpinionVariables.SecondOpinionCheckDate < DateTime.Today)
            {
                await SecondOpinionVariables.CheckSecondOpinionAccountStatus().ConfigureAwait(true);
            }
            IsSOExpiring = SecondOpinionVariables.IsSOExpiring();
        }
        #endregion Methods

        #region Events

        /// <summary>
        /// Registers this instance for nine events; `UnsubscribeFromEvents` must remove the same
        /// set, otherwise the notification center keeps calling a discarded view model.
        /// </summary>
        private void SubscribeToEvents()
        {
            AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.TrialSelectionChanged, this);
            AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.TrialDisableStatusChanged, this);
            AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.SessionDisableStatusChanged, this);
            AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.ComponentStatusChanged, this);
            AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.SecondOpinionSending, this);
            AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.SecondOpinionError, this);
            AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.OmnidocHasToSendARequest, this);
            AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.PatientSaved, this);
            AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.ArtiQHasToSendARequest, this);
        }

        #endregion Events


        /// <summary>
        /// Recomputes the whole challenge panel from the session's enabled, undeleted trials. The
        /// panel is hidden first and only shown when the latest challenge trial uses methacholine;
        /// the remaining steps fill the step text, the FEV1 variations, the colour and, optionally,
        /// modal messages.
        /// </summary>
        private void BronchoChallengeChecking(SessionSpiro session, bool showWarningMessages = true)
        {
            IsBronchoChallengeInfoVisible = false;

            if (!IsBroncoChallengeSession(session))
                return;

            // When the most recent trial of any kind is a post trial, the session has moved past
            // the challenge, so all warning popups are suppressed even if the caller asked for
            // them.
            var lasTrialTested = session
                                    .GetEnabledAndUndeletedTrials()
                                    .MaxBy(t => t.DateAndTime);
            if (lasTrialTested?.PrePostTrial == PrePostTrialCode.Post) showWarningMessages = false;

            // The step-1 warning is only checked while at most one challenge trial exists; see
            // `IsFirstLimitVariationReached`.
            if (showWarningMessages && IsFirstLimitVariationReached(session))
            {
                DrataRa.Views.ValneviaMessageBox.Instance.ShowModal(AppResources4.BroncoChallengeStep1Fev1Fall);
            }

            // Despite its name, this picks the most recent challenge trial by time rather than by
            // any quality ranking.
            var bestBcTest = session
                                .GetEnabledAndUndeletedTrials()
                                .Where(t => t.PrePostTrial == PrePostTrialCode.BRCH)
                                .MaxBy(t => t.DateAndTime);

            // A null trial, a null agent or a non-methacholine agent all end here, leaving the
            // panel hidden.
            if (bestBcTest?.BcAgent?.IsMethacoline != true)
            {
                return;
            }

            // From this point the panel stays visible even when a later step returns early; the
            // PC20 and PD20 texts start as "-" until `CalculateProvocationValues` fills them.
            IsBronchoChallengeInfoVisible = true;
            Pc20AlertDescription = "-";
            Pd20AlertDescription = "-";
            var bcStepsCount = session
                .GetEnabledAndUndeletedTrials()
                .Count(t => t.PrePostTrial == PrePostTrialCode.BRCH);
            // The step number shown is the count of enabled challenge trials, so disabling one
            // renumbers the current step.
            SetStepAndBcAgentDataText(bestBcTest, bcStepsCount);

            // The pre trial with the lowest `BestOrder` is the reference; without any pre trial
            // the variations and colour are left as they were.
            var bestPreTest = session
                                 .GetEnabledAndUndeletedTrials()
                                 .Where(t => t.PrePostTrial == PrePostTrialCode.Pre)
                                 .MinBy(t => t.BestOrder);

            if (bestPreTest == null) return;

            // Green is reset before the limit checks so that a later check can switch it to red,
            // while a session within the limits ends up green.
            BcPanelBackgroundColor = ResourcesUtility.DarkGreenAcceptabilityBrush;
            var testFev1 = bestBcTest.GetParamaterMeasuredValue(ParameterCode.FEV1);
            VariationFromPreDescription = GetVariationFromPreFev1(bestPreTest, bestBcTest);
            VariationFromLastBronchoDescription = GetLastBcVariation(session, testFev1);

            // The -20 limit is checked first. When it is crossed, the provocation values are
            // computed and the panel is forced red, overriding the colour
            // `CalculateProvocationValues` may have chosen.
            if (IsFev1VariationGreaterThanLimit(session, BC_TEST_MAX_FEV1_VARIATION))
            {
                CalculateProvocationValues(session);
                BcPanelBackgroundColor = ResourcesUtility.FirstRedBrush;

                if (showWarningMessages)
                {
                    ValneviaMessageBox.Instance.ShowModal(AppResources4.BroncoChallangeMaxVariationReached);
                }
            }
            else if (IsReachedTheBcAgentLimit(bestBcTest))
            {
                // Only reached when the -20 limit was not crossed but the agent's dose limit has
                // been: crossing the narrower -10 limit marks the last test positive, otherwise
                // the session is reported negative.
                if (IsFev1VariationGreaterThanLimit(session, BC_LAST_TEST_MAX_FEV1_VARIATION))
                {
                    BcPanelBackgroundColor = ResourcesUtility.FirstRedBrush;

                    if (showWarningMessages)
                    {
                        ValneviaMessageBox.Instance.ShowModal(AppResources4.PositiveLastBroncoChallangeTest);
                    }
                }
                else if (showWarningMessages)
                {
                    ValneviaMessageBox.Instance.ShowInfoMessage(AppResources4.NegativeBronchoChallengeSession);
                }
            }
        }

        #region Bronco Challenge private methods

        /// <summary>
        /// True when any enabled, undeleted trial is a challenge trial; it repeats the
        /// `IsBroncoChallSession` property but takes the session as an argument.
        /// </summary>
        private bool IsBroncoChallengeSession(SessionSpiro session) => session
                                                                        .GetEnabledAndUndeletedTrials()
                                                                        .Any(t => t.PrePostTrial == PrePostTrialCode.BRCH);

        /// <summary>
        /// Missing agent, dosage or unit parts become empty strings. With three steps the text is
        /// the step prefix followed by "3 : " and the agent, the dosage with four decimals and the
        /// unit, separated by spaces.
        /// </summary>
        private void SetStepAndBcAgentDataText(TrialSpiro trial, int testsPerformed)
        {
            string bcAgentDescription = trial?.BcAgent?.Description ?? "", bcAgentDosage = trial?.BcAgentDosage?.ToString("N4") ?? "", dosageUnit = trial?.DosageMeasureUnit?.Description ?? "";
            NbStepAndBcAgentDataText = AppResources4.stepBRCH + testsPerformed + " : " + bcAgentDescription + " " + bcAgentDosage + " " + dosageUnit;
        }

        /// <summary>
        /// Returns the absolute FEV1 change and the percent fall. With a pre FEV1 of 3.0 and a
        /// current FEV1 of 2.4, the change is -0.6 and the fall is 100 - 80 = 20, giving "-0.6 L
        /// (20%)" (number format depends on the culture).
        /// </summary>
        private string GetVariationFromPreFev1(TrialSpiro preTest, TrialSpiro currentTest)
        {
            var baseFev1 = preTest.GetParamaterMeasuredValue(ParameterCode.FEV1);
            var currentFev1 = currentTest.GetParamaterMeasuredValue(ParameterCode.FEV1);
            var fev1Variation = currentFev1 - baseFev1;
            var errorPercentageVariation = 100 - (currentFev1 * 100 / baseFev1);
            return fev1Variation.ToString("N1") + " L (" + errorPercentageVariation.ToString("N0") + "%)";
        }

        /// <summary>
        /// Compares the given FEV1 with the second most recent challenge trial, since index 0 after
        /// the descending sort is the latest one, whose FEV1 the caller passes in. With fewer than
        /// two challenge trials it returns an empty string.
        /// </summary>
        private string GetLastBcVariation(SessionSpiro session, double trialFev1)
        {
            var bcTrials = session
                .GetEnabledAndUndeletedTrials()
                .Where(t => t.PrePostTrial == PrePostTrialCode.BRCH)
                .OrderByDescending(t => t.DateAndTime)
                .ToArray();

            if (bcTrials.Count() <= 1) return string.Empty;

            // Example: a current FEV1 of 2.0 and a previous FEV1 of 2.5 give "-0.5 L(20%)".
            var prevFev1 = bcTrials[1].GetParamaterMeasuredValue(ParameterCode.FEV1);
            var fev1Variation = trialFev1 - prevFev1;
            var errorPercentageVariation = 100 - (trialFev1 * 100 / prevFev1);
            return fev1Variation.ToString("N1") + " L(" + errorPercentageVariation.ToString("N0") + "%)";
        }

        /// <summary>
        /// When `BcAgent` is null, the lifted comparison with a null limit is false, so the limit
        /// counts as not reached.
        /// </summary>
        private bool IsReachedTheBcAgentLimit(TrialSpiro trial) => trial.BcAgentConcentration >= trial.BcAgent?.DosageLimit;

        /// <summary>
        /// Combines the best pre FEV1, the FEV1 of the zero-dose challenge trial (if any) and the
        /// FEV1 of the last challenge trial in list order through `GetFev1FallSignedValue`. It
        /// returns true only when that signed value is strictly below the given negative limit.
        /// </summary>
        private bool IsFev1VariationGreaterThanLimit(SessionSpiro session, double maxVariationAllowed)
        {
            var bcTrials = session
                .GetEnabledAndUndeletedTrials()
                .Where(t => t.PrePostTrial == PrePostTrialCode.BRCH)
                .ToList();

            // With no challenge trials there is nothing to compare, so the limit is never reported
            // as crossed.
            if (bcTrials.Count == 0) return false;

            // `Single` on the parameters throws if a pre trial has no FEV1 parameter or more than
            // one; without any pre trial, `FirstOrDefault` yields the default value.
            var preFev1 = session
                .GetEnabledAndUndeletedTrials()
                .Where(t => t.PrePostTrial == PrePostTrialCode.Pre)
                .OrderBy(t => t.BestOrder)
                .Select(t => t.Parameters.Single(p => p.Code == ParameterCode.FEV1).MeasuredValue)
                .FirstOrDefault();
            var bcFev1 = bcTrials.Last().GetParamaterMeasuredValue(ParameterCode.FEV1);
            // `SingleOrDefault` throws when more than one challenge trial has a zero dosage; with
            // none, `preBcFev1` stays null.
            var baseTest = bcTrials.SingleOrDefault(t => t.BcAgentDosage == 0);
            double? preBcFev1 = baseTest?.GetParamaterMeasuredValue(ParameterCode.FEV1);
            double variation = preFev1.GetFev1FallSignedValue(preBcFev1, bcFev1);

            return variation < maxVariationAllowed;
        }

        /// <summary>
        /// Relates the zero-dose challenge FEV1 to the predicted value of the `FVC` entry. Example:
        /// a baseline of 1.5 and a predicted 3.0 give 50, which is below 60, so the warning fires.
        /// </summary>
        private bool IsFirstLimitVariationReached(SessionSpiro session)
        {
            var enabledTrials = session.GetEnabledAndUndeletedTrials();
            // Once a second challenge trial exists, the first-step check no longer applies.
            if (enabledTrials.Count(t => t.PrePostTrial == PrePostTrialCode.BRCH) > 1) return false;
            var predFev1 = session.SpirometryDetails
                .BestAndPredictedValues
                .Find(p => p.Code == ParameterCode.FVC)
                ?
                .PredictedValue ?? 0;

            // A missing predicted entry yields 0, and the double division then gives infinity or
            // NaN, so the comparison is false for any non-negative baseline. A missing zero-dose
            // trial gives a baseline of 0.
            return enabledTrials
                        .Where(t => t.PrePostTrial == PrePostTrialCode.BRCH && t.BcAgentDosage == 0)
                        .Select(t => t.Parameters.Single(p => p.Code == ParameterCode.FEV1).MeasuredValue)
                        .FirstOrDefault() * 100 / predFev1 < 100 + FIRST_BC_TEST_MAX_VARIATION;
        }

        /// <summary>
        /// Both descriptions are always written, with "-" for a missing value. The alarm flag and
        /// colour change only when both PC20 and PD20 exist; otherwise they keep their previous
        /// values.
        /// </summary>
        private void CalculateProvocationValues(SessionSpiro session)
        {
            double? pd20 = session.GetPd20Value();
            double? pc20 = session.GetPc20Value();

            Pc20AlertDescription = pc20?.ToString("N2") ?? "-";
            Pd20AlertDescription = pd20?.ToString("N2") ?? "-";

            if (pc20 == null || pd20 == null) return;

            IsBcProvocationAlarm = SessionExtensions.IsProvocationValuesUnderLimit(pc20.Value, pd20.Value);
            BcPanelBackgroundColor = IsBcProvocationAlarm ? ResourcesUtility.FirstRedBrush : ResourcesUtility.DarkGreenAcceptabilityBrush;
        }

        #endregion Bronco Challenge private methods

        #region ArtiQ services methods

        /// <summary>
        /// Resolves a second service instance from the injector instead of using `_artiQ01Service`;
        /// the folder has to exist before any ArtiQ PDF is written into it.
        /// </summary>
        private void CreateArtiQFolderIfNotExist()
        {
            var artiQService = DrataRaDependencyInjector.Instance.Resolve<IArtiQ01Service>();
            artiQService.CreateArtiQFolderIfNotExist();
        }

        /// <summary>
        /// Returns a tuple in which callers test only `errors`: on success it holds the written
        /// file path and the raw JSON, on a service error or a failed decode or write it holds only
        /// the message. Exceptions thrown by the service call itself are outside the try and reach
        /// the caller.
        /// </summary>
        private async Task<(string fileName, string jsonResponse, string errors)> GetQcgResponseFromArtiqAsync(bool isPostSession)
        {
            ArtiqQcgResponse artiQResponse;
            if (isPostSession)
                artiQResponse = await _artiQ01Service.SendQcgPostRequestAsync(ResultSession);
            else
                artiQResponse = await _artiQ01Service.SendQcgPreRequestAsync(ResultSession);

            string pdf;
            // A non-null `Errors` from the service skips writing, so an older PDF at the target
            // path stays in place.
            if (artiQResponse.Errors == null)
                pdf = artiQResponse.Pdf;
            else
                return (null, null, artiQResponse.Errors);

            // `Convert.FromBase64String` throws `FormatException` on malformed or null input; that
            // and any file-write failure are turned into the error text.
            try
            {
                var pdfBytes = Convert.FromBase64String(pdf);

                ArtiQ01RequestType artiQFileType = isPostSession ? ArtiQ01RequestType.QualityPost : ArtiQ01RequestType.QualityPre;
                var fileName = _artiQ01Service.GetArtiQFileNameByFileType(ResultSession.Id, artiQFileType);
                await File.WriteAllBytesAsync(fileName, pdfBytes);
                return (fileName, artiQResponse.JsonResponse, null);
            }
            catch (Exception ex)
            {
                return (null, null, ex.Message);
            }
        }

        /// <summary>
        /// Same contract as the QCG variant, but the second tuple item is the interpretation report
        /// text rather than JSON, and only one file type is written.
        /// </summary>
        private async Task<(string fileName, string jsonResponse, string errors)> GetInterpretationPdfFromArtiqAsync()
        {
            ArtiqInterpretationResponse artiQInterpretationResponse = await _artiQ01Service.SendInterpretationRequestAsync(ResultSession);
            string pdf;
            if (artiQInterpretationResponse.Errors == null)
                pdf = artiQInterpretationResponse.Pdf;
            else
                return (null, null, artiQInterpretationResponse.Errors);

            try
            {
                var pdfBytes = Convert.FromBase64String(pdf);

                var fileName = _artiQ01Service.GetArtiQFileNameByFileType(ResultSession.Id, ArtiQ01RequestType.Interpretation);
                await File.WriteAllBytesAsync(fileName, pdfBytes);
                return (fileName, artiQInterpretationResponse.report, null);
            }
            catch (Exception ex)
            {
                return (null, null, ex.Message);
            }
        }

        /// <summary>
        /// Despite the Async suffix it only opens the consent popup; the request result comes back
        /// through the `OmnidocHasToSendARequest` event.
        /// </summary>
        private void SendSessionToOmnidocAsync()
        {
            PopupUtility.ShowNewPopup(new OmnidocConsentPopup(Model), PopupType.GENERAL_POPUP);
        }

        /// <summary>
        /// Uses the URL stored for this session by `OmnidocRequestSent`; an empty or missing URL
        /// shows an error instead of launching anything.
        /// </summary>
        private void OpenOmnidocSession()
        {
            string url = _omnidocService.GetSessionUrl(Model.Id);
            if (string.IsNullOrWhiteSpace(url))
            {
                ValneviaMessageBox.Instance.ShowErrorMessage(AppResources4.UrlNotFoundForOmnidoc);
                return;
            }

            // Shell execution opens the URL with the system's default handler instead of treating
            // it as an executable path.
            Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
        }

        /// <summary>
        /// Handles the create-session reply. An error payload logs, shows the first error, clears
        /// the spinner and leaves the session open. Otherwise the redirect is launched, any message
        /// shown, and the closed flag and stored URL both follow `RedirectUrl`.
        /// </summary>
        private void OmnidocRequestSent(OmnidocCreateSessionResponse response)
        {
            PopupUtility.ClosePopup(false);

            // A null response skips this branch; its launch attempt below fails inside the empty
            // catch, the session stays not closed and a null URL is stored.
            if (response?.Errors?.Data != null)
            {
                SeltaVel.ValneviaLogger.WriteErrorLog($"Omnidoc Interpretation calling error: {response.Errors}");
                ValneviaMessageBox.Instance.ShowErrorMessage($"{AppResources.ErrorsFound}: {response.Errors.Data.FirstOrDefault()}");
                AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.SpirometryProcessStarted, false);
                IsOmnidocClosedSession = false;
                return;
            }

            AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.SpirometryProcessStarted, false);
            try
            {
                // Launch failures are swallowed, so the closed flag and stored URL below are still
                // updated.
                Process.Start(new ProcessStartInfo(response.RedirectUrl) { UseShellExecute = true });
            }
            catch (Exception) { }

            if (!string.IsNullOrWhiteSpace(response?.Message))
                ValneviaMessageBox.Instance.ShowInfoMessage(response?.Message ?? "Generic Error");
            IsOmnidocClosedSession = !string.IsNullOrWhiteSpace(response?.RedirectUrl);
            _omnidocService.SetSessionUrl(Model.Id, response?.RedirectUrl);
        }

        #endregion ArtiQ services methods

        /// <summary>
        /// Deletes the post quality PDF only when ArtiQ is enabled, at least one post trial is
        /// deleted or disabled, and no active post trial remains, so that the stale post report is
        /// not reused.
        /// </summary>
        private void DeleteArtiQPostPdf()
        {
            if (!VersionUtility.IsArtiqEnabled) return;

            if (!ResultSession.Trials.Cast<TrialSpiro>().Any(t => t.PrePostTrial == PrePostTrialCode.Post && (t.Deleted || t.Disabled)))
                return;
            if (ResultSession.Trials.Cast<TrialSpiro>().Any(t => t.PrePostTrial == PrePostTrialCode.Post && !t.Deleted && !t.Disabled))
                return;

            var artiQService = DrataRaDependencyInjector.Instance.Resolve<IArtiQ01Service>();
            var artiqInterpretationFileName = artiQService.GetArtiQFileNameByFileType(ResultSession.Id, ArtiQ01RequestType.QualityPost);
            // `Path.Combine` returns its second argument unchanged when that argument is rooted,
            // so a full path from the service is used as is.
            var fileToDelete = Path.Combine(artiQService.GetArtiqFolderName(), artiqInterpretationFileName);
            if (File.Exists(fileToDelete))
                File.Delete(fileToDelete);
        }
        #region ArtiQ methods

        /// <summary>
        /// Opens an assistance page in the browser. Offline builds and a failed health check stop
        /// with an error, a one-time token URL is preferred, and otherwise a fixed address is
        /// opened. Each exit path clears the spinner.
        /// </summary>
        private async Task ArtiQSubscribeService()
        {
            AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.SpirometryProcessStarted, true);
            if (VersionUtility.IsOfflineVersion())
            {
                DrataRa.Views.ValneviaMessageBox.Instance.ShowErrorMessage(AppResources4.CannotCreateMyVALNEVIATicketWhenOffline);
                AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.SpirometryProcessStarted, false);
                return;
            }

            if (!await DrataRaWebApiService.Instance.GetHealthCheckAsync())
            {
                DrataRa.Views.ValneviaMessageBox.Instance.ShowErrorMessage(AppResources.ConnectivityUnavailable);
                AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.SpirometryProcessStarted, false);
                return;
            }

            var response = await DrataRaWebApiService.Instance.GetOneTimeTokenToOpenMyVALNEVIA(OneTimeTokenType.GenericAssistance);
            if (response != null && !string.IsNullOrWhiteSpace(response.Url))
            {
                Process.Start(new ProcessStartInfo(response.Url) { UseShellExecute = true });
            }
            else
            {
                Process.Start(new ProcessStartInfo("https://support.example/assistance/request") { UseShellExecute = true });
            }
            AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.SpirometryProcessStarted, false);
        }

        /// <summary>
        /// Static because it only shows the consent popup for the chosen request kind.
        /// </summary>
        private static void ArtiQAskForConsent(ArtiQSendingSessionType sendingType)
        {
            PopupUtility.ShowNewPopup(new ArtiQConsentPopup(sendingType), PopupType.GENERAL_POPUP);
        }

        /// <summary>
        /// Sends a single quality request for either the pre or the post part, chosen by whether
        /// the FVC session is a post session, then stores the JSON in the matching slot and
        /// previews the PDF.
        /// </summary>
        private async Task ArtiQSendQcgCheck()
        {
            AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.SpirometryProcessStarted, true);

            bool isPostSession = ResultSession.IsPost(TrialTypeCode.FVC);
            // Every undeleted FVC trial of the chosen phase must carry compressed HR curve points;
            // `All` is true on an empty set, so a phase with no trials passes.
            if (!HasValidHrPoints(isPostSession))
            {
                AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.SpirometryProcessStarted, false);
                ValneviaMessageBox.Instance.ShowErrorMessage(AppResources4.HRPointsNotPresent);
                return;
            }
            (string fileName, string jsonResponse, string errors) artiQResult = await GetQcgResponseFromArtiqAsync(isPostSession);
            // On success the JSON goes to the pre slot or the post slot and the other two slots
            // are passed as null, leaving their stored values untouched.
            if (artiQResult.errors == null)
            {
                if (isPostSession)
                    await SaveJsonArtiQInfoResponses(null, artiQResult.jsonResponse, null);
                else
                    await SaveJsonArtiQInfoResponses(artiQResult.jsonResponse, null, null);
                ShowPdfFile(artiQResult.fileName);
            }
            else
            {
                SeltaVel.ValneviaLogger.WriteErrorLog($"ArtiQ QCG calling error: " + artiQResult.errors);
                ValneviaMessageBox.Instance.ShowErrorMessage($"{AppResources.ErrorsFound}: " + artiQResult.errors);
            }
            AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.SpirometryProcessStarted, false);
        }

        /// <summary>
        /// Fetches the interpretation, stores the report text in the interpretation slot only, and
        /// then previews the PDF; errors are logged and shown without storing anything.
        /// </summary>
        private async Task ArtiQSendInterpretationCheck()
        {
            AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.SpirometryProcessStarted, true);
            (string fileName, string jsonResponse, string errors) artiQResult = await GetInterpretationPdfFromArtiqAsync();
            if (artiQResult.errors == null)
            {
                ValneviaMessageBox.Instance.ShowInfoMessage($"Pdf: {artiQResult.fileName} created!");
                await SaveJsonArtiQInfoResponses(null, null, artiQResult.jsonResponse);
                ShowPdfFile(artiQResult.fileName);
            }
            else
            {
                SeltaVel.ValneviaLogger.WriteErrorLog($"ArtiQ Interpretation calling error: " + artiQResult.errors);
                ValneviaMessageBox.Instance.ShowErrorMessage($"{AppResources.ErrorsFound}: " + artiQResult.errors);
            }

            AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.SpirometryProcessStarted, false);
        }

        /// <summary>
        /// Regenerates every ArtiQ output in a fixed order: pre quality, post quality when post
        /// trials exist, interpretation. It then saves all replies and merges the three PDFs with
        /// the session print into one file. Any failure shows a message, clears the spinner and
        /// returns without marking the session closed.
        /// </summary>
        private async Task ArtiQSendCompleteSession()
        {
            AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.SpirometryProcessStarted, true);

            string fullFileName = _artiQ01Service.GetArtiQFileNameByFileType(ResultSession.Id, ArtiQ01RequestType.AllAnalyses);
            try
            {

                string qualityPreFileName = _artiQ01Service.GetArtiQFileNameByFileType(ResultSession.Id, ArtiQ01RequestType.QualityPre);
                string qualityPostFileName = _artiQ01Service.GetArtiQFileNameByFileType(ResultSession.Id, ArtiQ01RequestType.QualityPost);
                string interpretationFileName = _artiQ01Service.GetArtiQFileNameByFileType(ResultSession.Id, ArtiQ01RequestType.Interpretation);

                // Each old file is deleted before its request, so a failed request does not leave
                // a previous PDF behind for the preview commands to find.
                if (File.Exists(qualityPreFileName))
                    File.Delete(qualityPreFileName);
                var artiQPreResult = await GetQcgResponseFromArtiqAsync(false);
                if (artiQPreResult.errors != null)
                {
                    SeltaVel.ValneviaLogger.WriteErrorLog($"ArtiQ QCG calling error: " + artiQPreResult.errors);
                    ValneviaMessageBox.Instance.ShowErrorMessage($"{AppResources.QualityCheck} - {AppResources.ErrorsFound}: " + artiQPreResult.errors);
                    AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.SpirometryProcessStarted, false);
                    return;
                }

                string preQcgJsonResponse = artiQPreResult.jsonResponse;
                string postQcgJsonResponse = null;
                // Without enabled post trials the post request is skipped and
                // `postQcgJsonResponse` stays null, which leaves the stored post JSON unchanged
                // when saving.
                var areTherePostTrials = ResultSession.GetEnabledAndUndeletedTrials().Any(t => t.PrePostTrial == PrePostTrialCode.Post);
                // The old post file is deleted even when no post request follows.
                if (File.Exists(qualityPostFileName))
                    File.Delete(qualityPostFileName);
                if (areTherePostTrials)
                {
                    var artiQPostResult = await GetQcgResponseFromArtiqAsync(true);
                    if (artiQPostResult.errors != null)
                    {
                        SeltaVel.ValneviaLogger.WriteErrorLog($"ArtiQ QCG calling error: " + artiQPostResult.errors);
                        ValneviaMessageBox.Instance.ShowErrorMessage(AppResources.QualityCheck + " - " + AppResources.ErrorsFound + ": " + artiQPostResult.errors);
                        AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.SpirometryProcessStarted, false);
                        return;
                    }
                    postQcgJsonResponse = artiQPostResult.jsonResponse;
                }

                if (File.Exists(interpretationFileName))
                    File.Delete(interpretationFileName);
                (string fileName, string jsonResponse, string errors) artiQResult = await GetInterpretationPdfFromArtiqAsync();
                if (artiQResult.errors != null)
                {
                    SeltaVel.ValneviaLogger.WriteErrorLog($"ArtiQ Interpretation calling error: " + artiQResult.errors);
                    ValneviaMessageBox.Instance.ShowErrorMessage(AppResources.Interpretation + " - " + AppResources.ErrorsFound + ": " + artiQResult.errors);
                    AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.SpirometryProcessStarted, false);
                    return;
                }

                // Saving happens before the merge, so the replies stay stored even if building the
                // combined PDF fails later.
                await SaveJsonArtiQInfoResponses(preQcgJsonResponse, postQcgJsonResponse, artiQResult.jsonResponse);

                if (File.Exists(fullFileName))
                    File.Delete(fullFileName);

                // Streams are added in the order pre quality, post quality if any, interpretation,
                // session print, and the list is passed to `MergeDocumentStreams` in that order.
                var fileStreams = new Collection<Stream>();
                try
                {
                    using var qualityPreFile = File.Open(qualityPreFileName, FileMode.Open, FileAccess.Read);
                    fileStreams.Add(qualityPreFile);
                    FileStream qualityPostFile = null;
                    if (areTherePostTrials)
                    {
                        qualityPostFile = File.Open(qualityPostFileName, FileMode.Open, FileAccess.Read);
                        fileStreams.Add(qualityPostFile);
                    }
                    using var interpretationFile = File.Open(interpretationFileName, FileMode.Open, FileAccess.Read);
                    fileStreams.Add(interpretationFile);

                    // The session print is produced from `ResultSession` as a PDF stream and
                    // merged with the three ArtiQ files.
                    var sessionPdfStream = await PrintUtility.GeneratePdfStream(ResultSession);
                    fileStreams.Add(sessionPdfStream);

                    await using var joinedStream = Print.MergeDocumentStreams(fileStreams.ToList());
                    await using var fileStream = File.Create(fullFileName);
                    joinedStream.CopyTo(fileStream);
                    fileStream?.Close();
                    qualityPostFile?.Close();
                }
                catch (Exception ex)
                {
                    DrataRa.Views.ValneviaMessageBox.Instance.ShowInfoMessage($"{AppResources.ErrorsFound}: " + ex.Message);
                    AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.SpirometryProcessStarted, false);
                    return;
                }
            }
            catch (Exception ex)
            {
                DrataRa.Views.ValneviaMessageBox.Instance.ShowInfoMessage($"{AppResources.ErrorsFound}: " + ex.Message);
                AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.SpirometryProcessStarted, false);
                return;
            }

            // Reached only when every step succeeded. The short delay comes before the spinner is
            // cleared and the info message is shown, and the closed flag is set last.
            ShowPdfFile(fullFileName);
            await Task.Delay(100);
            AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.SpirometryProcessStarted, false);
            ValneviaMessageBox.Instance.ShowInfoMessage($"Pdf: {fullFileName} created!");
            IsArtiQClosedSession = true;
        }

        #endregion ArtiQ methods

        #region ArtiQ private methods

        /// <summary>
        /// Checks undeleted FVC trials only and ignores their enabled state; with no trials of the
        /// requested phase the result is true.
        /// </summary>
        private bool HasValidHrPoints(bool isForPost)
        {
            var trialType = isForPost ? PrePostTrialCode.Post : PrePostTrialCode.Pre;
            return ResultSession.GetUndeletedFVCTrials()
                .Where(t => t.PrePostTrial == trialType)
                .All(t => t.HrCurvePointsCompressed != null);
        }

        #endregion ArtiQ private methods

        /// <summary>
        /// Adds all of the patient's results of this trial type to the list returned earlier by
        /// `Results`. If the current session is not among them it is inserted first as a pre entry,
        /// so the `Single` lookup below finds it unless the list holds it twice. `PatientId.Value`
        /// throws when the model has no patient id.
        /// </summary>
        private async Task LoadSpirometryResultsFromDatabaseAsync()
        {
            using var unitOfWork = DrataRaDependencyInjector.Instance.Resolve<ISpirometryResultDetailUnitOfWork>();
            foreach (var result in await unitOfWork.LoadPatientResultDetails(Model.PatientId.Value, _trialType))
            {
                _results.Add(result);
            }

            if (!_results.Any(r => r.Model.Id == Model.Id))
                _results.Insert(0, new SpirometryResultDetailListElementViewModel(Model, _trialType, PrePostTrialCode.Pre));

            NotifyPropertyChanged(nameof(Results));
            _currentResult = _results.Single(r => r.Model.Id == Model.Id);
            NotifyPropertyChanged(nameof(CurrentResult));

            // The spinner is cleared unless a second-opinion send asked to keep it; either way the
            // flag is reset, so it only affects one load.
            if (!_dontRemoveTheSpinner)
                AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.SpirometryProcessStarted, false);
            _dontRemoveTheSpinner = false;
        }

        /// <summary>
        /// Only FVC sessions get maneuver errors. The list is cleared first, so the count drops to
        /// 0 while the errors of the latest FVC trial are computed on a thread-pool task. Without
        /// an FVC trial the list stays null.
        /// </summary>
        private void ObtainManeuverErrors()
        {
            if (_trialType != TrialTypeCode.FVC)
            {
                return;
            }

            Errors = null;
            TrialSpiro lastFvcTrial = Model.GetLastFvcTrial();

            if (lastFvcTrial != null)
            {
                _dateTime = lastFvcTrial.DateAndTime;
                Task.Run(() =>
                {
                    Errors = lastFvcTrial.GetFvcManeuverErrors();
                });
            }
        }

        /// <summary>
        /// Shows the all-grades-A message for the selected result's phase, only for FVC sessions
        /// and only when the stored ATS standard setting is ATS_2015. Both the FEV1 and the FVC
        /// grade of that phase must be A.
        /// </summary>
        private void ShowEndOfSessionIfQualityGradesAreA()
        {
            if (_currentResult?.Model == null)
                return;
            if (_trialType != TrialTypeCode.FVC)
                return;
            if (SettingService.GetSingle<AtsStandard>(SyviVia.Enums.SettingKey.AtsStandard, false) != AtsStandard.ATS_2015)
                return;
            SpirometryDetails sd = _currentResult.Model.SpirometryDetails;
            if (_currentResult.Model.IsPost(TrialTypeCode.FVC))
            {
                if (sd.Fev1QualityControlGradePOST == QualityControlGradeCode.A && sd.FvcQualityControlGradePOST == QualityControlGradeCode.A)
                    _valneviaMessageBox.ShowModal(AppResources4.PostSessionQualityGradesAreA);
            }
            else
            {
                if (sd.Fev1QualityControlGrade == QualityControlGradeCode.A && sd.FvcQualityControlGrade == QualityControlGradeCode.A)
                    _valneviaMessageBox.ShowModal(AppResources4.PreSessionQualityGradesAreA);
            }
        }

        /// <summary>
        /// An existing second-opinion request opens its popup. Otherwise a user e-mail is required,
        /// the account status is refreshed when it is not fully OK, and the connection status and
        /// licence result stored in the local variables pick either the consent popup or one
        /// message.
        /// </summary>
        private async Task ManageSecondOpinionRequest()
        {
            var soResult = await _secondOpinionUnitOfWork.GetSecondOpinionBySessionIdAsync(Model.Id);
            if (soResult != null)
            {
                PopupUtility.ShowNewPopup(new SecondOpinionPopup(soResult), PopupType.GENERAL_POPUP);
            }
            else
            {
                if (string.IsNullOrEmpty(GlobalSettingService.Instance.GetStringSetting(SyviVia.Enums.SettingKey.Spirometry_User_Email, false)))
                {
                    _outcomeService.ShowFailure(AppResources3.ActivateVALNEVIASpiro, AppResources3.EmailRequired1 + Environment.NewLine + AppResources3.EmailRequired2);
                }
                else
                {
                    var soConnectionStatus = SecondOpinionVariables.SoConnectionStatus;
                    var soAvailable = SecondOpinionVariables.SoAvailable;
                    // The local copies were read before this refresh, so the branches below use
                    // the status as it was when the request started.
                    if ((soConnectionStatus != SecondOpinionConnectionStatus.ConnectionOK) || (soAvailable != AvailableLicensesResponse.OK))
                        await SecondOpinionVariables.CheckSecondOpinionAccountStatus().ConfigureAwait(true);
                    if (soConnectionStatus == SecondOpinionConnectionStatus.ConnectionOK)
                    {
                        // License results not listed here, like connection statuses not listed in
                        // the other switch, end without any popup or message.
                        switch (soAvailable)
                        {
                            case AvailableLicensesResponse.OK:
                                PopupUtility.ShowNewPopup(new SecondOpinionPatientConsentPopup(Model), PopupType.GENERAL_POPUP);
                                break;

                            case AvailableLicensesResponse.EmailNotPresent:
                                _valneviaMessageBox.ShowErrorMessage(AppResources3.EmailNotPresent);
                                break;

                            case AvailableLicensesResponse.ProgramIDError:
                                _valneviaMessageBox.ShowErrorMessage(AppResources3.ProgramIDError);
                                break;

                            case AvailableLicensesResponse.ExpiredLicense:
                                _valneviaMessageBox.ShowErrorMessage(AppResources3.LicenseExpired);
                                break;

                            case AvailableLicensesResponse.UnknownError:
                                _valneviaMessageBox.ShowErrorMessage(AppResources3.UnknownError);
                                break;

                            case AvailableLicensesResponse.LicenseNotAllowed:
                                PopupUtility.ShowNewPopup(new SecondOpinionInfoPopup(), PopupType.GENERAL_POPUP);
                                break;
                        }
                    }
                    else
                    {
                        switch (soConnectionStatus)
                        {
                            case SecondOpinionConnectionStatus.InternalAPIError:
                                _valneviaMessageBox.ShowWarningMessage(AppResources3.InternalApiError);
                                break;

                            case SecondOpinionConnectionStatus.CommunicationAPIError:
                                _valneviaMessageBox.ShowWarningMessage(AppResources3.ComunicationError);
                                break;

                            case SecondOpinionConnectionStatus.NoInternetConnection:
                                _valneviaMessageBox.ShowWarningMessage(AppResources3.NoInternetConnection);
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Accepts age 5 to 120, weight 10 to 300 and height 50 to 230, all inclusive; the first
        /// value out of range shows its own message and returns false.
        /// </summary>
        private bool PatientValuesCheck()
        {
            var currentPatient = Model.Patient;
            if (currentPatient.Age < 5 || currentPatient.Age > 120)
            {
                ValneviaMessageBox.Instance.ShowErrorMessage(ArtiQ_01_Resources.InvalidAgeValue);
                return false;
            }
            if (currentPatient.Weight < 10 || currentPatient.Weight > 300)
            {
                ValneviaMessageBox.Instance.ShowErrorMessage(ArtiQ_01_Resources.InvalidWeightValue);
                return false;
            }
            if (currentPatient.Height < 50 || currentPatient.Height > 230)
            {
                ValneviaMessageBox.Instance.ShowErrorMessage(ArtiQ_01_Resources.InvalidHeightValue);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Only the pre-phase interpretation is checked, and only the three 2021 pattern values
        /// count; `IsTutorVisible` hides the tutor for those sessions.
        /// </summary>
        private bool IsAnAts2021SessionInterpretation()
        {
            return Model.SpirometryDetails.InterpretationPre switch
            {
                Interpretation.ObstructivePattern2021 or
                Interpretation.RestrictivePattern2021 or
                Interpretation.MixedPattern2021 => true,
                _ => false,
            };
        }
    }
}
