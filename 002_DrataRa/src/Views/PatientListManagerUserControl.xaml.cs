/*
 * Patient list view that turns list selection into single or multi selection state on its view
 * model and forwards sort, date filter and text search input to it. It also reacts to app-wide
 * events and runs the configured double click action. GetInstance keeps one shared instance whose
 * DataContext is the patient list view model. A single selection refreshes the details panel
 * through SelectPatientDetails, which resets the recent results and trend sections every time.
 * Scrolling near the bottom raises the static EndOfListReached action so other code can load more
 * rows.
 */
namespace DrataRa.Views
{
  using BradeRio;
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Threading.Tasks;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Input;
  using DrataRa.Enums;
  using DrataRa.Helpers.Services;
  using DrataRa.Models;
  using DrataRa.Services;
  using DrataRa.ViewModels;
  using DrataRa.ViewModels.PatientList;
  using SyviVia.Enums;

  /// <summary>
  /// Logica di interazione per PatientListManagerUserControl.xaml
  /// </summary>
  public partial class PatientListManagerUserControl : DesertUserControl
  {
    /// <summary>
    /// Shared instance, filled on the first GetInstance call and returned by every later one.
    /// </summary>
    private static PatientListManagerUserControl _instance = null;

    internal static async Task<PatientListManagerUserControl> GetInstance()
    {
      if (_instance == null)
      {
        var i = new PatientListManagerUserControl();

        // The view model is awaited before the instance is stored, so _instance stays null until
        // its DataContext is set.
        i.DataContext = await DrataRaDependencyInjector.Instance.ProvidePatientListViewModel();

        _instance = i;
      }
      return _instance;
    }

    /// <summary>
    /// Static hook that List_ScrollChanged invokes once the offset passes 95% of the scrollable
    /// height; while it is null nothing is notified.
    /// </summary>
    internal static Action EndOfListReached;
    internal virtual ScrollViewer ScrollViewer { get; private set; }

    /// <summary>
    /// MVVM ViewModel object.
    /// </summary>
    internal PatientListViewModel ViewModel { get { return (PatientListViewModel)this.DataContext; } }

    public PatientListManagerUserControl()
    {
      this.InitializeComponent();
      // Looked up once, after InitializeComponent. Both the scroll reset and the end-of-list check
      // use this ScrollViewer.
      this.ScrollViewer = ViewUtility.GetDescendantByType(this.patientList, typeof(ScrollViewer)) as ScrollViewer;

      // Registers this control for the four events that OnEventChanged handles.
      AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.RESET_SEARCH_BOX, this);
      AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.SELECT_PATIENT_DETAILS, this);
      AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.OPEN_PRINT_PREVIEW, this);
      AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.PRINT_AVAILABLE_CHANGED, this);

      this.Unloaded += (a, b) => {
        // Only the search box reset subscription is removed on unload.
        AppEventsNotificationCenter<DesertEvent>.UnsubscribeToEvent(DesertEvent.RESET_SEARCH_BOX, this);
      };

      this.Loaded +=
        (a, b) =>
        {
          this.ptbSearch.Focus();
        };
    }

    public override void OnEventChanged(DesertEvent appEvent, object parameter)
    {
      // The base handler runs before this control's own handling.
      base.OnEventChanged(appEvent, parameter);

      switch (appEvent)
      {
        case DesertEvent.RESET_SEARCH_BOX:
          ScrollViewer.ScrollToVerticalOffset(0);
          break;
        case DesertEvent.SELECT_PATIENT_DETAILS:
          this.SelectPatientDetails();
          break;
        case DesertEvent.OPEN_PRINT_PREVIEW:
          // The print preview runs only while this control is visible.
          if (this.IsVisible)
            ViewModel.PrintCommand.Execute(null);
          break;
        case DesertEvent.PRINT_AVAILABLE_CHANGED:
          // A change in print availability clears the search text.
          ptbSearch.Text = String.Empty;
          break;
      }
    }

    private void List_ScrollChanged(object sender, ScrollChangedEventArgs e)
    {
      // With a ScrollableHeight of 1000 the threshold is 950, so an offset of 960 invokes the
      // hook.
      if (e.VerticalOffset > ScrollViewer.ScrollableHeight * 0.95)
      {
        // The wait cursor covers the handlers invoked on this thread.
        Cursor = Cursors.Wait;

        EndOfListReached?.Invoke();

        // Afterwards the offset is set back to the event's value, so the view keeps its position
        // after rows are added.
        ScrollViewer.ScrollToVerticalOffset(e.VerticalOffset);
        Cursor = Cursors.Arrow;
      }
    }

    private void patientList_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      var model = (sender as ListView).DataContext as PatientListViewModel;

      // The added and removed items are copied into lists of element view models; any entry of
      // another type becomes null.
      List<PatientListElementViewModel> addedItems = new List<object>(e.AddedItems as IList<object>).Select(x => x as PatientListElementViewModel).ToList();
      List<PatientListElementViewModel> removedItems = new List<object>(e.RemovedItems as IList<object>).Select(x => x as PatientListElementViewModel).ToList();

      // Right after a view switch, the old selection is dropped before the new items are applied.
      // The flag is reset so this happens only once.
      if (model.IsSwitchingView)
      {
        model.PatientsOrTestsSelected.Clear();
        model.IsSwitchingView = false;
      }

      if (model.PatientsOrTests.Any())
      {
        // - Selection of multiple patients
        addedItems.ForEach(x =>
        {
          ViewModel.AddItemToSelection(x);
          x.IsSelected = true;
          // The second value of each pair is true for odd indexes in PatientsOrTests. For example,
          // index 3 gives (false, true) and (true, true).
          x.IsSelectable = new Tuple<bool, bool>(false, model.PatientsOrTests.IndexOf(x) % 2 == 1);
          x.IsTestSelectable = new Tuple<bool, bool>(true, model.PatientsOrTests.IndexOf(x) % 2 == 1);
        });

        // - Unselected patients
        removedItems.ForEach(x =>
        {
          // Removed rows are taken out of the selection by Id.
          ViewModel.RemoveSelectedItem(x.Id);
        });
      }
      else
      {
        // An empty list clears the whole selection.
        model.PatientsOrTestsSelected.Clear();
      }

      model.IsPrintEnabled = true;

      // With exactly one selection, the matching row in PatientsOrTests becomes SelectedPatient
      // (assigned only when its Id differs), and the details panel is refreshed.
      if (model.PatientsOrTestsSelected.Count == 1)
      {
        PatientListElementViewModel p = model.PatientsOrTests.FirstOrDefault(x => x.Id == model.PatientsOrTestsSelected[0].Id);
        if (p != null)
        {
          // 20200130 - Selected patient control
          if (model.SelectedPatient == null || model.SelectedPatient?.Id != p.Id)
          {
            model.SelectedPatient = p;
          }

          SelectPatientDetails();
        }
      }

      // More than one selection shows the multi selection list and clears the current patient;
      // otherwise the selection change is broadcast.
      model.IsMultiSelectionListVisible = model.PatientsOrTestsSelected.Count > 1;
      SelectedPatientUtility.IsMultiSelection = model.PatientsOrTestsSelected.Count > 1;

      if (model.IsMultiSelectionListVisible)
      {
        SelectedPatientUtility.CurrentSelectedPatient = null;
      }
      else
      {
        AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.PATIENT_LIST_SELECTION_CHANGED, null);
      }
    }

    /// <summary>
    /// Fills the details info with a new PatientDetailsViewModel built from the selected patient's
    /// Info, or clears it when no patient is selected. In both cases it then clears the recent
    /// results and trend sections, switches both combos off and hides the details and trend panels.
    /// </summary>
    private void SelectPatientDetails()
    {
      if (this.ViewModel.IsPatientSelected)
      {
        this.ViewModel.SelectedPatient.IsTestView = false;

        if (this.ViewModel.SelectedPatient == null) return;

        PatientDetailsViewModel viewModel = new PatientDetailsViewModel()
        {
          Info = this.ViewModel.SelectedPatient.Info
        };

        this.patientDetailsUserControl.info.DataContext = viewModel;
      }
      else
      {
        this.patientDetailsUserControl.info.DataContext = null;
      }

      // Errors while clearing these sections are ignored, so the panels below are still hidden.
      try
      {
        this.patientDetailsUserControl.gridRecentResults.DataContext = null;
        this.patientDetailsUserControl.gridSpiroTrend.DataContext = null;

        this.patientDetailsUserControl.comboSpiro.ChangeState(false);
        this.patientDetailsUserControl.comboTrend.ChangeState(false);
      }
      catch { }

      this.patientDetailsUserControl.spPatientDetails.Visibility = Visibility.Collapsed;
      this.patientDetailsUserControl.trendDetails.Visibility = Visibility.Collapsed;
    }

    private void OpenNewPatientPopup(object sender, MouseButtonEventArgs e)
    {
      // Id 0 opens the upsert popup for a new patient; AvoidOtherPopups(true) follows once it is
      // shown.
      PopupUtility.ShowNewPopup(new PatientUpsertUserControl(0, false), DrataRa.Enums.PopupType.NEW_PATIENT_POPUP);
      PopupUtility.AvoidOtherPopups(true);
    }

    /// <summary>
    /// Runs the configured action when a double click event occurs on the selected item.
    /// </summary>
    /// <param name="sender">The event sender.</param>
    /// <param name="e">The event arguments.</param>
    private void patientList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
      // The action runs only for one selected row, and never while the multi selection list is
      // shown.
      if (this.patientList.SelectedItem == null) return;
      if (this.ViewModel.IsMultiSelectionListVisible) return;

      DoubleClickDefaultAction();
    }

    private void DoubleClickDefaultAction()
    {
      // The current patient is taken from the list row only when none is set yet.
      if (SelectedPatientUtility.CurrentSelectedPatient == null)
      {
        SelectedPatientUtility.CurrentSelectedPatient = (this.patientList.SelectedItem as PatientListElementViewModel).Model;
      }

      int patientId = (this.patientList.SelectedItem as PatientListElementViewModel).Id;

      // The action comes from settings. Any value other than the two handled cases does nothing.
      PatientDoubleClickAction action = SettingService.GetSingle<PatientDoubleClickAction>(SettingKey.Patient_Double_Click_Action, false);

      try
      {
        switch (action)
        {
          case PatientDoubleClickAction.Open_Patient_Results:
            AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.OPEN_TEST_LIST, null);
            break;
          case PatientDoubleClickAction.Open_Patient_Details:
            PopupUtility.ShowNewPopup(new PatientUpsertUserControl(patientId, false), DrataRa.Enums.PopupType.NEW_PATIENT_POPUP);
            PopupUtility.AvoidOtherPopups(true);
            break;
        }
      }
      catch (Exception x)
      {
        // Failures are logged, not rethrown.
        SeltaVel.ValneviaLogger.WriteErrorLog("Patient List - OnDoubleClick");
        SeltaVel.ValneviaLogger.WriteErrorLog($"EXCEPTION: {x.Message}");
      }
    }

    private void cmbOrder_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      DesertEvent eventToFire = DesertEvent.SORTING_CHANGED;
      bool sortingAscending = true;

      // This is a switch of "order" property in "ColumnFilter"
      switch (((ComboBox)sender).SelectedIndex)
      {
        case 0: // Sorting by last visit (ASC)
          eventToFire = DesertEvent.SORTING_CHANGED;
          sortingAscending = true;
          break;
        case 1: // Sorting by last visit (DESC)
          eventToFire = DesertEvent.SORTING_CHANGED;
          sortingAscending = false;
          break;
        case 2: // Sorting by patient ID (ASC)
          eventToFire = DesertEvent.PATIENT_ID_CHANGED;
          sortingAscending = true;
          break;
        case 3: // Sorting by patient ID (DESC)
          eventToFire = DesertEvent.PATIENT_ID_CHANGED;
          sortingAscending = false;
          break;
        case 4: // Sorting by patient surname (ASC)
          eventToFire = DesertEvent.PATIENT_SURNAME_CHANGED;
          sortingAscending = true;
          break;
        case 5: // Sorting by patient surname (DESC)
          eventToFire = DesertEvent.PATIENT_SURNAME_CHANGED;
          sortingAscending = false;
          break;
      }

      // Does nothing while there is no DataContext.
      this.ViewModel?.OnEventChanged(eventToFire, sortingAscending);
    }

    private void dateFilter_Changed(object sender, SelectionChangedEventArgs e)
    {
      DateTime? fromDate = dpDateFrom.SelectedDate;
      DateTime? toDate = dpDateTo.SelectedDate;

      if (toDate.HasValue)
      {
        // The end date is moved to its last tick so the whole day is included: midnight becomes
        // 23:59:59.9999999 on the same day.
        toDate = toDate.Value.Date.AddDays(1).AddTicks(-1);
      }

      FiltersConfiguration config = new FiltersConfiguration()
      {
        DateFilter = DateFilterType.SPECIFIC_DATES, // Enforces the "Specific dates" option on the GROUP combo box
        FromDate = fromDate,
        ToDate = toDate
      };

      this.ViewModel?.OnEventChanged(DesertEvent.DATE_FILTER_CHANGED, config);
    }

    private void ptbSearch_KeyUp(object sender, KeyEventArgs e)
    {
      // Enter searches, Escape clears the box, and the Down arrow raises TAKE_SCREENSHOT.
      if (e.Key == Key.Enter)
      {
        CallTextSearching(ptbSearch.Text);
      }

      if (e.Key == Key.Escape)
      {
        (sender as PlaceholderTextBox).Text = string.Empty;
      }

      if (e.Key == Key.Down)
        AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.TAKE_SCREENSHOT, null);
    }

    private void CallTextSearching(string textToSearch)
    {
      // Old suggestions are cleared before each search.
      ViewModel.ClearSuggestions();
      ViewModel.SearchPatients(textToSearch);
    }

    private void suggestionList_MouseUp(object sender, MouseButtonEventArgs e)
    {
      if ((sender as ListView).SelectedItem == null)
      {
        return;
      }

      // Picking a suggestion copies its full name into the search box, closes the suggestions and
      // searches for that name.
      SelectedItem item = (sender as ListView).SelectedItem as SelectedItem;

      ptbSearch.Text = item.CompleteNameAsInDatabase;

      ViewModel.ClearSuggestions();

      CallTextSearching(ptbSearch.Text);
    }

    private void suggestionList_KeyUp(object sender, KeyEventArgs e)
    {
      if (e.Key == Key.Enter)
      {
        // Enter reuses the mouse handler with null event args, which that handler never reads.
        suggestionList_MouseUp(sender, null);
      }

      if (e.Key == Key.Escape)
      {
        // Escape closes the suggestions and returns focus to the search box.
        ViewModel.ClearSuggestions();
        ptbSearch.Focus();
      }
    }
  }
}
