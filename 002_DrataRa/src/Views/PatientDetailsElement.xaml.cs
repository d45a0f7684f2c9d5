/*
 * Shows a selected patient's details in expandable sections and builds the spiro trend chart. Two
 * click handlers only broadcast app-wide events. Opening a section loads a details view model
 * once, shares it across the info, recent-results and trend grids, and builds the chart from it.
 * Later toggles only show or hide the panels.
 */
using System;
using System.Windows;
using System.Windows.Input;
using DrataRa.Enums;
using DrataRa.ViewModels;
using DrataRa.ViewModels.PatientList;

namespace DrataRa.Views;

public partial class PatientDetailsElement : DesertUserControl
{    
    /// <summary>
    /// The cast throws if DataContext is of another type.
    /// </summary>
    PatientListViewModel ViewModel => (PatientListViewModel)DataContext;

    public PatientDetailsElement() => InitializeComponent();

    private void ViewFVCCronology(object o, MouseButtonEventArgs e) =>
        AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.FvcCronologyOpen, null);

    private void ViewAllTestsClick(object o, MouseButtonEventArgs e) =>
        AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.AllTestsOpen, null);

    /// <summary>
    /// Reads the sender's IsSelected as the state after the click, so it acts on the section's new
    /// open or closed state.
    /// </summary>
    private async void DropdownControl_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        AccordionUserControl dropdownControl = (AccordionUserControl)sender;

        if (dropdownControl.IsSelected)
        {
            // A null context on gridRecentResults means details are not loaded yet. If Load
            // returns null, it stays null and the next opening tries again.
            if (gridRecentResults.DataContext == null)
            {
                ViewModel.IsDetailsLoading = true;
                // Invoke returns the task from Load, and that task is what gets awaited.
                PatientDetailsViewModel detailsViewModel =
                    await Application.Current.Dispatcher.Invoke(() => PatientDetailsViewModel.Load(ViewModel.SelectedPatient));
                if (detailsViewModel != null)
                {
                    info.DataContext = detailsViewModel;
                    gridRecentResults.DataContext = detailsViewModel;
                    gridSpiroTrend.DataContext = detailsViewModel;
                    InitializeChart(detailsViewModel);
                }
                // Cleared whether or not loading produced a view model.
                ViewModel.IsDetailsLoading = false;
            }

            // Only the sender named comboSpiro drives spPatientDetails; any other sender toggles
            // trendDetails.
            if (dropdownControl.Name.Equals("comboSpiro"))
                spPatientDetails.Visibility = Visibility.Visible;
            else
                trendDetails.Visibility = Visibility.Visible;
        }
        else
        {
            if (dropdownControl.Name.Equals("comboSpiro"))
                spPatientDetails.Visibility = Visibility.Collapsed;
            else
                trendDetails.Visibility = Visibility.Collapsed;
        }
    }

    private void InitializeChart(PatientDetailsViewModel patientDetailsViewModel)
    {
        Chart.Initialize(RenraLio.ChartType.SPIRO_TREND);
        Chart.InitializeComponent();
        // The chart is shown only when there is at least one point; NoDataChartText and both axis
        // labels follow from that choice.
        Chart.Visibility = patientDetailsViewModel != null &&
            patientDetailsViewModel.LastSessionBestMeasuredValue != null &&
            patientDetailsViewModel.LastSessionBestMeasuredValue.Count > 0
            ? Visibility.Visible
            : Visibility.Collapsed;
        NoDataChartText.Visibility = Chart.Visibility == Visibility.Visible ? Visibility.Collapsed
            : Visibility.Visible;
        
        SpiroTrendYLable.Visibility = Chart.Visibility;
        SpiroTrendXLable.Visibility = Chart.Visibility;
        
        if (Chart.Visibility == Visibility.Visible)
        {
            // Series 0 is removed and added again before any points are added to it.
            Chart.RemoveBubbleSeries(0);
            Chart.AddBubbleSeries(0);
            for (int i = 0; i < patientDetailsViewModel.LastSessionBestMeasuredValue.Count; i++)
            {
                Tuple<DateTime, double, double> currentData =
                    patientDetailsViewModel.LastSessionBestMeasuredValue[i];
                // Points are numbered from 1 along the x axis, in list order.
                AddSpiroTrendPoint(i + 1, currentData.Item1, currentData.Item2, currentData.Item3);
            }
        }
    }

    private void AddSpiroTrendPoint(int index, DateTime sessioneDate, double measuredValue, double predictedValue)
    {
        // Percent of predicted, e.g. 2.4 of 3.0 gives 80, which is green; 1.8 gives 60, yellow;
        // anything under 50 is red. A zero predicted value gives an infinity (green) or NaN (red).
        double pred = (measuredValue * 100) / predictedValue;
        Chart.AddBubble(0, index, (float)measuredValue, sessioneDate.ToShortDateString(),
            pred >= 80 ? System.Windows.Media.Colors.Green : pred >= 50 ? System.Windows.Media.Colors.Yellow
            : System.Windows.Media.Colors.Red);
    }
}
