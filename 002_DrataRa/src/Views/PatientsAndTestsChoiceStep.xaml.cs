/*
 * Shows or hides the date-range controls through a bool property, starting with them hidden, and
 * binds the list view to the shared export items when the button is pressed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.Serialization;


namespace DrataRa.Views
{
    /// <summary>
    /// Interaction logic for PatientsAndTestsChoiceStep.xaml
    /// </summary>
    public partial class PatientsAndTestsChoiceStep : DesertUserControl
    {
        private bool _areDatesChoicesEnabled;

        public bool AreDatesChoicesEnabled
        {
            get => _areDatesChoicesEnabled;
            // The setter stores the value and then applies it to the controls, so reading the
            // property always matches what is shown.
            set
            {
                _areDatesChoicesEnabled = value;
                UpdateDatesChoices(value);
            }
        }

        public PatientsAndTestsChoiceStep()
        {
            InitializeComponent();
            // The date controls start collapsed, which matches the field's default of false.
            UpdateDatesChoices(false);
        }

        private void UpdateDatesChoices(bool visible)
        {
            // Collapsed rather than Hidden, so the hidden controls take up no layout space.
            var vis = visible ? Visibility.Visible : Visibility.Collapsed;
            brdDateFrom.Visibility = vis;
            dpDateFrom.Visibility = vis;
            dpDateTo.Visibility = vis;
        }

        private void DesertHorizontalButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Each press assigns the same shared collection again.
            lvExportingItems.ItemsSource = ViewModels.ExportInfoViewModel.Instance.ExportingItems;
        }
    }
}
