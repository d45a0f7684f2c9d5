/*
 * Runs the calibration screen, which holds a two-slide transitioner (slide 0 for the live
 * real-time view, slide 1 for results) and a flow-volume chart. The constructor resolves the main
 * view model. Loaded sets up the chart, shows slide 0 and subscribes to the device's calibration
 * events and to key and connection app events, and Unloaded detaches the same handlers. When the
 * device reports a completed calibration, slide 1 is shown. An abort shows an auto-closing error
 * and then returns to slide 0. Changes to IsCalibrationInProgress clear the chart and switch the
 * curve optimizer's device subscription on or off.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MaterialDesignThemes.Wpf.Transitions;
using RenraLio;
using BradeRio;
using MidaVik;
using DrataRa.Enums;
using DrataRa.Helper.Services;
using DrataRa.Services;
using DrataRa.ViewModels;
using DrataRa.ViewModels.Calibrations;
using DrataRa.Views.Calibrations;

namespace DrataRa.Views
{
    /// <summary>
    /// Interaction logic for CalibrationMainUserControl.xaml
    /// </summary>
    public partial class CalibrationMainUserControl : DesertUserControl
    {
        /// <summary>
        /// Built over FlowVolumeChart; OnViewModelPropertyChanged subscribes it to device callbacks
        /// while a calibration runs and unsubscribes it afterwards.
        /// </summary>
        readonly FvcFlowVolumeCurveOptimizer curveOptimizer;
        /// <summary>
        /// Holds the most recently constructed control; each new instance overwrites it, and
        /// Unloaded does not clear it.
        /// </summary>
        internal static CalibrationMainUserControl Instance { get; private set; }

        public CalibrationMainUserControl()
        {
            this.InitializeComponent();
            // Must follow InitializeComponent, because FlowVolumeChart is created by the XAML
            // load.
            curveOptimizer = new FvcFlowVolumeCurveOptimizer(this.FlowVolumeChart);
            DataContext = DrataRaDependencyInjector.Instance.Resolve<CalibrationMainViewModel>();
            Instance = this;

            // The handlers attached here are detached one for one in Unloaded, so each Load/Unload
            // pair leaves no handlers behind.
            Loaded += (a, b) =>
              {
                  SetupChart();
                  ShowRealTimeSlide();
                  // Uses whichever device is connected at load time; with none connected, nothing
                  // is attached until deviceConnect_ASYNC arrives.
                  SubscribeToDeviceCallbacks(true);
                  AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.keyDown, this);
                  AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.deviceDisconnect_ASYNC, this);
                  AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.deviceConnect_ASYNC, this);
              };

            Unloaded += (a, b) =>
            {
                SubscribeToDeviceCallbacks(false);
                // Counterpart of the += in SetupChart.
                ViewModel.PropertyChanged -= OnViewModelPropertyChanged;
                AppEventsNotificationCenter<DesertEvent>.UnsubscribeToEvent(DesertEvent.keyDown, this);
                AppEventsNotificationCenter<DesertEvent>.UnsubscribeToEvent(DesertEvent.deviceDisconnect_ASYNC, this);
                AppEventsNotificationCenter<DesertEvent>.UnsubscribeToEvent(DesertEvent.deviceConnect_ASYNC, this);
            };
        }

        void SubscribeToDeviceCallbacks(bool shouldSubscribe)
        {
            // With no connected device, both subscribing and unsubscribing do nothing.
            var device = MainUserControlViewModel.Instance.ConnectedDevice;
            if (device != null)
            {
                if (shouldSubscribe)
                {
                    device.OnCalibrationComplete += OnDeviceCalibrationComplete;
                    device.OnCalibrationAborted += OnDeviceCalibrationAborted;
                    // The return keeps the removal lines below from undoing the handlers just
                    // added.
                    return;
                }
                device.OnCalibrationComplete -= OnDeviceCalibrationComplete;
                device.OnCalibrationAborted -= OnDeviceCalibrationAborted;
            }
        }

        void OnDeviceCalibrationComplete(object sender, CalibrationCompleteArgs e)
        {
            ShowResultsSlide(e.Calibration);
        }

        void OnDeviceCalibrationAborted(object sender, TestEndMode testEndMode)
        {
            // The callback runs once the message closes, putting a new real-time control back on
            // slide 0.
            ValneviaMessageBox.Instance.ShowAutoClosingErrorMessage(DrataRa.Properties.AppResources2.CalibrationError, () => ShowRealTimeSlide());
        }

        /// <summary>
        /// Yields null if DataContext is not a CalibrationMainViewModel, and callers use it without
        /// a check.
        /// </summary>
        CalibrationMainViewModel ViewModel => DataContext as CalibrationMainViewModel;

        void SetupChart()
        {
            FlowVolumeChart.Initialize(ChartType.Calibration_FlowVolume);
            // Series index 0 is the one emptied everywhere through ClearPoints(0).
            FlowVolumeChart.AddSeries(0, 2, false, 0, 0d);

            // Removing the handler before adding it keeps a single handler when Loaded fires more
            // than once; removing a handler that was never attached has no effect.
            ViewModel.PropertyChanged -= OnViewModelPropertyChanged;
            ViewModel.PropertyChanged += OnViewModelPropertyChanged;
        }

        void OnViewModelPropertyChanged(object o, PropertyChangedEventArgs args)
        {
                  // Property changes other than IsCalibrationInProgress are ignored.
                  if (args.PropertyName == nameof(ViewModel.IsCalibrationInProgress))
                  {
                      if (ViewModel.IsCalibrationInProgress)
                      {
                          // The previous curve is cleared before the optimizer is subscribed for
                          // the new run.
                          FlowVolumeChart.ClearPoints(0);
                          curveOptimizer.SubscribeToDeviceCallback();

                      }
                      else
                      {
                          curveOptimizer.UnsubscribeToDeviceCallback();
                      }
                  }
        }

        internal void ShowRealTimeSlide()
        {
            // Content is replaced only when item 0 is a TransitionerSlide, but slide 0 is selected
            // either way.
            if (navTransitioner.Items[0] is TransitionerSlide slide)
            {
                // Resolved from the injector and stored on the main view model, which then serves
                // as the DataContext of a newly built real-time control.
                ViewModel.CalibrationRealTimeViewModel = DrataRaDependencyInjector.Instance.Resolve<CalibrationRealTimeViewModel>();

                slide.Content = new CalibrationCheckRealTimeUserControl()
                {
                    DataContext = (ViewModel.CalibrationRealTimeViewModel)
                };
            }

            navTransitioner.SelectedIndex = 0;


            FlowVolumeChart.ClearPoints(0);
        }

        public override void OnEventChanged(DesertEvent appEvent, object parameter)
        {
            base.OnEventChanged(appEvent, parameter);
            switch (appEvent)
            {
                case DesertEvent.deviceConnect_ASYNC:
                    SubscribeToDeviceCallbacks(true);
                    break;
                case DesertEvent.deviceDisconnect_ASYNC:
                    // A disconnect empties the chart, closes any open popup and clears the view
                    // model's device.
                    FlowVolumeChart.ClearPoints(0);
                    PopupUtility.ClosePopup(false);
                    (DataContext as CalibrationMainViewModel).Device = null;
                    break;
                case DesertEvent.keyDown:
                    // Assumes that keyDown events carry a KeyEventArgs parameter.
                    this.OnKeyPressed(null, (KeyEventArgs)parameter);
                    break;
            }
        }

        /// <summary>
        /// Works like ShowRealTimeSlide but for slide 1, wrapping the finished calibration in a
        /// result view model and control.
        /// </summary>
        async System.Threading.Tasks.Task ShowResultsSlide(Calibration calibration)
        {
            var viewModel = DrataRaDependencyInjector.Instance.Resolve<CalibrationResultViewModel>();
            viewModel.Calibration = calibration;

            if (navTransitioner.Items[1] is TransitionerSlide slide)
            {
                slide.Content = new CalibrationResultUserControl() { DataContext = viewModel };
            }

            navTransitioner.SelectedIndex = 1;
        }

        void OnKeyPressed(object sender, KeyEventArgs e)
        {
            // Space starts a calibration only while the start button is enabled; saveButton's
            // DataContext must be a CalibrationRealTimeViewModel.
            if (e.Key == Key.Space && ((saveButton.DataContext as CalibrationRealTimeViewModel).IsStartButtonEnabled))
            {
                (saveButton.DataContext as CalibrationRealTimeViewModel).StartCalibrationCommand.Execute(this);
            }
        }
    }
}
