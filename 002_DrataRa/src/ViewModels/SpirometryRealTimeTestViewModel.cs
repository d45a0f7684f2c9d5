/*
 * Drives the live spirometry test screen: it holds trial counts, session flags, incentive
 * settings, turbine details and the coaching text shown while the patient blows. The constructor
 * subscribes to five app events and reads turbine state at once. OnEventChanged routes those
 * events, and UnsubscribeFromEvents must drop the same five. Turbine data comes either from the
 * device's RFID tag or from a cached or stored selection. Subclasses wire device events to the
 * protected feedback handlers.
 */
using AlvaRo;
using SyviVia.Enums;
using BradeRio;
using MidaVik;
using DrataRa.Enums;
using DrataRa.Helper.Utilities;
using DrataRa.Helpers.Services;
using DrataRa.Properties;

namespace DrataRa.ViewModels
{
    public class SpirometryRealTimeTestViewModel : RealTimeTestViewModel
    {
        public string BronchodilatorDescription { get; set; } = "";

        public TurbineType TurbineType { get; set; }

        /// <summary>
        /// Starting difficulty for the incentive; it is cast to byte wherever it reaches the
        /// incentive configuration, so it should stay within 0 to 255.
        /// </summary>
        private const int DefaultIncentiveDifficultyLevel = 100;

        /// <summary>
        /// Built lazily by the IncentiveConfiguration getter and null until first read.
        /// </summary>
        private IncentiveConfiguration _incentiveConfiguration;

        private string _turbineRFIDmessage = string.Empty;

        /// <summary>
        /// Turbine chosen for a non-RFID device, kept so later ManageTurbines calls reuse it
        /// instead of rereading the setting; cleared on DeviceDisconnected.
        /// </summary>
        private TurbineType? _turbineType;

        private int totalTrialsCountPre = 0;

        private int totalTrialsCountPost = 0;

        private string _feedbackText;

        private bool isPostSession = false;

        private bool isPreSession = false;

        private bool isBroncoChallSession = false;

        private bool _isIncentiveVisible;

        private int _incentiveDifficultyLevel = DefaultIncentiveDifficultyLevel;

        private bool _isRFIDDevice = false;

        private bool _isRFIDTurbine = false;

        private bool _limitExceeded = false;

        public SpirometryRealTimeTestViewModel()
        {
            // Each subscription here is matched by an unsubscription in UnsubscribeFromEvents;
            // adding an event to one list and not the other leaves this instance registered for
            // it.
            AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.Spi_FET_PlateauReached, this);
            AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.CheckIncentiveVisibility, this);
            AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.DeviceDisconnected, this);
            AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.ConnectedDevice, this);
            AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.RFIDConfigModified, this);

            // Runs during construction so TurbineType and the RFID flags hold values as soon as
            // the object exists; it runs again on RFIDConfigModified.
            ManageTurbines();
        }

        public string RealTimeTestName
        {
            get; set;
        }

        public int AcceptableTrialsCountPre
        {
            get; set;
        }

        public int AcceptableTrialsCountPost
        {
            get; set;
        }

        /// <summary>
        /// Neither count raises a change for its own name; its setter only raises the visibility
        /// properties computed from it.
        /// </summary>
        public int TotalTrialsCountPre
        {
            get
            {
                return totalTrialsCountPre;
            }
            set
            {
                totalTrialsCountPre = value;
                NotifyPropertyChanged(nameof(AcceptableCountsVisiblePre));
                NotifyPropertyChanged(nameof(AcceptableCountsVisible));
            }
        }

        public int TotalTrialsCountPost
        {
            get
            {
                return totalTrialsCountPost;
            }
            set
            {
                totalTrialsCountPost = value;
                NotifyPropertyChanged(nameof(AcceptableCountsVisiblePost));
                NotifyPropertyChanged(nameof(AcceptableCountsVisible));
            }
        }

        /// <summary>
        /// Pre is enabled only outside a bronchial challenge session, while post is enabled in
        /// either a post or a challenge session.
        /// </summary>
        public bool IsPreEnabled
        {
            get { return !IsBroncoChallSession; }
        }

        public bool IsPostEnabled
        {
            get { return IsPostSession || IsBroncoChallSession; }
        }

        public bool IsBroncoChallEnabled
        {
            get { return IsBroncoChallSession; }
        }

        public bool AcceptableCountsVisible
        {
            // Always false for the MVV subclass; otherwise true once either phase has a nonzero
            // count, e.g. pre 0 and post 2 gives true.
            get { return !(this is MvvRealTimeTestViewModel) && (AcceptableCountsVisiblePre || AcceptableCountsVisiblePost); }
        }

        public bool AcceptableCountsVisiblePre
        {
            get { return TotalTrialsCountPre != 0; }
        }

        public bool AcceptableCountsVisiblePost
        {
            get { return TotalTrialsCountPost != 0; }
        }

        public string FeedbackText
        {
            get
            {
                return _feedbackText;
            }

            set { ChangeProperty(ref _feedbackText, value); }
        }

        public bool IsPostSession
        {
            get { return isPostSession; }
            set { ChangeProperty(ref isPostSession, value); }
        }

        public bool IsPreSession
        {
            get { return isPreSession; }
            set { ChangeProperty(ref isPreSession, value); }
        }

        public bool IsBroncoChallSession
        {
            get { return isBroncoChallSession; }
            set { ChangeProperty(ref isBroncoChallSession, value); }
        }

        public string DeviceSerialNumber => Device?.Info.SerialNumber;

        /// <summary>
        /// Created on first read from the current difficulty level; that same first read also sets
        /// IsIncentiveVisible to the negation of ShouldUseIncentive, so reading this property
        /// changes the visibility flag.
        /// </summary>
        public IncentiveConfiguration IncentiveConfiguration
        {
            get
            {
                if (_incentiveConfiguration == null)
                {
                    _incentiveConfiguration = IncentiveUtility.GetIncentiveConfiguration((byte)IncentiveDifficultyLevel);

                    IsIncentiveVisible = !IncentiveUtility.ShouldUseIncentive();
                }

                return _incentiveConfiguration;
            }
        }

        public int IncentiveDifficultyLevel
        {
            get { return _incentiveDifficultyLevel; }
            set
            {
                _incentiveDifficultyLevel = value;
                // Reading IncentiveConfiguration here builds it if needed, with its visibility
                // side effect. In an unchecked context the byte cast keeps only the low 8 bits,
                // e.g. 300 becomes 44.
                if (IncentiveConfiguration != null)
                {
                    _incentiveConfiguration.DifficultyLevel = (byte)_incentiveDifficultyLevel;
                }
                NotifyPropertyChanged(nameof(IncentiveDifficultyLevel));
            }
        }

        public bool IsIncentiveVisible
        {
            get { return _isIncentiveVisible; }
            set { ChangeProperty(ref _isIncentiveVisible, value); }
        }

        internal TestType TestType { get; set; }

        internal PrePostTrialCode PrePostTrial { get; set; }

        public bool IsRFIDDevice
        {
            get { return _isRFIDDevice; }
            set { ChangeProperty(ref _isRFIDDevice, value); }
        }

        public bool IsRFIDTurbine
        {
            get { return _isRFIDTurbine; }
            set { ChangeProperty(ref _isRFIDTurbine, value); }
        }

        public bool LimitExceeded
        {
            get { return _limitExceeded; }
            set { ChangeProperty(ref _limitExceeded, value); }
        }

        public string TurbineRFIDmessage
        {
            get { return _turbineRFIDmessage; }
            set { ChangeProperty(ref _turbineRFIDmessage, value); }
        }

        internal override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();

            AppEventsNotificationCenter<DesertEvent>.UnsubscribeToEvent(DesertEvent.Spi_FET_PlateauReached, this);
            AppEventsNotificationCenter<DesertEvent>.UnsubscribeToEvent(DesertEvent.CheckIncentiveVisibility, this);
            AppEventsNotificationCenter<DesertEvent>.UnsubscribeToEvent(DesertEvent.DeviceDisconnected, this);
            AppEventsNotificationCenter<DesertEvent>.UnsubscribeToEvent(DesertEvent.ConnectedDevice, this);
            AppEventsNotificationCenter<DesertEvent>.UnsubscribeToEvent(DesertEvent.RFIDConfigModified, this);
        }

        public override void OnEventChanged(DesertEvent appEvent, object parameter)
        {
            // Base handling runs first; then the five events subscribed in the constructor are
            // handled here.
            base.OnEventChanged(appEvent, parameter);

            switch (appEvent)
            {
                case DesertEvent.Spi_FET_PlateauReached:
                    {
                        FeedbackText = AppResources.StartBlowing;
                        break;
                    }

                case DesertEvent.CheckIncentiveVisibility:
                    {
                        // The parameter must be a boxed bool for this event, or the cast throws;
                        // the visible flag is set to its opposite.
                        bool isIncentiveEnabled = (bool)parameter;
                        IsIncentiveVisible = !isIncentiveEnabled;
                        break;
                    }

                case DesertEvent.DeviceDisconnected:
                    {
                        // Clearing the cache makes the next non-RFID ManageTurbines call read the
                        // stored setting again.
                        _turbineType = null;
                        break;
                    }

                case DesertEvent.ConnectedDevice:
                    {
                        // Virtual call, so a subclass override attaches its own handlers to the
                        // newly connected device.
                        SubscribeToDeviceEvents();
                        break;
                    }

                case DesertEvent.RFIDConfigModified:
                    {
                        ManageTurbines();
                        break;
                    }
            }
        }

        /// <summary>
        /// Refreshes turbine fields from the device. An RFID device's tag is read, and if no
        /// turbine is inserted the method returns early, leaving TurbineType and TurbineRFIDmessage
        /// unchanged. Otherwise the cached turbine is used, falling back to the stored
        /// Selected_Turbine setting, and the RFID fields are cleared.
        /// </summary>
        void ManageTurbines()
        {
            IsRFIDDevice = (Device?.Info.TypeId).IsRfidDevice();
            if (IsRFIDDevice)
            {
                RfidTurbineInfo rfidData = Device.GetRfidData();

                IsRFIDTurbine = rfidData.IsRfidTurbineInserted;
                if (IsRFIDTurbine == false) return;

                TurbineType = rfidData.TurbineType;
                TurbineRFIDmessage = GenerateRfidTurbineMessage(rfidData);
            }
            else
            {
                TurbineType = _turbineType ?? SettingService.GetSingle<TurbineType>(SettingKey.Selected_Turbine, false);
                _turbineType = TurbineType;
                IsRFIDTurbine = false;
                TurbineRFIDmessage = string.Empty;
            }
        }

        /// <summary>
        /// Chooses the tag text: an empty serial number means undetected; if the device may not
        /// manage the tag, no text; a reusable turbine shows remaining tests, or the limit text at
        /// zero; any other type shows tests done. E.g. reusable with TestNumber 3 gives the
        /// remaining-tests text with 3.
        /// </summary>
        private string GenerateRfidTurbineMessage(RfidTurbineInfo rfidData)
        {
            if(string.IsNullOrEmpty(rfidData.SerialNumber)) return AppResources4.RFIDTurbineUndetected;
            if (Device.IsAllowedToManageTheTag() == false) return string.Empty;

            if (rfidData.TurbineType == TurbineType.Reusable) {
                if (rfidData.TestNumber != 0) {
                    return string.Format(AppResources4.RFIDTurbineRemainingTests, rfidData.TestNumber);
                } else {
                    return AppResources4.RFIDTurbineTestLimitExceeded;
                }
            } else {
                return string.Format(AppResources4.RFIDTurbineDoneTests, rfidData.TestNumber);
            }
        }

        /// <summary>
        /// Hook for subclasses to switch the coaching text to keep-blowing when curve data arrives.
        /// </summary>
        protected void OnSpirometryCurvePoint()
        {
            FeedbackText = AppResources.KeepBlowing;
        }

        /// <summary>
        /// Device handler for the plateau or FET15 indicator; any other indicator value clears the
        /// feedback text.
        /// </summary>
        protected void OnPlateauOrFet15(object sender, PlateauOrFet15IndicatorArgs e)
        {
            switch (e.Indicator)
            {
                case PlateauOrFet15Indicator.PLATEAU:
                    {
                        FeedbackText = AppResources.PlateauReached;
                        break;
                    }
                case PlateauOrFet15Indicator.FET15:
                    {
                        FeedbackText = AppResources.Fet15Reached;
                        break;
                    }
                default:
                    {
                        FeedbackText = "";
                        break;
                    }
            }
        }
    }
}
