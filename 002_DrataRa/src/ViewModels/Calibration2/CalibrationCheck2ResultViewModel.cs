/*
 * Holds a single calibration outcome as a bindable property that raises change notification
 * through ChangeProperty.
 */
using BradeRio;

namespace DrataRa.ViewModels.Calibration2;

public class CalibrationCheck2ResultViewModel : DesertViewModel
{
    private BradeRio.CalibrationOutcome _calibrationOutcome;

    public CalibrationCheck2ResultViewModel()
    {
    }

    public CalibrationOutcome CalibrationOutcome
    {
        get => _calibrationOutcome;
        set => ChangeProperty(ref _calibrationOutcome, value);
    }
}
