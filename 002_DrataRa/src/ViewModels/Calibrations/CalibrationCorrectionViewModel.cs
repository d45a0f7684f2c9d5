/*
 * Applies a stored calibration's flow correction to the connected device, optionally with
 * temperature, pressure and humidity, then saves the calibration. The Calibration setter copies
 * the stored environment values into three editable strings, which bindings validate through the
 * IDataErrorInfo indexer. ApplyCorrectionCommand checks the same rules, sends on a worker thread
 * via Task.Run, and writes the parsed values back only after the device reports success. The popup
 * closes on cancel, on disconnection, or after a successful save.
 */
using AutoMapper;
using AlvaRo;
using SyviVia.Model;
using BradeRio;
using MidaVik;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows;
using DrataRa.Enums;
using DrataRa.Exceptions;
using DrataRa.Helper.Utilities;
using DrataRa.Interfaces.UnitsOfWork;
using DrataRa.Properties;
using DrataRa.Services;
using DrataRa.Views;

namespace DrataRa.ViewModels.Calibrations
{
    public class CalibrationCorrectionViewModel : DeviceDependentViewModel, IDataErrorInfo
    {
        private readonly ICalibrationUnitOfWork _calibrationUnitOfWork;
        private BradeRio.Calibration _calibration;

        public CalibrationCorrectionViewModel(ICalibrationUnitOfWork calibrationUnitOfWork) : base()
        {
            _calibrationUnitOfWork = calibrationUnitOfWork;
        }

        public string Temperature { get; set; } = string.Empty;
        public string Pressure { get; set; } = string.Empty;
        public string Humidity { get; set; } = string.Empty;
        public string ExpiredFlowCorrection { get; set; }
        public string InspiredFlowCorrection { get; set; }
        /// <summary>
        /// Must be set before ApplyCorrectionCommand runs, because the command reads
        /// ExpirationError, InspirationError and the environment fields from it. A null value
        /// throws here, since its members are read at once. The setter overwrites any text already
        /// typed.
        /// </summary>
        internal BradeRio.Calibration Calibration
        {
            get => _calibration; 
            set
            {
                _calibration = value;
                Temperature = value.TempCelsius.ToString();
                Pressure = value.BarometricPressureMmhg.ToString();
                Humidity = value.Humidity.ToString();
            }
        }

        /// <summary>
        /// Evaluated on every read, so validation and sending use the capability as it is at the
        /// moment of the call.
        /// </summary>
        public bool AreAdditionalCalibrationInfoManaged => DeviceCapabilityUtility.CheckCapability(DeviceCapability.CalibrationWithPressureTemperatureHumidity); 


        /// <summary>
        /// A new command is built on each get; it only closes the popup and sends nothing.
        /// </summary>
        public SimpleCommand CancelCommand
        {
            get
            {
                return new SimpleCommand(() =>
                {
                    PopupUtility.ClosePopup();
                });
            }
        }

        public SimpleCommand ApplyCorrectionCommand
        {
            get
            {
                return new SimpleCommand(async () =>
                {
                    // Validation blocks sending only when a device is connected and the
                    // environment fields are in use. Without the capability, invalid text in those
                    // fields does not stop the correction.
                    if (ConnectedDevice != null && AreAdditionalCalibrationInfoManaged && !IsViewModelValid)
                    {
                        ValneviaMessageBox.Instance.ShowErrorMessage(AppResources4.SomeCalibrationFieldsWithErrors);
                        return;
                    }

                    // With no connected device the command does nothing and shows no message.
                    if (ConnectedDevice != null)
                    {
                        IsLoading = true;

                        // The out parameters inside the Task.Run lambda assign these locals, which
                        // are read again after the await. The values parsed on the worker thread
                        // are therefore the ones written into the calibration.
                        int temperatureValue = 0;
                        int pressureValue = 0;
                        int humidityValue = 0;

                        bool isCorrectionOnDeviceSuccessful;

                        if (AreAdditionalCalibrationInfoManaged)
                        {
                            isCorrectionOnDeviceSuccessful = await Task.Run(() =>
                            {
                                // Parsing stops at the first field that fails. NumberStyles.Number
                                // with the invariant culture accepts "1,000" as 1000 and "25.0" as
                                // 25, but rejects "25.5".
                                Boolean TryConversion() => int.TryParse(Temperature, NumberStyles.Number, CultureInfo.InvariantCulture, out temperatureValue) &&
                                                           int.TryParse(Pressure, NumberStyles.Number, CultureInfo.InvariantCulture, out pressureValue) &&
                                                           int.TryParse(Humidity, NumberStyles.Number, CultureInfo.InvariantCulture, out humidityValue);

                                if (TryConversion())
                                {
                                    // If all three fields parse, the environment is sent with the
                                    // two flow errors. Otherwise the overload without environment
                                    // data is used, so a parse failure does not cancel the
                                    // correction.
                                    var calibrationEnvironmentInfo = new CalibrationEnvironmentInfo(temperatureValue, pressureValue, humidityValue);
                                    return ConnectedDevice.SendCalibrationErrorsToDevice(calibrationEnvironmentInfo, Calibration.ExpirationError, Calibration.InspirationError);
                                }

                                return ConnectedDevice.SendCalibrationErrorsToDevice(Calibration.ExpirationError, Calibration.InspirationError);
                            });
                        }
                        else
                        {
                            isCorrectionOnDeviceSuccessful = await Task.Run(() => ConnectedDevice.SendCalibrationErrorsToDevice(Calibration.ExpirationError, Calibration.InspirationError));
                        }
                        
                        if (isCorrectionOnDeviceSuccessful)
                        {
                            // Only reached after the device accepted the correction; on device
                            // failure the calibration object is left as it was.
                            Calibration.Outcome = CalibrationOutcome.Corrected;

                            // Since validation passed, these are the parsed user values, replacing
                            // those the setter loaded.
                            if (AreAdditionalCalibrationInfoManaged)
                            {
                                Calibration.TempCelsius = temperatureValue;
                                Calibration.BarometricPressureMmhg = pressureValue;
                                Calibration.Humidity = humidityValue;
                            }

                            // The device is already corrected at this point, so a failed save
                            // leaves a corrected device with an unsaved record, which the error
                            // branch below reports.
                            var saveResult = await _calibrationUnitOfWork.SaveCalibrationAsync(Calibration);

                            if (!saveResult.IsSuccessful)
                            {
                                //Nuova prova per salvare la calibrazione se il primo tentativo fallisce
                                saveResult = await _calibrationUnitOfWork.SaveCalibrationAsync(Calibration);
                            }

                            if (saveResult.IsSuccessful)
                            {
                                // The correction popup closes first. The info box callback then
                                // closes a popup again and raises GO_TO_MENU_ITEM with ARCHIVE.
                                PopupUtility.ClosePopup();
                                ValneviaMessageBox.Instance.ShowInfoMessage(RealTimeTestResources.CalibrationCorrectionSuccessful, () =>
                                {
                                    PopupUtility.ClosePopup();
                                    AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.GO_TO_MENU_ITEM, MainMenuItem.ARCHIVE);
                                });
                            } else
                            {
                                ValneviaMessageBox.Instance.ShowErrorMessage(RealTimeTestResources.CalibrationCorrectionSuccessButSaveFailed);
                            }
                            
                        }
                        else
                        {
                            ValneviaMessageBox.Instance.ShowErrorMessage(RealTimeTestResources.CalibrationCorrectionFailed);
                        }
                        // Reached on every path that called the device, whatever the outcome.
                        IsLoading = false;
                    }
                });
            }
        }

        /// <summary>
        /// Losing the connection closes the popup, so no correction is attempted on a missing
        /// device.
        /// </summary>
        protected override void OnDeviceConnectionChanged(bool isConnected)
        {
            base.OnDeviceConnectionChanged(isConnected);

            if (!isConnected)
            {
                PopupUtility.ClosePopup();
            }
        }

        #region Validation
        /// <summary>
        /// Names checked by IsViewModelValid; it must match the cases in GetValidationError for the
        /// command check to agree with what the view shows.
        /// </summary>
        private static readonly List<string> ValidatedProperties = new() {
            nameof(Temperature), nameof(Humidity), nameof(Pressure)
        };
        /// <summary>
        /// Always empty; errors are reported only per property through the indexer.
        /// </summary>
        public string Error => string.Empty;

        public string this[string propertyName] => GetValidationError(propertyName);

        private bool IsViewModelValid => !ValidatedProperties.Exists(p => !string.IsNullOrEmpty(GetValidationError(p)));

        /// <summary>
        /// Checks for errors on the provided <paramref name="propertyName"/>
        /// </summary>
        /// <param name="propertyName">name of the property to be validated</param>
        /// <returns>An error message if the property is not valid, an empty string otherwise</returns>
        private string GetValidationError(string propertyName)
        {
            // Passes only if the text parsed and the value lies within min and max inclusive; any
            // failure gives the fixed text "Error".
            string RangeCheck(bool isConverted, int value, int min, int max)
            {
                if (isConverted && value >= min && value <= max)
                {
                    return string.Empty;
                }

                return "Error";
            }

            string result = string.Empty;

            // Any other property name, including the two flow correction strings, returns an empty
            // string and is never invalid.
            switch (propertyName)
            {
                case nameof(Temperature):
                    var (isTemperatureConverted, temperatureValue) = TryConversion(Temperature);
                    // Temperature must be 1 to 55, so 0 and 56 are both errors.
                    result = RangeCheck(isTemperatureConverted, temperatureValue, 1, 55);
                    break;
                case nameof(Humidity):
                    var (isHumidityConverted, humidityValue) = TryConversion(Humidity);
                    result = RangeCheck(isHumidityConverted, humidityValue, 1, 99);
                    break;
                case nameof(Pressure):
                    var (isPressureConverted, pressureValue) = TryConversion(Pressure);
                    // Pressure must be 525 to 795 inclusive; 760 passes and 800 fails.
                    result = RangeCheck(isPressureConverted, pressureValue, 525, 795);
                    break;
            }

            return result;
        }

        #endregion

        /// <summary>
        /// Returns the parse success flag and the value, which is 0 on failure, using the same
        /// invariant rules as the command.
        /// </summary>
        internal static (bool, int) TryConversion(string valueToConvert)
        {
            var result = int.TryParse(valueToConvert, NumberStyles.Number, CultureInfo.InvariantCulture, out var convertedValue);

            return (result, convertedValue);
        }
    }
}
