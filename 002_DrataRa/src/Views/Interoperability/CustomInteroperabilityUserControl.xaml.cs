/*
 * Edits a custom interoperability connection. The constructor resolves a
 * CustomInteroperabilityViewModel from the dependency injector and makes it the DataContext. Once
 * the control is loaded, the view model loads the connection with the given id, where 0 means a
 * new connection. Password box edits are copied into the view model by hand. A UrlSend event puts
 * its string parameter into the password box.
 */
using System.Windows;
using System.Windows.Controls;
using DrataRa.Enums;
using DrataRa.Properties;
using DrataRa.ViewModels.Interoperability;

namespace DrataRa.Views.Interoperability
{
    public partial class CustomInteroperabilityUserControl : DesertUserControl
    {
        private readonly CustomInteroperabilityViewModel viewModel;

        /// <summary>
        /// A control constructor to configure Interoperability's connections
        /// </summary>
        /// <param name="interoperabilityConnectionId">This is an id of an existing interoperability (in database) id, if it is 0 will create a new one</param>
        public CustomInteroperabilityUserControl(int interoperabilityConnectionId = 0) : base(new[] { DesertEvent.UrlSend })
        {
            InitializeComponent();
            viewModel = DrataRaDependencyInjector.Instance.Resolve<CustomInteroperabilityViewModel>();
            DataContext = viewModel;
            // Loading waits for the Loaded event so the view model fills its bindings after the
            // visual tree exists. Focus moves to the name box only after the awaited load
            // finishes.
            Loaded += async (a, b) =>
            {
                await viewModel.Load(interoperabilityConnectionId);

                txtName.Focus();
            };
        }

        private void PasswordChanged(object sender, RoutedEventArgs e)
        {
            PasswordBox send = sender as PasswordBox;
            if (send != null)
            {
                viewModel.ServerPassword = send.Password;
            }
        }

        public override void OnEventChanged(DesertEvent appEvent, object parameter)
        {
            base.OnEventChanged(appEvent, parameter);
            if (appEvent == DesertEvent.UrlSend)
            {
                // The parameter is cast directly to string, so any non-string value sent with
                // UrlSend throws InvalidCastException here.
                tbPassword.Password = (string)parameter;
            }
        }
    }
}
