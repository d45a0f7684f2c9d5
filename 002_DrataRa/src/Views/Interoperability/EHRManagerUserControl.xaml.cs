// List of the interoperability connections (DataContext: EHRManagerViewModel).
using DrataRa.ViewModels.Interoperability;

namespace DrataRa.Views.Interoperability;

public partial class EHRManagerUserControl : DesertUserControl
{
    public EHRManagerUserControl()
    {
        InitializeComponent();
        DataContext = new EHRManagerViewModel();
    }
}
