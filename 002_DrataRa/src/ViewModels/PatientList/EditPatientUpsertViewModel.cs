/*
 * Loads an existing patient into editable properties, lets the user change them, and saves the
 * result. Date of birth, weight, height, feet, inches, gender and ethnicity changes go through
 * HandleCriticalPropertyChanged. Once OnViewLoaded has run, that method fetches the patient's
 * spirometry and oximetry sessions, may ask the user to accept a recalculation, and puts the old
 * value back if they refuse. The accepted scope is kept in SessionRecalculationRequest along with
 * the session lists to process. UpdatePatient reads them after a successful save, recalculating
 * sessions while it drives ProgressBarValue. Calling Initialize before OnViewLoaded keeps the
 * initial load from triggering any of these checks.
 */
using AutoMapper;
using SyviVia.Enums;
using SyviVia.Model;
using BradeRio;
using ValneviaUtilities;
using ValneviaWpfUtilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Dynamic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using DrataRa.Enums;
using DrataRa.Helpers;
using DrataRa.Helpers.Enums;
using DrataRa.Interfaces.UnitsOfWork;
using DrataRa.Interfaces.Views;
using DrataRa.Properties;
using DrataRa.Services;
using DrataRa.ViewModels;
using DrataRa.Views;

namespace DrataRa.ViewModels.PatientList
{
    public class EditPatientUpsertViewModel : PatientUpsertViewModel
    {
        /// <summary>
        /// Baseline entity from the unit of work. SetPropertiesValue assigns it only as its last
        /// step, SomethingHasChanged compares against it, and UpdatePatient writes the edited
        /// values back into it before saving.
        /// </summary>
        private Patient _currentPatient;

        private int _patientId;

        /// <summary>
        /// The backing fields _dayOfBirth, _monthOfBirth, yearOfBirth and the others below are also
        /// named as strings in HandleCriticalPropertyChanged calls, which look them up by
        /// reflection. Renaming a field without updating its string makes GetField return null, and
        /// the following SetValue then throws.
        /// </summary>
        private string _dayOfBirth = "01";

        private string _monthOfBirth = "01";

        private int yearOfBirth = 2000;

        /// <summary>
        /// Kept in step with the three date parts by the part setters through GetBirthDate. Those
        /// setters assign it directly, without raising a change notification.
        /// </summary>
        private DateTime _dateOfBirth;

        private double _weight;

        private double _inches;

        private double _feet;

        private double _height;

        private EnumObject<GenderCode> _gender;

        private EnumObject<EthnicCode> _ethnicity;

        private int _progressBarValue;

        /// <summary>
        /// True only while SetPropertiesValue runs. It stops the Ethnicity setter from warning
        /// about an unspecified ethnic group that comes from stored data.
        /// </summary>
        private bool _isLoadingData;

        /// <summary>
        /// Raised by SomethingHasChanged with an empty list. Subscribers add the names of unfilled
        /// fields, and any entry makes the form count as changed.
        /// </summary>
        public event Action<List<string>> OnCheckValidationError;

        public EditPatientUpsertViewModel(IPatientUnitOfWork patientUnitOfWork, IGroupUnitOfWork groupsUnitOfWork, ISymptomUnitOfWork symptomUnitOfWork, IRiskFactorsUnitOfWork riskFactorUnitOfWork, IValneviaMessageBox valneviaMessageBox)
            : base(patientUnitOfWork, groupsUnitOfWork, symptomUnitOfWork, riskFactorUnitOfWork, valneviaMessageBox, false)
        {
            // Gives the base class this type's reflection-based handler through
            // CriticalPropertyChangedHandler, so critical changes made through it follow the same
            // session checks.
            CriticalPropertyChangedHandler = HandleCriticalPropertyChanged<object>;
        }

        internal void Initialize(int patientId)
        {
            _patientId = patientId;
            // The setter runs SetPropertiesValue, which fills every editable property.
            // LoadedEventsFired is still false at this point, so no session lookups or prompts
            // happen.
            CurrentPatient = _patientUnitOfWork.LoadPatient(_patientId);
        }

        public override void OnViewLoaded()
        {
            base.OnViewLoaded();

            // From here on, every critical property change queries the patient's sessions and may
            // show dialogs.
            LoadedEventsFired = true;
        }

        public Patient CurrentPatient
        {
            get { return _currentPatient; }
            // _currentPatient is only assigned at the end of SetPropertiesValue. While the
            // property setters run during the load, it still holds the previous patient, or null
            // on the first load.
            set { SetPropertiesValue(value); }
        }

        public string DayOfBirth
        {
            get
            {
                return _dayOfBirth;
            }
            set
            {
                if (_dayOfBirth != value)
                {
                    // The original date is recorded before the field changes, so the change log
                    // gets the value as it was before the first edit.
                    UpdateDateLog();
                    // Returns false when the user refuses a recalculation or the ethnicity check
                    // fails. In that case the old day is restored and the date is not recomputed.
                    var shouldUpdateDateOfBirth = HandleCriticalPropertyChanged(_dayOfBirth, value, "_dayOfBirth", "DayOfBirth", SessionRecalculationRequest.All_Sessions);

                    if (shouldUpdateDateOfBirth)
                    {
                        // If the parts do not form a real date (for example "31" with month "04"),
                        // _dateOfBirth keeps its last valid value.
                        var dateOfBirth = GetBirthDate();
                        if (dateOfBirth != null)
                        {
                            _dateOfBirth = dateOfBirth.Value;
                        }
                    }
                }
            }
        }

        public string MonthOfBirth
        {
            get
            {
                return _monthOfBirth;
            }
            set
            {
                if (_monthOfBirth != value)
                {
                    UpdateDateLog();
                    // Works like DayOfBirth: the new month is combined with the current day and
                    // year.
                    var shouldUpdateDateOfBirth = HandleCriticalPropertyChanged(_monthOfBirth, value, "_monthOfBirth", "MonthOfBirth", SessionRecalculationRequest.All_Sessions);

                    if (shouldUpdateDateOfBirth)
                    {
                        var dateOfBirth = GetBirthDate();
                        if (dateOfBirth != null)
                        {
                            _dateOfBirth = dateOfBirth.Value;
                        }
                    }
                }
            }
        }

        public int YearOfBirth
        {
            get
            {
                return yearOfBirth;
            }
            set
            {
                if (yearOfBirth != value)
                {
                    UpdateDateLog();
                    // Works like DayOfBirth, using the current day and month strings.
                    var shouldUpdateDateOfBirth = HandleCriticalPropertyChanged(yearOfBirth, value, "yearOfBirth", "YearOfBirth", SessionRecalculationRequest.All_Sessions);

                    if (shouldUpdateDateOfBirth)
                    {
                        var dateOfBirth = GetBirthDate();
                        if (dateOfBirth != null)
                        {
                            _dateOfBirth = dateOfBirth.Value;
                        }
                    }
                }

            }
        }

        public DateTime DateOfBirth
        {
            get { return _dateOfBirth; }
            set
            {
                if (_dateOfBirth != value)
                {
                    // Sets the field first, then pushes each part through its own setter. Each of
                    // those setters recomputes _dateOfBirth from the parts it has so far. For
                    // example, going from 31/01/1990 to 15/03/1985 passes through 15/01/1990 and
                    // 15/03/1990 before ending at 15/03/1985.
                    base.ChangeProperty(ref _dateOfBirth, value, "DateOfBirth");

                    DayOfBirth = value.Day.ToString("00");
                    MonthOfBirth = value.Month.ToString("00");
                    YearOfBirth = value.Year;
                }
            }
        }

        public double Weight
        {
            get { return _weight; }
            set
            {
                if (_weight != value)
                {
                    // Get the value truncated after 1 decimal
                    value = Math.Floor(value * 10) / 10;
                    // The original weight (converted to metric) is logged only once, before the
                    // new value is applied. The comparison above uses the value before truncation,
                    // so for example 72.38 and 72.3 count as different inputs but both store 72.3.
                    UpdateWeightLog();
                    base.ChangeProperty(ref _weight, value, "Weight");
                    HandleCriticalPropertyChanged(_weight, value, "_weight", "Weight", SessionRecalculationRequest.Opened_Only);
                    // BMI is recomputed after every change to weight, height, feet or inches.
                    SetBmi(Height, Weight, Feet, Inches);
                }
            }
        }

        public double Inches
        {
            get { return _inches; }
            set
            {
                if (_inches != value)
                {
                    // Inches and Feet are only part of an imperial height. Each change captures
                    // the original height for the log and recomputes BMI.
                    UpdateHeightLog();
                    base.ChangeProperty(ref _inches, value, "Inches");
                    HandleCriticalPropertyChanged(_inches, value, "_inches", "Inches", SessionRecalculationRequest.Opened_Only);
                    SetBmi(Height, Weight, Feet, Inches);
                }
            }
        }

        public double Feet
        {
            get { return _feet; }
            set
            {
                if (_feet != value)
                {
                    UpdateHeightLog();
                    base.ChangeProperty(ref _feet, value, "Feet");
                    HandleCriticalPropertyChanged(_feet, value, "_feet", "Feet", SessionRecalculationRequest.Opened_Only);
                    SetBmi(Height, Weight, Feet, Inches);
                }
            }
        }

        public double Height
        {
            get { return _height; }
            set
            {
                if (_height != value)
                {
                    // Get the value truncated after 1 decimal
                    value = Math.Floor(value * 10) / 10;

                    // In imperial mode, _height is first replaced with the rounded metric length
                    // from Feet and Inches. UpdateHeightLog then reads it before the new value
                    // overwrites it below.
                    if (!IsMeasurementUnitMetric)
                        _height = (int)Math.Round(MeasurementUnitConverter.ImperialToMetric_Length((int)Feet, (int)Inches));

                    //I need to filter the value for the log
                    UpdateHeightLog();

                    _height = value;
                    HandleCriticalPropertyChanged(_height, value, "_height", "Height", SessionRecalculationRequest.Opened_Only);
                    SetBmi(Height, Weight, Feet, Inches);
                }
            }
        }

        public EnumObject<GenderCode> Gender
        {
            get { return _gender; }
            set
            {
                if (_gender != value)
                {
                    // Only the first description seen is kept, which during a normal load is the
                    // patient's stored gender. It is used for the change log.
                    if (string.IsNullOrEmpty(originalGender))
                    {
                        originalGender = value?.LocalizedDescription;
                    }
                    base.ChangeProperty(ref _gender, value, "Gender");
                    HandleCriticalPropertyChanged(_gender, value, "_gender", "Gender", SessionRecalculationRequest.All_Sessions);
                }
            }
        }

        public EnumObject<EthnicCode> Ethnicity
        {
            get { return _ethnicity; }
            set
            {
                // A null selection is ignored entirely, so clearing the combo box never clears
                // Ethnicity.
                if (value != _ethnicity && value != null)
                {
                    // The warning appears only for a user's choice, not for NotSpecified coming
                    // from the stored patient during SetPropertiesValue.
                    if (_isLoadingData == false && value.EnumElement == EthnicCode.NotSpecified)
                    {
                        _valneviaMessageBox.ShowModal(AppResources2.YouDidNotSpecifyEthnicGroup);
                    }
                    // Captured once, like originalGender, so the log reports the value from before
                    // the first edit.
                    if (string.IsNullOrEmpty(originalEthnic))
                    {
                        originalEthnic = value.LocalizedDescription;
                    }
                    base.ChangeProperty(ref _ethnicity, value, "Ethnicity");
                    HandleCriticalPropertyChanged(_ethnicity, value, "_ethnicity", "Ethnicity", SessionRecalculationRequest.All_Sessions);
                }
            }
        }

        /// <summary>
        /// Becomes true in OnViewLoaded. Until then HandleCriticalPropertyChanged only sets the
        /// field and notifies.
        /// </summary>
        private bool LoadedEventsFired { get; set; }

        /// <summary>
        /// The widest recalculation scope the user has accepted so far. It stays at its default
        /// until a critical change with sessions present sets it, and UpdatePatient recalculates
        /// only when it is not None.
        /// </summary>
        private SessionRecalculationRequest SessionRecalculationRequest { get; set; }

        /// <summary>
        /// Filled lazily on the first critical change after loading, then reused for later changes
        /// in the same dialog.
        /// </summary>
        public virtual List<SessionSpiro> Sessions { get; set; }

        public virtual List<SessionOxi> SessionsOxi { get; set; }

        /// <summary>
        /// Spirometry sessions chosen for reinterpretation: either only the last three hours'
        /// sessions or all of them, depending on the accepted scope.
        /// </summary>
        private List<SessionSpiro> SessionsToCheckForInterpretation { get; set; }

        /// <summary>
        /// Oximetry sessions chosen by SetSessionsOxiToCheckForUpdate. UpdatePatient still only
        /// updates those under three hours old.
        /// </summary>
        private List<SessionOxi> SessionsOxiToCheckForUpdate { get; set; }

        public int ProgressBarValue
        {
            get
            {
                return _progressBarValue;
            }
            set
            {
                // Clamps to 0–100, so for example 130 is stored as 100 and -5 as 0.
                if (value < 0)
                    value = 0;
                if (value > 100)
                    value = 100;

                _progressBarValue = value;

                // UpdatePatient sets this after awaits in its loops, so the notification is sent
                // through the main thread to reach the bound progress bar.
                ValneviaUtilities.AsyncUtility.DoOnMainThread(() =>
                {
                    NotifyPropertyChanged(nameof(ProgressBarValue));
                });
            }
        }

        #region INTERFACE COMMANDS
        public SimpleCommand ConfirmCommand
        {
            get
            {
                // A new command is built on each get. It runs the async void Confirm, so
                // exceptions from UpdatePatient are not returned to the caller.
                return new SimpleCommand((Action)Confirm);
            }
        }

        private async void Confirm()
        {
            // The popup closes only when validation passed and the save succeeded, or when nothing
            // had changed.
            if (await UpdatePatient())
                ClosePopup(true);

            // These two lines run even when the save failed and the popup stays open. They reset
            // the test list instance and ask other views to refresh this patient's sessions.
            TestListUserControl.Instance = null;
            AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.RelatedSessionsRefresh, _patientId);
        }

        public SimpleCommand CancelCommand => new SimpleCommand(Cancel);

        private async Task Cancel()
        {
            // If nothing changed, ClosingWindowConfirmed returns true and the popup closes here.
            // If the user confirms leaving, the popup is closed inside that method and false comes
            // back, so it is not closed twice.
            if (await ClosingWindowConfirmed())
                ClosePopup(false);
        }

        #endregion

        #region PRIVATE METHODS

        private DateTime? GetBirthDate()
        {
            // Returns null rather than throwing for non-numeric or out-of-range parts.
            if (!int.TryParse(DayOfBirth, out var day))
            {
                return null;
            }

            if (!int.TryParse(MonthOfBirth, out var month))
                return null;

            // Year and month are checked before DaysInMonth is called, because DaysInMonth throws
            // outside those ranges. For example "29", "02", 2001 gives DaysInMonth 28, so the
            // result is null.
            if (YearOfBirth < 1 || YearOfBirth > 9999 || month < 1 || month > 12 || day < 1 || day > DateTime.DaysInMonth(YearOfBirth, month))
                return null;

            return new DateTime(YearOfBirth, month, day);
        }

        /// <summary>
        /// A method that asks for confirmation if the changed values imply a closure <see langword="true"/>, else <see langword="false"/>.
        /// </summary>
        private async Task<bool> ClosingWindowConfirmed()
        {
            (var heightInMetric, var weightInMetric) = PatientUpsertViewModel.ConvertToMetricUnit(Height, Weight, Feet, Inches);
            // Compares in metric units, because the stored patient holds metric values even when
            // the form shows imperial ones.
            bool somethingHasChanged = SomethingHasChanged(Gender, Ethnicity, DateOfBirth, weightInMetric, heightInMetric);
            if (!somethingHasChanged)
                return true;

            // Closes only when the user chooses to leave. Either way false is returned, so Cancel
            // does not close the popup again.
            bool mustExit = ValneviaMessageBox.Instance.AskForConfirmationDialog(AppResources.AbortSavingQuestion, AppResources.Cancel.ToUpper(), AppResources.ToBack.ToUpper());
            if (mustExit)
                ClosePopup(false);

            return false;
        }

        private async Task<bool> UpdatePatient()
        {
            // Validation on date of birth, gender and ethnicity against the current code happens
            // in the base class. A false result keeps the dialog open without saving.
            bool willPatientCodeBeModified = CheckPatientData(DateOfBirth, Gender, Ethnicity, true, CurrentPatient.Code);
            if (!willPatientCodeBeModified)
                return false;

            (var heightInMetric, var weightInMetric) = PatientUpsertViewModel.ConvertToMetricUnit(Height, Weight, Feet, Inches);
            bool somethingHasChanged = SomethingHasChanged(Gender, Ethnicity, DateOfBirth, weightInMetric, heightInMetric);
            // An unchanged form returns true, so Confirm closes the popup without saving or
            // recalculating.
            if (!somethingHasChanged)
                return true;

            if (DateOfBirth.Date >= DateTime.MinValue)
            {
                // Rebuilds the date from the part strings so that the saved date matches what the
                // user typed. If the parts are invalid, the last valid date is kept.
                var dateOfBirth = GetBirthDate();
                if (dateOfBirth != null)
                {
                    _dateOfBirth = dateOfBirth.Value;
                }
            }

            // Copies the edited values into CurrentPatient. The log description is built from the
            // same metric values before saving.
            GetPropertiesValue(CurrentPatient, Gender, Ethnicity, DateOfBirth, weightInMetric, heightInMetric);
            String logDescription = CreateLogDescription(Gender, Ethnicity, DateOfBirth, weightInMetric, heightInMetric);

            SaveActionResult result = await _patientUnitOfWork.SavePatient(CurrentPatient, true, LogAction.EditPatient, logDescription);
            // If the save fails, no sessions are recalculated and the popup stays open.
            if (!result.IsSuccessful)
                return false;

            if (SessionRecalculationRequest != SessionRecalculationRequest.None)
            {
                ProgressBarValue = 0;
                IsProgressBarVisible = true;

                // The short pause gives the progress bar time to appear before the recalculation
                // work begins.
                await Task.Delay(TimeSpan.FromMilliseconds(500));

                // Use these two variables to calculate the percentage of the progress bar
                var totalSessionsOximetryToUpdate = SessionsOxiToCheckForUpdate?.Count ?? 0;
                var totalSessionsSpirometryToUpdate = SessionsToCheckForInterpretation?.Count ?? 0;
                // The total counts both lists, so the spirometry pass fills the bar up to its
                // share and the oximetry pass finishes it.
                var totalSessionsToUpdate = totalSessionsOximetryToUpdate + totalSessionsSpirometryToUpdate;

                // When the list is null, the lifted comparison with null is false, so the loop is
                // skipped. Inside the loop, at least one session exists, so totalSessionsToUpdate
                // is never zero there.
                for (int i = 0; i < SessionsToCheckForInterpretation?.Count; i++)
                {
                    var session = SessionsToCheckForInterpretation[i];

                    //If the sessions are from today an less than 3 hours old it recalculates the distances
                    var haveRecalculateAppliedDistances = DateTime.Now > session.DateAndTime && (DateTime.Now - session.DateAndTime).TotalHours < 3;

                    // A new unit of work is resolved and disposed for each session. Applied
                    // distances are recalculated only for sessions less than three hours old and
                    // not in the future.
                    using(var spirometryUnitOfWork = DrataRaDependencyInjector.Instance.Resolve<ISpirometryUnitOfWork>())
                        await spirometryUnitOfWork.RecalculateSessionInterpretation(session.Id, true, null, false, true, haveRecalculateAppliedDistances);
                    // For example, with 2 spirometry and 3 oximetry sessions, the bar reads 20
                    // after the first session and 40 after the second.
                    ProgressBarValue = 100 * (i + 1) / totalSessionsToUpdate;
                }

                for (int i = 0; i < SessionsOxiToCheckForUpdate?.Count; i++)
                {
                    var session = SessionsOxiToCheckForUpdate[i];
                    // Only oximetry sessions under three hours old are updated, but every session
                    // in the list still advances the bar.
                    if (DateTime.Now > session.DateAndTime && (DateTime.Now - session.DateAndTime).TotalHours < 3)
                    {
                        using (var oximetryUnitOfWork = DrataRaDependencyInjector.Instance.Resolve<IOximetryUnitOfWork>())
                        {
                            await oximetryUnitOfWork.SessionWithPatientDataUpdated(session.Id);
                        }
                            
                    }
                        // Offsets by the spirometry count. Continuing the example above, the first
                        // oximetry session brings the bar to 100*(1+2)/5 = 60.
                        ProgressBarValue = 100 * (i + 1 + totalSessionsSpirometryToUpdate) / totalSessionsToUpdate;
                }

                // Forces the bar to full, then pauses briefly so the user sees it complete before
                // it is hidden.
                ProgressBarValue = 100;
                await Task.Delay(TimeSpan.FromMilliseconds(100));

                IsProgressBarVisible = false;

                AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.SessionsUpdateFromExperimental, true);
            }

            // Takes the id returned by the save and makes the edited patient the globally selected
            // one.
            ID = result.EntityId;
            SelectedPatientUtility.CurrentSelectedPatient = CurrentPatient;
            return true;
        }

        protected bool HandleCriticalPropertyChanged<T>(T previousValue, T newValue, string privateFieldName, string publicPropertyName, SessionRecalculationRequest request)
        {
            // Finds the backing field by name among this instance's non-public fields. It then
            // stores the new value and notifies the UI, even when the check below later restores
            // the old value.
            var privateField = this.GetType().GetField(privateFieldName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            privateField.SetValue(this, newValue);
            NotifyPropertyChanged(publicPropertyName);

            // Before the view has loaded, every change is accepted without looking at sessions.
            if (LoadedEventsFired)
            {
                //If the session recalculation request has already been set, it does not do anything
                if (SessionRecalculationRequest >= request)
                    return true;

                // Sessions are fetched for SelectedPatientUtility.CurrentSelectedPatient, not for
                // _patientId. The lists are cached after the first fetch.
                using (var spirometryUnitOfWork = DrataRaDependencyInjector.Instance.Resolve<ISpirometryUnitOfWork>())
                {
                    if (Sessions == null)
                        Sessions = spirometryUnitOfWork.GetSpiroSessionsByPatientId(SelectedPatientUtility.CurrentSelectedPatient.Id);

                    // The oximetry unit of work is disposed in the finally block instead of a
                    // using statement, so it is released on every return path inside the try.
                    var oximetryUnitOfWork = DrataRaDependencyInjector.Instance.Resolve<IOximetryUnitOfWork>();

                    try
                    {
                        if (SessionsOxi == null)
                            SessionsOxi = oximetryUnitOfWork.GetOxiSessionsByPatientId(SelectedPatientUtility.CurrentSelectedPatient.Id);

                        // A patient with no sessions of either kind needs no prompt. The scope is
                        // still recorded, so UpdatePatient runs its recalculation block, which
                        // then finds no sessions to work on.
                        if (Sessions.Count == 0 && SessionsOxi.Count == 0)
                        {
                            SessionRecalculationRequest = request;
                            return true;
                        }

                        // From here the outcome decides whether the new value stays in the field.
                        return CheckAndRecalculateSessions(request, previousValue, privateField, publicPropertyName);
                    }
                    finally
                    {
                        oximetryUnitOfWork?.Dispose();
                    }
                }
            }

            return true;
        }

        private bool CheckAndRecalculateSessions<T>(SessionRecalculationRequest request, T previousValue, System.Reflection.FieldInfo privateField, string publicPropertyName)
        {
            // Takes the new value back out and restores the old one while dialogs are shown. The
            // new value is applied again only if every step below succeeds.
            var newValue = privateField.GetValue(this);
            privateField.SetValue(this, previousValue);
            NotifyPropertyChanged(publicPropertyName);

            // An ethnicity that fails the ATS check blocks the change. The error is shown and the
            // old value stays.
            if (IsAtsStandardEthnicityError(Ethnicity))
            {
                _valneviaMessageBox.ShowErrorMessage(AppResources4.InvalidEthnicGroupForAts2021);
                return false;
            }

            // If the user refuses the spirometry prompt, the oximetry step never runs and the old
            // value stays.
            if (!ProcessSessions(Sessions, () => SetSessionsSpiroToCheckForInterpretation(request)))
            {
                return false;
            }

            // The oximetry result alone decides whether the new value is reapplied. The spirometry
            // step has already returned true by this point.
            var oxiResult = ProcessSessions(SessionsOxi, () => SetSessionsOxiToCheckForUpdate(request));
            if (oxiResult)
            {
                privateField.SetValue(this, newValue);
                NotifyPropertyChanged(publicPropertyName);
            }

            return oxiResult;
        }

        private bool ProcessSessions<T>(IList<T> sessions, Func<bool> setSessionsToUpdateFunction)
        {
            // A null or empty list counts as success and the callback is not invoked, so no prompt
            // is shown for a session type the patient lacks.
            if (sessions == null || !sessions.Any())
                return true;

            return setSessionsToUpdateFunction.Invoke();
        }

        private bool SetSessionsSpiroToCheckForInterpretation(SessionRecalculationRequest request)
        {
            switch (request)
            {
                case SessionRecalculationRequest.Opened_Only:
                    //Gets sessions from less than 3 hours ago
                    var sessionsToUpdate = Sessions.Where(s => DateTime.Now > s.DateAndTime && (DateTime.Now - s.DateAndTime).TotalHours < 3).ToList();
                    // If no spirometry session is recent, neither the scope nor the list changes
                    // and no message is shown.
                    if (sessionsToUpdate.Any())
                    {
                        SessionRecalculationRequest = request;
                        SessionsToCheckForInterpretation = sessionsToUpdate;
                        _valneviaMessageBox.ShowInfoMessage(PatientResources.PatientTodaySessionRecalculation);
                    }
                    break;
                // Every spirometry session is reinterpreted, but only after explicit confirmation.
                // Refusing returns false, which makes the caller restore the old value.
                case SessionRecalculationRequest.All_Sessions:
                    var confirmationResult = ValneviaMessageBox.Instance.AskForConfirmationDialog(PatientResources.PatientPropertyChangedWarning);
                    if (!confirmationResult)
                    {
                        return false;
                    }
                    SessionRecalculationRequest = request;
                    SessionsToCheckForInterpretation = Sessions.OfType<SessionSpiro>().ToList();
                    break;
            }

            return true;
        }

        private bool SetSessionsOxiToCheckForUpdate(SessionRecalculationRequest request)
        {
            // With no oximetry sessions there is nothing to select, and true lets the change
            // through.
            if (SessionsOxi.Any())
            {
                // When spirometry sessions exist, the spirometry step has already informed or
                // asked the user. The messages below are therefore shown only when there are none.
                var ispirometrySessionsEmpty = Sessions == null || Sessions.Count == 0;

                switch (request)
                {
                    //Gets sessions from less than 3 hours ago if both sessions exist
                    case SessionRecalculationRequest.Opened_Only:
                        // Keeps only sessions less than three hours old and not dated in the
                        // future.
                        var sessionsToUpdate = SessionsOxi.Where(s => DateTime.Now > s.DateAndTime && (DateTime.Now - s.DateAndTime).TotalHours < 3).ToList();
                        if (sessionsToUpdate.Any())
                        {
                            SessionsOxiToCheckForUpdate = sessionsToUpdate;
                            SessionRecalculationRequest = request;
                            // Show a message alerting that today's session will be recalculated if there is no spirometry session
                            if (ispirometrySessionsEmpty)
                            {
                                SessionRecalculationRequest = request;
                                _valneviaMessageBox.ShowInfoMessage(PatientResources.PatientTodaySessionRecalculation);
                            }
                        }
                        break;
                    case SessionRecalculationRequest.All_Sessions:
                        // Without spirometry sessions the confirmation is asked here, and a
                        // refusal returns false so the change is undone.
                        if (ispirometrySessionsEmpty)
                        {
                            var confirmationResult = ValneviaMessageBox.Instance.AskForConfirmationDialog(PatientResources.PatientPropertyChangedWarning);
                            if(!confirmationResult)
                            {
                                return false;
                            }
                            SessionRecalculationRequest = request;
                        }
                        // If spirometry sessions exist, the whole oximetry list is selected
                        // without a further prompt, because the spirometry confirmation already
                        // covered it.
                        SessionsOxiToCheckForUpdate = SessionsOxi.OfType<SessionOxi>().ToList();
                        break;
                }
            }
            return true;
        }

        private void SetPropertiesValue(Patient patient)
        {
            // Suppresses the ethnicity warning while stored values are applied. It is cleared
            // again as the last step.
            _isLoadingData = true;
            ID = patient.Id;
            Code = patient.Code;
            FirstName = patient.FirstName;
            LastName = patient.LastName;

            // Goes through the DateOfBirth setter, which also fills the day, month and year
            // strings.
            DateOfBirth = patient.DateOfBirth;

            Bmi = patient.Bmi;

            // The patient stores weight in kilograms. It is converted to pounds only for display
            // when imperial units are selected.
            if (IsMeasurementUnitMetric)
                Weight = patient.Weight;
            else
                Weight = MeasurementUnitConverter.KgtoPound(patient.Weight);

            // The stored height is metric. Feet and inches are derived from it, so they must be
            // set after Height.
            Height = patient.Height;

            Feet = MeasurementUnitConverter.MetricToImperial_Length(Height)[0];
            Inches = MeasurementUnitConverter.MetricToImperial_Length(Height)[1];

            BirthPlace = patient.BirthPlace;
            Address = patient.Address;
            EmailAddress = patient.EmailAddress;
            PhoneNumber = patient.PhoneNumber;

            // A stored value with no matching list entry makes Find return null. For Ethnicity the
            // null is ignored by the setter, so the previous selection stays.
            Ethnicity = EnumsLists.EthnicCodeObjectList.Find(item => item.EnumElement == patient.Ethnicity);
            Gender = EnumsLists.GenderCodeList.Find(item => item.EnumElement == patient.Gender);
            AdditionalNotes = patient.AdditionalNotes;
            HealthCareProvider = patient.HealthCareProvider;
            Company = patient.Company;

            SmokingStatusCode = EnumsLists.SmokingStatusList.Find(item => item.EnumElement == patient.SmokingStatus);
            CigarettesPerDay = patient.CigarettesPerDay;
            SmokerYears = patient.SmokerYears;
            SmokerMonths = patient.SmokerMonths;
            if (patient.PacketYears.HasValue)
                PackYear = patient.PacketYears.Value;
            DateOfEndSmokingDate = patient.SmokingEndDate;

            // Fresh collections are built and filled from the patient's lists. Adding or removing
            // entries in the form therefore does not change the patient's own lists before saving.
            PatientGroup = new List<PatientGroup>();
            PatientRiskFactor = new ObservableCollection<PatientRiskFactor>();
            PatientSymptom = new ObservableCollection<PatientSymptom>();

            patient.PatientGroup.ForEach(item =>
            {
                PatientGroup.Add(item);
            });

            UpdateTextGroupListContent();

            patient.PatientRiskFactor.ForEach(item =>
            {
                PatientRiskFactor.Add(item);
            });

            patient.PatientSymptom.ForEach(item =>
            {
                PatientSymptom.Add(item);
            });

            // BMI is computed once more after all measurements are in place.
            SetBmi(Height, Weight, Feet, Inches);
            // Assigned last, so SomethingHasChanged later compares against the patient as loaded.
            _currentPatient = patient;

            _isLoadingData = false;
        }
        
        private void UpdateDateLog()
        {
            // Only the first date seen is kept as the original, formatted with the current UI
            // culture's short date pattern.
            if(string.IsNullOrEmpty(originalDateOfBirth))
            {
                originalDateOfBirth = DateOfBirth.ToString(CultureInfo.CurrentUICulture.DateTimeFormat.ShortDatePattern);
            }
        }

        private void UpdateHeightLog()
        {
            var height = ConvertToMetricUnit(Height, Weight, Feet, Inches).Item1;
            
            // -1 marks "not yet captured", so only the height from before the first edit is
            // logged. UpdateWeightLog follows the same rule for weight.
            if(originalHeight == -1)
            {
                originalHeight = height;
            }
        }

        private void UpdateWeightLog()
        {
            var weight = ConvertToMetricUnit(Height, Weight, Feet, Inches).Item2;

            if (originalWeight == -1)
            {
                originalWeight = weight;
            }
        }

        private bool SomethingHasChanged(EnumObject<GenderCode> gender, EnumObject<EthnicCode> ethnicity, DateTime dateOfBirth, double weight, double height)
        {
            // An unsaved patient (default id) always counts as changed.
            if (ID == default)
                return true;
            
            // The current patient may have 0 height or weight values in Data Base
            if (_currentPatient.Height <= 0 || _currentPatient.Weight <= 0)
                return true;

            // Weight and height are compared in the metric units passed in. PackYear is normalised
            // through a string with any comma turned into a dot and parsed with the invariant
            // culture, so for example "2,5" becomes 2.5.
            if (_currentPatient.Id != ID
                || _currentPatient.Code != Code
                || _currentPatient.FirstName != FirstName
                || _currentPatient.LastName != LastName
                || _currentPatient.DateOfBirth != dateOfBirth
                || _currentPatient.Weight != weight
                || _currentPatient.Height != height
                || _currentPatient.BirthPlace != BirthPlace
                || _currentPatient.Address != Address
                || _currentPatient.EmailAddress != EmailAddress
                || _currentPatient.PhoneNumber != PhoneNumber
                || _currentPatient.SmokingStatus != SmokingStatusCode.EnumElement
                || _currentPatient.CigarettesPerDay != CigarettesPerDay
                || _currentPatient.SmokerYears != SmokerYears
                || _currentPatient.SmokerMonths != SmokerMonths
                || _currentPatient.PacketYears != double.Parse(PackYear.ToString().Replace(',', '.'), CultureInfo.InvariantCulture)
                || _currentPatient.Ethnicity != ethnicity.EnumElement
                || _currentPatient.Gender != gender.EnumElement
                || _currentPatient.AdditionalNotes != AdditionalNotes
                || _currentPatient.HealthCareProvider != HealthCareProvider
                || _currentPatient.Company != Company)
            {
                return true;
            }

            // True when exactly one of the two smoking end dates is null.
            if ((CurrentPatient.SmokingEndDate != null || DateOfEndSmokingDate != null) &&
                       (CurrentPatient.SmokingEndDate == null || DateOfEndSmokingDate == null))
            {
                return true;
            }

            // With both dates present and the stored status not non-smoker, only the date parts
            // are compared, so a different time of day alone is not a change.
            if (CurrentPatient.SmokingStatus != SmokingStatus.Non_Smoker && CurrentPatient.SmokingEndDate != null && DateOfEndSmokingDate != null)
            {
                if (CurrentPatient.SmokingEndDate.Value.Date != DateOfEndSmokingDate.Value.Date)
                    return true;
            }

            // Unequal counts are a change. With equal counts, the loops below check that each
            // stored entry's id appears among the edited entries.
            if (patientGroup.Count != CurrentPatient.PatientGroup.Count)
                return true;

            if (patientSymptom.Count != CurrentPatient.PatientSymptom.Count)
                return true;

            if (patientRiskFactor.Count != CurrentPatient.PatientRiskFactor.Count)
                return true;

            //Search patientGroup
            foreach (PatientGroup patGr in CurrentPatient.PatientGroup)
            {
                bool exist = false;
                foreach (var item in PatientGroup)
                {
                    if (patGr.Group.Id == item.Group.Id)
                        exist = true;
                }
                if (!exist)
                    return true;
            }

            //Search riskFactors
            foreach (PatientRiskFactor patR in CurrentPatient.PatientRiskFactor)
            {
                bool exist = false;
                foreach (var item in PatientRiskFactor)
                {
                    if (patR.RiskFactor.Id == item.RiskFactor.Id)
                        exist = true;
                }
                if (!exist)
                    return true;
            }

            //Search Symptoms
            foreach (PatientSymptom patS in CurrentPatient.PatientSymptom)
            {
                bool exist = false;
                foreach (var item in PatientSymptom)
                {
                    if (patS.Symptom.Id == item.Symptom.Id)
                        exist = true;
                }
                if (!exist)
                    return true;
            }

            // Runs only when no field differs. Any unfilled field reported by a subscriber still
            // makes the method return true.
            List<string> fieldNotFilled = new List<string>();
            OnCheckValidationError?.Invoke(fieldNotFilled);

            if (fieldNotFilled.Count > 0)
                return true;

            return false;
        }

        #endregion
    }
}
