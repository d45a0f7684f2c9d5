/*
 * Presents a finished calibration. Assigning Calibration derives the pass and correctable flags,
 * signed percent strings for the expiratory and inspiratory errors, the technician and the
 * environment readings. The commands open correction, technician and environment popups, each
 * working on the same Calibration object. The technician and environment popups report back
 * through PopupUtility.PopupClosed, where a true argument copies the edited values into this view
 * model. The constructor hands the calibration-completed event to the base class, and
 * OnEventChanged hides the calibration data when it arrives.
 */
using BradeRio;
using System;
using DrataRa.Enums;
using DrataRa.Interfaces.UnitsOfWork;
using DrataRa.Properties;
using DrataRa.Services;
using DrataRa.Views.Calibrations;

namespace DrataRa.ViewModels.Calibrations
{
    /// <summary>
    /// View model for the result control of the Calibration test
    /// </summary>
    public class CalibrationResultViewModel : DesertViewModel
    {
        public bool ShowCalibrationData { get; set; } = true;

        private BradeRio.Calibration _calibration;
        public BradeRio.Calibration Calibration
        {
            get => _calibration;
            // The value must not be null, since Outcome is read straight away. Only Pass sets
            // passed, and only Fail_Within_Range sets correctable, so any other outcome leaves
            // both false. The temperature is also kept in _deviceTempCelsius, so automatic mode
            // can offer it again after TempCelsius has been edited.
            set
            {
                _calibration = value;
                HasCalibrationPassed = _calibration.Outcome == CalibrationOutcome.Pass;
                IsCalibrationCorrectable = _calibration.Outcome == CalibrationOutcome.Fail_Within_Range;
                ExpiredFlowCorrection = GetPercentString(_calibration.RelativeExpirationError);
                InspiredFlowCorrection = GetPercentString(_calibration.RelativeInspirationError);
                CalibratedBy = _calibration.Technician;
                BarometricPressure = _calibration.BarometricPressureMmhg;
                TempCelsius = _calibration.TempCelsius;
                _deviceTempCelsius = _calibration.TempCelsius;
            }
        }

        public bool HasCalibrationPassed { get; set; }
        public bool IsCalibrationCorrectable { get; set; }
        public string ExpiredFlowCorrection { get; set; }
        public string InspiredFlowCorrection { get; set; }
        public bool IsAutomaticMode = false;
        private string _calibratedBy;
        public string CalibratedBy
        {
            get => _calibratedBy;
            set
            {
                // A null or empty name is shown as the missing-technician placeholder; the
                // Calibration object keeps its own value.
                if (string.IsNullOrEmpty(value))
                {
                    value = AppResources.MissingDoctorOrTechnician;
                }
                ChangeProperty(ref _calibratedBy, value);
            }
        }

        private double _barometricPressure;
        public double BarometricPressure
        {
            get => _barometricPressure;
            set => ChangeProperty(ref _barometricPressure, value);
        }

        private int _humidity;
        public int Humidity
        {
            get => _humidity;
            set => ChangeProperty(ref _humidity, value);
        }

        private int _tempCelsius;
        public int TempCelsius
        {
            get => _tempCelsius;
            set => ChangeProperty(ref _tempCelsius, value);
        }
        private int _deviceTempCelsius;

        #region Commands

        public SimpleCommand ExitCalibrationCommand => new (() =>
        {
            AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.CHANGE_VIEW, MainMenuItem.ARCHIVE);
        });

        /// <summary>
        /// The correction popup receives the already formatted percent strings plus the same
        /// Calibration instance.
        /// </summary>
        public SimpleCommand CorrectDeviceCommand => new (() =>
        {
            var vm = DrataRaDependencyInjector.Instance.Resolve<CalibrationCorrectionViewModel>();
            vm.ExpiredFlowCorrection = ExpiredFlowCorrection;
            vm.InspiredFlowCorrection = InspiredFlowCorrection;
            vm.Calibration = Calibration;

            PopupUtility.ShowNewPopup(new CalibrationCorrectionUserControl { DataContext = vm });
        });

        public SimpleCommand OpenCalibratedByCommand => new (() => 
        {
            var vm = DrataRaDependencyInjector.Instance.Resolve<CalibrationTechnicianViewModel>();
            vm.Calibration = Calibration;

            PopupUtility.ShowNewPopup(new CalibrationTechnicianPopup { DataContext = vm });

            // A true result means the technician popup has already saved Calibration.Technician,
            // so only the displayed copy is refreshed here.
            PopupUtility.PopupClosed += (arg) =>
            {
                if (arg)
                {
                    CalibratedBy = Calibration.Technician;
                }
            };
        });

        public SimpleCommand OpenBarometricPressureCommand => new(() => 
        {
            var vm = DrataRaDependencyInjector.Instance.Resolve<DrataRa.ViewModels.Calibration.CalibrationEnvironmentConditionsViewModel>();
            vm.Calibration = Calibration;
            vm.BarometricPressure = Calibration.BarometricPressureMmhg.ToString();
            // In automatic mode, the popup starts from the device temperature rather than the
            // value stored on the calibration.
            vm.TempCelsius = IsAutomaticMode ? _deviceTempCelsius.ToString() : Calibration.TempCelsius.ToString();
            vm.Humidity = Calibration.Humidity.ToString();
            vm.UseAutomaticMode = IsAutomaticMode;
            vm.DeviceTempCelsius = _deviceTempCelsius;

            PopupUtility.ShowNewPopup(new EnvironmentVariablesUserControl { DataContext = vm});

            PopupUtility.PopupClosed += (arg) =>
            {
                if (arg)
                {
                    if (vm == null)
                    {
                        return;
                    }
                    // Confirmed values come back as text. An empty field keeps the current value;
                    // otherwise int.Parse converts it, so "755" gives 755, and text that is not an
                    // integer makes it throw.
                    BarometricPressure = !string.IsNullOrEmpty(vm.BarometricPressure) ? int.Parse(vm.BarometricPressure) : BarometricPressure;
                    Humidity = !string.IsNullOrEmpty(vm.Humidity) ? int.Parse(vm.Humidity) : Humidity;
                    TempCelsius = !string.IsNullOrEmpty(vm.TempCelsius) ? int.Parse(vm.TempCelsius) : TempCelsius;
                    IsAutomaticMode = vm.UseAutomaticMode;
                }
            };
        });

        /// <summary>
        /// Puts the sign first and formats the magnitude with two decimals. Examples: 1.234 gives
        /// "+ 1.23 %", -0.5 gives "- 0.50 %", and 0 counts as positive, giving "+ 0.00 %".
        /// </summary>
        private static string GetPercentString(double value)
        {
            var signalValue = value >= 0 ? "+" : "-";

            return $"{signalValue} {Math.Abs(value):N2} %";
        }
        #endregion

        #region CallBacks
        public CalibrationResultViewModel()
            : base(DesertEvent.CALIBRATION_COMPLETED)
        {
        }

        /// <summary>
        /// ShowCalibrationData is an auto-property, so its change is raised by hand after hiding
        /// the data.
        /// </summary>
        public override void OnEventChanged(DesertEvent appEvent, object parameter)
        {
            base.OnEventChanged(appEvent, parameter);

            if (appEvent != DesertEvent.CALIBRATION_COMPLETED)
            {
                return;
            }

            ShowCalibrationData = false;
            NotifyPropertyChanged(nameof(ShowCalibrationData));
        }
        #endregion
    }
}
