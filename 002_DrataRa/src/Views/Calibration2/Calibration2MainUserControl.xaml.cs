/*
 * Drives the live calibration screen for a connected device across three flow ranges. The view
 * model is resolved in the constructor. On Loaded, the chart is built, a fresh real-time panel is
 * shown, and the control subscribes to device and app events; Unloaded removes those
 * subscriptions. Device phase changes call SetChartFlowRangeBands, which writes
 * _currentFlowRangeTag. OnNewPoint reads that tag on every flow sample to start or stop the
 * blinking threshold alerts. When calibration completes, the real-time panel shrinks and a result
 * control is placed in ResultContentControl; a factory reset or restart returns the screen to the
 * first range.
 */
using System;

using System.Media;
using System.Windows;
using System.Windows.Controls;

using System.Windows.Media;
using System.Windows.Media.Animation;
using DrataRa;
using DrataRa.Enums;
using DrataRa.Helper.Services;
using DrataRa.Helper.Utilities;
using DrataRa.Services;
using DrataRa.ViewModels;
using DrataRa.ViewModels.Calibrations;
using DrataRa.Views.Calibrations;
using DrataRa.ViewModels.Calibration2;
using Shared = DrataRa.Shared;
using RenraLio;
using BradeRio;
using BradeRio.Utilities;
using DrataRa.Properties;
using Microsoft.Extensions.DependencyInjection;

namespace DrataRa.Views.Calibration2
{
    public partial class Calibration2MainUserControl : DesertUserControl
    {
        /// <summary>
        /// Assigned in the constructor, so it refers to the most recently constructed control.
        /// </summary>
        internal static Calibration2MainUserControl? Instance { get; private set; } = null;

        /// <summary>
        /// Bound to the flow-volume chart; SetChartLine selects which of the three series it draws
        /// into. It only listens to the device while the view model reports a calibration in
        /// progress (see SetupChart).
        /// </summary>
        readonly FvcFlowVolumeCurveOptimizer _curveOptimizer;

        /// <summary>
        /// Each flag mirrors whether the matching storyboard is running. The Blink methods then
        /// call Begin or Stop only on a change of state, so per-sample calls do not restart an
        /// animation that is already running.
        /// </summary>
        bool _isBlinkingPositiveThreshold;
        bool _isBlinkingNegativeThreshold;
        bool _isBlinkingLowThreshold;
        bool _isBlinkingErrorSyringeImage;

        /// <summary>
        /// Taken from each element's own resources in the constructor. A field stays null when its
        /// resource key is absent, which is why every use goes through the ?. operator.
        /// </summary>
        readonly Storyboard _positiveBlinkingStoryboard;
        readonly Storyboard _negativeBlinkingStoryboard;
        readonly Storyboard _lowBlinkingStoryboard;
        readonly Storyboard _errorBlinkingStoryboard;

        /// <summary>
        /// Half-height of the Y axis for each range; SetChartFlowRangeBands sets the axis to minus
        /// and plus this value, e.g. -6..6 for the medium range.
        /// </summary>
        private static readonly double MinimumFlowRangeChartSize = 2.0;
        private static readonly double MediumFlowRangeChartSize = 6.0;
        private static readonly double MaxFlowRangeChartSize = 16.0;

        /// <summary>
        /// Tags 0, 1 and 2 are used both as chart series ids and, cast to CalibrationRange, as keys
        /// into the range threshold table.
        /// </summary>
        private static readonly (int Item1, int Item2, int Item3) FlowRangeChartTags = (0, 1, 2);

        private static readonly Color DisabledLineColor = Brushes.DarkSlateGray.Color;
        private static readonly Color ChartBackgroundColor = Brushes.LightYellow.Color;
        private static readonly Color BandColor = Brushes.LightGreen.Color;

        /// <summary>
        /// Written only by SetChartFlowRangeBands and read by OnNewPoint on each sample, so it must
        /// hold a tag from 0 to 2 for the threshold lookup to succeed.
        /// </summary>
        private int _currentFlowRangeTag = FlowRangeChartTags.Item1;

        /// <summary>
        /// Null if DataContext is not a Calibration2MainViewModel; the handlers use ! because the
        /// constructor sets the DataContext before Loaded can fire.
        /// </summary>
        private Calibration2MainViewModel? ViewModel => DataContext as Calibration2MainViewModel;

        // ──────────────────────────────────────────────────────────────────────
        public Calibration2MainUserControl()
        {
            InitializeComponent();

            // Each alert starts with a transparent border and background. Its storyboard is
            // targeted at the element so that Begin and Stop act on that alert.
            if (PositiveThresholdAlert.Resources.Contains("PositiveBlinkingStoryboard"))
            {
                PositiveThresholdAlert.BorderBrush = Brushes.Transparent;
                PositiveThresholdAlert.Background = Brushes.Transparent;
                _positiveBlinkingStoryboard = (Storyboard)PositiveThresholdAlert.Resources["PositiveBlinkingStoryboard"];
                Storyboard.SetTarget(_positiveBlinkingStoryboard, PositiveThresholdAlert);
            }

            if (NegativeThresholdAlert.Resources.Contains("NegativeBlinkingStoryboard"))
            {
                NegativeThresholdAlert.BorderBrush = Brushes.Transparent;
                NegativeThresholdAlert.Background = Brushes.Transparent;
                _negativeBlinkingStoryboard = (Storyboard)NegativeThresholdAlert.Resources["NegativeBlinkingStoryboard"];
                Storyboard.SetTarget(_negativeBlinkingStoryboard, NegativeThresholdAlert);
            }

            if (LowThresholdAlert.Resources.Contains("LowBlinkingStoryboard"))
            {
                LowThresholdAlert.BorderBrush = Brushes.Transparent;
                LowThresholdAlert.Background = Brushes.Transparent;
                _lowBlinkingStoryboard = (Storyboard)LowThresholdAlert.Resources["LowBlinkingStoryboard"];
                Storyboard.SetTarget(_lowBlinkingStoryboard, LowThresholdAlert);
            }

            if (SyringeErrorImage.Resources.Contains("SyringeErrorBlinkingStoryboard"))
            {
                _errorBlinkingStoryboard = (Storyboard)SyringeErrorImage.Resources["SyringeErrorBlinkingStoryboard"];
                Storyboard.SetTarget(_errorBlinkingStoryboard, SyringeErrorImage);
                // The error image stays invisible, at zero opacity, until its storyboard is
                // started.
                SyringeErrorImage.Opacity = 0;
            }

            // Must come after InitializeComponent, because the chart element only exists once the
            // XAML has been loaded.
            _curveOptimizer = new FvcFlowVolumeCurveOptimizer(CalibrationFlowVolumeChart);

            // Resolved before Loaded is hooked, so the ViewModel! dereferences in the Loaded and
            // Unloaded handlers have a value.
            DataContext = DrataRaDependencyInjector.Instance.Resolve<Calibration2MainViewModel>();

            Instance = this;

            // SetupChart runs before ShowRealTimeSlide, so the series exist before
            // ShowRealTimeSlide clears their points.
            Loaded += (_, _) =>
            {
                SetupChart();

                ShowRealTimeSlide();
                ViewModel!.OnCalibrationFactoryReset += FactoryResetDone;
                // Subscribes only if a device is already connected; otherwise the
                // SubscribeToDeviceCallbackCalibration2 event can subscribe later through
                // OnEventChanged.
                SubscribeToDeviceCallbacks(true);

                AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.RemoveFlowVolumeChartTransientTrace, this);
                AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.SubscribeToDeviceCallbackCalibration2, this);
                AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.UnSubscribeToDeviceCallbackCalibration2, this);
            };

            // Mirrors the Loaded handler, detaching the same view-model, device and app-event
            // subscriptions.
            Unloaded += (_, _) =>
            {
                ViewModel!.OnCalibrationFactoryReset -= FactoryResetDone;
                SubscribeToDeviceCallbacks(false);

                AppEventsNotificationCenter<DesertEvent>.UnsubscribeToEvent(DesertEvent.RemoveFlowVolumeChartTransientTrace, this);
                AppEventsNotificationCenter<DesertEvent>.UnsubscribeToEvent(DesertEvent.SubscribeToDeviceCallbackCalibration2, this);
                AppEventsNotificationCenter<DesertEvent>.UnsubscribeToEvent(DesertEvent.UnSubscribeToDeviceCallbackCalibration2, this);
            };
        }

        /// <summary>
        /// After a factory reset: first range without acceptance bands, a fresh real-time panel,
        /// and all alerts stopped.
        /// </summary>
        private void FactoryResetDone(object? sender, EventArgs e)
        {
            SetChartFlowRangeBands(FlowRangeChartTags.Item1, false);
            ShowRealTimeSlide();
            ResetBorders();
        }

        // ──────────────────────────────────────────────────────────────────────
        // Device callbacks
        // ──────────────────────────────────────────────────────────────────────

        private void SubscribeToDeviceCallbacks(bool hasToSubscribe)
        {
            // With no connected device there is nothing to attach to or detach from, so both
            // subscribing and unsubscribing do nothing.
            if (MainUserControlViewModel.Instance.ConnectedDevice == null)
                return;

            var device = MainUserControlViewModel.Instance.ConnectedDevice;

            if (hasToSubscribe)
            {
                device.OnCalibrationComplete += OnCalibrationComplete;
                device.OnCalibrationAborted += OnCalibrationAborted;
                device.OnCalibrationChangePhase += CalibrationChangePhase;
                device.OnFvcFlowVolume += OnNewPoint;
                device.OnCalibrationReachedRangeVolume += OnCalibrationReachedRangeVolume;
            }
            else
            {
                device.OnCalibrationComplete -= OnCalibrationComplete;
                device.OnCalibrationAborted -= OnCalibrationAborted;
                device.OnCalibrationChangePhase -= CalibrationChangePhase;
                device.OnFvcFlowVolume -= OnNewPoint;
                device.OnCalibrationReachedRangeVolume -= OnCalibrationReachedRangeVolume;
            }
        }

        /// <summary>
        /// The syringe error image blinks only while the error is
        /// NotEnoughReachedVolumeToChangePhase; any other value stops it.
        /// </summary>
        private void OnCalibrationReachedRangeVolume(object? sender, AlvaRo.CalibrationOnReachedRangeVolumeArgs e)
        {
            BlinkErrorSyringeImage(e.Error is AlvaRo.CalibrationReachedVolumeError.NotEnoughReachedVolumeToChangePhase);
        }

        /// <summary>
        /// Sorts each flow sample against the current range's thresholds by magnitude, using index
        /// 0 as the lower acceptance bound and index 1 as the upper. For example, with a pair of
        /// 1.0 and 2.0: a flow of -1.5 stops all three alerts, 0.5 blinks the low alert, 3.0 blinks
        /// the positive alert and -3.0 blinks the negative alert.
        /// </summary>
        private void OnNewPoint(object? sender, MidaVik.FlowAndVolumeArgs e)
        {
            float flow = e.Flow;
            double rangeUpperValue = ValneviaCalibrationConstants.Calibration2RangesThresholdsLs[(CalibrationRange)_currentFlowRangeTag][0];
            double rangeLowerValue = ValneviaCalibrationConstants.Calibration2RangesThresholdsLs[(CalibrationRange)_currentFlowRangeTag][1];

            if (Math.Abs(flow) >= rangeUpperValue && Math.Abs(flow) <= rangeLowerValue)
            {
                BlinkPositiveThresholdBorder(false);
                BlinkNegativeThresholdBorder(false);
                BlinkLowThresholdBorder(false);
            }
            else
            {
                if (Math.Abs(flow) < rangeUpperValue)
                {
                    // The low alert is suppressed when the magnitude is at most 0.1, so a flow
                    // near zero (e.g. 0.05) blinks nothing.
                    BlinkLowThresholdBorder(Math.Abs(flow) > 0.1);
                    BlinkPositiveThresholdBorder(false);
                    BlinkNegativeThresholdBorder(false);
                }
                else if (flow > 0)
                {
                    BlinkLowThresholdBorder(false);
                    BlinkPositiveThresholdBorder(true);
                    BlinkNegativeThresholdBorder(false);
                }
                else
                {
                    BlinkLowThresholdBorder(false);
                    BlinkPositiveThresholdBorder(false);
                    BlinkNegativeThresholdBorder(true);
                }
            }
        }

        /// <summary>
        /// The same transition-only toggle is used by all four Blink methods, so repeated calls
        /// with the same value have no effect.
        /// </summary>
        private void BlinkPositiveThresholdBorder(bool toBlink)
        {
            if (toBlink && !_isBlinkingPositiveThreshold)
            {
                _isBlinkingPositiveThreshold = true;
                _positiveBlinkingStoryboard?.Begin();
            }

            if (!toBlink && _isBlinkingPositiveThreshold)
            {
                _isBlinkingPositiveThreshold = false;
                _positiveBlinkingStoryboard?.Stop();
            }
        }

        private void BlinkNegativeThresholdBorder(bool toBlink)
        {
            if (toBlink && !_isBlinkingNegativeThreshold)
            {
                _isBlinkingNegativeThreshold = true;
                _negativeBlinkingStoryboard?.Begin();
            }

            if (!toBlink && _isBlinkingNegativeThreshold)
            {
                _isBlinkingNegativeThreshold = false;
                _negativeBlinkingStoryboard?.Stop();
            }
        }

        private void BlinkLowThresholdBorder(bool toBlink)
        {
            if (toBlink && !_isBlinkingLowThreshold)
            {
                _lowBlinkingStoryboard?.Begin();
                _isBlinkingLowThreshold = true;
            }

            if (!toBlink && _isBlinkingLowThreshold)
            {
                _lowBlinkingStoryboard?.Stop();
                _isBlinkingLowThreshold = false;
            }
        }

        private void BlinkErrorSyringeImage(bool toBlink)
        {
            if (toBlink && !_isBlinkingErrorSyringeImage)
            {
                _errorBlinkingStoryboard?.Begin();
                _isBlinkingErrorSyringeImage = true;
            }

            if (!toBlink && _isBlinkingErrorSyringeImage)
            {
                _errorBlinkingStoryboard?.Stop();
                _isBlinkingErrorSyringeImage = false;
            }
        }

        /// <summary>
        /// The result slide is shown first; then any alert still blinking from the last sample is
        /// stopped.
        /// </summary>
        private void OnCalibrationComplete(object? sender, MidaVik.CalibrationCompleteArgs e)
        {
            ShowResultsSlide(e.Calibration, e.IsCalibrationCheck);
            ResetBorders();
        }

        /// <summary>
        /// Stops all four animations and hides the slow syringe image; the medium and fast images
        /// are collapsed elsewhere, by SetSyringeImagesCollapsed.
        /// </summary>
        private void ResetBorders()
        {
            BlinkPositiveThresholdBorder(false);
            BlinkNegativeThresholdBorder(false);
            BlinkLowThresholdBorder(false);
            BlinkErrorSyringeImage(false);
            SyringeSlowImage.Visibility = Visibility.Collapsed;
        }

        private void OnCalibrationAborted(object? sender, BradeRio.TestEndMode testEndMode)
        {
            // Endings other than a user abort or NoEndComputedYet show an auto-closing error, with
            // ShowRealTimeSlide passed as its callback. The alerts are reset in every case.
            if (testEndMode != BradeRio.TestEndMode.AbortedByUser && testEndMode != BradeRio.TestEndMode.NoEndComputedYet)
            {
                ValneviaMessageBox.Instance.ShowAutoClosingErrorMessage(Properties.AppResources2.CalibrationError, ShowRealTimeSlide);
            }

            ResetBorders();
        }

        /// <summary>
        /// Maps a phase change to the range tag to display. When calibration is starting the tag is
        /// 0; otherwise it is the computed range plus one, i.e. the next range. For example, a
        /// computed range cast to 0 gives tag 1 (medium), and a computed range of 2 gives 3, which
        /// exceeds the last tag and switches to the final chart.
        /// </summary>
        private void CalibrationChangePhase(object? sender, AlvaRo.CalibrationChangePhaseArgs e)
        {
            int nextAndCurrentFlowRangeTag = 0;

            if (e.IsCalibrationStarting == false)
            {
                nextAndCurrentFlowRangeTag = (int)e.ComputedRange + 1;
            }

            if (nextAndCurrentFlowRangeTag == FlowRangeChartTags.Item1)
            {
                // A new run clears any result control left from a previous calibration.
                ResultContentControl.Content = null;
            }

            if (nextAndCurrentFlowRangeTag > FlowRangeChartTags.Item3)
            {
                SetFinalChart();
                return;
            }

            SetChartFlowRangeBands(nextAndCurrentFlowRangeTag, true);
        }

        // ──────────────────────────────────────────────────────────────────────
        // Chart setup
        // ──────────────────────────────────────────────────────────────────────

        private void SetupChart()
        {
            // Creates one series per range tag, all solid blue at first, and starts on the first
            // range without acceptance bands.
            CalibrationFlowVolumeChart.Initialize(new JalbeRo.Services.ChartConfiguration
            {
                ChartType = RenraLio.ChartType.Calibration2FlowVolume,
            });
            CalibrationFlowVolumeChart.AddSeries(FlowRangeChartTags.Item1);
            CalibrationFlowVolumeChart.AddSeries(FlowRangeChartTags.Item2);
            CalibrationFlowVolumeChart.AddSeries(FlowRangeChartTags.Item3);

            CalibrationFlowVolumeChart.ChangeSeriesColor(FlowRangeChartTags.Item1, Brushes.Blue.Color, null);
            CalibrationFlowVolumeChart.ChangeSeriesColor(FlowRangeChartTags.Item2, Brushes.Blue.Color, null);
            CalibrationFlowVolumeChart.ChangeSeriesColor(FlowRangeChartTags.Item3, Brushes.Blue.Color, null);

            SetChartFlowRangeBands(FlowRangeChartTags.Item1, false);
            SyringeSlowImage.Visibility = Visibility.Collapsed;

            // Feeds the curve optimizer from the device only while a calibration is in progress,
            // toggling on each IsCalibrationInProgress change.
            ViewModel!.PropertyChanged += (_, args) =>
            {
                if (args.PropertyName == nameof(ViewModel.IsCalibrationInProgress))
                {
                    if (ViewModel.IsCalibrationInProgress)
                        _curveOptimizer.SubscribeToDeviceCallback();
                    else
                        _curveOptimizer.UnsubscribeToDeviceCallback();
                }
            };
        }

        /// <summary>
        /// Reconfigures the chart for a range tag. For each tag it sets the active series, the
        /// Y-axis size, the background bands and, when showRangeBands is true, the acceptance
        /// bands. Tag 0 clears all points and shows only the slow syringe image. Tags 1 and 2 play
        /// the system Hand sound, restyle the previous series as inactive and reveal one more
        /// syringe image.
        /// </summary>
        private void SetChartFlowRangeBands(int tag, bool showRangeBands)
        {
            // Returns before the threshold lookup, so a tag past the last range never indexes the
            // table.
            if (tag > FlowRangeChartTags.Item3)
                return;

            _currentFlowRangeTag = tag;

            if (tag == 0)
                SetSyringeImagesCollapsed();

            if (_currentFlowRangeTag > FlowRangeChartTags.Item3)
                _currentFlowRangeTag = FlowRangeChartTags.Item1;

            // Near-zero edge of the negative background band, leaving a small gap below zero. It
            // starts at -0.01 for the slow range and becomes -0.03 for medium and -0.1 for fast.
            double chartSegmentLength = -0.01;
            double chartMaxSize = MinimumFlowRangeChartSize;

            double rangeUpperValue = ValneviaCalibrationConstants.Calibration2RangesThresholdsLs[(CalibrationRange)tag][0];
            double rangeLowerValue = ValneviaCalibrationConstants.Calibration2RangesThresholdsLs[(CalibrationRange)tag][1];

            if (tag == FlowRangeChartTags.Item1)
            {
                _curveOptimizer.SetChartLine(FlowRangeChartTags.Item1);
                CalibrationFlowVolumeChart.ClearPoints(FlowRangeChartTags.Item1);
                CalibrationFlowVolumeChart.ClearPoints(FlowRangeChartTags.Item2);
                CalibrationFlowVolumeChart.ClearPoints(FlowRangeChartTags.Item3);
                CalibrationFlowVolumeChart.ChangeSeriesColor(FlowRangeChartTags.Item1, Brushes.Blue.Color, DashStyles.Solid);

                SyringeSlowImage.Visibility = Visibility.Visible;
            }

            if (tag == FlowRangeChartTags.Item2)
            {
                System.Media.SystemSounds.Hand.Play();
                chartMaxSize = MediumFlowRangeChartSize;
                chartSegmentLength = -0.03;

                _curveOptimizer.SetChartLine(FlowRangeChartTags.Item2);
                CalibrationFlowVolumeChart.ChangeSeriesColor(FlowRangeChartTags.Item1, Brushes.DimGray.Color, DashStyles.Dot);
                CalibrationFlowVolumeChart.ChangeSeriesColor(FlowRangeChartTags.Item2, Brushes.Blue.Color, DashStyles.Solid);

                SyringeMedImage.Visibility = Visibility.Visible;
            }

            if (tag == FlowRangeChartTags.Item3)
            {
                System.Media.SystemSounds.Hand.Play();
                chartMaxSize = MaxFlowRangeChartSize;
                chartSegmentLength = -0.1;

                CalibrationFlowVolumeChart.ChangeSeriesColor(FlowRangeChartTags.Item2, DisabledLineColor, DashStyles.DashDot);
                _curveOptimizer.SetChartLine(FlowRangeChartTags.Item3);
                CalibrationFlowVolumeChart.ChangeSeriesColor(FlowRangeChartTags.Item3, Brushes.Blue.Color, DashStyles.Solid);

                SyringeFastImage.Visibility = Visibility.Visible;
            }

            CalibrationFlowVolumeChart.GetAxisMinMax(ChartAxis.AXIS_Y);
            // The axis is symmetric around zero, e.g. -16..16 for the fast range.
            CalibrationFlowVolumeChart.SetAxisMinMax(ChartAxis.AXIS_Y, -chartMaxSize, chartMaxSize);

            // The background bands cover 0..max on the positive side and gap..-max on the negative
            // side; for tag 1 these are 0..6 and -0.03..-6.
            CalibrationFlowVolumeChart.ClearBands();
            CalibrationFlowVolumeChart.AddBand(
                new Tuple<int, object>(2, null),
                new Tuple<bool, bool>(false, false),
                0, chartMaxSize, ChartBackgroundColor, ChartBackgroundColor, (int)ValneviaUtilities.WPF.Axes.Left, null, 0);
            CalibrationFlowVolumeChart.AddBand(
                new Tuple<int, object>(2, null),
                new Tuple<bool, bool>(false, false),
                chartSegmentLength, -chartMaxSize, ChartBackgroundColor, ChartBackgroundColor, (int)ValneviaUtilities.WPF.Axes.Left, null, 0);

            // Without range bands only the background is drawn, as at setup and after a factory
            // reset.
            if (showRangeBands is false)
                return;

            // The acceptance band is drawn on both sides of zero, matching OnNewPoint, which
            // compares the absolute value of the flow.
            CalibrationFlowVolumeChart.AddBand(
                new Tuple<int, object>(2, null),
                new Tuple<bool, bool>(false, false),
                rangeUpperValue, rangeLowerValue, BandColor, BandColor, (int)ValneviaUtilities.WPF.Axes.Left, null, 0);
            CalibrationFlowVolumeChart.AddBand(
                new Tuple<int, object>(2, null),
                new Tuple<bool, bool>(false, false),
                -rangeUpperValue, -rangeLowerValue, BandColor, BandColor, (int)ValneviaUtilities.WPF.Axes.Left, null, 0);
        }

        /// <summary>
        /// Shown after the last range: the whole area to plus and minus 16 is filled with the band
        /// colour, with a gap down to -0.1. The three series are restyled in three shades of blue
        /// so all ranges stay visible, and the syringe images are hidden.
        /// </summary>
        private void SetFinalChart()
        {
            CalibrationFlowVolumeChart.ClearBands();
            CalibrationFlowVolumeChart.AddBand(
                new Tuple<int, object>(2, null),
                new Tuple<bool, bool>(false, false),
                0, MaxFlowRangeChartSize, BandColor, BandColor, (int)ValneviaUtilities.WPF.Axes.Left, null, 0);
            CalibrationFlowVolumeChart.AddBand(
                new Tuple<int, object>(2, null),
                new Tuple<bool, bool>(false, false),
                -0.1, -MaxFlowRangeChartSize, BandColor, BandColor, (int)ValneviaUtilities.WPF.Axes.Left, null, 0);
            CalibrationFlowVolumeChart.ChangeSeriesColor(FlowRangeChartTags.Item1, Brushes.LightBlue.Color, DashStyles.Dot);
            CalibrationFlowVolumeChart.ChangeSeriesColor(FlowRangeChartTags.Item2, Brushes.MediumBlue.Color, DashStyles.DashDot);
            CalibrationFlowVolumeChart.ChangeSeriesColor(FlowRangeChartTags.Item3, Brushes.DarkBlue.Color, null);

            SetSyringeImagesCollapsed();
        }

        private void SetSyringeImagesCollapsed()
        {
            SyringeSlowImage.Visibility = Visibility.Collapsed;
            SyringeMedImage.Visibility = Visibility.Collapsed;
            SyringeFastImage.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// The base class is notified first. UnSubscribeToDeviceCallbackCalibration2 clears all
        /// traces, closes any popup and drops the view model's device;
        /// SubscribeToDeviceCallbackCalibration2 re-attaches the device handlers.
        /// </summary>
        public override void OnEventChanged(DesertEvent appEvent, object? parameter)
        {
            base.OnEventChanged(appEvent, parameter);

            switch (appEvent)
            {
                case DesertEvent.UnSubscribeToDeviceCallbackCalibration2:
                    CalibrationFlowVolumeChart.ClearPoints(FlowRangeChartTags.Item1);
                    CalibrationFlowVolumeChart.ClearPoints(FlowRangeChartTags.Item2);
                    CalibrationFlowVolumeChart.ClearPoints(FlowRangeChartTags.Item3);
                    PopupUtility.ClosePopup(false);
                    ViewModel!.Device = null;
                    break;

                case DesertEvent.SubscribeToDeviceCallbackCalibration2:
                    SubscribeToDeviceCallbacks(true);
                    break;
            }
        }

        /// <summary>
        /// Replaces the real-time view model with a fresh one from the container. The old one's
        /// abort handler is detached before it is disposed, so no handler remains on the disposed
        /// instance. The three series are then cleared.
        /// </summary>
        internal void ShowRealTimeSlide()
        {
            ResultContentControl.Content = null;

            if (ViewModel!.CalibrationRealTimeViewModel != null)
            {
                ViewModel.CalibrationRealTimeViewModel.OnCalibrationAbortedByUser -= CalibrationAbortedByUser;
                ViewModel.CalibrationRealTimeViewModel.Dispose();
            }

            ViewModel.CalibrationRealTimeViewModel = DrataRaDependencyInjector.Instance.Resolve<Calibration2RealTimeViewModel>();
            Calibration2RealTimeControl.DataContext = ViewModel.CalibrationRealTimeViewModel;

            ViewModel.CalibrationRealTimeViewModel.OnCalibrationAbortedByUser += CalibrationAbortedByUser;
            // NaN restores automatic height after ShowResultsSlide fixed it at 145.
            Calibration2RealTimeControl.Height = double.NaN;

            CalibrationFlowVolumeChart.ClearPoints(0);
            CalibrationFlowVolumeChart.ClearPoints(1);
            CalibrationFlowVolumeChart.ClearPoints(2);
        }

        private void CalibrationAbortedByUser(object? sender, EventArgs e)
        {
            ResetBorders();
        }

        /// <summary>
        /// Shrinks the real-time panel to 145 to make room for the result. A calibration check
        /// shows only the outcome; a full calibration gets the whole Calibration object and
        /// CheckForSaving is called once its control is in place.
        /// ProductionToolUtility.LaunchIfExists runs in both cases.
        /// </summary>
        private void ShowResultsSlide(Calibration calibration, bool isCalibrationCheck)
        {
            Calibration2RealTimeControl.Height = 145;

            if (isCalibrationCheck)
            {
                var viewModel = DrataRaDependencyInjector.Instance.Resolve<CalibrationCheck2ResultViewModel>();
                viewModel.CalibrationOutcome = calibration.Outcome;
                ResultContentControl.Content = new CalibrationCheck2ResultUserControl { DataContext = (viewModel) };
            }
            else
            {
                var viewModel = DrataRaDependencyInjector.Instance.Resolve<Calibration2ResultViewModel>();
                viewModel.Calibration = calibration;
                ResultContentControl.Content = new Calibration2ResultUserControl { DataContext = viewModel };
                viewModel.CheckForSaving();
            }

            ProductionToolUtility.LaunchIfExists(calibration);
        }
    }
}
