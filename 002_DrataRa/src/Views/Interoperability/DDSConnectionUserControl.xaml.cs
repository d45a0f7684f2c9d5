/*
 * Edits a DDS interoperability connection through a DDSConnectionViewModel resolved from the
 * dependency injector and used as DataContext. The view model loads the connection with the given
 * id once the control is loaded, and 0 creates a new one. The base class is registered for both
 * UrlSend and DDSUrlSend. This override acts only on DDSUrlSend, placing its string parameter in
 * the password box, while other events reach only the base handler. Password edits are copied into
 * the view model by hand.
 */
using System;
using System.Windows;
using DrataRa.Enums;
using DrataRa.Properties;
using DrataRa.ViewModels.Interoperability;

namespace DrataRa.Views.Interoperability
{
    public partial class DDSConnectionUserControl : DesertUserControl
    {
        private readonly DDSConnectionViewModel viewModel;

        /// <summary>
        /// A control constructor to configure Interoperability's connections
        /// </summary>
        /// <param name="interoperabilityConnectionId">This is an id of an existing interoperability (in database) id, if it is 0 will create a new one</param>
        public DDSConnectionUserControl(int interoperabilityConnectionId = 0) : base(new[] { DesertEvent.UrlSend, DesertEvent.DDSUrlSend })
        {
            InitializeComponent();
            viewModel = DrataRaDependencyInjector.Instance.Resolve<DDSConnectionViewModel>();
            DataContext = viewModel;
            Loaded += async (a, b) =>
            {
                await viewModel.Load(interoperabilityConnectionId);
            };
        }

        private void PasswordChanged(object sender, RoutedEventArgs e)
        {
            // A sender that is not a PasswordBox leaves the view model unchanged.
            System.Windows.Controls.PasswordBox send = sender as System.Windows.Controls.PasswordBox;
            if (send != null)
            {
                viewModel.ServerPassword = send.Password;
            }
        }

        public override void OnEventChanged(DesertEvent appEvent, object parameter)
        {
            base.OnEventChanged(appEvent, parameter);
            if (appEvent == DesertEvent.DDSUrlSend)
            {
                tbPassword.Password = (string)parameter;
            }
        }
    }
}
