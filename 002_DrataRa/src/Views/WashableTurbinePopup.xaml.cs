/*
 * Washable turbine popup. After loading its XAML it binds to a newly created
 * WashableTurbinePopupViewModel.
 */
using System.Windows;
using DrataRa.ViewModels;

namespace DrataRa.Views
{
    /// <summary>
    /// Interaction logic for WashableTurbinePopup.xaml
    /// </summary>
    public partial class WashableTurbinePopup : DesertUserControl
    {
        public WashableTurbinePopup()
        {
            InitializeComponent();

            DataContext = new WashableTurbinePopupViewModel();
        }
    }
}
