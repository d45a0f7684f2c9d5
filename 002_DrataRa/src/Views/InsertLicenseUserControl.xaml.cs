// Field and button that take a Platinum licence number; they work on the DataContext of the view that hosts them.
namespace DrataRa.Views;

public partial class InsertLicenseUserControl : DesertUserControl
{
    public InsertLicenseUserControl()
    {
        InitializeComponent();
    }
}
