/*
 * Turbine selection popup. After loading its XAML it binds to a newly created
 * TurbineSelectionPopupViewModel.
 */
using System.Windows;
using DrataRa.ViewModels;

namespace DrataRa.Views
{
    /// <summary>
    /// Interaction logic for TurbineSelectionPopup.xaml
    /// </summary>
    public partial class TurbineSelectionPopup : DesertUserControl
    {
        public TurbineSelectionPopup()
        {
            InitializeComponent();

            DataContext = new TurbineSelectionPopupViewModel();
        }
    }
}
