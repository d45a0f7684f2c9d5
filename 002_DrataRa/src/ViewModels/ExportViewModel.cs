/*
 * Drives a four-step export wizard (file format, patients and trials, parameters, final) over a
 * shared ExportInfoViewModel that keeps the user's choices between popup openings. Sessions are
 * loaded once through an ExportUnitOfWork that is resolved from the dependency injector on first
 * use. GoNext and GoPrevious both go through ChangeStep, which checks the current step's rule,
 * moves the step, sets the title and raises the bound enable flags. When the wizard leaves the
 * patients step going forward, FilterSessions narrows AllSessions into ExportingSessions and their
 * trials are counted. Dispose clears the popup's exporting items and releases the unit of work.
 */
using BradeRio;
using DrataRa.Models.EventArgs;
using DrataRa.Services.UnitsOfWork;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Markup;
using System.Collections.ObjectModel;
using DrataRa.Properties;
using DrataRa.Views;
using DrataRa.Helpers;

namespace DrataRa.ViewModels
{
    public class ExportViewModel : DesertViewModel, IDisposable
    {
        private Lazy<bool> _loaded;
        private string _titleValue;
        private string _exportingStats;
        private int _exportingTrialsCount;
        private WizardStep _currentStep;
        private ExportInfoViewModel _info;
        /// <summary>
        /// Filled on first read of UnitOfWork and set back to null in Dispose.
        /// </summary>
        ExportUnitOfWork _unitOfWork;
        private bool disposedValue;

        private ExportUnitOfWork UnitOfWork
        {
            get
            {
                // The unit of work is resolved lazily, so the first read of UnitOfWork (in the
                // constructor, through LoadSessions) creates it.
                if (_unitOfWork == null)
                {
                    _unitOfWork = DrataRaDependencyInjector.Instance.Resolve<ExportUnitOfWork>();
                }
                return _unitOfWork;
            }
            set
            {
                _unitOfWork = value;
            }
        }

        public XmlLanguage CurrentXmlLanguage
        {
            get
            {
                return CultureConfiguration.GetXmlLanguageFromCurrentLanguage();
            }
        }

        public bool IsLoaded
        {
            get
            {
                // Reads false until the lazy value has been created, so reading this flag never
                // forces the Lazy to create its value.
                return _loaded.IsValueCreated ? _loaded.Value : false;
            }
        }

        public List<Session> AllSessions { get; set; }

        public List<Session> ExportingSessions { get; set; }

        public string CurrentTitleStep
        {
            get
            {
                return _titleValue;
            }
            set
            {
                ChangeProperty(ref _titleValue, value, "CurrentTitleStep");
            }
        }

        public bool IsFileFormatSelected
        {
            get
            {
                return Info.SelectedFileFormat != null;
            }
        }
        public bool IsValidDateInterval
        {
            get
            {
                // True when both dates are set and min is on or before max, or when only one of
                // them is set; false when neither is set, and false for min after max.
                return (Info.SelectedMinDateTime.HasValue && Info.SelectedMaxDateTime.HasValue) ? Info.SelectedMinDateTime.Value <= Info.SelectedMaxDateTime.Value :
                    Info.SelectedMinDateTime.HasValue ? true
                    : Info.SelectedMaxDateTime.HasValue ? true : false;
            }
        }
        public bool HasAtLeastOneParameter
        {
            get
            {
                // Aggregate without a seed needs each parameter list to hold at least one entry;
                // the || chain stops at the first list that has a selection, and oximetry export
                // alone is also enough to pass.
                if (Info.FvcParameterList.Select(x => x.IsSelected).Aggregate((a, b) => a || b) ||
                Info.MvvParameterList.Select(x => x.IsSelected).Aggregate((a, b) => a || b) ||
                Info.SvcParameterList.Select(x => x.IsSelected).Aggregate((a, b) => a || b))
                    return true;
                else if (Info.IsOxiExporting)
                    return true;
                return false;
            }
        }
        public bool HasAtLeastOnePatient
        {
            get { return Info != null && Info.ExportingItems != null && Info.ExportingItems.Count > 0; }
        }
        public bool CanGoToNextStep
        {
            get
            {
                // Each step has its own rule before moving forward: a format must be chosen, then
                // patients or a usable date interval, then at least one parameter; Final always
                // passes.
                switch (_currentStep)
                {
                    case WizardStep.FileFormat:
                        return IsFileFormatSelected;
                    case WizardStep.PatientsAndTrials:
                        return HasAtLeastOnePatient || IsValidDateInterval;
                    case WizardStep.Parameters:
                        return HasAtLeastOneParameter;
                    case WizardStep.Final:
                        return true;
                    default:
                        return false;
                }
            }
        }
        public bool CanGoToPreviousStep
        {
            get { return true; }
        }
        public bool SkipNextStep
        {
            get
            {
                switch (_currentStep)
                {
                    case WizardStep.FileFormat:
                        return false;
                    case WizardStep.PatientsAndTrials:
                        // Formats are matched by their display text, so every format except CSV
                        // and PDF jumps from the patients step straight to Final and never shows
                        // the parameters step.
                        return (Info.SelectedFileFormat.Text != ExportResources.FileFormat_Csv) && (Info.SelectedFileFormat.Text != ExportResources.FileFormat_Pdf);
                    case WizardStep.Parameters:
                        return false;
                    case WizardStep.Final:
                        return true;
                    default:
                        return false;
                }
            }
        }
        public WizardStep CurrentStep
        {
            get { return _currentStep; }
            set { ChangeProperty(ref _currentStep, value, "CurrentStep"); }
        }
        public bool IsFinalStep
        {
            get { return CurrentStep == WizardStep.Final; }
        }
        public bool IsNotFinalStep
        {
            get { return !IsFinalStep; }
        }
        public bool IsNotFirstStep
        {
            get { return CurrentStep != WizardStep.FileFormat; }
        }
        public int _progressBarValue;
        public int ProgressBarValue
        {
            get
            {
                return _progressBarValue;
            }
            set
            {
                ChangeProperty(ref _progressBarValue, value, "ProgressBarValue");
            }
        }
        public ExportInfoViewModel Info
        {
            get { return _info; }
            set { ChangeProperty(ref _info, value, "ExportInfoViewModel"); }
        }
        public int ExportingTrialsCount
        {
            get { return _exportingTrialsCount; }
            set { ChangeProperty(ref _exportingTrialsCount, value, "ExportingTrialsCount"); }
        }
        public string ExportingStats
        {
            get { return _exportingStats; }
            set { ChangeProperty(ref _exportingStats, value, "ExportingStats"); }
        }
        public bool IsPreviousEnable
        {
            // Both navigation buttons stay enabled on every step except PatientsAndTrials, where
            // they follow IsLoaded.
            get { return CurrentStep != WizardStep.PatientsAndTrials || IsLoaded; }
        }
        public bool IsNextEnable
        {
            get { return CurrentStep != WizardStep.PatientsAndTrials || IsLoaded; }
        }

        public ExportViewModel() : base()
        {
            _loaded = new Lazy<bool>(true);
            _titleValue = string.Empty;
            // Info is a shared instance, so selections made in an earlier opening of the wizard
            // are still there; only the chosen file format is cleared.
            _info = ExportInfoViewModel.Instance;
            Info.SelectedFileFormat = null;
            InitializeFileFormatsChoiceStep();
            InitializeParametersChoiceStep();
            // Information must be remain between popup calls, so it is initialized here

            Info.IsOxiExporting = true;
            Info.IsFvcChecked = true;
            Info.IsSvcChecked = true;
            Info.IsMvvChecked = true;
            Info.FVC_SelectionText = ExportResources.ParametersStep_SelectAllInList;
            Info.SVC_SelectionText = ExportResources.ParametersStep_SelectAllInList;
            Info.MVV_SelectionText = ExportResources.ParametersStep_SelectAllInList;
            // When the step is FileFormat, the backward branch keeps it there and sets the
            // file-format title, and the step flags are raised so the view starts in a consistent
            // state.
            ChangeStep(false, true);
            // Reading UnitOfWork here creates the unit of work through the dependency injector.
            AllSessions = UnitOfWork.LoadSessions();
            // The patients step chooses from the stored patients into a list that Dispose clears.
            UnitOfWork.Load();
            Info.Items = new ObservableCollection<ExportPatientItemViewModel>(UnitOfWork.Patients);
            Info.ExportingItems = new ObservableCollection<ExportPatientItemViewModel>();
        }

        public Tuple<DateTime?, DateTime?> InitializePatientsAndSessionsChoiceStep(List<Session> sessions = null, ExportUnitOfWork unitOfWork = null)
        {
            // The unitOfWork argument is not read; the property's instance loads the sessions, and
            // its MinMax pair is copied out before AllSessions is swapped for the unit of work's
            // session list.
            this.UnitOfWork.InitializeSessions(sessions);
            var result = new Tuple<DateTime?, DateTime?>(this.UnitOfWork.MinMax.Item1, this.UnitOfWork.MinMax.Item2);
            this.AllSessions = this.UnitOfWork.Sessions;
            return result;
        }

        /// <summary>
        /// Initializes the list of parameters for choose in Parameters choice step.
        /// </summary>
        private void InitializeParametersChoiceStep()
        {
            // Each list is rebuilt from the full set of codes for its measurement type, so earlier
            // selection state in these lists is replaced.
            Info.FvcParameterList = new ObservableCollection<ExportParameter>(GetParameters(ParameterType.TestFvc));
            Info.SvcParameterList = new ObservableCollection<ExportParameter>(GetParameters(ParameterType.TestVc));
            Info.MvvParameterList = new ObservableCollection<ExportParameter>(GetParameters(ParameterType.TestMvv));
        }

        /// <summary>
        /// Returns the ExportParameters for available parameters in parameterType step.
        /// </summary>
        /// <param name="parameterType">Type of measurment.</param>
        /// <returns>Available parameters list for specified type of parameter.</returns>
        private IEnumerable<ExportParameter> GetParameters(ParameterType parameterType)
        {
            // The Select is lazy; the ObservableCollection constructor in the caller enumerates it
            // once, wrapping each code in its own ExportParameter.
            return new List<ParameterCode>(parameterType.GetAllParameters()).
                    Select(x => new ExportParameter() { Code = x });
        }

        /// <summary>
        /// Initializes the list of file formats.
        /// </summary>
        private void InitializeFileFormatsChoiceStep()
        {
            // Formats are added in the enum's declaration order, and any enum value with no case
            // below maps to null and is left out of the list.
            Info.FileFormats = new List<ExportFileType>();
            foreach (var fileFormat in Enum.GetValues(typeof(ExportFileFormats)))
            {
                // Only MIRDB and PDF set IsEnabledInCurrentSwVersion; the other formats keep the
                // property's default.
                ExportFileType ft = fileFormat is ExportFileFormats ? (ExportFileFormats)fileFormat switch
                {
                    ExportFileFormats.ATS => new() { Text = ExportResources.FileFormat_Ats, Extension = ExportResources.FileFormatExtension_Ats, ExportFileFormat = ExportFileFormats.ATS },
                    ExportFileFormats.CSV => new() { Text = ExportResources.FileFormat_Csv, Extension = ExportResources.FileFormatExtension_Csv, ExportFileFormat = ExportFileFormats.CSV },
                    ExportFileFormats.GDT => new() { Text = ExportResources.FileFormat_Gdt, Extension = ExportResources.FileFormatExtension_Gdt, ExportFileFormat = ExportFileFormats.GDT },
                    ExportFileFormats.HL7 => new() { Text = AppResources2.FileFormat_Hl7, Extension = AppResources2.FileFormatExtension_Hl7, ExportFileFormat = ExportFileFormats.HL7 },
                    ExportFileFormats.MIRDB => new() { Text = AppResources2.FileFormat_mirdb, Extension = AppResources2.FileFormatExtension_mirdb, IsEnabledInCurrentSwVersion = true, ExportFileFormat = ExportFileFormats.MIRDB },
                    ExportFileFormats.PDF => new() { Text = AppResources4.FileFormat_Pdf, Extension = AppResources4.FileFormatExtension_Pdf, IsEnabledInCurrentSwVersion = true, ExportFileFormat = ExportFileFormats.PDF },
                    _ => null,
                } : null;
                if (ft != null)
                {
                    Info.FileFormats.Add(ft);
                }
            }
        }

        /// <summary>
        /// Gets the command for going to next step in export wizzard.
        /// </summary>
        public SimpleCommand GoNext
        {
            get
            {
                // A new command is built on every read, and CanGoToNextStep and SkipNextStep are
                // read when it runs, not when it is created.
                return new SimpleCommand(() =>
                {
                    ChangeStep(true, CanGoToNextStep, SkipNextStep);
                });
            }
        }
        /// <summary>
        /// Gets the command for going to previous step in export wizzard.
        /// </summary>
        public SimpleCommand GoPrevious
        {
            get
            {
                return new SimpleCommand(() =>
                {
                    // CanGoToPreviousStep is always true, so going back never shows an error.
                    ChangeStep(false, CanGoToPreviousStep);
                });
            }
        }

        /// <summary>
        /// Gets the command for check/uncheck or select/deselect all in parameters from spirometry or oximetry type of measurement.
        /// </summary>
        public RelayCommand CheckUncheckAll
        {
            get
            {
                // The parameter is cast with as, so anything other than a Tuple of TrialTypeCode
                // and bool reaches ManageChecking as null.
                return new RelayCommand((p) => Info.ManageChecking(p as Tuple<TrialTypeCode, bool>));
            }
        }

        #region Private methods
        /// <summary>
        /// Copies the reported progress into the bound value and raises the property notification
        /// explicitly as well.
        /// </summary>
        private void _executeUnitOfWork_Progress(object sender, ExportEventArgs e)
        {
            ProgressBarValue = e.ProgressValue;
            this.NotifyPropertyChanged("ProgressBarValue");
        }

        /// <summary>
        /// Filters sessions according to exporting parameters.
        /// </summary>
        /// <param name="allSessions"></param>
        /// <returns></returns>
        public List<Session> FilterSessions(List<Session> allSessions)
        {
            // With patients selected, sessions are inner-joined on patient id (a session with no
            // patient id is keyed -1); Join keeps allSessions order and returns a session once per
            // matching item, so a repeated id in ExportingItems repeats the session.
            var sessions = Info.ExportingItems?.Any() == true
                ? allSessions.Join(Info.ExportingItems, s => s.PatientId ?? -1, p => p.Id, (s, p) => s).ToList()
                : allSessions;

            // A chosen maximum date is pushed to 23:59:59 of that day so trials later that day
            // still pass; a date at midnight becomes 23:59:59 the same day, and no maximum means
            // DateTime.MaxValue.
            DateTime? maxDateTime = Info.SelectedMaxDateTime == null ? DateTime.MaxValue : Info.SelectedMaxDateTime.Value.AddHours(23).AddMinutes(59).AddSeconds(59);
            // Select Min and Max dates

            if (Info.SelectedMinDateTime.HasValue || Info.SelectedMaxDateTime.HasValue)
            {
                // A session passes only if all of its trials fall in the range, earliest at or
                // after min and latest at or before max; a missing min falls back to
                // DateTime.MinValue, giving no lower bound, and sessions without trials are
                // dropped here.
                sessions = sessions.Where(s => s.Trials != null && s.Trials.Count > 0 &&
                                         s.Trials.Min(t => t.DateAndTime) >= Info.SelectedMinDateTime.GetValueOrDefault() && s.Trials.Max(t => t.DateAndTime) <= maxDateTime).ToList();
            }
            // Ordering by last name reads s.Patient, so every remaining session must have its
            // Patient loaded when name ordering is on; OrderBy is stable, so equal keys keep their
            // earlier order.
            if (Info.OrderPagesByPatientLastName && Info.OrderPagesBySessionDate)
            {
                sessions = sessions.OrderBy(s => s.Patient.LastName).ThenBy(s => s.DateAndTime).ToList();
            }
            else if (Info.OrderPagesByPatientLastName)
            {
                sessions = sessions.OrderBy(s => s.Patient.LastName).ToList();
            }
            else if (Info.OrderPagesBySessionDate)
            {
                sessions = sessions.OrderBy(s => s.DateAndTime).ToList();
            }
            // Sessions with no trials
            sessions = sessions.Where(s => s.Trials != null && s.Trials.Count > 0).ToList();
            // Select spiro sessions
            sessions = sessions.Where(s => s.SessionType == SessionType.Spirometry || (s as SessionSpiro)?.SpiroTrials?.Any(t => t.PrePostTrial == PrePostTrialCode.Pre) == true).ToList();
            return sessions;
        }

        /// <summary>
        /// Changes the current step of wizzard based on the parameters.
        /// </summary>
        /// <param name="next">Determines if step should be changed to the next, or previous.</param>
        /// <param name="canExecute">If <b><i>true</i></b>, step will be changed, otherwise error message will be shown.</param>
        /// <param name="skipStep">If <b><i>true</i></b>, next step will be skipped.</param>
        private void ChangeStep(bool next = true, bool canExecute = true, bool skipStep = false)
        {
            // When the step's rule fails, nothing moves and only an error message for the current
            // step is shown.
            if (canExecute)
            {
                switch (CurrentStep)
                {
                    case WizardStep.FileFormat:
                        // From the first step, skipping goes straight to Parameters; GoNext passes
                        // SkipNextStep, which is false on this step, so the wizard always goes to
                        // PatientsAndTrials from here.
                        CurrentStep = next ? (skipStep ? WizardStep.Parameters : WizardStep.PatientsAndTrials) : WizardStep.FileFormat;
                        CurrentTitleStep = next ? (skipStep ? ExportResources.ParametersStep_Title : ExportResources.PatientsAndTestsStep_Title) : ExportResources.FileFormatStep_Title;
                        break;
                    case WizardStep.PatientsAndTrials:
                        if (Info.SelectedExportFileFormat == ExportFileFormats.PDF)
                        {
                           // For PDF output the export parameters are checked whenever this step
                           // is left, going forward or back.
                           Info.CheckPdfExportParameters(false);
                        }
                        CurrentStep = next ? (skipStep ? WizardStep.Final : WizardStep.Parameters) : WizardStep.FileFormat;
                        CurrentTitleStep = next ? (skipStep ? ExportResources.FinalStep_Title : ExportResources.ParametersStep_Title) : ExportResources.PatientsAndTestsStep_Title;
                        if (next && canExecute)
                        {
                            // Filtering happens only when leaving this step forward, so
                            // ExportingSessions reflects the patients, dates and ordering chosen
                            // at that moment.
                            ExportingSessions = FilterSessions(AllSessions);
                            // With no matching sessions, ExportingTrialsCount and ExportingStats
                            // keep their previous values.
                            if (ExportingSessions.Count > 0)
                            {
                                ExportingTrialsCount = ExportingSessions.SelectMany(es => es.Trials).Count();
                                ExportingStats = string.Format($"Trials: {ExportingTrialsCount}");
                            }
                        }
                        break;
                    case WizardStep.Parameters:
                        CurrentStep = next ? WizardStep.Final : WizardStep.PatientsAndTrials;
                        CurrentTitleStep = next ? ExportResources.FinalStep_Title : ExportResources.ParametersStep_Title;
                        break;
                    case WizardStep.Final:
                        // Moving forward from Final sets the step to None, which no later case
                        // handles.
                        CurrentStep = next ? WizardStep.None : WizardStep.Parameters;
                        CurrentTitleStep = ExportResources.FinalStep_Title;
                        break;
                    default:
                        break;
                }
                // These flags are computed from CurrentStep and have no backing fields, so they
                // are raised by hand after every move.
                NotifyPropertyChanged("IsFinalStep");
                NotifyPropertyChanged("IsNotFinalStep");
                NotifyPropertyChanged("IsNotFirstStep");
                NotifyPropertyChanged("IsPreviousEnable");
                NotifyPropertyChanged("IsNextEnable");
            }
            else
            {
                // On the patients step the message depends on whether patients are selected: with
                // patients it reports the date error, without them the general error; Final maps
                // to null, so no message box appears.
                var message = CurrentStep switch
                {
                    WizardStep.FileFormat => ExportResources.WizardStep_FirstStep_Error_Message,
                    WizardStep.PatientsAndTrials => HasAtLeastOnePatient ? ExportResources.WizardStep_SecondStep_DateError_Message : ExportResources.WizardStep_SecondStep_Error_Message,
                    WizardStep.Parameters => ExportResources.WizardStep_ThirdStep_Error_Message,
                    WizardStep.Final => null,
                    _ => null,
                };
                if (!string.IsNullOrEmpty(message))
                {
                    ValneviaMessageBox.Instance.ShowErrorMessage(message, null);
                }
            }
        }
        #endregion

        #region idisposable implementation

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // Clears the exporting items on the popup's view model so a later opening of
                    // the wizard starts with no patients selected.
                    if (WizardPopup.ViewModel != null && WizardPopup.ViewModel.Info != null && WizardPopup.ViewModel.Info.ExportingItems != null)
                    {
                        WizardPopup.ViewModel.Info.ExportingItems = null;
                    }
                }

                // The guard makes the managed cleanup above run only once.
                disposedValue = true;
            }

            // The unit of work is disposed on every call and the field is cleared, so a later read
            // of UnitOfWork would resolve a new instance.
            UnitOfWork.Dispose();
            UnitOfWork = null;
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            // Standard dispose pattern: cleanup is done here, so finalization is suppressed.
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
