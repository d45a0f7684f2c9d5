/*
 * Binds the platinum enabling panel to a view model resolved from the dependency injector, and
 * shows every error message that view model raises in an error message box. A new license
 * insertion control is placed in the panel's content area.
 */
using DrataRa.ViewModels;

namespace DrataRa.Views
{
    /// <summary>
    /// Lógica de interacción para PlatinumEnablingUserControl.xaml
    /// </summary>
    public partial class PlatinumEnablingUserControl : DesertUserControl
    {
        public PlatinumEnablingUserControl()
        {
            this.InitializeComponent();

            var viewModel = DrataRaDependencyInjector.Instance.Resolve<PlatinumEnablingViewModel>();
            this.DataContext = viewModel;
            viewModel.OnErrors += ShowMessage;
            localContentControl.Content = new InsertLicenseUserControl();
        }

        private void ShowMessage(string message)
        {
            ValneviaMessageBox.Instance.ShowErrorMessage(message, null);
        }
    }
}
