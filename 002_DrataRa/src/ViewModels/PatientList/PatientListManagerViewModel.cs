/*
 * Keeps the paged, searchable patient list: the loaded list elements, the current selection,
 * search suggestions and the filter and sort settings. It reloads them through an
 * IPatientListUnitOfWork that is resolved for each operation. Application events reach
 * OnEventChanged, which queues its work on the WPF dispatcher, builds a new
 * PatientSearchConfiguration when the event needs one and calls LoadMorePatients to fetch a page.
 * Reaching the end of the list calls LoadMoreItems, which advances CurrentPage and appends the
 * next page. Typed text goes through SearchSuggestions or SearchPatients, which store the text in
 * SearchArguments before loading.
 */
using SymeTro.Utility;
using BradeRio;
using ValneviaWpfUtilities;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Markup;
using DrataRa.Enums;
using DrataRa.Helpers;
using DrataRa.Helper;
using DrataRa.Helper.Utilities;
using DrataRa.Interfaces.UnitsOfWork;
using DrataRa.Models;
using DrataRa.Services;
using DrataRa.ViewModels;
using DrataRa.ViewModels.Elements;
using DrataRa.Views;
using System.Collections.Generic;

namespace DrataRa.ViewModels.PatientList
{
    /// <summary>
    /// Concrete patient list view model that turns on search, ordering and the new patient and
    /// modify buttons, and exposes the most recently constructed instance through the static
    /// Instance property.
    /// </summary>
    public class PatientListManagerViewModel : PatientListViewModel
    {
        #region Constructor
        /// <summary>
        /// Initializes a new instance of <see cref="PatientListManagerViewModel"/> class.
        /// </summary>
        public PatientListManagerViewModel(IPatientListUnitOfWork patientUnitOfWork)
        {
            // Publishes this object as the static Instance; each new construction replaces the
            // previous one.
            Instance = this;

            // Created here so the list exists before the queued Clear event loads the first page.
            _patientsOrTests = new ObservableCollection<PatientListElementViewModel>();

            // Subscribe to list update event
            AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.DeletePatient, this);
            AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.Delete, this);
            AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.LoadPatientListFromAdd, this);
            AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.LoadPatientListFromModify, this);
            AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.ClearSearchTextField, this);
            AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.LoadPatientListFromModifyFailed, this);
            AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.LoadPatientFromSession, this);
            AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.UpdatePatientViewModel, this);
            AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.ClearPatientList, this);
            AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.ActivateProVersion, this);
            AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.EsiSessionEnd, this);
            AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.AddPatientsToWorkList, this);
            AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.ActiveClinicalTrial, this);
            AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.InactiveClinicalTrial, this);

            // Hooks the control's static EndOfListReached event so that reaching the end of the
            // list appends the next page through LoadMoreItems.
            PatientListManagerUserControl.EndOfListReached += LoadMoreItems;
            // Raising Clear directly sets the default search (ascending by creation date, no
            // filters) and loads the first page. OnEventChanged queues that work on the
            // dispatcher, so SearchArguments stays null until the queued work runs.
            OnEventChanged(DesertEvent.Clear, null);
            // Typed text reaches SearchSuggestions through SearchCallback; SearchPatients removes
            // and restores this callback around a full search.
            _searchCallback = SearchSuggestions;
        }
        #endregion

        #region Constants
        /// <summary>
        /// Page size for every query; LoadMoreItems also uses it to tell a full page from the last,
        /// partial one.
        /// </summary>
        private const int PageElements = 50;
        #endregion

        #region Properties

        /// <summary>
        /// Current page of the patient list, base for pagination purposes
        /// </summary>
        public int CurrentPage { get; set; }
        /// <summary>
        /// Recomputed on every read from the current culture configuration.
        /// </summary>
        public XmlLanguage CurrentXmlLanguage => CultureConfiguration.GetXmlLanguageFromCurrentLanguage();

        private bool _hasItems = true;
        /// <summary>
        /// Stays true until the first non-null page is loaded; HasNoPatients uses it to choose the
        /// startup message over the no-result-for-filter message.
        /// </summary>
        private bool _isStartup = true;
        private string _noPatientText = Properties.AppResources.HasNoResultForFilterMessage;
        public DateTime? SelectedMinDateTime { get; set; }
        public DateTime? SelectedMaxDateTime { get; set; }
        public override bool IsSearchEnabled => true;
        public override bool IsNewPatientButtonEnabled => true;
        public override bool IsOrderByEnabled => true;
        public bool HasEsiSessions
        {
            get
            {
                // Queries the database on every read with a fresh unit of work. It returns false
                // when no patient is selected or when the query throws. The clinical trial events
                // raise its change notification so bindings read it again.
                if (SelectedPatientUtility.CurrentSelectedPatient == null)
                {
                    return false;
                }

                try
                {
                    using (IPatientListUnitOfWork unitOfWork = DrataRaDependencyInjector.Instance.Resolve<IPatientListUnitOfWork>())
                    {
                        return unitOfWork.IsEsiAvailableForThePatient(SelectedPatientUtility.CurrentSelectedPatient.Id);
                    }

                }
                catch (Exception ex)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// When both dates are set, the interval is valid if min is not later than max. When at
        /// most one is set, the result is true only if exactly one is set. For example, min set and
        /// max null gives true, while both null gives false.
        /// </summary>
        public bool IsValidDateInterval =>
            SelectedMinDateTime == null || SelectedMaxDateTime == null
            ? SelectedMinDateTime != null || SelectedMaxDateTime != null
            : SelectedMinDateTime.Value <= SelectedMaxDateTime.Value;


        private bool? _isShowAllPatientChecked;
        public bool IsShowAllPatientChecked
        {
            get
            {
                // Loaded once from the ShowAllPatientsInPatientList user setting on first read and
                // cached in the nullable field; the setter changes only the cached value. When
                // false, LoadMorePatients lists patients only while search text is present.
                if (_isShowAllPatientChecked is null)
                {
                    _isShowAllPatientChecked = DrataRa.Helpers.Services.UserService.Instance.GetBooleanSetting(SyviVia.Enums.SettingKey.ShowAllPatientsInPatientList);
                }
                return (bool)_isShowAllPatientChecked;
            }
            set
            {
                ChangeProperty(ref _isShowAllPatientChecked, value);
            }
        }

        private bool _filterByDate;
        public bool FilterByDate
        {
            get { return _filterByDate; }
            set
            {
                ChangeProperty(ref _filterByDate, value);
                // Unchecking the date filter clears both dates and reapplies the search without
                // date limits.
                if (!value)
                {
                    ResetDateFilter();
                }
            }
        }

        public bool IsPlatinumVersion => VersionUtility.IsPlatinumVersion;

        private bool _isPrintEnabled = false;
        public override bool IsPrintEnabled
        {
            get => _isPrintEnabled;
            set
            {
                // The setter ignores its value and recomputes. The result is true when any
                // selected item matches a list element whose spirometry plus oximetry session
                // count is non-zero; for example, counts 0 and 2 sum to 2 and enable printing.
                // SingleOrDefault expects at most one list element per Id, and a selected Id
                // missing from the list counts as not printable.
                bool newIsPrintEnabled = PatientsOrTestsSelected.Any(element =>
                {
                    TestInfoViewModel testInfo = PatientsOrTests.SingleOrDefault(el => el.Info.Id == element.Id)?.TestInfo;
                    return testInfo != null && (testInfo.SpirometrySessionCount + testInfo.OximetrySessionCount) != 0;
                });

                // The notification is raised only on a real change.
                if (newIsPrintEnabled != _isPrintEnabled)
                {
                    ChangeProperty(ref _isPrintEnabled, newIsPrintEnabled);
                }
            }
        }
        public override bool IsModifyButtonEnabled => true;
        public override bool IsSelectedPatientDetailsVisible => IsPatientSelected && !IsMultiSelectionListVisible;

        private bool _isListLoading;
        public override bool IsListLoading
        {
            get => _isListLoading;
            set => ChangeProperty(ref _isListLoading, value);
        }

        private bool _isDetailsLoading;
        public override bool IsDetailsLoading
        {
            get => _isDetailsLoading;
            set => ChangeProperty(ref _isDetailsLoading, value);
        }

        public override string NoPatientText
        {
            get => _noPatientText;
            set => ChangeProperty(ref _noPatientText, value);
        }
        public override bool HasNoPatients
        {
            get => _hasNoPatients;
            set
            {
                ChangeProperty(ref _hasNoPatients, value);
                // Setting true also picks the message: the startup text before any page has
                // loaded, the filter text afterwards.
                if (value)
                {
                    NoPatientText = _isStartup ? Properties.AppResources.HasNoResultStartup : Properties.AppResources.HasNoResultForFilterMessage;
                }
            }
        }

        public override bool HasItems
        {
            get => _hasItems;
            set => ChangeProperty(ref _hasItems, value);
        }

        private Action<string> _searchCallback;
        public override Action<string> SearchCallback
        {
            get => _searchCallback;
            set => ChangeProperty(ref _searchCallback, value);
        }

        private bool _isPatientMultiSelectionListVisible;
        public override bool IsMultiSelectionListVisible
        {
            get => _isPatientMultiSelectionListVisible;
            set
            {
                // Also notifies IsSelectedPatientDetailsVisible, which reads this flag, and
                // IsPatientSelected.
                _isPatientMultiSelectionListVisible = value;
                NotifyPropertyChanged(nameof(IsMultiSelectionListVisible));
                NotifyPropertyChanged(nameof(IsSelectedPatientDetailsVisible));
                NotifyPropertyChanged(nameof(IsPatientSelected));
            }
        }

        private PatientSearchConfiguration _searchArguments;
        /// <summary>
        /// Plain field access with no change notification. Event handlers either replace the whole
        /// configuration or edit its TextSearch and Filters in place.
        /// </summary>
        public override PatientSearchConfiguration SearchArguments
        {
            get => _searchArguments;
            set => _searchArguments = value;
        }

        public override FiltersViewModel Filters { get; set; }

        private ObservableCollection<SelectedItem> _patientsOrTestsSelected;
        public override ObservableCollection<SelectedItem> PatientsOrTestsSelected
        {
            get
            {
                if (_patientsOrTestsSelected == null)
                {
                    _patientsOrTestsSelected = new ObservableCollection<SelectedItem>();
                }

                return _patientsOrTestsSelected;
            }
            set
            {
                // The getter and setter both create the collection lazily, so readers never get
                // null and ChangeProperty always receives a non-null field before it is replaced.
                if (_patientsOrTestsSelected == null)
                {
                    _patientsOrTestsSelected = new ObservableCollection<SelectedItem>();
                }

                ChangeProperty(ref _patientsOrTestsSelected, value);
            }
        }

        public string MultiSelectionTitle => Properties.AppResources.Multiselection;

        private ObservableCollection<SelectedItem> _patientSuggestions;
        public override ObservableCollection<SelectedItem> PatientSuggestions
        {
            get
            {
                if (_patientSuggestions == null)
                {
                    _patientSuggestions = new ObservableCollection<SelectedItem>();
                }

                return _patientSuggestions;
            }
            set
            {
                if (_patientSuggestions == null)
                {
                    _patientSuggestions = new ObservableCollection<SelectedItem>();
                }

                ChangeProperty(ref _patientSuggestions, value);
            }
        }

        public override bool IsSuggestionsVisible
        {
            get
            {
                // The getter recalculates visibility from the suggestion count on every read,
                // overwriting whatever the setter stored. ClearSuggestions and LoadMorePatients
                // raise its notification after changing the list.
                _isSuggestionsVisible = PatientSuggestions.Count > 0;
                return _isSuggestionsVisible;
            }
            set => ChangeProperty(ref _isSuggestionsVisible, value);
        }

        private ObservableCollection<PatientListElementViewModel> _patientsOrTests;
        public override ObservableCollection<PatientListElementViewModel> PatientsOrTests
        {
            get
            {
                if (_patientsOrTests == null)
                {
                    _patientsOrTests = new ObservableCollection<PatientListElementViewModel>();
                }

                return _patientsOrTests;
            }
            set
            {
                ChangeProperty(ref _patientsOrTests, value);
            }
        }

        public override bool IsPatientSelected => SelectedPatient is not null;
        public override bool IsSwitchingView { get; set; }

        private bool _isSuggestionsVisible;
        internal string _textToSearch;
        private bool _hasNoPatients;
        private bool _clearSearchingField;

        public override bool IsSearchEmpty
        {
            get
            {
                // True only when Filters exists and every listed filter is unset; a null Filters
                // gives false.
                return this.Filters != null
                    && this.Filters.IsFvcPost == null
                    && this.Filters.IsFvcPre == null
                    && this.Filters.IsSvcPost == null
                    && this.Filters.IsSvcPre == null
                    && this.Filters.IsMvv == null
                    && this.Filters.IsOxi == null
                    && this.Filters.FromDate == null
                    && this.Filters.ToDate == null;
            }
        }

        internal static PatientListManagerViewModel Instance { get; private set; }

        #endregion

        #region Commands

        public override SimpleCommand NewPatientCommand
        {
            get
            {
                // Each read builds a new SimpleCommand bound to the handler; the other commands
                // follow the same pattern.
                return new SimpleCommand(NewPatient);
            }
        }

        public override SimpleCommand ModifyCommand
        {
            get
            {
                return new SimpleCommand(Modify);
            }
        }

        public override SimpleCommand DeleteCommand
        {
            get
            {
                return new SimpleCommand(Delete);
            }
        }

        public override SimpleCommand GroupCommand
        {
            get
            {
                return new SimpleCommand(CreateGroup);
            }
        }

        /// <summary>
        /// Static, so it needs no instance; opens the ESI test window as a general popup.
        /// </summary>
        public static SimpleCommand EsiCommand
        {
            get
            {
                return new SimpleCommand(() =>
                {
                    var window = new EsiPopUpTest();
                    PopupUtility.ShowNewPopup(window, PopupType.GENERAL_POPUP);
                });
            }
        }
        #endregion

        #region Commands Methods
        private void NewPatient()
        {
            // Patient id 0 opens the upsert control for a new patient; Modify never passes 0,
            // because it opens the control only for ids above 0.
            PopupUtility.ShowNewPopup(new PatientUpsertUserControl(0, false), PopupType.NEW_PATIENT_POPUP);
            PopupUtility.AvoidOtherPopups(true);
        }

        private void Modify()
        {
            // With no current patient the id becomes 0 and no popup opens, but
            // AvoidOtherPopups(true) still runs.
            int patientId = SelectedPatientUtility.CurrentSelectedPatient?.Id ?? 0;

            if (patientId > 0)
            {
                PopupUtility.ShowNewPopup(new PatientUpsertUserControl(patientId, false), PopupType.NEW_PATIENT_POPUP);
            }
            PopupUtility.AvoidOtherPopups(true);

        }

        private void Delete()
        {
            // Uses the plural question when more than one item is selected. The popup receives
            // DesertEvent.DeletePatient, the event whose handler here soft-deletes the whole
            // selection.
            var popup = new GeneralConfirmationPopup(
                PatientsOrTestsSelected.Count > 1
                 ? Properties.UserQuestions.Wanna_Delete_Multiple_Patients
                 : Properties.UserQuestions.Wanna_Delete_Patient, DesertEvent.DeletePatient);

            PopupUtility.ShowNewPopup(popup, PopupType.GENERAL_CONFIRMATION_POPUP);
        }

        private void CreateGroup()
        {
            // The group popup receives the ids of all selected items.
            var popup = new GroupManagementPopup()
            {
                DataContext = new GroupManagementPopupViewModel(PatientsOrTestsSelected.Select(elem => elem.Id).ToList())
            };

            PopupUtility.ShowNewPopup(popup, PopupType.GROUP_MANAGEMENT_POPUP);
        }

        /// <summary>
        /// Handler attached to each element's OnDelete. patientId only serves to append that
        /// patient's name to the single-item question; the deletion itself acts on the whole
        /// selection through the DeletePatient event.
        /// </summary>
        private void DeleteItem(int patientId)
        {
            string confirmationText;

            if (PatientsOrTestsSelected.Count > 1)
            {
                confirmationText = Properties.UserQuestions.Wanna_Delete_Multiple_Patients;
            }
            else
            {
                confirmationText = Properties.UserQuestions.Wanna_Delete_Patient;
                var itemToDelete = PatientsOrTestsSelected.FirstOrDefault(i => i.Id == patientId);

                if (itemToDelete is not null)
                {
                    // With one selected item, the question becomes the delete text, a new line,
                    // then that item's CompleteName.
                    confirmationText = confirmationText + Environment.NewLine + itemToDelete.CompleteName;
                }
            }

            // Two confirmations are needed, this one and the one in ConfirmedDeletion; declining
            // either leaves everything unchanged.
            if (ValneviaMessageBox.Instance.AskForConfirmationDialog(confirmationText))
            {
                ConfirmedDeletion(DesertEvent.DeletePatient);
            }
        }

        private void ConfirmedDeletion(DesertEvent desertEvent)
        {
            if (ValneviaMessageBox.Instance.AskForConfirmationDialog(Properties.AppResources.ConfirmDeletionQuestion))
            {
                AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(desertEvent);
            }
        }
        #endregion

        #region Base Methods
        public override void OnEventChanged(DesertEvent appEvent, object parameter)
        {
            // Calls the base handler first, then queues the work on the UI dispatcher, so callers
            // return before the list changes. A unit of work is resolved for each event and
            // disposed when the async work ends.
            base.OnEventChanged(appEvent, parameter);

            Application.Current.Dispatcher.BeginInvoke(async () =>
            {
                using (IPatientListUnitOfWork patientUnitOfWork = DrataRaDependencyInjector.Instance.Resolve<IPatientListUnitOfWork>())
                {
                    // Events in this list keep CurrentPage; every other event resets it to 0
                    // before the switch. For example, after paging to page 3, a Search reloads
                    // from page 0, while UpdatePatientViewModel keeps page 3.
                    if (appEvent is not (
                        DesertEvent.DeletePatient
                        or DesertEvent.Delete
                        or DesertEvent.LoadPatientListFromAdd
                        or DesertEvent.ClearSearchTextField
                        or DesertEvent.LoadPatientFromSession
                        or DesertEvent.UpdatePatientViewModel
                        or DesertEvent.ActiveClinicalTrial
                        or DesertEvent.LoadPatientListFromModifyFailed
                        or DesertEvent.InactiveClinicalTrial
                        )
                    )
                {
                    CurrentPage = 0;
                }

                switch (appEvent)
                {
                    case DesertEvent.Clear:
                        // Default search: ascending by creation date, no text, no filters. It
                        // loads with isSwitchingView false, so the list is not cleared first.
                        SearchArguments = new PatientSearchConfiguration() { IsAscendingOrder = true, OrderBy = PatientSearchConfiguration.OrderType.BY_CREATION_DATE };
                        Filters = null;
                        LoadMorePatients(false);
                        break;
                    case DesertEvent.PatientListSearchByClinicalTrial:
                        // Sorting by clinical trial or by comment keeps the search text but drops
                        // any filters. The name, group and code cases below keep the filters and
                        // read the sort direction from a bool parameter.
                        SearchArguments = new PatientSearchConfiguration() { IsAscendingOrder = true, OrderBy = PatientSearchConfiguration.OrderType.BY_CREATION_DATE, TextSearch = SearchArguments.TextSearch };
                        LoadMorePatients();
                        break;
                    case DesertEvent.PatientListSearchByComment:
                        SearchArguments = new PatientSearchConfiguration() { IsAscendingOrder = true, OrderBy = PatientSearchConfiguration.OrderType.Comment, TextSearch = SearchArguments.TextSearch };
                        LoadMorePatients();
                        break;
                    case DesertEvent.PatientListSearchByNameOrSurname:
                        SearchArguments = new PatientSearchConfiguration() { Filters = SearchArguments.Filters, IsAscendingOrder = (bool)parameter, OrderBy = PatientSearchConfiguration.OrderType.BY_NAME, TextSearch = SearchArguments.TextSearch };
                        LoadMorePatients();
                        break;
                    case DesertEvent.PatientListSearchByGroup:
                        // Group sorting uses the same BY_NAME ordering as the name case.
                        SearchArguments = new PatientSearchConfiguration() { Filters = SearchArguments.Filters, IsAscendingOrder = (bool)parameter, OrderBy = PatientSearchConfiguration.OrderType.BY_NAME, TextSearch = SearchArguments.TextSearch };
                        LoadMorePatients();
                        break;
                    case DesertEvent.FilterByDate:
                        // A parameter of another type becomes null here, and ProcessFilters then
                        // applies an empty date filter.
                        FiltersConfiguration filter = parameter as FiltersConfiguration;
                        ProcessFilters(filter);
                        break;
                    case DesertEvent.PatientListSearchByCode:
                        SearchArguments = new PatientSearchConfiguration() { Filters = SearchArguments.Filters, IsAscendingOrder = (bool)parameter, OrderBy = PatientSearchConfiguration.OrderType.Code, TextSearch = SearchArguments.TextSearch };
                        LoadMorePatients();
                        break;
                    case DesertEvent.Filter:
                        // A false parameter removes the filters from both the search and the view
                        // before reloading; true reloads with the current ones.
                        if (!(bool)parameter)
                        {
                            SearchArguments.Filters = null;
                            Filters = null;
                        }
                        LoadMorePatients();
                        break;
                    case DesertEvent.Search:
                        // A new search drops the selection and raises ClearModifyTextbox before
                        // reloading from the first page.
                        SelectedPatient = null;
                        AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.ClearModifyTextbox);
                        LoadMorePatients();
                        break;
                    case DesertEvent.LoadMorePatients:
                        // Suggestion lookup: fills PatientSuggestions instead of the list,
                        // starting at page 0 because this event resets CurrentPage.
                        LoadMorePatients(true, PageElements, true);
                        break;
                    case DesertEvent.DeletePatient:
                        // Ids come from the selection, so every selected patient is deleted
                        // together with their sessions.
                        List<int> patientIds = PatientsOrTestsSelected.Select(p => p.Id).ToList();
                        var operationResult = await patientUnitOfWork.SoftDelete<Patient>(patientIds, true);
                        // On failure nothing else happens: sessions stay and the list is
                        // unchanged.
                        if (operationResult.IsSuccessful)
                        {
                            IsListLoading = true;

                            using (ISessionUnitOfWork sessionUnitOfWork = DrataRaDependencyInjector.Instance.Resolve<ISessionUnitOfWork>())
                            {
                                await sessionUnitOfWork.DeleteSessionsByPatientIds(patientIds, true);
                                foreach (int id in patientIds)
                                {
                                    // Single requires each deleted id to appear in the loaded list
                                    // exactly once.
                                    PatientsOrTests.Remove(PatientsOrTests.Single(element => element.Info.Id == id));
                                }

                                IsListLoading = false;
                                SelectedPatient = null;
                            }
                        }
                        break;
                    case DesertEvent.LoadPatientListFromAdd:
                        // An optional bool parameter updates the show-all value before reloading.
                        if (parameter != null)
                        {
                            IsShowAllPatientChecked = (bool)parameter;
                        }
                        int currentPage = CurrentPage;
                        // Reloads every page seen so far in one query from page 0, then restores
                        // the page counter. For example, CurrentPage 2 loads (2 + 1) * 50 = 150
                        // items.
                        int itemsToRetrieve = (currentPage + 1) * PageElements;
                        CurrentPage = 0;

                        // The selected id is read before the reload because LoadMorePatients
                        // clears SelectedPatient unless exactly one item ends up in the list.
                        int? currentPatientId = SelectedPatientUtility.CurrentSelectedPatient?.Id;
                        LoadMorePatients(true, itemsToRetrieve);
                        CurrentPage = currentPage;

                        // Reselects the previous patient if it is still in the reloaded list.
                        PatientListElementViewModel? currentPatient = PatientsOrTests.SingleOrDefault(p => p.Id == currentPatientId);
                        if (currentPatient != null)
                        {
                            AddItemToSelection(currentPatient);
                            SelectedPatient = currentPatient;
                        }
                        break;
                    case DesertEvent.ClearPatientList:
                        ClearPatients();
                        break;
                    case DesertEvent.LoadPatientListFromModify:
                        // Switches to descending name order, keeping the text and dropping
                        // filters, then fetches only the element of the patient whose id is the
                        // int parameter.
                        SearchArguments = new PatientSearchConfiguration() { IsAscendingOrder = false, OrderBy = PatientSearchConfiguration.OrderType.BY_NAME, TextSearch = SearchArguments.TextSearch };
                        int newPatient = (int)parameter;
                        var patientFromAdd = await patientUnitOfWork.GetPatientsListElementViewModel(newPatient);

                        if (patientFromAdd != null)
                        {
                            patientFromAdd.OnDelete += DeleteItem;

                            // Without show-all, the list shrinks to this patient alone. With
                            // show-all, any old entry is removed so the patient is not listed
                            // twice. In both cases the patient is inserted at the top and
                            // selected.
                            if (!IsShowAllPatientChecked)
                            {
                                PatientsOrTests.Clear();
                            }
                            else
                            {
                                PatientsOrTests.Remove(PatientsOrTests.FirstOrDefault(p => p.Id == newPatient));
                            }

                            PatientsOrTests.Insert(0, patientFromAdd);
                            SelectedPatient = PatientsOrTests.First();
                        }
                        break;
                    case DesertEvent.ClearSearchTextField:
                        // The flag makes the next SearchSuggestions or SearchPatients call return
                        // once without searching, so clearing the field does not start a load.
                        _clearSearchingField = true;
                        SearchArguments.TextSearch = string.Empty;
                        break;
                    case DesertEvent.LoadPatientListFromModifyFailed:
                        // Discards the cached patient so the model is read again, rebuilds the
                        // info view from it, restores the shared current patient and requests a
                        // details reload. This requires a selected patient.
                        patientUnitOfWork.InvalidateEntity(SelectedPatient.Model);
                        SelectedPatient.Info = new PatientInfoViewModel(SelectedPatient.Model);
                        SelectedPatientUtility.CurrentSelectedPatient = SelectedPatient.Model;
                        AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.LoadPatientDetails, null);
                        break;
                    case DesertEvent.LoadPatientFromSession:
                        if (SelectedPatient == null)
                        {
                            // Returning here, as the early returns below also do, skips the
                            // HasItems and HasNoPatients update at the end.
                            return;
                        }

                        // A true parameter first drops the cached patient and its sessions so the
                        // fetch below reads fresh data; any exception during this step is ignored.
                        if((bool)parameter)
                        {
                            try
                            {
                                // Invalidate the cached object inside the context
                                patientUnitOfWork.InvalidateEntity(SelectedPatient.Model);

                                // Invalidate the cache object sessions too
                                SelectedPatient.Model.Sessions.ForEach(s =>
                                {
                                    patientUnitOfWork.InvalidateEntity(s);
                                });
                            }
                            catch { }
                        }

                        // The element is replaced in place at the same index and reselected, and
                        // the new instance gets the delete handler.
                        var elementIndex = PatientsOrTests.IndexOf(SelectedPatient);

                        if (elementIndex >= 0)
                        {
                            PatientsOrTests[elementIndex] = await patientUnitOfWork.GetPatientsListElementViewModel(SelectedPatient.Id);
                            SelectedPatient = PatientsOrTests[elementIndex];
                            SelectedPatient.OnDelete += DeleteItem;
                        }
                        break;
                    case DesertEvent.UpdatePatientViewModel:
                        // Expects the patient id as an int; a null parameter or an id not in the
                        // list leaves everything unchanged.
                        if (parameter == null)
                        {
                            return;
                        }

                        int patientId = (int)parameter;
                        PatientListElementViewModel patient = PatientsOrTests.FirstOrDefault(s => s.Id == patientId);
                        if (patient == null)
                        {
                            return;
                        }
                        
                        patientUnitOfWork.InvalidateEntity(patient.Model);
                        elementIndex = PatientsOrTests.IndexOf(patient);
                        
                        if (elementIndex >= 0)
                        {
                            PatientsOrTests[elementIndex] = await patientUnitOfWork.GetPatientsListElementViewModel(patient.Id);
                            // The refreshed element may be null, in which case no handler is
                            // attached.
                            if (PatientsOrTests[elementIndex] != null)
                            {
                                PatientsOrTests[elementIndex].OnDelete += DeleteItem;
                            }
                        }
                        break;
                    case DesertEvent.OPEN_PRINT_PREVIEW:
                        // Runs the inherited print command.
                        PrintCommand.Execute(null);
                        break;
                    case DesertEvent.ActivateProVersion:
                        // Only refreshes bindings that read the version flag.
                        NotifyPropertyChanged(nameof(IsPlatinumVersion));
                        break;
                    case DesertEvent.EsiSessionEnd:
                        // Adds one to SOCount on the list element of the current patient; when
                        // nothing is selected, the id searched for is 0.
                        int selectedPatientId = SelectedPatientUtility.CurrentSelectedPatient?.Id ?? 0;
                        var selectedPatientToUpdateSOCount = PatientsOrTests.FirstOrDefault(s => s.Id == selectedPatientId);

                        if (selectedPatientToUpdateSOCount != null)
                        {
                            selectedPatientToUpdateSOCount.SOCount++;
                        }
                        break;
                    case DesertEvent.ActiveClinicalTrial:
                    case DesertEvent.InactiveClinicalTrial:
                        // Bindings then call the HasEsiSessions getter, which reads availability
                        // from the database again.
                        NotifyPropertyChanged(nameof(HasEsiSessions));
                        break;
                    case DesertEvent.AddPatientsToWorkList:
                        // The parameter is the target work list id.
                        AddSelectedPatientsToWorkList((int)parameter);
                        break;
                    }
                }
                // Runs after every handled event that does not return early, so the empty-list
                // flags follow the list contents.
                HasItems = PatientsOrTests.Count > 0;
                HasNoPatients = !HasItems;
            });
        }

        /// <summary>
        /// Adds each selected patient to the work list on a worker task and blocks on Result until
        /// all are processed. A true result counts as added, null marks a saving error, and false
        /// is neither counted nor an error. The whole run succeeds only if no result was null.
        /// </summary>
        private void AddSelectedPatientsToWorkList(int workListId)
        {
            bool savingError = false;
            int patientsAdded = 0;
            var success = Task.Run(async () =>
            {
                using IWorkListUnitOfWork unit = DrataRaDependencyInjector.Instance.Resolve<IWorkListUnitOfWork>();
                foreach (var p in _patientsOrTestsSelected)
                {
                    var saved = await unit.AddPatientToWorkListAsync(workListId, p.Id);
                    if (saved == true)
                    {
                        patientsAdded++;
                    }
                    else if (saved == null)
                    {
                        savingError = true;
                    }
                }

                return !savingError;
            }).Result;

            if (success)
            {
                AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.WorkListPatientsAdded, workListId);
                // Counts below 2, including 0, use the single-patient text. For example, 3
                // selected patients with results true, true and false give success with a count of
                // 2 and the plural text.
                var msg = patientsAdded < 2
                    ? string.Format(Properties.AppResources4.OnePatientAssignedToWorkList, patientsAdded)
                    : string.Format(Properties.AppResources4.ManyPatientsAssignedToWorkList, patientsAdded);
                ValneviaMessageBox.Instance.ShowInfoMessage(msg);

            }
            else
            {
                ValneviaMessageBox.Instance.ShowErrorMessage(Properties.AppResources4.SavingError);
            }
        }

        /// <summary>
        /// Blocks until migration completes, then runs the load through Dispatcher.Invoke, which
        /// waits for it. isSwitchingView true replaces the list and false appends to it;
        /// isSuggestions fills the suggestion list instead of the main list.
        /// </summary>
        private void LoadMorePatients(bool isSwitchingView = true, int pageElements = PageElements, bool isSuggestions = false)
        {
            // waits for migration to complete
            MigrationUtility.WaitForMigrationCompletion();

            Application.Current.Dispatcher.Invoke(() =>
            {
                // With show-all, empty search text loads the full list, even for a suggestion
                // request. Without show-all, empty text clears the list (except for a suggestion
                // request) and loads nothing.
                if (IsShowAllPatientChecked)
                {
                    if (string.IsNullOrEmpty(SearchArguments.TextSearch))
                    {
                        ClearSuggestions();
                        isSuggestions = false;
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(SearchArguments.TextSearch))
                    {
                        ClearSuggestions();

                        if (!isSuggestions)
                        {
                            ClearPatients();
                        }
                        return;
                    }
                }

                // Suggestion lookups do not show the loading indicator.
                if (!isSuggestions)
                {
                    IsListLoading = true;
                }

                IsSwitchingView = isSwitchingView;
                using (IPatientListUnitOfWork patientUnitOfWork = DrataRaDependencyInjector.Instance.Resolve<IPatientListUnitOfWork>())
                {
                    // The query reads block CurrentPage of size pageElements; with CurrentPage 2
                    // and 50 items, it covers the third block of 50.
                    List<PatientListElementViewModel> elements = patientUnitOfWork.GetPatientsList(CurrentPage, pageElements, SearchArguments, isSuggestions);

                    if (isSuggestions)
                    {
                        // Old suggestions are always cleared; text that is only whitespace leaves
                        // the suggestion list empty.
                        PatientSuggestions.Clear();

                        // Exclude search patterns only
                        if (SearchArguments.TextSearch.Trim() != string.Empty)
                        {
                            foreach (PatientListElementViewModel elem in elements)
                            {
                                // Copies a subset of the element's info; Code is trimmed, and a
                                // null Code becomes empty.
                                PatientSuggestions.Add(new SelectedItem()
                                {
                                    Id = elem.Info.Id,
                                    CompleteName = elem.Info.CompleteName,
                                    CompleteNameAsInDatabase = elem.Info.CompleteNameAsInDatabase,
                                    Code = elem.Info.Code?.Trim() ?? string.Empty,
                                    YearsOld = elem.Info.YearsOld,
                                    DateOfBirth = elem.Info.DateOfBirth,
                                    Company = elem.Info.Company
                                });
                            }
                        }

                        NotifyPropertyChanged(nameof(PatientSuggestions));
                        NotifyPropertyChanged(nameof(IsSuggestionsVisible));
                    }
                    else
                    {
                        // A null result leaves the list untouched but still ends the loading
                        // state.
                        if (elements != null)
                        {
                            if (isSwitchingView)
                            {
                                PatientsOrTests.Clear();
                            }

                            // Any non-null result, even an empty one, ends the startup state that
                            // HasNoPatients reads.
                            _isStartup = false;
                            foreach (PatientListElementViewModel item in elements)
                            {
                                item.OnDelete += DeleteItem;
                                PatientsOrTests.Add(item);
                            }

                            // When the list holds exactly one element, the first loaded element is
                            // added to the selection and selected. Any other count clears
                            // SelectedPatient, including when a page is appended.
                            if (PatientsOrTests.Count == 1)
                            {
                                AddItemToSelection(elements[0]);
                                SelectedPatient = elements[0];
                            }
                            else
                            {
                                SelectedPatient = null;
                            }
                        }

                        NotifyPropertyChanged(nameof(PatientsOrTests));
                        IsListLoading = false;
                    }
                }
            });
        }

        private void LoadMoreItems()
        {
            // A new page is requested only when no load is running and the list length is a
            // multiple of PageElements. With 100 items the next page is requested; 73 items show
            // the last page was partial, so no further request is made.
            if (IsListLoading || PatientsOrTests.Count % PageElements != 0)
            {
                return;
            }

            // Calls LoadMorePatients directly rather than through an event, so CurrentPage is not
            // reset; false appends the page.
            CurrentPage++;
            LoadMorePatients(false);
        }

        private void SearchSuggestions(string searchText)
        {
            // Unchanged trimmed text does nothing, and the flag set by ClearSearchTextField skips
            // exactly one call.
            if (SearchArguments.TextSearch == searchText.Trim())
            {
                return;
            }

            if (_clearSearchingField)
            {
                _clearSearchingField = false;
                return;
            }

            SearchArguments.TextSearch = searchText.Trim();
            // The LoadMorePatients event resets CurrentPage to 0 and loads suggestions.
            OnEventChanged(DesertEvent.LoadMorePatients, null);
        }
        #endregion

        #region Methods
        private void ResetDateFilter()
        {
            // Clears both dates, then raises FilterByDate with null, which applies an empty date
            // filter.
            SelectedMaxDateTime = SelectedMinDateTime = null;
            NotifyPropertyChanged(nameof(SelectedMinDateTime));
            NotifyPropertyChanged(nameof(SelectedMaxDateTime));

            OnEventChanged(DesertEvent.FilterByDate, null);
        }


        private void ProcessFilters(FiltersConfiguration filtersConfig)
        {
            // A null config always applies and clears the dates. Otherwise the config applies only
            // when IsValidDateInterval holds. With both dates set and min later than max, the
            // error is shown; with both dates null, nothing is applied or shown.
            if (IsValidDateInterval || (filtersConfig is null))
            {
                ApplyFilters(filtersConfig);
                return;
            }
            ShowInvalidDateError();
        }

        private void ApplyFilters(FiltersConfiguration filtersConfig)
        {
            // Keeps the current order and text; a null config becomes filters with no from and no
            // to date.
            SearchArguments = new PatientSearchConfiguration()
            {
                Filters = filtersConfig ?? new FiltersConfiguration { FromDate = null, ToDate = null },
                IsAscendingOrder = SearchArguments.IsAscendingOrder,
                OrderBy = SearchArguments.OrderBy,
                TextSearch = SearchArguments.TextSearch
            };
            LoadMorePatients();
        }

        private void ShowInvalidDateError()
        {
            if (SelectedMinDateTime != null || SelectedMaxDateTime != null)
            {
                ValneviaMessageBox.Instance.ShowAutoClosingErrorMessage(Properties.AppResources4.InvalidDateInterval);
            }
        }

        public override async void SearchPatients(string searchText)
        {
            base.SearchPatients(searchText);

            // Text that is empty after trimming only runs the base method.
            if (string.IsNullOrEmpty(searchText.Trim()))
            {
                return;
            }

            if (_clearSearchingField)
            {
                _clearSearchingField = false;
                return;
            }

            // The callback is removed while the search is queued and restored 300 ms later, so
            // suggestion lookups cannot be requested through it in between. Unlike
            // SearchSuggestions, the text is stored untrimmed.
            SearchCallback = null;
            SearchArguments.TextSearch = searchText;
            OnEventChanged(DesertEvent.Search, null);
            await Task.Delay(300);
            SearchCallback = SearchSuggestions;
        }

        public override void ClearSuggestions()
        {
            base.ClearSuggestions();
            // Also empties this class's suggestion list and refreshes visibility, which the getter
            // derives from the count.
            PatientSuggestions.Clear();
            NotifyPropertyChanged(nameof(IsSuggestionsVisible));
        }

        public void ClearPatients()
        {
            // Empties both the list and the selection and notifies the bindings of each.
            PatientsOrTests.Clear();
            NotifyPropertyChanged(nameof(PatientsOrTests));
            PatientsOrTestsSelected.Clear();
            NotifyPropertyChanged(nameof(PatientsOrTestsSelected));
        }

        public void ClearSelection()
        {
            // Keeps the loaded list but unselects every element and marks each as selectable again
            // with a (true, true) tuple, then empties the selection.
            PatientsOrTests.ForEach(i =>
            {
                i.IsSelected = false;
                i.IsSelectable = new Tuple<bool, bool>(true, true);
            });

            PatientsOrTestsSelected.Clear();
        }

        #endregion
    }
}
