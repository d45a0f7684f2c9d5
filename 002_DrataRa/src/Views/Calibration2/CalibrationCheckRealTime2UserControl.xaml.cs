// Real-time part of a calibration (check) of the second kind of device (DataContext: Calibration2RealTimeViewModel).
namespace DrataRa.Views.Calibration2;

public partial class CalibrationCheckRealTime2UserControl : DesertUserControl
{
    public CalibrationCheckRealTime2UserControl()
    {
        InitializeComponent();
    }
}
