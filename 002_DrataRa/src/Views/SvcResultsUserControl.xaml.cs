/*
 * Shows SVC results in one volume-time chart that FillCharts rebuilds on each call and fills from
 * the view model's Model using VC trial colors. A zoom handler reopens the same data in its own
 * window, and on load the table width is broadcast.
 */
using System.Windows;
using System.Windows.Controls;
using RenraLio;
using BradeRio;
using DrataRa.Enums;
using DrataRa.Properties;
using DrataRa.ViewModels;

namespace DrataRa.Views
{
    /// <summary>
    /// Lógica de interacción para SvcResultsUserControl.xaml
    /// </summary>
    public partial class SvcResultsUserControl : BaseSpirometryResultsUserControl
    {
        public SvcResultsUserControl()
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
            vtChartContainer.Children.Remove(VcChart);
            VcChart = new JalbeRo.Views.TeeChartUserControl();
            VcChart.ToolTip = ToolTipResources.SVCGraph;
            Grid.SetRow(VcChart, 1);
            vtChartContainer.Children.Insert(0, VcChart);
            VcChart.Initialize(ChartType.VC_VolumeTime);
            // If DataContext is not an SvcResultsViewModel, the ! below throws
            // NullReferenceException.
            var viewModel = DataContext as SvcResultsViewModel;
            var colors = GetColorDictionary(viewModel!.Model, TrialTypeCode.VC);
            VcChart.GenerateService(viewModel.Model, colors);
        }
        private void VcChartZoom()
        {
            new VtChartZoomUserControl((DataContext as SvcResultsViewModel)!.Model, ChartType.VC_VolumeTime).Show();
        }
    }
}
