/*
 * Backs a popup for editing a calibration's barometric pressure. The text is taken from
 * Calibration on first read, and it enables Confirm only while it parses as an integer. Confirm
 * saves through the unit of work and closes the popup with true on success, or enables itself
 * again on failure; Cancel closes the popup with false.
 */
using DrataRa.Interfaces.UnitsOfWork;
using DrataRa.Services;

namespace DrataRa.ViewModels.Calibrations
{
    public class CalibrationBarometricPressureViewModel : DesertViewModel
    {
        public CalibrationBarometricPressureViewModel(ICalibrationUnitOfWork calibrationUnitOfWork)
        {
            _calibrationUnitOfWork = calibrationUnitOfWork;
        }

        public ICalibrationUnitOfWork _calibrationUnitOfWork { get; set; }
        private string _barometricPressure;
        private SimpleCommand _confirmCommand;
        private SimpleCommand _cancelCommand;
        private bool _isConfirmEnabled;

        internal BradeRio.Calibration Calibration { get; set; }

        /// <summary>
        /// Filled from Calibration on the first read, so Calibration must be set before the view
        /// binds.
        /// </summary>
        public string BarometricPressure
        {
            get
            {
                if (_barometricPressure == null)
                {
                    _barometricPressure = Calibration.BarometricPressureMmhg.ToString("0");
                }

                return _barometricPressure;
            }
            set
            {
                _barometricPressure = value;
                // The setter raises no change for the text itself; "760" enables Confirm, while
                // "760.5" and "" disable it.
                IsConfirmEnabled = int.TryParse(value, out int result);
            }
        }

        public SimpleCommand ConfirmCommand =>
            _confirmCommand ??= new SimpleCommand(async () =>
            {
                // Disabled while saving so that a second Confirm cannot start another save.
                IsConfirmEnabled = false;
                Calibration.BarometricPressureMmhg = int.Parse(BarometricPressure);
                var result = await _calibrationUnitOfWork.SaveCalibrationAsync(Calibration);
                if (result.IsSuccessful)
                {
                    PopupUtility.ClosePopup(true);
                }
                else
                {
                    IsConfirmEnabled = true;
                }
            });

        public SimpleCommand CancelCommand => _cancelCommand ??= new SimpleCommand(() => PopupUtility.ClosePopup(false));

        public bool IsConfirmEnabled
        {
            get => _isConfirmEnabled;
            set => ChangeProperty(ref _isConfirmEnabled, value);
        }
    }
}
