// Patient summary above the test list with the spirometry results of the selected session.
namespace DrataRa.Views;

public partial class SelectedPatientFromTestListUserControl : DesertUserControl
{
    public SelectedPatientFromTestListUserControl()
    {
        InitializeComponent();
    }
}
