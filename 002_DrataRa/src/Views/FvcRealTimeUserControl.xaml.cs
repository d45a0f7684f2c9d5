/*
 * Live FVC test view. While the view is loaded with a device present, it feeds the device's
 * volume-time samples into the volume-time chart, while a curve optimizer fills the flow-volume
 * chart. StartTest may open an incentive window. Save, cancel, unload and device disconnect all
 * close that window. Cancel and completion report the trial outcome to the parent control.
 */
using System.Windows;
using System.Windows.Input;
using RenraLio;
using BradeRio;
using MidaVik;
using DrataRa.Helpers.Services;
using DrataRa.Helper.Services;
using DrataRa.Helper.Utilities;
using DrataRa.Interfaces.Views;

namespace DrataRa.Views {
    /// <summary>
    /// Interaction logic for FVCRealTimeUserControl.xaml
    /// </summary>
    public partial class FvcRealtimeUserControl : SpirometryRealTimeUserControl
    {
        /// <summary>
        /// Both constructors build the charts and the curve optimizer before any load event, so
        /// OnViewLoaded can rely on CurveOptimizer being set. They set a test duration of 15.
        /// </summary>
        public FvcRealtimeUserControl(PrePostTrialCode prePostTrialCode, int? postStepId)
            : base(prePostTrialCode, postStepId) {
            InitializeComponent();
            InitChart();
            FvcTestTimer.TestDuration = 15;
        }

        /// <summary>
        /// Variant for a broncho challenge trial, carrying the agent and its dosage and
        /// concentration with their units.
        /// </summary>
        public FvcRealtimeUserControl(
            PrePostTrialCode prePostTrialCode,
            BcAgent bcAgent,
            float? bcAgentDosage,
            MeasureUnit bcAgentDosageMeasureUnit,
            float? bcAgentConcentration,
            MeasureUnit bcAgentConcentrationMeasureUnit)
            : base(prePostTrialCode, bcAgent, bcAgentDosage, bcAgentDosageMeasureUnit, bcAgentConcentration, bcAgentConcentrationMeasureUnit) {
            InitializeComponent();
            InitChart();
            FvcTestTimer.TestDuration = 15;
        }

        #region [Properties]

        private FvcFlowVolumeCurveOptimizer CurveOptimizer { get; set; }
        internal override ITestTimer Timer => FvcTestTimer;
        internal override DesertHorizontalButton SaveButton => saveCancelButtons.saveButton;

        // Incentive
        internal IncentiveWindow IncentiveWindow { get; set; }
        private IncentiveUserControl IncentiveControl { get; set; }
        #endregion

        #region [BaseClass]

        protected override void OnViewLoaded() {
            base.OnViewLoaded();

            if (MyDevice != null) {
                // The optimizer handles the flow-volume chart. The volume-time chart is fed here
                // by MyDevice_OnFvcVolumeTime.
                CurveOptimizer.SubscribeToDeviceCallback();
                MyDevice.OnFvcVolumeTime += MyDevice_OnFvcVolumeTime;
                MyDevice.OnFvcComplete += OnTestComplete;
            }
        }

        protected override void OnViewUnloaded() {
            base.OnViewUnloaded();
            // The optimizer is unsubscribed even without a device. Only the device events depend
            // on MyDevice.
            CurveOptimizer.UnsubscribeToDeviceCallback();
            CloseIncentiveWindow();
            if (MyDevice != null) {
                MyDevice.OnFvcVolumeTime -= MyDevice_OnFvcVolumeTime;
                MyDevice.OnFvcComplete -= OnTestComplete;
            }
        }

        internal override void OnDeviceDisconnected() {
            CloseIncentiveWindow();
            base.OnDeviceDisconnected();
        }

        internal override void StartTest() {
            base.StartTest();
            LoadIncentive();
        }

        internal override async Task SendStartTestCommand() {
            var turbine = SettingService.GetSingle<TurbineType>(SyviVia.Enums.SettingKey.Selected_Turbine);
            // Reads the incentive setup from the view model so the device receives it along with
            // the start command.
            var incentiveConfiguration = (DataContext as ViewModels.SpirometryRealTimeTestViewModel).IncentiveConfiguration;

            try {
                // The start command runs on a thread-pool task. Any exception it throws surfaces
                // at the await, where it is logged, the test is cancelled and an error is shown.
                await Task.Run(() => {
                    // starts the FVC test, alerting to the device tho start the test
                    MyDevice?.StartTest(TestEnum, turbine, incentiveConfiguration);
                });
            } catch (Exception e) {
                SeltaVel.ValneviaLogger.WriteDebugLog(e.Message);
                CancelTest(this, null);
                ValneviaMessageBox.Instance.ShowErrorMessage(DrataRa.Properties.AppResources3.UnknownError + " " + e.Message);
            }
        }

        internal override void SaveTest(object sender, RoutedEventArgs e) {
            CloseIncentiveWindow();
            base.SaveTest(sender, e);
        }

        internal override void CancelTest(object sender, RoutedEventArgs e) {
            // Exceptions from the base cancel are written to the console and swallowed, so the
            // incentive window still closes and the parent is still told the trial did not
            // complete.
            try {
                base.CancelTest(sender, e);
            } catch (Exception ex) { Console.WriteLine(ex); }
            CloseIncentiveWindow();
            UpdateParentUserControl(isTrialCompleted: false);
        }
        
        internal override void OnTestComplete(object sender, TrialSpiro trial) {
            base.OnTestComplete(sender, trial);
            UpdateParentUserControl(isTrialCompleted: true);
        }
        #endregion

        #region [Private Methods]
        private bool _isFirstFlow = true;
        private void MyDevice_OnFvcVolumeTime(object sender, VolumeAndTimeArgs e) {
            // Zero-volume samples are dropped, so plotting begins with the first nonzero volume.
            if (e.Volume == 0) return;

            if (_isFirstFlow) {
                // Anchors the curve at zero volume at the first sample's time, so the line rises
                // from the baseline instead of starting mid-air.
                VTChart.AddPoint(0, (float)e.Time, 0);
                _isFirstFlow = false;
            }
            VTChart.AddPointAndResize(0, (float)e.Time, (float)e.Volume);
        }

        /// <summary>
        /// Both the window and its control are cleared, so the next LoadIncentive starts fresh.
        /// </summary>
        private void CloseIncentiveWindow() {
            this.IncentiveWindow?.Close();
            this.IncentiveWindow = null;
            this.IncentiveControl = null;
        }

        private void InitChart() {
            FVChart.Initialize(ChartType.FVC_RealTime_FlowVolume);
            FVChart.AddSeries();
            FVChart.SetLineColor(0, ValneviaUtilities.ResourcesUtility.GetColorWrapper("mainColor"));

            VTChart.Initialize(ChartType.FVC_RealTime_VolumeTime);
            VTChart.AddSeries();
            VTChart.SetLineColor(0, ValneviaUtilities.ResourcesUtility.GetColorWrapper("mainColor"));


            CurveOptimizer = new FvcFlowVolumeCurveOptimizer(FVChart);
        }

        /// <summary>
        /// A new incentive control is always created. The window opens only when
        /// IncentiveUtility.ShouldUseIncentive allows it.
        /// </summary>
        private void LoadIncentive() {
            this.IncentiveControl = new IncentiveUserControl();
            if (IncentiveUtility.ShouldUseIncentive()) {
                IncentiveZoom();
            }
        }

        public void IncentiveZoomClick(object sender, MouseButtonEventArgs e) {
            IncentiveZoom();
        }

        private void IncentiveZoom() {
            // Closes any open window first, so this control keeps at most one incentive window.
            this.IncentiveWindow?.Close();
            this.IncentiveWindow = new IncentiveWindow(IncentiveControl);
            this.IncentiveWindow.Show();
        }
        #endregion
    }
}
