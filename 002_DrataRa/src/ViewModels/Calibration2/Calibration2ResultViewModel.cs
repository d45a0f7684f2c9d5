/*
 * Shows the result of a calibration run and, when the outcome is not a pass, runs the correction
 * flow. Setting Calibration copies the record's outcome, errors, technician, pressure and
 * temperature into bindable properties. CheckForSaving finds a technician, either from the default
 * setting or from a technician popup, and then CheckForAdditionalInfo either saves at once or
 * first opens an environment-conditions popup. SaveCalibration checks the connected device, sends
 * the correction errors to it on a worker thread, marks the outcome Corrected and persists the
 * record through a unit of work. The same Calibration instance is handed to both popup view
 * models, and the technician handler reads it back after its popup closes.
 */
using AlvaRo;
using SyviVia.Enums;
using BradeRio;
using MidaVik;
using ValneviaWpfUtilities;
using System;
using System.Threading.Tasks;
using System.Windows;
using DrataRa.Enums;
using DrataRa.Helper.Utilities;
using DrataRa.Helpers.Services;
using DrataRa.Interfaces.UnitsOfWork;
using DrataRa.Properties;
using DrataRa.Services;
using DrataRa.ViewModels.Calibration;
using DrataRa.ViewModels.Calibrations;
using DrataRa.Views;
using DrataRa.Views.Calibrations;

namespace DrataRa.ViewModels.Calibration2;

public class Calibration2ResultViewModel : DesertViewModel
{
    private BradeRio.Calibration? _calibration;

    /// <summary>
    /// Temperature taken from the record when Calibration is assigned. It is kept apart from
    /// TempCelsius, which the environment popup can overwrite, and is offered again in automatic
    /// mode.
    /// </summary>
    private int _deviceTempCelsius;

    private CalibrationOutcome _calibrationOutcome;

    private bool _hasCalibrationPassed;

    private string? _expiredFlowCorrection;

    private string? _inspiredFlowCorrection;

    private string? _calibratedBy;

    private double _barometricPressure;

    private int _humidity;

    private int _tempCelsius;

    /// <summary>
    /// Starts true and is only set false when OnEventChanged receives START_PERFORM_CALIBRATION.
    /// </summary>
    private bool _showCalibrationData = true;

    private int _imageSize = 40;

    /// <summary>
    /// The event passed to the base is the one OnEventChanged reacts to by hiding the calibration
    /// data.
    /// </summary>
    public Calibration2ResultViewModel() :
        base(DesertEvent.START_PERFORM_CALIBRATION)
    {
        _calibration = null;
    }

    /// <summary>
    /// Evaluated again on every read. It picks the save path that also sends environment info and
    /// verifies the values read back from the device.
    /// </summary>
    private static bool AreAdditionalCalibrationInfoManaged =>
        DeviceCapabilityUtility.CheckCapability(DeviceCapability.Calibration);

    public BradeRio.Calibration? Calibration
    {
        get => _calibration;
        // Expects a non-null value, because its members are read directly with no null check.
        set
        {
            _calibration = value;
            // Pass sets the passed flag and Fail_Within_Range sets the correctable flag; any other
            // outcome leaves both false.
            HasCalibrationPassed = _calibration.Outcome == CalibrationOutcome.Pass;
            IsCalibrationCorrectable = _calibration.Outcome == CalibrationOutcome.Fail_Within_Range;
            ExpiredFlowCorrection = GetPercentString(_calibration.ExpirationError);
            InspiredFlowCorrection = GetPercentString(_calibration.InspirationError);
            // A null technician becomes an empty string, which the CalibratedBy setter then
            // replaces with the placeholder text.
            CalibratedBy = _calibration.Technician ?? string.Empty;
            BarometricPressure = _calibration.BarometricPressureMmhg;
            TempCelsius = _calibration.TempCelsius;
            CalibrationOutcome = _calibration.Outcome;
            // Humidity is not copied from the record, so the Humidity property keeps its earlier
            // value (0 at first).
            _deviceTempCelsius = _calibration.TempCelsius;
        }
    }

    private ValneviaDevice? ConnectedDevice => MainUserControlViewModel.Instance.ConnectedDevice;

    public bool IsAutomaticMode { get; set; }

    public bool ShowCalibrationData
    {
        get => _showCalibrationData;
        set => ChangeProperty(ref _showCalibrationData, value);
    }

    public CalibrationOutcome CalibrationOutcome
    {
        get => _calibrationOutcome;
        set => ChangeProperty(ref _calibrationOutcome, value);
    }

    public bool HasCalibrationPassed
    {
        get => _hasCalibrationPassed;
        set => ChangeProperty(ref _hasCalibrationPassed, value);
    }

    /// <summary>
    /// Plain auto-property, so changing it raises no change notification.
    /// </summary>
    public bool IsCalibrationCorrectable { get; set; }

    public string ExpiredFlowCorrection
    {
        get => _expiredFlowCorrection!;
        set => ChangeProperty(ref _expiredFlowCorrection, value);
    }

    public string InspiredFlowCorrection
    {
        get => _inspiredFlowCorrection!;
        set => ChangeProperty(ref _inspiredFlowCorrection, value);
    }

    public string? CalibratedBy
    {
        get => _calibratedBy;
        set
        {
            // Null or empty is replaced with the placeholder resource text, so the bound value is
            // never empty.
            if (string.IsNullOrEmpty(value))
            {
                value = AppResources.MissingDoctorOrTechnician;
            }

            ChangeProperty(ref _calibratedBy, value);
        }
    }


    public double BarometricPressure
    {
        get => _barometricPressure;
        set => ChangeProperty(ref _barometricPressure, value);
    }

    public int Humidity
    {
        get => _humidity;
        set => ChangeProperty(ref _humidity, value);
    }

    public int TempCelsius
    {
        get => _tempCelsius;
        set => ChangeProperty(ref _tempCelsius, value);
    }


    /// <summary>
    /// Each read builds a new command; running it asks the app to show the archive menu item.
    /// </summary>
    public SimpleCommand ExitCalibrationCommand =>
        new(() =>
        {
            AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.SHOW_ARCHIVE,
                MainMenuItem.ARCHIVE);
        });

    public int ImageSize
    {
        get => _imageSize;
        set => ChangeProperty(ref _imageSize, value);
    }

    /// <summary>
    /// Sign, then a space, then the absolute value with two decimals in the current culture. For
    /// example, 1.234 gives "+ 1.23 %", -0.5 gives "- 0.50 %", zero gives "+ 0.00 %" and -0.004
    /// gives "- 0.00 %".
    /// </summary>
    private static string GetPercentString(double value)
    {
        return (value >= 0 ? "+" : "-") + @" " + Math.Abs(value).ToString("N2") + @" %";
    }

    public override void OnEventChanged(DesertEvent appEvent,
                                 object parameter)
    {
        base.OnEventChanged(appEvent,
                            parameter);

        if (appEvent == DesertEvent.START_PERFORM_CALIBRATION)
        {
            ShowCalibrationData = false;
        }
    }

    /// <summary>
    /// A passed calibration needs no correction and returns at once. Otherwise a saved default
    /// technician is used before a popup is shown.
    /// </summary>
    public void CheckForSaving()
    {
        if (CalibrationOutcome == CalibrationOutcome.Pass)
        {
            return;
        }

        var name = SettingService.GetString(SettingKey.Default_Technician);
        if (!string.IsNullOrEmpty(name))
        {
            // Writes the name into the shared record so the later save stores it.
            Calibration!.Technician = name;
            CalibratedBy = name;
            CheckForAdditionalInfo();

            return;
        }

        var vm = DrataRaDependencyInjector.Instance.Resolve<CalibrationTechnicianViewModel>();
        vm.Calibration = Calibration;
        // The popup's close event continues the flow in TechnicianCheckClose.
        vm.OnClose += TechnicianCheckClose;

        PopupUtility.ShowNewPopup(new CalibrationTechnicianPopup
        {
            DataContext = vm
        }, PopupType.GENERAL_POPUP);
    }

    private void TechnicianCheckClose(object? sender,
                                      bool result)
    {
        // Only an accepted popup refreshes the displayed name. CheckForAdditionalInfo runs either
        // way, so a cancelled popup still goes on to the save.
        if (result)
        {
            CalibratedBy = Calibration!.Technician;
        }

        CheckForAdditionalInfo();
    }

    private void CheckForAdditionalInfo()
    {
        // Humidity above 0 means the environment data is already present, so the save is queued on
        // the dispatcher right away. Any exception from it shows the correction-failed message.
        if (Calibration!.Humidity > 0)
        {
            Application.Current.Dispatcher.BeginInvoke(async () =>
            {
                try
                {
                    await SaveCalibration();
                }
                catch (Exception)
                {
                    ValneviaMessageBox.Instance.ShowErrorMessage(RealTimeTestResources.CalibrationCorrectionFailed);
                }
            });

            return;
        }

        var infoViewModel =
            DrataRaDependencyInjector.Instance.Resolve<CalibrationEnvironmentConditionsViewModel>();

        infoViewModel.Calibration = Calibration;
        infoViewModel.BarometricPressure = Calibration.BarometricPressureMmhg.ToString("F2");
        // In automatic mode the popup starts from the device temperature captured when the record
        // was assigned.
        infoViewModel.TempCelsius = IsAutomaticMode ? _deviceTempCelsius.ToString() : Calibration.TempCelsius.ToString();
        // Humidity is 0 or less on this path, so the popup always starts at 60.
        infoViewModel.Humidity = Calibration.Humidity > 0 ? Calibration.Humidity.ToString() : "60";
        infoViewModel.UseAutomaticMode = IsAutomaticMode;
        infoViewModel.DeviceTempCelsius = _deviceTempCelsius;
        infoViewModel.OnClose += (sender, result) =>
        {
            if (result)
            {
                // An empty field keeps the current value. The parse uses the current culture, and
                // a malformed entry throws a FormatException inside this handler.
                BarometricPressure = !string.IsNullOrEmpty(infoViewModel.BarometricPressure) ? float.Parse(infoViewModel.BarometricPressure) : BarometricPressure;
                Humidity = !string.IsNullOrEmpty(infoViewModel.Humidity) ? int.Parse(infoViewModel.Humidity) : Humidity;
                TempCelsius = !string.IsNullOrEmpty(infoViewModel.TempCelsius) ? int.Parse(infoViewModel.TempCelsius) : TempCelsius;
                IsAutomaticMode = infoViewModel.UseAutomaticMode;
            }

            // The save is queued whether the popup was accepted or cancelled. LOG_OUT_ENABLE is
            // raised with true before the save and with false in finally, so it is reset even when
            // the save throws.
            Application.Current.Dispatcher.BeginInvoke(async () =>
            {
                try
                {
                    AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.LOG_OUT_ENABLE,
                        true);
                    await SaveCalibration();
                }
                catch (Exception)
                {
                    ValneviaMessageBox.Instance.ShowErrorMessage(RealTimeTestResources.CalibrationCorrectionFailed);
                }
                finally
                {
                    AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.LOG_OUT_ENABLE,
                        false);
                }
            });
        };
        PopupUtility.ShowNewPopup(new EnvironmentVariablesUserControl
        {
            DataContext = infoViewModel
        }, PopupType.GENERAL_POPUP);
    }

    private async Task SaveCalibration()
    {
        // With no connected device the method returns without any message.
        if (ConnectedDevice == null)
        {
            return;
        }

        if (ConnectedDevice?.Info.Family == DeviceFamily.TURBINE)
        {
            // Turbine devices need an RFID turbine inserted. Missing RFID data compares as not
            // equal to true, so it also blocks the save.
            if (ConnectedDevice?.GetRfidData()?.IsRfidTurbineInserted != true)
            {
                ValneviaMessageBox.Instance.ShowErrorMessage(AppResources4.RFIDTurbineCalibrationNoTurbine);

                return;
            }
        }

        // The percent strings are rebuilt from the record just before sending.
        ExpiredFlowCorrection = GetPercentString(Calibration.ExpirationError);
        InspiredFlowCorrection = GetPercentString(Calibration.InspirationError);

        bool sendSuccessful;
        // Pressure is truncated to an int for the device, so 755.8 is sent as 755. The send only
        // counts as successful if the errors read back from the device match the computed ones.
        if (AreAdditionalCalibrationInfoManaged)
        {
            sendSuccessful = await Task.Run(() =>
            {
                var additionalInfo = new CalibrationEnvironmentInfo(
                                                                    Calibration.TempCelsius,
                                                                    (int)Calibration.BarometricPressureMmhg,
                                                                    Calibration.Humidity);
                if (ConnectedDevice!
                        .SendCalibrationErrorsToDevice(additionalInfo,
                                                       Calibration.ExpirationError,
                                                       Calibration.InspirationError))
                {
                    var deviceCalibError = ConnectedDevice.GetSimpleCurrentCalibrationErrors();
                    if (IsInDeviceAndComputedFactorsAreEqual(deviceCalibError))
                    {
                        return true;
                    }
                }

                return false;
            });
        }
        else
        {
            // Without the capability only the two errors are sent, and the device's boolean reply
            // is taken as the result.
            sendSuccessful = await Task.Run(() => ConnectedDevice!
                                                  .SendCalibrationErrorsToDevice(Calibration.ExpirationError,
                                                                                 Calibration.InspirationError));
        }

        if (!sendSuccessful)
        {
            ValneviaMessageBox.Instance.ShowErrorMessage(RealTimeTestResources.CalibrationCorrectionFailed);

            return;
        }

        // The device already holds the correction at this point, so the outcome is marked
        // Corrected before persisting.
        CalibrationOutcome = CalibrationOutcome.Corrected;
        HasCalibrationPassed = true;

        // The using declaration disposes the unit of work when the method ends.
        using var unitOfWork = DrataRaDependencyInjector.Instance
                                                         .Resolve<ICalibrationUnitOfWork>();

        var saveDataResult = await unitOfWork.SaveCalibrationAsync(Calibration);
        if (saveDataResult.IsSuccessful)
        {
            AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.ENABLE_NEXT_PATIENT_BUTTON,
                null);
        }
        else
        {
            // After a failed save the outcome becomes Pass while HasCalibrationPassed stays true,
            // and the message says the correction succeeded but saving failed.
            CalibrationOutcome = CalibrationOutcome.Pass;
            ValneviaMessageBox.Instance
                         .ShowErrorMessage(RealTimeTestResources
                                          .CalibrationCorrectionSuccessButSaveFailed);
        }
    }

    /// <summary>
    /// Item1 is compared with the expiration error and Item2 with the inspiration error, each
    /// within an absolute 0.00001. For example, 1.500004 against 1.5 differs by 0.000004 and counts
    /// as equal.
    /// </summary>
    private bool IsInDeviceAndComputedFactorsAreEqual((float, float) deviceCalibError)
    {
        return Math.Abs(deviceCalibError.Item1 - Calibration.ExpirationError) < 0.00001f &&
               Math.Abs(deviceCalibError.Item2 - Calibration.InspirationError) < 0.00001f;
    }
}
