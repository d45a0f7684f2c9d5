/*
 * Represents one row of the patient list, shown either as a patient or as a single test session. A
 * row is set up by calling SetInfo first, then SetSessionInfoPatientView or
 * SetSessionInfoTestView, which fill TestInfo with counts or with one session. Selection, hover
 * and badge flags raise property-change notices for the view, and dependent properties are
 * notified by hand. The row does not delete anything itself; it raises OnDelete with its Id.
 * Reassignment reads the current multi-selection from the PatientListManagerViewModel singleton
 * and opens a popup driven by SessionPatientsSuggestedViewModel.
 */
using BradeRio;
using System;
using System.Collections.Generic;
using System.Linq;
using DrataRa.Enums;
using DrataRa.Models;
using DrataRa.Services;
using DrataRa.ViewModels.Elements;
using DrataRa.Views;

namespace DrataRa.ViewModels.PatientList
{
    public class PatientListElementViewModel : DesertViewModel<Patient>
    {
        private bool _isTestView;
        private bool _isSelected;
        private bool _isMouseOvered;
        /// <summary>
        /// The default is true. The patient-suggestion search sets it to false on each row it
        /// returns.
        /// </summary>
        public bool IsContextMenuVisible { get; set; } = true;
        /// <summary>
        /// Raised with this row's Id; the subscriber performs the actual removal.
        /// </summary>
        public event Action<int> OnDelete;

        public PatientListElementViewModel(Patient patient) : base(patient, new DesertEvent[] { })
        {
        }

        public bool IsMouseOvered
        {
            get => _isMouseOvered;
            set
            {
                _isMouseOvered = true;
                ChangeProperty(ref _isMouseOvered, value);
            }
        }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                ChangeProperty(ref _isSelected, value);
                // IsContextMenuAvailable is a constant false, but the view is still told to
                // re-read it whenever selection changes.
                NotifyPropertyChanged(nameof(IsContextMenuAvailable));
            }
        }

        private Tuple<bool, bool> _isSelectable;
        public Tuple<bool, bool> IsSelectable
        {
            get => _isSelectable;
            set
            {
                _isSelectable = value;
                ChangeProperty(ref _isSelectable, value);
            }
        }

        private Tuple<bool, bool> _isTestSelectable;
        public Tuple<bool, bool> IsTestSelectable
        {
            get => _isTestSelectable;
            set
            {
                _isTestSelectable = value;
                ChangeProperty(ref _isTestSelectable, value);
            }
        }

        private Tuple<bool, bool> _isMouseOverable;
        public Tuple<bool, bool> IsMouseOverable
        {
            get => _isMouseOverable;
            set
            {
                _isMouseOverable = value;
                ChangeProperty(ref _isMouseOverable, value);
            }
        }

        public bool IsContextMenuAvailable => false;

        /// <summary>
        /// True when there are no groups to add and none existing. Both lists must be assigned
        /// before this is read, because Count is read without null checks.
        /// </summary>
        public bool AreGroupsOperationsDisable => AddingGroups.Count + ExistingGroups.Count == 0 ? true : false;

        public List<Tuple<int, string>> AddingGroups { get; set; }

        public List<Tuple<int, string>> ExistingGroups { get; set; }

        public string GroupName { get; set; }

        public DateTime CreationDate { get; set; }

        private PatientInfoViewModel _info;
        public PatientInfoViewModel Info { get => _info; set => ChangeProperty(ref _info, value); }

        public TestInfoViewModel TestInfo { get; set; }

        public bool IsTestView
        {
            get => _isTestView;
            set
            {
                _isTestView = value;
                ChangeProperty(ref _isTestView, value);
            }
        }

        public int Id { get; set; }

        public bool SOBadgeVisibility => SOCount > 0;

        private int _soCount;
        /// <summary>
        /// SOBadgeVisibility is derived from this count, so it is notified here as well. A count of
        /// 0 hides the badge.
        /// </summary>
        public int SOCount {
            get => _soCount;
            set
            {
                ChangeProperty(ref _soCount, value);
                NotifyPropertyChanged(nameof(SOBadgeVisibility));
            }
        }

        /// <summary>
        /// Each read returns a new command bound to this row.
        /// </summary>
        public SimpleCommand AssignToAnotherPatientCommand
        {
            get { return new SimpleCommand(AssignToAnotherPatient); }
        }

        public SimpleCommand DeleteCommand
        {
            get { return new SimpleCommand(Delete); }
        }

        private void AssignToAnotherPatient()
        {
            var patientsViewModel = PatientListManagerViewModel.Instance;
            // The selection is matched to rows through TestInfo.SessionId, so only rows set up
            // with SetSessionInfoTestView can match.
            var selectedSessionsIds = patientsViewModel.PatientsOrTestsSelected.Select(s => s.SessionId).ToList();

            var sessions = patientsViewModel.PatientsOrTests
                .Where(el => selectedSessionsIds.Contains(el.TestInfo.SessionId))
                .Select(el => el.TestInfo.Session).ToList();

            // A session stays in the list if its patient is fake, or the first name starts with
            // "*" and the upper-cased last name starts with OXYTEST or SPIROTEST, or the session
            // was recorded less than 24 hours ago. For example, a regular patient's session from
            // 30 hours ago is dropped.
            sessions = sessions.Where(s => s.Patient.IsFakePatient ||
                (s.Patient.FirstName.StartsWith("*") && s.Patient.LastName.ToUpper().StartsWith("OXYTEST")) ||
                (s.Patient.FirstName.StartsWith("*") && s.Patient.LastName.ToUpper().StartsWith("SPIROTEST")) ||
                (DateTime.Now - s.DateAndTime).TotalHours < 24).ToList();

            // If no selected session qualifies, an error is shown and no popup opens.
            if(!sessions.Any())
            {
                ValneviaMessageBox.Instance.ShowErrorMessage(UserMessage.ASSIGN_TO_ANOTHER_PATIENT_ERROR);
                return;
            }

            // The popup receives only the session ids that passed the filter.
            var suggestedPatientsViewModel = new SessionPatientsSuggestedViewModel()
            {
                SessionsIds = sessions.Select(s => s.Id).ToList(),
            };

            var suggestedPatientsPopup = new PatientsSuggestedPopup()
            {
                DataContext = suggestedPatientsViewModel
            };

            PopupUtility.ShowNewPopup(suggestedPatientsPopup, PopupType.PATIENTS_SUGGESTED_POPUP);
        }

        private void Delete()
        {
            OnDelete?.Invoke(Id);
        }

        public void SetInfo(bool isPatientView)
        {
            // Copies the model's Id so that OnDelete and the suggestion popup can refer to the
            // patient without reading Model.
            Id = Model.Id;
            this.CreationDate = Model.CreationDate;
            // A patient view and a test view are mutually exclusive for a row.
            this.IsTestView = !isPatientView;

            this.Info = new PatientInfoViewModel(this.Model);
        }

        public void SetSessionInfoPatientView()
        {
            this.TestInfo = new TestInfoViewModel();
            // Deleted sessions are left out of every count and date below.
            var sessions = Model.Sessions.Where(s => !s.Deleted).ToList();

            if (!sessions.Any())
            {
                this.TestInfo.SpirometrySessionCount = 0;
                this.TestInfo.OximetrySessionCount = 0;
                return;
            }

            // Only spirometry sessions are counted by type. Every other remaining session is
            // counted as oximetry. For example, three sessions with two spirometry give an
            // oximetry count of 1.
            this.TestInfo.SpirometrySessionCount = sessions.Where((session) => session.SessionType == SessionType.Spirometry).Count();
            this.TestInfo.OximetrySessionCount = sessions.Count - TestInfo.SpirometrySessionCount;
            // Session is the first one in the model's order, while DateOfLastSession is the latest
            // date across all of them, so the two can refer to different sessions.
            this.TestInfo.Session = sessions.First();
            this.TestInfo.DateOfLastSession = sessions.Max((session) => session.DateAndTime);
        }

        public void SetSessionInfoTestView(Session session)
        {
            // A test-view row carries exactly one session. Its Id is what AssignToAnotherPatient
            // matches against the selection.
            this.TestInfo = new TestInfoViewModel();
            this.TestInfo.Session = session;
            this.TestInfo.SessionId = session.Id;
        }
    }
}
