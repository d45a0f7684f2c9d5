/*
 * Presents one test session, or a bare patient, in a detail panel, with patient identity, age,
 * height, weight and smoking status as display strings and, for spirometry, tables of result rows.
 * Initialize fills everything from a session and its patient-details snapshot, while
 * InitializePatientInfo fills only patient fields from the patient's own record and hides the
 * spirometry view. For spirometry sessions, InitializeParametersTables picks the visible table
 * from the enabled trials, fetches the best and predicted values, and turns them into rows through
 * GenerateParameterRows. Edits to notes and conditions arrive as app events: they are shown at
 * once, saved on a background thread, and rolled back if the save fails.
 */
using DrataRa.Enums;
using DrataRa.Helper;
using DrataRa.Helpers;
using DrataRa.Interfaces.UnitsOfWork;
using DrataRa.Interfaces.Views;
using DrataRa.Models.Archive;
using DrataRa.Models.EventArgs;
using DrataRa.Properties;
using DrataRa.Services;
using BradeRio;

namespace DrataRa.ViewModels;

public class SelectedPatientFromTestListViewModel : DesertViewModel
{
    public string PatientFullName { get; private set; } = string.Empty;
    public string PatientCode { get; private set; } = string.Empty;
    public string Age { get; private set; } = string.Empty;
    public string Height { get; private set; } = string.Empty;
    public string Weight { get; private set; } = string.Empty;
    public string GenderString { get; private set; } = string.Empty;
    public string SmokingStatus { get; private set; } = string.Empty;
    public string Initials { get; private set; } = string.Empty;
    public string SessionDateTime { get; private set; } = string.Empty;
    /// <summary>
    /// These flags start true. InitializeParametersTables sets one to false when an enabled trial
    /// of the matching type is a post trial.
    /// </summary>
    public bool IsFvcTablePre { get; private set; } = true;
    public bool IsVcTablePre { get; private set; } = true;
    public bool IsMvvTablePre { get; private set; } = true;
    /// <summary>
    /// InitializeParametersTables clears these lists and then appends to them. The list instances
    /// themselves are never replaced.
    /// </summary>
    public List<SelectedPatientParameterRow> FvcParameterRows { get; } = [];
    public List<SelectedPatientParameterRow> VcParameterRows { get; } = [];
    public List<SelectedPatientParameterRow> MvvParameterRows { get; } = [];

    private readonly IPopupService _popupService;
    private readonly IValneviaMessageBox _messageBox;
    /// <summary>
    /// Null until Initialize runs. OnEventChanged uses it to pick the session id for saving and to
    /// copy the saved text back onto the session.
    /// </summary>
    private Session? _session;
    /// <summary>
    /// Created on the first read of MoreInfoCommand and then reused.
    /// </summary>
    private SimpleCommand? _moreInfoCommand;

    private string _notes = string.Empty;
    private string _conditions = string.Empty;

    /// <summary>
    /// Registers this instance as a receiver of CHANGED_NOTES notifications through the shared
    /// notification center.
    /// </summary>
    public SelectedPatientFromTestListViewModel(IPopupService popupService, IValneviaMessageBox messageBox) : base(DesertEvent.CHANGED_NOTES)
    {
        _popupService = popupService;
        _messageBox = messageBox;

        AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.CHANGED_NOTES, this);
    }

    /// <summary>
    /// Hides any inherited member of the same name with a static pass-through to VersionUtility.
    /// </summary>
    public new static bool IsPlatinumVersion => VersionUtility.IsPlatinumVersion;
    public bool ShowSpirometryView { get; private set; }
    /// <summary>
    /// Set through ChangeProperty, so bindings see both the optimistic value and any rollback that
    /// OnEventChanged applies.
    /// </summary>
    public string Notes
    {
        get => _notes;
        set => ChangeProperty(ref _notes, value);
    }
    public string Conditions
    {
        get => _conditions;
        set => ChangeProperty(ref _conditions, value);
    }
    public bool IsFvcTableVisible { get; private set; }
    public bool IsVcTableVisible { get; private set; }
    public bool IsMvvTableVisible { get; private set; }

    public override void OnViewUnloaded()
    {
        base.OnViewUnloaded();

        DisposeResources();
    }

    internal void DisposeResources()
    {
    }

    /// <summary>
    /// Patient must be non-null, because its Code is trimmed directly. Age is computed at the
    /// session's date rather than today. Height, weight and smoking status come from the session's
    /// PatientDetails snapshot, not from the patient's current record.
    /// </summary>
    public void Initialize(Session session)
    {
        _session = session;
        SessionId = session.Id;
        // The last name comes first, then the first name, each trimmed and joined by a single
        // space.
        PatientFullName = session.Patient?.LastName.Trim() + " " + session.Patient?.FirstName.Trim();
        PatientCode = session.Patient!.Code.Trim();
        AssignAge(session);
        AssignHeightAndWeight(session.PatientDetails!);
        AssignSmokingStatus(session.PatientDetails!);

        Patient patient = session.Patient!;
        GenderString = patient.Gender.ToCustomString();
        Initials = PatientService.GetInitials(patient.LastName, patient.FirstName);
        // "g" is the current culture's short date followed by its short time.
        SessionDateTime = session.DateAndTime.ToString("g");

        Notes = session.MedicalReport!;

        // Only spirometry sessions build tables. Oximetry hides the spirometry view, and any other
        // type leaves ShowSpirometryView as it was.
        switch (session.SessionType)
        {
            case SessionType.Spirometry:
                ShowSpirometryView = true;
                // This call is not awaited because the method is async void. The tables can still
                // be empty when Initialize returns and are filled once the database fetch
                // completes.
                InitializeParametersTables(session);
                break;
            case SessionType.Oximetry:
                ShowSpirometryView = false;
                break;
        }
    }

    /// <summary>
    /// Fills the same patient fields from the patient's current record instead of a session, with
    /// age taken from Patient.Age. It always hides the spirometry view and leaves Notes,
    /// Conditions, the tables and SessionId untouched.
    /// </summary>
    public void InitializePatientInfo(Patient patient)
    {
        PatientFullName = patient.LastName.Trim() + " " + patient.FirstName.Trim();
        PatientCode = patient.Code.Trim();
        Age = ((int)patient.Age).ToString();
        GenderString = patient.Gender.ToCustomString();
        Initials = PatientService.GetInitials(patient.LastName, patient.FirstName);

        // Uses the same formatting rules as AssignHeightAndWeight, applied to the patient's own
        // height and weight.
        if (CultureConfiguration.IsMetric)
        {
            Height = $"{Math.Round(patient.Height, 1):0.0} {AppResources.Centimeters_short}";
            Weight = $"{Math.Round(patient.Weight, 1):0.0} {AppResources.Kilos_short}";
        }
        else
        {
            int[] heightWeightInch = MeasurementUnitConverter.MetricToImperial_Length(patient.Height);
            Height = $"{heightWeightInch[0]} {AppResources.Feet_Short} {heightWeightInch[1]} {AppResources.Inches_Short}";

            double weightLb = MeasurementUnitConverter.KgtoPound(patient.Weight);
            Weight = $"{Math.Round(weightLb):0} {AppResources.Pound_Short}";
        }

        SmokingStatus smokingStatus = patient.SmokingStatus;
        SmokingStatus = smokingStatus.ToCustomString();

        // Only smokers and former smokers get the " PA " pack-years suffix. A stored PacketYears
        // value is used as is; otherwise PatientService.PackYearToStr builds it from cigarettes
        // per day and the years and months of smoking.
        if (smokingStatus is BradeRio.SmokingStatus.Smoker or BradeRio.SmokingStatus.Former_Smoker)
        {
            SmokingStatus += " PA " + (patient.PacketYears.HasValue ? patient.PacketYears.ToString() : PatientService.PackYearToStr(patient.CigarettesPerDay, patient.SmokerYears, patient.SmokerMonths));
        }

        ShowSpirometryView = false;
    }

    private void AssignAge(Session session)
    {
        // Age is taken at the session date and truncated toward zero, so 64.8 years shows as "64".
        double age = session.Patient!.CalculateAge(session.DateAndTime);
        Age = ((int)age).ToString();
    }
    private void AssignHeightAndWeight(PatientDetails? patientDetails)
    {
        // When there are no details, Height and Weight keep their current values.
        if (patientDetails is null)
        {
            return;
        }

        // Metric values are rounded to one decimal and shown with one decimal place, so a height
        // of 172.46 shows as "172.5" followed by the localized centimetre unit.
        if (CultureConfiguration.IsMetric)
        {
            Height = $"{Math.Round(patientDetails.Height, 1):0.0} {AppResources.Centimeters_short}";
            Weight = $"{Math.Round(patientDetails.Weight, 1):0.0} {AppResources.Kilos_short}";
        }
        else
        {
            // The converter's first element is shown as feet and the second as inches. Weight is
            // converted to pounds and rounded to a whole number using Math.Round's default to-even
            // midpoint rule, so 150.5 lb shows as 150.
            int[] heightWeightInch = MeasurementUnitConverter.MetricToImperial_Length(patientDetails.Height);
            Height = $"{heightWeightInch[0]} {AppResources.Feet_Short} {heightWeightInch[1]} {AppResources.Inches_Short}";

            double weightLb = MeasurementUnitConverter.KgtoPound(patientDetails.Weight);
            Weight = $"{Math.Round(weightLb):0} {AppResources.Pound_Short}";
        }
    }
    private void AssignSmokingStatus(PatientDetails patientDetails)
    {
        SmokingStatus smokingStatus = patientDetails.SmokingStatus;
        SmokingStatus = smokingStatus.ToCustomString();

        // Same pack-years rule as for the patient record, but reading the session's details
        // snapshot.
        if (smokingStatus is BradeRio.SmokingStatus.Smoker or BradeRio.SmokingStatus.Former_Smoker)
        {
            SmokingStatus += " PA " + (patientDetails.PacketYears.HasValue ? patientDetails.PacketYears.ToString() : PatientService.PackYearToStr(patientDetails.CigarettesPerDay, patientDetails.SmokerYears, patientDetails.SmokerMonths));
        }
    }
    /// <summary>
    /// Rebuilds the three row lists from the session's enabled, undeleted trials. Each trial marks
    /// its own table visible and hides the other two, so only the table for the last trial in the
    /// enumeration stays visible. For example, trials FVC, FVC, MVV leave only the MVV table
    /// visible.
    /// </summary>
    private async void InitializeParametersTables(Session session)
    {
        FvcParameterRows.Clear();
        VcParameterRows.Clear();
        MvvParameterRows.Clear();

        if (session is SessionSpiro sessionSpiro)
        {
            IEnumerable<TrialSpiro> trials = sessionSpiro.GetEnabledAndUndeletedTrials();
            foreach (TrialSpiro trial in trials)
            {
                switch (trial.TrialType)
                {
                    case TrialTypeCode.FVC:
                    {
                        IsFvcTableVisible = true;
                        IsVcTableVisible = false;
                        IsMvvTableVisible = false;

                        if (trial.PrePostTrial == PrePostTrialCode.Post)
                        {
                            IsFvcTablePre = false;
                        }
                    }
                    break;
                    case TrialTypeCode.VC:
                        IsVcTableVisible = true;
                        IsFvcTableVisible = false;
                        IsMvvTableVisible = false;

                        if (trial.PrePostTrial == PrePostTrialCode.Post)
                        {
                            IsVcTablePre = false;
                        }
                        break;
                    case TrialTypeCode.MVV:
                        IsMvvTableVisible = true;
                        IsVcTableVisible = false;
                        IsFvcTableVisible = false;

                        if (trial.PrePostTrial == PrePostTrialCode.Post)
                        {
                            IsMvvTablePre = false;
                        }
                        break;
                }
            }

            // Details are fetched only when a spirometry trial was found. The unit of work is
            // resolved for this call and disposed after the fetch.
            if (IsFvcTableVisible || IsVcTableVisible || IsMvvTableVisible)
            {
                using ITestListUnitOfWork unitOfWork = DrataRaDependencyInjector.Instance.Resolve<ITestListUnitOfWork>();
                SpirometryDetails spirometryDetails = await unitOfWork.GetSpirometryDetailsAsync(sessionSpiro.Id);
                if (IsFvcTableVisible)
                {
                    // The FVC table asks for four parameters, the VC table three and the MVV table
                    // one. GenerateParameterRows skips any that are missing.
                    IEnumerable<SelectedPatientParameterRow> rows = GenerateParameterRows(spirometryDetails, ParameterCode.FVC, ParameterCode.FEV1, ParameterCode.FEV1VC, ParameterCode.FEV1FVC);
                    FvcParameterRows.AddRange(rows);
                }
                if (IsVcTableVisible)
                {
                    IEnumerable<SelectedPatientParameterRow> rows = GenerateParameterRows(spirometryDetails, ParameterCode.VC, ParameterCode.TV, ParameterCode.IRV);
                    VcParameterRows.AddRange(rows);
                }
                if (IsMvvTableVisible)
                {
                    var rows = GenerateParameterRows(spirometryDetails, ParameterCode.MVV);
                    MvvParameterRows.AddRange(rows);
                }
            }
        }
    }

    /// <summary>
    /// Lazily yields one row per requested code, in the order given, taken from the best and
    /// predicted values. A code is skipped when it is absent or its measured value is exactly 0,
    /// which also keeps the percentage change below from dividing by zero. Numbers use the N2
    /// format: two decimals with the current culture's separators.
    /// </summary>
    private IEnumerable<SelectedPatientParameterRow> GenerateParameterRows(SpirometryDetails spirometryDetails, params ParameterCode[] parameterCodes)
    {
        foreach (ParameterCode parameterCode in parameterCodes)
        {
            Parameter? bestAndPredictedValuesResult = spirometryDetails.BestAndPredictedValues.FirstOrDefault(p => p.Code == parameterCode);

            if (bestAndPredictedValuesResult is not null && bestAndPredictedValuesResult.MeasuredValue != 0)
            {
                Parameter? bestPostValuesResult = spirometryDetails.BestPostValues.FirstOrDefault(p => p.Code == parameterCode)!;

                // This cast throws if the matched parameter is not a ParameterSpiro.
                ParameterSpiro parameterSpiro = (ParameterSpiro)bestAndPredictedValuesResult;
                string name = parameterSpiro.Name + " (" + parameterSpiro.MeasureUnit.ToCustomString() + ")";
                string predictedValue = parameterSpiro.PredictedValue.ToString("N2");
                string measuredValue = parameterSpiro.MeasuredValue.ToString("N2");
                string measuredValuePercPred = parameterSpiro.MeasuredValuePercPred.ToString("N2");
                string zValue = parameterSpiro.zScoreValue.ToString("N2");

                // When a best post value exists, the row also carries the post values and the
                // relative change from pre. For example, pre 2.00 and post 2.30 give (0.30 / 2.00)
                // × 100 = 15, shown as "+15.00"; a post of 1.80 gives "-10.00", with the minus
                // sign coming from formatting.
                if (bestPostValuesResult is ParameterSpiro bestPostParameter)
                {
                    string postMeasuredValue = bestPostParameter.MeasuredValue.ToString("N2");
                    string postMeasuredValuePercPred = bestPostParameter.MeasuredValuePercPred.ToString("N2");
                    double difference = Math.Round((bestPostParameter.MeasuredValue - parameterSpiro.MeasuredValue) / parameterSpiro.MeasuredValue * 100, 2);
                    string delta = (difference >= 0 ? "+" : "") + difference.ToString("N2");

                    yield return new SelectedPatientParameterRow(name, predictedValue, measuredValue, measuredValuePercPred, zValue, postMeasuredValue, postMeasuredValuePercPred, delta);
                }
                else
                {
                    yield return new SelectedPatientParameterRow(name, predictedValue, measuredValue, measuredValuePercPred, zValue);
                }
            }
        }
    }

    /// <summary>
    /// Notes and conditions edits follow the same steps: show the new text at once, save it on a
    /// background thread with a newly resolved unit of work, and on failure show an error and
    /// restore the previous text. The resulting text, saved or restored, is then copied onto the
    /// session, so Initialize must have run first.
    /// </summary>
    public override async void OnEventChanged(DesertEvent appEvent, object? parameter)
    {
        base.OnEventChanged(appEvent, parameter);

        if (appEvent is DesertEvent.CHANGED_NOTES)
        {
            string previousNotes = Notes;
            Notes = ((NotesChangedEventArgs)parameter!).Notes!;
            var result = await Task.Run(() =>
            {
                using ISessionUnitOfWork sessionUnitOfWork = DrataRaDependencyInjector.Instance.Resolve<ISessionUnitOfWork>();
                // Uses id 0 when no session has been set.
                return sessionUnitOfWork.UpdateMedicalReport(_session?.Id ?? 0, Notes);
            });

            if (!result.IsSuccessful)
            {
                _messageBox.ShowErrorMessage(AppResources.SaveError);
                Notes = previousNotes;
            }
            _session!.MedicalReport = Notes;
        }

        if (appEvent is DesertEvent.CONDITIONS_CHANGED)
        {
            string previousNotes = Conditions;
            Conditions = ((ConditionsChangedEventArgs)parameter!).Conditions!;
            var result = await Task.Run(() =>
            {
                using ISessionUnitOfWork sessionUnitOfWork = DrataRaDependencyInjector.Instance.Resolve<ISessionUnitOfWork>();
                return sessionUnitOfWork.UpdateMedicalReport(_session?.Id ?? 0, Conditions);
            });

            if (!result.IsSuccessful)
            {
                _messageBox.ShowErrorMessage(AppResources.SaveError);
                Conditions = previousNotes;
            }
            _session!.TestConditions = Conditions;
        }
    }

    /// <summary>
    /// Built on first access and cached in _moreInfoCommand. Running it opens the more-patient-info
    /// popup.
    /// </summary>
    public virtual SimpleCommand MoreInfoCommand => _moreInfoCommand ?? (_moreInfoCommand = new SimpleCommand(() => _popupService.ShowNewPopup(IPopupService.Control.MORE_PATIENT_INFO, PopupType.NEW_PATIENT_POPUP)));
    public int SessionId { get; private set; }
}
