// Room conditions of a calibration: pressure, temperature, humidity (DataContext: CalibrationEnvironmentConditionsViewModel).
namespace DrataRa.Views.Calibrations;

public partial class EnvironmentVariablesUserControl : DesertUserControl
{
    public EnvironmentVariablesUserControl()
    {
        InitializeComponent();
    }
}
