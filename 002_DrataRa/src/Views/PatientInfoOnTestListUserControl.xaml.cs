// Patient summary above the test list (DataContext: the selected patient's SelectedPatientFromTestListViewModel).
namespace DrataRa.Views;

public partial class PatientInfoOnTestListUserControl : DesertUserControl
{
    public PatientInfoOnTestListUserControl()
    {
        InitializeComponent();
    }
}
