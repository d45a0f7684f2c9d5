/*
 * Work list management popup. After loading its XAML it binds to a newly created
 * WorkListManagementPopupViewModel.
 */
using System.Windows;
using DrataRa.ViewModels;

namespace DrataRa.Views
{
    /// <summary>
    /// Interaction logic for WorkListManagementPopup.xaml
    /// </summary>
    public partial class WorkListManagementPopup : DesertUserControl
    {
        public WorkListManagementPopup()
        {
            InitializeComponent();

            DataContext = new WorkListManagementPopupViewModel();
        }
    }
}
