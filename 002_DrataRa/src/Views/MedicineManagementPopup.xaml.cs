using System.Windows;
using DrataRa.ViewModels;

namespace DrataRa.Views
{
    /// <summary>
    /// Interaction logic for MedicineManagementPopup.xaml
    /// </summary>
    public partial class MedicineManagementPopup : DesertUserControl
    {
        /// <summary>
        /// MedicineManagementPopup popup c-tor.
        /// </summary>
        public MedicineManagementPopup(int? postStepId = null, bool startPostTrial = false)
        {
            InitializeComponent();
            DataContext = new MedicineManagementPopupViewModel(postStepId, startPostTrial);
        }
    }
}
