/*
 * Shows MVV results in one volume-time chart that FillCharts rebuilds on each call and fills from
 * the view model's Model using MVV trial colors. A zoom handler reopens the same data in a
 * separate window, and on load the table width is broadcast.
 */
using System.Windows;
using System.Windows.Controls;
using RenraLio;
using JalbeRo.Views;
using TeeChartUserControl = JalbeRo.Views.TeeChartUserControl;
using BradeRio;
using DrataRa.Enums;
using DrataRa.Properties;
using DrataRa.ViewModels;

namespace DrataRa.Views
{
    /// <summary>
    /// Lógica de interacción para MvvResultsUserControl.xaml
    /// </summary>
    public partial class MvvResultsUserControl : BaseSpirometryResultsUserControl
    {
        public MvvResultsUserControl()
        {
            InitializeComponent();
            Loaded += PageLoaded;
        }

        private void PageLoaded(object sender, RoutedEventArgs e)
        {
            AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(
                    DesertEvent.TableWidthChanged,
                    tableContainer.ActualWidth);
        }

        protected override void FillCharts()
        {
            base.FillCharts();
            // Removing the old control before inserting the new one keeps a single chart in row 1
            // of the container.
            vtChartContainer.Children.Remove(MvvChart);
            MvvChart = new TeeChartUserControl();
            MvvChart.ToolTip = ToolTipResources.MVVGraph;
            Grid.SetRow(MvvChart, 1);
            vtChartContainer.Children.Insert(0, MvvChart);
            MvvChart.Initialize(ChartType.MVV_VolumeTime);
            // If DataContext is not an MvvResultsViewModel, the ! below throws
            // NullReferenceException.
            var viewModel = DataContext as MvvResultsViewModel;
            var colors = GetColorDictionary(viewModel!.Model, TrialTypeCode.MVV);
            MvvChart.GenerateService(viewModel.Model, colors);
        }
        private void MvvChartZoom()
        {
            new VtChartZoomUserControl((DataContext as MvvResultsViewModel)!.Model, ChartType.MVV_VolumeTime).Show();
        }
    }
}
