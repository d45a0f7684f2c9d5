/*
 * Shows FVC results with a flow-volume chart and a second panel where a volume-time chart and a
 * bronchial-challenge chart overlap. FillCharts rebuilds all three chart controls and fills them
 * from the view model's Model with per-trial colors. A switch event decides which overlapping
 * chart is visible and relabels the axes, and the zoom opens the window for the chart that is
 * showing. On load, the table's width is broadcast.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using RenraLio;
using JalbeRo.Services;
using JalbeRo.Views;
using TeeChartUserControl = JalbeRo.Views.TeeChartUserControl;
using BradeRio;
using DrataRa.Enums;
using DrataRa.Helpers.Services;
using DrataRa.Properties;
using DrataRa.ViewModels;
using SyviVia.Enums;

namespace DrataRa.Views
{
    /// <summary>
    /// Lógica de interacción para FvcResultsUserControl.xaml
    /// </summary>
    public partial class FvcResultsUserControl : BaseSpirometryResultsUserControl
    {
        public FvcResultsUserControl()
        {
            InitializeComponent();
            Loaded += PageLoaded;
            // The labels set below match the left-button state of the switch, where the
            // volume-time chart is the visible one.
            ChangeChartComponent.OnSwitchChanged += OnSwitchChanged;
            OrdinatesName.Text = AppResources.ChartVolume;
            AbscissaName.Text = AppResources.ChartDuration;
        }

        private void OnSwitchChanged(bool leftButtonSelected, bool noParam)
        {
            // Exactly one of the two overlapping charts is visible; Hidden keeps its layout space,
            // so switching does not resize the panel.
            VTChart.Visibility = leftButtonSelected ? Visibility.Visible : Visibility.Hidden;
            BRCHChart.Visibility = leftButtonSelected ? Visibility.Hidden : Visibility.Visible;
            if(leftButtonSelected) { 
                OrdinatesName.Text = AppResources.ChartVolume;
                AbscissaName.Text = AppResources.ChartDuration;
            }
            else
            {
                OrdinatesName.Text = AppResources4.Fev1PctFall;
                AbscissaName.Text = AppResources4.BcAgentQuantity;
            }
                
        }

        /// <summary>
        /// Loaded fires after layout, so ActualWidth is the measured width and not zero.
        /// </summary>
        private void PageLoaded(object sender, RoutedEventArgs e)
        {
            AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(
                    DesertEvent.TableWidthChanged,
                    tableContainer.ActualWidth);
        }

        protected override void FillCharts()
        {
            base.FillCharts();
            // Old controls are removed before new ones are built, so repeated calls leave one
            // instance of each chart instead of stacking duplicates.
            fvChartContainer.Children.Remove(FVChart);
            vtChartContainer.Children.Remove(VTChart);
            vtChartContainer.Children.Remove(BRCHChart);
            FVChart = new TeeChartUserControl();
            VTChart = new TeeChartUserControl();
            BRCHChart = new TeeChartUserControl();
            BRCHChart.ToolTip = AppResources4.BronchoChallRealtimeTestName;
            Grid.SetRow(FVChart, 1);
            Grid.SetRow(VTChart, 1);
            Grid.SetRow(BRCHChart, 1);
            fvChartContainer.Children.Insert(0, FVChart);
            vtChartContainer.Children.Insert(0, VTChart);
            // Two inserts at index 0 put BRCHChart first and VTChart second in the same row, so
            // only Visibility decides which one is seen.
            vtChartContainer.Children.Insert(0, BRCHChart);
            // Only the flow-volume chart takes a configuration, and it draws the predicted area
            // only when that setting is on, defaulting to false.
            var chartConfiguration = new ChartConfiguration
            {
                ChartType = ChartType.FVC_FlowVolume,
                ShowPredictedArea = SettingService.GetBoolean(SettingKey.Use_Predicted_Area, false)
            };
            FVChart.Initialize(chartConfiguration);
            VTChart.Initialize(ChartType.FVC_VolumeTime);
            // The bronchial-challenge chart starts hidden for every test, matching the volume-time
            // default of the switch.
            BRCHChart.Visibility = Visibility.Hidden;
            var viewModel = DataContext as FvcResultsViewModel;
            // The ! throws NullReferenceException if DataContext is not an FvcResultsViewModel.
            var colors = GetColorDictionary(viewModel!.Model, TrialTypeCode.FVC);
            var isBroncoChal = viewModel.Model.IsBronchoChall(TrialTypeCode.FVC);
            // Only a bronchial-challenge test initializes and fills this chart, and it gets no
            // color dictionary; otherwise it stays an empty, hidden control.
            if (isBroncoChal) {
                BRCHChart.Initialize(ChartType.Broncho_Challenge_Fev1_Fall);
            }
            FVChart.GenerateService(viewModel.Model, colors);
            VTChart.GenerateService(viewModel.Model, colors);
            if (isBroncoChal) {
                BRCHChart.GenerateService(viewModel.Model, null);
            }
        }

        private void FvChartZoom()
        {
            new FvChartZoomUserControl((DataContext as FvcResultsViewModel)!.Model, ChartType.FVC_FlowVolume).Show();
        }

        private void VtChartZoom()
        {
            // The zoom follows whichever chart of the second panel is visible.
            if(BRCHChart.Visibility == Visibility.Visible) { 
                new BronchoChallengeChartZoomUserControl((DataContext as FvcResultsViewModel)!.Model, ChartType.Broncho_Challenge_Fev1_Fall).Show();
            }else { 
                // Without a main window there is nothing to size against, so no zoom opens.
                var w = Application.Current?.MainWindow;
                if(w == null) {
                    return;
                }
                new VtChartZoomUserControl((DataContext as FvcResultsViewModel)!.Model, ChartType.FVC_VolumeTime)
                {
                    // Example: an owner at Left 100, Top 50, 1200 by 800 gives a zoom at Left 110,
                    // Top 60, 1180 by 780, leaving a 10-pixel margin on every side.
                    Owner = w,
                    MaxHeight = w.ActualHeight,
                    MaxWidth = w.ActualWidth,
                    Top = w.Top + 10,
                    Left = w.Left + 10,
                    Width = w.Width - 20,
                    Height = w.Height - 20
                }.Show();
            }
        }
    }
}
