/*
 * Backs a form that creates or edits a patient record. The constructor stores four units of work
 * and a message box, wires the shared GenericListViewModel overlay through its add, update and
 * close delegates, caches existing patient codes, subscribes to customization changes and, under
 * ATS 2021, narrows the ethnic code list. Setters raise change notifications through
 * ChangeProperty, and the smoking fields cascade into one another: status resets the counts,
 * counts recompute pack-years, and the day, month and year parts keep the end date in step.
 * Derived classes call CheckPatientData to validate, GetPropertiesValue to copy values onto a
 * Patient entity, CreateLogDescription for history text and ClosePopup to dispose and broadcast.
 */
using SymeTro.Utility;
using AutoMapper;
using ClosedXML;
using SyviVia.Enums;
using BradeRio;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using DrataRa;
using DrataRa.Enums;
using DrataRa.Helper;
using DrataRa.Helpers;
using DrataRa.Helpers.Enums;
using DrataRa.Helpers.Services;
using DrataRa.Interfaces.UnitsOfWork;
using DrataRa.Interfaces.Views;
using DrataRa.Properties;
using DrataRa.Services;
using DrataRa.Services.Customization;
using DrataRa.Views;

namespace DrataRa.ViewModels.PatientList
{
    /// <summary>
    /// The PatientUpsertViewModel, samething that the Patient, but with more properties.
    /// </summary>
    public class PatientUpsertViewModel : DesertViewModel
    {
        /// <summary>
        /// Called with the old value, the new value, the backing field name, the property name and
        /// a recalculation request. A false result makes the SmokingStatusCode and PackYear setters
        /// drop the new value.
        /// </summary>
        public System.Func<object, object, string, string, global::DrataRa.Enums.SessionRecalculationRequest, bool> CriticalPropertyChangedHandler;
        /// <summary>
        /// CheckPatientData raises this once the patient-code checks have run and before the birth
        /// date, gender, ethnicity and smoking checks add their messages. Subscribers get the same
        /// list instance, which is extended afterwards.
        /// </summary>
        public event Action<List<string>> OnCheckValidationError;

        /// <summary>
        /// Boxes both values to object for the handler. With no handler attached it returns true,
        /// so guarded setters accept every change by default.
        /// </summary>
        public bool TriggerCriticalPropertyChange<T>(T previousValue, T newValue, string privateFieldName, string publicPropertyName, SessionRecalculationRequest request)
        {
            return CriticalPropertyChangedHandler?.Invoke(previousValue, newValue, privateFieldName, publicPropertyName, request) ?? true;
        }

        #region Private fields

        /// <summary>
        /// Starts as the full ethnic code list. FilterEthnicCodesForProvider may swap it for an ATS
        /// 2021 list, but only while constructing a new patient.
        /// </summary>
        public List<EnumObject<BradeRio.EthnicCode>> EthnicCodes { get; set; } = EnumsLists.EthnicCodeObjectList;

        /// <summary>
        /// Original Weight.
        /// </summary>
        protected double originalWeight = -1;

        /// <summary>
        /// Original Height.
        /// </summary>
        protected double originalHeight = -1;

        /// <summary>
        /// Day and month both start at 1, so setting only the year builds a date on the first day
        /// of the first month.
        /// </summary>
        int dayOfEndSmokingDate = 1;
        int monthOfEndSmokingDate = 1;

        #endregion Private fields

        /// <summary>
        /// Read once in the constructor from an integer setting cast to the enum. If that read
        /// throws, the field keeps its default value.
        /// </summary>
        protected readonly BradeRio.AtsStandard _atsStandard;
        /// <summary>
        /// Both providers are read only when the standard is ATS_2021. Otherwise they keep their
        /// enum defaults, which IsAtsStandardEthnicityError never reaches because its first
        /// condition fails.
        /// </summary>
        protected readonly BradeRio.PredictedValuesProvider _primaryPredictedProvider;
        protected readonly BradeRio.PredictedValuesProvider _secondaryPredictedProvider;
        /// <summary>
        /// Assigned only by FilterEthnicCodesForProvider. It stays null when the ATS 2021 branch of
        /// the constructor does not run.
        /// </summary>
        protected List<EnumObject<BradeRio.EthnicCode>> _ats2021EthnicCodes;

        /// <summary>
        /// Disposed, together with the other three units of work, by ClosePopup, so the view model
        /// cannot query data after closing.
        /// </summary>
        protected IPatientUnitOfWork _patientUnitOfWork;
        private readonly IGroupUnitOfWork _groupsUnitOfWork;
        private readonly ISymptomUnitOfWork _symptomUnitOfWork;
        private readonly IRiskFactorsUnitOfWork _riskFactorUnitOfWork;
        protected IValneviaMessageBox _valneviaMessageBox;

        bool _secondaryInformationHidden;
        bool _symptomsHidden;
        bool _packetYearsDateHidden;
        /// <summary>
        /// Fixed at construction. It decides whether the ethnic list may be narrowed and which
        /// patient event ClosePopup raises.
        /// </summary>
        private readonly bool IsNewPatient;

        /// <summary>
        /// Check if were are creating or updating a patient.
        /// </summary>        
        public PatientUpsertViewModel(IPatientUnitOfWork patientUnitOfWork, IGroupUnitOfWork groupsUnitOfWork,
            ISymptomUnitOfWork symptomUnitOfWork, IRiskFactorsUnitOfWork riskFactorUnitOfWork,
            IValneviaMessageBox valneviaMessageBox, bool isNewPatient = true)
        {
            _patientUnitOfWork = patientUnitOfWork;
            _groupsUnitOfWork = groupsUnitOfWork;
            _symptomUnitOfWork = symptomUnitOfWork;
            _riskFactorUnitOfWork = riskFactorUnitOfWork;
            _valneviaMessageBox = valneviaMessageBox;

            // One overlay instance is reused for groups, symptoms and risk factors. The callbacks
            // read ViewType to decide which entity they act on.
            GenericListViewModel = new GenericListViewModel();
            GenericListViewModel.OnAddNewItemDelegate += AddNewGenericItem;
            GenericListViewModel.OnUpdateItemDelegate += UpdateGenericItem;
            GenericListViewModel.OnCloseGenericPopupDelegate += CloseGenericItemList;

            // Cached once here. GenerateAutoID uses it to avoid collisions, and CheckPatientData
            // uses it when updating, so codes saved after construction are not in it.
            ExistingPatientCodes = patientUnitOfWork.GetAllPatientCodes();

            // Must be assigned before the try block below, because FilterEthnicCodesForProvider
            // returns early for existing patients.
            IsNewPatient = isNewPatient;

            // A static event holds a reference to this instance until OnViewUnloaded removes the
            // handler.
            CustomizationService.CustomFileObjectChanged += CustomFileObjectChangedHandler;
            // Applies the current customization right away, since the event only reports later
            // changes.
            UpdateVisibilityBasedOnCustomFileObject();

            // Any exception from the settings reads is swallowed. The providers keep their
            // defaults and EthnicCodes stays the full list.
            try
            {
                int atsStandardConstant = SettingService.GetSingleInteger(SettingKey.AtsStandard, false);
                _atsStandard = (BradeRio.AtsStandard)atsStandardConstant;

                // Only ATS 2021 needs the two predicted-value providers and a filtered ethnic
                // list.
                if (_atsStandard == BradeRio.AtsStandard.ATS_2021)
                {
                    _primaryPredictedProvider = SettingService.GetSingle<BradeRio.PredictedValuesProvider>(SettingKey.Primary_Predicted_Provider, false);
                    _secondaryPredictedProvider = SettingService.GetSingle<BradeRio.PredictedValuesProvider>(SettingKey.Secondary_Predicted_Provider, false);

                    FilterEthnicCodesForProvider();
                }
            }
            catch { }
        }

        /// <summary>
        /// These three flags let the view hide sections. UpdateVisibilityBasedOnCustomFileObject
        /// sets them from the customization service.
        /// </summary>
        public bool SecondaryInformationHidden
        {
            get => _secondaryInformationHidden;
            set => ChangeProperty(ref _secondaryInformationHidden, value);
        }

        public bool SymptomsHidden
        {
            get => _symptomsHidden;
            set => ChangeProperty(ref _symptomsHidden, value);
        }

        public bool PacketYearsDateHidden
        {
            get => _packetYearsDateHidden;
            set => ChangeProperty(ref _packetYearsDateHidden, value);
        }

        private void CustomFileObjectChangedHandler(object sender, EventArgs e)
        {
            UpdateVisibilityBasedOnCustomFileObject();
        }

        /// <summary>
        /// Re-evaluates all three sections each time, so a customization change can show a section
        /// again as well as hide it.
        /// </summary>
        private void UpdateVisibilityBasedOnCustomFileObject()
        {
            SymptomsHidden = CustomizationService.Instance.MustBeHidden(CustomizationItem.PatientsAddEditSymptoms);
            PacketYearsDateHidden = CustomizationService.Instance.MustBeHidden(CustomizationItem.PatientsAddEditSmokerPacketYears);
            SecondaryInformationHidden = CustomizationService.Instance.MustBeHidden(CustomizationItem.PatientsAddEditSecondaryInformation);
        }

        /// <summary>
        /// Detaches from the static customization event so the view model is no longer kept alive
        /// or updated after its view is gone.
        /// </summary>
        public override void OnViewUnloaded()
        {
            base.OnViewUnloaded();

            CustomizationService.CustomFileObjectChanged -= CustomFileObjectChangedHandler;
        }

        #region Public Properties

        /// <summary>
        /// Gets a value indicating whether the measurement unit is metric.
        /// </summary>
        public static bool IsMeasurementUnitMetric => CultureConfiguration.IsMetric;

        bool _isProgressBarVisible;

        public bool IsProgressBarVisible
        {
            get => _isProgressBarVisible;
            set => ChangeProperty(ref _isProgressBarVisible, value);
        }

        GenericListViewModel genericListViewModel;

        /// <summary>
        /// The setter assigns without raising a change notification. The constructor sets it once
        /// before any binding reads it.
        /// </summary>
        public GenericListViewModel GenericListViewModel
        {
            get => genericListViewModel;
            set => genericListViewModel = value;
        }

        /// <summary>
        /// Records which list the overlay is showing. ManageOpening sets it, and UpdateGenericItem,
        /// AddNewGenericItem and CloseGenericItemList branch on it.
        /// </summary>
        private ViewTypes ViewType;
        private bool _isOverlayPopupVisible;

        /// <summary>
        /// Only ManageOpening (true) and CloseGenericItemList (false) change this.
        /// </summary>
        public bool IsOverlayPopupVisible
        {
            get => _isOverlayPopupVisible;
            private set => ChangeProperty(ref _isOverlayPopupVisible, value);
        }

        /// <summary>
        /// The metric label is built from the height text plus the short unit and a required-field
        /// asterisk. The imperial label is a single resource string.
        /// </summary>
        public static string HeightText => IsMeasurementUnitMetric ? AppResources.Height + " (" + AppResources.Centimeters_short + ")*" : AppResources.HeightInFeet;

        public static string WeightText => IsMeasurementUnitMetric ? AppResources.Weight + " (" + AppResources.Kilos_short + ")*" : AppResources.Weight + " (" + AppResources.Pounds + ")*";

        /// <summary>
        /// Holds the full catalogue of groups, risk factors or symptoms that passed the filter. One
        /// of the Load…ForListView methods rebuilds it each time the overlay opens.
        /// </summary>
        private List<Object> objectList;

        public List<Object> ObjectList
        {
            get => objectList;
            set => ChangeProperty(ref objectList, value);
        }

        private List<Object> existingObjectList;

        /// <summary>
        /// When the field is null the getter returns a fresh list that is not stored. The load
        /// methods therefore assign a new list first, so their Add calls land in the stored field.
        /// </summary>
        public List<Object> ExistingObjectList
        {
            get => existingObjectList ?? new List<Object>();
            set => ChangeProperty(ref existingObjectList, value);
        }

        #region Text Properties

        List<string> ExistingPatientCodes { get; set; }

        /// <summary>
        /// Each read builds a new command. It assigns through the Code setter so the view is
        /// notified, and passes the cached codes so the generated code avoids them.
        /// </summary>
        public SimpleCommand GenerateAutoID
        {
            get
            {
                return new SimpleCommand(() =>
                {
                    Code = Utils.GenerateRandomPatientCode(ExistingPatientCodes);
                });
            }
        }

        /// <summary>
        /// Gets or sets the Patient ID.
        /// </summary>
        private int id;

        public int ID
        {
            get { return id; }
            set => ChangeProperty(ref id, value);
        }

        /// <summary>
        /// Gets or sets the code.
        /// </summary>
        private string code;

        public string Code
        {
            get { return code; }
            set => ChangeProperty(ref code, value);
        }

        /// <summary>
        /// Gets or sets the First Name.
        /// </summary>
        private string firstName;

        public string FirstName
        {
            get { return firstName; }
            set => ChangeProperty(ref firstName, value);
        }

        /// <summary>
        /// Gets or sets the Last Name.
        /// </summary>
        private string lastName;

        public string LastName
        {
            get { return lastName; }
            set => ChangeProperty(ref lastName, value);
        }

        /// <summary>
        /// Gets the full name.
        /// </summary>
        public string FullName
        {
            // Plain concatenation, so two null names give a single space.
            get { return FirstName + " " + LastName; }
        }

        /// <summary>
        /// Gets or sets the BMI
        /// </summary>
        private double bmi;

        public double Bmi
        {
            get { return bmi; }
            set
            {
                // Skips ChangeProperty when the rounded value computed by SetBmi has not changed.
                if (bmi != value)
                    ChangeProperty(ref bmi, value);
            }
        }

        /// <summary>
        /// Gets the Gender codes.
        /// </summary>
        public List<EnumObject<GenderCode>> GenderCodes => EnumsLists.GenderCodeList;

        /// <summary>
        /// Original Ethnicity.
        /// </summary>
        protected string originalEthnic;

        protected string originalGender;

        private string _birthPlace;

        public string BirthPlace
        {
            get => _birthPlace;
            set => ChangeProperty(ref _birthPlace, value);
        }

        private string _address;

        public string Address
        {
            get => _address;
            set => ChangeProperty(ref _address, value);
        }

        private string _emailAddress;

        public string EmailAddress
        {
            get => _emailAddress;
            set => ChangeProperty(ref _emailAddress, value);
        }

        private string _phoneNumber;

        public string PhoneNumber
        {
            get => _phoneNumber;
            set => ChangeProperty(ref _phoneNumber, value);
        }

        protected List<PatientGroup> patientGroup;

        /// <summary>
        /// Gets or sets the Patient Group.
        /// </summary>
        public virtual List<PatientGroup> PatientGroup
        {
            // Creates and stores an empty list on first read, so callers can Clear, Add or ForEach
            // without null checks.
            get => patientGroup = patientGroup ?? new List<PatientGroup>();
            set
            {
                ChangeProperty(ref patientGroup, value);
                // PatientGroup is a List and raises no item events, so the display text is rebuilt
                // whenever a whole new list is assigned.
                UpdateTextGroupListContent();
            }
        }

        private string _textGroupList;

        public string TextGroupList
        {
            get { return _textGroupList; }
            set => ChangeProperty(ref _textGroupList, value);
        }

        /// <summary>
        /// Gets or sets the Risk Factors and Symptoms.
        /// </summary>
        protected ObservableCollection<PatientRiskFactor> patientRiskFactor;

        public virtual ObservableCollection<PatientRiskFactor> PatientRiskFactor
        {
            // Same lazy creation as PatientGroup. As an ObservableCollection it notifies the view
            // when items are added or removed.
            get => patientRiskFactor = patientRiskFactor ?? new ObservableCollection<PatientRiskFactor>();
            set => ChangeProperty(ref patientRiskFactor, value);
        }

        protected ObservableCollection<PatientSymptom> patientSymptom;

        public virtual ObservableCollection<PatientSymptom> PatientSymptom
        {
            get => patientSymptom = patientSymptom ?? new ObservableCollection<PatientSymptom>();
            set => ChangeProperty(ref patientSymptom, value);
        }

        protected string originalDateOfBirth;

        private string additionalNotes;

        public string AdditionalNotes
        {
            get => additionalNotes;
            set => ChangeProperty(ref additionalNotes, value);
        }

        private string healthCareProvider;

        public string HealthCareProvider
        {
            get => healthCareProvider;
            set => ChangeProperty(ref healthCareProvider, value);
        }

        private string _company;

        public string Company
        {
            get => _company;
            set => ChangeProperty(ref _company, value);
        }

        public List<EnumObject<SmokingStatus>> SmockingStatusCodes => EnumsLists.SmokingStatusList;

        protected EnumObject<SmokingStatus> smokingStatusCode;

        /// <summary>
        /// The change is applied only when the value differs and the critical-change handler
        /// approves it. With Former_Smoker both the smoker fields and the end date show. With
        /// Non_Smoker both hide. Any other status shows the smoker fields and hides the end date.
        /// </summary>
        public EnumObject<SmokingStatus> SmokingStatusCode
        {
            get { return smokingStatusCode; }
            set
            {
                if (smokingStatusCode != value
                    && TriggerCriticalPropertyChange(smokingStatusCode, value, nameof(smokingStatusCode), nameof(SmokingStatusCode), SessionRecalculationRequest.HistorySessionsGeneration))
                {
                    ChangeProperty(ref smokingStatusCode, value);

                    // These flags must be updated before the resets below, because SetPackYear
                    // reads IsInfoSmokerVisible.
                    IsInfoSmokerVisible = smokingStatusCode.EnumElement != SmokingStatus.Non_Smoker;
                    IsInfoEndDateSmokerVisible = smokingStatusCode.EnumElement == SmokingStatus.Former_Smoker;

                    // The counts are cleared through their setters, and each of those calls
                    // SetPackYear, which now writes 0. The end date is cleared last; its setter
                    // skips splitting because the value is null.
                    if (value.EnumElement == SmokingStatus.Non_Smoker)
                    {
                        SmokerYears = 0;
                        SmokerMonths = 0;
                        CigarettesPerDay = 0;
                        PackYear = 0;
                        DayOfEndSmokingDate = 1;
                        MonthOfEndSmokingDate = 1;
                        YearOfEndSmokingDate = null;
                        DateOfEndSmokingDate = null;
                    }
                }
            }
        }

        private int cigarettesPerDay;

        public int CigarettesPerDay
        {
            get => cigarettesPerDay;
            set
            {
                // Each count change recomputes pack-years. The same pattern is used by SmokerYears
                // and SmokerMonths.
                if (cigarettesPerDay != value)
                {
                    ChangeProperty(ref cigarettesPerDay, value);
                    SetPackYear();
                }
            }
        }

        private int smokerYears;

        public int SmokerYears
        {
            get => smokerYears;
            set
            {
                if (smokerYears != value)
                {
                    ChangeProperty(ref smokerYears, value);
                    SetPackYear();
                }
            }
        }

        private int smokerMonths;

        public int SmokerMonths
        {
            get => smokerMonths;
            set
            {
                if (smokerMonths != value)
                {
                    ChangeProperty(ref smokerMonths, value);
                    SetPackYear();
                }
            }
        }

        protected double packYear;

        public double PackYear
        {
            get => packYear;
            set
            {
                // Both the inequality test and the handler see the unrounded value. Only an
                // accepted value is truncated to two decimals.
                if (packYear != value
                    && TriggerCriticalPropertyChange(packYear, value, nameof(packYear), nameof(PackYear), SessionRecalculationRequest.HistorySessionsGeneration))
                {
                    // Floor truncates toward negative infinity. For example, 12.3456 becomes
                    // 1234.56, then 1234, then 12.34, and -1.235 becomes -1.24.
                    value = Math.Floor(value * 100) / 100;
                    ChangeProperty(ref packYear, value);
                }
            }
        }

        /// <summary>
        /// Pack-years are computed only while the smoker section is visible. Otherwise the property
        /// is forced to 0, which still goes through the PackYear guard.
        /// </summary>
        private void SetPackYear()
        {
            if (IsInfoSmokerVisible)
                PackYear = Helper.PatientService.PackYear(CigarettesPerDay, SmokerYears, SmokerMonths);
            else
                PackYear = 0;
        }

        /// <summary>
        /// Rebuilds the end date from the stored day, month and year, writing the backing field
        /// directly. This avoids a loop back through DateOfEndSmokingDate and raises no
        /// notification for the date.
        /// </summary>
        public int DayOfEndSmokingDate
        {
            get => dayOfEndSmokingDate;
            set
            {
                if (dayOfEndSmokingDate != value)
                {
                    ChangeProperty(ref dayOfEndSmokingDate, value);

                    // If the parts form no valid date, such as a day beyond the month's length,
                    // the DateTime constructor throws and the date becomes null.
                    try
                    {
                        if (YearOfEndSmokingDate.HasValue)
                            dateOfEndSmokingDate = new DateTime(yearOfEndSmokingDate.Value, monthOfEndSmokingDate, dayOfEndSmokingDate);
                    }
                    catch { dateOfEndSmokingDate = null; }
                }
            }
        }

        public int MonthOfEndSmokingDate
        {
            get => monthOfEndSmokingDate;
            set
            {
                if (monthOfEndSmokingDate != value)
                {
                    ChangeProperty(ref monthOfEndSmokingDate, value);

                    try
                    {
                        if (YearOfEndSmokingDate.HasValue)
                            dateOfEndSmokingDate = new DateTime(yearOfEndSmokingDate.Value, monthOfEndSmokingDate, dayOfEndSmokingDate);
                    }
                    catch { dateOfEndSmokingDate = null; }
                }
            }
        }

        private int? yearOfEndSmokingDate;

        public int? YearOfEndSmokingDate
        {
            get => yearOfEndSmokingDate;
            set
            {
                // A value of 0 is ignored. Assigning null clears the year but leaves the built
                // date untouched, because the rebuild below only runs when a year exists.
                if (yearOfEndSmokingDate != value && value != 0)
                {
                    ChangeProperty(ref yearOfEndSmokingDate, value);

                    try
                    {
                        if (yearOfEndSmokingDate.HasValue)
                            dateOfEndSmokingDate = new DateTime(yearOfEndSmokingDate.Value, monthOfEndSmokingDate, dayOfEndSmokingDate);
                    }
                    catch { dateOfEndSmokingDate = null; }
                }
            }
        }

        DateTime? dateOfEndSmokingDate;

        public DateTime? DateOfEndSmokingDate
        {
            get => dateOfEndSmokingDate;
            set
            {
                // A non-null date is split into day, month and year through their setters, in that
                // order. When any part differs, the last part setter to run rebuilds the field
                // from all three new parts, which drops the time of day.
                if (dateOfEndSmokingDate != value)
                {
                    ChangeProperty(ref dateOfEndSmokingDate, value);
                    if (value != null)
                    {
                        DayOfEndSmokingDate = value.Value.Day;
                        MonthOfEndSmokingDate = value.Value.Month;
                        YearOfEndSmokingDate = value.Value.Year;
                    }
                }
            }
        }

        private bool isInfoSmokerVisible;

        public bool IsInfoSmokerVisible
        {
            get => isInfoSmokerVisible;
            set => ChangeProperty(ref isInfoSmokerVisible, value);
        }

        private bool isInfoEndDateSmokerVisible;

        public bool IsInfoEndDateSmokerVisible
        {
            get => isInfoEndDateSmokerVisible;
            set => ChangeProperty(ref isInfoEndDateSmokerVisible, value);
        }

        /// <summary>
        /// When set, ClosePopup for a new patient also raises CreateNewTriageOrder before
        /// AddPatientFromPatients.
        /// </summary>
        public bool IsCalledFromWorkListManager { get; set; }

        #endregion

        #endregion Public Properties

        #region Commands

        #region OpenRiskFactorsCommand command

        /// <summary>
        /// Command to show the risk Factors.
        /// </summary>
        public SimpleCommand AddRiskFactorsCommand
        {
            // Each getter returns a new command. The three open commands differ only in the view
            // type and the resource texts passed to ManageOpening.
            get
            {
                return new SimpleCommand(() =>
                {
                    ManageOpening(ViewTypes.RiskFactor, AppResources.RiskFactors,
                            AppResources.RiskFactorsSearch, AppResources.CreateNewRiskFactor);
                });
            }
        }

        public SimpleCommand OpenGroupsCommand
        {
            get
            {
                return new SimpleCommand(() =>
                {
                    ManageOpening(ViewTypes.Groups, AppResources.Groups,
                            AppResources.GroupSearch, AppResources.CreateNewGroup);
                });
            }
        }

        public SimpleCommand OpenSymtomps
        {
            get
            {
                return new SimpleCommand(() =>
                {
                    ManageOpening(ViewTypes.Symtomps, AppResources.Symptoms,
                            AppResources.SearchSymptomps, AppResources.AddSymptoms);
                });
            }
        }

        /// <summary>
        /// RelayCommand passes the bound item as the parameter, which DeleteRiskItem casts to
        /// PatientRiskFactor.
        /// </summary>
        public RelayCommand DeleteRiskItemCommand
        {
            get
            {
                return new RelayCommand(DeleteRiskItem);
            }
        }

        public RelayCommand DeleteSymptomItemCommand
        {
            get
            {
                return new RelayCommand(DeleteSymptomItem);
            }
        }

        private void DeleteRiskItem(object obj)
        {
            // The description shown in the confirmation comes from the linked RiskFactor. Removal
            // from the bound collection happens only after the user confirms.
            PatientRiskFactor itemToRemove = obj as PatientRiskFactor;

            Deletion(itemToRemove.RiskFactor.Description, () => { PatientRiskFactor.Remove(itemToRemove); }, AppResources.ConfirmRiskDeletion);
        }

        private void DeleteSymptomItem(object obj)
        {
            PatientSymptom itemToRemove = obj as PatientSymptom;

            Deletion(itemToRemove.Symptom.Description, () => { PatientSymptom.Remove(itemToRemove); }, AppResources.ConfirmRiskDeletion);
        }

        /// <summary>
        /// Builds the prompt as the quoted description, a line break and the confirmation text. It
        /// asks through the static ValneviaMessageBox.Instance, not the injected
        /// _valneviaMessageBox, and runs the action only on a true answer.
        /// </summary>
        private void Deletion(string itemDescription, Action action, string confirmationString)
        {
            var completeMessageString = "'" + itemDescription + "' \r\n " + confirmationString;

            var deleted = ValneviaMessageBox.Instance.AskForConfirmationDialog(completeMessageString);

            if (deleted)
                action.Invoke();
        }

        #endregion OpenRiskFactorsCommand command

        #endregion Commands

        #region Public Methods

        /// <summary>
        /// Handles a rename from the overlay. It returns null for an unknown view type, false after
        /// an error message for empty or duplicate text, and otherwise the unit of work's update
        /// result.
        /// </summary>
        private bool? UpdateGenericItem(BaseModel item, string itemDescription)
        {
            if (string.IsNullOrEmpty(itemDescription))
            {
                _valneviaMessageBox.ShowErrorMessage(AppResources1.NullValueNotAllowed);
                return false;
            }
            switch (ViewType)
            {
                case ViewTypes.Groups:
                    {
                        // The item's Description is overwritten before the duplicate check, so the
                        // object holds the new text whichever branch follows.
                        Group g = item as Group;
                        g.Description = itemDescription;
                        // The existence check receives the item's own Id here, while
                        // AddNewGenericItem passes 0.
                        if (!this._groupsUnitOfWork.DescriptionGroupAlreadyExists(g.Id, g.Description))
                            return _groupsUnitOfWork.UpdateGroup(g);
                        else
                            return AlreadyExists(global::DrataRa.Properties.AppResources.AlreadyExistingGroup);
                    }

                case ViewTypes.Symtomps:
                    {
                        Symptom s = item as Symptom;
                        s.Description = itemDescription;
                        if (!this._symptomUnitOfWork.DescriptionSymptomAlreadyExists(s.Id, s.Description))
                            return _symptomUnitOfWork.UpdateSymptom(s);
                        else
                            return AlreadyExists(global::DrataRa.Properties.AppResources.AlreadyExistingSymptom);
                    }

                case ViewTypes.RiskFactor:
                    {
                        RiskFactor r = item as RiskFactor;
                        r.Description = itemDescription;
                        if (!this._riskFactorUnitOfWork.DescriptionRiskAlreadyExists(r.Id, r.Description))
                            return _riskFactorUnitOfWork.UpdateRiskFactor(r);
                        else
                            return AlreadyExists(global::DrataRa.Properties.AppResources.AlreadyExistingRiskFactor);
                    }
                default:
                    return null;
            }

            // Shows the duplicate message and returns false, the same result the empty-text check
            // gives.
            bool AlreadyExists(string msg)
            {
                _valneviaMessageBox.ShowErrorMessage(msg);

                return false;
            }
        }

        /// <summary>
        /// Handles creation from the overlay. It returns the entity the unit of work creates, or
        /// null after an error message when the text is empty, already exists, or the view type is
        /// unknown.
        /// </summary>
        private BaseModel AddNewGenericItem(string itemDescription)
        {
            if (string.IsNullOrEmpty(itemDescription))
            {
                _valneviaMessageBox.ShowErrorMessage(AppResources1.NullValueNotAllowed);
                return null;
            }

            switch (ViewType)
            {
                case ViewTypes.Groups:
                    {
                        if (!this._groupsUnitOfWork.DescriptionGroupAlreadyExists(0, itemDescription))
                            return _groupsUnitOfWork.AddGroup(itemDescription);
                        else
                        {
                            _valneviaMessageBox.ShowErrorMessage(AppResources.AlreadyExistingGroup);
                            return null;
                        }
                    }

                case ViewTypes.Symtomps:
                    {
                        if (!this._symptomUnitOfWork.DescriptionSymptomAlreadyExists(0, itemDescription))
                            return _symptomUnitOfWork.AddSymptom(itemDescription);
                        else
                        {
                            _valneviaMessageBox.ShowErrorMessage(AppResources.AlreadyExistingSymptom);
                            return null;
                        }
                    }

                case ViewTypes.RiskFactor:
                    {
                        if (!this._riskFactorUnitOfWork.DescriptionRiskAlreadyExists(0, itemDescription))
                            return _riskFactorUnitOfWork.AddRiskFactor(itemDescription);
                        else
                        {
                            _valneviaMessageBox.ShowErrorMessage(AppResources.AlreadyExistingRiskFactor);
                            return null;
                        }
                    }

                default:
                    return null;
            }
        }

        /// <summary>
        /// The overlay is hidden and CloseGenericPopup is broadcast whether or not the user saved.
        /// Only on save is the patient's link collection for the current ViewType replaced by new
        /// link objects built from the selection.
        /// </summary>
        private void CloseGenericItemList(bool save, List<BaseModel> selectedList)
        {
            IsOverlayPopupVisible = false;
            AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.CloseGenericPopup);

            if (save)
            {
                switch (ViewType)
                {
                    case ViewTypes.Groups:
                        {
                            // Clearing and re-adding replaces every existing PatientGroup object.
                            // A List raises no item events, so the display text is refreshed
                            // explicitly after the loop.
                            PatientGroup.Clear();
                            foreach (var item in selectedList)
                            {
                                PatientGroup newPatientGroup = new PatientGroup();
                                newPatientGroup.Group = item as Group;

                                PatientGroup.Add(newPatientGroup);
                            }
                            UpdateTextGroupListContent();
                        }
                        break;

                    case ViewTypes.Symtomps:
                        {
                            // PatientSymptom and PatientRiskFactor are ObservableCollections, so
                            // Clear and Add notify the view without an extra refresh.
                            PatientSymptom.Clear();
                            foreach (var item in selectedList)
                            {
                                PatientSymptom newPatientSymptom = new PatientSymptom();
                                newPatientSymptom.Symptom = item as Symptom;

                                PatientSymptom.Add(newPatientSymptom);
                            }
                        }
                        break;

                    case ViewTypes.RiskFactor:
                        {
                            PatientRiskFactor.Clear();
                            foreach (var item in selectedList)
                            {
                                PatientRiskFactor newPatientRiskFactor = new PatientRiskFactor();
                                newPatientRiskFactor.RiskFactor = item as RiskFactor;

                                PatientRiskFactor.Add(newPatientRiskFactor);
                            }
                        }
                        break;

                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Creates the metadata for the history log.
        /// </summary>
        /// <param name="gender">The gender.</param>
        /// <param name="ethnicity">The ethnicity.</param>
        /// <param name="dateOfBirth">The date of birth.</param>
        /// <param name="weight">The weight.</param>
        /// <param name="height">The height.</param>
        /// <returns></returns>
        protected string CreateLogDescription(EnumObject<GenderCode> gender, EnumObject<BradeRio.EthnicCode> ethnicity, DateTime dateOfBirth, double weight, double height)
        {
            // Produces "Name old - new" entries joined by ", ", and the first entry starts with a
            // space. For example, a gender change and a height change from 170 to 172 give "
            // Gender A - B, Height 170 - 172". Nothing changed gives an empty string.
            string logDescription = "";

            void FormatValues(string propertyName, string oldValue, string newValue)
            {
                logDescription = string.Format("{0}{1}{2} {3} - {4}", logDescription, string.IsNullOrEmpty(logDescription) ? " " : ", ", propertyName, oldValue, newValue);
            }

            // A field is compared only once its original was recorded: a non-empty string, or
            // anything other than -1 for height and weight.
            if (!string.IsNullOrEmpty(originalGender) && !originalGender.Equals(gender.LocalizedDescription))
            {
                FormatValues(AppResources.Gender, originalGender, gender.LocalizedDescription);
            }
            if (!string.IsNullOrEmpty(originalEthnic) && !originalEthnic.Equals(ethnicity.LocalizedDescription))
            {
                FormatValues(AppResources.EthnicGroup, originalEthnic, ethnicity.LocalizedDescription);
            }
            // Dates are compared as short-date strings in the current UI culture, so a change that
            // keeps the same day is not logged.
            if (!string.IsNullOrEmpty(originalDateOfBirth) && !originalDateOfBirth.Equals(dateOfBirth.ToString(CultureInfo.CurrentUICulture.DateTimeFormat.ShortDatePattern)))
            {
                FormatValues(AppResources.BirthdayDate, originalDateOfBirth, dateOfBirth.ToString(CultureInfo.CurrentUICulture.DateTimeFormat.ShortDatePattern));
            }
            if (originalHeight != -1 && originalHeight != height)
            {
                FormatValues(AppResources.Height, originalHeight.ToString(), height.ToString());
            }
            if (originalWeight != -1 && originalWeight != weight)
            {
                FormatValues(AppResources.Weight, originalWeight.ToString(), weight.ToString());
            }

            return logDescription;
        }

        /// <summary>
        /// Closes the pop up.
        /// </summary>
        protected void ClosePopup(bool IsSavingConfirmed = true)
        {
            // All four units of work are disposed before the popup closes. The view model must not
            // load or save anything after this call.
            _patientUnitOfWork?.Dispose();
            _groupsUnitOfWork?.Dispose();
            _symptomUnitOfWork?.Dispose();
            _riskFactorUnitOfWork?.Dispose();

            PopupUtility.ClosePopup(false);

            // The events carry the current ID. A new patient raises AddPatientFromPatients,
            // preceded by CreateNewTriageOrder when opened from the work list manager, and an edit
            // raises EditPatientFromPatients.
            if (IsSavingConfirmed)
            {
                if (IsNewPatient)
                {
                    if (IsCalledFromWorkListManager)
                        AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.CreateNewTriageOrder, ID);

                    AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.AddPatientFromPatients, ID);
                }
                else
                    AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.EditPatientFromPatients);
            }
        }

        /// <summary>
        /// Manages the opening.
        /// </summary>
        private void ManageOpening(ViewTypes viewType, string overlayTitle, string overlaySearchPlacehoder, string createNewListItemButtonText)
        {
            // ViewType is stored first so the overlay callbacks, which may run while it is open,
            // act on the right entity type.
            ViewType = viewType;

            IsOverlayPopupVisible = true;

            GenericListViewModel.OverlayTitle = overlayTitle;
            GenericListViewModel.FullName = FirstName + " " + LastName;
            GenericListViewModel.OverlaySearchPlacehoder = overlaySearchPlacehoder;
            GenericListViewModel.CreateNewListItemButtonText = createNewListItemButtonText;
            // The creation confirmation reuses the create-button text.
            GenericListViewModel.CreationConfirmMessageText = createNewListItemButtonText;
            GenericListViewModel.RenameContextMessageText = AppResources.Rename;
            GenericListViewModel.DeleteContextMessageText = AppResources.Delete;
            GenericListViewModel.ViewType = viewType;

            List<BaseModel> completeList = new List<BaseModel>();
            List<BaseModel> selectedList = new List<BaseModel>();

            // Each branch loads the full catalogue into ObjectList and collects the entities
            // behind the patient's current links as the preselected items. Both lists then go to
            // the overlay.
            if (viewType == ViewTypes.Groups)
            {
                LoadGroupsForListView();
                // LoadGroupsForListView is called with no filter. An empty string is contained in
                // every description, so every group is kept.
                ObjectList.ForEach(item => completeList.Add(item as Group));
                PatientGroup.ForEach(item =>
                {
                    selectedList.Add(item.Group);
                });
            }
            else if (viewType == ViewTypes.RiskFactor)
            {
                LoadRiskFactorsForListView();
                ObjectList.ForEach(item => completeList.Add(item as RiskFactor));
                PatientRiskFactor.ForEach(item =>
                {
                    selectedList.Add(item.RiskFactor);
                });
            }
            else if (viewType == ViewTypes.Symtomps)
            {
                LoadSymptomsForListView();
                ObjectList.ForEach(item => completeList.Add(item as Symptom));
                PatientSymptom.ForEach(item =>
                {
                    selectedList.Add(item.Symptom);
                });
            }

            GenericListViewModel.LoadAllItems(completeList, selectedList);
        }

        /// <summary>
        /// Loads the groups on list.
        /// </summary>
        private void LoadGroupsForListView(string filter = "")
        {
            // Filters the full set by a case-insensitive substring match on Description, then
            // records the patient's current links. For groups, links flagged Deleted are left out.
            List<Group> universeList = _groupsUnitOfWork.GetAllGroups();

            ObjectList = new List<Object>();
            universeList.FindAll(item =>
            {
                return item.Description.Contains(filter, StringComparison.OrdinalIgnoreCase);
            }).ForEach(item => ObjectList.Add(item));

            ExistingObjectList = new List<Object>();
            PatientGroup.ForEach(item =>
            {
                if (!item.Deleted)
                    ExistingObjectList.Add(item);
            });
        }

        /// <summary>
        /// Loads the risk factors on list.
        /// </summary>
        private void LoadRiskFactorsForListView(string filter = "")
        {
            List<RiskFactor> universeList = _riskFactorUnitOfWork.GetAllRiskFactors();

            ObjectList = new List<Object>();
            universeList.FindAll(item =>
            {
                return item.Description.Contains(filter, StringComparison.OrdinalIgnoreCase);
            }).ForEach(item => ObjectList.Add(item));

            ExistingObjectList = new List<Object>();
            // Unlike the group loader, every risk factor link is copied, with no Deleted check.
            PatientRiskFactor.ForEach(item =>
            {
                ExistingObjectList.Add(item);
            });
        }

        private void LoadSymptomsForListView(string filter = "")
        {
            List<Symptom> universeList = _symptomUnitOfWork.GetAllSymptoms();

            ObjectList = new List<Object>();
            universeList.FindAll(item =>
            {
                return item.Description.Contains(filter, StringComparison.OrdinalIgnoreCase);
            }).ForEach(item => ObjectList.Add(item));

            ExistingObjectList = new List<Object>();
            PatientSymptom.ForEach(item =>
            {
                ExistingObjectList.Add(item);
            });

        }

        /// <summary>
        /// Converts to metric unit.
        /// </summary>
        /// <param name="height">The height.</param>
        /// <param name="weight">The weight.</param>
        protected static (double height, double weight) ConvertToMetricUnit(double height, double weight, double feet, double inches)
        {
            // Metric input is returned unchanged. For imperial input, weight is always converted
            // from pounds, but height is converted only when feet is above 0. Feet and inches are
            // truncated to int first, so 5.9 feet counts as 5. With 0 feet the height argument
            // passes through as given.
            if (!IsMeasurementUnitMetric)
            {
                if (feet > 0)
                    height = MeasurementUnitConverter.ImperialToMetric_Length((int)feet, (int)inches);

                weight = MeasurementUnitConverter.PoundtoKg(weight);
            }

            return (height, weight);
        }

        /// <summary>
        /// Sets the bmi.
        /// </summary>
        /// <param name="height">The height.</param>
        /// <param name="weight">The weight.</param>
        protected void SetBmi(double height, double weight, double feet, double inches)
        {
            var (newHeight, newWeight) = ConvertToMetricUnit(height, weight, feet, inches);

            // BMI is kilograms divided by the square of height in metres, rounded to two places.
            // For example, 70 kg and 175 cm give 70 / 1.75² = 22.857, which becomes 22.86. A zero
            // height yields Infinity, or NaN when weight is also 0.
            Bmi = Math.Round(newWeight / Math.Pow(newHeight / 100, 2), 2);
        }

        protected void UpdateTextGroupListContent()
        {
            // Each += raises a change notification, because it goes through the TextGroupList
            // setter.
            TextGroupList = "";

            PatientGroup.ForEach(item =>
            {
                if (!item.Group.Deleted)
                    TextGroupList += (item.Group?.Description + "; ");
            });

            // Removes one character at Length - 2, the last semicolon. For example, "A; B; "
            // becomes "A; B ", keeping the trailing space.
            if (!string.IsNullOrEmpty(TextGroupList))
                TextGroupList = TextGroupList.Remove(TextGroupList.Length - 2, 1);
        }

        /// <summary>
        /// Checks the patient data.
        /// </summary>
        /// <param name="dateOfBirth">The date of birth.</param>
        /// <param name="gender">The gender.</param>
        /// <param name="ethnicity">The ethnicity.</param>
        protected bool CheckPatientData(DateTime dateOfBirth, EnumObject<GenderCode> gender, EnumObject<BradeRio.EthnicCode> ethnicity, bool isUpdating = false, string patientCode = null)
        {
            // Collects every problem into one message list and returns true only when it ends up
            // empty. With any errors, one combined error box is shown.
            List<string> msg = new List<string>();

            // When updating, the code is checked against the cached codes. An error is raised only
            // if the code exists, a previous code was passed, and the two differ. For example,
            // renaming P1 to an existing P2 fails, while keeping P1 passes.
            if (isUpdating)
            {
                if (ExistingPatientCodes == null)
                    ExistingPatientCodes = _patientUnitOfWork.GetAllPatientCodes();

                string existingPatientCode = ExistingPatientCodes.Find(item => item.Equals(Code));

                if (!string.IsNullOrEmpty(existingPatientCode) && patientCode != null && existingPatientCode != patientCode)
                    msg.Add(AppResources.PatientCodeAlreadyInserted + ": " + Code);
            }
            else
            {
                // When creating, a list unit of work is resolved and disposed by the using block.
                // A patient found by this code counts as a duplicate only if its Id differs from
                // ID.
                using (var patientListUnitOfWork = DrataRaDependencyInjector.Instance.Resolve<IPatientListUnitOfWork>())
                {
                    var existingPatient = patientListUnitOfWork.ExistingPatientByCode(Code);

                    if (existingPatient != null && existingPatient.Id != ID)
                        msg.Add(AppResources.PatientCodeAlreadyInserted + ": " + Code);
                }
            }

            if (string.IsNullOrEmpty(Code))
                msg.Add(AppResources.PatientCodeMissing);

            OnCheckValidationError?.Invoke(msg);

            // An unset DateTime equals DateTime.MinValue, so a default birth date fails here.
            if (dateOfBirth.Date <= DateTime.MinValue)
                msg.Add(AppResources.BirthDateValid);

            if (gender == null)
                msg.Add(AppResources.GenderMissing);

            if (ethnicity == null)
                msg.Add(AppResources.EthnicGroupMissing);

            // Both smoking checks run only once an end year exists. The end year may not precede
            // the birth year.
            if (YearOfEndSmokingDate != null && dateOfBirth.Year > YearOfEndSmokingDate)
                msg.Add(AppResources1.SmockingYearWrong);

            // The smoking years may not exceed the span from birth year to end year. For example,
            // born in year N with an end year of N+20, 25 smoker years is rejected.
            if (YearOfEndSmokingDate != null && SmokerYears > (YearOfEndSmokingDate - dateOfBirth.Year))
                msg.Add(AppResources1.InvalidSmokerYears);

            if (ethnicity != null && IsAtsStandardEthnicityError(ethnicity))
                msg.Add(AppResources4.InvalidEthnicGroupForAts2021);

            // The header and a blank line are put in front, and lines are joined with "\n\r", with
            // nothing after the entry whose first index is the last position.
            if (msg.Count > 0)
            {
                string errorsFound = AppResources.ErrorsFound;
                msg.Insert(0, " ");
                msg.Insert(0, errorsFound);
                string msgToView = string.Empty;
                msg.ForEach(item => msgToView += item + (msg.IndexOf(item) == msg.Count - 1 ? "" : "\n\r"));
                _valneviaMessageBox.ShowErrorMessage(msgToView);
            }

            return msg.Count == 0;
        }

        /// <summary>
        /// Gets the properties value.
        /// </summary>
        /// <param name="currentPatient">The current patient.</param>
        /// <param name="gender">The gender.</param>
        /// <param name="ethnicity">The ethnicity.</param>
        /// <param name="dateOfBirth">The date of birth.</param>
        /// <param name="weight">The weight.</param>
        /// <param name="height">The height.</param>
        /// <returns></returns>
        protected Patient GetPropertiesValue(Patient currentPatient, EnumObject<GenderCode> gender, EnumObject<BradeRio.EthnicCode> ethnicity, DateTime dateOfBirth, double weight, double height)
        {
            // Copies the form values onto the passed entity and returns that same instance. The
            // code and names are trimmed, and a null smoking status is stored as Non_Smoker.
            currentPatient.DateOfBirth = dateOfBirth;
            currentPatient.Weight = weight;
            currentPatient.Height = height;
            currentPatient.Gender = gender.EnumElement;
            currentPatient.Ethnicity = ethnicity.EnumElement;

            currentPatient.Id = ID;
            currentPatient.Code = Code.Trim();
            currentPatient.FirstName = FirstName.Trim(); ;
            currentPatient.LastName = LastName.Trim();
            currentPatient.BirthPlace = BirthPlace;
            currentPatient.Address = Address;
            currentPatient.EmailAddress = EmailAddress;
            currentPatient.PhoneNumber = PhoneNumber;
            currentPatient.AdditionalNotes = AdditionalNotes;
            currentPatient.HealthCareProvider = HealthCareProvider;
            currentPatient.Company = Company;
            currentPatient.SmokingStatus = smokingStatusCode == null ? SmokingStatus.Non_Smoker : smokingStatusCode.EnumElement;

            currentPatient.SmokerYears = SmokerYears;
            currentPatient.SmokerMonths = SmokerMonths;
            currentPatient.CigarettesPerDay = CigarettesPerDay;
            currentPatient.SmokingEndDate = DateOfEndSmokingDate;

            // Makes the stored value independent of culture. The current-culture text, such as
            // "12,34", has commas turned into dots and is parsed as invariant, giving 12.34.
            currentPatient.PacketYears = double.Parse(PackYear.ToString().Replace(',', '.'), CultureInfo.InvariantCulture);

            // Stamps foreign keys on the view model's link items from their navigation objects.
            // The reconciliation below matches on these ids.
            PatientGroup.ForEach(item =>
            {
                item.PatientId = currentPatient.Id;
                item.GroupId = item.Group.Id;
            });

            PatientSymptom.ForEach(item =>
            {
                item.Patient = currentPatient;
                item.SymptomId = item.Symptom.Id;
            });

            PatientRiskFactor.ForEach(item =>
            {
                item.Patient = currentPatient;
                item.RiskFactorId = item.RiskFactor.Id;
            });

            // Add or remove Groups to the Patient
            currentPatient.PatientGroup.RemoveAll(item => !PatientGroup.Exists(pg => pg.GroupId == item.GroupId));
            // This works on the view model's own PatientGroup list, not a copy, so afterwards it
            // holds only groups that were not already linked. Those get fresh PatientGroup entries
            // on the entity.
            PatientGroup.RemoveAll(item => currentPatient.PatientGroup.Exists(current => current.GroupId == item.GroupId));

            PatientGroup.ForEach(item =>
                currentPatient.PatientGroup.Add(new PatientGroup { PatientId = currentPatient.Id, GroupId = item.Group.Id }));

            // Add or remove Risk Factors to the Patients
            List<PatientRiskFactor> riskFactorsList = new List<PatientRiskFactor>(PatientRiskFactor);

            // The bound collection was copied into riskFactorsList above, so these removals leave
            // the ObservableCollection untouched. For example, entity ids {1,2} and selection
            // {2,3}: 1 is removed, 2 kept, 3 added.
            currentPatient.PatientRiskFactor.RemoveAll(item => !riskFactorsList.Exists(pr => pr.RiskFactorId == item.RiskFactorId));
            riskFactorsList.RemoveAll(item => currentPatient.PatientRiskFactor.Exists(current => current.RiskFactorId == item.RiskFactorId));

            riskFactorsList.ForEach(item =>
                currentPatient.PatientRiskFactor.Add(new PatientRiskFactor { PatientId = currentPatient.Id, RiskFactorId = item.RiskFactor.Id }));


            // Add or remove Symptoms to the Patients
            List<PatientSymptom> symptomList = new List<PatientSymptom>(PatientSymptom);

            // Same reconciliation for symptoms, working on a copy so the bound PatientSymptom
            // collection keeps all its items.
            currentPatient.PatientSymptom.RemoveAll(item => !symptomList.Exists(sl => sl.SymptomId == item.SymptomId));
            symptomList.RemoveAll(item => currentPatient.PatientSymptom.Exists(current => current.SymptomId == item.SymptomId));

            symptomList.ForEach(item =>
                currentPatient.PatientSymptom.Add(new PatientSymptom { PatientId = currentPatient.Id, SymptomId = item.Symptom.Id }));

            return currentPatient;
        }

        #region ATS 2021 Rules

        /// <summary>
        /// The race-neutral list is chosen only when the primary is GLI and the secondary is GLI or
        /// UNKNOWN. Every other combination uses the GLI ATS 2021 list. The chosen list becomes the
        /// bound EthnicCodes only for new patients whose secondary provider is GLI_Race_Neutral,
        /// GLI or UNKNOWN.
        /// </summary>
        private void FilterEthnicCodesForProvider()
        {
            if (_primaryPredictedProvider == BradeRio.PredictedValuesProvider.GLI && (_secondaryPredictedProvider == BradeRio.PredictedValuesProvider.GLI || _secondaryPredictedProvider == BradeRio.PredictedValuesProvider.UNKNOWN))
            {
                _ats2021EthnicCodes = EnumsLists.EthnicCodeForGliRaceNeutralAts2021ObjectList;
            }
            else
            {
                _ats2021EthnicCodes = EnumsLists.EthnicCodeForGliAts2021ObjectList;
            }

            // Existing patients keep the full ethnic list here. IsAtsStandardEthnicityError still
            // checks their value against _ats2021EthnicCodes.
            if (!IsNewPatient)
                return;

            if (_secondaryPredictedProvider == BradeRio.PredictedValuesProvider.GLI_Race_Neutral
                || _secondaryPredictedProvider == BradeRio.PredictedValuesProvider.GLI
                || _secondaryPredictedProvider == BradeRio.PredictedValuesProvider.UNKNOWN)
            {
                EthnicCodes = _ats2021EthnicCodes;
            }
        }

        /// <summary>
        /// Verifies if the current value of ethnicity is valid for current Ats Standard configuration.
        /// </summary>
        /// <param name="ethnicity"></param>
        /// <returns></returns>
        protected bool IsAtsStandardEthnicityError(EnumObject<BradeRio.EthnicCode> ethnicity)
        {
            // True only under ATS 2021, with a GLI or GLI_Race_Neutral primary, a GLI,
            // GLI_Race_Neutral or UNKNOWN secondary, and an ethnicity absent from
            // _ats2021EthnicCodes. The && chain reaches the list only when all earlier conditions
            // hold. For example, a GLI primary with an UNKNOWN secondary is checked against the
            // race-neutral list.
            var result = _atsStandard == BradeRio.AtsStandard.ATS_2021
                && (_primaryPredictedProvider == BradeRio.PredictedValuesProvider.GLI || _primaryPredictedProvider == BradeRio.PredictedValuesProvider.GLI_Race_Neutral)
                && (_secondaryPredictedProvider == BradeRio.PredictedValuesProvider.GLI || _secondaryPredictedProvider == BradeRio.PredictedValuesProvider.GLI_Race_Neutral || _secondaryPredictedProvider == BradeRio.PredictedValuesProvider.UNKNOWN)
                && !_ats2021EthnicCodes.Exists(i => i.EnumElement == ethnicity.EnumElement);

            return result;
        }

        #endregion
    }

    #endregion Public Methods
}
