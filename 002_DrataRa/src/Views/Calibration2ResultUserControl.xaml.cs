// Result of a calibration of the second kind of device (DataContext: Calibration2ResultViewModel).
namespace DrataRa.Views;

public partial class Calibration2ResultUserControl : DesertUserControl
{
    public Calibration2ResultUserControl()
    {
        InitializeComponent();
    }
}
