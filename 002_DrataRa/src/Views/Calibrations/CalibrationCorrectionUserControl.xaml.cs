// Correction of the device after a calibration (DataContext: CalibrationCorrectionViewModel).
namespace DrataRa.Views.Calibrations;

public partial class CalibrationCorrectionUserControl : DesertUserControl
{
    public CalibrationCorrectionUserControl()
    {
        InitializeComponent();
    }
}
