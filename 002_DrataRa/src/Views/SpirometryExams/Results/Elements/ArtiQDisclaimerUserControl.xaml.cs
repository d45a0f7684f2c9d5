// Disclaimer about ArtiQ with the link to its site.
using DrataRa.ViewModels;

namespace DrataRa.Views.SpirometryExams.Results.Elements;

public partial class ArtiQDisclaimerUserControl : DesertUserControl
{
    public ArtiQDisclaimerUserControl()
    {
        InitializeComponent();
        DataContext = new ArtiQDisclaimerViewModel();
    }
}
