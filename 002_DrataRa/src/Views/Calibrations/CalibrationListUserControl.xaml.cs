// List of the calibrations of the connected device.
using DrataRa.ViewModels.Calibrations;

namespace DrataRa.Views.Calibrations;

public partial class CalibrationListUserControl : DesertUserControl
{
    public CalibrationListUserControl()
    {
        InitializeComponent();
        DataContext = DrataRaDependencyInjector.Instance.Resolve<CalibrationListViewModel>();
    }
}
