/*
 * Connects the archive list view to a view model resolved from the dependency injector. Selection
 * changes are mirrored into the view model, the order combo sets the sort direction, and
 * double-click opens session details. Scrolling past 95% of the scrollable height awaits the next
 * page. View-model property changes swap the patient panel between two controls. Print and filter
 * events arrive through OnEventChanged, and a lazily created static instance gives callers one
 * shared control.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using DrataRa;
using DrataRa.Enums;
using DrataRa.Helper.Utilities;
using DrataRa.Models;
using DrataRa.Services;
using DrataRa.ViewModels;

#nullable disable
namespace DrataRa.Views;

public partial class TestListUserControl : DesertUserControl
{
  private readonly TestListViewModel viewModel;
  /// <summary>
  /// Null until a filter event or LoadSelectedPatient sets it; passed to the filters popup.
  /// </summary>
  private FiltersConfiguration filtersConfiguration;
  private ScrollViewer _scrollViewer;
  private static TestListUserControl _instance;

  public TestListUserControl()
  {
    this.InitializeComponent();
    this.viewModel = DrataRaDependencyInjector.Instance.Resolve<TestListViewModel>();
    this.DataContext = (object) this.viewModel;
    AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.OPEN_PRINT_PREVIEW, (IApplicationEventResponder<DesertEvent>) this);
    AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.FILTERS_CLICKED, (IApplicationEventResponder<DesertEvent>) this);
    this.viewModel.OnChangeSelectedItem += new Action<TestListElementViewModel>(this.ChangeSelectedItem);
    this.viewModel.PropertyChanged += new PropertyChangedEventHandler(this.OnViewModelPropertyChanged);
  }

  private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
  {
    if (e.PropertyName == "SelectedPatientInfo")
    {
      if (this.viewModel.SelectedPatientInfo != null)
      {
        // ShowSpirometryView picks the fuller summary control; a null patient clears the panel.
        if (this.viewModel.SelectedPatientInfo.ShowSpirometryView)
          this.selectedPatientContentControl.Content = (object) new SelectedPatientFromTestListUserControl()
          {
            DataContext = (object) this.viewModel.SelectedPatientInfo
          };
        else
          this.selectedPatientContentControl.Content = (object) new PatientInfoOnTestListUserControl()
          {
            DataContext = (object) this.viewModel.SelectedPatientInfo
          };
      }
      else
        this.selectedPatientContentControl.Content = (object) null;
    }
    if (!(e.PropertyName == "HasTests"))
      return;
    // With no tests or no selection, the plain info control replaces the panel even when
    // ShowSpirometryView is set.
    if (!this.viewModel.HasTests || this.viewModel.SelectedTests.Count == 0)
      this.selectedPatientContentControl.Content = (object) new PatientInfoOnTestListUserControl()
      {
        DataContext = (object) this.viewModel.SelectedPatientInfo
      };
  }

  private void ChangeSelectedItem(TestListElementViewModel item)
  {
    if (item == null)
      return;
    this.testList?.ScrollIntoView((object) item);
  }

  private ScrollViewer ScrollViewer
  {
    get
    {
      // Finds the ListView's inner ScrollViewer once and caches it; a null result is looked up
      // again on the next call.
      return this._scrollViewer ?? (this._scrollViewer = ViewUtility.GetDescendantByType((Visual) this.testList, typeof (ScrollViewer)) as ScrollViewer);
    }
  }

  public override void OnEventChanged(DesertEvent appEvent, object parameter)
  {
    base.OnEventChanged(appEvent, parameter);
    if (appEvent != DesertEvent.FILTERS_CLICKED)
    {
      // Printing runs only while this control is visible, so a hidden instance ignores the event.
      if (appEvent != DesertEvent.OPEN_PRINT_PREVIEW || !this.IsVisible)
        return;
      TestListViewModel viewModel = this.viewModel;
      if (viewModel == null)
        return;
      viewModel.Print();
    }
    else
      this.filtersConfiguration = parameter as FiltersConfiguration;
  }

  internal void ResetList() => this.viewModel.ResetPageAndTests();

  internal static TestListUserControl Instance
  {
    get
    {
      // Created on first access; the setter lets callers replace or clear it.
      return TestListUserControl._instance ?? (TestListUserControl._instance = new TestListUserControl());
    }
    set => TestListUserControl._instance = value;
  }

  public void LoadSelectedPatient()
  {
    ((DispatcherObject) Application.Current).Dispatcher.BeginInvoke((Action) (() =>
    {
      this.filtersConfiguration = new FiltersConfiguration();
      this.viewModel.IsDirectPatientLoading = true;
      this.viewModel.LoadPatientTests();
      this.viewModel.InitializePatientData(SelectedPatientUtility.CurrentSelectedPatient);
      this.selectedPatientContentControl.Content = (object) new PatientInfoOnTestListUserControl()
      {
        DataContext = (object) this.viewModel.SelectedPatientInfo
      };
    }));
  }

  private void OrderBySelectionChanged(object sender, SelectionChangedEventArgs e)
  {
    if (this.viewModel == null)
      return;
    int? selectedIndex = (sender as System.Windows.Controls.ComboBox)?.SelectedIndex;
    if (!selectedIndex.HasValue)
      return;
    // Index 0 is descending, 1 ascending; any other index leaves the order unchanged.
    switch (selectedIndex.GetValueOrDefault())
    {
      case 0:
        this.viewModel.IsAscendingOrder = false;
        break;
      case 1:
        this.viewModel.IsAscendingOrder = true;
        break;
    }
  }

  private void testList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
  {
    if (this.viewModel.SelectedTest == null)
      return;
    SessionLoadUtility.LoadSessionDetailsScreen(this.viewModel.SelectedTest.Model);
  }

  private void testList_SelectionChanged(object sender, SelectionChangedEventArgs e)
  {
    // Rows are forwarded one by one so multi-selection stays in step; items that are not list
    // elements arrive as null.
    foreach (object addedItem in e.AddedItems)
      this.viewModel.AddToSelectedList(addedItem as TestListElementViewModel);
    foreach (object removedItem in e.RemovedItems)
      this.viewModel.RemoveFromSelectedList(removedItem as TestListElementViewModel);
  }

  private async void testList_ScrollChanged(object sender, ScrollChangedEventArgs e)
  {
    // For 1000 scrollable, loading starts only beyond an offset of 950.
    if (e.VerticalOffset <= this.ScrollViewer.ScrollableHeight * 0.95)
      return;
    ((FrameworkElement) this).Cursor = Cursors.Wait;
    await this.viewModel.EndOfListReached();
    // Restores the pre-load offset so the view stays put after items are added.
    this.ScrollViewer.ScrollToVerticalOffset(e.VerticalOffset);
    ((FrameworkElement) this).Cursor = Cursors.Arrow;
  }

  private void FiltersButtonClicked(object o, MouseButtonEventArgs e)
  {
    PopupUtility.ShowNewPopup((DesertUserControl) new FiltersUserControl(this.filtersConfiguration), PopupType.FILTERS_POPUP);
  }
}
