// Result of a calibration check of the second kind of device (DataContext: CalibrationCheck2ResultViewModel).
namespace DrataRa.Views;

public partial class CalibrationCheck2ResultUserControl : DesertUserControl
{
    public CalibrationCheck2ResultUserControl()
    {
        InitializeComponent();
    }
}
