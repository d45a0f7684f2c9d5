/*
 * Shows extended information for one patient in a popup, with a view model built either from the
 * globally selected patient or from a patient passed in by the caller.
 */
using BradeRio;
using System.Windows;
using DrataRa.Services;
using DrataRa.ViewModels;

namespace DrataRa.Views
{
    /// <summary>
    /// Interaction logic for MorePatientInfoPopup.xaml
    /// </summary>
    public partial class MorePatientInfoPopup : DesertUserControl
    {
        /// <summary>
        /// MorePatientInfoPopup popup c-tor.
        /// </summary>
        public MorePatientInfoPopup()
        {
            InitializeComponent();
            Patient currentPatient = SelectedPatientUtility.CurrentSelectedPatient;
            // When no patient is selected, the user is told to select one before the view model is
            // created.
            if (currentPatient is null)
            {
                ValneviaMessageBox.Instance.ShowErrorMessage(Properties.AppResources.SelectAPatient);
            }
            DataContext = new ExtendedPatientInfoViewModel(currentPatient);
        }
        /// <summary>
        /// MorePatientInfoPopup popup c-tor.
        /// </summary>
        public MorePatientInfoPopup(Patient patient)
        {
            InitializeComponent();
            DataContext = new ExtendedPatientInfoViewModel(patient);
        }
    }
}
