// Who calibrated the device (DataContext: CalibrationTechnicianViewModel).
namespace DrataRa.Views.Calibrations;

public partial class CalibrationTechnicianPopup : DesertUserControl
{
    public CalibrationTechnicianPopup()
    {
        InitializeComponent();
    }
}
