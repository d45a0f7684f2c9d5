/*
 * Backs a patient list screen. It tracks a multi-selection of patients, prints their latest
 * sessions, and opens popups to edit a patient or show more about one. Adding to or removing from
 * the selection keeps PatientsOrTestsSelected and the flags on the matching list elements in step.
 * The first selected item becomes SelectedPatient, which publishes its model through
 * SelectedPatientUtility and raises the PatientSelected event. The Modify and more-info commands
 * read that shared model. Many properties are virtual and have no backing here, so a subclass must
 * supply them. The view's Hidden flag follows the customization service from construction until
 * OnViewUnloaded.
 */
using BradeRio;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DrataRa.Enums;
using DrataRa.Interfaces.UnitsOfWork;
using DrataRa.Models;
using DrataRa.Properties;
using DrataRa.Services;
using DrataRa.Services.Customization;
using DrataRa.ViewModels.Prints;
using DrataRa.Views;

namespace DrataRa.ViewModels
{
    public class PatientListViewModel : DesertViewModel
    {
        #region Property fields

        bool _hidden;
        PatientList.PatientListElementViewModel _selectedPatient;
        SimpleCommand _printCommand;
        SimpleCommand _moreInfoCommand;

        #endregion

        #region Constructor

        public PatientListViewModel()
        {
            // The static event keeps a reference to this instance until OnViewUnloaded detaches
            // the handler.
            CustomizationService.CustomFileObjectChanged += CustomFileObjectChangedHandler;
            // Sets Hidden once at construction so it is correct before any change event fires.
            UpdateVisibilityBasedOnCustomFileObject();
        }

        #endregion

        #region Properties

        public bool Hidden
        {
            get { return _hidden; }
            set { this.ChangeProperty(ref _hidden, value, nameof(Hidden)); }
        }

        #endregion

        #region Private methods

        void CustomFileObjectChangedHandler(object sender, EventArgs e)
        {
            UpdateVisibilityBasedOnCustomFileObject();
        }

        void UpdateVisibilityBasedOnCustomFileObject()
        {
            // Hidden is true when the customization marks the HomePatientsTestChronology item as
            // hidden.
            Hidden = CustomizationService.Instance.MustBeHidden(CustomizationItem.HomePatientsTestChronology);
        }

        public override void OnViewUnloaded()
        {
            base.OnViewUnloaded();
            CustomizationService.CustomFileObjectChanged -= CustomFileObjectChangedHandler;
        }

        #endregion

        #region Properties

        /// <summary>
        /// These get-only virtual auto-properties are always false or null in this class, so a
        /// subclass has to override them to enable a feature.
        /// </summary>
        public virtual bool IsSearchEnabled { get; }
        public virtual bool IsNewPatientButtonEnabled { get; }
        public virtual bool IsOrderByEnabled { get; }
        public virtual bool IsPrintEnabled { get; set; }
        public virtual bool IsModifyButtonEnabled { get; set; }
        public virtual bool IsSelectedPatientDetailsVisible { get; }
        public virtual bool IsListLoading { get; set; }
        public virtual bool IsDetailsLoading { get; set; }
        public virtual string NoPatientText { get; set; }
        public virtual bool HasNoPatients { get; set; }
        public virtual bool HasItems { get; set; }

        public virtual Action<string> SearchCallback { get; set; }
        public virtual bool IsMultiSelectionListVisible { get; set; }
        public virtual PatientSearchConfiguration SearchArguments { get; set; }
        public virtual PatientList.FiltersViewModel Filters { get; set; }
        public virtual ObservableCollection<PatientList.SelectedItem> PatientsOrTestsSelected { get; set; }
        public virtual ObservableCollection<PatientList.SelectedItem> PatientSuggestions { get; set; }
        public virtual bool IsSuggestionsVisible { get; set; }
        public virtual ObservableCollection<PatientList.PatientListElementViewModel> PatientsOrTests { get; set; }
        public virtual PatientList.PatientListElementViewModel SelectedPatient
        {
            get => _selectedPatient;
            set
            {
                // Both IsDetailsLoading assignments run in the same synchronous setter, so
                // bindings see true only while the steps below execute.
                IsDetailsLoading = true;
                this.ChangeProperty(ref _selectedPatient, value, nameof(SelectedPatient));
                // Other code reads the selection through SelectedPatientUtility rather than this
                // property, including Modify and MoreInfoCommand, so the two must stay in step.
                SelectedPatientUtility.CurrentSelectedPatient = value?.Model;
                // SelectedPatient is notified explicitly alongside the properties that subclasses
                // compute from it.
                NotifyPropertyChanged(nameof(SelectedPatient));
                NotifyPropertyChanged(nameof(IsPrintEnabled));
                NotifyPropertyChanged(nameof(IsSelectedPatientDetailsVisible));
                // The event parameter is true when a patient is now selected and false when the
                // selection is cleared.
                AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.PatientSelected, value != null);
                IsDetailsLoading = false;
            }
        }
        public virtual bool IsPatientSelected { get; }
        public virtual bool IsSwitchingView { get; set; }
        public virtual bool IsSearchEmpty { get; }

        #endregion

        #region Commands

        public virtual SimpleCommand NewPatientCommand { get; }
        /// <summary>
        /// A new SimpleCommand is built on every read, unlike the cached print and more-info
        /// commands.
        /// </summary>
        public virtual SimpleCommand ModifyCommand => new SimpleCommand(Modify);

        void Modify()
        {
            var id = SelectedPatientUtility.CurrentSelectedPatient?.Id;
            // A missing id or an id of zero or less opens no popup.
            if (id != null && id > 0)
            {
                var userControl = new PatientUpsertUserControl(id.Value, false);
                PopupUtility.ShowNewPopup(userControl, PopupType.NEW_PATIENT_POPUP);
            }

            // This runs even when no popup was shown.
            PopupUtility.AvoidOtherPopups(true);
        }

        public virtual SimpleCommand PrintCommand
        {
            get
            {
                // The command is created lazily on first access and cached in _printCommand.
                return _printCommand ?? (_printCommand = new SimpleCommand(async () =>
                {
                    var objectsToPrint = new List<BaseModel>();
                    var sessionWithoutTrials = false;
                    var isPrintTypeVisible = false;
                    using (var sessionUnitOfWork = DrataRaDependencyInjector.Instance.Resolve<ISessionUnitOfWork>())
                    {
                        // Walks patients in list order and keeps only those whose Id appears in
                        // PatientsOrTestsSelected. A selected item with no matching list element
                        // is skipped.
                        foreach (var patient in PatientsOrTests.Select(vm => vm.Model).Where(p => PatientsOrTestsSelected.Any(item => item.Id == p.Id)))
                        {
                            // Sessions are awaited one patient at a time, and the unit of work is
                            // disposed only after the loop and the preview or warning.
                            var lastSessionPatient = await sessionUnitOfWork.GetLastSessionToPrint(patient.Id);
                            if (lastSessionPatient != null)
                            {
                                var trials = lastSessionPatient.GetUndeletedTrials();

                                if (trials.Any())
                                {
                                    objectsToPrint.Add(lastSessionPatient);

                                    // A session containing a Post spirometry trial never sets the
                                    // flag. Example: session A holds a Pre FVC trial and session B
                                    // holds a Post trial, so A alone makes isPrintTypeVisible
                                    // true.
                                    if (!trials.Any(t => t is TrialSpiro {PrePostTrial: PrePostTrialCode.Post}))
                                    {
                                        isPrintTypeVisible |= trials.Any(t => t is TrialSpiro {TrialType: TrialTypeCode.FVC});
                                    }
                                }
                                else
                                {
                                    // This flag only chooses the warning text; it has no effect
                                    // once any session is printable.
                                    sessionWithoutTrials = true;
                                }
                            }
                        }

                        // When at least one session is printable, patients with no session or no
                        // trials are left out of the preview without a warning.
                        if (objectsToPrint.Count > 0)
                        {
                            var vm = new SessionPrintPreviewViewModel
                            {
                                ItemsToPrint = objectsToPrint,
                                IsPrintTypeVisible = isPrintTypeVisible
                            };

                            var printPreview = new PrintPreviewPopup {DataContext = vm};
                            printPreview.Show();
                        }
                        else
                        {
                            // The warning says either that some last session had no undeleted
                            // trials or that no patient had a session to print.
                            var errorMessage = sessionWithoutTrials ? AppResources1.NoTrialsToPrint : AppResources.NoSessionToPrintForThisPatient;
                            ValneviaMessageBox.Instance.ShowWarningMessage(errorMessage);
                        }
                    }
                }));
            }
        }

        public virtual SimpleCommand DeleteCommand { get; }
        public virtual SimpleCommand GroupCommand { get; }

        public virtual SimpleCommand MoreInfoCommand
        {
            get
            {
                return _moreInfoCommand ?? (_moreInfoCommand = new SimpleCommand(() =>
                {
                    var userControl = new MorePatientInfoPopup(SelectedPatientUtility.CurrentSelectedPatient);
                    PopupUtility.ShowNewPopup(userControl, PopupType.NEW_PATIENT_POPUP);
                }));
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// A null element is ignored. A duplicate changes nothing unless it is the only selected
        /// item, in which case it becomes SelectedPatient again.
        /// </summary>
        public void AddItemToSelection(PatientList.PatientListElementViewModel vm)
        {
            if (vm == null)
            {
                return;
            }

            var exists = PatientsOrTestsSelected.Where(p => p.Id == vm.Id).Any();
            if (exists)
            {
                if (PatientsOrTestsSelected.Count == 1)
                {
                    SelectedPatient = vm;
                }

                return;
            }

            // Snapshot shown in the selection list. SessionInfo is filled only in test view, and
            // IsTestView is always false here.
            var patientSelectedVm = new PatientList.SelectedItem
            {
                Id = vm.Id,
                SessionId = vm.TestInfo.SessionId,
                CompleteName = vm.Info.CompleteName,
                CompleteNameAsInDatabase = vm.Info.CompleteNameAsInDatabase,
                SessionInfo = vm.IsTestView ? $"{vm.TestInfo.SessionLabel} {vm.TestInfo.SessionDate} {vm.TestInfo.SessionType}" : null,
                IsTestView = false,
                Gender = vm.Info.Gender,
                NameIntitials = vm.Info.NameIntitials,
                Code = vm.Info.Code,
                YearsOld = vm.Info.YearsOld,
                Company = vm.Info.Company
            };
            // Deleting the item from the selection list calls RemoveSelectedItem with its Id.
            patientSelectedVm.OnDelete += RemoveSelectedItem;

            vm.IsSelected = true;
            // The second tuple value is true for odd row indexes. If vm is not in PatientsOrTests,
            // IndexOf gives -1, and -1 % 2 is -1, so the value is false.
            vm.IsSelectable = new Tuple<bool, bool>(false, PatientsOrTests.IndexOf(vm) % 2 == 1);
            vm.IsTestSelectable = new Tuple<bool, bool>(true, PatientsOrTests.IndexOf(vm) % 2 == 1);

            PatientsOrTestsSelected.Add(patientSelectedVm);

            // Only the first added item drives SelectedPatient; later additions leave it
            // unchanged.
            if (PatientsOrTestsSelected.Count == 1)
            {
                SelectedPatient = vm;
            }
        }

        /// <summary>
        /// An id not in the selection is a no-op.
        /// </summary>
        public void RemoveSelectedItem(int patientId)
        {
            var itemSelected = PatientsOrTestsSelected.FirstOrDefault(i => i.Id == patientId);
            if (itemSelected == null)
            {
                return;
            }

            PatientsOrTestsSelected.Remove(itemSelected);
            // SingleOrDefault throws if two list elements share the same Info.Id.
            var item = PatientsOrTests.SingleOrDefault(i => i.Info.Id == patientId);
            if (item != null)
            {
                item.IsSelected = false;
                item.IsSelectable = null;
                item.IsTestSelectable = null;
            }

            // Example: with A and B selected, removing B leaves only A selected.
            // AddItemToSelection(A) then finds A already present with a count of 1 and makes A the
            // SelectedPatient.
            if (PatientsOrTests.Where(p => p.IsSelected).Count() == 1)
            {
                IsMultiSelectionListVisible = false;
                AddItemToSelection(PatientsOrTests.Where(p => p.IsSelected).FirstOrDefault());
            }
        }

        /// <summary>
        /// Empty hooks that a subclass overrides to support suggestions and search.
        /// </summary>
        public virtual void ClearSuggestions() {}

        public virtual void SearchPatients(string searchText) {}

        #endregion
    }
}
