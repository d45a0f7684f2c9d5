/*
 * Backs the calibration dialog where the user types barometric pressure, temperature and humidity
 * as text. Each field is checked against a fixed range through IDataErrorInfo. ConfirmCommand
 * writes only non-empty, parsable values into Calibration, closes the popup and raises OnClose
 * with true. CancelCommand closes with false and writes nothing. In automatic mode the temperature
 * field shows DeviceTempCelsius and is neither validated nor written.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using DrataRa.Properties;
using DrataRa.Services;
using DrataRa.Views;
using BradeRio;

namespace DrataRa.ViewModels.Calibration;

public class CalibrationEnvironmentConditionsViewModel : DesertViewModel, IDataErrorInfo
{
    /// <summary>
    /// Must be assigned before ConfirmCommand runs; it is the object that receives the entered
    /// values.
    /// </summary>
    internal BradeRio.Calibration Calibration { get; set; } = null!;

    private string _barometricPressure = string.Empty;
    private string? _tempCelsius;
    private string? _humidity;
    private bool _useAutomaticMode = true;

    public EventHandler<bool>? OnClose { get; set; }

    public string BarometricPressure
    {
        get => _barometricPressure;
        set => ChangeProperty(ref _barometricPressure, value);
    }

    public string? TempCelsius
    {
        get => _tempCelsius;
        set => ChangeProperty(ref _tempCelsius!, value);
    }

    public string? Humidity
    {
        get => _humidity;
        set => ChangeProperty(ref _humidity!, value);
    }

    public bool UseAutomaticMode
    {
        get => _useAutomaticMode;
        set
        {
            // Turning automatic mode on overwrites any typed temperature with the device reading;
            // turning it off keeps the current text for editing.
            if (value) TempCelsius = DeviceTempCelsius.ToString();
            ChangeProperty(ref _useAutomaticMode, value);
        }
    }

    public int DeviceTempCelsius { get; set; }

   
    public SimpleCommand ConfirmCommand => new(() =>
    {
        if (!IsViewModelValid)
        {
            ValneviaMessageBox.Instance.ShowErrorMessage(AppResources4.SomeCalibrationFieldsWithErrors);
            return;
        }

        // Values are stored truncated to whole numbers, so "760,9" is written as 760.
        if (!string.IsNullOrEmpty(BarometricPressure))
        {
            var (isConvertedSuccessfully, bp) = TryToConvertToInt(BarometricPressure);

            if (isConvertedSuccessfully)
                Calibration.BarometricPressureMmhg = bp;
        }

        // In automatic mode Calibration.TempCelsius keeps its previous value; the device
        // temperature shown in the field is not written.
        if (!string.IsNullOrEmpty(TempCelsius) && !UseAutomaticMode)
        {
            var (isConvertedSuccessfully, tc) = TryToConvertToInt(TempCelsius);

            if (isConvertedSuccessfully)
                Calibration.TempCelsius = tc;
        }

        if (!string.IsNullOrEmpty(Humidity))
        {
            var (isConvertedSuccessfully, h) = TryToConvertToInt(Humidity);

            if (isConvertedSuccessfully)
                Calibration.Humidity = h;
        }

        PopupUtility.ClosePopup();

        OnClose?.Invoke(this, true);
    });

    public SimpleCommand CancelCommand => new(() =>
    {
        PopupUtility.ClosePopup();

        OnClose?.Invoke(this, false);
    });

    #region Validation

    public string Error => string.Empty;

    /// <summary>
    /// WPF binding asks for one error per property, and a non-empty string marks that field
    /// invalid.
    /// </summary>
    public string this[string propertyName] => GetValidationError(propertyName);

    private static readonly List<string> ValidatedProperties = ["TempCelsius", "Humidity", "BarometricPressure"];
    /// <summary>
    /// Valid only when none of the three properties reports an error; empty fields count as valid.
    /// </summary>
    private bool IsViewModelValid => !ValidatedProperties.Exists(p => !string.IsNullOrEmpty(GetValidationError(p)));

    private string GetValidationError(string propertyName)
    {
        var error = string.Empty;

        switch (propertyName)
        {
            case nameof(TempCelsius) when UseAutomaticMode || string.IsNullOrEmpty(TempCelsius):
                break;
            case nameof(TempCelsius):
            {
                var (isConvertedSuccessfully, tc) = TryToConvertToInt(TempCelsius);

                // Range checks apply after truncation: temperature 1 to 55, humidity 1 to 99,
                // pressure 525 to 795. Pressure "524.9" truncates to 524 and fails, while humidity
                // "99.9" becomes 99 and passes.
                if (!RangeCheck(isConvertedSuccessfully, tc, 1, 55))
                {
                    error = AppResources4.TemperatureRules;
                }

                break;
            }

            case nameof(Humidity):
            {
                if (string.IsNullOrEmpty(Humidity))
                    break;

                var (isConvertedSuccessfully, h) = TryToConvertToInt(Humidity!);

                if (!RangeCheck(isConvertedSuccessfully, h, 1, 99))
                {
                    error = AppResources4.HumidityRules;
                }

                break;
            }

            case nameof(BarometricPressure):
            {
                if (string.IsNullOrEmpty(BarometricPressure))
                    break;

                var (isConvertedSuccessfully, bp) = TryToConvertToInt(BarometricPressure);
                if (!RangeCheck(isConvertedSuccessfully, bp, 525, 795))
                {
                    error = AppResources4.PressureRules;
                }

                break;
            }
        }

        return error;
    }

    private static bool RangeCheck(bool isConverted, int value, int min, int max)
        => isConverted && value >= min && value <= max;

    /// <summary>
    /// Accepts comma or dot decimals by turning commas into dots and parsing with the invariant
    /// culture, then truncates toward zero; "1,000" therefore becomes 1, and a failed parse returns
    /// false with 0.
    /// </summary>
    private static (bool, int) TryToConvertToInt(string valueToConvert)
    {
        valueToConvert = valueToConvert.Replace(",", ".");
        var isConvertedSuccessfully = float.TryParse(valueToConvert, NumberStyles.Float, CultureInfo.InvariantCulture, out var floatRes);
        var convertedInt = (int)floatRes;
        return (isConvertedSuccessfully, convertedInt);
    }

    #endregion
}
