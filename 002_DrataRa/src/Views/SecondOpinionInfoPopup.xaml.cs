/*
 * Info popup whose view model comes from the application's dependency injector after its XAML
 * loads.
 */
using System.Windows;

namespace DrataRa.Views
{
    /// <summary>
    /// Interaction logic for SecondOpinionInfoPopup.xaml
    /// </summary>
    public partial class SecondOpinionInfoPopup : DesertUserControl
    {
        public SecondOpinionInfoPopup()
        {
            InitializeComponent();
            DataContext = DrataRaDependencyInjector.Instance.Resolve<ViewModels.SecondOpinionInfoViewModel>();
        }
    }
}
