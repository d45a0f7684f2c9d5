// Result slide of a calibration (DataContext: CalibrationResultViewModel): corrections, conditions and its commands.
namespace DrataRa.Views;

public partial class CalibrationResultUserControl : DesertUserControl
{
    public CalibrationResultUserControl()
    {
        InitializeComponent();
    }
}
