/*
 * Live slow vital capacity test view, with trial and test type set to VC. It mirrors the MVV view:
 * a curve optimizer drives the volume-time chart from device callbacks, completion is taken from
 * the device's VC event, and results are reported to the parent control. It differs only in the
 * test type and a test duration of 60.
 */
using System.Windows;
using BradeRio;
using DrataRa.Helpers.Services;
using DrataRa.Helper.Services;
using RenraLio;
using Res = ValneviaUtilities.ResourcesUtility;
using DrataRa.Interfaces.Views;

namespace DrataRa.Views {
    /// <summary>
    /// Interaction logic for SVCRealTimeUserControl.xaml
    /// </summary>
    public partial class SvcRealtimeUserControl : SpirometryRealTimeUserControl
    {
        public SvcRealtimeUserControl(PrePostTrialCode prePostTrialCode, int? postStepId)
            : base(prePostTrialCode, postStepId) {
            InitializeComponent();
            InitChart();
        }

        #region [Properties]

        internal override TrialTypeCode TrialType => TrialTypeCode.VC;
        internal override TestType TestEnum => TestType.VC;
        /// <summary>
        /// VcTestTimer gets its duration in StartTest, not when the control is built.
        /// </summary>
        internal override ITestTimer Timer => VcTestTimer;
        internal override DesertHorizontalButton SaveButton => saveCancelButtons.saveButton;

        private SvcVolumeTimeCurveOptimizer CurveOptimizer { get; set; }
        #endregion

        #region [BaseClass]

        protected override void OnViewLoaded() {
            base.OnViewLoaded();

            // Subscriptions are made only when a device is present. OnViewUnloaded undoes them
            // under the same condition.
            if (MyDevice != null) {
                CurveOptimizer.SubscribeToDeviceCallback();
                MyDevice.OnVcComplete += OnTestComplete;
            }
        }

        protected override void OnViewUnloaded() {
            base.OnViewUnloaded();

            if (MyDevice != null) {
                CurveOptimizer.UnsubscribeToDeviceCallback();
                MyDevice.OnVcComplete -= OnTestComplete;
            }
        }

        internal override void OnTestComplete(object sender, TrialSpiro trial) {
            base.OnTestComplete(sender, trial);
            UpdateParentUserControl(isTrialCompleted: true);
        }

        internal override void StartTest() {
            // Must come before base.StartTest so the timer runs with a duration of 60.
            Timer.TestDuration = 60;
            base.StartTest();
        }

        internal override async Task SendStartTestCommand() {
            var turbine = SettingService.GetSingle<TurbineType>(SyviVia.Enums.SettingKey.Selected_Turbine);
            try {
                // Device start runs on a thread-pool task. Any exception it throws reaches the
                // catch below through the await.
                await Task.Run(() => {
                    // starts the SVC  test, alerting to the device tho start the test
                    MyDevice?.StartTest(TestEnum, turbine);
                });
            } catch (Exception e) {
                SeltaVel.ValneviaLogger.WriteDebugLog(e.Message);
                // Cancelling through CancelTest also tells the parent the trial did not complete.
                CancelTest(this, null);
                ValneviaMessageBox.Instance.ShowErrorMessage(DrataRa.Properties.AppResources3.UnknownError + " " + e.Message);

            }
        }

        internal override void CancelTest(object sender, RoutedEventArgs e) {
            base.CancelTest(sender, e);
            UpdateParentUserControl(isTrialCompleted: false);
        }

        #endregion

        #region [Private Methods]

        private void InitChart() {
            VtChart.Initialize(ChartType.VC_RealTime_VolumeTime);
            VtChart.AddSeries();
            VtChart.SetDynamicAxis(true, false);
            VtChart.SetLineColor(0, Res.GetColorWrapper("mainColor"));

            // The optimizer draws onto the chart configured just above, so the chart must be
            // initialized first.
            CurveOptimizer = new SvcVolumeTimeCurveOptimizer(VtChart);
        }

        #endregion

    }
}
