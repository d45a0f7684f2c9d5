/*
 * Backs the technician popup. The name starts as the calibration's current technician, and editing
 * it enables confirm only when the result is not empty. Confirm writes the name onto the shared
 * Calibration and saves it through a unit of work. A successful save closes the popup with true
 * and raises OnClose. A failed save keeps it open with confirm enabled again, while cancel closes
 * with false and saves nothing.
 */
using BradeRio;
using System;
using DrataRa.Services;
using DrataRa.Interfaces.UnitsOfWork;

namespace DrataRa.ViewModels.Calibrations
{
    /// <summary>
    /// View model for the Technician popup
    /// </summary>
    public class CalibrationTechnicianViewModel : DesertViewModel
    {
        internal BradeRio.Calibration Calibration { get; set; }
        public EventHandler<bool> OnClose { get; set; }
        private string _technician;
        private bool _isConfirmEnabled;

        /// <summary>
        /// Calibration must be set before the first read, because the getter lazily copies its
        /// technician and turns null into an empty string.
        /// </summary>
        public string Technician
        {
            get
            {
                if (_technician == null)
                {
                    _technician = Calibration.Technician ?? "";
                }

                return _technician;
            }

            set
            {
                _technician = value;
                IsConfirmEnabled = !string.IsNullOrEmpty(value);
            }
        }

        #region Commands
        
        public SimpleCommand ConfirmCommand => new (async () => 
        {
            // Confirm stays disabled while the save runs and is re-enabled only when the save
            // reports failure.
            IsConfirmEnabled = false;
            Calibration.Technician = Technician;

            var calibrationService = DrataRaDependencyInjector.Instance.Resolve<ICalibrationUnitOfWork>();
            
            try
            {
                var result = await calibrationService.SaveCalibrationAsync(Calibration);
                
                if (result.IsSuccessful)
                {
                    PopupUtility.ClosePopup(true);
                    OnClose?.Invoke(this, true);
                }
                else
                {
                    IsConfirmEnabled = true;
                }
            }
            finally
            {
                calibrationService?.Dispose();
            }
        });

        public SimpleCommand CancelCommand => new (() =>
        {
            PopupUtility.ClosePopup(false);
            OnClose?.Invoke(this, false);
        });

        public bool IsConfirmEnabled
        {
            get => _isConfirmEnabled;

            set => ChangeProperty(ref _isConfirmEnabled, value);
        }
        #endregion
    }
}
