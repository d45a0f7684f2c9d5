/*
 * Shows a list holding a single patient, loaded by the injected ISinglePatientUnitOfWork. Search,
 * new patient, ordering and modify are turned off, while printing is on. Initialize must be
 * awaited to load the patient, build its list element and select it. On an Archive event for the
 * ARCHIVE page, the patient is reloaded from the database and the element rebuilt.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using DrataRa.Enums;
using DrataRa.Interfaces.UnitsOfWork;
using DrataRa.Services;
using DrataRa.Services.UnitsOfWork;
using DrataRa.ViewModels.PatientList;

namespace DrataRa.ViewModels
{
    public class SinglePatientListViewModel : PatientListViewModel
    {
        #region Property fields

        readonly ISinglePatientUnitOfWork _singlePatientUnitOfWork;

        PatientListElementViewModel _singlePatient;
        ObservableCollection<PatientListElementViewModel> _patientsOrTests;

        #endregion

        #region Properties

        public override bool IsPrintEnabled { get; set; } = true;
        public override string NoPatientText { get; set; } = "";
        public override bool HasItems { get; set; } = true;

        public override ObservableCollection<SelectedItem> PatientsOrTestsSelected { get; set; } = new ObservableCollection<SelectedItem>();

        #endregion

        #region Constructor

        public SinglePatientListViewModel(ISinglePatientUnitOfWork singlePatientUnitOfWork)
        {
            _singlePatientUnitOfWork = singlePatientUnitOfWork;

            // Registers this instance to receive Archive events through OnEventChanged.
            AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.Archive, this);
        }

        #endregion

        #region Properties

        public override ObservableCollection<SelectedItem> PatientSuggestions { get; set; } = new ObservableCollection<SelectedItem>();
        public override bool IsSearchEnabled => false;
        public override bool IsNewPatientButtonEnabled => false;
        public override bool IsOrderByEnabled => false;
        public override bool IsModifyButtonEnabled => false;
        public override bool IsSelectedPatientDetailsVisible => IsPatientSelected;
        public bool IsPlatinumVersion => VersionUtility.IsPlatinumVersion;
        /// <summary>
        /// Queries the database on every read. It returns false when no patient is selected or when
        /// the query throws any exception.
        /// </summary>
        public bool HasEsiSessions
        {
            get
            {
                if (SelectedPatientUtility.CurrentSelectedPatient == null)
                {
                    return false;
                }

                try
                {
                    using var patientListUnitOfWork = DrataRaDependencyInjector.Instance.Resolve<IPatientListUnitOfWork>();
                    return patientListUnitOfWork.IsEsiAvailableForThePatient(SelectedPatientUtility.CurrentSelectedPatient.Id);
                }
                catch
                {
                    return false;
                }
            }
        }

        public override bool IsSuggestionsVisible { get; set; }
        public override ObservableCollection<PatientListElementViewModel> PatientsOrTests
        {
            // Read before Initialize, this yields a one-item collection whose item is null.
            get => _patientsOrTests ?? (_patientsOrTests = new ObservableCollection<PatientListElementViewModel> { _singlePatient });
            set => this.ChangeProperty(ref _patientsOrTests, value, nameof(PatientsOrTests));
        }
        public override bool IsPatientSelected => SelectedPatient != null;
        public override bool IsSearchEmpty => false;

        #endregion

        #region IApplicationEventResponder methods

        public override void OnEventChanged(DesertEvent appEvent, object parameter)
        {
            base.OnEventChanged(appEvent, parameter);

            // Reloads only for the ARCHIVE page and only once a patient has been loaded.
            if (appEvent == DesertEvent.Archive && parameter is MainMenuItem page && page == MainMenuItem.ARCHIVE && _singlePatientUnitOfWork.Patient != null)
            {
                _singlePatientUnitOfWork.ReloadPatientFromDatabase();
                InitializePropertiesFromPatient();
            }
        }

        #endregion

        #region Methods

        internal async Task Initialize()
        {
            // The unit of work must finish loading before the list element is built from its
            // Patient.
            await _singlePatientUnitOfWork.Initialize();
            InitializePropertiesFromPatient();
        }

        void InitializePropertiesFromPatient()
        {
            _singlePatient = new PatientListElementViewModel(_singlePatientUnitOfWork.Patient);
            _singlePatient.SetSessionInfoPatientView();
            _singlePatient.SetInfo(true);

            // Replaces the collection, then selects the element, which through the base setter
            // updates SelectedPatientUtility and raises PatientSelected.
            PatientsOrTests = new ObservableCollection<PatientListElementViewModel> { _singlePatient };
            SelectedPatient = _singlePatient;
        }

        #endregion
    }
}
