/*
 * Shows the expired licence popup, bound to a new ExpiredLicenceViewModel for each instance.
 */
using System.Windows.Controls;
using DrataRa.ViewModels;

namespace DrataRa.Views
{
    /// <summary>
    /// Lógica de interacción para ExpiredLicencePopup.xaml
    /// </summary>
    public partial class ExpiredLicencePopup : DesertUserControl
    {
        public ExpiredLicencePopup()
        {
            InitializeComponent();

            DataContext = new ExpiredLicenceViewModel();
        }
    }
}
