/*
 * Hosts one spirometry session (FVC, VC or MVV) and puts either a results view or a realtime test
 * view into mainContent. The session's view model is built once the control has loaded, from the
 * selected session or from the last or a new one for the selected patient. Shared app events drive
 * everything else: resets rebuild a fresh instance through MainUserControl, and opening a realtime
 * test first runs device and turbine checks and a visit-time rule. The selected patient and
 * session in SelectedPatientUtility are shared state that is read and written here.
 */
using DrataRa.Enums;
using DrataRa.Helper.Services;
using DrataRa.Interfaces.UnitsOfWork;
using DrataRa.Properties;
using DrataRa.Services;
using DrataRa.Services.RFIDTurbine;
using DrataRa.Services.UnitsOfWork;
using DrataRa.ViewModels;
using AlvaRo;
using BradeRio;
using MidaVik;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace DrataRa.Views
{
    public partial class SpirometryUserControl : DesertUserControl
    {
        /// <summary>
        /// Set by LoadData and reused when events rebuild this control or pick its child views.
        /// </summary>
        private TrialTypeCode _trialType;

        /// <summary>
        /// This constructor does not call LoadData, so the control has no view model or content
        /// until LoadData is called.
        /// </summary>
        public SpirometryUserControl() : base(subscribedEvents: [DesertEvent.RESET_FVC_USER_CONTROL, DesertEvent.CHANGE_MAIN_USER_CONTROL, DesertEvent.RESET_SPIROMETRY_USER_CONTROL, DesertEvent.OPEN_REALTIME_TEST_WINDOW, DesertEvent.OPEN_ARCHIVE])
        {
            InitializeComponent();
        }

        public SpirometryUserControl(TrialTypeCode trialType, int sessionId = 0, bool createNewSession = false, bool startTestImmediately = false, bool createIfOpenedNotAvailable = false)
            : base(subscribedEvents: [DesertEvent.RESET_FVC_USER_CONTROL, DesertEvent.CHANGE_MAIN_USER_CONTROL, DesertEvent.RESET_SPIROMETRY_USER_CONTROL, DesertEvent.OPEN_REALTIME_TEST_WINDOW, DesertEvent.OPEN_ARCHIVE])
        {
            InitializeComponent();

            LoadData(trialType, sessionId, createNewSession, startTestImmediately, createIfOpenedNotAvailable);
        }

        /// <summary>
        /// Read from the shared main view model on every access; it is null when no device is
        /// connected.
        /// </summary>
        public ValneviaDevice ConnectedDevice => MainUserControlViewModel.Instance.ConnectedDevice;

        public void LoadData(TrialTypeCode trialType, int sessionId = 0, bool createNewSession = false, bool startTestImmediately = false, bool createIfOpenedNotAvailable = false)
        {
            _trialType = trialType;

            // An open spirometry session overrides the sessionId argument unless a test starts
            // immediately. For example, sessionId 0 with selected spirometry session 42 loads
            // session 42.
            if (!startTestImmediately && SelectedPatientUtility.CurrentSelectedSession is not null && SelectedPatientUtility.CurrentSelectedSession.SessionType == SessionType.Spirometry)
            {
                sessionId = SelectedPatientUtility.CurrentSelectedSession.Id;
            }

            // The work waits for Loaded because mainContent and the other controls must exist
            // before content can be assigned.
            Loaded += async (a, b) =>
            {
                // Initialize SpiroViewModel when all the controls are available.
                await InitializeViewModel(sessionId, trialType, createNewSession, createIfOpenedNotAvailable);

                if (startTestImmediately)
                {
                    var dc = this.DataContext as SpirometryViewModel;
                    // Only Post or Pre is chosen on this path; bronchial challenge is not
                    // considered.
                    var prePost = dc.IsPostSession ? PrePostTrialCode.Post : PrePostTrialCode.Pre;
                    // If the start request is refused, control falls through to the results view.
                    if (await TestNavigationService.HandleTestStartRequest(trialType, dc.Model, prePost))
                    {
                        mainContent.Content = GetRealtimeUserControl(trialType, prePost, dc.PostStepId, dc.BroncoChallengeBcAgent, dc.BcAgentQuantity, dc.BcAgentMeasureUnit, dc.BcAgentConcentration, dc.BcAgentConcentrationMeasureUnit);
                        return;
                    }
                }

                mainContent.Content = GetResultUserControl(trialType);

            };
        }

        public async override void OnEventChanged(DesertEvent appEvent, object parameter)
        {
            base.OnEventChanged(appEvent, parameter);

            switch (appEvent)
            {
                case DesertEvent.RESET_FVC_USER_CONTROL:
                    // A null parameter becomes session 0, which InitializeViewModel treats as
                    // "last or new session".
                    var sessionId = (parameter == null) ? 0 : (int)parameter;
                    AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.LOADING_STARTED, true); //Ensure loading spinner while the new spiro page is loaded

                    // A new instance replaces this one in the main content instead of this view
                    // reloading in place.
                    ReloadView(new SpirometryUserControl(_trialType, sessionId, false, false, false));
                    break;
                case DesertEvent.CHANGE_MAIN_USER_CONTROL:
                    var dataContext = this.DataContext as SpirometryViewModel;
                    // The session counts as interrupted if any enabled, undeleted trial is Post or
                    // BRCH. In that case, or after a safety interruption, the user must confirm
                    // before a reset.
                    var isPostSessionInterrupted = dataContext is not null && dataContext.Model.GetEnabledAndUndeletedTrials().Any(t => t.PrePostTrial == PrePostTrialCode.Post || t.PrePostTrial == PrePostTrialCode.BRCH);
                    if (dataContext is not null && (isPostSessionInterrupted || dataContext.IsSessionInterruptedForPatientSafety))
                        PopupUtility.ShowNewPopup(new GeneralConfirmationPopup(AppResources.PreSelectionConfirm, DesertEvent.RESET_SPIROMETRY_USER_CONTROL, true));
                    else
                        AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.RESET_SPIROMETRY_USER_CONTROL, false);
                    break;
                // Only a true parameter acts. The false sent above for an uninterrupted session
                // leaves this view unchanged.
                case DesertEvent.RESET_SPIROMETRY_USER_CONTROL:
                    if ((bool)parameter)
                    {
                        // The selection is cleared so that LoadData does not reopen the old
                        // session in the new instance.
                        SelectedPatientUtility.CurrentSelectedSession = null;
                        ReloadView(new SpirometryUserControl(_trialType, 0, true, false, false));
                    }
                    break;
                case DesertEvent.OPEN_REALTIME_TEST_WINDOW:
                    AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.REALTIME_LOADING_STARTED, true);

                    // Each failed check shows its own error message before returning false.
                    if (await IsTurbineAndDeviceAllowed() == false) break;

                    var dc = this.DataContext as SpirometryViewModel;
                    if (dc is null)
                    {
                        ValneviaMessageBox.Instance.ShowErrorMessage("DesertEvent.OPEN_REALTIME_TEST_WINDOW: DataContext is null");
                        break;
                    }

                    // If the visit date is in the future or more than 3 hours old, the control is
                    // rebuilt to start immediately in another session. For example, a visit at
                    // 09:00 checked at 13:30 is 4.5 h old and triggers a rebuild; checked at 10:00
                    // it is 1 h old and the test stays in this session.
                    var now = DateTime.Now;
                    var testVisitDate = dc.Model.DateAndTime;

                    bool isTodayOrEmptyOrLongerThan3Hours =
                        now <= testVisitDate ||
                        (now - testVisitDate).TotalHours > 3;

                    if (isTodayOrEmptyOrLongerThan3Hours)
                    {
                        ReloadView(new SpirometryUserControl(_trialType, 0, false, true, true));
                        break;
                    }

                    // This throws ArgumentException if the view model is flagged as none of pre,
                    // post or bronchial challenge.
                    var prePostTrialCode = GetPrePostTrialCodeFromSpirometryVm(dc);

                    // A true parameter means the start request must be accepted first; false opens
                    // the realtime view directly.
                    if ((bool)parameter)
                    {
                        if (await TestNavigationService.HandleTestStartRequest(_trialType, dc.Model, prePostTrialCode) == false)
                        {
                            break;
                        }
                    }

                    mainContent.Content = GetRealtimeUserControl(_trialType, prePostTrialCode, dc.PostStepId, dc.BroncoChallengeBcAgent, dc.BcAgentQuantity, dc.BcAgentMeasureUnit, dc.BcAgentConcentration, dc.BcAgentConcentrationMeasureUnit);
                    break;

                case DesertEvent.OPEN_ARCHIVE:
                    mainContent.Content = GetResultUserControl(_trialType);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// The flags are checked in the order Pre, Post, BRCH, and the first true one wins.
        /// </summary>
        private PrePostTrialCode GetPrePostTrialCodeFromSpirometryVm(SpirometryViewModel dataContext)
        {
            if (dataContext.IsPreSession)
                return PrePostTrialCode.Pre;

            if (dataContext.IsPostSession)
                return PrePostTrialCode.Post;

            if (dataContext.IsBroncoChallSession)
                return PrePostTrialCode.BRCH;

            throw new ArgumentException("No PrePostTrialCode found for the trial");
        }

        /// <summary>
        /// Checks run in order and stop at the first failure: device connected, then device ready.
        /// Non-RFID devices pass at that point without turbine checks. RFID devices also need an
        /// inserted turbine, a readable tag and a serial number. If the device may manage the tag,
        /// the turbine must also be allowed for the selected patient, have tests left if
        /// disposable, and pass the washing prompt if reusable.
        /// </summary>
        private async Task<bool> IsTurbineAndDeviceAllowed()
        {
            if (ConnectedDevice == null)
            {
                ValneviaMessageBox.Instance.ShowErrorMessage(AppResources.DeviceNotConnected);
                return false;
            }

            if (!ConnectedDevice.IsDeviceReady())
            {
                ValneviaMessageBox.Instance.ShowErrorMessage("The BLE device is busy. If it is connected to your PC by USB, go in the Device page and change your device connection into USB. Otherwise it could be connected to an other PC via USB. Try to check, please.");
                return false;
            }

            // The device cannot be null here because of the first check, so only the RFID type
            // decides.
            if (ConnectedDevice?.Info.TypeId.IsRfidDevice() == false)//Only RFID Device has Turbine control
            {
                return true;
            }

            var rfidData = ConnectedDevice.GetRfidData();

            if (rfidData.IsRfidTurbineInserted == false)
            {
                ShowError(AppResources4.RFIDTurbineUndetected, AppResources4.RFIDTurbineUndetectedMessageError);
                return false;
            }

            if (rfidData.IsReadingTagError)
            {
                // "???" is shown when the tag error has no message.
                ShowError(AppResources4.RFIDTurbineError, rfidData.ErrorMessage ?? "???");
                return false;
            }

            if (!IsTurbineAllowed(rfidData))
            {
                return false;
            }

            if (ConnectedDevice.IsAllowedToManageTheTag())
            {
                // This needs a selected patient, because its Id is read directly.
                if (await DrataRaDependencyInjector.Instance.Resolve<RFIDTurbineService>().IsAnAllowedTurbineForTheUserAsync(rfidData.TurbineType, rfidData.SerialNumber, SelectedPatientUtility.CurrentSelectedPatient.Id) == false)
                {
                    ShowError(AppResources4.RFIDTurbineSinglePatientTurbineTitleError, AppResources4.RFIDTurbineSinglePatientTurbineMessageError);
                    return false;
                }

                // A disposable turbine with a TestNumber of 0 is blocked.
                if (rfidData.TurbineType == TurbineType.Disposable && rfidData.TestNumber == 0)
                {
                    ValneviaMessageBox.Instance.ShowErrorMessage(AppResources4.RFIDTurbineTestLimitExceeded);
                    return false;
                }

                // The washing popup appears at every 30th test of a reusable turbine: 30 or 60
                // prompt, 0 or 31 do not. The popup's result decides whether the test may start.
                if (rfidData.TurbineType == TurbineType.Reusable && rfidData.TestNumber > 0 && rfidData.TestNumber % 30 == 0)
                {
                    return await ShowWashableTurbinePopupAsync();
                }
            }

            return true;
        }

        /// <summary>
        /// Turns the PopupClosed event into an awaitable result. The handler is attached before the
        /// popup is shown so that a close cannot be missed, and it detaches itself first so it
        /// completes the task only once.
        /// </summary>
        private async Task<bool> ShowWashableTurbinePopupAsync()
        {
            var tcs = new TaskCompletionSource<bool>();

            Action<bool> handler = null;
            handler = (bool result) =>
            {
                PopupUtility.PopupClosed -= handler;
                tcs.SetResult(result);
            };

            PopupUtility.PopupClosed += handler;

            PopupUtility.ShowNewPopup(new WashableTurbinePopup());

            return await tcs.Task;
        }

        /// <summary>
        /// The new control replaces the current main content through the MainUserControl singleton.
        /// </summary>
        private static void ReloadView(DesertUserControl userControl)
        {
            MainUserControl.Instance.ChangeMainContent(userControl);
        }

        private async Task InitializeViewModel(int sessionId, TrialTypeCode trialType, bool createNewSession, bool createIfNotAvailable)
        {
            ISpirometryUnitOfWork unitOfWork = SpirometryUnitOfWorkInstanceManager.Instance;
            SpirometryViewModel spirometryViewModel;
            // Session 0 means the patient's last session or a new one, depending on the two flags;
            // any other id converts that stored session.
            if (sessionId == 0)
            {
                spirometryViewModel = await unitOfWork.GetLastOrNewSpirometryViewModel(SelectedPatientUtility.CurrentSelectedPatient.Id, trialType, createNewSession, createIfNotAvailable);
            }
            else
            {
                spirometryViewModel = await unitOfWork.ConvertToViewModel(sessionId, trialType);
            }

            this.DataContext = spirometryViewModel;

            // An existing selection is kept, and only an empty one is filled with the loaded
            // session.
            if (SelectedPatientUtility.CurrentSelectedSession is null)
            {
                SelectedPatientUtility.CurrentSelectedSession = spirometryViewModel.Model;
            }
        }

        /// <summary>
        /// An empty or whitespace serial number is reported the same way as a turbine that was not
        /// detected.
        /// </summary>
        private static bool IsTurbineAllowed(RfidTurbineInfo rfidData)
        {
            if (string.IsNullOrWhiteSpace(rfidData.SerialNumber))
            {
                ShowError(AppResources4.RFIDTurbineUndetected, AppResources4.RFIDTurbineUndetectedMessageError);
                return false;
            }
            return true;
        }

        private static void ShowError(string title, string message)
        {
            // The title and the message are shown on separate lines of one error box.
            ValneviaMessageBox.Instance.ShowErrorMessage($"{title}{Environment.NewLine}{message}");
        }

        /// <summary>
        /// Results views come from the dependency injector, while realtime views are built new
        /// below. Any non-spirometry trial type throws.
        /// </summary>
        private static DesertUserControl GetResultUserControl(TrialTypeCode trialType)
        {
            return trialType switch
            {
                TrialTypeCode.FVC => DrataRaDependencyInjector.Instance.Resolve<FvcResultsUserControl>(),
                TrialTypeCode.VC => DrataRaDependencyInjector.Instance.Resolve<SvcResultsUserControl>(),
                TrialTypeCode.MVV => DrataRaDependencyInjector.Instance.Resolve<MvvResultsUserControl>(),
                _ => throw new ArgumentException("Only spirometry trial types are allowed"),
            };
        }

        private static DesertUserControl GetRealtimeUserControl(TrialTypeCode trialType, PrePostTrialCode prePostTrialCode, int? postStepId, BcAgent bcAgent, float? bcAgentDosage, MeasureUnit bcAgentDosageMeasureUnit, float? bcAgentConcentration, MeasureUnit bcAgentConcentrationMeasureUnit)
        {
            // Only FVC with BRCH receives the bronchial challenge agent data; every other case
            // receives postStepId.
            return trialType switch
            {
                TrialTypeCode.FVC => prePostTrialCode == PrePostTrialCode.BRCH ?
                                        new FvcRealtimeUserControl(prePostTrialCode, bcAgent, bcAgentDosage, bcAgentDosageMeasureUnit, bcAgentConcentration, bcAgentConcentrationMeasureUnit) :
                                        new FvcRealtimeUserControl(prePostTrialCode, postStepId),
                TrialTypeCode.VC => new SvcRealtimeUserControl(prePostTrialCode, postStepId),
                TrialTypeCode.MVV => new MvvRealtimeUserControl(prePostTrialCode, postStepId),
                _ => throw new ArgumentException("Only spirometry trial types are allowed"),
            };
        }
    }
}
