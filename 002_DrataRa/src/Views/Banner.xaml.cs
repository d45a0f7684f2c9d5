// Strip at the top of the main window showing the banner messages of BannerViewModel.
namespace DrataRa.Views;

public partial class Banner : DesertUserControl
{
    public Banner()
    {
        InitializeComponent();
        DataContext = new ViewModels.BannerViewModel();
    }
}
